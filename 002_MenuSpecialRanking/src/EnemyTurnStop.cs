using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skill that may skip the enemy turn and pins a time-stop effect on each living enemy; the effects
/// stay until a failed roll ends the stop.
/// </summary>
public class EnemyTurnStop : GoddessSkill {
	/// <summary>
	/// 停止オブジェクト構造体.
	/// </summary>
	private class StopObject {
		public int target_index;		// ターゲット敵番号.
		public GameObject effect_obj;	// 停止エフェクトオブジェクト.
	};

	/// <summary>
	/// 停止エフェクトオブジェクトリスト.
	/// </summary>
	private List<StopObject> stopObjectList = new List<StopObject>();

	//효과 오브젝트.
	GameObject effectTimeStop;
    GameObject effectTimeStopBr;

    /// <summary>
    /// 개시.
    /// </summary>
    public EnemyTurnStop() {
		type = SKILL.ENEMY_TURN_STOP;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	/// <summary>
	/// 개시.
	/// </summary>
	protected override void Start() {
		base.Start();
		// 효과 오브젝트를 필요에 따라 생성한다.
		effectTimeStop = Resources.Load( "chara/st_time_stop" ) as GameObject;
        effectTimeStopBr = Resources.Load("chara/st_time_stop_br") as GameObject;
    }

	/// <summary>
	/// 발동.
	/// </summary>
	protected override void Activate() {
		if( isSkipEnemyAttack() ) {
			// 적 턴 스킵을 진행한다.
			SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.SkipEnemyAttackReq();

			// Effects are created only on the first successful roll; while the list is non-empty,
			// later successes replay the existing effects instead of adding more.
			if( stopObjectList.Count <= 0 ) {
				// 정지 대상 적을 결정한다.
				int index = 0;
				EnemyManager enemy_men = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
				// The saved target index counts living enemies only, because dead ones are skipped
				// before the increment below.
				foreach( EnemyObject enemy_controller in enemy_men.enemy_list ) {
					if( enemy_controller.isNoHp() ) {
						continue;
					}
					GameObject enemy_object = enemy_controller.enemy_disp.enemy_object;
                    {
						// 시간정지 이미지를 오브젝트의 자식으로 설치한다.
						StopObject stopObj = new StopObject();
						stopObj.effect_obj = NGUITools.AddChild( enemy_object, effectTimeStop );
						stopObj.target_index = index;
						// 정지 대상 적 리스트에 추가.
						stopObjectList.Add( stopObj );
					}
					// The index advances only for enemies that received an effect.
					index++;
				}
			}
			else {
				// 이미 정지 이펙트가 출현하고 있을 경우, 다시 한번 애니메이션을 시작시킨다.
				foreach( StopObject stop in stopObjectList ) {
					if( stop.effect_obj != null ) {
						MenuUtil.SetTrigger(stop.effect_obj, null, "reload" );
					}
				}
			}
			// 시간을 멈추는 사운드를 재생한다.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "goddess_stoptime" );
		}
		else {
			// 시간 정지를 종료한다.
			endTimeStop();
		}
	}

	/// <summary>
	/// 다이버 스킬 상태 반환.
	/// </summary>
	/// <returns><c>true</c>, if skill diver status was isd, <c>false</c> otherwise.</returns>
	public override bool IsSkillDiverStatus() {
		return false;
	}

	/// <summary>
	/// 기권.
	/// </summary>
	public override void InActivate() {
		// 각각 정지 상태 해제.
		foreach( StopObject stop in stopObjectList ) {
			if( stop.effect_obj != null ) {
				// Enabling the one-shot animation lets each effect finish and remove itself; the
				// list is cleared here without destroying the objects.
				stop.effect_obj.GetComponent<AnimationOneShot>().enabled = true;
			}
		}
		stopObjectList.Clear();
	}

	/// <summary>
	/// 모두 처치할 때 발생.
	/// </summary>
	/// <returns><c>true</c>, if enemy annihilate was invoked, <c>false</c> otherwise.</returns>
	protected override bool InvokeWhenEnemyAnnihilate() {
		return false;
	}

	/// <summary>
	/// 정보를 반환.
	/// </summary>
	/// <param name="info">정보.</param>
	public override void Restore( PlayData._GODDESS_INFO info ) {
		base.Restore( info );
		// Rebuilds the effects from the saved indices, so restore must follow Start, which loads
		// the effect prefab.
		setStopTargetIndex( info.targetIndex );
	}

	/// <summary>
	/// 정보를 쓰기.
	/// </summary>
	/// <param name="info">정보.</param>
	public override void Write( PlayData._GODDESS_INFO info ) {
		base.Write( info );
		info.targetIndex = getStopTargetIndex();
	}

	/// <summary>
	/// 적턴스킵 여부.
	/// </summary>
	/// <returns><c>true</c>, if enemy turn skip was ised, <c>false</c> otherwise.</returns>
	private bool isSkipEnemyAttack() {
		if( skillData == null ) {
			return false;
		}
		// Rate is a fraction; 0.3 becomes 30.
		int rate = (int)( skillData.rate * 100 );
		// The integer Range excludes 99, so the roll is 0 to 98: a rate of 0.3 succeeds on 30 of
		// 99 values, and any rate of 0.99 or more always succeeds.
		return ( Random.Range( 0, 99 ) < rate );
	}

	/// <summary>
	/// 시간 정지를 종료.
	/// </summary>
	private void endTimeStop() {
		// Destroy effect objects.
		if( 0 < stopObjectList.Count ) {
			// 마무리 이펙트를 출력.
			EnemyManager enemy_men = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
			foreach( EnemyObject enemy_controller in enemy_men.enemy_list ) {
				if( enemy_controller.isNoHp() ) {
					continue;
				}
				GameObject enemy_object = enemy_controller.enemy_disp.enemy_object;
				NGUITools.AddChild( enemy_object, effectTimeStopBr );
			}
		}
		foreach( StopObject stop in stopObjectList ) {
			GameObject.Destroy( stop.effect_obj );
		}
		stopObjectList.Clear();
	}

	/// <summary>
	/// 정지대상 적 인덱스를 반환.
	/// </summary>
	/// <returns>정지대상 적 인덱스.</returns>
	private List<int> getStopTargetIndex() {
		List<int> targetIndex = new List<int>();
		foreach( StopObject obj in stopObjectList ) {
			targetIndex.Add( obj.target_index );
		}
		return targetIndex;
	}

	/// <summary>
	/// 정지대상 적 인덱스를 세트
	/// </summary>
	/// <param name="targetIndex">정지대상 적 인덱스.</param>
	private void setStopTargetIndex( List<int> targetIndex ) {
		EnemyManager enemy_men = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		foreach( int stopIndex in targetIndex ) {
			EnemyObject enemy_controller = enemy_men.GetEnemyObjectByIndex( stopIndex );
			// Enemies missing by index or without a display object are skipped, so restoring can
			// yield fewer effects than were saved.
			if( enemy_controller != null &&
			   enemy_controller.enemy_disp != null &&
			   enemy_controller.enemy_disp.enemy_object != null ) {
				StopObject stopObj = new StopObject();
				stopObj.effect_obj = NGUITools.AddChild( enemy_controller.enemy_disp.enemy_object, effectTimeStop );
				stopObj.target_index = stopIndex;
				stopObjectList.Add( stopObj );
			}
		}
	}
}
