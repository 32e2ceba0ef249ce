/*
 * Damages one or all living enemies with the active diver's attack, plays drain visuals on each
 * enemy hit, then heals the party by an amount derived from the damage dealt. The constructor
 * stores the parameters and builds the cut-in. StartSkill rewinds both state levels and the damage
 * total. Once the texture has loaded, Update moves one step per call. In the PLAY task, subUpdate
 * walks READY, ATTACK, EFFECT, DRAIN and END, with Wait calls between steps. AttackEnemy fills
 * emArr and totalDmg, and the later steps and calcDrain read them.
 */
using UnityEngine;

using System.Collections.Generic;

public class SkillDrainHp : Skill
{
	enum SUBTASK {
		READY = 55,
		ATTACK,
		EFFECT,
		DRAIN,
		END,
	}

	Skill.RESULT result;
	int 	iDamage;
	string 	sTypeDmg;
	int 	iHeal;
	string 	sTypeHeal;
	string 	sTarget;
	
	/// <summary>
	/// Damage dealt in this activation; a percent heal is taken as a percentage of it. The
	/// constructor and StartSkill reset it to zero.
	/// </summary>
	int		totalDmg;
	/// <summary>
	/// Enemies hit in the ATTACK step, used by the effect and drain steps and cleared at END so the
	/// next activation starts empty.
	/// </summary>
	List<EnemyObject> emArr;
			
	// Constructor
	//
	public SkillDrainHp( int sID, int imgID, int eleID, int dmg = 1, string dtype = "fixed", int heal = 0, string htype = "percent", string target = "single" ){
		curTask = TASK.READY;
		curSubTask = SUBTASK.READY;

		result = Skill.RESULT.IDLE;
		
		Id = sID;
		ElementID = eleID;		
		iDamage = dmg;
		sTypeDmg = dtype;
		iHeal	= heal;
		sTypeHeal = htype;
		sTarget = target;
		totalDmg = 0;
		emArr	= new List<EnemyObject>();
		DebugParameters();
		createCutin( sID, imgID, eleID );
	}

	SUBTASK curSubTask { get; set; }
	
	// Destructor
	//
	~SkillDrainHp(){
	
	}
	
	// start skill
	public override void StartSkill(){
		curTask = TASK.START;
		curSubTask = SUBTASK.READY;
		result = Skill.RESULT.IDLE;
		totalDmg = 0;
	}
	
