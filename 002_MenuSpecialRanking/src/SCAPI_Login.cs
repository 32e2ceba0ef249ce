/*
 * Logs the current session in and holds the parsed reply. Open posts the session ID and access
 * token joined by '@', plus the push registration ID, so both must already be set on the client.
 * Done parses the JSON into the static Data, refreshes the server time and the regenerated token,
 * and reports the result code. It returns true only for RESULT 1. The nested types mirror the
 * reply: login counts, login bonus lists, cooperation totals, the ranking stages the user joined
 * with their prize lists, and the grade change for the current season.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SCAPI_Login : SCAPI_Base
{
	[System.Serializable]
	public class _LOGIN_COUNT
	{
		public int accu;
		public int cons;
	}
	[System.Serializable]
	public class _CONS
	{
		public int item_category;
		public int item_amount;		// アイテム数 item_categoryがアイテム以外の場合は 0 を返します
		public int gacha_point;		// ガシャPT数
	}

	[System.Serializable]
	public class _LOGIN_BONUS_DATA
	{
		public List <int>	accu;
		public List<_CONS> cons;
	};
	[System.Serializable]
	public class _COOPERATE_INFO
	{
		public int cooperate_friend;	// 協力をしてくれた友達の数
		public int cooperate_guest;		// 協力をしてくれたゲストの数
		public int cooperate_reward_point;	// リーダースキルの評価点 integer
	}

	[System.Serializable]
	public class _RANKING_STAGE_PARTICIPATE_LIST_DATA
	{
		public int ranking_master_id;
		public int ranking_number;
		public int season_id;
		public int group_id;
		public int ranking;
		public int group_ranking;
		public long high_score;
		public int grade_point;
		public int master_title_id;
		public string master_title_name;
		public int ranking_category;
		public int ranking_type;
		public int ranking_type_attribution;
		public int ranking_timeattack;
		public string stage_name;
		public long ranking_start_at;
		public long ranking_end_at;
		public string banner_url;
		public string banner_url_close;
		public List<_prizeData> prizeData;
		public List<_prizeData> prizeDataGroup;
	}

	[System.Serializable]
	public class _prizeData
	{
		public int reward_category;
		public int reward_item_amount;
		public int reward_item_icon;
		public int reward_item_id;
		public int reward_item_level;
		public string subject;
		public _diver_info diver_info;
		public _item_info item_info;
	}
	[System.Serializable]
	public class _diver_info
	{
	    public int attribution;
		public int base_attack;
		public int base_heal;
		public int base_life;
		public int cost;
		public int grow_type;
		public int id;
		public int rarity;
		public string name;
	}
	[System.Serializable]
	public class _item_info
	{
		public int				id;					// ジェムステージ経験値ステータスアップ:1 コインステージレアリティステータスアップ:2 恒常ガシャ無料10回チケット:3　ガシャレアリティ閉鎖中レアリティステージ速せきシート:4　ガシャ交換券:5　属性ガシャ交換券:6　称号ガシャ交換券:7　AP回復:8　スタミナステージ速せきシート:9 
		public string			item_description;
		public int				item_effect;
		public int				item_icon;
		public string			item_name;
		public int				item_type;
	}

	[System.Serializable]
	public class _CURRENT_SEASON_GRADE_CHANGE_DATA
	{
		// 変更前。
		public int seasonId;					// ランクマスターのシーズンID
		public int gradePointBefore;			// 現在のシーズン ポイント整数
		public int gradeLevelBefore;			// 現在のシーズン 段位
		public int gradeRankBefore;				// 現在のシーズン ランク
		
		// 変更後。
		public int gradePointAfter;				// 現在のシーズン ポイント整数
		public int gradeLevelAfter;				// 現在のシーズン 段位
		public int gradeRankAfter;				// 現在のシーズン ランク
		public int gradePointLevelUpRemain;		// 段位が上がるまでのグレードポイント数
		
		public List<_gradeLevelUpRewardInfo> gradeLevelUpRewardInfo;
	}

	[System.Serializable]
	public class _gradeLevelUpRewardInfo
	{
		/// <summary>
		/// Numbered values for this reward's item_category; cast the int field to compare, e.g.
		/// (ITEM_CATEGORY)4 is DIVER.
		/// </summary>
		public enum ITEM_CATEGORY { GEM = 1, COIN = 2, GACHA_POINT = 3, DIVER = 4, ITEM = 5 }
		public int gacha_point;		// 	プレゼント報酬数	（値：報酬がジェムの場合は0）integer
		public int game_coin;		//	ゲームコイン報酬数 	（値：報酬がジェムの場合は0）integer
		public int game_gem;		//	ゲームジェム報酬数 	（値：報酬がジェムの場合は0）integer
		public int item_amount;		//	アイテム報酬数 	（値：報酬がアイテム以外場合は0）integer
		public int item_category;	//	アイテムカテゴリ	（DB参照）integer [1:ジェム, 2:コイン, 3:ガシャPt, 4: ガシャチャレンジ1: 5: ガシャチャレンジ2 ,6.ガシャチャレンジ3 ,]
		public int item_icon;		//	アイテムアイコンマスターID integer
		public _diver_info diver_info;	// ダイバー
		public _item_info  item_info;	// アイテム
	}

    [System.Serializable]
	public class Login
	{
		public int RESULT;										// ["name" : "RESULT", "type" : "int"]
		public int USER_ID;										// ["name" : "USER_ID", "type" : "int"]
		public _LOGIN_COUNT LOGIN_COUNT;
		public _LOGIN_BONUS_DATA  LOGIN_BONUS_DATA;				//
		public int IS_SEASON_CHANGED;
		public _COOPERATE_INFO COOPERATE_INFO;
		/// <summary>
		/// One entry per ranking stage in the reply; each carries its own start and end times and
		/// its prize lists.
		/// </summary>
		public List<_RANKING_STAGE_PARTICIPATE_LIST_DATA> RANKING_STAGE_PARTICIPATE_LIST_DATA;
		public _CURRENT_SEASON_GRADE_CHANGE_DATA CURRENT_SEASON_GRADE_CHANGE_DATA;
		public string ACCESS_TOKEN_REGEN;						// ["name" : "ACCESS_TOKEN_REGEN", "type" : "string"]

		/// <summary>
		/// Server time in the reply, passed to UpdateTime on every response.
		/// </summary>
		public long CURRENT_TIME;								// ["name" : "CURRENT_TIME", "type" : "long"]
	}

	/// <summary>
	/// Last parsed login reply, shared statically and overwritten by every Done whatever its
	/// result.
	/// </summary>
	public static Login Data;
    public override void Open()
	{
		sc = ServerClient.Instance;
		// The session ID comes from the session call's Done, and the token must already be stored,
		// as the token call does through UpdateToken.
		sc.createConnectPost_SID("/session/login/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + PushRegistrationID(), null);
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<Login>(res);
		UpdateTime(Data.CURRENT_TIME);
		// Runs before the result check, so a regenerated token in the reply is applied even when
		// RESULT is not 1.
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		// Only RESULT 1 counts as success; every other code falls through to false after
		// ResultCode has reported it.
		switch (Data.RESULT)
		{
		case 1:

			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
            }
            
            
			return true;
		}
		
		return false;
	}
}
