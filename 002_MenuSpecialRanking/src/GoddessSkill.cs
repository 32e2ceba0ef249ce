using UnityEngine;
using System.Collections.Generic;
using Gallerex.Sdk.Util;

/// <summary>
/// 女神スキルスーパークラス.
/// </summary>
public abstract class GoddessSkill {
	/// <summary>
	/// 女神が見つからなかった時のIDを指定.
	/// </summary>
	private const int GODDESS_DEFAULT_ID = 99;
	/// <summary>
	/// The skill active.
	/// </summary>
	public bool SkillActive;
	/// <summary>
	/// The skill started.
	/// </summary>
	private bool skillStarted;
	/// <summary>
	/// スキル一度限りフラグ.
	/// </summary>
	protected bool skillOneShot;
	/// <summary>
	/// 発動順序.
	/// </summary>
	protected ACTIVATE_ORDER skillActivateOrder;
	/// <summary>
	/// 効果オブジェクト.
	/// </summary>
	private GameObject effectGod;

	/// <summary>
	/// 女神データ.
	/// </summary>
	private GoddessesData.GoddessData	goddessData;
	/// <summary>
	/// 女神スキルデータ.
	/// </summary>
	protected GoddessesData.GoddessSkillData	skillData;
	/// <summary>
	/// スキル名.
	/// </summary>
	protected string	skillName;
	/// <summary>
	/// 女神ID.
	/// </summary>
	private int			goddessID;
	/// <summary>
	/// 女神画像ID.
	/// </summary>
	private int			goddessImageID;

	/// <summary>
	/// 발동 순서.
	/// </summary>
	public enum ACTIVATE_ORDER {
		ENEMY_AFTER,	// 적공격 후.
		DIVER_AFTER

	};
	/// <summary>
	/// 결과.
	/// </summary>
	public enum RESULT {
		NONE,
		FIELD
	}

	/// <summary>
	/// 스킬 종류.
	/// </summary>
	public enum SKILL {
		GENERATE_GEM,		// 보석 생성.
		HEAL_HP,			// 회복 HP 상승.
		ATK_RATE_UP,		// 공격속성 상승.
		CHARGE_SKILL,
		CHARGE_SKILL_ALL,
		ADD_ATK,			// 공격 추가(무속성).
		ENEMY_TURN_STOP,	// 적 턴 정지.
		ATK_ANY_BLOCK,		// 직선 식 속성 블록 공격.
		HEAL_HP_RANDOM,		// 랜덤 회복.
		DAMAGE_CUT,			// 데미지 경감.
		GEM_CONVERT,		// 보석 속성 변화.
		DREAM_MASTERS_SCORE_UP	// 드림 마스터즈(?) 스코어 UP.
	}


	/// <summary>
	/// 스킬 종류.
	/// </summary>
	protected SKILL type = SKILL.ADD_ATK;
	/// <summary>
	/// 정지 오브젝트 구조체.
	/// </summary>
	private class StopObject {
		public int target_index;		//!< 대상 적 차례.
		public GameObject effect_obj;	//!< 정지 효과 오브젝트.
	};
	/// <summary>
	/// 정지 오브젝트 리스트.
	/// </summary>
	private List<StopObject> stopObjectList = new List<StopObject>();

	/// <summary>
	/// 다이버 스킬 상태 여부.
	/// </summary>
	public abstract bool IsSkillDiverStatus();

	/// <summary>
	/// 발동.
	/// </summary>
	protected abstract void Activate();

	protected GoddessSkill() {
	}

	/// <summary>
	/// 1회분 스킬 발동.
	/// </summary>
	/// <value><c>true</c> if skill activate one turn; otherwise, <c>false</c>.</value>
	public bool skillActivateOneTurn {
		get; set;
	}
	/// <summary>
	/// 여신 ID.
	/// </summary>
	/// <returns>The identifier.</returns>
	public int GoddessID() {
		return goddessID;
	}

	/// <summary>
	/// 여신1명의 이미지 아이디 취득.
	/// </summary>
	/// <returns>The image identifier.</returns>
	public int	GoddessImageID() {
		return goddessImageID;
	}



	/// <summary>
	/// 스킬 취득.
	/// </summary>
	/// <value>기술.</value>
	public SKILL Skill {
		get {
			return type;
		}
	}

