/*
 * Fetches the banner list for this device and language with a GET that carries no session. The
 * parsed reply, including the general and friend-invite banner lists, is stored in the static
 * Data.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using MiniJSON;
using LitJson;

public class SCAPI_BannerList : SCAPI_Base
{
	[Serializable]
	public class _BANNER_LISTS
	{
		public int id;
		public string language_code ;
		public int app_market_id  ;
		public string banner_image ;
		public int banner_link_type ;
		public string banner_link_url ;
		public long enabled_at ;
		public long edisabled_at ;
		public string comment ;
	}
	
	[Serializable]
	public class BannerListResult
	{
		public int RESULT;
		public List<_BANNER_LISTS> BANNER_LISTS = new List<_BANNER_LISTS>();
		public List<_BANNER_LISTS> FRIEND_INVITE_SCENE_BANNER_LISTS = new List<_BANNER_LISTS>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	//結果格納
	public static BannerListResult Data = new BannerListResult();
	
	//create API and Connect	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		sc.createConnectGet( "/event/banner/get/list/" + DeviceID().ToString() + "/" + LanguageID() );;
    }
		
	//接続後処理
    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<BannerListResult>(res);
		
		//戻り値処理
		UpdateTime     ( Data.CURRENT_TIME);
		// Unlike the session-based calls in this module, Done passes no regenerated token on, only
		// the time and result code; true means RESULT equals SUCCESS.
		ResultCode     ( Data.RESULT);
		
		switch( Data.RESULT){
		//通信成功
		case (int)GlobalDefine.ResultCode.SUCCESS:
			return true;
			
		//通信失敗
		default:
			return false;
		}
    }
}
