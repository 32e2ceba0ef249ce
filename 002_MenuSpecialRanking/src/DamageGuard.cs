/*
 * Cuts incoming damage of matching elements by a percentage and fires the leader or friend defence
 * animation trigger when the cut applies.
 */
using UnityEngine;

public class DamageGuard : RateUpSkill {
	public DamageGuard() : base() {
	}

	public float GuardRate(ELEMENT elem) {
		float		r = 1f;

		// The rate is a percentage cut, so 30 gives a factor of 0.7. GUARD_N checks the first
		// element or ANY, and ELEMENT2_DMG_N checks either of the first two elements.
		switch (skillData.type) {
			case LeaderSkillType.GUARD_N:
				if (skillData.elems[0] == elem || skillData.elems[0] == ELEMENT.ANY) {
					// 被A
					r *= 1f - skillData.rate / 100f;
					if (skillData.index == 0) {
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "ls_def");
					} else {
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "fs_def");
					}
				}
				break;
			case LeaderSkillType.ELEMENT2_DMG_N:
				if (skillData.elems[0] == elem || skillData.elems[1] == elem) {
					// 被A/B
					r *= 1f - skillData.rate / 100f;
					if (skillData.index == 0) {
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "ls_def");
					} else {
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "fs_def");
					}
				}
				break;
		}
		return r;
	}
}
