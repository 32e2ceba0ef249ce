/*
 * Runs the main menu's sub-screens. Each screen id (a SUB_MENU value) maps to a Resources prefab
 * that is instantiated under "menu_sub_root" and tracked in MenuList. A screen change is split
 * across frames. ChangeMenu calls outMenu, which plays the outgoing animation and queues objects
 * on deleteList. Update then counts down moveWait, destroys the queued objects, waits while the
 * server is busy, and calls inMenu to load the target (plus its group's root screen), then waits
 * again and fires OnMoveEnd. Popups go through the shared MPopup, and bPopupActive allows only one
 * at a time.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メインメニューのサブメニュースクリプト.
/// </summary>
public class MenuSubRoot : MonoBehaviour
{
    // アイテム羅列コンポーネント用 プレハブ名
    private const string strItemResources = "item_resources";

    #region Serialize項目

    /// <summary>
    /// Start overwrites whatever the Inspector assigns here with the prefab loaded by the name in
    /// strItemResources.
    /// </summary>
    [SerializeField]
    private GameObject prefabItemResources = null;

    #endregion

    /// <summary>
    /// Component on the instantiated item strip. It stays null if the child could not be created,
    /// so every use below checks it first.
    /// </summary>
    private ItemResources _itemResources = null;

    // 現在表示しているトップメニュー.
    public int Tab = 0;
    /// <summary>
    /// Set by inMenu to the previous Tab just before Tab takes the new id.
    /// </summary>
    public int BackTab = 0;
    /// <summary>
    /// Target of the pending transition, read by Update when phase 1 ends. -1 means no target:
    /// Update's idle phase resets it to -1 every frame, and CloseActiveMenu sets -1 so that
    /// inMenu(-1) matches no case and loads nothing.
    /// </summary>
    public int ChangeTab = -1;

    /// <summary>
    /// Screen id to live instance. A key's presence is what IsMenuTask reports and what stops a
    /// screen from being loaded twice. outMenu removes entries when it moves their objects to
    /// deleteList, so an object is never in both collections.
    /// </summary>
    public Dictionary<int, GameObject> MenuList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Objects waiting to be destroyed. outMenu and the material-select helpers fill it, and
    /// deleteTab empties it only when the phase-1 wait runs out, so the "end" animation started in
    /// outMenu has moveWait frames to play.
    /// </summary>
    public List<GameObject> deleteList = new List<GameObject>();

    /// <summary>
    /// Static, but Start assigns a fresh MenuPopup each time. Update polls it every frame, and all
    /// popup openers below create their popups through it.
    /// </summary>
    public static MenuPopup MPopup = null;

    // メニューのイベントオブジェクト.
    public GameObject MenuBG = null;
    /// <summary>
    /// Taken from Menu.Instance in Start. inMenu uses it to switch the header and the footer tab
    /// for each screen.
    /// </summary>
    public Menu MenuObj = null;
    /// <summary>
    /// The "menu_sub_root" object found in Start, the same parent that inMenu looks up for new
    /// screens.
    /// </summary>
    public GameObject MenuSubObj = null;

    /// <summary>
    /// Frame countdown for the current transition phase: the wait argument of ChangeMenu (default
    /// 20) for phase 1, then 30 for phase 2.
    /// </summary>
    private int moveWait = 0;
    /// <summary>
    /// Transition phase read by Update: 0 idle, 1 waiting for the outgoing screen, 2 waiting after
    /// the new screen was loaded.
    /// </summary>
    private int moveTab = 0;

    /// <summary>
    /// True from ChangeMenu or CloseActiveMenu until phase 2 completes. IsMoveMenu reports it.
    /// </summary>
    private bool bMove = false;
    /// <summary>
    /// Last state sent to the background animator. DispBG compares against it so the "start" or
    /// "end" trigger fires only on a real change.
    /// </summary>
    private bool bBG = false;
    /// <summary>
    /// Set when a popup is created here and overwritten every frame by MPopup.Update's result.
    /// Every Open method refuses while it is true.
    /// </summary>
    private bool bPopupActive = false;

    // 遷移用.
    readonly int CASH_COUNT_MAX = 10;
    /// <summary>
    /// Counts down once per deleteTab pass that destroyed something. With CASH_COUNT_MAX at 10,
    /// Resources.UnloadUnusedAssets runs on every 10th such pass, and the counter is then reset to
    /// 10.
    /// </summary>
    int CashCount;

    /// <summary>
    /// When ChangeMenu is called with bBackMenu, a HOME_ROOT target is replaced by this id. Its
    /// default is HOME_ROOT itself, so nothing is redirected until another value is stored.
    /// </summary>
    [NonSerialized]
    public int toBackTab = (int)SUB_MENU.HOME_ROOT;

    /// <summary>
    /// Direct access to the frame counter. Writing it during phase 1 or 2 lengthens or shortens the
    /// wait that is currently running.
    /// </summary>
    public int MoveWait
    {
        get{ return moveWait; }
        set{ moveWait = value; }
    }

    /// <summary>
    /// 遷移終了時のコールバック.
    /// </summary>
    public System.Action OnMoveEnd = null;

    /// <summary>
    /// Stored by each ChangeMenu call, including null when none is given. showMenu and
    /// LoadMenuStart pass it to the IScreenTransition of every screen they create afterwards, so
    /// screens loaded in the same inMenu (a group root and its child) receive the same dictionary.
    /// </summary>
    public Dictionary<string, System.Object> parameters;
    /// <summary>
    /// Set only by the SUB_MENU overload of ChangeMenu, from its from argument.
    /// </summary>
    public int prevTab;
    /// <summary>
    /// Cleared in Start. When outMenu leaves a special-menu sub-screen while this is set, the flag
    /// is reset and MENU_SPECIAL_ROOT is queued for deletion, even if the target is inside the
    /// special group.
    /// </summary>
    [HideInInspector]
    public bool isWebViewSpecial = false; //ランキング後のWebView押下フラグ

    // Screen ids (SUB_MENU) and popup ids (POPUP values) under the names some screens use.
    public enum MainGUIType
    {
        /// <summary>
        /// Each value equals the SUB_MENU id it names, so a cast to int can be passed straight to
        /// ChangeMenu or IsMenuTask.
        /// </summary>
        PARTY = (int)SUB_MENU.PARTY_SELECT,
        EVOLVE = (int)SUB_MENU.EVOLVE_BASE_SELECT,
        EVOLVE_CHECK = (int)SUB_MENU.EVOLVE_CHECK,
        EVOLVE_DETAIL = (int)SUB_MENU.EVOLVE_DETAIL,
        EVOLVE_EVENT = (int)SUB_MENU.EVOLVE_EVENT,
        EVOLVE_RESULT = (int)SUB_MENU.EVOLVE_RESULT,
    }
    /// <summary>
    /// Values are POPUP ids, usable as the popID of OpenPopup.
    /// </summary>
    public enum PopupID { DIVER_SORT = (int)global::POPUP.SORT, POPUP_1BTN = (int)global::POPUP.COMMON_1BTN, POPUP_2BTN = (int)global::POPUP.COMMON_2BTN }
    /// <summary>
    /// WINDOW_SUB_WEBVIEW_CLOSE and WINDOW_DRIVER_WEBVIEW hold the same POPUP.WEBVIEW value.
    /// </summary>
    public static class POPUP_KIND { public const int COMMON_POPUP_1BTN = (int)global::POPUP.COMMON_1BTN, WINDOW_SUB_WEBVIEW_CLOSE = (int)global::POPUP.WEBVIEW, WINDOW_DRIVER_WEBVIEW = (int)global::POPUP.WEBVIEW; }
    // Read through the instance (Menu.MenuSubRoot.POPUP.X). PARENT_ID.INFO is passed as the wait.
    public class PopupTable { public readonly int COMMON_ERROR_1BTN = (int)global::POPUP.COMMON_1BTN, COMMON_POPUP_1_BTN = (int)global::POPUP.COMMON_1BTN, COMMON_INFO_WEBVIEW = (int)global::POPUP.WEBVIEW, WEBVIEW = (int)global::POPUP.WEBVIEW; }
    /// <summary>
    /// OPTION equals the MENU_SELECT screen id, so it can be used as a ChangeMenu target.
    /// </summary>
    public class ParentTable { public readonly int OPTION = (int)SUB_MENU.MENU_SELECT, INFO = 20; }
    /// <summary>
    /// POPUP and POPUP_ID are separate instances holding identical values. The same holds for
    /// PARENT_ID and SECOND_PARENT_ID below.
    /// </summary>
    public readonly PopupTable POPUP = new PopupTable(), POPUP_ID = new PopupTable();
    public readonly ParentTable PARENT_ID = new ParentTable(), SECOND_PARENT_ID = new ParentTable();
    // Category bit of a battle diver (MenuUtil.isDiverCategory).
    enum DIVER_CATEGORY { NORMAL = 1 }

    //================================================================
    // 内部変数
    //================================================================
    // シーン名とプレハブ名の紐づけ
    readonly Dictionary<SUB_MENU, string> dicPrefabNames = new Dictionary<SUB_MENU, string> {
        {SUB_MENU.MAP_SELECT,           "menu/menu_map/StageSelectRoot"},
        {SUB_MENU.PARTY_SELECT,         "menu_diver_root"},

        {SUB_MENU.POWERUP_ROOT,         "menu_powerup_root"},
        {SUB_MENU.POWERUP_BASE_SELECT,  "diver_select"},
        {SUB_MENU.POWERUP_CHECK,        "powerup_check"},
        {SUB_MENU.POWERUP_MATERIAL_SELECT, "powerup_material_select"},
        {SUB_MENU.POWERUP_EVENT,        "powerup_event"},
        {SUB_MENU.POWERUP_RESULT,       "powerup_result"},
        {SUB_MENU.POWERUP_CHECK_PARAM,  "powerup_check_param"},
        
        {SUB_MENU.FORMATION_ROOT,       "menu_formation_root"},
        {SUB_MENU.FORMATION_CHECK,      "formation_party_check"},
        {SUB_MENU.FORMATION_LEADER_SELECT, "leader_select"},
        {SUB_MENU.FORMATION_DIVER_SELECT,  "diver_select"},

        {SUB_MENU.EVOLVE_ROOT,          "menu_evolve_root"},
        {SUB_MENU.EVOLVE_BASE_SELECT,   "diver_select"},
        {SUB_MENU.EVOLVE_CHECK,         "evolve_check"},
        {SUB_MENU.EVOLVE_DETAIL,        "evolve_detail"},
        {SUB_MENU.EVOLVE_EVENT,         "evolve_event"},
        {SUB_MENU.EVOLVE_RESULT,        "evolve_result"},

        {SUB_MENU.GACHA_ROOT,           "menu_gacha_root"},
        {SUB_MENU.GACHA_SELECT,         "menu_gacha_select2"},
        {SUB_MENU.GACHA_STANDBY_ACTION, "gacha_standby_action"},
        {SUB_MENU.GACHA_IN_ROOT,        "gacha_in_root"},
        {SUB_MENU.GACHA_RESULT_ROOT,    "gacha_result_root"},


        {SUB_MENU.GODDESS_ROOT,         "menu_goddess_root"},
        {SUB_MENU.GODDESS_SELECT,       "megami_select"},
        {SUB_MENU.GODDESS_PROFILE,      "megami_detail"},

        {SUB_MENU.BRIEFING_ROOT,        "menu_briefing_root"},
        {SUB_MENU.BRIEFING_FRIEND_SELECT,"briefing_friend_select"},
        {SUB_MENU.BRIEFING_PARTY_CHECK,  "briefing_party_check"},
        {SUB_MENU.BRIEFING_PARTY_SELECT, "diver_select"},

        {SUB_MENU.DIVERSVIEW_ROOT,       "menu_diversview_root"},
        {SUB_MENU.DIVERSVIEW_VIEW,       "diverlist"},
        {SUB_MENU.FRIEND_ROOT,          "menu/menu_friend/friend_header"},
        {SUB_MENU.FRIEND_LIST,          "menu/menu_friend/friend_window_list"},
        {SUB_MENU.FRIEND_NOTICE,        "menu/menu_friend/friend_window_notice"},
        {SUB_MENU.FRIEND_INVITE,        "menu/menu_friend/friend_window_invite"},
        {SUB_MENU.FB_INVITE,            "menu/menu_friend/friend_window_list_fb_invite"},
        {SUB_MENU.FB_PREFER,            "menu/menu_friend/friend_window_list_fb_prefer"},

        {SUB_MENU.SHOP_ROOT,            "menu_shop_root"},
        {SUB_MENU.SHOP_SELECT,          "menu_shop_select"},
        {SUB_MENU.DC_SHOP_ROOT,         "menu_dc_shop_root"},


        {SUB_MENU.HOME_ROOT,            "menu/menu_home/home_root"},
        {SUB_MENU.PRESENTBOX_ROOT,      "menu/menu_presentbox/menu_presentbox"},
        {SUB_MENU.MENU_SELECT,          "menu/menu_option/menu_option_select"},
        {SUB_MENU.MENU_ITEMSVIEW,       "menu/menu_option/option_itemlist_select"},
        {SUB_MENU.MENU_GALLERY,         "menu/menu_option/option_gallery"},
        {SUB_MENU.MENU_EVENT_GALLERY,   "menu/menu_option/option_gallery_event"},
        {SUB_MENU.MENU_FACEBOOKVIEW,    "menu/menu_option/option_facebook"},
        {SUB_MENU.MENU_CAMPAIGN,        "menu/menu_option/option_campaign_select"},
        {SUB_MENU.MENU_USERNAMECHANGE,  "menu/menu_option/option_username_change"},
        {SUB_MENU.MENU_INVITECODEINPUT, "menu/menu_option/option_invite_select"},
        {SUB_MENU.MENU_DATATRANSFER,    "menu/menu_option/option_transfer"},
        {SUB_MENU.MENU_OPTION,          "menu/menu_option/option_option"},

        {SUB_MENU.MENU_SPECIAL_ROOT,    "menu/menu_special/menu_special_root"},
        {SUB_MENU.MENU_SPECIAL_SELECT,  "menu/menu_special/special_root"},
        {SUB_MENU.MENU_SPECIAL_LEVEL,   "menu/menu_special/special_level_root"},

        {SUB_MENU.MENU_SPECIAL_RANKING_ROOT,      "menu/menu_special_ranking/ranking_root"},
        {SUB_MENU.MENU_SPECIAL_RANKING_DETAIL,    "menu/menu_special_ranking/ranking_detail"},
        {SUB_MENU.MENU_SPECIAL_RANKING_REWARD,    "menu/menu_special_ranking/ranking_reward"},
        {SUB_MENU.MENU_SPECIAL_PAST_RANKING,      "menu/menu_special_ranking/past_ranking"},

        {SUB_MENU.MENU_SCORE_RANKING_ROOT,        "menu/menu_national/menu_score_ranking_root"},
        {SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT,"menu/menu_national/national_stage_select"},
        {SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD, "menu/menu_national/national_stage_select_pastranking"},
        {SUB_MENU.MENU_SCORE_RANKING_HEADER,      "menu/menu_national/national_header"},
        {SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD,  "menu/menu_national/national_header_pastranking"},
        {SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST, "menu/menu_national/national_window"},
        {SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD, "menu/menu_national/national_window_pastranking"},
        {SUB_MENU.MENU_SCORE_RANKING_REWARD,      "menu/menu_national/national_reward"},

        {SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION, "menu/menu_special/special_level_recollection_root"},
        {SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION, "menu/menu_special_ranking/ranking_recollection"},

        {SUB_MENU.MENU_LOGIN_BONUS,               "menu/menu_option/menu_login_bonus"},

        {SUB_MENU.EXCHANGE_CARDS_SELECT,          "menu_exchange_items"},

        {SUB_MENU.MENU_MISSION,                   "menu_mission"},


        {SUB_MENU.MENU_SPECIAL_TOP,               "menu/menu_special/menu_special_top"},
        {SUB_MENU.MENU_SUBSTORY_ROOT,               "menu/menu_special/substory/substory_root"},
        {SUB_MENU.MENU_SUBSTORY_LEVEL,              "menu/menu_special/substory/substory_level_root"},
    };


    /// Awake.
    private void Awake()
    {
        // Starting the counter at its maximum means the first asset unload happens after ten
        // non-empty deleteTab passes.
        CashCount = CASH_COUNT_MAX;
    }

    // Use this for initialization
    private void Start()
    {
        // Loads the item strip prefab and adds it as a child of this object. If the child or its
        // ItemResources component is missing, _itemResources stays null and the strip is simply
        // never shown.
        prefabItemResources = Resources.Load(strItemResources) as GameObject;
        GameObject goItemResources = NGUITools.AddChild(gameObject, prefabItemResources);
        if (null != goItemResources)
        {
            _itemResources = goItemResources.GetComponent<ItemResources>();
        }
        // A fresh MenuPopup follows, so the popup guard starts cleared to match it.
        bPopupActive = false;
        MenuObj = Menu.Instance;
        MPopup = new MenuPopup();

        // The screen parent is looked up by name. inMenu repeats this lookup on every call instead
        // of caching MenuSubObj.
        GameObject rootObj = GameObject.Find("menu_sub_root");
        GameObject bgObj = null;
        MenuSubObj = rootObj;

        // Starting with empty collections means every screen is loaded anew by the first inMenu
        // below.
        MenuList.Clear();
        deleteList.Clear();
        
        isWebViewSpecial = false;
        // 背景.
        bgObj = NGUITools.AddChild(rootObj, Resources.Load("menu/menu_bg") as GameObject);
        if (bgObj != null)
        {
            MenuBG = bgObj;
            if (RootViewController.aspect5x8)
            {
                MenuUtil.WidgetSize(MenuBG, "bg_img", RootViewController.fw, RootViewController.fh);
                MenuUtil.WidgetSize(MenuBG, "bg_black", RootViewController.fw, RootViewController.fh);
            }
        }
        // Marks the background as hidden, so the first DispBG(true) fires the "start" trigger.
        bBG = false;

        // Opens the first screen immediately, with no phase-1 wait and no outMenu, because nothing
        // is loaded yet. The requested screen id is then reset to 0 after use.
        inMenu(GlobalParamObject.Instance.toMenuScreen, true);
        GlobalParamObject.Instance.toMenuScreen = 0;

        // Each Start sends an AP_UPDATE request through ServerClient.
        ServerClient.Instance.Request(ServerClient.SEQ.AP_UPDATE);
    }

    // Update is called once per frame.
    private void Update()
    {
        // Example with ChangeMenu's default wait of 20: for 20 frames nothing happens. Then
        // deleteTab destroys the outgoing objects and inMenu loads the target, moveWait becomes
        // 30, and 30 frames later OnMoveEnd fires. If the server is busy, moveWait stays at or
        // below zero, so the same branch retries on the next frame.
        switch (moveTab)
        {
            // メニューの入/出待ち.
            case 1:
                if (--moveWait <= 0)
                {
                    // Destruction runs before the server check. On a retry frame deleteList is
                    // already empty, so repeated calls only clear it.
                    deleteTab();
                    if (ServerClient.Instance.IsBusy())
                    {
                        break;
                    }
                    inMenu(ChangeTab);
                    // Phase 2 always waits 30 frames, whatever wait was passed to ChangeMenu.
                    moveWait = 30;
                    moveTab ++;
                }
                break;

            case 2:
                if (--moveWait <= 0)
                {
                    moveWait = 0;
                    moveTab = 0;
                    bMove = false;
                    // OnMoveEnd is not cleared after being called, so it fires at the end of every
                    // later transition until a caller replaces it.
                    if (OnMoveEnd != null) OnMoveEnd();
                }
                break;

            // 終了.
            case 0:
                // While idle, these are forced back every frame, so a ChangeTab value written from
                // outside is discarded unless a transition is running.
                ChangeTab = -1;
                bMove = false;
                break;
        }
        if (MPopup != null)
        {
            // The guard follows MPopup's own state. When MPopup reports no active popup, the Open
            // methods are allowed again on the next call.
            bPopupActive = MPopup.Update();
        }
    }

    /// <summary>
    /// メニューの初期化.
    /// 各メニューのトップからメニューへ移動する時に指定する.
    /// </summary>
    public void ChangeMenu(int tabID, bool bBackMenu = false, int wait = 20,  Dictionary<string, System.Object> parameters = null)
    {
        // Re-enables the server connection popup on every screen change.
        ServerClient.Instance.PopupConnectEnable(true);

        // Example: with toBackTab set to MENU_SELECT, ChangeMenu(HOME_ROOT, true) goes to
        // MENU_SELECT. With bBackMenu false, HOME_ROOT is kept.
        if (bBackMenu && tabID == (int)SUB_MENU.HOME_ROOT)
        {
            tabID = toBackTab;
        }

        // The item strip is hidden on every transition. Only inMenu's POWERUP_MATERIAL_SELECT case
        // shows it again.
        if (_itemResources)
        {
            _itemResources.Hide();
        }

        // Chooses how the outgoing screen Tab is closed: leaving material select may keep that
        // screen alive, leaving the check screen may drop a kept material select, and every other
        // screen goes through outMenu.
        if (Tab == (int)SUB_MENU.POWERUP_MATERIAL_SELECT) // 素材選択メニューが消える場合は、先にそちらのメニューを消去する
        {
            hideMaterialSelectMenu(Tab, tabID);
        }
        else if (Tab == (int)SUB_MENU.POWERUP_CHECK)
        {
            checkMaterialSelectMenu(Tab, tabID);
        }
        else
        {
            outMenu(Tab, tabID);
        }

        // Starts phase 1 with the new target. If called again before phase 1 ends, the countdown
        // restarts with the newer target, and objects already queued by the earlier outMenu stay
        // on deleteList.
        ChangeTab = tabID;
        moveWait = wait;
        moveTab = 1;
        bMove = true;

        // Stored after outMenu, so only screens created by the coming inMenu receive these
        // parameters.
        this.parameters = parameters;
    }

    /// <summary>
    /// Records the screen the caller came from in prevTab, then uses the default 20-frame wait.
    /// </summary>
    public void ChangeMenu(SUB_MENU tabID, bool bBackMenu, SUB_MENU from, Dictionary<string, System.Object> parameters) { prevTab = (int)from; ChangeMenu((int)tabID, bBackMenu, 20, parameters); }
    /// <summary>
    /// Casts the MENU_ID value directly to an int screen id.
    /// </summary>
    public void ChangeMenu(MenuId.MENU_ID tabID, bool bBackMenu = false) { ChangeMenu((int)tabID, bBackMenu); }

    /// <summary>
    /// 開いているメニューを閉じる。遷移先がメニュー画面に戻る.
    /// </summary>
    public void CloseActiveMenu()
    {
        // Passing -1 as the target puts it outside every group range in outMenu, so group roots
        // are queued along with the screen. The score-ranking sub-screens are the exception: their
        // -1 check keeps the header and root. Update then calls inMenu(-1), which loads nothing
        // and sets Tab to -1.
        outMenu(Tab, -1);

        ChangeTab = -1;
        moveWait = 20;
        moveTab = 1;
        bMove = true;
    }

    public bool IsMoveMenu()
    {
        // A moving popup counts as a transition too, so callers can wait on this single check.
        if (MPopup != null && MPopup.bPopMove) return true;
        return bMove ? true : false;
    }

    //--------------------------------------------------
    // privateメソッド.
    //--------------------------------------------------
    // 背景制御.
    private void DispBG(bool flag)
    {
        // Sends "start" or "end" to the background animator only when the requested state differs
        // from bBG.
        if (bBG != flag)
        {
            MenuUtil.SetTrigger(MenuBG, null, (flag ? "start" : "end"));
            bBG = flag;
        }
    }

    public void ActiveFillBG(bool value)
    {
        // Shows or hides the "bg_mat" part of the background object.
        MenuUtil.Active(MenuBG, "bg_mat", value);
    }

    /// <summary>
    /// Loads the screen only if it is not already tracked. An id without a prefab entry returns
    /// without animating. A screen that is already tracked just gets "start" again, which is how
    /// the material-select screen kept by hideMaterialSelectMenu comes back.
    /// </summary>
    public void showMenu(GameObject parent, int inTab, bool bAnimStart)
    {
        if (!MenuList.ContainsKey(inTab))
        {
            SUB_MENU menuId = (SUB_MENU)inTab;
            if (!dicPrefabNames.ContainsKey(menuId))
            {
                return;
            }
            
            string strFileName = dicPrefabNames[menuId];
            GameObject obj = Resources.Load(strFileName) as GameObject;
            GameObject menuObj = NGUITools.AddChild(parent, obj);
            
            if (menuObj != null)
            {
                // The screen receives the stored parameters before it is registered and animated.
                IScreenTransition t = (IScreenTransition)menuObj.GetComponent(typeof(IScreenTransition));
                if (t != null)
                {
                    t.SetParameters(parameters);
                }
                MenuList.Add(inTab, menuObj);
            }
        }
        MenuUtil.SetTrigger(MenuList[inTab], null, "start");
    }


    // メニューのインをシーンに追加(Startのみ).
    private bool LoadMenuStart(GameObject parent, int inTab, bool bAnimStart)
    {
        // Returns true only when a new instance was created. Ids with no prefab entry and screens
        // that are already tracked return false and get no animation, so a group root loaded
        // earlier is left untouched.
        SUB_MENU menuId = (SUB_MENU)inTab;
        if (!dicPrefabNames.ContainsKey(menuId))
        {
            return false;
        }

        string strFileName = dicPrefabNames[menuId];
        if (!MenuList.ContainsKey(inTab))
        {
            GameObject obj = Resources.Load(strFileName) as GameObject;
            GameObject menuObj = NGUITools.AddChild(parent, obj);
            if (menuObj != null)
            {
                // GODDESS_PROFILE instances are given the prefab's layer through
                // MenuUtil.SetLayer.
                if (menuId == SUB_MENU.GODDESS_PROFILE)
                {
                    // 3DモデルをIconCameraのレイヤー設定にあわせる
                    MenuUtil.SetLayer(menuObj, obj.layer);
                }

                IScreenTransition t = (IScreenTransition)menuObj.GetComponent(typeof(IScreenTransition));
                if (t != null)
                {
                    t.SetParameters(parameters);
                }
                MenuList.Add(inTab, menuObj);
                // With bAnimStart false (group roots), the screen is registered without any
                // animation. Otherwise the listed screens are driven by the "switch" bool and the
                // rest by the "start" trigger. outMenu mirrors this split with "switch" false or
                // the "end" trigger.
                if (bAnimStart)
                {
                    switch (menuId)
                    {
                        // スタックアニメーション
                        case SUB_MENU.FRIEND_ROOT:
                        case SUB_MENU.FRIEND_LIST:
                        case SUB_MENU.FRIEND_NOTICE:
                        case SUB_MENU.FRIEND_INVITE:
                        case SUB_MENU.FB_INVITE:
                        case SUB_MENU.FB_PREFER:
                        case SUB_MENU.DC_SHOP_ROOT:
                        case SUB_MENU.HOME_ROOT:
                        case SUB_MENU.MENU_SELECT:
                        case SUB_MENU.MENU_ITEMSVIEW:
                        case SUB_MENU.MENU_GALLERY:
                        case SUB_MENU.MENU_EVENT_GALLERY:
                        case SUB_MENU.MENU_FACEBOOKVIEW:
                        case SUB_MENU.MENU_CAMPAIGN:
                        case SUB_MENU.MENU_USERNAMECHANGE:
                        case SUB_MENU.MENU_INVITECODEINPUT:
                        case SUB_MENU.MENU_DATATRANSFER:
                        case SUB_MENU.MENU_OPTION:

                        case SUB_MENU.MENU_SPECIAL_ROOT:
                        case SUB_MENU.MENU_SPECIAL_SELECT:
                        case SUB_MENU.MENU_SPECIAL_LEVEL:

                        case SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
                        case SUB_MENU.MENU_SPECIAL_PAST_RANKING:

                        case SUB_MENU.MENU_SCORE_RANKING_ROOT:
                        case SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
                        case SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
                        case SUB_MENU.MENU_SCORE_RANKING_HEADER:
                        case SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
                        case SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
                        case SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD:
                        case SUB_MENU.MENU_SCORE_RANKING_REWARD:

                        case SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
                        case SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
                        case SUB_MENU.MENU_LOGIN_BONUS:
                        case SUB_MENU.MENU_MISSION:
                        case SUB_MENU.MENU_SPECIAL_TOP:
                        case SUB_MENU.MENU_SUBSTORY_ROOT:
                        case SUB_MENU.MENU_SUBSTORY_LEVEL:
                            MenuUtil.SetBool(MenuList[inTab], null, "switch", true);
                            break;
                        default:
                            MenuUtil.SetTrigger(MenuList[inTab], null, "start");
                            break;
                    }

                }
                return true;
            }
        }
        return false;
    }

    private IEnumerator checkTutorial(GameObject parent, int tabID)
    {
        // The ranking tutorial runs once: the save flag is set right after EventManager starts it,
        // and loading waits 0.5 s. When the flag is already set, StartCoroutine runs everything up
        // to the last yield at once, before inMenu updates Tab.
        if (!SaveData.Data.isShownRankingTutorial)
        {
            EventManager.Instance.Start("ranking", 1, 0, 0, true);
            SaveData.Data.isShownRankingTutorial = true;
            yield return new WaitForSeconds(0.5f);
        }

        // Same header, footer and background settings as the other ranking screens in inMenu,
        // applied only after the tutorial wait.
        MenuObj.ActiveHeader(false);
        MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
        DispBG(false);
        // On the tutorial path this load happens 0.5 s after inMenu has already set Tab to the
        // ranking root, so for that time Tab names a screen that is not yet in MenuList.
        LoadMenuStart(parent, tabID, true);

        yield return null;
    }

    public bool IsMenuTask(int tabID)
    {
        // True while an instance is registered, that is, loaded and not yet moved to deleteList by
        // outMenu.
        return MenuList.ContainsKey(tabID);
    }
    public bool IsMenuTask(MenuId.MENU_ID tabID) { return IsMenuTask((int)tabID); }

    // inメニュー.
    // tabID1 : 移動先のメニューの番号
    // bFirst : 最初のメニュー画面表示かどうかのフラグ。

    private void inMenu(int tabID, bool bFirst = false)
    {
        // Each case sets the header and footer, loads the group root without animation if it is
        // missing, loads the target with animation, and sets the background. An id that matches no
        // case loads nothing, but Tab and BackTab are still updated at the end.
        GameObject rootObj = GameObject.Find("menu_sub_root");
        switch (tabID)
        {
            // ゲーム開始.
            case (int)SUB_MENU.MAP_SELECT:
                // Before the tutorial has ended, the footer is re-enabled for the map screen. The
                // briefing case disables it.
                if (!SaveData.Data.bTutorialEnd)
                {
                    MenuObj.DisableFooter(false);
                }

                // NEW
                MenuObj.ActiveHeader(true);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);

                LoadMenuStart(rootObj, tabID, true);
                DispBG(false);
                break;

            // パーティ選択.
            case (int)SUB_MENU.PARTY_SELECT:

                // NEW
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);

                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            // 強化.
            case (int)SUB_MENU.POWERUP_ROOT:

                // NEW
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);

                // The power-up root loads without animation and leaves the background as it is.
                // Its sub-screens load it on demand if it is missing.
                LoadMenuStart(rootObj, tabID, false);
                break;

            case (int)SUB_MENU.POWERUP_MATERIAL_SELECT:
                // Places the item strip at y -285 and reuses a kept material-select instance
                // through showMenu instead of LoadMenuStart.
                showItemResources(-285.0f);
                showMenu(rootObj, tabID, true);
                break;
            case (int)SUB_MENU.POWERUP_BASE_SELECT:
            case (int)SUB_MENU.POWERUP_CHECK:
            case (int)SUB_MENU.POWERUP_EVENT:
            case (int)SUB_MENU.POWERUP_RESULT:
            case (int)SUB_MENU.POWERUP_CHECK_PARAM:
                if (!IsMenuTask((int)SUB_MENU.POWERUP_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.POWERUP_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            // 編成.
            case (int)SUB_MENU.FORMATION_ROOT:
                // NEW
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);


                // Entering FORMATION_ROOT also opens FORMATION_CHECK, and tabID is reassigned, so
                // Tab ends up as FORMATION_CHECK rather than the root. The goddess, briefing,
                // diver-list and friend roots below are redirected the same way.
                LoadMenuStart(rootObj, tabID, false);
                tabID = (int)SUB_MENU.FORMATION_CHECK;
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;
            case (int)SUB_MENU.FORMATION_CHECK:
            case (int)SUB_MENU.FORMATION_LEADER_SELECT:
            case (int)SUB_MENU.FORMATION_DIVER_SELECT:
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
                if (!IsMenuTask((int)SUB_MENU.FORMATION_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.FORMATION_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            // 進化.
            case (int)SUB_MENU.EVOLVE_ROOT:
                // NEW
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);

                // The evolve root is the only root here that also shows the background.
                LoadMenuStart(rootObj, tabID, false);
                DispBG(true);
                break;
            case (int)SUB_MENU.EVOLVE_BASE_SELECT:
            case (int)SUB_MENU.EVOLVE_CHECK:
            case (int)SUB_MENU.EVOLVE_DETAIL:
            case (int)SUB_MENU.EVOLVE_EVENT:
            case (int)SUB_MENU.EVOLVE_RESULT:
                if (!IsMenuTask((int)SUB_MENU.EVOLVE_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.EVOLVE_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            // 交換所
            case (int)SUB_MENU.EXCHANGE_CARDS_SELECT:
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            // 英雄図鑑.
            case (int)SUB_MENU.GODDESS_ROOT:
                // The goddess screens change neither the header nor the footer.
                LoadMenuStart(rootObj, tabID, false);
                tabID = (int)SUB_MENU.GODDESS_SELECT;
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;
            case (int)SUB_MENU.GODDESS_SELECT:
            case (int)SUB_MENU.GODDESS_PROFILE:
                if (!IsMenuTask((int)SUB_MENU.GODDESS_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.GODDESS_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;
            // ガチャ.
            case (int)SUB_MENU.GACHA_ROOT:
                // NEW
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_GACHA);

                LoadMenuStart(rootObj, tabID, false);
                DispBG(false);
                break;
            case (int)SUB_MENU.GACHA_SELECT:
            case (int)SUB_MENU.GACHA_STANDBY_ACTION:
            case (int)SUB_MENU.GACHA_IN_ROOT:
            case (int)SUB_MENU.GACHA_RESULT_ROOT:
                if (!IsMenuTask((int)SUB_MENU.GACHA_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.GACHA_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;

            // ブリーフィング.
            case (int)SUB_MENU.BRIEFING_ROOT:
                MenuObj.ActiveHeader(false);
                LoadMenuStart(rootObj, tabID, false);
                tabID = (int)SUB_MENU.BRIEFING_FRIEND_SELECT;
                LoadMenuStart(rootObj, tabID, true);
                break;
            case (int)SUB_MENU.BRIEFING_FRIEND_SELECT:
            case (int)SUB_MENU.BRIEFING_PARTY_CHECK:
            case (int)SUB_MENU.BRIEFING_PARTY_SELECT:
                // During the tutorial, the footer is disabled on the briefing sub-screens.
                if (!SaveData.Data.bTutorialEnd)
                {
                    MenuObj.DisableFooter(true);
                }
                MenuObj.ActiveHeader(false);
                if (!IsMenuTask((int)SUB_MENU.BRIEFING_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.BRIEFING_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;

            // 一覧（潜水具リスト）.
            case (int)SUB_MENU.DIVERSVIEW_ROOT:
                MenuObj.ActiveHeader(false);
                LoadMenuStart(rootObj, tabID, false);
                tabID = (int)SUB_MENU.DIVERSVIEW_VIEW;
                LoadMenuStart(rootObj, tabID, true);
                break;
            case (int)SUB_MENU.DIVERSVIEW_VIEW:
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
                MenuObj.ActiveHeader(false);
                if (!IsMenuTask((int)SUB_MENU.DIVERSVIEW_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.DIVERSVIEW_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;
                
            // フレンド.
            case (int)SUB_MENU.FRIEND_ROOT:
                // NEW
                MenuObj.ActiveHeader(false);

                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);

                // Unlike the other group roots, the friend root loads with its animation, both
                // here and when a friend sub-screen loads it on demand.
                LoadMenuStart(rootObj, tabID, true);
                tabID = (int)SUB_MENU.FRIEND_LIST;
                LoadMenuStart(rootObj, tabID, true);
                break;
            case (int)SUB_MENU.FRIEND_LIST:
            case (int)SUB_MENU.FRIEND_NOTICE:
            case (int)SUB_MENU.FRIEND_INVITE:
            case (int)SUB_MENU.FB_INVITE:
            case (int)SUB_MENU.FB_PREFER:
                MenuObj.ActiveHeader(false);
                if (!IsMenuTask((int)SUB_MENU.FRIEND_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.FRIEND_ROOT, true);
                }
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            // ショップ
            case (int)SUB_MENU.SHOP_ROOT:

                // NEW
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
                
                LoadMenuStart(rootObj, tabID, false);
                DispBG(true);
                break;
            case (int)SUB_MENU.SHOP_SELECT:
            case (int)SUB_MENU.DC_SHOP_ROOT:
                if (!IsMenuTask((int)SUB_MENU.SHOP_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.SHOP_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;

            // メニュー.
            case (int)SUB_MENU.HOME_ROOT:
                MenuObj.ActiveHeader(true);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_HOME);
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;
            case (int)SUB_MENU.PRESENTBOX_ROOT:
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;

            case (int)SUB_MENU.MENU_SELECT:
            case (int)SUB_MENU.MENU_CAMPAIGN:
                MenuObj.ActiveHeader(false);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
                LoadMenuStart(rootObj, tabID, true);
                DispBG(true);
                break;
            case (int)SUB_MENU.MENU_ITEMSVIEW:
            case (int)SUB_MENU.MENU_GALLERY:
            case (int)SUB_MENU.MENU_EVENT_GALLERY:
            case (int)SUB_MENU.MENU_FACEBOOKVIEW:
            case (int)SUB_MENU.MENU_USERNAMECHANGE:
            case (int)SUB_MENU.MENU_INVITECODEINPUT:
            case (int)SUB_MENU.MENU_DATATRANSFER:
            case (int)SUB_MENU.MENU_OPTION:
            case (int)SUB_MENU.MENU_LOGIN_BONUS:
            case (int)SUB_MENU.MENU_MISSION:
                MenuObj.ActiveHeader(false);
                LoadMenuStart(rootObj, tabID, true);
                break;

            case (int)SUB_MENU.MENU_SPECIAL_ROOT:
                MenuObj.ActiveHeader(true);
                MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
                // The background is set before the special root loads, and the root is loaded
                // without animation.
                DispBG(true);
                LoadMenuStart(rootObj, tabID, false);
                break;
            case (int)SUB_MENU.MENU_SPECIAL_SELECT:
            case (int)SUB_MENU.MENU_SPECIAL_LEVEL:
            case (int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
            case (int)SUB_MENU.MENU_SPECIAL_TOP:
            case (int)SUB_MENU.MENU_SUBSTORY_ROOT:
            case (int)SUB_MENU.MENU_SUBSTORY_LEVEL:
                if (!IsMenuTask((int)SUB_MENU.MENU_SPECIAL_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.MENU_SPECIAL_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;

            // スコアランキング
            case (int)SUB_MENU.MENU_SCORE_RANKING_ROOT:
                MenuObj.ActiveHeader(false);
                LoadMenuStart(rootObj, tabID, false);
                break;
            case (int)SUB_MENU.MENU_SCORE_RANKING_HEADER:
            case (int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
                if (!IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.MENU_SCORE_RANKING_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;
            case (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
            case (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
            case (int)SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
            case (int)SUB_MENU.MENU_SCORE_RANKING_REWARD:
            case (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_EVENT:
                if (!IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_ROOT))
                {
                    LoadMenuStart(rootObj, (int)SUB_MENU.MENU_SCORE_RANKING_ROOT, false);
                }
                LoadMenuStart(rootObj, tabID, true);
                break;

            // ランキング
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_ROOT:
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_DETAIL:
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
            case (int)SUB_MENU.MENU_SPECIAL_PAST_RANKING:
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
                // Only the ranking root goes through checkTutorial. The other ranking screens set
                // up the header, footer and background and load at once.
                if (tabID == (int)SUB_MENU.MENU_SPECIAL_RANKING_ROOT)
                {
                    StartCoroutine(checkTutorial(rootObj, tabID));
                }
                else
                {
                    MenuObj.ActiveHeader(false);
                    MenuObj.ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
                    DispBG(false);
                    LoadMenuStart(rootObj, tabID, true);
                }                
                break;
        }

        // Uses the possibly redirected tabID, so a root that opened a child records the child as
        // Tab.
        BackTab = Tab;
        Tab = tabID;
    }

    // 前のメニューの削除.
    private void deleteTab()
    {
        // Destroys every queued object. The unload counter advances only on passes that actually
        // destroyed something. Example: starting at 10, the tenth such pass brings it to 0,
        // unloads unused assets, and resets it to 10.
        if (deleteList.Count > 0)
        {
            for (int i = 0; i < deleteList.Count; i++)
            {
                Destroy(deleteList[i]);
            }

            if (--CashCount <= 0)
            {
                Resources.UnloadUnusedAssets();
                CashCount = CASH_COUNT_MAX;
            }
        }
        // Cleared in every case, so the next transition starts with an empty queue.
        deleteList.Clear();
    }


    // 素材選択メニューを閉じる時の処理
    private void hideMaterialSelectMenu(int outTab, int inTab)
    {
        // When returning to POWERUP_CHECK, the material-select screen plays "end" but stays in
        // MenuList and is not queued, so showMenu can bring the same instance back later.
        if (inTab != (int)SUB_MENU.POWERUP_CHECK)
        {
            outMenu(outTab, inTab);
        }
        else // チェック画面へ戻る場合は素材選択メニューを残しておく
        {
            MenuUtil.SetTrigger(MenuList[outTab], null, "end");
        }
    }
    // チェックメニューを閉じる時は素材選択画面を消す
    private void checkMaterialSelectMenu(int outTab, int inTab)
    {
        // Leaving the check screen for anything except material select drops the kept
        // material-select instance. Going to material select keeps it so showMenu can reuse it.
        int tab = (int)SUB_MENU.POWERUP_MATERIAL_SELECT;
        if (inTab != tab && MenuList.ContainsKey(tab))
        {
            deleteList.Add(MenuList[tab]);
            MenuList.Remove(tab);
        }
        outMenu(outTab, inTab);
    }

    private void outMenu(int outTab, int inTab)
    {
        // 削除。
        if (!MenuList.ContainsKey(outTab))
        {
            // An untracked outgoing id (for example Tab -1 after CloseActiveMenu) does nothing.
            // This guarantees MenuList[outTab] exists in every case below.
            return;
        }

        switch (outTab)
        {
            // 戻る.
            case (int)SUB_MENU.MAP_SELECT:
            case (int)SUB_MENU.PARTY_SELECT:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;

            case (int)SUB_MENU.POWERUP_ROOT:
                // The root stays while the target is inside the power-up range (POWERUP_ROOT to
                // POWERUP_RESULT by numeric id) or is POWERUP_CHECK_PARAM. When it is removed it
                // gets no "end" trigger, because it was loaded without animation.
                if (inTab >= (int)SUB_MENU.POWERUP_ROOT && inTab <= (int)SUB_MENU.POWERUP_RESULT)
                {
                    break;
                }
                if (inTab == (int)SUB_MENU.POWERUP_CHECK_PARAM)
                {
                    break;
                }

                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.POWERUP_BASE_SELECT:
            case (int)SUB_MENU.POWERUP_CHECK:
            case (int)SUB_MENU.POWERUP_MATERIAL_SELECT:
            case (int)SUB_MENU.POWERUP_EVENT:
            case (int)SUB_MENU.POWERUP_RESULT:
            case (int)SUB_MENU.POWERUP_CHECK_PARAM:
                // A power-up sub-screen always leaves with "end". When leaving its group, the code
                // relies on inMenu having loaded POWERUP_ROOT first, since it indexes MenuList for
                // the root directly.
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                if (outTab == (int)SUB_MENU.POWERUP_BASE_SELECT)
                {
                    Menu.Instance.ResetNewFlag();
                }

                if (!(inTab >= (int)SUB_MENU.POWERUP_ROOT && inTab <= (int)SUB_MENU.POWERUP_RESULT)
                    && inTab != (int)SUB_MENU.POWERUP_CHECK_PARAM)
                {
                    // Leaving the power-up group drops any kept material-select screen and the
                    // root, and resets MenuPowerUpRoot.BaseDiverIndex to -1.
                    CheckMaterialSelect();
                    deleteList.Add(MenuList[(int)SUB_MENU.POWERUP_ROOT]);
                    MenuList.Remove((int)SUB_MENU.POWERUP_ROOT);
                    MenuPowerUpRoot.BaseDiverIndex = -1;
                }
                break;

            case (int)SUB_MENU.FORMATION_ROOT:
            case (int)SUB_MENU.FORMATION_CHECK:
            case (int)SUB_MENU.FORMATION_LEADER_SELECT:
            case (int)SUB_MENU.FORMATION_DIVER_SELECT:
                // Leaving FORMATION_CHECK first calls EndStart on the root's MenuFormationRoot.
                if (outTab == (int)SUB_MENU.FORMATION_CHECK)
                {
                    GameObject obj = MenuList[(int)SUB_MENU.FORMATION_ROOT];
                    if (obj != null)
                    {
                        MenuFormationRoot form = obj.GetComponent<MenuFormationRoot>();
                        form.EndStart();
                    }
                }
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                if (outTab == (int)SUB_MENU.FORMATION_DIVER_SELECT)
                {
                    Menu.Instance.ResetNewFlag();
                }

                // Leaving the formation group requests a party update and saves the save data
                // before the root is queued.
                if (!(inTab >= (int)SUB_MENU.FORMATION_ROOT && inTab <= (int)SUB_MENU.FORMATION_DIVER_SELECT))
                {
                    SaveData.RequestPartyAllUpdate();
                    // パーティ系の更新の保存
                    SaveData.Save();

                    deleteList.Add(MenuList[(int)SUB_MENU.FORMATION_ROOT]);
                    MenuList.Remove((int)SUB_MENU.FORMATION_ROOT);
                }
                break;

            case (int)SUB_MENU.EXCHANGE_CARDS_SELECT:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;

            case (int)SUB_MENU.EVOLVE_ROOT:
                // As with power-up, the evolve root survives moves inside EVOLVE_ROOT to
                // EVOLVE_RESULT. Leaving a sub-screen for outside that range also resets
                // MenuEvolveRoot.BaseDiverIndex to -1.
                if (inTab >= (int)SUB_MENU.EVOLVE_ROOT && inTab <= (int)SUB_MENU.EVOLVE_RESULT)
                {
                    break;
                }
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.EVOLVE_BASE_SELECT:
            case (int)SUB_MENU.EVOLVE_CHECK:
            case (int)SUB_MENU.EVOLVE_DETAIL:
            case (int)SUB_MENU.EVOLVE_EVENT:
            case (int)SUB_MENU.EVOLVE_RESULT:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                if (outTab == (int)SUB_MENU.EVOLVE_BASE_SELECT)
                {
                    Menu.Instance.ResetNewFlag();
                }

                if (!(inTab >= (int)SUB_MENU.EVOLVE_ROOT && inTab <= (int)SUB_MENU.EVOLVE_RESULT))
                {

                    deleteList.Add(MenuList[(int)SUB_MENU.EVOLVE_ROOT]);
                    MenuList.Remove((int)SUB_MENU.EVOLVE_ROOT);
                    MenuEvolveRoot.BaseDiverIndex = -1;
                }
                break;

            case (int)SUB_MENU.GACHA_ROOT:
                // The gacha root is kept for targets from GACHA_ROOT to GACHA_RESULT_ROOT by
                // numeric id.
                if ((inTab >= (int)SUB_MENU.GACHA_ROOT) && (inTab <= (int)SUB_MENU.GACHA_RESULT_ROOT))
                {
                    break;
                }
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.GACHA_SELECT:
            case (int)SUB_MENU.GACHA_STANDBY_ACTION:
            case (int)SUB_MENU.GACHA_IN_ROOT:
            case (int)SUB_MENU.GACHA_RESULT_ROOT:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                if ((inTab >= (int)SUB_MENU.GACHA_ROOT) && (inTab <= (int)SUB_MENU.GACHA_RESULT_ROOT))
                {
                    break;
                }
                // Before a gacha root is queued from a sub-screen, the root object is sent
                // "hideView" by SendMessage.
                GameObject g = MenuList[(int)SUB_MENU.GACHA_ROOT];
                //ガチャ画面消去
                g.SendMessage("hideView");

                deleteList.Add(g);
                MenuList.Remove((int)SUB_MENU.GACHA_ROOT);
                break;

            case (int)SUB_MENU.GODDESS_ROOT:
            case (int)SUB_MENU.GODDESS_SELECT:
            case (int)SUB_MENU.GODDESS_PROFILE:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                // The goddess root is queued along with the outgoing screen unless the target
                // stays between GODDESS_ROOT and GODDESS_PROFILE. Leaving the root itself toward a
                // goddess screen therefore queues only the root.
                if (!(inTab >= (int)SUB_MENU.GODDESS_ROOT && inTab <= (int)SUB_MENU.GODDESS_PROFILE))
                {
                    deleteList.Add(MenuList[(int)SUB_MENU.GODDESS_ROOT]);
                    MenuList.Remove((int)SUB_MENU.GODDESS_ROOT);
                }
                break;

            case (int)SUB_MENU.BRIEFING_ROOT:
            case (int)SUB_MENU.BRIEFING_FRIEND_SELECT:
            case (int)SUB_MENU.BRIEFING_PARTY_CHECK:
            case (int)SUB_MENU.BRIEFING_PARTY_SELECT:
                // Leaving BRIEFING_PARTY_CHECK calls EndStart on the DiverSelect of the briefing
                // root.
                if (outTab == (int)SUB_MENU.BRIEFING_PARTY_CHECK)
                {
                    GameObject obj = MenuList[(int)SUB_MENU.BRIEFING_ROOT];
                    if (obj != null)
                    {
                        DiverSelect diver = obj.GetComponent<DiverSelect>();
                        diver.EndStart();
                    }
                }
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                if (outTab == (int)SUB_MENU.BRIEFING_PARTY_SELECT)
                {
                    Menu.Instance.ResetNewFlag();
                }
                // Leaving the briefing group removes its root, requests a party update and saves,
                // as the formation group does.
                if (!(inTab >= (int)SUB_MENU.BRIEFING_ROOT && inTab <= (int)SUB_MENU.BRIEFING_PARTY_SELECT))
                {
                    deleteList.Add(MenuList[(int)SUB_MENU.BRIEFING_ROOT]);
                    MenuList.Remove((int)SUB_MENU.BRIEFING_ROOT);
                    SaveData.RequestPartyAllUpdate();
                    // パーティ系の更新の保存
                    SaveData.Save();

                }
                break;

            case (int)SUB_MENU.DIVERSVIEW_ROOT:
            case (int)SUB_MENU.DIVERSVIEW_VIEW:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                if (outTab == (int)SUB_MENU.DIVERSVIEW_VIEW)
                {
                    Menu.Instance.ResetNewFlag();
                }
                // The diver-list root goes together with its view when the target is outside
                // DIVERSVIEW_ROOT to DIVERSVIEW_VIEW.
                if (!(inTab >= (int)SUB_MENU.DIVERSVIEW_ROOT && inTab <= (int)SUB_MENU.DIVERSVIEW_VIEW))
                {
                    deleteList.Add(MenuList[(int)SUB_MENU.DIVERSVIEW_ROOT]);
                    MenuList.Remove((int)SUB_MENU.DIVERSVIEW_ROOT);
                }
                break;

            case (int)SUB_MENU.FRIEND_ROOT:
            case (int)SUB_MENU.FRIEND_LIST:
            case (int)SUB_MENU.FRIEND_NOTICE:
            case (int)SUB_MENU.FRIEND_INVITE:
            case (int)SUB_MENU.FB_INVITE:
            case (int)SUB_MENU.FB_PREFER:
                // Friend screens were started with the "switch" bool, so they are ended by setting
                // it false. When leaving the group, the root is switched off and queued too.
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                if (!(inTab >= (int)SUB_MENU.FRIEND_ROOT && inTab <= (int)SUB_MENU.FB_PREFER))
                {
                    MenuUtil.SetBool(MenuList[(int)SUB_MENU.FRIEND_ROOT], null, "switch", false);
                    deleteList.Add(MenuList[(int)SUB_MENU.FRIEND_ROOT]);
                    MenuList.Remove((int)SUB_MENU.FRIEND_ROOT);
                }
                break;

            case (int)SUB_MENU.SHOP_ROOT:
                // The shop root survives moves to SHOP_ROOT through DC_SHOP_ROOT by numeric id.
                if (inTab >= (int)SUB_MENU.SHOP_ROOT && inTab <= (int)SUB_MENU.DC_SHOP_ROOT)
                {
                    break;
                }
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.SHOP_SELECT:
            case (int)SUB_MENU.DC_SHOP_ROOT:
                // DC_SHOP_ROOT was started with "switch" and SHOP_SELECT with "start", so each is
                // closed the matching way.
                if (outTab == (int)SUB_MENU.DC_SHOP_ROOT)
                {
                    MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                }
                else
                {
                    MenuUtil.SetTrigger(MenuList[outTab], null, "end");
                }
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);

                // The range here starts above SHOP_ROOT. A move from a shop sub-screen to
                // SHOP_ROOT itself therefore also queues the root, and inMenu then loads a new
                // one.
                if (!(inTab > (int)SUB_MENU.SHOP_ROOT && inTab <= (int)SUB_MENU.DC_SHOP_ROOT))
                {
                    deleteList.Add(MenuList[(int)SUB_MENU.SHOP_ROOT]);
                    MenuList.Remove((int)SUB_MENU.SHOP_ROOT);
                }
                break;

            case (int)SUB_MENU.HOME_ROOT:
                // The home, menu-select and option screens were started with "switch" in
                // LoadMenuStart and end by setting it false. Present box uses the "end" trigger.
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.PRESENTBOX_ROOT:
                MenuUtil.SetTrigger(MenuList[outTab], null, "end");

                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.MENU_SELECT:
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
                
            case (int)SUB_MENU.MENU_ITEMSVIEW:
            case (int)SUB_MENU.MENU_GALLERY:
            case (int)SUB_MENU.MENU_EVENT_GALLERY:
            case (int)SUB_MENU.MENU_FACEBOOKVIEW:
            case (int)SUB_MENU.MENU_CAMPAIGN:
            case (int)SUB_MENU.MENU_USERNAMECHANGE:
            case (int)SUB_MENU.MENU_INVITECODEINPUT:
            case (int)SUB_MENU.MENU_DATATRANSFER:
            case (int)SUB_MENU.MENU_OPTION:
            case (int)SUB_MENU.MENU_LOGIN_BONUS:
            case (int)SUB_MENU.MENU_MISSION:
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;

            case (int)SUB_MENU.MENU_SPECIAL_ROOT:
                // The special root is kept only when the target belongs to the special group as
                // defined by IsSpecialMenuRoot.
                if (IsSpecialMenuRoot(inTab))
                {
                    break;
                }
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.MENU_SPECIAL_SELECT:
            case (int)SUB_MENU.MENU_SPECIAL_LEVEL:
            case (int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
            case (int)SUB_MENU.MENU_SPECIAL_TOP:
            case (int)SUB_MENU.MENU_SUBSTORY_ROOT:
            case (int)SUB_MENU.MENU_SUBSTORY_LEVEL:
                // A special sub-screen always leaves. The root goes as well when the target is
                // outside the group.
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                if (!IsSpecialMenuRoot(inTab))
                {
                    deleteList.Add(MenuList[(int)SUB_MENU.MENU_SPECIAL_ROOT]);
                    MenuList.Remove((int)SUB_MENU.MENU_SPECIAL_ROOT);
                }

                // The root may already have been removed just above, so it is checked again before
                // being queued a second time.
                if (isWebViewSpecial)
                {
                    isWebViewSpecial = false;

                    if (MenuList.ContainsKey((int)SUB_MENU.MENU_SPECIAL_ROOT))
                    {
                        deleteList.Add(MenuList[(int)SUB_MENU.MENU_SPECIAL_ROOT]);
                        MenuList.Remove((int)SUB_MENU.MENU_SPECIAL_ROOT);
                    }
                }

                break;

            // スコアランキング
            case (int)SUB_MENU.MENU_SCORE_RANKING_ROOT:
                // Leaving the score-ranking group from the root also removes whichever of the two
                // headers is loaded.
                if (inTab >= (int)SUB_MENU.MENU_SCORE_RANKING_ROOT && inTab <= (int)SUB_MENU.MENU_SCORE_RANKING_REWARD)
                {
                    break;
                }

                // ヘッダーも消す
                if (IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_HEADER))
                {
                    MenuUtil.SetBool(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER], null, "switch", false);
                    deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER]);
                    MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_HEADER);
                }
                if (IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD))
                {
                    MenuUtil.SetBool(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD], null, "switch", false);
                    deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD]);
                    MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD);
                }

                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;
            case (int)SUB_MENU.MENU_SCORE_RANKING_HEADER:
            case (int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD:
                // A header stays for targets inside the score-ranking range. Otherwise it is
                // removed together with the root.
                if (inTab >= (int)SUB_MENU.MENU_SCORE_RANKING_ROOT && inTab <= (int)SUB_MENU.MENU_SCORE_RANKING_REWARD)
                {
                    break;
                }
                if (IsMenuTask(outTab))
                {
                    MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                    deleteList.Add(MenuList[outTab]);
                    MenuList.Remove(outTab);
                }
                deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_ROOT]);
                MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_ROOT);
                break;
            case (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT:
            case (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD:
            case (int)SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST:
            case (int)SUB_MENU.MENU_SCORE_RANKING_REWARD:
            case (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_EVENT:
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                // A target of -1 (CloseActiveMenu) keeps the header and root. Leaving the group
                // removes the headers and the root, while moving to a stage-select screen removes
                // only the headers and keeps the root. This range ends at STAGE_SELECT_EVENT,
                // whereas the root and header cases stop at REWARD.
                if (inTab != -1)
                {
                    if (!(inTab >= (int)SUB_MENU.MENU_SCORE_RANKING_ROOT && inTab <= (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_EVENT))
                    {
                        if (IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_HEADER))
                        {
                            MenuUtil.SetBool(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER], null, "switch", false);
                            deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER]);
                            MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_HEADER);
                        }
                        if (IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD))
                        {
                            MenuUtil.SetBool(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD], null, "switch", false);
                            deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD]);
                            MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD);
                        }
                        deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_ROOT]);
                        MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_ROOT);
                    }
                    else if (inTab == (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_EVENT
                        || inTab == (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT
                        || inTab == (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD)
                    {
                        if (IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_HEADER))
                        {
                            MenuUtil.SetBool(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER], null, "switch", false);
                            deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER]);
                            MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_HEADER);
                        }
                        if (IsMenuTask((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD))
                        {
                            MenuUtil.SetBool(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD], null, "switch", false);
                            deleteList.Add(MenuList[(int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD]);
                            MenuList.Remove((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD);
                        }
                    }
                }
                break;

            // ランキング
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_ROOT:
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_DETAIL:
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_REWARD:
            case (int)SUB_MENU.MENU_SPECIAL_PAST_RANKING:
            case (int)SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION:
                // The special-ranking screens have no group root, so only the outgoing screen is
                // switched off and queued.
                MenuUtil.SetBool(MenuList[outTab], null, "switch", false);
                deleteList.Add(MenuList[outTab]);
                MenuList.Remove(outTab);
                break;

        }
    }

    /// <summary>
    /// 素材選択処理を終了させたかどうかの確認とリセット<br />
    /// ステータスチェック用潜水具プロフィールの閉じる処理をしたとき、<br />
    /// 素材選択メニュー画面を削除とリストから消すための処理
    /// </summary>
    public void CheckMaterialSelect()
    {
        // Safe to call when nothing is kept. It only queues and forgets the material-select
        // instance if one is tracked.
        if (MenuList.ContainsKey((int)SUB_MENU.POWERUP_MATERIAL_SELECT))
        {
            deleteList.Add(MenuList[(int)SUB_MENU.POWERUP_MATERIAL_SELECT]);
            MenuList.Remove((int)SUB_MENU.POWERUP_MATERIAL_SELECT);
        }
    }

    /// <summary>
    /// 国際冒険メニューを構成するルートに属するか
    /// </summary>
    /// <param name="inTab"></param>
    /// <returns></returns>
    private bool IsSpecialMenuRoot(int inTab)
    {
        // Membership test for the special group used by outMenu. The special-ranking screens are
        // not members, so entering them from a special screen removes the special root.
        switch ((SUB_MENU)inTab)
        {
            case SUB_MENU.MENU_SPECIAL_ROOT:
            case SUB_MENU.MENU_SPECIAL_SELECT:
            case SUB_MENU.MENU_SPECIAL_LEVEL:

            case SUB_MENU.MENU_SUBSTORY_ROOT:
            case SUB_MENU.MENU_SUBSTORY_LEVEL:

            case SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION:
            case SUB_MENU.MENU_SPECIAL_TOP:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// ポップアップを開きます.
    /// </summary>
    public PopupParts OpenPopup(int popID, string param = null, bool selfClose = false)
    {
        // Returns null while another popup is active or if MPopup fails to create one. Otherwise
        // the guard is set until MPopup reports the popup closed.
        if (bPopupActive)
        {
            return null;
        }
        if( true == MPopup.CreatePopup(GameObject.Find ("menu_sub_root"), popID, false, param ) ) {
            bPopupActive = true;

            // 閉じるボタン手動セット（今回だけ）
            if (selfClose)
            {
                // For the web view popups with selfClose, the web view's close button is rewired to
                // close the popup and play the NG sound.
                if (popID == (int)global::POPUP.WEBVIEW || popID == (int)global::POPUP.UNI_WEBVIEW)
                {
                    // For self-closing web view popups, the close button of the web view object
                    // (found by path from the popup object) is rewired to ClosePopupDelegate and
                    // re-enabled.
                    GameObject go = MPopup.Object.transform.Find( "../webview(Clone)" ).gameObject;
                    ButtonObject button = go.transform.Find( "pos/btn_close" ).GetComponent<ButtonObject>();
                    if( button != null ) {
                        button.callBack = ClosePopupDelegate;
                        button.enableBack();
                    }
                }                
            }

            // Callers receive the popup's PopupParts component, or null if the popup object has
            // none.
            return MPopup.Object.GetComponent<PopupParts>();
        }
        return null;
    }

    public PopupParts ForceOpenPopup(int popID, string param = null, bool selfClose = false)
    {
        // Clears the guard so the popup opens even while another is showing. What happens to the
        // earlier popup is left to MPopup.
        bPopupActive = false;
        return OpenPopup(popID, param, selfClose);
    }

    /// <summary>
    /// ポップアップを閉じます.
    /// </summary>
    public void ClosePopup()
    {
        // 開いてないのに呼ばれたら処理しない
        if (bPopupActive == false)
        {
            // Only asks MPopup to close. The guard itself is cleared later, when Update reads
            // MPopup's state.
            return;
        }

        if (MPopup != null)
        {
            MPopup.ClosePopup();
        }
    }
    /// <summary>
    /// ポップアップ閉じる
    /// </summary>
    public void ClosePopupDelegate( int idx, int param )
    {
        // Matches the button callback signature and ignores its arguments. Besides closing, it
        // plays the system NG sound.
        ClosePopup();

        SoundManager.Instance.PlaySE_ButtonSysNG();

    }
    /// <summary>
    /// ポップアップ表示
    /// Diveruserindex指定版
    /// </summary>
    public bool OpenProfileUserIndex( int diverIndex, bool bScrollSide = true, bool lockDisp = true, DiverProfileWindow.callbackProfile callback = null)
    {
        // Every profile opener in this class uses popup id 3 and refuses while a popup is active.
        // This one shows an owned diver from the save data.
        if (bPopupActive)
        {
            return false;
        }
        GameObject parentObj = null;

        parentObj = GameObject.Find ("menu_sub_root/scroll_side");
        if( true == MPopup.CreatePopup(parentObj, 3, bScrollSide) ) {
            bPopupActive = true;
            DiverProfileWindow window = MPopup.Object.GetComponent<DiverProfileWindow>();
            
            // The owned diver comes from save data by index. Its static data is looked up in
            // DiverSets by that diver's DiverID.
            SaveData.DiverInfo divinfo = SaveData.GetDiverInfoIndex(diverIndex);
            RootController rootser= SingletonMonoBehaviour<RootController>.Instance;
            DiversData.DiverData diverdata = rootser.diverData.DiverSets[ divinfo.DiverID ];
            DiverProfile prof = window.makeDiverProfileWithDiverInfoData(divinfo, diverdata);
            window.initWithDiverProfile(prof);
            // Without a caller callback, the window's callback simply closes the popup.
            window.callBack = callback == null ? callBackProfile : callback;


            DiverProfileScroller scroll  = parentObj.GetComponent<DiverProfileScroller>();
            // The side scroller is given the diver index and -1 as the menu id. The power-up
            // variant passes curMenuID instead.
            scroll.SetDiverIndex(diverIndex, MPopup, -1);

            return true;
        }
        return false;

    }
    /// <summary>
    /// Always opens with the side scroller and returns nothing, so callers cannot tell whether the
    /// popup opened.
    /// </summary>
    public void OpenProfileUserIndex_AddPowerup( int diverIndex, int curMenuID,bool lockDisp = true, DiverProfileWindow.callbackProfile callback = null)
    {
        if (bPopupActive)
        {
            return;
        }
        GameObject parentObj = null;
        
        parentObj = GameObject.Find ("menu_sub_root/scroll_side");
        if( true == MPopup.CreatePopup(parentObj, 3, true) ) {
            bPopupActive = true;
            DiverProfileWindow window = MPopup.Object.GetComponent<DiverProfileWindow>();
            
            SaveData.DiverInfo divinfo = SaveData.GetDiverInfoIndex(diverIndex);
            RootController rootser= SingletonMonoBehaviour<RootController>.Instance;
            DiversData.DiverData diverdata = rootser.diverData.DiverSets[ divinfo.DiverID ];
            DiverProfile prof = window.makeDiverProfileWithDiverInfoData(divinfo, diverdata);
            window.initWithDiverProfile(prof);
            window.callBack = callback == null ? callBackProfile : callback;
            
            // Power-up and evolve buttons are enabled only for divers in the NORMAL category that
            // MenuUtil reports as able to power up or evolve. curMenuID goes to the window and to
            // the scroller.
            if(MenuUtil.isDiverCategory(divinfo.DiverID, (int)DIVER_CATEGORY.NORMAL))
            {
                if(MenuUtil.canPowerup(diverIndex))
                {
                    window.setDiverPowerup(true, curMenuID);
                }
                
                if(MenuUtil.IsEvolve(diverIndex))
                {
                    window.setDiverEvolve(true, curMenuID);
                }
            }
            
            DiverProfileScroller scroll  = parentObj.GetComponent<DiverProfileScroller>();
            scroll.SetDiverIndex(diverIndex, MPopup, curMenuID);
        }
    }

    /// <summary>
    /// ポップアップ表示
    /// DiverID指定版
    /// </summary>
    public bool OpenProfileDiverID( int diverID, bool bScrollSide = true, DiverProfileWindow.callbackProfile callback = null, bool hideSound = false)
    {
        // Shows a diver by its master id. A DiverInfo is built from scratch rather than taken from
        // the player's inventory.
        if (bPopupActive)
        {
            return false;
        }
        GameObject parentObj = null;

        parentObj = GameObject.Find ("menu_sub_root/scroll_side");
        if( true == MPopup.CreatePopup(parentObj, 3, bScrollSide) ) {
            bPopupActive = true;
            DiverProfileWindow window = MPopup.Object.GetComponent<DiverProfileWindow>();
            
            SaveData.DiverInfo divinfo = new SaveData.DiverInfo();
            RootController rootser= SingletonMonoBehaviour<RootController>.Instance;
            DiversData.DiverData diverdata = rootser.diverData.DiverSets[ diverID ];		
            
            // 正しいDiverInfoを保持するように変更
            divinfo.DiverID = diverID;
            // Level starts at 1 before the database fills the info. The four fields after the call
            // are then forced, so whatever GetDiverInfo wrote there becomes unlocked, inventory id
            // 0, skill level 1 and overlap count 0.
            divinfo.Level = 1;
            ServerClientDB.Instance.GetDiverInfo( divinfo );

            divinfo.bLock = false;
            divinfo.InventoryDID = 0;
            divinfo.SkillLevel = 1;
            divinfo.overlap_count = 0;

            DiverProfile prof = window.makeDiverProfileWithDiverInfoData(divinfo, diverdata);
            window.initWithDiverProfile(prof);

            if (hideSound)
            {
                window.hideSound();
            }
            // The lock control is always hidden here. Sound is hidden only when hideSound is set.
            window.hideLock();

            window.callBack = callback == null ? callBackProfile : callback;

            // The side scroller is set up only when bScrollSide is true, matching the value passed
            // to CreatePopup.
            if( true == bScrollSide ) {
                DiverProfileScroller scroll  = parentObj.GetComponent<DiverProfileScroller>();
                scroll.SetDiverID(diverID, MPopup);
            }

            return true;
        }
        return false;
    }


    /// <summary>
    /// ポップアップ表示
    /// フレンドインデックス版
    /// </summary>
    public bool OpenProfileFriendID(int friendIndex)
    {
        // Shows a friend's diver. The friend entry is converted to a DiverInfo, and the window
        // name is replaced with the friend's user name.
        if (bPopupActive)
        {
            return false;
        }
        GameObject parentObj = null;

        parentObj = GameObject.Find ("menu_sub_root/scroll_side");
        if( true == MPopup.CreatePopup(parentObj, 3, true) ) {
            bPopupActive = true;
            DiverProfileWindow window = MPopup.Object.GetComponent<DiverProfileWindow>();

            // 正しいDiverInfoを保持するように変更
            SaveData.FriendInfo fInfo = SaveData.GetFriendIndex(friendIndex);
            SaveData.DiverInfo divinfo = SaveData.GetFriendInfoToDiverInfo(fInfo);

            RootController rootser = SingletonMonoBehaviour<RootController>.Instance;
            DiversData.DiverData diverdata = rootser.diverData.DiverSets[ divinfo.DiverID ];    

            DiverProfile prof = window.makeDiverProfileWithDiverInfoData(divinfo, diverdata);

            window.initWithDiverProfile(prof);
            // The callback is always callBackProfile, and both the lock and sound controls are
            // hidden.
            window.callBack = callBackProfile;
            window.setDiverName(fInfo.UserName);
            window.hideLock();
            window.hideSound();
            DiverProfileScroller scroll  = parentObj.GetComponent<DiverProfileScroller>();
            scroll.SetFriendID(friendIndex, MPopup);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the profile friend notice identifier.
    /// </summary>
    /// <returns><c>true</c>, if profile friend notice identifier was opened, <c>false</c> otherwise.</returns>
    public bool OpenProfileFriendNoticeID(int noticeIndex)
    {
        // Same as OpenProfileFriendID, but the friend entry comes from the notice list and the
        // scroller is set by notice index.
        if (bPopupActive)
        {
            return false;
        }
        GameObject parentObj = null;

        parentObj = GameObject.Find ("menu_sub_root/scroll_side");
        if( true == MPopup.CreatePopup(parentObj, 3, true)) {
            bPopupActive = true;
            DiverProfileWindow window = MPopup.Object.GetComponent<DiverProfileWindow>();

            // 正しいDiverInfoを保持するように変更
            SaveData.FriendInfo fInfo = SaveData.GetFriendNoticeIndex(noticeIndex);
            SaveData.DiverInfo divinfo = SaveData.GetFriendInfoToDiverInfo(fInfo);

            RootController rootser = SingletonMonoBehaviour<RootController>.Instance;
            DiversData.DiverData diverdata = rootser.diverData.DiverSets[ divinfo.DiverID ];    

            DiverProfile prof = window.makeDiverProfileWithDiverInfoData(divinfo, diverdata);

            window.initWithDiverProfile(prof);
            window.callBack = callBackProfile;
            window.setDiverName(fInfo.UserName);
            window.hideLock();
            window.hideSound();
            DiverProfileScroller scroll  = parentObj.GetComponent<DiverProfileScroller>();
            scroll.SetFriendNoticeID(noticeIndex, MPopup);
            return true;
        }
        return false;
    }

    /// <summary>
    /// ポップアップ表示
    /// 交換所アイテムのプロフィール
    /// </summary>
    public bool OpenProfileExchangeItem(ExchangeItemInfo exchangeItemInfo, DiverProfileWindow.callbackProfile callback = null)
    {
        // Shows the diver offered by an exchange item, with no side scroller.
        if (bPopupActive)
        {
            return false;
        }
        GameObject parentObj = null;

        parentObj = GameObject.Find("menu_sub_root/scroll_side");
        if (true == MPopup.CreatePopup(parentObj, 3, false))
        {
            bPopupActive = true;
            DiverProfileWindow window = MPopup.Object.GetComponent<DiverProfileWindow>();
            
            SaveData.DiverInfo divinfo = new SaveData.DiverInfo();
            RootController rootser = SingletonMonoBehaviour<RootController>.Instance;
            DiversData.DiverData diverdata = rootser.diverData.DiverSets[exchangeItemInfo.diverID];
            
            // 正しいDiverInfoを保持するように変更
            divinfo.DiverID = exchangeItemInfo.diverID;
            // Level and the three promote values come from the item before the database call.
            // Skill level and overdive count are applied after it, so the item's values replace
            // anything GetDiverInfo set for those two.
            divinfo.Level = exchangeItemInfo.diverLevel;
            divinfo.diver_life_promote = exchangeItemInfo.diverParamPromoteLife;
            divinfo.diver_attack_promote = exchangeItemInfo.diverParamPromoteAtk;
            divinfo.diver_heal_promote = exchangeItemInfo.diverParamPromoteHeal;
            ServerClientDB.Instance.GetDiverInfo(divinfo);

            divinfo.bLock = false;
            divinfo.InventoryDID = 0;
            divinfo.SkillLevel = exchangeItemInfo.diverSkillLevel;
            divinfo.overlap_count = exchangeItemInfo.diverOverdiveCount;

            DiverProfile prof = window.makeDiverProfileWithDiverInfoData(divinfo, diverdata);
            window.initWithDiverProfile(prof);
            window.hideLock();
            window.hideSound();

            window.callBack = callback == null ? callBackProfile : callback;

            return true;
        }
        return false;
    }

    /// <summary>
    /// プロフィールのコールバック
    /// </summary>
    /// <param name="idx">Index.</param>
    /// <param name="param">Parameter.</param>
    private void callBackProfile(int idx, int param)
    {
        // Default profile callback: closes the popup regardless of the button index or parameter.
        ClosePopup();
    }


    /// <summary>
    /// ポップアップが開かれているか
    /// </summary>
    public bool IsPopupActive()
    {
        // Reflects MPopup's state as of the last Update, or a popup opened since then.
        return bPopupActive;
    }
    

    /// <summary>
    /// 所有しているアイテムを羅列する部分を表示する
    /// </summary>
    public void showItemResources(float height)
    {
        // Moves the strip to x 0, z 0 at the given y (inMenu uses -285) before showing it. Nothing
        // happens if the strip was never created.
        if (_itemResources)
        {
            _itemResources.gameObject.transform.localPosition = new Vector3(0.0f, height, 0.0f);
            _itemResources.Show();
        }
    }
    /// <summary>
    /// 所有しているアイテムを羅列する部分を非表示にする
    /// </summary>
    public void hideItemResources()
    {
        // ChangeMenu also hides the strip on every transition. This lets a screen hide it without
        // one.
        if (_itemResources)
        {
            _itemResources.Hide();
        }
    }
}
