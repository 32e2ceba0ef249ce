/*
 * On load, sets NoHeal on the game system and zeroes every diver's heal points. Afterwards it
 * multiplies all attack by skillData.rate, whatever the element.
 */
using UnityEngine;

public class Offensive : RateUpSkill {
	public Offensive() : base() {
	}

	protected override void CallOnLoad(int index) {
		SingletonMonoBehaviour<GameSystem>.Instance.NoHeal = true;

		for (int i = 0; i < SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDiverNum(); i++) {
			DiverObject diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(i);
			diver.Healpoint		= 0f;
		}
	}

	protected override float AtkRate(ELEMENT elem) {
		return skillData.rate;
	}
}
