/*
 * Detects line patterns among the field's selected blocks, records a combo entry when one is
 * found, and manages the charge-point markers shown for leader and friend skills. The horizontal
 * and vertical chains each pass a row or column test to FieldCombo. When the test holds,
 * FieldCombo adds a ComboInfo carrying the skill's rate and slot to the field's combo list. Charge
 * points live in each skill's cp list: AddChargePoint creates them with animator trigger names and
 * marker sprites, and the reset methods clear their ready state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HorizontalChain : ComboRate {
	public HorizontalChain() : base() {
	}

    public override void Combo()
    {
        FieldCombo(skillData, selectedBlocks =>
        {
            // Rows 0 through 7 are scanned, and a row qualifies only when exactly seven selected
            // blocks share its y.
            for (var i = 0; i <= 7; i++)
            {
                if (selectedBlocks.Count(block => block.position.y == i) == 7)
                {
                    return true;
                }
            }
            return false;
        });
    }

	public override void ComboCheck() {}
	protected override void CallOnLoad(int index) {}
}

public class VerticalChain : ComboRate {
	public VerticalChain() : base() {
	}


    public override void Combo()
    {
        FieldCombo(skillData, selectedBlocks => 
        {
			for (var i = 0; i <= 6; i++)
            {
				// After the goddess skill has run, the count needed in one column drops from 8 to
				// 7.
				if (selectedBlocks.Count(block => block.position.x == i) >= (SingletonMonoBehaviour<GameSystem>.Instance.field.GoddessSkillExecuted ? 7 : 8))
                {
                    return true;
                }
            }

            return false;
        });
    }

	public override void ComboCheck() {}
	protected override void CallOnLoad(int index) {}
}

public abstract class ComboRate : LeaderSkill {
	protected ComboRate() : base() {
	}

	public abstract void	Combo();
	public abstract void	ComboCheck();

	//----

	protected void ActiveChargePoint(int index) {
		// An index of 0 or below means the leader slot and any higher index the friend slot;
		// AddChargePoint uses the same split to pick its tag.
		if (index <= 0) {
			MenuUtil.SetBool(LeaderSkill.l_skill_root, null, "ls_vis", true);
		} else {
			MenuUtil.SetBool(LeaderSkill.l_skill_root, null, "fs_vis", true);
		}
	}

	/// <summary>
	/// Sets every charge point of the given skill to not ready and pushes 0 into each point's
	/// animator integer so its marker shows as not ready.
	/// </summary>
	protected void ResetPoint(LeaderSkillData cs) {
		foreach (ChargePoint point in cs.cp) {
			point.ready = false;
			MenuUtil.SetInteger(LeaderSkill.l_skill_root, null, point.trigger, point.ready ? 1 : 0);
		}
	}

	/// <summary>
	/// Applies ResetPoint to every entry in the shared LeaderSkill.skillDataList.
	/// </summary>
	public void ResetComboCheck() {
		foreach (LeaderSkillData data in LeaderSkill.skillDataList) {
			ResetPoint(data);
		}
	}

	//----

	protected void AddChargePoint(LeaderSkillData diverData, int index, ELEMENT elem) {
		ChargePoint cp = new ChargePoint();
		string tag = (index <= 0) ? "leader" : "friend";

		// A skill holds at most six charge points; further calls are ignored.
		if (diverData.cp.Count >= 6)
		{
			return;
		}

		cp.index = index;
		cp.ready = false;
		// The trigger name uses the count before the add and the sprite path the count after it.
		// So the first leader point gets the trigger leader_atr_0 and the sprite atr_01.
		cp.trigger		= tag + string.Format("_atr_{0}", diverData.cp.Count);
		cp.element = elem;
		
		diverData.cp.Add(cp);

		if (elem == ELEMENT.MULTI)
		{
			MenuUtil.SpriteName(l_skill_root, tag + "_root/atr_root/" + string.Format("atr_{0:D2}", diverData.cp.Count), "b_marker_chain");
		}
		else
		{
			MenuUtil.SpriteName(l_skill_root, tag + "_root/atr_root/" + string.Format("atr_{0:D2}", diverData.cp.Count), "b_marker_" + elem.Suffix());
		}

		MenuUtil.SetInteger(l_skill_root, null, cp.trigger, 0);
	}

	/// <summary>
	/// Runs the predicate on the field's selected blocks. A ComboInfo with the skill's rate and
	/// slot is appended to the field's combo list only when the predicate returns true.
	/// </summary>
	protected void FieldCombo(LeaderSkillData cs, System.Func<List<BlockObject>, bool> predicate)
	{
		var comboInfoList = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList;
		if (!predicate(SingletonMonoBehaviour<GameSystem>.Instance.field.selectedBlocks)){
			return;
		}
		
		ComboInfo ci = new ComboInfo();
		
		ci.skillPow = cs.rate;
		ci.slotID = cs.slotID;
		SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add(ci);
	}
}
