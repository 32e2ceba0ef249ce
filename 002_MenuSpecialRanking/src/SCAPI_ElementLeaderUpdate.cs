/*
 * Sends one update request whose path carries the session id, access token and the caller-set
 * string parameter, then parses the reply into the static Data and refreshes the token and server
 * time.
 */
using UnityEngine;

public class SCAPI_ElementLeaderUpdate : SCAPI_Base
{
	static public Result Data = new Result();

	//初期化
	public override void Open()
	{
		sc = ServerClient.Instance;

		sc.createConnectGet(
			"/user/attributeleader/update/"	+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam,
		 null);

		// Reset so a read of Data before Done replaces it cannot see an earlier success.
		Data.RESULT = 0;
	}
	
	
	// Done
	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<Result>(res);
		
		//通信時間の更新
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		// Only RESULT 1 counts as success.
		if (Data.RESULT == 1)
		{
			return true;
		}
		return false;
	}

	[System.Serializable]
	public class Result
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;	// 現在のサーバー時間
	}
}
