/*
 * Drives an owned-item list screen as a per-frame state machine: Update dispatches on Seq, and
 * each phase steps through SubSeq values. The server-check phase wires the back button, builds
 * itemDataList from a fixed gem entry plus every row of the server item table, then sends a
 * user-item request and polls it until it finishes. On failure it moves to the error popup, and on
 * success to the list phase, which creates rows and then parks in a timed wait. Button presses
 * arrive in selectCallback, which decodes callBackParam to go back, open the gem popup or close a
 * popup. SetWait and ChangeScreen both rewrite Seq, and ChangeScreen does nothing while a wait is
 * running.
 */
using UnityEngine;
using Opencoding.Shared;
using System.Collections.Generic;

public class MenuItemsView : MonoBehaviour
{
	/// <summary>
	/// Current phase, holding an ITEM_SEQ value cast to int; Update switches on it, and END has no
	/// case, so nothing runs once END is reached.
	/// </summary>
	private int Seq;
	/// <summary>
	/// Phase that the WAITE countdown returns to; only SetWait assigns it.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Step within the current phase; each phase starts at 0, and its Init method or a button press
	/// moves it forward.
	/// </summary>
	private int SubSeq;

	/// <summary>
	/// Row x position; it is never assigned, so every row sits at x = 0.
	/// </summary>
	private float grid_sx;
	/// <summary>
	/// Row y is grid_dy * index + grid_sy, so rows 0, 1 and 2 sit at 250, 130 and 10.
	/// </summary>
	private float grid_sy = 250.0f;
	private float grid_dy = -120.0f;

	/// <summary>
	/// Frames left in the WAITE phase; Update decrements it.
	/// </summary>
	private int WaitCount;

	/// <summary>
	/// Row prefab loaded in Awake; createItem clones it once per row.
	/// </summary>
	private GameObject itemObject;
	private GameObject baseObject;
	/// <summary>
	/// Popup shown by the DC_POPUP or ERROR phase; that phase destroys it and nulls this field when
	/// it closes.
	/// </summary>
	private GameObject popupObject;

	/// <summary>
	/// Index 0 is the gem entry and the rest follow the server table's enumeration order; each
	/// entry's ID equals its list index.
	/// </summary>
	private List<ItemData> itemDataList = new List<ItemData>();
	private List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Gets one entry per created row, and each entry is the same object as in itemDataList, since
	/// createItem stores the reference it was given.
	/// </summary>
	private List<ItemData> getItemsList = new List<ItemData>();

	public class ItemData
	{
		public int ID;
		public int itemID;
		public int itemNum;
		public string category;
		public string itemName;
		public string itemMessage;
		public string iconName;
		public Color iconColor;
		public string iconFrameName;
		public string iconBGName;
	}

	public enum NET_STATUS
	{
		ERROR = -1,
		NONE = 0,
		COMPLTE = 1,
		CANCEL = 2,
	};

	/// <summary>
	/// These values serve as Seq phases and also as callBackParam codes: -2 is the error popup's
	/// OK, 1 is back, [11, 10000) are rows and [10000, 99999) is the gem popup's OK.
	/// </summary>
	public enum ITEM_SEQ
	{
		ERROR = -2,		// エラー
		WAITE = -1,		// 動作待ち
		SERVER_CHECK = 0,	// サーバーのデータをチェック
		SELECT = 1,		// 選択処理
		ITEM_HEAD = 11,
		DC_POPUP = 10000,	// 確認ポップアップ	

		END = 99999,		// 終了
	}

	//--------------------------------------------------
	void Awake()
	{
		// The prefab has to be loaded before the list phase calls createItem.
		itemObject = Resources.Load("menu/menu_option/option_itemlist_list") as GameObject;

		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;

		items.Clear();
		itemDataList.Clear();
	}

	//--------------------------------------------------
	// Use this for initialization
	void Start()
	{
		// Start sets SERVER_CHECK while SubSeq is still 0 from Awake, so the first Update runs
		// InitServerCheck.
		Seq = (int)ITEM_SEQ.SERVER_CHECK;
	}

