/// <summary>
/// Goddess skill that, once it activates after the divers act, asks the goddess manager for an
/// additional attack; it returns false from both status checks.
/// </summary>
public class AddAttack : GoddessSkill
{
    public AddAttack() {
        type = SKILL.ADD_ATK;
        skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
    }

    protected override void Activate() {
        SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.AdditionalAttackReq();
    }

    public override bool IsSkillDiverStatus() {
        return false;
    }

    protected override bool InvokeWhenEnemyAnnihilate() {
        return false;
    }
}
