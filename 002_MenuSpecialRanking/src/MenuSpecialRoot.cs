/*
 * Runs the special-quest menu as a per-frame state machine. Update dispatches on Seq. Each screen
 * handler advances SubSeq: it builds its rows once its sub-menu is active, then polls for closed
 * events and ended time events. Term, week, key-locked and substory EventInfo lists are filled
 * from server results on first use and reused afterwards. SCENEQUENCE numbers double as button
 * parameters that selectCallback decodes by range into list and level indices. Server calls run in
 * SC_REQ_* states and popups in POPUP through stored delegates. ChangeScreen changes Seq and the
 * sub-menu. Choosing a level copies it into GlobalParamObject, which the SC_CHECK state reads back
 * on the next entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//=============================================================================
/**
 *	@file	MenuSpecialRoot.cs
 *	@brief	スペシャルメニューのRootScript
 */
//=============================================================================
public class MenuSpecialRoot : MonoBehaviour
{
    //=========================================================================
    public enum POPUP_ID
    {
        /// <summary>
        /// Values go into PopupID through callPopup. InitPopup chooses the prefab by value
        /// (one-button, two-button, three-button or small one-button), then fills the texts, the
        /// actionButton delegates and the button wiring for that value.
        /// </summary>
        NONE,
        NETWORK_ERROR,
        CARD_OVER,
        AP_EMPTY,
        COST_APMAX_OVER,
        CARD_FRAME_BUY,
        CARD_FRAME_BUY_OK,
        CARD_FRAME_BUY_OVER,
        AP_HEAL_OK,
        UPDATE_STAGE_INFO,
        KEY_NOT_HAVE,
        CONFIRM_BUY_KEY,
        CONFIRM_USE_KEY,
        KEY_BUY_OK,
    };
    //---------------------------------------------------------
    private enum SCENEQUENCE : int
    {
        /// <summary>
        /// Each value has two roles. Update switches on it as a state, and buttons carry it as
        /// callBackParam, which selectCallback decodes by range. POPUP up to WAITE (-10 to -2)
        /// encode popup button slots. SPECIAL_ST plus an index is a master row, LEVEL_ST plus an
        /// index is a level row, and the SUBSTORY_MASTER_SELECT and SUBSTORY_LEVEL_SELECT values
        /// plus an index are the substory rows. Inserting or renumbering a value between two range
        /// bounds changes how existing button parameters decode.
        /// </summary>
        POPUP = -10,
        WAITE = -1,
        SC_CHECK = 0,
        TOP = 1,
        SELECT = 2,
        /// <summary>
        /// Master rows send SPECIAL_ST plus their index, so row 0 sends 3. selectCallback decodes
        /// anything from 3 up to 9999 as a master row index.
        /// </summary>
        SPECIAL_ST = 3,
        LEVEL_SEL = 10000,
        /// <summary>
        /// Shares 10000 with LEVEL_SEL. The level screen's back button therefore carries the same
        /// number as the level state, and selectCallback treats a parameter of exactly 10000 as
        /// back. In Update the LEVEL_SEL case covers both names.
        /// </summary>
        LEVEL_SEL_BACK = 10000,
        LEVEL_SEL_DETAIL = 10001,
        LEVEL_SEL_RECOLLECTION = 10002,
        /// <summary>
        /// Level rows send LEVEL_ST plus their index. For example, the third row sends 10005 and
        /// selectCallback subtracts 10003 to get 2. Rows must stay below SPECIAL_RECOLLECTION
        /// (10103), so at most 100 level rows decode as levels.
        /// </summary>
        LEVEL_ST = 10003,
        SPECIAL_RECOLLECTION = 10103,
        SPECIAL_RECOLLECTION_BACK = 10104,
        WEEK_MASTER_SELECT = 10105,
        WEEK_LEVEL_SELECT = 10106,
        KEY_LOCK_MASTER_SELECT = 10107,
        KEY_LOCK_LEVEL_SELECT = 10108,
        SUBSTORY_TOP = 10109,
        SUBSTORY_RECOLLECTION_SELECT = 10110,
        /// <summary>
        /// Substory master rows send 10111 plus their index. Values below SUBSTORY_LEVEL_TOP
        /// (10211) decode as rows, so the first row sends 10111 and yields selectStage 0.
        /// </summary>
        SUBSTORY_MASTER_SELECT = 10111,
        SUBSTORY_LEVEL_TOP = 10211,
        /// <summary>
        /// Substory level rows send 10212 plus their index. Everything from 10212 up to 19999
        /// decodes as a substory level index, and 10211 itself is that screen's back button.
        /// </summary>
        SUBSTORY_LEVEL_SELECT = 10212,
        SUBSTORY_CONDITION_POPUP = 10312,
        SUBSTORY_RECOLLECTION = 10313,
        /// <summary>
        /// Every state from here to SC_REQ_SUBSTORY_LEVEL_UPDATE runs UpdateScReq. It sends the
        /// request on SubSeq 0 and, once the server client is idle, reads the result that matches
        /// the state.
        /// </summary>
        SC_REQ_AP_HEAL = 20000,
        SC_REQ_AP_HEAL_ITEM = 20001,
        SC_REQ_KEY_ITEM = 20002,
        SC_REQ_DFRAME = 20003,
        SC_REQ_TERM_MASTER_UPDATE = 20004,
        SC_REQ_TERM_LEVEL_UPDATE = 20005,
        SC_REQ_WEEK_MASTER_UPDATE = 20006,
        SC_REQ_WEEK_LEVEL_UPDATE = 20007,
        SC_REQ_KEY_LOCK_MASTER_UPDATE = 20008,
        SC_REQ_KEY_LOCK_LEVEL_UPDATE = 20009,
        SC_REQ_SUBSTORY_MASTER_UPDATE = 20010,
        SC_REQ_SUBSTORY_LEVEL_UPDATE = 20011,
        /// <summary>
        /// Set when control leaves this menu: home, shop, power-up, diver view, briefing, dream
        /// masters, or an opening scenario. Update has no case for it, so the root does nothing
        /// afterwards.
        /// </summary>
        END = 99999,
    };
    //---------------------------------------------------------
    public enum TIME_EVENT : int
    {
        /// <summary>
        /// The integer values key both iconTable and each level's tevents dictionary. NONE has no
        /// icon entry. Each MID/BIG pair shares one prefab and differs only in which arrow child
        /// setTimeEventIcon turns on.
        /// </summary>
        NONE,
        GOBBLE_UP_AP_DOWN,      // 踏破時APダウン
        GET_COIN_UP,            // コインアップ
        GET_EXP_UP,             // ランク経験値アップ
        GET_DROP_UP_MID,        // 報酬ドロップ大
        GET_DROP_UP_BIG,        // 報酬ドロップ特大
        GET_TBOX_DROP_UP_MID,   // 宝箱欠片ドロップアップ(中位)
        GET_TBOX_DROP_UP_BIG,   // 宝箱欠片ドロップアップ(高位)
    }
    //---------------------------------------------------------
    private enum SceneTag : int
    {
        /// <summary>
        /// Arguments for ChangeScreen. The *_BACK_TO_LEVEL tags re-enter a level state at SubSeq 1,
        /// which keeps the rows already built and goes straight to the AP refresh instead of
        /// rebuilding. The REQUEST_* tags only switch to an SC_REQ_* state and touch no sub-menu.
        /// </summary>
        SPECIAL_TOP = 0,
        SPECIAL_MASTER_SELECT,
        SPECIAL_LEVEL_SELECT,
        SPECIAL_RECOLLECTION,

        SPECIAL_BACK_TO_SELECT,
        SPECIAL_BACK_TO_LEVEL,

        WEEK_MASTER_SELECT,
        WEEK_LEVEL_SELECT,

        WEEK_BACK_TO_LEVEL,

        KEY_LOCK_MASTER_SELECT,
        KEY_LOCK_LEVEL_SELECT,

        SPECIAL_BACK_TO_KEY_LOCK_MASTER,
        KEY_LOCK_BACK_TO_LEVEL,

        SUBSTORY_MASTER_SELECT,
        SUBSTORY_LEVEL_SELECT,
        SUBSTORY_RECOLLECTION,
        SUBSTORY_BACK_TO_LEVEL,

        REQUEST_AP_HEAL,
        REQUEST_AP_HEAL_TIME,
        REQUEST_DIVER_FRAME,
        REQUEST_KEY_ITEM,
        REQUEST_TERM_MASTER_UPDATE,
        REQUEST_TERM_LEVEL_UPDATE,
        REQUEST_WEEK_MASTER_UPDATE,
        REQUEST_WEEK_LEVEL_UPDATE,
        REQUEST_KEY_LOCK_MASTER_UPDATE,
        REQUEST_KEY_LOCK_LEVEL_UPDATE,
        REQUEST_SUBSTORY_MASTER_UPDATE,
        REQUEST_SUBSTORY_LEVEL_UPDATE,

        BACK_TO_HOME,
        GO_TO_SHOP,
        GO_TO_POWER_UP,
        GO_TO_DIVER_VIEW,
        GO_TO_BRIEFING,
        GO_TO_DREAM_MASTERS
    };
    //=========================================================================
    /// <summary>
    /// イベントデータ
    /// </summary>
    public class EventMasterData
    {
        // マスタ
        public int id;
        /// <summary>
        /// One event master as shown in a list row. SetEventMaster, SetWeekMaster and
        /// SetSubstoryMasterAPIResult copy it from the matching server master response, and each
        /// fills a different subset of these fields.
        /// </summary>
        public int enable_weekday;
        public string title;
        public string sub_title;
        public int stage_attribution;
        public long event_start_at;
        public long event_close_at;
        public int enable_flag;
        public int ip_flag;
        public string banner_url;
        public int banner_info_enable;
        public string banner_info_url;
        public string banner_info_link_url;
        /// <summary>
        /// Sort key for compareOrder; a larger order_no is listed first. The week list is not
        /// sorted and never sets this field.
        /// </summary>
        public int order_no;

        //リクエスト
        public bool isAllStageClear;
        /// <summary>
        /// Zero shows the row's "new" marker. setSpecialList and SetSubstoryList both test it.
        /// </summary>
        public int playCountTotal;

        // キー、キーロック
        public int key_id;
        public bool isKeyHold;

        public int master_type;

        /// <summary>
        /// Item id looked up in the game item list to colour the row's lock icon with that item's
        /// sprite colour.
        /// </summary>
        public int unlock_key_id;
        private int _unlock_key_flag;
        public bool is_lock;
        public int unlock_key_shop_item_flag;
        public int unlock_key_shop_item_id;
        public int unlock_key_shop_item_price;
        public int key_item_amount;

        // シナリオ
        public bool opening_flag;
        /// <summary>
        /// When opening_flag is set and this flag is false, OpeningEventCheck plays the opening
        /// scenario instead of showing the level list. Both flags come from the level response, not
        /// the master response.
        /// </summary>
        public bool scenario_view_flag;

        // サーバ通信後に読み込み
        public int event_close_time_view_flag = 1;

        // 呪文
        public int unlock_key_flag
        {
            // The setter also recomputes is_lock: a value of 1 locks the entry and any other value
            // unlocks it. is_lock is public and can be written on its own, so the two can differ
            // later; selectCallback reads both.
            get { return _unlock_key_flag; }
            set {
                _unlock_key_flag = value;
                is_lock = (value == 1);
            }
        }
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// ステージ難易度
    /// </summary>
    public class EventStageLevelData
    {
        public string title;
        public string sub_title;
        /// <summary>
        /// Matched against GlobalParamObject.EventStageID in SetReturnDatas to restore the level
        /// selection. It is also the key under which scenario titles are stored.
        /// </summary>
        public int stage_id;
        /// <summary>
        /// setStageInfo writes this as GlobalParamObject.EventMasterID. SetReturnDatas later
        /// compares that value with master.id to find the event again.
        /// </summary>
        public int stage_master_id;
        /// <summary>
        /// Sort key for compareLevel; higher grades are listed first, so index 0 is the highest
        /// grade after sorting.
        /// </summary>
        public int grade_type;
        /// <summary>
        /// Current AP cost. checkLevelTimeEvent resets it to use_ap_default when the AP-down time
        /// event for this level has ended, and the level checks in selectCallback compare it with
        /// the player's AP.
        /// </summary>
        public int use_ap;
        public int stage_attribution;
        public int get_coin;
        public int get_rank_exp;
        public int get_diver_exp;
        public int playCount;
        /// <summary>
        /// Drives the clear marker and the initial scroll position. For term and week events
        /// without a key, it also decides which rows may be chosen in setLevelList.
        /// </summary>
        public int clearCount;
        public string banner;
        /// <summary>
        /// setStageInfo stores it as GlobalParamObject.EventStageName for the stage that follows.
        /// </summary>
        public string ai;
        /// <summary>
        /// A value above zero shows the "no_continue" marker and makes setStageInfo turn continues
        /// off for the stage.
        /// </summary>
        public int continue_flag;
        public int continue_cost;
        public int use_ap_default;
        public string scenario_title;
        public string scenario_description;
        public List<int> scenario_divers;

        /// <summary>
        /// Only SetSubstoryLevelAPIResult fills this flag. SetSubstoryLevelList uses it as the
        /// row's selectable state instead of the clear-count rule.
        /// </summary>
        public bool isStageUnlock;/**<ステージ開放フラグ*/

        // サーバ通信後に読み込み
        public Dictionary<int, TimeEventData> tevents = new Dictionary<int, TimeEventData>();
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// タイムイベント詳細
    /// </summary>
    public class TimeEventData
    {
        /// <summary>
        /// getTimeEventData sets it true when built from an entry that is switched on, and
        /// checkLevelTimeEvent sets it false once disable_time has passed. Inactive entries get no
        /// icon and are not counted for icon placement.
        /// </summary>
        public bool active;
        public int event_id;
        public int event_amount;
        public int enable_time;
        /// <summary>
        /// checkLevelTimeEvent adds this to the request day times 10000 and compares the result
        /// against day*10000 + hour*100 + minute.
        /// </summary>
        public int disable_time;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// イベント詳細
    /// </summary>
    public class EventInfo
    {
        // リクエスト時間
        public DateTime RequestedTime;

        // マスタ部分
        public EventMasterData master = new EventMasterData();
        // ステージ部分
        public List<EventStageLevelData> levels = new List<EventStageLevelData>();

    }

    /// <summary>
    /// スペシャルデータ
    /// </summary>
    public class SpecialData
    {
        /// <summary>
        /// One built list row: the instantiated object, the end-time object and its label, and the
        /// time-event icons keyed by TIME_EVENT value, which checkLevelTimeEvent hides when their
        /// event ends.
        /// </summary>
        public int id;
        public GameObject obj;
        public GameObject timeObj;
        public UILabel timeTxt;

        // タイムイベント
        public Dictionary<int, GameObject> icon_list = new Dictionary<int, GameObject>();
    };

    //=========================================================================

    /// <summary>
    /// 情報更新チェック間隔
    /// </summary>
    public const int request_check_time = 20000;

    /// <summary>
    /// seq holds the current SCENEQUENCE value. BackSeq is where WAITE returns once WaitCount drops
    /// below zero, and SubSeq is the step inside the current state, which every handler switches
    /// on.
    /// </summary>
    private int seq;
    private int BackSeq;
    private int SubSeq;
    private int WaitCount;

    /// <summary>
    /// Row layout: row n sits at y = grid_sy + n * grid_dy, so row 0 is at 90, row 1 at -100 and
    /// row 2 at -290. Master, level and substory rows all use this layout.
    /// </summary>
    private float grid_sx = 0.0f;
    private float grid_sy = 90.0f;
    private float grid_dy = -190.0f;

    /// <summary>
    /// Row prefabs instantiated under a scroll view by NGUITools.AddChild: listObj for master rows
    /// and listObj2 for level rows.
    /// </summary>
    [SerializeField] private GameObject listObj;
    [SerializeField] private GameObject listObj2;

    /// <summary>
    /// 選択した項目のインデックス
    /// </summary>
    private int selectStage;
    /// <summary>
    /// Index into the levels of the event at selectStage. A row click, SetReturnDatas and every
    /// level-screen build (which resets it to 0) set it. setStageInfo and the popup follow-up
    /// actions read it.
    /// </summary>
    private int selectLevel;

    /// <summary>
    /// InitSpecialSelect sets it from Seq. After a master row click, selectCallback uses it to
    /// choose between the week and term level paths for rows without a key lock.
    /// </summary>
    private bool isSelectWeek;

