/*
 * Deals a direct diver attack with a given power. After textures load, the first active frame
 * starts the cut-in. The next frame sets the ChargePoint of the diver at Index to power and
 * returns DIVER_ATK_ALL or DIVER_ATK, depending on bAll.
 */
using UnityEngine;

/// <summary>
/// ▼直接攻撃スキル
/// </summary>
public class SkillDirectAtk : Skill {
	bool b_Active = false;
	bool b_Ready = false;
	int power;
	bool bAll;
	
	public SkillDirectAtk(int skillID, int imageID, int elementID, int power, bool bAll)
	{
		this.Id				= skillID;
		this.ElementID = elementID;
		this.createCutin( skillID, imageID, elementID);
		this.power = power;
		this.bAll = bAll;
	}
	
	~SkillDirectAtk()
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
		
		// The first phase does not return here; it falls through to the IDLE at the end.
		if(this.b_Ready == false){
			b_Ready = true;
			this.startCutin();
		}
		else{
			this.b_Active = false;
			
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index).ChargePoint = power;
			if(bAll == true){
				return Skill.RESULT.DIVER_ATK_ALL;
			}
			return Skill.RESULT.DIVER_ATK;
		}

		return Skill.RESULT.IDLE;
	}
	
}
