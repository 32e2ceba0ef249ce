/*
 * Puts a poison state on the activating diver: a turn count, a target string and either a fixed
 * damage or a rate. After the cut-in pass, the next Update writes these values and returns
 * DIVER_ATK_POISON.
 */
using UnityEngine;

public class SkillPoison : Skill
{
	bool b_Active;
	bool b_Ready;

	int iDamage;
	string sTypeDmg;

	string sTarget;
	int iTurn;
	
	// Constructor
	//
	public SkillPoison ( int sID, int imgID, int eleID, int dmg = 1, string type = "percent",string target = "self", int turn = 3 ) {
		Id = sID;
		ElementID = eleID;
		iDamage = dmg;
		sTypeDmg = type;
		sTarget = target;
		iTurn = turn;
		
		DebugParameters();
		createCutin( sID, imgID, eleID );
	}

	//デストラクタ
	~SkillPoison (){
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
			b_Ready = true;
			startCutin();
		}
		else {
			b_Active = false;
			DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			//Play!
			
			DiverObject diver = diver_manager.Diver( Index );
			SetPoisonToDiver( diver );
			
			return Skill.RESULT.DIVER_ATK_POISON;
			
		}
		return Skill.RESULT.IDLE;
	}
	
	void SetPoisonToDiver( DiverObject diver ){
		diver.poisonTurnLeft = iTurn;
		diver.poisonTarget = sTarget;
		
		// Only one of poisonDmg and poisonRate is written, chosen by whether the type contains
		// "fixed"; with the default arguments a rate of 1 is set for 3 turns with target "self".
		if( sTypeDmg.Contains("fixed") ){
			diver.poisonDmg = iDamage;
		}
		else {
			diver.poisonRate = iDamage;
		}
		
	}
	
	void DebugParameters(){
		Debug.LogWarning("<color=magenta>do poison ..."+iDamage+" : "+sTypeDmg+" : "+sTarget+" : "+iTurn+
						"</color>");
	}
}
