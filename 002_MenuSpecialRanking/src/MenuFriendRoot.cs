/*
 * Runs the friend menu as a state machine polled every frame: Seq picks the active screen or popup
 * (friend list, request list, invite page, confirmation popups, ID search, bulk approve/reject,
 * Facebook invite and request, sort, message popup), and SubSeq picks the step inside it. Update
 * hands each frame to the matching Update* method, which usually builds its UI in step 0, waits in
 * an idle step, and then polls ServerClient or MenuFacebookAPI with IsBusy/IsError after a
 * request. Button presses reach selectCallback as a number that encodes the target state and row
 * index, and selectCallback moves Seq/SubSeq forward. The rows in the friends list and their
 * positions are shared by the list, request, release, approve and reject flows. callErrorPopup
 * stores where to resume once a message popup's OK is pressed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Button callbackParam values reuse the FRIEND_SEQ numbering: header buttons send 0–4, list rows
/// send a tab base plus the row index, and popup buttons send a popup base or base+1.
/// selectCallback decodes them by range, so any new button must get a number inside the band of the
/// state that should handle it.
/// </summary>
public class MenuFriendRoot : MonoBehaviour
{
    //-----------------------------------
    /// <summary>
    /// フレンド状態
    /// </summary>
    enum FRIEND_SEQ
    {
        /// <summary>
        /// Countdown state entered through SetWait; Update returns to BackSeq once WaitCount drops
        /// below zero.
        /// </summary>
        WAITE = -1,
        HEDER = 0,
        LIST = 1000,
        NOTICE = 2000,
        INVITE = 3000,
        FRIEND_RELEASE = 4000,
        FRIEND_ASSENT = 4100,
        FRIEND_REJECTION = 4200,
        FRIEND_LIST_OVER = 4300,
        SEARCH_POPUP = 4400,
        NOTICE_BULK_ACTION = 4500,
        FB_INVITE = 5000,
        FB_PREFER = 6000,
        FRIEND_SORT = 7000,

        /// <summary>
        /// Reloads friend data from the server and then jumps to SCNextSeq; entered through
        /// GetServerFriendList.
        /// </summary>
        GET_FRIEND_LIST = 8000,
        /// <summary>
        /// Shows a one-button message chosen by ErrorID, then resumes at
        /// ErrorPopupNextSeq/ErrorPopupNextSubSeq.
        /// </summary>
        ERROR_POPUP = 9000,
        /// <summary>
        /// Update has no case for this value, so the component does nothing once the home menu has
        /// been requested.
        /// </summary>
        END = 99999,
    }


    /// <summary>
    /// SubSeq steps while Seq is FB_INVITE. Several steps advance with SubSeq++, so the order of
    /// the members is part of the flow: FB_LOGIN_ST moves to FB_LOGIN, and FB_LOGIN moves to
    /// LIST_INIT once the friend list is requested.
    /// </summary>
    enum FB_INVITE_SEQ
    {
        FB_LOGIN_ST = 0,                // FBログイン開始
        FB_LOGIN,

        LIST_INIT,
        /// <summary>
        /// Idle step while invite rows are shown; pressing a row sets FB_POPUP_CALL through
        /// selectCallback.
        /// </summary>
        LIST_WAITE,

        FB_POPUP_CALL,
        FB_POPUP_WAITE,

        BACK_TO_TOP,
        END,
    }

    /// <summary>
    /// SubSeq steps while Seq is FB_PREFER. FB_LOGIN_ST and FB_LOGIN advance with SubSeq++, and the
    /// later steps are set by name.
    /// </summary>
    enum FB_PREFER_SEQ
    {
        FB_LOGIN_ST = 0,                // FBログイン開始
        FB_LOGIN,

        FB_GET_FRIENFDLIST,             // FBフレンドリスト取得開始
        FB_GET_PROFILE_ST,
        FB_GET_PROFILE_ST_WAIT,
        FB_GET_PROFILE,

        LIST_INIT,
        LIST_WAITE,

        REQUEST_ST,
        REQUEST,

        BACK_TO_TOP,
        END,
    }

    /// <summary>
    /// Chooses the title and body keys in InitErrorPopup. Some entries, such as COPY_ID_COMPLETE or
    /// SEND_FRIEND_REQUEST, are success notices that reuse the same popup. Values without their own
    /// case there (NONE, SEARCH_NO_FRIEND) show the default search-failure text.
    /// </summary>
    enum F_ERROR_ID
    {
        NONE = 0,
        NETWORK_ERROR,
        SEARCH_NO_FRIEND,
        UNJUST_VALUE,
        REGISTED_USERID,
        FB_INVITED,             // FB友達招待済み
        FB_INVITED_CANCEL,      // FB友達招待キャンセル
        SEND_FRIEND_REQUEST,    // 友達申請済み
        COPY_ID_COMPLETE,       // ID完了
        COPY_URL_COMPLETE,      // URL完了
        SET_MESSAGE,

        FRIEND_INVITE_EMPTY,    // 招待リストがない
        FRIEND_PREFER_EMPTY,    // 相手リストがない
        FRIEND_INVITED_MAX,
        SEARCH_INVALID_ID,

        MY_FRIEND_LIST_MAX,     // フレンドリストが満杯
    };

    enum F_SEARCH_SEQ
    {
        SERVER_CHECK = 0,
        SERVER_WAITE,

        SELECT_POPUP,
        SELECT_POPUP_WAITE,

        REGIST_SERVER_CHECK,
        REGIST_SERVER_WAITE,

        REGIST_POPUP,
        REGIST_POPUP_WAITE,

        END,
    };

    /// <summary>
    /// Caps the rows built: the request list keeps the first 50 sorted entries, and the Facebook
    /// lists pick 50 at random when 50 or more are available.
    /// </summary>
    private const int maxFriendNum = 50;
    /// <summary>
    /// Row layout: row i sits at y = fgrid_dy * i + fgrid_sy, so row 2 is at -114*2 + 130 = -98.
    /// fgrid_sx is not assigned anywhere in the class, so rows use x = 0.
    /// </summary>
    private float fgrid_sy = 130.0f;
    private float fgrid_dy = -114.0f;
    private float fgrid_sx;

    /// <summary>
    /// Button indices reported by a request row's ButtonsObject: 3 for approve, 2 for reject.
    /// selectCallback tests the same literals.
    /// </summary>
    private const int BUTTON_ID_ASSENT = 3;
    private const int BUTTON_ID_REJECT = 2;

    /// <summary>
    /// Current FRIEND_SEQ value. It starts at 0 (HEDER, which does nothing) until initFriendHeader
    /// schedules GET_FRIEND_LIST from Start.
    /// </summary>
    private int Seq;
    /// <summary>
    /// State that WAITE returns to when its countdown ends.
    /// </summary>
    private int BackSeq;
    /// <summary>
    /// Step inside the current Seq. Every change of Seq sets it explicitly, because each Update*
    /// method gives SubSeq its own numbering.
    /// </summary>
    private int SubSeq = 0;
    /// <summary>
    /// Row objects of the list on screen (friends or requests), in the order the scroll view asked
    /// for them. selectFriendIndex indexes into it, and RemoveListItem shortens it when a row is
    /// removed.
    /// </summary>
    List<GameObject> friends = new List<GameObject>();
    /// <summary>
    /// Indices into SaveData's friend list in display order after MenuFriendSort.SortFriends. The
    /// sort popup receives this same list object, and sortCallBack rebuilds rows from it.
    /// </summary>
    List<int> friendsID = new List<int>();
    /// <summary>
    /// Indices into SaveData.Data.noticeList for the request rows shown, at most maxFriendNum of
    /// them.
    /// </summary>
    List<int> noticesID = new List<int>();
    /// <summary>
    /// Row prefab loaded in Start. It is instantiated for friend, request, search-result and
    /// Facebook-request rows.
    /// </summary>
    private GameObject friendList;
    /// <summary>
    /// Rows on the two Facebook screens; releaseFacebookList destroys and clears them.
    /// </summary>
    List<GameObject> facebooks = new List<GameObject>();
    List<int> facebooksID = new List<int>();
    /// <summary>
    /// Facebook users shown on the invite screen; selectFacebookIndex picks the one to invite.
    /// </summary>
    List<facebook.FBUserData> dispFBUserLists = new List<facebook.FBUserData>();
    /// <summary>
    /// Entries shown on the Facebook request screen; selectFacebookIndex picks whose game user ID
    /// gets a friend request.
    /// </summary>
    List<FBFriendInfo> dispFBFriendInfoLists = new List<FBFriendInfo>();
    /// <summary>
    /// Popup created by the search flow. It is destroyed when the next search popup replaces it, or
    /// in step 8 of UpdateFriendSearch.
    /// </summary>
    GameObject friendPopup;
    /// <summary>
    /// Frames left in WAITE, counted down by Update.
    /// </summary>
    private int WaitCount;
    /// <summary>
    /// Position in friends of the row a release, approve or reject popup acts on.
    /// </summary>
    int selectFriendIndex = 0;
    int selectFacebookIndex = 0;
    /// <summary>
    /// Yes/no answer from a confirmation popup. selectCallback writes it just before moving SubSeq
    /// from 1 to 2.
    /// </summary>
    bool bOk = false;
    /// <summary>
    /// ID input field on the invite page; null until InitFriendInvite runs. ChangeScreen and the
    /// header buttons do nothing while its keyboard is open.
    /// </summary>
    InputObject inputObj;
    /// <summary>
    /// State to enter once UpdateGetSCFriendList finishes.
    /// </summary>
    int SCNextSeq = 0;
    int ErrorID = 0;
    /// <summary>
    /// Where UpdateErrorPopup resumes after OK: ErrorPopupNextSeq with ErrorPopupNextSubSeq.
    /// </summary>
    int ErrorPopupNextSubSeq;
    int ErrorPopupNextSeq = 9000;
    /// <summary>
    /// Free text shown only for F_ERROR_ID.SET_MESSAGE; callErrorPopup sets it to null for other
    /// messages.
    /// </summary>
    string ErrorPopupString;
    SearchFriendInfo searchInfo = new SearchFriendInfo();
    /// <summary>
    /// Facebook API singleton, fetched in Start. ChangeScreen checks it for null before calling
    /// IsBusy.
    /// </summary>
    MenuFacebookAPI fbApi = null;

    /// <summary>
    /// Result of a search by invite code: the typed ID and the first record the server returned in
    /// SaveData.friendSearchList.
    /// </summary>
    private class SearchFriendInfo
    {
        public string searchID;                        // 検索ID
        public bool bSearch = false;                // 検索成功
        public SaveData.FriendInfo friendInfo = new SaveData.FriendInfo();
    };

    Vector2 listClipOffset = new Vector2(0.0f, 0.0f);
    private bool bInitFriendList = false;
    Vector2 noticeClipOffset = new Vector2(0.0f, 0.0f);
    private bool bInitNoticeList = false;

    /// <summary>
    /// Local copy of the pending friend-request count from the summary. It is decremented for each
    /// request approved or rejected, and shown on the header badge and the footer tab.
    /// </summary>
    private int menuBadgeCount = 0;

    /// <summary>
    /// Invite page window, its banner object and the UITable parent of its scroll content, cached
    /// by InitFriendInvite for the resize and reposition steps.
    /// </summary>
    private GameObject friendInviteWindow;
    private GameObject friendInviteWindowBanner;
    private GameObject friendInviteWindowScrollPos;
    /// <summary>
    /// Reward rows added to the invite page. The list is cleared before each build.
    /// </summary>
    List<GameObject> rewardListObject = new List<GameObject>();

    #region Bulk Actions

	/// <summary>
	/// True while request rows are in check-mark mode. Single approve/reject popups are suppressed
	/// then, and presses toggle marks instead.
	/// </summary>
	private bool m_isBulkActions = false;
    /// <summary>
    /// Set to false right after a bulk submit is applied, so the next InitFriendNotice keeps check
    /// mode on. While it is false, row presses, ResetCheck, AllRejects and
    /// RequestToAssentsOrRejects return at once. InitFriendNotice sets it back to true.
    /// </summary>
    private bool m_bulkActionsResetFlag = true;
    /// <summary>
    /// Multicast delegates that collect every request row's ResetCheck and RejectCheck.
    /// InitFriendNotice sets them to null before rows are rebuilt, so destroyed rows are not
    /// called.
    /// </summary>
    private Action m_resetCallbacks;
    private Action m_allRejectsCallbacks;

	/// <summary>
	/// SubSeq values while Seq is NOTICE_BULK_ACTION, from the confirmation popup through the
	/// server call, an optional failure popup and the refresh.
	/// </summary>
	private enum BulkActionStatusSeq
	{
		INIT,
		POPUP_SHOW_WAIT,
		CONNECT_WAIT,
		ERROR_WAIT_CLOSE_POPUP,
		ERROR_POPUP_OPEN,
		ERROR_POPUP_SHOW,
		ERROR_POPUP_SHOW_WAIT,
		UPDATE_FRIEND_NOTICE,
	}

	/// <summary>
	/// Approve/reject mark per request, keyed by row position (the friends index).
	/// GetRequestNoticeUserIds reads SaveData.Data.noticeList at that same key to get the
	/// FriendListID.
	/// </summary>
	private Dictionary<int, BulkRequestType> m_noticeUsers = new Dictionary<int, BulkRequestType>();

	/// <summary>
	/// Component on the request window, found in InitFriendNotice. It enables or disables the bulk
	/// submit and reject-all buttons.
	/// </summary>
	private FriendNoticeBulkActions m_noticeBulkActions;

    #endregion

    /// <summary>
    /// A Facebook friend who has a game account and is not yet a friend in the game. info is the
    /// game record shown in the row.
    /// </summary>
    private class FBFriendInfo
    {
        public string fb_id;
        public string fb_url;
        public string fb_name;

        public SaveData.FriendInfo info = new SaveData.FriendInfo();
    }

    /// <summary>
    /// Built by waitGetProfilePrefer. When it holds 50 or more entries, setFacebookList removes
    /// each entry it picks from this list.
    /// </summary>
    List<FBFriendInfo> fbInfoList = new List<FBFriendInfo>();


    //-----------------------------------
    private void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        // Empties every row and data list before the first screen is built.
        friends.Clear();
        friendsID.Clear();
        noticesID.Clear();
        facebooksID.Clear();
        facebooks.Clear();
        fbInfoList.Clear();
        dispFBUserLists.Clear();
        dispFBFriendInfoLists.Clear();

        WaitCount = 0;
        // Row prefab for every friend-style row; it must be loaded before any list is built.
        friendList = Resources.Load("menu/menu_friend/friend_list_02") as GameObject;

        // Wires the header buttons and sets Seq to GET_FRIEND_LIST, or to INVITE when the menu was
        // opened on tab 35, so Update starts work on the next frame.
        initFriendHeader();
        bOk = false;

        SoundManager.Instance.PlayBGM (SoundManager.BGM.MainMenu);
        fbApi = MenuFacebookAPI.Instance;
        // Seeds the badge from the summary data; later decrements are local and are mirrored into
        // the summary.
        menuBadgeCount = SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT;
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame runs only the handler for the current Seq. Handlers change Seq/SubSeq to move
        // between screens.
        switch (Seq)
        {
            // -------------------------
            // ウェイト
            // -------------------------
            case (int)FRIEND_SEQ.WAITE:
                // Pre-decrement: SetWait(seq, 20) stays in WAITE for 21 frames, because the 21st
                // decrement reaches -1.
                if (--WaitCount < 0)
                {
                    Seq = BackSeq;
                    WaitCount = 0;
                }
                break;
            // -------------------------
            // ヘッダー
            // -------------------------
            case (int)FRIEND_SEQ.HEDER:
                break;
            // -------------------------
            // System
            // -------------------------
            // リスト
            case (int)FRIEND_SEQ.LIST:
                UpdateFriendList();
                break;
            // 申請一覧
            case (int)FRIEND_SEQ.NOTICE:
                UpdateFriendNotice();
                break;
            // 招待
            case (int)FRIEND_SEQ.INVITE:
                UpdateFriendInvite();
                break;
            // フレンド解除
            case (int)FRIEND_SEQ.FRIEND_RELEASE:
                UpdateFriendRelese();
                break;
            // フレンド許可
            case (int)FRIEND_SEQ.FRIEND_ASSENT:
                UpdateFriendAssent();
                break;
            // フレンド拒否
            case (int)FRIEND_SEQ.FRIEND_REJECTION:
                UpdateFriendRejection();
                break;
            // フレンド・オーバー
            case (int)FRIEND_SEQ.FRIEND_LIST_OVER:
                UpdateFriendListOver();
                break;
            // フレンドサーチ
            case (int)FRIEND_SEQ.SEARCH_POPUP:
                UpdateFriendSearch();
                break;
            // フレンド申請一覧 - 一括操作
            case (int)FRIEND_SEQ.NOTICE_BULK_ACTION:
                UpdateBulkActions();
                break;
            // フェイスブック招待
            case (int)FRIEND_SEQ.FB_INVITE:
                UpdateFacebookInvite();
                break;
            // フェイスブック承認を求める
            case (int)FRIEND_SEQ.FB_PREFER:
                UpdateFacebookPrefer();
                break;
            // 並び替え設定ポップアップ
            case (int)FRIEND_SEQ.FRIEND_SORT:
                UpdateFriendSort();
                break;
            // フレンド一覧セット
            case (int)FRIEND_SEQ.GET_FRIEND_LIST:
                UpdateGetSCFriendList();
                break;
            // エラーポップアップ
            case (int)FRIEND_SEQ.ERROR_POPUP:
                UpdateErrorPopup();
                break;
        }
    }

    // -----------------------------------
    private void initRewordInfo()
    {
        // Both requests are queued without waiting. InitFriendInvite returns while ServerClient is
        // busy, so the invite page reads their results only after they finish.
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.INVITEMASTAER_LIST);
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.INVITECOUNT_LIST);
    }


    // -----------------------------------
    // ヘッダー表示　
    // -----------------------------------
    private void initFriendHeader()
    {
        GameObject obj = this.gameObject;
        ButtonObject bObj;

        // 戻る
        bObj = obj.transform.Find("btn_back").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // Header parameters 0–4 match the HEDER+n cases in selectCallback: back, sort, list
            // tab, request tab, invite tab.
            bObj.callBackParam = 0;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        // 並び替え
        bObj = obj.transform.Find("btn_sort").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 1;
            bObj.callBack = selectCallback;
        }

        // リストタブ
        bObj = obj.transform.Find("friend_tab/pos/1.btn_list").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 2;
            bObj.callBack = selectCallback;
        }

        // 申請一覧
        bObj = obj.transform.Find("friend_tab/pos/2.btn_notice").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3;
            bObj.callBack = selectCallback;
        }

        // 招待
        // リリ−ス
        if (SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion && SCAPI_Config.Data.GAME_CONFIG.friend_invite_flag == 1)
        {
            bObj = obj.transform.Find("friend_tab/pos/3.btn_invite").GetComponent<ButtonObject>();
            if (bObj != null)
            {
                bObj.callBackParam = 4;
                bObj.callBack = selectCallback;
            }
        }
        else
        {
            obj.transform.Find("friend_tab/pos/3.btn_invite").gameObject.SetActive(false);
        }

        // Fills the header, then schedules a server refresh whose next state is LIST, so the list
        // is built from fresh data.
        setFriendHeaderInfo();
        SetFriendNewCount();
        GetServerFriendList((int)FRIEND_SEQ.LIST);

        // Opening on tab 35 goes straight to the invite page. Setting Seq afterwards replaces the
        // GET_FRIEND_LIST state set above. SubSeq stays as InitFriendInvite left it (0, or 1 if it
        // ran to the end), and UpdateFriendInvite continues from there.
        if (Menu.MenuSubRoot.ChangeTab == 35)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_INVITE_URL);
            InitFriendInvite();
            changeFriendTab((int)FRIEND_SEQ.INVITE);
            Seq = (int)FRIEND_SEQ.INVITE;
        }
    }
    // バッジカウント
    private void SetFriendNewCount()
    {
        // The badge is hidden when the count is zero or less, and the value label is written
        // either way.
        MenuUtil.Active(this.gameObject, "badge_pos/badge_root", (menuBadgeCount > 0));
        MenuUtil.LabelText(this.gameObject, "badge_pos/badge_root/pos/value", menuBadgeCount.ToString());
    }
    // ヘッダー情報設定
    private void setFriendHeaderInfo()
    {
        GameObject obj = this.gameObject;
        // Current friend count against the allowed maximum, both from SaveData. The sort label
        // shows the name of the stored sort ID.
        int flCount = SaveData.GetFriendListCount();
        int flMax = SaveData.Data.friendMax;

        MenuValueDisp.Init(obj, "friend_value/txt", "friend_value", "friend_value_max", flCount, flMax, null /*callback*/, 0, true, false, null, 0);
        MenuUtil.LabelText(obj, "btn_sort/sort_txt", MenuFriendSort.SortName(SaveData.Data.FriendSortID));
        SetFriendNewCount();
    }

    // -----------------------------------
    // 各フレンドリスト　
    // -----------------------------------
    private void createFriendList(GameObject parent, int startIndex, List<int> listsID)
    {
        // An empty list returns before touching ScrollViewController, so no rows are created.
        if (0 >= listsID.Count)
            return;

		var vsc = parent.GetComponent<ScrollViewController>();
		// The factory places row index at its grid slot, e.g. index 3 at y = -114*3 + 130 = -212.
		// It appends each created row to friends, so friends follows the order in which the
		// controller requests rows.
		vsc.CreateListStart(parent, listsID.Count, (p, index) => {
			var go = setFriend(p, new Vector3(fgrid_sx, fgrid_dy * index + fgrid_sy, 0.0f), startIndex, listsID[index], index);
			friends.Add(go);
			return go;
		});
	}

    // フレンドリスト破棄
    private void releaseFriendList()
    {
        for (int i = 0; i < friends.Count; i++)
        {
            // Destroyed immediately rather than at the end of the frame, so rows rebuilt in the
            // same frame do not share the scroll view with the old ones.
            NGUITools.DestroyImmediate(friends[i]);
        }

        friends.Clear();
    }


    // フレンドセット
    private GameObject setFriend(GameObject parent, Vector3 pos, int tagID, int id, int index)
    {
        SaveData.FriendInfo userInfo = null;
        MenuFacebookAPI.FBFriendInfo fbUserInfo = null;

        // 必要なオブジェクト生成
        GameObject obj = NGUITools.AddChild(parent, friendList);
        if (obj == null)
        {
            return null;
        }

        // コールバック
        ButtonsObject bObj = obj.GetComponent<ButtonsObject>();
        if (bObj != null)
        {
            // Parameter = tab base + row index, e.g. request row 4 sends 2004. selectCallback
            // subtracts the base again.
            bObj.callBackParam = tagID + index;
            bObj.callBack = selectCallback;
            // The tap handler is cleared for these rows, so only button presses reach this class.
            bObj.callBackTap = null;        // <tap> キャンセル
        }
        if (tagID == (int)FRIEND_SEQ.LIST)
        {
            // List rows take the friend record at index id, plus any matching Facebook friend,
            // which is shown with setFBInfo further down.
            userInfo = SaveData.GetFriendIndex(id);
            fbUserInfo = MenuFacebookAPI.Instance.SearchFacebookFriendUserID(userInfo.UserID);

            // Added after selectCallback, so it runs after it on each press. It reads the row's
            // current position in friends, which changes when RemoveListItem drops earlier rows,
            // and writes that into selectFriendIndex and callBackParam for the next press.
            bObj.callBack += (idx, dummy) =>
                {
                    MenuFriendList menuFrList = obj.GetComponent<MenuFriendList>();
                    selectFriendIndex = friends.IndexOf(obj);
                    bObj.callBackParam = tagID + selectFriendIndex;
                };
        }
        else if (tagID == (int)FRIEND_SEQ.NOTICE)
        {
            // Request rows read the record at index id of the request list.
            userInfo = SaveData.GetFriendNoticeIndex(id);
            fbUserInfo = MenuFacebookAPI.Instance.SearchFacebookFriendUserID(userInfo.UserID);

			var menuFrList = obj.GetComponent<MenuFriendList> ();
			// Rows built while check mode is on show the overlay at once and join the shared
			// reset/reject delegates, so the toolbar buttons reach them too.
			if (m_isBulkActions){
				menuFrList.OverlapActived ();
				m_resetCallbacks += menuFrList.ResetCheck;
				m_allRejectsCallbacks += menuFrList.RejectCheck;
			}

            bObj.callBack += (idx, dummy) =>
                {
                    // Ignored during the frame gap after a bulk submit, while check mode is being
                    // carried over.
                    if (!m_bulkActionsResetFlag){
						return;
					}

                    selectFriendIndex = friends.IndexOf(obj);
                    bObj.callBackParam = tagID + selectFriendIndex;
					// In check mode a press toggles a mark instead of opening a popup. idx 3
					// toggles approve and any other idx toggles reject. An approve press does
					// nothing when the friend list is full.
					if (m_isBulkActions){
						var flag = (idx == BUTTON_ID_ASSENT);
						if (flag && SaveData.IsFriendMax()){
							return;
						}

						menuFrList.CheckItem(flag);
						// The stored mark is read back from the row, so the map stays in step with
						// what the row shows: approve, reject, or NONE when the mark was toggled
						// off.
						if (menuFrList.IsChecked(true)) {
							m_noticeUsers[selectFriendIndex] = BulkRequestType.ASSENT;
						} else if (menuFrList.IsChecked(false)) {
							m_noticeUsers[selectFriendIndex] = BulkRequestType.REJECT;
						} else {
							m_noticeUsers[selectFriendIndex] = BulkRequestType.NONE;
						}

						// The submit button is enabled while at least one request carries a mark.
						m_noticeBulkActions.BulkActionsButtonEnabled(m_noticeUsers.Any(_request =>
							_request.Value != BulkRequestType.NONE));
					}
                };
        }
        else if (tagID == (int)FRIEND_SEQ.SEARCH_POPUP)
        {
            // The search popup row shows the stored search result rather than a list entry.
            userInfo = searchInfo.friendInfo;
        }

        // Rows need the user's DiverID in the loaded diver table; otherwise the method returns
        // null without laying out or initialising the row.
        if (!RootController.Instance.diverData.DiverSets.ContainsKey(userInfo.DiverID))
        {
            return null;
        }

        //レイアウト
        obj.transform.localPosition = pos;
        // SendMessage calls the named method on the row's components: first the user data, then
        // the button set chosen by tagID, then this root as the row's parent.
        obj.SendMessage("initWithFriendInfo", userInfo);
        obj.SendMessage("setFriendButton", tagID);
        // 親アタッチ
        obj.SendMessage("setParent", gameObject);

        if (fbUserInfo != null)
        {
            obj.SendMessage("setFBInfo", fbUserInfo);
        }

        return obj;
    }

    void UpdateGetSCFriendList()
    {
        // Step 0 queues the friend list and summary requests, step 1 waits for ServerClient to go
        // idle, and step 2 jumps to SCNextSeq.
        switch (SubSeq)
        {
            case 0:
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_LIST);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
                SubSeq++;
                break;

            case 1:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    // Both branches move on: a failed refresh still continues to the next screen,
                    // using whatever data SaveData already holds.
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                        SubSeq++;
                    }
                    else
                    {
                        // 呼び出す先によって変化するかも
                        SubSeq++;

                    }
                }
                break;

            case 2:
                // SubSeq 0 makes the target screen run its Init again, so it rebuilds from the
                // refreshed data.
                Seq = SCNextSeq;
                SubSeq = 0;
                break;
        }
    }




    // フレンドリスト表示
    private void InitFriendList()
    {
        // The list is built only once the menu system reports the list task as active. Until then
        // SubSeq stays 0 and this is retried every frame.
        if (!isScreen("friend_list"))
            return;

        // 対象のオブジェクトを作成
        GameObject parentObj = gameObject.transform.Find("../friend_window_list(Clone)").gameObject;
        setFriendHeaderInfo();

        GameObject obj = parentObj.transform.Find("pos/scroll_offset/scrollview").gameObject;
        if (!bInitFriendList)
        {
            bInitFriendList = true;
        }
        // Rebuilds the display order as 0..count-1, which SortFriends then reorders. With 3
        // friends, [0,1,2] becomes the order for the stored sort ID.
        friendsID.Clear();
        for (int i = 0; i < SaveData.GetFriendListCount(); i++)
        {
            friendsID.Add(i);
        }

        if (friendsID.Count == 0)
        {
            MenuUtil.Active(parentObj, "pos/no_friend_txt", true);
        }

        // 一度削除
        releaseFriendList();
        // 並び替え
        MenuFriendSort.SortFriends(SaveData.Data.FriendSortID, friendsID, SaveData.Data.friendList);

		createFriendList( obj, (int)FRIEND_SEQ.LIST, friendsID );

        // SideScroll
        GameObject scoll_side = GameObject.Find("menu_sub_root/scroll_side");
        if (scoll_side != null)
        {
            DiverProfileScroller scroller = scoll_side.GetComponent<DiverProfileScroller>();
            scroller.CreateList(friendsID);
        }

        selectFriendIndex = 0;
        setFriendHeaderInfo();

        // Moves to step 1, where UpdateFriendList only calls ShowCheck. Popups return to step 1 so
        // the list is not rebuilt.
        SubSeq++;
    }

    void UpdateFriendList()
    {
        switch (SubSeq)
        {
            case 0:
                InitFriendList();
                break;
            case 1:
                // Idle display step. Popups and callbacks return here with SubSeq 1.
                MenuUtil.ShowCheck(ref friends, 0);
                break;
        }
    }

    // ----------------------
    // 申請一覧
    // ----------------------
    private void InitFriendNotice()
    {
        // Same guard as the friend list: stays at SubSeq 0 until the request task is active.
        if (!isScreen("friend_notice"))
            return;

        // 対象のオブジェクトを作成
        GameObject parentObj = gameObject.transform.Find("../friend_window_notice(Clone)").gameObject;
        GameObject obj = parentObj.transform.Find("pos/scroll_offset/scrollview").gameObject;

        if (!bInitNoticeList)
        {
            bInitNoticeList = true;
        }

		List<int> noticesListID = new List<int>();

		// Found again on every rebuild, because the window instance may have changed.
		m_noticeBulkActions = parentObj.GetComponent<FriendNoticeBulkActions>();

		// List Setting
        noticesID.Clear();
        // 一度削除
        releaseFriendList();

		//  承認・拒否　処理中
		if (m_bulkActionsResetFlag) {
			m_isBulkActions = false;
		}

        // Re-arms the flag and drops delegates that point at rows just destroyed; createFriendList
        // subscribes the new rows.
        m_bulkActionsResetFlag = true;
		m_allRejectsCallbacks = null;
		m_resetCallbacks = null;

        // Requests are always sorted with ID 1. The user's sort ID is saved and written back
        // around the call, so the friend-list sort setting does not change.
        int sortID = SaveData.Data.FriendSortID;
        // 並び替え
        MenuFriendSort.SortFriends(1, noticesListID, SaveData.Data.noticeList);
        SaveData.Data.FriendSortID = sortID;

        // Keeps the first maxFriendNum sorted entries, e.g. 63 requests give 50 rows.
        for (int i = 0; i < maxFriendNum && i < noticesListID.Count; i++)
        {
            noticesID.Add(noticesListID[i]);
        }

		createFriendList (obj, (int)FRIEND_SEQ.NOTICE, noticesID);

        if (noticesID.Count == 0)
        {
            MenuUtil.Active(parentObj, "pos/no_notice_txt", true);
        }

        // SideScroll
        GameObject scoll_side = GameObject.Find("menu_sub_root/scroll_side");
        if (scoll_side != null)
        {
            DiverProfileScroller scroller = scoll_side.GetComponent<DiverProfileScroller>();
            scroller.CreateList(noticesID);
        }

        selectFriendIndex = 0;
        setFriendHeaderInfo();
        SubSeq++;
    }

    void UpdateFriendNotice()
    {
        switch (SubSeq)
        {
            case 0:
                InitFriendNotice();
                break;
            case 1:
                MenuUtil.ShowCheck(ref friends, 0);
                break;
        }
    }



    /// <summary>
    /// Invite campaign settings and counters copied from the invite master and count responses,
    /// plus UI object slots.
    /// </summary>
    public class InviteHeader
    {
        public int master_id;
        public long invite_end_at;
        public int condition_rank_invite;
        public int condition_clear_stage_id_invite;
        public int condition_limit_invite_count_invite;
        public int condition_rank_invited;
        public int condition_clear_stage_id_invited;
        public int condition_limit_invite_count_invited;
        public string banner_url_to;
        public string banner_url_from;
        public int invite_count;
        public int invite_count_accu;

        public GameObject topObj = null;
        public GameObject nowInviteObj = null;
        public GameObject endBannerObj = null;
        public GameObject noticeObj = null;
    }

    /// <summary>
    /// One reward of an invite campaign, with the amount resolved by GetNum and the texts shown in
    /// a reward row.
    /// </summary>
    public class RewardItem
    {
        public int invite_master_id;

        public int target_count;
        public int item_category;               //  1:ゲーム内通貨, 2:ガチャポイント, 3:ダイバー, 4:アイテム*/
        public int item_icon;
        public int item_id;                         // 99:ジェム, 100:コイン*/
        public int item_level;
        public int item_amount;                     // ダイバーの場合はLV*/
        public int num;                             // コインもしくはジェムの数

        public string subject;
        public string message;

        public GameObject obj = null;
    }

    /// <summary>
    /// One campaign: its header and the rewards that belong to it.
    /// </summary>
    public class InviteInfo
    {
        public InputObject input = null;
        public InviteHeader header = new InviteHeader();
        public List<RewardItem> reward_list = new List<RewardItem>();
    };

    List<InviteInfo> inviteList = new List<InviteInfo>();

    void setInviteInfo()
    {
        // Builds exactly one InviteInfo from the single master record held by
        // SCAPI_InviteMasterList.
        inviteList = new List<InviteInfo>();

        SCAPI_InviteMasterList._INVITE_MASTER_DATA masterData = SCAPI_InviteMasterList.Data.INVITE_MASTER_DATA;
        InviteInfo info = new InviteInfo();
        info.header.master_id = masterData.id;
        info.header.invite_end_at = masterData.invite_end_at;
        info.header.condition_rank_invite = masterData.condition_rank_invite;
        info.header.condition_clear_stage_id_invite = masterData.condition_clear_stage_id_invite;
        info.header.condition_limit_invite_count_invite = masterData.condition_limit_invite_count_invite;
        info.header.condition_clear_stage_id_invited = masterData.condition_clear_stage_id_invited;
        info.header.condition_limit_invite_count_invited = masterData.condition_limit_invite_count_invited;
        info.header.banner_url_to = masterData.banner_url_to;
        info.header.banner_url_from = masterData.banner_url_from;
        info.header.invite_count = 0;
        info.header.invite_count_accu = 0;

        SCAPI_InviteCountList._INVITE_COUNT_DATA countData = SCAPI_InviteCountList.Data.INVITE_COUNT_DATA;
        // Counts are copied only when the count data refers to the same master ID; otherwise they
        // stay 0.
        if (countData.invite_master_id == info.header.master_id)
        {
            info.header.invite_count = countData.invite_count;
            info.header.invite_count_accu = countData.invite_count_accu;
        }
        inviteList.Add(info);

        // Attaches every reward with a matching master ID, in server order, which is also the
        // order of the reward rows.
        foreach (InviteInfo invinfo in inviteList)
        {
            foreach (SCAPI_InviteMasterList._INVITE_REWARD_DATA rewardData in SCAPI_InviteMasterList.Data.INVITE_REWARD_FOR_INVITE_USER)
            {
                if (rewardData.invite_master_id == invinfo.header.master_id)
                {
                    RewardItem Item = new RewardItem();
                    Item.invite_master_id = rewardData.invite_master_id;
                    Item.item_category = rewardData.item_category;
                    Item.item_icon = rewardData.item_icon;
                    Item.item_id = rewardData.item_id;

                    Item.item_level = rewardData.item_level;
                    Item.item_amount = rewardData.item_amount;
                    Item.num = GetNum(rewardData);
                    Item.subject = rewardData.reward_item_info;
                    Item.message = rewardData.reward_info_text;

                    invinfo.reward_list.Add(Item);
                }
            }
        }
    }
    int GetNum(SCAPI_InviteMasterList._INVITE_REWARD_DATA info)
    {
        // Picks the amount field by item_category. Categories without a case, e.g. 7, fall through
        // to return 0.
        switch (info.item_category)
        {
            default:
            case 0:
                break;

            // ジェム
            case 1:
                return info.game_gem;

            // コイン
            case 2:
                return info.game_coin;

            // ガチャ
            case 3:
                return info.gacha_point;

            // ダイバー
            case 4:
                return info.item_amount;

            // アイテム
            case 5:
                return info.item_amount;
        }

        return 0;
    }

    void setItemIcon(GameObject obj, RewardItem info)
    {
        // Category 4 builds a face icon from DiverSets[item_id] and hides the plain sprite
        // objects. Every other category only sets the sprite from item_icon.
        if (info.item_category == 4)
        {
            DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
            GameObject faceObj = obj.transform.Find("item_icon").gameObject;
            GameObject diverIcon = NGUITools.AddChild(faceObj, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
            if (diverIcon != null)
            {
                // Texture name is "chF_" plus the image ID padded to four digits, e.g. 27 becomes
                // chF_0027.
                MenuUtil.TextureASync(diverIcon, "faceicon", "chF_" + string.Format("{0:D4}", diver.image_id));
                // 属性
                MenuUtil.SpriteName(diverIcon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
                MenuUtil.SpriteName(diverIcon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
                MenuUtil.SpriteName(diverIcon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver.rarity));
            }

            MenuUtil.Active(obj, "item_icon/item_icon", false);
            MenuUtil.Active(obj, "item_icon/item_icon_mat", false);
        }
        else
        {
            MenuUtil.SpriteName(obj, "item_icon/item_icon", SaveData.GetIconSpriteName(info.item_icon));
        }
    }


    // フレンド招待
    void InitFriendInvite()
    {
        // Both guards keep SubSeq at 1, so this is retried each frame until the invite task is
        // active and ServerClient has finished the requests from step 0.
        if (!isScreen("friend_invite"))
        {
            return;
        }

        if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            return;
        }

        friendInviteWindow = gameObject.transform.Find("../friend_window_invite(Clone)").gameObject;
        ButtonObject bObj;

        // ID コピーボタン
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/your_id/btn_id_copy").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // These parameters match the INVITE+n cases in selectCallback: +1 copy ID, +10 copy
            // URL, +3 search, +6 to +9 for the share and review buttons.
            bObj.callBackParam = 3001;
            bObj.callBack = selectCallback;
        }

        // URLコピーボタン
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/your_url/btn_url_copy").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3010;
            bObj.callBack = selectCallback;
        }

        // 検索ボタン
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/friend_id/btn_search").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3003;
            bObj.callBack = selectCallback;
        }

        // 各種SNS
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/sns/sns/btn_twitter").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3006;
            bObj.callBack = selectCallback;
        }
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/sns/sns/btn_fb").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3007;
            bObj.callBack = selectCallback;
        }
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/sns/sns/btn_line").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3008;
            bObj.callBack = selectCallback;
        }
        bObj = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/sns/sns/btn_store").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = 3009;
            bObj.callBack = selectCallback;
        }

        // The share URL and the own invite code come from the URL response and SaveData.
        MenuUtil.LabelText(friendInviteWindow, "pos/scroll_offset/scrollview/scroll_pos/your_url/your_url/your_url_value", SCAPI_FriendInviteUrl.Data.Other);

        MenuUtil.LabelText(friendInviteWindow, "pos/scroll_offset/scrollview/scroll_pos/your_id/your_id/your_id_value", SaveData.Data.INVITE_CODE);

        // 招待回数
        MenuUtil.LabelText(friendInviteWindow, "pos/scroll_offset/scrollview/scroll_pos/sns/invite_times",
            string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_invite_times"), SCAPI_InviteCountList.Data.INVITE_COUNT_DATA.invite_count));

        // バナー
        List<SCAPI_BannerList._BANNER_LISTS> bannerLists = SCAPI_BannerList.Data.FRIEND_INVITE_SCENE_BANNER_LISTS;

        friendInviteWindowBanner = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/invite_head/banner").gameObject;
        friendInviteWindowScrollPos = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos").gameObject;

        // Only the first banner is used. Link type 2 opens the URL in the in-app web view when it
        // is not empty, type 3 opens it with Application.OpenURL, and other types have no action.
        if (bannerLists.Count > 0)
        {
            var bannerInfo = bannerLists[0];
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(friendInviteWindowBanner, (string)null, bannerInfo.banner_image, WebFileManager.TYPE.BANNER);
            if (bannerInfo.banner_link_type > 0)
            {
                string url = bannerInfo.banner_link_url;
                var buttonObj = friendInviteWindowBanner.GetComponent<ButtonObject>();
                buttonObj.callBack = (idx, param) =>
                {
                    switch (bannerInfo.banner_link_type)
                    {
                        case 2:
                            if (!string.IsNullOrEmpty(url)) {

                                // webView　ウインドウ表示
                                Menu.MenuSubRoot.OpenPopup(PopupType.WEBVIEW, url, true);
                                GameObject webViewClone = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
                                if ((bool)webViewClone)
                                {
                                    WebViewController wvc = webViewClone.GetComponentInChildren<WebViewController>();
									wvc.callback = MenuHomeRoot.webViewCallback;
                                }
                            }
                            break;

                        case 3:
                            Application.OpenURL(url);
                            break;
                    }


                };

            }
        }
        else
        {
            // With no banner the object is destroyed. Unity then treats the field as null, so the
            // resize in UpdateFriendInvite step 2 is skipped.
            DestroyImmediate(friendInviteWindowBanner);
        }

        GameObject setInput = friendInviteWindow.transform.Find("pos/scroll_offset/scrollview/scroll_pos/friend_id/input/input_frame/input_value").gameObject;
        inputObj = setInput.GetComponent<InputObject>();
        // Up to 16 characters from an ASCII-capable keyboard, starting empty each time the page is
        // built.
        inputObj.MaxText = 16;
        inputObj.keyboardType = TouchScreenKeyboardType.ASCIICapable;
        inputObj.InputString = string.Empty;
        inputObj.callBack = callbackInput;
        inputObj.callBackParam = 0;

        UILabel objText = setInput.GetComponent<UILabel>();
        if (objText != null) objText.text = inputObj.InputString;


        MenuUtil.LabelText(friendInviteWindow, "pos/scroll_offset/scrollview/scroll_pos/description/text",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "icir_invite_description"));



        // 招待リワード　管理情報取得
        setInviteInfo();

        // リワードリスト生成
        GameObject cloneFriendRewardList = Resources.Load("menu/menu_option/option_invite_list") as GameObject;
        // Reward objects are recreated on each build; the tracking list is reset first.
        rewardListObject.Clear();
        foreach (InviteInfo info in inviteList)
        {
            for (int i = 0; i < info.reward_list.Count; i++)
            {
                GameObject obj = NGUITools.AddChild(friendInviteWindowScrollPos, cloneFriendRewardList);
                rewardListObject.Add(obj);
                MenuUtil.LabelText(obj, "invite_times_txt", info.reward_list[i].subject);
                MenuUtil.LabelText(obj, "info_item_txt", info.reward_list[i].message);
                setItemIcon(obj, info.reward_list[i]);

                // Places reward rows after the first three children of scroll_pos, in reward
                // order. UITable.Reposition in step 3 lays them out in sibling order.
                obj.transform.SetSiblingIndex(3 + i);
            }
        }

        // Moves to step 2, which waits for downloads before laying out the page.
        SubSeq++;

    }

    void UpdateFriendInvite()
    {
        switch (SubSeq)
        {
            // Queues the invite URL and both reward lists; step 1 waits for all of them through
            // InitFriendInvite's IsBusy check.
            case 0:
                // ID取得
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_INVITE_URL);
                // 招待リワード　情報取得
                initRewordInfo();
                SubSeq++;
                break;

            // 準備
            case 1:
                InitFriendInvite();
                break;

		// Waits until WebFileManager has no downloads, so the banner texture is loaded before its
		// size is read.
		case 2:
                if (!SingletonMonoBehaviour<WebFileManager>.Instance.IsDownloading)
                {
                    if (friendInviteWindowBanner != null)
                    {
                        // バナー画像リサイズ
                        UITexture tex = friendInviteWindowBanner.GetComponent<UITexture>();
                        Texture texture = tex.mainTexture;
                        // Keeps the banner's aspect ratio by moving its bottom anchor. A 640x200
                        // texture gives r = 0.3125, so a 600-wide banner gets a height of 187.5
                        // below its y.
                        float r = (float)texture.height / texture.width;
						var par = friendInviteWindowBanner.transform.Find("../");
						tex.bottomAnchor.SetVertical(par, -tex.width * r + friendInviteWindowBanner.transform.localPosition.y);
                    }

                    SubSeq++;
                }
                break;

            // Lays out the table after the banner size has changed, then idles in step 4 while
            // buttons drive the page.
            case 3:
                friendInviteWindowScrollPos.GetComponent<UITable>().Reposition();
                SubSeq++;
                break;
            case 4:
                break;
        }
    }

    // -----------------------------------
    // フレンドフレーズ確認ポップアップ
    // -----------------------------------
    private void InitFriendReleasePopup()
    {
        // isScreen returns true for this tag, so the popup opened by ChangeScreen is wired on the
        // first frame.
        if (!isScreen("friend_relese"))
            return;

        GameObject obj = gameObject.transform.Find("../common_popup_2btn_small(Clone)").gameObject;
        ButtonObject bObj;

        // 解除
        bObj = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // Yes sends 4000 and no sends 4001. selectCallback accepts them only while SubSeq is
            // 1, so one answer is taken.
            bObj.callBackParam = (int)FRIEND_SEQ.FRIEND_RELEASE;
            bObj.callBack = selectCallback;
        }

        // キャンセル
        bObj = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = (int)FRIEND_SEQ.FRIEND_RELEASE + 1;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        MenuUtil.LabelText(obj, "pos/title_txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_remove_title"));
        MenuUtil.LabelText(obj, "pos/txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_remove_yn_txt"));

        SubSeq++;
    }

    void UpdateFriendRelese()
    {
        switch (SubSeq)
        {
            case 0:
                InitFriendReleasePopup();
                break;

            case 1:
                break;

            // キャンセル
            case 2:
                // Cancel closes the popup and returns to list step 1, leaving the rows untouched.
                if (!bOk)
                {
                    Menu.MenuSubRoot.ClosePopup();
                    Seq = (int)FRIEND_SEQ.LIST;
                    SubSeq = 1;
                }
                // フレンド解除
                else
                {
                    GameObject obj = friends[selectFriendIndex];
                    MenuFriendList menuFrList = obj.GetComponent<MenuFriendList>();

                    // Deletes the selected row's friend on the server by its FriendListID.
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_DELETE, menuFrList.GetFriendInfo().FriendListID);
                    SubSeq++;
                }
                break;

            case 3:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    // エラー
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                        // On failure the list is reloaded from the server, so rows match the
                        // server state again.
                        Menu.MenuSubRoot.ClosePopup();
                        GetServerFriendList((int)FRIEND_SEQ.LIST);
                    }
                    else
                    {
                        Menu.MenuSubRoot.ClosePopup();
                        GameObject obj = friends[selectFriendIndex];
                        MenuFriendList menuFrList = obj.GetComponent<MenuFriendList>();

                        // On success the friend is removed from SaveData first, then its row is
                        // removed, and the header count is refreshed.
                        SaveData.RemoveFriend(menuFrList.GetFriendInfo());

                        RemoveListItem();
                        setFriendHeaderInfo();
                        Seq = (int)FRIEND_SEQ.LIST;
                        SubSeq = 1;

                    }
                }
                break;
        }
    }

	private void RemoveListItem()
	{
        // Works on the row at selectFriendIndex, so it must run before selectFriendIndex changes.
        GameObject obj = friends[selectFriendIndex];

		if (obj == null){ 
			return;
		}
		// The removed row slides 700 units left over 0.2s and is detached from the scroll view.
		TweenPosition tween = TweenPosition.Begin(obj, 0.2f, new Vector3(-700, obj.transform.localPosition.y, 0.0f));
		obj.transform.parent = null;


		// Each row from the selected position onward moves up one slot (y - fgrid_dy, i.e. +114),
		// e.g. -212 becomes -98. Active rows are tweened, inactive rows snapped into place.
		for (int i = selectFriendIndex; i < friends.Count; i++){
			GameObject o = friends[i];
			Vector3 v = o.transform.localPosition;
			v = new Vector3 (0, v.y - fgrid_dy * 1.0f, 0.0f);
			if (o.activeSelf){
				TweenPosition.Begin(o, 0.2f, v);
			}else{
				o.transform.localPosition = v;
			}
		}

		friends.Remove (obj);

		GameObject.Destroy(obj);
	}

    // フレンド承認
    private void InitFriendAssentPopup()
    {
        // isScreen returns true for this tag, so wiring happens on the first frame after
        // ChangeScreen.
        if (!isScreen("friend_assent"))
            return;

        GameObject obj = gameObject.transform.Find("../common_popup_2btn_small(Clone)").gameObject;
        ButtonObject bObj;

        // 承認
        bObj = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // Yes sends 4100 and no sends 4101; selectCallback records bOk and moves SubSeq to 2.
            bObj.callBackParam = (int)FRIEND_SEQ.FRIEND_ASSENT;
            bObj.callBack = selectCallback;
        }

        // 拒否
        bObj = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = (int)FRIEND_SEQ.FRIEND_ASSENT + 1;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        MenuUtil.LabelText(obj, "pos/title_txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"));
        MenuUtil.LabelText(obj, "pos/txt",
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_yn_txt"));
        SubSeq++;
    }

    void UpdateFriendAssent()
    {
        switch (SubSeq)
        {
            case 0:
                InitFriendAssentPopup();
                break;

            case 1:
                break;

            // キャンセル
            case 2:
                // Cancel returns to request step 1 without a rebuild.
                if (bOk == false)
                {
                    Menu.MenuSubRoot.ClosePopup();
                    Seq = (int)FRIEND_SEQ.NOTICE;
                    SubSeq = 1;
                }
                // フレンド承認
                else
                {
                    GameObject obj = friends[selectFriendIndex];
                    MenuFriendList menuFrList = obj.GetComponent<MenuFriendList>();

                    // Approves the request on the server by the row's FriendListID.
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_ACCEPT, menuFrList.GetFriendInfo().FriendListID);
                    SubSeq++;
                }
                break;

            case 3:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    Menu.MenuSubRoot.ClosePopup();
                    // エラー
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                        // A failed call reloads the request list from the server.
                        GetServerFriendList((int)FRIEND_SEQ.NOTICE);
                    }
                    else
                    {
                        int result = SCAPI_FriendAccept.Data.RESULT;
                        switch (result)
                        {
                            // 正常
                            case 1:
                                GameObject obj = friends[selectFriendIndex];
                                SaveData.FriendInfo userInfo = obj.GetComponent<MenuFriendList>().GetFriendInfo();

                                UpdateFriendID(SCAPI_FriendAccept.Data.FRIEND_LIST_ACCEPTED, userInfo);
                                SaveData.AddFriend(userInfo);
                                SaveData.RemoveFriendNotice(userInfo);
                                RemoveListItem();
                                UpdateToFriendsBadge();
                                Seq = (int)FRIEND_SEQ.NOTICE;
                                SubSeq = 1;
                                break;

                            // ここはない場合
                            case -3018:
                            default:
                                // Any other result shows the friend-limit message and resumes at
                                // ASSENT step 4, which returns to the request list.
                                callErrorPopup((int)F_ERROR_ID.FRIEND_INVITED_MAX, Seq, 4);
                                break;
                        }
                    }
                }
                break;
            case 4:
                Seq = (int)FRIEND_SEQ.NOTICE;
                SubSeq = 1;
                break;
        }
    }

    /// <summary>
    /// Update ID from the server FriendList
    /// </summary>
    /// <param name="list">server</param>
    /// <param name="friend">user information</param>
    void UpdateFriendID(List<SCAPI_FriendList._FRIEND_LIST> list, SaveData.FriendInfo friend)
    {
        // The first server entry with the same user ID gives the new FriendListID. Without a match
        // the value is left unchanged.
        SCAPI_FriendList._FRIEND_LIST acceptData = list.FirstOrDefault(_accept => _accept.friend_user_id == friend.UserID);

        if (acceptData != null) {
            friend.FriendListID = acceptData.friend_list_id;
        }
    }

    /// <summary>
    /// 未承認リストからのバッジをカウントダウン（フレンド画面の上部）
    /// </summary>
    void UpdateToFriendsBadge()
    {
        // Lowers the local count and the summary count by one each; refreshing the header hides
        // the badge once the count reaches zero.
        Menu.Instance.SetFooterTabBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, --menuBadgeCount);
        --SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT;
        setFriendHeaderInfo();
    }
    // フレンド拒否
    private void InitFriendRejectionPopup()
    {
        // isScreen returns true for this tag, so wiring happens on the first frame.
        if (!isScreen("friend_rejection"))
            return;

        GameObject obj = gameObject.transform.Find("../common_popup_2btn_small(Clone)").gameObject;
        ButtonObject bObj;

        // 解除
        bObj = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // Yes sends 4200 and no sends 4201.
            bObj.callBackParam = (int)FRIEND_SEQ.FRIEND_REJECTION;
            bObj.callBack = selectCallback;
        }

        // キャンセル
        bObj = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            var param = (int)FRIEND_SEQ.FRIEND_REJECTION + 1;
            bObj.callBackParam = param;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        MenuUtil.LabelText(obj, "pos/title_txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"));
        MenuUtil.LabelText(obj, "pos/txt",
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_reject_yn_txt"));

        SubSeq++;
    }

    void UpdateFriendRejection()
    {
        switch (SubSeq)
        {
            case 0:
                InitFriendRejectionPopup();
                break;
            case 1:
                break;
            case 2:
                // キャンセル
                if (bOk == false)
                {
                    Menu.MenuSubRoot.ClosePopup();
                    Seq = (int)FRIEND_SEQ.NOTICE;
                    SubSeq = 1;
                }
                // フレンド承認
                else
                {
                    GameObject obj = friends[selectFriendIndex];
                    MenuFriendList menuFrList = obj.GetComponent<MenuFriendList>();
                    // Declines the request on the server by the row's FriendListID.
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_DECLINE, menuFrList.GetFriendInfo().FriendListID);
                    SubSeq++;
                }
                break;
            case 3:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    Menu.MenuSubRoot.ClosePopup();
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                        // エラー
                    {
                        GetServerFriendList((int)FRIEND_SEQ.NOTICE);
                    }
                    else
                    {
                        // Removes the row first, then deletes the stored request at
                        // noticesID[selectFriendIndex]. noticesID is not shortened here.
                        RemoveListItem();
                        SaveData.DeleteFriendNoticeIndex(noticesID[selectFriendIndex]);
                        UpdateToFriendsBadge();
                        Seq = (int)FRIEND_SEQ.NOTICE;
                        SubSeq = 1;
                    }
                }
                break;
        }
    }

    #region Bulk Actions

    private void InitBulkActions()
    {
        // Wires the popup opened by RequestToAssentsOrRejects: m_button2 confirms and m_button1
        // cancels.
        GameObject ngui = MenuSubRoot.MPopup.Object;

        var popupParts = ngui.GetComponent<PopupParts>();

        // 「はい」ボタン
        if (popupParts.m_button2 != null)
        {
            popupParts.m_button2.callBack = (_dummy1, _dummy2) =>
            {
                // The step moves to CONNECT_WAIT before the request is queued, so the next Update
                // polls for its result.
                SubSeq = (int) BulkActionStatusSeq.CONNECT_WAIT;

                SoundManager.Instance.PlaySE_ButtonSysOK();

                var assents = m_noticeUsers.Where(_request => _request.Value == BulkRequestType.ASSENT);
                var rejects = m_noticeUsers.Where(_request => _request.Value == BulkRequestType.REJECT);

                // Builds "approveIds/rejectIds" from FriendListIDs, e.g. approvals 11 and 12 with
                // rejection 15 give "[11,12]/[15]"; a side with no marks gives "[]".
                var request = GetRequestNoticeUserIds(assents) + "/" + GetRequestNoticeUserIds(rejects);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_BULK_ACCEPT_DECLINE, request);
            };
        }

        // 「いいえ」ボタン
        if (popupParts.m_button1 != null)
        {
            popupParts.m_button1.callBack = (_dummy1, _dummy2) =>
            {
                // Cancel returns to request step 1 with all marks kept.
                Seq = (int)FRIEND_SEQ.NOTICE;
                SubSeq = 1;

                Menu.MenuSubRoot.ClosePopup();

                SoundManager.Instance.PlaySE_ButtonSysNG();
            };
            popupParts.m_button1.enableBack();
        }

		var messageData = SingletonMonoBehaviour<MessageData>.Instance;
		// The confirmation text shows how many requests are marked for approve and for reject.
		var assentCount = m_noticeUsers.Count(_request => _request.Value == BulkRequestType.ASSENT);
		var rejectCount = m_noticeUsers.Count(_request => _request.Value == BulkRequestType.REJECT);
		popupParts.m_title.text = messageData.Get("menu", "fr_friend_bulk_actions_title");
		popupParts.m_description.text = string.Format(messageData.Get("menu", "fr_friend_bulk_actions_yn_txt"), assentCount, rejectCount);

        // Stays in POPUP_SHOW_WAIT until one of the popup buttons changes SubSeq.
        SubSeq = (int) BulkActionStatusSeq.POPUP_SHOW_WAIT;
        SoundManager.Instance.PlaySE_ButtonSysOK();
    }

    private void UpdateBulkActions()
    {
        switch ((BulkActionStatusSeq) SubSeq)
        {
            case BulkActionStatusSeq.INIT:
                InitBulkActions();
                break;
            case BulkActionStatusSeq.POPUP_SHOW_WAIT:
                break;
            case BulkActionStatusSeq.CONNECT_WAIT:
                // A transport error closes the popup and returns to the request list without
                // applying anything.
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    // エラー
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                        Menu.MenuSubRoot.ClosePopup();
                        Seq = (int) FRIEND_SEQ.NOTICE;
                        SubSeq = 1;
                    }
                    else
                    {
						Menu.MenuSubRoot.ClosePopup();

						var detail = SCAPI_FriendBulkAcceptDecline.Data.RESULT_DETAIL;
						// The call counts as a full success only when both failure lists are
						// present and empty; anything else shows the failure popup.
						if (detail != null && detail.accept_ng != null && detail.accept_ng.Count == 0
							&& detail.decline_ng != null && detail.decline_ng.Count == 0) {
							SubSeq = (int) BulkActionStatusSeq.UPDATE_FRIEND_NOTICE;
						} else {
							SubSeq = (int) BulkActionStatusSeq.ERROR_WAIT_CLOSE_POPUP;
						}
                    }
                }
                break;
            case BulkActionStatusSeq.ERROR_WAIT_CLOSE_POPUP:
                // Waits until the confirmation popup has fully closed before opening the next one.
                if (!MenuSubRoot.MPopup.bPopActive)
                {
                    SubSeq = (int) BulkActionStatusSeq.ERROR_POPUP_OPEN;
                }
                break;
            case BulkActionStatusSeq.ERROR_POPUP_OPEN:
                Menu.MenuSubRoot.OpenPopup(PopupType.COMMON_OK, null);
                SubSeq = (int) BulkActionStatusSeq.ERROR_POPUP_SHOW;
                break;
            case BulkActionStatusSeq.ERROR_POPUP_SHOW:
			{
				var popupNgui = MenuSubRoot.MPopup.Object;

				var popupParts = popupNgui.GetComponent<PopupParts>();

				if (popupParts.m_button1 != null)
				{
					// OK on the failure popup still goes to UPDATE_FRIEND_NOTICE, so the requests
					// that did succeed are applied.
					popupParts.m_button1.callBack = (_dummy1, _dummy2) =>
                    {
						SubSeq = (int)BulkActionStatusSeq.UPDATE_FRIEND_NOTICE;
                        SoundManager.Instance.PlaySE_ButtonSysOK();
						Menu.MenuSubRoot.ClosePopup();
                    };
				}

				var messageData = SingletonMonoBehaviour<MessageData>.Instance;
				var detail = SCAPI_FriendBulkAcceptDecline.Data.RESULT_DETAIL;

				popupParts.m_title.text = messageData.Get("menu", "fr_friend_bulk_actions_fail_title");
				// The text shows how many approvals and rejections failed.
				popupParts.m_description.text = string.Format(messageData.Get("menu", "fr_friend_bulk_actions_fail"), detail.accept_ng.Count, detail.decline_ng.Count);

                SubSeq = (int) BulkActionStatusSeq.ERROR_POPUP_SHOW_WAIT;
			}
                break;
            case BulkActionStatusSeq.ERROR_POPUP_SHOW_WAIT:
                break;
            case BulkActionStatusSeq.UPDATE_FRIEND_NOTICE:
                // SubSeq 0 makes the request list rebuild on the next frame from the data updated
                // below.
                Seq = (int) FRIEND_SEQ.NOTICE;
                SubSeq = 0;
                m_noticeBulkActions.ScrollViewReset();

				var detailNotice = SCAPI_FriendBulkAcceptDecline.Data.RESULT_DETAIL;
				// The badge drops by the number of requests the server handled, e.g. 3 approved
				// and 2 declined lower it by 5.
				var requestNoticeSum = detailNotice.accept_ok.Count + detailNotice.decline_ok.Count;
				menuBadgeCount -= requestNoticeSum;
				SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT -= requestNoticeSum;
				Menu.Instance.SetFooterTabBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, menuBadgeCount);

				setFriendHeaderInfo();
				var gameData = SaveData.Data;
                // SaveData
                var acceptIdList = detailNotice.accept_ok.Select(_user => _user.friend_list_id).ToList();
                // Pairs each stored request with its index and keeps those whose FriendListID the
                // server approved. The friend record is then read from the row at that index,
                // which assumes the rows are in noticeList order.
                var acceptedUsers = gameData.noticeList.Select((_value, _index) => new { _value, _index }).
                    Where((_user) => acceptIdList.Contains(_user._value.FriendListID)).ToList();

                foreach (var acceptUser in acceptedUsers) {
                    var friendInfo = friends[acceptUser._index].GetComponent<MenuFriendList>().GetFriendInfo();
                    SaveData.AddFriend(friendInfo);
                    UpdateFriendID(SCAPI_FriendBulkAcceptDecline.Data.FRIEND_LIST_ACCEPTED, friendInfo);
                }

                // Replaces the stored request list with the one the server returned.
                SCAPI_FriendList.UpdateNoticeList(SCAPI_FriendBulkAcceptDecline.Data.FRIEND_LIST_RECEIVED);

				// Rebuilds noticesID as 0..min(count, 50)-1 to match the new request list.
				noticesID.Clear();
				for (int i = 0; i < maxFriendNum && i < gameData.noticeList.Count; i++){
					noticesID.Add(i);
				}
                // Clears the marks while the flag is still true, then lowers the flag so the
                // rebuild keeps check mode on.
                ResetCheck();
				m_bulkActionsResetFlag = false;

				MenuUtil.ShowCheck (ref friends, 0);
                break;
        }
    }

    /// <summary>
    /// Check of a request in notice.
    /// </summary>
    public void RequestToAssentsOrRejects()
    {
        // Does nothing during the frame gap after a submit, or when no request is marked.
        if (!m_bulkActionsResetFlag){
            return;
        }

        if (!m_noticeUsers.Any(_request => _request.Value != BulkRequestType.NONE)) {
            return;
        }

        // Opens the two-button popup; InitBulkActions fills it on the next frame.
        Menu.MenuSubRoot.OpenPopup(PopupType.WITHDRAWAL_CONFIRMATION, null);

        Seq = (int) FRIEND_SEQ.NOTICE_BULK_ACTION;
        SubSeq = (int) BulkActionStatusSeq.INIT;
    }

    //リクエスト送信
    private string GetRequestNoticeUserIds(IEnumerable<KeyValuePair<int, BulkRequestType>> request)
    {
         // Maps each key to noticeList[key].FriendListID. Aggregate throws on an empty sequence,
         // so the empty case keeps requestUserIds empty and yields "[]".
         var requestUserIds = string.Empty;
         var requestNoticeUsers = request.Select(_request => SaveData.Data.noticeList[_request.Key].FriendListID.ToString());

		if (0 < requestNoticeUsers.Count ())
		{
            requestUserIds = requestNoticeUsers.Aggregate((user1, user2) => user1 + "," + user2);
		}

        return "[" + requestUserIds + "]";
    }

	public void StateToBulkActions()
	{
		// Turns on check mode: every current row shows its overlay and joins the shared
		// reset/reject delegates.
		m_isBulkActions = true;
		SoundManager.Instance.PlaySE_ButtonSysOK ();
		foreach (var go in friends) {
			var menuFrList = go.GetComponent<MenuFriendList> ();
			menuFrList.OverlapActived ();
			m_resetCallbacks += menuFrList.ResetCheck;
			m_allRejectsCallbacks += menuFrList.RejectCheck;
		}

		// One NONE entry per stored request, with keys 0..n-1. With no requests, reject-all is
		// disabled.
		m_noticeUsers.Clear ();
		for (int i = 0; i < SaveData.Data.noticeList.Count; i++) {
			m_noticeUsers.Add (i, BulkRequestType.NONE);
		}

		if (m_noticeUsers.Count == 0) {
			m_noticeBulkActions.AllRejectButttonDisabled ();
		}
	}

    /// <summary>
    /// Reset the CheckMarks of a notice.
    /// </summary>
    public void ResetCheck()
    {
        // Does nothing during the post-submit gap or when no mark is set.
        if (!m_bulkActionsResetFlag){
			return;
		}
		if (!m_noticeUsers.Any(_request => _request.Value != BulkRequestType.NONE))
		{
			return;
		}

        if (m_resetCallbacks != null)
        {
            // Clears the marks on every subscribed row.
            m_resetCallbacks();
        }

		// If the request list has shrunk below the map size, the map is rebuilt to match, e.g. 5
		// keys with 3 requests left gives keys 0..2. Otherwise every key is reset to NONE.
		if (SaveData.Data.noticeList.Count < m_noticeUsers.Count) {
			m_noticeUsers.Clear ();
			for (int j = 0; j < SaveData.Data.noticeList.Count; j++) {
				m_noticeUsers.Add (j, BulkRequestType.NONE);
			}
		} else {
			for (int i = 0; i < m_noticeUsers.Count; i++) {
				m_noticeUsers [i] = BulkRequestType.NONE;
			}
		}

		// With no marks left, the submit button is disabled.
		m_noticeBulkActions.BulkActionsButtonEnabled(false);

		if (m_noticeUsers.Count == 0) {
			m_noticeBulkActions.AllRejectButttonDisabled ();
		}

        SoundManager.Instance.PlaySE_ButtonSysOK();
    }

    /// <summary>
    /// All the items of a notice are rejected.
    /// </summary>
	public void AllRejects()
	{
		if (!m_bulkActionsResetFlag){
			return;
		}
		if (m_noticeUsers.Count == 0) {
			return;
		}
        if (m_allRejectsCallbacks != null)
        {
            // Shows the reject mark on every subscribed row.
            m_allRejectsCallbacks();
        }
		// Marks every key in the map, which after StateToBulkActions covers every stored request,
		// not only the rows shown.
		for (int i = 0; i < m_noticeUsers.Count; i++)
		{
			m_noticeUsers[i] = BulkRequestType.REJECT;
		}
		m_noticeBulkActions.BulkActionsButtonEnabled(true);
        SoundManager.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Mark stored per request in m_noticeUsers.
	/// </summary>
	private enum BulkRequestType
	{
		NONE,
		ASSENT,
		REJECT
	}

    #endregion

    // フレンド満員
    private void InitFriendListOverPopup()
    {
        // isScreen returns true for this tag, so wiring happens on the first frame.
        if (!isScreen("friend_list_over"))
            return;

        GameObject obj = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
        ButtonObject bObj;

        // OK
        bObj = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // OK sends 4300; selectCallback closes the popup and returns to request step 1.
            bObj.callBackParam = (int)FRIEND_SEQ.FRIEND_LIST_OVER;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        MenuUtil.LabelText(obj, "pos/title_txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"));
        MenuUtil.LabelText(obj, "pos/txt",
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_regist_txt"));

        SubSeq++;
    }

    void UpdateFriendListOver()
    {
        switch (SubSeq)
        {
            case 0:
                InitFriendListOverPopup();
                break;

            case 1:
                break;
        }
    }



    // フレンド検索　INIT
    private void InitFriendSearch()
    {
        // The result popup is added under the invite window, with the prefab's layer copied to it.
        GameObject obj = gameObject.transform.Find("../friend_window_invite(Clone)").gameObject;

        // 対象のポップアップ
        GameObject obj1 = Resources.Load("menu/menu_friend/friend_entry_check_popup") as GameObject;
        GameObject obj2 = NGUITools.AddChild(obj, obj1);
        MenuUtil.SetLayer(obj2, obj1.layer);


        {
            // searchInfo is updated only when the server returned at least one match; the first
            // match is used. Otherwise it keeps its previous contents.
            if (SaveData.friendSearchList.Count > 0)
            {
                searchInfo.searchID = inputObj.InputString;
                searchInfo.bSearch = true;
                searchInfo.friendInfo = SaveData.friendSearchList[0];
            }
            // The result row is built with SEARCH_POPUP, so it shows searchInfo and is not added
            // to friends.
            setFriend(obj2.transform.Find("pos/friend_list_pos").gameObject, new Vector3(0.0f, 0.0f, 0.0f), (int)FRIEND_SEQ.SEARCH_POPUP, 0, 0);
            // ボタン
            ButtonObject bObj;
            // 承認
            bObj = obj2.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
            if (bObj != null)
            {
                // Yes sends 4401 (send a request) and no sends 4402 (close).
                bObj.callBackParam = (int)FRIEND_SEQ.SEARCH_POPUP + 1;
                bObj.callBack = selectCallback;
            }
            // 拒否
            bObj = obj2.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
            if (bObj != null)
            {
                bObj.callBackParam = (int)FRIEND_SEQ.SEARCH_POPUP + 2;
                bObj.callBack = selectCallback;
            }

            MenuUtil.LabelText(obj2, "pos/id/id_value", searchInfo.searchID);
        }

        friendPopup = obj2;
		MenuUtil.SetBool (friendPopup, null, "switch", true);
        // Waits 21 frames in WAITE, then returns to SEARCH_POPUP at step 3, where it idles.
        // Presses during the wait are ignored, because selectCallback requires Seq to be
        // SEARCH_POPUP.
        SetWait(Seq, 20);
        SubSeq++;
    }

    // フレンド検索　INIT
    private void InitFriendSearchRegist()
    {
        // Replaces the result popup with a one-button notice that the request was sent; its OK
        // sends 4403.
        Destroy(friendPopup);
        friendPopup = null;

        GameObject obj = gameObject.transform.Find("../friend_window_invite(Clone)").gameObject;

        // 対象のポップアップ
        GameObject obj1 = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
        GameObject obj2 = NGUITools.AddChild(obj, obj1);
        MenuUtil.SetLayer(obj2, obj1.layer);
        ButtonObject bObj;
        // ポップ時の共通ボタンへ統一
        // OK
        bObj = obj2.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            bObj.callBackParam = (int)FRIEND_SEQ.SEARCH_POPUP + 3;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        MenuUtil.LabelText(obj2, "pos/title_txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"));
        MenuUtil.LabelText(obj2, "pos/txt",
            SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_apply_txt"));

		MenuUtil.SetBool (obj2, null, "switch", true);
        friendPopup = obj2;
        // Same 21-frame hold, then idles in step 7 until OK moves to step 8.
        SetWait(Seq, 20);
        SubSeq++;
    }


    void UpdateFriendSearch()
    {
        // Steps: 0 search, 1 check result, 2 show result, 3 idle, 4 send request, 5 check result,
        // 6 show notice, 7 idle, 8 close. Every failure shows a message that resumes at step 8.
        switch (SubSeq)
        {
            case 0:
                // The typed text is passed through ServerClient.RequestString before being sent as
                // the search key.
                var param = ServerClient.RequestString(inputObj.InputString);
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_INVITECODE_SEARCH, param);
                SubSeq++;
                break;

            case 1:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    // エラー
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
                    {
                        callErrorPopup((int)F_ERROR_ID.SEARCH_NO_FRIEND, Seq, 8);
                    }
                    else
                    {
                        // 結果
                        int result = SCAPI_InviteCodeSearch.Data.RESULT;
                        switch (result)
                        {
                            // 正常
                            case 1:
                                SubSeq = 2;
                                break;

                            // These three result codes all mean that no player was found. Any
                            // other non-1 result is reported the same way.
                            case -9112:
                            case -9002:
                            case -1342:
                            default:
                                callErrorPopup((int)F_ERROR_ID.SEARCH_NO_FRIEND, Seq, 8);
                                break;

                        }
                    }
                }
                break;
            case 2:
                InitFriendSearch();
                break;

            case 3:
                break;

            case 4:
                // Sends a friend request to the found user's ID; step 4 is set by the yes button.
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST, searchInfo.friendInfo.UserID);
                SubSeq++;
                break;

            case 5:
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    // A full-queue error is not treated as a connection failure; it falls through
                    // to the result switch below.
                    if (SingletonMonoBehaviour<ServerClient>.Instance.IsError() && SingletonMonoBehaviour<ServerClient>.Instance.ErrorCode != (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_APPLICATION_CUEUE_FULL)
                    {
                        callErrorPopup((int)F_ERROR_ID.NETWORK_ERROR, Seq, 8);
                        break;
                    }
                    int result = SCAPI_FriendRequest.Data.RESULT;
                    switch (result)
                    {
                        // 正常
                        case 1:
                            SubSeq = 6;
                            break;

                        // 申請済みか(ポップアップ型のみ)
                        case -3014:
                        case -3003:
                            callErrorPopup((int)F_ERROR_ID.REGISTED_USERID, Seq, 8);
                            break;

                        // 既にフレンド
                        case -3017:
                        case -3005:
                            callErrorPopup((int)F_ERROR_ID.MY_FRIEND_LIST_MAX, Seq, 8);
                            break;

                        // 承認待ちリストオーバー
                        case -9003:
                        default:
                            callErrorPopup((int)F_ERROR_ID.SEARCH_NO_FRIEND, Seq, 8);
                            break;
                    }
                }
                break;
            case 6:
                InitFriendSearchRegist();
                break;
            case 7:
                break;
            case 8:
                // Removes any open search popup, then returns to invite step 2, which waits for
                // downloads and lays the page out again.
                if (friendPopup != null)
                {
                    Destroy(friendPopup);
                    friendPopup = null;
                }
                Seq = (int)FRIEND_SEQ.INVITE;
                SubSeq = 2;
                break;
        }
    }

    // -----------------------------------
    // フェイスブック招待 (5000)
    // -----------------------------------
    void intiLoginFacebookInvite()
    {
        // Logs in only if no session exists. The connecting indicator and tab lock are switched on
        // either way.
        if (!fbApi.IsLogin())
        {
            fbApi.Request(MenuFacebookAPI.Status.LOGIN);
        }
        ActiveConnect(true);
        SubSeq++;
    }

    void waitLoginFacebookInvite()
    {
        // Once the API is idle and there is still no session: login error IDs 2–4 show the API's
        // own message, other errors a generic one, and no error goes back to the invite page.
        if (!fbApi.IsBusy())
        {
            if (!fbApi.IsLogin())
            {
                if (fbApi.IsError(MenuFacebookAPI.Status.LOGIN))
                {
                    switch (fbApi.GetErrorID(MenuFacebookAPI.Status.LOGIN))
                    {
                        case 2:
                        case 3:
                        case 4:
                            callErrorPopup((int)F_ERROR_ID.SET_MESSAGE, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.BACK_TO_TOP, fbApi.GetErrorMessage(MenuFacebookAPI.Status.LOGIN));
                            break;
                        default:
                            callErrorPopup((int)F_ERROR_ID.NETWORK_ERROR, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.BACK_TO_TOP);
                            break;
                    }
                }
                else
                {
                    SubSeq = (int)FB_INVITE_SEQ.BACK_TO_TOP;
                }
                ActiveConnect(false);
            }
            else
            {
                // Logged in: requests the friend list and moves to LIST_INIT. The connecting
                // indicator stays on until the rows are built.
                fbApi.Request(MenuFacebookAPI.Status.FRIEND_LIST);
                SubSeq++;
            }
        }
    }

    void waitFacebookFriendListInvite()
    {
        if (fbApi == null)
        {
            return;
        }
        if (!fbApi.IsBusy())
        {
            if (fbApi.IsError(MenuFacebookAPI.Status.FRIEND_LIST))
            {
                // A failed list shows the empty-list message and then goes back to the invite
                // page.
                callErrorPopup((int)F_ERROR_ID.FRIEND_INVITE_EMPTY, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.BACK_TO_TOP);
                ActiveConnect(false);
            }
            else
            {
                // フレンドリスト初期化
                InitFacebookInviteList();
            }
        }
    }

    // フレンドリスト　INIT
    private void InitFacebookInviteList()
    {
        // Stays in LIST_INIT and retries until the Facebook invite task is active.
        if (!isScreen("fb_invite"))
            return;

        // 対象のオブジェクトを作成
        GameObject parentObj = gameObject.transform.Find("../friend_window_list_fb_invite(Clone)").gameObject;

        GameObject obj = parentObj.transform.Find("pos/scroll_offset/scrollview").gameObject;

        ActiveConnect(false);
        // 一度削除
        releaseFacebookList();

        setFacebookList(obj, (int)FRIEND_SEQ.FB_INVITE);

        // With no rows, the empty-list message is shown instead of moving to LIST_WAITE.
        if (facebooks.Count > 0)
        {
            SubSeq++;
        }
        else
        {
            callErrorPopup((int)F_ERROR_ID.FRIEND_INVITE_EMPTY, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.BACK_TO_TOP);
        }
    }

    void initCallInviteFriend()
    {
        // Sends an invite only when rows exist, using the user picked by selectCallback; otherwise
        // it stays in FB_POPUP_CALL.
        if (dispFBUserLists.Count > 0)
        {
            ActiveConnect(true);
            fbApi.Request(MenuFacebookAPI.Status.INVITE_FRIEND, dispFBUserLists[selectFacebookIndex].id);
            SubSeq++;
        }

    }

    void waitCallInviteFriend()
    {
        if (fbApi == null)
        {
            return;
        }

        if (!fbApi.IsBusy())
        {
            // ロード中ポップアップを閉じる
            ActiveConnect(false);
            // Every outcome shows a message and then returns to LIST_WAITE: a network error,
            // result 1 as invited, and any other result as cancelled.
            if (fbApi.IsError(MenuFacebookAPI.Status.INVITE_FRIEND))
            {
                callErrorPopup((int)F_ERROR_ID.NETWORK_ERROR, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.LIST_WAITE);
            }
            else if (fbApi.Result(MenuFacebookAPI.Status.INVITE_FRIEND) == 1)
            {
                callErrorPopup((int)F_ERROR_ID.FB_INVITED, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.LIST_WAITE);
            }
            else
            {
                callErrorPopup((int)F_ERROR_ID.FB_INVITED_CANCEL, (int)FRIEND_SEQ.FB_INVITE, (int)FB_INVITE_SEQ.LIST_WAITE);
            }
        }
    }

    void UpdateFacebookInvite()
    {
        switch (SubSeq)
        {
            case (int)FB_INVITE_SEQ.FB_LOGIN_ST:
                intiLoginFacebookInvite();
                break;
            case (int)FB_INVITE_SEQ.FB_LOGIN:
                waitLoginFacebookInvite();
                break;
            case (int)FB_INVITE_SEQ.LIST_INIT:
                waitFacebookFriendListInvite();
                break;
            case (int)FB_INVITE_SEQ.LIST_WAITE:
                MenuUtil.ShowCheck(ref facebooks, 0);
                break;

            case (int)FB_INVITE_SEQ.FB_POPUP_CALL:
                initCallInviteFriend();
                break;

            case (int)FB_INVITE_SEQ.FB_POPUP_WAITE:
                waitCallInviteFriend();
                break;

            // ChangeScreen sets Seq to INVITE with SubSeq 0. If it refuses (during WAITE, an open
            // keyboard or a busy API), this step repeats next frame.
            case (int)FB_INVITE_SEQ.BACK_TO_TOP:
                // リストへ戻る
                ChangeScreen("friend_invite");
                changeFriendTab((int)FRIEND_SEQ.INVITE);
                break;
            case (int)FB_INVITE_SEQ.END:
                break;
        }

    }

    // -----------------------------------
    // フェイスブック承認を求める(6000)
    // -----------------------------------
    void initLoginFacebookPrefer()
    {
        // Same login start as the invite flow.
        if (!fbApi.IsLogin())
        {
            fbApi.Request(MenuFacebookAPI.Status.LOGIN);
        }
        ActiveConnect(true);
        SubSeq++;
    }

    void waitLoginFacebookPrefer()
    {
        if (!fbApi.IsBusy())
        {
            if (!fbApi.IsLogin())
            {
                if (fbApi.IsError(MenuFacebookAPI.Status.LOGIN))
                {
                    switch (fbApi.GetErrorID(MenuFacebookAPI.Status.LOGIN))
                    {
                        case 2:
                        case 3:
                        case 4:
                            callErrorPopup((int)F_ERROR_ID.SET_MESSAGE, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.BACK_TO_TOP, fbApi.GetErrorMessage(MenuFacebookAPI.Status.LOGIN));
                            break;
                        default:
                            callErrorPopup((int)F_ERROR_ID.NETWORK_ERROR, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.BACK_TO_TOP);
                            break;
                    }
                }
                else
                {
                    SubSeq = (int)FB_PREFER_SEQ.BACK_TO_TOP;
                }
                ActiveConnect(false);
            }
            else
            {
                // Logged in: requests the list of friends who play the game and moves to
                // FB_GET_FRIENFDLIST.
                fbApi.Request(MenuFacebookAPI.Status.GET_FRIEND_LIST2);
                SubSeq++;
            }
        }

    }

    void waitFacebookFriendListPrefer()
    {
        if (fbApi == null)
        {
            return;
        }

        if (!fbApi.IsBusy())
        {
            if (fbApi.IsError(MenuFacebookAPI.Status.GET_FRIEND_LIST2))
            {
                // A failed list shows the empty message and then resumes at LIST_WAITE.
                callErrorPopup((int)F_ERROR_ID.FRIEND_PREFER_EMPTY, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.LIST_WAITE);
                ActiveConnect(false);
            }
            else
            {
                SubSeq = (int)FB_PREFER_SEQ.FB_GET_PROFILE_ST;
            }
        }

    }

    /// <summary>
    /// Moves straight to FB_GET_PROFILE; no request is made in between.
    /// </summary>
    void initGetProfilePrefer()
    {
        SubSeq = (int)FB_PREFER_SEQ.FB_GET_PROFILE;
    }
    /// <summary>
    /// Collects the game players from the Facebook table who are not already friends and have
    /// Facebook data.
    /// </summary>
    void waitGetProfilePrefer()
    {
        fbInfoList.Clear();
        int count = 0;

        Dictionary<int, MenuFacebookAPI.FBFriendInfo> table = fbApi.GetGamePlayUserTable();
        foreach (KeyValuePair<int, MenuFacebookAPI.FBFriendInfo> info in table)
        {
            MenuFacebookAPI.FBFriendInfo fbInfo = info.Value;

            facebook.FBUserData fbUser = fbInfo.fbUserData;

            if (fbInfo.gameUserData != null)
            {
                // 既にフレンドであれば続行
                if (SaveData.GetFriendUserID(fbInfo.gameUserData.UserID) != null)
                {
                    continue;
                }
            }
            if (fbUser == null) { continue; }
            
            FBFriendInfo info1 = new FBFriendInfo();
            info1.fb_id = fbUser.id;
            info1.fb_url = fbUser.picture.data.url;
            info1.fb_name = fbUser.name;

            info1.info.Type = "fbfriend";
            info1.info = fbInfo.gameUserData;
            // Assigns list IDs by running position among kept entries, e.g. the third kept entry
            // gets FriendListID 1002 and ListID 2.
            info1.info.FriendListID = 1000 + count;
            info1.info.ListID = count;
            info1.info.FaceBookListID = fbUser.id;
            fbInfoList.Add(info1);
            count++;
        }

        // Builds the rows next and turns off the connecting indicator.
        SubSeq = (int)FB_PREFER_SEQ.LIST_INIT;
        ActiveConnect(false);
    }








    // フレンドリスト　INIT
    private void initFacebookPrefer()
    {
        // Stays in LIST_INIT and retries until the Facebook request task is active.
        if (!isScreen("fb_prefer"))
            return;

        // 対象のオブジェクトを作成
        GameObject parentObj = gameObject.transform.Find("../friend_window_list_fb_prefer(Clone)").gameObject;

        GameObject obj = parentObj.transform.Find("pos/scroll_offset/scrollview").gameObject;

        // 一度削除
        releaseFacebookList();

        setFacebookList(obj, (int)FRIEND_SEQ.FB_PREFER);

        // With no rows, the empty message is shown and the flow goes back to the invite page.
        if (facebooks.Count > 0)
        {
            SubSeq ++;
        }
        else
        {
            callErrorPopup((int)F_ERROR_ID.FRIEND_PREFER_EMPTY, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.BACK_TO_TOP);
        }
    }

    void initFirendRequestPrefer()
    {
        // Sends a friend request to the game user behind the picked entry.
        var friendUserId = dispFBFriendInfoLists[selectFacebookIndex].info.UserID;
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST, friendUserId);
        SubSeq++;
    }

    void waitFirendRequestPrefer()
    {
        // Polls until ServerClient is idle. A full-queue error falls through to the result switch,
        // like the search flow.
        if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
            return;

        // Excute Error
        if (SingletonMonoBehaviour<ServerClient>.Instance.IsError() && SingletonMonoBehaviour<ServerClient>.Instance.ErrorCode != (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_APPLICATION_CUEUE_FULL)
        {
            callErrorPopup((int)F_ERROR_ID.NETWORK_ERROR, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.LIST_WAITE);
            return;
        }

        var friendRequestResult = SCAPI_FriendRequest.Data;
        // Without parsed data it keeps polling on the following frames.
        if (friendRequestResult == null)
            return;

        int result = friendRequestResult.RESULT;

        // Every result shows a message and then resumes at LIST_WAITE: success as sent, the other
        // codes as in the search flow.
        switch (result) {
            // 正常
            case 1:
                callErrorPopup((int) F_ERROR_ID.SEND_FRIEND_REQUEST, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.LIST_WAITE);
                break;

            // 申請済みか(ポップアップ型のみ)
            case -3014:
            case -3003:
                callErrorPopup((int)F_ERROR_ID.REGISTED_USERID, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.LIST_WAITE);
                break;

            // 既にフレンド
            case -3017:
            case -3005:
                callErrorPopup((int)F_ERROR_ID.MY_FRIEND_LIST_MAX, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.LIST_WAITE);
                break;

            // 承認待ちリストオーバー
            case -9003:
            default:
                callErrorPopup((int)F_ERROR_ID.SEARCH_NO_FRIEND, (int)FRIEND_SEQ.FB_PREFER, (int)FB_PREFER_SEQ.LIST_WAITE);
                break;
        }
    }

    /// <summary>
    /// Runs login, list fetch, profile collection, row build, an idle list, and request sending in
    /// order. BACK_TO_TOP returns to the invite page.
    /// </summary>
    void UpdateFacebookPrefer()
    {
        switch (SubSeq)
        {
            case (int)FB_PREFER_SEQ.FB_LOGIN_ST:
                initLoginFacebookPrefer();
                break;
            case (int)FB_PREFER_SEQ.FB_LOGIN:
                waitLoginFacebookPrefer();
                break;

            case (int)FB_PREFER_SEQ.FB_GET_FRIENFDLIST:
                waitFacebookFriendListPrefer();
                break;

            case (int)FB_PREFER_SEQ.FB_GET_PROFILE_ST:
                initGetProfilePrefer();
                break;
            case (int)FB_PREFER_SEQ.FB_GET_PROFILE_ST_WAIT:
                break;

            case (int)FB_PREFER_SEQ.FB_GET_PROFILE:
                waitGetProfilePrefer();
                break;

            case (int)FB_PREFER_SEQ.LIST_INIT:
                initFacebookPrefer();
                break;
            case (int)FB_PREFER_SEQ.LIST_WAITE:
                // Idle list step; pressing a row sets REQUEST_ST through selectCallback.
                MenuUtil.ShowCheck(ref facebooks, 0);
                break;

            case (int)FB_PREFER_SEQ.REQUEST_ST:
                initFirendRequestPrefer();
                break;
            case (int)FB_PREFER_SEQ.REQUEST:
                waitFirendRequestPrefer();
                break;

            case (int)FB_PREFER_SEQ.BACK_TO_TOP:
                ChangeScreen("friend_invite");
                changeFriendTab((int)FRIEND_SEQ.INVITE);
                break;
            case (int)FB_PREFER_SEQ.END:
                break;
        }
    }


    // フェイスブックフレンドセット
    private void setFacebookList(GameObject parent, int stIndex)
    {
        // Invite screen: up to 50 users picked at random from the list returned by CopyInviteList,
        // each pick removed so none repeats. Row i sends 5000+i.
        if (stIndex == (int)FRIEND_SEQ.FB_INVITE)
        {
            // 対象のオブジェクトを作成
            GameObject loadFacebookFriendList = Resources.Load("menu/menu_friend/friend_list_fb") as GameObject;
            List<facebook.FBUserData> list = fbApi.CopyInviteList();

            dispFBUserLists.Clear();

            if (list != null)
            {
                if (list.Count >= maxFriendNum)
                {
                    // 50以上はランダムで取得
                    for (int i = 0; i < maxFriendNum; i++)
                    {
                        // Random.Range with int bounds excludes the upper bound, so index is
                        // always a valid position in the shrinking list.
                        int index = UnityEngine.Random.Range(0, list.Count);
                        facebook.FBUserData info = list[index];
                        dispFBUserLists.Add(info);
                        // 一度表示したユーザはリストから除外
                        list.Remove(info);
                    }
                }
                else
                {
                    foreach (facebook.FBUserData info in list)
                    {
                        dispFBUserLists.Add(info);
                    }
                }

                for (int i = 0; i < dispFBUserLists.Count; i++)
                {
                    facebook.FBUserData info = dispFBUserLists[i];
                    GameObject obj = NGUITools.AddChild(parent, loadFacebookFriendList);
                    obj.transform.localPosition = new Vector3(fgrid_sx, fgrid_dy * i + fgrid_sy, 0.0f);
                    // フレンド文字列
                    MenuUtil.LabelText(obj, "username_txt", string.Format("{0}", info.name));

                    // 背景
                    string iconFileName = MenuFacebookAPI.GetFacebookIconFilename(info.picture.data.url);
                    SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "fb_icon/fb_profile_icon", iconFileName,
                        info.picture.data.url, WebFileManager.TYPE.FACEBOOK);

                    //コールバック
                    ButtonsObject bObj = obj.GetComponent<ButtonsObject>();
                    if (bObj != null)
                    {
                        bObj.callBackParam = stIndex + i;
                        bObj.callBack = selectCallback;
                    }

                    facebooks.Add(obj);
                }
            }
        }
        else if (stIndex == (int)FRIEND_SEQ.FB_PREFER)
        {
            // Request screen: with 50 or more entries, 50 are picked at random and removed from
            // fbInfoList itself, e.g. 80 entries leave 30 for a later build. Fewer entries are all
            // shown.
            dispFBFriendInfoLists.Clear();

            if (fbInfoList.Count >= maxFriendNum)
            {
                // 50以上はランダムで取得
                for (int i = 0; i < maxFriendNum; i++)
                {
                    int index = UnityEngine.Random.Range(0, fbInfoList.Count);
                    FBFriendInfo info = fbInfoList[index];
                    dispFBFriendInfoLists.Add(info);

                    // 一度表示したユーザはリストから除外
                    fbInfoList.Remove(info);
                }
            }
            else
            {
                foreach (FBFriendInfo info in fbInfoList)
                {
                    dispFBFriendInfoLists.Add(info);
                }
            }

            for (int i = 0; i < dispFBFriendInfoLists.Count; i++)
            {
                // tagID is FB_PREFER+10, so row i sends 6010+i and selectCallback subtracts 6010
                // to get i.
                GameObject obj = setFacebookFriend(parent, new Vector3(fgrid_sx, fgrid_dy * i + fgrid_sy, 0.0f),
                        stIndex + 10, dispFBFriendInfoLists[i], i);
                facebooks.Add(obj);
            }
        }
    }

    // フレンドセット
    private GameObject setFacebookFriend(GameObject parent, Vector3 pos, int tagID, FBFriendInfo fbFriendInfo, int index)
    {
        SaveData.FriendInfo info = null;

        info = fbFriendInfo.info;
        // Entries whose diver is not in the loaded table return null before any object is created.
        if (!RootController.Instance.diverData.DiverSets.ContainsKey(info.DiverID))
        {
            return null;
        }

        // 必要なオブジェクト生成
        GameObject obj = NGUITools.AddChild(parent, friendList);
        if (obj == null)
        {
            return null;
        }

        // コールバック
        obj.transform.localPosition = pos;
        ButtonsObject bObj = obj.GetComponent<ButtonsObject>();
        if (bObj != null)
        {
            bObj.callBackParam = tagID + index;
            bObj.callBack = selectCallback;
            // The tap handler is set here, so taps on these rows reach selectCallbackTap with
            // their 6010+i parameter.
            bObj.callBackTap = selectCallbackTap;        // <tap>

        }

        DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

        MenuUtil.TextureASync(obj, "diver_icon/faceicon_pos/faceicon", "chF_" + string.Format("{0:D4}", diver.image_id));
        MenuUtil.SpriteName(obj, "diver_icon/faceicon_pos/icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
		MenuUtil.WidgetColor(obj, "diver_icon/atb_mat", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(diver.attribution));
		// Level is padded to two digits, e.g. 7 shows as 07.
		MenuUtil.LabelText (obj, "diver_icon/level/lv_value", string.Format ("{0:D2}", info.Level));
        MenuUtil.LabelText(obj, "username_txt", info.UserName);

        MenuUtil.LabelText(obj, "rank_txt", "Rank " + info.Rank);
		string playTimeDisp = SingletonMonoBehaviour<ServerClient>.Instance.GetLastPlayString((long)info.PlayTime);
		MenuUtil.LabelText(obj, "time_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_last_play_time_2"), playTimeDisp));

        
        // 属性
        MenuUtil.Active(obj, "diver_icon/faceicon_pos/atb_icon", true);
        MenuUtil.SpriteName(obj, "diver_icon/faceicon_pos/atb_icon", "atb_icon_128_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
        MenuUtil.Active(obj, "diver_icon/faceicon_pos/atb_frame", true);
        MenuUtil.SpriteName(obj, "diver_icon/faceicon_pos/atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diver.attribution));

        // レアフレーム
        MenuUtil.Active(obj, "diver_icon/faceicon_pos/rare_frame", true);
        MenuUtil.SpriteName(obj, "diver_icon/faceicon_pos/rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver.rarity));
        // エンブレム
        MenuUtil.SpriteName(obj, "emblem", string.Format("grade_{0:00}",info.GradeLevel));

        // レア度
        for (int i = 0; i < 5; i++)
        {
            MenuUtil.Active(obj, "diver_icon/faceicon_pos/stars/star_" + string.Format("{0:D2}", i + 1), diver.rarity >= i);
        }

        string iconFileName = MenuFacebookAPI.GetFacebookIconFilename(fbFriendInfo.fb_url);

        // fb情報
        SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "diver_icon/fb/fb_profile_icon", iconFileName,
                     fbFriendInfo.fb_url, WebFileManager.TYPE.FACEBOOK);

        // Only the friend-request button is left visible on these rows.
        MenuUtil.Active(obj, "btn/btn_lift", false);
        MenuUtil.Active(obj, "btn/btn_no", false);
        MenuUtil.Active(obj, "btn/btn_yes", false);
        MenuUtil.Active(obj, "btn/btn_demand", true);

        return obj;
    }

    // フェイスブックリスト破棄
    private void releaseFacebookList()
    {
        for (int i = 0; i < facebooks.Count; i++)
        {
            // Destroy removes the rows at the end of the frame, unlike releaseFriendList.
            Destroy(facebooks[i]);
        }

        facebooks.Clear();
    }
    // -----------------------------------
    // フレンド並び替え設定(7000)
    // -----------------------------------
    // @設定ポップアップ作成
    private void InitFirendSort()
    {
        // チェック
        if (!isScreen("friend_sort"))
        {
            return;
        }

        // 対象のオブジェクトを作成
        GameObject parentObj = gameObject.transform.Find("../friend_sort_popup(Clone)").gameObject;
        // The sort popup gets the callback, its parameter, the friendsID list it returns, and the
        // full friend list to sort against.
        MenuFriendSort obj = parentObj.GetComponent<MenuFriendSort>();
        if (obj != null){
            obj.callBackSortBack = sortCallBack;
            obj.callBackParam = (int)FRIEND_SEQ.FRIEND_SORT;
            obj.callBackList = friendsID;
            MenuFriendSort.searchFriendInfoList = SaveData.Data.friendList;
        }

        ButtonsObject bObj = parentObj.GetComponent<ButtonsObject>();
        if (bObj != null)
        {
            bObj.enableBack((int)ButtonsObject.buttonID.BUTTON_ID_CANCEL);
        }
    }

    /// <summary>
    /// The sort popup works through sortCallBack, so there is no per-frame work.
    /// </summary>
    private void UpdateFriendSort()
    {

    }

    // -----------------------------------
    // エラー通知 (9000)
    // -----------------------------------
    // @設定ポップアップ作成
    private void InitErrorPopup()
    {
        // Every message uses the same one-button popup type, found below by its clone name.
        Menu.MenuSubRoot.OpenPopup(PopupType.FRIEND_LIST_OVER, null);

        GameObject parentObj = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;

        ButtonObject bObj = parentObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
        if (bObj != null)
        {
            // OK sends 9000. selectCallback closes the popup, moves SubSeq to 2 and waits 21
            // frames before step 2 runs.
            bObj.callBackParam = (int)FRIEND_SEQ.ERROR_POPUP;
            bObj.callBack = selectCallback;
            bObj.enableBack();
        }

        switch (ErrorID)
        {
            case (int)F_ERROR_ID.NETWORK_ERROR:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_error_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_error_connect_net_txt"));
                break;
            case (int)F_ERROR_ID.UNJUST_VALUE:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_error_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_error_invalid_val_txt"));
                break;
            case (int)F_ERROR_ID.REGISTED_USERID:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_error_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_error_registered_txt"));
                break;
            case (int)F_ERROR_ID.FB_INVITED:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_invite_fb_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_invite_fb_txt"));
                break;
            case (int)F_ERROR_ID.FB_INVITED_CANCEL:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_invite_fb_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_cancel_fb_txt"));
                break;
            case (int)F_ERROR_ID.SEND_FRIEND_REQUEST:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_apply_txt"));
                break;
            case (int)F_ERROR_ID.COPY_ID_COMPLETE:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_copy_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_copy_txt"));
                break;
            case (int)F_ERROR_ID.COPY_URL_COMPLETE:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_copy_url_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_copy_url_txt"));
                break;
            case (int)F_ERROR_ID.SET_MESSAGE:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error"));
                // SET_MESSAGE shows the text passed to callErrorPopup instead of a message key.
                MenuUtil.LabelText(parentObj, "pos/txt",ErrorPopupString);
                break;

            case (int)F_ERROR_ID.FRIEND_INVITE_EMPTY:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_invite_fb_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_invite_fb_empty"));
                break;

            case (int)F_ERROR_ID.FRIEND_PREFER_EMPTY:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_prefer_fb_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_prefer_fb_empty"));
                break;

            case (int)F_ERROR_ID.FRIEND_INVITED_MAX:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                   SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_text"));
                break;
            case (int)F_ERROR_ID.SEARCH_INVALID_ID:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_invalid_id"));
                break;

            case (int)F_ERROR_ID.MY_FRIEND_LIST_MAX:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_regist_txt"));
                break;
            default:
                MenuUtil.LabelText(parentObj, "pos/title_txt",
                    SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_title"));
                MenuUtil.LabelText(parentObj, "pos/txt",
                        SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_search_txt"));
                break;
        }

        SubSeq++;
    }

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
                // Resumes where callErrorPopup was told to, e.g. SEARCH_POPUP step 8 after a
                // failed search.
                Seq = ErrorPopupNextSeq;
                SubSeq = ErrorPopupNextSubSeq;
                break;

        }
    }

    // エラーコール
    void callErrorPopup(int error_id, int next_seq, int next_subseq, string message = null)
    {
        // Overwrites the current Seq/SubSeq, so callers pass the state to resume. message is used
        // only for SET_MESSAGE.
        ErrorID = error_id;
        ErrorPopupNextSeq = next_seq;
        ErrorPopupNextSubSeq = next_subseq;
        ErrorPopupString = message;



        Seq = (int)FRIEND_SEQ.ERROR_POPUP;
        SubSeq = 0;
    }

    void sortCallBack(int idx, int param, List<int> lists)
    {
        // Rows are rebuilt only for a positive idx with the sort parameter, using friendsID as it
        // now stands, and the scroll view returns to the top. The popup is closed in every case.
        if (idx > 0)
        {
            if (param == (int)FRIEND_SEQ.FRIEND_SORT)
            {
                GameObject parentObj = gameObject.transform.Find("../friend_window_list(Clone)").gameObject;
                GameObject obj = parentObj.transform.Find("pos/scroll_offset/scrollview").gameObject;
                releaseFriendList();
                createFriendList(obj, (int)FRIEND_SEQ.LIST, friendsID);
                setFriendHeaderInfo();
                Seq = (int)FRIEND_SEQ.LIST;
                obj.GetComponent<UIScrollView>().ResetPosition();
            }
        }
        Menu.MenuSubRoot.ClosePopup();
    }
    // -----------------------------------
    // ボタンの選択
    // -----------------------------------
    private void selectCallback(int idx, int param)
    {
        //-----------------------------
        // メニュー内オブジェクトで動いているのは来ない
        //-----------------------------
        if (Menu.MenuSubRoot.IsMoveMenu())
        {
            // Presses are ignored while the menu is moving.
            return;
        }
        //-----------------------------
        // 各ボタン処理
        //-----------------------------
        if (param >= 0 && param < 1000)
        {
            //-----------------------------
            // インプット操作中は操作しない
            //-----------------------------
            if(Seq == (int)FRIEND_SEQ.INVITE)
            {
                // On the invite page, header and tab buttons do nothing while the keyboard is
                // open.
                if (inputObj != null && inputObj.IsShowKeyboard())
                {
                    return;
                }
            }
            switch (param)
            {
                case (int)FRIEND_SEQ.HEDER:
                    // Back from a Facebook screen returns to the invite page; from anywhere else
                    // it goes to the home menu.
                    if (Seq == (int)FRIEND_SEQ.FB_INVITE || Seq == (int)FRIEND_SEQ.FB_PREFER)
                    {
                        ChangeScreen("friend_invite");
                        SoundManager.Instance.PlaySE("Result", 0);
                    }
                    else
                    {
                        ChangeScreen("back_to_map");
                        SoundManager.Instance.PlaySE("Result", 1);
                    }
                    break;

                // 並び替え
                case ((int)FRIEND_SEQ.HEDER + 1):
                    // Sorting opens only from the friend list.
                    if (Seq == (int)FRIEND_SEQ.LIST)
                    {
                        ChangeScreen("friend_sort");
                        SoundManager.Instance.PlaySE("Result", 0);
                    }
                    break;

                case ((int)FRIEND_SEQ.HEDER + 2):
                    // Each tab switches only when it is not already the current state.
                    if (Seq != (int)FRIEND_SEQ.LIST)
                    {
                        ChangeScreen("friend_list");
                        changeFriendTab((int)FRIEND_SEQ.LIST);
                        setFriendHeaderInfo();
                        SoundManager.Instance.PlaySE("Result", 0);
                    }
                    break;

                case ((int)FRIEND_SEQ.HEDER + 3):
                    if (Seq != (int)FRIEND_SEQ.NOTICE)
                    {
                        ChangeScreen("friend_notice");
                        changeFriendTab((int)FRIEND_SEQ.NOTICE);
                        SoundManager.Instance.PlaySE("Result", 0);
                    }
                    break;

                case ((int)FRIEND_SEQ.HEDER + 4):
                    if (Seq != (int)FRIEND_SEQ.INVITE)
                    {
                        ChangeScreen("friend_invite");
                        changeFriendTab((int)FRIEND_SEQ.INVITE);
                        SoundManager.Instance.PlaySE("Result", 0);
                    }
                    break;

                default:
                    break;
            }
        }
        /*
		 * リスト　解除 / プロフィール
		 */
        else if (param >= 1000 && param < 2000)
        {
            // List rows act only on the friend list; the row index opens the release popup.
            if (Seq != (int)FRIEND_SEQ.LIST)
                return;

            int index = param - 1000;

            selectFriendIndex = index;
			ChangeScreen("friend_release");
            SoundManager.Instance.PlaySE("Result", 0);
        }
        else if (param >= 2000 && param < 3000)
        {
            if (Seq != (int)FRIEND_SEQ.NOTICE)
                return;

            int index = param - 2000;

            selectFriendIndex = index;

            // 承認
            if (idx == 3)
            {
				if (SaveData.IsFriendMax())
				{
					// 一括一時停止
					if(		!m_isBulkActions){
						ChangeScreen("friend_list_over");
					} else {
						SoundManager.Instance.PlaySE_ButtonSysNG();
						return;
					}
				}
				else
				{
					// 一括承認
					if(	!m_isBulkActions){
						ChangeScreen("friend_assent");
					}
				}
            }
            // 拒否
            else if (idx == 2)
            {
				// 一括一時停止
				if(!m_isBulkActions){
					ChangeScreen("friend_rejection");
				}
            }

            SoundManager.Instance.PlaySE("Result", 0);
        }

        /*
		 * 招待　フレンド招待画面
		 */
        else if (param >= 3000 && param < 4000)
        {
            // Invite buttons act only while the invite page is the current state.
            if (Seq != (int)FRIEND_SEQ.INVITE)
                return;

            switch (param)
            {
                case (int)FRIEND_SEQ.INVITE + 1:
                    ClipboardHelper.SetString(SaveData.Data.INVITE_CODE);
                    // After copying, the message resumes the invite page at its current step.
                    callErrorPopup((int)F_ERROR_ID.COPY_ID_COMPLETE, Seq, SubSeq);
                    break;

                case (int)FRIEND_SEQ.INVITE + 2:
                    break;

                case (int)FRIEND_SEQ.INVITE + 3:
                    {
                        // The typed code, passed through RequestString, is compared with the
                        // player's own code. A match shows the invalid-ID message, and an empty
                        // input does nothing.
                        string str = ServerClient.RequestString(inputObj.InputString);
                        string str2 = SaveData.Data.INVITE_CODE;
                        if (str == str2)
                        {
                            // 自分は無理
                            callErrorPopup((int)F_ERROR_ID.SEARCH_INVALID_ID, Seq, 8);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(str))
                            {
                                ChangeScreen("friend_search_popup");
                            }
                        }
                    }
                    break;

                // Facebook招待
                case (int)FRIEND_SEQ.INVITE + 4:
                    ChangeScreen("fb_invite");
                    break;

                // Facebook承認求める
                case (int)FRIEND_SEQ.INVITE + 5:
                    ChangeScreen("fb_prefer");
                    break;

                // Twitter共有
                case (int)FRIEND_SEQ.INVITE + 6:
                    SendTwitterMessage(
                        string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "invite_twitter"),
                        SCAPI_FriendInviteUrl.Data.Twitter), null);
                    break;

                // Facebook共有
                case (int)FRIEND_SEQ.INVITE + 7:
                    SendFacebookShare(SCAPI_FriendInviteUrl.Data.Facebook);
                    break;

                // Line共有
                case (int)FRIEND_SEQ.INVITE + 8:
                    SendLineMessage(string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "invite_line"),
                        SCAPI_FriendInviteUrl.Data.Line));
                    break;

                case (int)FRIEND_SEQ.INVITE + 9:
                    SendRevue("");
                    break;

                case (int)FRIEND_SEQ.INVITE + 10:
                    ClipboardHelper.SetString(SCAPI_FriendInviteUrl.Data.Other);
                    callErrorPopup((int)F_ERROR_ID.COPY_URL_COMPLETE, Seq, SubSeq);
                    break;
            }

            SoundManager.Instance.PlaySE("Result", 0);

        }

        /*
		 * フレンド解除
		 */
        else if (param >= 4000 && param < 4100)
        {
            // ここはフレンド解除　OK,NG
            if (Seq != (int)FRIEND_SEQ.FRIEND_RELEASE)
                return;

            // Release answers count only while the popup idles at step 1, so a second press cannot
            // advance it twice.
            if (param == (int)FRIEND_SEQ.FRIEND_RELEASE)
            {
                if (SubSeq == 1)
                {
                    bOk = true;
                    SubSeq++;
                    SoundManager.Instance.PlaySE_ButtonSysOK();
                }
            }
            else if (param == (int)FRIEND_SEQ.FRIEND_RELEASE + 1)
            {
                if (SubSeq == 1)
                {
                    bOk = false;
                    SubSeq++;
                    SoundManager.Instance.PlaySE_ButtonSysNG();
                }
            }
        }

        /*
		 * フレンド承認
		 */
        else if (param >= 4100 && param < 4200)
        {
            // Approve popup answers, accepted only at step 1.
            if (Seq != (int)FRIEND_SEQ.FRIEND_ASSENT)
                return;

            if (param == (int)FRIEND_SEQ.FRIEND_ASSENT)
            {
                if (SubSeq == 1)
                {
                    bOk = true;
                    SubSeq ++;
                    SoundManager.Instance.PlaySE("Result",0);
                }
            }
            else if (param == (int)FRIEND_SEQ.FRIEND_ASSENT + 1)
            {
                if (SubSeq == 1)
                {
                    bOk = false;
                    SubSeq ++;
                    SoundManager.Instance.PlaySE("Result", 1);
                }
            }
        }

        /*
		 * フレンド拒否
		 */
        else if (param >= 4200 && param < 4300)
        {
            // Reject popup answers, accepted only at step 1.
            if (Seq != (int)FRIEND_SEQ.FRIEND_REJECTION)
                return;

            if (param == (int)FRIEND_SEQ.FRIEND_REJECTION)
            {
                if (SubSeq == 1)
                {
                    bOk = true;
                    SubSeq ++;
                    SoundManager.Instance.PlaySE("Result",0);
                }
            }
            else if (param == (int)FRIEND_SEQ.FRIEND_REJECTION + 1)
            {
                if (SubSeq == 1)
                {
                    bOk = false;
                    SubSeq ++;
                    SoundManager.Instance.PlaySE("Result", 1);
                }
            }
        }


        /*
		 * フレンド満員
		 */
        else if (param >= 4300 && param < 4400)
        {
            // OK on the full-list popup returns to the request list at step 1.
            if (SubSeq == 1)
            {
                Menu.MenuSubRoot.ClosePopup();
                Seq = (int)FRIEND_SEQ.NOTICE;
                SubSeq = 1;
                SoundManager.Instance.PlaySE("Result", 0);
            }
        }

        /*
		 * フレンドサーチ
		 */
        else if (param >= 4400 && param < 5000)
        {
            if (Seq != (int)FRIEND_SEQ.SEARCH_POPUP)
                return;

            // 4401 sends the request (step 4), and 4402 or 4403 closes (step 8). Each starts the
            // popup's closing switch and a 21-frame wait first.
            if (param == (int)FRIEND_SEQ.SEARCH_POPUP + 1)
            {
                SubSeq = 4;
				MenuUtil.SetBool (friendPopup, null, "switch", false);
                SetWait(Seq, 20);
                SoundManager.Instance.PlaySE("Result", 0);
            }
            else if (param == (int)FRIEND_SEQ.SEARCH_POPUP + 2)
            {
                SubSeq = 8;
                MenuUtil.SetBool (friendPopup, null, "switch", false);
				SetWait(Seq, 20);
                SoundManager.Instance.PlaySE("Result", 0);
            }
            else if (param == (int)FRIEND_SEQ.SEARCH_POPUP + 3)
            {
                SubSeq = 8;
                MenuUtil.SetBool (friendPopup, null, "switch", false);
				SetWait(Seq, 20);
                SoundManager.Instance.PlaySE("Result", 0);
            }
        }
        /*
		 * FBリクエスト
		 */
        else if (param >= 5000 && param < 6000)
        {
            if (Seq != (int)FRIEND_SEQ.FB_INVITE)
                return;
            // Only button index 1 of an invite row sends an invite; the row position picks the
            // user.
            if (idx == 1)
            {
                int index = param - (int)FRIEND_SEQ.FB_INVITE;

                selectFacebookIndex = index;
                SubSeq = (int)FB_INVITE_SEQ.FB_POPUP_CALL;
                SoundManager.Instance.PlaySE("Result", 0);
            }
        }

        /*
		 * 承認を求める
		 */
        else if (param >= 6000 && param < 9000)
        {
            if (Seq != (int)FRIEND_SEQ.FB_PREFER)
                return;

            // Request rows are accepted only while the list idles, so a second press cannot start
            // another request while one is running.
            if (SubSeq == (int)FB_PREFER_SEQ.LIST_WAITE)
            {
                int index = param - (int)FRIEND_SEQ.FB_PREFER - 10;

                selectFacebookIndex = index;
                SubSeq = (int)FB_PREFER_SEQ.REQUEST_ST;
                SoundManager.Instance.PlaySE("Result", 0);
            }
        }

        /*
		 * OKボタン
		 */
        else if (param >= 9000 && param < 99999)
        {
            // ここはOKだけ
            Menu.MenuSubRoot.ClosePopup();
            SubSeq ++;
			SetWait(Seq, 20);

            SoundManager.Instance.PlaySE("Result", 0);
        }
    }

    // テキストボックスコールバック
    void callbackInput(string str, int param)
    {

    }

    // -----------------------------------
    // ボタンのタップ
    // -----------------------------------
    private void selectCallbackTap(int idx, int param)
    {
        // メニュー移動中なら押さない
        // ポップアップしているものは押さない
        if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
        {
            // Taps are ignored while the menu is moving or any popup is open.
            return;
        }

        if (param >= 1000 && param < 2000)
        {
            // Tap parameters 1000+i and 2000+i open the profile for friendsID[i] or noticesID[i].
            int index = param - 1000;
            Menu.MenuSubRoot.OpenProfileFriendID(friendsID[index]);
			SoundManager.Instance.PlaySE_ButtonSysOK ();
        }
        else if (param >= 2000 && param < 3000)
        {
            int index = param - 2000;
            Menu.MenuSubRoot.OpenProfileFriendNoticeID(noticesID[index]);
			SoundManager.Instance.PlaySE_ButtonSysOK ();
        }
    }

    // -----------------------------------
    // ウェイトをセットする。
    // -----------------------------------
    private void SetWait(int nextSeq, int Count)
    {
        // Stores the state to resume and the frame count, then switches to WAITE.
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)FRIEND_SEQ.WAITE;
    }

    private void changeFriendTab(int tagID)
    {
        // Sets the tab_witch integer to 1, 2 or 3 for LIST, NOTICE or INVITE; other values change
        // nothing.
        switch (tagID)
        {
            case (int)FRIEND_SEQ.LIST:
                MenuUtil.SetInteger(gameObject, null, "tab_witch", 1);
                break;

            case (int)FRIEND_SEQ.NOTICE:
                MenuUtil.SetInteger(gameObject, null, "tab_witch", 2);
                break;

            case (int)FRIEND_SEQ.INVITE:
                MenuUtil.SetInteger(gameObject, null, "tab_witch", 3);
                break;
        }
    }

    /// <summary>
    /// リスト取得
    /// </summary>
    /// <param name="nextSeq"></param>
    private void GetServerFriendList(int nextSeq)
    {
        // Restarts the refresh at step 0 and remembers which state to enter afterwards.
        SubSeq = 0;
        Seq = (int)FRIEND_SEQ.GET_FRIEND_LIST;
        SCNextSeq = nextSeq;
    }

    // -----------------------------------
    // 次の画面の指示
    // -----------------------------------
    private void ChangeScreen(string tag)
    {
        // 番兵チェックかける
        if (Seq == (int)FRIEND_SEQ.WAITE)
            return;

        // ない場合は別ルートで
        if (inputObj != null && inputObj.IsShowKeyboard())
        {
            return;
        }

        // Face book 接続中
        if (fbApi != null && fbApi.IsBusy())
        {
            return;
        }

        // 現在のリスト
        if (tag == "friend_list")
        {
            // Tab changes switch the menu task and reset SubSeq to 0, so the tab's Init runs on
            // the next frame.
            Menu.MenuSubRoot.ChangeMenu((MenuId.MENU_ID)MenuId.FRIEND + 1);
            changeFriendTab((int)MenuId.FRIEND + 1);
            SubSeq = 0;
            Seq = (int)FRIEND_SEQ.LIST;
            bInitFriendList = false;
        }
        // 申請一覧
        else if (tag == "friend_notice")
        {
            Menu.MenuSubRoot.ChangeMenu((MenuId.MENU_ID)MenuId.FRIEND + 2);
            changeFriendTab((int)MenuId.FRIEND + 2);
            SubSeq = 0;
            Seq = (int)FRIEND_SEQ.NOTICE;
            bInitNoticeList = false;
        }
        // 招待
        else if (tag == "friend_invite")
        {
            Menu.MenuSubRoot.ChangeMenu((MenuId.MENU_ID)MenuId.FRIEND + 3);
            changeFriendTab((int)MenuId.FRIEND + 3);
            SubSeq = 0;
            Seq = (int)FRIEND_SEQ.INVITE;
        }
        // フレンド解除ポップアップ
        else if (tag == "friend_release")
        {
            // Confirmation popups open first and are wired by their Init once Update runs with
            // SubSeq 0.
            Menu.MenuSubRoot.OpenPopup(PopupType.WITHDRAWAL_CONFIRMATION, null);
            Seq = (int)FRIEND_SEQ.FRIEND_RELEASE;
            SubSeq = 0;
        }
        // フレンド承認ポップアップ
        else if (tag == "friend_assent")
        {
            Menu.MenuSubRoot.OpenPopup(PopupType.WITHDRAWAL_CONFIRMATION, null);
            Seq = (int)FRIEND_SEQ.FRIEND_ASSENT;
            SubSeq = 0;
        }
        // フレンド拒否ポップアップ
        else if (tag == "friend_rejection")
        {
            Menu.MenuSubRoot.OpenPopup(PopupType.WITHDRAWAL_CONFIRMATION, null);
            Seq = (int)FRIEND_SEQ.FRIEND_REJECTION;
            SubSeq = 0;
        }
        // フレンドオーバー
        else if (tag == "friend_list_over")
        {
            Menu.MenuSubRoot.OpenPopup(PopupType.FRIEND_LIST_OVER, null);
            Seq = (int)FRIEND_SEQ.FRIEND_LIST_OVER;
            SubSeq = 0;
        }
        // フレンドサーチ
        else if (tag == "friend_search_popup")
        {
            // No popup is opened here; InitFriendSearch builds its own once the search succeeds.
            Seq = (int)FRIEND_SEQ.SEARCH_POPUP;
            SubSeq = 0;
        }
        // Facebook招待
        else if (tag == "fb_invite")
        {
            Menu.MenuSubRoot.ChangeMenu((MenuId.MENU_ID)MenuId.FRIEND + 4);
            SubSeq = 0;
            Seq = (int)FRIEND_SEQ.FB_INVITE;
        }
        // Facebook承認を求める
        else if (tag == "fb_prefer")
        {
            Menu.MenuSubRoot.ChangeMenu((MenuId.MENU_ID)MenuId.FRIEND + 5);
            SubSeq = 0;
            Seq = (int)FRIEND_SEQ.FB_PREFER;
        }

        // 並び替え設定ポップアップ
        else if (tag == "friend_sort")
        {
            // The sort popup is wired immediately after it opens rather than from Update.
            Menu.MenuSubRoot.OpenPopup(PopupType.FRIEND_SORT_CRITERIA, null);
            InitFirendSort();
            Seq = (int)FRIEND_SEQ.FRIEND_SORT;
        }
        // バック
        else if (tag == "back_to_map")
        {
            // Leaves for the home menu; END has no Update case.
            Menu.MenuSubRoot.ChangeMenu(MenuId.HOME, true);
            SubSeq = 0;
            Seq = (int)FRIEND_SEQ.END;
        }
    }

    // -----------------------------------
    // Menu 現在の状態が引数のウインドウかどうか判定
    // -----------------------------------
    private bool isScreen(string tag)
    {
        // Tab and Facebook tags check the matching menu task, and popup tags return true at once.
        // An unrecognised tag leaves type at 0 and checks task 0.
        int type = 0;

        if (tag == "friend_root")
        {
            type = (int)MenuId.FRIEND;
        }
        else if (tag == "friend_list")
        {
            type = (int)MenuId.FRIEND + 1;
        }
        else if (tag == "friend_notice")
        {
            type = (int)MenuId.FRIEND + 2;
        }
        else if (tag == "friend_invite")
        {
            type = (int)MenuId.FRIEND + 3;
        }

        else if (tag == "friend_relese")
        {
            return true;
        }
        else if (tag == "friend_assent")
        {
            return true;
        }
        else if (tag == "friend_rejection")
        {
            return true;
        }
        else if (tag == "friend_list_over")
        {
            return true;
        }
        else if (tag == "fb_invite")
        {
            type = (int)MenuId.FRIEND + 4;
        }
        else if (tag == "fb_prefer")
        {
            type = (int)MenuId.FRIEND + 5;
        }
        if (tag == "friend_sort")
        {
            return true;
        }

        return Menu.MenuSubRoot.IsMenuTask((MenuId.MENU_ID)type);
    }

    // -----------------------------------
    // 汎用通信による接続中の表示をするひつようがあるかどうか
    // ここではTAB動作を制御する
    // -----------------------------------
    private void ActiveConnect(bool flag)
    {
        // Tab lock and connecting indicator are switched together.
        Menu.Instance.MenuTabLock = flag;
        Menu.Instance.ActiveConnect(flag);
    }

    // ------------------
    // 招待機能
    // ------------------

    // LINE招待機能
    public static void SendLineMessage( string msg ){
        string url;
        // The message is URL-escaped and opened through LINE's text-share link.
        url = @"http://line.me/R/msg/text/?" + WWW.EscapeURL(msg);

        Application.OpenURL(url);
    }

    // Twitter共有
    public static void SendTwitterMessage(string msg, string hashTag)
    {
        // The message is escaped; a non-null hashtag is appended as an escaped " #tag".
        string url = @"http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(msg);

        if (hashTag != null)
        {
            url += WWW.EscapeURL(" #" + hashTag);
        }

        Application.OpenURL(url);
    }

    // facebook共有
    public static void SendFacebookShare(string shareUrl)
    {
        // The page to share is escaped and passed as the u parameter of Facebook's mobile share
        // page.
        string url = string.Format("https://m.facebook.com/sharer.php?u={0}", WWW.EscapeURL(shareUrl));

        Application.OpenURL(url);
    }

    // レビュー依頼
    public static void SendRevue(string message)
    {
        // Opens the review URL from the game config; the message argument is ignored.
        Application.OpenURL(SCAPI_Config.Data.GAME_CONFIG.webview_url_review);
    }

}
