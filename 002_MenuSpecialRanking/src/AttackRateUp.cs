/*
 * Goddess skill that raises diver attack by skillData.rate while active. Activate applies the
 * boost once, guarded by skillOneShot, and InActivate removes it and clears the guard. Restore
 * applies it again if the guard is set after base.Restore. SetAttackPower and ResetAttackPower
 * work as a pair. The first spawns one effect per diver and records it in effectAtkUpObj, and the
 * second destroys everything recorded, so each apply needs exactly one matching reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackRateUp : GoddessSkill
{
	private GameObject				effectAtkUp;				// 攻撃力アップエフェクト 
    /// <summary>
    /// Holds the effects spawned by SetAttackPower so ResetAttackPower can destroy them; it is
    /// emptied after each reset.
    /// </summary>
    private List<GameObject>        effectAtkUpObj = new List<GameObject>();

    public AttackRateUp() {
        type              = GoddessSkill.SKILL.ATK_RATE_UP;
        skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
    }

	protected override void Start() {
        base.Start();
		effectAtkUp		= Resources.Load("INGame/fx_atk_up") as GameObject;
	}

	public override bool IsSkillDiverStatus() {
		return true;
	}

    protected override void Activate() {
		if(!skillOneShot) {
			SetAttackPower();
			skillOneShot = true;
		}
	}

	public override void InActivate()
	{
		ResetAttackPower();
		skillOneShot = false;
	}

	public override void Restore(PlayData._GODDESS_INFO info)
	{
		base.Restore(info);
		if(skillOneShot) {
			SetAttackPower();
		}
	}

    private void SetAttackPower() {
        // Without skill data nothing is applied: no attack rate, no gauge flag and no sound.
        if (null == skillData) {
            return;
        }

        DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;

        dm.SetAttackPower(skillData.rate);
        for (int index = 0; index < dm.GetDiverNum(); ++index) {
            DiverObject diver = dm.Diver(index);

            GameObject goFaceIconObject = diver.GetFaceIconObject();

            GameObject goEffectAtkUp = NGUITools.AddChild(goFaceIconObject, effectAtkUp);

            effectAtkUpObj.Add(goEffectAtkUp);
        }
        GameObject goAtkUp = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
        if (null != goAtkUp) {
           MenuUtil.SetBool(goAtkUp, null, "atk_up", true);
        }
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge");
    }

    private void ResetAttackPower() {
        SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.ResetAttackPower();

        foreach (GameObject go in effectAtkUpObj) {
            GameObject.Destroy(go);
        }
        effectAtkUpObj.Clear();

        GameObject goAtkUp = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
        if (null != goAtkUp) {
            MenuUtil.SetBool(goAtkUp, null, "atk_up", false);
        }
    }
}
