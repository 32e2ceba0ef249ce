/*
 * Calls the Facebook login endpoint with a bodiless POST whose path ends in sc.FACEBOOK_ID, which
 * must be set before Open. Done forwards the reply's time and token and returns true only for
 * RESULT 1.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_FacebookLogin : SCAPI_Base {
	[Serializable] public class BaseResult {
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public BaseResult Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/facebook/login/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.FACEBOOK_ID,null);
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
