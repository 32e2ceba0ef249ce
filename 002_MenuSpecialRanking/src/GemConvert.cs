/*
 * Goddess skill run after the player's attack that converts random convertible blocks to one
 * element. Blocks at Y 0 or 8 are excluded, and the number converted is skillData.num capped by
 * how many qualify.
 */
using UnityEngine;
using System.Linq;

public class GemConvert : GoddessSkill {
	public GemConvert() {
		type = SKILL.GEM_CONVERT;
		skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
	}

	protected override void Activate() {
		// Element 6 is chosen with probability about skillData.rate, else element 4.
		var convertElement = Random.Range( 0f , 1f ) <= skillData.rate ? ( ELEMENT )6 : ( ELEMENT )4;
        var convertibleList = SingletonMonoBehaviour< GameSystem >.Instance.field.GetConvertibleBlock()
            .Where( b => b.GetY() != 0 && ! ( b.GetY() == 8 ) );
        var convertibleBlock = convertibleList.ToList();
        // e.g. 3 qualifying blocks and num 5 give 3.
        var convertNum = Mathf.Min( convertibleBlock.Count , skillData.num );
        SingletonMonoBehaviour< GameSystem >.Instance.field.RandomChangeBlock( convertibleBlock , convertNum , convertElement );
    }

    public override bool IsSkillDiverStatus() {
		return false;
    }
}
