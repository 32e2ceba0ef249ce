/*
 * Runs server calls one at a time. Request appends an entry, and Update's Step opens the head
 * entry's API from APIs, then polls its WWW, or asks Done each frame when the API started no
 * download, until Done succeeds or SDK_TIMEOUT passes. Finish records the success time, puts any
 * follow-up named by the API's Next at the front of the queue and clears currentStringParam; a
 * failure sets the error flag but the queue keeps going. While its API opens and handles the
 * reply, the running entry's parameter sits in the shared currentStringParam. The class also keeps
 * the session file, a server clock offset, the spinner state, and time and string helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// The game's connection to its server: a queue of API requests run one at a time through WWW,
// the session and token, and the server clock.
public class ServerClient : SingletonMonoBehaviour<ServerClient>
{
	public enum SEQ
	{
		/// <summary>
		/// Next returns NONE when there is no follow-up, and Finish queues nothing then.
		/// </summary>
		NONE,
		START,		// no API: session (or the saved one), token, then login
		MAINTENANCE, VERSION_CHECK, CONFIG, FRIEND_INVITE_LOCATION_URL, SESSION, TOKEN, LOGIN,
		USER_TRANSFER, USER_TRANSFER_PASSWORD, GALLEREX_CONNECT_REGISTER, GALLEREX_CONNECT_TRANSFER, GALLEREX_CONNECT_URL,
		GAME_DATA_STAGE, GAME_DATA_STAGE_REWARD, GAME_DATA_DIVER, GAME_DATA_SKILL, GAME_DATA_AUTOSKILL, GAME_DATA_GODDESS,
		GAME_DATA_GODDESS_SKILL, GAME_DATA_DIVER_EXP_TABLE, GAME_DATA_DIVER_EXP_REINFORCE_TABLE,
		GAME_DATA_DIVER_SKILL_RATE_REINFORCE_TABLE, GAME_DATA_GRADE_SEASON, ITEM_LIST, SHOP_ITEM_LIST, LOGIN_BONUS_LIST,
		MQ, BANNER_LIST, USER_PROFILE, PLAYER_INFO, USER_SUMMARY_INFOMATION, USER_NAME, USER_RANK,
		DIVER_LIST, DIVER_HISTORY, DIVER_ADD, DIVER_SELL, DIVER_REINFORCE, DVVER_REINFORCE_PARAMETER, DIVER_PARAMETER_RESET,
		DIVER_EVOLVE, DIVER_EVOLVE_PARAMETER, PARTY_LIST, PARTY_LIST_SEARCH, PARTY_ALL_UPDATE,
		ELEMENT_LEADER_GET, ELEMENT_LEADER_SEARCH, ELEMENT_LEADER_UPDATE, USER_ITEM_LIST, ITEM_USE,
		GODDESS_LIST, GODDESS_PIECE, GODDESS_SET, AP_UPDATE, FACEBOOK_LOGIN, FACEBOOK_LOGOUT,
		STAGE_INFO, STAGE_INFO_FRIEND, STAGE_INFO_RANKING, COOPERATOR_LIST, GAME_START, GAME_START_WEEK, GAME_START_TERM, GAME_START_SUBSTORY, GAME_START_RANKING,
		GAME_RESULT, GAME_RESULT_RANKING, GAME_RESULT_WEEK, GAME_RESULT_TERM, GAME_RESULT_SUBSTORY,
		SHOP_AP, SHOP_DIVER_WAKU, SHOP_CONTINUE, SHOP_SKILL_CHARGE, SHOP_SKILL_CHARGE_ALL, SHOP_ITEM, GACHA_LIST, GACHA,
		SPECIAL_TOP_ENTRANCE, SPECIAL_WEEK_MASTER_GET, SPECIAL_TERM_MASTER_GET, SPECIAL_WEEK_LEVEL_GET,
		EVENT_STAGELEVEL_LIST_TERM, SUBSTORY_MASTER_GET, SUBSTORY_GRADE_LIST, EVENT_LIST, EVENT_REGIST,
		RANKING_LIST, RANKING, SPECIAL_RANKING_LIST, SPECIAL_PAST_RANKING_LIST, SPECIAL_RANKING_DETAIL,
		SPECIAL_RANKING_GROUP_DETAIL, SPECIAL_RANKING_REWARD, SPECIAL_RANKING_HIGHSCORE, SPECIAL_RANKING_SCORE_LOG,
		FRIEND_LIST, FRIEND_REQUEST, FRIEND_ACCEPT, FRIEND_DECLINE, FRIEND_DELETE, FRIEND_BULK_ACCEPT_DECLINE,
		FRIEND_SEARCH, FRIEND_INVITECODE_SEARCH, INVITEMASTAER_LIST, INVITECOUNT_LIST, INVITEREGIST,
		FRIEND_INVITE_URL, FRIEND_INVITE_RESULT_NOTIFICATION,
		PRESENTBOX_LIST, PRESENTBOX_ACQUIRE, PRESENTBOX_ACQUIRE_ALL, PRESENTBOX_ACQUIRE_ITEMALL,
		MISSION_LIST_NORMAL, MISSION_LIST_TERM, MISSION_ACIRE_NORMAL, MISSION_ACIRE_TERM, MISSION_POST,
		EXCHANGE_ITEM_LIST, EXCHANGE_ITEM_PURCHASE, CURRENCY_HISTORY_CHECK, CURRENCY_HISTORY_UPDATE,
		GALLEREX_BANK_INIT, GALLEREX_BANK_CHECK, GALLEREX_BANK_INFO, PRELOAD_PLACEMENT, ANALYTICS,
	}

	public enum RESULT_CODE
	{
		INVALID_PARAM = -9005,
		EXISTING_USER_NAME = -9112,
	}

	/// <summary>
	/// A queued call: which API to run and the path parameter captured when Request was called.
	/// </summary>
	class Entry
	{
		public SEQ seq;
		public string param;
	}

	public const int DEVICE_ID = 2;			// 1: iOS, 2: Android
	public const string LANGUAGE_ID = "ja";
	// An SDK-only API that has not answered by then counts as failed.
	const float SDK_TIMEOUT = 30f;

	private static int _appVersion = 1;
	public static int AppVersion { get { return _appVersion; } }
	public static string BundleVersion = "1.0.0";
	public static string serverEnvironment = "stand-in";

	// The server's address; every host the game uses (invite, maintenance) is this one.
	public string base_url = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:8780";

	public bool ProductionEnvironment = false;
	public bool DebugOption = false;
	public bool FacebookConnectActive = false;
	public bool sdkDebugMode = false;
	public int MPZ_GALLEREX_GAME_ID = 1;
	public string GALLEREX_USER_ID_PREFIX = "eighteen_";
	public Gallerex.GALLANO.ENV_TYPE gallerexEnvType = Gallerex.GALLANO.ENV_TYPE.SAND;
	public RuntimePlatform sdkPlatform = RuntimePlatform.Android;
	public int marketType = 1;

	public bool ConnectActive = true;
	public bool AppConnectError = false;
	public bool FirstConnected = false;
	public bool wwwAccessDummy = false;
	public bool ReleasedVersion = false;

	public string SESSION_ID = string.Empty;
	public string ACCESS_TOKEN = string.Empty;
	public string TRANSFER_CODE = string.Empty;
	public string TRANSFER_PASSWORD = string.Empty;
	public string FACEBOOK_ID = string.Empty;

	/// <summary>
	/// One shared API object per SEQ. START is handled by Step and has no entry; a SEQ without an
	/// entry throws inside Open's try and is treated as a failure.
	/// </summary>
	public Dictionary<SEQ, SCAPI_Base> APIs = CreateAPIs();
	public string currentStringParam = string.Empty;
	public Dictionary<string, string> currentDictionaryParam = new Dictionary<string, string>();
	public List<DownloadPatchFile> DownloadPatchFiles = new List<DownloadPatchFile>();
	public List<DownloadPatchFile> BackGroundDownloadPatchFiles = new List<DownloadPatchFile>();
	/// <summary>
	/// Set through SCAPI_Base.ResultCode.
	/// </summary>
	public int ErrorCode { get; internal set; }

	/// <summary>
	/// First in, first out, except that follow-ups and session steps are inserted at the front.
	/// </summary>
	List<Entry> queue = new List<Entry>();
	/// <summary>
	/// The entry whose API is open; while it is non-null, no other entry is opened.
	/// </summary>
	Entry current;
	WWW www;
	/// <summary>
	/// Realtime when current was opened; the SDK timeout is measured from here.
	/// </summary>
	float openedAt;
	/// <summary>
	/// Stays set across the rest of a batch; only Request on an idle queue and Init clear it.
	/// </summary>
	bool error;
	/// <summary>
	/// Server time of each SEQ's last success, read through RequestedTime.
	/// </summary>
	Dictionary<SEQ, long> requestedTimes = new Dictionary<SEQ, long>();

	/// <summary>
	/// serverTime is the last CURRENT_TIME passed in, and serverTimeAt is the realtime at which it
	/// arrived.
	/// </summary>
	long serverTime;
	float serverTimeAt;

	bool popupShown;
	bool popupAutoHide;
	bool popupEnabled = true;

	/// <summary>
	/// Called by a field initializer, so each ServerClient gets its own API objects.
	/// </summary>
	static Dictionary<SEQ, SCAPI_Base> CreateAPIs()
	{
		return new Dictionary<SEQ, SCAPI_Base> {
			{ SEQ.MAINTENANCE, new SCAPI_Maintenance() },
			{ SEQ.VERSION_CHECK, new SCAPI_VersionCheck() },
			{ SEQ.CONFIG, new SCAPI_Config() },
			{ SEQ.FRIEND_INVITE_LOCATION_URL, new SCAPI_FriendInviteLocationUrl() },
			{ SEQ.SESSION, new SCAPI_Session() },
			{ SEQ.TOKEN, new SCAPI_Token() },
			{ SEQ.LOGIN, new SCAPI_Login() },
			{ SEQ.USER_TRANSFER, new SCAPI_Transfer() },
			{ SEQ.USER_TRANSFER_PASSWORD, new SCAPI_TransferCode() },
			{ SEQ.GALLEREX_CONNECT_REGISTER, new SCAPI_GallerexConnectRegister() },
			{ SEQ.GALLEREX_CONNECT_TRANSFER, new SCAPI_GallerexConnectTransfer() },
			{ SEQ.GALLEREX_CONNECT_URL, new SCAPI_GallerexConnectUrl() },
			{ SEQ.GAME_DATA_STAGE, new SCAPI_GameDataStage() },
			{ SEQ.GAME_DATA_STAGE_REWARD, new SCAPI_GameDataStageReward() },
			{ SEQ.GAME_DATA_DIVER, new SCAPI_GameDataDiver() },
			{ SEQ.GAME_DATA_SKILL, new SCAPI_GameDataSkill() },
			{ SEQ.GAME_DATA_AUTOSKILL, new SCAPI_GameDataAutoSkill() },
			{ SEQ.GAME_DATA_GODDESS, new SCAPI_GameDataGoddess() },
			{ SEQ.GAME_DATA_GODDESS_SKILL, new SCAPI_GameDataGoddessSkill() },
			{ SEQ.GAME_DATA_DIVER_EXP_TABLE, new SCAPI_GameDataDiverExpTable() },
			{ SEQ.GAME_DATA_DIVER_EXP_REINFORCE_TABLE, new SCAPI_GameDataDiverExpReinforceTable() },
			{ SEQ.GAME_DATA_DIVER_SKILL_RATE_REINFORCE_TABLE, new SCAPI_GameDataDiverSkillRateReinforceTable() },
			{ SEQ.GAME_DATA_GRADE_SEASON, new SCAPI_GameDataGradeSeason() },
			{ SEQ.ITEM_LIST, new SCAPI_ItemList() },
			{ SEQ.SHOP_ITEM_LIST, new SCAPI_ShopItemList() },
			{ SEQ.LOGIN_BONUS_LIST, new SCAPI_LoginBonusList() },
			{ SEQ.MQ, new SCAPI_MQ() },
			{ SEQ.BANNER_LIST, new SCAPI_BannerList() },
			{ SEQ.USER_PROFILE, new SCAPI_UserProfile() },
			{ SEQ.PLAYER_INFO, new SCAPI_PlayerInfomation() },
			{ SEQ.USER_SUMMARY_INFOMATION, new SCAPI_SummaryInfomation() },
			{ SEQ.USER_NAME, new SCAPI_UserName() },
			{ SEQ.USER_RANK, new SCAPI_UserRank() },
			{ SEQ.DIVER_LIST, new SCAPI_DiverList() },
			{ SEQ.DIVER_HISTORY, new SCAPI_DiverHistory() },
			{ SEQ.DIVER_ADD, new SCAPI_DiverAdd() },
			{ SEQ.DIVER_SELL, new SCAPI_DiverSell() },
			{ SEQ.DIVER_REINFORCE, new SCAPI_DiverReinforce() },
			{ SEQ.DVVER_REINFORCE_PARAMETER, new SCAPI_DiverReinforcePrameter() },
			{ SEQ.DIVER_PARAMETER_RESET, new SCAPI_DiverParameterReset() },
			{ SEQ.DIVER_EVOLVE, new SCAPI_DiverEvolve() },
			{ SEQ.DIVER_EVOLVE_PARAMETER, new SCAPI_DiverEvolveParameter() },
			{ SEQ.PARTY_LIST, new SCAPI_PartyList() },
			{ SEQ.PARTY_LIST_SEARCH, new SCAPI_PartyListSearch() },
			{ SEQ.PARTY_ALL_UPDATE, new SCAPI_PartyAllUpdate() },
			{ SEQ.ELEMENT_LEADER_GET, new SCAPI_ElementLeaderGet() },
			{ SEQ.ELEMENT_LEADER_SEARCH, new SCAPI_ElementLeaderSearch() },
			{ SEQ.ELEMENT_LEADER_UPDATE, new SCAPI_ElementLeaderUpdate() },
			{ SEQ.USER_ITEM_LIST, new SCAPI_UserItemList() },
			{ SEQ.ITEM_USE, new SCAPI_ItemUse() },
			{ SEQ.GODDESS_LIST, new SCAPI_GoddessList() },
			{ SEQ.GODDESS_PIECE, new SCAPI_GoddessPiece() },
			{ SEQ.GODDESS_SET, new SCAPI_GoddessSet() },
			{ SEQ.AP_UPDATE, new SCAPI_ApUpdate() },
			{ SEQ.FACEBOOK_LOGIN, new SCAPI_FacebookLogin() },
			{ SEQ.FACEBOOK_LOGOUT, new SCAPI_FacebookLogout() },
			{ SEQ.STAGE_INFO, new SCAPI_StageInfo() },
			{ SEQ.STAGE_INFO_FRIEND, new SCAPI_StageInfoFriend() },
			{ SEQ.STAGE_INFO_RANKING, new SCAPI_StageInfoRanking() },
			{ SEQ.COOPERATOR_LIST, new SCAPI_CooperatorList() },
			{ SEQ.GAME_START, new SCAPI_GameStart() },
			{ SEQ.GAME_START_WEEK, new SCAPI_GameStartWeek() },
			{ SEQ.GAME_START_TERM, new SCAPI_GameStartTerm() },
			{ SEQ.GAME_START_SUBSTORY, new SCAPI_GameStartSubstory() },
			{ SEQ.GAME_START_RANKING, new SCAPI_GameStartRanking() },
			{ SEQ.GAME_RESULT, new SCAPI_GameResult() },
			{ SEQ.GAME_RESULT_RANKING, new SCAPI_GameResultRanking() },
			{ SEQ.GAME_RESULT_WEEK, new SCAPI_GameResultWeek() },
			{ SEQ.GAME_RESULT_TERM, new SCAPI_GameResultTerm() },
			{ SEQ.GAME_RESULT_SUBSTORY, new SCAPI_GameResultSubstory() },
			{ SEQ.SHOP_AP, new SCAPI_ShopAP() },
			{ SEQ.SHOP_DIVER_WAKU, new SCAPI_ShopDiverWaku() },
			{ SEQ.SHOP_CONTINUE, new SCAPI_ShopContinue() },
			{ SEQ.SHOP_SKILL_CHARGE, new SCAPI_ShopSkillRecovery() },
			{ SEQ.SHOP_SKILL_CHARGE_ALL, new SCAPI_ShopSkillRecoveryAll() },
			{ SEQ.SHOP_ITEM, new SCAPI_ShopItem() },
			{ SEQ.GACHA_LIST, new SCAPI_GachaList() },
			{ SEQ.GACHA, new SCAPI_Gacha() },
			{ SEQ.SPECIAL_TOP_ENTRANCE, new SCAPI_EventStageEntrance() },
			{ SEQ.SPECIAL_WEEK_MASTER_GET, new SCAPI_WeekEventStageMaster() },
			{ SEQ.SPECIAL_TERM_MASTER_GET, new SCAPI_TermEventStageMaster() },
			{ SEQ.SPECIAL_WEEK_LEVEL_GET, new SCAPI_WeekEventStageGrade() },
			{ SEQ.EVENT_STAGELEVEL_LIST_TERM, new SCAPI_EventStageLevelListTerm() },
			{ SEQ.SUBSTORY_MASTER_GET, new SCAPI_SubstoryStageMasterList() },
			{ SEQ.SUBSTORY_GRADE_LIST, new SCAPI_SubstoryStageGradeList() },
			{ SEQ.EVENT_LIST, new SCAPI_EventList() },
			{ SEQ.EVENT_REGIST, new SCAPI_EventRegist() },
			{ SEQ.RANKING_LIST, new SCAPI_RankingList() },
			{ SEQ.RANKING, new SCAPI_Ranking() },
			{ SEQ.SPECIAL_RANKING_LIST, new SCAPI_SpecialRankingStageList() },
			{ SEQ.SPECIAL_PAST_RANKING_LIST, new SCAPI_SpecialPastRankingStageList() },
			{ SEQ.SPECIAL_RANKING_DETAIL, new SCAPI_SpecialRankingStageDetail() },
			{ SEQ.SPECIAL_RANKING_GROUP_DETAIL, new SCAPI_SpecialRankingGroupStageDetail() },
			{ SEQ.SPECIAL_RANKING_REWARD, new SCAPI_SpecialRankingStageReward() },
			{ SEQ.SPECIAL_RANKING_HIGHSCORE, new SCAPI_SpecialRankingHighScore() },
			{ SEQ.SPECIAL_RANKING_SCORE_LOG, new SCAPI_SpecialRankingScoreLog() },
			{ SEQ.FRIEND_LIST, new SCAPI_FriendList() },
			{ SEQ.FRIEND_REQUEST, new SCAPI_FriendRequest() },
			{ SEQ.FRIEND_ACCEPT, new SCAPI_FriendAccept() },
			{ SEQ.FRIEND_DECLINE, new SCAPI_FriendDecline() },
			{ SEQ.FRIEND_DELETE, new SCAPI_FriendDelete() },
			{ SEQ.FRIEND_BULK_ACCEPT_DECLINE, new SCAPI_FriendBulkAcceptDecline() },
			{ SEQ.FRIEND_SEARCH, new SCAPI_FriendSearch() },
			{ SEQ.FRIEND_INVITECODE_SEARCH, new SCAPI_InviteCodeSearch() },
			{ SEQ.INVITEMASTAER_LIST, new SCAPI_InviteMasterList() },
			{ SEQ.INVITECOUNT_LIST, new SCAPI_InviteCountList() },
			{ SEQ.INVITEREGIST, new SCAPI_InviteRegist() },
			{ SEQ.FRIEND_INVITE_URL, new SCAPI_FriendInviteUrl() },
			{ SEQ.FRIEND_INVITE_RESULT_NOTIFICATION, new SCAPI_FriendInviteResultNotification() },
			{ SEQ.PRESENTBOX_LIST, new SCAPI_PresentBoxList() },
			{ SEQ.PRESENTBOX_ACQUIRE, new SCAPI_PresentBoxAcquire() },
			{ SEQ.PRESENTBOX_ACQUIRE_ALL, new SCAPI_PresentBoxAcquireAll() },
			{ SEQ.PRESENTBOX_ACQUIRE_ITEMALL, new SCAPI_PresentBoxAcquireItemAll() },
			{ SEQ.MISSION_LIST_NORMAL, new SCAPI_MissionList_Normal() },
			{ SEQ.MISSION_LIST_TERM, new SCAPI_MissionList_Term() },
			{ SEQ.MISSION_ACIRE_NORMAL, new SCAPI_MissionAcire_Normal() },
			{ SEQ.MISSION_ACIRE_TERM, new SCAPI_MissionAcire_Term() },
			{ SEQ.MISSION_POST, new SCAPI_MissionPost() },
			{ SEQ.EXCHANGE_ITEM_LIST, new SCAPI_ExchangeItemList() },
			{ SEQ.EXCHANGE_ITEM_PURCHASE, new SCAPI_PurchaseExChangeItem() },
			{ SEQ.CURRENCY_HISTORY_CHECK, new SCAPI_CurrencyHistoryCheck() },
			{ SEQ.CURRENCY_HISTORY_UPDATE, new SCAPI_CurrencyHistoryUpdate() },
			{ SEQ.GALLEREX_BANK_INIT, new SCAPI_GallerexBankInit() },
			{ SEQ.GALLEREX_BANK_CHECK, new SCAPI_GallerexBankCheck() },
			{ SEQ.GALLEREX_BANK_INFO, new SCAPI_GallerexBankInfo() },
			{ SEQ.PRELOAD_PLACEMENT, new SCAPI_PreloadPlacement() },
			{ SEQ.ANALYTICS, new SCAPI_Analystycs() },
		};
	}

	void Awake()
	{
		// When Instance is another object, this copy removes itself, and only the kept one
		// survives scene loads.
		if (this != Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	// Drops whatever is queued or running and forgets the session in memory (the file stays).
	public void Init()
	{
		// The game's JsonMapper registers the int->long and double->float importers that the
		// replies read through LitJson directly need.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(JsonMapper).TypeHandle);
		// The download in flight is dropped, so its reply never reaches Done.
		if (www != null) {
			www.Dispose();
			www = null;
		}
		queue.Clear();
		current = null;
		error = false;
		currentStringParam = string.Empty;
		// Only the in-memory id is cleared; QueueSessionStart reads the file again.
		SESSION_ID = string.Empty;
		ACCESS_TOKEN = string.Empty;
	}

	public void StartSequence()
	{
		// Run in this order, because the queue is first in, first out.
		Request(SEQ.MAINTENANCE);
		Request(SEQ.VERSION_CHECK);
		Request(SEQ.CONFIG);
	}

	// The player's own data, once master data is loaded (divers before the parties that name
	// them; the replies that need the stage tables last, after the tables themselves, which a
	// fresh save does not have yet).
	public void UserSequence()
	{
		Request(SEQ.GAME_DATA_STAGE);
		Request(SEQ.GAME_DATA_STAGE_REWARD);
		Request(SEQ.PLAYER_INFO);
		Request(SEQ.DIVER_LIST);
		Request(SEQ.DIVER_HISTORY);
		Request(SEQ.PARTY_LIST);
		Request(SEQ.USER_ITEM_LIST);
		Request(SEQ.GODDESS_LIST);
		Request(SEQ.ELEMENT_LEADER_GET);
		Request(SEQ.STAGE_INFO_FRIEND);
		Request(SEQ.GALLEREX_CONNECT_URL);
		Request(SEQ.GALLEREX_BANK_INIT);
		Request(SEQ.GALLEREX_BANK_INFO);
		Request(SEQ.CURRENCY_HISTORY_CHECK);
		Request(SEQ.USER_PROFILE);
		Request(SEQ.GODDESS_PIECE);
		Request(SEQ.STAGE_INFO);
	}

	// Master data from the server; the stages (before their rewards, which set up the areas)
	// come last.
	public void RequestBackgroundApi()
	{
		Request(SEQ.GAME_DATA_DIVER);
		Request(SEQ.GAME_DATA_SKILL);
		Request(SEQ.GAME_DATA_AUTOSKILL);
		Request(SEQ.GAME_DATA_GODDESS);
		Request(SEQ.GAME_DATA_GODDESS_SKILL);
		Request(SEQ.GAME_DATA_DIVER_EXP_TABLE);
		Request(SEQ.GAME_DATA_DIVER_EXP_REINFORCE_TABLE);
		Request(SEQ.GAME_DATA_DIVER_SKILL_RATE_REINFORCE_TABLE);
		Request(SEQ.GAME_DATA_GRADE_SEASON);
		Request(SEQ.ITEM_LIST);
		Request(SEQ.GAME_DATA_STAGE);
		Request(SEQ.GAME_DATA_STAGE_REWARD);
		Request(SEQ.PRELOAD_PLACEMENT);
		Request(SEQ.ANALYTICS);
	}

	// Only queues: handlers are set after this returns. The arguments become the request's
	// currentStringParam, joined with '/'; with none, a value the caller set beforehand is taken
	// (once; the running request's own value is not).
	public void Request(SEQ seq, params object[] args)
	{
		// The error flag is reset only when nothing is queued, so a failure earlier in a batch
		// stays visible until the batch ends.
		if (!IsBusy()) {
			error = false;
		}
		// Example: Request(seq, 5, new[] {1, 2}) gives the parameter "5/[1,2]"; with no arguments
		// it gives "".
		string param = string.Join("/", args.Select(ParamString));
		// With no arguments, a currentStringParam that differs from the running entry's own value
		// is taken as set by the caller. Afterwards currentStringParam is put back to the running
		// entry's value, or to empty, so the value is used once. Example: while idle, set it to
		// "abc" and call Request(A); A gets "abc" and the field becomes "".
		if (args.Length == 0 && (current == null || currentStringParam != current.param)) {
			param = currentStringParam;
			currentStringParam = current != null ? current.param : string.Empty;
		}
		queue.Add(new Entry { seq = seq, param = param });
	}

	static string ParamString(object arg)
	{
		// Int sequences become "[1,2,3]"; anything else goes through Convert.ToString, which turns
		// null into "".
		IEnumerable<int> list = arg as IEnumerable<int>;
		if (list != null) {
			return "[" + string.Join(",", list) + "]";
		}
		return Convert.ToString(arg);
	}

	void Update()
	{
		Step();
		// An auto-hide spinner goes away on the first frame with nothing queued or running.
		if (popupShown && popupAutoHide && !IsBusy()) {
			popupShown = false;
		}
	}

	void Step()
	{
		if (current != null) {
			bool ok;
			if (www != null) {
				// Still downloading; nothing else is opened this frame.
				if (!www.isDone) {
					return;
				}
				// Error and text are read before Dispose releases the download.
				string err = www.error;
				string text = www.text;
				www.Dispose();
				www = null;
				// Restores this entry's parameter, so Done sees it even if the shared field was
				// overwritten while the download ran.
				currentStringParam = current.param;
				// A transport error fails the call without asking Done.
				ok = err == null && RunDone(text);
			} else {
				// No HTTP: the API waits on the SDK, so Done is asked each frame.
				ok = RunDone(null);
				// Here false means "not yet": the API is polled again each frame until SDK_TIMEOUT
				// seconds after opening, and only then does it count as a failure.
				if (!ok) {
					if (Time.realtimeSinceStartup - openedAt < SDK_TIMEOUT) {
						return;
					}
					wwwAccessDummy = false;
				}
			}
			// Covers both paths, so success and failure leave current null and let the loop below
			// open the next entry in the same frame.
			Finish(ok);
		}
		// An Open that succeeds leaves current set and ends the loop; an Open that throws, or a
		// START entry, lets the loop move on to the next entry at once.
		while (current == null && queue.Count > 0) {
			current = queue[0];
			queue.RemoveAt(0);
			// START opens no API; it is replaced by the session steps at the front of the queue.
			if (current.seq == SEQ.START) {
				current = null;
				QueueSessionStart();
				continue;
			}
			// The API's Open reads this entry's parameter from the shared field.
			currentStringParam = current.param;
			openedAt = Time.realtimeSinceStartup;
			try {
				APIs[current.seq].Open();
			} catch (Exception e) {
				Debug.LogException(e);
				// An Open that throws counts as a failure, and the queue moves on.
				Finish(false);
			}
		}
	}

	/// <summary>
	/// An exception inside Done is logged and treated as false; on the polled path that means
	/// waiting until the timeout.
	/// </summary>
	bool RunDone(string text)
	{
		try {
			return APIs[current.seq].Done(text);
		} catch (Exception e) {
			Debug.LogException(e);
			return false;
		}
	}

	void Finish(bool ok)
	{
		SEQ next = SEQ.NONE;
		if (ok) {
			// The stored time comes from ServerTime, so it is epoch milliseconds on the server
			// clock.
			requestedTimes[current.seq] = ServerTime;
			// The API picks the follow-up only after a success; a failure never chains.
			next = APIs[current.seq].Next();
		} else {
			// The queue goes on; IsError stays set until the next batch.
			error = true;
		}
		current = null;
		// Cleared so a later Request without arguments does not pick up the finished entry's
		// value.
		currentStringParam = string.Empty;
		if (www != null) {
			www.Dispose();
			www = null;
		}
		if (next != SEQ.NONE) {
			// The follow-up runs before anything queued earlier and gets an empty parameter.
			queue.Insert(0, new Entry { seq = next, param = string.Empty });
		}
	}

	// A new player gets a session (via the invite location, then SESSION -> TOKEN); a known one
	// reuses the saved session id and only gets a fresh token. Login follows either way.
	void QueueSessionStart()
	{
		Entry first = new Entry { seq = SEQ.FRIEND_INVITE_LOCATION_URL, param = string.Empty };
		// The existence of the session file decides between a new player and a known one.
		if (!IsNewSession()) {
			// Trimmed, so a trailing newline in the file does not end up in the id.
			SESSION_ID = File.ReadAllText(SessionDataPath).Trim();
			first.seq = SEQ.TOKEN;
		}
		// These go to positions 0 and 1, ahead of everything queued. Follow-ups from Next are
		// inserted at 0 as well, so a chain started by the first step runs before LOGIN.
		queue.Insert(0, first);
		queue.Insert(1, new Entry { seq = SEQ.LOGIN, param = string.Empty });
	}

	public bool IsBusy()
	{
		// True while an entry runs or any entry waits, including entries added during a batch.
		return current != null || queue.Count > 0;
	}

	public bool IsError()
	{
		// True after any failure since Request last ran on an idle queue.
		return error;
	}

	public bool IsBusyUI()
	{
		// wwwAccessDummy keeps the UI busy even with an empty queue; Step clears it when an SDK
		// call times out.
		return IsBusy() || wwwAccessDummy;
	}

	public long RequestedTime(SEQ seq)
	{
		long time;
		// 0 when the call never succeeded or after ResetRequestedTime.
		return requestedTimes.TryGetValue(seq, out time) ? time : 0;
	}

	public void ResetRequestedTime(SEQ seq)
	{
		requestedTimes.Remove(seq);
	}

	// The connection spinner; nothing is drawn here, only its state is kept.
	// autoHide: it goes away by itself once no request is left.
	public void PopupConnectShow(bool autoHide)
	{
		popupShown = true;
		popupAutoHide = autoHide;
	}

	public void PopupConnectHide()
	{
		popupShown = false;
	}

	// Whether the spinner comes up by itself while requests run.
	public void PopupConnectEnable(bool enable)
	{
		popupEnabled = enable;
	}

	public void PopupDestroy()
	{
		popupShown = false;
	}

	public bool IsPopupShow()
	{
		// With popupEnabled, any queued or running request shows the spinner even without
		// PopupConnectShow.
		return popupShown || (popupEnabled && IsBusy());
	}

	//------------------------------------------------------------
	// Transport
	//------------------------------------------------------------

	public void createConnectGet(string path, Dictionary<string, string> form = null)
	{
		// The form is not sent; a null body makes WWW use GET.
		Connect(path, null, null);
	}

	public void createConnectGet_SID(string path)
	{
		Connect(path, null, null);
	}

	// Enc: the caller has escaped the user's text in the path.
	public void createConnectGet_Enc_SID(string path)
	{
		Connect(path, null, null);
	}

	public void createConnectGet_Zero(string path)
	{
		Connect(path, null, null);
	}

	public void createConnectGet_Maintenance(string path)
	{
		Connect(path, null, null);
	}

	public void createConnectPost(string path, Dictionary<string, string> form = null, string json = null, object arg4 = null, object arg5 = null)
	{
		if (json != null) {
			// A JSON body goes with a JSON Content-Type header; otherwise the form is URL-encoded.
			Connect(path, Encoding.UTF8.GetBytes(json), new Dictionary<string, string> { { "Content-Type", "application/json" } });
		} else {
			Connect(path, FormData(form), null);
		}
	}

	public void createConnectPost_SID(string path, Dictionary<string, string> form = null)
	{
		Connect(path, FormData(form), null);
	}

	public void createConnectPost_Enc_SID(string path, Dictionary<string, string> form = null)
	{
		Connect(path, FormData(form), null);
	}

	public void createConnectPost_Zero(string path, Dictionary<string, string> form)
	{
		Connect(path, FormData(form), null);
	}

	// The score JSON goes as form field "ebp", with the time its hash was made from.
	public void createConnectPost_SID_EBP(string path, string ebp, string timestamp = null, Dictionary<string, string> form = null)
	{
		// Copied so the caller's dictionary is left unchanged; ebp and timestamp replace form keys
		// of the same name.
		Dictionary<string, string> fields = form != null ? new Dictionary<string, string>(form) : new Dictionary<string, string>();
		fields["ebp"] = ebp;
		if (timestamp != null) {
			fields["timestamp"] = timestamp;
		}
		Connect(path, FormData(fields), null);
	}

	static byte[] FormData(Dictionary<string, string> form)
	{
		// A null form still gives a non-null, empty body, so WWW sends a POST.
		if (form == null) {
			return new byte[0];
		}
		// Keys and values are escaped, and a null value becomes empty; example: {a:"1", b:null}
		// gives "a=1&b=".
		return Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value ?? string.Empty))));
	}

	void Connect(string path, byte[] postData, Dictionary<string, string> headers)
	{
		// The path is appended to base_url unchanged, and the new WWW replaces any earlier one
		// held here.
		www = new WWW(base_url + path, postData, headers);
	}

	//------------------------------------------------------------
	// Session
	//------------------------------------------------------------

	public string SessionDataPath {
		// Kept under persistentDataPath.
		get { return Path.Combine(Application.persistentDataPath, "session.dat"); }
	}

	public bool IsNewSession()
	{
		// No file means a new player; QueueSessionStart then starts from
		// FRIEND_INVITE_LOCATION_URL.
		return !File.Exists(SessionDataPath);
	}

	public void DeleteSessionFile()
	{
		if (File.Exists(SessionDataPath)) {
			File.Delete(SessionDataPath);
		}
	}

	//------------------------------------------------------------
	// Time (epoch milliseconds)
	//------------------------------------------------------------

	// The server's clock: the last reply's CURRENT_TIME plus the time passed since.
	public long ServerTime {
		// Example: serverTime 1,000,000 set at realtime 10 s, read at 12.5 s, gives 1,002,500.
		// Before any update it is just the milliseconds since startup.
		get { return serverTime + (long)((Time.realtimeSinceStartup - serverTimeAt) * 1000f); }
	}

	public void UpdateServerTime(long time)
	{
		// Zero or negative times are ignored, so a reply without a time keeps the old clock.
		if (time > 0) {
			serverTime = time;
			serverTimeAt = Time.realtimeSinceStartup;
		}
	}

	public DateTime GetDateTime(long time)
	{
		// The argument is epoch milliseconds, and the result is in UTC.
		return DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime;
	}

	public DateTime GetTimeLocalTime(long time)
	{
		return GetDateTime(time).ToLocalTime();
	}

	public string GetTimeString(long time)
	{
		return GetTimeLocalTime(time).ToString("yyyy/MM/dd HH:mm");
	}

	// Time left until then, in its largest unit.
	public string GetEndTimeString(long time)
	{
		// Times already past clamp to zero. Example: 90 minutes left gives TotalHours 1.5, so the
		// hour format with 1.
		TimeSpan left = TimeSpan.FromMilliseconds(Math.Max(0, time - ServerTime));
		if (left.TotalDays >= 1) {
			return string.Format("剩余{0}天", (int)left.TotalDays);
		}
		if (left.TotalHours >= 1) {
			return string.Format("剩余{0}小时", (int)left.TotalHours);
		}
		// At least 1, so anything under a minute, and times already past, show 1 minute.
		return string.Format("剩余{0}分钟", Math.Max(1, (int)left.TotalMinutes));
	}

	// The end as a local date and time.
	public string GetEndTimeStringLocal(long time)
	{
		return GetTimeLocalTime(time).ToString("MM/dd HH:mm");
	}

	// How long ago that was, in its largest unit.
	public string GetLastPlayString(double time)
	{
		// Future times clamp to zero; unlike the end-time text, this can show 0 minutes.
		TimeSpan ago = TimeSpan.FromMilliseconds(Math.Max(0, ServerTime - time));
		if (ago.TotalDays >= 1) {
			return string.Format("{0}天前", (int)ago.TotalDays);
		}
		if (ago.TotalHours >= 1) {
			return string.Format("{0}小时前", (int)ago.TotalHours);
		}
		return string.Format("{0}分钟前", (int)ago.TotalMinutes);
	}

	public bool IsTimeOver(long time)
	{
		// Both IsTimeOver methods compare the argument with the server clock in the same way.
		return ServerTime >= time;
	}

	public bool IsTimeOverLocal(long time)
	{
		return ServerTime >= time;
	}

	//------------------------------------------------------------
	// Misc
	//------------------------------------------------------------

	// True while a patch whose name holds the word is still to be downloaded.
	public bool CheckUpdatePatchFiles(string kind)
	{
		// A substring match on either list, foreground or background.
		return DownloadPatchFiles.Exists(f => f.name.Contains(kind)) || BackGroundDownloadPatchFiles.Exists(f => f.name.Contains(kind));
	}

	// The first len hex digits of the MD5 of s.
	public string MD5Hash(string s, int len)
	{
		using (MD5 md5 = MD5.Create()) {
			// 32 lowercase hex digits; a len above 32 returns all of them.
			string hex = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
			return hex.Substring(0, Math.Min(len, hex.Length));
		}
	}

	// User text made fit for a path segment: trimmed, without the characters that split a URL.
	public static string RequestString(string s)
	{
		if (s == null) {
			return string.Empty;
		}
		// Trims, then drops control characters and each of / \ ? # % & @. Example: " a/b?c "
		// becomes "abc".
		return new string(s.Trim().Where(c => !char.IsControl(c) && "/\\?#%&@".IndexOf(c) < 0).ToArray());
	}

	public static bool EnableUserName(string name)
	{
		// A name passes only when RequestString leaves it unchanged, so "ab c" passes while " abc"
		// and "a&b" fail.
		return !string.IsNullOrEmpty(name) && name.Trim().Length > 0 && RequestString(name) == name;
	}

	// The SP auto-skill divers of an event stage master, or null when it is not known.
	public List<int> GetEventStageMasterSpecialDivers(int eventMasterId)
	{
		// Term masters are searched before week masters, so when both have the id, the term entry
		// is returned.
		if (SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_DATA != null) {
			var term = SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_DATA.Find(m => m.id == eventMasterId);
			if (term != null) {
				return term.sp_auto_skill_diver_ids;
			}
		}
		if (SCAPI_WeekEventStageMaster.Data.WEEK_EVENT_STAGE_MASTER_LIST != null) {
			var week = SCAPI_WeekEventStageMaster.Data.WEEK_EVENT_STAGE_MASTER_LIST.Find(m => m.id == eventMasterId);
			if (week != null) {
				return week.sp_auto_skill_diver_ids;
			}
		}
		return null;
	}
}
