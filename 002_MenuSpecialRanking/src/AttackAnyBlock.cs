/*
 * Goddess skill that, while active, lets damage hit blocks of any element. Activate turns the
 * field flag on once, guarded by skillOneShot, and InActivate turns it off and clears the guard.
 * Restore turns it on again if the guard is set after base.Restore. All on/off work goes through
 * attackAnyBlock, which also owns the single indicator effect.
 */
using UnityEngine;

public class AttackAnyBlock : GoddessSkill
{
	private GameObject				effectAtkAll;				// 全属性攻撃エフェクト 
	private GameObject				effectAtkAllRes;			// 全属性攻撃エフェクト 

	public AttackAnyBlock()
	{
		type				= GoddessSkill.SKILL.ATK_ANY_BLOCK;
		skillActivateOrder	= ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Start() {
		base.Start();
		// Only the prefab is loaded here; attackAnyBlock creates the instance when it is first
		// needed.
		effectAtkAllRes = Resources.Load("INGame/fx_atk_all") as GameObject;
	}

	public override bool IsSkillDiverStatus() {
		return true;
	}

	protected override void Activate()
	{
		if(!skillOneShot) {
			attackAnyBlock(true);
			skillOneShot = true;
		}
	}

	public override void InActivate()
	{
		attackAnyBlock(false);
		skillOneShot = false;
	}

	public override void Restore(PlayData._GODDESS_INFO info)
	{
		base.Restore(info);
		if(skillOneShot) {
			attackAnyBlock(true);
		}
	}

	private void attackAnyBlock(bool isOn)
	{
		// どんなブロックでも攻撃できるフラグを設定
		SingletonMonoBehaviour<GameSystem>.Instance.field.CalcDamageAnyElement(isOn);

		// 画面全体を属性関係なく攻撃できていることを知らせる演出
		if(isOn) {
            // An effect is spawned only when none exists, so a repeated on call, such as one from
            // Restore, does not stack a second effect and sound.
            if (effectAtkAll == null) {
                GameObject go = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
                if (go != null) {
                    effectAtkAll = NGUITools.AddChild(go, effectAtkAllRes);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge");
                }
            }
		}
		else {
            if (effectAtkAll != null) {
                GameObject.Destroy(effectAtkAll);
                effectAtkAll = null;
            }
		}
	}
}
