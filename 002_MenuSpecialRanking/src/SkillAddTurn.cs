/*
 * Skill whose Update, after StartSkill and once textures are loaded, starts the cut-in on one call
 * and applies the effect on the next. For type "bomb" it adds num turns to the enemy attacks
 * "fire_bomb" and "bomb", then returns DIRECT.
 */
using UnityEngine;

public class SkillAddTurn : Skill
{
	private bool b_Active = false;
	private bool b_Ready = false;
	private string type;
	private int num;
	public SkillAddTurn(int skillID, int imageID, int elementID, string type, int num)
	{
		this.Id = skillID;
		this.ElementID = elementID;

		createCutin(skillID, imageID, elementID);
		this.num = num;
		this.type = type;
	}

	~SkillAddTurn()
	{
	}


	public override void StartSkill()
	{
		b_Active = true;
		b_Ready = false;
	}

	public override RESULT Update()
	{
		if(b_Active == false)
		{
			return RESULT.IDLE;
		}

		if(IsLoadTexture == false)
		{
			return RESULT.IDLE;
		}

		if(b_Ready == false)
		{
			b_Ready = true;
			startCutin();
		}
		else
		{
			b_Active = false;

			// Other types change nothing here but still end the skill with DIRECT.
			if (type == "bomb") {
				//爆発の遅らせ
				EnemyAttack atk1 = GameSystem.Instance.enemy_atk_manager.GetEnemyAttack ("fire_bomb");
				atk1.AddTurn (num);
				 
				//エネミーの攻撃の遅らせ
				EnemyAttack atk2 = GameSystem.Instance.enemy_atk_manager.GetEnemyAttack ("bomb");
				atk2.AddTurn (num);

			}

			return RESULT.DIRECT;
		}

		return RESULT.IDLE;
	}
}
