/*
 * POSTs a party member update to a path built from the session id, the access token and
 * sc.currentStringParam, which must be set before Open. Done forwards the reply's time and token
 * and returns true only for RESULT 1.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_PartyAllUpdate : SCAPI_Base {
	[Serializable] public class PartyMemberUpdate {
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public PartyMemberUpdate Data;
	
	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/party/member/update/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam,null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<PartyMemberUpdate>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
			}
			return true;
		}
		return false;
	}
}
