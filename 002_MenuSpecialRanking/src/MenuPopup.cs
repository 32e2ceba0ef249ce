using System.Collections.Generic;
using UnityEngine;

// Opens one popup prefab at a time, by POPUP id, as a direct child of the given parent, and closes
// it with its "switch" animation. The owner calls Update every frame.
public class MenuPopup
{
	public enum PopupId
	{
		player = (int)POPUP.PLAYER_PROFILE,
	}

	// Frames the switch animation takes to open or close a popup.
	const int MOVE_FRAMES = 10;

	static readonly Dictionary<int, string> prefabNames = new Dictionary<int, string> {
		{(int)POPUP.SORT, "popup_diver_sort"},
		{(int)POPUP.GACHA, "normal_check_popup"},
		{(int)POPUP.PROFILE, "diver_profile_window"},
		{(int)POPUP.COMMON_1BTN, "menu/menu_common/common_popup_1btn"},
		{(int)POPUP.COMMON_2BTN, "menu/menu_common/common_popup_2btn"},
		{(int)POPUP.COMMON_3BTN, "menu/menu_common/common_popup_3btn"},
		{(int)POPUP.PLAYER_PROFILE, "player_info_root"},
		{(int)POPUP.FRIEND_SORT, "friend_sort_popup"},
		{(int)POPUP.COMMON_1BTN_SMALL, "menu/menu_common/common_popup_1btn_small"},
		{(int)POPUP.COMMON_2BTN_SMALL, "menu/menu_common/common_popup_2btn_small"},
		{(int)POPUP.WEBVIEW, "menu/menu_common/webview"},
		{(int)POPUP.UNI_WEBVIEW, "menu/menu_common/webview"},
		{(int)POPUP.GRADEUP, "login_greadup"},
		{(int)POPUP.SEASON_CHANGE, "login_season_change"},
		{(int)POPUP.MISSION_DETAIL, "mission_detail"},
	};

	// The open popup; the side scroller points it at the profile page it shows. Null once closed.
	public GameObject Object { get; set; }
	public bool bPopActive;
	public bool bPopMove;

	private DiverProfileScroller scroller;
	private bool closing;
	private int moveCount;

	// False while a popup is open or closing. The web view popups (11, 12) are the web view itself,
	// load param, and close on their close button. A profile window (3) with bScroll becomes the
	// current page of the side scroller it is put in.
	public bool CreatePopup(GameObject parent, int popID, bool bScroll = false, string param = null)
	{
		if (Object != null || !prefabNames.ContainsKey(popID)) {
			return false;
		}
		GameObject prefab = Resources.Load(prefabNames[popID]) as GameObject;
		Object = NGUITools.AddChild(parent, prefab);
		scroller = popID == (int)POPUP.PROFILE && bScroll ? parent.GetComponent<DiverProfileScroller>() : null;
		if (scroller != null) {
			scroller.SetChildObject(prefab, Object);
		}
		if (popID == (int)POPUP.WEBVIEW || popID == (int)POPUP.UNI_WEBVIEW) {
			WebViewController web = Object.GetComponentInChildren<WebViewController>();
			if (web != null) {
				web.LoadUrl(param);
			}
			Object.transform.Find("pos/btn_close").GetComponent<ButtonObject>().callBack = (idx, p) => ClosePopup();
		}
		MenuUtil.SetBool(Object, null, "switch", true);
		bPopActive = true;
		bPopMove = true;
		closing = false;
		moveCount = MOVE_FRAMES;
		return true;
	}

	public void ClosePopup()
	{
		if (Object == null || closing) {
			return;
		}
		MenuUtil.SetBool(Object, null, "switch", false);
		closing = true;
		bPopMove = true;
		moveCount = MOVE_FRAMES;
	}

	// Runs the animations; returns whether a popup is open. A popup destroyed with its parent
	// counts as closed.
	public bool Update()
	{
		if (Object == null) {
			bPopActive = bPopMove = closing = false;
			return false;
		}
		if (bPopMove && --moveCount <= 0) {
			bPopMove = false;
			if (closing) {
				if (scroller != null) {
					scroller.Close();
					scroller = null;
				}
				UnityEngine.Object.Destroy(Object);
				Object = null;
				bPopActive = closing = false;
			}
		}
		return bPopActive;
	}

	public bool IsActive()
	{
		return bPopActive;
	}

	public bool IsMove()
	{
		return bPopMove;
	}
}
