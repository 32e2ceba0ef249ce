/*
 * Claims all presents at once. Open posts the multiple/all path with only the session ID and
 * access token, taking no string parameter. Done parses the reply into Data, forwards time, token
 * and result code, and returns true only for OK.
 */
using UnityEngine;


///----------------------------------------
/// プレゼント全取得
///----------------------------------------
public class SCAPI_PresentBoxAcquireAll : SCAPI_Base {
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
		sc.createConnectPost_SID( "/user/presentbox/acquire/multiple/all/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
		                         , null );							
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
