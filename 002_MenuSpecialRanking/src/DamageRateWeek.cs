/// <summary>
/// On load, raises both GameSystem weak and purple-white damage rates to this skill's rate only
/// when it is higher, so with several such skills the largest rate wins.
/// </summary>
public class DamageRateWeek : LeaderSkill {

	public DamageRateWeek() {
	}

	protected override void CallOnLoad( int index )
	{
		SingletonMonoBehaviour<GameSystem>.Instance.DamageRateWeak =
			UnityEngine.Mathf.Max( skillData.rate, SingletonMonoBehaviour<GameSystem>.Instance.DamageRateWeak );
		SingletonMonoBehaviour<GameSystem>.Instance.DamageRatePurpleWhite =
			UnityEngine.Mathf.Max( skillData.rate, SingletonMonoBehaviour<GameSystem>.Instance.DamageRatePurpleWhite );
	}
}
