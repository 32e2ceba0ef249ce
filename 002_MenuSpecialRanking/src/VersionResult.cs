// SCAPI_VersionCheck.RESULT; ForceUpdateCheck reads -1 as "update needed".
public enum VersionResult
{
	OK = 0,
	ERROR = -2,
	SHOW_MAINTENANCE = 1,
}
