/*
 * Applies a parameter reinforcement, the limit-break of individual stats, to a diver. Open posts
 * to "/diver/reinforce/parameter/" with the session ID and token joined by "@" and followed by
 * currentStringParam. Done parses the reply into the static Data and records time, token and
 * result code. On RESULT 1 while the connection is active, it finds the diver by the returned
 * inventory ID. It overwrites level, exp, stats, skill level, promote values and counts, and level
 * caps, then sets money to GAME_COIN.
 */
using UnityEngine;

using LitJson;

public class SCAPI_DiverReinforcePrameter : SCAPI_Base
{
	[System.Serializable]
	public class DiverReinforceParameter
	{
		public	int							RESULT;					// SCAPI実行結果コード	
		public	int							GAME_COIN;				// ゴールド所持数
		public	int							USE_GAME_COIN;			// 消費ゴールド
		public	_REINFORCED_BASE_DIVER_DATA	REINFORCED_BASE_DIVER_DATA;
		public	string						ACCESS_TOKEN_REGEN;
		public	long						CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	[System.Serializable]
	public class _REINFORCED_BASE_DIVER_DATA
	{
		public	int id;															// ダイバーインベントリID
		public 	int diver_id;													// ダイバーID
		public 	string diver_name;												// ダイバー名
		public 	int diver_rarity;												// ダイバー稀少
		public 	int diver_cost;													// ダイバーコスト
		public 	int diver_base_life;											// ダイバー初期ライフ
		public 	int diver_base_attack;											// ダイバー初期アタック
		public 	int diver_base_heal;											// ダイバー初期ヒール
		public 	int diver_level;												// ダイバーレベル
		public 	int diver_exp;													// ダイバー経験値
		public 	int diver_life;													// ダイバーライフ
		public 	int diver_life_promote;											// ダイバーライフ限界突破
		public 	int diver_attack;												// ダイバーアタック
		public 	int diver_attack_promote;										// ダイバーアタック限界突破
		public 	int diver_heal;													// ダイバーヒール
		public 	int diver_heal_promote;											// ダイバーヒール限界突破
		public 	int diver_skill_auto;											// ダイバースキル発動条件
		public 	int diver_skill_auto_level;										// ダイバースキル発動パラメーター(コスト)
		public 	int diver_skill;												// ダイバースキル
		public 	int diver_skill_level;											// ダイバースキルレベル
		public 	int diver_overlap_reinforce_count;								// カード重ね強化回数
		public 	int diver_param_promote_count;									// パラメータ限界突破回数
		/// <summary>
		/// Copied into the save by this handler, whereas the reset handler carries no such field.
		/// </summary>
		public 	int diver_param_promote_reset_count;							// パラメータ限界突破リセット回数
		public 	int diver_category_id;											// ダイバーカテゴリID
		public 	int diver_attribution;											// ダイバー属性
		public 	int diver_attribution_sub;										// ダイバーサブ属性
		public 	int diver_grow_type;											// 育成タイプ
		public 	int diver_max_level;											// レベル限界
		public 	int diver_max_level_over;										// レベル限界限界突破上限
		public 	int diver_max_level_over_limit;									// レベル限界限界突破上限(レアリティ / 最終レベル)
		public 	int diver_evolve;												// 開放レベル
		public 	int diver_evolve_id;											// 進化後ダイバー
		public 	int diver_evolve_cost;											// 進化コスト
		public 	int diver_evolve_card1;											// 進化素材1(ダイバーID)
		public 	int diver_evolve_card2;											// 進化素材2(ダイバーID)
		public 	int diver_evolve_card3;											// 進化素材3(ダイバーID)
		public 	int diver_evolve_card4;											// 進化素材4(ダイバーID)
		public 	int diver_evolve_card5;											// 進化素材5(ダイバーID)
		/// <summary>
		/// From sell_flag through param_promote_reset_cost, these fields stay in Data and are not
		/// written to the save.
		/// </summary>
		public 	int sell_flag;													// 売却フラグ
		public 	int evolve_num;                                                 // 進化ナンバー
		public 	int evolve_num_status;                                          // 進化ナンバー昇格フラグ
		public 	int param_promote_grade;                                        // 限界突破グレード
		public 	int param_promote_evolve_flag;                                  // 限界突破進化フラグ
		public 	int	param_promote_evolve_id;                                    // 限界突破進化先DB-ID
		public 	int	param_promote_limit_count;                                  // 限界突破限界回数
		public 	int	param_promote_reset_cost;                                   // 限界突破リセット spot
		public	long created_at;												// 生成日時
	}

	// ダイバー強化パラメーター結果
	public static DiverReinforceParameter Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectPost_SID( "/diver/reinforce/parameter/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<DiverReinforceParameter>(res);

		// 処理時間記録
		this.UpdateTime(Data.CURRENT_TIME);
		// トークン記録
		this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
		// 結果コード記録
		this.ResultCode( Data.RESULT );

		if( Data.RESULT == 1 )	// 成功
		{
			if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.GameData	Game = SaveData.Data;

				// The index lookup comes first; the diver is updated through the record returned
				// for that index.
				int	Index = SaveData.DiverInventoryIDToIndex( Data.REINFORCED_BASE_DIVER_DATA.id );
				SaveData.DiverInfo	DInfo = SaveData.GetDiverInfoIndex( Index );
				// DiverID, Flag and overlap_count are not touched here, unlike the evolve
				// handlers, which also write DiverID and Flag.
				DInfo.Level = Data.REINFORCED_BASE_DIVER_DATA.diver_level;
				DInfo.Exp = Data.REINFORCED_BASE_DIVER_DATA.diver_exp;
				// hp, atk and heal take the current stat values, not the base_* values.
				DInfo.hp = Data.REINFORCED_BASE_DIVER_DATA.diver_life;
				DInfo.atk = Data.REINFORCED_BASE_DIVER_DATA.diver_attack;
				DInfo.heal = Data.REINFORCED_BASE_DIVER_DATA.diver_heal;
				DInfo.SkillLevel = Data.REINFORCED_BASE_DIVER_DATA.diver_skill_level;
				DInfo.diver_life_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote;
				DInfo.diver_attack_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote;
				DInfo.diver_heal_promote = Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote;
				DInfo.diver_param_promote_count = Data.REINFORCED_BASE_DIVER_DATA.diver_param_promote_count;
				DInfo.diver_param_promote_reset_count = Data.REINFORCED_BASE_DIVER_DATA.diver_param_promote_reset_count;
				DInfo.diver_max_level = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level;
				DInfo.diver_max_level_over = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level_over;
				DInfo.diver_max_level_over_limit = Data.REINFORCED_BASE_DIVER_DATA.diver_max_level_over_limit;
				// Money takes the server's absolute balance; USE_GAME_COIN is not subtracted.
				Game.Money = Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}
