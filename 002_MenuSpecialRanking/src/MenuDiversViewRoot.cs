/*
 * Drives a scrollable grid of owned divers where the player can open profiles, re-sort the list,
 * and pick up to 50 divers to sell for coins and points. Update runs a frame-by-frame state
 * machine: Seq picks the screen (list, sell confirmation, or a timed wait that returns to
 * BackSeq), and SubSeq steps through that screen's stages. Button presses on the list and on
 * popups reach selectCallback, which tells them apart by their integer parameter: 1–4 for popup
 * answers, 100–104 for list buttons, and 105 plus a list position for each diver icon. diversID
 * holds save-data diver indexes in display order, divers holds the created icons, and selloutlist
 * holds the picked list positions in tap order, so any re-sort or deletion rebuilds all three
 * together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.XPath;

public class MenuDiversViewRoot : MonoBehaviour
{
	/// <summary>
	/// Seq selects the handler Update runs, BackSeq is where a timed wait returns, and SubSeq is
	/// the stage inside the current screen; setting SubSeq to 0 makes that screen initialize itself
	/// again.
	/// </summary>
	private int Seq = (int)DIVERSVIEW_SEQ.VIEW;
	private int BackSeq = (int)DIVERSVIEW_SEQ.VIEW;
	private int SubSeq = 0;

	/// <summary>
	/// Frames left in a WAITE pause. It is 0 outside a wait, and the coin-sound check in
	/// UpdateSelloutPopup relies on that to fire on every pass.
	/// </summary>
	public int WaitCount = 0;

	private GameObject faceIcon = null;

	/// <summary>
	/// Icons in creation order. When every diver in diversID has master data, divers[i] is the icon
	/// for list position i, which is the kind of value selloutlist stores.
	/// </summary>
	public List<GameObject> divers = new List<GameObject>();
	public List<int> diversID = new List<int>();
	/// <summary>
	/// selloutlist holds positions into diversID in the order they were picked, so its entry 0 gets
	/// badge "1". selloutlist_back holds the matching diver indexes, which still identify the
	/// divers after a re-sort or deletion changes their positions.
	/// </summary>
	public List<int> selloutlist = new List<int>();
	public List<int> selloutlist_back = new List<int>();

	/// <summary>
	/// Most picks registSelloutList accepts for one sale; also the denominator of the "n/50" label.
	/// </summary>
	private int SELLMAX = 50;


	void Awake()
	{
		// Resets the state machine so the first Update runs InitDiversView, and empties diversID
		// before any list build.
		Seq = (int)DIVERSVIEW_SEQ.VIEW;
		SubSeq = 0;
		WaitCount = 0;
		diversID.Clear();
	}

	void Start()
	{
		// Loaded in Start, which Unity runs before the first Update, so the prefab is available
		// when InitDiversView creates the icons.
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1);
	}

	void Update()
	{
		// END and any other value match no case, so after leaving for the party screen Update does
		// nothing further.
		switch (Seq)
		{
			case (int)DIVERSVIEW_SEQ.WAITE:
				// Counts down from the value given to SetWait and resumes BackSeq once the count
				// passes below zero. With SetWait(.., 20) the count goes from 20 to 0 over 20
				// frames and the switch happens on the 21st.
				if (--WaitCount < 0)
				{
					Seq = BackSeq;
					WaitCount = 0;
				}
				break;

			case (int)DIVERSVIEW_SEQ.VIEW:
				UpdateDiversView();
				break;

			case (int)DIVERSVIEW_SEQ.SORT:
				UpdateSort();
				break;

			case (int)DIVERSVIEW_SEQ.SELLOUT_POPUP:
				UpdateSelloutPopup();
				break;
		}
	}


//***********************************************************************************
// ディバーリスト
//***********************************************************************************
	private int grid_x = 5;
	private float grid_dx = 120f;
	private float grid_dy = -150f;
	private float grid_sx = -256f;
	private float grid_sy = -70f;

	/// <summary>
	/// Maps a list position to a local position in a 5-column grid that starts at (-256, -70) and
	/// steps 120 right and 150 down. Position 7 is column 2, row 1, giving (2*120-256, -150-70) =
	/// (-16, -220).
	/// </summary>
	private Vector3 listPos(int num)
	{
		int x = num % (int)grid_x;
		int y = num / (int)grid_x;
		return new Vector3(((float)x) * grid_dx + grid_sx, ((float)y) * grid_dy + grid_sy, 0);
	}

	/// <summary>
	/// Destroys every icon and empties divers. Callers also reset diverListCount before rebuilding,
	/// so the new icons line up with diversID again.
	/// </summary>
	private void releaseDiverList()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			GameObject.Destroy(divers[i]);
		}
		divers.Clear();
	}

	/// <summary>
	/// Position in diversID of the next icon to create. It is set to 0 before each CreateListStart
	/// and advances once per callback, including callbacks where setDiver returns null.
	/// </summary>
	private int diverListCount; 
	/// <summary>
	/// ScrollViewController calls this with a grid index. The index only sets the on-screen place,
	/// while the diver and the button parameter come from diverListCount, so both must count up
	/// from zero together. Returns null when diversID is empty.
	/// </summary>
	private GameObject callbackCreateDiverList(GameObject parent, int index)
	{
		if (diversID.Count > 0)
		{
			GameObject SetObj = setDiver(parent, listPos(index), diversID[diverListCount], diverListCount, 105);
			++diverListCount;
			return SetObj;
		}

		return null;
	}

	/// <summary>
	/// A diver can be sold only when its master record is in DiverSets, it is not locked, and its
	/// sell_flag is positive. A missing record counts as not sellable.
	/// </summary>
	bool IsSell(int diverIndex)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diverIndex);
		if( SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(info.DiverID) )
		{
			DiversData.DiverData DiverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
			return !info.bLock && DiverData.sell_flag > 0 ? true : false;
		}

		return false;
	}

	/// <summary>
	/// Builds one face icon for the save-data diverIndex at pos. Its press and tap callbacks both
	/// get the parameter offsetIndex + index, which is 105 plus the list position. Returns null
	/// without creating anything when the diver has no master record.
	/// </summary>
	private GameObject setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diverIndex);

		if( !SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(info.DiverID) ) return null;
		
		GameObject objIcon = NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon scrFace = objIcon.GetComponent<MenuFaceIcon>();
		ButtonObject scrBtnObj = objIcon.GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = offsetIndex + index;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
			scrBtnObj.callBackTap = new ButtonObject.callbackButton(selectCallbackTap);
		}
		scrFace.Position(pos);
		scrFace.SetFaceIconUserID(diverIndex);
		scrFace.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_PARTY, MenuUtil.CheckPartyAll(diverIndex));
		scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_NRW, SaveData.CheckNewDiverIndex(diverIndex));
		scrFace.ResetDisp();
		// リーダーにはPartyアイコン
		if (MenuUtil.IsLeaderDiver(diverIndex))
		{
			scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_PARTY, true);
		}
		// Darkens divers that are in a party, are the leader, or cannot be sold (see isSetBlack).
		// SetSelectNum then restores the sale badge if this position was picked before its icon
		// existed.
		scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_BLACK, isSetBlack(diverIndex));
		SetSelectNum(objIcon, index);
		scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_LOCK, info.bLock);
		scrFace.DiverFindIndex = diverIndex;

		divers.Add(objIcon);

		// Grows the container so the scroll area reaches the bottom of this icon. For a row-1 icon
		// at y = -220, the height becomes 220 + 150 = 370 and the width stays 600.
		int m, n;
		m = Mathf.Abs((int)pos.y);
		n = Mathf.Abs((int)grid_dy);
		widget.SetDimensions(600, m + n);
		scrollView.UpdateScrollbars(true);

		return objIcon;
	}

	/// <summary>
	/// The values double as button parameters: VIEW to VIEW+4 are the list buttons, and DIVER_ST
	/// plus a list position is a diver icon.
	/// </summary>
	public enum DIVERSVIEW_SEQ
	{
		/// <summary>
		/// REMOVE and WAITE share -1, so the REMOVE checks in selectCallback and ChangeScreen also
		/// ignore input during a timed wait.
		/// </summary>
		REMOVE = -1,
		WAITE = -1,
		SORT = 0,
		SELLOUT_POPUP = 1,

		VIEW = 100,
		DIVER_ST = 105,

		END = 99999
	}

	/// <summary>
	/// Prefab placed inside both sale popups; it receives the message text and the coin and point
	/// totals through SendMessage.
	/// </summary>
	[SerializeField]
	private GameObject prefabSubExchange = null;

	private GameObject diversView = null;

	/// <summary>
	/// True once the sell panel is shown. Diver presses then toggle selection instead of opening a
	/// profile.
	/// </summary>
	private bool bSelloutMode = false;

	private UIScrollView scrollView;
	private UIWidget widget;

	/// <summary>
	/// Totals for the current selection, recomputed from scratch by SetSelloutInfo and shown in the
	/// sale popups.
	/// </summary>
	private int sell_money = 0;
	private int sell_point = 0;

	/// <summary>
	/// Runs while SubSeq is 0. When the view menu task is not yet active it returns without
	/// advancing SubSeq, so it retries every frame until the menu is ready.
	/// </summary>
	private void InitDiversView()
	{
		if (!isScreen("view")) return;

		GameObject objRoot = gameObject.transform.Find("../diverlist(Clone)").gameObject;

		GameObject objScrRoot = objRoot.transform.Find("scroll_offset/scroll").gameObject;
		GameObject objBgRoot = objScrRoot.transform.Find("container").gameObject;

		Menu.MenuSubRoot.showItemResources(-290f);
		
		widget = objBgRoot.GetComponent<UIWidget>();
		scrollView = objScrRoot.GetComponent<UIScrollView>();

		ButtonObject scrBtnObj = objRoot.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			// The list buttons use VIEW to VIEW+4, so their parameters never collide with popup
			// answers (1–4) or diver icons (105 and up).
			scrBtnObj.callBackParam = (int)DIVERSVIEW_SEQ.VIEW;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
			scrBtnObj.enableBack();
		}

		scrBtnObj = objRoot.transform.Find("btn_sort").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = (int)DIVERSVIEW_SEQ.VIEW + 1;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		scrBtnObj = objRoot.transform.Find("sell/btn_sell").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = (int)DIVERSVIEW_SEQ.VIEW + 2;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		scrBtnObj = objRoot.transform.Find("sell/sell_info/btn_ok").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = (int)DIVERSVIEW_SEQ.VIEW + 3;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		scrBtnObj = objRoot.transform.Find("sell/sell_info/btn_reset").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = (int)DIVERSVIEW_SEQ.VIEW + 4;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		diversID.Clear();

		releaseDiverList();

		// Resets the inventory to all categories, reapplies the saved filter, and lets the
		// inventory fill diversID, which was emptied just above.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.ALL;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory( diversID );


		ScrollViewController moveArea;

		moveArea = objScrRoot.GetComponent<ScrollViewController>();
		moveArea.firstSetNum = 20;
		// Must be 0 here so that the first callback reads diversID[0].
		diverListCount = 0;
		moveArea.CreateListStart( objBgRoot, diversID.Count, callbackCreateDiverList, listPos);

		GameObject objInfoRoot = objRoot.transform.FindChild("title/info_none").gameObject;
		// The "info_none" message is shown only when diversID is empty.
		objInfoRoot.SetActive(0 < diversID.Count ? false : true);

		selloutlist.Clear();

		MenuUtil.LabelText(objRoot.transform.Find("btn_sort").gameObject, "sort_mat/sort_item", MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType));

		diversView = objRoot;

		// メニューの切り替え検索から起動した場合
		if (Menu.Instance.bDiversViewSellMode)
		{
			// The Menu flag is cleared after use, so a later visit starts outside sell mode unless
			// the flag is set again.
			bSelloutMode = true;
			SetSelloutInfo();
			MenuUtil.SetInteger(diversView, null, "switch", bSelloutMode ? 1 : 0);
			Menu.Instance.bDiversViewSellMode = false;
		}

		GameObject scrollSide = GameObject.Find("menu_sub_root/scroll_side");
		if( null != scrollSide ){
			DiverProfileScroller profileScroller = scrollSide.GetComponent<DiverProfileScroller>();
			// When the side scroller exists, it gets the same diversID list the grid was built
			// from.
			profileScroller.CreateList( diversID );
		}

		// Moves to SubSeq 1, an idle stage where the list only reacts to callbacks.
		++SubSeq;
	}

	/// <summary>
	/// Recomputes price and point totals over every picked position and refreshes the labels; three
	/// picks show "3/50". With no picks the covers on OK and reset are shown, and with one or more
	/// they are hidden.
	/// </summary>
	private void SetSelloutInfo()
	{
		sell_money = 0;
		sell_point = 0;
		for (int i=0; i<selloutlist.Count; ++i)
		{
			sell_money += SingletonMonoBehaviour<ServerClientDB>.Instance.GetPriceDiver(diversID[selloutlist[i]]);
			sell_point += SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverPoint(diversID[selloutlist[i]]);
		}

		string sel_txt = string.Format("{0}/{1}", selloutlist.Count, SELLMAX);
		MenuUtil.LabelText(diversView, "sell/sell_info/select/exp_value", sel_txt);
		MenuUtil.LabelText(diversView, "sell/sell_info/money/money_value", sell_money.ToString());
		MenuUtil.LabelText(diversView, "sell/sell_info/expoint/pt_value", sell_point.ToString());

		if (selloutlist.Count > 0)
		{
			MenuUtil.Active(diversView, "sell/sell_info/btn_ok/btn_ok_cover", false);
			MenuUtil.Active(diversView, "sell/sell_info/btn_reset/btn_ok_cover", false);
		}
		else
		{
			MenuUtil.Active(diversView, "sell/sell_info/btn_ok/btn_ok_cover", true);
			MenuUtil.Active(diversView, "sell/sell_info/btn_reset/btn_ok_cover", true);
		}
	}

	/// <summary>
	/// Stage 0 builds the list and stage 1 is idle, so every return to VIEW sets SubSeq to 1 unless
	/// a rebuild is wanted.
	/// </summary>
	private void UpdateDiversView()
	{
		switch (SubSeq)
		{
			case 0:
				InitDiversView();
				break;

			case 1:
				break;
		}
	}

	/// <summary>
	/// Wires the sort popup to sortCallBack with the live diversID list. It then saves the diver
	/// index of each pick into selloutlist_back, so sortCallBack can find the picks again after the
	/// order changes.
	/// </summary>
	private void InitSort()
	{
		if (!isScreen("sort")) return;

		GameObject objRoot = gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;

		MenuDiverSort scrDiverSortMenu = objRoot.GetComponent<MenuDiverSort>();

		if (scrDiverSortMenu != null)
		{
			scrDiverSortMenu.callBackSortBack = new MenuDiverSort.callbackSort(sortCallBack);
			scrDiverSortMenu.callBackParam = (int)DIVERSVIEW_SEQ.SORT;
			scrDiverSortMenu.callBackList = diversID;
		}

		selloutlist_back.Clear();
		for (int i=0; i<selloutlist.Count; ++i)
		{
			selloutlist_back.Add(diversID[selloutlist[i]]);
		}

		ButtonsObject scrBtnsObj = objRoot.GetComponent<ButtonsObject>();
		if (scrBtnsObj != null)
		{
			scrBtnsObj.enableBack(1);
		}
	}

	private void UpdateSort()
	{

	}



	/// <summary>
	/// Coin sound state: se_coin is set when a sale is confirmed and se_count counts the plays.
	/// </summary>
	private int se_count = 0;
	private bool se_coin = false;

	/// <summary>
	/// bTouch marks that a popup answer arrived and is cleared at the end of every
	/// UpdateSelloutPopup pass. bOk keeps the answer across the following wait, so stages 2 and 4
	/// can read it.
	/// </summary>
	private bool bTouch = false;
	private bool bOk = false;

	/// <summary>
	/// Opens the generic two-button popup as the first confirmation, maps YES and NO to parameters
	/// 1 and 2, and fills the exchange prefab with the current totals. It looks up
	/// "common_popup_2btn(Clone)" right after OpenPopup, so it relies on OpenPopup having created
	/// that object already.
	/// </summary>
	private void InitSelloutPopup()
	{
		Menu.MenuSubRoot.OpenPopup(5, null, false);

		GameObject objRoot = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;

		ButtonObject scrBtnObj = objRoot.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = 1;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		scrBtnObj = objRoot.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = 2;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		MenuUtil.LabelText(objRoot, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"));

		GameObject objCreate;

		objCreate = NGUITools.AddChild(objRoot.transform.Find("pos").gameObject, prefabSubExchange);
		objCreate.SendMessage("setText", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info"));
		objCreate.SendMessage("setCoin", sell_money);
		objCreate.SendMessage("setPoint", sell_point);

		++SubSeq;

		// Resets the coin sound state so each confirmation starts the sound sequence from zero.
		se_coin = false;
		se_count = 0;
	}

	/// <summary>
	/// Opens a second confirmation only when a picked diver has rarity + 1 of at least 3, that is
	/// rarity 2 or more; the loop stops at the first such diver. Otherwise it returns false without
	/// opening anything. Its buttons use parameters 3 and 4.
	/// </summary>
	private bool InitSelloutRareCheckPopup()
	{
		bool IsCheck = false;

		for (int i=0; i<selloutlist.Count; ++i){
			SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diversID[selloutlist[i]]);
			DiversData.DiverData DiverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

			if( DiverData.rarity + 1 >= 3 ){
				IsCheck = true;
				break;
			}
		}
		if( !IsCheck ){
			return false;
		}

		Menu.MenuSubRoot.OpenPopup(5, null, false);

		GameObject objRoot = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;

		ButtonObject scrBtnObj = objRoot.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = 3;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		scrBtnObj = objRoot.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (scrBtnObj != null)
		{
			scrBtnObj.callBackParam = 4;
			scrBtnObj.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		MenuUtil.LabelText(objRoot, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"));

		
		GameObject objCreate;
		
		objCreate = NGUITools.AddChild(objRoot.transform.Find("pos").gameObject, prefabSubExchange);
		objCreate.SendMessage("setText", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info_lv"));
		objCreate.SendMessage("setCoin", sell_money);
		objCreate.SendMessage("setPoint", sell_point);
		return true;
	}

	/// <summary>
	/// Converts each picked list position to its save-data diver index and then to an inventory ID,
	/// and sends them all in one DIVER_SELL request.
	/// </summary>
	private void InitServerClientUpdate()
	{
		List<int> diver_idxs = new List<int>();

		for (int i=0; i<selloutlist.Count; ++i)
		{
			int diver_invIndex = SaveData.DiverIndexToInventoryID(diversID[selloutlist[i]]);
			diver_idxs.Add(diver_invIndex);
		}

		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_SELL, diver_idxs);
	}

	/// <summary>
	/// Polled every frame in stage 5. It stays in place while the request is busy and moves on to
	/// stage 6 on success.
	/// </summary>
	private void WaitServerClientUpdate()
	{
		if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) return;

		// An error skips step 6, so the divers stay in the list and the save; step 7 returns to
		// the list.
		if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
		{
			Menu.Instance.DisableFooter(false);
			SubSeq = 7;
			return;
		}

		++SubSeq;
	}

	/// <summary>
	/// Stage 0 opens the first popup. Stage 1 waits for an answer, closes the popup and pauses 20
	/// frames, and stage 2 acts on the answer. Stages 3 and 4 do the same for the rarity popup,
	/// stage 5 waits for the server, stage 6 applies the sale locally, and stage 7 returns to the
	/// idle list. A NO at stage 2 or 4 goes straight back to the list with the selection kept.
	/// </summary>
	private void UpdateSelloutPopup()
	{
		switch (SubSeq)
		{
			// 1:売る売らないポップアップ
			case 0:
				InitSelloutPopup();
				break;

			case 1:
				if (bTouch)
				{
					Menu.MenuSubRoot.ClosePopup();

					// SetWait stores the current Seq (SELLOUT_POPUP) as BackSeq, so this handler
					// resumes at the next stage after the pause. selectCallback ignores input
					// meanwhile because WAITE equals REMOVE.
					SetWait(Seq, 20);

					++SubSeq;
				}
				break;

			case 2:
				if (bOk)
				{
					if (InitSelloutRareCheckPopup())
					{
						++SubSeq;
					}
					else
					{
						// No rare diver was picked, so the rarity popup is skipped. bOk still
						// holds the first YES, so stage 4 sends the request on the next pass.
						SubSeq = 4;
					}

				}
				else
				{
					Seq = (int)DIVERSVIEW_SEQ.VIEW;
					SubSeq = 1;
				}
				break;

		case 3:
				if (bTouch)
				{
					Menu.MenuSubRoot.ClosePopup();
					
					SetWait(Seq, 20);
					
					++SubSeq;
				}
				break;

			case 4:
				if (bOk)
				{
					InitServerClientUpdate();

					// Starts the coin sound sequence handled at the end of this method.
					se_coin = true;

					Menu.Instance.DisableFooter(true);

					++SubSeq;
				}
				else
				{
					Seq = (int)DIVERSVIEW_SEQ.VIEW;
					SubSeq = 1;
				}
				break;

			// 厳選サーバ通信
			case 5:
				WaitServerClientUpdate();
				break;

			case 6:
				{
					GameObject objRoot = gameObject.transform.Find("../diverlist(Clone)").gameObject;
					
					GameObject objScrRoot = objRoot.transform.Find("scroll_offset/scroll").gameObject;
					GameObject objBgRoot = objScrRoot.transform.Find("container").gameObject;

					// Converts the picks to diver indexes before deleting anything, because the
					// stored positions point into diversID, which is rebuilt below.
					selloutlist_back.Clear();
					for (int i=0; i<selloutlist.Count; ++i)
					{
						selloutlist_back.Add(diversID[selloutlist[i]]);
					}
					selloutlist_back.Sort();

					// Deletes from the highest diver index down, so if a deletion shifts later
					// indexes, the ones still to delete are lower and stay valid. Picks 3 and 8
					// are deleted as 8, then 3.
					for (int i=selloutlist_back.Count-1; i>=0; --i)
					{
						int diverIndex = selloutlist_back[i];
						SaveData.DeleteDiverIndex(diverIndex);
					}
					selloutlist_back.Clear();
					selloutlist.Clear();

					// The list is rebuilt from scratch: diversID is emptied and handed to
					// SortDivers with the current sort type, then the icons are recreated from
					// position 0.
					diversID.Clear();
					releaseDiverList();
					MenuDiverSort.SortDivers((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType, diversID, false);

					ScrollViewController moveArea;
					moveArea = objScrRoot.GetComponent<ScrollViewController>();
					moveArea.firstSetNum = 20;
					diverListCount = 0;
					moveArea.CreateListStart( objBgRoot, diversID.Count, callbackCreateDiverList, listPos);
					SetSelectNumAll();
					scrollView.ResetPosition();

					SaveData.Save();

					// The selection is now empty, so this shows 0/50 with zero totals and covers
					// the OK and reset buttons.
					SetSelloutInfo();

					Menu.Instance.DisableFooter(false);

					++SubSeq;
				}
				break;

			// 厳選終了
			case 7:
				Seq = (int)DIVERSVIEW_SEQ.VIEW;
				SubSeq = 1;
				break;
		}

		// Because bTouch is cleared here, a press counts only on the next pass of this handler.
		// Presses during a wait are already refused by selectCallback.
		bTouch = false;

		// WaitCount stays 0 after the waits, so the coin sound plays on each pass while this
		// handler still runs. 3 < se_count++ is false for 0 through 3 and true at 4, so there are
		// at most five plays before se_coin turns off.
		if (se_coin && (WaitCount % 8) == 0)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("get_coin");
			if (3 < se_count++)
			{
				se_coin = false;
			}
		}
	}

	/// <summary>
	/// Ignored during a menu move and during a timed wait. Parameters 1–4 count only in
	/// SELLOUT_POPUP, and parameters of 100 and above count only in VIEW with no popup open.
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		if (Menu.MenuSubRoot.IsMoveMenu()) return;
		if (Seq == (int)DIVERSVIEW_SEQ.REMOVE) return;

		// ポップアップとコモンのパラメータバッティング対策
		if (param >= 1 && param < 100)
		{
			if (Seq != (int)DIVERSVIEW_SEQ.SELLOUT_POPUP) return;

			if (param == 1)				// YES!
			{
				bOk = true;
				bTouch = true;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else if (param == 2)		// NO!
			{
				bOk = false;
				bTouch = true;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			else if (param == 3)		// レアリティチェック YES!
			{
				bOk = true;
				bTouch = true;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else if (param == 4)		// レアリティチェック NO!
			{
				bOk = false;
				bTouch = true;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
		}
		else if (param >= (int)DIVERSVIEW_SEQ.VIEW)
		{
			if (Menu.MenuSubRoot.IsPopupActive()) return;			// ポップアップ表示中は入力を受け付けない

			if (Seq != (int)DIVERSVIEW_SEQ.VIEW) return;

			if (param == (int)DIVERSVIEW_SEQ.VIEW)
			{
				ChangeScreen("back_to_party");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			else if (param == (int)DIVERSVIEW_SEQ.VIEW + 1)
			{
				ChangeScreen("sort");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else if (param == (int)DIVERSVIEW_SEQ.VIEW + 2)
			{
				// Entering sell mode is one-way: this branch does nothing once the panel is shown.
				if (!bSelloutMode)
				{
					bSelloutMode = true;
					SetSelloutInfo();
					MenuUtil.SetInteger(diversView, null, "switch", bSelloutMode ? 1 : 0);

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
			else if (param == (int)DIVERSVIEW_SEQ.VIEW + 3)
			{

				if (bSelloutMode)
				{
					// OK and reset act only when something is picked, matching the covers that
					// SetSelloutInfo draws.
					if (selloutlist.Count > 0)
					{
						ChangeScreen("sellout_popup");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
				}

			}
			else if (param == (int)DIVERSVIEW_SEQ.VIEW + 4)
			{
				if (bSelloutMode)
				{
					if (selloutlist.Count > 0)
					{
						resetSelloutList();
						SetSelloutInfo();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
				}
			}
			else if (param >= (int)DIVERSVIEW_SEQ.DIVER_ST)
			{
				if (Menu.MenuSubRoot.IsPopupActive()) return;			// ポップアップ表示中は入力を受け付けない

				// Despite the name, this is a list position: icon parameter 108 gives position 3,
				// and diversID[3] is the save-data index.
				int diverIndex = param - (int)DIVERSVIEW_SEQ.DIVER_ST;

				if (bSelloutMode)
				{
					// Party members and the leader give no feedback. Other divers play the menu
					// sound even when IsSell rejects them, and sellable ones toggle in or out of
					// the selection.
					if (!MenuUtil.CheckPartyAll(diversID[diverIndex]) && !MenuUtil.IsLeaderDiver(diversID[diverIndex]))
					{
						if (IsSell(diversID[diverIndex]))
						{
							// Removing a pick renumbers every badge through releaseSelloutList,
							// while adding one only labels the new icon with the new count.
							if (!checkSelloutList(diverIndex))
							{
								registSelloutList(diverIndex);

							}
							else
							{
								releaseSelloutList(diverIndex);
							}
							SetSelloutInfo();
						}

						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);

					}
				}
				else
				{
					Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[diverIndex], 30, true, callBackProfile);
				}

			}

		}

	}


	/// <summary>
	/// Opens the profile whether or not sell mode is on, but only while Seq is VIEW and no popup or
	/// menu move is active.
	/// </summary>
	private void selectCallbackTap(int idx, int param)
	{
		if (Menu.MenuSubRoot.IsMoveMenu()) return;
		if (Menu.MenuSubRoot.IsPopupActive()) return;

		if (param >= (int)DIVERSVIEW_SEQ.DIVER_ST)
		{
			if (Seq != (int)DIVERSVIEW_SEQ.VIEW) return;

			int diverIndex = param - (int)DIVERSVIEW_SEQ.DIVER_ST;

			Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[diverIndex], 30, true, callBackProfile);

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		}
	}

	/// <summary>
	/// Runs when the profile popup closes, since the lock state may have changed there. Each
	/// created icon is re-darkened from the current state, and any newly locked diver is dropped
	/// from the selection without renumbering. Totals are refreshed once if anything was dropped,
	/// and all badges are renumbered before saving.
	/// </summary>
	private void callBackProfile(int idx, int param)
	{
		bool b_bage_reset = false;

		foreach (GameObject d in divers)
		{
			MenuFaceIcon scrFace = d.GetComponent<MenuFaceIcon>();
			int diverIndex = scrFace.DiverFindIndex;
			SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diverIndex);

			if (info.bLock)
			{
				if (releaseSelloutListDiversID(diverIndex, false))
				{
					b_bage_reset = true;
				}
				scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_BLACK, true);
				scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_LOCK, true);
			}
			else
			{
				scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_BLACK, isSetBlack(diverIndex));
				scrFace.SetActive(MenuFaceIcon.CORNER_TYPE.TYPE_LOCK, false);

			}
		}

		if (b_bage_reset)
		{
			SetSelloutInfo();
		}

		SetSelectNumAll();
		SaveData.Save();
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Only a non-null list with idx above 1 and the SORT parameter rebuilds the grid, but every
	/// call closes the popup and returns to the idle list. The picks are mapped to their new
	/// positions through selloutlist_back in their original order, and a diver no longer in
	/// diversID is dropped.
	/// </summary>
	private void sortCallBack(int idx, int param, List<int> lists)
	{
		if (lists != null)
		{
			if (idx > 1)
			{
				if (param == (int)DIVERSVIEW_SEQ.SORT)
				{
					GameObject objRoot = gameObject.transform.Find("../diverlist(Clone)").gameObject;
					
					GameObject objScrRoot = objRoot.transform.Find("scroll_offset/scroll").gameObject;
					GameObject objBgRoot = objScrRoot.transform.Find("container").gameObject;

					selloutlist.Clear();
					for (int i=0; i<selloutlist_back.Count; ++i)
					{
						for (int j=0; j<diversID.Count; ++j)
						{
							if (diversID[j] == selloutlist_back[i])
							{
								selloutlist.Add(j);
								break;
							}
						}
					}

					releaseDiverList();

					ScrollViewController moveArea;
					moveArea = objScrRoot.GetComponent<ScrollViewController>();
					moveArea.firstSetNum = 20;
					diverListCount = 0;
					moveArea.CreateListStart( objBgRoot, diversID.Count, callbackCreateDiverList, listPos);

					SetSelectNumAll();

					Seq = (int)DIVERSVIEW_SEQ.VIEW;

					MenuUtil.LabelText(objRoot.transform.Find("btn_sort").gameObject, "sort_mat/sort_item", MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType));

					scrollView.ResetPosition();

					GameObject objInfoRoot = objRoot.transform.FindChild("title/info_none").gameObject;
					objInfoRoot.SetActive(0 < diversID.Count ? false : true);
				}
			}
		}

		Menu.MenuSubRoot.ClosePopup();
		Seq = (int)DIVERSVIEW_SEQ.VIEW;
		SubSeq = 1;
	}


	/// <summary>
	/// Pauses for Count + 1 frames (see the WAITE case), then resumes nextSeq with SubSeq
	/// unchanged.
	/// </summary>
	private void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)DIVERSVIEW_SEQ.WAITE;
	}

	/// <summary>
	/// "back_to_party" switches menus and parks Seq at END. "sort" opens the popup but leaves Seq
	/// at VIEW. "sellout_popup" resets SubSeq, so stage 0 builds the popup on the next frame.
	/// </summary>
	private void ChangeScreen(string tag)
	{
		if (Seq == (int)DIVERSVIEW_SEQ.REMOVE) return;
		
		if (tag == "veiw")
		{
			Menu.MenuSubRoot.ChangeMenu((int)MENU_TASK_INDEX.MTI_DIVER_VIEW, false, 20, null);
			SubSeq = 0;
			Seq = (int)DIVERSVIEW_SEQ.VIEW;
		}
		else if (tag == "back_to_party")
		{
			Menu.MenuSubRoot.ChangeMenu((int)MENU_TASK_INDEX.MTI_DIVER_LIST, false, 20, null);

			SubSeq = 0;
			Seq = (int)DIVERSVIEW_SEQ.END;
		}
		else if (tag == "sort")
		{
			Menu.MenuSubRoot.OpenPopup((int)MenuPopupDynamic.POP_DYNAMIC_TYPE.DISPPLAY_DIVER_SORT_POPUP, null, false);
			InitSort();
		}
		else if (tag == "sellout_popup")
		{
			SubSeq = 0;
			Seq = (int)DIVERSVIEW_SEQ.SELLOUT_POPUP;
		}
	}

	/// <summary>
	/// "sort" and "sellout_popup" always count as active; "view" and "back_to_party" ask the menu
	/// whether that menu task is current.
	/// </summary>
	private bool isScreen(string tag)
	{
		int menu_index = 0;
		
		if (tag == "view")
		{
			menu_index = (int)MENU_TASK_INDEX.MTI_DIVER_VIEW;
		}
		else if (tag == "back_to_party")
		{
			menu_index = (int)MENU_TASK_INDEX.MTI_DIVER_LIST;
		}
		else if (tag == "sort")
		{
			return true;//早期復帰
		}
		else if (tag == "sellout_popup")
		{
			return true;//早期復帰
		}
		return Menu.MenuSubRoot.IsMenuTask(menu_index);
	}

//***********************************************************************************
// 売却リスト
//***********************************************************************************
	private bool checkSelloutList(int index)
	{
		// Linear search for a list position among the picks.
		for (int i=0; i<selloutlist.Count; ++i)
		{
			if (index == selloutlist[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A pick beyond SELLMAX is ignored without feedback. The badge shows the new count, which is
	/// the pick's place in order because picks are only appended.
	/// </summary>
	private void registSelloutList(int index)
	{
		if (selloutlist.Count < SELLMAX)
		{
			selloutlist.Add(index);

			MenuUtil.Active(divers[index], "badge_select_root", true);
			MenuUtil.Active(divers[index], "faceicon_notuse", true);
			MenuUtil.LabelText(divers[index], "badge_select_root/pos/value", string.Format("{0}", selloutlist.Count));
		}
	}
	
	/// <summary>
	/// Removes a pick by list position. With b_bage_reset the remaining badges are renumbered, so
	/// removing pick 2 of 3 turns badge 3 into 2.
	/// </summary>
	private void releaseSelloutList(int index, bool b_bage_reset = true)
	{
		for (int i=0; i<selloutlist.Count; ++i)
		{
			if (index == selloutlist[i])
			{
				MenuUtil.Active(divers[index], "badge_select_root", false);
				MenuUtil.Active(divers[index], "faceicon_notuse", false);

				selloutlist.RemoveAt(i);
				if (b_bage_reset)
				{
					SetSelectNumAll();
				}
				return;
			}
		}
	}

	/// <summary>
	/// Same removal, but matched by save-data diver index through diversID. Returns whether a pick
	/// was removed, so callBackProfile knows to refresh the totals.
	/// </summary>
	private bool releaseSelloutListDiversID(int diver_id, bool b_bage_reset = true)
	{
		for (int i=0; i<selloutlist.Count; ++i)
		{
			if (diver_id == diversID[selloutlist[i]])
			{
				MenuUtil.Active(divers[selloutlist[i]], "badge_select_root", false);
				MenuUtil.Active(divers[selloutlist[i]], "faceicon_notuse", false);
				
				selloutlist.RemoveAt(i);
				if (b_bage_reset)
				{
					SetSelectNumAll();
				}
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Hides the badges of created icons and clears the picks; the caller refreshes the totals.
	/// </summary>
	private void resetSelloutList()
	{
		for (int i=0; i<selloutlist.Count; ++i)
		{
			int diverIndex = selloutlist[i];

			// As in SetSelectNumAll, positions beyond the created icons have no cell yet.
			if (diverIndex < divers.Count)
			{
				MenuUtil.Active(divers[diverIndex], "badge_select_root", false);
				MenuUtil.Active(divers[diverIndex], "faceicon_notuse", false);
			}
		}

		selloutlist.Clear();
	}

	/// <summary>
	/// True for divers that are in a party, cannot be sold, or are the leader. These are the divers
	/// that selectCallback never adds to a sale.
	/// </summary>
	public bool isSetBlack(int diveridx)
	{
		// 出撃中はブラック
		if (MenuUtil.CheckPartyAll(diveridx))
		{
			return true;
		}

		// 売却不可はブラック
		if (!IsSell(diveridx))
		{
			return true;
		}

		// リーダーはブラック
		if (MenuUtil.IsLeaderDiver(diveridx))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Relabels each pick with its order, i + 1, on icons that exist. Icons created later get their
	/// badge from SetSelectNum.
	/// </summary>
	private void SetSelectNumAll()
	{
		for (int i=0; i<selloutlist.Count; ++i)
		{
			int diverIndex = selloutlist[i];

			if (diverIndex < divers.Count)
			{
				MenuUtil.Active(divers[diverIndex], "badge_select_root", true);
				MenuUtil.Active(divers[diverIndex], "faceicon_notuse", true);

				MenuUtil.LabelText(divers[diverIndex], "badge_select_root/pos/value", string.Format("{0}", i+1));
			}
		}
	}
	 
	/// <summary>
	/// Called while an icon is built: if its list position is already picked, shows the badge with
	/// its order number.
	/// </summary>
	private void SetSelectNum(GameObject obj, int index)
	{
		for (int i=0; i<selloutlist.Count; ++i)
		{
			int diverIndex = selloutlist[i];

			if (diverIndex == index)
			{
				MenuUtil.Active(obj, "badge_select_root", true);
				MenuUtil.Active(obj, "faceicon_notuse", true);
				
				MenuUtil.LabelText(obj, "badge_select_root/pos/value", string.Format("{0}", i+1));
			}
		}
	}
}
