/*
 * Requests an access token for the current session and stores it. Open needs the SESSION_ID set by
 * the session call, and Done returns false unless RESULT is 1.
 */
using UnityEngine;

#pragma warning disable 0414

//========================================
// 
//========================================
public class SCAPI_Token : SCAPI_Base
{
	[System.Serializable]
	public class _ACCESS_TOKEN_DATA
	{
		public string session_id;				// ["name" : "session_id", "type" : "string"]
		public string access_token;				// ["name" : "access_token", "type" : "string"]
	}

	[System.Serializable]
	public class AccessToken
	{
		public int RESULT;								// ["name" : "RESULT", "type" : "int"]
		public _ACCESS_TOKEN_DATA ACCESS_TOKEN_DATA;	// ["name" : "ACCESS_TOKEN_DATA", "type" : "_ACCESS_TOKEN_DATA"]
		public long CURRENT_TIME;						// ["name" : "CURRENT_TIME", "type" : "long"]
	}

	//--------------------

	public static AccessToken Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/accessToken/create/" + sc.SESSION_ID, null);
	}
	
	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<AccessToken>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			// The token in ACCESS_TOKEN_DATA is applied only after RESULT 1 is confirmed.
			UpdateToken(Data.ACCESS_TOKEN_DATA.access_token);
			return true;
		}
		
		return false;
	}
}
