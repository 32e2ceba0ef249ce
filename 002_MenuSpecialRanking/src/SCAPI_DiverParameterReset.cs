/*
 * Resets a diver's parameter limit-break and syncs the result. Open posts to the reset endpoint,
 * with the session ID and token joined by "@" and followed by currentStringParam. Done parses the
 * reply into the static Data and records time, token and result code. On RESULT 1 while the
 * connection is active, it overwrites the matching local diver with the returned record, including
 * its promote values and counts. It then copies gem balances into the save by currency ID.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class SCAPI_DiverParameterReset : SCAPI_Base
{
	[System.Serializable]
	public class _BASE_DIVER_DATA
	{
		public	int id;													// ダイバーインベントリID
		public int user_id;												// ユーザーインベントリID
		public 	int diver_id;											// ダイバーID
		public 	string diver_name;										// ダイバー名
		public 	int diver_rarity;										// ダイバー稀少
		public 	int diver_cost;											// ダイバーコスト
		public 	int diver_base_life;									// ダイバー初期ライフ
		public 	int diver_base_attack;									// ダイバー初期アタック
		public 	int diver_base_heal;									// ダイバー初期ヒール
		public 	int diver_level;										// ダイバーレベル
		public 	int diver_exp;											// ダイバー経験値
		public 	int diver_life;											// ダイバーライフ
		public 	int diver_life_promote;									// ダイバーライフ限界突破
		public 	int diver_attack;										// ダイバーアタック
		public 	int diver_attack_promote;								// ダイバーアタック限界突破
		public 	int diver_heal;											// ダイバーヒール
		public 	int diver_heal_promote;									// ダイバーヒール限界突破
		public 	int diver_skill_auto;									// ダイバースキル発動条件
		public 	int diver_skill_auto_level;								// ダイバースキル発動パラメーター(コスト)
		public 	int diver_skill;										// ダイバースキル
		public 	int diver_skill_level;									// ダイバースキルレベル
		public 	int diver_overlap_reinforce_count;						// カード重ね強化回数
		public 	int diver_param_promote_count;							// パラメータ限界突破回数
		public 	int diver_category_id;									// ダイバーカテゴリID
		public 	int diver_attribution;									// ダイバー属性
		public 	int diver_attribution_sub;								// ダイバーサブ属性
		public 	int diver_grow_type;									// 育成タイプ
		public 	int diver_max_level;									// レベル限界
		public 	int diver_max_level_over;								// レベル限界限界突破上限
		public 	int diver_max_level_over_limit;							// レベル限界限界突破上限(レアリティ / 最終レベル)
		public 	int diver_evolve;										// 開放レベル
		public 	int diver_evolve_id;									// 進化後ダイバー
		public 	int diver_evolve_cost;									// 進化コスト
		public 	int diver_evolve_card1;									// 進化素材1(ダイバーID)
		public 	int diver_evolve_card2;									// 進化素材2(ダイバーID)
		public 	int diver_evolve_card3;									// 進化素材3(ダイバーID)
		public 	int diver_evolve_card4;									// 進化素材4(ダイバーID)
		public 	int diver_evolve_card5;									// 進化素材5(ダイバーID)
		public	long created_at;										// 生成日時
	}

	[System.Serializable]
	public class _GEM_BALANCE_LISTS
	{
		public	int	currency_id;
		public	int	currency_balance;
	}

	//----------------------------------------
	//	ダイバー限界突破リセットの結果
	//----------------------------------------
	public class DiverParameterReset
	{
		public	int							RESULT;					// SCAPI実行結果コード	
		public	_BASE_DIVER_DATA			BASE_DIVER_DATA;		// 限界突破リセット後のダイバーデータ
		/// <summary>
		/// Pre-initialised, so the foreach in Done runs zero times instead of failing when the key
		/// is absent.
		/// </summary>
		public	List<_GEM_BALANCE_LISTS>	GEM_BALANCE_LISTS = new List<_GEM_BALANCE_LISTS>();
		public	int							GEM_BALANCE;			// リセットに必要なジェム(spot)数
		public	string						ACCESS_TOKEN_REGEN;
		public	long						CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// ダイバー限界突破リセット結果
	public static DiverParameterReset Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectPost_SID( "/diver/reinforce/parameter/reset/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<DiverParameterReset>(res);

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

				// The inventory ID is mapped to a local index before the record is fetched; the
				// diver must already exist locally.
				int	Index = SaveData.DiverInventoryIDToIndex( Data.BASE_DIVER_DATA.id );
				SaveData.DiverInfo	DInfo = SaveData.GetDiverInfoIndex( Index );
				DInfo.DiverID = Data.BASE_DIVER_DATA.diver_id;
				DInfo.Level = Data.BASE_DIVER_DATA.diver_level;
				DInfo.Exp = Data.BASE_DIVER_DATA.diver_exp;
				DInfo.SkillLevel = Data.BASE_DIVER_DATA.diver_skill_level;
				DInfo.Flag = 0;
				// Here hp, atk and heal take the current diver_life, diver_attack and diver_heal,
				// not the base_* values used by the evolve handlers.
				DInfo.hp = Data.BASE_DIVER_DATA.diver_life;
				DInfo.atk = Data.BASE_DIVER_DATA.diver_attack;
				DInfo.heal = Data.BASE_DIVER_DATA.diver_heal;
				DInfo.overlap_count = Data.BASE_DIVER_DATA.diver_overlap_reinforce_count;
				// The promote values and count are copied so that the reset limit-break is visible
				// locally; diver_param_promote_reset_count is not part of this record.
				DInfo.diver_life_promote = Data.BASE_DIVER_DATA.diver_life_promote;
				DInfo.diver_attack_promote = Data.BASE_DIVER_DATA.diver_attack_promote;
				DInfo.diver_heal_promote = Data.BASE_DIVER_DATA.diver_heal_promote;
				DInfo.diver_param_promote_count = Data.BASE_DIVER_DATA.diver_param_promote_count;
				DInfo.diver_max_level = Data.BASE_DIVER_DATA.diver_max_level;
				DInfo.diver_max_level_over = Data.BASE_DIVER_DATA.diver_max_level_over;
				DInfo.diver_max_level_over_limit = Data.BASE_DIVER_DATA.diver_max_level_over_limit;

				// Balances are absolute. currency_id 1 sets GiftPoint, 3 sets BuyPoint, and 2 or
				// any other ID changes nothing. For example, [{1,50},{3,20}] gives GiftPoint 50
				// and BuyPoint 20.
				foreach( _GEM_BALANCE_LISTS gem in Data.GEM_BALANCE_LISTS )
				{
					switch( gem.currency_id )
					{
						case 1:	Game.GiftPoint = gem.currency_balance; break;
						case 2:	break;
						case 3:	Game.BuyPoint = gem.currency_balance; break;
					}
				}
				Data.GEM_BALANCE = Data.GEM_BALANCE;
			}
			return true;
		}
		return false;
	}
}
