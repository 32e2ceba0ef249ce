using UnityEngine;

public class HealHPRandom : GoddessSkill {
	public HealHPRandom() {
		type = SKILL.HEAL_HP_RANDOM;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Activate() {
		setHealPointRandom();
	}

	public override bool IsSkillDiverStatus() {
		return false;
	}

    /// <summary>
    /// 다이버에게 결정 된 양의 힐
    /// </summary>
    private void setHealPointRandom() {
		// 기본 회복량을 퍼센트로 나타낸다.
		if ( skillData == null ) {
			return;
		}

		// Bands over the roll 0–99 with rate 0.2 → 20 and num 10: 90–99 gives full HP, 55–89
		// double heal, 20–54 normal heal, 0–19 heal of 1.
		int rate = (int)( skillData.rate * 100 );
		int resitGreatHealPercentage = 100 - skillData.num;	//!< 저항 성공 확율.
		// When rate exceeds 100 − num, this is negative and the double band starts below the
		// normal one.
		int resitSuccessPercentage = ( resitGreatHealPercentage - rate ) / 2;	//!< 대회복 발생 확율.
		int healLine = rate + resitSuccessPercentage;
		// 회복량 파악.
		int healpoint = 1;
		bool lockHeal = false;
		int lotteryNum = Random.Range( 0, 100 );
		if ( resitGreatHealPercentage <= lotteryNum ) {
			// 저항 성공 시 대회복.
			healpoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
			lockHeal = true;
		}
		else if ( healLine <= lotteryNum ) {
			// 회복량 × 2.
			healpoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Healpoint * 2;
		}
		else if( rate <= lotteryNum ) {
			// 회복량 × 1.
			healpoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Healpoint;
		}
		else {
			// 회복량 1.
		}

        // No heal states don't use this function.
        if (SingletonMonoBehaviour<GameSystem>.Instance.NoHeal) return;

		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint( healpoint, lockHeal );
	}
}
