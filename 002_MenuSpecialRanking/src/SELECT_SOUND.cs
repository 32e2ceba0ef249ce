// Index of the "Result" sound tag.
public enum SELECT_SOUND { DECIDE = 0, CENCEL = 1 }
