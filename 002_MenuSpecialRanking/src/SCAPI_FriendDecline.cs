/*
 * Declines a pending friend request. Open posts the decline path with the session ID, the access
 * token and ServerClient's current string parameter. Done parses the reply into the static Data,
 * forwards time, token and result code, and returns true only for OK.
 */
using UnityEngine;

///----------------------------------------
/// フレンド受け取りを拒否
/// 
///----------------------------------------
public class SCAPI_FriendDecline : SCAPI_Base {
	/// <summary>
	/// Last parsed reply, replaced on each Done call.
	/// </summary>
	public static BaseResult Data = null;
	//RESULT 
	//ACCESS_TOKEN_REGEN 
	//CURRENT_TIME
	
	///------------------------------
	[System.Serializable]
	public class BaseResult{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public override void Open()
    {
		sc = ServerClient.Instance;
		sc.createConnectPost_SID( "/friend/request/decline/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
		                         			+ "/" + sc.currentStringParam, null );							
	}

	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<BaseResult>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK)
		{
			if (ServerClient.Instance.ConnectActive == true)
			{
            }
			return true;
		}
		return false;
	}
}
