/*
 * Shows the mission list screen, which switches between normal and term missions and between
 * unreceived and received ones. Start fetches both mission lists from the server and waits for the
 * client to go idle. It then fills a pooled table through StartSetupMission and SetupMission.
 * Tapping an item either posts a browse mission and opens its page, or claims a cleared reward and
 * opens the detail popup. Both paths rebuild the list once the server calls finish, playing the
 * scroll tween backwards before each rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuMission : MonoBehaviour
{
	public enum MissionMode
	{
		Normal,
		Term,
	}

	public enum ViewMode
	{
		Unrecieved,
		Recieved,
	}

	/// <summary>
	/// Static, so the chosen mode and view carry over when the screen is closed and reopened.
	/// </summary>
	public static MissionMode missionMode;
	public static ViewMode viewMode;

	/// <summary>
	/// Format for the PlayerPrefs flags that mark a mission as seen, filled with mission ID and
	/// day; for example, ID 12 and day 3 give "UIViewMissionItem_12_3".
	/// </summary>
	public const string PrefsKey_MissionNew = "UIViewMissionItem_{0}_{1}";

	[SerializeField] private UITable table;
	[SerializeField] private UIScrollView scroll;
	[SerializeField] private ButtonObject buttonBack;
	[SerializeField] private GameObject prefabMissionItem;
	[SerializeField] private UICompositeToggle toggleMissionMode;
	[SerializeField] private UICompositeToggle toggleViewMode;
	[SerializeField] private UITweener tweenHasUnrecieveReward;
	[SerializeField] private UITweener tweenHasUnrecieveReward_Normal;
	[SerializeField] private UITweener tweenHasUnrecieveReward_Term;
	[SerializeField] private TweenScale tweenNotice;
	[SerializeField] private UILabel labelNotice;
	[SerializeField] private TweenPosition tweenScroll;

	private List<UIViewMissionItem> list = new List<UIViewMissionItem>();
	/// <summary>
	/// Set while the screen exists and cleared when it is destroyed.
	/// </summary>
	public static MenuMission instance = null;
	void Awake ()
	{
		instance = this;
	}
	
	void OnDestroy ()
	{
		instance = null;
	}

	IEnumerator Start ()
	{
		// Tabs stay locked until both mission lists have loaded.
		Menu.Instance.MenuTabLock = true;
		// The prefab is an inactive template in the scene; rows are cloned from it.
		prefabMissionItem.SetActive(false);
		buttonBack.callBack = (int i, int p) =>
		{
			// Back is ignored while a popup is open.
			if (!MenuSubRoot.MPopup.Object)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				Menu.MenuSubRoot.ChangeMenu(41, true, 20, null);
			}
		};
		buttonBack.enableBack();
		toggleMissionMode.indexValue = (int)missionMode;
		toggleViewMode.indexValue = (int)viewMode;
		// Badge tweens are optional and start reset to their hidden state.
		if (tweenHasUnrecieveReward)
		{
			tweenHasUnrecieveReward.Play(false);
		}
		
		if (tweenHasUnrecieveReward_Normal)
		{
			tweenHasUnrecieveReward_Normal.Play(false);
		}
		
		if (tweenHasUnrecieveReward_Term)
		{
			tweenHasUnrecieveReward_Term.Play(false);
		}
		tweenNotice.ResetToBeginning();
		tweenScroll.ResetToBeginning();

		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);
		// Both requests are queued before IsBusy is polled, so the list is built only after both
		// have returned.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}
		StartSetupMission();

		Menu.Instance.MenuTabLock = false;
	}

	public void OnClick_ChangeViewMode ()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		// Mode switches are ignored while the list is animating, although the sound still plays.
		if (tweenScroll.enabled)
		{
			return;
		}
		viewMode = viewMode == ViewMode.Recieved ? ViewMode.Unrecieved : ViewMode.Recieved;
		toggleViewMode.indexValue = (int)viewMode;
		StartSetupMission();
	}

	public void OnClick_ChangeMissionMode ()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		if (tweenScroll.enabled)
		{
			return;
		}
		missionMode = missionMode == MissionMode.Normal ? MissionMode.Term : MissionMode.Normal;
		toggleMissionMode.indexValue = (int)missionMode;
		StartSetupMission();
	}

	public void OpenPopup (UIViewMissionItem item)
	{
		if (tweenScroll.enabled)
		{
			return;
		}

		// A browse mission that is not yet done is completed on tap instead of opening the popup.
		if (item.info.isBrowseMission && item.info.status == MissionInfo.Status.None)
		{
			StartCoroutine(StartAcireMissionApiForBrowse(item.info));
			return;
		}

		if (item.info.status == MissionInfo.Status.Cleared)
		{
			// StartCoroutine runs up to the first yield right away, so the status is already
			// Recieved when the popup is set up below.
			StartCoroutine(StartAcireMissionAPI(item.info));
		}
		
		Menu.MenuSubRoot.OpenPopup(15, null, false);
		UIViewMissionItem script = MenuSubRoot.MPopup.Object.GetComponent<UIViewMissionItem>();
		script.Setup(item.info);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	private IEnumerator StartAcireMissionApiForBrowse (MissionInfo info)
	{
		// Status is set locally before the post, so the item reads as received while the request
		// runs.
		info.status = MissionInfo.Status.Recieved;
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_POST, (int)info.missionKind, info.missionId);
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}

		// Only a result of 1 refreshes the list and opens the destination.
		if (SCAPI_MissionPost.Data.RESULT == 1)
		{
			StartSetupMission();
			if (info.missionKind == MissionInfo.Kind.BrowseLobi)
			{
				Kayac.Lobi.SDK.CommunityBridge.OpenCommunityPage();
			}
			else
			{
				string url = info.browseUrl;
				if (!string.IsNullOrEmpty(url))
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					Application.OpenURL(url);
				}
			}
		}
	}

	private IEnumerator StartAcireMissionAPI (MissionInfo info)
	{
		info.status = MissionInfo.Status.Recieved;
		// Normal missions are claimed by ID; daily and term missions go through the term endpoint
		// with day and ID. Each branch also lowers its own completed count in the summary data.
		if (info.missionType == MissionInfo.Type.Normal)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_NORMAL, info.missionId);
			SCAPI_SummaryInfomation.Data.COMPLETED_NORMAL_MISSION_COUNT--;
		}
		else if (info.missionType == MissionInfo.Type.Daily)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_TERM, info.missionDay, info.missionId);
			SCAPI_SummaryInfomation.Data.COMPLETED_DAILY_MISSION_COUNT--;
		}
		else if (info.missionType == MissionInfo.Type.Term)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_TERM, info.missionDay, info.missionId);
			SCAPI_SummaryInfomation.Data.COMPLETED_TERM_MISSION_COUNT--;
		}
		// The summary request time is reset and the present box list is requested; the list is
		// rebuilt once every request has finished.
		SingletonMonoBehaviour<ServerClient>.Instance.ResetRequestedTime(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}
		StartSetupMission();
	}

	private void StartSetupMission ()
	{
		tweenNotice.Play(false);
		// If the list is shown or still showing, it is tweened back first and rebuilt only when
		// that reverse play finishes. The handler clears itself, so it runs once.
		if (tweenScroll.enabled || tweenScroll.tweenFactor != 0)
		{
			tweenScroll.Play(false);
			EventDelegate.Set(tweenScroll.onFinished, () =>
			{
				if (tweenScroll.direction == AnimationOrTween.Direction.Reverse)
				{
					SetupMission();
				}
				tweenScroll.onFinished.Clear();
			});
		}
		else
		{
			SetupMission();
		}
	}

	private void SetupMission ()
	{
		List<MissionInfo> list_info = new List<MissionInfo>();
		if (missionMode == MissionMode.Normal)
		{
			list_info = viewMode == ViewMode.Recieved ? SCAPI_MissionList_Normal.Data.RECEIVED_USER_MISSION_LIST : SCAPI_MissionList_Normal.Data.USER_MISSION_LIST;
		}
		else
		{
			list_info = viewMode == ViewMode.Recieved ? SCAPI_MissionList_Term.Data.RECEIVED_USER_TERM_MISSION_LIST : SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST;
		}

		// The pool only grows; rows beyond the current list are hidden and kept for reuse.
		while (list.Count < list_info.Count)
		{
			GameObject item = NGUITools.AddChild(table.gameObject, prefabMissionItem);
			list.Add(item.gameObject.GetComponent<UIViewMissionItem>());
		}

		for (int i = 0; i < list.Count; ++i)
		{
			UIViewMissionItem item = list[i];
			if (i < list_info.Count)
			{
				item.gameObject.SetActive(true);
				item.Setup(list_info[i]);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
			// Every pooled row, hidden ones included, writes its seen flag from the info it
			// currently holds.
			PlayerPrefs.SetInt(string.Format(PrefsKey_MissionNew, item.info.missionId, item.info.missionDay), 1);
		}

		table.Reposition();
		scroll.ResetPosition();

		if (tweenHasUnrecieveReward)
		{
			// The received view shows one badge if either kind has unreceived rewards; the
			// unreceived view shows a separate badge per kind.
			tweenHasUnrecieveReward.Play(viewMode == ViewMode.Recieved && (SCAPI_SummaryInfomation.hasUnrecievedReward_Normal || SCAPI_SummaryInfomation.hasUnrecievedReward_Term));
		}
		
		if (tweenHasUnrecieveReward_Normal)
		{
			tweenHasUnrecieveReward_Normal.Play(viewMode == ViewMode.Unrecieved && SCAPI_SummaryInfomation.hasUnrecievedReward_Normal);
		}
		
		if (tweenHasUnrecieveReward_Term)
		{
			tweenHasUnrecieveReward_Term.Play(viewMode == ViewMode.Unrecieved && SCAPI_SummaryInfomation.hasUnrecievedReward_Term);
		}

		// An empty list, or one where no mission can be displayed, shows the no-display notice.
		// Otherwise the term unreceived view shows the receive-limit notice.
		if (list_info.Count == 0 || list_info.All(x => !x.canDisplay))
		{
			tweenNotice.Play(true);
			labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_no_display_notice");
		}
		else if (missionMode == MissionMode.Term && viewMode == ViewMode.Unrecieved)
		{
			tweenNotice.Play(true);
			labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_recieve_limit_notice");
		}

		// Plays the list in after the rebuild; StartSetupMission checks this tween the next time
		// it runs.
		tweenScroll.Play(true);
	}
}
