/*
 * Sends a friend request. Open posts the create path with the session ID, the access token and
 * ServerClient's current string parameter. Done parses the reply into Data, forwards time, token
 * and result code, and decides the return value from RESULT.
 */
using UnityEngine;

///----------------------------------------
/// フレンド申請作成する
/// 
///----------------------------------------
public class SCAPI_FriendRequest : SCAPI_Base {
	public static BaseResult Data = null;
	
	///------------------------------
	[System.Serializable]
	public class BaseResult{
		public int RESULT;		 
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectPost_SID( "/friend/request/create/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
		                         			+ "/" + sc.currentStringParam, null );							
	}

	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<BaseResult>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		
		// Only the application-queue-full code yields false. OK, the value-out and list-full codes
		// and any unlisted code all yield true.
		switch( Data.RESULT){
		case (int)SCAPI_Base.RESULT_CODE.OK:
			if (ServerClient.Instance.ConnectActive == true)
			{
            }
			return true;

		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_APPLICATION_CUEUE_FULL:
			return false;

		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_VALUEO_OUT:
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_LIST_FULL:
		default:
			return true;
		}
	}
}
