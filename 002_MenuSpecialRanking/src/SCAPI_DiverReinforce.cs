/*
 * Applies a diver reinforcement, in which material cards feed a base diver. Open posts to the
 * reinforce endpoint, with the session ID and token joined by "@" and followed by
 * currentStringParam. Done parses the reply into the static Data and records time, token and
 * result code. On RESULT 1 while the connection is active, it copies the base diver's "after"
 * stats, its skill level and its new overlap count into the local record, and sets money to the
 * server balance.
 */
using UnityEngine;

using LitJson;

public class SCAPI_DiverReinforce : SCAPI_Base
{
	[System.Serializable]
	public class _BASE_DIVER
	{
		public	int diverAttackAfter;		// 強化後ダイバー攻撃力
		public	int diverExpAfter;			// 強化後ダイバー経験値
		public	int diverExpBefore;			// 強化前ダイバー経験値
		public	int diverHealAfter;			// 強化後ダイバー回復力
		public	int diverHealBefore;		// 強化前ダイバー回復力
		public	int diverInventoryId;		// 強化ダイバーインベントリID
		public	int diverLevelAfter;		// 強化後ダイバーLv
		public	int diverLevelBefore;		// 強化前ダイバーLv
		public	int diverLifeAfter;			// 強化後ダイバー体力
		public	int diverLifeBefore;		// 強化前ダイバー体力
		public	int skillLevel;				// 強化後ダイバーのスキルLv
	}

	[System.Serializable]
	public class _OVERLAP_REINFORCE_DATA
	{
		public	int	equalCardIdCount;							//  強化数
		public	int	baseDiverOverlapReinforceCountBefore;		//  強化前レベル
		public	int	baseDiverOverlapReinforceCountAfter;		//  強化後レベル
		public	int	diverOverlapReinforceCountChangeAmount;		//  強化数
	}

	//----------------------------------------
	//	ダイバー強化の結果
	//----------------------------------------
	[System.Serializable]
	public class DiverReinforce
	{
		public	int						RESULT;					// SCAPI実行結果コード	
		public	string					RESULT_TYPE;			// 重ねた側のダイバー強化完了
																// 強化の有無に関わらず遷移
		public	double					REINFORCE_RATE;			// ダイバー強化の確率
		public	int						GET_EXP;				// 獲得経験値
		public	int						GAME_COIN;				// ゴールド所持数
		public	int						USE_GAME_COIN;			// 消費ゴールド
		public	int						SKILL_LEVEL_UP_RATE;	// スキルレベルアップの確率
		public	_BASE_DIVER				BASE_DIVER;
		public	_OVERLAP_REINFORCE_DATA	OVERLAP_REINFORCE_DATA;
		public	string					ACCESS_TOKEN_REGEN;
		public	long					CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// ダイバー強化結果
	public static DiverReinforce Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectPost_SID( "/diver/reinforce/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<DiverReinforce>(res);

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

				// The diver is found by diverInventoryId; its DiverID is left unchanged, because
				// reinforcement does not change the diver's identity.
				int	Index = SaveData.DiverInventoryIDToIndex( Data.BASE_DIVER.diverInventoryId );
				SaveData.DiverInfo	DInfo = SaveData.GetDiverInfoIndex( Index );
				DInfo.Level = Data.BASE_DIVER.diverLevelAfter;
				DInfo.Exp = Data.BASE_DIVER.diverExpAfter;
				DInfo.hp = Data.BASE_DIVER.diverLifeAfter;
				DInfo.atk = Data.BASE_DIVER.diverAttackAfter;
				DInfo.heal = Data.BASE_DIVER.diverHealAfter;
				DInfo.SkillLevel = Data.BASE_DIVER.skillLevel;
				// The overlap count comes from a separate nested object, so the reply must carry
				// both BASE_DIVER and OVERLAP_REINFORCE_DATA.
				DInfo.overlap_count = Data.OVERLAP_REINFORCE_DATA.baseDiverOverlapReinforceCountAfter;

				// GAME_COIN is the balance after the cost; USE_GAME_COIN is not applied locally.
				Game.Money = Data.GAME_COIN;

			}
			return true;
		}
		return false;
	}
}
