/*
 * Applies a diver evolution. Open posts to the evolve endpoint, with the session ID and token
 * joined by "@" and followed by currentStringParam. Done parses the reply into the static Data and
 * records the server time, regenerated token and result code. On RESULT 1 while the connection is
 * active, it finds the local diver by the inventory ID that the server returns. It overwrites that
 * diver's ID, level, exp, skill level, stats and level-cap fields with the evolved values, and
 * sets the money total to the server's balance. Both classes mirror the reply's JSON keys, which
 * JsonMapper matches by field name.
 */
using UnityEngine;

using LitJson;

public class SCAPI_DiverEvolve : SCAPI_Base
{
	[System.Serializable]
	public class _NEW_DIVER
	{
		public	int id;													// ダイバーインベントリID
		public 	int user_id;											// ユーザーID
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
		public 	int diver_attack;										// ダイバーアタック
		public 	int diver_heal;											// ダイバーヒール
		public 	int diver_skill_auto;									// ダイバースキル発動条件
		public 	int diver_skill_auto_level;								// ダイバースキル発動パラメーター(コスト)
		public 	int diver_skill;										// ダイバースキル
		public 	int diver_skill_level;									// ダイバースキルレベル
		public 	int diver_overlap_reinforce_count;						// カード重ね強化回数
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

	public class DiverEvolve
	{
		public	int					RESULT;					// SCAPI実行結果コード	
		public	_NEW_DIVER			NEW_DIVER;				// 進化後のダイバーデータ
		public	int					DIVER_FIRST_ACQUIRE;	// 初めて進化をリクエストしたダイバー
		public	int					GAME_COIN;				// ゴールド所持数
		public	int					USE_GAME_COIN;			// 消費ゴールド
		public	string				ACCESS_TOKEN_REGEN;
		public	long				CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// ダイバー進化結果
	public static DiverEvolve Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectPost_SID( "/diver/evolve/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		// Data is overwritten on every reply, so after a failure it still holds the failed
		// response rather than the previous success.
		Data = JsonMapper.ToObject<DiverEvolve>(res);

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

				// The server's inventory ID is mapped to a local list index first, because
				// GetDiverInfoIndex works by position; the evolved diver keeps its inventory ID
				// while its DiverID changes.
				int	Index = SaveData.DiverInventoryIDToIndex( Data.NEW_DIVER.id );
				SaveData.DiverInfo	DInfo = SaveData.GetDiverInfoIndex( Index );
				// DiverID is replaced, because evolution turns the record into a different diver
				// ID.
				DInfo.DiverID = Data.NEW_DIVER.diver_id;
				DInfo.Level = Data.NEW_DIVER.diver_level;
				DInfo.Exp = Data.NEW_DIVER.diver_exp;
				DInfo.SkillLevel = Data.NEW_DIVER.diver_skill_level;
				// Flag is reset to 0 on every successful evolve.
				DInfo.Flag = 0;
				// hp, atk and heal take the diver_base_* values, not diver_life, diver_attack and
				// diver_heal.
				DInfo.hp = Data.NEW_DIVER.diver_base_life;
				DInfo.atk = Data.NEW_DIVER.diver_base_attack;
				DInfo.heal = Data.NEW_DIVER.diver_base_heal;
				DInfo.overlap_count = Data.NEW_DIVER.diver_overlap_reinforce_count;
				DInfo.diver_max_level = Data.NEW_DIVER.diver_max_level;
				DInfo.diver_max_level_over = Data.NEW_DIVER.diver_max_level_over;
				DInfo.diver_max_level_over_limit = Data.NEW_DIVER.diver_max_level_over_limit;

				// Money is set to the absolute GAME_COIN balance. USE_GAME_COIN is not subtracted
				// locally, so repeated replies cannot double-charge.
				Game.Money = Data.GAME_COIN;
			}
			return true;
		}
		return false;
	}
}
