/*
 * Goddess skill that, after the enemy acts, adds skillData.num to the skill gauge of one diver,
 * preferring a diver whose skill is not yet charged. It picks the diver by walking through all
 * divers from a random start, then plays the charge-up effect and sound on that diver. The effect
 * prefab is loaded in Start and is shared with the ChargeSkillAll subclass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChargeSkill : GoddessSkill
{
    protected GameObject effectChargeUp;                // チャージアップエフェクト 

    public ChargeSkill() {
        type = GoddessSkill.SKILL.CHARGE_SKILL;
        skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
    }

	protected override void Start() {
		base.Start();
		effectChargeUp = Resources.Load("INGame/fx_charge_up") as GameObject;
	}
    
    public override bool IsSkillDiverStatus() {
        return false;
    }

    protected override void Activate() {
        chargeSkillPoint();
    }

    private void chargeSkillPoint() {
        if (null == skillData) {
            return;
        }

        int diverNum = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDiverNum();
        List<int> order = new List<int>();

        // 攻撃順をランダムに用意
        int c = UnityEngine.Random.Range(0, diverNum);
        for (int index = 0; index < diverNum; ++index) {
            order.Add(c);
            c = (c + 1) % diverNum;
        }

        // チャージ前のダイバーを探す
        int target = -1;
        for (int index = 0; index < diverNum; ++index) {
            DiverObject d = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(order[index]);
            if (null != d && null != d.skill && !d.skill.IsSkillCharged()) {
                target = order[index];
                break;
            }
        }

        // 全員チャージ済みだったらランダム
        if (target < 0) {
            target = UnityEngine.Random.Range(0, diverNum);
        }
        
        DiverObject diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(target);
        diver.AddSkillGauge(skillData.num);

        GameObject goFaceIconObject = diver.GetFaceIconObject();
        NGUITools.AddChild(goFaceIconObject, effectChargeUp);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge");
    }
}