	/// <summary>
	/// 여신 스킬 작성.
	/// </summary>
	/// <returns>The create.</returns>
	public static GoddessSkill Create() {
		// A setting of 0 falls back to the default goddess ID.
		int id = SaveData.Data.setGoddess;
		if( id == 0 ) {
			id = GODDESS_DEFAULT_ID;
		}
		// The indexer is used without a key check, so an ID missing from the table is not caught
		// by the null test below.
		GoddessesData.GoddessData goddess_data = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[id];
		if( goddess_data == null ) {
			return null;
		}
		return Create( goddess_data.skill_id, true );
	}
	/// <summary>
	/// 여신 스킬 작성.
	/// </summary>
	/// <returns>The create.</returns>
	/// <param name="skillID">Skil identifier.</param>
	/// <param name="isCreateObject">If set to <c>true</c> is create object.</param>
	public static GoddessSkill Create( int skillID, bool isCreateObject = true ) {
		GoddessesData.GoddessSkillData skillData = null;
		// An unknown skill ID yields null, so callers must handle null.
		if( ( SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets.ContainsKey( skillID ) == false )) {
				return null;
		}
		skillData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets[skillID];

		GoddessSkill skill;
		// Any unrecognized prog_id falls back to AddAttack.
		switch( skillData.prog_id ) {
			case "gen_gem" : skill = new GenerateGem(); break;
			case "heal" : skill = new HealHP(); break;
			case "atk_up" : skill = new AttackRateUp(); break;
			case "charge_skill" : skill = new ChargeSkill(); break;
			case "charge_skill_all" : skill = new ChargeSkillAll(); break;
			case "add_atk" : skill = new AddAttack(); break;
			case "ene_turn_stop" : skill = new EnemyTurnStop(); break;
			case "atk_any_block" : skill = new AttackAnyBlock(); break;
			case "heal_random" : skill = new HealHPRandom(); break;
			case "dmg_cut" : skill = new DamageCut(); break;
			case "cnv_gem" : skill = new GemConvert(); break;
			case "dm_score_up" : skill = new DreamMastersScoreUp(); break;
			case "random_skill" : skill = new RandomSkill(); break;
			default : skill = new AddAttack(); break;
		}
		// Start runs for every skill regardless of isCreateObject, since the flag is not read
		// here.
		skill.Start();
		return skill;
	}

	/// <summary>
	/// 스킬 데이터 세트.
	/// </summary>
	protected virtual void Start() {
		// 여신의 데이터 세트.
		goddessID = SaveData.Data.setGoddess;
		if( goddessID == 0 ) {
			goddessID = GODDESS_DEFAULT_ID;
		}
		SetupData();
		// 스킬 데이터 세트.
		int id2 = goddessData.skill_id;
		// SkillActive reflects only whether the goddess's skill ID exists in the skill table.
		SkillActive = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets.ContainsKey( id2 );

		GameResourceManager rm = UnitySingleton<GameResourceManager>.Instance;
		// The cut-in texture is preloaded under the same key that CutIn_Attack reads, e.g. image
		// 12 → "chL_0012".
		rm.LoadTexture( string.Format( "chL_{0:D4}", goddessImageID ), null );

		StartEnded();
	}
	/// <summary>
	/// 초기화 완료.
	/// </summary>
	protected virtual void StartEnded() {
	}

	/// <summary>
	/// 이군 공격 후 발동.
	/// </summary>
	/// <returns><c>true</c>, if skill diver after was ised, <c>false</c> otherwise.</returns>
	public bool IsSkillDiverAfter() {
		return skillActivateOrder == ACTIVATE_ORDER.DIVER_AFTER ? true : false;
	}

	/// <summary>
	/// 적 공격 후 발동.
	/// </summary>
	/// <returns><c>true</c>, if skill enemy after was ised, <c>false</c> otherwise.</returns>
	public bool IsSkillEnemyAfter() {
		return skillActivateOrder == ACTIVATE_ORDER.ENEMY_AFTER ? true : false;
	}

	/// <summary>
	/// 1회한 한에서 발동 여부.
	/// </summary>
	/// <returns><c>true</c>, if skill one shot was ised, <c>false</c> otherwise.</returns>
	public bool IsSkillOneShot() {
		return skillOneShot;
	}

	/// <summary>
	/// 이군 공격 후 발동.
	/// </summary>
	public void ActivateDiverAfter() {
		if( skillActivateOrder == ACTIVATE_ORDER.DIVER_AFTER ) {
			Activate();
		}
	}

