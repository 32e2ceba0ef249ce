/*
 * Runs the gacha menu as a frame-driven state machine. Update dispatches on Seq, which holds a
 * GACHA_SEQ value, and each phase advances its own SubSeq counter. LOADVIEW starts the header and
 * tab animations, SC_CHECK fetches and filters the server gacha list into gachaList, and SELECT
 * splits that list into rare, normal and ticket lists for the three window objects. A button press
 * arrives through onGachaButton and selectCallback and leads either to a confirmation popup
 * (POPUP) or to STANDBY_ACTION, which sends the gacha request and fills getDiverList and
 * newDiverList from the reply. IN_EVENT then plays the reveal, shows each diver in turn, opens
 * profile windows for new divers and shows a grid for multi draws, before returning to LOADVIEW.
 * Callback parameters are sorted by numeric ranges built from GACHA_SEQ values, and SetWait parks
 * Seq in WAIT for a number of frames before restoring it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GachaRoot : MonoBehaviour
{
    #region tab members
    /// <summary>
    /// Created only once, in initViews, when still null; its "tabs" ButtonsObject routes tab
    /// presses to callBackChangeTab.
    /// </summary>
    [HideInInspector][SerializeField]public GameObject objHeader;
    /// <summary>
    /// tabRare, tabNormal and tabTicket are three instances of the same window prefab, told apart
    /// only by the list that setGachaList sends to each.
    /// </summary>
    [HideInInspector][SerializeField]public GameObject tabRare;
    [HideInInspector][SerializeField]public GameObject tabNormal;
    [SerializeField][HideInInspector]public GameObject tabTicket;
    /// <summary>
    /// The window currently shown. showView and hideView animate it, and the tab coroutines and
    /// changeTab replace it.
    /// </summary>
    [SerializeField][HideInInspector]public GameObject curTab;
    
    /// <summary>
    /// Set by callBackChangeTab and cleared at the end of each show coroutine, so tab presses
    /// during the roughly 0.8 second switch are ignored.
    /// </summary>
    [SerializeField][HideInInspector]public bool bTabMoving;
    #endregion
    
    /// <summary>
    /// Resource names loaded with Resources.Load in initViews; the window prefab is instantiated
    /// three times.
    /// </summary>
    private static readonly string prefab_header
        = "gacha_header";
    private static readonly string prefab_window
        = "gacha_window";
    
    /// <summary>
    /// SubSeq values while Seq is IN_EVENT. EVENT_START must stay 0 and EVENT_WAITE must stay 1,
    /// because ChangeScreen resets SubSeq to 0 and InitGachaInEvent moves on with SubSeq++. The
    /// other values are only ever assigned by name.
    /// </summary>
    public enum EVENT_SEQ
    {
        EVENT_START,
        EVENT_WAITE,
        GET_DIVER_SET,
        GET_DIVER_WAITE,
        GET_DIVER_NEW_DIVER_PROFILE,
        GET_DIVER_PROFILE_SET,
        GET_DIVER_PROFILE_WAITE,
        GET_DIVER_LIST_WAIT,
        GET_DIVER_LIST_RESULT,
        GET_DIVER_END,
        GET_DIVER_END_SYNC,
    }

    /// <summary>
    /// These values are both phase ids and the bases of callback parameter ranges in
    /// selectCallback: [BUTTON_ST, BANNER_ST) is a gacha button, [BANNER_ST, POPUP) a banner,
    /// [POPUP, STANDBY_ACTION) a popup choice, and so on. Renumbering them changes which handler a
    /// button reaches. Update also tests SC_CHECK by its raw value 1.
    /// </summary>
    public enum GACHA_SEQ
    {
        /// <summary>
        /// Also used as the callback parameter of the error popup's OK button.
        /// </summary>
        ERROR = -2,
        WAIT = -1,
        LOADVIEW = 0,
        SC_CHECK = 1,
        SELECT = 2,
        BUTTON_ST = 4,
        /// <summary>
        /// A banner button sends BANNER_ST plus its index, so 10003 opens banners[3].
        /// </summary>
        BANNER_ST = 10000,
        /// <summary>
        /// Popup buttons send POPUP plus their position; selectCallback stores the difference in
        /// popupSelect, so 20001 becomes choice 1.
        /// </summary>
        POPUP = 20000,
        STANDBY_ACTION = 30000,
        /// <summary>
        /// Tap and skip buttons during the reveal send exactly this value (30001).
        /// </summary>
        IN_EVENT = 30001,
        GOTO_SHOP = 30002,
        END = 99999,
    }

    /// <summary>
    /// InitErrorPopup uses the network error text for every id, through its default case.
    /// </summary>
    private enum ERROR_ID
    {
        NONE = 0,
        NETWORK_ERROR = 1,
    }

    /// <summary>
    /// Compared against the server's numeric gacha_type; GachaInfo.GetPrefabName also turns the
    /// names into prefab names.
    /// </summary>
    public enum GACHA_TYPE
    {
        NONE = 0,
        NORMAL = 1,
        RARE = 2,
        EVENT_NORMAL = 3,
        EVENT_RARE = 4,
        BEGINNER = 5,
        TICKET = 6,
    }

    /// <summary>
    /// Stored in popupIndex by setGachaPopup. InitGachaPopup builds the popup for it and
    /// setNextScenePopup acts on the choice made.
    /// </summary>
    private enum POPUP_ID
    {
        NONE = 0,
        NORMAL_CHECK = 1,
        CARD_OVER = 2,
        NO_GC_POINT = 3,
        NO_DC_POINT = 4,
        UPDATE_GACHA_LIST = 5,
    }
    
    /// <summary>
    /// The gacha allowed while bTutorial is set. setGachaInfo keeps rare and beginner entries only
    /// when their id matches this exactly as bTutorial says it should.
    /// </summary>
    private static readonly int TUTORIAL_GACHA_ID = 4001;

    /// <summary>
    /// Compared against ButtonInfo.usePointType. TICKET changes the confirmation text and skips the
    /// shortage popup in selectCallback.
    /// </summary>
    public enum POINT_TYPE
    {
        NONE = 0,
        DP = 1,
        DC = 2,
        TICKET = 3,
    }

    /// <summary>
    /// Wraps one server gacha entry. The same instance is shared by gachaList and the per-tab
    /// lists, so a count changed on it is seen in both.
    /// </summary>
    public class GachaInfo
    {
        public SCAPI_GachaList._GACHA_DATA data;
        public string GetPrefabName()
        {
            // Example: gacha_type 2 gives "RARE", then "rare", so the result is "menu_gacha_rare".
            // A type missing from the enum prints as its number, e.g. 9 gives "menu_gacha_9".
            string prefab = ((GachaRoot.GACHA_TYPE)data.gacha_type).ToString().ToLower();
            return string.Format("menu_gacha_{0}", prefab);
        }
    }

    /// <summary>
    /// Snapshot of one purchase button, built by setButtonInfo or handed in through onGachaButton.
    /// The last pressed one is curBInfo, which the popup text, the gacha request and the reveal
    /// phase all read.
    /// </summary>
    public class ButtonInfo
    {
        public GameObject bobj;
        public int guid;
        public int usePointType;
        public int point;
        public int costMax;
        public int gacha_count;
        public bool bAccess;
        public int master_id;
        public int gacha_type;
    }

    /// <summary>
    /// Each ButtonInfo made by setButtonInfo is appended here.
    /// </summary>
    List<ButtonInfo> buttons = new List<ButtonInfo>();

    /// <summary>
    /// Replaced by onGachaButton when it gets a non-null info and reset in Awake; every later phase
    /// reads the draw count, cost and type from it.
    /// </summary>
    public ButtonInfo curBInfo = new ButtonInfo();

    /// <summary>
    /// Runs as POPUP SubSeq 0. It opens the popup sub-task, finds the clone it creates as a sibling
    /// by its "(Clone)" name, wires its buttons to selectCallback with 20000 plus a choice number,
    /// fills the texts, then sets SubSeq to 1 to wait for a press. If OpenPopup did not create the
    /// named sibling, Find returns null and reading .gameObject throws.
    /// </summary>
    void InitGachaPopup()
    {
        switch (popupIndex)
        {
        case (int)POPUP_ID.NORMAL_CHECK:
            Menu.MenuSubRoot.OpenPopup((int)Menu.SUB_TASK.NORMAL_CHECK_POPUP);
            GameObject popupObj = transform.Find("../normal_check_popup(Clone)").gameObject;
            ButtonObject bobj = null;

            bobj = popupObj.transform.Find("check_popup/btn_ok").gameObject.GetComponent<ButtonObject>();
            if (bobj != null)
            {
                // 20000 gives popupSelect 0, which setNextScenePopup turns into the draw itself.
                bobj.callBackParam = 20000;
                bobj.callBack = selectCallback;
            }

            bobj = popupObj.transform.Find("check_popup/btn_no").gameObject.GetComponent<ButtonObject>();
            if (bobj != null)
            {
                // 20001 gives popupSelect 1, which returns to SELECT without drawing.
                bobj.callBackParam = 20001;
                bobj.callBack = selectCallback;
                bobj.enableBack();
            }

            // The texts take their cost and count from the pressed button; only the shown balance
            // comes from other sources that depend on the gacha type.
            ButtonInfo b = curBInfo;
            switch (b.gacha_type)
            {
            case (int)GACHA_TYPE.NORMAL:
                int num = b.gacha_count;
                int cost = b.costMax;
                int point = SaveData.Data.GachaPoint;
                // A draw count of 1 or less uses the single-draw texts. Otherwise the count also
                // fills the title, e.g. 10 goes into the "gr_normal_multi_title" format.
                if (num <= 1)
                {
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                       SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_title"));
                    string str = string.Format(
                                     SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_txt"),
                                     cost, point);
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                }
                else
                {
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                       string.Format(
                                     		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_multi_title"), num));
                    string str = string.Format(
                                     SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_multi_txt"),
                                     num, cost, point);
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                }
                break;
            // Beginner draws show SaveData.Data.BuyPoint as the balance instead of the gacha
            // points used by normal draws.
            case (int)GACHA_TYPE.BEGINNER:
                MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_beginner_title"));
                string beginnerStr = string.Format(
                                         SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_beginner_txt"),
                                         b.costMax,
                                         SaveData.Data.BuyPoint);
                MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", beginnerStr);
                break;
            case (int)GACHA_TYPE.RARE:
                int numG = b.gacha_count;
                int costG = b.costMax;
                // The DC count is the default balance. A single draw paid with tickets replaces it
                // with the held ticket count, or 0 when no ticket item was found, while multi
                // draws always show the DC count.
                int dcNum = SaveData.GetDCNum();
                if (numG <= 1)
                {
                    if (b.usePointType == (int)POINT_TYPE.TICKET)
                    {
                        dcNum = (gachaTicketinfo != null)? gachaTicketinfo.ItemNum : 0;
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                       SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_title"));
                        string str = string.Format(
                                         SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_txt"),
                                         costG, dcNum);
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                    }
                    else{
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                           SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_title"));
                        string str = string.Format
                            (
                            SingletonMonoBehaviour<MessageData>.Instance.Get(
                                "menu",
                                "gr_rare_drop_txt"),
                                costG,
                                dcNum
                            );
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                    }
                }
                else
                {
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                       string.Format(
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_11_title"),
                                        numG));
                    string str = string.Format
                        (
                        SingletonMonoBehaviour<MessageData>.Instance.Get(
                            "menu",
                            "gr_rare_11_drop_txt"),
                            numG,
                            costG,
                            dcNum
                        );
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                }
                break;
            // Same layout as RARE, with the event message keys.
            case (int)GACHA_TYPE.EVENT_RARE:
                int numE = b.gacha_count;
                int costE = b.costMax;
                int dcNumE = SaveData.GetDCNum();
                if (numE <= 1)
                {
                    if (b.usePointType == (int)POINT_TYPE.TICKET)
                    {
                        dcNumE = (gachaTicketinfo != null)? gachaTicketinfo.ItemNum : 0;
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                           SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_title"));
                        string str = string.Format(
                                         SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_txt"),
                                         costE, dcNumE);
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                    }
                    else
                    {
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                           SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_title"));
                        string str = string.Format(
                                         SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_drop_txt"),
                                         costE, dcNumE);
                        MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                    }
                }
                else
                {
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                       string.Format(
                                           SingletonMonoBehaviour<MessageData>.Instance.Get(
                                               "menu",
                                               "gr_event_11_title"),
                                           numE));
                    string str = string.Format(
                                     SingletonMonoBehaviour<MessageData>.Instance.Get(
                                         "menu",
                                         "gr_event_11_drop_txt"),
                                     numE, costE, dcNumE);
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                }
                break;
            // Sets text only for a single draw paid with tickets; any other combination leaves the
            // popup labels as the prefab has them.
            case (int)GACHA_TYPE.TICKET:
                int numT = b.gacha_count;
                int costT = b.costMax;
                // The balance here is the point value stored on the button when it was built, not
                // a fresh save-data read.
                int dcNumT = b.point;
                if (numT <= 1 && b.usePointType == (int)POINT_TYPE.TICKET)
                {
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/title_txt",
                                       SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ticket_title"));
                    string str = string.Format(
                                     SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ticket_txt"),
                                     costT, dcNumT);
                    MenuUtil.LabelText(popupObj, "check_popup/gacha_info/txt", str);
                }
                break;

            default:
                break;
            }

            break;
        // Three-button popup: close sends 20000 and returns to select, while btn_01, btn_02 and
        // btn_03 send 20001 to 20003, which setNextScenePopup maps to the shop, power-up and diver
        // view screens.
        case (int)POPUP_ID.CARD_OVER:
            Menu.MenuSubRoot.OpenPopup((int)Menu.SUB_TASK.CARD_OVER_POPUP);
            GameObject popupObj2 = transform.Find("../common_popup_3btn(Clone)").gameObject;
            ButtonObject bobj2 = popupObj2.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
            if (bobj2 != null)
            {
                bobj2.callBackParam = 20000;
                bobj2.callBack = selectCallback;
                bobj2.enableBack();
            }

            bobj2 = popupObj2.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
            if (bobj2 != null)
            {
                bobj2.callBackParam = 20001;
                bobj2.callBack = selectCallback;
                MenuUtil.LabelText(popupObj2, "pos/btn_01/txt",
                                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_extend_btn"));
            }

            bobj2 = popupObj2.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
            if (bobj2 != null)
            {
                bobj2.callBackParam = 20002;
                bobj2.callBack = selectCallback;
                MenuUtil.LabelText(popupObj2, "pos/btn_02/txt",
                                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_intension_btn"));
            }

            bobj2 = popupObj2.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
            if (bobj2 != null)
            {
                bobj2.callBackParam = 20003;
                bobj2.callBack = selectCallback;
                MenuUtil.LabelText(popupObj2, "pos/btn_03/txt",
                                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_sell_btn"));
            }

            MenuUtil.LabelText(popupObj2, "pos/title_txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_title"));
            // With no overflow count the message has no number; otherwise GetCardOverNum fills the
            // "txt_2" format.
            if (SaveData.GetCardOverNum() <= 0)
            {
                string str = string.Format(
                                 SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_txt_1"));
                MenuUtil.LabelText(popupObj2, "pos/txt", str);
            }
            else
            {
                string str = string.Format(
                                 SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_txt_2"),
                                 SaveData.GetCardOverNum());
                MenuUtil.LabelText(popupObj2, "pos/txt", str);
            }

            break;
        case (int)POPUP_ID.NO_GC_POINT:
            Menu.MenuSubRoot.OpenPopup((int)Menu.SUB_TASK.POP_1BUTTON);
            GameObject popupObj3 = transform.Find("../common_popup_1btn(Clone)").gameObject;
            ButtonObject bobj3 = popupObj3.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
            if (bobj3 != null)
            {
                bobj3.callBackParam = 20000;
                bobj3.callBack = selectCallback;
            }

            MenuUtil.LabelText(popupObj3, "pos/title_txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_dp_title"));
            MenuUtil.LabelText(popupObj3, "pos/txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_dp_txt"));
            break;
        // "No" is wired to 20000 and "Yes" (go to shop) to 20001, so in this popup choice 0
        // cancels; selectCallback reverses its OK and NG sounds for it.
        case (int)POPUP_ID.NO_DC_POINT:
            Menu.MenuSubRoot.OpenPopup((int)Menu.SUB_TASK.POP_2BUTTON);
            GameObject popupObj4 = transform.Find("../common_popup_2btn(Clone)").gameObject;
            ButtonObject bobj4 = popupObj4.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
            if (bobj4 != null)
            {
                bobj4.callBackParam = 20000;
                bobj4.callBack = selectCallback;
                bobj4.enableBack();
            }

            bobj4 = popupObj4.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
            if (bobj4 != null)
            {
                bobj4.callBackParam = 20001;
                bobj4.callBack = selectCallback;
                MenuUtil.LabelText(popupObj4, "pos/btn_yes/ok_txt",
                                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_go_to_shop_btn"));
            }

            MenuUtil.LabelText(popupObj4, "pos/title_txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_drop_title"));
            MenuUtil.LabelText(popupObj4, "pos/txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_drop_txt"));
            break;
        // Single OK button; after it closes, setNextScenePopup leaves the gacha menu for home.
        case (int)POPUP_ID.UPDATE_GACHA_LIST:
            Menu.MenuSubRoot.OpenPopup((int)Menu.SUB_TASK.POP_1BUTTON);
            GameObject popupObj5 = transform.Find("../common_popup_1btn(Clone)").gameObject;
            ButtonObject bobj5 = popupObj5.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
            if (bobj5 != null)
            {
                bobj5.callBackParam = 20000;
                bobj5.callBack = selectCallback;
            }

            MenuUtil.LabelText(popupObj5, "pos/title_txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_update_list_title"));
            MenuUtil.LabelText(popupObj5, "pos/txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_update_list_txt"));
            break;
        }
        // SubSeq 1 is the idle wait. selectCallback only takes popup choices while SubSeq is 1,
        // then starts a 20-frame wait and raises it to 2.
        ++SubSeq;

    }

    /// <summary>
    /// Runs as POPUP SubSeq 2. Going back to SELECT sets Seq directly instead of calling
    /// ChangeScreen, so the select sub-menu is not reopened, and because bInitialize stays set the
    /// tab lists are not rebuilt.
    /// </summary>
    void setNextScenePopup()
    {
        switch (popupIndex)
        {
        case (int)POPUP_ID.NORMAL_CHECK:
            if (popupSelect == 0)
            {
                ChangeScreen("standby_action");
            }
            else if (popupSelect == 1)
            {
                Seq = (int)GACHA_SEQ.SELECT;
                SubSeq = 1;
            }

            break;			
        case (int)POPUP_ID.CARD_OVER:
            if (popupSelect == 0)
            {
                Seq = (int)GACHA_SEQ.SELECT;
                SubSeq = 1;
            }
            else if (popupSelect == 1)
            {
                ChangeScreen("go_to_shop");
            }
            else if (popupSelect == 2)
            {
                ChangeScreen("go_to_powerup");
            }
            else if (popupSelect == 3)
            {
                ChangeScreen("go_to_diverview");
            }

            break;
        case (int)POPUP_ID.NO_GC_POINT:
            Seq = (int)GACHA_SEQ.SELECT;
            SubSeq = 1;
            break;
        case (int)POPUP_ID.NO_DC_POINT:
            if (popupSelect == 0)
            {
                Seq = (int)GACHA_SEQ.SELECT;
                SubSeq = 1;
            }
            else
            {
                ChangeScreen("go_to_shop");
            }

            break;
        case (int)POPUP_ID.UPDATE_GACHA_LIST:
            // Releases the button lock that the standby phase may have set, before leaving for
            // home.
            Menu.Instance.WaitButtonLock(false);
            ChangeScreen("back_to_home");
            break;
        }

    }

    /// <summary>
    /// SubSeq 0 builds the popup, 1 waits for a choice (selectCallback advances it), and 2 applies
    /// the choice.
    /// </summary>
    void UpdateGachaPopup()
    {
        switch (SubSeq)
        {
        case 0:
            InitGachaPopup();
            break;
        case 1:
            break;
        case 2:
            setNextScenePopup();
            break;
        }
    }

    /// <summary>
    /// Runs as STANDBY_ACTION SubSeq 0. If the list has expired it shows the update popup instead
    /// of drawing. Otherwise it locks buttons, clears the previous results, sends the gacha
    /// request, resets the reveal cursor and moves to SubSeq 1, where the reply is polled.
    /// </summary>
    void InitGachaStandbyAction()
    {
        if (bGachaListUpdate)
        {
            setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
            return;
        }

        Menu.Instance.WaitButtonLock(true);

        ButtonInfo b = curBInfo;
        // エントリーリストを無しに初期化
        getDiverList.Clear();
        newDiverList.Clear();

        int gacha_id = b.master_id;
        int num = b.gacha_count;
		// In the tutorial the tutorial gacha is always drawn once: a count of 10 is sent as 1.
		if(bTutorial && gacha_id == TUTORIAL_GACHA_ID && 1 < num){
			num = 1;
		}
		// The drawn gacha id is stored on SCAPI_Gacha before the request is sent.
		SCAPI_Gacha.playGachaId = gacha_id;
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA, gacha_id, num);

        // getIndex walks getDiverList during the reveal, so it must start at 0 for each new draw.
        getDiverID = 0;
        getIndex = 0;

        // Keeps the connecting popup from being shown while this request runs.
        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);

        ++SubSeq;
    }

    /// <summary>
    /// SubSeq 1 polls the request, SubSeq 2 waits for the server and downloads to go idle, and
    /// SubSeq 3 enters the reveal. A failure at SubSeq 1 stores SELECT with SubSeq 1 as the error
    /// popup's next step.
    /// </summary>
    void UpdateGachaStandbyAction()
    {
        switch (SubSeq)
        {
        case 0:
            InitGachaStandbyAction();
            break;
        case 1:
            // While the request is still busy the case breaks before saving, so the save and popup
            // hide below run once the reply or error is in.
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
                if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    break;
                }
                if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                {
                    Menu.Instance.WaitButtonLock(false);
                    // ERROR
                    callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)GACHA_SEQ.SELECT, 1);
                }
                else
                {
                    // 1 means success. -4101 and -4103 are handled as an out-of-date gacha list,
                    // and every other result code as a network error.
                    switch (SCAPI_Gacha.Data.RESULT)
                    {
                    case 1://成功
                        List<string> seList = new List<string>();

                        // Each drawn diver is added to save data and copied into a getDiverInfo in
                        // server order. A non-empty img_chb starts a texture download and keeps
                        // the local file name for setResultDiver.
                        foreach (SCAPI_Gacha._GET_DIVER_INFOS info in SCAPI_Gacha.Data.GET_DIVER_INFOS)
                        {
                            SaveData.AddDiver(info.diver_id);

                            getDiverInfo diverInfo = new getDiverInfo();
                            diverInfo.diver_id = info.diver_id;
                            diverInfo.diver_level = info.diver_level;
                            diverInfo.diver_skill_level = info.diver_skill_level;
                            diverInfo.diver_overlap_reinforce_count = info.diver_overlap_reinforce_count;

                            if(!string.IsNullOrEmpty(info.img_chb)){
                                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(null, null, info.img_chb, WebFileManager.TYPE.DIVER);
                                diverInfo.diverImageName = SingletonMonoBehaviour<WebFileManager>.Instance.UrlToName(info.img_chb);
                            }

							getDiverList.Add (diverInfo);
                        }
                        // 取得したダイバー情報からNew!部分のみを抽出する
                        newDiverList = getDiverList.Where<getDiverInfo>(
                                    o => SaveData.CheckNewDiverID(o.diver_id)).ToList();

                        // Raises the local single-play count of the played gacha, so the limit
                        // check in makeGachaList sees it when the lists are rebuilt.
                        GachaInfo gachaInfo = gachaList.FirstOrDefault(
                            (item) => item.data.id == curBInfo.master_id);
                        if (gachaInfo != null) {
                            gachaInfo.data.gachaPlayCountOnce++;
                        }

                        // Skips SubSeq 1's retry path and goes on to wait for the downloads
                        // started above.
                        SubSeq = 2;
                        break;

                    // setGachaPopup switches to POPUP with SubSeq 0; the save and popup hide below
                    // still run in this frame.
                    case -4103:
                    case -4101:
                        Menu.Instance.WaitButtonLock(false);
                        setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
                        break;
                    default:
                        Menu.Instance.WaitButtonLock(false);
                        // ERROR
                        callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)GACHA_SEQ.SELECT, 1);
                        break;
                    }
                }
            }
            else
            {
                // The connection is not active: the error popup is shown instead of the event
                // screen. Save and hide still run below.
                Menu.Instance.WaitButtonLock(false);
                callErrorPopup((int)ERROR_ID.NETWORK_ERROR, (int)GACHA_SEQ.SELECT, 1);
            }

            SaveData.Save();
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
            break;
        case 2:
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
            {
                break;
            }

            // The reveal loads the downloaded diver textures from local files, so it must not
            // start while any download is in progress.
            if (SingletonMonoBehaviour<WebFileManager>.Instance.IsDownloading)
            {
                break;
            }

            SubSeq = 3;
            break;
        case 3:
            ChangeScreen("in_event");
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// True when the value is 5 or more. Example: rarity 4 plus an evolution gap of 1 gives 5, so
    /// true.
    /// </summary>
    bool getEventPreSheep(int MaxRarity)
    {
        bool pre_sheep = false;
        if(5 <= MaxRarity){
            pre_sheep = true;
        }
        return pre_sheep;
    }

    /// <summary>
    /// Maps a RARITY value to the animator's "Moon" integer: NORMAL and SILVER give 0, GOLD 1,
    /// PLATINUM 2, BLACK and TITANIUM 3, and any other value 0 through the default.
    /// </summary>
    int getEventMoon(int Rarity)
    {
        int moon;
        switch(Rarity){
        case (int)RARITY.NORMAL:
        case (int)RARITY.SILVER:
        default:
            moon = 0;
            break;
        case (int)RARITY.GOLD:
            moon = 1;
            break;
        case (int)RARITY.PLATINUM:
            moon = 2;
            break;
        case (int)RARITY.BLACK:
        case (int)RARITY.TITANIUM:
            moon = 3;
            break;
        }
        return moon;
    }

    /// <summary>
    /// Maps a RARITY value to the animator's "pre_18" integer: up to GOLD gives 0, PLATINUM 1,
    /// BLACK and TITANIUM 2, and unknown values 0.
    /// </summary>
    int getEventPre18(int Rarity){
        int pre_18;
        switch(Rarity){
        case (int)RARITY.NORMAL:
        case (int)RARITY.SILVER:
        case (int)RARITY.GOLD:
        default:
            pre_18 = 0;
            break;
        case (int)RARITY.PLATINUM:
            pre_18 = 1;
            break;
        case (int)RARITY.BLACK:
        case (int)RARITY.TITANIUM:
            pre_18 = 2;
            break;
        }
        return pre_18;
    }

    /// <summary>
    /// Runs as IN_EVENT SubSeq 0. It returns early until the GACHA_IN sub-task is active, and
    /// because UpdateGachaInEvent clears the touch and skip flags after each call, they stay
    /// cleared until setup succeeds. It then plays the reveal animation, moves to EVENT_WAITE and
    /// queues the data refresh requests.
    /// </summary>
    void InitGachaInEvent()
    {
        if (!isScreen("in_event"))
        {
            return;
        }

        Menu.Instance.WaitButtonLock(false);

        GameObject basePopup = transform.Find("../gacha_in_root(Clone)").gameObject;
        UISprite bg = basePopup.transform.FindChild(
            "bg_white").GetComponent<UISprite>();
        // Stretches the white background to the root's manual size so it covers the whole screen.
        bg.width = Menu.Instance.MyPanel.root.manualWidth;
        bg.height = Menu.Instance.MyPanel.root.manualHeight;
        bg.gameObject.SetActive(true);

        getDiverID = 0;
        // Clearing objects first makes the reveal object objects[0], which EVENT_WAITE reads for
        // its animator state.
        releaseObjects();

        GameObject obj = NGUITools.AddChild(basePopup, Resources.Load("event/prd_gacha_01") as GameObject);
        ButtonObject bobj = obj.GetComponent<ButtonObject>();
        if (bobj != null)
        {
            // 30001 routes a tap to cbOnButtonSkip, which sets both touch and skip.
            bobj.callBackParam = 30001;
            bobj.callBack = cbOnButtonSkip;
        }

		// maxRarity is the highest raw rarity. maxRarityWithTransfer adds the unfinished evolution
		// steps (evolve_num - evolve_num_status), e.g. rarity 3 with 2 steps and 1 done gives 4,
		// and maxElementWithTransfer is the attribution of the first diver reaching that highest
		// value. Divers missing from DiverSets are skipped, so with none found all three stay 0.
		int maxRarity = 0, 
		maxRarityWithTransfer = 0, 
		maxElementWithTransfer = 0;
        
		//fetch max Rarity
		for(int i=0;i<getDiverList.Count;++i){
            //　処理的にこの時点でマスターデータが無いことは無いはず
			if(SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.
               ContainsKey(getDiverList[i].diver_id)){

                DiversData.DiverData dda 
                = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets
                [getDiverList[i].diver_id];
				if(maxRarity < dda.rarity){
					maxRarity = dda.rarity;
				}
                int rarityWithTransfer 
                = dda.rarity + (dda.evolve_num - dda.evolve_num_status);

				if(maxRarityWithTransfer < rarityWithTransfer){ 
					maxRarityWithTransfer = rarityWithTransfer;
					maxElementWithTransfer = dda.attribution;

				}
            }
        }

        // Both element parameters get the same value taken from the top adjusted diver.
        MenuUtil.SetInteger(obj, null, "atr", maxElementWithTransfer);
        MenuUtil.SetInteger(obj, null, "atr_r", maxElementWithTransfer);
		bool pre_sheep = getEventPreSheep(maxRarityWithTransfer);
		MenuUtil.SetBool(obj, null, "pre_sheep", pre_sheep);
        // Moon uses the raw rarity, while pre_sheep and pre_18 use the adjusted value.
        int moon = getEventMoon(maxRarity);
        MenuUtil.SetInteger(obj, null, "Moon", moon);
        int pre_18 = getEventPre18(maxRarityWithTransfer);
        MenuUtil.SetInteger(obj, null, "pre_18", pre_18);
        MenuUtil.SetTrigger(obj, null, "1ren_start");

        objects.Add(obj);

        // Moves to EVENT_WAITE before the requests below are queued; the GET_DIVER_END_SYNC step
        // later waits for them to finish.
        SubSeq++;

        ButtonInfo b = curBInfo;
        // NORMAL and EVENT_NORMAL refresh player info. RARE, EVENT_RARE and BEGINNER refresh the
        // bank info, or the item list after a single ticket draw. Other types get no extra request
        // here.
        switch(b.gacha_type){
        case (int)GACHA_TYPE.NORMAL:
        case (int)GACHA_TYPE.EVENT_NORMAL:
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 6);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
            break;
        case (int)GACHA_TYPE.RARE:
        case (int)GACHA_TYPE.EVENT_RARE:
        case (int)GACHA_TYPE.BEGINNER:
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 7);

			#region Analytics tracking
            // Analytics events are sent only while SCAPI_Analystycs.enable is set and carry the
            // gacha type name and the number of divers drawn.
            if(SCAPI_Analystycs.enable){
                TapjoyUnity.Tapjoy.TrackEvent("Gacha", 0);
                MetapsAnalyticsScript.TrackEvent("GachaPlay", ((GACHA_TYPE)b.gacha_type).ToString(), getDiverList.Count);
            }
            #endregion
            // A single draw paid with tickets changes the ticket count, so the item list is
            // reloaded instead of the bank info.
            if (b.master_id == TUTORIAL_GACHA_ID)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
            }
            else if (b.usePointType == (int)POINT_TYPE.TICKET && b.gacha_count == 1)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
            }
            else
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
            }

            // A tutorial draw also reloads the login and profile data.
            if (bTutorial)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
            }

            if (b.master_id == TUTORIAL_GACHA_ID)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
            }
            else if (b.usePointType == (int)POINT_TYPE.TICKET && b.gacha_count == 1)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
            }
            else
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
            }

            if (bTutorial)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
            }
            break;
        }
        // Every draw refreshes the diver and party lists.
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
        // ダイバーイベント再生中は電波掴み中演出しない
        SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(false);

        // Finishing the tutorial draw clears bTutorial and records it in save data, so the next
        // Awake starts outside the tutorial. Otherwise a count of 1 marks the first single play
        // and 10 or more marks the first multiple play; counts from 2 to 9 mark neither.
        if (bTutorial)
        {
            bTutorial = false;
            SaveData.Data.bTutorialGacha = true;
        }
        else if (b.gacha_count == 1)
        {
            SCAPI_GachaList.SetFirstPlayOnce();
        }
        else if (10 <= b.gacha_count)
        {
            SCAPI_GachaList.SetFirstPlayMultiple();
        }
    }

    /// <summary>
    /// Shows the diver at getDiverList[getIndex], so getIndex must be in range and the diver must
    /// be in DiverSets. A tap on the whole result object sends 30001 to selectCallback. It ends
    /// with a 60-frame wait, after which Seq returns to IN_EVENT with the SubSeq the caller set.
    /// </summary>
    void setResultDiver()
    {
        GameObject basePopup = transform.Find("../gacha_in_root(Clone)").gameObject;

        releaseObjects();

        GameObject obj = null;
        obj = NGUITools.AddChild(basePopup, Resources.Load("result/result_get_diver") as GameObject);

        Transform bakesuTransform = obj.transform.Find("quest_result/baloon");
        if (null != bakesuTransform)
        {
            bakesuTransform.gameObject.SetActive(false);
        }

        ButtonObject bobj = obj.GetComponent<ButtonObject>();
        if (bobj != null)
        {
            bobj.callBackParam = 30001;
            bobj.callBack = selectCallback;
        }
        Transform btn_skip = obj.transform.Find("btn_skip");
        if(btn_skip != null)
        {
            // Skip is offered only when more than one diver was drawn.
            if(getDiverList.Count <= 1){
                btn_skip.gameObject.SetActive(false);
            }else{
                btn_skip.gameObject.SetActive(true);
                ButtonObject btn_skip_bo = btn_skip.GetComponent<ButtonObject>();
                if (btn_skip_bo != null)
                {
                    btn_skip_bo.callBackParam = 30001;
                    btn_skip_bo.callBack = cbOnButtonSkip;
                }
            }
        }
        // On a 5:8 screen the black bars and placeholders are resized to the full screen size.
        if (RootViewController.aspect5x8) {
            MenuUtil.WidgetSize (obj, "black_top",			RootViewController.fw, 640);
            MenuUtil.WidgetSize (obj, "black_bottom",		RootViewController.fw, 640);
            MenuUtil.WidgetSize (obj, "get_diver_dummy",	RootViewController.fw, RootViewController.fh);
            MenuUtil.WidgetSize (obj, "get_diver_dummy_tex",RootViewController.fw, RootViewController.fh);
        }

        #region Show the Diver
        getDiverID = getDiverList[getIndex].diver_id;
        getDiverLevel = getDiverList [getIndex].diver_level;
        getDiverOverDive = getDiverList [getIndex].diver_overlap_reinforce_count;

        DiversData.DiverData dda = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets
                    [getDiverID];
        // Uses the file downloaded in STANDBY_ACTION when there is one. Otherwise the image is
        // loaded by its id padded to four digits, e.g. image_id 12 gives "chB_0012".
        if(!string.IsNullOrEmpty(getDiverList[getIndex].diverImageName)){
            Texture2D tex2D = null;
            tex2D = SingletonMonoBehaviour<WebFileManager>.Instance.LoadTexture(getDiverList[getIndex].diverImageName, WebFileManager.TYPE.DIVER);
            MenuUtil.Texture(obj, "pos/diver", tex2D);
        }else{
            MenuUtil.TextureASync(obj, "pos/diver", "chB_" + string.Format("{0:D4}", dda.image_id), null, ".png");
        }
        MenuUtil.DiverOffset(obj, "pos",dda, "diverget");

        // The level label appears only for levels of 2 or more.
        if(2 <= getDiverList[getIndex].diver_level){
            MenuUtil.LabelText(obj, "pos/level/level_scale/level_value","Lv." + getDiverList[getIndex].diver_level);
            MenuUtil.Active(obj,"pos/level",true);
        }
            // The animator's rarity is one higher than the data value.
            MenuUtil.SetInteger(obj, null, "rarity", dda.rarity + 1);
            MenuUtil.SetBool(obj, null, "evolution", false);
            MenuUtil.SetBool(obj, null, "multiple", false);
            MenuUtil.SetTrigger(obj, null, "start");

            {
                bool bNewName = false;
                bNewName = SaveData.CheckNewDiverID(getDiverID);

                MenuUtil.SetBool(obj, null, "new", bNewName);
            }                       
        /// ダイバーランク毎のレアリティ　SE　通常=>			 N:bronze silver  gold
        ///								 				超レア=> R:platinum black  titanium
        /// レアリティ的には N R X の３つに集約して低レアは通常再生のみで高レアは都度レアリティのSE 
        int rarity = dda.rarity + 1;
        // With r = rarity + 1, values below 3 play the normal sound, 3 the rare one and higher
        // ones the super-rare one. Example: data rarity 2 gives 3, so the rare sound.
        if(rarity < 3){
            SingletonMonoBehaviour<SoundManager> .Instance.PlaySE("gacha_result_normal");
        }else if(rarity == 3){
            SingletonMonoBehaviour<SoundManager> .Instance.PlaySE("gacha_result_rare");
        }else{
            SingletonMonoBehaviour<SoundManager> .Instance.PlaySE("gacha_result_superrare");
        }   
        objects.Add(obj);
        #endregion
        SetWait(Seq, 60);
    }

    /// <summary>
    /// Builds the summary grid shown after the individual reveals of a multi draw. Its skip button
    /// is hidden, a tap on the object sends 30001, and it ends with a 60-frame wait.
    /// </summary>
    void setResultDiverList()
    {
        GameObject basePopup = transform.Find("../gacha_in_root(Clone)").gameObject;

        releaseObjects();

        GameObject obj = null;
        obj = NGUITools.AddChild(basePopup, Resources.Load("result/result_get_diver") as GameObject);

        Transform bakesuTransform = obj.transform.Find("quest_result/baloon");
        if (null != bakesuTransform)
        {
            bakesuTransform.gameObject.SetActive(false);
        }

        ButtonObject bobj = obj.GetComponent<ButtonObject>();
        if (bobj != null)
        {
            bobj.callBackParam = 30001;
            bobj.callBack = selectCallback;
        }
        Transform btn_skip = obj.transform.Find("btn_skip");
        if (btn_skip != null)
        {
            btn_skip.gameObject.SetActive(false);
        }
        if (RootViewController.aspect5x8) {
            MenuUtil.WidgetSize (obj, "black_top",			RootViewController.fw, 640);
            MenuUtil.WidgetSize (obj, "black_bottom",		RootViewController.fw, 640);
            MenuUtil.WidgetSize (obj, "get_diver_dummy",	RootViewController.fw, RootViewController.fh);
            MenuUtil.WidgetSize (obj, "get_diver_dummy_tex",RootViewController.fw, RootViewController.fh);
        }

        Transform icons = obj.transform.Find("icons");

        float rarityBonus = 0;

        int diver_id;
        int overlap_num;
        int matrix = 0;
        int getDiverCount = getDiverList.Count;

        int col_limit = 0;
        int select_col = 0;

        float offsetX = 0;
        float offsetY = 0;

        int top = 5;

        GameObject faceIconObj = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
        for (int i = 0; i < getDiverCount; i++)
        {
            GameObject element = NGUITools.AddChild(icons.gameObject, faceIconObj);
            MenuUtil.SetLayer(element, icons.gameObject.layer);
            // Removing the collider keeps the icons from catching taps, so they reach the result
            // object.
            Destroy(element.GetComponent<BoxCollider>());

            diver_id = getDiverList[i].diver_id;
            overlap_num = getDiverList[i].diver_overlap_reinforce_count;
            DiversData.DiverData dda = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets
                        [diver_id];
            MenuUtil.TextureASync(element, "faceicon", "chF_" + string.Format("{0:D4}", dda.image_id), null, ".png");
            MenuUtil.SpriteName(element, "icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)dda.attribution));
            MenuUtil.SpriteName(element, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)dda.attribution));
            MenuUtil.SpriteName(element, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)dda.attribution));
            MenuUtil.SpriteName(element, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(dda.rarity));
            // Overlap counts above 0 show as "+n".
            if (overlap_num > 0)
            {
                MenuUtil.LabelText(element, "overlap_count", string.Format("+{0}", overlap_num.ToString()));
            }
            // An attribution_sub of -1 means no sub element, so its icon stays hidden.
            if (dda.attribution_sub != -1){
                MenuUtil.Active(element, "atb_icon_sub", true);
                MenuUtil.SpriteName(element, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)dda.attribution_sub));
            }
            rarityBonus += dda.rarity + 1;

            // New divers found in the grid get the new badge and are recorded in the save data
            // here, since no profile window is shown for them at this point.
            if (CheckNewDiver(getDiverList[i]))
            {
                MenuUtil.Active(element, "new_icon", true);
                SaveData.UpdateGetDiverList(diver_id);
            }
            else
            {
                MenuUtil.Active(element, "new_icon", false);
            }

            // Five icons per row, each 128 apart and rows 150 apart. Each row is centred on its
            // own width: full rows use 5, and only the last partial row uses count % 5. Example
            // with 7 divers: i = 0 has matrix 5 and x -256, while i = 6 is in row 1 with matrix 2,
            // so x = -64 + 128 = 64 and y = -150.
            select_col = i / top;
            col_limit = i % top;

            matrix = (select_col < (getDiverCount / top)) ? top : (getDiverCount % top);
            offsetX = -(matrix-1)*64;
            offsetX += (128 * col_limit);

            offsetY = -select_col * 150;

            element.transform.localPosition = new Vector3(offsetX, offsetY, 0);
        }

        // rarityBonus becomes the mean of rarity + 1. This phase is reached only with more than
        // one diver, so the count is never 0. Example: data rarities 1, 2 and 4 give (2 + 3 + 5) /
        // 3 = 3.33. The animator gets 3 after truncation, and the sound is normal below 3, rare
        // below 4 and super-rare otherwise.
        rarityBonus /= (float)getDiverList.Count;
        #region 確定ダイバー
        // The server's MESSAGE text is shown in the balloon after ReplaceTagToBR converts its tags
        // to line breaks.
        MenuUtil.LabelText(obj, "multiple_gacha_result/baloon/label", MenuUtil.ReplaceTagToBR(SCAPI_Gacha.Data.MESSAGE));
        MenuUtil.SetBool(obj, null, "get_multiple", false);
        MenuUtil.SetBool(obj, null, "evolution", false);
        MenuUtil.SetBool(obj, null, "multiple", true);
        MenuUtil.SetTrigger(obj, null, "start");

		int rarity_uint = (int)rarityBonus;
        MenuUtil.SetInteger(obj, null, "rarity", rarity_uint);

		// Speaker 0 uses a fixed commenter sprite and 1 uses the image of the goddess selected in
		// save data; any other value leaves the commenter as the prefab has it.
		switch (SCAPI_Gacha.Data.MESSAGE_SPEAKER) {
		case 0:
			MenuUtil.SpriteName (obj, "multiple_gacha_result/commenter", "evB_0005");
			break;
		case 1:
            GoddessesData.GoddessData gdd = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets
                [SaveData.Data.setGoddess];
            string goddess_image = string.Format("evB_{0:D4}", gdd.image_id);
			MenuUtil.TextureASync (obj, "multiple_gacha_result/commenter", goddess_image, "megami", ".png");
			break;
		}
        #endregion
        #region sound
        /// ダイバーランク毎のレアリティ　SE　通常=>			 N:bronze silver  gold
        ///								 				超レア=> R:platinum black  titanium
        /// レアリティ的には N R X の３つに集約して低レアは通常再生のみで高レアは都度レアリティのSE 
        if(rarityBonus < 3){
            SingletonMonoBehaviour<SoundManager> .Instance.PlaySE("gacha_result_normal");
        }else if(rarityBonus < 4){
            SingletonMonoBehaviour<SoundManager> .Instance.PlaySE("gacha_result_rare");
        }else{
            SingletonMonoBehaviour<SoundManager> .Instance.PlaySE("gacha_result_superrare");
        }   
        #endregion

        objects.Add(obj);
        // icons lives under obj but is listed too, so releaseObjects destroys both.
        objects.Add(icons.gameObject);
        SetWait(Seq, 60);
    }

    /// <summary>
    /// Moves getIndex to the next diver to show and returns true once past the end, with getIndex
    /// clamped to Count. After a skip (bSkipBefore) it jumps ahead to the next new diver. Example:
    /// with divers [A, B old, C new] at index 0, it passes B and stops at C, returning false; if no
    /// new diver remains it returns true. Count iterations are always enough to reach the end.
    /// </summary>
    bool nextResultDiver()
    {
        if (bSkipBefore)
        {
            for (int i = 0; i < getDiverList.Count; i++)
            {
                getIndex++;
                if (getIndex >= getDiverList.Count)
                {
                    getIndex = getDiverList.Count;
                    return true;
                }

                if (CheckNewDiver(getDiverList[getIndex]))
                {
                    break;
                }
            }
        }
        else
        {
            getIndex++;
            if (getIndex >= getDiverList.Count)
            {
                getIndex = getDiverList.Count;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches by id, level and overlap count rather than by reference, so a repeated diver with
    /// identical values also counts as new.
    /// </summary>
    private bool CheckNewDiver(getDiverInfo DiverInfo)
    {
        bool result = false;
        foreach (getDiverInfo tframe in newDiverList)
        {
            if (tframe.diver_id == DiverInfo.diver_id && tframe.diver_level == DiverInfo.diver_level &&
                tframe.diver_overlap_reinforce_count == DiverInfo.diver_overlap_reinforce_count)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Hides the white background and destroys the result objects before leaving the reveal.
    /// </summary>
    void releaseResultDiver()
    {
        GameObject basePopup = transform.Find("../gacha_in_root(Clone)").gameObject;

        MenuUtil.Active(basePopup, "bg_white", false);

        releaseObjects();
    }

    /// <summary>
    /// Moves through the reveal. Touch and skip flags come from the callbacks, and each step clears
    /// them once it has acted, so one tap moves only one step.
    /// </summary>
    void UpdateGachaInEvent()
    {
        switch (SubSeq)
        {
        case (int)EVENT_SEQ.EVENT_START:
            InitGachaInEvent();
            bTouch = false;
            bSkip = false;
            bSkipBefore = false;
            break;
        case (int)EVENT_SEQ.EVENT_WAITE:
            Animator eAnimator = objects[0].GetComponent<Animator>();
            // The reveal ends on a tap or when the animator reaches its end state.
            int hash = Animator.StringToHash("Root.prd_gc_1ren_end");
            if (bTouch || eAnimator.GetCurrentAnimatorStateInfo(0).nameHash == hash)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.ResetSE();
                SubSeq = (int)EVENT_SEQ.GET_DIVER_SET;
                // After a skip with several divers, a first diver that is not new is not shown;
                // GET_DIVER_END then jumps to the next new one.
                if (bSkip && getDiverList.Count > 1 && !CheckNewDiver(getDiverList[getIndex]))
                {
                    SubSeq = (int)EVENT_SEQ.GET_DIVER_END;
                }
                // bSkipBefore stays true once skip has been pressed, so every later advance in
                // this draw jumps over divers that are not new.
                bSkipBefore = bSkip ? true : bSkipBefore;
                bTouch = false;
                bSkip = false;
            }
            break;

        case (int)EVENT_SEQ.GET_DIVER_SET:
            setResultDiver();
            SubSeq = (int)EVENT_SEQ.GET_DIVER_WAITE;
            break;

        case (int)EVENT_SEQ.GET_DIVER_WAITE:
            if (bTouch)
            {
                // After a tap the end trigger plays during a 20-frame wait. Skip then goes to the
                // next diver, while a plain tap first checks whether a profile is due.
                SingletonMonoBehaviour<EventManager>.Instance.Touch(0);
                if (objects.Count > 0 && objects[0] != null)
                {
                    MenuUtil.SetTrigger(objects[0], null, "end");
                }
                SetWait(Seq, 20);
                if (bSkip)
                {
                    SubSeq = (int)EVENT_SEQ.GET_DIVER_END;
                }
                else
                {
                    SubSeq = (int)EVENT_SEQ.GET_DIVER_NEW_DIVER_PROFILE;
                }
                
                bSkipBefore = bSkip ? true : bSkipBefore;
                bTouch = false;
                bSkip = false;
            }
            break;

        case (int)EVENT_SEQ.GET_DIVER_NEW_DIVER_PROFILE:
            // Only divers found in newDiverList get the profile step.
            if (CheckNewDiver(getDiverList[getIndex]))
            {
                SubSeq = (int)EVENT_SEQ.GET_DIVER_PROFILE_SET;
            }
            else
            {
                SubSeq = (int)EVENT_SEQ.GET_DIVER_END;
            }
            break;

        case (int)EVENT_SEQ.GET_DIVER_PROFILE_SET:
            // 新規ダイバー、レベルアップスキル解放もあり得るので、新規以外はプロフィールウィンドウを出さない
            bool bNewName = SaveData.CheckNewDiverID(getDiverID);
            // Removes the result object before the profile window opens.
            releaseObjects();
            if (bNewName)
            {
                // The window is created on demand and destroyed by selectCallbackDetail, so each
                // new diver gets a fresh one.
                if (diverDetail == null)
                {
                    diverDetail = NGUITools.AddChild(gameObject, detailRc);
                    MenuUtil.SetLayer(diverDetail, detailRc);
                }
                DiverProfileWindow profileWindow = diverDetail.GetComponent<DiverProfileWindow>();
                // Finds the first entry with this id, and the profile is built from it. Lock and
                // inventory values are reset after GetDiverInfo fills the rest.
                getDiverInfo diverInfo 
                    = getDiverList.Find(x => 
                        x.diver_id == getDiverID);
                SaveData.DiverInfo di = new SaveData.DiverInfo();
                DiversData.DiverData dda = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[getDiverID];
                di.DiverID = diverInfo.diver_id;
                di.Level = diverInfo.diver_level;
                SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(di);
                di.bLock = false;
                di.InventoryDID = 0;
                di.SkillLevel = diverInfo.diver_skill_level;
                di.overlap_count = diverInfo.diver_overlap_reinforce_count;
                DiverProfile dp = profileWindow.makeDiverProfileWithDiverInfoData(di, dda);
                profileWindow.initWithDiverProfile(dp);
                profileWindow.hideLock();
                profileWindow.showNew();
                profileWindow.callBack = selectCallbackDetail;
                SetWait(Seq, 20);
                // Recording the diver makes later checks treat it as seen.
                SaveData.UpdateGetDiverList(getDiverID);
                SubSeq = (int)EVENT_SEQ.GET_DIVER_PROFILE_WAITE;
                
                // Clears taps made before the window appeared, so only a tap on the window closes
                // it.
                bTouch = false;
            }
            else
            {
                SubSeq = (int)EVENT_SEQ.GET_DIVER_END;
            }
            break;

        case (int)EVENT_SEQ.GET_DIVER_PROFILE_WAITE:
            if (bTouch)
            {
                SubSeq = (int)EVENT_SEQ.GET_DIVER_END;
                bTouch = false;
            }
            break;
        case (int)EVENT_SEQ.GET_DIVER_LIST_RESULT:
            setResultDiverList();
            SubSeq = (int)EVENT_SEQ.GET_DIVER_LIST_WAIT;
            break;
        case (int)EVENT_SEQ.GET_DIVER_LIST_WAIT:
            if (bTouch)
            {
                SubSeq = (int)EVENT_SEQ.GET_DIVER_END_SYNC;
                SetWait(Seq, 30);
                bTouch = false;
            }
            break;
        case (int)EVENT_SEQ.GET_DIVER_END:
            if (nextResultDiver())
            {
                // A single draw ends directly. A multi draw first shows the summary grid.
                if (getDiverList.Count <= 1)
                {
                    SubSeq = (int)EVENT_SEQ.GET_DIVER_END_SYNC;
                }
                else
                {
                    SubSeq = (int)EVENT_SEQ.GET_DIVER_LIST_RESULT;
                }
            }
            else
            {
                SubSeq = (int)EVENT_SEQ.GET_DIVER_SET;
            }
            break;
        case (int)EVENT_SEQ.GET_DIVER_END_SYNC:
            // Continues only once the refresh requests queued in InitGachaInEvent are done and no
            // error is reported. It then turns the connecting popup back on and reloads the menu
            // through LOADVIEW, which fetches the gacha list again.
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
            {
                break;
            }
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
            {
                break;
            }
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
            releaseResultDiver();
            ChangeScreen("loadview");
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Runs as ERROR SubSeq 0: a one-button popup whose OK sends the ERROR value. selectCallback
    /// closes it and raises SubSeq from 1 to 2.
    /// </summary>
    void InitErrorPopup()
    {
        Menu.MenuSubRoot.OpenPopup((int)Menu.SUB_TASK.POP_1BUTTON);
        GameObject basePopup = transform.Find("../common_popup_1btn(Clone)").gameObject;
        ButtonObject bobj = basePopup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bobj != null)
        {
            bobj.callBackParam = (int)GACHA_SEQ.ERROR;
            bobj.callBack = selectCallback;
        }
        switch (ErrorID)
        {
        default:
        case (int)ERROR_ID.NETWORK_ERROR:
            MenuUtil.LabelText(basePopup, "pos/title_txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_title"));
            MenuUtil.LabelText(basePopup, "pos/txt",
                               SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_connect_net_txt"));
            break;
        }
        ++SubSeq;
    }

    /// <summary>
    /// SubSeq 2 restores the phase stored by callErrorPopup. A SELECT target is then replaced
    /// through ChangeScreen("loadview"), so the menu reloads from the gacha list request.
    /// </summary>
    void UpdateErrorPopup()
    {
        switch (SubSeq)
        {
        case 0:
            InitErrorPopup();
            break;
        case 1:
            break;
        case 2:
            Seq = ErrorPopupNextSeq;
            SubSeq = ErrorPopupNextSubSeq;
            switch (ErrorPopupNextSeq)
            {
            default:
                break;
            case (int)GACHA_SEQ.SELECT:
                ChangeScreen("loadview");
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Checks the end times of the listed gachas at most once per request_check_time of server
    /// time; gacha_check_time starts at 0, so the first call checks at once. If any end time is
    /// past, it sets bGachaListUpdate and returns without moving the check time, and Update then
    /// stops calling it while the flag is set.
    /// </summary>
    void checkGachaListUpdate()
    {
        long server_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
        long check_time = server_time - gacha_check_time;
        if (check_time > request_check_time)
        {
            foreach (GachaInfo info in gachaList)
            {
                SCAPI_GachaList._GACHA_DATA data = info.data;
                if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.gacha_end_at))
                {
                    bGachaListUpdate = true;
                    return;
                }
            }

            gacha_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
        }
    }

    /// <summary>
    /// The tutorial is on until save data records the tutorial draw. The views are built here, and
    /// the first Update starts at LOADVIEW.
    /// </summary>
    void Awake()
    {
        curBInfo = new ButtonInfo();
        detailRc = Resources.Load("diver_profile_window") as GameObject;
        SingletonMonoBehaviour<SoundManager> .Instance.PlayBGM(SoundManager.eBGM.D_2, 30);
        gachaTicketinfo = null;
        bTutorial = SaveData.Data.bTutorialGacha ? false : true;
        
        bTabMoving = false;
        initViews();
        Seq = (int)GACHA_SEQ.LOADVIEW;
    }

    /// <summary>
    /// Stored by callErrorPopup and read by the error popup phase.
    /// </summary>
    int ErrorID;
    int ErrorPopupNextSeq = (int)GACHA_SEQ.ERROR;
    int ErrorPopupNextSubSeq;

    /// <summary>
    /// Shared by SC_CHECK and SELECT as "setup already ran". UpdateSCCheck clears it when it hands
    /// over to select, and ChangeScreen("loadview") clears it as well.
    /// </summary>
    bool bInitialize;

    /// <summary>
    /// One phase step per frame. WAIT counts down until WaitCount drops below 0, so SetWait(x, 20)
    /// takes 21 frames and SetWait(x, 0) one frame.
    /// </summary>
    void Update()
    {
        switch ((GACHA_SEQ)Seq)
        {
        case GACHA_SEQ.WAIT:
            if (--WaitCount < 0)
            {
                Seq = BackSeq;
                WaitCount = 0;
            }
            break;
        case GACHA_SEQ.LOADVIEW:
            showView((int)GACHA_SEQ.SC_CHECK);
            break;
        case GACHA_SEQ.SC_CHECK:
            UpdateSCCheck();
            break;
        case GACHA_SEQ.SELECT:
            UpdateGachaSelect();
            break;
        case GACHA_SEQ.POPUP:
            UpdateGachaPopup();
            break;
        case GACHA_SEQ.STANDBY_ACTION:
            UpdateGachaStandbyAction();
            break;
        case GACHA_SEQ.IN_EVENT:
            UpdateGachaInEvent();
            break;
        case GACHA_SEQ.ERROR:
            UpdateErrorPopup();
            break;
        }

        // The expiry check is skipped during SC_CHECK (value 1), during the tutorial and once an
        // update has been flagged.
        if (Seq != 1 && !bTutorial  && !bGachaListUpdate)
        {
            checkGachaListUpdate();
        }
    }

    /// <summary>
    /// Compared against differences of ServerClient.ServerTime.
    /// </summary>
    long request_check_time = 20000;//ms

    private GachaHeader _gachaHeader;

    /// <summary>
    /// The header is made only when missing, but the three windows are created on every call; the
    /// rare window starts as current.
    /// </summary>
    void initViews()
    {
        bInitialize = false;
        if(null == objHeader){
            objHeader = NGUITools.AddChild(gameObject, Resources.Load(prefab_header) as GameObject);
            _gachaHeader = objHeader.GetComponent<GachaHeader>();
            ButtonsObject bo = objHeader.transform.Find("tabs").GetComponent<ButtonsObject>();
            bo.callBackParam = 0;
            bo.callBack = callBackChangeTab;
        }        
        tabRare = NGUITools.AddChild(gameObject, Resources.Load(prefab_window) as GameObject);
        tabNormal = NGUITools.AddChild(gameObject, Resources.Load(prefab_window) as GameObject);
        tabTicket = NGUITools.AddChild(gameObject, Resources.Load(prefab_window) as GameObject);
        curTab = tabRare;
    }

    void showView(int seq)
    {
        // The current tab's start trigger is skipped when a gacha web id is set. The zero-frame
        // wait then moves to the given phase on the next frame.
        objHeader.SendMessage("updateGemValues");
        MenuUtil.SetTrigger(objHeader, null, "start");
        if(string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID)){
            MenuUtil.SetTrigger(curTab, null, "start");
        }
        SetWait(seq, 0);
    }

    public void hideView()
    {
        MenuUtil.SetTrigger(objHeader, null, "end");
        MenuUtil.SetTrigger(curTab, null, "end");
    }

    /// <summary>
    /// Clears the expiry flag and the old list, locks the menu tabs and requests the gacha list.
    /// </summary>
    void InitSCCheck()
    {
        bGachaListUpdate = false;
        Menu.Instance.MenuTabLock = true;
        gachaList.Clear();
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA_LIST);
        bInitialize = true;
    }

    /// <summary>
    /// Waits while the server is busy, patch files are updating or an error is reported. When done,
    /// the list is filled only on an active connection with RESULT 1; otherwise select opens with
    /// an empty list.
    /// </summary>
    void UpdateSCCheck()
    {
        if (!bInitialize)
        {
            InitSCCheck();
        }
        else if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {			
            return;
        }
        else if (SingletonMonoBehaviour<ServerClient>.Instance.CheckUpdatePatchFiles("gacha"))
        {
            return;
        }
        else if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
        {
            return;
        }
        else
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                if (SCAPI_GachaList.Data.RESULT == 1)
                {
                    setGachaInfo();
                }
            }

            Menu.Instance.MenuTabLock = false;
            ChangeScreen("select");
            bInitialize = false;
        }
    }

    /// <summary>
    /// Keeps the save-data item with id 1002 in gachaTicketinfo, which the ticket counts read.
    /// Entries that are null or have id 0 or below are dropped. NORMAL entries are always kept.
    /// RARE and BEGINNER entries are kept only when being the tutorial gacha matches bTutorial:
    /// during the tutorial only id 4001, afterwards everything else. Other types are kept only
    /// outside the tutorial.
    /// </summary>
    void setGachaInfo()
    {
        if (SCAPI_GachaList.Data.GACHA_LIST != null)
        {
            gachaTicketinfo = SaveData.FindItem(1002);

            foreach (SCAPI_GachaList._GACHA_DATA data in SCAPI_GachaList.Data.GACHA_LIST)
            {
                if (data == null || data.id <= 0)
                {
                    continue;
                }

                GachaInfo gi = new GachaInfo();
                gi.data = data;
                switch (data.gacha_type)
                {
                case (int)GACHA_TYPE.NORMAL:
                    gachaList.Add(gi);
                    break;
                case (int)GACHA_TYPE.RARE:
                case (int)GACHA_TYPE.BEGINNER:
                    bool tutorial = gi.data.id == TUTORIAL_GACHA_ID;
                    if (bTutorial == tutorial)
                    {
                        gachaList.Add(gi);
                    }
                    break;
                default:
                    if (!bTutorial)
                    {
                        gachaList.Add(gi);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the tab lists, starts sending them to the windows and marks select as set up.
    /// </summary>
    void InitGachaSelect()
    {
        makeGachaList();
        StartCoroutine(setGachaList());
        bInitialize = true;
    }

    private List<GachaInfo> listGachaRare = new List<GachaInfo>();
    private List<GachaInfo> listGachaNormal = new List<GachaInfo>();
    private List<GachaInfo> listGachaTicket = new List<GachaInfo>();
    /// <summary>
    /// Sorts gachaList into the three tab lists. Beginner entries go to the front of the rare list,
    /// so with several the last one processed comes first. Other types, event ones included, go to
    /// the rare list when unlimited (limit 0) or while plays remain.
    /// </summary>
    void makeGachaList()
    {
        debug_print();
        listGachaRare.Clear();
        listGachaNormal.Clear();
        listGachaTicket.Clear();

        foreach (GachaInfo gi in gachaList)
        {
            if (gi.data.gacha_type == (int)GACHA_TYPE.NORMAL)
            {
                listGachaNormal.Add(gi);
            }
            else if (gi.data.gacha_type == (int)GACHA_TYPE.BEGINNER)
            {
                listGachaRare.Insert(0, gi);
            }
            else if (gi.data.gacha_type == (int)GACHA_TYPE.TICKET)
            {
                listGachaTicket.Add(gi);
            }
            else if (gi.data.gacha_play_limit_count == 0)
            {
                listGachaRare.Add(gi);
            }
            else 
            {
                // Multiplication binds first. Example: limit 10, gachaPlayCountOnce 3,
                // gacha_play_count_multiple 10 and gachaPlayCountMultiple 0 leave 7, so the entry
                // is kept; with gachaPlayCountMultiple 1 the result is -3 and the entry is
                // dropped.
                int playableAmount =
                    gi.data.gacha_play_limit_count
                    - gi.data.gachaPlayCountOnce
                    - gi.data.gacha_play_count_multiple
                    * gi.data.gachaPlayCountMultiple;

                    if(playableAmount > 0){
                        listGachaRare.Add(gi);
                    }
            }
        }
    }

    /// <summary>
    /// Sends the lists one window at a time, 0.1 seconds apart.
    /// </summary>
    IEnumerator setGachaList()
    {
        tabRare.SendMessage("setGachaInfo", listGachaRare);
        yield return new WaitForSeconds(0.1f);
        tabNormal.SendMessage("setGachaInfo", listGachaNormal);
        yield return new WaitForSeconds(0.1f);
        tabTicket.SendMessage("setGachaInfo", listGachaTicket);
        yield return null;
    }


    /// <summary>
    /// After setup, select only watches for an expired list and then shows the update popup.
    /// </summary>
    void UpdateGachaSelect()
    {
        if (!bInitialize)
        {
            InitGachaSelect();
        }
        else 
        {
            if (bGachaListUpdate)
            {
                setGachaPopup((int)POPUP_ID.UPDATE_GACHA_LIST);
                return;
            }
        }
    }


    /// <summary>
    /// Sorts the parameter by GACHA_SEQ ranges and ignores all input while the sub-menu is moving.
    /// </summary>
    public void selectCallback(int idx, int param)
    {
        if (Menu.MenuSubRoot.IsMoveMenu())
            return;
        
        if (param == (int)GACHA_SEQ.ERROR)
        {
            // Acts only while the error popup is waiting, so repeated taps are dropped.
            if (SubSeq == 1)
            {
                Menu.MenuSubRoot.ClosePopup();
                SubSeq++;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
        }
        else if ((int)GACHA_SEQ.SELECT <= param && param < (int)GACHA_SEQ.POPUP)
        {
            if (Seq != (int)GACHA_SEQ.SELECT)
            {
                return;
            }
            // The exact value inside this range is not used; the purchase itself comes from
            // curBInfo.
            if ((int)GACHA_SEQ.BUTTON_ST <= param && param < (int)GACHA_SEQ.BANNER_ST)
            {
                // 通常召喚
                ButtonInfo b = curBInfo;

                // In the tutorial only a single draw of the tutorial gacha proceeds, straight to
                // the draw without a confirmation.
                if (bTutorial)
                {
                    if (b.master_id == TUTORIAL_GACHA_ID && 1 == b.gacha_count)
                    {
                        SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
                        ChangeScreen("standby_action");
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                    }
                }
                else if (b.bAccess)
                {
                    setGachaPopup((int)POPUP_ID.NORMAL_CHECK);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                }
                else if (b.usePointType != (int)POINT_TYPE.TICKET && b.point < b.costMax)
                {
                    switch (b.gacha_type)
                    {
                    case (int)GACHA_TYPE.NORMAL:
                        break;

                    case (int)GACHA_TYPE.RARE:
                    case (int)GACHA_TYPE.EVENT_RARE:
                    case (int)GACHA_TYPE.BEGINNER:
                    case (int)GACHA_TYPE.TICKET:
                        setGachaPopup((int)POPUP_ID.NO_DC_POINT);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
                        break;
                    default:
                        break;
                    }
                }
            }
            else if ((int)GACHA_SEQ.BANNER_ST <= param && param < (int)GACHA_SEQ.POPUP)
            {
                // Example: param 10002 uses banners[2]. Entries reading "error" are not opened.
                int idx_n = param - (int)GACHA_SEQ.BANNER_ST;
                if(banners[idx_n].ToString() != "error" ){
                    Menu.MenuSubRoot.OpenPopup(
                        (int)Menu.SUB_TASK.WEB_VIEW,
                        banners[idx_n].ToString(),
                        true);
                }
            }
        }
        else if ((int)GACHA_SEQ.POPUP <= param && param < (int)GACHA_SEQ.STANDBY_ACTION)
        {
            // Choices count only while the popup waits at SubSeq 1. After closing, the 20-frame
            // wait passes and SubSeq 2 applies the choice.
            if (SubSeq == 1)
            {
                popupSelect = param - (int)GACHA_SEQ.POPUP;
                switch (popupIndex)
                {
                case (int)POPUP_ID.NORMAL_CHECK:
                case (int)POPUP_ID.CARD_OVER:
                case (int)POPUP_ID.NO_GC_POINT:
                case (int)POPUP_ID.UPDATE_GACHA_LIST:
                default:
                    if (param == (int)GACHA_SEQ.POPUP)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                    }
                    break;
                case (int)POPUP_ID.NO_DC_POINT:
                    // In the shop popup the first button is "no", so its sounds are the reverse of
                    // the other popups'.
                    if (param == (int)GACHA_SEQ.POPUP)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    }
                    break;
                }
                Menu.MenuSubRoot.ClosePopup();
                SetWait(Seq, 20);
                SubSeq++;
            }
        }
        else if ((int)GACHA_SEQ.STANDBY_ACTION <= param && param < (int)GACHA_SEQ.IN_EVENT)
        {
            // 召喚演出中にボタンで不具合を防止
        }
        else if ((int)GACHA_SEQ.IN_EVENT <= param && param < (int)GACHA_SEQ.GOTO_SHOP)
        {
            // Only exactly 30001 counts as a tap; the sound plays on the first tap only.
            if (param == (int)GACHA_SEQ.IN_EVENT)
            {
                if (!bTouch)
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                bTouch = true;
            }
        }
        else if ((int)GACHA_SEQ.GOTO_SHOP <= param && param < (int)GACHA_SEQ.END)
        {
            ChangeScreen("go_to_shop");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
        }
    }

    /// <summary>
    /// Closes the profile window and counts as a tap, which GET_DIVER_PROFILE_WAITE acts on.
    /// </summary>
    public void selectCallbackDetail(int idx, int param)
    {
        bTouch = true;
        if (diverDetail != null)
        {
            Destroy(diverDetail);
            diverDetail = null;
        }
        SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
    }

    /// <summary>
    /// A skip is also a tap, so the waiting step both moves on and latches bSkipBefore.
    /// </summary>
    public void cbOnButtonSkip(int idx, int param)
    {
        if (!bTouch)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        bTouch = true;
        bSkip = true;
    }

    /// <summary>
    /// SubSeq is reset first, but while Seq is WAIT the tag is ignored, so a call made during a
    /// wait only resets SubSeq. END has no case in Update, so the state machine stops there after a
    /// leaving tag.
    /// </summary>
    void ChangeScreen(string tag)
    {
        SubSeq = 0;
        if (Seq == (int)GACHA_SEQ.WAIT)
        {
            return;
        }
        if (tag == "loadview")
        {
            bInitialize = false;
            Seq = (int)GACHA_SEQ.LOADVIEW;
        }
        else if (tag == "select")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Menu.SUB_TASK.GACHA_SELECT);
            Menu.Instance.ActiveFooter(true);
            Menu.MenuSubRoot.ActiveFillBG(false);
            Seq = (int)GACHA_SEQ.SELECT;
        }
        else if (tag == "popup")
        {
            Seq = (int)GACHA_SEQ.POPUP;
        }
        else if (tag == "standby_action")
        {
            Seq = (int)GACHA_SEQ.STANDBY_ACTION;
            hideView();
        }
        else if (tag == "in_event")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Menu.SUB_TASK.GACHA_IN);
            Menu.Instance.ActiveFooter(false);
            Menu.MenuSubRoot.ActiveFillBG(true);
            Seq = (int)GACHA_SEQ.IN_EVENT;
        }
        else if (tag == "go_to_shop")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Menu.SUB_TASK.SHOP, false, 20);
            Menu.Instance.bShopDCMode = true;
            SubSeq = 0;
            Seq = (int)GACHA_SEQ.END;
        }
        else if (tag == "go_to_powerup")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Menu.SUB_TASK.BASE_CAMP);
            Seq = (int)GACHA_SEQ.END;
        }
        else if (tag == "go_to_diverview")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Menu.SUB_TASK.DIVERS_VIEW);
            Menu.Instance.bDiversViewSellMode = true;
            Seq = (int)GACHA_SEQ.END;
        }
        else if (tag == "back_to_home")
        {
            Menu.MenuSubRoot.ChangeMenu((int)Menu.SUB_TASK.HOME);
            SubSeq = 0;
            Seq = (int)GACHA_SEQ.END;
        }
    }

    /// <summary>
    /// Maps a tag to its sub-task and asks whether it is active. "popup" is always true, and
    /// unknown tags test index 0.
    /// </summary>
    bool isScreen(string tag)
    {
        int menuIdx = 0;
        if (tag == "select")
        {
            menuIdx = (int)Menu.SUB_TASK.GACHA_SELECT;
        }
        else if (tag == "popup")
        {
            return true;
        }
        else if (tag == "standby_action")
        {
            menuIdx = (int)Menu.SUB_TASK.GACHA;
        }
        else if (tag == "in_event")
        {
            menuIdx = (int)Menu.SUB_TASK.GACHA_IN;
        }
        else if (tag == "result_event")
        {
            menuIdx = (int)Menu.SUB_TASK.GACHA_RESULT;
        }

        return Menu.MenuSubRoot.IsMenuTask(menuIdx);
    }

    /// <summary>
    /// Destroys every object created for the current reveal step and empties the list.
    /// </summary>
    void releaseObjects()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            Destroy(objects[i]);
        }
        objects.Clear();
    }

    /// <summary>
    /// Builds and records a button's state. bAccess means point &gt;= costMax, e.g. 300 points
    /// against a cost of 500 shows the gray overlay and hides both lights. The label joins the
    /// cost, the rate text and the "gr_use_btn" message.
    /// </summary>
    ButtonInfo setButtonInfo(GameObject parent, string path, int master_id, int point, int costMax, string rate, int callbackID, int usePointType, bool bCardMax, int gacha_count, int gacha_type)
    {
        ButtonInfo b = new ButtonInfo();
        b.guid 			= callbackID;
        b.point 		= point;
        b.costMax 		= costMax;
        b.bAccess 		= (point >= costMax) ? true : false;
        b.usePointType 	= usePointType;
        b.gacha_count 	= gacha_count;
        b.master_id 	= master_id;
        b.gacha_type 	= gacha_type;
        b.bobj 			= parent.transform.Find(path).gameObject;
        if (b.bobj != null)
        {
            MenuUtil.Active(b.bobj, "btn_gray", 	b.bAccess ? false : true);
            MenuUtil.Active(b.bobj, "light2",		b.bAccess ? true : false);
            MenuUtil.Active(b.bobj, "light",		b.bAccess ? true : false);
            ButtonObject bo = b.bobj.GetComponent<ButtonObject>();
            bo.callBackParam = callbackID;
            bo.callBack = selectCallback;

            MenuUtil.LabelText(b.bobj, "info_txt", costMax.ToString() + rate + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_use_btn"));
        }
        buttons.Add(b);
        return b;
    }

    List<GameObject> objects = new List<GameObject>();
    List<string> banners = new List<string>();

    /// <summary>
    /// グローバルで配列を持っておき、gachaIDで該当情報取り出し
    /// </summary>
    /// <returns>The gacha info D.</returns>
    /// <param name="id">Identifier.</param>
    GachaInfo GetGachaInfoID(int id)
    {
        foreach (GachaInfo info in gachaList)
        {
            if (info.data.id == id)
            {
                return info;
            }
        }
        // Returns null when no entry has the id.
        return null;
    }

    #region popup
    /// <summary>
    /// While Seq is WAIT, ChangeScreen keeps the current phase, so only popupIndex and SubSeq
    /// change.
    /// </summary>
    void setGachaPopup(int popupID)
    {
        popupIndex = popupID;
        ChangeScreen("popup");
    }
    #endregion

    /// <summary>
    /// Sets Seq directly, so it works even during a wait. The next phase and sub-step are stored
    /// for UpdateErrorPopup.
    /// </summary>
    void callErrorPopup(int error_id, int next_seq, int next_subseq)
    {
        ErrorID = error_id;
        ErrorPopupNextSeq = next_seq;
        ErrorPopupNextSubSeq = next_subseq;
        Seq = (int)GACHA_SEQ.ERROR;
        SubSeq = 0;
    }

    /// <summary>
    /// Update restores nextSeq once Count frames plus one have passed.
    /// </summary>
    void SetWait(int nextSeq, int Count)
    {
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)GACHA_SEQ.WAIT;
    }

    void debug_print()
    {
        foreach (GachaInfo info in gachaList)
        {
            SCAPI_GachaList._GACHA_DATA data = info.data;
        }
    }
    
    /// <summary>
    /// Seq is the current GACHA_SEQ phase, BackSeq the phase a wait returns to, and SubSeq the step
    /// inside the current phase.
    /// </summary>
    private int Seq = 0;
    private int BackSeq = 0;
    private int WaitCount = 0;
    private int SubSeq = 0;
    // イベント
    private int getDiverID = 0;
    private int getDiverLevel = 1;
    private int getDiverOverDive = 0;
    /// <summary>
    /// Index into getDiverList of the diver being revealed; reset for each draw.
    /// </summary>
    private int getIndex = 0;
    /// <summary>
    /// Set by the tap callbacks and consumed by the IN_EVENT steps; bSkip marks a tap that came
    /// from the skip button.
    /// </summary>
    private bool bTouch = false;
    private bool bSkip = false;
    /// <summary>
    /// Stays true for the rest of a draw once skip is pressed.
    /// </summary>
    private bool bSkipBefore = false;
    
    /// <summary>
    /// newDiverList holds only the entries of getDiverList that save data marked new when the reply
    /// arrived.
    /// </summary>
    private List<getDiverInfo> newDiverList = new List<getDiverInfo>();
    private List<getDiverInfo> getDiverList = new List<getDiverInfo>();
    
    public class getDiverInfo
    {
        public int diver_id;
        public int diver_level;
        public int diver_skill_level;
        public int diver_overlap_reinforce_count;
        public string diverImageName;
        public int diver_life_promote;
        public int diver_attack_promote;
        public int diver_heal_promote;
    }
    private List<GachaInfo> gachaList = new List<GachaInfo>();
    private GameObject detailRc;
    private GameObject diverDetail;

    private int popupIndex;

    private int popupSelect;

    /// <summary>
    /// Ticket item found in setGachaInfo, or null when none was found; the ticket counts read 0
    /// then.
    /// </summary>
    private SaveData.ItemInfo gachaTicketinfo;

    private bool bTutorial;

    /// <summary>
    /// Set when a listed gacha has ended. It blocks further draws through the update popup and is
    /// cleared in InitSCCheck.
    /// </summary>
    private bool bGachaListUpdate = false;
    private long gacha_check_time = 0;
    public enum Tabs {
        Premium = 0,
        Normal = 1,
        Ticket = 2,
    }

    /// <summary>
    /// Header tab index 1 opens premium, 2 normal and 3 ticket; other values are ignored and leave
    /// the lock unset.
    /// </summary>
    public	void callBackChangeTab(int idx,int param){
        if(bTabMoving)	return;
        switch (idx){
        case 1:
            bTabMoving = true;
            StartCoroutine(showPremiumWindow());
            break;
        case 2:
            bTabMoving = true;
            StartCoroutine(showNormalWindow());
            break;
        case 3:
            bTabMoving = true;
            StartCoroutine(showTicketWindow());
            break;
        }
    }
    /// <summary>
    /// Hides the old window, shows the new one after 0.3 seconds, then waits 0.5 seconds before
    /// allowing another switch. curTab still points at the old window during the first 0.3 seconds.
    /// </summary>
    IEnumerator showPremiumWindow(){
        objHeader.SendMessage("onTabPremium");
        curTab.SendMessage("hideWindow");
        yield return new WaitForSeconds(0.3f);
        tabRare.SendMessage("showWindow");
        curTab = tabRare;
        yield return new WaitForSeconds(0.5f); 
        bTabMoving	= false;       
        yield return null;
    }
    IEnumerator showNormalWindow(){
        objHeader.SendMessage("onTabNormal");
        curTab.SendMessage("hideWindow");
        yield return new WaitForSeconds(0.3f);
        tabNormal.SendMessage("showWindow");
        curTab = tabNormal;
        yield return new WaitForSeconds(0.5f);        
        bTabMoving	= false;     
        yield return null;
    }
    IEnumerator showTicketWindow(){
        objHeader.SendMessage("onTabTicket");
        curTab.SendMessage("hideWindow");
        // Opening the ticket tab also hides its badge.
        setTicketTabBadge(false);
        yield return new WaitForSeconds(0.3f);
        tabTicket.SendMessage("showWindow");
        curTab = tabTicket;
        yield return new WaitForSeconds(0.5f);        
        bTabMoving	= false;     
        yield return null;
    }

    /// <summary>
    /// Ignored while the current window's scroll view is being dragged. A null info keeps the
    /// previous curBInfo. The window's param is offset into the button range, so 0 becomes 4.
    /// </summary>
    public void onGachaButton(GachaRoot.ButtonInfo info, int param)
    {
        UIScrollView obj = curTab.GetComponent<GachaWindow>().GetUIScrollView();
        if (obj.isDragging) {
            return;
        }

        if(info != null){
            curBInfo = info;
        }        
         selectCallback(0, param + (int)GACHA_SEQ.BUTTON_ST);
    }

    public bool isTutorial(){
        return bTutorial;
    }
    public int getTutorialID(){
        return TUTORIAL_GACHA_ID;
    }

    /// <summary>
    /// Returns 0 when no ticket item was found.
    /// </summary>
    public int getGachaTicketNum(){
        return (gachaTicketinfo == null)? 0 : gachaTicketinfo.ItemNum;
    }

    /// <summary>
    /// go is only compared with curTab. The new tab is chosen by toggling, rare to normal and
    /// anything else to rare, and the header is told which one.
    /// </summary>
    public void changeTab(GameObject go){
        if(curTab == go) return;
        curTab = (curTab == tabRare)? tabNormal:tabRare;
        _gachaHeader.changeTab((curTab == tabRare)? GachaHeader.Tabs.Premium : GachaHeader.Tabs.Normal);
    }

    /// <summary>
    /// Shows or hides the badge on the header's ticket tab.
    /// </summary>
    public void setTicketTabBadge(bool flag){
        MenuUtil.Active(objHeader, "tabs/pos/tab_ticket/badge_root", flag);
    }
}
