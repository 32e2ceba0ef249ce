/// <summary>
/// Result codes from the server: one success value and two negative error codes.
/// </summary>
public class ServerDataDefine
{
	public enum RESULT
	{
		RESULT_OK = 1,
		RESULT_ERROR_NOT_EXIST_RECORD = -1332,
		RESULT_ERROR_ENTRY_CAMPAIGN = -1342,
	}
}
