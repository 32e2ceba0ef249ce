/// <summary>
/// On load, sets the game's GemDeleteNum to 2.
/// </summary>
public sealed class ReduceGemLinkageCount : LeaderSkill {
	public ReduceGemLinkageCount() {
	}

	protected sealed override void CallOnLoad(int index) {
		SingletonMonoBehaviour<GameSystem>.Instance.GemDeleteNum = 2;
	}
}
