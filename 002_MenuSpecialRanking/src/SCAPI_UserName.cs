/*
 * Sends SaveData.Data.UserName, URL-escaped so it fits in one path segment, to the user name
 * update endpoint.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_UserName : SCAPI_Base {
	[Serializable] public class UserName {
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	/// <summary>
	/// Starts as an empty instance, so Data is not null before the first reply.
	/// </summary>
	static public UserName Data = new UserName();

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		string toSend = WWW.EscapeURL(SaveData.Data.UserName);
		sc.createConnectPost_Enc_SID("/user/profile/update/userName/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+toSend,null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<UserName>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		// Only -9991 returns false; 1, -9112, -9005 and any other code return true.
		switch(Data.RESULT){
			case 1:
				// OK
				return true;
			case -9112:
				break;
			case -9991:
				// NG
				return false;
			case -9005:
				break;
		}
		return true;
	}
}
