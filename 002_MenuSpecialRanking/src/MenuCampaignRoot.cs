/*
 * Runs the serial-code campaign screen as a state machine polled from Update. Seq selects the
 * stage and SubSeq the step within it, and step 0 usually runs an Init method that advances
 * SubSeq. The screen fetches the event list, builds one entry with a code input per event, sends
 * the typed code for the chosen event, and reports each outcome in a one-button popup that resumes
 * at a stored Seq/SubSeq. All buttons go through selectCallback, whose int param encodes the
 * action: SELECT means back, ERROR_POPUP means the popup's OK, and CAMPAIGN_ST plus an index means
 * that event's send button.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuCampaignRoot : MonoBehaviour {
	// シーケンス.
	public enum C_SEQ : int {
		ERROR_POPUP = -2,
		WAITE = -1,
		SC_CHECK = 0,
		SELECT = 1,
		CAMPAIGN_ST = 10,
		SEND_CODE =  10000,
		END = 99999,
	}

	/// <summary>
	/// Picks the title and text in InitErrorPopup. Success also goes through the error popup as
	/// SEND_OK.
	/// </summary>
	private enum ERROR_ID : int {
		NONE,
		NETWORK_ERROR,
		SEND_OK,
		NO_EVENT_CODE,
		CODE_EMPTY,
		NO_EVENT,
		REGISTED_EVENT,
	}

	public class EventInfo{
		public int master_id;			// 管理番号.
		public int limit_count;			// 登録可能数.
		public string	title;			// タイトル.
		public double end_at;			// イベント終了時間.
		public string	banner_url;		// バナーURL.
		public GameObject	obj;		// Prefab.
		public InputObject	input;		// 入力.
	};

	private int Seq;
	private int BackSeq;
	private int SubSeq;
	/// <summary>
	/// Entry i is placed at y = 160 - 320*i. grid_sx stays 0 because it is never assigned.
	/// </summary>
	private float grid_sx;
	private float grid_sy=160;
	private float grid_dy=-320;
	private int WaitCount;
	private GameObject	campainObj;
	private List<EventInfo>	eventList = new List<EventInfo>();
	private int selectEventIndex = 0;
	private int ErrorID = (int)ERROR_ID.NONE;
	private int ErrorPopupNextSeq = (int)C_SEQ.ERROR_POPUP;
	private int ErrorPopupNextSubSeq = 0;
	// 初期化.
	void Awake () {
		campainObj = Resources.Load("menu/menu_option/option_campaign_list") as GameObject;
		Seq        = 0;
		SubSeq     = 0;
		WaitCount  = 0;
		eventList.Clear();

	}

	void Start () {
		Seq = (int)C_SEQ.SC_CHECK;
		selectEventIndex = 0;
	}

	// 更新処理.
	void Update () {
		switch (Seq) {
		case (int)C_SEQ.WAITE:
			WaitCount--;
			// The wait ends when the count drops below 0, so SetWait(seq, 30) resumes on the 31st
			// Update.
			if(WaitCount < 0){
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)C_SEQ.ERROR_POPUP:
			UpdateErrorPopup();
			break;
		case (int)C_SEQ.SC_CHECK:
			UpdateSCCheck();
			break;
		case (int)C_SEQ.SELECT:
			UpdateCampaignSelect();
			break;
		case (int)C_SEQ.SEND_CODE:
			UpdateSendCode();
			break;
		}
	}

	void InitSCCheck()
	{
		GameObject parent = gameObject;
		// 戻るボタン.
		ButtonObject back_btn = parent.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (back_btn != null)
		{
			// A back press arrives at selectCallback as SELECT, which leaves to the option menu.
			back_btn.callBackParam = (int)C_SEQ.SELECT;
			back_btn.callBack = selectCallback;
			back_btn.enableBack();
		}
		eventList.Clear();
		// The reply is read by SubSeq 1 of UpdateSCCheck.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_LIST);
		SubSeq++;
	}

	void UpdateSCCheck(){
		switch(SubSeq){
		case 0:
			InitSCCheck();
			break;
		// A connection error opens the network error popup. While RESULT is anything other than 1,
		// this waits here with no way out but the back button.
		case 1:
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false ){
				if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == false
				  && SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == true) {
					if(SCAPI_EventList.Data.RESULT == 1) {
						foreach(SCAPI_EventList._SERIAL_CODE_EVENTS event_info in SCAPI_EventList.Data.SERIAL_CODE_EVENTS ){
							EventInfo tmp_evt  = new EventInfo();
							tmp_evt.master_id  = event_info.serial_master_id;
							tmp_evt.title      = event_info.event_title;
							tmp_evt.limit_count= event_info.regist_limit_count;
							tmp_evt.end_at     = event_info.end_at;
							tmp_evt.banner_url = event_info.banner_url;
							eventList.Add(tmp_evt);
						}
						// An empty list opens a popup that resumes at SELECT step 1. Update does
						// nothing in that step, and only the back button acts.
						if(eventList.Count == 0) {
							callErrorPopup((int)ERROR_ID.NO_EVENT, (int)C_SEQ.SELECT, 1);
						} else {
							// A non-empty list goes to SELECT step 0, which builds the entries.
							ChangeScreen("select");
						}
					}
				} else if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true ) {
					callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)C_SEQ.SELECT, 1);
				}
			}
			break;
		}
	}

	void InitCampaignSelect()
	{
		GameObject parent = gameObject;
		GameObject	scroll = parent.transform.Find("scroll_offset/scroll").gameObject;
		int idx = 0;
		foreach(EventInfo evt_info in eventList) {
			// The offset 10 equals CAMPAIGN_ST, so each send button's param is 10 + index, and
			// selectCallback subtracts CAMPAIGN_ST to get the index back.
			setEvent(scroll, evt_info, idx, 10);
			idx++;
		}
		GameObject notice_obj = NGUITools.AddChild(scroll, Resources.Load("menu/menu_option/option_campaign_notice") as GameObject);
		// The notice sits half a row below the last entry. With 3 events, the last entry is at
		// -480 and the notice is at 160 - 960 + 160 = -640.
		notice_obj.transform.localPosition = new Vector3(grid_sx, grid_sy + idx*grid_dy - grid_dy/2, 0f);
		MenuUtil.LabelText(notice_obj, "title", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_present_notice_title"), false);
		MenuUtil.LabelText(notice_obj, "GameObject/notice_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_present_notice"), false);
		// Waits 31 frames and then returns to this Seq at SubSeq 1. selectCallback ignores presses
		// while WAITE is active.
		SetWait(Seq, 30);
		SubSeq++;
	}

	void setEvent(GameObject parent, EventInfo info,int index,int offset){
		GameObject carent_obj = NGUITools.AddChild(parent, campainObj);
		ButtonObject key_btn = carent_obj.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if (key_btn != null)
		{
			key_btn.callBackParam = (index + offset);
			key_btn.callBack = selectCallback;
		}
		MenuUtil.LabelText(carent_obj, "title", info.title, false);
		MenuUtil.LabelText(carent_obj, "time_limit", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_span"), SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString((long)(info.end_at))) , false);
		MenuUtil.LabelText(carent_obj, "txt_02", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_present_max"),info.limit_count), false);

		// Only a null URL skips the banner download.
		if( info.banner_url != null){
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture( carent_obj, "banner", info.banner_url, WebFileManager.TYPE.BANNER );
		}
		carent_obj.transform.localPosition = new Vector3(grid_sx, grid_sy + index*grid_dy, 0f);
		{ //キー入力設定
			GameObject input_txt    = carent_obj.transform.Find("input/input_txt").gameObject;
			InputObject input_code  = input_txt.GetComponent<InputObject>();
			// The code input is limited to 10 characters.
			input_code.MaxText      = 10;
			input_code.keyboardType = TouchScreenKeyboardType.ASCIICapable;
			input_code.InputString  = string.Empty;
			input_code.callBack     = callbackInput;
			input_code.callBackParam= offset + index;
			UILabel labCode = input_txt.GetComponent<UILabel>();
			if (labCode != null) {
				labCode.text = input_code.InputString;
			}
			// Stored here so that InitSendCode can read the typed code and IsShowKeyboard can
			// check each entry's keyboard.
			info.input = input_code;

		}
		info.obj = carent_obj;
	}

	void UpdateCampaignSelect(){
		switch(SubSeq){
		case 0:
			InitCampaignSelect();
			break;
		case 1:
			break;
		}
	}

	void InitSendCode()
	{
		// selectEventIndex has already been set by selectCallback from the pressed button's param.
		EventInfo evt_info = eventList[selectEventIndex];
		var escapeStr = WWW.EscapeURL(ServerClient.RequestString(evt_info.input.InputString));
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_REGIST,evt_info.master_id,escapeStr);
		SubSeq++;
	}

	void WaitSendCode()
	{
		if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false ){
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true)  {
				callErrorPopup((int)ERROR_ID.NETWORK_ERROR,(int)C_SEQ.SELECT, 1);
			} else if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == true) {
				// Any RESULT not listed opens no popup, so SubSeq stays 1 and this check runs
				// again next frame.
				switch(SCAPI_EventRegist.Data.RESULT) {
				case 1:
					callErrorPopup((int)ERROR_ID.SEND_OK, (int)C_SEQ.SELECT, 1);
					break;
				case -7001:
				case -9112:
					callErrorPopup((int)ERROR_ID.NO_EVENT_CODE, (int)C_SEQ.SELECT, 1);
					break;
				case -7004:
				case -7003:
					callErrorPopup((int)ERROR_ID.REGISTED_EVENT, (int)C_SEQ.SELECT, 1);
					break;
				}
			}
		}
	}

	void UpdateSendCode()
	{
		switch(SubSeq){
		case 0:
			InitSendCode();
			break;
		case 1:
			WaitSendCode();
			break;
		}
	}

	void InitErrorPopup()
	{
		Menu.MenuSubRoot.OpenPopup((int)MenuScene.ID.COMMON_POPUP_1BTN, null, false);
		// The popup is found as a sibling of this object by its instantiated name.
		GameObject popup  = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
		ButtonObject ok_btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (ok_btn != null) {
			// OK reaches selectCallback as ERROR_POPUP, which closes the popup and advances SubSeq
			// to 2.
			ok_btn.callBackParam = (int)C_SEQ.ERROR_POPUP;
			ok_btn.callBack = selectCallback;
			ok_btn.enableBack();
		}

		switch(ErrorID) {
		case (int)ERROR_ID.SEND_OK: //ok
			MenuUtil.LabelText(popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_ok"), false);
			MenuUtil.LabelText(popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_ok_info"), false);
			break;
			case (int)ERROR_ID.NO_EVENT:   //no event
			MenuUtil.LabelText(popup, "pos/title_txt",	"", false);
			MenuUtil.LabelText(popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_not_camp"), false);
			break;
		case (int)ERROR_ID.NO_EVENT_CODE:
			MenuUtil.LabelText(popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error"), false);
			MenuUtil.LabelText(popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error_code"), false);
			break;
		case (int)ERROR_ID.CODE_EMPTY:
			MenuUtil.LabelText(popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error"), false);
			MenuUtil.LabelText(popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error_code"), false);
			break;
		case (int)ERROR_ID.REGISTED_EVENT:
			MenuUtil.LabelText(popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error"), false);
			MenuUtil.LabelText(popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error_regist"), false);
			break;
		// Network errors and any unknown id share one message. CODE_EMPTY and NO_EVENT_CODE show
		// the same text.
		case (int)ERROR_ID.NETWORK_ERROR:
		default:
			MenuUtil.LabelText(popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error"), false);
			MenuUtil.LabelText(popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cr_error_net"), false);
			break;
		}
		SubSeq++;
	}

	void UpdateErrorPopup()
	{
		switch(SubSeq) {
		case 0:
			InitErrorPopup();
			break;
		case 1:
			// Waits here until the OK press moves SubSeq to 2.
			break;
		case 2:
			// Resumes at the stage and step saved by callErrorPopup.
			Seq = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}

	/// <summary>
	/// Takes effect on the next Update, which runs InitErrorPopup because SubSeq is reset to 0.
	/// </summary>
	void callErrorPopup(int error_id, int next_seq, int next_subseq) {
		ErrorID = error_id;
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		Seq = (int)C_SEQ.ERROR_POPUP;
		SubSeq = 0;
	}

	bool IsShowKeyboard()
	{
		foreach(EventInfo event_info in eventList ) {
			if( event_info.input != null ){
				if(event_info.input.IsShowKeyboard() == true){
					return true;
				}
			}
		}
		return false;
	}

	void selectCallback(int idx, int param)
	{
		// All presses are ignored while any entry's keyboard is open or a wait is running.
		if(IsShowKeyboard() == true){
			return;
		}
		if(Seq == (int)C_SEQ.WAITE){
			return;
		}
		if(param == (int)C_SEQ.ERROR_POPUP) {
			if(SubSeq == 1) {
				Menu.MenuSubRoot.ClosePopup();
				SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if ( (param >= (int)C_SEQ.SELECT) && (param < (int)C_SEQ.SEND_CODE) && (SubSeq == 1) && (Seq != (int)C_SEQ.SEND_CODE) ){
			if(param == (int)C_SEQ.SELECT) {
				ChangeScreen("back_to_menu");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else if(param >= (int)C_SEQ.CAMPAIGN_ST) {
				// For example, param 12 selects eventList[2].
				selectEventIndex = param -  (int)C_SEQ.CAMPAIGN_ST;
				EventInfo evt_info = eventList[selectEventIndex];
				// An empty code opens the CODE_EMPTY popup instead of sending. The OK sound plays
				// in both cases.
				if(string.IsNullOrEmpty(evt_info.input.InputString) == false) {
					ChangeScreen("send");
				} else {
					callErrorPopup((int)ERROR_ID.CODE_EMPTY,(int)C_SEQ.SELECT, 1);
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
	}

	void callbackInput(string str, int param)
	{
	}

	/// <summary>
	/// Stores the stage to return to. The WAITE case in Update restores it after the count runs
	/// out.
	/// </summary>
	private void SetWait(int nextSeq, int Count){
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)C_SEQ.WAITE;
	}

	void ChangeScreen(string tag){
		// Screen changes requested during a wait are dropped.
		if(Seq == (int)C_SEQ.WAITE){
			return;
		}
		if (tag == "back_to_menu"){
			Menu.MenuSubRoot.ChangeMenu((int)MenuScene.ID.OPTION, false, 20);
			// Update has no END case, so this component stays idle after leaving to the option
			// menu.
			Seq = (int)C_SEQ.END;
			SubSeq = 0;
		} else if (tag == "select") {
			Seq = (int)C_SEQ.SELECT;
			SubSeq = 0;
		} else if (tag == "send") {
			Seq = (int)C_SEQ.SEND_CODE;
			SubSeq = 0;
		}
	}
}
