/*
 * Holds the battle's DiverManager and leader skill, and applies combo bonuses to each diver's
 * charge points. Initialize must run first. It builds the diver list only on a first load and
 * recreates the leader skill every time. CalcSkillPow and CalcBreakMultiGem both walk every
 * diver's two element slots, raise the combo part of each positive charge, count the displayed
 * number up and fire the combo trigger. DeleteChargeNumber fires the end trigger on those same
 * numbers.
 */
using UnityEngine;
using Gallerex.Sdk.Menu;
using System;
using Random = UnityEngine.Random;

public class GameFieldDiverManager : GameFieldManager<GameFieldDiverManager> {
	/// <summary>
	/// Frame waits scaled by TimeScaleController's multiplier, read once when the component is
	/// constructed.
	/// </summary>
	private int GameWait_CountUpCombo  = (int)(20.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int GameWait_LeaderSkillDelay = (int)(30.0f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

    public DiverManager diver_manager { get; set; }
    public DiverObject skillAttackDiver { get; set; }
    public int skillAttackDiverAttackPower { get; set; }
    public int skillAttackDiverAttackCount { get; set; }
    public DiverObject skillBlockDeleteDiver { get; set; }
    public string skillSETag { get; set; }
    public LeaderSkill leaderSkill { get; set; }

	[SerializeField]
	private GameObject l_skill_root;

	public void Initialize(bool Reload = false) {
		// On reload, the existing DiverManager and its divers are kept.
		if (Reload == false) {
			diver_manager = new DiverManager();
			diver_manager.CreateDiversList();
			diver_manager.SetDiversLockAll(true);
		}
		leaderSkill = LeaderSkill.Create(l_skill_root);
	}

	public int LeaderHealRate(int rate) {
		// A berserk leader skill turns any heal rate into 0.
		if(leaderSkill.IsType(LeaderSkill.LeaderSkillType.BERSERK_TYPE)) {
			return 0;
		}
		return rate;
	}

	public void DeleteChargeNumber() {
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			if(diver_manager.Diver(i).ChargePoint > 0) {
				MenuUtil.SetTrigger(diver_manager.Diver(i).ChargeNumber, null, "end");
			}
			if(diver_manager.Diver(i).ChargePointSub > 0) {
				MenuUtil.SetTrigger(diver_manager.Diver(i).ChargeNumberSub, null, "end");
			}
		}
	}

	public void CalcSkillPow(ComboInfo info) {
		leaderSkill.CutIn(info.slotID);

		SingletonMonoBehaviour<GameFieldObject>.Instance.SetEvent(null, 0, GameWait_LeaderSkillDelay, true);

		for (int id = 0; id < diver_manager.GetDiverNum(); id++) {
			DiverObject diver = diver_manager.Diver(id);

			// Visits the element slots from MAIN whose integer values are below 2.
			for(DiverObject.ELEMENT_TYPE type = DiverObject.ELEMENT_TYPE.MAIN; (int)type < 2; type++) {
				int chargePoint = diver.GetChargePoint(type);
				if(chargePoint > 0) {
					// Scales charge plus existing combo by skillPow and stores the combo needed to
					// reach that total: charge 100, combo 20 and skillPow 1.5 give total 180 and a
					// new combo of 80.
					int currentPoint = chargePoint + diver.GetChargePointCombo(type);
					int delta = (int)(currentPoint * info.skillPow);
					diver.SetChargePointCombo(type, delta - chargePoint);
					GameObject numObj = diver.GetChargeNumber(type);
					var label = MenuUtil.LabelNumber(numObj, "pos/charge_value", (delta - currentPoint), delta, GameWait_CountUpCombo);
					label.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diver.GetElement(type)];
					MenuUtil.SetTrigger(numObj, null, "combo");
				}
			}
		}
	}

	public void CalcBreakMultiGem(ComboInfo info) {
		float multiplevel = info.multi_level;
		// bonus is the multi level times the combo damage rate; level 2 at rate 0.1 gives 0.2,
		// shown as 1.2 in the cut-in.
		float bonus = multiplevel * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartComboCutIn(1.0f + bonus);

		for (int id = 0; id < diver_manager.GetDiverNum(); id++) {
			DiverObject diver = diver_manager.Diver(id);

			for(DiverObject.ELEMENT_TYPE type = DiverObject.ELEMENT_TYPE.MAIN; (int)type < 2; type++) {
				int chargePoint = diver.GetChargePoint(type);
				if(chargePoint > 0) {
					// The bonus is added on top of the existing combo: charge 100 with bonus 0.2
					// adds 20.
					int delta = (int)(bonus * chargePoint);
					diver.SetChargePointCombo(type, diver.GetChargePointCombo(type) + delta);
					int currentPoint = chargePoint + diver.GetChargePointCombo(type);
					GameObject numObj = diver.GetChargeNumber(type);
					var label = MenuUtil.LabelNumber(numObj, "pos/charge_value", (currentPoint - delta), currentPoint, GameWait_CountUpCombo);
					label.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diver.GetElement(type)];
					MenuUtil.SetTrigger(numObj, null, "combo");
				}
			}
		}
		// Unlike the per-diver values, the manager totals are assigned rather than added, so they
		// hold only this call's bonus.
		if(diver_manager.ChargePoint > 0) {
			int delta = (int)(bonus * diver_manager.ChargePoint);
			diver_manager.ChargePointCombo = delta;
		}
		if(diver_manager.ChargePointSub > 0) {
			int delta = (int)(bonus * diver_manager.ChargePointSub);
			diver_manager.ChargePointComboSub = delta;
		}
    }
}
