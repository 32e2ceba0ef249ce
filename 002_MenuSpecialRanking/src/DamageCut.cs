/*
 * Goddess skill that scales the damage taken while it is active. Activate only sets skillOneShot,
 * and CutDamage supplies the multiplier. BarrierEffect shows the barrier effect and InActivate
 * removes it.
 */
using UnityEngine;

public class DamageCut : GoddessSkill
{
    private GameObject					    dmg_cut_effect;
    public DamageCut() {
        type = GoddessSkill.SKILL.DAMAGE_CUT;
        skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
    }

    public override bool IsSkillDiverStatus() {
        return true;
    }

    protected override void Activate() {
        if (!skillOneShot) {
			skillOneShot = true;
		}
    }

	public override void InActivate()
	{
        MenuUtil.SetBool(dmg_cut_effect, null, "flow", false);
        MenuUtil.DestroyObject(dmg_cut_effect, 0);
		skillOneShot = false;
	}

    public float CutDamage() {
        // Returns a multiplier, not the amount cut: a rate of 0.3 yields 0.7.
        return 1.0f - skillData.rate;
    }

	public void BarrierEffect()
	{
		// The barrier is created once and reused on later calls.
		if(dmg_cut_effect == null) {
			GameObject prefab = Resources.Load("goddess_skill_barrier") as GameObject;
			dmg_cut_effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom, prefab);
		}
        MenuUtil.SetBool(dmg_cut_effect, null, "flow", true);
    }
}
