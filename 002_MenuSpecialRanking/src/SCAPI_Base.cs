using UnityEngine;

// One server API. ServerClient opens it and hands the reply to Done; the API itself fires
// OnSuccess / OnError where it wants them.
public class SCAPI_Base
{
	public enum RESULT_CODE
	{
		OK = 1,
		API_ERROR_FRIEND_VALUEO_OUT = -3001,
		API_ERROR_FRIEND_LIST_FULL = -3006,
		API_ERROR_FRIEND_INDIVIDUAL_FULL = -3018,
		API_ERROR_FRIEND_APPLICATION_CUEUE_FULL = -9003,
		API_ERROR_PLAYER_DATA_NOT_FOUND = -9002,
		API_ERROR_PLAYER_DATA_LOGIN_OVERLAPTED = -9112,
		API_ERROR_OVER_MY_SEARCH_COUNT = -1342,
	}

	// The last path parameter of the ranking detail: the overall ranking or the group one.
	public enum RANKING_TYPE
	{
		NORMAL = 0,
		GROUP = 1,
	}

	protected ServerClient sc;

	public System.Action OnSuccess;
	public System.Action OnError;

	public virtual void Open()
	{
	}

	public virtual bool Done(string res)
	{
		return true;
	}

	public virtual ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.NONE;
	}

	protected void UpdateTime(long time)
	{
		ServerClient.Instance.UpdateServerTime(time);
	}

	protected void UpdateToken(string token)
	{
		if (!string.IsNullOrEmpty(token)) {
			ServerClient.Instance.ACCESS_TOKEN = token;
		}
	}

	protected void ResultCode(int result)
	{
		ServerClient.Instance.ErrorCode = result;
	}

	// The SDK answers the version check in a static callback; the handler waits on the
	// VERSION_CHECK instance (ForceUpdateCheck sets it after calling Open itself). It runs once.
	protected static void OnSuccessOneShot()
	{
		SCAPI_Base api = ServerClient.Instance.APIs[ServerClient.SEQ.VERSION_CHECK];
		System.Action handler = api.OnSuccess;
		api.OnSuccess = null;
		handler.Exec();
	}

	protected static void OnErrorOneShot()
	{
		SCAPI_Base api = ServerClient.Instance.APIs[ServerClient.SEQ.VERSION_CHECK];
		System.Action handler = api.OnError;
		api.OnError = null;
		handler.Exec();
	}

	protected static int DeviceID()
	{
		return ServerClient.DEVICE_ID;
	}

	protected static int MarketID()
	{
		return ServerClient.Instance.marketType;
	}

	protected static string LanguageID()
	{
		return ServerClient.LANGUAGE_ID;
	}

	// A device id made once and kept in PlayerPrefs.
	protected static string DeviceUUID()
	{
		string uuid = PlayerPrefs.GetString("DeviceUUID", string.Empty);
		if (uuid == string.Empty) {
			uuid = System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString("DeviceUUID", uuid);
		}
		return uuid;
	}

	// No push service here: no registration id.
	protected static string PushRegistrationID()
	{
		return string.Empty;
	}
}
