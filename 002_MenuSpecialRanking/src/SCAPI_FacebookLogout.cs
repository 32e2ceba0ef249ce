/*
 * Calls the Facebook logout endpoint with a bodiless POST built from the session id and access
 * token. Done handles the time, token and RESULT the same way and returns true only when RESULT is
 * 1.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_FacebookLogout : SCAPI_Base {
	[Serializable] public class BaseResult {
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public BaseResult Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/facebook/logout/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN,null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<BaseResult>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			return true;
		}
		return false;
	}
}