	/// <summary>
	/// 적 공격 후 발동.
	/// </summary>
	public void ActivateEnemyAfter() {
		if( skillActivateOrder == ACTIVATE_ORDER.ENEMY_AFTER ) {
			Activate();
		}
	}

	/// <summary>
	/// 기권.
	/// </summary>
	public virtual void InActivate() {
		skillOneShot = false;
	}

	/// <summary>
	/// 스킬 데이터 취득.
	/// </summary>
	/// <returns>The skill data.</returns>
	public GoddessesData.GoddessSkillData GetSkillData() {
		return skillData;
	}

	/// <summary>
	/// 적을 모두 처치하는 일을 발생시킬 때 자.
	/// </summary>
	/// <returns><c>true</c>, if enemy annihilate was invoked, <c>false</c> otherwise.</returns>
	protected virtual bool InvokeWhenEnemyAnnihilate() {
		return true;
	}

	/// <summary>
	/// 스킬 발동시.
	/// </summary>
	/// <param name="bStart">If set to <c>true</c> b start.</param>
	public virtual void SetSkillStart(bool bStart) {
		skillStarted = bStart;
	}

	/// <summary>
	/// 스킬 발동 중 여부.
	/// </summary>
	/// <returns><c>true</c>, if skill started was ised, <c>false</c> otherwise.</returns>
	public bool IsSkillStarted() {
		return skillStarted;
	}

	/// <summary>
	/// 공격 컷인 재생.
	/// </summary>
	public void CutIn_Attack () {
		Texture	effectTexture = UnitySingleton<GameResourceManager>.Instance.Texture(string.Format( "chL_{0:D4}", goddessImageID ));
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartGoddessSkillCutIn( effectTexture, skillName );
	}

	/// <summary>
	/// 정보 쓰기.
	/// </summary>
	/// <param name="info">정보.</param>
	public virtual void Write( PlayData._GODDESS_INFO info ) {
		info.skillStarted = skillStarted;
		info.skillOneShot = skillOneShot;
	}

	/// <summary>
	/// 정보를 반환.
	/// </summary>
	/// <param name="info">정보.</param>
	public virtual void Restore( PlayData._GODDESS_INFO info ) {
		// Data is reloaded before the flags are applied, so a restore works on a skill whose Start
		// data has been replaced.
		SetupData();

		skillStarted = info.skillStarted;
		skillOneShot = info.skillOneShot;
	}

	/// <summary>
	/// 스킬 속성 배율 데이터 취득.
	/// </summary>
	/// <returns>The rate.</returns>
	public float GetRate() {
		return skillData.rate;
	}

	/// <summary>
	/// 스킬 공격 속성 데이터 취득.
	/// </summary>
	/// <returns>The attack element.</returns>
	public ELEMENT GetAttackElement() {
		if ( skillData == null ) {
			return ELEMENT.WHITE;
		}
		return ElementUtil.Element( skillData.element );
	}

	/// <summary>
	/// 공격력 취득.
	/// </summary>
	/// <returns>The attack point.</returns>
	public int GetAttackPoint() {
		if( skillData == null ) {
			return 0;
		}

		int atk_point = 0;

		if( IsAddAttackFix() ) {
			// With a fixed attack, damage = num × rate, e.g. 500 × 1.5 = 750; otherwise it is the
			// party attack × rate. Both are truncated toward zero.
			atk_point = (int)( skillData.num * skillData.rate );
		}
		else {
			atk_point = (int)( SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Atkpoint * skillData.rate );
		}

		return atk_point;
	}

