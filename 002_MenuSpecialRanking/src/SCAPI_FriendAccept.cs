/*
 * Sends acceptance of a friend request and reads the reply. Open posts to the accept path, built
 * from the session ID, the access token and the string parameter the caller left on ServerClient.
 * Done maps the JSON into the static Data and hands its server time, regenerated token and result
 * code to the base class. It then picks a return value from RESULT.
 */
using UnityEngine;
using System.Collections.Generic;

///----------------------------------------
/// フレンド受け取りを承認
/// 
///----------------------------------------
public class SCAPI_FriendAccept : SCAPI_Base {
	/// <summary>
	/// Holds the latest parsed reply. It is replaced by each Done call and stays null until the
	/// first one.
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
		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_ACCEPTED
													= new List<SCAPI_FriendList._FRIEND_LIST>();
	}
	
	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectPost_SID( "/friend/request/accept/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
		                         			+ "/" + sc.currentStringParam, null );							
	}

	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<BaseResult>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);


		
		// Only the application-queue-full code returns false. OK, the individual-full code and
		// every unlisted code return true.
		switch (Data.RESULT){
		case (int)SCAPI_Base.RESULT_CODE.OK:
			if (ServerClient.Instance.ConnectActive == true)
			{
            }
			return true;
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_APPLICATION_CUEUE_FULL:
			return false;
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_INDIVIDUAL_FULL:			///個数オーバーで問題外
		default:
			return true;
		}
	}
}