    /// <summary>
    /// ServerTime of the last expiry pass over the master list and the selected level list. Both
    /// start at 0, so the first pass runs on the first frame of the polling step.
    /// </summary>
    private long master_check_time;
    private long level_check_time;

    /// <summary>
    /// リスト情報
    /// </summary>
    public List<EventInfo> master_events = new List<EventInfo>();
    /// <summary>
    /// Each list is built once from a master response and then reused while this object lives.
    /// GetEventList chooses among the four lists by the current state, or by the saved state while
    /// a popup is showing.
    /// </summary>
    public List<EventInfo> m_weekEvents = new List<EventInfo>();
    public List<EventInfo> m_keyLockEvents = new List<EventInfo>();
    public List<EventInfo> m_substoryEvents = new List<EventInfo>();
    /// <summary>
    /// Rows of the current master screen and level screen, appended in the same order as the events
    /// or levels they show. Index i here is the row for index i of that list, and the polling code
    /// depends on that.
    /// </summary>
    private List<SpecialData> specil_lists = new List<SpecialData>();
    private List<SpecialData> level_lists = new List<SpecialData>();

    /// <summary>
    /// The active popup, the chosen button slot (0 to 3, set by selectCallback), and the delegate
    /// for each slot. UpdatePopup runs the delegate once the popup has closed and the wait has
    /// ended.
    /// </summary>
    private int PopupID;
    private int ErrorSelect;
    private Action actionButton0 = null;
    private Action actionButton1 = null;
    private Action actionButton2 = null;
    private Action actionButton3 = null;

    /// <summary>
    /// At most this many time events are kept per level by getTimeEventData, and at most this many
    /// icon slots (connect_01 to connect_05) are filled per row.
    /// </summary>
    private int TIME_EVENT_MAX = 5;
    /// <summary>
    /// Maps a TIME_EVENT value to its icon prefab. Awake fills it, and setTimeEventIcon
    /// instantiates icons from it.
    /// </summary>
    private Dictionary<int, GameObject> iconTable = new Dictionary<int, GameObject>();
	
    // 節目シナリオタイトル表示用辞書
    public static Dictionary<int, string> m_scenarioTitles = new Dictionary<int, string>();

    //---------------------------------------------------------
    // BACKで戻る場合のSeq格納用変数
    private int m_backSeq;

    /// <summary>
    /// Shared parameters that outlive this menu: stage type, ids, key-lock state and stage info.
    /// setStageInfo writes them, and UpdateServerClientCheck reads them back when the menu starts
    /// again.
    /// </summary>
    private GlobalParamObject m_global;

    /// <summary>
    /// Prefab for the condition popup shown when a locked substory level is tapped.
    /// m_substoryConditionPopup holds the live instance until Update sees it stop running and
    /// destroys it.
    /// </summary>
    [SerializeField] private GameObject m_substoryPopupObject;
    private RailMap.SubstoryPopup m_substoryConditionPopup;
    //---------------------------------------------------------
    /// <summary>
    /// Rootのシーケンス
    /// </summary>
    private int Seq
    {
        // Plain accessor over seq; every state change in this class goes through it.
        get
        {
            return seq;
        }
        set
        {
            seq = value;
        }
    }

    //=========================================================================
    //ここから処理用メソッド
    //-------------------------------------------------------------------------
    /// <summary>
    /// MonoBehaviour
    /// </summary>
    private void Awake()
    {
        // Icons are loaded once per instance and looked up by TIME_EVENT value when level rows are
        // built. The drop and treasure-box prefabs are each stored under both their MID and BIG
        // keys.
        GameObject icon = Resources.Load("menu/menu_special/grl_ap") as GameObject;
        iconTable.Add((int)TIME_EVENT.GOBBLE_UP_AP_DOWN, icon);

        icon = Resources.Load("menu/menu_special/grl_coin") as GameObject;
        iconTable.Add((int)TIME_EVENT.GET_COIN_UP, icon);

        icon = Resources.Load("menu/menu_special/grl_exp") as GameObject;
        iconTable.Add((int)TIME_EVENT.GET_EXP_UP, icon);

        icon = Resources.Load("menu/menu_special/grl_drop") as GameObject;
        iconTable.Add((int)TIME_EVENT.GET_DROP_UP_MID, icon);
        iconTable.Add((int)TIME_EVENT.GET_DROP_UP_BIG, icon);

        icon = Resources.Load("menu/menu_special/grl_box") as GameObject;
        iconTable.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_MID, icon);
        iconTable.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_BIG, icon);

        // Seq 0 is SC_CHECK, so the first Update starts with the server entrance check. For
        // non-normal stage types, that check also restores the selection saved by setStageInfo
        // before the menu was left.
        Seq = 0;
        SubSeq = 0;
        WaitCount = 0;
        specil_lists.Clear();
        level_lists.Clear();
        master_events.Clear();
        selectStage = 0;

        // フラグ初期化
        m_global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
        // GameCleard is reset here and again in setStageInfo just before a stage is chosen.
        m_global.GameCleard = false;
        // The static title table is emptied per menu instance. The level builders add to it with
        // Dictionary.Add, which throws if a stage_id is already present.
        m_scenarioTitles.Clear();
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// 起動処理
    /// </summary>
    private void Start()
    {
        // Start runs after Awake and before the first Update, so selectStage is 0 again when
        // SC_CHECK begins.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SoundManager.BGM_DIR.BGM_DIR_COMMON, SoundManager.BGM_NAME.BGM_RAIL);
        // 選択項目初期化
        selectStage = 0;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    private void Update()
    {
        // Exactly one handler runs per frame, chosen by Seq. END and any value without a case
        // leave the frame idle.
        switch (Seq)
        {
            case (int)SCENEQUENCE.WAITE:
                // Pre-decrement: a WaitCount of 20 holds the state for 21 frames (19 down to -1)
                // before Seq returns to BackSeq. selectCallback and ChangeScreen ignore calls
                // while the state is WAITE.
                if( (--WaitCount) < 0)
                {
                    Seq = BackSeq;
                    WaitCount = 0;
                }
                break;
            case (int)SCENEQUENCE.POPUP:
                UpdatePopup();
                break;
            case (int)SCENEQUENCE.SC_CHECK:              
                UpdateServerClientCheck();
                break;
            case (int)SCENEQUENCE.TOP:
                UpdateSpecialTop();
                break;
            // The term, week and key-locked master screens share one handler. InitSpecialSelect
            // and GetEventList tell them apart by the value of Seq.
            case (int)SCENEQUENCE.SELECT:                
            case (int)SCENEQUENCE.WEEK_MASTER_SELECT:          
            case (int)SCENEQUENCE.KEY_LOCK_MASTER_SELECT:      
                UpdateSpecialSelect();
                break;
            // The level states share one handler. Because LEVEL_SEL_BACK has the same value as
            // LEVEL_SEL, this case also covers that name.
            case (int)SCENEQUENCE.LEVEL_SEL:                    
            case (int)SCENEQUENCE.WEEK_LEVEL_SELECT:           
            case (int)SCENEQUENCE.KEY_LOCK_LEVEL_SELECT:      
                UpdateLevelSelect();
                break;
            case (int)SCENEQUENCE.SPECIAL_RECOLLECTION:       
            case (int)SCENEQUENCE.SUBSTORY_RECOLLECTION:      
                UpdateRecollection();
                break;

            case (int)SCENEQUENCE.SUBSTORY_TOP:      
                UpdateSubstoryMasterSelect();
                break;
            case (int)SCENEQUENCE.SUBSTORY_LEVEL_TOP:       
                UpdateSubstoryLevelSelect();
                break;
            case (int)SCENEQUENCE.SUBSTORY_CONDITION_POPUP:   
                // A locked substory row started this popup. When it stops running it is destroyed
                // and the substory level state resumes at SubSeq 1, so the rows are kept and AP is
                // refreshed.
                if( m_substoryConditionPopup.IsRunning() == false )
                {
                    m_substoryConditionPopup.Destroy();
                    m_substoryConditionPopup = null;
                    ChangeScreen(SceneTag.SUBSTORY_BACK_TO_LEVEL);
                }
                break;

            // All request states share UpdateScReq, which switches on Seq again to choose both the
            // request and the response to read.
            case (int)SCENEQUENCE.SC_REQ_AP_HEAL:            
            case (int)SCENEQUENCE.SC_REQ_AP_HEAL_ITEM:        
            case (int)SCENEQUENCE.SC_REQ_KEY_ITEM:             
            case (int)SCENEQUENCE.SC_REQ_DFRAME:               
            case (int)SCENEQUENCE.SC_REQ_TERM_MASTER_UPDATE:   
            case (int)SCENEQUENCE.SC_REQ_TERM_LEVEL_UPDATE:    
            case (int)SCENEQUENCE.SC_REQ_WEEK_MASTER_UPDATE:  
            case (int)SCENEQUENCE.SC_REQ_WEEK_LEVEL_UPDATE:    
            case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_MASTER_UPDATE: 
            case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_LEVEL_UPDATE:  
            case (int)SCENEQUENCE.SC_REQ_SUBSTORY_MASTER_UPDATE: 
            case (int)SCENEQUENCE.SC_REQ_SUBSTORY_LEVEL_UPDATE:  
                UpdateScReq();
                break;
        }
    }
    //-------------------------------------------------------------------------
    private void callPopup(int popup_id)
    {
        // Sets the state directly instead of through ChangeScreen, so it works regardless of
        // WAITE. SubSeq 0 makes UpdatePopup build the popup on the next frame. selectCallback
        // stores m_backSeq before calling this for level clicks, because GetEventList and
        // GetBackSceneTag read that value while Seq is POPUP.
        PopupID = popup_id;
        Seq = (int)SCENEQUENCE.POPUP;
        SubSeq = 0;
        ErrorSelect = 0;
    }

    private void InitPopup()
    {
        // Three passes over PopupID. The first opens the prefab and finds its clone under the
        // parent, the second fills texts and delegates, and the third wires the buttons to
        // selectCallback with POPUP plus a slot number.
        GameObject popup = null;

        switch (PopupID)
        {
            case (int)POPUP_ID.NETWORK_ERROR:
            case (int)POPUP_ID.COST_APMAX_OVER:     
            case (int)POPUP_ID.UPDATE_STAGE_INFO:  
                // OpenPopup's argument selects which common popup is spawned. The Find path must
                // match that prefab's clone name, or the .gameObject access throws.
                Menu.MenuSubRoot.OpenPopup(4);
                popup = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
                break;
            case (int)POPUP_ID.CARD_OVER:           
                Menu.MenuSubRoot.OpenPopup(6);
                popup = gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;
                break;
            case (int)POPUP_ID.AP_EMPTY:               
            case (int)POPUP_ID.CARD_FRAME_BUY:              
            case (int)POPUP_ID.CONFIRM_BUY_KEY:                
            case (int)POPUP_ID.CONFIRM_USE_KEY:               
                Menu.MenuSubRoot.OpenPopup(5);
                popup = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
                break;
            case (int)POPUP_ID.CARD_FRAME_BUY_OK:           
            case (int)POPUP_ID.CARD_FRAME_BUY_OVER:            
            case (int)POPUP_ID.AP_HEAL_OK:                   
            case (int)POPUP_ID.KEY_NOT_HAVE:                   
            case (int)POPUP_ID.KEY_BUY_OK:                 
                Menu.MenuSubRoot.OpenPopup(9);
                popup = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
                break;
        }

        // All four slots are cleared before each popup. A slot the new popup leaves unset then
        // runs nothing instead of the previous popup's action.
        actionButton0 = null;
        actionButton1 = null;
        actionButton2 = null;
        actionButton3 = null;

        switch (PopupID)
        {
            case (int)POPUP_ID.NETWORK_ERROR:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title"));
                    string net_txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt"));
                    MenuUtil.LabelText(popup, "pos/txt", net_txt);

                    actionButton0 = MenuUtil_Ok;
                break;
            case (int)POPUP_ID.CARD_OVER:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_diver_count_over_title"));
                    string err_cnt_over_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_diver_count_over_txt"), SaveData.GetCardOverNum());
                    MenuUtil.LabelText(popup, "pos/txt", err_cnt_over_text);

                    actionButton0 = MenuUtil_Close;
                    actionButton1 = MenuUtil_Intensify;
                    actionButton2 = MenuUtil_ChangePower;
                    actionButton3 = MenuUtil_GoDiverView;
                break;
            case (int)POPUP_ID.AP_EMPTY:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"));
                    // The message follows the same order as MenuUtil_NoAp: the AP item (1001)
                    // first, then crystals (GetDCNum), then the shop. The yes-button label
                    // therefore names what that button will actually do.
                    SaveData.ItemInfo ap_item = SaveData.FindItem(1001);
                    if (ap_item != null && ap_item.ItemNum > 0)
                    {
                        MenuUtil.LabelText(popup, "pos/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_ap_heal_txt"));
                        MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_ap_heal_btn"));
                    }
                    else if (SaveData.GetDCNum() > 0)
                    {
                        MenuUtil.LabelText(popup, "pos/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_txt"));
                        MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"));
                    }
                    else
                    {
                        MenuUtil.LabelText(popup, "pos/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_buy_drop_txt"));
                        MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"));
                    }

                    // Slot 0 is btn_no and goes back to the saved screen. Slot 1 is btn_yes and
                    // heals AP or opens the shop.
                    actionButton0 = MenuUtil_Ap;
                    actionButton1 = MenuUtil_NoAp;
                break;
            case (int)POPUP_ID.COST_APMAX_OVER:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"));
                string cost_apmax_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_apmax_over"));
                    MenuUtil.LabelText(popup, "pos/txt", cost_apmax_text);

                    actionButton0 = MenuUtil_CostApMaxOver;
                break;
            case (int)POPUP_ID.CARD_FRAME_BUY:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title"));
                    // This branch mirrors MenuUtil_GoToDropShop. With crystals the yes button buys
                    // a frame; without them it opens the shop.
                    if (SaveData.GetDCNum() > 0)
                    {
                        MenuUtil.LabelText(popup, "pos/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_use_drop_txt"));
                        MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"));
                    }
                    else
                    {
                        MenuUtil.LabelText(popup, "pos/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_drop_txt"));
                        MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"));
                    }

                    // Slot 0 (btn_no) returns to the saved screen. Slot 1 (btn_yes) buys a frame
                    // or goes to the shop.
                    actionButton0 = MenuUtil_FrameBuy;
                    actionButton1 = MenuUtil_GoToDropShop;
                break;
            case (int)POPUP_ID.CARD_FRAME_BUY_OK:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_title"));
                // Formats the player's current card maximum into the success message.
                string frame_buy_ok_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
                    MenuUtil.LabelText(popup, "pos/txt", frame_buy_ok_text);

