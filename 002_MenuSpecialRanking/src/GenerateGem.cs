/*
 * Goddess skill run after the player's attack that turns up to skillData.num idle blocks into the
 * leader diver's element. The field's gem manager is reset, then asked repeatedly for
 * non-overlapping positions, and LookBlock is called on each hit before its element changes.
 */
using UnityEngine;

public class GenerateGem : GoddessSkill {
	public GenerateGem() {
		type = SKILL.GENERATE_GEM;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	public override bool IsSkillDiverStatus() {
		return false;
	}

	protected override void Activate() {
		Generate();
	}

	private void Generate() {
		ELEMENT element = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.DiverLeader().Element;
		// 필드 수취득.
		GameFieldObject fobj = SingletonMonoBehaviour<GameSystem>.Instance.field;
		fobj.GemManager.RandomPosStatusStart();	// 모두 변경할 수 있는 쥬얼로 헤쳐모여
		int x = 0;	// X
		int y = 0;	// Y
		int cnt = 0;
		int nower = 7;
		int towper = 8;
		// At most 7 × 8 = 56 picks are tried and a pick can fail, so fewer than num blocks may
		// change, and then the sound never plays.
		for ( int i = nower * towper; i > 0; i-- ) {
			if ( fobj.GemManager.RandomPosStatusElemNoOverlap( ref x , ref y , BlockObject.BLOCK_STATUS.BLOCK_IDLE , element , false ) )
            {
                fobj.LookBlock(x,y);
                fobj.GemManager.ChangeBlockElementOnly(x, y, element);
                cnt++;
            }
			if ( skillData.num <= cnt ) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "dvrskl_convert" );
				break;
			}
		}
	}
}
