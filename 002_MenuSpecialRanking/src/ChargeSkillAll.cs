/*
 * Variant of the charge skill that adds skillData.num to every diver's skill gauge and spawns the
 * inherited charge-up effect on each face icon. The sound plays once, after the loop.
 */
using UnityEngine;

public class ChargeSkillAll : ChargeSkill
{
    public ChargeSkillAll() {
        type = GoddessSkill.SKILL.CHARGE_SKILL_ALL;
        skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
    }

    protected override void Activate() {
        chargeSkillPoint();
    }

    private void chargeSkillPoint() {
        if (null == skillData) {
            return;
        }

        DiverManager diverMgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
        int diverNum = diverMgr.GetDiverNum();

        // The charged state is not checked here, so divers that are already charged still receive
        // the points.
        for (int index = 0; index < diverNum; ++index) {
            DiverObject diver = diverMgr.Diver(index);

            diver.AddSkillGauge(skillData.num);

            GameObject goFaceIconObject = diver.GetFaceIconObject();
            NGUITools.AddChild(goFaceIconObject, effectChargeUp);
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge");
    }
}
