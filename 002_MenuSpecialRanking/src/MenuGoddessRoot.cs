/*
 * Drives the goddess select and detail screens as a per-frame state machine. Update dispatches on
 * Seq to select, check, a countdown wait, or nothing once it reaches END. Within select and check,
 * SubSeq 0 runs the matching Init step and then moves to 1 and idles. Every button reports to
 * selectCallback, where param identifies the source, and ChangeScreen switches menus and resets
 * Seq and SubSeq. The chosen goddess id, baseGoddess, is shared by the list highlight, the detail
 * screen and the final save and server request.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuGoddessRoot : MonoBehaviour {

	private int Seq;
	private int BackSeq;
	private int SubSeq;
	private int WaitCount;

	/// <summary>
	/// 0 means no goddess; baseInventoryID is sent to the server only when it is positive.
	/// </summary>
	private int baseGoddess;
	private int baseInventoryID;
	//女神リストの初期位置
	public int setPosY = 200;
	//女神リストの表示位置調整
	public int setOffsetY = 210;
	//選択した女神ID
	private List<int> goddessids = new List<int>();
	//選択要素リスト
	private List<GameObject> goddesslists = new List<GameObject>();

	public enum GODDESS_SEQ
	{
		WAITE 			    = -1,
		SELECT 			    = 0,
		CHECK				= 1000,
		END 			    = 99999,
	};
	void OnDestroy(){
		if (SingletonMonoBehaviour<SoundManager>.Instance != null && m_isVoiceReset) {
			SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice ();
		}
	}
	void Awake () {
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
		baseGoddess = 0;
		baseInventoryID = 0;

		goddessids.Clear ();
	}
	
	void Start () {

	}
	
	void Update () {

		switch (Seq) {
		case (int)GODDESS_SEQ.WAITE:
				// Counts down once per frame: after SetWait(next, 2) the count goes 1, 0, -1, so
				// Seq returns to next on the third Update.
				WaitCount--;
				if (0 > WaitCount) {
					Seq = BackSeq;
					WaitCount = 0;
				}
				break;

		case (int)GODDESS_SEQ.SELECT:
				UpdateGoddessSelect ();
				break;
		case (int)GODDESS_SEQ.CHECK:
				UpdateGoddessCheck ();
				break;
		}
	}

	private void setGoddessList(GameObject parent,int index){
		float setY = setPosY;
		float offsetY = setOffsetY;
		// Rows start at setPosY and step down by setOffsetY, so the defaults give 200, -10, -220.
		// Entries without save data skip the step, but i still advances, so each param stays
		// aligned with goddessids.
		for (int i=0; i<goddessids.Count; i++) {

			SaveData.GoddessInfo goddessInfo = SaveData.GetGoddessInfo (goddessids[i]);

			if(goddessInfo == null){
				continue;
			}
			
			int goddessid = goddessInfo.GoddessID;

			GameObject obj = NGUITools.AddChild (parent,Resources.Load("megami_list_v2") as GameObject);	
			if (obj != null) {
				
				obj.transform.localPosition = new Vector3 (0, setY, 0);

				ButtonObject btn = obj.GetComponent<ButtonObject> ();
				if (btn != null) {
					// index is 1, so row i reports i + 1 and 0 stays free for the back button.
					btn.callBackParam = index + i;
					btn.callBack = new ButtonObject.callbackButton(selectCallback);
				}

				GoddessListIcon icon = obj.GetComponent<GoddessListIcon>();
				// The marker shows only for the saved goddess, and never while none is saved (0).
				icon.Setup(goddessInfo,(baseGoddess !=0 && goddessid == baseGoddess)? true : false);
				
			}
			
			goddesslists.Add(obj);
			
			setY -= offsetY;
		}
	}
	private void releaseGoddessList(){
		for (int i=0; i<goddesslists.Count; i++) {
			Object.Destroy (goddesslists[i]);
		}
		goddesslists.Clear ();
	}

	//女神選択
	void InitGoddessSelect(){
		// Init steps poll: until the menu system reports this screen's task, this returns without
		// advancing SubSeq, and Update retries it on the next frame.
		if(!isScreen("select"))return;

		GameObject root = gameObject.transform.Find ("../megami_select(Clone)").gameObject;
		GameObject obj = root.transform.Find ("scroll_offset/scroll").gameObject;
		ButtonObject btn = root.transform.Find ("btn_back").GetComponent<ButtonObject> ();
		if(btn!=null){
			btn.callBackParam = 0;
			btn.callBack = new ButtonObject.callbackButton(selectCallback);
			btn.enableBack ();
		}
		//保持している女神IDにソートをかける
		goddessids.Clear ();
		for (int i=0; i<SaveData.Data.goddessList.Count; i++) {
			goddessids.Add(SaveData.Data.goddessList[i].GoddessID);
		}
		goddessids.Sort (compareGoddessID);

		baseGoddess = SaveData.Data.setGoddess;

		// Existing rows are destroyed before rebuilding, so re-entering the screen does not stack
		// duplicates.
		releaseGoddessList ();
		setGoddessList (obj,1);

		if(SingletonMonoBehaviour<EventManager>.Instance.GetCurrentEventData() != null)
		{
			// While an event is running, the list cannot be scrolled.
			obj.GetComponent<UIScrollView>().enabled = false;
		}

		SubSeq++;
	}
	private int compareGoddessID(int a,int b){
		return a - b;
	}
	void UpdateGoddessSelect(){
		switch( SubSeq )
		{
			case 0:  
				InitGoddessSelect();
				break;

			case 1:
				break;
		}
	}
	void InitGoddessCheck(){
		if(!isScreen("check"))return;
		
		GameObject curMenu = Menu.MenuSubRoot.MenuList [(int)Menu.MENU.GODDESS_CHECK];
		GoddessDetail detail = curMenu.GetComponent<GoddessDetail> ();
		detail.SetID (baseGoddess);
		if (RootViewController.aspect5x8) {
			detail.SetResize (1760, 1.12f * RootViewController.fr);
		}
		detail.SetDetail ();
		detail.SetCancelButton (new ButtonObject.callbackButton (selectCallback), 1001);
		detail.SetSelectButton (new ButtonObject.callbackButton (selectCallback), 1002);

		var goddessSet = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets;
		// Resets any loaded voice and then loads this goddess's select voice under voice_select,
		// which the confirm branch of selectCallback plays.
		if(goddessSet.ContainsKey(baseGoddess))
		{
			//変更前の女神のボイスをリセット
			SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
			//ボイスのロード
			SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, "voice_select", goddessSet[baseGoddess].voice_select);
		}
		
		SubSeq++;
	}

	void UpdateGoddessCheck(){
		switch( SubSeq )
		{
		case 0:  
			InitGoddessCheck ();
			break;
		case 1:
			//詳細表示中
			break;
		}
	}

	//コールバック
	void selectCallback(int idx, int param){
		if(Menu.MenuSubRoot.IsMoveMenu() == true || Menu.MenuSubRoot.IsPopupActive() == true)
		{	//メニュー画面が移動中の場合は処理を行わない
			return;
		}

		if (Seq == (int)GODDESS_SEQ.WAITE) {
			return;
		}

		// The tapped index goes to the event manager before any screen change.
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		// param 0 is the back button, 1 to 999 a list row, 1001 the detail cancel button and 1002
		// the detail select button; 1000 is handled like cancel.
		if (param >= 0 && param < 1000) {
			if (param == 0) {
				ChangeScreen("back_to_party");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else {
				int index = param -1;
				SaveData.GoddessInfo goddessInfo = SaveData.GetGoddessInfo(goddessids[index]);
				if(goddessInfo != null){
					
					baseGoddess = goddessInfo.GoddessID;
					baseInventoryID = goddessInfo.InventoryGID;

					ChangeScreen("check");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}

		} else if (param >= 1000) {
			if (param == 1000 || param == 1001) {
				ChangeScreen("select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else if (param == 1002) {

				// The choice is saved locally first; the server request follows only for a
				// positive inventory id.
				SaveData.Data.setGoddess = baseGoddess;

				if(baseInventoryID > 0){
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GODDESS_SET,baseInventoryID,1);
				}
				ChangeScreen("select",true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
				
				// ボイス再生
				SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, "voice_select");
			}
		}
	}
	//---

	//Waitをセットする
	void SetWait(int nextSeq,int Count){
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)GODDESS_SEQ.WAITE;
	}

	//画面の切り替え
	void ChangeScreen(string tag,bool isSetting=false){
		// A pending wait blocks screen changes, just as it blocks selectCallback.
		if (Seq == (int)GODDESS_SEQ.WAITE) {
			return;
		}

		//選択画面
		if (tag == "select") {

			if(isSetting){
				// This is read before ChangeScreen(true), which turns a TeamFormation transition
				// into Normal. A confirm reached from dive or team formation therefore leaves this
				// false, and OnDestroy skips ResetVoice.
				m_isVoiceReset = Menu.Instance.m_SceneTransition == Menu.SceneTransition.Normal;
				ChangeScreen(true);
			}else{
				Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU.GODDESS_SELECT,false,20,null);
			}
			// After the menu request, SubSeq 0 makes the select Init run again once that screen's
			// task is active.
			SubSeq = 0;
			Seq = (int)GODDESS_SEQ.SELECT;

		//詳細画面
		} else if (tag == "check") {

			Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU.GODDESS_CHECK,false,20,null);
			SubSeq = 0;
			Seq = (int)GODDESS_SEQ.CHECK;

		} else if (tag == "back_to_party") {

			ChangeScreen(false);
			SubSeq = 0;
			Seq = (int)GODDESS_SEQ.END;
		}
	}

	/// <summary>
	/// Where the flow goes depends on how the menu was entered. Dive formation returns to dive deck
	/// edit under the quest tab, and team formation clears the transition and returns to team deck
	/// edit. Otherwise isCancel picks the goddess select screen (true) or party deck select
	/// (false).
	/// </summary>
	void ChangeScreen(bool isCancel){

		Menu menu = Menu.Instance;
		switch(menu.m_SceneTransition)
		{
			case Menu.SceneTransition.DiveFormation:
				menu.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
				Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU.DIVE_DECKEDIT,false,20,null);
				break;

		case Menu.SceneTransition.TeamFormation:
			menu.m_SceneTransition = Menu.SceneTransition.Normal;
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MENU.TEAM_DECKEDIT,false,20,null);
			break;

		default:
			if (isCancel) {
					Menu.MenuSubRoot.ChangeMenu ((int)Menu.MENU.GODDESS_SELECT, false, 20, null);
			} else {
					Menu.MenuSubRoot.ChangeMenu ((int)Menu.MENU.PARTY_DECKSELECT, false, 20, null);
			}
			break;
		}

	}

	//所属タスクの判定
	bool isScreen(string tag){
		int menu = 0;
		if (tag == "select") {
			menu = (int)Menu.MENU.GODDESS_SELECT;
		} else if (tag == "check") {
			menu = (int)Menu.MENU.GODDESS_CHECK;
		} else if (tag == "back_to_party") {
			menu = (int)Menu.MENU.PARTY_DECKSELECT;
		}

		return Menu.MenuSubRoot.IsMenuTask (menu);
	}

	public void Reset (){
	}

	/// <summary>
	/// Starts true, so OnDestroy resets the voice unless a confirm made from a non-Normal
	/// transition cleared it.
	/// </summary>
	private bool m_isVoiceReset = true;
}
