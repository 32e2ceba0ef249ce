/*
 * Posts sc.currentStringParam to the user rank update endpoint. Done applies the reply's time and
 * token and reports RESULT, but returns true whatever the result.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_UserRank : SCAPI_Base {
	[Serializable] public class UserRank {
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public UserRank Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/profile/update/userRank/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam,null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<UserRank>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		return true;
	}

}
