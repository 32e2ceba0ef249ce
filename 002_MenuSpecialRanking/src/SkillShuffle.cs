/*
 * Diver skill that shuffles the field. After StartSkill, the first active frame with textures
 * loaded starts the cut-in. The next frame builds the element list, calls the field shuffle and
 * finishes.
 */
using System.Collections.Generic;

public class SkillShuffle : Skill
{
    private bool						                    b_Active;
    private bool						                    b_Ready;
    private string						                    dst_color;
    private string						                    type;

    public SkillShuffle(int skillID, int imageID, int elementID, string type, string dst_color)
    {
        Id      = skillID;
        ElementID   = elementID;
        this.type = type;
        this.dst_color = dst_color;
        createCutin(skillID, imageID, elementID);
    }

    ~SkillShuffle()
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
            List<ELEMENT> list = new List<ELEMENT>();
            // "self" uses the skill's own element and "target" parses dst_color; any other type
            // passes an empty list to Shuffle.
            switch (type) {
            case "self":
                list.Add((ELEMENT)ElementID);
                break;
            case "target":
                list = string2ElementList(dst_color);
                break;
            }
            SingletonMonoBehaviour<GameSystem>.Instance.field.Shuffle(list);
            // b_Active is cleared before returning, so later Update calls return IDLE until
            // StartSkill runs again, and the shuffle happens only once per use.
            b_Active = false;
            return Skill.RESULT.END_DO_NOTHING;
        }
        return Skill.RESULT.IDLE;
    }
}
