/*
 * Shows one gacha entry: its banner, the plays still allowed, a step-up gauge, and one to three
 * purchase buttons, each with a cost, a play count, an icon and an affordability state.
 * initWithInfo stores the gacha data, setButton picks the button group, and makeButtons fills each
 * button and builds listButtonsInfo in the same order as listButtons. Button 0 is the single play,
 * which may be paid with tickets; later buttons are multi-plays. The cost, balance and count
 * helpers branch on gacha_type: types 1 and 3 spend GachaPoint, type 5 spends only BuyPoint, and
 * the rest spend gift plus bought points, or tickets on button 0. A press hands the matching
 * ButtonInfo to GachaRoot.onGachaButton.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaItem : MonoBehaviour {

	enum Buttons {
		/// <summary>
		/// Each value equals the number of buttons in the group, so setButton can cast its argument
		/// straight to this enum. The alias is the child path of that group.
		/// </summary>
		[Alias("buttons/onebutton")]		One = 1,
		[Alias("buttons/twobuttons")]		Two = 2,
		[Alias("buttons/threebuttons")]		Three = 3,
	}

	/// <summary>
	/// gacha_type is cast to this enum to choose the button sprite. None's sprite is also used to
	/// grey out buttons the player cannot afford.
	/// </summary>
	enum Type {
		[Alias("btn_twotone_g")]		None = 0,
		[Alias("btn_twotone_b")]		Normal = 1,
		[Alias("btn_twotone_r")]		Rare = 2,
		[Alias("btn_twotone_p")]		NormalEvent = 3,
		[Alias("btn_twotone_e")]		RareEvent = 4,
		[Alias("btn_twotone_r")]		Beginner = 5,
		[Alias("btn_twotone_r")]		Ticket = 6,
	}

	public GachaRoot root;
	GachaRoot.GachaInfo gachaInfo;
	List<GameObject> listButtons;
	List<GachaRoot.ButtonInfo> listButtonsInfo;
	Type eType;
	private GameObject goFilstSale;
	
	void Awake() {
		// Depends on a scene object with exactly this instantiated-clone name. Without it, Find
		// returns null and Awake fails.
		root = GameObject.Find("menu_gacha_root(Clone)").GetComponent<GachaRoot>();
		goFilstSale = Resources.Load("gacha_firstsale") as GameObject;
		gachaInfo = new GachaRoot.GachaInfo();
		listButtons = new List<GameObject>();
		listButtonsInfo = new List<GachaRoot.ButtonInfo>();
		eType = Type.None;
		
		ButtonsObject buttonsObject;
		buttonsObject = transform.FindChild("buttons").gameObject.GetComponent<ButtonsObject>();
		buttonsObject.callBackParam = 0;
		buttonsObject.callBack = selectCallback;
	}

	[SerializeField]CompositeToggle toggleBeginner;
	[SerializeField]UILabel labelGachaDescription;
	[SerializeField]UILabel labelGachaOnePlay;
	[SerializeField]UIViewGachaStepupGauge viewGachaStepupGauge;

	public void initWithInfo(GachaRoot.GachaInfo info){
		gachaInfo = info;
		gameObject.name = info.data.id.ToString();
		if(!string.IsNullOrEmpty(gachaInfo.data.gacha_banner_url)){
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(gameObject, "banners/banner", info.data.gacha_banner_url, WebFileManager.TYPE.BANNER);
		}
		ButtonObject bannerButtonObject = gameObject.transform.FindChild("banners/banner").gameObject.GetComponent<ButtonObject>();
		bannerButtonObject.callBackParam = 0;
		bannerButtonObject.callBack = selectBanner;
		UpdateRemainingCount();

		if (gameObject.activeSelf) {
			// Shows one button when the gacha is ticket-only or its multi-play size is 1 or less,
			// otherwise two. This is skipped if UpdateRemainingCount has just deactivated the
			// item.
			setButton((0 < info.data.gacha_ticket_only_flag || 1 >= info.data.gacha_play_count_multiple) ? 1: 2);
			viewGachaStepupGauge.Setup((info.data.is_step_show == 1), info.data.step_current, info.data.step_max);
		}
	}

	/*
	 * チケットガチャの表示初期化処理
	 * =================================================
	 */
	void UpdateTicketGachaShow(){
		{
			SCAPI_GachaList._GACHA_DATA data = this.gachaInfo.data;
			// Hides the item when the payment method is 3 (the value getPointType reports for
			// ticket payment), the user holds no tickets and view type is 0.
			if((data.gacha_payment_method == 3) && (data.user_ticket_amount == 0) && (data.gacha_ticket_view_type == 0)){
				gameObject.SetActive(false);
			}
		}
	}

	[SerializeField]UILabel labelRemainingCount;
	[SerializeField]GameObject goRemainingCount;
	void UpdateRemainingCount(){
		SCAPI_GachaList._GACHA_DATA data = this.gachaInfo.data;
		goRemainingCount.SetActive(false);
		if(!root.isTutorial() && (data.gacha_play_limit_count > 0)){
			// Example: a limit of 30, with 5 single plays and 2 multi-plays of 10, gives 30 - 5 -
			// 20 = 5. The label is white at 6 or more, yellow at 4–5 and red at 1–3, and the item
			// hides at 0 or below. No count is shown in the tutorial or when the limit is 0.
			int rest = ((data.gacha_play_limit_count - data.gachaPlayCountOnce) - (data.gacha_play_count_multiple * data.gachaPlayCountMultiple));
			if(rest <= 0){
				gameObject.SetActive(false);
			}else{
				goRemainingCount.SetActive(true);
				labelRemainingCount.color = (rest >= 6)?Color.white:((rest >= 4)?Color.yellow:Color.red);
				labelRemainingCount.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","remaining_gacha_count"), rest);
			}
		}
	}

	public void setButton(int idx) {
		// Every button group is hidden first, so only the chosen one stays visible.
		for (int i = 0; i < transform.FindChild("buttons").childCount; i++) {
			transform.FindChild("buttons").GetChild(i).gameObject.SetActive(false);
		}
		listButtons.Clear();
		// idx must be 1, 2 or 3 to match a Buttons member.
		Buttons nNumButtons = (Buttons)idx;
		Transform tButtons = transform.FindChild(nNumButtons.GetAlias());
		tButtons.gameObject.SetActive(true);
		for (int i = 0; i < tButtons.childCount; i++) {
			listButtons.Add(tButtons.GetChild(i).gameObject);
		}
		makeButtons();
	}

	void makeButtons()
	{
		MessageData msr = SingletonMonoBehaviour<MessageData>.Instance;
		// eType is set here, so getGachaIcon gives the right icon only once makeButtons has run.
		eType = (Type)gachaInfo.data.gacha_type;
		listButtonsInfo.Clear();
		if (0 < listButtons.Count) {
			for (int i = 0; i < listButtons.Count; i++) {
				GameObject g = listButtons[i];
				if(i==0){
					// Ticket setup applies only to the single-play button, and it also writes the
					// description labels.
					checkGachaTicket();
				}
				MenuUtil.SpriteName(g, null, eType.GetAlias());
				MenuUtil.SpriteName(g, "Table/img/grm_img", getGachaIcon(i));
				UIButton uButton = g.GetComponent<UIButton>();
				uButton.normalSprite = null;
				
				if(eType == Type.Beginner){
					toggleBeginner.booleanValue = true;
					// For beginner gachas, the description shows the bought and gift balances in
					// that order.
					labelGachaDescription.text =string.Format( msr.Get("menu","gr_dc_display") , SaveData.Data.BuyPoint, SaveData.Data.GiftPoint);
				}
				checkSale(i);
				string key = (i == 0) ? "gr_btn_once" : "gr_btn_multi";
				MenuUtil.LabelText(g, "time_txt", string.Format( msr.Get("menu",key), getCount(i)));
				MenuUtil.LabelText(g, "Table/info_txt", string.Format( msr.Get("menu",getValueText(i)), getPrice(i)));
				// In the tutorial, the ButtonInfo carries GachaRoot's tutorial id instead of this
				// gacha's id.
				int masterID = (root.isTutorial())?root.getTutorialID():gachaInfo.data.id;
				// The entry is added at the same index as its button. selectCallback subtracts 1
				// from the reported index to find it, so buttons report 1-based indices.
				GachaRoot.ButtonInfo info = setButtonInfo(masterID, getPoint(i), getPrice(i), i, getPointType(i),
				                   SaveData.IsCardMax(true,getCount(i)),getCount(i),gachaInfo.data.gacha_type);
				// checkAccess can overwrite the labels written just above, so it must run after
				// them.
				checkAccess(i, g);
				listButtonsInfo.Add(info);
			}
		}
	}

	/*
	 * チケットガチャのセットアップ
	 * ========================================
	 */
	void checkGachaTicket(){
		// The ticket mark shows only when the gacha accepts tickets and it is either ticket-only
		// or the user holds at least one ticket. In every other case the mark is hidden.
		if(0<gachaInfo.data.gacha_ticket_usable){
			if((0 < gachaInfo.data.gacha_ticket_only_flag) || (0 < gachaInfo.data.user_ticket_amount)){
				MenuUtil.Active(listButtons[0],"ticket",true);
				listButtons[0].transform.FindChild("ticket/gacha_ticket/bg").GetComponent<UISprite>().color = SaveData.GetIconSpriteColor(gachaInfo.data.gacha_ticket_icon); 
				labelGachaDescription.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","gr_ticket_now"), gachaInfo.data.gacha_ticket_name, gachaInfo.data.user_ticket_amount);
				labelGachaOnePlay.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","gr_ticket_one"), gachaInfo.data.gacha_ticket_amount);
				return;
			}
		}
		MenuUtil.Active(listButtons[0],"ticket",false);
	}

	void checkAccess(int i, GameObject g) {
		//ガチャと交換所
		if((gachaInfo.data.gacha_type == 1)||(gachaInfo.data.gacha_type == 3)){
			bool bAccess = (getPoint(i) >= getPrice(i));
			if(0 < i){
				// Example: price_once 100 with 150 points gives getCount 1 and a cost of 100.
				// Points are enough, but the count is below 2, so the button is disabled and
				// relabelled as 10 plays costing 10 × 100 = 1000.
				if((getPoint(i) < getPrice(i)) || (2 > getCount(i))) {
					bAccess = false;
					int c = 10;
					MenuUtil.LabelText(g, "time_txt", string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","gr_btn_multi"), c));
					MenuUtil.LabelText(g, "Table/info_txt", string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu",getValueText(i)), (getPrice(i)*c)));
				}
			}
			if(!bAccess){
				MenuUtil.SpriteName(listButtons[i], null, Type.None.GetAlias());
				// Inside this branch bAccess is false, so the shadow is always switched on here.
				MenuUtil.Active(listButtons[i], "shadow", !bAccess?true:false);
			}
		}else{
			bool bAccess = (getPoint(i) >= getPrice(i));
			// For other types, greying is applied only to ticket-only gachas. The light effects
			// follow affordability for every button.
			if(!bAccess && (0 < gachaInfo.data.gacha_ticket_only_flag)){
				MenuUtil.SpriteName(listButtons[i], null, Type.None.GetAlias());
				MenuUtil.Active(listButtons[i], "shadow", true);
				MenuUtil.WidgetColor(listButtons[i], "ticket/gacha_ticket", Color.gray);
			}
			MenuUtil.Active(listButtons[i], "light", bAccess?true:false);
			MenuUtil.Active(listButtons[i], "light2", bAccess?true:false);
		}
	}

	void checkSale(int i)
	{
		// In the tutorial the first_sale marks keep whatever state they already have.
		if(root.isTutorial()){return;}
		if(i==0){
			if(0<gachaInfo.data.gacha_ticket_usable){
				// This test uses GachaRoot's ticket count, while getPoint and getPrice test
				// user_ticket_amount.
				if((0 < gachaInfo.data.gacha_ticket_only_flag) || (0 < root.getGachaTicketNum())){
					MenuUtil.Active(listButtons[i], "first_sale", false);
					return;
				}
			}
			// If neither condition holds, the first_sale mark keeps its current state.
			if (0 < gachaInfo.data.gachaPlayCountOnce) {
				MenuUtil.Active(listButtons[i], "first_sale", false);
			}else if((0 < gachaInfo.data.gacha_first_play_once_sale_flag) && gachaInfo.data.isFirstPlayOnce && (gachaInfo.data.gachaPlayCountOnce == 0)){
				MenuUtil.Active(listButtons[i], "first_sale", true);
			}
		}else{
			if (0 < gachaInfo.data.gachaPlayCountMultiple) {
				MenuUtil.Active(listButtons[i], "first_sale", false);
			}else if((0 < gachaInfo.data.gacha_first_play_multiple_sale_flag) && gachaInfo.data.isFirstPlayMultiple){
				MenuUtil.Active(listButtons[i], "first_sale", true);
			}
		}
	}

	int getPointType(int i) {
		if (0 < i) {
			return gachaInfo.data.gacha_payment_method;
		} else {
			int num = gachaInfo.data.gacha_payment_method;
			if(0<gachaInfo.data.gacha_ticket_usable){
				if((0 < gachaInfo.data.gacha_ticket_only_flag) || (0 < root.getGachaTicketNum())){
					// Button 0 is reported as payment type 3 whenever the ticket condition holds,
					// whatever the gacha's own payment method is.
					num = 3;
				}
			}
			return num;
		}
	}

	int getPoint(int i) {
		int num = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		if(0 == i){
			if(0<gachaInfo.data.gacha_ticket_usable){
				if((0 < gachaInfo.data.gacha_ticket_only_flag) || (0 < gachaInfo.data.user_ticket_amount)){
					num = gachaInfo.data.user_ticket_amount;
				}
			}
		}
		// Types 5, 1 and 3 return before num, so the ticket balance is used only for the remaining
		// types.
		if (5 == gachaInfo.data.gacha_type){ 
			return SaveData.Data.BuyPoint;
		}
		if((gachaInfo.data.gacha_type == 1) || (gachaInfo.data.gacha_type == 3)){ 
			return SaveData.Data.GachaPoint;
		}
		return num;
	}

	int getCount(int i) {
		if (i == 0) {
			return 1;
		}
		int count = gachaInfo.data.gacha_play_count_multiple;
		if((gachaInfo.data.gacha_type == 1) || (gachaInfo.data.gacha_type == 3)){ 
			// Caps the multi-play at what the player can afford. With price_once 300, 1000 points
			// and a multiple of 10, temp is 3, so the count is 3. With fewer points than one play,
			// temp becomes 1.
			int temp = getPoint(i)/gachaInfo.data.gacha_play_price_once;
			if(temp == 0){temp = 1;}
			if(temp < count){
				count = temp;
			}
		}
		return count;
	}

	int getPrice(int i) {
		int num = 0;
		// Single-play cost, in order of priority: the ticket amount when tickets apply, else the
		// first-play sale price outside the tutorial, else the normal price.
		if (i == 0) {
			num = gachaInfo.data.gacha_play_price_once;
			if(0<gachaInfo.data.gacha_ticket_usable){
				if((0 < gachaInfo.data.gacha_ticket_only_flag) || (0 < gachaInfo.data.user_ticket_amount)){
					num = gachaInfo.data.gacha_ticket_amount;
				}else{
					if(!root.isTutorial()){
						if ((0 < gachaInfo.data.gacha_first_play_once_sale_flag) && gachaInfo.data.isFirstPlayOnce) {
									num = gachaInfo.data.gacha_play_price_once_first_sale;
						}
					}
				}
			}else{
				if(!root.isTutorial()){
					if ((0 < gachaInfo.data.gacha_first_play_once_sale_flag) && gachaInfo.data.isFirstPlayOnce) {
						num = gachaInfo.data.gacha_play_price_once_first_sale;
					}
				}
			}
		}else{
			num = gachaInfo.data.gacha_play_price_multiple;
			if((gachaInfo.data.gacha_type == 1) || (gachaInfo.data.gacha_type == 3)){ 
				// For types 1 and 3 the cost scales with the capped count. With 3 plays at 300,
				// the cost is 900.
				num = getCount(i) * gachaInfo.data.gacha_play_price_once;
			}else{
				if(!root.isTutorial()){
					if ((0 < gachaInfo.data.gacha_first_play_multiple_sale_flag) && gachaInfo.data.isFirstPlayMultiple) {
						num = gachaInfo.data.gacha_play_price_multiple_first_sale;
					}
				}
			}
		}
		return num;
	}

	string getGachaIcon(int index) {
		string[] icon_id = new string[]{"img_gachapoint", "img_gem"};
		// The index is unused; the icon depends only on eType, with the point icon for normal
		// types and the gem icon otherwise.
		return ((eType == Type.Normal || eType == Type.NormalEvent) ? icon_id[0]: icon_id[1]);
	}

	public void selectCallback(int i, int param) {
		int type = i-1;
		root.onGachaButton(listButtonsInfo[type], type);
	}

	public void selectBanner(int i, int param) {
		if(string.IsNullOrEmpty(gachaInfo.data.gacha_banner_link_url)){return;}
	}
	
	GachaRoot.ButtonInfo setButtonInfo(int master_id, int point, int costMax,int callbackID, int usePointType, bool bCardMax, int gacha_count,int gacha_type){
		GachaRoot.ButtonInfo info = new GachaRoot.ButtonInfo();
		info.guid = callbackID;
		info.point = point;
		info.costMax = costMax;
		// Uses the same point ≥ cost test that checkAccess uses for the button's look.
		info.bAccess = point >= costMax?true:false;
		info.usePointType = usePointType;
		info.gacha_count = gacha_count;
		info.master_id = master_id;
		info.gacha_type = gacha_type;
		return info;
	}

	string getValueText(int idx){
		// Types 1 and 3 always use the point-cost text. Otherwise only button 0 under the ticket
		// condition switches to the ticket text.
		if((gachaInfo.data.gacha_type == 1) || (gachaInfo.data.gacha_type == 3)){ 
			return "gr_cost_point";
		}else {
			string key = "gr_cost_multi";
			if(idx == 0 && 0<gachaInfo.data.gacha_ticket_usable){
				if((0 < gachaInfo.data.gacha_ticket_only_flag) || (0 < root.getGachaTicketNum())){
					key = "gr_cost_ticket";
				}
			}
			return key;
		}
	}

	public GameObject bannerObject;
	public GameObject buttonsObject;

	/// <summary>
	/// The null checks let either field be left unassigned.
	/// </summary>
	public void hideItems() {
		if (null != bannerObject) {
			bannerObject.SetActive(false);
		}
		if (null != buttonsObject) {
			buttonsObject.SetActive(false);
		}
	}

	public void showItems() {
		if (null != bannerObject) {
			bannerObject.SetActive(true);
		}
		if (null != buttonsObject) {
			buttonsObject.SetActive(true);
		}
	}
}
