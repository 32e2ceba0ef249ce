/*
 * Diver skill that, after its cut-in, adds num to the skill gauge of every other diver when type
 * is "charge". Update works in two steps after StartSkill: the first active frame starts the
 * cut-in, and the next applies the effect and returns DIRECT. Any other type value applies nothing
 * but still returns DIRECT.
 */
using UnityEngine;

public class SkillStatusChange : Skill
{
    private bool						                    b_Active;
    private bool						                    b_Ready;
	private GameObject				                        eftChargeUp;	// チャージアップエフェクト 

    private string						                    type;
    private int							                    num;

    public SkillStatusChange(int skillID, int imageID, int elementID, string type, int num)
    {
        Id = skillID;
        ElementID = elementID;
        createCutin(skillID, imageID, elementID);
        this.type = type;
        this.num = num;
        //チャージアップエフェクト
        eftChargeUp = Resources.Load("INGame/fx_charge_up") as GameObject;
	}

    ~SkillStatusChange()
    {
    }

	//スキルを使用開始する時に一度だけ呼ばれる
	//カットインを開始させるようなスキルは以下
	//startCutin()
	//b_skill_ready = false;
	public override void StartSkill()
    {
        b_Active = true;
        b_Ready = false;
    }

	//スキルの経過時間による更新(見た目上の変化などここ)
	//効果を反映させるならFIELD かDIRECT
	//カットイン演出終了、または演出のないスキルの時は真でくる
	//あとは任意。Headクラスを参照してください。
	//スキルとして何もせずやりたくないときは END_DO_NOTHING
	public override Skill.RESULT Update()
    {
        if (!b_Active) {
            return Skill.RESULT.IDLE;
        }
        if (!IsLoadTexture) {
            return Skill.RESULT.IDLE;
        }
        if (!b_Ready) {
            b_Ready = true;
            startCutin();
        }
        else {
            b_Active = false;
            if (type == "charge") {
                bool bSE = false;
				DiverManager mgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
				for(int i = 0; i < mgr.GetDiverNum(); i++) {
					// The diver at this skill's Index is skipped. For example, with 4 divers and
					// Index 1, divers 0, 2 and 3 each gain num.
					if (i != Index) {
						mgr.Diver(i).AddSkillGauge(num);
						if(eftChargeUp) {
							GameObject goFaceIconObject = mgr.Diver(i).GetFaceIconObject();
							NGUITools.AddChild(goFaceIconObject, eftChargeUp);
							bSE = true;
						}
                    }
                }
                // One sound plays for the whole group, and only if at least one effect was
                // spawned.
                if (bSE) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge");
                }
            }
            return Skill.RESULT.DIRECT;
        }
        return Skill.RESULT.IDLE;
    }
}
