/*
 * On load, raises the shared GameSystem damage resist rate to this skill's rate, never lowering
 * it.
 */
using System.Linq;

public class DamageRateResist : LeaderSkill {

	public DamageRateResist() {
	}

	protected override void CallOnLoad( int index ) {

		SingletonMonoBehaviour<GameSystem>.Instance.DamageRateResist =
			UnityEngine.Mathf.Max( skillData.rate, SingletonMonoBehaviour<GameSystem>.Instance.DamageRateResist );
	}
}
