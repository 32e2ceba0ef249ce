/*
 * Registers an invitation code. Open posts the session ID, access token and the URL-escaped
 * sc.currentStringParam in the path. Done parses the reply, a USER_DATA record and a REWARD_DATA
 * list, into the static Data.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using MiniJSON;
using LitJson;


public class SCAPI_InviteRegist : SCAPI_Base
{
    [Serializable]
    public class _USER_DATA
    {
        public int user_id;
    }

    [Serializable]
    public class _REWARD_DATA
    {
        public int invite_master_id;
        public int invite_type;
        public int item_category;
        public int item_id;
        public int item_level;
        public int item_amount;
        public int game_gem;
        public int game_coin;
        public int game_pcoin;
    }
	
	[Serializable]
	public class InviteRegistResult
	{
		public int RESULT;
        public _USER_DATA USER_DATA = new _USER_DATA();
        public List<_REWARD_DATA> REWARD_DATA = new List<_REWARD_DATA>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;

    }
	
    //結果格納
    public static InviteRegistResult Data = new InviteRegistResult();
	
	//create API and Connect
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// EscapeURL keeps characters such as slashes or spaces in the entered code from altering
		// the path. The value is read when Open runs, so callers set currentStringParam first.
		sc.createConnectPost_Enc_SID( "/user/invitation/regist/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + WWW.EscapeURL( sc.currentStringParam ) );
    }
	
	//接続後処理
	public override bool Done( string res ) {
        Data = JsonMapper.ToObject<InviteRegistResult>(res);
		//戻り値処理
		UpdateTime     ( Data.CURRENT_TIME);
		UpdateToken    ( Data.ACCESS_TOKEN_REGEN);
		ResultCode     ( Data.RESULT);
		
		switch( Data.RESULT){
		//通信成功
		case (int)GlobalDefine.ResultCode.SUCCESS:
			return true;
			
		// Success and each listed error code return true, leaving only unlisted codes to return
		// false; callers tell these cases apart by Data.RESULT.
		case -9002:
		case -9001:
		// 招待IDがマスタに存在しないエラー	0	-1332	
		case (int)GlobalDefine.ResultCode.INVITEREGIST_NOT_EXIST_INVITE_MASTER:
		// 招待IDがマスタのクリアステージ条件を満たしてないエラー	0	-1331	
		case (int)GlobalDefine.ResultCode.INVITEREGIST_LACK_CLEAR_STAGE:
		// 自分自身を招待	0	-9999	
		case (int)GlobalDefine.ResultCode.SELFINVITE:
		// 未処理の購入情報がある/着航ガチャ証入手が未完了である	0	-9112
		case (int)GlobalDefine.ResultCode.BUY_SHOP_ITEM_FAILED_UNFINISHED_PURCHASING_STEPS:
		case -1342:
			return true;

		//通信失敗
		default:
			return false;
		}
    }
}
