/// <summary>
/// Diver skill that cancels an enemy attack of the given type. After StartSkill, the first Update
/// with textures loaded starts the cut-in. The next clears b_Active, looks up the enemy attack by
/// type and calls Cancel(num) on it if one is found. That second step returns MOVE_BLOCK whether or
/// not an attack was found. Later calls return IDLE until StartSkill runs again.
/// </summary>
public class SkillUnlock : Skill
{
    private bool						            b_Active;
    private bool						            b_Ready;
    private string						            type;
    private int							            num;

    public SkillUnlock(int skillID, int imageID, int elementID, string type, int num)
    {
        Id = skillID;
        ElementID = elementID;
        createCutin(skillID, imageID, elementID);

        this.num = num;
        this.type = type;
    }

    ~SkillUnlock()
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

			// 操作不能解除
			EnemyAttack param = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack(type);
			if(null != param) {
				param.Cancel(num);
			}
            
			return Skill.RESULT.MOVE_BLOCK;
        }

        return Skill.RESULT.IDLE;
    }
}
