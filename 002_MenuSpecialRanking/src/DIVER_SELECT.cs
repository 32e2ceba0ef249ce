// Button params of the diver select list in the power-up screen; tiles count up from DIVER_BASE.
public enum DIVER_SELECT { BACK = 0, SORT = 1, DIVER_BASE = 2 }
