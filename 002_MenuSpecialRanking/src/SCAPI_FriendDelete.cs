/*
 * Removes a friend. Open posts the delete path built from the session ID, the access token and the
 * current string parameter. Done stores the parsed reply in Data, forwards its time, token and
 * result code, and succeeds only on OK.
 */
using UnityEngine;

///----------------------------------------
/// フレンド削除
///----------------------------------------
public class SCAPI_FriendDelete : SCAPI_Base {
	public static BaseResult Data = null;

	///------------------------------
	[System.Serializable]
	public class BaseResult{
		/// <summary>
		/// Compared with RESULT_CODE.OK in Done. Any other value makes Done return false.
		/// </summary>
		public int RESULT;		 
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}


	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectPost_SID( "/friend/delete/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
		                         			+ "/" + sc.currentStringParam, null );							
	}

	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<BaseResult>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK){
			if (ServerClient.Instance.ConnectActive == true)
			{
            }
			return true;
		}
		return false;
	}
}
