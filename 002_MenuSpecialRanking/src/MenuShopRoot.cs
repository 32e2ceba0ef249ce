/*
 * Runs a shop screen as a frame-driven state machine: Update dispatches on Seq, and each handler
 * steps through its own SubSeq. Init steps build UI and raise SubSeq, idle steps wait for
 * selectCallback to raise it, and close steps play a hide animation and park in a timed wait. The
 * flow is: fetch the shop list, build one row per shown entry, confirm popup, purchase on the
 * server or in local save data, then a result popup. Failures set ErrorID and open an error popup
 * whose chosen action decides where to return. ChangeScreen alone switches Seq and resets SubSeq.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuShopRoot : MonoBehaviour {

	/// <summary>
	/// Current state, holding SHOP_SEQ values; Update switches on the raw numbers, so a new state
	/// needs both an enum value and a case there.
	/// </summary>
	private int Seq;
	/// <summary>
	/// State to resume after a WAITE countdown; only SetWait writes it.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Step within the current Seq; ChangeScreen resets it to 0 (or 1 for back_to_shop_select),
	/// while Init steps and button callbacks raise it.
	/// </summary>
	private int SubSeq;
	/// <summary>
	/// Row layout used by createItem: x of every row, y of the first row, and the y step between
	/// rows.
	/// </summary>
	private float grid_sx = 0;
	private float grid_sy = 220;
	private float grid_dy = -130;
	/// <summary>
	/// Frames left in a WAITE state, counted down by Update.
	/// </summary>
	private int WaitCount;

	/// <summary>
	/// Row prefabs loaded in Awake: 00 for the first row only, 01 for every other row.
	/// </summary>
	private GameObject itemObject00;
	private GameObject itemObject01;
	/// <summary>
	/// The popup on screen now (buy confirm, result or error); each state destroys and nulls it
	/// when it closes.
	/// </summary>
	private GameObject popupObject;

	private class ItemInfo {
		public int id;
		public int price;
		public int itemID;
		public int itemNum;
		public int immediately;
		public string  category;
		public string itemName;
		public string iconName;
		public Color iconColor;
		public string iconFrameName;
		public string iconBGName;
	}

	/// <summary>
	/// shopDataList is built from server data; items holds what createItem returned for each row,
	/// which are the same ItemInfo objects, and a row's button param minus 2 indexes into it.
	/// </summary>
	private List<ItemInfo> shopDataList = new List<ItemInfo>();
	private List<ItemInfo> items = new List<ItemInfo>();
	private List<int> itemsID = new List<int>();

	public enum SHOP_SEQ {
		REMOVE = -2,			// 破棄
		WAITE = -1,				// 待ち用
		SERVER_CHECK = 0,		// サーバーの最新情報に更新
		SELECT,					// セレクト
		BUYPOPUP = 10000,		// 購入確認ポップアップ
		BUY = 10010,			// 購入
		ERROR = 10020,			// エラーポップアにゃー
		DC_SELECT = 10030,		// PIECE購入画面に移動
		END = 99999,			// 画面をすとっぷしてメニューに戻る
	}

	public enum ERROR_ID {
		NONE = 0,					// なんでもない
		NO_DCPOINT = 1,				// DC不足
		DIVERFRAME_MAX = 2,			// 連れていける最大数
		NETWORK_ERROR = 3,			// 通信エラー
		NO_AP_RECOVERY = 4,			// APが満タンのためAP回復を購入できない
		BUY_LIMIT_OVER = 5,			// 購入数制限
	}

	/// <summary>
	/// Index into items of the entry being bought; selectCallback sets it before "buy_popup" and
	/// every buy step reads it.
	/// </summary>
	int itemIndex = 0;
	/// <summary>
	/// Set by the confirm popup: true only when yes (param 10001) was pressed.
	/// </summary>
	bool bBuy = false;
	/// <summary>
	/// Chooses the error popup layout and actions; it stays set until the error popup closes, and
	/// InitShopSelect also reads it.
	/// </summary>
	int ErrorID = (int)ERROR_ID.NONE;
	/// <summary>
	/// Set by the error popup: false for param 10020, true for 10021.
	/// </summary>
	bool bOk = false;
	/// <summary>
	/// Error popup outcomes, assigned per ErrorID in InitErrorPopup and run only after the popup
	/// has closed: actionButton1 when bOk, else actionButton0.
	/// </summary>
	System.Action actionButton0;
	System.Action actionButton1;

	//----------------------------------
	//主処理
	//----------------------------------
	void Awake(){
		// The sequencer starts at SERVER_CHECK step 0, so the first Update requests the shop list.
		itemObject00 = Resources.Load("shop_list_01") as GameObject;
		itemObject01 = Resources.Load("shop_list_02") as GameObject;
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
		items.Clear();
		itemsID.Clear();

		itemIndex++;
	}
	void Start(){
		SoundManager.Instance.PlayBGM(2, 30);
	}
	void Update(){
		// There is no case for END or REMOVE, so after "back_to_map" nothing more runs here.
		switch(Seq){
		// Timed wait from SetWait: with a count of 20 the pre-decrement first drops below 0 on the
		// 21st frame, then the saved state resumes with the SubSeq set before the wait.
		case -1:
			if(--WaitCount < 0){
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case 0:
			UpdateServerCheck();
			break;
		case 1:
			UpdateShopSelect();
			break;
		case 10000:
			UpdateBuyPopup();
			break;
		case 10010:
			UpdateBuy();
			break;
		case 10020:
			UpdateErrorPopup();
			break;
		case 10030:
			UpdateDCSelect();
			break;
		}
	}

	private void UpdateServerCheck(){
		switch( SubSeq ){
		case 0: InitServerCheck(); break;
		case 1: WaitServerCheck();  break;
		}
	}

	/// <summary>
	/// Old list data is cleared before the request; WaitServerCheck then polls the client each
	/// frame.
	/// </summary>
	private void InitServerCheck(){
		releaseShopItemList();
		ServerClient.Instance.Request(ServerClient.SEQ.SHOP_ITEM_LIST);
		SubSeq++;
	}
	private void WaitServerCheck(){
		// On a network error the list still opens with ErrorID set, so InitShopSelect builds the
		// rows and then shows the error popup. bShopDCMode sends the user straight to the DC shop
		// once and is cleared so the next entry opens the list.
		if(ServerClient.Instance.IsBusy() == false){
			if(ServerClient.Instance.IsError()){
				ErrorID = (int)ERROR_ID.NETWORK_ERROR;
				ChangeScreen("shop_select");
			}else{
				if( Menu.Instance.bShopDCMode )
				{
					ChangeScreen("go_to_dcshop");
					Menu.Instance.bShopDCMode = false;
				}
				else
				{
					ChangeScreen("shop_select");
				}
			}
		}
	}

	private void InitShopSelect(){
		// Returns until menu 39 (the one ChangeScreen("shop_select") opens) is the current task,
		// so this step is retried every frame through the menu transition.
		if(isScreen("shop_select") == false ){
			return;
		}
		GameObject obj = base.gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject parent = obj.transform.Find("scroll_offset/scroll/Table").gameObject;
		ButtonObject button = obj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( button != null )
		{
			// Back sends param 1 and inventory sends 501; selectCallback checks both before
			// treating a param as a row index.
			button.callBackParam = 1;
			button.callBack = selectCallback;
			button.enableBack();
		}
		ButtonObject button2 = obj.transform.Find("btn_inventory").GetComponent<ButtonObject>();
		if( button2 != null )
		{
			button2.callBackParam = 501;
			button2.callBack = selectCallback;
		}
		releaseShopItemList();
		createShopItemList();
		// Offset 2 makes row i send param i + 2; selectCallback subtracts 2 to reach items.
		setBaseItemList(parent.GetComponent<UITable>(), 2);
		updateDcPointDisp();
		SubSeq++;
		// SubSeq is raised first; ChangeScreen("error") then resets it to 0 for the error state.
		if(ErrorID == (int)ERROR_ID.NETWORK_ERROR){
			ChangeScreen("error");
		}
	}

	private void releaseShopItemList(){
		shopDataList.Clear();
		items.Clear();
	}

	/// <summary>
	/// The fixed first entry has id 0 and price 0: selectCallback opens the DC shop for id 0, and
	/// createItem shows no price for it.
	/// </summary>
	private void createShopItemList() {
		// メニュー定義していないアイテムは下に追加
		int id = 0;
		{
			ItemInfo info = new ItemInfo();
			info.id = id;
			info.price = 0;
			info.itemID = -1;
			info.itemNum = 0;
			info.category = "gem";
			info.itemName = "梦碎片";

			info.iconName = SaveData.GetIconSpriteName(1);
			info.iconFrameName = SaveData.GetIconFrameSpriteName(1);
			info.iconBGName = SaveData.GetIconBGSpriteName(1);
			info.iconColor = SaveData.GetIconSpriteColor(1);

			shopDataList.Add(info);
			id++;
		}
		// A record is skipped when item_id is 1001 with an immediately flag above 0, or when
		// shop_display_flag is 0 or less. info.id takes the server record id, and the buy steps
		// pick their request and result by it.
		foreach(ServerClientDB.ShopItemInfo shopItemInfo in SingletonMonoBehaviour<ServerClientDB>.Instance.ShopItemLists){
			if(shopItemInfo.item_id == 1001 
			   && shopItemInfo.item_immediately_flag > 0
			   ){
				continue;
			}
			if(shopItemInfo.shop_display_flag > 0){
				ItemInfo info = new ItemInfo();
				info.id = shopItemInfo.id;
				info.price = shopItemInfo.item_price;
				info.itemID = shopItemInfo.item_id;
				info.immediately = shopItemInfo.item_immediately_flag;
				
				info.iconColor = SaveData.GetIconSpriteColor(shopItemInfo.item_icon);
				
				// When the table gives null for the item, the entry is still added but with no
				// name, category or icon, so createItem hides its icon.
				ServerClientDB.ItemInfo itemInfo = SingletonMonoBehaviour<ServerClientDB>.Instance.ItemInfoTable[shopItemInfo.item_id];
				if(itemInfo != null){
					info.itemName = shopItemInfo.item_name_display;
					switch(shopItemInfo.item_id){
					case 1001:	//combat_ap_repair
					case 1005:	//continue_drop
						// The immediately flag picks the look: 0 gives the record's icon and
						// item_amount as count; otherwise category "ap" with fixed icon index 7
						// and item_effect as count.
						if(info.immediately == 0){
							info.category = "item";
							info.iconName = SaveData.GetIconSpriteName(shopItemInfo.item_icon);
							info.iconFrameName = SaveData.GetIconFrameSpriteName(shopItemInfo.item_icon);
							info.iconBGName = SaveData.GetIconBGSpriteName(shopItemInfo.item_icon);
							info.itemNum = shopItemInfo.item_amount;
						}else{
							info.category = "ap";
							info.iconName = SaveData.GetIconSpriteName(7);
							info.iconFrameName = SaveData.GetIconFrameSpriteName(7);
							info.iconBGName = SaveData.GetIconBGSpriteName(7);
							info.itemNum = itemInfo.item_effect;
						}
						break;
					// Known ids 1002, 1003, 1004, 1006 and 1007 take their count from item_effect;
					// 1002 uses the record's icon, the others fixed icon indexes. Unknown ids use
					// the record's icon and item_amount.
					case 1002:	//combat_drop
						info.category = "item";
						info.iconName = SaveData.GetIconSpriteName(shopItemInfo.item_icon);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(shopItemInfo.item_icon);
						info.iconBGName = SaveData.GetIconBGSpriteName(shopItemInfo.item_icon);
						info.itemNum = itemInfo.item_effect;
						break;
					case 1003:	//diver_frame_add
						info.category = "diver_frame";
						info.iconName = SaveData.GetIconSpriteName(8);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(8);
						info.iconBGName = SaveData.GetIconBGSpriteName(8);
						info.itemNum = itemInfo.item_effect;
						break;
					case 1004:	//combat_ap_drop
						info.category = "item";
						info.iconName = SaveData.GetIconSpriteName(9);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(9);
						info.iconBGName = SaveData.GetIconBGSpriteName(9);
						info.itemNum = itemInfo.item_effect;
						break;
					case 1006:	//extra_ap_drop
						info.category = "item";
						info.iconName = SaveData.GetIconSpriteName(10);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(10);
						info.iconBGName = SaveData.GetIconBGSpriteName(10);
						info.itemNum = itemInfo.item_effect;
						break;
					case 1007:	//extra_ap_all_drop
						info.category = "item";
						info.iconName = SaveData.GetIconSpriteName(11);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(11);
						info.iconBGName = SaveData.GetIconBGSpriteName(11);
						info.itemNum = itemInfo.item_effect;
						break;
					default:
						info.category = "item";
						info.iconName = SaveData.GetIconSpriteName(shopItemInfo.item_icon);
						info.iconFrameName = SaveData.GetIconFrameSpriteName(shopItemInfo.item_icon);
						info.iconBGName = SaveData.GetIconBGSpriteName(shopItemInfo.item_icon);
						info.iconColor = SaveData.GetIconSpriteColor(shopItemInfo.item_icon);
						info.itemNum = shopItemInfo.item_amount;
						break;
					}
				}
				shopDataList.Add(info);
				id++;
			}
		}
	}
	
	/// <summary>
	/// Adds one row per shopDataList entry in order, so items ends with the same count and order.
	/// repositionNow asks the NGUI table to lay its children out again.
	/// </summary>
	private void setBaseItemList(UITable parent, int offsetIndex) {
		int count = 0;
		foreach(ItemInfo info in shopDataList) {
			ItemInfo item = createItem(parent.gameObject, info, count, offsetIndex);
			items.Add(item);
			count++;
		}
		parent.repositionNow = true;
	}
	
	/// <summary>
	/// The new ItemInfo is replaced by the reference in data, so the returned object is the
	/// shopDataList entry itself.
	/// </summary>
	private ItemInfo createItem(GameObject parent, ItemInfo data, int index, int offset) {
		ItemInfo info = new ItemInfo();
		info = data;
		
		GameObject obj;
		// Only row 0 uses prefab 00, and only it can show the sale badge.
		if(index == 0){
			obj = NGUITools.AddChild(parent, itemObject00);
		}else{
			obj = NGUITools.AddChild(parent, itemObject01);
		}
		{
			ButtonObject button = obj.GetComponent<ButtonObject>();
			if( button != null )
			{
				button.callBackParam = offset + index;
				button.callBack = selectCallback;
			}
		}
		
		// Example: row 0 sits at y 220, row 1 at 90, row 2 at -40.
		obj.transform.localPosition = new Vector3(grid_sx, (grid_dy * index) + grid_sy, 0);
		
		MenuUtil.LabelText(obj, "name_item_txt", info.itemName,false); //名前
		
		if(info.iconName != null) {
			MenuUtil.Active(obj, "item_icon", true);
			MenuUtil.SetItemIcon(obj, "item_icon",info.iconName,info.iconFrameName,info.iconBGName,info.iconColor,-1,-1);
		} else {
			MenuUtil.Active(obj, "item_icon", false);
		}
		
		// A price of 0 or less leaves the prefab's price label as it is.
		if(info.price > 0) {
			MenuUtil.LabelText(obj, "price/price_value", info.price.ToString() ,false);
		}
		
		if(index > 0) {
			MenuUtil.Active(obj, "sale", false);
		} else {
			// The sale badge follows isSale after CheckAvailableSaleProduct runs.
			SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct();
			MenuUtil.Active(obj, "sale", SCAPI_CurrencyHistoryCheck.isSale);
		}
		
		info.id = data.id;
		
		return info;
	}

	/// <summary>
	/// Shows BuyPoint + GiftPoint, the same total isBuyDcPoint checks.
	/// </summary>
	private void updateDcPointDisp() {
		GameObject obj = base.gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;	// ハンドルから
		if( obj != null )
		{
			int dcPointAll = SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;
			MenuUtil.LabelText(obj, "dc_value_top/txt/dc_value", dcPointAll.ToString(), false);
		}
	}
	
	/// <summary>
	/// Step 1 idles; taps leave this state through ChangeScreen.
	/// </summary>
	private void UpdateShopSelect(){
		switch( SubSeq ){
		case 0: InitShopSelect(); break;
		case 1: break;
		}
	}

	/// <summary>
	/// Entry id 2 gets its own popup; both popups send 10000 for no and 10001 for yes. MenuTabLock
	/// stays on until the flow returns to the list.
	/// </summary>
	private void InitBuyPopup(){
		ItemInfo info = items[itemIndex];

		if( info.id == 2)
		{
			// ダイバー枠追加はちょっと特別
			popupObject = createDiverExtendBuyPopup(info, 10000);
		}
		else
		{
			popupObject = createItemBuyPopup(info, 10000);
		}
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
		Menu.Instance.MenuTabLock = true;
	}

	private GameObject createDiverExtendBuyPopup(ItemInfo info, int offsetIndex) {
		GameObject obj = base.gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;	// ハンドルから
		GameObject prefab = Resources.Load("shop_popup_08") as GameObject;
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		// Formatted with the price and 5; the preview shows the current CardMax and CardMax + 5,
		// read now rather than at purchase.
		string str = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_extend_diver_by_drop_txt"),info.price,5);
		MenuUtil.LabelText(popup,"pos/explain/txt_01",str,false);
		// ここは確定時ではないので、表示だけ現在の数値を使用
		int currentMax = SaveData.Data.CardMax;
		MenuUtil.LabelText(popup,"pos/explain/txt_03_value",currentMax.ToString(),false);
		MenuUtil.LabelText(popup,"pos/explain/txt_04_value",(currentMax + 5).ToString(),false);
		
		ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if( button != null )
		{
			button.callBackParam = offsetIndex + 0;
			button.callBack = selectCallback;
			button.enableBack();
		}
		
		button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if( button != null )
		{
			button.callBackParam = offsetIndex + 1;
			button.callBack = selectCallback;
		}
		return popup;
	}

	private GameObject createItemBuyPopup(ItemInfo info,int offsetIndex) {
		GameObject obj = base.gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;	// ハンドルから
		GameObject prefab = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		
		string itemName = info.itemName;

		MenuUtil.LabelText(popup, "pos/title_txt", itemName + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_title"), false);

		// Immediately flag 0 uses sr_buy_num_txt, otherwise sr_buy_txt; both get the price then
		// the name.
		if( info.immediately == 0)
		{
			string descrption = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_num_txt"),info.price,itemName);

			MenuUtil.LabelText(popup, "pos/txt", descrption,false);
		}else{
			string descrption = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_buy_txt"),info.price,itemName);

			MenuUtil.LabelText(popup, "pos/txt", descrption,false);
		}

		ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if( button != null )
		{
			button.callBackParam = offsetIndex + 0;
			button.callBack = selectCallback;
			button.enableBack();
		}

		button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if( button != null )
		{
			button.callBackParam = offsetIndex + 1;
			button.callBack = selectCallback;
		}
		return popup;
	}

	/// <summary>
	/// Runs after the confirm popup has closed. Yes with too few points opens the NO_DCPOINT error.
	/// No unlocks the tabs and resumes the list at step 1, so the rows are not rebuilt.
	/// </summary>
	private void BuyNextScene()
	{
		GameObject.Destroy(popupObject);
		popupObject = null;
		if(bBuy){
			ItemInfo info = items[itemIndex];
			if(isBuyDcPoint(info.price)){
				ChangeScreen("buy");
			}else{
				ErrorID = (int)ERROR_ID.NO_DCPOINT;
				ChangeScreen("error");
			}
		}else{
			Menu.Instance.MenuTabLock = false;
			ChangeScreen("back_to_shop_select");
		}
	}

	/// <summary>
	/// Example: BuyPoint 30 + GiftPoint 20 = 50 allows a price of 50 but not 51.
	/// </summary>
	private bool isBuyDcPoint(int price){
		int dcPoint = SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;
		if(dcPoint < price){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Step 1 waits for selectCallback (10000/10001) to raise SubSeq. Step 2 starts the hide
	/// animation and waits 21 frames, then returns at step 3.
	/// </summary>
	private void UpdateBuyPopup(){
		switch( SubSeq ){
		case 0: InitBuyPopup(); break;
		case 1: break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait((int)SHOP_SEQ.BUYPOPUP, 20);
			SubSeq++;
			break;
		case 3:
			BuyNextScene();
			break;
		}
	}

	/// <summary>
	/// Result popup text depends on the entry id: 1, 2, or a generic bought text. OK sends 10010,
	/// which selectCallback accepts only at SubSeq 3, the value this Init leaves.
	/// </summary>
	private void InitBuy(){
		ItemInfo info = items[itemIndex];
		GameObject obj = base.gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject prefab = Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject;
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);

		switch(info.id){
		case 1:
			MenuUtil.LabelText(popup,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_recovery_ap_title"),false);
			string str1 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_recovery_ap_txt"));
			MenuUtil.LabelText(popup,"pos/txt",str1,false);
			break;
		case 2:
			MenuUtil.LabelText(popup,"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_extend_diver_title"),false);
			// CardMax is read after the purchase step, so it shows the new value.
			string str2 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_extend_diver_txt"),SaveData.Data.CardMax);
			MenuUtil.LabelText(popup,"pos/txt",str2,false);
			break;
		default:
			string itemName = info.itemName;
			MenuUtil.LabelText(popup,"pos/title_txt",itemName + SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_buy_title"),false);
			string descrption = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_bought_txt"),itemName);
			MenuUtil.LabelText(popup,"pos/txt",descrption,false);
			break;
		}

		ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( button != null )
		{
			button.callBackParam = 10010;
			button.callBack = selectCallback;
			button.enableBack();
		}
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}
	
	/// <summary>
	/// Online, one request is chosen by entry id; the default case buys info.id and also refreshes
	/// the user item list. Offline, the price is taken from SaveData, the item is granted locally,
	/// and the data is saved.
	/// </summary>
	private void InitServerUpdate(){
		ItemInfo info = items[itemIndex];
		if(ServerClient.Instance.ConnectActive){
			switch(info.id){
			case 1:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_AP);
				break;
			case 2:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
				break;
			case 3:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_CONTINUE);
				break;
			case 5:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_SKILL_CHARGE);
				break;
			case 6:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_SKILL_CHARGE_ALL);
				break;
			default:
				ServerClient.Instance.Request(ServerClient.SEQ.SHOP_ITEM, info.id);
				ServerClient.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
				break;
			}
		}else{
			int dcPrice = info.price;

			// 有償分かれてないので今は無理矢理的にここで処理
			int giftPoint = SaveData.Data.GiftPoint;
			giftPoint -= dcPrice;
			if(giftPoint < 0)
			{
				SaveData.Data.BuyPoint += giftPoint;
				giftPoint = 0;
			}
			SaveData.Data.GiftPoint = giftPoint;

			switch(info.id)
			{
				// ダイバー枠追加
				case 2:
					// Entry id 2 raises CardMax by itemNum; every other id goes to AddItem keyed
					// by the entry id.
					SaveData.Data.CardMax += info.itemNum;
					break;
				default:
					SaveData.AddItem(info.id,info.itemNum);
					break;
			}

			SaveData.Save();
		}
		SubSeq++;
	}

	/// <summary>
	/// Polls until the client is idle. Online, RESULT is read from the response type matching the
	/// request InitServerUpdate sent, so both switches must list the same ids. Result 1 and any
	/// unlisted code continue to InitBuy; the listed negative codes set ErrorID and open the error
	/// popup.
	/// </summary>
	private void WaitServerUpdate(){
		if(ServerClient.Instance.IsBusy() == false){
			if(ServerClient.Instance.IsError()){
				ErrorID = (int)ERROR_ID.NETWORK_ERROR;
				ChangeScreen("error");
			}else if(ServerClient.Instance.ConnectActive){
				int result = 0;
				// Raised before the result check; ChangeScreen("error") resets it afterwards.
				SubSeq++;
				ItemInfo info = items[itemIndex];
				switch(info.id){
				case 1:
					result = SCAPI_ShopAP.Data.RESULT;
					break;
				case 2:
					result = SCAPI_ShopDiverWaku.Data.RESULT;
					break;
				case 3:
					result = SCAPI_ShopContinue.Data.RESULT;
					break;
				case 5:
					result = SCAPI_ShopSkillRecovery.Data.RESULT;
					break;
				case 6:
					result = SCAPI_ShopSkillRecoveryAll.Data.RESULT;
					break;
				default:
					result = SCAPI_ShopItem.Data.RESULT;
					break;
				}

				// The user item list request goes out whatever the result is.
				InitServerItemCheck();
				
				
				switch(result){
				case 1:
					break;
				case -5004:
					ErrorID = (int)ERROR_ID.DIVERFRAME_MAX;
					ChangeScreen("error");
					break;
				case -5003:
					ErrorID = (int)ERROR_ID.NO_AP_RECOVERY;
					ChangeScreen("error");
					break;
				case -5002:
					ErrorID = (int)ERROR_ID.NO_DCPOINT;
					ChangeScreen("error");
					break;
				case -5001:
					ErrorID = (int)ERROR_ID.BUY_LIMIT_OVER;
					ChangeScreen("error");
					break;
				}
			}else{
				SubSeq++;
			}
			// The point total is redrawn after every finished request, failed or not.
			updateDcPointDisp();
		}
	}

	/// <summary>
	/// Sends the request and checks the client once, in the same frame.
	/// </summary>
	private void InitServerItemCheck(){
		ServerClient.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
		WaitServerItemCheck();
	}

	private void WaitServerItemCheck(){
		if(ServerClient.Instance.IsBusy() == false){
			if(ServerClient.Instance.IsError()){
				ChangeScreen("error_popup");
			}
		}
	}
	/// <summary>
	/// Steps: 0 locks tabs and buys, 1 polls, 2 shows the result, 3 waits for OK, 4 hides and waits
	/// 21 frames, 5 destroys the popup and resumes the list at step 1.
	/// </summary>
	private void UpdateBuy(){
		switch( SubSeq ){
		case 0:
			Menu.Instance.MenuTabLock = true;
			InitServerUpdate(); break;
		case 1: WaitServerUpdate(); break;
		case 2: InitBuy(); break;
		case 3: break;
		case 4:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait((int)SHOP_SEQ.BUY, 20);
			SubSeq++;
			break;
		case 5:
			GameObject.Destroy(popupObject);
			popupObject = null;
			Menu.Instance.MenuTabLock = false;
			ChangeScreen("back_to_shop_select");
			break;
		}
	}

	/// <summary>
	/// NO_DCPOINT gets a two-button popup; DIVERFRAME_MAX, NETWORK_ERROR, NO_AP_RECOVERY and
	/// BUY_LIMIT_OVER get a one-button popup.
	/// </summary>
	private void InitErrorPopup(){
		GameObject obj = base.gameObject.transform.Find("../menu_shop_select(Clone)").gameObject;
		GameObject prefab = null;
		switch(ErrorID){
		case (int)ERROR_ID.NO_DCPOINT:
			prefab = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
			break;
		case (int)ERROR_ID.DIVERFRAME_MAX:
		case (int)ERROR_ID.NETWORK_ERROR:
		case (int)ERROR_ID.NO_AP_RECOVERY:
		case (int)ERROR_ID.BUY_LIMIT_OVER:
			prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
			break;
		}
		GameObject popup = NGUITools.AddChild(obj, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);

		switch(ErrorID){
		case (int)ERROR_ID.NO_DCPOINT:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_short_drop_title"),false);
			string str = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_short_drop_txt"));
			MenuUtil.LabelText(popup, "pos/txt", str, false);
			
			// These closures run later, from UpdateErrorPopup step 3. Only NO_DCPOINT's yes leads
			// to the DC shop; every other choice returns to the list.
			actionButton0 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate {
				ChangeScreen("go_to_dcshop");
			};
			break;
		case (int)ERROR_ID.NETWORK_ERROR:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_short_drop_title"),false);
			string str2 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_short_drop_txt"));
			MenuUtil.LabelText(popup, "pos/txt", str2, false);
			
			actionButton0 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			break;
		case (int)ERROR_ID.DIVERFRAME_MAX:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_diver_count_over_title"),false);
			string str3 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_diver_count_over_txt"));
			MenuUtil.LabelText(popup, "pos/txt", str3, false);
			
			actionButton0 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			break;
		case (int)ERROR_ID.NO_AP_RECOVERY:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_ap_full_title"),false);
			string str4 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_ap_full_txt"));
			MenuUtil.LabelText(popup, "pos/txt", str4, false);
			
			actionButton0 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			break;
		case (int)ERROR_ID.BUY_LIMIT_OVER:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_buy_limit_title"),false);
			string str5 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_buy_limit_txt"));
			MenuUtil.LabelText(popup, "pos/txt", str5, false);
			
			actionButton0 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			actionButton1 = delegate {
				ChangeScreen("back_to_shop_select");
			};
			break;
		}
		
		// No sends 10020 (bOk false); yes and the single OK send 10021 (bOk true). selectCallback
		// accepts both only at SubSeq 1.
		switch(ErrorID){
		case (int)ERROR_ID.NO_DCPOINT:
			ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if( button != null )
			{
				button.callBackParam = 10020;
				button.callBack = selectCallback;
			}
			button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if( button != null )
			{
				button.callBackParam = 10021;
				button.callBack = selectCallback;
				MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_error_go_to_shop_btn"),false);
			}
			break;
		case (int)ERROR_ID.DIVERFRAME_MAX:
		case (int)ERROR_ID.NETWORK_ERROR:
		case (int)ERROR_ID.NO_AP_RECOVERY:
		case (int)ERROR_ID.BUY_LIMIT_OVER:
			button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( button != null )
			{
				button.callBackParam = 10021;
				button.callBack = selectCallback;
			}
			break;
		}
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}
	
	/// <summary>
	/// Step 3 runs after the hide wait, when Seq is ERROR again, so ChangeScreen inside the action
	/// is not dropped by WAITE. ErrorID is cleared first so a later list rebuild does not reopen
	/// the error popup.
	/// </summary>
	private void UpdateErrorPopup(){
		switch( SubSeq ){
		case 0:
			Menu.Instance.MenuTabLock = true;
			InitErrorPopup();
			break;
		case 1:	break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait((int)SHOP_SEQ.ERROR, 20);
			SubSeq++;
			break;
		case 3:
			Menu.Instance.MenuTabLock = false;
			GameObject.Destroy(popupObject);
			popupObject = null;
			ErrorID = (int)ERROR_ID.NONE;
			
			if(bOk){
				actionButton1();
			}else{
				actionButton0();
			}
			break;
		}
	}

	/// <summary>
	/// Waits until menu 40 is the current task, then hooks the DC shop root so it reports back with
	/// param 10030.
	/// </summary>
	private void InitDCSelect(){
		if(isScreen("dc_shop") == false ){
			return;
		}
		GameObject obj = base.gameObject.transform.Find("../menu_dc_shop_root(Clone)").gameObject;	// ハンドルから
		MenuDCShopRoot dcshopRoot = obj.GetComponent<MenuDCShopRoot>();
		if( dcshopRoot != null )
		{
			dcshopRoot.callBack = selectCallback;
			dcshopRoot.callBackParam = 10030;
		}
		SubSeq++;
	}

	private void UpdateDCSelect(){
		switch( SubSeq ){
		case 0: InitDCSelect(); break;
		// While the DC shop is open, tabs stay locked whenever it reports busy.
		case 1:
			GameObject obj = base.gameObject.transform.Find("../menu_dc_shop_root(Clone)").gameObject;	// ハンドルから
			MenuDCShopRoot dcshopRoot = obj.GetComponent<MenuDCShopRoot>();
			
			if(dcshopRoot){
				Menu.Instance.MenuTabLock = dcshopRoot.IsBusy() ? true : false;
			}
			break;
		// Reached when the DC shop calls back with 10030. "shop_select" reloads menu 39 and
		// rebuilds the rows, so the point total is redrawn.
		case 2:
			Menu.Instance.MenuTabLock = false;
			ChangeScreen("shop_select");
			break;
		}

	}

	/*
	 * 共通ボタン＆キー操作コールバック
	 */
	private void selectCallback(int idx, int param) {
		
		// シーケンス変更中は入力無視（一番最初に置く）
		//	ここによく、「シーケンス変更とかアニメ中は押させない」判定がくる
		if( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() )
		{
			return;
		}
		
		// もう他のシーケンスに行くとき
		if( Seq == (int)SHOP_SEQ.WAITE)
			return;
		
		// -2 is accepted and does nothing.
		if( param == -2 )
		{
		}
		else if( param >= 1 && param < 10000 )
		{
			// Back, inventory and row buttons act only in SELECT.
			if( Seq != (int)SHOP_SEQ.SELECT )
				return;
			if( param == 1 )
			{
				ChangeScreen("back_to_map");
				SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.CENCEL);
			}
			else if( param == 501 )
			{
				Menu.MenuSubRoot.prevTab = 38;

				ChangeScreen("go_to_inventory");
				SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.CENCEL);
			}
			else
			{
				// Example: param 2 gives items[0], the fixed id 0 entry, which opens the DC shop.
				// A 1001 entry with immediately 1 while AP is full, or a 1003 entry where
				// IsCardFrameMax(itemNum) holds, opens an error instead of the confirm popup.
				int buyIndex = param - 2;
				if(items[buyIndex].id == 0){	//ダイヤ
					ChangeScreen("go_to_dcshop");
				}else{
					switch(items[buyIndex].itemID){
					case 1001:	//AP回復アイテム
						if(items[buyIndex].immediately == 1 && IsApMax()){
							ErrorID = (int)ERROR_ID.NO_AP_RECOVERY;
							ChangeScreen("error");
						}else{
							itemIndex = buyIndex;
							ChangeScreen("buy_popup");
						}
						break;
					case 1003:	//diver_frame_add
						if(IsCardFrameMax(items[buyIndex].itemNum)){
							ErrorID = (int)ERROR_ID.DIVERFRAME_MAX;
							ChangeScreen("error");
						}else{
							itemIndex = buyIndex;
							ChangeScreen("buy_popup");
						}
						break;
					default:
						itemIndex = buyIndex;
						ChangeScreen("buy_popup");
						break;
					}
				}
				SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.DECIDE);
			}
		}
		else if( param >= 10000 && param < 10010 )
		{
			// 10001 means yes and any other value in range means no; the increment moves
			// UpdateBuyPopup from step 1 to step 2.
			bBuy = (param == 10001) ? true : false;
			if( bBuy )
				SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.DECIDE);
			else
				SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.CENCEL);
			SubSeq++;
		}
		else if( param >= 10010 && param < 10020 )
		{	//OKのみ
			if( param == 10010 && SubSeq == 3 ){
				SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.DECIDE);
				SubSeq++;
			}
		}
		else if( param >= 10020 && param < 10030 )
		{
			if( SubSeq != 1 )
				return;
			// 10020 gives false and every other value in range gives true.
			bOk = (param == 10020) ? false : true;
			SubSeq++;
			SoundManager.Instance.PlaySE("Result", (int)SELECT_SOUND.DECIDE);
		}
		else if( param >= 10030 && param < 99999 )
		{
			// Acts only while UpdateDCSelect idles at step 1.
			if( param == 10030 )
			{
				if( SubSeq == 1 )
				{
					SubSeq++;
				}
			}
		}


	}
	
	private void selectCallbackTap(int idx, int param) {
		if( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() )
		{
			return;
		}
	}
	
	/// <summary>
	/// Callers raise SubSeq right after this, so the state resumes at its next step. Until then
	/// ChangeScreen and selectCallback do nothing.
	/// </summary>
	private void SetWait(int nextSeq, int Count){
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SHOP_SEQ.WAITE;
	}
	
	//画面の切り替え
	private void ChangeScreen(string tag){
		// Transitions asked for during a timed wait are dropped, not queued.
		if(Seq == (int)SHOP_SEQ.WAITE){
			return;
		}
		// "shop_select" changes the menu and rebuilds from step 0, while "back_to_shop_select"
		// keeps the rows and resumes at idle step 1. "go_to_inventory" uses the DC_SELECT state
		// like "go_to_dcshop" but opens menu 44. Unknown tags change nothing.
		if(tag == "shop_select"){
			Menu.MenuSubRoot.ChangeMenu(39, false, 20);
			Seq = (int)SHOP_SEQ.SELECT;
			SubSeq = 0;
		}else if(tag == "buy_popup"){
			Seq = (int)SHOP_SEQ.BUYPOPUP;
			SubSeq = 0;
		}else if(tag == "buy"){
			Seq = (int)SHOP_SEQ.BUY;
			SubSeq = 0;
		}else if(tag == "error"){
			Seq = (int)SHOP_SEQ.ERROR;
			SubSeq = 0;
		}else if(tag == "back_to_shop_select"){
			Seq = (int)SHOP_SEQ.SELECT;
			SubSeq = 1;
		}else if(tag == "back_to_map"){
			Menu.Instance.MenuTabLock = false;
			Menu.MenuSubRoot.ChangeMenu(41,true,20);
			// Update has no case for END, so the state machine stops here.
			Seq = (int)SHOP_SEQ.END;
			SubSeq = 0;
		}else if(tag == "go_to_dcshop"){
			Menu.MenuSubRoot.ChangeMenu(40,false,20);
			Seq = (int)SHOP_SEQ.DC_SELECT;
			SubSeq = 0;
		}
		else if(tag == "go_to_inventory"){
			Menu.MenuSubRoot.ChangeMenu(44,false,20);
			Seq = (int)SHOP_SEQ.DC_SELECT;
			SubSeq = 0;
		}
	}

	//現在の画面の状態が指定したタグと一致するかどうかを返す
	private bool isScreen(string tag){
		// Tags other than the two listed compare against 0.
		int cmp = 0;
		if(tag == "shop_select"){
			cmp = 39;
		}else if(tag == "dc_shop"){
			cmp = 40;
		}
		return Menu.MenuSubRoot.IsMenuTask(cmp);
	}

	private bool IsApMax(){
		// True when ap is at or above apMax, including when ap exceeds it.
		if(SaveData.Data.ap >= SaveData.Data.apMax){
			return true;
		}
		return false;
	}
	private bool IsCardFrameMax(int num){
		return SaveData.IsCardFrameMax( num );
	}

}
