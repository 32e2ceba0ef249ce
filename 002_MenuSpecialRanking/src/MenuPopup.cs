using System.Collections.Generic;
using UnityEngine;

// Opens one popup prefab at a time, by POPUP id, as a direct child of the given parent, and closes
// it with its "switch" animation. The owner calls Update every frame.
public class MenuPopup
{
	public enum PopupId
	{
		player = 7,
	}

	// Frames the switch animation takes to open or close a popup.
	const int MOVE_FRAMES = 10;

	static readonly Dictionary<int, string> prefabNames = new Dictionary<int, string> {
		{1, "popup_diver_sort"},
		{2, "normal_check_popup"},
		{3, "diver_profile_window"},
		{4, "menu/menu_common/common_popup_1btn"},
		{5, "menu/menu_common/common_popup_2btn"},
		{6, "menu/menu_common/common_popup_3btn"},
		{7, "player_info_root"},
		{8, "friend_sort_popup"},
		{9, "menu/menu_common/common_popup_1btn_small"},
		{10, "menu/menu_common/common_popup_2btn_small"},
		{11, "menu/menu_common/webview"},
		{12, "menu/menu_common/webview"},
		{13, "login_greadup"},
		{14, "login_season_change"},
		{15, "mission_detail"},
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
		scroller = popID == 3 && bScroll ? parent.GetComponent<DiverProfileScroller>() : null;
		if (scroller != null) {
			scroller.SetChildObject(prefab, Object);
		}
		if (popID == 11 || popID == 12) {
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
