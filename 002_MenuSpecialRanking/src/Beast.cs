/*
 * Multiplies attack by skillData.rate when the team's current hit-point percentage, truncated to
 * an integer, passes a threshold taken from skillData.
 */
using UnityEngine;

public class Beast : RateUpSkill {
	public Beast() : base() {
	}

	protected override float AtkRate(ELEMENT elem) {
		float		r = 1f;
        var hitpoint = (int)(100f * SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint / SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint);

		// A positive greater_rate selects the at-or-above test; otherwise less_rate is the upper
		// bound. For example, 45 of 90 hit points gives 50.
		if (skillData.greater_rate > 0f) {
			if (hitpoint >= skillData.greater_rate) {
				r *= skillData.rate;
			}
		} else {
			if (hitpoint <= skillData.less_rate) {
				r *= skillData.rate;
			}
		}
		return r;
	}
}
