/*
 * Base class for leader skills that scale attack, heal and life. The static methods walk every
 * loaded skill, skip those that are not rate skills, and multiply each skill's element-based and
 * type-based factors into one product. Subclasses override only the lookups they need; the others
 * return 1, so they leave the product unchanged.
 */
using UnityEngine;

public abstract class RateUpSkill : LeaderSkill {

	protected RateUpSkill() : base() {
	}

	public static float LifeRate(ELEMENT elem, ELEMENT subElem, DiverObject.DIVER_TYPE type) {
		float		r = 1f;

		// With no rate skills the result stays 1; two skills giving 1.5 and 2.0 combine to 3.0.
		foreach (var skill in LeaderSkill.Skills) {
			var rskill = skill as RateUpSkill;
			if (rskill == null) {
				continue;
			}

			r *= rskill.LifeRate(elem, subElem) * rskill.LifeRate(type);
		}
		return r;
	}

	public static float HealRate(ELEMENT elem, ELEMENT subElem, DiverObject.DIVER_TYPE type) {
		float		r = 1f;

		foreach (var skill in LeaderSkill.Skills) {
			var rskill = skill as RateUpSkill;
			if (rskill == null) {
				continue;
			}

			r *= rskill.HealRate(elem, subElem) * rskill.HealRate(type);
		}
		return r;
	}

	public static float AtkRate(ELEMENT elem, DiverObject.DIVER_TYPE type) {
		float		r = 1f;

		foreach (var skill in LeaderSkill.Skills) {
			var rskill = skill as RateUpSkill;
			if (rskill == null) {
				continue;
			}

			r *= rskill.AtkRate(elem) * rskill.AtkRate(type);
		}
		return r;
	}

	protected virtual float LifeRate(ELEMENT elem, ELEMENT elemSub) {
		return 1f;
	}

	protected virtual float LifeRate(DiverObject.DIVER_TYPE type) {
		return 1f;
	}

	protected virtual float HealRate(ELEMENT elem, ELEMENT elemSub) {
		return 1f;
	}

	protected virtual float HealRate(DiverObject.DIVER_TYPE type) {
		return 1f;
	}

	protected virtual float AtkRate(ELEMENT elem) {
		return 1f;
	}

	protected virtual float AtkRate(DiverObject.DIVER_TYPE type) {
		return 1f;
	}

	/// <summary>
	/// None of the static products above include GuardRate.
	/// </summary>
	protected virtual float GuardRate(ELEMENT elem) {
		return 1f;
	}

}
