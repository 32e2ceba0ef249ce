/*
 * Works like the direct attack, but the number of hits is rolled when the cut-in starts and
 * exposed through AttackCount. The second phase sets the diver's ChargePoint to power and returns
 * one of the random-attack results, depending on bAll.
 */
using UnityEngine;

/// <summary>
/// ▼直接攻撃Ex
/// </summary>
public class SkillDirectAtkEx : Skill {
	bool b_Active = false;
	bool b_Ready = false;
	int power;
	int numMin;
	int numMax;
	int num;
	bool bAll;
	
	public SkillDirectAtkEx(int skillID, int imageID, int elementID, int power, int num_min, int num_max, bool bAll)
	{
		this.Id				= skillID;
		this.ElementID = elementID;
		this.createCutin( skillID, imageID, elementID);
		this.numMin = num_min;
		this.numMax = num_max;
		this.power = power;
		this.bAll = bAll;
	}
	
	~SkillDirectAtkEx()
	{
	}
	
	/// <summary>
	/// Returns the count from the latest roll, or 0 before the first activation.
	/// </summary>
	public override int AttackCount()
	{
		return this.num;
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
			// The hit count is rolled from numMin to numMax, both included. Equal bounds give
			// exactly numMin.
			this.num = UnityEngine.Random.Range(numMin, numMax + 1);
		}
		else{
			this.b_Active = false;
			
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(Index).ChargePoint = power;
			if(bAll == true) {
				return Skill.RESULT.DIVER_ATK_RANDOM_ALL;
			}
			return Skill.RESULT.DIVER_ATK_RANDOM;
		}

		return Skill.RESULT.IDLE;
	}
}
