/*
 * Starts a ranking-stage play. Open posts to the ranking start endpoint with specialStage set.
 * DoneWrapping parses the response into this class's own static Data, which hides the base class's
 * Data, and copies the shared fields into a DoneWrapper for the base class to process.
 * SCAPI_GameResultRanking.MakeScoreString later reads the sid from this Data.
 */
using UnityEngine;
using System;

public class SCAPI_GameStartRanking : SCAPI_GameStart
{
	/// <summary>
	/// Replaced on each response, and its STAGE_SCORE supplies the sid used to encode the ranking
	/// result.
	/// </summary>
	public static GameStartRanking Data = new GameStartRanking ();

	// ゲーム開始時乱数の取得
	public override void Open ()
	{
		specialStage = true;
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID_EBP("/rankingstage/start/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP);
	}

	protected override DoneWrapper DoneWrapping (string res)
	{
		Data = LitJson.JsonMapper.ToObject<GameStartRanking> (res);
		DoneWrapper wrapper = new DoneWrapper ();
		wrapper.CURRENT_TIME = Data.CURRENT_TIME;
		wrapper.ACCESS_TOKEN_REGEN = Data.ACCESS_TOKEN_REGEN;
		wrapper.RESULT = Data.RESULT;
		wrapper.TREASURE_BOX1_DROP = Data.TREASURE_BOX1_DROP;
		wrapper.TREASURE_BOX2_DROP = Data.TREASURE_BOX2_DROP;
		wrapper.TREASURE_BOX3_DROP = Data.TREASURE_BOX3_DROP;
		wrapper.TREASURE_BOX4_DROP = Data.TREASURE_BOX4_DROP;
		// GameStartRanking has no goddess piece field, so the wrapper is given 0 for it.
		wrapper.DROP_GODDESS_PIECE_TYPE = 0;
		return wrapper;
	}

	/// <summary>
	/// Score coefficients sent by the ranking start response; diverRarityOverDivePointScoreMagnify
	/// is the only one with a non-zero default, 1.
	/// </summary>
	[Serializable]
	public class _RANKING_STAGE_PLAY_COEFFICIENT
	{
		public int ranking_type;				// ランキング種別
		public int ranking_type_attribution;	// ランキング属性
		public double score_rarity_base;	// レアリティ計算式底
		public double score_rarity_pow;		// レアリティ計算式累乗
		public double score_over_kill_pow;	// オーバーキル計算式累乗
		public double score_over_kill_max;	// オーバーキル度上限定数
		public double score_1turn_kill_bonus_rate;	// ワンターンキル計算式倍率
		public double score_18_bonus_rate;	// ステージ18クリア計算式倍率
		public double attribution_bonus;	// 属性一致者コイン加算計算式倍率
		public double overdive1_1;	// オーバーダイブ1回目　大威力
		public double overdive1_2;	// オーバーダイブ1回目　威力
		public double overdive1_3;	// オーバーダイブ1回目　高威力
		public double overdive1_4;	// オーバーダイブ1回目　強威力
		public double overdive2_1;	// オーバーダイブ2回目　大威力
		public double overdive2_2;	// オーバーダイブ2回目　威力
		public double overdive2_3;	// オーバーダイブ2回目　高威力
		public double overdive2_4;	// オーバーダイブ2回目　強威力
		public double diverRarityOverDivePointScoreMagnify = 1;
	}

	/// <summary>
	/// RESULT, CURRENT_TIME, ACCESS_TOKEN_REGEN and the four drop flags are passed on through
	/// DoneWrapping, and the other fields are reached only through Data.
	/// </summary>
	[Serializable]
	public class GameStartRanking
	{
		public int RESULT;						// サーバの処理結果(1=成功、2～=エラー)
		public string ERROR_MESSAGE;
		public string ACCESS_TOKEN_REGEN;		// ACCESS_TOKENのリジェネレート値
		public long CURRENT_TIME;	 			// サーバ時間(UnixTime)
		public long PLAY_LOG_ID;	 			// プレイログID
		public int CLIENT_MONITOR;	 			// クライアント側改竄検知(1=発動する、0=発動しない)
		public int USER_AP;			 			// ユーザーの保有AP
		public long AP_RECOVERY_AT;	 			// AP全回復する時間(UnixTime)
		public int DIVER_INVENTORY_REMAIN_COUNT;	// 最大所持数まであと何ダイバーを所持できるか
		public bool TREASURE_BOX1_DROP; //宝箱1ドロップ判定
		public bool TREASURE_BOX2_DROP; //宝箱2ドロップ判定
		public bool TREASURE_BOX3_DROP; //宝箱3ドロップ判定
		public bool TREASURE_BOX4_DROP; //宝箱4ドロップ判定
		public _REWARD_ITEM_DATAS REWARD_ITEM_DATAS;	// アイテムドロップ抽選結果
		public _STAGE_SCORE STAGE_SCORE;	// ステージスコア
		public _SKILL_CHARGE_TICKET_STOCK SKILL_CHARGE_TICKET_STOCK;
		public _RANKING_STAGE_PLAY_COEFFICIENT RANKING_STAGE_PLAY_COEFFICIENT = null; // ランキングステージのスコア計算係数
	}
}