	//--------------------------------------------------
	// Update is called once per frame
	void Update()
	{
		switch (Seq) {
		case (int)ITEM_SEQ.WAITE:		// Wait
			// Example: SetWait(Seq, 30) sets the count to 30, and it first drops below zero on the
			// 31st frame, which restores BackSeq. SubSeq is left alone, so the phase resumes at
			// whatever step was set around the wait.
			if ((--WaitCount) < 0) {		// カウントを判定
				Seq = BackSeq;		// シーケンスを戻す
				WaitCount = 0;
			}
			break;
		case (int)ITEM_SEQ.ERROR:
			UpdateErrorPopup();
			break;
		case (int)ITEM_SEQ.SERVER_CHECK:
			UpdateServerCheck();
			break;
		case (int)ITEM_SEQ.SELECT:
			UpdateItemList();
			break;
		case (int)ITEM_SEQ.DC_POPUP:
			UpdateDCPopup();
			break;
		}
	}

	//--------------------------------------------------
	// サーバーデータの確認
	//--------------------------------------------------
	void InitServerCheck()
	{
		// This runs again on every retry from the error popup, which rewires the same back button.
		GameObject obj = this.gameObject;

		//back
		ButtonObject objButton = obj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (objButton != null) {
			// Param 1 is the code that selectCallback reads as back.
			objButton.callBackParam = 1;
			objButton.callBack = selectCallback;
			objButton.enableBack();
		}

		// InitItemList later looks for the scroll container under this object.
		baseObject = this.gameObject;

		// Advancing SubSeq makes the next frame build the item data.
		SubSeq++;
	}

