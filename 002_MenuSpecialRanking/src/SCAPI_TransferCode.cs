/*
 * Sets a transfer password by calling createConnectPost_Enc_SID with the URL-escaped
 * sc.TRANSFER_PASSWORD. On RESULT 1 it stores the returned code in sc.TRANSFER_CODE and calls
 * OnSuccess.
 */
using System;
using UnityEngine;
using LitJson;

// 引き継ぎコード
public class SCAPI_TransferCode : SCAPI_Base {
	[Serializable] public class TransferCode {
		public int RESULT;
		public string TRANSFER_CODE;
		public long TRANSFER_EXPIRE;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public TransferCode Data;
	
	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_Enc_SID("/user/transfer/update/password/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+WWW.EscapeURL(sc.TRANSFER_PASSWORD),null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<TransferCode>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		switch(Data.RESULT){
			case 1:
				sc.TRANSFER_CODE = Data.TRANSFER_CODE;
				if(OnSuccess!=null) OnSuccess();
				return true;
			// The listed error codes call OnError if set and return true; -9005 and any other code
			// return false without calling either callback.
			case -9999:
				if(OnError!=null) OnError();
				return true;
			case -9001:
				if(OnError!=null) OnError();
				return true;

			case -1312:
			case -9002:
				if(OnError!=null) OnError();
				return true;
			case -9112:
				if(OnError!=null) OnError(); 
				return true;
			case -9005:
				break;
		}
		return false;
	}
}
