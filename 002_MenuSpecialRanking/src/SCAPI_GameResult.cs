/*
 * Sends an encoded stage score to the server and applies the game result response to the local
 * save data. MakeScoreString must run first: it XOR-encodes the score with the sid from the start
 * response and stores it in the static STAGE_SCORE, which Open serializes, hashes and posts. Done
 * parses the response into the static Data and four static reward lists, then updates AP, rank,
 * money, diver stats and rewards in SaveData. The specialStage flag, set by subclass Open methods,
 * makes Done read rewards from their item_* fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class SCAPI_GameResult : SCAPI_Base
{
	public static string EBP;
	public static string CS2;
	public bool specialStage = false;
	/// <summary>
	/// Appended to the score JSON and timestamp in Open before hashing into cs2, so changing it
	/// changes every hash sent.
	/// </summary>
	protected readonly string md5Key = "YOUR_SCORE_HASH_KEY"; // スコア検証ハッシュ用の鍵

	public static GameResult Data = new GameResult ();
	public static List<_REWARD> DataReward = new List<_REWARD> ();
	public static List<_REWARD> DataRewardFirst = new List<_REWARD> ();
	public static List<_REWARD> DataRewardComp = new List<_REWARD> ();
	public static List<_REWARD> DataLuckReward = new List<_REWARD> ();

	/// <summary>
	/// This single static instance is shared with SCAPI_GameResultRanking, because a static field
	/// belongs to the declaring class and is the same for its subclasses; MakeScoreString fills it
	/// and Open reads it.
	/// </summary>
	static protected _STAGE_SCORE STAGE_SCORE = new _STAGE_SCORE ();

	/// <summary>
	/// Sums the character codes of key, XORs the sum with rnd, and XORs value with that result, so
	/// a second call with the same rnd and key restores the value. For rnd 5 and key "a": 97 ^ 5 =
	/// 100, and a value of 1000 becomes 1000 ^ 100 = 908.
	/// </summary>
	static protected long encryptVaule (int rnd, string key, long value)
	{
		int ke = 0;
		char c;
		foreach (var chara in key) {
			c = chara;
			ke += c;
		}
		int encryptKey = ke ^ rnd;
		long encVal = value ^ encryptKey;
		return encVal;
	}

	/// <summary>
	/// Encodes each score field in place, using the field name as key, so the caller's object is
	/// changed and then stored by reference. If either the score or the start response's
	/// STAGE_SCORE is null, an empty RES_STAGE_SCORE is stored and nothing is encoded. Calling this
	/// twice on the same object undoes the encoding.
	/// </summary>
	static public void MakeScoreString (RES_STAGE_SCORE score)
	{
		if (score != null && SCAPI_GameStart.Data.STAGE_SCORE != null) {
			int rnd = SCAPI_GameStart.Data.STAGE_SCORE.sid;

			score.a = encryptVaule (rnd, "a", score.a);
			score.b = encryptVaule (rnd, "b", score.b);
			score.c = encryptVaule (rnd, "c", score.c);
			if (null != score.d) {
				foreach (var phase in score.d) {
					phase.d1 = encryptVaule (rnd, "d1", phase.d1);
					phase.d2 = encryptVaule (rnd, "d2", phase.d2);
				}
			}

			STAGE_SCORE.STAGE_SCORE = score;
		} else {
			STAGE_SCORE.STAGE_SCORE = new RES_STAGE_SCORE ();
		}
	}

	/// <summary>
	/// Sends whatever MakeScoreString last stored. The order matters: cs2 is set before STAGE_SCORE
	/// is serialized into EBP, so the posted body carries the hash of its own score part.
	/// </summary>
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		long ts = sc.ServerTime;
		string timestampS = ts.ToString ();
		string scoreString = LitJson.JsonMapper.ToJson (STAGE_SCORE.STAGE_SCORE);
		// Spaces, line feeds and carriage returns are removed so the hashed text has no
		// whitespace, however the JSON was formatted.
		scoreString = Regex.Replace (scoreString, " ", string.Empty);
		scoreString = Regex.Replace (scoreString, "\n", string.Empty);
		scoreString = Regex.Replace (scoreString, "\r", string.Empty);
		STAGE_SCORE.cs2 = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash (scoreString + timestampS + md5Key, 5);
		EBP = LitJson.JsonMapper.ToJson (STAGE_SCORE);
		// The same timestamp string that went into the hash is passed along with the request.
		sc.createConnectPost_SID_EBP ("/game/result/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP, timestampS);
	}

	/// <summary>
	/// Indexes 1 to 3 map to diver2 to diver4, and any other index, including 0 or negatives, falls
	/// back to diver1. GetLevelBefore and GetOverlapCount use the same mapping. The chosen slot is
	/// read directly, so it must be non-null in Data.
	/// </summary>
	public static int GetExpBefore (int index)
	{
		switch (index) {
		case 1:
			return Data.DIVER_LEVELUP_DATAS.diver2.diverExpBefore;
		case 2:
			return Data.DIVER_LEVELUP_DATAS.diver3.diverExpBefore;
		case 3:
			return Data.DIVER_LEVELUP_DATAS.diver4.diverExpBefore;
		default:
			return Data.DIVER_LEVELUP_DATAS.diver1.diverExpBefore;
		}
	}

	public static int GetLevelBefore (int index)
	{
		switch (index) {
		case 1:
			return Data.DIVER_LEVELUP_DATAS.diver2.diverLevelBefore;
		case 2:
			return Data.DIVER_LEVELUP_DATAS.diver3.diverLevelBefore;
		case 3:
			return Data.DIVER_LEVELUP_DATAS.diver4.diverLevelBefore;
		default:
			return Data.DIVER_LEVELUP_DATAS.diver1.diverLevelBefore;
		}
	}

	public static int GetOverlapCount (int index)
	{
		switch (index) {
		case 1:
			return Data.DIVER_LEVELUP_DATAS.diver2.diver_overlap_reinforce_count;
		case 2:
			return Data.DIVER_LEVELUP_DATAS.diver3.diver_overlap_reinforce_count;
		case 3:
			return Data.DIVER_LEVELUP_DATAS.diver4.diver_overlap_reinforce_count;
		default:
			return Data.DIVER_LEVELUP_DATAS.diver1.diver_overlap_reinforce_count;
		}
	}

	// レベルアップ後のダイバー情報を保存データに反映
	private void setParam (int index, _DIVER_LEVELUP lvup)
	{
		// Overwrites level, exp, hp, attack, heal and overlap count of the save entry at index
		// with the response's after values; the before values are not written.
		SaveData.GameData save = SaveData.Data;
		save.diverList [index].Level = lvup.diverLevelAfter;
		save.diverList [index].Exp = lvup.diverExpAfter;
		save.diverList [index].hp = lvup.diverLifeAfter;
		save.diverList [index].atk = lvup.diverAttackAfter;
		save.diverList [index].heal = lvup.diverHealAfter;
		save.diverList [index].overlap_count = lvup.diver_overlap_reinforce_count;
	}

	private void getReward (List<_REWARD> rew, _REWARD dat)
	{
		// Special stage responses carry the reward in the item_* fields, so these are copied into
		// the generic fields before the category check below uses them.
		if (specialStage) {
			dat.boxIcon = dat.treasurebox_icon;
			dat.category = dat.item_category;
			dat.itemIcon = dat.item_icon;
			dat.itemId = dat.item_id;
			dat.itemLevel = dat.item_level;
			dat.amount = dat.item_amount;
		}
		rew.Add (dat);
		// Category 2 rewards are subtracted from GET_STAGE_COIN, which Done seeds with GET_COIN
		// before any reward is added. With GET_COIN 500 and one category 2 box of 200,
		// GET_STAGE_COIN ends at 300.
		switch (dat.category) {
		case 2:
			Data.GET_STAGE_COIN -= dat.amount;
			break;
		}
	}

	private void getLuckReward (List<_REWARD> rew, _REWARD dat)
	{
		// Uses the same item_* mapping as getReward, but lucky rewards never reduce
		// GET_STAGE_COIN.
		if (specialStage) {
			dat.boxIcon = dat.treasurebox_icon;
			dat.category = dat.item_category;
			dat.itemIcon = dat.item_icon;
			dat.itemId = dat.item_id;
			dat.itemLevel = dat.item_level;
			dat.amount = dat.item_amount;
		}
		rew.Add (dat);
	}

	public override bool Done (string res)
	{
		// The lists are replaced before parsing, so a failed response leaves them empty instead of
		// holding the previous result.
		DataReward = new List<_REWARD> ();
		DataRewardFirst = new List<_REWARD> ();
		DataRewardComp = new List<_REWARD> ();
		DataLuckReward = new List<_REWARD> ();
		Data = LitJson.JsonMapper.ToObject<GameResult> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		// Time and token are updated and the result code reported before RESULT is checked, so
		// they apply even when the call fails; only a RESULT of 1 goes on.
		ResultCode (Data.RESULT);
		if (Data.RESULT != 1) {
			return false;
		}

		// When ConnectActive is false, the parsed Data is kept but nothing is written to SaveData
		// and the reward lists stay empty, yet Done still returns true.
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			SaveData.GameData save = SaveData.Data;
			// A response without USER_DATA returns success without touching the save; otherwise
			// rankup_data is read without a null check.
			if (Data.USER_DATA == null) {
				return true;
			}
			save.ap = Data.USER_DATA.ap;
			save.ap_recovery_at = Data.USER_DATA.ap_recovery_at;
			save.rankupNowExp = (int)Data.USER_DATA.rankup_data.current_rank_exp_min;
			save.rankupRemainExp = Data.USER_DATA.rankup_data.remain_exp;
			save.rankupNextExp = Data.USER_DATA.rankup_data.rankup_target_exp;
			save.Exp = Data.USER_DATA.exp;
			if (Data.GET_GEM > 0) {
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.GALLEREX_BANK_INFO);
			}
			save.apMax = Data.USER_AP_MAX_AFTER;
			save.partyCost = Data.USER_PARTY_COST_AFTER;
			save.friendMax = Data.USER_FRIEND_NUM_MAX_AFTER;
			save.playerRank = Data.USER_RANK_AFTER;
			// Money, gacha points and inventory size are added to the saved values, while AP max,
			// party cost, friend max and rank above are overwritten with the after values.
			save.Money += Data.GET_COIN;
			save.GachaPoint += Data.GET_GACHA_POINT;
			save.CardMax += Data.DIVER_INVENTORY_EXPAND_AMOUNT;
			// Must be set before the rewards below, so that getReward can subtract category 2
			// amounts from it.
			Data.GET_STAGE_COIN = Data.GET_COIN;

			int index;
			if (Data.DIVER_LEVELUP_DATAS.diver1 != null) {
				// Only a positive index from DiverInventoryIDToIndex is applied; a result of 0 or
				// below leaves the save untouched for that diver.
				index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver1.diverInventoryId);
				if (index > 0) {
					setParam (index, Data.DIVER_LEVELUP_DATAS.diver1);
				}
			}
			if (Data.DIVER_LEVELUP_DATAS.diver2 != null) {
				index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver2.diverInventoryId);
				if (index > 0) {
					setParam (index, Data.DIVER_LEVELUP_DATAS.diver2);
				}
			}
			if (Data.DIVER_LEVELUP_DATAS.diver3 != null) {
				index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver3.diverInventoryId);
				if (index > 0) {
					setParam (index, Data.DIVER_LEVELUP_DATAS.diver3);
				}
			}
			if (Data.DIVER_LEVELUP_DATAS.diver4 != null) {
				index = SaveData.DiverInventoryIDToIndex (Data.DIVER_LEVELUP_DATAS.diver4.diverInventoryId);
				if (index > 0) {
					setParam (index, Data.DIVER_LEVELUP_DATAS.diver4);
				}
			}

			// 宝箱報酬
			if (Data.REWARD_DATAS.treasurebox1Reward != null) {
				getReward (DataReward, Data.REWARD_DATAS.treasurebox1Reward);
			}
			if (Data.REWARD_DATAS.treasurebox2Reward != null) {
				getReward (DataReward, Data.REWARD_DATAS.treasurebox2Reward);
			}
			if (Data.REWARD_DATAS.treasurebox3Reward != null) {
				getReward (DataReward, Data.REWARD_DATAS.treasurebox3Reward);
			}
			if (Data.REWARD_DATAS.treasurebox4Reward != null) {
				getReward (DataReward, Data.REWARD_DATAS.treasurebox4Reward);
			}
			if (Data.REWARD_DATAS.stageFirstClear != null) {
				getReward (DataRewardFirst, Data.REWARD_DATAS.stageFirstClear);
			}
			if (Data.REWARD_DATAS.treasureboxFirstCompleted != null) {
				getReward (DataRewardComp, Data.REWARD_DATAS.treasureboxFirstCompleted);
			}
			// The special-stage first clear reward goes into the same DataRewardFirst list as
			// stageFirstClear, after it.
			if (specialStage && Data.REWARD_DATAS.stageFirstClearReward != null) {
				getReward (DataRewardFirst, Data.REWARD_DATAS.stageFirstClearReward);
			}

			// 重ね強化ラッキー報酬
			if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare1 != null) {
				getLuckReward (DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare1);
			}
			if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare2 != null) {
				getLuckReward (DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardRare2);
			}
			if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver1 != null) {
				getLuckReward (DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver1);
			}
			if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver2 != null) {
				getLuckReward (DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardSilver2);
			}
			if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold1 != null) {
				getLuckReward (DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold1);
			}
			if (Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold2 != null) {
				getLuckReward (DataLuckReward, Data.OVERLAP_REINFORCE_LUCKY_REWARD.luckyRewardGold2);
			}
		}
		return true;
	}


	/// <summary>
	/// current_rank_exp_min is a double and is truncated to int when Done saves it.
	/// </summary>
	[Serializable]
	public class _rankup_data
	{
		public double current_rank_exp_min;
		public int remain_exp;
		public int rankup_target_exp;
	}

	/// <summary>
	/// Holds a reward under two sets of names, and getReward copies the treasurebox_icon and item_*
	/// values into the generic fields for special stages. category defaults to -1, so a reward with
	/// no category never matches the coin deduction in getReward.
	/// </summary>
	[Serializable]
	public class _REWARD
	{
		public int category = -1;
		public int boxIcon = 0;
		public int itemIcon = 0;
		public int itemId = 0;
		public int itemLevel = 0;
		public int amount;
		public int totalCount; // 確定枠報酬ガチャの総数
		public bool isNewDiver = false; // ガチャで新規ダイバーを獲得したか
		public int treasurebox_icon = 0;
		public int item_category;
		public int item_icon;
		public int item_id;
		public int item_level;
		public int item_amount;
	}

	public class _REWARD_DATAS
	{
		public _REWARD stageFirstClear;
		public _REWARD treasureboxFirstCompleted;
		public _REWARD treasurebox1Reward;
		public _REWARD treasurebox2Reward;
		public _REWARD treasurebox3Reward;
		public _REWARD treasurebox4Reward;
		public _REWARD stageFirstClearReward;
	}

	/// <summary>
	/// Done writes only the after values to the save, while GetExpBefore and GetLevelBefore expose
	/// some of the before values.
	/// </summary>
	public class _DIVER_LEVELUP
	{
		public int diverInventoryId;
		public int diverLevelBefore;
		public int diverExpBefore;
		public int diverLifeBefore;
		public int diverHealBefore;
		public int diverLevelAfter;
		public int diverExpAfter;
		public int diverLifeAfter;
		public int diverAttackAfter;
		public int diverHealAfter;
		public int diver_overlap_reinforce_count;
	}

	/// <summary>
	/// Each slot starts null, and Done checks each one before looking up its inventory index.
	/// </summary>
	public class _DIVER_LEVELUP_DATAS
	{
		public _DIVER_LEVELUP diver1 = null;
		public _DIVER_LEVELUP diver2 = null;
		public _DIVER_LEVELUP diver3 = null;
		public _DIVER_LEVELUP diver4 = null;
	}

	/// <summary>
	/// Of these fields, Done reads only ap, ap_recovery_at, exp and rankup_data.
	/// </summary>
	public class _USER_DATA
	{
		public int user_id;
		public string fb_id;
		public string language_code;
		public string user_name;
		public string invite_code;
		public int rank;
		public int exp;
		public int stage_clear;
		public int stage_unlocked;
		public int gacha_point;
		public int game_coin;
		public int ap;
		public int ap_max;
		public long ap_recovery_at;
		public double ap_recovery_interval;
		public int cost;
		public int diver_inventory_max;
		public int friend_num_max;
		public int friend_request_flag;
		public int tutorial_flag;
		public long last_login_at;
		public long last_play_at;
		public int login_count_day_cons;
		public int login_count_day_accu;
		public long created_at;
		public long updated_at;
		public _rankup_data rankup_data;
	}

	public class _OVERLAP_REINFORCE_LUCKY_REWARD
	{
		public _REWARD luckyRewardRare1;
		public _REWARD luckyRewardRare2;
		public _REWARD luckyRewardSilver1;
		public _REWARD luckyRewardSilver2;
		public _REWARD luckyRewardGold1;
		public _REWARD luckyRewardGold2;
	}

	// 女神のかけら報酬を得る送信（ガチャの女神）
	public class _GODDESS_UNLOCKED
	{
		public int goddessId;
		public int goddessInventoryId;
	}

	// 女神のかけら報酬を得る送信（魔法使いの女神）
	public class _GET_WITCH_DIVER
	{
		public int id;
	}

	// 変身魔法報酬送信
	public class _COOPERATOR_DATA
	{
		public int cooperatorUserId;
		public double cooperatorRewardPoint;
	}

	// ハイスコア
	public class _SCORE_DATA
	{
		public long score;
		public long scoreBase;
		public long scoreSetEffectBonus;
		public int stars;
		public int beforeStars;
		public int isHighScore;
		public int isGetNewStars;
		public int beforeTotalStars;
	}

	public class _SCORE_REWARD_DATA
	{
		public int stars;
		public int category;
		public int itemIcon;
		public int itemId;
		public int itemLevel;
		public int amount;
	}

	[Serializable]
	public class _CURRENT_SEASON_GRADE_CHANGE_DATA
	{
		public int seasonId;		// シーズンID
		public int gradePointBefore;// 変更前のポイント
		public int gradeLevelBefore;// 変更前グレードLv
		public int gradeRankBefore;	// 変更前クラス
		public int gradePointAfter;	// 変更後のポイント
		public int gradeLevelAfter;	// 変更後グレードLv
		public int gradeRankAfter;	// 変更後クラス
		public int gradePointLevelUpRemain;	// 次のグレードLvまで
		public List<_gradeLevelUpRewardInfo> gradeLevelUpRewardInfo;
	}

	[Serializable]
	public class _gradeLevelUpRewardInfo
	{
		public int gacha_point;
		public int game_coin;
		public int game_gem;
		public int item_amount;
		public int item_category;
		public int item_icon;
		public _diver_info diver_info;
		public _item_info item_info;
	}

	[Serializable]
	public class _diver_info
	{
		public int attribution;	// 属性
		public int base_attack;	// 基礎攻撃
		public int base_heal;	// 基礎回復
		public int base_life;	// 基礎ヒットポイント
		public int cost;	// 金額
		public int grow_type;	// 成長率
		public int id;		// マスターID
		public int rarity;	// レアリティ
		public string name;	// ダイバー名
	}

	[Serializable]
	public class _item_info
	{
		public int id;		// アイテムマスターID
		public string item_description;	// アイテム説明
		public int item_effect;	// アイテム効果
		public int item_icon;	// アイコン
		public string item_name;	// アイテム名
		public int item_type;	// アイテム種別
	}

	/// <summary>
	/// Done treats a RESULT of 1 as success. The nested objects get non-null defaults, which Done
	/// dereferences for rewards, diver data and lucky rewards without checking them first.
	/// </summary>
	[Serializable]
	public class GameResult
	{
		public int RESULT;
		public int GET_RANK_EXP;
		public int GET_COIN;
		public int GET_GEM;
		public int GET_GRADE_POINT;
		public int GET_STAGE_COIN;
		public int GET_GACHA_POINT;
		public int GET_GACHA_POINT_COOPERATOR_USE_REWARD;
		public int GET_DIVER_EXP;
		public int DIVER_INVENTORY_EXPAND_AMOUNT;
		public int USER_RANK_BEFORE;
		public int USER_EXP_BEFORE;
		public int USER_AP_MAX_BEFORE;
		public int USER_PARTY_COST_BEFORE;
		public int USER_FRIEND_NUM_MAX_BEFORE;
		public int USER_RANK_AFTER;
		public int USER_EXP_AFTER;
		public int USER_AP_MAX_AFTER;
		public int USER_PARTY_COST_AFTER;
		public int USER_FRIEND_NUM_MAX_AFTER;
		public int STAGE_FIRST_CLEAR;
		public int TREASURE_BOX_FIRST_COMPLETE;
		public _USER_DATA USER_DATA;
		public int GET_GODDESS_PIECE_TYPE;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public int GET_COIN_OVERLAP_REINFORCE_LUCKY;
		public int GET_GACHA_POINT_OVERLAP_REINFORCE_LUCKY;
		public string GODDESS_RESULT_MESSAGE;
		public _CURRENT_SEASON_GRADE_CHANGE_DATA CURRENT_SEASON_GRADE_CHANGE_DATA;
		public _REWARD_DATAS REWARD_DATAS = new _REWARD_DATAS ();
		public _DIVER_LEVELUP_DATAS DIVER_LEVELUP_DATAS = new _DIVER_LEVELUP_DATAS ();
		public _GODDESS_UNLOCKED GODDESS_UNLOCKED = new _GODDESS_UNLOCKED ();
		public _GET_WITCH_DIVER GET_WITCH_DIVER = new _GET_WITCH_DIVER ();
		public _COOPERATOR_DATA COOPERATOR_DATA = new _COOPERATOR_DATA ();
		public _SCORE_DATA SCORE_DATA = new _SCORE_DATA ();
		public _SCORE_REWARD_DATA SCORE_REWARD_DATAS = new _SCORE_REWARD_DATA ();
		public _OVERLAP_REINFORCE_LUCKY_REWARD OVERLAP_REINFORCE_LUCKY_REWARD = new _OVERLAP_REINFORCE_LUCKY_REWARD ();
	}

	public class RES_STAGE_SCORE_PHASE
	{
		public long d1;
		public long d2;
	}

	/// <summary>
	/// MakeScoreString XOR-encodes a, b, c and each phase's d1 and d2 in place before sending.
	/// </summary>
	public class RES_STAGE_SCORE
	{
		public long a;
		public long b;
		public long c;
		public List<RES_STAGE_SCORE_PHASE> d;
	}

	/// <summary>
	/// Serialized whole as the request body, so cs2 must be filled before serialization.
	/// </summary>
	protected class _STAGE_SCORE
	{
		public RES_STAGE_SCORE STAGE_SCORE;
		public string cs2;
	}
}