	// update per frame
	public override Skill.RESULT Update(){
		// check loading texture
		if( !IsLoadTexture ){
			return Skill.RESULT.IDLE;
		}
		
		//update
		switch( curTask ){
			case TASK.IDLE:
				break;
			case TASK.START:
				startCutin();
				curTask = TASK.PLAY;
				break;
			case TASK.PLAY:
				subUpdate();
				break;
			case TASK.END:
				// Once END is reached, every further call keeps returning FIELD until StartSkill
				// sets curTask and result back.
				result = Skill.RESULT.FIELD;
				break;
			default:
				curTask = TASK.IDLE;
				break;
		}
		return result;
	}
	void subUpdate(){
		switch( curSubTask ){
			case SUBTASK.READY:
				
				curSubTask = SUBTASK.ATTACK;
				
				break;
			case SUBTASK.ATTACK:
				
				AttackEnemy();
				curSubTask = SUBTASK.EFFECT;
				Wait( 30 );
				
				break;
			case SUBTASK.EFFECT:
				
				DrainEffect();
				curSubTask = SUBTASK.DRAIN;
				Wait( 30 );
				
				break;
			case SUBTASK.DRAIN:
				
				DrainFromEnemy();
				curSubTask = SUBTASK.END;
				Wait( 30 );
				
				break;
			case SUBTASK.END:
				{
					// The heal is computed only here, after all hits are summed; for example a
					// percent heal with iHeal 50 and totalDmg 200 gives 200 * 0.5 = 100.
					SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint(calcDrain(iHeal),false);
					emArr.Clear();
					curTask = TASK.END;
					Wait(10);
				}
				break;
		}
	}
	void AttackEnemy(){		
		GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		EnemyManager emManager  = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		DiverManager dmManager  = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		
		emManager.GetTargetEnemyEstimateBegin();
		DiverObject doObj = dmManager.Diver( Index );
		doObj.FaceIcon.TouchIcon(1);
		
		//ダメージ計算
		if( sTarget.Contains("all") ){
			List<int> aliveList = emManager.GetEnemyAliveList ();
			foreach ( int id in aliveList ) {
				EnemyObject emObj = emManager.enemy_list[id];
				// Damage is computed separately for each enemy; with a fixed type every enemy
				// takes exactly iDamage.
				int atkVal = calcDamage(doObj.AttackPower);

				//ダメージ確定
				emManager.SetHitDamageStart( id, atkVal, EnemyManager.DamageInfo.EFFECT_KIND.NONE, ELEMENT.NONE, ATTACK_TYPE.NORMAL );
				
				//ダイバーエフェクトをコール
				fieldObj.CreateEffectToEnemy( Index, id, atkVal, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, doObj.Element );
				
				emArr.Add(emObj);
				// With "all", the total is the sum of every hit, so three enemies hit for 120 each
				// give 360.
				totalDmg += atkVal;
			}
		} else {
			// In single-target mode one enemy is chosen by the estimate call, which is given
			// iDamage.
			int en_id = emManager.GetTargetEnemyEstimate( ELEMENT.NONE, iDamage );
			EnemyObject emObj = emManager.enemy_list[en_id];
			int atkVal = calcDamage(doObj.AttackPower);
			
			//ダメージ確定
			emManager.SetHitDamageStart( en_id, atkVal, EnemyManager.DamageInfo.EFFECT_KIND.NONE, ELEMENT.NONE, ATTACK_TYPE.NORMAL );
			
			//ダイバーエフェクトをコール
			fieldObj.CreateEffectToEnemy( Index, en_id, atkVal, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, doObj.Element );
			
			emArr.Add(emObj);
			// Assigned rather than added, so in single-target mode the total is this one hit.
			totalDmg = atkVal;
		}
	}
	void DrainEffect(){		
		GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		EnemyManager emManager  = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		
		if( 0 < emArr.Count ){
			foreach( EnemyObject em in emArr ){
				// The prefab is loaded once per enemy and attached as a child of that enemy's
				// display object.
				GameObject obj = Resources.Load("INGame/DrainEffect") as GameObject;
				NGUITools.AddChild( em.enemy_disp.enemy_object, obj );
			}
		}
	}
	void DrainFromEnemy(){		
		GameFieldObject fieldObj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		EnemyManager emManager  = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		
		foreach( EnemyObject em in emArr ){
			// Each stored enemy is mapped back to its current index through its GUID before the
			// field effect is created.
			fieldObj.CreateDrainEffect( emManager.GetEnemyIndex( em.GUID ) );
		}
	}
	
	/// <summary>
	/// A type containing "fixed" returns iDamage and ignores the argument; any other type treats
	/// iDamage as a percent, truncated toward zero, so attack power 350 with iDamage 40 gives 140.
	/// </summary>
	int calcDamage( float hp ){
		int val = 0;
		
		if( sTypeDmg.Contains("fixed") ){
			val = iDamage;
		}else{
			val = (int)((float)hp * ((float)iDamage * 0.01f));
		}
		
		return val;
	}
	/// <summary>
	/// A type containing "fixed" returns heal unchanged; any other type returns heal percent of
	/// totalDmg, truncated, so calling it before AttackEnemy has run gives 0.
	/// </summary>
	int calcDrain( int heal ){
		int val = 0;
		
		if( sTypeHeal.Contains("fixed") ){
			val = heal;
		}else{
			val = (int)((float)heal * ((float)totalDmg * 0.01f));
		}
		
		return val;
	}
	
	void DebugParameters(){
		Debug.LogWarning("<color=magenta>drain hp...  damage="+iDamage+" : type="+sTypeDmg+"     heal="+iHeal+" : type="+sTypeHeal+""+"</color>");
	}
}
