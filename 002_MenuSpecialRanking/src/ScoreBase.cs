/*
 * Holds the score-calculation coefficients for special ranking stages and turns the current party
 * into score multipliers. SetDatas loads the coefficients from one of two sources chosen by the
 * stage type; trial fights also get two over-dive rate tables. SetPartyRarity then reads the
 * divers on the field to set the party rarity rate on the given score info and, in trial fights,
 * picks one entry from each table. GetCalculateRate multiplies the chosen rates, so SetDatas must
 * run before SetPartyRarity, which must run before GetCalculateRate. Values are held in
 * ObscuredTypes from the Anti-Cheat Toolkit.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class ScoreBase 
{
	/// <summary>
	/// Numerator of the party rarity rate; when it is zero or negative, SetPartyRarity uses the
	/// constant 0.002 instead.
	/// </summary>
	protected ObscuredFloat m_score_rarity_base = 1.0f;
	protected ObscuredFloat m_score_rarity_base_pow = 1.0f;

	protected ObscuredFloat m_score_over_kill_pow = 1.0f;
	protected ObscuredFloat m_score_over_kill_max = 1.0f;

	//==========================
	protected ObscuredFloat m_score_rate_1tkill = 1.0f;
	protected ObscuredFloat m_score_rate_18 = 1.0f;
	protected ObscuredFloat m_score_rate_total_over_dive = 1.0f;
	protected ObscuredFloat m_score_rate_over_dive_max = 1.0f;
	protected ObscuredFloat m_score_rate_over_dive_coefficient = 1.0f;

	/// <summary>
	/// Rate by band of total overlap count, keys 0 to 3; only the trial-fight branch of SetDatas
	/// fills it.
	/// </summary>
	protected Dictionary<ObscuredInt, ObscuredFloat> m_rateTotalOverDives = new Dictionary<ObscuredInt, ObscuredFloat>();
	/// <summary>
	/// Rate by number of divers whose overlap count is 99, keyed by that number minus one, keys 0
	/// to 3.
	/// </summary>
	protected Dictionary<ObscuredInt, ObscuredFloat> m_rateOverDiveMaxs = new Dictionary<ObscuredInt, ObscuredFloat>();
	
	/// <summary>
	/// Public flag that callers set; when true, GetCalculateRate includes score_rate_18, otherwise
	/// that factor is 1.
	/// </summary>
	public ObscuredBool b18 = false;


	//===========================================================================================

	public virtual ObscuredFloat score_rarity_base		{ get { return m_score_rarity_base;	 } }
	public virtual ObscuredFloat score_rarity_base_pow	{ get { return m_score_rarity_base_pow;	 } }
	public virtual ObscuredFloat score_over_kill_pow		{ get { return m_score_over_kill_pow;	 } }
	public virtual ObscuredFloat score_over_kill_max		{ get { return m_score_over_kill_max;	 } }

	public virtual ObscuredFloat score_rate_1tkill			{ get { return m_score_rate_1tkill;	} }
	public virtual ObscuredFloat score_rate_18				{ get { return m_score_rate_18;	} }
	public virtual ObscuredFloat score_rate_total_over_dive	{ get { return m_score_rate_total_over_dive;		} }
	public virtual ObscuredFloat score_rate_over_dive_max	{ get { return m_score_rate_over_dive_max;		} }
	public virtual ObscuredFloat score_rate_over_dive_coefficient	{ get { return m_score_rate_over_dive_coefficient; } }


	//===========================================================================================

	public virtual ObscuredBool CanAggregate( ScorePointData data = null )
	{
		// The base class counts every score point, even when no data is given; subclasses can
		// narrow this.
		return true;
	}

	public virtual ObscuredFloat GetOriginalRate( ScorePointData data )
	{
		// Neutral multiplier of 1; ScoreElement overrides it to return its element bonus.
		return 1.0f;
	}

	public virtual ObscuredFloat GetCalculateRate()
	{
		// Example: b18 true, rate_18 1.5, total over-dive 0.9, over-dive max 0.8 and coefficient 1
		// give 1.5 × 0.9 × 0.8 × 1 = 1.08.
		return ( b18 ? (float)score_rate_18 : 1.0f ) * score_rate_total_over_dive * score_rate_over_dive_max * score_rate_over_dive_coefficient;
	}

	public virtual void SetDatas()
	{
		// Outside trial fights the coefficients come from the game system data; in trial fights
		// they come from the ranking start response.
		if( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType != (int)SPECIAL_STAGE_TYPE.TRIAL_FIGHT )
		{
			GameSystemData.ScoreCalc datas = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.ScoreCalcData;
			m_score_rarity_base			= datas.scoreBaseRarity;
			m_score_rarity_base_pow		= datas.scoreRarityPow;
			m_score_over_kill_pow		= datas.scoreOverKillPow;
			m_score_over_kill_max		= datas.scoreOverKillMax;
			m_score_rate_1tkill			= datas.score1TurnKillBonusRate;
			m_score_rate_18				= datas.score18BonusRate;
			// Normal stages have no over-dive coefficient, so it is reset to the neutral 1.
			m_score_rate_over_dive_coefficient = 1;

			// Emptying the tables makes GetRankingDatas skip them and lets a later trial-fight
			// call add keys 0 to 3 again.
			m_rateTotalOverDives.Clear();
			m_rateOverDiveMaxs.Clear();
		}
		else
		{
			SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT datas = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT;
			m_score_rarity_base			= datas.score_rarity_base;
			m_score_rarity_base_pow		= datas.score_rarity_pow;
			m_score_over_kill_pow		= datas.score_over_kill_pow;
			m_score_over_kill_max		= datas.score_over_kill_max;
			m_score_rate_1tkill			= datas.score_1turn_kill_bonus_rate;
			m_score_rate_18				= datas.score_18_bonus_rate;

			// サーバから取得した情報から、多い時の算出に必要な数値をとる
			m_score_rate_over_dive_coefficient	= datas.diverRarityOverDivePointScoreMagnify;

			// Dictionary.Add throws on a key that already exists, so this branch relies on the
			// tables being empty, either newly built or cleared by the other branch.
			m_rateTotalOverDives.Add( 0, datas.overdive1_1 );
			m_rateTotalOverDives.Add( 1, datas.overdive1_2 );
			m_rateTotalOverDives.Add( 2, datas.overdive1_3 );
			m_rateTotalOverDives.Add( 3, datas.overdive1_4 );

			m_rateOverDiveMaxs.Add( 0, datas.overdive2_1 );
			m_rateOverDiveMaxs.Add( 1, datas.overdive2_2 );
			m_rateOverDiveMaxs.Add( 2, datas.overdive2_3 );
			m_rateOverDiveMaxs.Add( 3, datas.overdive2_4 );
		}
	}

	/// <summary>
	/// Copies the current coefficients into a new ScoreCalc; the over-dive values are not part of
	/// it.
	/// </summary>
	public virtual GameSystemData.ScoreCalc GetNormalDatas()
	{
		GameSystemData.ScoreCalc datas = new GameSystemData.ScoreCalc();
		{
			datas.scoreBaseRarity		= m_score_rarity_base;
			datas.scoreRarityPow		= m_score_rarity_base_pow;
			datas.scoreOverKillPow		= m_score_over_kill_pow;
			datas.scoreOverKillMax		= m_score_over_kill_max;
			datas.score1TurnKillBonusRate= m_score_rate_1tkill;
			datas.score18BonusRate		= m_score_rate_18;
		}
		return datas;
	}

	public virtual SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT GetRankingDatas()
	{
		SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT datas = new SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT();
		{
			datas.score_rarity_pow	= m_score_rarity_base_pow;
			datas.score_over_kill_pow = m_score_over_kill_pow;
			datas.score_over_kill_max = m_score_over_kill_max;
			datas.score_1turn_kill_bonus_rate		= m_score_rate_1tkill;
			datas.score_18_bonus_rate				= m_score_rate_18;
			datas.diverRarityOverDivePointScoreMagnify = m_score_rate_over_dive_coefficient;
			// The tables are either empty or hold keys 0 to 3 from SetDatas, so the four fixed
			// lookups run only once they are filled.
			if( 0 < m_rateTotalOverDives.Count )
			{
				datas.overdive1_1	= m_rateTotalOverDives[0];
				datas.overdive1_2	= m_rateTotalOverDives[1];
				datas.overdive1_3	= m_rateTotalOverDives[2];
				datas.overdive1_4	= m_rateTotalOverDives[3];
			}
			if( 0 < m_rateOverDiveMaxs.Count )
			{
				datas.overdive2_1	= m_rateOverDiveMaxs[0];
				datas.overdive2_2	= m_rateOverDiveMaxs[1];
				datas.overdive2_3	= m_rateOverDiveMaxs[2];
				datas.overdive2_4	= m_rateOverDiveMaxs[3];
			}
		}
		return datas;
	}

	/// <summary>
	/// Score record for one hit, passed to CanAggregate and GetOriginalRate; the constructor zeroes
	/// the numbers and sets the element to NONE and the attack type to UNKNOWN.
	/// </summary>
	public class ScorePointData
	{
		public ScorePointData()
		{
			score = 0;
			damage = 0;
			element = ELEMENT.NONE;
			attackType = ATTACK_TYPE.UNKNOWN;
			overDamage = 0;
			maxHp = 0;
			isFixed = false;
		}

		public ObscuredLong score;
		public ObscuredInt damage;
		public ObscuredInt overDamage;
		public ObscuredInt maxHp;
		public bool isFixed;
		public int showCount;
		public ELEMENT element;
		public ATTACK_TYPE attackType;
	}

	/// <summary>
	/// Only members and the leader count toward rarity and overlap; every other diver is recorded
	/// on info as the trial diver.
	/// </summary>
	public virtual void SetPartyRarity( PlayScore.SCORE_INFO info )
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;

		int rarity = 0;
		int count = 0;
		int favoriteCount = 0;
		// Starting at -1 makes the final count a zero-based key: one diver at 99 gives key 0, and
		// none gives -1, which matches no key.
		int favorite99count = -1;
		for( int i = 0 ; i < diver_manager.GetDiverNum() ; i++ )
		{
			DiverObject dO = diver_manager.Diver(i);

			if( dO.Type == DiverObject.TYPE.MEMBER || dO.Type == DiverObject.TYPE.LEADER )
			{
				// Rarity is shifted by one, so a diver with rarity 0 still adds 1 to the sum.
				rarity += ( dO.Rarity + 1 );
				count++;

				int tempOverlap = dO.OverlapCount;
				favoriteCount += tempOverlap;
				//99Count
				if( tempOverlap == 99 ) favorite99count++;
			}
			else
			{
				//トライアルダイバー
				info.fdID = (int)dO.DiverID;
				// If more than one diver falls in this branch, the last one in the loop is the one
				// left on info.
				info.fdLevel = dO.Level;
				info.fdSLevel = dO.SkillLevel;
			}
		}

		if( 0 < score_rarity_base )
			info.PtRarityRate = Mathf.Pow(((float)score_rarity_base/((float) rarity / (float) count)), score_rarity_base_pow);
		else
			info.PtRarityRate = Mathf.Pow(0.002f, score_rarity_base_pow);

		//Dive回数が多い時の対応
		if( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == (int)SPECIAL_STAGE_TYPE.TRIAL_FIGHT )
		{
			// Bands: 5–19 selects key 0, 20–79 key 1, 80–199 key 2 and 200–396 key 3. A total
			// below 5 or above 396 leaves the previous rate in place.
			if( favoriteCount <= 396 )
			{
				if( 200 <= favoriteCount )
				{
					m_score_rate_total_over_dive = m_rateTotalOverDives[(int)3];
				}
				else if( 80 <= favoriteCount )
				{
					m_score_rate_total_over_dive = m_rateTotalOverDives[(int)2];
				}
				else if( 20 <= favoriteCount )
				{
					m_score_rate_total_over_dive = m_rateTotalOverDives[(int)1];
				}
				else if( 5 <= favoriteCount )
				{
					m_score_rate_total_over_dive = m_rateTotalOverDives[(int)0];
				}
			}

			// Example: three divers at overlap 99 give favorite99count 2, which selects
			// m_rateOverDiveMaxs[2]; a key outside 0 to 3 leaves the previous value.
			if( m_rateOverDiveMaxs.ContainsKey((int)favorite99count) == true )
			{
				m_score_rate_over_dive_max = m_rateOverDiveMaxs[(int)favorite99count];
			}
		}
	}
}
