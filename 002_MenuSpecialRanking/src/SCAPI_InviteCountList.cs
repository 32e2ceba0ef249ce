/*
 * Fetches the player's invitation counts with a GET carrying the session ID and access token. Done
 * stores the parsed reply in the static Data and forwards time, token and result to the base
 * helpers. It returns true only when RESULT is SUCCESS.
 */
using UnityEngine;
using System;

using MiniJSON;
using LitJson;

public class SCAPI_InviteCountList : SCAPI_Base
{
    [Serializable]
    public class _INVITE_COUNT_DATA
    {
        public int invite_master_id;
        public int invite_count;
        public int invite_count_accu;
    }

    [Serializable]
    public class InviteCountResult
    {
        public int                  RESULT;
        public _INVITE_COUNT_DATA   INVITE_COUNT_DATA;
        public string               ACCESS_TOKEN_REGEN;
        public long                 CURRENT_TIME;
    }
	
    //結果格納
    public static InviteCountResult Data = new InviteCountResult();
	
	//create API and Connect
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID( "/user/invitation/count/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN );
    }
	
	//接続後処理
	public override bool Done( string res ) {
		// INVITE_COUNT_DATA has no initializer, so the initial Data holds null there; readers must
		// wait for a successful reply before dereferencing it.
		Data = JsonMapper.ToObject<InviteCountResult>( res );
		//戻り値処理
		UpdateTime     ( Data.CURRENT_TIME);
		UpdateToken    ( Data.ACCESS_TOKEN_REGEN);
		ResultCode     ( Data.RESULT);
		
		switch( Data.RESULT){
		//通信成功
		case (int)GlobalDefine.ResultCode.SUCCESS:
			if( !sc.ConnectActive ){ return true;}
	
			return true;

		default:
			return false;
		}
    }
}