	void WaitServerCheck()
	{
		// Clearing first keeps a retry from appending a second copy of every entry.
		itemDataList.Clear();
		int ID = 0;

		// The gem entry must stay at index 0, because setItemList always builds that index as the
		// first row and the press handler treats row 0 as the gem.
		ItemData data1 = new ItemData();
		data1.ID = ID;
		data1.itemID = (int)GameGlobalConst.ITEM_ID.INVALID;
		data1.itemNum = 0;
		data1.category = "gem";
		data1.itemName = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "item_drop");
		data1.itemMessage = string.Copy(SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "item_drop_txt"));
		data1.iconName = SaveData.GetIconSpriteName((int)GameGlobalConst.ICON_ID.GEM);
		data1.iconFrameName = SaveData.GetIconFrameSpriteName((int)GameGlobalConst.ICON_ID.GEM);
		data1.iconBGName = SaveData.GetIconBGSpriteName((int)GameGlobalConst.ICON_ID.GEM);
		data1.iconColor = SaveData.GetIconSpriteColor((int)GameGlobalConst.ICON_ID.GEM);
		itemDataList.Add(data1);
		ID++;

		// The whole table is converted in one frame; ID keeps counting from 1 after the gem.
		foreach(KeyValuePair<int, ServerClientDB.ItemInfo> dict in SingletonMonoBehaviour<ServerClientDB>.Instance.ItemInfoTable) {
			ItemData data = new ItemData();
			data.ID = ID;
			data.itemID = dict.Value.id;
			data.itemName = dict.Value.item_name;
			data.itemNum = 0;
			// A null description becomes an empty string so the row label gets a value.
			if (dict.Value.item_description != null) {
				data.itemMessage = dict.Value.item_description;
				// The message is passed by ref and rewritten in place.
				MenuUtil.ReplaceTagToBR (ref data.itemMessage);
			} else {
				data.itemMessage = string.Empty;
			}
			// Color comes from the table's icon before the switch, including the cases below that
			// swap in a fixed icon sprite.
			data.iconColor = SaveData.GetIconSpriteColor (dict.Value.item_icon);
			// ITEM_3, ITEM_4, ITEM_6 and ITEM_7 use fixed ICON_ID sprites, and all other ids use
			// the table's item_icon. ITEM_3 alone gets category "diver_frame", which getItemNum
			// counts as 0.
			switch (dict.Value.id) {
			case (int)GameGlobalConst.ITEM_ID.ITEM_1:
			case (int)GameGlobalConst.ITEM_ID.ITEM_5:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName (dict.Value.item_icon);
				data.iconFrameName = SaveData.GetIconFrameSpriteName (dict.Value.item_icon);
				data.iconBGName = SaveData.GetIconBGSpriteName (dict.Value.item_icon);
				break;
			case (int)GameGlobalConst.ITEM_ID.ITEM_2:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName (dict.Value.item_icon);
				data.iconFrameName = SaveData.GetIconFrameSpriteName (dict.Value.item_icon);
				data.iconBGName = SaveData.GetIconBGSpriteName (dict.Value.item_icon);
				break;
			case (int)GameGlobalConst.ITEM_ID.ITEM_3:
				data.category = "diver_frame";
				data.iconName = SaveData.GetIconSpriteName((int)GameGlobalConst.ICON_ID.ITEM_DIVER_FRAME);
				data.iconFrameName = SaveData.GetIconFrameSpriteName((int)GameGlobalConst.ICON_ID.ITEM_DIVER_FRAME);
				data.iconBGName = SaveData.GetIconBGSpriteName((int)GameGlobalConst.ICON_ID.ITEM_DIVER_FRAME);
				break;
			case (int)GameGlobalConst.ITEM_ID.ITEM_4:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName((int)GameGlobalConst.ICON_ID.ITEM_SUPERPORTION);
				data.iconFrameName = SaveData.GetIconFrameSpriteName((int)GameGlobalConst.ICON_ID.ITEM_SUPERPORTION);
				data.iconBGName = SaveData.GetIconBGSpriteName((int)GameGlobalConst.ICON_ID.ITEM_SUPERPORTION);
				break;
			case (int)GameGlobalConst.ITEM_ID.ITEM_6:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName((int)GameGlobalConst.ICON_ID.ITEM_PERSONALITY_REROLL);
				data.iconFrameName = SaveData.GetIconFrameSpriteName((int)GameGlobalConst.ICON_ID.ITEM_PERSONALITY_REROLL);
				data.iconBGName = SaveData.GetIconBGSpriteName((int)GameGlobalConst.ICON_ID.ITEM_PERSONALITY_REROLL);
				break;
			case (int)GameGlobalConst.ITEM_ID.ITEM_7:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName((int)GameGlobalConst.ICON_ID.ITEM_PIECE_W_RATE_UP);
				data.iconFrameName = SaveData.GetIconFrameSpriteName((int)GameGlobalConst.ICON_ID.ITEM_PIECE_W_RATE_UP);
				data.iconBGName = SaveData.GetIconBGSpriteName((int)GameGlobalConst.ICON_ID.ITEM_PIECE_W_RATE_UP);
				break;
			case (int)GameGlobalConst.ITEM_ID.PIECE_NORMAL:
			case (int)GameGlobalConst.ITEM_ID.PIECE_AQUA:
			case (int)GameGlobalConst.ITEM_ID.PIECE_WATER:
			case (int)GameGlobalConst.ITEM_ID.PIECE_FIRE:
			case (int)GameGlobalConst.ITEM_ID.PIECE_FOREST:
			case (int)GameGlobalConst.ITEM_ID.PIECE_VENUS:
			case (int)GameGlobalConst.ITEM_ID.PIECE_JAPAN:
			case (int)GameGlobalConst.ITEM_ID.PIECE_CHRISTMAS:
			case (int)GameGlobalConst.ITEM_ID.PIECE_VALENTINE:
			case (int)GameGlobalConst.ITEM_ID.PIECE_EASTER:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName (dict.Value.item_icon);
				data.iconFrameName = SaveData.GetIconFrameSpriteName (dict.Value.item_icon);
				data.iconBGName = SaveData.GetIconBGSpriteName (dict.Value.item_icon);
				data.iconColor = SaveData.GetIconSpriteColor (dict.Value.item_icon);
				break;
			default:
				data.category = "item";
				data.iconName = SaveData.GetIconSpriteName (dict.Value.item_icon);
				data.iconFrameName = SaveData.GetIconFrameSpriteName (dict.Value.item_icon);
				data.iconBGName = SaveData.GetIconBGSpriteName (dict.Value.item_icon);
				data.iconColor = SaveData.GetIconSpriteColor (dict.Value.item_icon);
				break;
			}
			itemDataList.Add(data);
			ID++;
		}

		// Moves on to sending the server request on the next frame.
		SubSeq++;
	}

	void InitServerItemCheck()
	{
		// Sends the user-item-list request; the next step polls it.
		SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.USER_ITEM_LIST);
		SubSeq++;
	}

	void WaitServerItemCheck()
	{
		// Runs every frame until the client is no longer busy, then checks once for an error.
		if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy () == false) {
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsError () == true) {
				ChangeScreen ("error_popup");
			} else {
				Seq = (int)ITEM_SEQ.SELECT;
				// Resetting SubSeq to 0 makes the list phase start with InitItemList.
				SubSeq = 0;
			}
		}
	}

	void UpdateServerCheck()
	{
		// Steps 0 to 2 run once each on consecutive frames; step 3 repeats until the request ends.
		switch (SubSeq) {
		case 0:
			InitServerCheck();
			break;
		case 1:
			WaitServerCheck();
			break;
		case 2:
			InitServerItemCheck ();
			break;
		case 3:
			WaitServerItemCheck ();
			break;
		}
	}

	//--------------------------------------------------
	// 保有アイテムリストの表示
	//--------------------------------------------------
	void InitItemList()
	{
		// The title label is set each time the list is built.
		MenuUtil.LabelText (gameObject, "title/title_bg/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_itemview"));
		GameObject scroll = this.baseObject;

		GameObject scrollObject = scroll.transform.Find ("scroll_offset/scroll").gameObject;
		// Row callback params start at ITEM_HEAD (11), so the gem row gets 11 and the next created
		// row gets 12.
		setItemList (scrollObject, (int)ITEM_SEQ.ITEM_HEAD);
		// The wait returns to SELECT. SubSeq is increased after SetWait, so the phase resumes at
		// step 1, which idles; staying at 0 would build the rows again.
		SetWait(Seq, 30);
		SubSeq++;
	}

	void setItemList(GameObject parent, int offsetIndex){
		// dispIndex counts only created rows, so skipped items leave no gaps in positions or
		// params.
		int dispIndex = 0;

		// カテゴリー:宝石      
		var pieceObject = createItem(parent ,itemDataList[0], dispIndex, offsetIndex);
		items.Add(pieceObject);
		dispIndex++;

		// カテゴリー:アイテム（PIECE含む）
		for(int i = 1; i < itemDataList.Count; i++) {
			// Entries with no SaveData record get no row.
			SaveData.ItemInfo info = SaveData.FindItem (itemDataList [i].itemID);
			if (info != null) {
				GameObject itemObject = createItem(parent, itemDataList[i], dispIndex, offsetIndex);
				items.Add(itemObject);
				dispIndex++;
			}
		}
	}

	GameObject createItem(GameObject parent, ItemData data, int index, int offsetIndex){
		// The row is cloned as a child of the scroll object.
		GameObject item = NGUITools.AddChild(parent, itemObject);

		ButtonObject objButton = item.GetComponent<ButtonObject>();
		if (objButton != null) {
			// Example: offsetIndex 11 and index 2 give param 13, which selectCallback decodes as
			// row 2.
			objButton.callBackParam = offsetIndex + index;
			objButton.callBack = selectCallback;
		}

		item.transform.localPosition = new Vector3(grid_sx, grid_dy * index + grid_sy, 0);
		
		ItemData item_data = new ItemData ();
		// This replaces the fresh object with the caller's reference, so setting itemNum below
		// also changes the entry in itemDataList.
		item_data = data;
		MenuUtil.LabelText (item, "name_item_txt", item_data.itemName);
		MenuUtil.LabelText (item, "info_item_txt", item_data.itemMessage);
		
		// A null iconName hides the icon node instead of setting sprites.
		if (data.iconName != null) {
			MenuUtil.Active (item, "item_icon", true);
			// iconの状態をここで切り替え 	
			MenuUtil.SetItemIcon (item, "item_icon", item_data.iconName, item_data.iconFrameName, item_data.iconBGName, item_data.iconColor, -1, -1);
		} else {
			MenuUtil.Active (item, "item_icon", false);
		}
		
		// The count is read here, when the row is built, and is not refreshed afterwards.
		item_data.itemNum = getItemNum (item_data);
		MenuUtil.LabelText (item, "unit_value", string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "iv_item_num"), item_data.itemNum));
		getItemsList.Add (item_data);

		return item;
	}

	//--------------------------------------------------
	int getItemNum(ItemData data)
	{
		// Gems are BuyPoint plus GiftPoint; for example, 100 and 20 show as 120.
		if (data.category == "gem") { 
			return SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;
		} else if(data.category == "item"){
			// An "item" with no SaveData record counts as 0.
			SaveData.ItemInfo info = SaveData.FindItem (data.itemID);
			if (info != null) {
				return info.ItemNum;
			}
			return 0;
		} else {
			// Other categories, such as "diver_frame", count as 0.
			return 0;
		}
	}

	//--------------------------------------------------
	void UpdateItemList()
	{
		// Step 1 idles, and row presses are handled in selectCallback.
		switch (SubSeq)
		{
		case 0:
			InitItemList();
			break;
		case 1:
			break;
		}
	}

	//--------------------------------------------------
	// 宝石購入案内
	//--------------------------------------------------
	void UpdateDCPopup()
	{
		// Step 0 builds the popup and step 1 idles until OK raises SubSeq to 2. Step 2 clears
		// "switch" and waits 20 frames, and step 3 destroys the popup.
		switch (SubSeq) {
		case 0:
			InitDCPopup ();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool (popupObject, null, "switch", false);
			SetWait (Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy (popupObject);
			popupObject = null;
			Seq = (int)ITEM_SEQ.SELECT;
			// Returning to step 1 rather than 0 keeps the existing rows instead of building them
			// again.
			SubSeq = 1;
			break;
		}
	}

	void InitDCPopup()
	{
		GameObject obj = this.gameObject;

		GameObject prefab = Resources.Load ("menu/menu_common/common_popup_1btn") as GameObject;
		GameObject parent = NGUITools.AddChild (obj, prefab);
		MenuUtil.SetLayer(parent, prefab.layer);
		MenuUtil.LabelText (parent, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "iv_drop_title"));
		// The message format receives BuyPoint and GiftPoint as two separate arguments.
		string message = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "iv_drop_txt"), SaveData.Data.BuyPoint, SaveData.Data.GiftPoint);
		MenuUtil.LabelText (parent, "pos/txt", message);

		//OKボタン
		ButtonObject objButton = parent.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
		if (objButton != null) {
			// This code falls in the [DC_POPUP, END) range that selectCallback treats as this
			// popup's OK.
			objButton.callBackParam = (int)ITEM_SEQ.DC_POPUP;
			objButton.callBack = selectCallback;
			objButton.enableBack();
		}

		popupObject = parent;
		// The flag is set true on open, and step 2 of the update sets it false before the popup is
		// destroyed.
		MenuUtil.SetBool (popupObject, null, "switch", true);

		SubSeq++;
	}

	//--------------------------------------------------
	// サーバー接続エラーポップアップ
	//--------------------------------------------------
	void UpdateErrorPopup()
	{
		// The same close sequence as the gem popup, except that step 3 restarts the whole server
		// check.
		switch (SubSeq) {
		case 0:
			InitErrorPopup ();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool (popupObject, null, "switch", false);
			SetWait (Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy (popupObject);
			popupObject = null;
			// By this step the wait has ended and Seq is ERROR again, so ChangeScreen is not
			// blocked.
			ChangeScreen ("server_check");
			break;
		}
	}

	void InitErrorPopup()
	{
		GameObject obj = this.gameObject;

		GameObject prefab = Resources.Load ("menu/menu_common/common_popup_1btn") as GameObject;
		GameObject parent = NGUITools.AddChild (obj, prefab);
		MenuUtil.SetLayer(parent, prefab.layer);
		MenuUtil.SetLayer(parent, this.gameObject.layer);
		MenuUtil.LabelText (parent, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "iv_error_connect_net_txt"));
		MenuUtil.LabelText (parent, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "iv_error_retry_btn"));

		//OKボタン
		ButtonObject objButton = parent.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
		if (objButton != null) {
			// -2 matches the first check in selectCallback and none of the later ranges.
			objButton.callBackParam = (int)ITEM_SEQ.ERROR;
			objButton.callBack = selectCallback;
		}

		popupObject = parent;
		MenuUtil.SetBool (popupObject, null, "switch", true);

		SubSeq++;
	}

	//--------------------------------------------------
	// 各ボタンが押された時
	//--------------------------------------------------
	private void selectCallback(int idx, int param)
	{
		// Presses during any wait are dropped, including during a popup's closing frames.
		if (Seq == (int)ITEM_SEQ.WAITE) {	//終了中
			return;
		}

		// This moves the error popup from idle to closing; the SubSeq == 1 guard ignores repeated
		// presses.
		if (param == (int)ITEM_SEQ.ERROR && SubSeq == 1) {
			SubSeq++;
		}

		if (param == 1) {		// back
			ChangeScreen ("back_to_menu");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		} else if(param >= (int)ITEM_SEQ.ITEM_HEAD && param < (int)ITEM_SEQ.DC_POPUP) {
			// Only selected 0, the gem row, opens a popup; other rows only play the OK sound.
			int selected = param - (int)ITEM_SEQ.ITEM_HEAD;
			if (selected == 0) {	// 宝石 
				ChangeScreen ("dc_popup");
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		} else if (param >= (int)ITEM_SEQ.DC_POPUP && param < (int)ITEM_SEQ.END) {
			// The SubSeq == 1 guard means only the first OK press starts the close.
			if (SubSeq == 1) {
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	//--------------------------------------------------
	// 待機設定
	//--------------------------------------------------
	void SetWait(int nextSeq, int Count)
	{
		// Callers pass their own Seq so that the phase resumes after the countdown.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)ITEM_SEQ.WAITE;
	}

	//--------------------------------------------------
	// 画面切り替え
	void ChangeScreen(string tag){
		// While a wait is running, every screen change is ignored.
		if (Seq == (int)ITEM_SEQ.WAITE) {	//終了中
			return;
		}

		if (tag == "back_to_menu") {
			// When the previous tab was STATUS, this returns there and clears prevTab; otherwise
			// it goes to menu 43.
			if (Menu.MenuSubRoot.prevTab == (int)Menu.MENU_TASK.STATUS) {
				Menu.MenuSubRoot.ChangeMenu (Menu.MenuSubRoot.prevTab, false, 20);
				Menu.MenuSubRoot.prevTab = (int)Menu.MENU_TASK.NONE;
			}else{
				Menu.MenuSubRoot.ChangeMenu (43, false, 20);
			}
			// With END set, Update has no matching case and this view stops acting.
			Seq = (int)ITEM_SEQ.END;
			SubSeq = 0;
		} else if (tag == "server_check") {
			Seq = (int)ITEM_SEQ.SERVER_CHECK;
			SubSeq = 0;
		} else if (tag == "dc_popup") {
			Seq = (int)ITEM_SEQ.DC_POPUP;
			SubSeq = 0;
		} else if (tag == "error_popup") {
			Seq = (int)ITEM_SEQ.ERROR;
			SubSeq = 0;
		}
	}

	bool isScreen(string tag){
		// Tags other than "item_view" leave id at 0 before the query.
		int id = 0;			// 現在読まれているById
		if (tag == "item_view") {
			id = (int)Menu.MENU_TASK.ITEM_VIEW;
		}
		return Menu.MenuSubRoot.IsMenuTask (id);
	}
}
