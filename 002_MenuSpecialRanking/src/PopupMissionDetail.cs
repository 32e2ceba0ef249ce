/*
 * Detail popup for one mission. Setup fills the base view, sets completion and reward markers from
 * the status, and clones the hidden reward template once for each reward into the reward table.
 */
using UnityEngine;

public class PopupMissionDetail : UIViewMissionItem {
	[SerializeField] private UITable table;
	[SerializeField] private ButtonObject buttonBack;
	[SerializeField] private GameObject goMissionComplete;
	[SerializeField] private GameObject goRecievedReward;
	[SerializeField] private UITable tableReward;

	public override void Setup (MissionInfo info)
	{
		base.Setup(info);
		// The complete marker shows for any status other than None; the received-reward marker
		// shows only for Cleared.
		goMissionComplete.SetActive(info.status != MissionInfo.Status.None);
		goRecievedReward.SetActive(info.status == MissionInfo.Status.Cleared);
		viewReward.gameObject.SetActive(false);

		foreach (MissionReward reward in info.rewardList)
		{
			GameObject item = NGUITools.AddChild(tableReward.gameObject, viewReward.gameObject);
			UIViewReward rewardView = item.GetComponent<UIViewReward>();
			rewardView.Setup(reward);
			item.SetActive(true);
		}

		tableReward.Reposition();
		table.repositionNow = true;
	}

	protected override void Start () {
		// Replaces the base Start so the back button closes this popup.
		buttonBack.callBack = (int i, int p) =>
		{
			OnClick_Close();
		};
		buttonBack.enableBack();
	}
	
	public void OnClick_Close ()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ClosePopup();
	}
}
