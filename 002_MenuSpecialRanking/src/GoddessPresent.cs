/*
 * During a goddess phase, turns up to skillData.num random convertible blocks into MULTI. Blocks
 * in rows 0 and 8 are excluded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class GoddessPresent : LeaderSkill {
	public GoddessPresent() {
	}

	public void Present () {
		if ((skillData.type == LeaderSkillType.GODDESS_PRESENT) && SingletonMonoBehaviour<GameSystem>.Instance.field.InGameGoddess ()) {
			List<BlockObject> candidateBlocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GetConvertibleBlock ()
				.Where (b => b.GetY() != 0 && b.GetY() != 8) // 上下の行のブロックをターゲット外に
				.ToList ();
			// If fewer blocks qualify than num, only the available ones change. For example, 3
			// candidates with num 5 gives 3.
			int present = Math.Min(candidateBlocks.Count(), skillData.num);
			SingletonMonoBehaviour<GameSystem>.Instance.field.RandomChangeBlock(candidateBlocks, present, ELEMENT.MULTI);
		}
	}
}
