/*
 * Gives the special-attack damage multiplier: the skill's rate for DMG_R_SP leaders, otherwise 1.
 */
using UnityEngine;

public class AtkSpRate : LeaderSkill {
	public AtkSpRate() {
	}

	public virtual float SpRate() {
		float rate = 1.0f;

		switch ( skillData.type ) {
		case LeaderSkillType.DMG_R_SP:	rate *= skillData.rate; break;
		}

		return rate;
	}

}
