/*
 * Sends a bodiless POST to the AP update path, which is the session id and access token joined by
 * "@". Done parses the JSON reply and forwards its time and regenerated token to the base helpers.
 * On RESULT 1 it copies the current AP, the maximum and the recovery time into SaveData.Data.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_ApUpdate : SCAPI_Base {
	[Serializable] public class ApUpdate {
		public int RESULT;
		public int AP;
		public int AP_MAX;
		public long AP_RECOVERY_AT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public ApUpdate Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/ap/update/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN,null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<ApUpdate>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
				SaveData.GameData dat = SaveData.Data;
				dat.ap = Data.AP;
				dat.apMax = Data.AP_MAX;
				dat.ap_recovery_at = Data.AP_RECOVERY_AT;
			}
			// OnSuccess runs on RESULT 1 even when ConnectActive is false and nothing was saved.
			if(OnSuccess!=null) { 
				OnSuccess();
			}
			return true;
		}
		return false;
	}
}
