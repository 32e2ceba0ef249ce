/*
 * Element-based leader skill that multiplies attack, heal or life by skillData.rate when a diver's
 * element matches the skill's element list. The skill type decides which stats are touched and how
 * elements are matched. ELEMENT_ALL works differently: CallOnLoad checks the team once, and if it
 * has at least four of its own divers with all-different elements, it stores the rate in one of
 * three cached fields that the rate methods then return.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ElementRate : RateUpSkill {
	public ElementRate() : base() {
	}

	/// <summary>
	/// These stay at 1 unless DiverElementAllRate finds that the team qualifies, and then only the
	/// one chosen by skillData.num is set.
	/// </summary>
	private float	atkRate = 1f;
	private float	healRate = 1f;
	private float	lifeRate = 1f;

	protected override void CallOnLoad(int index) {
		switch (this.skillData.type) {
		case LeaderSkillType.ELEMENT_ALL:
			DiverElementAllRate();
			break;
		}
	}

	protected override float AtkRate(ELEMENT elem) {
		float		r = 1f;

		switch (this.skillData.type) {
		case LeaderSkillType.ELEMENT_ALL:
			r *= atkRate;
			break;
		case LeaderSkillType.ELEMENT_N:				// 撃A-B
		case LeaderSkillType.BOOST_N:				// 撃回魔
		case LeaderSkillType.ELEMENT_ATK_HEAL:		// 撃A・回B
			// Single-element attack types test only elems[0] or ANY, while the A/B types below
			// accept any listed element but give ANY no special meaning.
			r *= BaseElementRate(elem);
			break;
		case LeaderSkillType.ELEMENT2_ATK_N:			// 撃A/B
		case LeaderSkillType.ELEMENT2_ATK_LIFE_N:		// 撃魔A/B
		case LeaderSkillType.ELEMENT2_ATK_HEAL_N:		// 撃回A/B
			r *= BaseMultiElementRate(elem);
			break;
		}
		return r;
	}

	protected override float HealRate(ELEMENT elem, ELEMENT elemSub) {
		float		r = 1f;

		switch (this.skillData.type) {
			case LeaderSkillType.ELEMENT_ALL:
				r *= healRate;
				break;
			case LeaderSkillType.ELEMENT_ATK_HEAL:			// 撃A・回B
			case LeaderSkillType.ELEMENT_LIFE_HEAL:		// 魔A・回B
			case LeaderSkillType.HEAL_N:					// 回FFF
			case LeaderSkillType.BOOST_N:				// 撃回魔
				// The two-argument form accepts a match on either the main or the sub element, and
				// ANY anywhere in elems matches everything.
				r *= BaseElementRate(elem, elemSub);
				break;
			case LeaderSkillType.ELEMENT2_HEAL_N:			// 回A/B
			case LeaderSkillType.ELEMENT2_ATK_HEAL_N:		// 回A/B
			case LeaderSkillType.ELEMENT2_HEAL_LIFE_N:	// 回A/魔B
				r *= BaseMultiElementRate(elem, elemSub);
				break;
		}
		return r;
	}

	protected override float LifeRate(ELEMENT elem, ELEMENT elemSub) {
		float r = 1f;

		switch (this.skillData.type) {
			case LeaderSkillType.ELEMENT_ALL:
				r *= lifeRate;
				break;
			case LeaderSkillType.LIFE_N:				// 魔FFF
			case LeaderSkillType.BOOST_N:				// 撃回魔
			case LeaderSkillType.ELEMENT_LIFE_HEAL:	// 魔A・回B
				r *= BaseElementRate(elem, elemSub);
				break;
			case LeaderSkillType.ELEMENT2_LIFE_N:			// 魔A/B
			case LeaderSkillType.ELEMENT2_ATK_LIFE_N:		// 撃A/魔B
			case LeaderSkillType.ELEMENT2_HEAL_LIFE_N:	// 回A/魔B
				r *= BaseMultiElementRate(elem, elemSub);
				break;
		}
		return r;
	}			

	private float BaseElementRate(ELEMENT elem, ELEMENT elemSub) {
		float		r = 1f;

		if (this.skillData.elems.Contains(elem) || this.skillData.elems.Contains(elemSub) || this.skillData.elems.Contains(ELEMENT.ANY)) {
			r *= this.skillData.rate;
		}
		return r;
	}

	private float BaseElementRate(ELEMENT elem) {
		float		r = 1f;

		if (this.skillData.elems[0] == elem || this.skillData.elems[0] == ELEMENT.ANY) {
			r *= this.skillData.rate;
		}
		return r;
	}

	private float BaseMultiElementRate(ELEMENT elem) {
		// Unlike BaseElementRate, an ANY entry in elems has no effect here.
		if (this.skillData.elems.Contains(elem)) {
			return this.skillData.rate;
		}
		return 1f;
	}

	private float BaseMultiElementRate(ELEMENT elem, ELEMENT elemSub) {
		if (this.skillData.elems.Contains(elem) || this.skillData.elems.Contains(elemSub)) {
			return this.skillData.rate;
		}
		return 1f;
	}

	// 属性混合
	private void DiverElementAllRate() {
		List<ELEMENT>	elems = new List<ELEMENT>();
		List<int>		elemids = new List<int>();
		DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		var divers = new List<DiverObject>();
		// Only the player's own divers count; FRIEND and GUEST divers are skipped.
		for (int i = 0; i < dm.GetDiverNum(); i++) {
			var div = dm.Diver(i);
			if(div.Type != DiverObject.TYPE.FRIEND && div.Type != DiverObject.TYPE.GUEST) {
				divers.Add(div);
				elems.Add(div.Element);
			}
		}

		// With fewer than four of the player's own divers, no bonus is applied.
		if(divers.Count < 4) return;

		// Sorting puts equal elements next to each other, so any matching adjacent pair means a
		// repeated element and no bonus. For example, the sorted elements A, B, B, C stop at the B
		// pair.
		elems.Sort ();
		for (int i = 0; i < elems.Count() - 1; i++) {
			if (elems [i] == elems [i + 1]) {
				return;
			}
		}
		// num 0 raises attack, 1 raises heal and 2 raises life; any other value leaves all three
		// at 1.
		switch (this.skillData.num) {
		case 0:
			atkRate = skillData.rate;
			break;
		case 1:
			healRate = skillData.rate;
			break;
		case 2:
			lifeRate = skillData.rate;
			break;
		}
	}
}
