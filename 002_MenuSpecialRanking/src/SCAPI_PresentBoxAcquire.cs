/*
 * Claims one present. Open posts the acquire path with the session ID, the access token and
 * ServerClient's current string parameter. Done parses the reply into the static Data, forwards
 * time, token and result code, and returns true only for OK.
 */
using UnityEngine;

///----------------------------------------
/// プレゼント受け取り
///----------------------------------------
public class SCAPI_PresentBoxAcquire : SCAPI_Base {
	/// <summary>
	/// Last parsed reply, overwritten by each Done call.
	/// </summary>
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
		sc.createConnectPost_SID( "/user/presentbox/acquire/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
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