                    actionButton0 = MenuUtil_FrameBuyOk;
                break;
            case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_title"));
                    MenuUtil.LabelText(popup, "pos/txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_txt"));

                    actionButton0 = MenuUtil_FrameBuyOver;
                break;
            case (int)POPUP_ID.AP_HEAL_OK:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_title"));
                    MenuUtil.LabelText(popup, "pos/txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_txt"));

                    actionButton0 = MenuUtil_ApHealOk;
                break;
            case (int)POPUP_ID.UPDATE_STAGE_INFO:
                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_update_stage_info_title"));
                string update_stage_info_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_update_stage_info_txt"));
                    MenuUtil.LabelText(popup, "pos/txt", update_stage_info_text);

                    actionButton0 = MenuUtil_LevelTimeError;
                break;
            case (int)POPUP_ID.KEY_NOT_HAVE:
                {
                    var item = GetEventList()[selectStage].master;

                    MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_not_have_title"));
                    string key_not_have_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_not_have"));
                    MenuUtil.LabelText(popup, "pos/txt", key_not_have_text);
                }
                break;
            case (int)POPUP_ID.CONFIRM_USE_KEY:
                {
                    var item = GetEventList()[selectStage].master;

                    MenuUtil.LabelText(popup, "pos/title_txt",
                                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "lock_quest_title"));
                    string key_not_have_text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "confirm_use_key"), item.key_item_amount);
                    MenuUtil.LabelText(popup, "pos/txt", key_not_have_text);

                    actionButton0 = delegate() {
                        ChangeScreen(GetBackSceneTag());
                    };
                    actionButton1 = delegate() {
                        item.is_lock = false;
                        ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
                        Menu.MenuSubRoot.ClosePopup();
                    };
                }
                break;
            case (int)POPUP_ID.CONFIRM_BUY_KEY:
                {
                    string title = string.Empty;
                    string text = string.Empty;

                    var item = GetEventList()[selectStage].master;

                    if (SaveData.GetDCNum() < item.unlock_key_shop_item_price)
                    {
                        title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_short_drop_title");
                        int num = item.unlock_key_shop_item_price - SaveData.GetDCNum();
                        text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_and_crystal_not_have"), num);

                        actionButton1 = MenuUtil_LackCrystalToShop;
                    }
                    else
                    {
                        title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_not_have_title");
                        text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "confirm_buy_key"), item.unlock_key_shop_item_price);

                        actionButton1 = SP_ACT_BUY_KEY;
                    }

                    actionButton0 = MenuUtil_NoKeyItem;

                    MenuUtil.LabelText(popup, "pos/title_txt", title);
                    MenuUtil.LabelText(popup, "pos/txt", text);
                }
                break;
            case (int)POPUP_ID.KEY_BUY_OK:
                {
                    var item = GetEventList()[selectStage].master;

                    MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "lock_quest_title"));
                    string text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_buy_ok"));
                    MenuUtil.LabelText(popup, "pos/txt", text);

                    actionButton0 = delegate
                    {
                        item.is_lock = false;
                        ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
                        Menu.MenuSubRoot.ClosePopup();
                    };
                }
                break;
        }

        switch (PopupID)
        {
            case (int)POPUP_ID.NETWORK_ERROR:
                    // callBackParam POPUP decodes to ErrorSelect 0 in selectCallback, so the
                    // single OK button runs actionButton0.
                    ButtonObject button0 = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                    if (button0 != null)
                    {
                        button0.callBackParam = (int)SCENEQUENCE.POPUP;      // yes
                        button0.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        button0.enableBack();
                    }
                break;
            case (int)POPUP_ID.CARD_OVER:
                    ButtonObject button1 = popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
                    if (button1 != null)
                    {
                        button1.callBackParam = (int)SCENEQUENCE.POPUP;      // yes
                        button1.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        button1.enableBack();
                    }
                    ButtonObject button2 = popup.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
                    if (button2 != null)
                    {
                        // The three extra buttons carry POPUP+1 to +3, that is ErrorSelect 1 to 3.
                        // These match actionButton1 (frame purchase flow), actionButton2
                        // (power-up) and actionButton3 (diver view).
                        button2.callBackParam = (int)SCENEQUENCE.POPUP + 1;      
                        button2.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        MenuUtil.LabelText(popup, "pos/btn_01/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_pop_extend_btn"));
                    }
                    ButtonObject button3 = popup.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
                    if (button3 != null)
                    {
                        button3.callBackParam = (int)SCENEQUENCE.POPUP + 2;      
                        button3.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        MenuUtil.LabelText(popup, "pos/btn_02/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_pop_intension_btn"));
                    }
                    ButtonObject button4 = popup.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
                    if (button4 != null)
                    {
                        button4.callBackParam = (int)SCENEQUENCE.POPUP + 3;      
                        button4.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        MenuUtil.LabelText(popup, "pos/btn_03/txt",
                                            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_pop_sell_btn"));
                    }
                break;
            case (int)POPUP_ID.AP_EMPTY:        
            case (int)POPUP_ID.CARD_FRAME_BUY:      
            case (int)POPUP_ID.CONFIRM_BUY_KEY:       
            case (int)POPUP_ID.CONFIRM_USE_KEY:   
                {
                    // btn_no carries slot 0 and btn_yes slot 1, so for these four popups
                    // actionButton0 is always the no/back action.
                    ButtonObject button5 = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
                    if (button5 != null)
                    {
                        button5.callBackParam = (int)SCENEQUENCE.POPUP;      // yes
                        button5.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        button5.enableBack();
                    }
                    ButtonObject button6 = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
                    if (button6 != null)
                    {
                        button6.callBackParam = (int)SCENEQUENCE.POPUP + 1;    
                        button6.callBack = new ButtonObject.callbackButton(this.selectCallback);
                    }
                }
                break;
            case (int)POPUP_ID.COST_APMAX_OVER: 
                    ButtonObject button7 = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                    if (button7 != null)
                    {
                        button7.callBackParam = (int)SCENEQUENCE.POPUP;      // yes
                        button7.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        button7.enableBack();
                    }
                break;
            case (int)POPUP_ID.CARD_FRAME_BUY_OK:   
            case (int)POPUP_ID.CARD_FRAME_BUY_OVER:   
            case (int)POPUP_ID.AP_HEAL_OK:      
            case (int)POPUP_ID.UPDATE_STAGE_INFO:  
            case (int)POPUP_ID.KEY_NOT_HAVE:    
            case (int)POPUP_ID.KEY_BUY_OK: 
                    ButtonObject button8 = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                    if (button8 != null)
                    {
                        button8.callBackParam = (int)SCENEQUENCE.POPUP;      // yes
                        button8.callBack = new ButtonObject.callbackButton(this.selectCallback);
                        button8.enableBack();
                    }
                break;
        }

        // Moves to the idle step. The popup stays open until a button callback in selectCallback
        // advances SubSeq to 2.
        SubSeq++;
    }

    private void UpdatePopup()
    {
        // Worked trace: pressing btn_yes on AP_EMPTY sends -9. selectCallback sets ErrorSelect to
        // 1, closes the popup, advances SubSeq to 2 and parks in WAITE with BackSeq POPUP. When
        // the wait ends, this switch reaches step 2 and runs actionButton1 (MenuUtil_NoAp).
        switch (SubSeq)
        {
            case 0:
                // Menu tabs stay locked from popup creation until a button's action is about to
                // run.
                Menu.Instance.MenuTabLock = true;
                InitPopup();
                break;
            case 1:
                // 待機
                break;
            case 2:
                // Unlocked before the action runs. An action that opens another popup locks the
                // tabs again through step 0.
                Menu.Instance.MenuTabLock = false;
                switch (ErrorSelect)
                {
                    case 0:
                        if (actionButton0 != null)
                        {
                            actionButton0();
                        }
                        break;
                    case 1:
                        if (actionButton1 != null)
                        {
                            actionButton1();
                        }
                        break;
                    case 2:
                        if (actionButton2 != null)
                        {
                            actionButton2();
                        }
                        break;
                    case 3:
                        if (actionButton3 != null)
                        {
                            actionButton3();
                        }
                        break;
                }
                break;
        }
    }

    private void InitServerClientCheck()
    {
        // The entrance request is always sent. A second request loads the master list for the
        // stage type last played; for term stages the argument is 1 when the saved stage was
        // key-locked and 0 otherwise.
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TOP_ENTRANCE);

        switch ((StageType)m_global.SpecialStageType)
        {
            case StageType.Normal:
                break;
            case StageType.Term:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(
                    ServerClient.SEQ.SPECIAL_TERM_MASTER_GET,
                    m_global.EventStageKeyLocked ? 1 : 0
                );
                break;
            case StageType.Week:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);
                break;
            case StageType.Substory:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SUBSTORY_MASTER_GET);
                break;
        }

        SubSeq++;
    }

    private void SetReturnDatas(List<EventInfo> list)
    {
        // Restores selectStage and selectLevel from the ids saved by setStageInfo: the master
        // whose id equals EventMasterID, then the level whose stage_id equals EventStageID. Either
        // index stays 0 when no match is found, for example when the event is no longer in the
        // list.
        selectStage = 0;
        var it = list.Select((_value, _index) => new { _value, _index }).FirstOrDefault(_info => _info._value.master.id == m_global.EventMasterID);
        if (it != null)
            selectStage = it._index;

        selectLevel = 0;
        var it2 = list[selectStage].levels.Select((_value, _index) => new { _value, _index }).FirstOrDefault(_info => _info._value.stage_id == m_global.EventStageID);
        if (it2 != null)
            selectLevel = it2._index;
    }

    private void UpdateServerClientCheck()
    {
        // Step 0 sends the requests. Step 1 waits for an idle client and a RESULT of 1 for the
        // saved stage type, then builds that list. Step 2 opens the top screen for Normal, or
        // restores the selection and requests the level list for other types.
        switch (SubSeq)
        {
            case 0:
                InitServerClientCheck();
                break;
            case 1:         // コマンド 実行待ち	
                // 完了チェック 
                if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false)
                {
                    // When the stage patch check returns true, the saved type is reset to 0 and
                    // SubSeq stays at 1, so the whole step runs again on the next frame.
                    if (SingletonMonoBehaviour<ServerClient>.Instance.CheckUpdatePatchFiles("stage") == true)
                    {
                        m_global.SpecialStageType = 0;
                        break;
                    }
                        

                    switch ((StageType)m_global.SpecialStageType)
                    {
                        case StageType.Normal:
                            if (SCAPI_EventStageEntrance.Data.RESULT == 1)
                            {
                                SubSeq++;
                            }
                            break;
                        case StageType.Term:
                            if (SCAPI_TermEventStageMaster.Data.RESULT == 1)
                            {
                                // Passing the negated key-lock flag makes SetEventMaster fill
                                // master_events or m_keyLockEvents, matching the argument sent in
                                // step 0.
                                SetEventMaster(!m_global.EventStageKeyLocked);
                                SubSeq++;
                            }
                            break;
                        case StageType.Week:
                            if (SCAPI_WeekEventStageMaster.Data.RESULT == 1)
                            {
                                SetWeekMaster();
                                SubSeq++;
                            }
                            break;
                        case StageType.Substory:
                            if (SCAPI_SubstoryStageMasterList.Data.RESULT == 1)
                            {
                                SetSubstoryMasterAPIResult();
                                SubSeq++;
                            }
                            break;
                    }
                }
                break;
            // The selection must be restored before entering a request state, because InitScReq
            // reads the list at selectStage to build the level request.
            case 2:
                if ((StageType)m_global.SpecialStageType == StageType.Normal)
                {
                    ChangeScreen(SceneTag.SPECIAL_TOP);
                }
                else
                {
                    switch ((StageType)m_global.SpecialStageType)
                    {
                        case StageType.Week:
                            SetReturnDatas(m_weekEvents);
                            ChangeScreen(SceneTag.REQUEST_WEEK_LEVEL_UPDATE);
                            break;
                        case StageType.Substory:
                            SetReturnDatas(m_substoryEvents);
                            ChangeScreen(SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE);
                            break;
                        default:
                            if (m_global.EventStageKeyLocked)
                            {
                                SetReturnDatas(m_keyLockEvents);
                                ChangeScreen(SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE);
                            }
                            else
                            {
                                SetReturnDatas(master_events);
                                ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
                            }
                            break;
                    }

                    // The saved stage info is cleared only after its ids have been read into
                    // selectStage and selectLevel above.
                    m_global.ClearStageInfo();
                }
                break;
        }
    }

    // イベントレベルを更新
    private void SetEventMaster(bool isTerm)
    {
        // Builds the term or key-locked list from the last term master response. A list that
        // already has entries is kept as it is, so repeat calls never add duplicate rows.
        var list = isTerm ? master_events : m_keyLockEvents;

        if (0 < list.Count)
            return;

        // Every entry records this local time. checkLevelTimeEvent later combines its Day with
        // each time event's disable_time.
        var now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(
                                                                   SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
    
        foreach (SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA temp in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_DATA)
        {
            EventInfo info = new EventInfo();

            info.master.id = temp.id;
            info.master.enable_weekday = 0;
            info.master.title = temp.chapter_title;
            info.master.sub_title = temp.stage_name;
            info.master.event_start_at = temp.event_start_at;
            info.master.event_close_at = temp.event_close_at;
            info.master.enable_flag = temp.enable_flag;
            info.master.ip_flag = temp.ip_flag;
            info.master.banner_url = temp.banner_url;
            info.master.banner_info_enable = temp.banner_info_enable;
            info.master.banner_info_url = temp.banner_info_url;
            info.master.banner_info_link_url = temp.banner_info_link_url;
            info.master.order_no = temp.order_no;
            info.master.isAllStageClear = temp.isAllStageClear;
            info.master.playCountTotal = temp.playCountTotal;
            info.master.isKeyHold = temp.isKeyHold;
            info.master.unlock_key_id = temp.unlock_key_id;
            info.master.unlock_key_flag = temp.unlock_key_flag;
            info.master.unlock_key_shop_item_flag = temp.unlock_key_shop_item_flag;
            info.master.unlock_key_shop_item_id = temp.unlock_key_shop_item_id;
            info.master.unlock_key_shop_item_price = temp.unlock_key_shop_item_price;
            info.master.key_item_amount = temp.key_item_amount;

            // setStageInfo copies master_type into GlobalParamObject.SpecialStageType. That is how
            // SC_CHECK knows which list to rebuild on the next entry.
            info.master.master_type = (int)StageType.Term;

            info.RequestedTime = now;

            list.Add(info);
        }

        // compareOrder sorts by order_no, largest first: for example order_no 7, 3, 5 become 7, 5,
        // 3.
        if (list.Count > 0)
            list.Sort(compareOrder);

        // Reached only when the list was built in this call. It records which of the two lists was
        // built, the opposite of isTerm.
        m_global.EventStageKeyLocked = !isTerm;
    }

    private void SetWeekMaster()
    {
        // Same caching rule as SetEventMaster. Week entries keep response order and carry no
        // key-lock, order or clear fields.
        if (0 < m_weekEvents.Count)
            return;

        var now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(
                                                                   SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
    
        foreach (SCAPI_WeekEventStageMaster._WEEK_EVENT_STAGE_MASTER_DATA temp in SCAPI_WeekEventStageMaster.Data.WEEK_EVENT_STAGE_MASTER_LIST)
        {
            EventInfo info = new EventInfo();

            info.master.id = temp.id;
            info.master.enable_weekday = 0;
            info.master.title = temp.chapter_title;
            info.master.sub_title = temp.stage_name;
            info.master.event_start_at = temp.event_start_at;
            info.master.event_close_at = temp.event_close_at;
            info.master.enable_flag = temp.enable_flag;
            info.master.ip_flag = temp.ip_flag;
            info.master.banner_url = temp.banner_url;
            info.master.banner_info_enable = temp.banner_info_enable;
            info.master.banner_info_url = temp.banner_info_url;
            info.master.banner_info_link_url = temp.banner_info_link_url;
            info.master.playCountTotal = temp.playCountTotal;

            info.master.master_type = (int)StageType.Week;

            info.RequestedTime = now;

            m_weekEvents.Add(info);
        }
    }

    private static int compareOrder(EventInfo a, EventInfo b)
    {
        // Returning b minus a puts the larger order_no first; equal values return 0.
        return b.master.order_no - a.master.order_no;
    }

    private static int compareLevel(EventStageLevelData a, EventStageLevelData b)
    {
        // Same pattern on grade_type, so after sorting index 0 holds the highest grade.
        return b.grade_type - a.grade_type;
    }

    private int SetWeekLevelList(EventInfo data)
    {
        // Fills levels from the last week grade response only when RESULT is 1 and the list is
        // empty. It returns that RESULT either way, so UpdateScReq can use it as the request
        // result.
        if (0 < data.levels.Count)
            return SCAPI_WeekEventStageGrade.Data.RESULT;

        if (SCAPI_WeekEventStageGrade.Data.RESULT == 1)
        {
            foreach (SCAPI_WeekEventStageGrade._WEEK_EVENT_STAGE_GRADE_DATA temp in SCAPI_WeekEventStageGrade.Data.WEEK_EVENT_STAGE_GRADE_DATA)
            {
                EventStageLevelData level = new EventStageLevelData();

                level.stage_id = temp.stage_id;
                level.stage_master_id = temp.stage_master_id;
                level.grade_type = temp.grade_type;
                level.use_ap = temp.use_ap;
                level.stage_attribution = temp.stage_attribution;
                level.get_coin = temp.get_coin;
                level.get_rank_exp = temp.get_rank_exp;
                level.get_diver_exp = temp.get_diver_exp;
                level.playCount = temp.playCount;
                level.clearCount = temp.clearCount;
                level.banner = temp.banner_url;
                level.ai = temp.client_ai_file_name;
                level.continue_flag = temp.continue_flag;
                level.continue_cost = temp.continue_cost;
                level.title = temp.chapter_title;
                level.sub_title = temp.stage_name;
                level.use_ap_default = temp.use_ap_default;

                // Seven candidate time events are keyed by TIME_EVENT value. getTimeEventData
                // keeps only those switched on, up to TIME_EVENT_MAX, in the level's tevents.
                Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA> times = new Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA>();
                times.Add((int)TIME_EVENT.GOBBLE_UP_AP_DOWN, temp.event_ap);
                times.Add((int)TIME_EVENT.GET_COIN_UP, temp.event_coin);
                times.Add((int)TIME_EVENT.GET_EXP_UP, temp.event_exp);
                times.Add((int)TIME_EVENT.GET_DROP_UP_MID, temp.event_reward_rate_mid);
                times.Add((int)TIME_EVENT.GET_DROP_UP_BIG, temp.event_reward_rate_big);
                times.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_MID, temp.event_treasurebox_drop_rate_mid);
                times.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_BIG, temp.event_treasurebox_drop_rate_big);

                getTimeEventData(times, level);

                data.levels.Add(level);
            }
        }

        return SCAPI_WeekEventStageGrade.Data.RESULT;
    }

    private int SetTermLevelList(EventInfo data)
    {
        // Term and key-locked events share this response type. Besides the level data it records
        // scenario titles, and after the loop it stores the opening and viewed flags that
        // OpeningEventCheck tests.
        if(0 < data.levels.Count) 
            return SCAPI_EventStageLevelListWeek.Data.RESULT;

        if(SCAPI_EventStageLevelListWeek.Data.RESULT == 1)
        {
            SCAPI_EventStageLevelListWeek.EventStageLevelListWeekResult rs = SCAPI_EventStageLevelListWeek.Data;
            foreach (SCAPI_EventStageLevelListWeek._WEEK_EVENT_STAGE_GRADE_DATA temp in rs.TERM_EVENT_STAGE_GRADE_DATA)
            {
                EventStageLevelData level = new EventStageLevelData();

                level.stage_id = temp.stage_id;
                level.stage_master_id = temp.stage_master_id;
                level.grade_type = temp.grade_type;
                level.use_ap = temp.use_ap;
                level.stage_attribution = temp.stage_attribution;
                level.get_coin = temp.get_coin;
                level.get_rank_exp = temp.get_rank_exp;
                level.get_diver_exp = temp.get_diver_exp;
                level.playCount = temp.playCount;
                level.clearCount = temp.clearCount;
                level.banner = temp.banner_url;
                level.ai = temp.client_ai_file_name;
                level.continue_flag = temp.continue_flag;
                level.continue_cost = temp.continue_cost;
                level.title = temp.chapter_title;
                level.sub_title = temp.stage_name;
                level.use_ap_default = temp.use_ap_default;
                level.scenario_title = temp.scenario_title;
                level.scenario_description = temp.scenario_desc;
                level.scenario_divers = temp.reward_diver_id_list;

                Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA> times = new Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA>();
                times.Add((int)TIME_EVENT.GOBBLE_UP_AP_DOWN, temp.event_ap);
                times.Add((int)TIME_EVENT.GET_COIN_UP, temp.event_coin);
                times.Add((int)TIME_EVENT.GET_EXP_UP, temp.event_exp);
                times.Add((int)TIME_EVENT.GET_DROP_UP_MID, temp.event_reward_rate_mid);
                times.Add((int)TIME_EVENT.GET_DROP_UP_BIG, temp.event_reward_rate_big);
                times.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_MID, temp.event_treasurebox_drop_rate_mid);
                times.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_BIG, temp.event_treasurebox_drop_rate_big);

                getTimeEventData(times, level);

                data.levels.Add(level);

                // Only stages with a non-empty scenario title are added, keyed by stage_id, to the
                // static title table.
                if (0 < temp.scenario_title.Length)
                {
                    m_scenarioTitles.Add(temp.stage_id, temp.scenario_title);
                }
            }

            // シナリオフラグ
            data.master.opening_flag = rs.TERM_EVENT_SCENARIO_OPENING;
            data.master.scenario_view_flag = rs.TERM_EVENT_SCENARIO_VIEW;
        }

        return SCAPI_EventStageLevelListWeek.Data.RESULT;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// タイムイベント取得
    /// </summary>
    /// <param name="times"></param>
    /// <param name="info"></param>
    private void getTimeEventData(Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA> times, EventStageLevelData info)
    {
        // Walks the candidates in the dictionary's enumeration order. Each entry with event_on
        // true is copied as an active TimeEventData, and copying stops after TIME_EVENT_MAX
        // entries. For example, with six events switched on, the sixth one reached is dropped.
        int count = 0;
        foreach (KeyValuePair<int, SCAPI_EventStageLevelListWeek._EVENT_DATA> kv in times)
        {
            if (kv.Value.event_on == true)
            {
                TimeEventData data = new TimeEventData();

                data.event_id = kv.Key;
                data.event_amount = kv.Value.effective_amount;
                data.enable_time = kv.Value.enable_time;
                data.disable_time = kv.Value.disable_time;
                data.active = true;

                info.tevents.Add(data.event_id, data);

                count++;
            }

            // Checked after every entry, so the loop ends right after the fifth copy instead of
            // scanning the rest.
            if (count == TIME_EVENT_MAX)
                break;
        }
    }

    private void InitSpecialTop()
    {
        // Returns without advancing until the top sub-menu is the active task, so Update retries
        // it every frame. After it advances, the top state waits for callbacks such as TopCallback
        // or WeekCallback.
        if (!isScreen(SceneTag.SPECIAL_TOP))
            return;

        GameObject root = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_TOP];

        // 戻るボタン
        ButtonObject backButton = root.transform.Find("btn_back").GetComponent<ButtonObject>();
        if (backButton != null)
        {
            // Back on the top screen sends TOP (1), which selectCallback turns into BACK_TO_HOME.
            backButton.callBackParam = (int)SCENEQUENCE.TOP;
            backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            backButton.enableBack();
        }

        SubSeq++;
    }

    private void InitSpecialSelect()
    {
        // Shared by the term, week and key-locked master screens. The value of Seq at the moment
        // of the call sets the week flag, shows or hides the schedule button, and chooses the list
        // through GetEventList.
        if (!isScreen(SceneTag.SPECIAL_MASTER_SELECT))
            return;

        Menu.MenuSubRoot.MoveWait = 10;

        GameObject menu = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_SELECT];
        GameObject scroll = menu.transform.Find("scroll_offset/scrollview").gameObject;

        GameObject time = scroll.transform.Find("ranking_button").gameObject;

        // 戻るボタン
        ButtonObject backButton = menu.transform.Find("btn_back").GetComponent<ButtonObject>();
        if (backButton != null)
        {
            // Back sends SELECT (2), which selectCallback maps to the special top screen from any
            // of the three master screens.
            backButton.callBackParam = (int)SCENEQUENCE.SELECT;
            backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            backButton.enableBack();
        }

        if (Seq == (int)SCENEQUENCE.WEEK_MASTER_SELECT)
        { isSelectWeek = true;}
        else
        { isSelectWeek = false; }

        if( Seq != (int)SCENEQUENCE.WEEK_MASTER_SELECT &&
            Seq != (int)SCENEQUENCE.KEY_LOCK_MASTER_SELECT)
        {
            backButton = menu.transform.Find("title/btn_EventSchedule").GetComponent<ButtonObject>();
            if (backButton != null)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

                backButton.callBackParam = 0;
                // The schedule button opens a web popup with the configured schedule URL directly
                // instead of going through selectCallback.
                backButton.callBack = delegate(int idx, int param)
                {
                    Menu.MenuSubRoot.OpenPopup(12, SCAPI_Config.Data.GAME_CONFIG.webview_url_event_schedule, true);
                };
            }
        }
        else
        {
            menu.transform.Find("title/btn_EventSchedule").gameObject.SetActive(false);
        }
        
        // Rows are rebuilt from scratch each time. setSpecialList appends in list order, so
        // specil_lists[i] is the row of list[i].
        specil_lists.Clear();

        List<EventInfo> list = GetEventList();

        for (int i = 0; i < list.Count; i++)
        {
            setSpecialList(scroll, list[i], i, (int)SCENEQUENCE.SPECIAL_ST);
        }

        // The ranking button inside the scroll view is hidden on every master screen.
        MenuUtil.Active(time, null, false);

        SubSeq++;
    }
    // リスト設定
    private SpecialData setSpecialList(GameObject parent, EventInfo data, int index, int offset)
    {
        // Instantiates one master row and wires its click to offset plus index (SPECIAL_ST plus
        // index here). It sets the banner, the new, clear, lock and continue markers, and the end
        // time, then appends the row to specil_lists.
        SpecialData result = new SpecialData();

        GameObject list = NGUITools.AddChild(parent, listObj);
        list.transform.localPosition = new UnityEngine.Vector3(grid_sx, grid_sy + (index * grid_dy), 0.0f);

        // ボタンコールバック設定
        ButtonObject button = list.GetComponent<ButtonObject>();
        if (button != null)
        {
            button.callBackParam = offset + index;
            button.callBack = new ButtonObject.callbackButton(this.selectCallback);
        }

        if (data.master.banner_url != null)
        {
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(list, "banner_base", data.master.banner_url, WebFileManager.TYPE.BANNER);
        }

        // "new" shows while the event has never been played, and "clear" once all its stages are
        // cleared.
        MenuUtil.Active(list, "new", data.master.playCountTotal > 0 ? false : true);
        MenuUtil.Active(list, "clear", data.master.isAllStageClear ? true: false);

        // The lock marker follows unlock_key_flag, not is_lock. If the key's item is found in the
        // item list, the marker takes that item icon's sprite colour.
        MenuUtil.Active(list, "lock", data.master.unlock_key_flag == 1);
        SCAPI_ItemList.ITEM item = SCAPI_ItemList.Data.GAME_DATA.gameDataItem.FirstOrDefault(o => o.id == data.master.unlock_key_id);
        if (item != null)
        {
            MenuUtil.WidgetColor(list, "lock/lock", SaveData.GetIconSpriteColor(item.item_icon));
        }

        MenuUtil.Active(list, "no_continue", false);
        // The marker shows if any level already loaded for this event disallows continues. With no
        // levels loaded it stays hidden.
        foreach (EventStageLevelData d in data.levels)
        {
            if (d.continue_flag > 0)
            {
                MenuUtil.Active(list, "no_continue", true);
                break;
            }
        }

        MenuUtil.Active(list, "privilege", false);

        MenuUtil.LabelText(list, "quest/quest_txt", string.Empty);

        // The end-time object and label are kept in the row data so the polling steps can refresh
        // them without searching the hierarchy again.
        result.timeObj = list.transform.Find("time").gameObject;
        result.timeTxt = result.timeObj.GetComponentInChildren<UILabel>();
        if (data.master.event_close_time_view_flag == 1)
        {
            result.timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeStringLocal(data.master.event_close_at);
        }
        else
            result.timeObj.SetActive(false);
        setMasterTimeEventIcon(list, data, result.icon_list);


        result.obj = list;
        specil_lists.Add(result);

        return result;
    }

    /// <summary>
    /// タイムイベントアイコン設定
    /// </summary>
    /// <param name="data"></param>
    private void setMasterTimeEventIcon(GameObject parent, EventInfo data, Dictionary<int, GameObject> lists)
    {
        // 使ってるレベルの数を計算
        int level_max = 0;
        foreach (EventStageLevelData level in data.levels)
        {
            int _max = 0;
            foreach (KeyValuePair<int, TimeEventData> kv in level.tevents)
            {
                if (kv.Value.active == true)
                {
                    _max++;
                }
            }
            if (level_max < _max)
                level_max = _max;
        }

        // (UI)TIMEイベント時の表示位置調整
        int time_event_offset = Mathf.Clamp((TIME_EVENT_MAX + 1) - level_max, 1, TIME_EVENT_MAX);
    }

    private void UpdateSpecialTop()
    {
        // Only the build step exists. After it the top screen waits for its back button or the
        // public entry callbacks.
        switch (SubSeq)
        {
            case 0:
                InitSpecialTop();
                break;
        }
    }

    private void UpdateSpecialSelect()
    {
        // Step 1 polls. Once more than request_check_time has passed on ServerTime since the last
        // pass, each event's close time is checked, its label refreshed and its ended time events
        // disabled.
        switch (SubSeq)
        {
            case 0:
                InitSpecialSelect();
                break;
            case 1:     // 情報更新チェック---------------
                {
                    long now_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    const long intval = (long)request_check_time;
                    // For example, with master_check_time at 100000 a pass runs once ServerTime
                    // exceeds 120000. The first pass runs at once because the field starts at 0.
                    if ((now_time - master_check_time) > intval)
                    {
                        List<EventInfo> list = GetEventList();

                        for (int i = 0; i < list.Count; i++)
                        {
                            EventInfo data = list[i];
                            // 注意
                            // 古い情報のまま時間をチェックを進めている懸念があるので更新チェック側から叩くようにした
                            if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOverLocal(data.master.event_close_at) == true)
                            {
                                // An event past its close time stops the pass and opens
                                // UPDATE_STAGE_INFO without updating master_check_time. That
                                // popup's action goes back to home.
                                callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);

                                return;
                            }
                            else
                            {
                                if (data.master.event_close_time_view_flag == 1)
                                {
                                    specil_lists[i].timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeStringLocal(data.master.event_close_at);
                                }
                                else
                                    specil_lists[i].timeObj.SetActive(false);

                            }

                            // Uses specil_lists[i], so the master rows must have been built from
                            // this same list and in this order.
                            checkLevelTimeEvent(data, specil_lists[i]);
                        }

                        master_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    }

                }
                break;
        }
    }

    private List<EventInfo> GetEventList()
    {
        // While a popup is showing Seq is POPUP, so the state saved in m_backSeq chooses the list
        // instead. Any state not named below, including SELECT, LEVEL_SEL and WAITE, gets
        // master_events.
        SCENEQUENCE seq = (SCENEQUENCE)Seq;
        if (seq == SCENEQUENCE.POPUP)
            seq = (SCENEQUENCE)m_backSeq;

        switch (seq)
        {
            case SCENEQUENCE.WEEK_MASTER_SELECT:
            case SCENEQUENCE.WEEK_LEVEL_SELECT:
                return m_weekEvents;
            case SCENEQUENCE.KEY_LOCK_MASTER_SELECT:
            case SCENEQUENCE.KEY_LOCK_LEVEL_SELECT:
                return m_keyLockEvents;
            case SCENEQUENCE.SUBSTORY_TOP:
            case SCENEQUENCE.SUBSTORY_LEVEL_TOP:
            case SCENEQUENCE.SUBSTORY_LEVEL_SELECT:
                return m_substoryEvents;
        }

        return master_events;
    }

    private SceneTag GetBackSceneTag()
    {
        // Maps the state saved before a popup to the tag that resumes it. The *_BACK_TO_LEVEL tags
        // re-enter a level state at SubSeq 1. Week and key-locked master states also map to their
        // level tags here, and anything unnamed maps to the term level state.
        switch ((SCENEQUENCE)m_backSeq)
        {
            case SCENEQUENCE.WEEK_MASTER_SELECT:
            case SCENEQUENCE.WEEK_LEVEL_SELECT:
                return SceneTag.WEEK_BACK_TO_LEVEL;
            case SCENEQUENCE.KEY_LOCK_MASTER_SELECT:
            case SCENEQUENCE.KEY_LOCK_LEVEL_SELECT:
                return SceneTag.KEY_LOCK_BACK_TO_LEVEL;
            case SCENEQUENCE.SUBSTORY_TOP:
            case SCENEQUENCE.SUBSTORY_LEVEL_TOP:
                return SceneTag.SUBSTORY_BACK_TO_LEVEL;
        }

        return SceneTag.SPECIAL_BACK_TO_LEVEL;
    }

    private void InitLevelSelect()
    {
        // Builds the level screen for term, week and key-locked events once the level sub-menu is
        // active. It sets up the back and reward buttons and the recollection button, the titles,
        // one row per level, and the starting scroll position.
        if (!isScreen(SceneTag.SPECIAL_LEVEL_SELECT))
            return;

        GameObject menu = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_LEVEL];
        MenuLevelParts parts = menu.GetComponent<MenuLevelParts>();

        // 戻るボタン
        ButtonObject backButton = parts.m_backButton;
        if (backButton != null)
        {
            // LEVEL_SEL_BACK is 10000. selectCallback chooses the back target from the active
            // level state.
            backButton.callBackParam = (int)SCENEQUENCE.LEVEL_SEL_BACK;
            backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            backButton.enableBack();
        }

        List<EventInfo> events = GetEventList();
        // selectStage indexes the list that GetEventList chooses for the current Seq, so the
        // master screen and the level screen must agree on that list.
        var data = events[selectStage];

        SetWeekLevelList(data);

        // 特典ボタン
        bool b_reward = data.master.banner_info_enable > 0;
        parts.m_rewardObject.SetActive(b_reward);
        if (b_reward)
        {
            if (!string.IsNullOrEmpty(data.master.banner_info_url))
            {
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(menu,
                            "btn_reward_check/bone/btn_reward_mat",
                            data.master.banner_info_url, WebFileManager.TYPE.BANNER);
            }

            backButton = parts.m_rewardButton;
            if (backButton != null)
            {
                // The reward button sends LEVEL_SEL_DETAIL. selectCallback then opens
                // banner_info_link_url in a web popup when it is set.
                backButton.callBackParam = (int)SCENEQUENCE.LEVEL_SEL_DETAIL;
                backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            }

            if( data.master.unlock_key_flag != 0 )
            {
                parts.m_rewardWidget.SetDimensions(500, (int)(parts.m_rewardWidget.drawingDimensions.y * -2f));
                parts.m_rewardCollider.size = new Vector3(500, parts.m_rewardCollider.size.y, parts.m_rewardCollider.size.z);
            }
        }

        // The ids checked are the master id first, followed by each level's stage_id in level
        // order.
        List<int> stageIdList = data.levels.Select(_level => _level.stage_id).ToList();
        stageIdList.Insert(0, data.master.id);

        // Any stops at the first id for which the Start call returns true. Only when one does is
        // the recollection button wired to LEVEL_SEL_RECOLLECTION.
        bool isAllPlayed = stageIdList.Any(_stageId => SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", _stageId));
        if(isAllPlayed)
        {
            backButton = parts.m_recollectionButton;
            if (backButton != null)
            {
                backButton.callBackParam = (int)SCENEQUENCE.LEVEL_SEL_RECOLLECTION;
                backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            }
        }
        else
        {
            // Without recollection its slot is hidden. The reward button then moves to x 0, or,
            // when there is no reward button either, the scroll panel's clip region is replaced.
            parts.m_recollectionObject.SetActive(false);
            if (b_reward)
            {
                Transform bone = parts.m_rewardBoneObject;
                bone.localPosition = new Vector3(0, bone.localPosition.y, bone.localPosition.z);
            }
            else
            {
                parts.m_scrollView.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -165, 640, 750);
            }
        }
        

        // タイトル
        MenuUtil.LabelText(menu, "title/subtitle", data.master.title);
        MenuUtil.LabelText(menu, "title/subject", data.master.sub_title);

        // ステージ生成
        level_lists.Clear();

        // Rows are appended in level order, so level_lists[i] matches data.levels[i].
        // checkLevelTimeEvent relies on that match.
        for (int i = 0; i < data.levels.Count; i++)
        {
            setLevelList(parts.m_scrollObject, data, i, (int)SCENEQUENCE.LEVEL_ST);
        }

        // For example, with 5 levels and the first cleared one at index 2, the view scrolls to 2/5
        // = 0.4. With none cleared it scrolls to 1, and when index 0 is cleared it stays where it
        // is. Key-locked events skip this.
        if (data.master.unlock_key_flag == 0 && parts.m_scrollView.shouldMoveVertically)
        {
            var firstClearedLevel = data.levels.Select((_value, _index) => new { _value, _index }).FirstOrDefault(_stage => _stage._value.clearCount != 0);
            if (firstClearedLevel == null)
                parts.m_scrollView.SetDragAmount(0f, 1f, false);
            else if(firstClearedLevel._index != 0)
                parts.m_scrollView.SetDragAmount(0f, (float)firstClearedLevel._index / data.levels.Count, false);
        }

        // A new level screen always starts with selectLevel 0; the row click sets the real value.
        selectLevel = 0;
        SubSeq++;
    }
    // ステージリスト設定
    private SpecialData setLevelList(GameObject parent, EventInfo eventInfo, int index, int offset)
    {
        // Instantiates one level row. A row that may not be chosen gets a callback that only plays
        // the NG sound, and its overlap cover is shown.
        SpecialData result = new SpecialData();

        GameObject list = NGUITools.AddChild(parent, listObj2);

        bool ok = true;

        // For events without a key, a row is selectable when it or the row after it has been
        // cleared, and the last row always is. With clear counts [0, 0, 2], rows 2 and 1 are open
        // and row 0 is not. Key-locked events leave every row open.
        if(eventInfo.master.unlock_key_flag == 0)
        {
            if (index + 1 < eventInfo.levels.Count)
            {
                ok = eventInfo.levels[index].clearCount > 0 || eventInfo.levels[index + 1].clearCount > 0;
            }
        }

        list.transform.localPosition = new UnityEngine.Vector3(grid_sx, grid_sy + (index * grid_dy), 0.0f);

        // ボタンコールバック設定
        ButtonObject button = list.GetComponent<ButtonObject>();
        {
            if (button != null)
            {
                if (ok == true)
                {
                    // The click sends offset plus index, for example 10003 for row 0 when offset
                    // is LEVEL_ST.
                    button.callBackParam = offset + index;
                    button.callBack = new ButtonObject.callbackButton(this.selectCallback);
                }
                else
                {
                    button.callBack = delegate 
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                    };
                }
            }
        }

        EventStageLevelData temp = eventInfo.levels[index];

        MenuUtil.Active(list, "new", temp.playCount > 0 ? false : true);
        MenuUtil.Active(list, "clear", temp.clearCount > 0 ? true : false);
        MenuUtil.Active(list, "no_continue", temp.continue_flag > 0 ? true : false);

        MenuUtil.Active(list, "overlap", !ok);

        if (temp.banner != null)
        {
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(list, "banner_base", temp.banner, WebFileManager.TYPE.BANNER);
        }

        // タイムイベント 
        setTimeEventIcon(list, temp, result.icon_list);

        // 消費AP 難易度
        MenuUtil.LabelText(list, "ap/ap_txt",
                            string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap"), temp.use_ap));

        // All three difficulty badges are hidden on every row.
        MenuUtil.Active(list, "difficulty/difficulty_01", false);
        MenuUtil.Active(list, "difficulty/difficulty_02", false);
        MenuUtil.Active(list, "difficulty/difficulty_03", false);

        result.obj = list;
        level_lists.Add(result);

        return result;
    }
    //-------------------------------------------------------------------------
	/// <summary>
	/// タイムイベントアイコン設定
	/// </summary>
	/// <param name="data"></param>
    private void setTimeEventIcon(GameObject parent, EventStageLevelData data, Dictionary<int, GameObject> lists)
    {
        // Places one icon per active time event into the row's connect slots, aligned to the
        // right. The first icon goes to slot 6 minus the active count, clamped to 1..5. For
        // example, two active events use connect_04 and connect_05.
        int num = 0;
        // 使ってるイベントの数を計算
        foreach (KeyValuePair<int, TimeEventData> kv in data.tevents)
        {
            TimeEventData temp = kv.Value;

            if (temp.active == true)
            {
                num++;
            }
        }

        // (UI)TIMEイベント時の表示位置調整
        int time_event_offset = Mathf.Clamp((TIME_EVENT_MAX + 1) - num, 1, TIME_EVENT_MAX);   

        // TIMEイベント表示
        foreach (KeyValuePair<int, TimeEventData> kv in data.tevents)
        {
            TimeEventData temp = kv.Value;

            // Stops once slot 5 has been used, so at most five icons are placed per row.
            if (time_event_offset > TIME_EVENT_MAX)
                break;

            if (temp.active == false)
                continue;

            // 表示用コネクトを修正
            GameObject connect = parent.transform.Find(string.Format("grl_connect/connect_{0:D2}", time_event_offset)).gameObject;

            switch (temp.event_id)
            {
                case (int)TIME_EVENT.GOBBLE_UP_AP_DOWN:
                    {
                        GameObject obj = NGUITools.AddChild(connect, iconTable[temp.event_id]);
                        // The AP-down icon shows the remaining percentage: amount 30 shows 70, and
                        // an amount of 0 or less shows 100.
                        int val = temp.event_amount > 0 ? 100 - temp.event_amount : 100;
                        string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "percent"), val);
                        MenuUtil.LabelText(obj, "value", txt);

                        // Icons are stored by event id so checkLevelTimeEvent can hide them later.
                        // Dictionary.Add throws if the id is already in this row's list.
                        lists.Add(temp.event_id, obj);
                        time_event_offset++;
                    }
                    break;
                case (int)TIME_EVENT.GET_COIN_UP:
                case (int)TIME_EVENT.GET_EXP_UP:
                    {
                        GameObject obj = NGUITools.AddChild(connect, iconTable[temp.event_id]);
                        // Coin and experience boosts show their raw amount through the "scale"
                        // message.
                        string txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale"), temp.event_amount);
                        MenuUtil.LabelText(obj, "value", txt);

                        lists.Add(temp.event_id, obj);
                        time_event_offset++;
                    }
                    break;
                case (int)TIME_EVENT.GET_DROP_UP_MID:
                case (int)TIME_EVENT.GET_TBOX_DROP_UP_MID:
                    {
                        GameObject obj = NGUITools.AddChild(connect, iconTable[temp.event_id]);
                        // On the shared prefab, MID events show arrow_01 and BIG events show
                        // arrow_02.
                        MenuUtil.Active(obj, "arrow_01", true);
                        MenuUtil.Active(obj, "arrow_02", false);

                        lists.Add(temp.event_id, obj);
                        time_event_offset++;
                    }
                    break;
                case (int)TIME_EVENT.GET_DROP_UP_BIG:
                case (int)TIME_EVENT.GET_TBOX_DROP_UP_BIG:
                    {
                        GameObject obj = NGUITools.AddChild(connect, iconTable[temp.event_id]);
                        MenuUtil.Active(obj, "arrow_01", false);
                        MenuUtil.Active(obj, "arrow_02", true);

                        lists.Add(temp.event_id, obj);
                        time_event_offset++;
                    }
                    break;
            }
        }
    }

    private void UpdateLevelSelect()
    {
        // After the build step, the state requests the latest AP once and waits for a successful
        // result. It then polls the selected event every request_check_time for closing and for
        // ended time events.
        switch (SubSeq)
        {
            case 0:
                InitLevelSelect();
                break;
            case 1:     // AP最新情報取得

                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);

                SubSeq++;
                break;
            case 2:     // AP取得結果受付

                // A busy client, an error or a RESULT of 0 keeps the state at step 2. It checks
                // again next frame without resending the request.
                if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true)
                    break;

                if (SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true)
                    break;

                if (SCAPI_ApUpdate.Data.RESULT == 0)
                    break;

                SubSeq++;
                break;
            case 3:     // 情報更新チェック---------------

                {
                    long now_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    long intval = (long)request_check_time;

                    if ((now_time - level_check_time) > intval)
                    {
                        List<EventInfo> list = GetEventList();

                        EventInfo data = list[selectStage];
                        // A closed event opens UPDATE_STAGE_INFO and leaves level_check_time
                        // unchanged.
                        if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOverLocal(data.master.event_close_at))
                        {
                            callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
                            return;
                        }

                        // The list overload also rewrites the AP label of any row whose AP-down
                        // event has ended.
                        checkLevelTimeEvent(data, level_lists);

                        level_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    }
                }
                break;
        }

    }

    private void UpdateRecollection()
    {
        switch (SubSeq)
        {
            case 0:
                InitRecollection();
                break;
        }
    }

    private void InitRecollection()
    {
        // Hands the selected term or substory event to the recollection screen once it is active.
        // The value of Seq at this moment decides which list selectStage indexes.
        if (!isScreen(SceneTag.SPECIAL_RECOLLECTION))
            return;
            
        MenuSpecialRecollection SpRcl = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_RECOLLECTION].GetComponent<MenuSpecialRecollection>();
        if (Seq == (int)SCENEQUENCE.SPECIAL_RECOLLECTION)
        { 
            SpRcl.SetEventData(this, master_events[selectStage], StageType.Term); 
        }
        else
        { 
            SpRcl.SetEventData(this, m_substoryEvents[selectStage], StageType.Substory);
        }

        SubSeq++;
    }

    public void RecollectionCallback()
    {
        // Public return path from the recollection screen: back to the term or substory level
        // screen, depending on which recollection state is active.
        ChangeScreen(Seq == (int)SCENEQUENCE.SPECIAL_RECOLLECTION ? SceneTag.SPECIAL_LEVEL_SELECT : SceneTag.SUBSTORY_LEVEL_SELECT);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
    }

    public void TopCallback()
    {
        // Entry from the top screen. An empty term list is requested first, and that request opens
        // the master screen on success; a cached list is shown directly. The week, key-lock and
        // substory entries below follow the same pattern.
        if(master_events.Count == 0)
        {
            ChangeScreen(SceneTag.REQUEST_TERM_MASTER_UPDATE);
        }
        else {
            ChangeScreen(SceneTag.SPECIAL_MASTER_SELECT);
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void WeekCallback()
    {
        if (m_weekEvents.Count == 0)
        {
            ChangeScreen(SceneTag.REQUEST_WEEK_MASTER_UPDATE);
        }
        else
        {
            ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
        }

        // The week entry resets selectStage; the other entries keep the last value.
        selectStage = 0;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void KeyLockCallback()
    {
        if (m_keyLockEvents.Count == 0)
        {
            ChangeScreen(SceneTag.REQUEST_KEY_LOCK_MASTER_UPDATE);
        }
        else
        {
            ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void SubstoryCallback()
    {
        if (m_substoryEvents.Count == 0)
        {
            ChangeScreen(SceneTag.REQUEST_SUBSTORY_MASTER_UPDATE);
        }
        else
        {
            ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void QuestLevelForceMove()
    {
        // Restarts at the entrance check, which reloads the list for the saved stage type and
        // reopens its level screen.
        Seq = (int)SCENEQUENCE.SC_CHECK;
        SubSeq = 0;
    }

    private void SetSubstoryMasterAPIResult()
    {
        // Builds m_substoryEvents once from the last substory master response. master.id comes
        // from stage_master_id, and the list is sorted by order_no, largest first.
        if (0 < m_substoryEvents.Count)
            return;

        var now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(
                                                                   SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);

        List<SCAPI_SubstoryStageMasterList._SUBSTORY_STAGE_MASTER_DATA> masters = SCAPI_SubstoryStageMasterList.Data.SUBSTORY_STAGE_MASTER_LIST_DATA;

        foreach(var master in masters)
        {
            EventInfo info = new EventInfo();

            info.master.id = master.stage_master_id;
            info.master.enable_weekday = 0;
            info.master.title = master.chapter_title;
            info.master.sub_title = master.stage_name;
            info.master.event_start_at = master.start_at;
            info.master.event_close_at = master.end_at;
            info.master.ip_flag = 0;
            info.master.isKeyHold = false;
            info.master.banner_url = master.banner_url;
            info.master.banner_info_enable = master.banner_info_enable;
            info.master.banner_info_url = master.banner_info_url;
            info.master.banner_info_link_url = master.banner_info_link_url;
            info.master.master_type = (int)StageType.Substory;
            info.RequestedTime = now;
            info.master.order_no = master.order_no;
            info.master.isAllStageClear = master.isAllStageClear;
            info.master.playCountTotal = master.playCountTotal;

            m_substoryEvents.Add(info);
        }

        if (0 < m_substoryEvents.Count)
            m_substoryEvents.Sort(compareOrder);
    }

    private int SetSubstoryLevelAPIResult(EventInfo data)
    {
        // Same shape as SetTermLevelList, but for substory grades. It also stores isStageUnlock,
        // which decides row selectability, and uses stage_name_sub as the subtitle.
        if (0 < data.levels.Count)
            return SCAPI_SubstoryStageGradeList.Data.RESULT;

        if (SCAPI_SubstoryStageGradeList.Data.RESULT == 1)
        {
            SCAPI_SubstoryStageGradeList.SubstoryStageGradeListResult rs = SCAPI_SubstoryStageGradeList.Data;

            foreach (SCAPI_SubstoryStageGradeList._SUBSTORY_STAGE_GRADE_DATA temp in rs.SUBSTORY_STAGE_GRADE_LIST_DATA)
            {
                EventStageLevelData level = new EventStageLevelData();

                level.stage_id = temp.stage_id;
                level.stage_master_id = temp.stage_master_id;
                level.grade_type = temp.grade_type;
                level.use_ap = temp.use_ap;
                level.stage_attribution = temp.stage_attribution;
                level.get_coin = temp.get_coin;
                level.get_rank_exp = temp.get_rank_exp;
                level.get_diver_exp = temp.get_diver_exp;
                level.playCount = temp.playCount;
                level.clearCount = temp.clearCount;
                level.banner = temp.banner_url;
                level.ai = temp.client_ai_file_name;
                level.continue_flag = temp.continue_flag;
                level.continue_cost = temp.continue_cost;
                level.title = temp.chapter_title;
                level.sub_title = temp.stage_name_sub;
                level.isStageUnlock = temp.isStageUnlock;
                level.use_ap_default = temp.use_ap_default;
                level.scenario_title = temp.scenario_title;
                level.scenario_description = temp.scenario_desc;
                level.scenario_divers = temp.reward_diver_id_list;

                Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA> times = new Dictionary<int, SCAPI_EventStageLevelListWeek._EVENT_DATA>();
                times.Add((int)TIME_EVENT.GOBBLE_UP_AP_DOWN, temp.event_ap);
                times.Add((int)TIME_EVENT.GET_COIN_UP, temp.event_coin);
                times.Add((int)TIME_EVENT.GET_EXP_UP, temp.event_exp);
                times.Add((int)TIME_EVENT.GET_DROP_UP_MID, temp.event_reward_rate_mid);
                times.Add((int)TIME_EVENT.GET_DROP_UP_BIG, temp.event_reward_rate_big);
                times.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_MID, temp.event_treasurebox_drop_rate_mid);
                times.Add((int)TIME_EVENT.GET_TBOX_DROP_UP_BIG, temp.event_treasurebox_drop_rate_big);

                getTimeEventData(times, level);

                data.levels.Add(level);

                if (0 < temp.scenario_title.Length)
                {
                    m_scenarioTitles.Add(temp.stage_id, temp.scenario_title);
                }
            }

            // シナリオフラグ
            data.master.opening_flag = rs.SUBSTORY_STAGE_SCENARIO_OPENING;
            data.master.scenario_view_flag = rs.SUBSTORY_STAGE_SCENARIO_VIEW;
        }

        return SCAPI_SubstoryStageGradeList.Data.RESULT;
    }

    private void UpdateSubstoryMasterSelect()
    {
        // Same polling as UpdateSpecialSelect, but over m_substoryEvents. InitSubstoryMasterSelect
        // built specil_lists from that list in the same order.
        switch (SubSeq)
        {
            case 0:
                InitSubstoryMasterSelect();
                break;

            case 1:     // 情報更新チェック---------------
                {
                    long now_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    const long intval = (long)request_check_time;
                    if ((now_time - master_check_time) > intval)
                    {
                        for (int i = 0; i < m_substoryEvents.Count; i++)
                        {
                            EventInfo data = m_substoryEvents[i];
                            // 注意
                            // 古い情報のまま時間をチェックを進めている懸念があるので更新チェック側から叩くようにした
                            if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOverLocal(data.master.event_close_at) == true)
                            {
                                callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);

                                return;
                            }
                            else
                            {
                                if (data.master.event_close_time_view_flag == 1)
                                {
                                    specil_lists[i].timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeStringLocal(data.master.event_close_at);
                                }
                                else
                                    specil_lists[i].timeObj.SetActive(false);

                            }

                            checkLevelTimeEvent(data, specil_lists[i]);
                        }

                        master_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    }

                }
                break;
        }
    }

    private void InitSubstoryMasterSelect()
    {
        // Builds the substory master screen once its sub-menu is active. Back sends SUBSTORY_TOP
        // (10109), which selectCallback maps to the special top screen.
        if (!isScreen(SceneTag.SUBSTORY_MASTER_SELECT))
            return;

        GameObject menu = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SUBSTORY_SELECT];
        MenuSubstory substory = menu.GetComponent<MenuSubstory>();
        GameObject scroll = substory.GetScrollView();

        substory.SetBackButton(this.selectCallback, (int)SCENEQUENCE.SUBSTORY_TOP);

        specil_lists.Clear();

        for (int i = 0; i < m_substoryEvents.Count; i++)
        {
            // Rows send SUBSTORY_MASTER_SELECT plus index, for example 10113 for row 2.
            SetSubstoryList(scroll, m_substoryEvents[i], i, (int)SCENEQUENCE.SUBSTORY_MASTER_SELECT);
        }

        SubSeq++;
    }

    private void SetSubstoryList(GameObject parent, EventInfo data, int index, int offset)
    {
        // Like setSpecialList, but through the SpecialListTop component's numbered slots: 0 is
        // new, 1 is clear, 2 is always hidden, 4 is the end-time object and 5 is no-continue.
        SpecialData result = new SpecialData();

        GameObject list = NGUITools.AddChild(parent, listObj);
        SpecialListTop special_list = list.GetComponent<SpecialListTop>();
        special_list.SetPosition(new UnityEngine.Vector3(grid_sx, grid_sy + (index * grid_dy), 0.0f));

        special_list.SetButton(this.selectCallback, offset + index);

        if (data.master.banner_url != null)
        {
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(list, "banner_base", data.master.banner_url, WebFileManager.TYPE.BANNER);
        }

        special_list.GetObject(0).SetActive(data.master.playCountTotal == 0);
        special_list.GetObject(1).SetActive(data.master.isAllStageClear ? true: false);
        special_list.GetObject(2).SetActive(false);
        special_list.GetObject(5).SetActive(data.levels.Any(_stage => _stage.continue_flag > 0));

        result.timeObj = special_list.GetObject(4);
        result.timeTxt = special_list.GetTimeScheduleLabel();
        if (data.master.event_close_time_view_flag == 1)
        {
            result.timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeStringLocal(data.master.event_close_at);
        }
        else
            result.timeObj.SetActive(false);
        setMasterTimeEventIcon(list, data, result.icon_list);

        result.obj = list;
        specil_lists.Add(result);
    }

    private void UpdateSubstoryLevelSelect()
    {
        // Same four steps as UpdateLevelSelect, reading m_substoryEvents directly instead of going
        // through GetEventList.
        switch (SubSeq)
        {
            case 0:
                InitSubstoryLevelSelect();
                break;
            case 1:  // AP最新情報取得
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
                SubSeq++;
                break;
            case 2:  // AP取得結果受付
                {
                    ServerClient server_client = SingletonMonoBehaviour<ServerClient>.Instance;
                    if (server_client.IsBusy() == true ||
                        server_client.IsError() == true ||
                        SCAPI_ApUpdate.Data.RESULT == 0)
                    {
                        break;
                    }
                }
                SubSeq++;
                break;
            case 3: // 情報更新チェック------------
                {
                    long now_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;

                    // The same elapsed-time test as the other polling steps, written with the
                    // operands swapped: a pass runs once more than request_check_time has passed.
                    if (request_check_time < (now_time - level_check_time))
                    {
                        EventInfo data = m_substoryEvents[selectStage];
                        if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOverLocal(data.master.event_close_at))
                        {
                            callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
                            return;
                        }

                        checkLevelTimeEvent(data, level_lists);

                        level_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
                    }
                }
                break;
        }
    }

    private void InitSubstoryLevelSelect()
    {
        // Substory counterpart of InitLevelSelect. The recollection button sends
        // SUBSTORY_RECOLLECTION_SELECT, and rows send SUBSTORY_LEVEL_SELECT plus their index.
        if (!isScreen(SceneTag.SUBSTORY_LEVEL_SELECT))
            return;

        GameObject menu = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SUBSTORY_LEVEL];
        MenuLevelParts parts = menu.GetComponent<MenuLevelParts>();

        // 戻るボタン
        ButtonObject backButton = parts.m_backButton;
        if (backButton != null)
        {
            backButton.callBackParam = (int)SCENEQUENCE.SUBSTORY_LEVEL_TOP;
            backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            backButton.enableBack();
        }

        EventInfo data = m_substoryEvents[selectStage];
        // 特典ボタン
        bool b_reward = data.master.banner_info_enable > 0;
        parts.m_rewardObject.SetActive(b_reward);
        if (b_reward)
        {
            if (!string.IsNullOrEmpty(data.master.banner_info_url))
            {
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(menu,
                            "btn_reward_check/bone/btn_reward_mat",
                            data.master.banner_info_url, WebFileManager.TYPE.BANNER);
            }

            backButton = parts.m_rewardButton;
            if (backButton != null)
            {
                // The reward button reuses LEVEL_SEL_DETAIL. selectCallback then reads the event
                // through GetEventList, which maps SUBSTORY_LEVEL_TOP to m_substoryEvents.
                backButton.callBackParam = (int)SCENEQUENCE.LEVEL_SEL_DETAIL;
                backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            }

            if (data.master.unlock_key_flag != 0)
            {
                parts.m_rewardWidget.SetDimensions(500, (int)(parts.m_rewardWidget.drawingDimensions.y * -2f));
                parts.m_rewardCollider.size = new Vector3(500, parts.m_rewardCollider.size.y, parts.m_rewardCollider.size.z);
            }
        }

        List<int> stageIdList = data.levels.Select(_level => _level.stage_id).ToList();
        stageIdList.Insert(0, data.master.id);

        bool isAllPlayed = stageIdList.Any(_stageId => SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", _stageId));
        if(isAllPlayed)
        {
            backButton = parts.m_recollectionButton;
            if (backButton != null)
            {
                backButton.callBackParam = (int)SCENEQUENCE.SUBSTORY_RECOLLECTION_SELECT;
                backButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
            }
        }
        else
        {
            parts.m_recollectionObject.SetActive(false);
            if (b_reward)
            {
                Transform bone = parts.m_rewardBoneObject;
                bone.localPosition = new Vector3(0, bone.localPosition.y, bone.localPosition.z);
            }
        }

        // タイトル
        MenuUtil.LabelText(menu, "title/subtitle", data.master.title);
        MenuUtil.LabelText(menu, "title/subject", data.master.sub_title);

        // ステージ生成
        level_lists.Clear();

        for (int i = 0; i < data.levels.Count; i++)
        {
            SetSubstoryLevelList(parts.m_scrollObject, data, i, (int)SCENEQUENCE.SUBSTORY_LEVEL_SELECT);
        }

        // Same starting-scroll rule as InitLevelSelect; no clip-region change is made here.
        if (data.master.unlock_key_flag == 0 && parts.m_scrollView.shouldMoveVertically)
        {
            var firstClearedLevel = data.levels.Select((_value, _index) => new { _value, _index }).FirstOrDefault(_stage => _stage._value.clearCount != 0);
            if (firstClearedLevel == null)
                parts.m_scrollView.SetDragAmount(0f, 1f, false);
            else if(firstClearedLevel._index != 0)
                parts.m_scrollView.SetDragAmount(0f, (float)firstClearedLevel._index / data.levels.Count, false);
        }

        selectLevel = 0;
        SubSeq++;
    }

    private void SetSubstoryLevelList(GameObject parent, EventInfo eventInfo, int index, int offset)
    {
        SpecialData result = new SpecialData();

        GameObject list = NGUITools.AddChild(parent, listObj2);
        SpecialListDifficulty special_list = list.GetComponent<SpecialListDifficulty>();
        // Selectability comes from the server's isStageUnlock rather than from clear counts.
        bool ok = eventInfo.levels[index].isStageUnlock;
        special_list.SetPosition(new UnityEngine.Vector3(grid_sx, grid_sy + (index * grid_dy), 0.0f));
        // ボタンコールバック設定
        ButtonObject button = list.GetComponent<ButtonObject>();
        {
            if (button != null)
            {
                if (ok == true)
                {
                    special_list.SetButton(this.selectCallback, offset + index);
                }
                else
                {
                    special_list.SetButton
                    (
                        delegate
                        {
                            // A locked row spawns the condition popup for its own stage (the
                            // closure captures index) and hands control to the
                            // SUBSTORY_CONDITION_POPUP state, which Update watches.
                            GameObject substoryPopupObject = NGUITools.AddChild(this.gameObject, m_substoryPopupObject);
                            m_substoryConditionPopup = substoryPopupObject.GetComponent<RailMap.SubstoryPopup>();
                            m_substoryConditionPopup.SetLevelCondition(eventInfo.levels[index].stage_id);

                            Seq = (int)SCENEQUENCE.SUBSTORY_CONDITION_POPUP;

                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                        },

                        0
                    );
                }
            }
        }

        EventStageLevelData temp = eventInfo.levels[index];

        // Slots 0 to 2 show new, clear and no-continue. Slots 3 and 4 both show only on locked
        // rows.
        special_list.GetObject(0).SetActive(temp.playCount == 0);
        special_list.GetObject(1).SetActive(temp.clearCount > 0 );
        special_list.GetObject(2).SetActive(temp.continue_flag > 0 );
        special_list.GetObject(3).SetActive(!ok);
        special_list.GetObject(4).SetActive(!ok);

        if (temp.banner != null)
        {
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(list, "banner_base", temp.banner, WebFileManager.TYPE.BANNER);
        }

        // タイムイベント 
        setTimeEventIcon(list, temp, result.icon_list);

        // 消費AP 難易度
        special_list.SetAPText(
                            string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap"), temp.use_ap));

        result.obj = list;
        level_lists.Add(result);
        return;
    }

    private void InitScReq()
    {
        // Sends the request for the current SC_REQ_* state, taking ids from selectStage in the
        // matching list, then advances to the wait step.
        switch (Seq)
        {
            case (int)SCENEQUENCE.SC_REQ_AP_HEAL:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
                break;
            case (int)SCENEQUENCE.SC_REQ_AP_HEAL_ITEM:
                // Item 1001 is the same item that InitPopup and MenuUtil_NoAp check. The item use
                // is followed by an AP refresh, and the result step reads the AP refresh result
                // for this state.
                SaveData.ItemInfo item = SaveData.FindItem(1001);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
                break;
            case (int)SCENEQUENCE.SC_REQ_DFRAME:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
                break;
            case (int)SCENEQUENCE.SC_REQ_KEY_ITEM:
                {
                    var item_id = master_events[selectStage].master.unlock_key_shop_item_id;
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_ITEM, item_id);
                }
                break;
            case (int)SCENEQUENCE.SC_REQ_TERM_MASTER_UPDATE:
                // An argument of 0 asks for the unlocked term list and 1 (the key-lock case below)
                // for the key-locked one. Both answers arrive in the same response type.
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, 0);
                break;
            case (int)SCENEQUENCE.SC_REQ_TERM_LEVEL_UPDATE:
                {
                    EventInfo info = master_events[selectStage];
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM, info.master.id);
                }
                break;
            case (int)SCENEQUENCE.SC_REQ_WEEK_MASTER_UPDATE:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);
                break;
            case (int)SCENEQUENCE.SC_REQ_WEEK_LEVEL_UPDATE:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET, m_weekEvents[selectStage].master.id);
                break;
            case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_MASTER_UPDATE:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, 1);
                break;
            case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM, m_keyLockEvents[selectStage].master.id);
                break;
            case (int)SCENEQUENCE.SC_REQ_SUBSTORY_MASTER_UPDATE:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SUBSTORY_MASTER_GET);
                break;
            case (int)SCENEQUENCE.SC_REQ_SUBSTORY_LEVEL_UPDATE:
                EventInfo data = m_substoryEvents[selectStage];
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SUBSTORY_GRADE_LIST, data.master.id);
                break;
        }
        SubSeq++;
    }
    private void UpdateScReq()
    {
        // Step 0 locks the tabs and sends the request. Step 1 waits for an idle client and turns
        // the response into res, building level lists where needed. It then routes on success or
        // shows NETWORK_ERROR, and unlocks the tabs either way.
        switch (SubSeq)
        {
            case 0:
                Menu.Instance.MenuTabLock = true;
                InitScReq();
                break;
            case 1:
                if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false)
                {
                    int res = 0;
                    switch (Seq)
                    {
                        case (int)SCENEQUENCE.SC_REQ_AP_HEAL:
                            res = SCAPI_ShopAP.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_DFRAME:
                            res = SCAPI_ShopDiverWaku.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_AP_HEAL_ITEM:
                            res = SCAPI_ApUpdate.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_KEY_ITEM:
                            res = SCAPI_ShopItem.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_TERM_MASTER_UPDATE:
                        case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_MASTER_UPDATE:
                            res = SCAPI_TermEventStageMaster.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_TERM_LEVEL_UPDATE:
                            // The level list builders return the response RESULT, so a failed
                            // response leaves levels empty and leads to the error popup.
                            res = SetTermLevelList(master_events[selectStage]);
                            break;

                        case (int)SCENEQUENCE.SC_REQ_WEEK_MASTER_UPDATE:
                            SetWeekMaster();
                            res = SCAPI_WeekEventStageMaster.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_WEEK_LEVEL_UPDATE:
                            res = SetWeekLevelList(m_weekEvents[selectStage]);
                            break;
                        case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
                            res = SetTermLevelList(m_keyLockEvents[selectStage]);
                            break;
                        case (int)SCENEQUENCE.SC_REQ_SUBSTORY_MASTER_UPDATE:
                            res = SCAPI_SubstoryStageMasterList.Data.RESULT;
                            break;
                        case (int)SCENEQUENCE.SC_REQ_SUBSTORY_LEVEL_UPDATE:
                            res = SetSubstoryLevelAPIResult(m_substoryEvents[selectStage]);
                            break;
                    }
                    if (res == 1)
                    {
                        switch (Seq)
                        {
                            case (int)SCENEQUENCE.SC_REQ_DFRAME:
                                // A successful frame purchase opens CARD_FRAME_BUY_OK, whose
                                // action re-runs the level checks.
                                callPopup((int)POPUP_ID.CARD_FRAME_BUY_OK);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_AP_HEAL:
                            case (int)SCENEQUENCE.SC_REQ_AP_HEAL_ITEM:
                                callPopup((int)POPUP_ID.AP_HEAL_OK);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_KEY_ITEM:
                                ChangeScreen(SceneTag.REQUEST_TERM_MASTER_UPDATE);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_TERM_MASTER_UPDATE:
                                // The term master list is built only after a successful result,
                                // and then the master screen opens.
                                SetEventMaster(true);
                                ChangeScreen(SceneTag.SPECIAL_MASTER_SELECT);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_TERM_LEVEL_UPDATE:
                                {
                                    EventInfo info = master_events[selectStage];
                                    // Levels are sorted highest grade first before display;
                                    // setLevelList's unlock rule depends on this order.
                                    if (info.levels.Count > 0)
                                        info.levels.Sort(compareLevel);

                                    // isBackRecollections decides whether a successful reload
                                    // returns to the recollection screen or to the level screen.
                                    ChangeScreen(MenuSpecialRecollection.isBackRecollections ? 
                                                    SceneTag.SPECIAL_RECOLLECTION : SceneTag.SPECIAL_LEVEL_SELECT);
                                }
                                break;

                            case (int)SCENEQUENCE.SC_REQ_WEEK_MASTER_UPDATE:
                                ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_WEEK_LEVEL_UPDATE:
                                ChangeScreen(SceneTag.WEEK_LEVEL_SELECT);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_MASTER_UPDATE:
                                SetEventMaster(false);
                                // Builds the key-locked list from the same response and opens it
                                // on the shared master screen.
                                ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
                                ChangeScreen(SceneTag.KEY_LOCK_LEVEL_SELECT);
                                break;

                            case (int)SCENEQUENCE.SC_REQ_SUBSTORY_MASTER_UPDATE:
                                SetSubstoryMasterAPIResult();
                                ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
                                break;
                            case (int)SCENEQUENCE.SC_REQ_SUBSTORY_LEVEL_UPDATE:
                                EventInfo data = m_substoryEvents[selectStage];
                                // Sorted highest grade first, like the term levels above, before
                                // the substory level screen is built.
                                if (0 < data.levels.Count)
                                    data.levels.Sort(compareLevel);

                                ChangeScreen( MenuSpecialRecollection.isBackRecollections ? 
                                                SceneTag.SUBSTORY_RECOLLECTION : SceneTag.SUBSTORY_LEVEL_SELECT );
                                break;
                        }
                    }
                    else
                    {
                        callPopup((int)POPUP_ID.NETWORK_ERROR);
                    }

                    // Reached after both routing and the error popup. The popup's own step 0 locks
                    // the tabs again if a popup was opened.
                    Menu.Instance.MenuTabLock = false;
                }
                break;
            case 2:
                break;
        }
    }

    private void selectCallback(int idx, int param)
    {
        // Single click handler for every button wired in this class. Clicks are ignored while a
        // sub-menu is moving and during WAITE. param is then decoded by the SCENEQUENCE ranges in
        // order: popup slots, top back, master rows, level screen, recollection, substory master,
        // substory level.
        if (Menu.MenuSubRoot.IsMoveMenu() == true)
            return;

        if (Seq == (int)SCENEQUENCE.WAITE)
            return;

        // -10 to -2 are popup slots, and ErrorSelect is param plus 10: for example, -9 gives 1.
        if (param >= (int)SCENEQUENCE.POPUP &&
            param < (int)SCENEQUENCE.WAITE)
        {
            ErrorSelect = param - (int)SCENEQUENCE.POPUP;

            Menu.MenuSubRoot.ClosePopup();

            // Seq is POPUP here, so after the wait the state returns to POPUP with SubSeq already
            // at 2, where UpdatePopup runs the chosen action.
            SetWait(Seq, 20);
            SubSeq++;

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
        }
        else if (param == (int)SCENEQUENCE.TOP)
        {
            ChangeScreen(SceneTag.BACK_TO_HOME);

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        }
        else if (param >= (int)SCENEQUENCE.SELECT &&
                 param < (int)SCENEQUENCE.LEVEL_SEL)
        {
            if (param == (int)SCENEQUENCE.SELECT)
            {
                ChangeScreen(SceneTag.SPECIAL_TOP);
                
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
            else
            {
                int index = param - (int)SCENEQUENCE.SPECIAL_ST;
                List<EventInfo> events = GetEventList();

                // Indices outside the current list are ignored.
                if (index >= 0 && index < events.Count)
                {
                    selectStage = index;

                    var item = events[selectStage].master;
                    // A row takes the normal path when it has no key flag or its is_lock is false.
                    // It then goes to the week or term level screen, loading levels first when
                    // none are cached.
                    if (item.unlock_key_flag == 0 || item.is_lock == false)
                    {
                        if (events[selectStage].levels.Count <= 0)
                        {
                            if (isSelectWeek)
                            {
                                ChangeScreen(SceneTag.REQUEST_WEEK_LEVEL_UPDATE);
                            }
                            else
                            {
                                ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
                            }
                        }
                        else
                        {
                            if (isSelectWeek)
                            {
                                ChangeScreen(SceneTag.WEEK_LEVEL_SELECT);
                            }
                            else
                            {
                                ChangeScreen(SceneTag.SPECIAL_LEVEL_SELECT);
                            }
                        }
                    }
                    else
                    {
                        // Rows still locked go to the key-locked level screen and return before
                        // the OK sound plays.
                        if (events[selectStage].levels.Count <= 0)
                        {
                            ChangeScreen(SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE);
                        }
                        else
                        {
                            ChangeScreen(SceneTag.KEY_LOCK_LEVEL_SELECT);
                        }

                        return;
                    }

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }
        else if (param >= (int)SCENEQUENCE.LEVEL_SEL &&
                 param < (int)SCENEQUENCE.SPECIAL_RECOLLECTION)
        {
            // The back target depends on the active level state. A term level goes to the term
            // master screen through SPECIAL_BACK_TO_SELECT.
            if (param == (int)SCENEQUENCE.LEVEL_SEL_BACK)
            {
                switch ((SCENEQUENCE)Seq)
                {
                case SCENEQUENCE.KEY_LOCK_LEVEL_SELECT:
                        ChangeScreen(SceneTag.SPECIAL_BACK_TO_KEY_LOCK_MASTER);
                        break;
                case SCENEQUENCE.WEEK_LEVEL_SELECT:
                        ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
                        break;
                default:
                        ChangeScreen(SceneTag.SPECIAL_BACK_TO_SELECT);
                        break;
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
            else if (param == (int)SCENEQUENCE.LEVEL_SEL_DETAIL) 
            {
                List<EventInfo> events = GetEventList();
                EventInfo data = events[selectStage];
                if(data.master.banner_info_enable > 0 && !string.IsNullOrEmpty(data.master.banner_info_link_url))
                {
                    Menu.MenuSubRoot.OpenPopup(12, data.master.banner_info_link_url, true);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
            else if (param == (int)SCENEQUENCE.LEVEL_SEL_RECOLLECTION)  
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

                ChangeScreen(SceneTag.SPECIAL_RECOLLECTION);
            }
            else {
                // Level rows: index = param - 10003, which also becomes selectLevel.
                int index = param - (int)SCENEQUENCE.LEVEL_ST;
                List<EventInfo> events = GetEventList();
                EventInfo data = events[selectStage];

                selectLevel = index;

                // The AP ceiling equals apMax when AP is full, otherwise AP plus apMax. With AP 30
                // and apMax 50 it is 80: a 90 AP level opens COST_APMAX_OVER. A 60 AP level passes
                // that test and, if the card box is not full, opens AP_EMPTY because 60 > 30.
                int ap_max = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
                if (data.levels[index].use_ap > ap_max)
                {
                    // Saving Seq before each popup lets GetEventList and GetBackSceneTag find this
                    // screen again from inside the popup.
                    m_backSeq = Seq;
                    callPopup((int)POPUP_ID.COST_APMAX_OVER);
                }
                else if (SaveData.IsCardMax(true))
                {
                    m_backSeq = Seq;
                    callPopup((int)POPUP_ID.CARD_OVER);
                }
                else if (data.levels[index].use_ap > SaveData.Data.ap)
                {
                    m_backSeq = Seq;
                    callPopup((int)POPUP_ID.AP_EMPTY);
                }
                else
                {
                    // setStageInfo reads selectLevel, so it must come after the assignment above.
                    setStageInfo(data);
                    ChangeScreen(SceneTag.GO_TO_BRIEFING);
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
        }
        else if (param >= (int)SCENEQUENCE.SPECIAL_RECOLLECTION &&
                 param < (int)SCENEQUENCE.SUBSTORY_TOP)
        {
            // Only the recollection back value is handled in this range.
            if (param == (int)SCENEQUENCE.SPECIAL_RECOLLECTION_BACK)
            { 
                ChangeScreen(SceneTag.SPECIAL_LEVEL_SELECT);

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
        }
        else if (param >= (int)SCENEQUENCE.SUBSTORY_TOP &&
                 param < (int)SCENEQUENCE.SUBSTORY_LEVEL_TOP)
        {
            if (param == (int)SCENEQUENCE.SUBSTORY_TOP)           
            {
                ChangeScreen(SceneTag.SPECIAL_TOP);

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
            else if(param == (int)SCENEQUENCE.SUBSTORY_RECOLLECTION_SELECT)
            {
                ChangeScreen(SceneTag.SUBSTORY_RECOLLECTION);

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
            else
            {
                // Substory rows: selectStage = param - 10111. Levels are requested first when none
                // are cached.
                selectStage = param - (int)SCENEQUENCE.SUBSTORY_MASTER_SELECT;

                if (m_substoryEvents[selectStage].levels.Count <= 0)
                {
                    ChangeScreen(SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE);
                }
                else
                {
                    ChangeScreen(SceneTag.SUBSTORY_LEVEL_SELECT);
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
        }
        else if (param >= (int)SCENEQUENCE.SUBSTORY_LEVEL_TOP &&
                 param < (int)SCENEQUENCE.SC_REQ_AP_HEAL)
        {
            if (param == (int)SCENEQUENCE.SUBSTORY_LEVEL_TOP)   // BACK
            {
                ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            }
            else {
                // selectLevel = param - 10212. The checks below match the term level path, with
                // the same order and the same popups.
                selectLevel = param - (int)SCENEQUENCE.SUBSTORY_LEVEL_SELECT;
                EventInfo data = m_substoryEvents[selectStage];

                int ap_max = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
                if (data.levels[selectLevel].use_ap > ap_max)
                {
                    m_backSeq = Seq;
                    callPopup((int)POPUP_ID.COST_APMAX_OVER);
                }
                else if (SaveData.IsCardMax(true))
                {
                    m_backSeq = Seq;
                    callPopup((int)POPUP_ID.CARD_OVER);
                }
                else if (data.levels[selectLevel].use_ap > SaveData.Data.ap)
                {
                    m_backSeq = Seq;
                    callPopup((int)POPUP_ID.AP_EMPTY);
                }
                else
                {
                    setStageInfo(m_substoryEvents[selectStage]);
                    ChangeScreen(SceneTag.GO_TO_BRIEFING);
                }

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
        }
    }

    private void setStageInfo(EventInfo info)
    {
        // Copies the selected level into GlobalParamObject for the briefing and the stage. It also
        // stores the type, ids and key-lock state that UpdateServerClientCheck reads when the menu
        // starts again.
        m_global.SpecialStageType = info.master.master_type;

        m_global.GameCleard = false;
        m_global.EventMasterID = info.levels[selectLevel].stage_master_id;
        m_global.EventStageID = info.levels[selectLevel].stage_id;
        m_global.EventStageName = info.levels[selectLevel].ai;
        m_global.EventClearCount = info.levels[selectLevel].clearCount;
        // Continues are allowed only when continue_flag is 0 or less.
        m_global.GameContinueEnable = (info.levels[selectLevel].continue_flag > 0) ? false : true;
        m_global.EventStageIPFlag = (info.master.master_type > 0) ? info.master.ip_flag == 1 : false;	// 季節イベントのみ有効にする

        // The map's event stage entry gets a fresh StageInfo and no reward. Its fields are filled
        // below, after it has been attached.
        m_global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.EventStage;
        MapData.StageInfo stage = new MapData.StageInfo();
        m_global.stageInfo.info = stage;
        m_global.stageInfo.reward = null;

        stage.chapter_title = info.levels[selectLevel].title;
        stage.stage_name = info.levels[selectLevel].sub_title;
        stage.use_ap = info.levels[selectLevel].use_ap;
        stage.continue_cost = info.levels[selectLevel].continue_cost;

        m_global.EventStageKeyLocked = info.master.unlock_key_flag == 1;

        // Attribution 0 to 4 maps to WHITE, RED, BLUE, GREEN and PURPLE; any other value becomes
        // LIFE.
        switch (info.levels[selectLevel].stage_attribution)
        {
            case 0: stage.stage_attribution = ELEMENT.WHITE; break;
            case 1: stage.stage_attribution = ELEMENT.RED; break;
            case 2: stage.stage_attribution = ELEMENT.BLUE; break;
            case 3: stage.stage_attribution = ELEMENT.GREEN; break;
            case 4: stage.stage_attribution = ELEMENT.PURPLE; break;
            default: stage.stage_attribution = ELEMENT.LIFE; break;
        }
    }

    private void SetWait(int nextSeq, int Count)
    {
        // Parks the state in WAITE for Count + 1 frames and then returns to nextSeq. SubSeq is
        // left as it is, so the target state resumes at its current step.
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)SCENEQUENCE.WAITE;
    }

    private void SetSeqence(SCENEQUENCE seqence, int subSeqence = 0)
    {
        // A SubSeq of 0 (the default) makes the new state rebuild its screen; 1 resumes after the
        // build step.
        Seq = (int)seqence;
        SubSeq = subSeqence;
    }

    private void ChangeScreen(SceneTag tag, int wait = 20)
    {
        // Central transition. Screen tags switch the sub-menu and the state, and REQUEST_* tags
        // only set an SC_REQ_* state. Calls made during WAITE are dropped, which is why popup
        // actions run only after the wait has ended.
        if (Seq == (int)SCENEQUENCE.WAITE)
            return;

        if (tag == SceneTag.SPECIAL_TOP)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_TOP, false, wait);

            SetSeqence(SCENEQUENCE.TOP);
        }
        else
        if (tag == SceneTag.SPECIAL_MASTER_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_SELECT, false, wait);

            SetSeqence(SCENEQUENCE.SELECT);
        }
        else if (tag == SceneTag.SPECIAL_BACK_TO_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_SELECT, false);

            SetSeqence(SCENEQUENCE.SELECT);
        }
        else if (tag == SceneTag.SPECIAL_LEVEL_SELECT)
        {
            // Term and substory level screens go through OpeningEventCheck, which may play the
            // opening scenario instead.
            OpeningEventCheck(master_events[selectStage], StageType.Term, SCENEQUENCE.LEVEL_SEL, SUB_MENU.MENU_SPECIAL_LEVEL);
        }
        else if (tag == SceneTag.SPECIAL_BACK_TO_LEVEL)
        {
            // Resumes the term level state after its build step, keeping the existing rows.
            SetSeqence(SCENEQUENCE.LEVEL_SEL, 1);
        }
        else if (tag == SceneTag.BACK_TO_HOME)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_HOME, true, wait);

            SetSeqence(SCENEQUENCE.END);
        }
        else if (tag == SceneTag.GO_TO_SHOP)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SHOP_TOP, false, wait);

            SetSeqence(SCENEQUENCE.END);
        }
        else if (tag == SceneTag.GO_TO_POWER_UP)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_ITEM_POWERUP, false, wait);

            SetSeqence(SCENEQUENCE.END);
        }
        else if (tag == SceneTag.GO_TO_DIVER_VIEW)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_DIVER_VIEW, false, wait);
            // Opens the diver view in its sell mode.
            Menu.Instance.bDiversViewSellMode = true;

            SetSeqence(SCENEQUENCE.END);
        }
        else if (tag == SceneTag.GO_TO_BRIEFING)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_BRIEFING, false, wait);

            SetSeqence(SCENEQUENCE.END);
        }
        else if (tag == SceneTag.REQUEST_AP_HEAL)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_AP_HEAL);
        }
        else if (tag == SceneTag.REQUEST_AP_HEAL_TIME)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_AP_HEAL_ITEM);
        }
        else if (tag == SceneTag.REQUEST_DIVER_FRAME)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_DFRAME);
        }
        else if (tag == SceneTag.REQUEST_KEY_ITEM)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_KEY_ITEM);
        }
        else if (tag == SceneTag.REQUEST_TERM_MASTER_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_TERM_MASTER_UPDATE);
        }
        else if (tag == SceneTag.REQUEST_TERM_LEVEL_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_TERM_LEVEL_UPDATE);
        }
        else if (tag == SceneTag.GO_TO_DREAM_MASTERS)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_DREAM_MASTERS, false, wait);

            SetSeqence(SCENEQUENCE.END);
        }
        else if (tag == SceneTag.SPECIAL_RECOLLECTION)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION, false, wait);

            SetSeqence(SCENEQUENCE.SPECIAL_RECOLLECTION);
        }
        else if (tag == SceneTag.SUBSTORY_MASTER_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SUBSTORY_SELECT, false, wait);

            SetSeqence(SCENEQUENCE.SUBSTORY_TOP);
        }
        else if (tag == SceneTag.REQUEST_SUBSTORY_MASTER_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_SUBSTORY_MASTER_UPDATE);
        }
        else if (tag == SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_SUBSTORY_LEVEL_UPDATE);
        }
        else if (tag == SceneTag.SUBSTORY_LEVEL_SELECT)
        {
            OpeningEventCheck(m_substoryEvents[selectStage], StageType.Substory, SCENEQUENCE.SUBSTORY_LEVEL_TOP, SUB_MENU.MENU_SUBSTORY_LEVEL);
        }
        else if (tag == SceneTag.REQUEST_WEEK_MASTER_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_WEEK_MASTER_UPDATE);
        }
        else if (tag == SceneTag.REQUEST_WEEK_LEVEL_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_WEEK_LEVEL_UPDATE);
        }
        else if (tag == SceneTag.WEEK_MASTER_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_SELECT, false, wait);

            SetSeqence(SCENEQUENCE.WEEK_MASTER_SELECT);
        }
        else if (tag == SceneTag.WEEK_LEVEL_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_LEVEL, false, wait);

            SetSeqence(SCENEQUENCE.WEEK_LEVEL_SELECT);
        }
        else if (tag == SceneTag.REQUEST_KEY_LOCK_MASTER_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_KEY_LOCK_MASTER_UPDATE);
        }
        else if (tag == SceneTag.KEY_LOCK_MASTER_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_SELECT, false, wait);

            SetSeqence(SCENEQUENCE.KEY_LOCK_MASTER_SELECT);
        }
        else if (tag == SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE)
        {
            SetSeqence(SCENEQUENCE.SC_REQ_KEY_LOCK_LEVEL_UPDATE);
        }
        else if (tag == SceneTag.KEY_LOCK_LEVEL_SELECT)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_LEVEL, false, wait);

            SetSeqence(SCENEQUENCE.KEY_LOCK_LEVEL_SELECT);
        }
        else if (tag == SceneTag.SPECIAL_BACK_TO_KEY_LOCK_MASTER)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_SELECT, false);

            SetSeqence(SCENEQUENCE.KEY_LOCK_MASTER_SELECT);
        }
        else if (tag == SceneTag.WEEK_BACK_TO_LEVEL)
        {
            SetSeqence(SCENEQUENCE.WEEK_LEVEL_SELECT, 1);
        }
        else if (tag == SceneTag.KEY_LOCK_BACK_TO_LEVEL)
        {
            SetSeqence(SCENEQUENCE.KEY_LOCK_LEVEL_SELECT, 1);
        }
        else if (tag == SceneTag.SUBSTORY_BACK_TO_LEVEL)
        {
            SetSeqence(SCENEQUENCE.SUBSTORY_LEVEL_TOP, 1);
        }
        else if (tag == SceneTag.SUBSTORY_RECOLLECTION)
        {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION, false, wait);
            SetSeqence(SCENEQUENCE.SUBSTORY_RECOLLECTION);
        }
    }

    private void OpeningEventCheck(EventInfo info, StageType type, SCENEQUENCE sequence, SUB_MENU menu)
    {
        // The first time (opening_flag set, not yet viewed), it saves the quest as the return
        // target, starts the master's opening scenario and ends this menu. Otherwise it sets the
        // level state and switches to the level sub-menu with a wait of 20.
        var master = info.master;
        if (master.opening_flag && !master.scenario_view_flag)
        {
            m_global.SetReturnTargetQuest(master.id, master.id, type);

            SingletonMonoBehaviour<EventManager>.Instance.Start(
                                                    "dive_special", master.id, 0, 0, true);

            SetSeqence(SCENEQUENCE.END);
        }
        else
        {
            SetSeqence(sequence);
            Menu.MenuSubRoot.ChangeMenu((int)menu, false, 20);
        }
    }

    private bool isScreen(SceneTag tag)
    {
        // Tells whether the sub-menu for a tag is the active menu task; the Init* methods call it
        // every frame until it returns true. Tags without a case check menu task 0.
        bool ret = false;
        switch (tag)
        {
            case SceneTag.SPECIAL_TOP:
                ret = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_TOP);
                break;
            case SceneTag.SPECIAL_MASTER_SELECT:
                ret = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_SELECT);
                break;
            case SceneTag.SPECIAL_LEVEL_SELECT:
                ret = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_LEVEL);
                break;
            case SceneTag.SPECIAL_RECOLLECTION:
                ret = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_RECOLLECTION);
                break;
            case SceneTag.SUBSTORY_MASTER_SELECT:
                ret = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SUBSTORY_SELECT);
                break;
            case SceneTag.SUBSTORY_LEVEL_SELECT:
                ret = Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SUBSTORY_LEVEL);
                break;

            default:
                ret = Menu.MenuSubRoot.IsMenuTask(0);
                break;
        }
        return ret;
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// タイムイベント確認
    /// </summary>
    /// <param name="einfo"></param>
    /// <param name="sdata"></param>
    /// <returns></returns>
    private bool checkLevelTimeEvent(EventInfo einfo, SpecialData sdata)
    {
        // Marks each time event whose disable_time has passed as inactive and hides its icon if
        // this row has one. An AP-down event also restores the level's default AP cost.
        bool request = false;

        for (int i = 0; i < einfo.levels.Count; i++)
        {
            DateTime date = einfo.RequestedTime;
            EventStageLevelData temp = einfo.levels[i];
            foreach (KeyValuePair<int, TimeEventData> kv in temp.tevents)
            {
                TimeEventData data = kv.Value;
                DateTime now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(
                           SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);

                // Both sides are day*10000 + hour*100 + minute. With RequestedTime on day 14 and
                // disable_time 1830, request_time is 141830. At 18:45 on day 14, current_time is
                // 141845, so the event has ended. Only the day of the month enters the value.
                long request_time = date.Day * 10000 + data.disable_time;
                long current_time = now.Day * 10000 + now.Hour * 100 + now.Minute;

                // data.disable_timeを超えたら
                if ((current_time - request_time) >= 0)
                {
                    data.active = false;

                    // Only icons present in this row's icon list are hidden.
                    if (sdata.icon_list.Count > 0 && sdata.icon_list.ContainsKey(data.event_id))
                    {
                        GameObject obj = sdata.icon_list[data.event_id];
                        if (data.event_id == (int)TIME_EVENT.GOBBLE_UP_AP_DOWN)        
                        {
                            // ap情報更新
                            temp.use_ap = temp.use_ap_default;
                        }

                        MenuUtil.Active(obj, null, false);
                    }

                    request = true;
                }
            }
        }

        return request;
    }

    private bool checkLevelTimeEvent(EventInfo einfo, List<SpecialData> lists)
    {
        // List overload for the level screen. lists[i] and level_lists[i] are taken as the row of
        // level i, so the rows must be built in level order.
        bool request = false;

        for (int i = 0; i < einfo.levels.Count; i++)
        {
            DateTime date = einfo.RequestedTime;
            EventStageLevelData temp = einfo.levels[i];
            foreach (KeyValuePair<int, TimeEventData> kv in temp.tevents)
            {
                TimeEventData data = kv.Value;
                DateTime now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(
                           SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);

                long request_time = date.Day * 10000 + data.disable_time;
                long current_time = now.Day * 10000 + now.Hour * 100 + now.Minute;

                // data.disable_timeを超えたら
                if ((current_time - request_time) >= 0)
                {
                    data.active = false;

                    if (lists[i].icon_list.Count > 0 && lists[i].icon_list.ContainsKey(data.event_id))
                    {
                        GameObject obj = lists[i].icon_list[data.event_id];
                        // Ending an AP-down event restores use_ap_default and redraws the AP
                        // label, so the row and the later AP checks agree.
                        if (data.event_id == (int)TIME_EVENT.GOBBLE_UP_AP_DOWN)        
                        {
                            // ap情報更新
                            temp.use_ap = temp.use_ap_default;

                            MenuUtil.LabelText(level_lists[i].obj, "ap/ap_txt",
                            string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap"), temp.use_ap));
                        }

                        MenuUtil.Active(obj, null, false);
                    }

                    request = true;
                }
            }
        }

        return request;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 戻るボタン用
    /// </summary>
    private void MenuUtil_Ok()
    {
        // Network error OK: resumes the state saved in m_backSeq.
        ChangeScreen(GetBackSceneTag());
    }

    /// <summary>
    /// カード数オーバー
    /// </summary>
    private void MenuUtil_Close()
    {
        // CARD_OVER close: resumes the saved state.
        ChangeScreen(GetBackSceneTag());
    }
    /// <summary>
    /// カード枠購入ボタン
    /// </summary>
    private void MenuUtil_Intensify()
    {
        // CARD_OVER slot 1. It shows CARD_FRAME_BUY_OVER when no more frames can be bought,
        // otherwise the purchase prompt. m_backSeq is kept, so back actions from those popups
        // still reach the level screen.
        if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM))
        {
            callPopup((int)POPUP_ID.CARD_FRAME_BUY_OVER);
        }
        else
        {
            callPopup((int)POPUP_ID.CARD_FRAME_BUY);
        }
    }
    /// <summary>
    /// パワーアップへ遷移
    /// </summary>
    private void MenuUtil_ChangePower()
    {
        // CARD_OVER slot 2: leaves for the power-up menu.
        ChangeScreen(SceneTag.GO_TO_POWER_UP);
    }
    /// <summary>
    /// カード管理へ遷移
    /// </summary>
    private void MenuUtil_GoDiverView()
    {
        // CARD_OVER slot 3: leaves for the diver view in sell mode.
        ChangeScreen(SceneTag.GO_TO_DIVER_VIEW);
    }
    /// <summary>
    /// AP不足ポップアップから戻る
    /// </summary>
    private void MenuUtil_Ap()
    {
        // AP_EMPTY slot 0 (btn_no): back to the saved state.
        ChangeScreen(GetBackSceneTag());
    }
    /// <summary>
    /// AP回復（アイテム、ドロップ使用、またはショップへ遷移）
    /// </summary>
    private void MenuUtil_NoAp()
    {
        // AP_EMPTY slot 1. It uses item 1001 if one is owned, otherwise buys AP with crystals,
        // otherwise opens the shop in crystal mode. This is the same order as the popup text.
        SaveData.ItemInfo ap_item = SaveData.FindItem(1001);
        
        if (ap_item != null && ap_item.ItemNum > 0)
        {
            ChangeScreen(SceneTag.REQUEST_AP_HEAL_TIME);
        }
        else if (SaveData.GetDCNum() > 0)
        {
            ChangeScreen(SceneTag.REQUEST_AP_HEAL);
        }
        else
        {
            ChangeScreen(SceneTag.GO_TO_SHOP);
            Menu.Instance.bShopDCMode = true;
        }
    }

    /// <summary>
    /// 消費AP最大以上
    /// </summary>
    private void MenuUtil_CostApMaxOver()
    {
        // COST_APMAX_OVER OK: back to the saved state.
        ChangeScreen(GetBackSceneTag());
    }

    /// <summary>
    /// カード枠購入
    /// </summary>
    private void MenuUtil_FrameBuy()
    {
        // CARD_FRAME_BUY slot 0 (btn_no): back to the saved state.
        ChangeScreen(GetBackSceneTag());
    }

    /// <summary>
    /// ドロップショップに遷移
    /// </summary>
    private void MenuUtil_GoToDropShop()
    {
        // CARD_FRAME_BUY slot 1. With crystals it requests the frame purchase, which leads to
        // CARD_FRAME_BUY_OK; without crystals it opens the shop in crystal mode.
        if (SaveData.GetDCNum() > 0)
        {
            ChangeScreen(SceneTag.REQUEST_DIVER_FRAME);
        }
        else
        {
            ChangeScreen(SceneTag.GO_TO_SHOP);
            Menu.Instance.bShopDCMode = true;
        }
    }

    /// <summary>
    /// カード枠購入成功
    /// </summary>
    private void MenuUtil_FrameBuyOk()
    {
        // After a frame purchase, the level click is checked again with the same three tests in
        // the same order. A still-short AP or a full card box chains into the next popup, and
        // passing all three goes to the briefing.
        EventInfo data = GetEventList()[selectStage];

        int ap_max = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
        if (data.levels[selectLevel].use_ap > ap_max)
        {
            callPopup((int)POPUP_ID.COST_APMAX_OVER);
        }
        else if (SaveData.IsCardMax(true))
        {
            callPopup((int)POPUP_ID.CARD_OVER);
        }
        else if (data.levels[selectLevel].use_ap > SaveData.Data.ap)
        {
            callPopup((int)POPUP_ID.AP_EMPTY);
        }
        else
        {
            setStageInfo(data);
            ChangeScreen(SceneTag.GO_TO_BRIEFING);
        }
    }

    /// <summary>
    /// カード枠購入不可
    /// </summary>
    private void MenuUtil_FrameBuyOver()
    {
        // CARD_FRAME_BUY_OVER OK: back to the saved state.
        ChangeScreen(GetBackSceneTag());
    }

    /// <summary>
    /// AP回復成功
    /// </summary>
    private void MenuUtil_ApHealOk()
    {
        // Same re-check after an AP heal. GetEventList resolves through m_backSeq because Seq is
        // POPUP while this action runs.
        EventInfo data = GetEventList()[selectStage];

        int ap_max = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : (SaveData.Data.ap + SaveData.Data.apMax);
        if (data.levels[selectLevel].use_ap > ap_max)
        {
            callPopup((int)POPUP_ID.COST_APMAX_OVER);
        }
        else if (SaveData.IsCardMax(true))
        {
            callPopup((int)POPUP_ID.CARD_OVER);
        }
        else if (data.levels[selectLevel].use_ap > SaveData.Data.ap)
        {
            callPopup((int)POPUP_ID.AP_EMPTY);
        }
        else
        {
            setStageInfo(data);
            ChangeScreen(SceneTag.GO_TO_BRIEFING);
        }
    }

    /// <summary>
    /// 選択した時間になったため再チェック
    /// </summary>
    private void MenuUtil_LevelTimeError()
    {
        // UPDATE_STAGE_INFO OK: a closed event sends the player back to home rather than reloading
        // the list in place.
        ChangeScreen(SceneTag.BACK_TO_HOME);
    }

    /// <summary>
    /// 足りない鍵をショップへ購入に
    /// </summary>
    private void MenuUtil_LackCrystalToShop()
    {
        ChangeScreen(SceneTag.GO_TO_SHOP);
    }

    /// <summary>
    /// 鍵開けのための呪文を買う
    /// </summary>
    private void SP_ACT_BUY_KEY()
    {
        ChangeScreen(SceneTag.REQUEST_KEY_ITEM);
    }
    /// <summary>
    /// 鍵開けの呪文購入をやめる
    /// </summary>
    private void MenuUtil_NoKeyItem()
    {
        ChangeScreen(GetBackSceneTag());
    }

    //=========================================================================
    //=========================================================================
}
