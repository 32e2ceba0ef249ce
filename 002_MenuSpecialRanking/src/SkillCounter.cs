/*
 * Grants counter charges that intercept damage of listed elements and return part of it. Update
 * shows the barrier effect and adds guardNum charges to any that are left. Guard is called per
 * incoming hit: it spends a charge, records the counter damage and can cancel the hit. Counter
 * then hands out that recorded damage once. Resume and Suspend carry the charge count across a
 * save.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillCounter : Skill
{
	bool b_Active = false;
	bool b_Ready = false;
	float counter_rate;
	List<ELEMENT> elems;
	ELEMENT	dmgElem;
	int	guardNum;
	int counterNum;
	bool bNoDamage;
	GameObject effect;
	
	int counter_dmg = 0;
	ELEMENT counter_elem;

	public SkillCounter(int skillID, int imageID, int elementID, List<ELEMENT> elems, ELEMENT dmgElem, int num,float counter_rate, bool bNoDamage)
	{
		this.Id = skillID;
		this.ElementID = elementID;
		this.createCutin(skillID, imageID, elementID);
		this.elems = elems;
		this.dmgElem = dmgElem;
		this.guardNum = num;
		this.counter_rate = counter_rate;
		this.bNoDamage = bNoDamage;
		// The barrier effect is created once here, under the bottom panel, and toggled through its
		// switch flag.
		effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom, (GameObject)Resources.Load("diver_skill_barrier"));
	}

	~SkillCounter()
	{
	}

	public override void StartSkill()
	{
		this.b_Active = true;
		this.b_Ready = false;
	}

	public override Skill.RESULT Update()
	{
		if (this.b_Active == false)
		{
			return Skill.RESULT.IDLE;
		}
		if (this.IsLoadTexture == false)
		{
			return Skill.RESULT.IDLE;
		}
		if (this.b_Ready == false)
		{
			// フィールド上のblockの状態を変化させる
			this.startCutin();
			this.b_Ready = true;
			return Skill.RESULT.IDLE;
		}

		// effect setting
		MenuUtil.SetBool(effect, null,"switch",true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_barriar");
		
		// ここに回避処理を行う
		this.counterNum += this.guardNum;
		this.b_Active = false;
		return Skill.RESULT.DIRECT;
	}
	

	public override int Guard(ELEMENT element, int dmg)
	{
		if (this.counterNum > 0 && this.elems.Contains(element))
		{
			// The value is truncated: 1000 damage at rate 0.5 records 500. Only the last hit
			// before Counter is kept.
			counter_dmg = (int)(dmg * this.counter_rate);
			counter_elem = element;
			this.counterNum--;

			// effect setting
			if (this.counterNum <= 0) {
				MenuUtil.SetBool(effect, null,"switch",false);
			} else {
				MenuUtil.SetTrigger(effect, null,"hit");
			}

			if (this.bNoDamage == true) {
				dmg = 0; // ダメージなし
			}

			this.DebugLog(string.Format("counter!! count:{0}", this.counterNum));
		}
		return dmg;
	}
	
	public override bool Counter(ref ELEMENT elem, ref int dmg)
	{
		if (counter_dmg > 0)
		{
			// With no fixed damage element, the counter uses the element of the hit that triggered
			// it.
			if (dmgElem == ELEMENT.NONE){
				elem = counter_elem;
			}
			else
			{
				elem = this.dmgElem;
			}
			dmg = counter_dmg;
			// Cleared so each recorded counter fires only once.
			this.counter_dmg = 0;
			return true;
		}
		return false;
	}

	public override Skill.INFO Resume()
	{
		this.ResumeInfo.num = this.counterNum;
		return ResumeInfo;
	}

	public override void Suspend (Skill.INFO info)
	{
		this.counterNum = info.num;
		// Restores the barrier display when charges remain.
		if (this.counterNum > 0) {
			MenuUtil.SetBool(effect, null,"switch",true);
		}
	}

}
