/*
 * Moves an account to this device. It calls createConnectPost_Enc_SID with the URL-escaped
 * transfer code and password plus the device, language, market, UUID and push ids. On RESULT 1 it
 * adopts the server's new session id and writes it to sc.SessionDataPath.
 */
using System;
using System.IO;
using UnityEngine;
using LitJson;

public class SCAPI_Transfer : SCAPI_Base {
	[Serializable] public class Transfer {
		public int RESULT;
		public string NEW_SESSION_ID;
		public int USER_ID;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public Transfer Data;
	
	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_Enc_SID("/user/transfer/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"
		                             +WWW.EscapeURL(sc.TRANSFER_CODE)+"/"
		                             +WWW.EscapeURL(sc.TRANSFER_PASSWORD)+"/"
		                             +DeviceID().ToString()+"/"+LanguageID()+"/"+MarketID().ToString()+"/"+DeviceUUID()+"/"+PushRegistrationID(),null);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<Transfer>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		switch(Data.RESULT){
			case 1:
				sc.SESSION_ID = Data.NEW_SESSION_ID;
				// StreamWriter on a path replaces any earlier contents, so the file holds only the
				// new id.
				using(StreamWriter sr = new StreamWriter(sc.SessionDataPath)){
					sr.WriteLine(sc.SESSION_ID); // 生成したパス情報をファイルに保存する
					sr.Close(); 
				}
				return true;
			// These codes return true and leave the session unchanged; any code not listed returns
			// false.
			case -1305:
			case -1304:
			case -1301:
			case -9002:
			case -9001:
			case -9112:
			case -1312:
				return true;
		}
		return false;
	}
}