	/// <summary>
	/// 스킬의 다운 캐스팅.
	/// </summary>
	/// <returns>The behave.</returns>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public T ToBehave<T>() where T : GoddessSkill {
		return this as T;
	}
	/// <summary>
	/// 데미지가 고정값 여부. ( attack_fix? )
	/// </summary>
	/// <returns><c>true</c>, if add attack fix was ised, <c>false</c> otherwise.</returns>
	public bool IsAddAttackFix() {
		if( skillData == null ) {
			return false;
		}

		// Element NONE marks fixed damage.
		return ( GetAttackElement() == ELEMENT.NONE );
	}
	/// <summary>
	/// 적을 처치한다.
	/// </summary>
	/// <param name="index">인덱스.</param>
	public void EnemyDead( int index ) {
		foreach( StopObject stop in stopObjectList ) {
			if( stop.target_index == index ) {
				if( stop.effect_obj != null ) {
					// 정지 오브젝트를 삭제.
					GameObject.Destroy( stop.effect_obj );
					// Removing during foreach is allowed only because the break follows at once;
					// without it the enumerator would throw.
					stopObjectList.Remove( stop );
				}
				break;
			}
		}
	}

	/// <summary>
	/// 음성 재생 준비.
	/// </summary>
	public void SetupVoice() {
		if ( SingletonMonoBehaviour< RootController >.Instance.goddessData.GoddessDataSets.ContainsKey( goddessID ) ) {
			GoddessesData.GoddessData goddess_data = SingletonMonoBehaviour< RootController >.Instance.goddessData.GoddessDataSets[ goddessID ];
			int group_no = 0;
			// Each voice slot is loaded only when its entry is non-empty; the tags must match the
			// ones built in the play methods.
			if ( goddess_data.voice_18[ 0 ] != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_01" , goddess_data.voice_18[ 0 ] );
			}

			if ( goddess_data.voice_18[ 1 ] != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_02" , goddess_data.voice_18[ 1 ] );
			}

			if ( goddess_data.voice_18[ 2 ] != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_03" , goddess_data.voice_18[ 2 ] );
			}

			if ( goddess_data.voice_18_battle[ 0 ] != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_battle_01" , goddess_data.voice_18_battle[ 0 ] );
			}

			if ( goddess_data.voice_18_battle[ 1 ] != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_battle_02" , goddess_data.voice_18_battle[ 1 ] );
			}

			if ( goddess_data.voice_18_battle[ 2 ] != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_battle_03" , goddess_data.voice_18_battle[ 2 ] );
			}

			if ( goddess_data.voice_18_extend != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_extend" , goddess_data.voice_18_extend );
			}

			if ( goddess_data.voice_18_bye != string.Empty ) {
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( group_no , "voice_18_bye" , goddess_data.voice_18_bye );
			}
		}
	}

	/// <summary>
	/// 게임 시작시 대사.
	/// </summary>
	public void PlayVoiceStart () {
		int index = UnityEngine.Random.Range( 0, GoddessesData.GoddessData.VOICE_NUM );
		// Tags are built as "voice_18_0" + n, so this holds only while VOICE_NUM is 9 or less.
		string tag = "voice_18_0" + ( index + 1 );

		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( 0, tag );
	}

	/// <summary>
	/// 배틀중 말.
	/// 일정주기로 배틀 대사가 출력된다.
	/// </summary>
	public void PlayVoiceBattle() {
		int index = UnityEngine.Random.Range( 0, GoddessesData.GoddessData.VOICE_BATTLE_NUM );
		string tag = "voice_18_battle_0" + ( index + 1 );

		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( 0, tag );
	}

	/// <summary>
	/// 연장시 대사.
	/// </summary>
	public void PlayVoiceExtend () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( 0, "voice_18_extend" );
	}

	/// <summary>
	/// 일정 턴 카운트 후 프로모션 진행시 대사
	/// </summary>
	public void PlayVoiceBye() {
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( 0, "voice_18_bye" );
	}

	/// <summary>
	/// 적 생존 체크.
	/// </summary>
	/// <returns><c>true</c>, if check enemy alive was ised, <c>false</c> otherwise.</returns>
	public bool IsCheckEnemyAlive() {
		EnemyManager enemyMan = SingletonMonoBehaviour< GameSystem >.Instance.enemy_manager;
		if ( ! enemyMan.CheckEnemyAlive() ) {
			// When the current wave has ended, the skill reports no enemy alive without asking the
			// subclass.
			if ( enemyMan.EndWaveCurrent() ) {
				return false;
			}
			return InvokeWhenEnemyAnnihilate();
		}
		return true;
	}
	/// <summary>
	/// 여신 스킬 데이터 세트.
	/// </summary>
	protected virtual void SetupData() {
		// 여신 데이터 참조
		goddessData = null;
		if ( SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets.ContainsKey( goddessID ) ) {
			goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[ goddessID ];
		}
		// If the goddess is missing, skillData, skillName and the image ID keep their earlier
		// values.
		if ( goddessData == null ) {
			return;
		}

		// 스킬의 데이터 참조
		skillData = null;
		int id = goddessData.skill_id;
		if( SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets.ContainsKey( id ) ) {
			skillData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets[ id ];
			skillName = skillData.skill_name;
		}

		goddessImageID = goddessData.image_id;
	}
}
