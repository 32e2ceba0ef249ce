/*
 * Serializable copies of a play score and its waves, using plain int, long and double fields.
 * Building a clone casts each value out of PlayScore.SCORE_INFO and its WAVE_INFO entries. Restore
 * writes the saved values back into the live score info of the running GameSystem. Restore adds
 * the saved waves to the wave list already there; it does not replace that list.
 */
using System.Collections.Generic;

[System.Serializable()]
public class _WAVE_INFO_CLONE
{
	public int no;
	//1Waveでもらえるスコア
	public long score;
	public int turn;

	//1Wave分のダメージ
	//スキル込みWatDMG
	public int skill_now_dmg;
	public int skill_dmg;
	//スキルなしWACDMG
	public int now_dmg;
	public int dmg;

	public int b18;
	public int b1Turn;


	/// <summary>
	/// Empty constructor for creating a clone and filling it field by field.
	/// </summary>
	public _WAVE_INFO_CLONE()
	{
	}


	/// <summary>
	/// Copies every field from another clone.
	/// </summary>
	public _WAVE_INFO_CLONE( _WAVE_INFO_CLONE info )
	{
		no	= info.no;
		turn= info.turn;
		score	= info.score;
		skill_now_dmg	= info.skill_now_dmg;
		skill_dmg	= info.skill_dmg;
		now_dmg	= info.now_dmg;
		dmg	= info.dmg;
		b18 = info.b18;
		b1Turn = info.b1Turn;
	}
	
}



[System.Serializable()]
public class _SCORE_INFO_CLONE
{
	public _SCORE_INFO_CLONE()
	{
	}


	/// <summary>
	/// Takes a snapshot of the given score info; each wave is narrowed with an explicit int or long
	/// cast.
	/// </summary>
	public _SCORE_INFO_CLONE( PlayScore.SCORE_INFO info )
	{
		score		= (long)info.score;
		turn		= info.turn;
		fdID		= info.fdID;
		fdLevel		= info.fdLevel;
		fdSLevel	= info.fdSLevel;
		count18		= info.count18;
		ptRate		= info.PtRarityRate;
		bExtraWave		= info.bExtraWave;
		log				= info.log;

		foreach( PlayScore.WAVE_INFO _w in info.WAVE_INFO )
		{
			_WAVE_INFO_CLONE p = new _WAVE_INFO_CLONE();
			
			p.no	= (int)_w.no;
			p.score	= (long)_w.score;
			p.turn	= (int)_w.turn;
			
			p.skill_now_dmg	= (int)_w.skill_now_dmg;
			p.skill_dmg		= (int)_w.skill_dmg;
			p.now_dmg		= (int)_w.now_dmg;
			p.dmg			= (int)_w.dmg;
			p.b18			= (int)_w.b18;
			p.b1Turn		= (int)_w.b1Turn;
			WAVE_INFO_CLONE.Add(p);
		}
		
	}


	/// <summary>
	/// Writes the saved values into the score info held by the GameSystem singleton, not into a
	/// copy.
	/// </summary>
	public void Restore()
	{
		PlayScore.SCORE_INFO si = SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo;
		si.score	= score;
		si.turn		= turn;
		si.fdID		= fdID;
		si.fdLevel	= fdLevel;
		si.fdSLevel = fdSLevel;
		si.count18	= count18;
		si.log		= log;
		
		foreach( _WAVE_INFO_CLONE _w in WAVE_INFO_CLONE )
		{
			PlayScore.WAVE_INFO w = new PlayScore.WAVE_INFO();
			
			w.no	= _w.no;
			w.score	= _w.score;
			w.turn	= _w.turn;
			
			w.skill_now_dmg = _w.skill_now_dmg;
			w.skill_dmg		= _w.skill_dmg;
			w.now_dmg		= _w.now_dmg;
			w.dmg			= _w.dmg;
			w.b18			= _w.b18;
			w.b1Turn		= _w.b1Turn;
			// The restored waves are added after any waves the target list already holds.
			si.WAVE_INFO.Add(w);
		}
		
	}


	public long	score;
	public int turn;

	public int	fdID;
	public int	fdLevel;
	public int	fdSLevel;
	public int	count18;
	/// <summary>
	/// The party rarity rate from SetPartyRarity, stored as a double.
	/// </summary>
	public double ptRate;

	public bool bExtraWave;

	public string log = string.Empty;
	/// <summary>
	/// Created with the object, so the constructor's Add calls and Restore's loop never start from
	/// a null list.
	/// </summary>
	public List<_WAVE_INFO_CLONE>	WAVE_INFO_CLONE = new List<_WAVE_INFO_CLONE>();
}
