/*
 * Game-over popup that, after the base tweens start, shows Yes only when m_lobi's
 * IsSeeThePlayButtonDraw is true, then re-lays out gridButtons.
 */
using UnityEngine;

public class PopupInGameGameOver : PopupInGame2Btn {

	[SerializeField]
	private UIGrid gridButtons;

	protected override void Start()
	{
		base.Start();

		var gameSystem = SingletonMonoBehaviour<GameSystem>.Instance;
		bool isSetBtn = gameSystem != null && gameSystem.m_lobi != null && gameSystem.m_lobi.IsSeeThePlayButtonDraw();
		this.buttonYes.gameObject.SetActive(isSetBtn);
		this.gridButtons.repositionNow = true;
	}
}
