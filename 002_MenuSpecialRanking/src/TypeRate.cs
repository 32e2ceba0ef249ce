/*
 * Applies skillData.rate when the diver's type is in skillData.types, and the skill type decides
 * which stat is affected. TYPE_ATK_N and BERSERK_TYPE affect attack, TYPE_HEAL_N affects heal and
 * TYPE_LIFE_N affects life; all other skill types return 1.
 */
using UnityEngine;
using System.Linq;

public class TypeRate : RateUpSkill {
	public TypeRate() : base() {
	}

	protected override float AtkRate(DiverObject.DIVER_TYPE type) {
		switch (this.skillData.type) {
			case LeaderSkillType.TYPE_ATK_N:
				return BaseTypeRate(type);
			case LeaderSkillType.BERSERK_TYPE:
				return BaseTypeRate(type);
		}
		return 1f;                                                  
	}

	protected override float HealRate(DiverObject.DIVER_TYPE type) {
		switch (this.skillData.type) {
			case LeaderSkillType.TYPE_HEAL_N:
				return BaseTypeRate(type);
		}
		return 1f;
	}

	protected override float LifeRate(DiverObject.DIVER_TYPE type) {
		switch (this.skillData.type) {
			case LeaderSkillType.TYPE_LIFE_N:
				return BaseTypeRate(type);
		}
		return 1f;
	}

	/// <summary>
	/// Returns 1 for diver types not listed in skillData.types.
	/// </summary>
	protected float BaseTypeRate(DiverObject.DIVER_TYPE type) {
		float r = 1f;

		if (this.skillData.types.Contains(type)) {
			r *= this.skillData.rate;
		}
		return r;
	}
}
