/*
 * Keeps one suspended battle in a JSON file as a single _RESUME_INFO record, and every write
 * replaces the whole record. The record holds stage values only until WriteData sets started, so a
 * file can exist without a resumable battle; IsExistData(false) and Resume tell the two apart.
 * WriteData and RestoreData hand this object to the field managers in the same order, and each
 * manager fills or reads its own part. Score and diver skill state are then handled here. A
 * missing or unreadable file makes reads return false, and a failed write is dropped silently.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// バトルの中断データ (PlayData.dat、LitJson)。
/// ステージ開始で WriteDataFirst がステージの情報を書き、入力待ちのたびに WriteData で盤面・敵・各マネージャの
/// 状態を集めて Suspend で書き出す。Resume はステージの情報を戻し、RestoreData は CreateField のあとに盤面を戻す。
/// </summary>
[Serializable]
public class PlayData
{
	/// <summary>
	/// Created together with each _RESUME_INFO; skillIndex starts with two slots and targetIndex
	/// starts empty.
	/// </summary>
	public class _GODDESS_INFO
	{
		public int goddessCount;
		public bool goddessExist;
		public bool goddessStart;
		public int continueCount;
		public bool skipEnemyAttackReq;
		public bool addAttackReq;
		public BlockObject.BLOCK_STATUS[] bottomBlockStatus;
		public bool skillStarted;
		public bool skillOneShot;
		public int[] skillIndex = new int[2];
		public List<int> targetIndex = new List<int>();
	}

	/// <summary>
	/// Saved state of one block; BLOCKS holds a list of these.
	/// </summary>
	public class _BLOCK_INFO
	{
		public BlockObject.BLOCK_STATUS stat;
		public BlockObject.FIELD_STATUS fstat;
		public ELEMENT element;
		public int uid;
		public int specialPow;
		public int hit_count;
		public int enemy_guid;
		public int enemy_power;
		public ELEMENT enemy_element;
	}

	/// <summary>
	/// Saved state of one enemy in ENEMIES, including its poison counters.
	/// </summary>
	public class _ENEMY_INFO
	{
		public int GUID;
		public int Hitpoint;
		public ELEMENT Element;
		public int ImageID;
		public int blockIndex;
		public int blockTurn;
		public int loopCount;
		public int turnTotal;
		public int poisonTurn;
		public int poisonDmg;
		public int poisonRate;
	}

	/// <summary>
	/// The whole record that load and Suspend convert from and to JSON. writeStage and restoreStage
	/// handle the stage group, and WriteData, RestoreData and the managers handle the rest.
	/// </summary>
	public class _RESUME_INFO
	{
		public bool started;		// バトルの状態まで書いてある

		// ステージ
		public int stageNo;
		public int specialStageType;
		/// <summary>
		/// Stored as an int; restoreStage casts it back to RankingType.
		/// </summary>
		public int specialRankingType;
		public int specialRankingAttribution;
		public int extraDropInfo;
		public int gameContinueCount;
		public bool gameContinueEnable;
		public int eventMasterID;
		public int eventStageID;
		public int eventClearCount;
		public string eventStageName;
		public int friendIndex;
		/// <summary>
		/// Play log id from whichever start API began the stage, ranking or normal, as chosen in
		/// writeStage.
		/// </summary>
		public long playLogID;
		public int sid;
		/// <summary>
		/// Set only for ranking stages and null for all others.
		/// </summary>
		public SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT coefficient;
		public int bgm;

		// 盤面
		public List<_BLOCK_INFO> BLOCKS;
		public int blockUID;
		public int colorDropUpTurn;
		public int colorDropUpMaxTurn;
		public float[] colorDropUpRate;
		public List<ELEMENT> colorDropUpResult;
		public List<ELEMENT> colorDropUpTarget;

		// 敵
		public int waveCount;
		public int waveCountLocal;
		public int totalTurn;
		public int guidCount;
		public List<EnemyManager.DropInfo> DROP;
		public List<_ENEMY_INFO> ENEMIES;

		// 敵の攻撃
		public int extraTurn;
		public int extraTurnEnemyGUID;
		public List<EnemyAttackBlockBomb.bombInfo> BOMB;
		public List<EnemyAttackBlockBomb.bombInfo> BIG_BOMB;
		public List<EnemyAttackWitchBreathe.WitchBreatheItemObject> BREATH;
		public List<EnemyAttackMeteo.MeteoItemObject> METEO;
		public List<EnemyAttackPoison.poisonInfo> POISON;
		public List<EnemyAttackVoid.voidInfo> VOID;
		public List<EnemyAttackHeavy.HeavyObject> HEAVY;
		public List<EnemyAttackMovingBomb.bombInfo> MOVING_BOMB;
		public List<EnemyAttackDiverStatusChange.BadStatusInfo> CHARM;
		public List<EnemyAttackDiverStatusChange.BadStatusInfo> HYPNOSIS;
		public int sealTurn;

		// 女神・ステージギミック
		public _GODDESS_INFO GODDESS_INFO = new _GODDESS_INFO();
		public List<Cannons.Cannon> SG_CANNON_INFO;
		public List<BlackHole.BlackHoleInfo> SG_BLACKHOLE_INFO;

		// スコア・ダイバー
		public _SCORE_INFO_CLONE SCORE;
		public string SCORE_LOG;
		public int hitpoint;
		/// <summary>
		/// One entry per diver in party order, appended by WriteData; each WriteData starts a fresh
		/// record, so entries never carry over.
		/// </summary>
		public List<int> skillGauge = new List<int>();
		public List<int> skillInfo = new List<int>();
	}

	/// <summary>
	/// Replaced whole by load, WriteDataFirst, WriteData and ClearData(true).
	/// </summary>
	public _RESUME_INFO RESUME_INFO = new _RESUME_INFO();

	static string FilePath { get { return ApplicationPath.PersistentPathPreferInternal("/PlayData.dat"); } }

	GlobalParamObject gpo { get { return SingletonMonoBehaviour<GlobalParamObject>.Instance; } }
	GameSystem gs { get { return SingletonMonoBehaviour<GameSystem>.Instance; } }

	// ステージ開始: 中断データがあればそのステージに戻し、なければステージの情報を書く
	public void WriteDataFirst()
	{
		// A leftover file from an interrupted stage takes priority: its stage values are restored,
		// and nothing is written over it.
		if (load()) {
			restoreStage();
			return;
		}
		// A fresh record keeps started false, so the saved file holds stage values only until a
		// later WriteData and Suspend.
		RESUME_INFO = new _RESUME_INFO();
		writeStage();
		Suspend();
	}

	// includeFirst が false ならバトルの状態まであるときだけ
	public bool IsExistData(bool includeFirst = true)
	{
		if (!File.Exists(FilePath)) return false;
		// With includeFirst false, the file is read into RESUME_INFO, replacing the record in
		// memory, and a file holding stage values only counts as absent.
		return includeFirst || (load() && RESUME_INFO.started);
	}

	public bool Resume()
	{
		// Returns false both when no file can be read and, after restoring the stage, when the
		// record holds stage values only.
		if (!load()) return false;
		restoreStage();
		return RESUME_INFO.started;
	}

	// イベントの進み(イベントステージの情報)を戻す
	public void RestoreEventResumeData()
	{
		gpo.EventMasterID = RESUME_INFO.eventMasterID;
		gpo.EventStageID = RESUME_INFO.eventStageID;
		gpo.EventClearCount = RESUME_INFO.eventClearCount;
		// A null stage name becomes an empty string.
		gpo.EventStageName = RESUME_INFO.eventStageName ?? string.Empty;
	}

	// バトルの状態を集める (書き出すのは Suspend)
	public void WriteData()
	{
		RESUME_INFO = new _RESUME_INFO();
		writeStage();
		RESUME_INFO.started = true;
		RESUME_INFO.bgm = gs.field.playBgmID_Now;
		// The managers write into this object in the same order RestoreData reads them back.
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.OnWriteData(this);
		gs.enemy_manager.OnWriteData(this);
		gs.enemy_atk_manager.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldBackgroundManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldUIManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.OnWriteData(this);
		SingletonMonoBehaviour<GameFieldDebugManager>.Instance.OnWriteData(this);
		RESUME_INFO.SCORE = new _SCORE_INFO_CLONE(gs.playScore.ScoreInfo);
		// The score log is kept as a JSON string inside the JSON record.
		RESUME_INFO.SCORE_LOG = gs.playScore.Log.JsonSerialize();
		DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		RESUME_INFO.hitpoint = dm.Hitpoint;
		// Every diver adds one entry to each list, and 0 where it has no skill or Resume returns
		// null, so both lists stay aligned with diver positions.
		for (int i = 0; i < dm.GetDiverNum(); ++i) {
			Skill skill = dm.Diver(i).skill;
			Skill.INFO info = skill != null ? skill.Resume() : null;
			RESUME_INFO.skillGauge.Add(skill != null ? skill.SkillGauge : 0);
			RESUME_INFO.skillInfo.Add(info != null ? info.num : 0);
		}
	}

	// CreateField のあとにバトルの状態を戻す
	public void RestoreData()
	{
		// Must run after CreateField, because the managers read back into the built field.
		SingletonMonoBehaviour<GameFieldGemManager>.Instance.OnRestoreData(this);
		gs.enemy_manager.OnRestoreData(this);
		gs.enemy_atk_manager.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldBackgroundManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldUIManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.OnRestoreData(this);
		SingletonMonoBehaviour<GameFieldDebugManager>.Instance.OnRestoreData(this);
		gs.field.playBgmID_Now = RESUME_INFO.bgm;
		// A record saved by WriteDataFirst has no score or log, so both restores are skipped for
		// it.
		if (RESUME_INFO.SCORE != null) {
			RESUME_INFO.SCORE.Restore();
		}
		if (!string.IsNullOrEmpty(RESUME_INFO.SCORE_LOG)) {
			gs.playScore.Log.JsonDeserialize(RESUME_INFO.SCORE_LOG);
		}
		DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		dm.Hitpoint = RESUME_INFO.hitpoint;
		// Stops at the shorter of the party and the saved list: a party of four with three saved
		// entries restores only the first three.
		for (int i = 0; i < dm.GetDiverNum() && i < RESUME_INFO.skillGauge.Count; ++i) {
			Skill skill = dm.Diver(i).skill;
			// A diver without a skill keeps its saved 0 unused.
			if (skill == null) continue;
			skill.SkillGauge = RESUME_INFO.skillGauge[i];
			skill.Suspend(new Skill.INFO { num = RESUME_INFO.skillInfo[i] });
			// Refreshes the face icon's charge display to match the restored gauge.
			dm.Diver(i).FaceIcon.SetSkillChargeCount(skill.SkillGauge, skill.SkillGaugeMax);
		}
	}

	// 書き出す
	public void Suspend()
	{
		// Any exception from serializing or writing is swallowed, and the game carries on with no
		// notice.
		try {
			File.WriteAllText(FilePath, JsonMapper.ToJson(RESUME_INFO));
		} catch (Exception) {
		}
	}

	// clearAll はメモリ上の情報も消す
	public void ClearData(bool clearAll = false)
	{
		if (File.Exists(FilePath)) {
			File.Delete(FilePath);
		}
		// Without clearAll, the record in memory survives, so a later Suspend would write it back.
		if (clearAll) {
			RESUME_INFO = new _RESUME_INFO();
		}
	}

	bool load()
	{
		if (!File.Exists(FilePath)) return false;
		try {
			// On a parse error no assignment happens, so RESUME_INFO keeps its earlier record.
			RESUME_INFO = JsonMapper.ToObject<_RESUME_INFO>(File.ReadAllText(FilePath));
		} catch (Exception) {
			return false;
		}
		// A file holding JSON null gives a null record and false.
		return RESUME_INFO != null;
	}

	void writeStage()
	{
		_RESUME_INFO r = RESUME_INFO;
		r.stageNo = gpo.stageNo;
		r.specialStageType = gpo.SpecialStageType;
		r.specialRankingType = (int)gpo.SpecialRankingType;
		r.specialRankingAttribution = gpo.SpecialRankingAttribution;
		r.extraDropInfo = gpo.ExtraDropInfo;
		r.gameContinueCount = gpo.GameContinueCount;
		r.gameContinueEnable = gpo.GameContinueEnable;
		r.eventMasterID = gpo.EventMasterID;
		r.eventStageID = gpo.EventStageID;
		r.eventClearCount = gpo.EventClearCount;
		r.eventStageName = gpo.EventStageName;
		r.friendIndex = gpo.friendIndex;
		// Ranking stages take the log id, sid and coefficient from SCAPI_GameStartRanking, and all
		// other stages take them from SCAPI_GameStart.
		bool ranking = gpo.SpecialStageType == (int)StageType.Ranking;
		r.playLogID = ranking ? SCAPI_GameStartRanking.Data.PLAY_LOG_ID : SCAPI_GameStart.Data.PLAY_LOG_ID;
		r.coefficient = ranking ? SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT : null;
		// sid keeps its earlier value, 0 in a fresh record, when the chosen API has no
		// STAGE_SCORE.
		if (ranking ? SCAPI_GameStartRanking.Data.STAGE_SCORE != null : SCAPI_GameStart.Data.STAGE_SCORE != null) {
			r.sid = ranking ? SCAPI_GameStartRanking.Data.STAGE_SCORE.sid : SCAPI_GameStart.Data.STAGE_SCORE.sid;
		}
	}

	// ステージの情報を GlobalParamObject と開始 API の結果(結果送信に使う)に戻す
	void restoreStage()
	{
		_RESUME_INFO r = RESUME_INFO;
		gpo.stageNo = r.stageNo;
		MapData.AreaStageInfo info;
		// stageInfo changes only when the map data knows the stage number; otherwise it keeps its
		// current value.
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets.TryGetValue(r.stageNo, out info)) {
			gpo.stageInfo = info;
		}
		gpo.SpecialStageType = r.specialStageType;
		gpo.SpecialRankingType = (RankingType)r.specialRankingType;
		gpo.SpecialRankingAttribution = r.specialRankingAttribution;
		gpo.ExtraDropInfo = r.extraDropInfo;
		gpo.GameContinueCount = r.gameContinueCount;
		gpo.GameContinueEnable = r.gameContinueEnable;
		gpo.friendIndex = r.friendIndex;
		RestoreEventResumeData();
		// Rebuilds STAGE_SCORE with sid only, so its other fields are left at their defaults.
		if (r.specialStageType == (int)StageType.Ranking) {
			SCAPI_GameStartRanking.Data.PLAY_LOG_ID = r.playLogID;
			SCAPI_GameStartRanking.Data.STAGE_SCORE = new SCAPI_GameStartRanking._STAGE_SCORE { sid = r.sid };
			SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT = r.coefficient;
		} else {
			// Normal stages restore no coefficient.
			SCAPI_GameStart.Data.PLAY_LOG_ID = r.playLogID;
			SCAPI_GameStart.Data.STAGE_SCORE = new SCAPI_GameStart._STAGE_SCORE { sid = r.sid };
		}
	}
}
