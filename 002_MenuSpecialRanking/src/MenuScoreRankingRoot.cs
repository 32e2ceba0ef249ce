/*
 * Drives the score-ranking menu as a frame-by-frame state machine: Update dispatches on Seq, and
 * each screen walks through SubSeq steps, returning early each frame until its menu task is
 * active. The flow runs from a stage list (current or past) to a ranking header, which pages
 * through ranking entries fetched from the server, and on to a reward list or a player's party
 * popup. Server calls, popups and timed waits each take over Seq and hand control back through a
 * stored action or BackSeq. Every button feeds selectCallback, which works out the screen from the
 * numeric range its parameter falls in, and those ranges are tied to the SEQ values.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MenuScoreRankingRoot : MonoBehaviour
{
	/// <summary>
	/// Each value is both an Update state and the base of a button parameter range: selectCallback
	/// treats [-10,-1) as popup, [0,1000) as the current stage list, [1000,10000) as the past list,
	/// [10000,10010) as the header, [10010,20000) as ranking rows and [20000,99999) as the reward
	/// screen. Stage rows add their index to SELECT_STAGE_ST or SELECT_STAGE_OLD_ST, so the third
	/// current stage sends 12.
	/// </summary>
	private enum SEQ {
		POPUP			= -10,
		WAIT			= -1,

		SELECT_STAGE	= 0,
		SELECT_STAGE_ST = 10,

		SELECT_STAGE_OLD 	= 1000,
		SELECT_STAGE_OLD_ST	= 1010,

		HEADER			= 10000,

		LIST			= 10010,

		REWARDLIST		= 20000,

		SC_REQ			= 99998,
		END				= 99999,
	}
	
	/// <summary>
	/// Indexes rankBtns; header buttons send HEADER + 1 + this value, so PAGE_NEXT arrives as 10004
	/// and maps back to rankBtns[3].
	/// </summary>
	private enum B_ID {
		TOTAL_RANK,
		FRIEND_RANK,
		PAGE_PREV,
		PAGE_NEXT,
		REWARD,
	}
	
	/// <summary>
	/// Picks the message text and the default OK action in setPopupInfo.
	/// </summary>
	private enum POPUP_ID {
		NONE = 0,
		
		NO_STAGE_LIST,
		NO_LAST_TIME_STAGE_LIST,
		NO_RANKING_LIST,
		
		ERROR_RANKING_REQ,
	}
	
	/// <summary>
	/// Selects what initScReq sends; NONE and REWARD_LIST send nothing, and scResultCheck advances
	/// them at once.
	/// </summary>
	private enum SC_ID {
		NONE,
		RANK_STAGE_LIST,
		RANK_LIST,
		FRIEND_RANK_LIST,
		REWARD_LIST,
	}
	
	/// <summary>
	/// Ranking row layout used by listPos: row n sits at y = grid_sy + grid_dy * n, so row 3 is at
	/// 140 - 222 = -82.
	/// </summary>
	private float		grid_sy		= 140.0f;
	private float		grid_dy 	= -74.0f;
	/// <summary>
	/// Stage banner layout used by callbackCreateRankingStage: row n sits at 140 - 144 * n, so
	/// index 2 is at -148.
	/// </summary>
	private float		grid_stage_sy		= 140.0f;
	private float		grid_stage_dy		= -144.0f;
	
	private float   	grid_sy_reward  = 0.0f;
	/// <summary>
	/// Step added after each reward record, indexed by its item count minus one; a record with 3
	/// items moves the next one down by 234.
	/// </summary>
	private float[]		grid_dy_reward  = {-124, -164, -234, -304, -374, -444};

	/// <summary>
	/// Starting y of the reward scroll view; setRewardList sets the clip offset to its negation.
	/// </summary>
	private float		reward_sc_offset_y = 200.0f;

	/// <summary>
	/// Stored as both top and end of the grouped entry-reward tier; setReward checks it to show the
	/// entry label, and since it is above 3 that tier gets plate 04 and no crown.
	/// </summary>
	private int   		ENTRY_REWARD_ID = 999999; // 微妙なので大きい値を渡す

	/// <summary>
	/// Header button table filled in Awake; selectRanking and the B_ID-derived index both point
	/// into it.
	/// </summary>
	List<rankBtnInfo> 	rankBtns = new List<rankBtnInfo>();

	/// <summary>
	/// Filled by setStageStageList from the stage times: prev when IsTimeOver(start_at) is false,
	/// now when the start is over but the close is not, old when the close is over too.
	/// </summary>
	List<RankingStageInfo> prev_stage_info_lists = new List<RankingStageInfo>();
	List<RankingStageInfo> now_stage_info_lists = new List<RankingStageInfo>();
	List<RankingStageInfo> old_stage_info_lists = new List<RankingStageInfo>();

	/// <summary>
	/// The list currently shown and indexed by stage row callbacks; it is assigned the now or old
	/// list itself rather than a copy.
	/// </summary>
	List<RankingStageInfo> stage_info_lists;
	/// <summary>
	/// SCORE_RANKING_STATUS from the last ranking response; in past mode initRankingList compares
	/// it with 3 to choose the info text.
	/// </summary>
	int					rank_info_status;
	
	List<RankingInfo>   rank_info_lists	= new List<RankingInfo>();
	/// <summary>
	/// Total entry count reported by the server; setNationalRankingDisp hides the next-page button
	/// once RankTotalTop + RankTotalMax reaches it.
	/// </summary>
	int					rank_info_lists_total_num = 0;

	/// <summary>
	/// Paging window: RankTotalTop is the zero-based offset of the page and RankTotalMax its size,
	/// kept so a page never runs past RANK_TOTAL_MAX and never holds more than RankPageMax entries.
	/// </summary>
	int					RANK_TOTAL_MAX		= 1000;
	int					RankTotalTop		= 0;
	int					RankTotalMax		= 0;
	int					RankPageMax			= 100;
	
	GameObject			rc_ranking_list;
	GameObject			rc_reward_list_01;
	GameObject			rc_reward_list_02;
	GameObject			rc_reward_list_03;
	GameObject			rc_reward_list_04;
	GameObject			rc_reward_list_05;
	GameObject			rc_reward_list_06;

	/// <summary>
	/// Holders that the release_* methods destroy and empty before a list is rebuilt.
	/// </summary>
	List<GameObject>	stages	    = new List<GameObject>();
	List<GameObject>	ranks	    = new List<GameObject>();
	List<GameObject>	rewards	    = new List<GameObject>();

	/// <summary>
	/// rank_user_info is the loaded prefab; rank_user_window is the live instance, created in
	/// initPopupRankInfo and destroyed at ranking step 5.
	/// </summary>
	GameObject 			rank_user_info = null;
	GameObject 			rank_user_window = null;
	/// <summary>
	/// Slot indices of the viewed party that hold a diver, rebuilt by selectPartyInfo for the
	/// profile scroller.
	/// </summary>
	List<int>			partyList = new List<int>();

	GameObject			rc_stage_info;

	/// <summary>
	/// Seq is the Update state, BackSeq is where SetWait returns, SubSeq is the step inside a state
	/// and WaitCount counts frames down.
	/// </summary>
	int					Seq;
	int					BackSeq;
	int					SubSeq;
	int					WaitCount;
	
	/// <summary>
	/// Captured by callPopup and callSC and read when the POPUP or SC_REQ state runs.
	/// </summary>
	int					popupID;
	int					scReq;

	/// <summary>
	/// Selected stage, set by a stage row press or a GlobalParamObject preset; the header, the
	/// ranking request and the reward screen all read it.
	/// </summary>
	RankingStageInfo    selectRankingStageInfo = null;
	int   				selectStageIndex;
	int   				stageNo;
	/// <summary>
	/// Player's own rank from the last response, or -1 when the server gives none or a rank of 0 or
	/// less.
	/// </summary>
	int   				myRank;
	int   				selectRanking;
	/// <summary>
	/// Cleared when a ranking response has no entries; while false the friend, prev and next
	/// buttons are ignored and the page bar stays hidden.
	/// </summary>
	bool  				bTotalRank = true;
	
	/// <summary>
	/// Copied in requestRankingList and turned into a 1-based inclusive range by initScReq.
	/// </summary>
	long				reqRankID;
	int					reqRankTop;
	int					reqRankMax;

	/// <summary>
	/// Running y for the next reward record; each setReward call adds the step for the record it
	/// built.
	/// </summary>
	float               reward_offset_pos = 0.0f;

	/// <summary>
	/// Minimum gap since the last stage-list request, in ServerTime units, before the stage list is
	/// fetched again.
	/// </summary>
	int 				re_request_time = 180000;
	/// <summary>
	/// True while the past-ranking screens are in use; it picks the _pastranking objects and the
	/// _old screen tags.
	/// </summary>
	bool				bOldRankingMode = false;
	
	public class RewardItem{
		public string     subject;
		public int        item_category;
		public int        item_icon;
		public int        item_id;
		public int        item_level;
		public int        item_amount;
	}
	
	/// <summary>
	/// One reward tier: ranks top to end inclusive with the items for that tier; the entry tier
	/// uses ENTRY_REWARD_ID for both bounds.
	/// </summary>
	public class RewardInfo {
		public int    					 top;
		public int    					 end;
		public List<RewardItem>          rewards = new List<RewardItem>();
	}
	
	/// <summary>
	/// One ranked stage built from the stage-list response; start_at and close_at are server times
	/// handed to ServerClient for comparison and display.
	/// </summary>
	public class RankingStageInfo {
		public long	id;
		public int stageNo;
		public string title;
		public long start_at;
		public long close_at;
		public int  enable_flag;
		public string banner_url;
		public List<RewardInfo>          reward_info_lists = new List<RewardInfo>();
	}
	
	/// <summary>
	/// One ranking row; setRankList always gives it five party entries, zeroed when a slot is empty
	/// or unknown.
	/// </summary>
	class RankingInfo {
		public int rank;
		public int score;
		public int user_id;
		public int player_rank;
		public int stars;
		public string user_name;
		public List<SaveData.DiverInfo> party = new List<SaveData.DiverInfo>();
	}
	
	/// <summary>
	/// Header button row: stat selects the behavior, the sign of max selects the paging direction
	/// in requestRankingList, and btn_tab is the label path, empty when no label is set.
	/// </summary>
	class rankBtnInfo {
		public rankBtnInfo(int stat, int top, int max, string tab) {
			this.stat = stat;
			this.top  = top;
			this.max  = max;
			btn_tab   = tab;
		}
		public int stat;
		public int top;	
		public int max;
		public string btn_tab;
	}
	
	/// <summary>
	/// Builds the header button table in B_ID order and loads every prefab used later; rows 0 and 2
	/// have a negative max and page backward, rows 1, 3 and 4 page forward.
	/// </summary>
	private void Awake()
	{
		rankBtns.Clear();
		rankBtns.Add(new rankBtnInfo(0,  0, -1, "upper_tab/pos/btn_list_a/name_txt"));
		rankBtns.Add(new rankBtnInfo(1,  0, 0,  "bottom_tab/btn_list_b/name_txt"));
		rankBtns.Add(new rankBtnInfo(2,  0, -1, string.Empty));
		rankBtns.Add(new rankBtnInfo(3,  0, 1, string.Empty));
		rankBtns.Add(new rankBtnInfo(4,  0, 1, string.Empty));

		rc_ranking_list	  = Resources.Load("menu/menu_national/national_list")			as GameObject;
		rc_reward_list_01 = Resources.Load("menu/menu_national/national_reward_list_01")as GameObject;
		rc_reward_list_02 = Resources.Load("menu/menu_national/national_reward_list_02")as GameObject;
		rc_reward_list_03 = Resources.Load("menu/menu_national/national_reward_list_03")as GameObject;
		rc_reward_list_04 = Resources.Load("menu/menu_national/national_reward_list_04")as GameObject;
		rc_reward_list_05 = Resources.Load("menu/menu_national/national_reward_list_05")as GameObject;
		rc_reward_list_06 = Resources.Load("menu/menu_national/national_reward_list_06")as GameObject;
		rank_user_info	  = Resources.Load("menu/menu_stage_info/friend_ranking_user_info")	as GameObject;

		rc_stage_info	  = Resources.Load("menu/menu_national/national_stage_select_list")	as GameObject;
	}
	
	/// <summary>
	/// Resets the selection; Seq and SubSeq keep their default 0, so the first Update enters
	/// SELECT_STAGE at step 0.
	/// </summary>
	private void Start()
	{
		selectStageIndex = 0;
		stageNo = 0;
		selectRanking = 0;
		myRank = 0;
		bOldRankingMode = false;
		// 戦闘前にステージ選択に戻る
		bBackToStageSelect = false;
	}
	
	void Update ()
	{
		switch (Seq)
		{
		// Counts down once per frame and returns to BackSeq when the count drops below zero, so a
		// count of 20 holds for 21 frames.
		case (int)SEQ.WAIT: {
				if((--WaitCount)<0) {
					Seq = BackSeq;
					WaitCount = 0;
				}				
			}
			break;

		case (int)SEQ.POPUP: {
				UpdatePopup();
			}
			break;

		case (int)SEQ.SELECT_STAGE: {
				UpdateSelectStage();			
			}
			break;

		case (int)SEQ.SELECT_STAGE_OLD: {
				UpdateSelectStageOld();			
			}
			break;
				
		case (int)SEQ.HEADER: {
				initHeader();
			}
			break;
		
		case (int)SEQ.LIST: {
				UpdateRankingList();
			}
			break;

		case (int)SEQ.REWARDLIST: {
				UpdateRewardList();
			}
			break;

		case (int)SEQ.SC_REQ: {
				UpdateScReq();
			}
			break;

		// Final state after leaving for another menu; nothing runs.
		case (int)SEQ.END: {
			}
			break;
		}
		
	}

	/// <summary>
	/// Parks the machine in WAIT without touching SubSeq, so the caller sets the step it wants to
	/// resume at; ChangeScreen and selectCallback ignore requests meanwhile.
	/// </summary>
	void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq   = nextSeq;
		Seq       = (int)SEQ.WAIT;
	}

	// popup
	void callPopup(int _id, System.Action action0 = null, System.Action action1 = null) 
	{
		// Switches to POPUP at step 0; with no action0 given, setPopupInfo installs a default OK
		// action.
		popupID = _id;
		Seq		= (int)SEQ.POPUP;
		SubSeq  = 0;
		actionButton0 = action0;
		actionButton1 = action1;
	}
	
	/// <summary>
	/// Opens the popup, then waits 20 frames before step 1 accepts the OK press; SubSeq++ after
	/// SetWait sets the step the wait resumes into.
	/// </summary>
	void InitPopupInfo()
	{
		setPopupInfo(popupID);
		SetWait(Seq, 20);
		SubSeq++;		
	}
	
	void setPopupInfo(int _id)
	{
		GameObject menu_common_error_1btn = null;
		// All four popup ids share the single-button error popup, whose OK button reports
		// SEQ.POPUP so selectCallback routes it to the popup branch.
		switch (_id) {
			case (int)POPUP_ID.NO_STAGE_LIST:
			case (int)POPUP_ID.NO_LAST_TIME_STAGE_LIST:
			case (int)POPUP_ID.NO_RANKING_LIST:
			case (int)POPUP_ID.ERROR_RANKING_REQ:
				Menu.MenuSubRoot.OpenPopup((int)Menu.MenuSubRoot.POPUP.COMMON_ERROR_1BTN,null,false);
				// The popup is found by its clone name beside this object, after OpenPopup has
				// created it.
				menu_common_error_1btn = transform.Find("../common_popup_1btn(Clone)").gameObject;
				ButtonObject btn_ok = menu_common_error_1btn.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if (btn_ok != null) {
					btn_ok.callBackParam = (int)SEQ.POPUP;
					btn_ok.callBack = selectCallback;
					btn_ok.enableBack();					
				}
				break;
		}
		switch (_id) {
			// Default OK action returns to the current stage list at step 4, its idle step.
			case (int)POPUP_ID.NO_STAGE_LIST: {
					if (menu_common_error_1btn != null) {
						MenuUtil.LabelText(menu_common_error_1btn, "pos/title_txt", string.Empty);
						string body_txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_no_ranking_stage")); 
						MenuUtil.LabelText(menu_common_error_1btn, "pos/txt", body_txt);
						if(actionButton0 == null){
							actionButton0 = () => {
								Seq = (int)SEQ.SELECT_STAGE;
								SubSeq  = 4;
							};
						}
					}										
				}
				break;
			
			// This default and the next two return to the past stage list at step 3, its idle
			// step.
			case (int)POPUP_ID.NO_LAST_TIME_STAGE_LIST: {
					if (menu_common_error_1btn != null) {
						MenuUtil.LabelText(menu_common_error_1btn, "pos/title_txt", string.Empty);
						string body_txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_no_last_time_ranking_stage")); 
						MenuUtil.LabelText(menu_common_error_1btn, "pos/txt", body_txt);
						if(actionButton0 == null){
							actionButton0 = () => {
								Seq = (int)SEQ.SELECT_STAGE_OLD;
								SubSeq  = 3;
							};
						}
					}
				}
				break;
			
			case (int)POPUP_ID.NO_RANKING_LIST: {
					if (menu_common_error_1btn != null) {
						MenuUtil.LabelText(menu_common_error_1btn, "pos/title_txt", string.Empty);
						string body_txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "no_ranking_list")); 
						MenuUtil.LabelText(menu_common_error_1btn, "pos/txt", body_txt);
						if(actionButton0 == null){
							actionButton0 = () => {
								Seq = (int)SEQ.SELECT_STAGE_OLD;
								SubSeq  = 3;
							};
						}
					}
				}
				break;
			
			case (int)POPUP_ID.ERROR_RANKING_REQ: {
					if (menu_common_error_1btn != null) {
						MenuUtil.LabelText(menu_common_error_1btn, "pos/title_txt", string.Empty);
						string body_txt = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "error_get_ranking")); 
						MenuUtil.LabelText(menu_common_error_1btn, "pos/txt", body_txt);
						if(actionButton0 == null){
							actionButton0 = () => {
								Seq = (int)SEQ.SELECT_STAGE_OLD;
								SubSeq  = 3;
							};
						}
					}
				}
				break;			
		}
	}
	
	/// <summary>
	/// Steps: 0 locks the menu tabs and opens the popup, 1 waits for OK, 2 unlocks after the
	/// closing wait, 3 runs the chosen action each frame until it moves Seq elsewhere.
	/// </summary>
	void UpdatePopup()
	{
		switch(SubSeq) {
		case 0:
			Menu.Instance.MenuTabLock = true;
			InitPopupInfo();
			break;

		case 1:
			// wait
			break;
		
		case 2:
			// next
			Menu.Instance.MenuTabLock = false;
			SubSeq++;
			break;

		case 3:
			// popupSelect is set to 0 by the OK handler in selectCallback before step 3 is
			// reached.
			switch (popupSelect) {
				case 0:
					if (actionButton0 != null) {
						actionButton0();
					}
					break;
				case 1:
					if (actionButton1 != null) {
						actionButton1();
					}
					break;
			}
			break;
		}		
	}

	// sc
	void callSC(int _id, System.Action next_action) 
	{
		// Hands control to SC_REQ; next_action runs when the call ends and must change Seq,
		// because step 2 otherwise repeats it every frame.
		scReq  = _id;
		Seq	= (int)SEQ.SC_REQ;
		SubSeq = 0;
		next_sc_action = next_action;
	}
	
	void sc_ranking_req(long rankID, int top, int end)
	{
		// The option is "id/first/last", e.g. stage id 7 with ranks 101 to 200 gives "7/101/200".
		string req_opt = string.Format("{0}/{1}/{2}", rankID, top, end);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.RANKING, req_opt);
	}
	
	void initScReq()
	{
		switch (scReq) {
		case (int)SC_ID.RANK_STAGE_LIST:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.RANKING_LIST);
			break;

		case (int)SC_ID.RANK_LIST:
			// reqRankTop is zero-based, so top 100 with max 100 requests ranks 101 through 200.
			sc_ranking_req(reqRankID, reqRankTop + 1 , reqRankTop + reqRankMax);
			break;
		
		case (int)SC_ID.FRIEND_RANK_LIST:
			sc_ranking_req(reqRankID, reqRankTop + 1 , reqRankTop + reqRankMax);
			break;

		case (int)SC_ID.REWARD_LIST: {
			}
			break;
		}
		
		SubSeq++;	
	}

	/// <summary>
	/// Advances only once the response data object exists; while it is null the step stays at 1 and
	/// is checked again next frame. Ids that send nothing advance at once.
	/// </summary>
	void scResultCheck()
	{
		switch (scReq) {
		case (int)SC_ID.RANK_STAGE_LIST:
			if (SCAPI_RankingList.Data != null) {
				int result = SCAPI_RankingList.Data.RESULT;
				SubSeq++;
			} else {
				// error
			}
			break;
			
		case (int)SC_ID.RANK_LIST:
			if (SCAPI_RankingList.Data != null) {
				int result = SCAPI_RankingList.Data.RESULT;
				SubSeq++;
			} else {
				// error
			}
			break;
			
		case (int)SC_ID.FRIEND_RANK_LIST:
			if (SCAPI_RankingList.Data != null) {
				int result = SCAPI_RankingList.Data.RESULT;
				SubSeq++;
			} else {
				// error
			}
			break;
		
		case (int)SC_ID.REWARD_LIST:
		default:
			SubSeq++;
			break;
		}
	}
	
	/// <summary>
	/// Step 1 waits until the client is idle; an error or an inactive connection skips the data
	/// check but still reaches step 2, so next_sc_action runs whether or not the call succeeded.
	/// </summary>
	void UpdateScReq()
	{
		switch (SubSeq) {
		case 0:
			// SCAPI呼び出し開始
			initScReq();
			break;
		
		case 1:
			// SCAPI呼び出し後のハンドリング
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
					if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
						// エラー発生時
						SubSeq++;
					} else {
						scResultCheck();					
					}
				}				
			} else {
				SubSeq++;
			}
			break;
		
		case 2:
			// 呼び出しの後処理
			if(next_sc_action != null){
				next_sc_action();	
			}
			break;
		}		
	}
	
	/// <summary>
	/// Returns each frame until the stage-list menu is the active task, then wires its buttons with
	/// params 0, 1 and 2 and moves to step 3.
	/// </summary>
	void InitSelectStage()
	{
		if (!isScreen("select_stage")) return;
		
		bOldRankingMode = false;

		GameObject national_stage_select = transform.Find("../national_stage_select(Clone)").gameObject;
		ButtonObject btn = null;
		
		btn = national_stage_select.transform.Find("btn_back").GetComponent<ButtonObject>(); //トップへ戻る
		if (btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		btn = national_stage_select.transform.Find("btn_past_ranking").GetComponent<ButtonObject>(); //過去ランキングを開く
		if (btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE + 1;
			btn.callBack = selectCallback;
		}

		btn = national_stage_select.transform.Find("btn_info_ranking").GetComponent<ButtonObject>(); //過去のランキングの紹介
		if (btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE + 2;
			btn.callBack = selectCallback;
		}
		SubSeq++;
	}

	/// <summary>
	/// Rebuilds the stage rows, hides the connecting indicator and moves to step 4; with no stages
	/// the empty-list popup is opened after the increment, so POPUP step 0 replaces it.
	/// </summary>
	void setSelectStage()
	{
		if (!isScreen("select_stage")) return;

		GameObject national_stage_select = transform.Find("../national_stage_select(Clone)").gameObject;
		GameObject tableParent = national_stage_select.transform.Find("scroll_offset/scrollview").gameObject;

		release_stage_object();

		if (stage_info_lists.Count > 0) {
			ScrollViewController sc = tableParent.GetComponent<ScrollViewController>();
			sc.CreateListStart(tableParent, stage_info_lists.Count, callbackCreateRankingStage, listPos);
		}
		
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		SubSeq++;

		if (stage_info_lists.Count == 0) {
			callPopup((int)POPUP_ID.NO_STAGE_LIST);
		}
	}

	/// <summary>
	/// Rebuilds the three time-sorted lists from the last stage-list response, then points
	/// stage_info_lists at the running list; with no response the lists keep their previous
	/// contents.
	/// </summary>
	void setStageStageList()
	{
		if (SCAPI_RankingList.Data != null) {
			stage_info_lists = null;
			now_stage_info_lists.Clear();
			old_stage_info_lists.Clear();
			prev_stage_info_lists.Clear();
	
			foreach (SCAPI_RankingList._SCORE_RANKING_MASTER_DATA_LIST info in SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST) {				
				// ステージリスト
				RankingStageInfo stageInfo    = new RankingStageInfo();
				stageInfo.id			      = info.scoreRankingId;
				stageInfo.stageNo		      = info.stageId;
				// Title and enable flag are fixed values, not taken from the response.
				stageInfo.title			      = "ステージ";
				stageInfo.start_at		      = info.rankinStartAt;
				stageInfo.close_at		      = info.rankinEndAt;
				stageInfo.enable_flag	      = 1;
				stageInfo.banner_url	      = info.bannerUrl;
				
				//ランキング報酬リスト
				foreach (SCAPI_RankingList._rewardList rInfo in info.rewardList){
					RewardInfo rewardInfo = null;
					bool bAdd = false;
					rewardInfo = search_reward_info(stageInfo.reward_info_lists, rInfo.rankingStart);
					if (rewardInfo == null) {
						bAdd = true;
						rewardInfo = new RewardInfo();
					}
					rewardInfo.top	    	= rInfo.rankingStart;
					rewardInfo.end	    	= rInfo.rankingEnd;
					// Runs once; each response row carries a single item.
					for (int i=0; i<1; i++) {
						RewardItem item = new RewardItem();
						item.item_icon      = rInfo.rewardItemIcon;
						item.item_id        = rInfo.rewardItemId;
						item.item_level     = rInfo.rewardItemLevel;
						item.item_amount    = rInfo.rewardItemAmount;
						item.subject        = rInfo.subject;
						rewardInfo.rewards.Add(item);
					}
					if (bAdd) {
						stageInfo.reward_info_lists.Add(rewardInfo);
					}
				}
				// Every entry-reward row joins one tier keyed by ENTRY_REWARD_ID, created on the
				// first such row, so it follows the stage's rank tiers.
				foreach (SCAPI_RankingList._rewardList rInfo in info.entryRewardList){
					RewardInfo rewardInfo = null;
					bool bAdd = false;
					rewardInfo = search_reward_info(stageInfo.reward_info_lists, ENTRY_REWARD_ID);
					if (rewardInfo == null) {
						bAdd = true;
						rewardInfo = new RewardInfo();
					}
					rewardInfo.top	    	= ENTRY_REWARD_ID;
					rewardInfo.end	    	= ENTRY_REWARD_ID;
					
					for (int i=0; i<1; i++) {
						RewardItem item = new RewardItem();
						item.item_icon      = rInfo.rewardItemIcon;
						item.item_id        = rInfo.rewardItemId;
						item.item_level     = rInfo.rewardItemLevel;
						item.item_amount    = rInfo.rewardItemAmount;
						item.subject        = rInfo.subject;
						rewardInfo.rewards.Add(item);
					}
					if (bAdd) {
						stageInfo.reward_info_lists.Add(rewardInfo);
					}
				}
				
				// 開催中のステージランキングと過去開催されたステージランキング
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(stageInfo.start_at)) {
					prev_stage_info_lists.Add(stageInfo);
				} else {
					if (!SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(stageInfo.close_at)) {
						now_stage_info_lists.Add(stageInfo);
					} else if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(stageInfo.close_at)) {
						old_stage_info_lists.Add(stageInfo);
					}
				}
			}
		}
		
		// 今回は開催中のリストだけ使用する
		stage_info_lists = now_stage_info_lists;
	}
	
	/// <summary>
	/// Linear search for the tier whose top equals the given value; null when none matches.
	/// </summary>
	RewardInfo search_reward_info(List<RewardInfo> lists,int top)
	{
		foreach (RewardInfo info in lists) {
			if (info.top == top) {
				return info;
			}
		}
		
		return null;	
	}
	
	/// <summary>
	/// Row callback for the scroll view; the offset tells selectCallback which stage list the row
	/// belongs to.
	/// </summary>
	GameObject callbackCreateRankingStage(GameObject parent, int index)
	{
		GameObject rankObject = setRankingStage(parent, new Vector3(0.0f, grid_stage_sy + grid_stage_dy * index), stage_info_lists[index], index, bOldRankingMode?(int)SEQ.SELECT_STAGE_OLD_ST:(int)SEQ.SELECT_STAGE_ST);		
		return rankObject;
	}
	
	/// <summary>
	/// Creates one stage banner whose button sends offsetIndex + index; only current stages show
	/// the time-left text, past stages hide the timer.
	/// </summary>
	GameObject setRankingStage(GameObject parent, Vector3 pos, RankingStageInfo info, int index, int offsetIndex)
	{
		GameObject rankObject = null;
		rankObject		    = NGUITools.AddChild(parent, rc_stage_info);
		rankObject.transform.localPosition	= pos;

		ButtonObject btn    = rankObject.GetComponent<ButtonObject>();
		if (btn != null) {
			btn.callBackParam = offsetIndex + index;
			btn.callBack = selectCallback;
		}
		
		if (offsetIndex == (int)SEQ.SELECT_STAGE_ST) {
			string d_str = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(info.close_at);
			MenuUtil.LabelText(rankObject, "png/timelimit/time_txt", d_str);						
		} else {
			MenuUtil.Active(rankObject, "png/timelimit/", false);
		}
		// The banner texture is fetched only when the stage has a URL.
		if (! string.IsNullOrEmpty(info.banner_url)) {
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(rankObject, "png", info.banner_url, WebFileManager.TYPE.BANNER);
		}

		return rankObject;
	}

	void release_stage_object()
	{
		for (int i = 0; i < stages.Count; i++) {
			Destroy(stages[i]);
		}
		stages.Clear();		
	}
	
	/// <summary>
	/// Step 0 refetches the stage list when the cached one is stale, step 1 builds the lists and
	/// opens either the list or, for a preset stage, the header; steps 2 and 3 set up the screen
	/// and 4 waits for input.
	/// </summary>
	void UpdateSelectStage()
	{
		switch (SubSeq) {
		case 0:
			long passed_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.RANKING_LIST);
			// With re_request_time 180000, a gap of 180001 refetches and a gap of exactly 180000
			// reuses the cached response.
			if (passed_time > re_request_time) {
				callSC((int)SC_ID.RANK_STAGE_LIST, ()=>{
					Seq    = (int)SEQ.SELECT_STAGE;
					SubSeq = 1;	
				});
				SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
			} else {
				Seq    = (int)SEQ.SELECT_STAGE;
				SubSeq = 1;
			}
			break;
		
		case 1:
			setStageStageList();
			if (SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingStageNo == -1) {
				// ChangeScreen resets SubSeq to 0, so step 2 has to be set after it.
				ChangeScreen("select_stage");		
				SubSeq = 2;			
			} else {
				stageNo = 0;
				// Every stage is scanned and the last match wins; stageNo stays 0 when none
				// matches, which sends the player to the list instead.
				for (int i=0; i<stage_info_lists.Count; i++) {
					if (stage_info_lists[i].stageNo == SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingStageNo) {
						selectStageIndex = i;
						stageNo = stage_info_lists[i].stageNo;
						selectRankingStageInfo = stage_info_lists[i];
					}
				}
				if (stageNo > 0) {
					// Marks that the header was opened directly, so its back button returns to map
					// select.
					bBackToStageSelect = true;
					ChangeScreen("header");
				} else {
					bBackToStageSelect = false;
					ChangeScreen("select_stage");		
					SubSeq = 2;
				}
				// Consumes the preset so the next visit starts at the stage list.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingStageNo = -1;				
			}			
			break;
		
		case 2:
			InitSelectStage();
			break;
		
		case 3:
			setSelectStage();
			break;

		case 4:
			break;
		}
	}

	/// <summary>
	/// Waits for the past-list menu, enters past mode, wires buttons with params 1000 to 1002 and
	/// moves to step 2; when the cached list is stale it passes through SC_REQ with SC_ID.NONE,
	/// which sends no request.
	/// </summary>
	void InitSelectStageOld()
	{
		if (!isScreen("select_stage_old")) return;

		bOldRankingMode = true;
		
		GameObject national_stage_select = transform.Find("../national_stage_select_pastranking(Clone)").gameObject;
		ButtonObject btn = null;
		
		btn = national_stage_select.transform.Find("btn_back").GetComponent<ButtonObject>(); //トップへ戻る
		if (btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE_OLD;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		btn = national_stage_select.transform.Find("btn_past_ranking").GetComponent<ButtonObject>(); //開催中ランキングを開く
		if (btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE_OLD + 1;
			btn.callBack = selectCallback;
		}

		btn = national_stage_select.transform.Find("btn_info_ranking").GetComponent<ButtonObject>(); //過去のランキングの紹介
		if (btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE_OLD + 2;
			btn.callBack = selectCallback;
		}
		
		// データを取得
		long passed_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.RANKING_LIST);
		if (passed_time > re_request_time) {
			callSC((int)SC_ID.NONE, ()=>{
				Seq    = (int)SEQ.SELECT_STAGE_OLD;
				SubSeq = 2;	
			});
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		} else {
			Seq    = (int)SEQ.SELECT_STAGE_OLD;
			SubSeq = 2;
		}		
	}
	
	/// <summary>
	/// Shows the past stages and moves to step 3; an empty list opens its popup after the
	/// increment, so the popup takes over.
	/// </summary>
	void setSelectStageOld()
	{
		if (!isScreen("select_stage_old")) return;
		
		setStageStageOldList();
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		SubSeq++;

		if (stage_info_lists.Count == 0) {
			callPopup((int)POPUP_ID.NO_LAST_TIME_STAGE_LIST);
		}
	}
	void setStageStageOldList()
	{		
		// Past mode reuses the closed stages already sorted by setStageStageList.
		stage_info_lists = old_stage_info_lists;
		
		GameObject national_stage_select = transform.Find("../national_stage_select_pastranking(Clone)").gameObject;
		GameObject tableParent = national_stage_select.transform.Find("scroll_offset/scrollview").gameObject;
		
		release_stage_object();
		
		if (stage_info_lists.Count > 0) {
			ScrollViewController sc = tableParent.GetComponent<ScrollViewController>();
			sc.CreateListStart(tableParent, stage_info_lists.Count, callbackCreateRankingStage, listPos);
		}
		
	}
	
	/// <summary>
	/// Steps: 0 opens the past-list menu (ChangeScreen zeroes SubSeq, so the increment lands on 1),
	/// 1 and 2 set up, 3 waits for input.
	/// </summary>
	void UpdateSelectStageOld()
	{
		switch (SubSeq) {
		case 0:
			ChangeScreen("select_stage_old");		
			SubSeq++;
			break;
		
		case 1:
			InitSelectStageOld();
			break;

		case 2:
			setSelectStageOld();
			break;
	
		case 3:

			break;
		}		
	}
	
	/// <summary>
	/// Waits for the header menu of the current mode, wires back, page and reward buttons, fills
	/// the stage title and term, hides the page bar and own rank until data arrives, then enters
	/// LIST step 0 with paging reset to the first page.
	/// </summary>
	void initHeader()
	{
		GameObject national_header = null;
		
		if (!bOldRankingMode) {
			if (!isScreen("header")) return;
			national_header = transform.Find("../national_header(Clone)").gameObject;
		} else {
			if (!isScreen("header_old")) return;
			national_header = transform.Find("../national_header_pastranking(Clone)").gameObject;			
		}

		ButtonObject btn = null;
		
		btn = national_header.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (btn != null) {
			btn.callBackParam = (int)SEQ.HEADER;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		// The national and friend tab buttons are hidden, leaving paging and the reward button.
		MenuUtil.Active(national_header,"upper_tab/pos/btn_list_a", false);
		MenuUtil.Active(national_header,"upper_tab/pos/btn_list_b", false);
		
		btn = national_header.transform.Find("bottom_tab/btn_prev").GetComponent<ButtonObject>(); //前のページを見る
		if (btn != null) {
			btn.callBackParam = (int)SEQ.HEADER + 1 + (int)B_ID.PAGE_PREV;
			btn.callBack = selectCallback;
		}
		
		btn = national_header.transform.Find("bottom_tab/btn_next").GetComponent<ButtonObject>(); //次のページを見る
		if (btn != null) {
			btn.callBackParam = (int)SEQ.HEADER + 1 + (int)B_ID.PAGE_NEXT;
			btn.callBack = selectCallback;
		}

		btn = national_header.transform.Find("upper_tab/pos/btn_reward").GetComponent<ButtonObject>(); //報酬情報
		if (btn != null) {
			btn.callBackParam = (int)SEQ.HEADER + 1 + (int)B_ID.REWARD;
			btn.callBack = selectCallback;
		}
	
		foreach (rankBtnInfo info in rankBtns) {
			switch (info.stat) {
			case 0: // ナショナルランキング
				MenuUtil.LabelText(national_header, info.btn_tab, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_national_rank"));
				break;
			
			case 1: // フレンドランキング
				MenuUtil.LabelText(national_header, info.btn_tab, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_friend_rank"));
				break;
				
			default:
				break;
			}
			
		}

		long start_at = selectRankingStageInfo.start_at;
		long close_at = selectRankingStageInfo.close_at;
		setRankingTerm(national_header, start_at, close_at, "title/title_bg/info/ranking_term");
		MenuUtil.LabelText(national_header, "title/title_bg/info/ranking_stage" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_stage_no"), stageNo));
		
		// 自分の順位を非表示
		MenuUtil.Active(national_header,"upper_tab/pos/player_ranking", false);
		
		// 表示順位
		MenuUtil.Active(national_header,"upper_tab/pos/info_txt", false);
		// disp is false, so this only hides the page bar until rows arrive.
		setNationalRankingDisp(national_header, 1, 100, 100, false);
		
		// Runs before selectRanking is reset below, so the tab state reflects the previous
		// selection.
		setHeaderRankingInfo();
		
		Seq    = (int)SEQ.LIST;
		SubSeq = 0;

		selectRanking = 0;
		RankTotalTop  = 0;
		RankTotalMax  = 0;
	}

	/// <summary>
	/// Sets the header's btn_list integer to 1 for the national row and 2 for the friend row; other
	/// rows leave it unchanged.
	/// </summary>
	void setHeaderRankingInfo()
	{
		GameObject national_header = null;
		
		if (!bOldRankingMode) {
			if (!isScreen("header")) return;
			national_header = transform.Find("../national_header(Clone)").gameObject;
		} else {
			if (!isScreen("header_old")) return;
			national_header = transform.Find("../national_header_pastranking(Clone)").gameObject;			
		}
		
		rankBtnInfo info = rankBtns[selectRanking];
		switch (info.stat) {
		case 0: // ナショナルランキング
			MenuUtil.SetInteger(national_header, null, "btn_list", 1);
			break;
		
		case 1: // フレンドランキング
			MenuUtil.SetInteger(national_header, null, "btn_list", 2);
			break;
			
		default:
			
			break;
		}
	}
	
	/// <summary>
	/// Moves the page window for the selected button and starts the ranking request; a negative max
	/// pages back, any other pages forward, clamped between 0 and RANK_TOTAL_MAX.
	/// </summary>
	void requestRankingList()
	{
		rankBtnInfo info = rankBtns[selectRanking];
		switch (info.stat) {
		case 0: // ナショナルランキング
		case 1: // フレンドランキング
		case 2: // Header事情変更用
		case 3: // Header事情変更用

			// The national row always restarts from the first page.
			if (info.stat == 0) {
				RankTotalTop  = 0;
				RankTotalMax  = 0;
			}
			
			if (info.max < 0) {
				// Back: top 100 becomes 0 and top 0 stays 0; the page size is always 100.
				RankTotalTop = RankTotalTop - RankPageMax < 0 ? 0 : RankTotalTop - RankPageMax;
				RankTotalMax = RankPageMax;
			} else {
				// Forward: top 800 becomes 900, top 900 would reach 1000 and stays 900, and max is
				// the smaller of 100 and the ranks left below 1000.
				RankTotalTop = RankTotalTop + RankPageMax >= RANK_TOTAL_MAX ? RANK_TOTAL_MAX - RankPageMax : RankTotalTop + RankPageMax;
				RankTotalMax = RANK_TOTAL_MAX - RankTotalTop >= RankPageMax ? RankPageMax : RANK_TOTAL_MAX - RankTotalTop;
			}
			
			reqRankID  = selectRankingStageInfo.id;
			reqRankTop = RankTotalTop;
			reqRankMax = RankTotalMax;
			
			// When the call ends the list menu opens and LIST step 1 builds rows from whatever
			// response data exists, even after an error.
			callSC((int)SC_ID.RANK_LIST, ()=>{
				if (!bOldRankingMode) {
					ChangeScreen("ranking");
				} else {
					ChangeScreen("ranking_old");
				}
				Seq    = (int)SEQ.LIST;
				SubSeq = 1;		
			});
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
			// Assumed true until setRankList finds the list empty.
			bTotalRank = true;
			break;
	
		case 4: // 報酬
			break;
		}
	}
	
	/// <summary>
	/// Steps: 0 request, 1 build rows, 2 idle for input, 3 fill the party popup, 4 popup open, 5
	/// destroy the popup and return to 2.
	/// </summary>
	void UpdateRankingList()
	{
		switch (SubSeq) {
		case 0:
			requestRankingList();
			break;
		
		case 1:
			initRankingList();
			break;

		case 2:
			break;

		case 3:
			setRankPartyInfo();
			break;

		case 4:
			break;
		
		case 5:
			Destroy(rank_user_window);
			rank_user_window = null;
			SubSeq = 2;
			break;
		}		
	}

	/// <summary>
	/// Smallest rank in the list, or 99999 when the list is empty.
	/// </summary>
	private int get_rank_top(List<RankingInfo> lists)
	{
		int top = 99999;
		foreach (RankingInfo info in lists) {
			if (top > info.rank) {
				top = info.rank;			
			}
		}
		return top;		
	}

	/// <summary>
	/// Largest rank in the list, or 1 when the list is empty or every rank is below 1.
	/// </summary>
	private int get_rank_end(List<RankingInfo> lists)
	{
		int end = 1;
		foreach (RankingInfo info in lists) {
			if (end < info.rank) {
				end = info.rank;			
			}
		}
		return end;		
	}
	
	/// <summary>
	/// Waits for the list menu and builds rows, then fills the own-rank and info text: current mode
	/// shows them whenever myRank is known, past mode picks the text from rank_info_status being
	/// below 3 or not. The page bar shows the rank range actually returned.
	/// </summary>
	void initRankingList()
	{
		GameObject national_header = null;
		
		if (!bOldRankingMode) {
			if (!isScreen("ranking")) return;
			national_header = transform.Find("../national_header(Clone)").gameObject;
		} else {
			if (!isScreen("ranking_old")) return;
			national_header = transform.Find("../national_header_pastranking(Clone)").gameObject;			
		}
		
		setRankList();

		if (myRank != -1) {
			MenuUtil.Active(national_header,"upper_tab/pos/player_ranking", true);
			if (!bOldRankingMode) {
				MenuUtil.LabelText(national_header, "upper_tab/pos/player_ranking/rank_value" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_now_my_rank"), myRank));
				MenuUtil.Active(national_header,"upper_tab/pos/info_txt", true);		
				MenuUtil.LabelText(national_header, "upper_tab/pos/info_txt" , SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_00"));		
			} else {
				if (rank_info_status < 3) {
					MenuUtil.LabelText(national_header, "upper_tab/pos/player_ranking/rank_value" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_now_my_rank"), myRank));
					MenuUtil.Active(national_header,"upper_tab/pos/info_txt", true);		
					MenuUtil.LabelText(national_header, "upper_tab/pos/info_txt" , SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_02"));		
				} else {
					MenuUtil.LabelText(national_header, "upper_tab/pos/player_ranking/rank_value" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_old_my_rank"), myRank));
					MenuUtil.Active(national_header,"upper_tab/pos/info_txt", false);							
				}
			}
		} else {
			MenuUtil.Active(national_header,"upper_tab/pos/player_ranking", false);
			if (!bOldRankingMode) {
				MenuUtil.Active(national_header,"upper_tab/pos/info_txt", false);				
			} else {
				if (rank_info_status < 3) {
					MenuUtil.Active(national_header,"upper_tab/pos/info_txt", true);		
					MenuUtil.LabelText(national_header, "upper_tab/pos/info_txt" , SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_02"));		
				} else {
					MenuUtil.Active(national_header,"upper_tab/pos/info_txt", false);
				}
			}
		}
		
		int rank_in_top  = get_rank_top(rank_info_lists);
		int rank_in_end   = get_rank_end(rank_info_lists);
		// An empty list gives top 99999 and end 1 here, but setRankList has then cleared
		// bTotalRank, so the bar stays hidden.
		setNationalRankingDisp(national_header, rank_in_top, rank_in_end, rank_info_lists.Count, bTotalRank);

		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		SubSeq++;

		// The popup is opened after the increment and its OK returns to idle step 2 instead of the
		// default past-list action.
		if (rank_info_lists.Count == 0) {
			callPopup((int)POPUP_ID.NO_RANKING_LIST, () => {
				Seq		= (int)SEQ.LIST;
				SubSeq  = 2;
			});
		}		
	}
	
	/// <summary>
	/// Copies the ranking response into rank_info_lists and myRank, then rebuilds the rows; without
	/// response data the previous list is shown again.
	/// </summary>
	void setRankList()
	{
		if (SCAPI_Ranking.Data != null) {
			rank_info_lists.Clear();
			rank_info_status = SCAPI_Ranking.Data.SCORE_RANKING_STATUS;
			rank_info_lists_total_num = SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST_COUNT;
	
			foreach (SCAPI_Ranking._TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST info in SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST) {				
				// ランキングリスト 
				RankingInfo rankingInfo = new RankingInfo();
				rankingInfo.rank        = info.ranking;
				rankingInfo.user_id     = info.userId;
				rankingInfo.score       = info.score;
				rankingInfo.user_name   = info.userName;
				rankingInfo.player_rank = info.rank;

				// Each row gets exactly five party entries, one per diver field.
				rankingInfo.party.Clear();
				rankingInfo.party.Add(set_party_diver_info(info.partyInfo.diver1));
				rankingInfo.party.Add(set_party_diver_info(info.partyInfo.diver2));
				rankingInfo.party.Add(set_party_diver_info(info.partyInfo.diver3));
				rankingInfo.party.Add(set_party_diver_info(info.partyInfo.diver4));
				rankingInfo.party.Add(set_party_diver_info(info.partyInfo.diver5));
				rank_info_lists.Add(rankingInfo);
			}
			
			// A missing own ranking and one of 0 or less both map to -1, the value initRankingList
			// treats as unranked.
			if (SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING != null && SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING.ranking > 0) {
				myRank = SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING.ranking;
			} else {
				myRank = -1;
			}
		}
		
		GameObject national_window = null;
		
		if (!bOldRankingMode) {
			national_window = transform.Find("../national_window(Clone)").gameObject;
		} else {
			national_window = transform.Find("../national_window_pastranking(Clone)").gameObject;			
		}

		GameObject tableParent = national_window.transform.Find("pos/scroll_offset/scrollview").gameObject;

		release_ranking_object();

		if (rank_info_lists.Count > 0) {
			ScrollViewController sc = tableParent.GetComponent<ScrollViewController>();
			sc.CreateListStart(tableParent, rank_info_lists.Count, callbackCreateRanking, listPos);
		} else {
			bTotalRank = false;
		}
	}
	
	/// <summary>
	/// A null diver or an id absent from DiverSets yields a zeroed entry, which the party views
	/// treat as an empty slot.
	/// </summary>
	SaveData.DiverInfo set_party_diver_info(SCAPI_Ranking._diver_info dinfo)
	{
		SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
		if(dinfo != null && SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(dinfo.diverId)){
			diverInfo.DiverID	    = dinfo.diverId;
			diverInfo.Level	       	= dinfo.diverLevel;
			diverInfo.SkillLevel   	= dinfo.diverSkillLevel;

			SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diverInfo);
		}else{
			diverInfo.DiverID	    = 0;
			diverInfo.Level	       	= 0;
			diverInfo.SkillLevel   	= 0;
		}
		return diverInfo;
	}
	
	/// <summary>
	/// y = grid_sy + grid_dy * num; also passed as the position callback when the stage and reward
	/// lists are created.
	/// </summary>
	Vector3 listPos(int num) 
	{
		return new Vector3(0.0f, num*grid_dy + grid_sy, 0.0f);
	}
	
	GameObject callbackCreateRanking(GameObject parent, int index)
	{
		GameObject rankObject = setRanking(parent, listPos(index), rank_info_lists[index], index, (int)SEQ.LIST);		
		return rankObject;
	}
	
	/// <summary>
	/// Builds a row only when user_id is above 0, otherwise returns null; its button sends LIST +
	/// index so selectCallback can find the entry in rank_info_lists.
	/// </summary>
	GameObject setRanking(GameObject parent, Vector3 pos, RankingInfo info, int index, int offsetIndex)
	{
		GameObject rankObject = null;
		if(info.user_id > 0){
			rankObject		    = NGUITools.AddChild(parent, rc_ranking_list);
			rankObject.transform.localPosition	= pos;
		
			ButtonObject btn    = rankObject.GetComponent<ButtonObject>();
			if (btn != null) {
				btn.callBackParam = offsetIndex + index;
				btn.callBack = selectCallback;
			}
			
			// Ranks below 4 keep their own plate (ranking_plate_s_01 to 03) and hide the number;
			// ranks 4 and up use plate 04 and show the number as text.
			int index_s = info.rank < 4 ? info.rank : 4;
			MenuUtil.SpriteName(rankObject,"ranking_mat/ranking_frame", string.Format("ranking_plate_s_{0:D2}", index_s));

			if(index_s == 4){
				// トップ３以外
				MenuUtil.Active(rankObject,"ranking_mat/crown", false);	// 冠
				MenuUtil.LabelText(rankObject, "ranking_mat/ranking_value", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), info.rank));				
			}else{
				MenuUtil.Active(rankObject,"ranking_mat/ranking_value", false);	// ランキング順位
				MenuUtil.Active(rankObject,"ranking_mat/crown", false);	// 冠
			}
			
			MenuUtil.LabelText(rankObject, "username_txt", info.user_name);
			// "#,0" groups thousands with the current culture's separator, e.g. 1234567 becomes
			// 1,234,567 under en-US.
			MenuUtil.LabelText(rankObject, "score_value",  info.score.ToString("#,0"));
			MenuUtil.LabelText(rankObject, "rank_txt",  "Rank " + info.player_rank);
			
			// The face icon comes from the first party slot; a zeroed slot is not in DiverSets, so
			// the icon is hidden.
			if (info.party.Count > 0) {
				int idx = info.party[0].DiverID;
				if(SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(idx)){
					DiversData.DiverData d = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[idx];
					MenuUtil.TextureASync(rankObject, "faceicon/faceicon","chF_" + string.Format("{0:D4}",d.image_id), null, ".png");
				}else{
					MenuUtil.Active(rankObject,"faceicon", false);
				}
			}			
		}
	
		return rankObject;
	}
	
	/// <summary>
	/// Destroys each object in ranks and empties the list.
	/// </summary>
	void release_ranking_object()
	{
		for (int i = 0; i < ranks.Count; i++) {
			Destroy(ranks[i]);
		}
		ranks.Clear();
	}
	
	// init
	void initPopupRankInfo(RankingInfo info, bool bFacebookFriend = false) 
	{
		// Ignored outside LIST; opens the player popup and copies the party into the shared
		// SaveData friend-party fields that setRankPartyInfo and selectPartyInfo read later.
		if (Seq != (int)SEQ.LIST) return;
		
		rank_user_window = NGUITools.AddChild(gameObject, rank_user_info);
		MenuUtil.SetLayer(rank_user_window, rank_user_info.layer);
		
		//ボタンセット
		ButtonObject btn    = rank_user_window.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
		btn.callBackParam   = 0;
		btn.callBack        = selectPopupInfo;
		btn.enableBack();

		SaveData.friendPartySetsUserName = info.user_name;
		SaveData.friendPartySets.Clear();
		for (int i=0; i<info.party.Count; i++) {
			SaveData.friendPartySets.Add(info.party[i]);			
		}

	    // All five slots start hidden; setRankPartyInfo shows and fills them after the 20-frame
	    // wait.
	    for(int i= 0; i < 5 ; i++){
			GameObject go = rank_user_window.transform.Find(string.Format("pos/divers/diver_{0:D2}",i+1)).gameObject;
			MenuUtil.Active(go,null,false);
		}
		MenuUtil.LabelText(rank_user_window, "pos/window/username"  , info.user_name);
		MenuUtil.LabelText(rank_user_window, "pos/window/rank_value" , string.Format("Rank {0}", info.player_rank));
		
		MenuUtil.Active(rank_user_window, "pos/window/friend_reqest", false);
		MenuUtil.Active(rank_user_window, "pos/window/crown", false);
		
		MenuUtil.SetBool(rank_user_window, null, "switch", true);
		
		// The wait returns to LIST, where step 3 fills the slots.
		SetWait(Seq, 20);
		SubSeq = 3;
	}

	/// <summary>
	/// Fills slots 1 to 5 from the copied party, passing null beyond its end, then moves to step 4
	/// where the popup stays until closed.
	/// </summary>
	void setRankPartyInfo() 
	{
		for (int i=0; i<5; i++) {
			partyInfo(i, (i < SaveData.friendPartySets.Count) ? SaveData.friendPartySets[i] : null);
		}
		
		MenuUtil.SetBool(rank_user_window, null, "switch", true);
		
		SubSeq++;
	}
	
	/// <summary>
	/// Shows one slot; an empty slot (null or DiverID 0 or less) hides its stars and icon and gets
	/// no button callback.
	/// </summary>
	void partyInfo(int idx, SaveData.DiverInfo info)
	{
		GameObject go = rank_user_window.transform.Find(string.Format("pos/divers/diver_{0:D2}",idx+1)).gameObject;
		MenuUtil.Active(go, null, true);
		
		if(info == null || info.DiverID <= 0){
			for( int i = 0 ; i < 5 ; i++ ) {
				go.transform.Find(string.Format("stars/star_{0:D2}", i + 1)).gameObject.SetActive(false);
			}
			go.transform.Find("faceicon").gameObject.SetActive(false);
			return ;
		}
		
		ButtonObject btn = go.GetComponent<ButtonObject>();
		if (btn != null) {
			btn.callBackParam = idx;
			btn.callBack	  = selectPartyInfo;
		}
		
		if(SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(info.DiverID)){
			DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
			
			for( int i = 0 ; i < 5 ; i++ ) {
				// Stars up to and including the rarity index show, so rarity 2 lights stars 1 to
				// 3.
				go.transform.Find(string.Format("stars/star_{0:D2}", i + 1)).gameObject.SetActive((i <= diver.rarity)?true:false);
			}
	
			MenuUtil.SpriteName(go, "faceicon/faceiconmat", "party_faceicon_longframe_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
			MenuUtil.TextureASync(go, "faceicon/faceicon", "chF_" + string.Format("{0:D4}",diver.image_id), null, ".png");
			MenuUtil.LabelText(go, "faceicon/level_value", "Lv." + info.Level.ToString());
			// 属性アイコン、レアリティ
			MenuUtil.SpriteName(go, "faceicon/atb_icon", "atb_icon_128_"+ ElementUtil.Suffix((ELEMENT)diver.attribution));
			MenuUtil.SpriteName(go, "faceicon/rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver.rarity));
			MenuUtil.SpriteName(go, "faceicon/atb_frame", "atb_frame_"+ ElementUtil.Suffix((ELEMENT)diver.attribution));
		}else{
			MenuUtil.Active(go,"faceicon",false);
			MenuUtil.Active(go,"stars",false);
		}
	}
	
	/// <summary>
	/// Acts only at step 4: clears the switch flag, waits 20 frames and moves to step 5, which
	/// destroys the window.
	/// </summary>
	void selectPopupInfo(int idx, int param)
	{
		if (Seq == (int)SEQ.LIST && SubSeq == 4) {
			MenuUtil.SetBool(rank_user_window, null, "switch", false);			
			SetWait(Seq, 20);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			SubSeq++;
		}
	}
	
	/// <summary>
	/// param is the slot index set in partyInfo; opens a profile popup for that slot and gives the
	/// scroller the indices of filled slots, e.g. ids [5,0,7,0,0] give [0,2].
	/// </summary>
	void selectPartyInfo(int idx, int param)
	{
		GameObject parent = GameObject.Find("menu_sub_root/scroll_side");
		if (MenuSubRoot.MPopup.CreatePopup(parent, 3, true, null)) {
			DiverProfileWindow iprofile = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();

			SaveData.DiverInfo di = SaveData.friendPartySets[param];
			DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ di.DiverID ];
			DiverProfile profile = iprofile.makeDiverProfileWithDiverInfoData(di,dd);
			iprofile.initWithDiverProfile(profile);
			// A diver id of 1 is shown with the ranked player's name.
			if(di.DiverID == 1){
				iprofile.setDiverName(SaveData.friendPartySetsUserName);
			}
			iprofile.hideLock();//ロック非表示
			iprofile.hideSound();//ボイス非表示
			iprofile.callBack = callBackProfile;
			
			partyList.Clear();
			for (int i = 0; i < SaveData.friendPartySets.Count; ++i) {
				if (0 < SaveData.friendPartySets[i].DiverID) {
					partyList.Add(i);
				}
			}
	
			DiverProfileScroller scroller = parent.GetComponent<DiverProfileScroller>();
			scroller.CreateList(partyList, null);
			scroller.SetCallback(callBackProfile, 0);
			scroller.SetFriendPartyID(param, MenuSubRoot.MPopup);
		}
		// The OK sound plays even when the popup could not be created.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Any profile callback closes the popup.
	/// </summary>
	void callBackProfile(int idx, int param)
	{
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Waits for the reward menu, fills the term, stage and own-rank labels and moves to step 1; no
	/// request is made, since the tiers came with the stage-list response.
	/// </summary>
	void ReqestRewardList()
	{
		if (!isScreen("reward")) return;

		GameObject national_reward = transform.Find("../national_reward(Clone)").gameObject;
		
		long start_at = selectRankingStageInfo.start_at;
		long close_at = selectRankingStageInfo.close_at;
		setRankingTerm(national_reward, start_at, close_at, "info/ranking_term");
		MenuUtil.LabelText(national_reward, "info/ranking_stage" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_stage_no"), stageNo));
		if (myRank != -1) {
			MenuUtil.Active(national_reward,"info/ranking_rank", true);
			MenuUtil.LabelText(national_reward, "info/ranking_rank" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_now_my_rank2"), myRank));
		} else {
			MenuUtil.Active(national_reward,"info/ranking_rank", false);						
		}
		
		Seq    = (int)SEQ.REWARDLIST;
		SubSeq = 1;		
	}
	
	/// <summary>
	/// Wires the back button (param 20000), builds the tier list and moves to step 2, where
	/// selectCallback accepts the back press.
	/// </summary>
	void InitRewardList()
	{
		if (!isScreen("reward")) return;
		
		GameObject national_reward = transform.Find("../national_reward(Clone)").gameObject;
		ButtonObject btn = null;
		
		btn = national_reward.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (btn != null) {
			btn.callBackParam = (int)SEQ.REWARDLIST;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		setRewardList();
		
		SubSeq++;
	}
	
	void setRewardList()
	{
		GameObject national_reward = transform.Find("../national_reward(Clone)").gameObject;
		GameObject tableParent = national_reward.transform.Find("scroll_offset/scrollview").gameObject;
		
		// Puts the scroll view at y 200 and the clip offset at -200, the pairing NGUI scrolling
		// keeps, so each visit starts from the same scroll state.
		tableParent.transform.localPosition = new Vector3(0.0f, reward_sc_offset_y, 0.0f);
		UIPanel panel = tableParent.GetComponent<UIPanel>();
		panel.clipOffset = new Vector2(0.0f, -reward_sc_offset_y);
		
		// Reset before rows are created, since each setReward call advances it.
		reward_offset_pos = 0.0f;
		
		release_reward_object();
		
		if (selectRankingStageInfo.reward_info_lists.Count > 0) {
			ScrollViewController sc = tableParent.GetComponent<ScrollViewController>();
			sc.CreateListStart(tableParent, selectRankingStageInfo.reward_info_lists.Count, callbackCreateReward, listPos);
		}
	}
	
	/// <summary>
	/// The position depends on how many records were built before, not on the index, so the layout
	/// follows creation order.
	/// </summary>
	Vector3 listPosReward() 
	{
		return new Vector3(0.0f, reward_offset_pos + grid_sy_reward, 0.0f);
	}
	
	GameObject callbackCreateReward(GameObject parent, int index)
	{
		GameObject rankObject = setReward(parent, listPosReward(), selectRankingStageInfo.reward_info_lists[index], index, (int)SEQ.REWARDLIST);		
		return rankObject;
	}
	
	/// <summary>
	/// Builds one tier from the prefab sized for its item count; more than six items use the
	/// six-item prefab and only the first six show. A tier with no items returns null.
	/// </summary>
	GameObject setReward(GameObject parent, Vector3 pos, RewardInfo info, int index, int offsetIndex)
	{
		GameObject rankObject = null;
		
		if (info.rewards.Count > 0) {
			// 報酬リストの作成
			int num = info.rewards.Count;
			switch (num) {
			case 1:
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_01);
				break;
				
			case 2:
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_02);
				break;
			
			case 3:
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_03);
				break;
			
			case 4:
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_04);
				break;
			
			case 5:
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_05);
				break;
			
			case 6:
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_06);
				break;
			
			default:
				num = 6;
				rankObject		    = NGUITools.AddChild(parent, rc_reward_list_06);
				break;
			}
			
			rankObject.transform.localPosition	= pos;

			// Tiers starting at rank 1 to 3 get plates 01 to 03 and a gold, silver or copper
			// crown; any other top, the entry tier included, gets plate 04 and no crown.
			int index_s = (info.top > 0 && info.top < 4) ? info.top : 4;
			MenuUtil.SpriteName(rankObject,"base", string.Format("ranking_plate_l_{0:D2}", index_s));
			
			switch(index_s){
			case 1:
				MenuUtil.Active(rankObject,"base/crown", true);
				MenuUtil.SpriteName(rankObject, "base/crown","ranking_crown_gold");
				break;
			case 2:
				MenuUtil.Active(rankObject,"base/crown", true);
				MenuUtil.SpriteName(rankObject, "base/crown","ranking_crown_silver");
				break;
			case 3:
				MenuUtil.Active(rankObject,"base/crown", true);
				MenuUtil.SpriteName(rankObject, "base/crown","ranking_crown_copper");
				break;
			default:
				MenuUtil.Active(rankObject,"base/crown", false);
				break;
			}
			
			// Label: the entry-reward name, a single rank when top equals end, or a top-to-end
			// range.
			if (info.top == ENTRY_REWARD_ID) {
				MenuUtil.LabelText(rankObject, "base/ranking_value", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_entry_reward_name") );
			} else if (info.end == info.top) {
				MenuUtil.LabelText(rankObject, "base/ranking_value", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), info.top));
			} else {
				MenuUtil.LabelText(rankObject, "base/ranking_value", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_h_unit"), info.top, info.end));
			}
			
			for (int i=0; i<num; i++) {
				RewardItem item = info.rewards[i];
				string item_pos =  string.Format("item_list/get_{0:D2}", i + 1);

				string iconSpriteName = GetIconSpriteName(item);
				// Card rewards show a diver face icon looked up by item_id in DiverSets; other
				// items with a sprite name show that sprite, and a null name leaves the slot as
				// the prefab has it.
				if (iconSpriteName == "icon_card")
				{
					MenuUtil.Active(rankObject,item_pos + "/item", false);
					MenuUtil.Active(rankObject,item_pos + "/faceicon_pos", true);
					
					DiversData.DiverData d = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[item.item_id];
					
					GameObject iconPos = rankObject.transform.Find(item_pos + "/faceicon_pos").gameObject;
					GameObject faceiconObj = NGUITools.AddChild(iconPos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
					
					if(faceiconObj != null){
						MenuUtil.TextureASync(faceiconObj, "faceicon","chF_" + string.Format("{0:D4}",d.image_id), null, ".png");						
						MenuUtil.SpriteName(faceiconObj,"atb_icon","atb_icon_48_"+ElementUtil.Suffix((ELEMENT)d.attribution));
						MenuUtil.SpriteName(faceiconObj, "atb_frame", "atb_frame_"+ ElementUtil.Suffix((ELEMENT)d.attribution));
						MenuUtil.SpriteName(faceiconObj,"rare_frame","party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(d.rarity));
					}
				}
				else if( iconSpriteName != null )
				{
					MenuUtil.Active(rankObject,item_pos + "/item", true);
					MenuUtil.Active(rankObject,item_pos + "/faceicon_pos", false);
					MenuUtil.SpriteName(rankObject, item_pos + "/item", iconSpriteName);
				}
				MenuUtil.LabelText(rankObject, item_pos +  "/txt", item.subject);
			}
			
			// 1レコード分(報酬x個4列)の増量
			if(num > 0 && num <= 6){
				reward_offset_pos += grid_dy_reward[num - 1];
			}
			
		}
		return rankObject;
	}

	string GetIconSpriteName( RewardItem info )
	{
		return SaveData.GetIconSpriteName( info.item_icon );
	}
	
	void release_reward_object()
	{
		for (int i = 0; i < rewards.Count; i++) {
			Destroy(rewards[i]);
		}
		rewards.Clear();
	}
	
	/// <summary>
	/// Steps: 0 labels, 1 buttons and list, 2 and 3 idle.
	/// </summary>
	void UpdateRewardList()
	{
		switch (SubSeq) {
		case 0:
			ReqestRewardList();
			break;
			
		case 1:
			InitRewardList();
			break;
		
		case 2:
			break;

		case 3:
			break;
		}		
	}

	// select
	void selectCallback(int idx, int param)
	{
		// Input is dropped while a menu transition runs or during WAIT; then the param's range
		// picks the screen, and each branch checks that Seq and SubSeq are at that screen's idle
		// step.
		if (Menu.MenuSubRoot.IsMoveMenu()) return;

		if (Seq == (int)SEQ.WAIT) {
			// wait中は反応しない
			return;
		} else if (param >= (int)SEQ.POPUP && param < (int)SEQ.WAIT) {
			// popup関連
			if (Seq == (int)SEQ.POPUP) {
				if (SubSeq == 1) {
					// 0:OKが押された
					popupSelect = 0;
					Menu.MenuSubRoot.ClosePopup();
					SetWait(Seq, 20);
					SubSeq++;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
			}
		} else if (param >= 0 && param < (int)SEQ.SELECT_STAGE_OLD) {
			// ランキングTOP画面
			if (Seq != (int)SEQ.SELECT_STAGE) return;
			
			// Step 4 is the stage list's idle step: 0 goes home, 1 opens the past list, 2 opens
			// the info web view, 10 and up select stage param - 10.
			if (SubSeq == 4) {
				if (param == (int)SEQ.SELECT_STAGE) {
					ChangeScreen("back_to_home");		
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
				} else if (param == (int)SEQ.SELECT_STAGE + 1) {
					ChangeScreen("go_to_select_stage_old");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				} else if (param == (int)SEQ.SELECT_STAGE + 2) {
					Menu.MenuSubRoot.OpenPopup((int)Menu.MenuSubRoot.POPUP.COMMON_INFO_WEBVIEW, SCAPI_Config.Data.GAME_CONFIG.webview_url_ranking, true);	// ランキング情報
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				} else if (param >= 10) {
					int selectStageIdx = param - 10;
					selectStageIndex   = selectStageIdx;
					stageNo            = stage_info_lists[selectStageIndex].stageNo;
					selectRankingStageInfo = stage_info_lists[selectStageIndex];
					ChangeScreen("header");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
			}
		} else if (param >= (int)SEQ.SELECT_STAGE_OLD && param < (int)SEQ.HEADER) {
			// 過去ランキングTOP画面
			if (Seq != (int)SEQ.SELECT_STAGE_OLD) return;
			
			// Step 3 is the past list's idle step; 1000 and 1001 both return to the current list
			// but only 1000 clears past mode, and 1010 and up select past stage param - 1010.
			if (SubSeq == 3) {
				if (param == (int)SEQ.SELECT_STAGE_OLD) {
					ChangeScreen("go_to_select_stage");
					bOldRankingMode = false;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
				} else if (param == (int)SEQ.SELECT_STAGE_OLD + 1) {
					ChangeScreen("go_to_select_stage");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				} else if (param == (int)SEQ.SELECT_STAGE_OLD + 2) {
					Menu.MenuSubRoot.OpenPopup((int)Menu.MenuSubRoot.POPUP.COMMON_INFO_WEBVIEW, SCAPI_Config.Data.GAME_CONFIG.webview_url_ranking, true);	// ランキング情報
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				} else if (param >= (int)SEQ.SELECT_STAGE_OLD_ST) {
					int selectStageIdx = param - (int)SEQ.SELECT_STAGE_OLD_ST;
					selectStageIndex   = selectStageIdx;
					stageNo            = stage_info_lists[selectStageIndex].stageNo;
					selectRankingStageInfo = stage_info_lists[selectStageIndex];
					ChangeScreen("header_old");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
			}
		} else if (param >= (int)SEQ.HEADER && param < (int)SEQ.LIST) {
			// rankTop画面
			if (Menu.MenuSubRoot.IsPopupActive()) return;
			
			// Header buttons act only while the ranking list idles at step 2 and no popup is open.
			if (Seq == (int)SEQ.LIST && SubSeq == 2) {
				int rankParam = param;
				if (rankParam == (int)SEQ.HEADER) {
					// Back goes to the past stage list in past mode, to map select when the header
					// came from a preset stage, otherwise to the current stage list.
					if (bOldRankingMode) {
						ChangeScreen("go_to_select_stage_old");
					} else if (bBackToStageSelect) {
						ChangeScreen("back_to_map_select");
					} else {
						ChangeScreen("go_to_select_stage");
					}
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
				} else {
					int selectTypeIdx = param - ((int)SEQ.HEADER+1);
					rankBtnInfo info = rankBtns[selectTypeIdx];
					switch (info.stat) {
					case 0: // ナショナルランキング
						selectRanking = selectTypeIdx;
						setHeaderRankingInfo();
						// ChangeScreen has to run before SetWait, because it is ignored during
						// WAIT; after the wait, LIST step 0 requests the new page.
						ChangeScreen("close_ranking");
						SetWait(Seq, 20);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
						break;
					
					case 1: // フレンドランキング
					case 2: // Header事情変更用
					case 3: // Header事情変更用
						// Friend and paging buttons need a non-empty current list.
						if (bTotalRank) {
							selectRanking = selectTypeIdx;
							setHeaderRankingInfo();
							ChangeScreen("close_ranking");
							SetWait(Seq, 20);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
					    }
						break;
					
					case 4: // 報酬
						ChangeScreen("reward");						
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
						break;
					}
				}
			}
		} else if (param >= (int)SEQ.LIST && param < (int)SEQ.REWARDLIST) {
			// ランキング一覧
			if (SubSeq == 2) {
				int selectType = param - (int)SEQ.LIST;
				initPopupRankInfo(rank_info_lists[selectType]);
			}
		} else if (param >= (int)SEQ.REWARDLIST && param < (int)SEQ.END) {
			// 報酬画面
			if (SubSeq == 2) {
				// Returning to the header runs initHeader again, which resets paging and requests
				// the first page.
				if (!bOldRankingMode) {
					ChangeScreen("back_to_ranking");
				} else {
					ChangeScreen("back_to_ranking_old");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
		}
	}
	
	/// <summary>
	/// Formats both times in local time as month/day, e.g. 3/7, and nests them in the
	/// rank_to_rank_w and rank_time templates.
	/// </summary>
	void setRankingTerm(GameObject parent, long start_at, long end_at, string tab)
	{
		System.DateTime start_t = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(start_at);
		System.DateTime end_t   = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(end_at);
		string s_txt = string.Format("{0}/{1}", start_t.Month, start_t.Day);
		string e_txt = string.Format("{0}/{1}", end_t.Month, end_t.Day);
		MenuUtil.LabelText(parent, tab , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_time"), string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w"), s_txt, e_txt)));
	}
	
	/// <summary>
	/// Shows the page bar only when disp is true; prev shows unless on the first page, next hides
	/// when the page was short, the window ends at 1000, or it reaches the server total, e.g. total
	/// 250 with top 200 and max 100 gives 300, so next hides.
	/// </summary>
	void setNationalRankingDisp(GameObject parent, int top, int end, int list_count, bool disp)
	{
		if (disp) {
			MenuUtil.Active(parent,"bottom_tab", true);
			MenuUtil.Active(parent,"bottom_tab/btn_prev", RankTotalTop == 0 ? false : true);
			MenuUtil.Active(parent,"bottom_tab/btn_next", list_count < RankPageMax || RankTotalTop + RankTotalMax == RANK_TOTAL_MAX || RankTotalTop + RankTotalMax >= rank_info_lists_total_num ? false : true);

			MenuUtil.LabelText(parent, "bottom_tab/ranking_page/page_value" , string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w_unit"), top, end));
			MenuUtil.LabelText(parent, "bottom_tab/ranking_page/rank_txt" , SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_01"));
		} else {
			MenuUtil.Active(parent,"bottom_tab", false);			
		}
	}
	
	/// <summary>
	/// Ignored during WAIT. Tags that open a menu call ChangeMenu and set Seq; go_to_ tags only
	/// move the state and leave the menu change to that state's own steps. header and header_old
	/// keep SubSeq, which initHeader does not read.
	/// </summary>
	void ChangeScreen(string tag) 
	{
		if (Seq == (int)SEQ.WAIT) {
			// wait中は飛ばさない
			return;
		}
		if (tag == "back_to_map_select") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.SELECT_STAGE , false);
			
			SubSeq  = 0;
			Seq		= (int)SEQ.END;
		} else if (tag == "back_to_home") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.HOME , false);
			SubSeq  = 0;
			Seq		= (int)SEQ.END;
		} else if (tag == "select_stage") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_STAGE , false);
			Seq		= (int)SEQ.SELECT_STAGE;
			SubSeq  = 0;
		} else if (tag == "go_to_select_stage") {
			Seq		= (int)SEQ.SELECT_STAGE;
			SubSeq  = 0;
		} else if (tag == "select_stage_old") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_STAGE_OLD , false);
			Seq		= (int)SEQ.SELECT_STAGE_OLD;
			SubSeq  = 0;
		} else if (tag == "go_to_select_stage_old") {
			Seq		= (int)SEQ.SELECT_STAGE_OLD;
			SubSeq  = 0;
		} else if (tag == "header") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_TOP , false);
			Seq = (int)SEQ.HEADER;
		} else if (tag == "header_old") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_PAST_TOP , false);
			Seq = (int)SEQ.HEADER;
		} else if (tag == "back_to_ranking") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_TOP , false);
			Seq		= (int)SEQ.HEADER;
			SubSeq  = 0;
		} else if (tag == "back_to_ranking_old") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_PAST_TOP , false);
			Seq		= (int)SEQ.HEADER;
			SubSeq  = 0;
		} else if (tag == "ranking") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_LIST , false);
			Seq		= (int)SEQ.LIST;
			SubSeq = 1;
		} else if (tag == "ranking_old") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.NATIONAL_RANK_PAST_LIST , false);
			Seq		= (int)SEQ.LIST;
			SubSeq = 1;
		} else if (tag == "reward") {
			Menu.MenuSubRoot.ChangeMenu((int)Menu.MenuList.REWARD_INFO , false);
			Seq		= (int)SEQ.REWARDLIST;
			SubSeq  = 0;
		} else if (tag == "close_ranking") {
			Menu.MenuSubRoot.CloseActiveMenu();
			Seq		= (int)SEQ.LIST;
			SubSeq  = 0;
		}
	}	
	
	/// <summary>
	/// Maps a tag to its menu task and checks it with IsMenuTask; an unknown tag checks task 0.
	/// </summary>
	bool isScreen(string tag) {
		int task = 0;
		if (tag == "select_stage") {
			task = (int)Menu.MenuList.NATIONAL_RANK_STAGE;
		} else if (tag == "select_stage_old") {
			task = (int)Menu.MenuList.NATIONAL_RANK_STAGE_OLD;
		} else if (tag == "header") {
			task = (int)Menu.MenuList.NATIONAL_RANK_TOP;
		} else if (tag == "ranking") {
			task = (int)Menu.MenuList.NATIONAL_RANK_LIST;
		} else if (tag == "header_old") {
			task = (int)Menu.MenuList.NATIONAL_RANK_PAST_TOP;
		} else if (tag == "ranking_old") {
			task = (int)Menu.MenuList.NATIONAL_RANK_PAST_LIST;
		} else if (tag == "reward") {
			task = (int)Menu.MenuList.REWARD_INFO;
		}
		return Menu.MenuSubRoot.IsMenuTask(task);
	}
	
	/// <summary>
	/// Set when the header was opened for a preset stage; the header back button then returns to
	/// map select.
	/// </summary>
	bool bBackToStageSelect = false;

	/// <summary>
	/// Run at SC_REQ step 2.
	/// </summary>
	System.Action        next_sc_action;
	/// <summary>
	/// Button actions for the open popup, replaced on every callPopup.
	/// </summary>
	System.Action        actionButton0;
	System.Action        actionButton1;
	/// <summary>
	/// Index of the pressed popup button; UpdatePopup step 3 runs actionButton0 for 0 and
	/// actionButton1 for 1.
	/// </summary>
	int                 popupSelect;
}
