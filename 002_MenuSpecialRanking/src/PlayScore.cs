/*
 * Builds a battle score from each damage event: the damage is scaled by party rarity, by the rates
 * of a calculator chosen by ranking type, by leader skill and by a goddess skill, and running
 * totals are kept per wave. InitScore picks the calculator and resets all state, and UpdateScore
 * calls it again whenever the GameSystem field object changes. WaveStart closes the previous wave,
 * applying the one-turn bonus, before it appends a new wave, so the list's last entry is the
 * current wave. SRV_SCORE rebuilds the server result from the current totals on every read, and
 * RequestRankingScoreLog sends the score log.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルのスコア。敵に与えたダメージごとに
/// ダメージ(+オーバーキル) × パーティレアリティ率 × 計算率 × 独自率 × リーダースキル × 女神スキル を加える。
/// SRV_SCORE はいつ読んでも今のスコアで作る (負けたときも送る)。
/// </summary>
[Serializable]
public class PlayScore
{
	/// <summary>
	/// One wave's record; no is the number passed to WaveStart.
	/// </summary>
	public class WAVE_INFO
	{
		public int no;
		public long score;
		public int turn;
		public int skill_now_dmg;	// スキル込みのダメージ (ウェイブ)
		public int skill_dmg;		// スキル込みのダメージ (累計)
		public int now_dmg;			// スキルなしのダメージ (ウェイブ)
		public int dmg;				// スキルなしのダメージ (累計)
		/// <summary>
		/// Count of Add18 calls during this wave.
		/// </summary>
		public int b18;
		/// <summary>
		/// Becomes 1 once finishWave has paid this wave's one-turn bonus, so the bonus is paid at
		/// most once.
		/// </summary>
		public int b1Turn;
	}

	/// <summary>
	/// Battle totals; score is the sum of the wave scores plus any score added before the first
	/// WaveStart.
	/// </summary>
	public class SCORE_INFO
	{
		public long score;
		public int turn;
		public int fdID;
		public int fdLevel;
		public int fdSLevel;
		public int count18;
		/// <summary>
		/// Written by calc.SetPartyRarity in InitScore; 1.0 leaves damage unscaled.
		/// </summary>
		public float PtRarityRate = 1.0f;
		/// <summary>
		/// ORed over every WaveStart, so it stays true until the next InitScore.
		/// </summary>
		public bool bExtraWave;
		public string log = string.Empty;
		public List<WAVE_INFO> WAVE_INFO = new List<WAVE_INFO>();
	}

	public SCORE_INFO ScoreInfo = new SCORE_INFO();
	public ScoreLog Log = new ScoreLog();

	/// <summary>
	/// Null until InitScore; AddDamage and Enable18 create it on demand.
	/// </summary>
	ScoreBase calc;
	/// <summary>
	/// The field object this score belongs to; a different instance counts as a new battle.
	/// </summary>
	GameFieldObject scoredField;
	/// <summary>
	/// -1 differs from the starting score of 0, so the first UpdateScore writes the label.
	/// </summary>
	long dispScore = -1;
	// 数えるだけのもの
	int deleteCount, multiCount, chainMax, comboCount, continueCount;

	/// <summary>
	/// Null before the first WaveStart, and every per-wave update is skipped while it is null.
	/// </summary>
	WAVE_INFO wave { get { return ScoreInfo.WAVE_INFO.Count > 0 ? ScoreInfo.WAVE_INFO[ScoreInfo.WAVE_INFO.Count - 1] : null; } }

	/// <summary>
	/// Each read builds a new object, so an object returned earlier does not follow later changes.
	/// </summary>
	public SCAPI_GameResult.RES_STAGE_SCORE SRV_SCORE
	{
		get {
			MakeSrvScore();
			return srvScore;
		}
	}
	SCAPI_GameResult.RES_STAGE_SCORE srvScore;

	// ランキングの種類で計算を選ぶ
	public void InitScore()
	{
		GlobalParamObject gpo = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		calc = new ScoreBase();
		// Only ranking stages get a special calculator; every other stage keeps ScoreBase.
		if (gpo.SpecialStageType == (int)StageType.Ranking) {
			if (gpo.SpecialRankingType == RankingType.EIGHTEEN) calc = new ScoreEighteen();
			else if (gpo.SpecialRankingType == RankingType.ELEMENT) calc = new ScoreElement();
		}
		calc.SetDatas();
		ScoreInfo = new SCORE_INFO();
		Log = new ScoreLog();
		// SetPartyRarity must run after ScoreInfo is replaced, or the rate would go to the
		// discarded object.
		calc.SetPartyRarity(ScoreInfo);
		scoredField = SingletonMonoBehaviour<GameSystem>.Instance.field;
		deleteCount = multiCount = chainMax = comboCount = continueCount = 0;
		// Forces the label to be rewritten for the new battle even when its score matches the old
		// one.
		dispScore = -1;
	}

	// 毎フレーム: 新しいバトルなら初期化し、表示を更新する
	public void UpdateScore()
	{
		if (calc == null || scoredField != SingletonMonoBehaviour<GameSystem>.Instance.field) {
			InitScore();
		}
		// The label is touched only when the score changed.
		if (dispScore != ScoreInfo.score) {
			dispScore = ScoreInfo.score;
			MenuUtil.LabelText(GameObject.Find("score_root"), "score_value", dispScore.ToString());
		}
	}

	public void WaveStart(int no, bool extra)
	{
		// Runs before the Add because finishWave works on the last entry, the wave being left.
		finishWave();
		ScoreInfo.bExtraWave |= extra;
		ScoreInfo.WAVE_INFO.Add(new WAVE_INFO { no = no });
	}

	// 1 ターンで倒したウェイブのボーナス
	void finishWave()
	{
		WAVE_INFO w = wave;
		// No bonus when there is no wave, the bonus was already paid, or the wave took more than
		// one turn. Example: wave score 1000 with score_rate_1tkill 1.5 gives a bonus of 500, so
		// the wave ends at 1500. A rate below 1 gives 0 rather than a penalty.
		if (w == null || 0 < w.b1Turn || 1 < w.turn) return;
		w.b1Turn = 1;
		long bonus = (long)(w.score * Mathf.Max(0f, calc.score_rate_1tkill - 1.0f));
		w.score += bonus;
		ScoreInfo.score += bonus;
	}

	public void AddDamage(int damage, int overDamage, int maxHp, ELEMENT element, ATTACK_TYPE type)
	{
		if (calc == null) InitScore();
		WAVE_INFO w = wave;
		if (w != null) {
			// Damage totals are kept even when CanAggregate later rejects the hit; skill damage
			// counts only in the skill_ totals.
			w.skill_now_dmg += damage;
			w.skill_dmg += damage;
			if (type != ATTACK_TYPE.SKILL) {
				w.now_dmg += damage;
				w.dmg += damage;
			}
		}
		ScoreBase.ScorePointData data = new ScoreBase.ScorePointData();
		data.damage = damage;
		data.overDamage = overDamage;
		data.maxHp = maxHp;
		data.element = element;
		data.attackType = type;
		if (!calc.CanAggregate(data)) return;
		GameFieldDiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance;
		float r = ScoreInfo.PtRarityRate * calc.GetCalculateRate() * calc.GetOriginalRate(data);
		r *= dm.leaderSkill.InvokeGetRate<ScoreSpRate>(s => s.ScoreRate());
		GoddessSkill goddess = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.goddessSkill;
		DreamMastersScoreUp dream = goddess != null ? goddess.ToBehave<DreamMastersScoreUp>() : null;
		if (dream != null && dream.IsSkillOneShot()) {
			r *= dream.GetScoreUpRate();
		}
		// Overkill is compressed to overDamage^pow and capped at maxHp × score_over_kill_max.
		// Example: overDamage 400 with pow 0.5 gives 20, under a cap of 1000 × 0.1 = 100.
		float over = Mathf.Min(Mathf.Pow(overDamage, calc.score_over_kill_pow), maxHp * calc.score_over_kill_max);
		// Continuing the example: damage 1400 with r 1.5 gives (1400 - 400 + 20) × 1.5 = 1530,
		// truncated to a long.
		long add = (long)((damage - overDamage + over) * r);
		ScoreInfo.score += add;
		if (w != null) w.score += add;
		Log.AddScoreLog(ScoreInfo.turn, ScoreInfo.count18, type, damage, add);
	}

	public void Enable18(bool enable)
	{
		if (calc == null) InitScore();
		calc.b18 = enable;
	}

	public void Add18()
	{
		++ScoreInfo.count18;
		if (wave != null) ++wave.b18;
	}

	public void DeleteGem(int count, int multiNum, bool elemEffective)
	{
		deleteCount += count;
		multiCount += multiNum;
	}

	public void AddChain(int chain)
	{
		chainMax = Mathf.Max(chainMax, chain);
	}

	public void AddCombo()
	{
		++comboCount;
	}

	public void AddTurn()
	{
		++ScoreInfo.turn;
		if (wave != null) ++wave.turn;
	}

	public void Continue()
	{
		++continueCount;
	}

	public void ClearBonus()
	{
		// Pays the one-turn bonus of the last wave, which no later WaveStart will close.
		finishWave();
	}

	// ランキングで改竄検知が有効なとき
	public bool IsLogMonitor()
	{
		return SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == (int)StageType.Ranking
			&& SCAPI_GameStartRanking.Data != null && SCAPI_GameStartRanking.Data.CLIENT_MONITOR == 1;
	}

	public IEnumerator RequestRankingScoreLog(Action callback)
	{
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// PLAY_LOG_ID below needs SCAPI_GameStartRanking.Data, which IsLogMonitor checks for null.
		ScoreInfo.log = Log.JsonSerialize();
		sc.currentDictionaryParam = new Dictionary<string, string> {
			{ "session_id", sc.SESSION_ID },
			{ "stage_type", SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType.ToString() },
			{ "start_log_id", SCAPI_GameStartRanking.Data.PLAY_LOG_ID.ToString() },
			{ "stage_score", ScoreInfo.score.ToString() },
			{ "stage_score_history", ScoreInfo.log },
		};
		sc.Request(ServerClient.SEQ.SPECIAL_RANKING_SCORE_LOG);
		// Waits until the whole queue is idle; the callback runs whether or not the request
		// failed.
		while (sc.IsBusy()) {
			yield return null;
		}
		callback();
	}

	// a:スコア b:ターン c:女神の出現数 d:ウェイブごとの(スコア, ダメージ)
	public void MakeSrvScore()
	{
		srvScore = new SCAPI_GameResult.RES_STAGE_SCORE();
		srvScore.a = ScoreInfo.score;
		srvScore.b = ScoreInfo.turn;
		srvScore.c = ScoreInfo.count18;
		// One (score, skill-inclusive cumulative damage) pair per wave, in wave order.
		srvScore.d = ScoreInfo.WAVE_INFO.ConvertAll(w => new SCAPI_GameResult.RES_STAGE_SCORE_PHASE { d1 = w.score, d2 = w.skill_dmg });
	}
}
