/*
 * Attacks with a given power after first cutting the party's hit points so that restHpRate percent
 * remain. The damage goes through SetDamagePoint with no element. The result is DIVER_ATK_ALL or
 * DIVER_ATK, as in the direct attack.
 */
using UnityEngine;

/// <summary>
/// ▼直接攻撃HP
/// </summary>
public class SkillDirectAtkHp : Skill {
	bool b_Active = false;
	bool b_Ready = false;
	int power;
	int restHpRate;
	bool bAll;
	
	public SkillDirectAtkHp(int skillID, int imageID, int elementID, int power, int restHpRate, bool bAll)
	{
		this.Id				= skillID;
		this.ElementID = elementID;
		this.createCutin( skillID, imageID, elementID);
		this.power = power;
		this.restHpRate = restHpRate;
		this.bAll = bAll;
	}
	
	~SkillDirectAtkHp()
	{
	}
	
	public override void StartSkill() {
		this.b_Active = true;
		this.b_Ready = false;
	}
	
	public override Skill.RESULT	Update() {
		if( this.b_Active == false) {
			return Skill.RESULT.IDLE;
		}	
		if (this.IsLoadTexture == false) {
			return Skill.RESULT.IDLE;
		}
		
		if(this.b_Ready == false){
			b_Ready = true;
			this.startCutin();
		}
		else{
			this.b_Active = false;
			
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index).ChargePoint = power;
			int hp = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;

			int dmg = 0;
			// Example: hp 1000 with restHpRate 30 deals 700, leaving 300. Damage is capped at hp -
			// 1 so at least one point is left, and a rate of 0 or less drops hp to exactly 1.
			if (0 < restHpRate)
			{
				dmg = (int)(hp * (1.0f - (restHpRate / 100.0f)));
				if (hp <= dmg)
				{
					dmg = hp-1;
				}
			}else
			{
				dmg = hp-1;
			}
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDamagePoint(dmg, ELEMENT.NONE);

			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index).ChargePoint = power;
			if(bAll == true){
				return Skill.RESULT.DIVER_ATK_ALL;
			}
			return Skill.RESULT.DIVER_ATK;
		}

		return Skill.RESULT.IDLE;
	}
}
