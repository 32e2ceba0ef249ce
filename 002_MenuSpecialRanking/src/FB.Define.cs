/// <summary>
/// Result states in which ERROR, NONE and WAIT alias -1, 0 and 1, so WAIT equals RESULT_OK.
/// </summary>
public enum FB_API_STAT {
	RESULT_NONE = 0,
	RESULT_ERROR = -1,
	RESULT_OK = 1,

	ERROR = RESULT_ERROR,
	NONE = RESULT_NONE,
	WAIT = RESULT_OK,
}
