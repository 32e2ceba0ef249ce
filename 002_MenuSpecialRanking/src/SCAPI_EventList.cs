/*
 * Lists the serial-code events open for registration. Open sends a GET carrying the session ID and
 * access token, with the final path segment fixed to JA. Done parses the reply into the static
 * Data and passes time, token and result to the base helpers. It returns true only when RESULT is
 * SUCCESS.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using MiniJSON;
using LitJson;

public class SCAPI_EventList : SCAPI_Base
{
	[Serializable]
	public class EventResult
	{
		public int RESULT = (int)GlobalDefine.ResultCode.SUCCESS;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public List<_SERIAL_CODE_EVENTS> SERIAL_CODE_EVENTS = new List<_SERIAL_CODE_EVENTS>();
	}

	[Serializable]
	public class _SERIAL_CODE_EVENTS
	{
		public int serial_master_id;
		public string event_title;
		public int regist_limit_count;
		public string language_code;
		public long start_at;
		public long end_at;
		public string banner_url;		
	}

	//結果格納
	public static EventResult Data;
	
	//create API and Connect
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID( "/event/serialcode/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN +"/JA" );
    }
		
	//接続後処理
	public override bool Done( string res )
    {
		// Data has no initializer, so it stays null until the first reply arrives here.
		Data = JsonMapper.ToObject<EventResult>( res );
		
		//戻り値処理
		UpdateTime     ( Data.CURRENT_TIME);
		UpdateToken    ( Data.ACCESS_TOKEN_REGEN);
		ResultCode     ( Data.RESULT);
		
		switch( Data.RESULT){
		//通信成功
		case (int)GlobalDefine.ResultCode.SUCCESS:
			if( !sc.ConnectActive ){ return true;}

            return true;
			
		//通信失敗
		default:
			return false;
		}
    }

}
