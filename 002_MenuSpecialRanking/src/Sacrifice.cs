/*
 * Scales life by greater_rate as a percentage, floored at 1 percent so that 0 gives 0.01. Attack
 * is multiplied by rate for every diver type.
 */
using UnityEngine;
using System.Linq;

public class Sacrifice : RateUpSkill {
	public Sacrifice() : base() {
	}

	protected override float LifeRate(DiverObject.DIVER_TYPE type) {
		float		r = 1f;

		r *= Mathf.Max(0.01f, skillData.greater_rate / 100f);
		return r;
	}

	protected override float AtkRate(DiverObject.DIVER_TYPE type) {
		float		r = 1f;

		r *= skillData.rate;
		return r;
	}
}
