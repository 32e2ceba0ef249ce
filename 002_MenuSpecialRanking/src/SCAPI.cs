/// <summary>
/// Holds ERROR_OK, 1, the same number as SCAPI_Base.RESULT_CODE.OK.
/// </summary>
public class SCAPI
{
	public const int ERROR_OK = 1;
}
