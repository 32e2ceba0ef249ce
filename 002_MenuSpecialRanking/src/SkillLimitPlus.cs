/*
 * A skill with no effect: the constructor stores none of its arguments, StartSkill does nothing,
 * and Update always returns IDLE.
 */
using UnityEngine;

public class SkillLimitPlus : Skill {

	// Use this for initialization
	public SkillLimitPlus ( int skillID, int imageID, int elementID, int turn,int time )
	{
		
	}
	//デストラクタ
	~SkillLimitPlus (){
	}
	
	public override void StartSkill (){

	}
	
	public override Skill.RESULT Update(){
		return Skill.RESULT.IDLE;
	}
}
