/*
 * Goddess skill run after the player's attack that heals the divers by their heal point scaled by
 * the skill's rate. It does nothing without skill data or while GameSystem blocks healing.
 */
using UnityEngine;

public class HealHP : GoddessSkill {
	public HealHP() {
		type = SKILL.HEAL_HP;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Activate() {
		SetHealPoint();
	}

	public override bool IsSkillDiverStatus() {
		return false;
	}

    /// <summary>
    /// 다이버에게 힐.
    /// </summary>
    private void SetHealPoint() {
        // No heal states don't use this function.
        if (skillData == null) return;
        if (SingletonMonoBehaviour<GameSystem>.Instance.NoHeal) return;

		// The product is truncated toward zero, e.g. Healpoint 150 × rate 0.5 gives 75.
		int healpoint = (int)(SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Healpoint * skillData.rate);
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint( healpoint, false );
	}
}
