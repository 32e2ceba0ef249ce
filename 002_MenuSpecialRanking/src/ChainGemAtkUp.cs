/// <summary>
/// Adds a bonus combo entry at the skill rate once the chain holds more combos than the skill has
/// charge points. CallOnLoad registers skillData.num MULTI points.
/// </summary>
public class ChainGemAtkUp : ComboRate {
	override protected void CallOnLoad(int index) {
		ActiveChargePoint (index);
		for (int i = 0; i < skillData.num; ++i) {
			AddChargePoint (skillData, index, ELEMENT.MULTI);
		}
	}

	override public void Combo() {
		bool mul = true;
		foreach (ChargePoint cp in skillData.cp) {
			if (!cp.ready) {
				mul = false;
				break;
			}
		}
		if (mul) {
			ComboInfo info = new ComboInfo ();
			info.skillPow = skillData.rate;
			info.slotID = skillData.slotID;
			SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add (info);
		}
		ResetPoint (skillData);
	}

	override public void ComboCheck() {
		int mulCombo = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Count;
		foreach (ChargePoint cp in skillData.cp) {
			// Only the first Count - 1 points become ready. With 3 combos and 2 points, both are
			// ready. With 2 combos, only the first is, so Combo adds nothing.
			cp.ready = mulCombo > 1 ? true : false;
			--mulCombo;
			MenuUtil.SetInteger (l_skill_root, null, cp.trigger, cp.ready ? 1 : 0);
		}
	}
}
