/*
 * Loads the current invitation campaign: its conditions and banner URLs in INVITE_MASTER_DATA,
 * plus two reward lists, one for the invited user and one for the inviting user. Open sends a GET
 * carrying the session ID and access token. Done replaces the static Data with the parsed reply
 * and forwards time, token and result to the base helpers. It returns true only on SUCCESS.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using MiniJSON;
using LitJson;

public class SCAPI_InviteMasterList : SCAPI_Base
{
    [Serializable]
    public class _INVITE_MASTER_DATA
    {
        public int id;
        public long invite_start_at;
        public long invite_end_at;
        public int condition_rank_invite;
        public int condition_clear_stage_id_invite;
        public int condition_limit_invite_count_invite;
        public int condition_clear_stage_id_invited;
        public int condition_limit_invite_count_invited;
        public string banner_url_to;
        public string banner_url_from;
    }
    
	[Serializable]
	public class _INVITE_REWARD_DATA
	{
        public int invite_master_id;
        public int item_category;
        public int item_icon;
        public int item_id;
        public int item_level;
        public int item_amount;
        public int game_gem;
        public int game_coin;
        public int gacha_point;
        public string reward_item_info;
        public string reward_info_text;

    }

    [Serializable]
    public class InviteMasterListResult
    {
        public int                          RESULT;
        /// <summary>
        /// All three members start non-null, so screens reading Data before the first reply get an
        /// empty master record and empty lists rather than null.
        /// </summary>
        public _INVITE_MASTER_DATA          INVITE_MASTER_DATA              = new _INVITE_MASTER_DATA();
        public List<_INVITE_REWARD_DATA>    INVITE_REWARD_FOR_INVITED_USER  = new List<_INVITE_REWARD_DATA>();
        public List<_INVITE_REWARD_DATA>    INVITE_REWARD_FOR_INVITE_USER   = new List<_INVITE_REWARD_DATA>();
        public string                       ACCESS_TOKEN_REGEN;
        public long                         CURRENT_TIME;
    }
	
    //結果格納
    public static InviteMasterListResult Data = new InviteMasterListResult();
	
	//create API and Connect
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID( "/user/invitation/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN );
    }
		
	//接続後処理
	public override bool Done( string res ) {
		// The reply replaces the whole object, so references taken from the previous Data keep the
		// old lists.
		Data = JsonMapper.ToObject<InviteMasterListResult>( res );

		//戻り値処理
        UpdateTime   (Data.CURRENT_TIME);
        UpdateToken  (Data.ACCESS_TOKEN_REGEN);
        ResultCode   (Data.RESULT);

        switch (Data.RESULT) {
            //通信成功
            case (int)GlobalDefine.ResultCode.SUCCESS:
                if (!sc.ConnectActive) { return true; }

                return true;

            default:
                return false;
        }
    }
}
