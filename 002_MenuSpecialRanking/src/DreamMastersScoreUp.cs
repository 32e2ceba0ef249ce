/*
 * Goddess skill that only marks itself active through skillOneShot when it activates after the
 * divers; GetScoreUpRate returns skillData.rate to callers.
 */
using UnityEngine;

public class DreamMastersScoreUp : GoddessSkill
{
    public DreamMastersScoreUp() {
        type              = GoddessSkill.SKILL.DREAM_MASTERS_SCORE_UP;
        skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
    }

    public override bool IsSkillDiverStatus() {
        return false;
    }

    protected override void Activate() {
        if (!skillOneShot) {
            skillOneShot = true;
        }
    }

    public float GetScoreUpRate() {
        return skillData.rate;
    }
}
