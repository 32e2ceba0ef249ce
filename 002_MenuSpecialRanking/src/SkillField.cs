/*
 * A board skill. The first Update after the texture loads plays the cut-in, and the next one
 * shuffles the board when the type is "shuffle". Any other type changes nothing but still ends
 * with END_DO_NOTHING.
 */
using UnityEngine;

public class SkillField : Skill
{
	bool b_Active;
	bool b_Ready;
	
	string actionType;

	//コンストラクタ
	//
	public SkillField ( int skillID, int imageID, int elementID, string type ) {
		Id = skillID;
		ElementID = elementID;
		createCutin( skillID, imageID, elementID );
		
		actionType = type;
	}

	//デストラクタ
	~SkillField (){
	}
	
	
	public override void StartSkill (){
		b_Active = true;
		b_Ready = false;
	}

	public override Skill.RESULT Update(){
		if( !b_Active )return Skill.RESULT.IDLE;
		if( !IsLoadTexture ){
			return Skill.RESULT.IDLE;
		}
		
		//発動ロジック
		if( !b_Ready ){
			//発動準備
			startCutin();
			b_Ready = true;
			return Skill.RESULT.IDLE;
		}

		if( actionType == "shuffle" ){
			SingletonMonoBehaviour<GameSystem>.Instance.field.ShuffleBySkill();
		}

		b_Active = false;
		return Skill.RESULT.END_DO_NOTHING;
	}
	
}
