/*
 * Either heals the party directly or, when a source element is set, marks matching board blocks
 * for the skill. The heal amount is heal_point, optionally multiplied by a rate that
 * RateUpSkill.HealRate gives for this skill's element. Update plays the cut-in first and acts on
 * the next pass; a direct heal returns DIRECT and block marking returns FIELD.
 */
using UnityEngine;

public class SkillHeal : Skill
{
	bool b_Active;
	bool b_Ready;

	float heal_point;
	ELEMENT elemSc;

	bool b_DiverHealPoint;

	//コンストラクタ
	//
	public SkillHeal ( int skillID, int imageID, int elementID, ELEMENT elemSc, float heal_point, bool diver_heal_point = false ) {
		Id = skillID;
		ElementID = elementID;
		createCutin( skillID, imageID, elementID );
		this.elemSc = elemSc;
		this.heal_point = heal_point;

		b_DiverHealPoint = diver_heal_point;
	}

	//デストラクタ
	~SkillHeal (){
	}
	
	
	public override void StartSkill (){
		b_Active = true;
		b_Ready = false;
	}

	/// <summary>
	/// Reports the skill as LIFE, with the heal points truncated to an integer as its power.
	/// </summary>
	public override ELEMENT SkillElement() {
		return ELEMENT.LIFE;
	}

	public override int SkillElementPower() {
		return (int)heal_point;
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
		b_Active = false;

		// 回復する量を決める
		float healPoint;
		if (b_DiverHealPoint)
		{
			// ダイバの与回復量を取ってきて乗算する
			float rate = RateUpSkill.HealRate
				((ELEMENT)ElementID, ELEMENT.NONE, DiverObject.DIVER_TYPE.NONE);
			// For example, heal_point 100 with a rate of 1.5 gives 150 before truncation.
			healPoint = heal_point * rate ;
		}
		else
		{
			healPoint = heal_point;
		}
		
		if (elemSc == ELEMENT.NONE){
			// While NoHeal is set, only an unscaled heal is applied; a rate-scaled heal is
			// skipped.
			if (SingletonMonoBehaviour<GameSystem>.Instance.NoHeal) {
				if (!b_DiverHealPoint)
					SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((int)healPoint, false);
			}
			else
				SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((int)healPoint, false);

			return Skill.RESULT.DIRECT;
		}
		//ディールブロックのステータスを変える

		GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		int Width = 7;
		int Height = 9;
		for (int y = 0; y < Height-1; y++)
		{
			for (int x = 0; x < Width; x++)
			{
				//ダメージ床で消せないものに変える
				if (fieldObj.GemManager.fieldBlocks [x, y].Test (BlockObject.BLOCK_STATUS.BLOCK_DAMAGE)
					|| fieldObj.GemManager.fieldBlocks [x, y].IsEnemySp ()) {
				} else {
					//eleがheal_elemと一致したら処理
					if (fieldObj.GemManager.fieldBlocks [x, y].getElement () == elemSc) {
						BlockObject bo = getBlock (x, y);
						// Matching blocks in rows 0 to 7 are marked with the skill reserve flag
						// for the field to process.
						bo.Set (BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
					}
				} 
			}
		}
		return Skill.RESULT.FIELD;
	}
	
}
