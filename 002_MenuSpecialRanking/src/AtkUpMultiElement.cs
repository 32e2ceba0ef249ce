/// <summary>
/// Adds an extra combo entry carrying the skill rate when every element in skillData.elems appears
/// somewhere in the current combo list. ComboCheck writes a ready flag for each charge point, and
/// Combo adds the bonus and then resets the points.
/// </summary>
public class AtkUpMultiElement : ComboRate {
	override protected void CallOnLoad(int index) {
		ActiveChargePoint (index);
		foreach (ELEMENT elem in skillData.elems) {
			AddChargePoint (skillData, index, elem);
		}
	}

	override public void Combo() {
		int cnt = 0;
		foreach (ELEMENT elem in skillData.elems) {
			foreach (ComboInfo info in SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList) {
				if (elem == info.element) {
					++cnt;
					break;
				}
			}
		}

		// Each listed element adds at most one to cnt because of the inner break. For example,
		// elems (A, B) with combos A, A, B give cnt 2, which equals the count, so the bonus is
		// added.
		if (cnt == skillData.elems.Count) {
			ComboInfo info = new ComboInfo ();
			info.skillPow = skillData.rate;
			info.slotID = skillData.slotID;
			SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList.Add (info);
		}
		ResetPoint (skillData);
	}

	override public void ComboCheck() {
		foreach (ChargePoint cp in skillData.cp) {
			cp.ready = false;
			foreach(ComboInfo info in SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList) {
				if(cp.element == info.element) {
					cp.ready = true;
					break;
				}
			}
			MenuUtil.SetInteger (l_skill_root, null, cp.trigger, cp.ready ? 1 : 0);
		}
	}
}
