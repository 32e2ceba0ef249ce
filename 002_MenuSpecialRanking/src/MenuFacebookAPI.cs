/*
 * Runs Facebook login, logout, invitable-friend lookup, app invites, friend-list lookup and
 * own-profile fetch as a queued state machine driven from Update, one operation at a time. Callers
 * enqueue an FB_SEQ value through Request, and Update dequeues it into Seq, then advances SubSeq
 * each frame or from SDK and server callbacks until Seq returns to NONE. Each operation leaves its
 * outcome in ResultTable (0 none or cancelled, 1 success, -1 failure), an ERROR_ID in ErrorTable
 * and a server timestamp in LastAccessTable, all keyed by the FB_SEQ int. The friend-list flow
 * maps Facebook friends to game user IDs in fbGamePlayUserDataMap, which the invite-list flow then
 * uses to leave out friends who already play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using LitJson;
using facebook;

// ============================================================================ //
// public method list                                                           //
// ============================================================================ //
//  - public bool IsFacebookFriendUserID (int UserID)                           //
// ============================================================================ //

public class MenuFacebookAPI : SingletonMonoBehaviour<MenuFacebookAPI>
{
    /// <summary>
    /// One queued operation: the FB_SEQ value as int plus an optional string argument, used as the
    /// invitee id for INVITE_REQUEST.
    /// </summary>
    private class RequestParam
    {
		public int seq;
		public string param;		
	}
	
	/// <summary>
	/// Stored per sequence in ErrorTable and read back by GetErrorMessage to choose the message
	/// text.
	/// </summary>
	public enum ERROR_ID
	{
		NONE = 0,
		NETWORK_ERROR = 1,
		LOGIN_INVALID_PFUID_ERROR = 2,
		LOGIN_INVALID_APPID_ERROR = 3,
		LOGIN_TIMEOUT = 4,
	} ;
	
	/// <summary>
	/// Values from NONE up to END form the keys 0 to 6 that Initialize creates in ResultTable and
	/// ErrorTable; the last three members are aliases that share the value of an earlier member.
	/// </summary>
	public enum FB_SEQ
	{
		NONE = 0,
		LOGIN = 1,
		LOGOUT = 2,
		INVITE_LIST = 3,
		INVITE_REQUEST = 4,
		FRIEND_LIST = 5,
		GET_MY_PROFILE = 6,
		END = 7,
		URL_AUTH = LOGIN,
		CAHNGE_ICON_IMAGE = FRIEND_LIST,
		GET_PROFILE = GET_MY_PROFILE,
	};

	// ERROR_ID values as the login screens name them.
	public enum FB_ERROR_ID
	{
		NETWORK_ERROR = (int)ERROR_ID.NETWORK_ERROR,
		LOGIN_FAIL = (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR,
		CANCEL = (int)ERROR_ID.LOGIN_TIMEOUT,
	};

	// FB_SEQ values passed as int to Request / IsError.
	public static class Status
	{
		/// <summary>
		/// Each constant takes the int of the FB_SEQ member named on its right: FRIEND_LIST is 3
		/// (INVITE_LIST), INVITE_FRIEND is 4 and GET_FRIEND_LIST2 is 5 (the FB_SEQ FRIEND_LIST).
		/// </summary>
		public const int LOGIN = (int)FB_SEQ.LOGIN, FRIEND_LIST = (int)FB_SEQ.INVITE_LIST, INVITE_FRIEND = (int)FB_SEQ.INVITE_REQUEST, GET_FRIEND_LIST2 = (int)FB_SEQ.FRIEND_LIST;
	}

	/// <summary>
	/// 1 while an operation runs or waits in the queue, 0 once Update finds Seq at NONE with an
	/// empty queue; IsBusy reads it.
	/// </summary>
	private int status;
	/// <summary>
	/// Requests that arrive while status is 1; Update takes them from the front, so they run in
	/// arrival order.
	/// </summary>
	private List<RequestParam> requestList = new List<RequestParam>();
	/// <summary>
	/// Per-sequence outcome: 0 for not yet done or neutral, 1 for success, -1 for failure.
	/// </summary>
	private Dictionary<int,int> ResultTable = new Dictionary<int,int>(){};
	private Dictionary<int,int> ErrorTable = new Dictionary<int,int>(){};
	/// <summary>
	/// Server time of the last finished attempt per sequence; a key is absent until an attempt
	/// records one.
	/// </summary>
	private Dictionary<int,long> LastAccessTable = new Dictionary<int,long>(){};
	
	private FBFriendApiResult invitableFriendList = null;
	private FBFriendApiResult preferFriendList = null;
	
	/// <summary>
	/// Current operation as an FB_SEQ int; NONE means idle and lets Update take the next queued
	/// request.
	/// </summary>
	private int Seq = 0;
	/// <summary>
	/// Step inside the current operation; it is reset to 0 at each dequeue and advanced both by
	/// Update handlers and by asynchronous callbacks.
	/// </summary>
	private int SubSeq = 0;
	/// <summary>
	/// Argument of the running request, taken from RequestParam.param when the request starts.
	/// </summary>
	private string paramString = null;
	
	/// <summary>
	/// Keyed by game user ID; filled by the friend-list flow and checked by IsGameFriendFBID,
	/// SearchFacebookFriendUserID and IsFacebookFriendUserID.
	/// </summary>
	[SerializeField,HideInInspector]
	public Dictionary<int, FBFriendInfo> fbGamePlayUserDataMap = new Dictionary<int, FBFriendInfo>();

	[SerializeField,HideInInspector]
	public string errorString;
	[SerializeField,HideInInspector]
	public string FACEBOOK_ID;
	[SerializeField,HideInInspector]
	public FBUserData myFBProfile;
	/// <summary>
	/// Set once a profile response has been parsed into myFBProfile, and cleared by Initialize and
	/// by a successful logout.
	/// </summary>
	bool bGetFBProfile = false;

	/// <summary>
	/// Links one game user ID to its Facebook friend entry and, after the server friend search, to
	/// the game's own friend record.
	/// </summary>
	public class FBFriendInfo
	{
		public int UserID;
		public FBUserData fbUserData;
		public SaveData.FriendInfo gameUserData;
	}

	/// <summary>
	/// Invitable friends minus those already in fbGamePlayUserDataMap, rebuilt by each invite-list
	/// callback.
	/// </summary>
	private List<FBUserData> inviteLists = new List<FBUserData>();
	
	/// <summary>
	/// Set by either lookup callback in the friend-list flow when it fails; step 3 of
	/// UpdateFriendList reads it.
	/// </summary>
	private bool b_callback_error = false;
	/// <summary>
	/// Keeps getUserIdsFromFacebookUsers from starting a second lookup; callbackPreferList clears
	/// it before each call.
	/// </summary>
	private bool isWaitCallBack = false;
	/// <summary>
	/// Set only when the app resumes during login step 1; a nonzero value arms the login timeout.
	/// </summary>
	private long startWaitTime = 0;

	/// <summary>
	/// Any copy other than the registered singleton destroys itself, so only one instance survives
	/// scene loads and runs Initialize.
	/// </summary>
	void Awake()
	{
		if(this != SingletonMonoBehaviour<MenuFacebookAPI>.Instance){
			Destroy(gameObject);
			return;
		}else{
			DontDestroyOnLoad(gameObject);
			//init
			Initialize();
		}
	}
	
	void Start()
	{
		startWaitTime = 0;
	}
	
	/// <summary>
	/// On resume during login step 1, while the SDK login callback is still pending, this records
	/// the resume time so UpdateLogin can time out if the callback never comes.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
		switch(pauseStatus){
		case false:
			if(Seq == (int)FB_SEQ.LOGIN && SubSeq == 1){
				startWaitTime =  ServerClient.Instance.ServerTime;
			}
			break;
		}
	}

	/// <summary>
	/// Runs one step of the current operation per frame. When Seq is NONE, a queued request starts
	/// on this frame but its handler runs on the next one.
	/// </summary>
	void Update ()
	{
		switch(Seq){
		case (int)FB_SEQ.NONE:
			if(requestList.Count > 0){
				RequestParam _data = requestList[0];
				Seq = _data.seq;
				paramString = _data.param;
				SubSeq = 0;
				requestList.Remove(_data);
				status = 1;
			}else{
				status = 0;
			}
			break;
		case (int)FB_SEQ.LOGIN:
			UpdateLogin();
			break;
		case (int)FB_SEQ.LOGOUT:
			UpdateLogout();
			break;
		case (int)FB_SEQ.INVITE_LIST:
			UpdateInviteList();
			break;
		case (int)FB_SEQ.INVITE_REQUEST:
			UpdateInviteRequest();
			break;
		case (int)FB_SEQ.FRIEND_LIST:
			UpdateFriendList();
			break;
		case (int)FB_SEQ.GET_MY_PROFILE:
			UpdateGetMyProfile();
			break;
		}
	}
	
	/// <summary>
	/// Recreates the keys 0 to 6 in ResultTable and ErrorTable with 0, so IsError, Result and
	/// GetErrorID can index any FB_SEQ value up to GET_MY_PROFILE without a missing-key exception.
	/// </summary>
	private void Initialize ()
	{
		requestList.Clear();
		ResultTable.Clear();
		LastAccessTable.Clear();
		
		fbGamePlayUserDataMap.Clear();
		
		bGetFBProfile = false;
		
		Seq = (int)FB_SEQ.NONE;
		SubSeq = 0;
		
		ResultTable.Clear();
		for(int i = (int)FB_SEQ.NONE;i < (int)FB_SEQ.END; ++i){
			ResultTable.Add(i, 0);
		}
		ErrorTable.Clear();
		for(int i = (int)FB_SEQ.NONE;i < (int)FB_SEQ.END; ++i){
			ErrorTable.Add(i, 0);
		}
	}
	
	public bool IsLogin()
	{
		return FB.IsLoggedIn;
	}
	
	/// <summary>
	/// True from the moment a request starts until the frame after the last queued operation ends.
	/// </summary>
	public bool IsBusy()
	{
		return (status == 1) ? true : false;
	}
	
	/// <summary>
	/// Only -1 counts as an error; 0, whether pending or cancelled, reads as no error.
	/// </summary>
	public bool IsError(int seq)
	{
		return (ResultTable[seq] == -1) ? true : false;
	}
	
	/// <summary>
	/// PFUID and APPID errors format their message with the game user ID or FACEBOOK_ID; every
	/// other value, including NONE, falls back to the network-error message.
	/// </summary>
	public string GetErrorMessage(int seq)
	{
		switch(ErrorTable[seq]){
		case (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR:
			return string.Format(MessageData.Instance.Get("menu", "fb_error_invalid_pfuid"), SaveData.Data.USER_ID);
		case (int)ERROR_ID.LOGIN_INVALID_APPID_ERROR:
			return string.Format(MessageData.Instance.Get("menu", "fb_error_invalid_appid"), FACEBOOK_ID);
		case (int)ERROR_ID.LOGIN_TIMEOUT:
			return MessageData.Instance.Get("menu", "fb_error_login_timeout");
		default:
			return MessageData.Instance.Get("menu", "fb_error_net");
		}
	}

	public int GetErrorID(int seq)
	{
		return ErrorTable[seq];
	}
	
	public int Result(int seq)
	{
		return ResultTable[seq];
	}
	
	/// <summary>
	/// Returns 0 for a sequence that has never recorded a finished attempt.
	/// </summary>
	public long RequestedTime(int seq)
	{
		if(LastAccessTable.ContainsKey(seq)){
			return LastAccessTable[seq];
		}
		return 0;
	}
	
	/// <summary>
	/// Moves the login to step 1 and opens the SDK login; returns false when already logged in,
	/// which UpdateLogin treats as a finished login with result 0.
	/// </summary>
	private bool Login()
	{
		if(FB.IsLoggedIn == false){
			Seq = (int)FB_SEQ.LOGIN;
			SubSeq++;
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			FB.Login("publish_actions, user_friends",callbackLogin);
			
			// Facebookのbugの対応。 バックグラウンドから戻ってもコールバックがないときはエラー
			errorString = null;
			// Clearing the timestamp means the timeout only starts after a later resume sets it
			// again.
			startWaitTime = 0;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Second login step: on success it stores the Facebook user ID, moves to step 2 and fetches
	/// the profile, whose callback moves to step 3.
	/// </summary>
	private void callbackLogin(FBResult result)
	{
		// Ignores any callback that arrives once the login is no longer in step 1, for example
		// after the timeout has moved it to step 8 or another operation has started.
		if(Seq != (int)FB_SEQ.LOGIN || SubSeq != 1){
			return;
		}
		
		if(result.Error != null){
			errorString = result.Error;
			ResultTable[Seq] = -1;
			Seq = (int)FB_SEQ.NONE;
			return;
		}

		// No error but still not logged in ends the login with its result left at 0, which reads
		// as no error.
		if(!FB.IsLoggedIn) {
			Seq = (int)FB_SEQ.NONE;
			return;
		}
		
		FACEBOOK_ID = FB.UserId;
		SubSeq++;
		FB.API("me?fields=id,name,picture", HttpMethod.GET, callbackGetProfileLogin); // FB.APIでのコード変更のせいかプロフィール写真が出力されなくなったので追加
	}

	/// <summary>
	/// A failure here marks the login -1 and returns to idle; on success it moves to step 3, where
	/// UpdateLogin starts the platform authentication.
	/// </summary>
	private void callbackGetProfileLogin(FBResult result)
	{
		if (result.Error != null) {
			ResultTable[Seq] = -1;
			Seq = (int)FB_SEQ.NONE;
			return;
		}

		myFBProfile = JsonMapper.ToObject<FBUserData>(result.Text);
		bGetFBProfile = true;

		SubSeq++;
	}

	/// <summary>
	/// Login steps: 0 starts the SDK login, 1 and 2 wait for SDK callbacks, 3 and 4 run platform
	/// authentication, 5 and 6 run the game server login, and 8 handles every failure by logging
	/// out of the SDK and marking -1.
	/// </summary>
	private void UpdateLogin()
	{

		switch(SubSeq){
		case 0:
			if(Login() == false){
				ResultTable[Seq] = 0;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			if(startWaitTime > 0){
				long nowTime = ServerClient.Instance.ServerTime;
				long wait =  nowTime - startWaitTime;
				// The wait counts in ServerClient.ServerTime units from the resume; once it passes
				// 8000, for example a resume at 100000 checked at 108001, the login fails with
				// LOGIN_TIMEOUT.
				if(wait > 8 * 1000){
					startWaitTime = 0;
					ErrorTable[Seq] = (int)ERROR_ID.LOGIN_TIMEOUT;
					SubSeq = 8;
				}
			}
			break;
		case 2:
			break;
		case 3:
			// Moving to step 4 before the call keeps the next frames from starting authentication
			// again; the success callback then moves to 5 and the error callback jumps to 8.
			SubSeq++;
			Gallerex.GALLANO.Auth.Authenticate(Gallerex.GALLANO.PlatformID.Facebook, FB.AccessToken,
				result => {
					SubSeq++;
				},
				errorCode => {
					// Both the PFUID and the data-invalid codes map to LOGIN_INVALID_PFUID_ERROR;
					// codes not listed here become NETWORK_ERROR.
					if (errorCode == Gallerex.GALLANO.ErrorCode.AUTH_INVALID_PFUID_ERROR) {
						ErrorTable[Seq] = (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR;
					} else if (errorCode == Gallerex.GALLANO.ErrorCode.AUTH_INVALID_APPUID_ERROR) {
						ErrorTable[Seq] = (int)ERROR_ID.LOGIN_INVALID_APPID_ERROR;
					} else if (errorCode == Gallerex.GALLANO.ErrorCode.AUTH_DATA_INVALID_ERROR) {
						ErrorTable[Seq] = (int)ERROR_ID.LOGIN_INVALID_PFUID_ERROR;
					} else {
						ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
					}
					errorString = Gallerex.GALLANO.ErrorCode.GetErrorMessage(errorCode);
					SubSeq = 8;
				}
			);
			break;
		case 4:
			break;
		case 5:
			// Passes the SDK user ID to the server client before requesting the server-side
			// Facebook login.
			ServerClient.Instance.FACEBOOK_ID = FB.UserId;
			ServerClient.Instance.Request(ServerClient.SEQ.FACEBOOK_LOGIN);
			SubSeq++;

			break;
		case 6:
			if(ServerClient.Instance.IsBusy() == false){
				if(ServerClient.Instance.IsError()){
					SubSeq = 8;
					break;
				}
				// If the server answers without error but RESULT is not 1, the login also goes to
				// step 8.
				if(SCAPI_FacebookLogin.Data != null && SCAPI_FacebookLogin.Data.RESULT == 1){
					ResultTable[Seq] = 1;
					//ログイン成功したら認証情報をデバイスに保存しておく
					LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
					Seq = (int)FB_SEQ.NONE;
				}else{
					SubSeq = 8;
				}
			}			
			break;
		case 7:
			break;
		case 8:
			// Shared failure step: the SDK session is closed so that a failed login does not leave
			// the app logged in to Facebook alone.
			FB.Logout();
			ResultTable[Seq] = -1;
			LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
			Seq = (int)FB_SEQ.NONE;
			break;
		}
	}
	
	/// <summary>
	/// Starts the logout by closing the SDK session and moving to step 1; when not logged in it
	/// returns false and UpdateLogout ends with result 0.
	/// </summary>
	private bool Logout()
	{
		if(FB.IsLoggedIn){
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;
			FB.Logout();
			return true;
		}
		return false;
	}

	private void UpdateLogout()
	{
		switch(SubSeq){
		case 0:
			if(Logout() == false){
				ResultTable[Seq] = 0;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		// After the SDK logout the server is told of the logout; step 2 polls it until the server
		// client is no longer busy.
		case 1:
			ServerClient.Instance.Request(ServerClient.SEQ.FACEBOOK_LOGOUT);
			SubSeq++;
			break;
		case 2:
			if(ServerClient.Instance.IsBusy() == false){
				if(ServerClient.Instance.IsError()){
					ResultTable[Seq] = -1;
					ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
					LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
					Seq = (int)FB_SEQ.NONE;
					break;
				}
				// A server error ends the logout as failed. Without RESULT 1 the logout stays in step 2,
				// even though the SDK session is already closed.
				if(SCAPI_FacebookLogout.Data != null && SCAPI_FacebookLogout.Data.RESULT == 1){
					myFBProfile = null;
					bGetFBProfile = false;
					ResultTable[Seq] = 1;
					LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
					Seq = (int)FB_SEQ.NONE;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Clears the last invite results, moves to step 1 and asks the Graph API for invitable
	/// friends; the callback ends the operation.
	/// </summary>
	private bool RequestInviteList()
	{
		if(FB.IsLoggedIn){
			invitableFriendList = null;
			inviteLists.Clear();
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;
			FB.API("/me/invitable_friends", HttpMethod.GET, callbackInviteList, null);
			return true;
		}
		return false;
	}

	// コールバック
	private void callbackInviteList(FBResult result)
	{
		// A failure still records the access time below and returns to idle.
		if(result.Error != null){
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
		}else{
			ResultTable[Seq] = 1;
			
			invitableFriendList = JsonMapper.ToObject<FBFriendApiResult>(result.Text);
			
			// Leaves out friends whose Facebook ID already sits in fbGamePlayUserDataMap, so this
			// filter only works after a friend-list request has filled that map.
			foreach(FBUserData _data in invitableFriendList.data)
			{
				if(IsGameFriendFBID(_data.id) == false)
				{
					inviteLists.Add(_data);
				}
			}
			
		}
		LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
		Seq = (int)FB_SEQ.NONE;
	}
	
	/// <summary>
	/// Linear scan over the game-friend map that compares Facebook IDs and skips entries that have
	/// no fbUserData.
	/// </summary>
	private bool IsGameFriendFBID(string facebookID)
	{
		if(fbGamePlayUserDataMap.Count > 0){
			
			foreach(FBFriendInfo dataMap in fbGamePlayUserDataMap.Values)
			{
				if(dataMap.fbUserData != null){
					if(facebookID == dataMap.fbUserData.id){
						return true;
					}
				}
				
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Step 1 only waits; callbackInviteList is what returns Seq to NONE.
	/// </summary>
	private	void UpdateInviteList()
	{
		switch(SubSeq){
		case 0:
			if(RequestInviteList() == false){
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		}
	}
	
	/// <summary>
	/// Returns the full parsed list, including friends that were left out of inviteLists, or null
	/// when logged out or before a successful invite-list request.
	/// </summary>
	public List<FBUserData> GetInviteList()
	{
		if(FB.IsLoggedIn && invitableFriendList != null){
			return invitableFriendList.data;
		}
		return null;
	}
	
	/// <summary>
	/// Gives a new list, so callers can change it without changing invitableFriendList.data.
	/// </summary>
	public List<FBUserData> CopyInviteList()
	{
		if(FB.IsLoggedIn && invitableFriendList != null){
			return new List<FBUserData>(invitableFriendList.data);
		}
		return null;
	}

	//招待リクエスト実行
	private bool CallInviteFriend(string _id)
	{
		// The invite is sent to the single Facebook ID passed as paramString.
		string[] _idStr = {_id};

		// friend_selector
		string reqTitle = "友人を招待";
		string reqMessage = "ご招待します！";
		if(CallAppRequestAsFriendSelector(reqTitle, reqMessage, callbackInvite, _idStr))
		{
			ResultTable[Seq] = 0;
			SubSeq++;
			return true;
		}

		return false;
	}

	// 招待リクエスト後の処理
	private void callbackInvite(FBResult result)
	{
		// Outcomes: an SDK error is -1, a response text containing "cancelled" is 0, and anything
		// else is 1.
		if(result.Error != null)
		{
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
		}
		else if (result.Text.Contains("cancelled"))
		{
			ResultTable[Seq] = 0;
		}
		else
		{
			ResultTable[Seq] = 1;
		}
		LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
		Seq = (int)FB_SEQ.NONE;
	}

	/// <summary>
	/// A request the dialog helper rejects is recorded as NETWORK_ERROR; step 1 waits for
	/// callbackInvite.
	/// </summary>
	private void UpdateInviteRequest()
	{
		switch(SubSeq){
		case 0:
			if(CallInviteFriend(paramString) == false){
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		}
	}
	

	//FB上の「友達」一覧を取得
	private bool RequestFriendList()
	{
		//友達情報をクリア
		if(FB.IsLoggedIn){
			// Clearing invitableFriendList and the game-friend map means GetInviteList returns
			// null and the invite filter finds no game friends until new data arrives.
			invitableFriendList = null;
			fbGamePlayUserDataMap.Clear();
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;
			
			errorString = null;
			FB.API("/me/friends?redirect=true&fields=id,name,picture", HttpMethod.GET, callbackPreferList, null); // FB.APIでのコード変更のせいかプロフィール写真が出力されなくなったので追加
			return true;
		}
		return false;
	}
	
	// コールバック
	private void callbackPreferList(FBResult result)
	{
		// errorがnullではないとき
		if(result.Error != null){
			// This failure path returns to idle without recording an access time.
			errorString = result.Error;
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
			Seq = (int)FB_SEQ.NONE;
			return;
		}
		
		// 解析してデータに入れる
		preferFriendList = JsonMapper.ToObject<FBFriendApiResult>(result.Text);
		// Game friends are rebuilt from scratch from each response.
		fbGamePlayUserDataMap.Clear();
		
		// FacebookIDからゲームUserIDリスト取得
		if(preferFriendList.data.Count <= 0) {
			// With no Facebook friends, the request succeeds at once and no platform lookup runs.
			ResultTable[Seq] = 1;
			Seq = (int)FB_SEQ.NONE;
		} else {
			// Moves to step 2; whichever lookup callback ends the chain moves to step 3, where
			// UpdateFriendList reads the outcome.
			SubSeq++;
			b_callback_error = false;
			isWaitCallBack = false;
			getUserIdsFromFacebookUsers(preferFriendList.data);
		}
	}
	
	/// <summary>
	/// Two-stage lookup: Facebook IDs to platform user IDs, then platform user IDs to app user IDs;
	/// each finished path adds exactly one to SubSeq.
	/// </summary>
	private void getUserIdsFromFacebookUsers(List<FBUserData> fblists)
	{
		
		if (isWaitCallBack){
			return;
		}
		
		isWaitCallBack = true;
		List<string> list = new List<string>();
		
		// Keeps the first entry when a Facebook ID repeats, so each ID maps to one FBUserData.
		Dictionary<string, FBUserData> fbUserDataMatchingMap = new Dictionary<string, FBUserData>();
		foreach(FBUserData _fbd in fblists)
		{
			list.Add(_fbd.id);
			if (!fbUserDataMatchingMap.ContainsKey(_fbd.id)) {
				fbUserDataMatchingMap.Add(_fbd.id, _fbd);
			}
		}
		
		//Facebook ID -> App Platfrom User IDの対応表取得
		Gallerex.GALLANO.Auth.FacebookIdToPlatformUserIds(FB.AppId, list,		
		fbUsersList => {
			// pfuidMap maps each platform user ID to the fbappuid returned with it, keeping the
			// first pair when a pfuid repeats.
			List<string> pfuids = new List<string>();
			Dictionary<string, string> pfuidMap = new Dictionary<string, string>();
			
			foreach(Gallerex.GALLANO.FBUsers fbUsers in fbUsersList) {
				if(pfuidMap.ContainsKey(fbUsers.pfuid)){
					continue;
				}
				pfuidMap.Add(fbUsers.pfuid, fbUsers.fbappuid);
				pfuids.Add(fbUsers.pfuid);
			}
			
			//Facebook ID -> App Platfrom User IDの対応表取得がないと誤判定をする
			if (pfuids.Count > 0) {
				
				//GamePlayユーザID取得。対応なければnull
				Gallerex.GALLANO.Auth.PlatformUidToAppUid(Gallerex.GALLANO.PlatformID.Facebook, pfuids,
					platformUsersList => {
					// Platform users with no app user ID have no game account and are skipped.
					foreach(Gallerex.GALLANO.PlatformUsers platformUsers in platformUsersList) {
						if (platformUsers.appuid == null) {
							continue;
						}
						string _appuid = platformUsers.pfuids[(long)Gallerex.GALLANO.PlatformID.Facebook];
						// The fbappuid from pfuidMap becomes the key into fbUserDataMatchingMap,
						// which holds the IDs from the friends response, so the two lookups must
						// return the same ID form.
						string _fbId = pfuidMap[_appuid];
                        // A user ID that lacks the expected prefix becomes 0 and is dropped by the
                        // next check.
                        int UserId = convertGallerexUserIdPrefix(platformUsers.appuid);
						if(UserId > 0){
							// 消込
							if(fbGamePlayUserDataMap.ContainsKey(UserId) == false){
								FBFriendInfo _info = new FBFriendInfo();
								_info.UserID = UserId;
								_info.fbUserData = fbUserDataMatchingMap[_fbId];
								_info.gameUserData = null;
								fbGamePlayUserDataMap.Add(UserId, _info);
							}
						}
                    }
					b_callback_error = false;
					SubSeq++;
					},
					errorCode => {
						b_callback_error = true;
						errorString = Gallerex.GALLANO.ErrorCode.GetErrorMessage(errorCode);
						SubSeq++;
					}
				);
			} else {
				// No platform IDs came back, so no second lookup runs and step 3 finds an empty
				// map and reports success.
				SubSeq++;
			}
		},
		errorCode => {
			b_callback_error = true;
			errorString = Gallerex.GALLANO.ErrorCode.GetErrorMessage(errorCode);
			SubSeq++;
		} // サーバー　Facebook情報取得エラー
		);

		return;
	}
	
	/// <summary>
	/// Friend-list steps: 0 starts the Graph request, 1 and 2 wait for the callbacks, 3 reads the
	/// lookup outcome and starts the server friend search, and 4 merges the server records into the
	/// map.
	/// </summary>
	private void UpdateFriendList()
	{
		switch(SubSeq){
		case 0:
			if(RequestFriendList() == false){
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
			break;
		case 2:
			break;
			
		case 3:
			// This failure does not record an access time; only step 4 does.
			if(b_callback_error){
				// 取得失敗
				ResultTable[Seq] = -1;
				ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
				Seq = (int)FB_SEQ.NONE;
			}else if(fbGamePlayUserDataMap.Count > 0) {
				
				int n = 0;
				
				// fbからappユーザIDを取得
				List<int> fbUserIdsTmp = new List<int>();
				// Only positive game user IDs are sent to the server friend search.
				foreach(int appuid in fbGamePlayUserDataMap.Keys)
				{
					if(appuid > 0) {
						fbUserIdsTmp.Add(appuid);
					}
					n++;
				}
				ServerClient.Instance.Request(ServerClient.SEQ.FRIEND_SEARCH,fbUserIdsTmp);
				
				SubSeq++;
			} else {
				ResultTable[Seq] = 1;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		
		case 4: // 取れたUserIdから情報を取る処理
			
			if(ServerClient.Instance.IsBusy() == false){
				
				if(ServerClient.Instance.IsError()){
				}
				
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				
				// A server error or missing data ends the request as failed.
				if(ServerClient.Instance.IsError() || SCAPI_FriendSearch.Data == null){
					ResultTable[Seq] = -1;
					ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
					Seq = (int)FB_SEQ.NONE;
					break;
				}
				// RESULT 0 leaves both Seq and SubSeq as they are, so step 4 runs again on the
				// next frame; any RESULT other than 0 or 1 is still recorded as success.
				switch(SCAPI_FriendSearch.Data.RESULT){
				case 0:
					break;
				case 1: // 成功
					//UserIdから一致する情報を入力する
					int n = 0;
					// Each search record that matches a game friend is tagged "fbfriend" and
					// attached to that friend's FBFriendInfo.
					foreach(SaveData.FriendInfo _data in SaveData.friendSearchList)
					{
						if(fbGamePlayUserDataMap.ContainsKey(_data.UserID))
						{
							FBFriendInfo _info = fbGamePlayUserDataMap[_data.UserID];
							_data.Type = "fbfriend";
							_info.gameUserData = _data;
						}
						n++;
					}
					ResultTable[Seq] = 1;
					Seq = (int)FB_SEQ.NONE;
					break;
				default: // エラー
					ResultTable[Seq] = 1;
					Seq = (int)FB_SEQ.NONE;
					break;
				}
			}
			// 終了
			break;
		}
	}
	
	/// <summary>
	/// Returns the raw Facebook friend list from the last successful friends response, or null when
	/// logged out.
	/// </summary>
	public List<FBUserData> GetFriendList()
	{
		if(FB.IsLoggedIn && preferFriendList != null){
			return preferFriendList.data;
		}
		return null;
	}
	
	// Userテーブルを返す
	public Dictionary<int, FBFriendInfo> GetGamePlayUserTable() 
	{
		// Returns the live map and not a copy, so changes made by a caller affect the lookups
		// above.
		if(FB.IsLoggedIn && fbGamePlayUserDataMap != null){
			return fbGamePlayUserDataMap;
		}
		return null;
	}

	/// <summary>
	/// Facebook上の友達一覧から任意に選択して、アプリに対してリクエストを送る場合。
	/// </summary>
	private bool CallAppRequestAsFriendSelector(string title, string message, FacebookDelegate callback, string[] ids)
	{

		//check max
		if(string.IsNullOrEmpty(message) || message.Length > 60){
			// Message must be 1 to 60 characters and title 1 to 16; either check failing returns
			// false without sending anything.
			return false;
		}
		//check max
		if(string.IsNullOrEmpty(title) || title.Length > 16){
			return false;
		}
		// The string concatenation turns a message into a new string of the same text; the
		// dialog's result arrives through the given callback.
		FB.AppRequest(
			message: "" + message,
			to: ids,
			filters: null,
			excludeIds: null,
			maxRecipients: null,
			data: "",  // 招待状に追加するデータ 通常は紹介コードなど
			title: title,
			callback: callback
			);
		return true;
	}

	#region - Me Profile -
	//自分のプロフィール取得
	private bool RequestMyProfile()
	{

		// On success this moves to step 1, and callbackGetProfile both stores the result and
		// returns to idle.
		if(FB.IsLoggedIn){
			ResultTable[Seq] = 0;
			ErrorTable[Seq] = 0;
			SubSeq++;
			FB.API("me?fields=id,name,picture", HttpMethod.GET, callbackGetProfile, null); // FB.APIでのコード変更のせいかプロフィール写真が出力されなくなったので追加
			errorString = null;
			return true;
		}
		return false;
	}
	
	// コールバック
	private void callbackGetProfile(FBResult result)
	{
		// In both outcomes the callback records the access time and ends the operation.
		if(result.Error != null){
			ResultTable[Seq] = -1;
			ErrorTable[Seq] = (int)ERROR_ID.NETWORK_ERROR;
			errorString = result.Error;
		}else{
			myFBProfile = JsonMapper.ToObject<FBUserData>(result.Text);
			ResultTable[Seq] = 1;
			bGetFBProfile = true;
		}
		LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
		Seq = (int)FB_SEQ.NONE;
	}
	
	private void UpdateGetMyProfile()
	{
		switch(SubSeq){
		case 0:
			// The ErrorTable value is left unchanged here, so GetErrorID reports whatever was last
			// stored for this sequence.
			if(RequestMyProfile() == false){
				ResultTable[Seq] = -1;
				LastAccessTable[Seq] = ServerClient.Instance.ServerTime;
				Seq = (int)FB_SEQ.NONE;
			}
			break;
		case 1:
		break;
		}
	}
	
	/// <summary>
	/// Returns an empty string when logged out, not null.
	/// </summary>
	public string GetMyUserID()
	{
		return FB.IsLoggedIn ? FB.UserId : string.Empty;
	}

	public string GetMyName()
	{
		return myFBProfile != null ? myFBProfile.name : string.Empty;
	}
	#endregion
	
	#region - USER ID -
	/// <summary>
	/// Finds nothing when logged out, even if the map still holds entries.
	/// </summary>
	public FBFriendInfo SearchFacebookFriendUserID(int UserID)
	{
		if(IsLogin() && fbGamePlayUserDataMap.ContainsKey(UserID)) {
			return fbGamePlayUserDataMap[UserID];
		}
		return null;
	}
	/// <summary>
	/// Determines whether UserID is FB Friend.
	/// </summary>
	/// <returns>TRUE : Is FBFriend UserID / FALSE</returns>
	/// <param name="UserID">User I.</param>
	public bool IsFacebookFriendUserID(int UserID)
	{
		if(IsLogin()) {
			return fbGamePlayUserDataMap.ContainsKey(UserID);
		}
		return false;
	}
	#endregion
	
	#region - command -
	/// <summary>
	/// Ignored until the Facebook SDK is initialized, so no result is ever recorded for such a
	/// call.
	/// </summary>
	public void Request(int seq)
	{
		if(FB.IsInitialized == false){
			return;
		}

		RequestParam data = new RequestParam();
		data.seq = seq;
		data.param = null;
		request(data);
	}
	
	public void Request(int seq, string param)
	{
		if(FB.IsInitialized == false){
			return;
		}
		
		RequestParam data = new RequestParam();
		data.seq = seq;
		data.param = param;
		request(data);
	}
	
	/// <summary>
	/// When idle the request starts at once without passing through the queue; otherwise it waits
	/// its turn in requestList.
	/// </summary>
	private void request(RequestParam data)
	{
		if(this.status == 1){
			requestList.Add(data);
		}else{
			Seq = data.seq;
			paramString = data.param;
			SubSeq = 0;
			this.status = 1;
		}
	}
	
	/// <summary>
	/// Drops the waiting requests but leaves the running operation untouched.
	/// </summary>
	private void resetRequest()
	{
		requestList.Clear();
	}
	#endregion

	public bool IsGetProfile() { return bGetFBProfile; }
	
	// returns Gallerex User ID from integer string. Returns zero if invalid string (integer string with zero-filled format)
	private int  convertGallerexUserIdPrefix(string gallerexUserId) {
        // The prefix comes from the ServerClient singleton.
        string USER_ID_PREUFIX = SingletonMonoBehaviour<ServerClient>.Instance.GALLEREX_USER_ID_PREFIX;
        // With a prefix of, say, "X", the string "X000123" becomes "000123" and parses to 123.
        // Replace removes every copy of the prefix, and int.Parse throws on a remainder that is
        // not a number.
        if (gallerexUserId.StartsWith(USER_ID_PREUFIX) == true) {
            return int.Parse(gallerexUserId.Replace(USER_ID_PREUFIX, string.Empty));
        } else {
            return 0;
        }
	}

	/// <summary>
	/// Takes the part of the URL after the last '/' up to the first ".jpg" and hashes it with
	/// MD5Hash, for example ".../pic_1.jpg?v=2" gives the hash of "pic_1"; without ".jpg", IndexOf
	/// returns -1 and Substring throws ArgumentOutOfRangeException.
	/// </summary>
	public static string GetFacebookIconFilename(string url)
	{
		string name = null;
		int pos0 = url.LastIndexOf("/");
		string name0 = url.Substring(pos0+1);
		int pos1 = name0.IndexOf(".jpg");
		name = name0.Substring(0, pos1);

		return ServerClient.Instance.MD5Hash(name, 32);
	}
}
