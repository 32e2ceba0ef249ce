/*
 * Gives a critical damage multiplier for two leader skill types. It returns the skill's rate when
 * the type's condition holds and 1 otherwise; the gamble type compares the static predictionDmg
 * with num.
 */
using UnityEngine;

public class CriticalAtk : LeaderSkill {

	public CriticalAtk() {
	}

	static public int predictionDmg {
		set;
		get;
	}

	public float CriticalAtkRate( bool _isWeakDamage ) {
		float rate = 1.0f;

		switch ( skillData.type ) {
		case LeaderSkillType.WEAK_CRITICAL:		// 약점 속성 치명타.
			if ( _isWeakDamage ) {
				float lottery = Random.value;
				// greater_rate is a percent and the floor keeps at least a 1% chance, e.g.
				// greater_rate 0 gives 0.01.
				float lotteryMax = Mathf.Max( 0.01f, skillData.greater_rate / 100f );
				if ( lottery < lotteryMax ) {
					return skillData.rate;
				}
			}
			break;
		case LeaderSkillType.GAMBLE_CRITICAL:	// 도박 치명타.
			if ( skillData.num == predictionDmg ) {
				return skillData.rate;
			}
			break;
		}

		return rate;
	}
}
