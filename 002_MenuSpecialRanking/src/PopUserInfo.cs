/*
 * Drives a user-profile popup that shows a user's header, title counters, grade history and diver
 * grids. Awake builds every fixed slot object once, hidden at zero scale. An init method stores
 * the user id, starts getUserInfo and picks which coroutine becomes callback. getUserInfo runs the
 * friend search, and initWindow fills the header and title counters from it, awaits callback to
 * load party and element-leader data into the diver grids, then lists grades and wires the
 * buttons. Server results are read from the static SCAPI_*.Data objects after ServerClient stops
 * being busy. SaveData.friendPartySets and friendPartySetsUserName are shared with the diver
 * detail popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopUserInfo : MonoBehaviour {

	[SerializeField]	private GameObject						masterPrefab;
	[SerializeField]	private GameObject						scorePrefab;
	[SerializeField]	private GameObject						diverPrefab;

	[SerializeField]	private UIScrollView					scrollview;

    [SerializeField]	private UIGrid        					masterListUIGrid;
    [SerializeField]	private UIGrid        					gradeListUIGrid;
    [SerializeField]	private UIGrid          				diverTableUIGrid;
    [SerializeField]	private UIGrid          				partyTableUIGrid;

    [SerializeField]	private GameObject     					btnFriend;
    [SerializeField]	private GameObject     					btnUserInfo;
    
    [SerializeField]    private UIGrid          				elementLeaderDiversTableUIGrid;

    [SerializeField]    private UISprite        				gradeUISprite;
    [SerializeField]    private UILabel         				userRankUILabel;
    [SerializeField]    private UILabel         				userNameUILabel;
    
	[SerializeField]    private GameObject      				userCrownGameObject;
	[SerializeField]    private UILabel         				userCrownValueUILabel;
	[SerializeField]    private GameObject      				goddessGameObject;
	[SerializeField]    private UIWidget        				goddessColorUIWidget;

	/// <summary>
	/// Parallel by index with master_title and list_master, so all three hold six entries. Index 0
	/// is never read here, because initWindow only swaps the sheep type sprite for indices 1 to 5.
	/// </summary>
	private static readonly string[]							master_icon		= new string[] { "18","fire","water","tree","light","dark" };
	private int													userID;						// 表示対象のユーザーID
	private int													masterID;					// 称号ID
	/// <summary>
	/// Sent with masterID in the SPECIAL_RANKING_HIGHSCORE request made by getUserRankInfo.
	/// </summary>
	private int													rankNum;                    // 表示したい順位のユーザー
	/// <summary>
	/// Reset in getUserInfo and summed over the six counters in initWindow. initParty and
	/// initPartyWithSaveData read it afterwards to decide whether the first diver gets a title
	/// frame.
	/// </summary>
	private int													totalMaster;				// 累計称号数
	
	private static readonly int									MAX_DIVER_OBJECT				= 4;
	private static readonly int									MAX_PARTY_OBJECT				= 5;
	private static readonly int									MAX_ELEMENT_LEADER_OBJECT		= 5;

	/// <summary>
	/// Stagger between icon reveal tweens. Item i starts after i * 0.05 s, so the fifth item (i =
	/// 4) starts 0.2 s late.
	/// </summary>
	private static readonly float								iconShowDelay 					= 0.05f;

	private List<string>										master_title		= new List<string>();

	private List<GameObject>									list_master 		= new List<GameObject>();
	private List<GameObject>									list_grade			= new List<GameObject>();
	private List<GameObject>									list_diver			= new List<GameObject>();
	private List<GameObject>									list_party			= new List<GameObject>();
	private List<GameObject>                                    list_elementLeader  = new List<GameObject>();

	/// <summary>
	/// Becomes true only once initWindow has finished awaiting callback. callBackCloseBtn ignores
	/// taps until then and clears it, so one close runs per showing.
	/// </summary>
	private bool												isShow;
	public delegate IEnumerator									callbackFunc();
	/// <summary>
	/// Coroutine that loads the lower half of the window. initWindow yields on it after the title
	/// counters are filled, so an init method must assign it before that point.
	/// </summary>
	public		callbackFunc									callback				= null;


	/// <summary>
	/// Each list holds the DiverInfo behind the slot at the same index in its grid. A slot button's
	/// callBackParam is that index, and ShowDiverDetail uses it to pick the entry.
	/// </summary>
	private List<SaveData.DiverInfo>							savedataDiverInfoDiverList		= new List<SaveData.DiverInfo>();
	private List<SaveData.DiverInfo>							savedataDiverInfoPartyList		= new List<SaveData.DiverInfo>();
	private List<SaveData.DiverInfo>							savedataDiverInfoElementLeaderList = new List<SaveData.DiverInfo>();
	
	private System.Action 	closeCallback;
	
	private ButtonObject										btn_close;


	/// <summary>
	/// Slot objects are created here once and reused on every later showing. The titles must also
	/// be loaded here, because initWindow reads master_title by index.
	/// </summary>
	void Awake () {
        setMasterTitle();
        setMasterObject();
        SetDiversObject();

		btn_close = transform.Find("pos/window/btn_close").GetComponent<ButtonObject>();
		btn_close.callBackParam	= 0;
		btn_close.callBack		= callBackCloseBtn;
	}

	// --------------------------------
	// call init method

    public void initUserInfoAll(int uid) {
        this.userID = uid;

		btn_close.enableBack();

        // StartCoroutine runs getUserInfo up to its first yield, a 0.1 s wait, before returning.
        // callback is assigned in time because initWindow is reached only after that wait and the
        // server round trip.
        StartCoroutine("getUserInfo");
		callback = getPartyInfo;
	}

    public void initUserInfoWithoutParty(int uid) {
        this.userID = uid;

        StartCoroutine("getUserInfo");
		// No party list is requested on this path. The party grid is filled from
		// SaveData.friendPartySets after the element-leader search.
		callback = getElementLeaderCallInitPartyWithSaveData;
	}
	
	/// <summary>
	/// Stores the ranking keys first, then takes the same path as the uid-only overload.
	/// </summary>
	public void initUserInfoWithRanking(int mid, int num, int uid) {
		masterID	= mid;
		rankNum		= num;
		initUserInfoWithRanking(uid);
	}

    // 順位からユーザを選んで表示
    public void initUserInfoWithRanking(int uid) {
        this.userID = uid;

        StartCoroutine("getUserInfo");
        callback = getUserRankInfo;
    }
	
	IEnumerator getUserInfo () {

		// Scroll position is reset here and again at the end of initWindow, after the grids have
		// grown.
		scrollview.ResetPosition();
		
		// effectStart loops only while this "switch" flag is true, and closePopup clears it.
		MenuUtil.SetBool(gameObject, null, "switch", true);

		// 累計称号数
		totalMaster = 0;

		// Both buttons stay hidden while loading. initWindow or showUserInfoButton turns on at
		// most one of them later.
		btnFriend.SetActive(false);
		btnUserInfo.SetActive(false);

		yield return new WaitForSeconds(0.1f);

		// This connecting popup stays up through initWindow and the callback, and is hidden at the
		// end of initWindow.
		ServerClient.Instance.PopupConnectShow(true);
        ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_SEARCH, userID);
		// Polls every 0.1 s until the request completes. SCAPI_FriendSearch.Data is read only
		// after this loop.
		while (ServerClient.Instance.IsBusy()) {
			yield return new WaitForSeconds(0.1f);
		}

        // 自分のスコア閲覧ならボタンを切替える
        if (this.userID == SaveData.Data.USER_ID) {
			// Viewing one's own profile shows the user-info button instead of the friend button.
			showUserInfoButton();
        }

		yield return StartCoroutine(initWindow());
	}

    IEnumerator getUserRankInfo () {
        // Waits for the high-score request, then continues with the element-leader search and the
        // saved party.
        ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_HIGHSCORE,masterID,rankNum,userID);
        while (ServerClient.Instance.IsBusy()) {
            yield return null;
        }

        // ひとまずパーティー情報だけ呼び出し、その中で他の呼び出しも行う
        yield return StartCoroutine(getElementLeaderCallInitPartyWithSaveData());        

    }
    
	// user info
	IEnumerator getPartyInfo () {
        // Party data is requested first, and getElementLeader then requests the element leaders.
        // initParty needs both responses to be in the SCAPI data objects.
        ServerClient.Instance.Request(ServerClient.SEQ.PARTY_LIST_SEARCH, userID);
        while (ServerClient.Instance.IsBusy()) {
            yield return null;
        }
        // element leader search
        yield return StartCoroutine(getElementLeader());
    }

        // エレメントリーダーを呼出し、その後でリーダー情報初期化、パーティ情報初期化を呼び出す
    IEnumerator getElementLeaderCallInitPartyWithSaveData () {
        // The element-leader response is left in SCAPI_ElementLeaderSearch.Data, where
        // initPartyWithSaveData reads it.
        ServerClient.Instance.Request(ServerClient.SEQ.ELEMENT_LEADER_SEARCH, userID);
        while (ServerClient.Instance.IsBusy()) {
            yield return null;
        }
        yield return StartCoroutine(initPartyWithSaveData());
    }
    
    /// <summary>
    /// Same request as getElementLeaderCallInitPartyWithSaveData, but it continues into initParty,
    /// which uses the party-list response.
    /// </summary>
    IEnumerator getElementLeader () {
        ServerClient.Instance.Request(ServerClient.SEQ.ELEMENT_LEADER_SEARCH,userID);
        while(ServerClient.Instance.IsBusy()) {
           yield return null;
        }
        yield return StartCoroutine(initParty());
    }
// --------------------------------

    void setMasterTitle () {
        // Order matters: entry i labels title slot i in initWindow, matching master_icon[i].
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_18"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr0"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr1"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr2"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr3"));
        master_title.Add(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_ranking_master_atr4"));
    }

	void setMasterObject () {
        // A slot is reused if one already exists at index i and is created otherwise. On the first
        // call from Awake the list is empty, so all six are created.
        for (int i=0; i<6; i++) {
            GameObject masterObject;
            if (0 < list_master.Count && i < list_master.Count) {
				masterObject = list_master[i];
            } else {
				masterObject = NGUITools.AddChild(masterListUIGrid.gameObject, masterPrefab);
				list_master.Add(masterObject);
            }
            // Zero x-scale hides each slot horizontally until initWindow tweens it to full size.
            masterObject.transform.localScale = new Vector3(0.000f,1.0f,1.0f);
        }
		masterListUIGrid.Reposition();
	}

	void SetDiversObject () {
		
		// Four diver slots, five party slots and five element-leader slots are each built the same
		// way. They are collapsed to zero y-scale until filled.
		for (int i = 0; i < MAX_DIVER_OBJECT; ++i) {
			GameObject diverObject;
			if (0 < list_diver.Count && i < list_diver.Count) {
				diverObject = list_diver[i];
			} else {
				diverObject = NGUITools.AddChild(diverTableUIGrid.gameObject, diverPrefab);
				list_diver.Add(diverObject);
			}
			diverObject.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
		}
		diverTableUIGrid.Reposition();
		
		for (int i = 0; i < MAX_PARTY_OBJECT; ++i) {
			GameObject diverObject;
			if (0 < list_party.Count && i < list_party.Count) {
				diverObject = list_party[i];
			} else {
				diverObject = NGUITools.AddChild(partyTableUIGrid.gameObject, diverPrefab);
				list_party.Add(diverObject);
			}
			diverObject.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
		}
		partyTableUIGrid.Reposition();

        for(int i = 0; i < MAX_ELEMENT_LEADER_OBJECT; i++) {
            GameObject diverObject;
			if (0 < list_elementLeader.Count && i < list_elementLeader.Count) {
				diverObject = list_elementLeader[i];
			} else {
				diverObject = NGUITools.AddChild(elementLeaderDiversTableUIGrid.gameObject, diverPrefab);
				list_elementLeader.Add(diverObject);
			}
			diverObject.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
        }
        elementLeaderDiversTableUIGrid.Reposition();
	}
	
	IEnumerator initWindow () {
        
		// Only the first friend-search result is used, as the profile of userID.
		SCAPI_FriendSearch._SEARCH_USER_LIST	userList = SCAPI_FriendSearch.Data.SEARCH_USER_LIST[0];

        // Kept in SaveData so ShowDiverDetail can show this name as the name of diver 1.
        SaveData.friendPartySetsUserName = userList.user_name;

		// Zero-padded to two digits, so grade_level 3 gives "grade_03".
		gradeUISprite.spriteName					= string.Format("grade_{0:D2}", userList.grade_level);
		userRankUILabel.text						= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_rank"),userList.user_rank);
		userNameUILabel.text						= userList.user_name;
		userCrownValueUILabel.text					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_crown"),userList.total_stars);

        // The goddess id indexes the root controller's goddess table, and its image_id is padded
        // to four digits, so 12 gives "chN_0012_w" and "chF_0012_mcb".
        GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[userList.goddess_id];        
		goddessColorUIWidget.color=goddessData.bg_color;

		MenuUtil.TextureASync(gameObject, "pos/window/top/megami/megami_name",string.Format("chN_{0:D4}_w", goddessData.image_id), "megami", ".png");
		MenuUtil.TextureASync(gameObject, "pos/window/top/megami/megami_img",string.Format("chF_{0:D4}_mcb", goddessData.image_id), "megami", ".png");

		gradeUISprite.gameObject.SetActive(true);
		userRankUILabel.gameObject.SetActive(true);
		userNameUILabel.gameObject.SetActive(true);
		userCrownGameObject.gameObject.SetActive(true);
		goddessGameObject.gameObject.SetActive(true);

		// Header items grow in with delays of 0, 0.05, 0.10, 0.15 and 0.20 s.
		TweenScale.Begin(gradeUISprite.gameObject,0.1f,new Vector3(1.0f,1.0f,1.0f)).delay	= 0 * iconShowDelay;
		TweenScale.Begin(userRankUILabel.gameObject,0.1f,new Vector3(1.0f,1.0f,1.0f)).delay	= 1 * iconShowDelay;
		TweenScale.Begin(userNameUILabel.gameObject,0.1f,new Vector3(1.0f,1.0f,1.0f)).delay	= 2 * iconShowDelay;
		TweenScale.Begin(userCrownGameObject,0.1f,new Vector3(1.0f,1.0f,1.0f)).delay			= 3 * iconShowDelay;
		TweenScale.Begin(goddessGameObject,0.1f,new Vector3(1.0f,1.0f,1.0f)).delay			= 4 * iconShowDelay;

		// Fills the six title slots one at a time, 0.01 s apart. Slot 0 uses the "18" frame and
		// slots 1 to 5 use the sheep frame with a per-attribute type sprite.
		for (int i = 0; i < 6; i++) {

            GameObject masterObject = list_master[i];
            string iconPath			= string.Format("icon/frame/{0}",(i == 0 ? "18" : "sheep"));

			MenuUtil.Active(masterObject, iconPath, true);
            if (0 < i) {
                MenuUtil.SpriteName(masterObject, "icon/frame/sheep/type", string.Format("trophy_sheep_{0}",master_icon[i]));
            }

			// For example, counts 2,0,1,0,0,3 give totalMaster 6 and turn on the effect objects of
			// slots 0, 2 and 5.
			int mc	 				= userList.master_title_count.getValueFromIndex(i);
            MenuUtil.LabelText(masterObject, "icon/count", string.Format("x{0}",mc), false);

            totalMaster				+= mc;

            // エフェクト
            if (0 < mc) {
                // Layer 25 is set before the effect is shown.
                UnityEngine.GameObject effectObject = masterObject.transform.FindChild("effect").gameObject;
                MenuUtil.SetLayer(effectObject, 25);
                effectObject.SetActive(true);
            }

            MenuUtil.LabelText(masterObject, "title", master_title[i], false);
            
            TweenScale.Begin(masterObject, 0.05f, new Vector3(1.0f,1.0f,1.0f));
            yield return new WaitForSeconds(0.01f);
		}
        // effectStart is started only when some title count is above zero. It is started by name,
        // so closePopup can stop it by name.
        if (0 < totalMaster) {
            StartCoroutine("effectStart");
        }
        masterListUIGrid.Reposition();

        // Loads party and element-leader grids. totalMaster is complete by now, so the first
        // diver's title frame sees the final sum.
        yield return StartCoroutine(callback());

        isShow = true;

		// All old grade rows are hidden first, then one row is shown per entry. If a previous user
		// had 5 entries and this one has 3, rows 3 and 4 stay hidden.
		foreach (GameObject obj in list_grade) {
			obj.SetActive(false);
		}

		for (int i = 0; i < userList.gradePointList.Count; i++) {
			GameObject obj;
			if (0 < list_grade.Count && i < list_grade.Count) {
				obj = list_grade[i];
			} else {
				obj = NGUITools.AddChild(gradeListUIGrid.gameObject, scorePrefab);
				list_grade.Add(obj);
			}
			obj.SetActive(true);

			UserInfoItemScore userInfoItemScore = obj.GetComponent<UserInfoItemScore>();
			userInfoItemScore.Setup(userList.gradePointList[i].season_name, userList.gradePointList[i].grade_level);

			obj.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
			TweenScale.Begin(obj, 0.05f, new Vector3(1.0f,1.0f,1.0f));
		}
		gradeListUIGrid.Reposition();
	
        // フレンドボタン
        if (userList.user_id != SaveData.Data.USER_ID && SaveData.GetFriendUserID(userList.user_id) == null && SaveData.GetFriendNoticeUserID(userList.user_id) == null ) {
            btnFriend.SetActive(true);
        }
        // Both button callbacks are wired on every showing, whether or not the buttons are
        // visible.
        ButtonObject b		= btnFriend.GetComponent<ButtonObject>();
        b.callBackParam		= 0;
        b.callBack			= callBackAddFriend;
        
        ButtonObject u		= btnUserInfo.GetComponent<ButtonObject>();
        u.callBackParam		= 0;
        u.callBack			= callBackUserInfo;

		scrollview.ResetPosition();

		// Holds the connecting popup another 0.5 s so the reveal tweens can run beneath it.
		yield return new WaitForSeconds(0.5f);
		ServerClient.Instance.PopupConnectHide();

		yield return null;
	}
	
	IEnumerator initParty () {
        // Expects both the party-list and element-leader responses from getPartyInfo and
        // getElementLeader.
        SCAPI_PartyListSearch._SEARCH_USER_PARTY_DATA partyData = SCAPI_PartyListSearch.Data.SEARCH_USER_PARTY_DATA;
        SCAPI_ElementLeaderSearch.Response elementLeaderResponseData = SCAPI_ElementLeaderSearch.Data;
		savedataDiverInfoDiverList.Clear();
		savedataDiverInfoElementLeaderList.Clear();
		
		for (int i = 0; i < MAX_DIVER_OBJECT; ++i) {
			// Party slot i is converted into a DiverInfo, stored at index i, and bound to grid
			// slot i.
			SCAPI_PartyListSearch.diver_info dInfo = partyData.getDiverInfoFromIndex(i);
			SaveData.DiverInfo diverInfoData = this.makeDiverInfo(dInfo);
			savedataDiverInfoDiverList.Add(diverInfoData);

			GameObject obj = list_diver[i];
			ButtonObject		b		= obj.GetComponent<ButtonObject>();
			if (b != null)
			{
				b.callBackParam			= i;
				b.callBack				= SelectDiver;
				b.callBackTap			= SelectDiver;
			}

			MenuDiverInfo diverInfo	= obj.GetComponent<MenuDiverInfo>();
			diverInfo.initWithDiverInfo(diverInfoData);					// オブジェクトにアバター情報忘れずに
			diverInfo.showStates(false);								// ステータスは暗くする
			
			// 先頭のアバターに装備された称号を表示
			if (i == 0 && 0 < totalMaster) {
				diverInfo.setFrameMaster(totalMaster);
			}
			
			obj.transform.localScale	= new Vector3(1.0f,0.0f,1.0f);
			TweenScale.Begin(obj, 0.1f, new Vector3(1.0f,1.0f,1.0f)).delay = i * iconShowDelay;
		}
		diverTableUIGrid.Reposition();

        for(int i = 0 ; i < MAX_ELEMENT_LEADER_OBJECT; i++) {
            // diverInfoDictionary is indexed by keys 0 to 4, one per element-leader slot.
            SaveData.DiverInfo diverInfoData = this.makeDiverInfoFromElementLeaderDiverInfo(elementLeaderResponseData.diverInfoDictionary[i]);
            savedataDiverInfoElementLeaderList.Add(diverInfoData);

            GameObject obj = list_elementLeader[i];
			ButtonObject		b		= obj.GetComponent<ButtonObject>();
			if (b != null)
			{
				b.callBackParam			= i;
				b.callBack				= SelectElementLeader;
				b.callBackTap			= SelectElementLeader;
			}

			MenuDiverInfo diverInfo	= obj.GetComponent<MenuDiverInfo>();
			diverInfo.initWithDiverInfo(diverInfoData);					// オブジェクトにアバター情報忘れずに
			diverInfo.showStates(false);								// ステータスは暗くする

			obj.transform.localScale	= new Vector3(1.0f,0.0f,1.0f);
			TweenScale.Begin(obj, 0.1f, new Vector3(1.0f,1.0f,1.0f)).delay = i * iconShowDelay;
        }
        elementLeaderDiversTableUIGrid.Reposition();
		
		yield return null;
	}

    /// <summary>
    /// Party slots come from SaveData.friendPartySets, and element leaders from the latest
    /// element-leader search.
    /// </summary>
    IEnumerator initPartyWithSaveData () {
        // パーティ情報がないと、対象ユーザーのエレメントリーダーのデータ（最新表示済）を使う
        SCAPI_ElementLeaderSearch.Response elementLeaderResponseData = SCAPI_ElementLeaderSearch.Data;

        // 初期化
		savedataDiverInfoDiverList.Clear();
		savedataDiverInfoPartyList.Clear();
		savedataDiverInfoElementLeaderList.Clear();

        // Slot i of the party grid is bound to friendPartySets[i] and stored at the same index in
        // savedataDiverInfoPartyList.
        for (int i = 0; i < SaveData.friendPartySets.Count; ++i) {
            SaveData.DiverInfo diverInfoData = SaveData.friendPartySets[i];
            savedataDiverInfoPartyList.Add(diverInfoData);

			GameObject obj = list_party[i];
			ButtonObject		b		= obj.GetComponent<ButtonObject>();
			if (b != null)
			{
				b.callBackParam			= i;
				b.callBack				= SelectParty;
				b.callBackTap			= SelectParty;
			}

			MenuDiverInfo diverInfo	= obj.GetComponent<MenuDiverInfo>();
			diverInfo.initWithDiverInfo(diverInfoData);					// オブジェクトにアバター情報忘れずに
			diverInfo.showStates(false);								// ステータスは暗くする
			
			// 先頭のアバターに装備された称号を表示
			if (i == 0 && 0 < totalMaster) {
				diverInfo.setFrameMaster(totalMaster);
			}

			// Slot 0 is marked as leader, slot 4 as cooperator, and the others get setInvisible.
			if(i == 0) {
				diverInfo.setLeader();
			}
			else if(i == 4) {
				diverInfo.setCooperator();
			}
			else {
				diverInfo.setInvisible();
			}

			TweenScale.Begin(obj, 0.1f, new Vector3(1.0f,1.0f,1.0f)).delay = i * iconShowDelay;
		}
		partyTableUIGrid.Reposition();
        
        // エレメントリーダーが更新されるかもしれないので再呼び出し
        for(int i = 0 ; i < MAX_ELEMENT_LEADER_OBJECT; i++) {
            SaveData.DiverInfo diverInfoData = this.makeDiverInfoFromElementLeaderDiverInfo(elementLeaderResponseData.diverInfoDictionary[i]);
            savedataDiverInfoElementLeaderList.Add(diverInfoData);

            GameObject obj = list_elementLeader[i];
			ButtonObject		b		= obj.GetComponent<ButtonObject>();
			if (b != null)
			{
				b.callBackParam			= i;
				b.callBack				= SelectElementLeader;
				b.callBackTap			= SelectElementLeader;
			}

			MenuDiverInfo diverInfo	= obj.GetComponent<MenuDiverInfo>();
			diverInfo.initWithDiverInfo(diverInfoData);					// オブジェクトにアバター情報忘れずに
			diverInfo.showStates(false);								// ステータスは暗くする

			obj.transform.localScale	= new Vector3(1.0f,0.0f,1.0f);
			TweenScale.Begin(obj, 0.1f, new Vector3(1.0f,1.0f,1.0f)).delay = i * iconShowDelay;
        }
        elementLeaderDiversTableUIGrid.Reposition();
        
		yield return null;
	}
	
	/// <summary>
	/// idx comes from the button and is not used. param is the slot index set in initParty or
	/// initPartyWithSaveData.
	/// </summary>
	void SelectDiver (int idx, int param)
	{
        ShowDiverDetail(idx,param, savedataDiverInfoDiverList);
	}

	void SelectParty (int idx, int param)
	{
		ShowDiverDetail(idx,param, savedataDiverInfoPartyList);
	}

    void SelectElementLeader (int idx, int param)
	{
		ShowDiverDetail(idx,param, savedataDiverInfoElementLeaderList);
	}
    
    void ShowDiverDetail (int idx, int param, List<SaveData.DiverInfo> list)
    {
        // Does nothing while another popup is open, so repeated taps open only one detail window.
        if(MenuSubRoot.MPopup.IsActive() == true) {
            return;
        }

        // ポップアップオープン
        GameObject icpos   = GameObject.Find("menu_sub_root/scroll_side");
        if (MenuSubRoot.MPopup.CreatePopup(icpos, 3, true, null))
        {
            DiverProfileWindow window = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();

            SaveData.DiverInfo diverInfo			= list[param];
            // Looks up the static diver table by DiverID to build the profile shown in the window.
            DiversData.DiverData dd					= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

            DiverProfile profile					= window.makeDiverProfileWithDiverInfoData(diverInfo, dd);
            window.initWithDiverProfile(profile);

            // For DiverID 1 the name is replaced by the viewed user's name stored in initWindow.
            if (diverInfo.DiverID == 1) {
                window.setDiverName(SaveData.friendPartySetsUserName);       // ユーザー名で上書きするために
            }
            window.hideLock();
            window.hideSound();
            window.callBack = callBackProfile;

            // 未所持を省く
            List<int> skipList = new System.Collections.Generic.List<int>();
            for (int i = 0; i < list.Count; ++i)
            {
                if (0 < list[i].DiverID) {
                    skipList.Add(i);
                }
            }
            DiverProfileScroller scroller = icpos.GetComponent<DiverProfileScroller>();
            scroller.CreateList(skipList, null);
            scroller.SetCallback(callBackProfile, 0);
            scroller.SetFriendPartyID(param, MenuSubRoot.MPopup);
            
            // Copies the selected list into SaveData.friendPartySets. initPartyWithSaveData also
            // reads this shared list.
            SaveData.friendPartySets = new List<SaveData.DiverInfo>(list);
        }
    }
	
	/// <summary>
	/// Used as the close callback for both the profile window and its scroller.
	/// </summary>
	void callBackProfile (int idx, int param) {
		Menu.MenuSubRoot.ClosePopup();
	}

	void callBackCloseBtn (int idx, int param) {

		if (isShow) {
			isShow = false;
			StartCoroutine("closePopup");
		}
	}
	
	/// <summary>
	/// Opens a two-button confirm popup and finds it by its clone name. "No" passes param 0 and
	/// "Yes" passes 1 to callBackInviteFriend, and only "No" is given back-key handling.
	/// </summary>
	void callBackAddFriend (int idx, int param) {
		
		Menu.MenuSubRoot.OpenPopup(5, null, false);
		GameObject popup								= GameObject.Find ("common_popup_2btn(Clone)");

		ButtonObject bo									= popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (bo != null)
		{
			bo.callBackParam							= 0;
			bo.callBack									= callBackInviteFriend;

			bo.enableBack ();
		}

		bo												= popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (bo != null)
		{
			bo.callBackParam							= 1;
			bo.callBack									= callBackInviteFriend;
		}

		MenuUtil.LabelText (popup, "pos/title_txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_title"), false);
		MenuUtil.LabelText (popup, "pos/txt",			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_txt"), false);
	}

	/// <summary>
	/// Param 0 cancels with the NG sound. Param 1 closes the popup and sends the friend request.
	/// </summary>
	void callBackInviteFriend (int idx, int param) {
		if (param == 0) {

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			Menu.MenuSubRoot.ClosePopup();

		} else if (param == 1) {

			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

			StartCoroutine("requestFriend");
		}
	}

	IEnumerator requestFriend () {

		// The request is sent only if the client is idle. The loop then waits for whatever request
		// is running.
		if (!ServerClient.Instance.IsBusy ()) {
			ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST, userID);
		}
		while (ServerClient.Instance.IsBusy ()) {
			yield return null;
		}

		yield return new WaitForSeconds(1);

		// On a connection error the code 0 is used, which falls to the default message. Otherwise
		// the server's RESULT picks the message.
		setPopup(ServerClient.Instance.IsError() ? 0 : SCAPI_FriendRequest.Data.RESULT);

		yield return null;
	}

	void callBackUserInfo (int idx, int param) {
		// Closes this popup first and opens the player info popup after a delay.
		StartCoroutine(openUserInfo());
	}
	
	IEnumerator openUserInfo () {
        // closePopup is started without waiting. The 0.4 s pause lets its 0.1 s shrink tweens
        // finish before the next popup opens.
        StartCoroutine(closePopup());
        yield return new WaitForSeconds(0.4f);
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        Menu.Instance.OpenPlayerInfoPopup();

		yield return null;
	}

	/// <summary>
	/// Opens the small one-button popup, finds it by clone name and sets its texts from the result
	/// code. Codes are grouped in pairs that share one message, and any unlisted code, including 0,
	/// uses the generic error text.
	/// </summary>
	void setPopup (int i) {

		Menu.MenuSubRoot.OpenPopup(9, null, false);
		GameObject popup								= GameObject.Find ("common_popup_1btn_small(Clone)").gameObject;

		ButtonObject b									= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (b != null)
		{
			b.callBackParam								= 0;
			b.callBack									= callBackResultPopup;
			b.enableBack ();
		}

		switch (i)
		{
		case 1		: {	// リクエスト
				MenuUtil.LabelText (popup, "pos/title_txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_title"), false);
				MenuUtil.LabelText (popup, "pos/txt",			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_apply_txt"), false);
				break;
			}
		case -3002	:
		case -3001	: {	// 該当者なし
				MenuUtil.LabelText (popup, "pos/title_txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_title"), false);
				MenuUtil.LabelText (popup, "pos/txt",			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_invalid_id"), false);
				break;
			}
		case -3005	:
		case -3017	: {	// すでに申請
				MenuUtil.LabelText (popup, "pos/title_txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"), false);
				MenuUtil.LabelText (popup, "pos/txt",			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_regist_txt"), false);
				break;
			}
		case -3006	:
		case -3018	: {	// マックス
				MenuUtil.LabelText (popup, "pos/title_txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_title"), false);
				MenuUtil.LabelText (popup, "pos/txt",			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_text"), false);
				break;
			}
		default		: {	// 上記以外：汎用
				MenuUtil.LabelText (popup, "pos/title_txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_default_title"), false);
				MenuUtil.LabelText (popup, "pos/txt",			SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_default"), false);
				break;
			}
		}
	}

	void callBackResultPopup (int idx, int param) {

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        Menu.MenuSubRoot.ClosePopup();
	}

    public void showFriendButton () {
        btnFriend.SetActive(true);
    }

	/// <summary>
	/// Collapses every slot and header item, stops the effect loop, plays the close sound and then
	/// calls closeCallback. Slots remain in their lists for the next init.
	/// </summary>
	IEnumerator closePopup () {

		foreach (GameObject obj in list_grade) {
			TweenScale.Begin(obj,0.1f,new Vector3(1.0f,0.0f,1.0f));
		}

		for (int i = 0; i < 6; i++) {

			if (0 < list_master.Count && i < list_master.Count) {
				GameObject masterObject									= list_master[i];

				MenuUtil.Active(masterObject, "effect", false);
				TweenScale.Begin(masterObject, 0.1f, new Vector3(1.0f,0.0f,1.0f));
			}
		}
        // effectStart also ends once "switch" is cleared below. Stopping it here also skips its
        // pending 0.2 s step.
        StopCoroutine("effectStart");

		foreach (GameObject obj in list_diver) {
            // Delay is forced to 0 because the reveal tweens set per-slot delays that would
            // otherwise postpone the shrink.
            TweenScale.Begin(obj,0.1f,new Vector3(1.0f,0.0f,1.0f)).delay = 0; // 演出待ち時間防止にdelay0を入れておく
        }
		foreach (GameObject obj in list_party) {
			TweenScale.Begin(obj,0.1f,new Vector3(1.0f,0.0f,1.0f)).delay = 0; // 演出待ち時間防止にdelay0を入れておく
        }
        foreach (GameObject obj in list_elementLeader) {
            TweenScale.Begin(obj,0.1f,new Vector3(1.0f,0.0f,1.0f)).delay = 0; // 演出待ち時間防止にdelay0を入れておく
        }

        // Header items are reset at once rather than tweened, then deactivated. The grade sprite
        // is scaled to zero on all axes, and the others only on y.
        gradeUISprite.gameObject.transform.localScale		    = Vector3.zero;
		userRankUILabel.gameObject.transform.localScale			= new Vector3(1.0f,0.0f,1.0f);
		userNameUILabel.gameObject.transform.localScale			= new Vector3(1.0f,0.0f,1.0f);
		userCrownGameObject.transform.localScale				= new Vector3(1.0f,0.0f,1.0f);
		goddessGameObject.transform.localScale					= new Vector3(1.0f,0.0f,1.0f);

		gradeUISprite.gameObject.SetActive(false);
		userRankUILabel.gameObject.SetActive(false);
		userNameUILabel.gameObject.SetActive(false);
		userCrownGameObject.SetActive(false);
		goddessGameObject.SetActive(false);
        
		MenuUtil.SetBool(gameObject, null, "switch", false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

        if(closeCallback != null) {
            closeCallback();
        }

		// Undoes the enableBack made in initUserInfoAll.
		btn_close.disableBack();

		yield return null;
	}


	
	
	// Util
	private SaveData.DiverInfo makeDiverInfo(SCAPI_PartyListSearch.diver_info i) {
        return new SaveData.DiverInfo() {
            DiverID = i.diver_id,
            Level = i.diver_level,
            Exp = i.diver_exp,
            SkillLevel = i.diver_skill_level,
            hp = i.diver_life,
            atk = i.diver_attack,
            heal = i.diver_heal,
            overlap_count = i.diver_overlap_reinforce_count,
            diver_life_promote = i.diver_life_promote,
            diver_attack_promote = i.diver_attack_promote,
            diver_heal_promote = i.diver_heal_promote,
            diver_max_level = i.diver_max_level,
            diver_max_level_over = i.diver_max_level_over,
            diver_max_level_over_limit = i.diver_max_level_over_limit
        };
	}
    [Obsolete("APIで使用するDiverInfoを統一後、この関数を削除する")]
    private SaveData.DiverInfo makeDiverInfoFromElementLeaderDiverInfo(SCAPI_ElementLeaderSearch.DiverInfo diverInfo) {
        return new SaveData.DiverInfo() {
            DiverID = diverInfo.diver_id,
            Level = diverInfo.diver_level,
            Exp = diverInfo.diver_exp,
            SkillLevel = diverInfo.diver_skill_level,
            hp = diverInfo.diver_life,
            atk = diverInfo.diver_attack,
            heal = diverInfo.diver_heal,
            overlap_count = diverInfo.diver_overlap_reinforce_count,
            diver_life_promote = diverInfo.diver_life_promote,
            diver_attack_promote = diverInfo.diver_attack_promote,
            diver_heal_promote = diverInfo.diver_heal_promote,
            diver_max_level = diverInfo.diver_max_level,
            diver_max_level_over = diverInfo.diver_max_level_over,
            diver_max_level_over_limit = diverInfo.diver_max_level_over_limit
        };
	}

	private void showUserInfoButton () {
        btnFriend.SetActive(false);
        btnUserInfo.SetActive(true);
	}

    /// <summary>
    /// While "switch" is true, picks a random title slot every 0.2 s. Range(0, Count) with ints
    /// never returns Count. It replays that slot's particles if its effect object is active and not
    /// already playing.
    /// </summary>
    IEnumerator effectStart () {
		while(MenuUtil.GetBool(gameObject, null, "switch")) {
            if (0 < list_master.Count) {
                int index = UnityEngine.Random.Range(0,list_master.Count);
                GameObject masterObject = list_master[index];
                GameObject effectObject = masterObject.transform.FindChild("effect").gameObject;
                if (effectObject.activeSelf) {
                    ParticleSystem ps = effectObject.GetComponent<ParticleSystem>();
                    if (!ps.isPlaying) {
                        ps.Play();
                    }
                }
            }
			yield return new WaitForSeconds(0.2f);
		}
	}

    /// <summary>
    /// Stored until closePopup runs and invoked once per close. A later call replaces the earlier
    /// callback.
    /// </summary>
    public void SetCloseCallback( System.Action Callback ) {
        closeCallback = Callback;
    }

    public void Close() {
      // Same as tapping the close button, so it does nothing until loading has finished and isShow
      // is true.
      callBackCloseBtn( 0, 0 );
    }

}
