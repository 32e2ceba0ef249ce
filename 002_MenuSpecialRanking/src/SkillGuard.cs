/*
 * A barrier skill. Activating it cancels every diver's existing guard, turns on the barrier effect
 * and arms a counter of guardNum hits. Guard then scales each incoming hit whose element is
 * listed, counting down and switching the effect off at zero. Resume and Suspend save and restore
 * the counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillGuard : Skill
{
	bool b_Active;
	bool b_Ready;

	float guard_rate;
	List<ELEMENT> elems;
	int guardNum;
	int counterNum;

	GameObject effect;
	
	//コンストラクタ
	//
	public SkillGuard ( int skillID, int imageID, int elementID, List<ELEMENT> elems,int num,float guard_rate  ) {
		Id = skillID;
		ElementID = elementID;
		createCutin( skillID, imageID, elementID );
		this.elems = elems;
		this.guardNum = num;
		this.guard_rate = guard_rate;
		// The effect object is created in the constructor under the bottom panel, so it exists
		// before activation and is only switched on and off later.
		this.effect = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom, Resources.Load("diver_skill_barrier") as GameObject);
	}

	//デストラクタ
	~SkillGuard (){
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

		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		for( int i = 0; i < diver_manager.GetDiverNum(); ++i ){
			DiverObject diver = diver_manager.Diver( i );
			// This loop can reach this same skill if a diver holds it, so Delete must run before
			// counterNum is set and the effect is switched on below.
			if( diver.skill is SkillGuard ) {
				((SkillGuard)diver.skill).Delete();
			}
		}


		MenuUtil.SetBool( effect, null, "switch", true );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_barriar");
		counterNum = guardNum;
		
		b_Active = false;
		return Skill.RESULT.DIRECT;
	}

	public override int Guard(ELEMENT element, int dmg)
	{
		// Hits are reduced only while the counter is above zero and the element is in the list;
		// every other hit passes unchanged.
		if( 0 < counterNum && elems.Contains( element ) ){
			counterNum--;
			if( counterNum <= 0 ){
				MenuUtil.SetBool( effect, null, "switch", false );
			}
			else{
				MenuUtil.SetTrigger( effect, null, "hit" );
			}
			// Scaled and truncated; for example 500 damage with guard_rate 0.3 returns 150.
			return (int)((float)dmg*guard_rate);
		}
		return dmg;
	}

	public override Skill.INFO Resume(){
		ResumeInfo.num = counterNum;
		return ResumeInfo;
	}

	public override void Suspend( Skill.INFO info ){
		counterNum = info.num;
		// The effect is shown again only when a saved counter still has hits left.
		if( 0 < counterNum ){
			MenuUtil.SetBool( effect, null, "switch", true );
		}
	}

	public void Delete(){
		counterNum = 0;
		MenuUtil.SetBool( effect, null, "switch", false );
	}

}
