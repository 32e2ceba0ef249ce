// Index of the "Result" sound tag.
public enum SE_RESULT_NO { SE_RESULT_NO_OK = 0, SE_RESULT_NO_CANCEL = 1 }
