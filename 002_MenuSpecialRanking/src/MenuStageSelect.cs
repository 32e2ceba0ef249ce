/*
 * Builds a vertically scrolling stage-select map from the area and stage tables, then drives it
 * each frame with an integer state machine. Awake stacks one background prefab per area, places
 * stage buttons, goddess icons and a player cursor, and records stage positions in dictionaries
 * keyed by stage number. Start and Update then restore the scroll position, play unlock
 * animations, stream area textures in and out, and switch area music. Button callbacks all go
 * through selectCallback or a few sibling handlers, which set Seq and SubSeq, mostly via
 * ChangeScreen. Update dispatches on Seq to the UpdatePopup methods, which step through SubSeq,
 * and SetWait inserts a timed WAIT state before resuming. State shared with other scenes, such as
 * the unlocked stage and area, the selected stage and the scroll offset, lives on
 * GlobalParamObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static MapData;
using RailMap;

using UnityEngine;
using Gallerex.Sdk.Util;
using Color = UnityEngine.Color;

public class MenuStageSelect : MonoBehaviour
{
	// クリアスター取得数
	private const int COMPLETE_STAR_COUNT = 3;
	/// <summary>
	/// Tag passed to ChangeScreen to enter the SUBSTORY state after a locked stage with a substory
	/// quest is tapped.
	/// </summary>
	private const string SCENE_TAG_SUBSTORY = "substory";

	/// <summary>
	/// Area 13 is handled specially: it gets two background textures, and its final stage decides
	/// the rail-map end marker and the LAST_STAGE_OPEN animation.
	/// </summary>
	public const int LAST_AREA_ID = 13;

	//------------------------------------------------------------
	public enum MAP_SEQ
	{
		/// <summary>
		/// Negative values are unlock-animation states. isMapEvent treats the three OPEN_STAGE
		/// states as busy and drops button input while they run.
		/// </summary>
		OPEN_STAGE_WAIT = -100,			// マップが開いた後のステージのオープンウェイト
		OPEN_STAGE_MOVE = -101,			// ステージ開放演出前ウェイト
		OPEN_STAGE = -102,				// ステージ開放演出

		LAST_STAGE_OPEN = -1000,		// 最終ステージ開放演出

		BACK_MENU = -2,			// メニューに戻る

		WAIT		=	-1,
		SELECT		=	0,

		STAGE_INFO		= 10000,	// ステージ情報表示
		/// <summary>
		/// STAGE_INFO_CLOSE has the same value as STAGE_INFO, so the close button's param is
		/// handled by the STAGE_INFO case in SelectStageInfo.
		/// </summary>
		STAGE_INFO_CLOSE = 10000,				// ステージの情報ウィンドウを閉じる
		STAGE_INFO_GO_TO_DIVE = 10001,			// ダイビングメニューへ離陸する
		STAGE_INFO_REWORD_OPEN = 10002,			// 報酬品表示
		STAGE_INFO_REWORD_CLOSE = 10003,		// 報酬品非表示
		STAGE_INFO_NATIONAL = 10004,			// 全国ランキングを開く
		STAGE_INFO_RECOLLECTION = 10005,		// 回想を開く

		/// <summary>
		/// selectCallback treats any param from here up to just below FRIEND_ID as a popup choice.
		/// Popup buttons use POPUP_INFO plus 0 to 3, and the offset selects actionButton0 to
		/// actionButton3.
		/// </summary>
		POPUP_INFO		 = 20000,
		FRIEND_INFO		 = 30000,
		GODDESS_INFO	 = 40000,
		FRIEND_ID		 = 50000,
		/// <summary>
		/// All three server-request states share UpdateScReq, which uses Seq to choose the request
		/// and the result field to read.
		/// </summary>
		SC_REQ_AP_HEAL			 = 60000,
		SC_REQ_AP_HEAL_ITEM		 = 60001,
		SC_REQ_DFRAME			 = 60002,
		/// <summary>
		/// Params from here upward are matched by equality at the end of selectCallback, after the
		/// range checks.
		/// </summary>
		PLAYER_TOUCH             = 60003,
		SPECIAL_STAGE_BUTTON     = 60004, // スペシャルステージボタンが押されました
		RANKING_BUTTON           = 60005, // スコアランキングボタンが押されました

		SUBSTORY                 = 70000, // サブストーリー

		/// <summary>
		/// Update has no case for END, so after a menu change the state machine idles while
		/// per-frame texture, music and manager updates keep running.
		/// </summary>
		END				=	99999,
	}

	//------------------------------------------------------------
	private enum POPUP_ID
	{
		/// <summary>
		/// Values are stored in popupIndex and expanded into a concrete common popup by
		/// setPopupInfo.
		/// </summary>
		NONE			= 0,			// POPアップなし

		NETWORK_ERROR	= 1,   			// データ更新に失敗しました
		AP_EMPTY		= 2,			// 入水APが足りません
		CARD_OVER		= 3,			// 所持ダイバー数が上限に達しています

		COST_APMAX_OVER	= 4,			// APMAX以上のコスト

		CARD_FRAME_BUY	 = 5,			// ダイバー枠の拡張
		CARD_FRAME_BUY_OK   = 6,		// ダイバー枠の拡張 完了
		CARD_FRAME_BUY_OVER = 7,		// ダイバー枠の拡張 これ以上購入不可
		AP_HEAL_OK      = 8,			// APの回復 完了
		SEL_FRIEND_REQUEST     = 9,		// フレンド申請確認
		REGISTED_FRIEND        = 10,		// すでに登録している
		SEND_FRIEND_REQUEST = 11,		// フレンド申請を送信しました
	}

	//--------------------------------------
	// 各海域と座標
	public class MapInfo {
		/// <summary>
		/// obj is the area's root, switched on and off by CheckBGPicture as it scrolls near the
		/// view. meg_obj is the goddess icon under it.
		/// </summary>
		public GameObject obj;
		public GameObject meg_obj;
		public int areaID;
		public int offsetIndex;
		/// <summary>
		/// Height in map units. It is used to stack areas in Awake and to size the visibility
		/// window in CheckBGPicture.
		/// </summary>
		public int height;
		/// <summary>
		/// One entry per background texture. The last area has two, every other area one.
		/// </summary>
		public List<MapTexture> mapTextures = new List<MapTexture>();
		/// <summary>
		/// Pairs a texture file name with the UITexture that shows it and an optional unlock
		/// overlay. Both receive the same loaded texture.
		/// </summary>
		public class MapTexture {
			public string textureName;
			public UITexture texture;
			public UITexture textureUnlock;
		}
	}
	/// <summary>
	/// Filled in ascending area id order, and the code indexes it as area id minus one.
	/// </summary>
	[HideInInspector]
	//--------------------------------------
	public List<MapInfo> maps = new List<MapInfo>();

	//--------------------------------------
	// 海域と座標
	private Dictionary<int, GameObject> posList = new Dictionary<int, GameObject>();
		
	// ステージ番号とボタンの紐づけ
	private Dictionary<int, GameObject> btnObjList = new Dictionary<int, GameObject>();

	// ステージ番号とサインの紐づけ
	private Dictionary<int, GameObject> signObjList = new Dictionary<int, GameObject>();

	/// <summary>
	/// Indices of friend-party slots that hold a diver, rebuilt each time a party member's profile
	/// is opened.
	/// </summary>
	private List<int> friendPartyList = new List<int>();

	/// <summary>
	/// Currently selected stage number. It drives the info window, the reward and ranking screens,
	/// cursor visibility and music choice.
	/// </summary>
	private int stageNo = 1;

	/// <summary>
	/// Stays 1.0 except on 5:8 screens, where Awake scales maps and layout offsets by it.
	/// </summary>
	private float offsetScale = 1.0f;

	/// <summary>
	/// Seq holds a MAP_SEQ value. BackSeq is where WAIT resumes, SubSeq is the step inside the
	/// current Seq, and WaitCount is a frame countdown.
	/// </summary>
	private int Seq;
	private int BackSeq;
	private int SubSeq;
	private int WaitCount;
	/// <summary>
	/// Length of the cursor glide in OPEN_STAGE, used to turn WaitCount into a lerp factor.
	/// </summary>
	private int WaitCountMax;

	[SerializeField]private GameObject scroll = null;
	private Transform m_scrollTransform = null;
	[SerializeField]private UIScrollView m_scrollView = null;

	[SerializeField]private GameObject m_cursor = null;
	private GameObject cursor = null;

	[SerializeField]
	private GameObject stage_info = null;
	private GameObject stage_window = null;

	private GameObject unlocked_goddess = null;
	private int unlocked_goddess_id = 0;
	private GameObject unlocked_effect = null;
	/// <summary>
	/// Cleared when an area-open animation starts, so eventStart does nothing for the rest of this
	/// screen's life.
	/// </summary>
	private bool unlocked_stage_event = true;
	[SerializeField]
	private GameObject map_user_info = null;
	private GameObject map_user_window = null;
	private GameObject popup_userinfo = null;
	private GameObject goddess_window = null;
	/// <summary>
	/// Local scroll y after Start's initial move. Saved scroll offsets in m_global.stage_scroll_pos
	/// are relative to it.
	/// </summary>
	private int startScrollPos;

	[SerializeField]
	private UIPanel m_panel = null;

	[SerializeField]private GameObject m_goddessObject = null;
	[SerializeField]private GameObject m_smallStageButton = null;
	[SerializeField]private GameObject m_mediumStageButton = null;
	[SerializeField]private GameObject m_largeStageButton = null;
	[SerializeField]private ButtonObject m_specialButton = null;
	[SerializeField]private GameObject m_specialBadge = null;
	[SerializeField]private ButtonObject m_dreamMasterButton = null;
	[SerializeField]private UILabel m_dreamMasterLabel = null;
	[SerializeField]private UICompositeToggle m_dreamMasterToggle = null;

	[SerializeField] private GameObject m_substoryPopup = null;

	[SerializeField] private GameObject friend_rank_info = null;
	[SerializeField] private GameObject reward_popup_res = null;
	private GameObject reward_popup_window = null;

    private GameResourceManager grm = null;

	// ポップアップ
	private int popupIndex;				// OpenするWindow系
	private int popupSelect;			// SelectしたWindow系
	private int selectAPHeal;			// AP回復の選択

	private RailMapEnd m_railMapEnd = null;

	[SerializeField] private UIWidget m_blackOutCurtain = null;

	[SerializeField] private UILabel m_currentCrownCount = null;

	//------------------------------------------------
	// Locked Stage
	private int unlocked_area_id = 0;
	private int unlocked_stage_id = 0;
	private int unlocked_stage_atr = 0;

	/// <summary>
	/// Blocks selectCallback. Update recomputes it each frame from the busy state of the
	/// friend-list, login-bonus and ranking managers.
	/// </summary>
	private bool bLock;

	/// <summary>
	/// Set when the frame-purchase popup is built: true means DC can be spent, false means the yes
	/// button goes to the shop.
	/// </summary>
	private bool bDCPoint;
	/// <summary>
	/// Highest stage number that is open or being unlocked. centerShowStageNo ignores stages above
	/// it.
	/// </summary>
	private int opendStageNoMax = 0;

	private int soundPlayNo = 0;
	private int soundChangeCount = 0;
	/// <summary>
	/// Minimum number of frames between background-music changes. soundChangeCount counts down from
	/// it after each change.
	/// </summary>
	private int soundChangeCountMax = 120;

	//--------------------------------------
	// フレンド機能
	private StageSelectGetFriendList getFriendList = null;

	//--------------------------------------
	//ステージ別　フレンドスコアランキング
	private FriendScoreRankManager friendScoreRank;
	/// <summary>
	/// One friend's best score and party for a stage. It is kept in stageFriendRankingList, keyed
	/// by stage and then by user id, and that cache is shared with FriendScoreRankManager.
	/// </summary>
	public class friendRankingInfo {
		public int						user_id;
		public long						hi_score;
		public List<SaveData.DiverInfo>	party = new List<SaveData.DiverInfo>();
	};
	private Dictionary<int, Dictionary<int, friendRankingInfo>> stageFriendRankingList = new Dictionary<int, Dictionary<int, friendRankingInfo>>();

	private StageScoreRankingManager scoreRankingMgr;

	// ログインボーナスチェッカー
	private MenuLoginBonusCheck lbcheck;

	//------------------------------------------------
	// ボタン
	System.Action actionButton0;
	/// <summary>
	/// Handlers for popup buttons 0 to 3, run by popupNextScreen. setPopupInfo resets all four to
	/// null before assigning the ones its popup uses.
	/// </summary>
	System.Action actionButton1;
	System.Action actionButton2;
	System.Action actionButton3;

	int				FacebookFriendUserID;
	bool			bFacebookFriendRequest;

	private GlobalParamObject m_global;

	//------------------------------------------------
	// サブストーリー・チェック結果ポップアップ
	private SubstoryPopup m_substoryConditionPopup = null;

	//------------------------------------------------
	void Awake()
	{
		// Created once and reused. InitPopupFriendInfo only sends it a message to refill its
		// contents.
		popup_userinfo = NGUITools.AddChild( base.gameObject, map_user_info);
		MenuUtil.SetLayer(popup_userinfo, map_user_info.layer);
		
		// The cursor is a child of the scroll root so it moves with the map.
		cursor = NGUITools.AddChild(scroll, m_cursor);
		m_scrollTransform = scroll.transform;

		m_global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		
		grm = UnitySingleton<GameResourceManager>.Instance;

		// A stage unlocked in the previous scene is remembered here, and its unlock effect is
		// preloaded for the OPEN_STAGE_WAIT reveal.
		if(m_global.UnlockedStageNo > 0) {
			unlocked_stage_id = m_global.UnlockedStageNo;
			unlocked_effect = Resources.Load("map_root/fx_btn_unlock") as GameObject;
		}

		unlocked_area_id = m_global.UnlockedAreaID;

		if (RootViewController.aspect5x8)
		{
			// On 5:8 screens, maps and the curtain are stretched by the screen ratio, on top of
			// the fixed factor 1.109375.
			offsetScale = 1.109375f * RootViewController.fr;
			m_blackOutCurtain.SetDimensions(RootViewController.fw, (int)(m_blackOutCurtain.height * RootViewController.fr));
		}

		// 海域一覧から、マップ生成
		RootController rc = SingletonMonoBehaviour<RootController>.Instance;
		int height_total = 0;

		List<MapData.Area> areaValues = rc.mapData.AreaSets.Values.ToList();
		// Sorting by id makes each later area stack above the previous one and keeps maps in
		// area-id order.
		areaValues.Sort((_a, _b) => _a.id - _b.id);
		foreach (MapData.Area data in areaValues) {
			GameObject obj = NGUITools.AddChild(scroll, Resources.Load(data.bgID) as GameObject);
			
			MapRoot root = obj.GetComponent<MapRoot>();

			if(RootViewController.aspect5x8)
				root.SetResize(offsetScale);
			
			float height = root.GetHeight();
			if(data.id != 1)
			{
				// Each area's center sits half the previous area's height plus half its own above
				// the previous center. Example: heights 2000 then 1800 put the second center 1900
				// above the first, at y 3500 + 1900 = 5400.
				height_total += (int)((maps[maps.Count - 1].height * 0.5f) + (height * 0.5f));
			}

			root.SetPosition(new Vector2(0,3500 + height_total));

			if(data.id > 1){
				// Areas after the first start in the locked look. CheckBGPicture later sets
				// "state" from SaveData.IsOpenArea while the area is near the view.
				MenuUtil.SetBool( obj, null, "state" ,false);
			}

			// 暫定女神
			GameObject meg_obj = NGUITools.AddChild(root.GetGoddess(), m_goddessObject);
			
			ButtonObject dst_button = meg_obj.GetComponent<ButtonObject>();
			if(dst_button != null)
			{
				dst_button.callBackParam = data.id;
				dst_button.callBack = new ButtonObject.callbackButton(selectGoddessCallback);
			}
			
			// Goddess data is looked up by area id, one goddess per area.
			GoddessesData.GoddessData meg = rc.goddessData.GoddessDataSets[data.id];				
			MenuUtil.TextureASync(meg_obj, "chara/goddess_img", "chG_"+string.Format( "{0:D4}",meg.image_id), "megami", ".png");

			// A goddess that is not owned stays a silhouette. One just unlocked is left unset and
			// remembered, so Update can play its "cl" animation once UnlockedEvent fires. Clearing
			// the global makes that happen only once.
			if( !SaveData.CheckGoddessID( data.id ) ){
                MenuUtil.SetBool( meg_obj, null, "state_cl", false);
			} else if(m_global.UnlockedGoddesID == data.id) {
				unlocked_goddess = meg_obj;
				unlocked_goddess_id = data.id;
				m_global.UnlockedGoddesID = 0;
			} else {
                MenuUtil.SetBool( meg_obj, null, "state_cl", true);
			}
			updateGoddessPiece( meg_obj, data.id );
			
			// 座標登録
			int i = 1;
			foreach(AreaStageInfo stageInfo in data.stageList){
				GameObject p = root.GetObjects(i - 1);
				posList.Add(stageInfo.StageNo, p);
				// From stage 3 on, once the tutorial has ended, the MapRoot object in slot 8 is
				// hidden if it exists.
				if( stageInfo.StageNo == 3 && SaveData.Data.bTutorialEnd ){
					GameObject kusa = root.GetObjects(8);
					if( kusa != null ){
						kusa.SetActive(false);
					}
				}
				
				// ボタンの設置
				StageInfo stageInfoData = rc.mapData.StageInfoSet[stageInfo.StageNo];
				if(stageInfoData != null) {
					GameObject stage_button;
					// battle_category 2 uses the large button, 1 the medium one, and any other
					// value the small one.
					switch(stageInfoData.battle_category)
					{
						case 2:		stage_button = NGUITools.AddChild(p, m_largeStageButton) as GameObject; break;
						case 1:		stage_button = NGUITools.AddChild(p, m_mediumStageButton) as GameObject; break;
						default:	stage_button = NGUITools.AddChild(p, m_smallStageButton) as GameObject; break;
					}
					
					StageSymbol icScript = stage_button.GetComponent<StageSymbol>();
					icScript.SetID(stageInfo.StageNo);
					// The button param is the stage number itself, so a tap lands in
					// selectCallback's 0 to 9999 stage range.
					icScript.SetButton(selectCallback, 0 + stageInfo.StageNo);

					// The just-unlocked stage is drawn disabled until OPEN_STAGE_WAIT reveals it,
					// but it already counts toward opendStageNoMax.
					if( unlocked_stage_id == stageInfo.StageNo) {
						unlocked_stage_atr = (int)stageInfoData.stage_attribution;
						icScript.ToDisableColor();
						opendStageNoMax = Mathf.Max(stageInfo.StageNo, opendStageNoMax);
					}
					else if(SaveData.IsOpenStage(stageInfo.StageNo)) {
						opendStageNoMax = Mathf.Max(stageInfo.StageNo, opendStageNoMax);
						icScript.Enable((int)stageInfoData.stage_attribution);
					}
					else
						icScript.Disable();

					icScript.SetStageText( stageInfo.StageNo.ToString() );

					// The stage number is drawn yellow once the stage has at least
					// COMPLETE_STAR_COUNT stars, and white otherwise.
					bool isMaxStar = SaveData.Stage(stageInfo.StageNo).StarNum >= COMPLETE_STAR_COUNT;
					icScript.SetTextColor( isMaxStar ? Color.yellow : Color.white);
					
					// Both dictionaries are keyed by stage number, so a stage number listed twice
					// would make Add throw.
					btnObjList.Add(stageInfo.StageNo, stage_button);
					signObjList.Add(stageInfo.StageNo, icScript.GetObject());
				}
				i++;
			}

			MapInfo data_info = new MapInfo();
			data_info.obj = obj;
			data_info.meg_obj = meg_obj;

			data_info.areaID = data.id;
			data_info.height = (int)height;
			// The lambda captures this iteration's root and data_info, so each texture entry
			// points at its own area's UITextures.
			Action<string, int> addMapTextureAction = (_fileName, _index) => {
				var texture = new MapInfo.MapTexture();
				texture.textureName = _fileName;
				texture.texture = root.GetBackgroundTexture(_index);
				texture.textureUnlock = root.GetBackgroundUnlockTexture (_index);
				data_info.mapTextures.Add(texture);
			};
			// Names are zero-padded to four digits, so area 5 gives "bg_area_0005" and area 13
			// gives "bg_area_0013_a" and "_b".
			if(data.id == LAST_AREA_ID) {
				addMapTextureAction(string.Format("bg_area_{0:D4}_a", data.id), 0);
				addMapTextureAction(string.Format("bg_area_{0:D4}_b", data.id), 1);
			} else {
				addMapTextureAction(string.Format("bg_area_{0:D4}", data.id), 0);
			}
			
			maps.Add(data_info);
		}

		// 終端
		SetRailMapEnd(3500 + height_total);

		// Read before Start moves the scroll view, then re-read in Start as the new baseline.
		startScrollPos = (int)m_scrollTransform.localPosition.y;

		bLock = false;

		popupSelect = 0;
		selectAPHeal = 0;

		m_panel.Refresh();

		// フレンド機能
		getFriendList = new StageSelectGetFriendList(base.gameObject);
		getFriendList.posList = posList;

		SetSpecialButton();
		SetDreamMastersButton();

		PreStart();

		// Shows stars earned out of three per stage. Example: 40 stages gives a label such as
		// "57/120".
		m_currentCrownCount.text = string.Format("{0}/{1}",
			SaveData.Data.TotalStars, SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count * 3);

		stageFriendRankingList.Clear();
	}

	public void OnClickButtonCrown()
	{
	}

	/// <summary>
	/// Before the tutorial ends the button is hidden. Afterwards it goes to the special-stage menu
	/// through selectCallback, with a badge shown when SCAPI_SummaryInfomation reports an update.
	/// </summary>
	private void SetSpecialButton()
	{
		
		if(SaveData.Data.bTutorialEnd == false)
			m_specialButton.gameObject.SetActive(false);
		else
		{
			m_specialButton.callBackParam = (int)MAP_SEQ.SPECIAL_STAGE_BUTTON;
			m_specialButton.callBack = selectCallback;

			Menu.Instance.CreateExclamation(m_specialBadge);
			m_specialBadge.SetActive(SCAPI_SummaryInfomation.IsUpdateSpecialStage());
		}


	}

	private void SetDreamMastersButton()
	{
		// Both branches hide the button, so it is never shown by this method.
		if(SaveData.Data.bTutorialEnd == false)
			m_dreamMasterButton.gameObject.SetActive(false);
		else
		{
			m_dreamMasterButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Adds the rail-map end marker above the last area and chooses its placement. It returns early
	/// with no marker when area 13's final stage is open, not cleared and no unlock is pending.
	/// </summary>
	private void SetRailMapEnd(float positionY)
	{
		Dictionary<int, MapData.Area> areaSets = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
		bool isLastArea = false;
		int lastStageNumber = 0;
		if(areaSets.ContainsKey(MenuStageSelect.LAST_AREA_ID))
		{
			MapData.Area targetArea = areaSets[MenuStageSelect.LAST_AREA_ID];
			lastStageNumber = targetArea.stageList[targetArea.stageList.Count - 1].StageNo;

			// 海域13まで解放されていてかつ最終ステージが開放されていない場合は、海域12まで表示できなければならない
			if(SaveData.IsOpenStage(targetArea.stageList[targetArea.stageList.Count - 1].StageNo) && !SaveData.IsClearStage(lastStageNumber) && m_global.UnlockedStageNo == 0)
				return;

			isLastArea = true;
		}

		var endObj = NGUITools.AddChild(scroll, Resources.Load("map_root/map_root_end") as GameObject);
		
		m_railMapEnd = endObj.GetComponent<RailMapEnd>(); 
		m_railMapEnd.SetAreaData();

		// Half the top area's height, so the marker is offset from that area's center.
		int endHeight = maps[maps.Count-1].height / 2;

		/// 解放されていて、かつ最終ステージが開放されたあとの演出が終わっていないならば
		if(isLastArea && !SaveData.IsClearStage(lastStageNumber))
			m_railMapEnd.SetLastPosition(positionY, endHeight, offsetScale);
		else
			m_railMapEnd.SetPosition(positionY, endHeight, offsetScale);
	}

	//------------------------------------------------
	void PreStart()
	{
		GameObject menuSubRoot = base.gameObject;
		if (menuSubRoot != null)
		{
			// Routes the root's back button through selectCallback with BACK_MENU.
			ButtonsObject mSubRoot = menuSubRoot.GetComponent<ButtonsObject>();
			if (mSubRoot != null)
			{
				mSubRoot.callBackParam = (int)MAP_SEQ.BACK_MENU;
				mSubRoot.callBack = new ButtonsObject.callbackButton(selectCallback);
			}
		}

		// チュートリアル開始フラグ
		if( !SaveData.Data.bFirstTutorialEnd )
		{
			// Set and saved on the first visit only.
			SaveData.Data.bFirstTutorialEnd = true;
			SaveData.Save();
		}
		
		// The unlock animation runs only when a stage was just unlocked, no goddess unlock is
		// waiting, and no event is active. Otherwise pending events start at once and the map
		// accepts input.
		if(unlocked_stage_id > 0 && unlocked_goddess == null && !SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
			// ステージ開放イベント			
			bool isLastArea = false;
			Dictionary<int, MapData.Area> areaSets = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
			if(areaSets.ContainsKey(MenuStageSelect.LAST_AREA_ID))
			{
				MapData.Area targetArea = areaSets[MenuStageSelect.LAST_AREA_ID];
				// Unlocking area 13's final stage first plays the rail-end release through
				// LAST_STAGE_OPEN. Its callback then falls into the normal OPEN_STAGE_WAIT reveal.
				isLastArea = (targetArea.stageList[targetArea.stageList.Count - 1].StageNo == unlocked_stage_id);
			}

			// 最終ステージとの開放チェックは分けて方が良い、影響を最小限にする場合の記述
			if(isLastArea)
				Seq = (int)MAP_SEQ.LAST_STAGE_OPEN;
			else
				Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;

			// Sixty frames before the reveal, which LAST_STAGE_OPEN also reuses as its countdown.
			WaitCount = 60;

			// Clearing the global keeps a reload of the screen from replaying the unlock. The
			// local unlocked_stage_id still drives the animation.
			m_global.UnlockedStageNo = 0;

			// Buttons and flicks stay locked until OPEN_STAGE finishes.
			ButtonObject.ButtonLockEvent = true;
			FlickButtonObject.ButtonLock = true;
		} else {
			eventStart();

			Seq = (int)MAP_SEQ.SELECT;
		}

		SubSeq = 0;
		
		// プレイヤー情報
		ButtonObject button 
			= cursor.transform.Find("user_root/frame").GetComponent<ButtonObject>();
		if(button != null)
		{
			button.callBackParam = (int)MAP_SEQ.PLAYER_TOUCH;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		Menu.MenuSubRoot.toBackTab = 0;

		if(!SingletonMonoBehaviour<EventManager>.Instance.IsActive())
		{
			lbcheck = new MenuLoginBonusCheck();
		}

		// Score rankings are only set up after the tutorial. InitPopupStageInfo checks for null
		// before using the manager.
		if(SaveData.Data.bTutorialEnd)
			scoreRankingMgr = new StageScoreRankingManager(this.posList);
	}
	
	//------------------------------------------------
	void Start()
	{
		// Moves to a fixed starting offset and records the resulting local y as the baseline for
		// saved offsets.
		m_scrollView.MoveRelative( new Vector3(0,-3268 - startScrollPos, 0));
		startScrollPos = (int)m_scrollTransform.localPosition.y;
		
		if(m_global.UnlockedAreaID >= 2) {
			// A new area (id 2 or higher) centers on "pos_witch" of the area below it, because
			// maps index UnlockedAreaID - 2 is area id UnlockedAreaID - 1. setScrollPos only
			// stores the offset, and it is applied further down.
			Vector3 pos = maps[m_global.UnlockedAreaID-2].obj.transform.Find("pos_witch").gameObject.transform.position;
			setScrollPos(pos);
		} else if(SaveData.Data.bTutorialEnd) {
			stageNo = m_global.stageNo;
			if(posList.ContainsKey(stageNo)) {
				setScrollPos(posList[stageNo].transform.position);
			}
		}

		// Stays -1 when area 13 is absent, so no real stage number matches it.
		int lastStageNumber = -1;
		Dictionary<int, MapData.Area> areaSets = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
		if(areaSets.ContainsKey(MenuStageSelect.LAST_AREA_ID))
		{
			MapData.Area targetArea = areaSets[MenuStageSelect.LAST_AREA_ID];
			lastStageNumber = targetArea.stageList[targetArea.stageList.Count - 1].StageNo;
		}

		// 終端、Mapの終端は常に終端ステージ基準でスクロール位置をリセットする
		if(unlocked_stage_id == lastStageNumber)
			m_scrollView.ResetPosition();
		else
		{
			m_scrollView.MoveRelative(new Vector3(0, m_global.stage_scroll_pos, 0));
		}

		// setCursorPos reads posList by key, so the saved stage must be one placed in Awake.
		if(m_global.stageNo > 0) {
			setCursorPos(m_global.stageNo);
		}

		setCursorImage();

		if(m_global.stageNo > 0) {
			RootController rc = SingletonMonoBehaviour<RootController>.Instance;
			StageInfo info = rc.mapData.StageInfoSet[m_global.stageNo];
			if(rc.mapData.AreaSets.ContainsKey(info.area_id)) {
				int bgmNo = rc.mapData.AreaSets[info.area_id].bgmID;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgmNo, 30);	
				soundPlayNo = bgmNo;
				// Starting the cooldown keeps Update from switching tracks for the next 120
				// frames.
				soundChangeCount = soundChangeCountMax;
			}
		}
	}

	/// <summary>
	/// Turns on switch_01 to switch_06 for each goddess piece the player owns, then shows the
	/// goddess as owned unless her unlock animation is still pending.
	/// </summary>
	private void updateGoddessPiece( GameObject meg_obj, int id ){
		for( int i = 1; i <= 6; i++ ){
			int num = SaveData.GoddessPiece( id, i );
			if( num > 0 ){
				MenuUtil.SetBool( meg_obj, null, "switch_" + string.Format("{0:D2}", i), true );
			}else{
				MenuUtil.SetBool( meg_obj, null, "switch_" + string.Format("{0:D2}", i), false);
			}
			
		}
		// 開封演出の瞬間に、一瞬シルエット推しのが見えてしまう
		if(unlocked_goddess != null && unlocked_goddess_id == id) {
			return;
		}

        if( SaveData.CheckGoddessID( id ) && !MenuUtil.GetBool( meg_obj, null, "state_cl" ) )
		{
			MenuUtil.SetBool( meg_obj, null, "state_cl", true);
		}
	}

	// プレイヤーの設定に依存するため、プレイヤー情報を見に来たときも
	// 初期化
	private void setCursorImage() {
		// Shows the face of the first diver in the current party on the cursor, and does nothing
		// if that diver id is not in the diver table.
		RootController rc = SingletonMonoBehaviour<RootController>.Instance;
		int friendPartyIndex = SaveData.GetPartySetsIndex(SaveData.Data.partyIndex, 0);
		SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(friendPartyIndex);
		if(rc.diverData.DiverSets.ContainsKey(diverInfo.DiverID)) {
			DiversData.DiverData diverData = rc.diverData.DiverSets[diverInfo.DiverID];
			MenuUtil.TextureASync( cursor, "user_root/frame/image", "chF_" + string.Format( "{0:D4}", diverData.image_id), null, ".png");
		}
	}

	//------------------------------------------------
	private void setCursorPos(int stageNo, bool bPos = true){
		// ステージの場所へ持って行く
		if(bPos) {
			// The cursor sits slightly left of the stage anchor. The same offset is applied during
			// the OPEN_STAGE glide.
			Vector3 pos = posList[stageNo].transform.position;
			pos.x += -0.1f;
			cursor.transform.position = pos;
		}

		// ステージクリアのサインを消す
		foreach( KeyValuePair<int, GameObject> pair in signObjList )
		{
			// Only the selected stage's sign is left active, and every other stage's sign is
			// hidden.
			if(pair.Key == stageNo) {
				pair.Value.SetActive(true);
			} else {
				pair.Value.SetActive(false);
			}
		}
	}

	//--------------------------------------
	private bool visibleCursor() {
		// Counts as visible when the stage's world y is within ±1 of the screen center. A stage
		// not on the map also counts as visible, so music falls back to stageNo.
		if(!posList.ContainsKey(stageNo))
			return true;

		// 画面センターから±１の距離の間
		if(Mathf.Abs(posList[stageNo].transform.position.y)<=1.0f)
			return true;

		return false;
	}
	/// <summary>
	/// Returns the open stage nearest the screen center within 2 world units, or stageNo if none is
	/// that close. Example: stage 4 at y 0.3 and stage 5 at y -1.5 gives 4.
	/// </summary>
	private int centerShowStageNo() {
		float centerShowStge = 2f;
		int centerShowStgNo = stageNo;

		foreach( KeyValuePair<int, GameObject> pair in posList )
		{
			// アンロックされていない場合は中央表示判定しない（上部から始めると、解放アニメなしでアンロックされた場合に、中央に来てしまう）
			if(pair.Key <= opendStageNoMax) {
				float abs = Mathf.Abs( pair.Value.transform.position.y );
				if(abs < centerShowStge)
				{
					centerShowStge = abs;
					centerShowStgNo = pair.Key;
				}
			}
		}
		return centerShowStgNo;
	}

	//--------------------------------------------------------
	private void setScrollPos(Vector3 pos) {
			// mapHeight is the scroll limit: all area heights minus half the top one. scrollPos
			// turns the world distance from stage 1 into pixels. With a screen height of 1136 and
			// a distance of 2, it is -1136, clamped so it never goes below -mapHeight.
			int mapHeight = maps.Sum( _value => _value.height ) - maps[maps.Count-1].height / 2;

			Vector3 startPos = posList[1].transform.position;
			float diff = pos.y - startPos.y;
			int scrollPos = (int)(-RootViewController.screenHeight/2f*diff);
			scrollPos = Mathf.Max(scrollPos, -mapHeight);

			m_global.stage_scroll_pos = scrollPos;
	}
	
	//------------------------------------------------
	// 女神解放や海域解放演出中はクリアしたステージ演出を行いたくないので、
	// 一番最初に演出が開始された時にトリガーを投げるようにする
	private void eventStart()
	{
		// Starts at most one pending unlock event and, after a stage unlock, the result event. It
		// does nothing once an area-open animation has begun or while an event runs.
		if(!unlocked_stage_event)
			return;

		if(SingletonMonoBehaviour<EventManager>.Instance.IsActive())
			return;

		if(!SingletonMonoBehaviour<EventManager>.Instance.RequestUpdate("unlock_stg")) {
			// Stops at the first uncleared stage below GetStageMax, trying "unlock_stg" first and
			// "unlock_stg2" if that does not start.
			for(int i = 1; i < SaveData.GetStageMax(); i++) {
				if(!SaveData.IsClearStage(i)) {
					if(!SingletonMonoBehaviour<EventManager>.Instance.Start("unlock_stg", i) ) {
						if(SingletonMonoBehaviour<EventManager>.Instance.Start("unlock_stg2", i) ) {
						}
					}
					break;
				}
			}
			if(unlocked_stage_id > 0) {
				SingletonMonoBehaviour<EventManager>.Instance.Start("result_unlock_stg", unlocked_stage_id);
				if(unlocked_area_id == 0) {
					RootController rc = SingletonMonoBehaviour<RootController>.Instance;
					// With no area unlock, the global is cleared here. Before clearing, an
					// unlocked number beyond the stage count marks every stage cleared.
					if(m_global.UnlockedStageNo > rc.mapData.StageInfoSet.Count)
					{
						m_global.IsAllStageClear = true;
					}
					m_global.UnlockedStageNo = 0;
				}
			}
		}
	}

	//------------------------------------------------
	private void CheckBGPicture(){

		// Shows the areas near the view and hides the others, adding a margin so textures are
		// released only when an area is well off screen.
		float posY = m_scrollTransform.localPosition.y;
		
		for( int i = 0; i < maps.Count; i++ ){
			float center = 0;
			if( i == 0 ){
				// The window is the area's own height for the first area, and otherwise the mean
				// of its height and the previous one's. The show range is 100 / offsetScale
				// smaller than that.
				center = maps[i].height;
			}else{
				center = maps[i].height * 0.5f + maps[i-1].height * 0.5f;
			}
			float offset = center - (100 / offsetScale);
			
			if( Mathf.Abs( maps[i].obj.transform.localPosition.y + posY ) <= offset ){
				if( !maps[i].obj.activeSelf ){
					maps[i].obj.SetActive( true );
					updateGoddessPiece( maps[i].meg_obj, maps[i].areaID );
				}
				AreaTextureEnable(maps[i]);
				
				// The area currently being unlocked is skipped so its "open" animation is not
				// overridden by the saved lock state.
				if( maps[i].areaID == unlocked_area_id ){
				}else{
					if( maps[i].areaID > 1 )
						MenuUtil.SetBool( maps[i].obj, null, "state", SaveData.IsOpenArea( maps[i].areaID ));
					
				}
				
			}else{
				maps[i].obj.SetActive( false );
				// Between the show range and the full window the area is hidden but keeps its
				// textures. Example: area 2 with heights 2000 and 1800 has a window of 1900 and a
				// show range of 1800, so at distance 1850 its textures stay, and at 1950 they are
				// released.
				if( Mathf.Abs( maps[i].obj.transform.localPosition.y + posY) > center){
					AreaTextureDisable(maps[i]);
				}
			}
		}
	}

	/// <summary>
	/// Starts a load only if the texture is neither loading nor loaded. If it is already loaded, it
	/// is assigned at once. If it is still loading, the callback from the earlier request assigns
	/// it.
	/// </summary>
	void AreaTextureEnable(MapInfo info)
	{
		foreach (MapInfo.MapTexture mapTexture in info.mapTextures)
		{
			string fileName = mapTexture.textureName;
			if(!grm.IsLoading(fileName) && !grm.IsLoaded(fileName)) {
				grm.LoadTexture(fileName, () => {
					mapTexture.texture.mainTexture =
						UnitySingleton<GameResourceManager>.Instance.Texture(fileName);
					if(mapTexture.textureUnlock != null) {
						mapTexture.textureUnlock.mainTexture = mapTexture.texture.mainTexture;
					}
				});
			} else if(grm.IsLoaded(fileName)) {
				mapTexture.texture.mainTexture =
					UnitySingleton<GameResourceManager>.Instance.Texture(fileName);
				if(mapTexture.textureUnlock != null) {
					mapTexture.textureUnlock.mainTexture = mapTexture.texture.mainTexture;
				}
			}
		}
	}

	/// <summary>
	/// References are cleared before Release, so neither UITexture keeps pointing at a released
	/// texture.
	/// </summary>
	void AreaTextureDisable(MapInfo info)
	{
		foreach (MapInfo.MapTexture mapTexture in info.mapTextures)
		{
			mapTexture.texture.mainTexture = null;
			if(mapTexture.textureUnlock != null) {
				mapTexture.textureUnlock.mainTexture = null;
			}
			grm.Release(mapTexture.textureName);
		}
	}

	//------------------------------------------------
	private void LastStageReleaseCallback()
	{
		// Called by RailMapEnd when its last-stage animation ends, handing over to the normal
		// stage-reveal sequence with a 60-frame wait.
		Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;	
		WaitCount = 60;

		ButtonObject.ButtonLockEvent = true;
		FlickButtonObject.ButtonLock = true;
	}

	//------------------------------------------------
	void Update()
	{
		// Scrolling is off while any event runs and until the unlock sequence clears
		// unlocked_stage_id.
		if(m_scrollView != null)
		{
			m_scrollView.enabled = 
				!(SingletonMonoBehaviour<EventManager>.Instance.IsActive() || unlocked_stage_id > 0);
		}

		// The flag is consumed once. A pending goddess unlock plays first. Otherwise a new area
		// plays "open" on its own map (index UnlockedAreaID - 1) and the stage-reveal wait starts.
		if(m_global.UnlockedEvent) {
			m_global.UnlockedEvent = false;
			if(unlocked_goddess != null) {
				MenuUtil.SetBool( unlocked_goddess, null, "cl", true );
				unlocked_goddess = null;
			} else if(m_global.UnlockedAreaID >= 2) {
				MenuUtil.SetTrigger( maps[m_global.UnlockedAreaID-1].obj, null, "open" );
				m_global.UnlockedAreaID = 0;

				Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;	
				WaitCount = 60;
				// Stops eventStart at the end of OPEN_STAGE, so stage unlock events do not overlap
				// the area-open presentation.
				unlocked_stage_event = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("area_open");

				ButtonObject.ButtonLockEvent = true;
			}
		}

		switch(Seq)
		{
		case (int)MAP_SEQ.OPEN_STAGE_WAIT:
			if(--WaitCount <= 0) {
				if(unlocked_stage_id > 0 && btnObjList.ContainsKey(unlocked_stage_id))
				{
					GameObject obj = btnObjList[unlocked_stage_id];
					// Shows the button sprite for the stage's attribute, hides the shadow, whitens
					// the label and spawns the unlock effect at the button.
					obj.transform.Find(string.Format("st_button_ac/button_{0}", unlocked_stage_atr)).gameObject.SetActive (true);
					obj.transform.Find("st_button_shadow").gameObject.SetActive (false);
					MenuUtil.WidgetColor( obj, "st_num_label", new Color(1f,1f,1f,1f));
					
					GameObject obj2 = NGUITools.AddChild(scroll, unlocked_effect);
					obj2.transform.position = obj.transform.position;
					obj2.SetActive(true);
					
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("stage_open");
				}

				WaitCount = 30;
				Seq = (int)MAP_SEQ.OPEN_STAGE_MOVE;
			}
			break;
		
		case (int)MAP_SEQ.OPEN_STAGE_MOVE:
			if(--WaitCount <= 0) {
				m_global.stageNo = unlocked_stage_id;

				// WaitCountMax and WaitCount both start at 40, the number of frames the cursor
				// glide takes.
				WaitCountMax = WaitCount = 40;
				Seq = (int)MAP_SEQ.OPEN_STAGE;
			}
			break;

		case (int)MAP_SEQ.OPEN_STAGE:
			--WaitCount;
			if(cursor != null && posList.ContainsKey(unlocked_stage_id) && posList.ContainsKey(unlocked_stage_id - 1))
			{
				// The lerp factor falls from 39/40 to 0, so the cursor moves from the previous
				// stage to the unlocked one. Stage 1 has no previous entry, so the cursor is not
				// moved.
				Vector3 v = Vector3.Lerp(posList[unlocked_stage_id].transform.position, posList[unlocked_stage_id-1].transform.position, 
				                         (float)WaitCount / (float)WaitCountMax);
				v.x += -0.1f;
				cursor.transform.position = v;	
			}
			// At the end, input is unlocked, pending events start, the selection is saved, and
			// both unlock ids are cleared, which also re-enables scrolling.
			if(WaitCount <= 0) {
				stageNo = unlocked_stage_id;
				setCursorPos(unlocked_stage_id, false);

				ButtonObject.ButtonLockEvent = false;
				FlickButtonObject.ButtonLock = false;
				
				eventStart();

				if(posList.ContainsKey(unlocked_stage_id))
				{
					SaveData.Data.selectStageNo = unlocked_stage_id;
				}
				m_global.UnlockedStageNo = 0;

				Seq = (int)MAP_SEQ.SELECT;
				unlocked_stage_id = 0;
				unlocked_area_id = 0;
			}
			break;
			
		case (int)MAP_SEQ.WAIT:
			// The test is "< 0", so SetWait(x, 20) resumes x after 21 frames.
			if(--WaitCount < 0){
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
			
		case (int)MAP_SEQ.SELECT:
			{
				SingletonMonoBehaviour<MenuSystem>.Instance.CheckAchievement();
				// The Android back key leaves for menu 41 and parks the state machine in END.
				if (SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android())
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					Menu.MenuSubRoot.ChangeMenu( 41, false, 20, null);
					bLock = true;
					Seq = (int)MAP_SEQ.END;
					SubSeq = 0;
				}
			}
			break;
			
	//------------------------------------------------
	//ステージ情報
		case (int)MAP_SEQ.STAGE_INFO:
			UpdatePopupStageInfo();
			break;
				
	//------------------------------------------------
	//POPUP
		case (int)MAP_SEQ.POPUP_INFO:
			UpdatePopupInfo();
			break;
				
	//------------------------------------------------
	//FRIEND
		case (int)MAP_SEQ.FRIEND_INFO:
			UpdatePopupFriendInfo();
			break;
				
	//------------------------------------------------
	//女神情報
		case (int)MAP_SEQ.GODDESS_INFO:
			UpdatePopupGoddessInfo();
			break;
				
	//------------------------------------------------
	//SC
		case (int)MAP_SEQ.SC_REQ_AP_HEAL:
		case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
		case (int)MAP_SEQ.SC_REQ_DFRAME:
			UpdateScReq();
			break;

//------------------------------------------------
//SUBSTORY
		case (int)MAP_SEQ.SUBSTORY:
			// Waits until the substory condition popup finishes, then destroys it and returns to
			// SELECT.
			if (!m_substoryConditionPopup.IsRunning())
			{
				m_substoryConditionPopup.Destroy();
				m_substoryConditionPopup = null;

				Seq = (int)MAP_SEQ.SELECT;
				SubSeq = 0;
			}
		break;

//------------------------------------------------
// 最終ステージ用
		case (int)MAP_SEQ.LAST_STAGE_OPEN:
		{	
			switch(SubSeq) 
			{
				case 0:
					// Waits for the server to be idle, then counts down the 60 frames set in
					// PreStart.
					if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
						SubSeq++;
					break;
				case 1:
					// Fires only when the count is exactly 0. SubSeq 2 has no case, so the state
					// idles until LastStageReleaseCallback changes Seq.
					if(--WaitCount == 0)
					{
						m_railMapEnd.LastStageRelease(LastStageReleaseCallback);
						SubSeq++;
					}
					break;
			}

		}
		break;
		}

		// Runs on every frame whatever Seq is, so textures follow scrolling even while popups are
		// open.
		CheckBGPicture();

		if(soundChangeCount > 0) {
			soundChangeCount--;
		}
		// Once the cooldown ends and the sound manager is ready, music follows the area of the
		// cursor's stage, or of the open stage nearest the center when the cursor is off screen.
		// It changes only when the track differs.
		if(soundChangeCount <= 0 && SingletonMonoBehaviour<SoundManager>.Instance.ReadyBGM()) {
			RootController rc = SingletonMonoBehaviour<RootController>.Instance;
			int changeStageNo = stageNo;
			if(!visibleCursor()) {
				changeStageNo = centerShowStageNo();
			}

			if(rc.mapData.StageInfoSet.ContainsKey(changeStageNo)) {
				MapData.StageInfo info = rc.mapData.StageInfoSet[changeStageNo];

				if(rc.mapData.AreaSets.ContainsKey(info.area_id)) {
					int bgmNo = rc.mapData.AreaSets[info.area_id].bgmID;

					if(soundPlayNo != bgmNo) {
						SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgmNo, 30);	
						soundPlayNo = bgmNo;
						soundChangeCount = soundChangeCountMax;
					}
				}
			}
		}

		//---------
		//フレンドランキング取得
		if( getFriendList != null ){
			getFriendList.Update();
			// The three managers write bLock in turn, so the last one updated this frame decides
			// it. Login bonus is checked only after the friend list has finished.
			bLock =  getFriendList.IsBusy()?true:false;
		}

		//------------------------------------------
		//登録フレンドランキングのリスト終了後にログインボーナスの取得
		if( getFriendList != null && !getFriendList.IsBusy() && lbcheck != null) {
			lbcheck.Update();

			bLock =  lbcheck.IsBusy()?true:false;
		}

		if(scoreRankingMgr != null)
		{
			scoreRankingMgr.Update();
			bLock = scoreRankingMgr.IsBusy() ? true : false;
		}
	}
		
	//------------------------------------------
	// ステージ情報画面
	private void InitPopupStageInfo(){
		// Builds the stage window for stageNo and wires close, dive and reward buttons into
		// selectCallback through the STAGE_INFO range.
		stage_window = NGUITools.AddChild( base.gameObject, stage_info);
		MenuUtil.SetLayer(stage_window, stage_info.layer);
		RailMapStageInfo railMapStageInfo = stage_window.GetComponent<RailMapStageInfo>();
		railMapStageInfo.SetCloseButton(selectCallback,(int)MAP_SEQ.STAGE_INFO_CLOSE);
		railMapStageInfo.SetOkButton(selectCallback,(int)MAP_SEQ.STAGE_INFO_GO_TO_DIVE);
		railMapStageInfo.SetCrownButton(selectCallback,(int)MAP_SEQ.STAGE_INFO_REWORD_OPEN);

		// 回想ボタンを出すか
		if(SaveData.IsClearStage(stageNo))
		{
			railMapStageInfo.SetRecollectionButton(selectCallback, (int)MAP_SEQ.STAGE_INFO_RECOLLECTION);
		}
		else
		{	
			railMapStageInfo.RecollectionButtonOff();
		}

		if(scoreRankingMgr != null && scoreRankingMgr.IsScoreRankingStage(stageNo))
		{
			railMapStageInfo.SetNationalButton(selectCallback,(int)MAP_SEQ.STAGE_INFO_NATIONAL);
		}

		setStageInfo(railMapStageInfo, stageNo);

		MenuUtil.SetBool(stage_window, null, "switch", true);
		popupIndex = 0;
		Menu.Instance.MenuTabLock = true;

		if(SaveData.Data.bTutorialEnd)
		{
			friendScoreRank = new FriendScoreRankManager(stage_window, friend_rank_info, popup_userinfo, stageFriendRankingList, stageNo, railMapStageInfo.GetFriendRanking());
		}
		else
		{
			railMapStageInfo.FriendRankingOff();
		}

		// Called at SubSeq 0, so after the 20-frame wait the window sits at SubSeq 1 awaiting
		// input.
		SetWait((int)MAP_SEQ.STAGE_INFO, 20); SubSeq++;
	}

	/// <summary>
	/// Fills the window for the given stage and records it as the selection, with the current
	/// scroll offset, so returning to the map restores both.
	/// </summary>
	private void setStageInfo(RailMapStageInfo stageInfo, int stageNo){
		if(stageInfo == null)
			return;

		RootController rc = SingletonMonoBehaviour<RootController>.Instance;
		
		m_global.stageNo = stageNo;
		SaveData.Data.selectStageNo = stageNo;

		m_global.stage_scroll_pos = (int)m_scrollTransform.localPosition.y - startScrollPos;

		stageInfo.SetStageData( rc.mapData.StageInfoSet[ stageNo ] );
		SaveData.StageInfo stageSetDate = SaveData.Stage( stageNo );
		stageInfo.SetCrown(stageSetDate != null ? stageSetDate.StarNum:0 );
		stageInfo.SetDropItems(stageNo);
		stageInfo.SetBonusItem(stageNo);
		// The substory entry appears only for a cleared stage that has a substory quest.
		if(SaveData.IsClearStage(stageNo) && SCAPI_StageInfo.HasSubstoryQuest(stageNo))
			stageInfo.SetSubstory(stageNo);
		else
			stageInfo.SubstoryOff();

		// ボーナスジェム
		// データの存在有無によるのでsetStageDataに内包するのではなく、
		// こちらに記述する
		stageInfo.SetGems(stageNo);
	}

	/// <summary>
	/// Opens the crown-score popup over the stage window. It is called at SubSeq 5 and leaves
	/// SubSeq at 6 until its OK button is pressed.
	/// </summary>
	private void InitScoreRewardPopup()
	{
		reward_popup_window = NGUITools.AddChild(base.gameObject, reward_popup_res);
		MenuUtil.SetLayer(reward_popup_window, reward_popup_res.layer);

		ButtonObject button = reward_popup_window.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();

		if(button != null) {
			button.callBackParam = (int)MAP_SEQ.STAGE_INFO_REWORD_CLOSE;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
		}

		StageInfo stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
		// Thresholds use group separators, so 12345 shows as "12,345".
		MenuUtil.LabelText(reward_popup_window, "pos/crown_info/info_01/point_value", stageInfo.star1_score.ToString("#,0"), false);
		MenuUtil.LabelText(reward_popup_window, "pos/crown_info/info_02/point_value", stageInfo.star2_score.ToString("#,0"), false);
		MenuUtil.LabelText(reward_popup_window, "pos/crown_info/info_03/point_value", stageInfo.star3_score.ToString("#,0"), false);

		MenuUtil.SetBool(reward_popup_window, null, "switch", true);
		SetWait((int)MAP_SEQ.STAGE_INFO, 20);
		SubSeq++;
	}

	/// <summary>
	/// Steps: 0 open, 1 shown, 2 closing, 3 pre-dive checks, 4 destroy and route, 5 to 7 reward
	/// popup, 8 and 9 refresh AP before the checks.
	/// </summary>
	private void UpdatePopupStageInfo()
	{
		switch(SubSeq) {
		case 0:
			InitPopupStageInfo();
			break;

		case 1:
			if(SaveData.Data.bTutorialEnd && friendScoreRank != null)
			{
				friendScoreRank.Update();
			}
			break;
			
		case 2:
			Menu.Instance.MenuTabLock = false;
			MenuUtil.SetBool(stage_window, null, "switch", false);
			SetWait((int)MAP_SEQ.STAGE_INFO, 20); SubSeq = 4;

			break;

		case 3:
			StageInfo setStage = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];

			// add_ap is the most AP reachable after one full heal: apMax when AP is already full,
			// or ap + apMax otherwise. Example: ap 10 and apMax 50 give 60, and a full 50 gives
			// 50.
			int add_ap = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;

			// Checks run in order: cost above the reachable AP, diver box full, then AP short.
			// Each closes the window, and SubSeq 4 opens the matching popup.
			if(setStage.use_ap > add_ap) {
				MenuUtil.SetBool(stage_window, null, "switch", false);
				popupIndex = (int)POPUP_ID.COST_APMAX_OVER;
				SetWait((int)MAP_SEQ.STAGE_INFO, 20); SubSeq = 4;
			} else if(SaveData.IsCardMax(true)){
				MenuUtil.SetBool(stage_window, null, "switch", false);
				popupIndex = (int)POPUP_ID.CARD_OVER;
				SetWait((int)MAP_SEQ.STAGE_INFO, 20); SubSeq = 4;
			} else if(setStage.use_ap > SaveData.Data.ap) {
				MenuUtil.SetBool(stage_window, null, "switch", false);
				popupIndex = (int)POPUP_ID.AP_EMPTY;
				SetWait((int)MAP_SEQ.STAGE_INFO, 20); SubSeq = 4;
			} else {
				ChangeScreen("briefing");
				MenuUtil.SetBool(stage_window, null, "switch", false);
				Menu.Instance.MenuTabLock = false;
			}
			break;

		// Destroys the window. One of the three error popups follows, and any other case returns
		// to SELECT.
		case 4:
			Destroy(stage_window);
			stage_window = null;
			friendScoreRank = null;
			
			if(popupIndex == (int)POPUP_ID.AP_EMPTY) {
				ChangeScreen("popup_info");
			} else if(popupIndex == (int)POPUP_ID.CARD_OVER) {
				ChangeScreen("popup_info");
			} else if(popupIndex == (int)POPUP_ID.COST_APMAX_OVER) {
				ChangeScreen("popup_info");
			} else {
				Seq = (int)MAP_SEQ.SELECT;
				SubSeq = 0;
			}
			break;

		case 5:
			InitScoreRewardPopup();
			break;
		case 6:
			break;

		// Closing the reward popup returns to SubSeq 1 with the stage window still open.
		case 7:
			if(reward_popup_window) {
				Destroy(reward_popup_window);
				reward_popup_window = null;
			}
			SubSeq = 1;
			break;

		case 8:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
			SubSeq = 9;
			break;

		// Stays here until the server is idle and the AP update reports ERROR_OK, then runs the
		// pre-dive checks.
		case 9:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() && SCAPI_ApUpdate.Data.RESULT == SCAPI.ERROR_OK )
			{
				SubSeq = 3;
			}
			break;
		}	
	}


	//------------------------------------------
	// ポップアップを呼ぶ
	private void setPopup(int popupID) {
		// Moves to POPUP_INFO, whose SubSeq 0 builds the popup for this id.
		popupIndex = popupID;
		ChangeScreen("popup_info");
	}

	//------------------------------------------
	// ポップアップを初期化する
	private void InitPopupInfo() {
		// Builds the popup and waits 20 frames, ending at SubSeq 1, where a button press is
		// accepted.
		setPopupInfo(popupIndex);
		SetWait((int)MAP_SEQ.POPUP_INFO, 20); SubSeq++;
	}

	//------------------------------------------
	// ポップアップのウィンドウセットを行う
	// Open及びCreateは同じ値にして置くこと
	private void setPopupInfo(int _id) {
		
		// Each case opens a common popup layout through OpenPopup and finds its instance by clone
		// name under the parent. Buttons carry POPUP_INFO plus their index, and the action
		// delegates decide what happens after closing.
		actionButton0 = null;
		actionButton1 = null;
		actionButton2 = null;
		actionButton3 = null;
		
		switch(_id) {
		case (int)POPUP_ID.NETWORK_ERROR:
			Menu.MenuSubRoot.OpenPopup( 4, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
				ButtonObject btn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn != null) {
					btn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn.enableBack();
				}

				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pr_error_net_title" ),false);
				string info1 = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pr_error_net_txt" ));
				MenuUtil.LabelText(obj, "pos/txt", info1,false);
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					// Seq 0 is SELECT.
					Seq = 0;
					SubSeq = 0;
				};
			}
			break;
			
		case (int)POPUP_ID.AP_EMPTY:
			Menu.MenuSubRoot.OpenPopup( 5, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				btn_nn = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_short_ap_title" ) ,false);
				
				// Priority is the AP item (id 1001) when one is owned, then spending DC, and
				// otherwise sending the player to the shop.
				selectAPHeal = 0;
				SaveData.ItemInfo item = SaveData.FindItem(1001);
				if(item != null && item.ItemNum > 0) {
					selectAPHeal = 2;
					MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_ap_heal_txt" ),false);
					MenuUtil.LabelText(obj, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_ap_heal_btn" ),false);
				} else if(SaveData.GetDCNum() > 0){
					selectAPHeal = 1;
					MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_txt" ),false);
					MenuUtil.LabelText(obj, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_btn" ),false);
				} else {
					selectAPHeal = 0;
					MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_buy_drop_txt" ),false);
					MenuUtil.LabelText(obj, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_go_to_shop_btn" ),false);
				}
				actionButton0 = delegate					// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
				actionButton1 = delegate					// ボタン選択時実行
				{
					switch(selectAPHeal) {
					case 2:
						ChangeScreen("sc_req_ap_heal_item");
						break;
					case 1:
						ChangeScreen("sc_req_ap_heal");
						break;
					default:
						ChangeScreen("go_to_shop");
						Menu.Instance.bShopDCMode = true;
						break;
					}
				};
			}
			break;
			
		case (int)POPUP_ID.CARD_OVER:
			Menu.MenuSubRoot.OpenPopup( 6, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				// Three choices: extend the diver frame (or a "cannot extend" popup at the limit),
				// go to power-up, or open the diver list in sell mode.
				btn_nn = obj.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					MenuUtil.LabelText(obj, "pos/btn_01/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_pop_extend_btn" ),false);
				}
				
				btn_nn = obj.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 2;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					MenuUtil.LabelText(obj, "pos/btn_02/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_pop_intension_btn" ),false);
				}
				
				btn_nn = obj.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 3;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					MenuUtil.LabelText(obj, "pos/btn_03/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_pop_sell_btn" ),false);
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt" , SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_diver_count_over_title" ),false);
				string info1 = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_diver_count_over_txt" ),SaveData.GetCardOverNum() );
				MenuUtil.LabelText(obj, "pos/txt",info1,false);
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
				actionButton1 = delegate											// ボタン選択時実行
				{
					if(SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM)){
						setPopup((int)POPUP_ID.CARD_FRAME_BUY_OVER);
					} else {
						setPopup((int)POPUP_ID.CARD_FRAME_BUY);
					}
				};
				actionButton2 = delegate											// ボタン選択時実行
				{
					ChangeScreen("go_to_powerup");
				};
				actionButton3 = delegate											// ボタン選択時実行
				{
					ChangeScreen("go_to_diverview");
				};
			}	
			break;
		
		case (int)POPUP_ID.COST_APMAX_OVER:
			Menu.MenuSubRoot.OpenPopup( 4, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_short_ap_title" ) ,false);
				
				string info = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_cost_apmax_over" ));
				MenuUtil.LabelText(obj, "pos/txt", info,false);
				
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
			}
			break;
		
		case (int)POPUP_ID.CARD_FRAME_BUY:
			Menu.MenuSubRoot.OpenPopup( 5, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				btn_nn = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_buy_title" ) ,false);
				
				// bDCPoint decides whether yes buys with DC or opens the shop.
				if(SaveData.GetDCNum() > 0) {
					bDCPoint = true;
					MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_use_drop_txt" ),false);
					MenuUtil.LabelText(obj, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_btn" ),false);
				} else {
					bDCPoint = false;
					MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_buy_drop_txt" ),false);
					MenuUtil.LabelText(obj, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_go_to_shop_btn" ),false);
				}
				
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
				actionButton1 = delegate											// ボタン選択時実行
				{
					if(bDCPoint) {
						ChangeScreen("sc_req_dframe");							// ドロップ消費で購入 
					} else {
						ChangeScreen("go_to_shop");	
						Menu.Instance.bShopDCMode = true;
					}
				};
			}
			break;
		
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
			Menu.MenuSubRoot.OpenPopup( 9, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_extend_diver_title" ) ,false);
				
				string info1 = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_extend_diver_txt" ),SaveData.Data.CardMax);
				MenuUtil.LabelText(obj, "pos/txt",info1,false);
				
				// After a frame purchase the same checks as SubSeq 3 run again, so the player
				// either reaches the briefing or gets the next blocking popup.
				actionButton0 = delegate											// ボタン選択時実行
				{
					StageInfo mStage = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
					int add_ap = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
					
					if(mStage.use_ap > add_ap) {
						setPopup((int)POPUP_ID.COST_APMAX_OVER);
					} else if(SaveData.IsCardMax(true)){
						setPopup((int)POPUP_ID.CARD_OVER);
					} else if(mStage.use_ap > SaveData.Data.ap) {
						setPopup((int)POPUP_ID.AP_EMPTY);
					} else {
						ChangeScreen("briefing");
					}
				};
			}
			break;
		
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
			Menu.MenuSubRoot.OpenPopup( 9, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_error_diver_count_over_title" ),false);
				MenuUtil.LabelText(obj, "pos/txt",SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_error_diver_count_over_txt" ),false);

				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
			}
			break;
		
		case (int)POPUP_ID.AP_HEAL_OK:		// APの回復
			Menu.MenuSubRoot.OpenPopup( 9, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_recovery_ap_title" ),false);		// ApMax の回復 完了
				MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_recovery_ap_txt" ),false);
				
				// Same checks as after a frame purchase, now with the healed AP.
				actionButton0 = delegate											// ボタン選択時実行
				{
					StageInfo mStage = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
					int add_ap = (SaveData.Data.ap == SaveData.Data.apMax) ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
					
					if(mStage.use_ap > add_ap) {
						setPopup((int)POPUP_ID.COST_APMAX_OVER);
					} else if(SaveData.IsCardMax(true)){
						setPopup((int)POPUP_ID.CARD_OVER);
					} else if(mStage.use_ap > SaveData.Data.ap) {
						setPopup((int)POPUP_ID.AP_EMPTY);
					} else {
						ChangeScreen("briefing");
					}
				};
			}
			break;
		
		case (int)POPUP_ID.SEL_FRIEND_REQUEST:		// フレンド申請確認
			Menu.MenuSubRoot.OpenPopup( 5, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				btn_nn = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_title" ),false);
				MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_txt" ),false);
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
				// Yes sends the friend request through FRIEND_INFO step 5.
				actionButton1 = delegate											// ボタン選択時実行
				{
					Seq = (int)MAP_SEQ.FRIEND_INFO;
					SubSeq = 5;
				};
			}
			break;
		
		case (int)POPUP_ID.REGISTED_FRIEND :					// すでに登録している
			Menu.MenuSubRoot.OpenPopup( 9, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_title" ),false);
				MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_error_registered_txt" ),false);
				
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
			}
			break;
		
		case (int)POPUP_ID.SEND_FRIEND_REQUEST :		// フレンド申請を送信しました
			Menu.MenuSubRoot.OpenPopup( 9, null, false );
			{
				GameObject obj = base.gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
				
				ButtonObject btn_nn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn_nn != null) {
					btn_nn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					btn_nn.callBack = new ButtonObject.callbackButton( selectCallback );
					btn_nn.enableBack();
				}
				
				MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_title" ),false);
				MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_apply_txt" ),false);
				
				
				actionButton0 = delegate											// ボタン選択時実行
				{
					Seq = 0;
					SubSeq = 0;
				};
			}
			break;
		}
    }

	//------------------------------------------
	private void popupNextScreen()
	{
		// popupSelect is the button index set by selectCallback. An index whose delegate is null
		// does nothing.
		switch(popupSelect)
		{
		case 0:				// NO
			if( actionButton0 != null )
			{
				actionButton0();
			}
			break;
			
		case 1:				// YES
			if( actionButton1 != null )
			{
				actionButton1();
			}
			break;
			
		case 2:				
			if( actionButton2 != null )
			{
				actionButton2();
			}
			break;
			
		case 3:				
			if( actionButton3 != null )
			{
				actionButton3();
			}
			break;
		}
	}

	//------------------------------------------
	// ポップアップの制御
	private void UpdatePopupInfo(){

		// Steps: 0 build, 1 wait for a button (selectCallback moves to 2 only here), 2 close and
		// wait, 3 run the chosen action, which sets the next Seq.
		switch(SubSeq) {
		case 0:
			Menu.Instance.MenuTabLock = true;
			InitPopupInfo();
			break;
			
		case 1:
			break;
			
		case 2:
			Menu.MenuSubRoot.ClosePopup();
			SetWait((int)MAP_SEQ.POPUP_INFO, 20); SubSeq++;
			break;

		case 3:
			Menu.Instance.MenuTabLock = false;
			popupNextScreen();
			break;	
		}
	}

	//------------------------------------------
	// エラーチェック
	private bool isMapEvent()
	{
		// True during the three OPEN_STAGE states, when selectCallback ignores every button.
		switch(Seq)
		{
		case (int)MAP_SEQ.OPEN_STAGE:
		case (int)MAP_SEQ.OPEN_STAGE_MOVE:
		case (int)MAP_SEQ.OPEN_STAGE_WAIT:
			return true;
		}
		return false;
	}

	//------------------------------------------
	// 海域ステージ情報のタッチ処理
	private void SelectStageInfo(int id)
	{
		// Reward and national-ranking buttons act only while the stage window is idle (SubSeq 1).
		// Reward close acts only while the reward popup is up and no wait is running.
		switch( (MAP_SEQ) id )
		{
		case MAP_SEQ.STAGE_INFO:
			SubSeq = 2;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
			
		case MAP_SEQ.STAGE_INFO_GO_TO_DIVE:
			// Dive goes through an AP refresh (steps 8 and 9) before the checks at step 3.
			SubSeq = 8;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;

		case MAP_SEQ.STAGE_INFO_REWORD_OPEN:
			if(SubSeq == 1) {
				SubSeq = 5;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;

		case MAP_SEQ.STAGE_INFO_REWORD_CLOSE:
			if(SubSeq == 6 && Seq != (int)MAP_SEQ.WAIT) {
				if(reward_popup_window != null) {
					MenuUtil.SetBool(reward_popup_window, null, "switch", false);
				}
				SetWait((int)MAP_SEQ.STAGE_INFO, 20); SubSeq = 7;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;

		case MAP_SEQ.STAGE_INFO_NATIONAL:
			// ステージ情報表示中のみ受け付ける
			if(SubSeq == 1)			
			{
				Menu.Instance.MenuTabLock = false;
				if(stage_window != null) {
					MenuUtil.SetBool (stage_window, null, "switch", false);
				}
				ChangeScreen("go_to_score_ranking");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;

		case MAP_SEQ.STAGE_INFO_RECOLLECTION:
			{
				EventManager eventManager = SingletonMonoBehaviour<EventManager>.Instance;
				m_global.isEventRecollectionFlag = true;
				// A stage that ends any area replays with the "witch_unlock" trigger reserved.
				// Otherwise, if a dive event cannot start with false, "clear_stg" is requested and
				// the MpEvent scene loads. If it can, "clear_stg" is reserved and the dive event
				// started with true.
				if(SaveData.Data.areaList.Any( _area => _area.Stage[_area.Stage.Count - 1].StageNo == stageNo)) {
					eventManager.reserveClearTrigger = "witch_unlock";
					eventManager.Start("dive", stageNo, 0, 0, true);
				} else {
					m_global.SpecialStageType = 0;
					if(!eventManager.Start("dive", stageNo, 0, 0, false)) {
						eventManager.Request("clear_stg", stageNo);
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent",false);
					} else {
						eventManager.reserveClearTrigger = "clear_stg";
						eventManager.Start("dive", stageNo, 0, 0, true);
					}
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;
		}
	}


	//------------------------------------------
	private void selectCallback(int idx, int param){

		// Input is ignored during menu moves, while bLock is set, and during unlock animations.
		// BACK_MENU falls in none of the ranges below, so it only skips the EventManager touch.
		if (Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		
		if(bLock)
			return;

		if(isMapEvent()) {
			return;
		}

		if(param != (int)MAP_SEQ.BACK_MENU) {
			SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		}
		
		// Params 0 to 9999 are stage numbers. stageNo changes even when the stage is locked and
		// has no substory, in which case nothing else happens.
		if(param >= 0 && param < 10000) {
			stageNo = param;

			// アンロックされているマップのみステージウィンドウへ
			if(SaveData.IsOpenStage(stageNo))
			{
				setCursorPos(stageNo);
				ChangeScreen("stage_info");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stageselect01A");
			}
			// アンロックされていない場合はサブストーリー解放条件の確認
			else if (SCAPI_StageInfo.HasSubstoryQuest(stageNo))
			{
				// サブストーリー解放条件ポップアップを生成
				GameObject popup = NGUITools.AddChild(gameObject, m_substoryPopup);
				MenuUtil.SetLayer(popup, stage_info.layer);
				m_substoryConditionPopup = popup.GetComponent<SubstoryPopup>();
				m_substoryConditionPopup.SetMasterCondition(stageNo);
				ChangeScreen(SCENE_TAG_SUBSTORY);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if(param >= (int)MAP_SEQ.STAGE_INFO && param < (int)MAP_SEQ.POPUP_INFO) {		// ステージ情報の処理
			SelectStageInfo(param);
		} else if(param >= (int)MAP_SEQ.POPUP_INFO && param < (int)MAP_SEQ.FRIEND_ID && SubSeq == 1) {		// ポップアップの処理
			// Accepted only at popup SubSeq 1. Example: 20002 gives popupSelect 2, which later
			// runs actionButton2.
			popupSelect = param - (int)MAP_SEQ.POPUP_INFO;
			SubSeq++;
			if(param == (int)MAP_SEQ.POPUP_INFO) {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
		if(param == (int)MAP_SEQ.PLAYER_TOUCH ) {
			InitPopupFriendInfo( null, false );
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if(param == (int)MAP_SEQ.SPECIAL_STAGE_BUTTON)
		{
			ChangeScreen("go_to_special");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if(param == (int)MAP_SEQ.RANKING_BUTTON)
		{
			ChangeScreen("go_to_score_ranking");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	//------------------------------------------
	// ダイブ用ステージデータをセット
	private void setStageInfo()
	{
		// Sets the globals the dive flow reads: selected stage, scroll offset, stage data, a
		// normal stage type, not cleared and continue allowed.
		SaveData.Data.selectStageNo = stageNo;
		m_global.stageNo = stageNo;
		m_global.stage_scroll_pos = (int)m_scrollTransform.localPosition.y - startScrollPos;

		m_global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets[stageNo]; 
		m_global.SpecialStageType = 0;
		m_global.GameCleard = false;
		m_global.GameContinueEnable = true;
	}

	//--------------------------------------------------------
	private void SetWait(int nextSeq,int Count)
	{
		// Runs WAIT for Count frames, then resumes nextSeq with SubSeq unchanged.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)MAP_SEQ.WAIT;
	}
	
	//--------------------------------------------------------
	private void ChangeScreen(string tag)
	{
		// ダイビング開始
		if (tag == "briefing")
		{
			// Briefing stores the dive data and opens menu 27 after the tutorial or menu 28 before
			// it. Tags that leave the map set bLock and park Seq in END, while the others only
			// switch Seq and reset SubSeq.
			setStageInfo();
			if(SaveData.Data.bTutorialEnd) {
				Menu.MenuSubRoot.ChangeMenu( 27 , false, 20, null );
			} else {
				Menu.MenuSubRoot.ChangeMenu( 28 , false, 20, null );
			}
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if (tag == "stage_info") {					// ステージ情報
			Seq = (int)MAP_SEQ.STAGE_INFO;
			SubSeq = 0;
		} else if (tag == "sc_req_ap_heal") {				// APの回復
			Seq = (int)MAP_SEQ.SC_REQ_AP_HEAL;
			SubSeq = 0;
		} else if (tag == "sc_req_ap_heal_item") {			// APの回復(アイテム)
			Seq = (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM;
			SubSeq = 0;
		} else if (tag == "sc_req_dframe") {				// 枠拡張
			Seq = (int)MAP_SEQ.SC_REQ_DFRAME;
			SubSeq = 0;
		} else if (tag == "popup_info") {					// ポップアップ
			Seq = (int)MAP_SEQ.POPUP_INFO;
			SubSeq = 0;
		} else if (tag == "go_to_shop")	{					// ジュエルショップ
			Menu.MenuSubRoot.ChangeMenu( 38 , false, 20, null );
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if (tag == "go_to_powerup")	{				// 強化 
			Menu.MenuSubRoot.ChangeMenu( 2, false, 20, null);
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if (tag == "go_to_diverview")	{				// ダイバー一覧 
			Menu.MenuSubRoot.ChangeMenu( 31 , false, 20, null );
			Menu.Instance.bDiversViewSellMode = true;
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if(tag == "back_home") {						// ホームに戻る
			Menu.MenuSubRoot.ChangeMenu( 41, false, 20, null );
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if(tag == "go_to_special") {
			Menu.MenuSubRoot.ChangeMenu(53 , false, 20, null );
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;

			m_global.ClearStageInfo();
		}
		else if(tag == "go_to_score_ranking") {
			// The ranking screen reads the stage to show from the global.
			m_global.ScoreRankingStageNo = stageNo;
			Menu.MenuSubRoot.ChangeMenu(56, false, 20, null );
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		}
		else if(tag == SCENE_TAG_SUBSTORY)
		{
			//サブストーリ初期化のフラグON
			Seq = (int)MAP_SEQ.SUBSTORY;
			SubSeq = 0;
		}
	}
		
	//--------------------------------------------------------
	//フレンド機能
	//--------------------------------------------------------
	//フレンド情報初期化
	public void InitPopupFriendInfo( SaveData.FriendInfo info, bool bFacebookFriend = false ) {

		// A null info shows the player's own profile, and otherwise the friend's user id is used.
		int userId = (info == null)? SaveData.Data.USER_ID: info.UserID;

		//ポップアップを出す
		popup_userinfo.SendMessage( "initUserInfoAll", userId );
	}

	/// <summary>
	/// Fills party slot idx (0-based, shown as diver_01 and up). An empty slot or a diver id of 0
	/// or less hides the stars and face.
	/// </summary>
	private void partyInfo( int idx, SaveData.DiverInfo info ){
		GameObject diver = map_user_window.transform.Find(string.Format("pos/divers/diver_{0:D2}",idx + 1)).gameObject;

		if( info == null){
			for( int i = 0; i < 5; i++ ){
				diver.transform.Find(string.Format("stars/star_{0:D2}",i+1)).gameObject.SetActive(false);
			}
			diver.transform.Find("faceicon").gameObject.SetActive(false);
			return;
		}
		if( info.DiverID <= 0 ){
			for( int i = 0; i < 5; i++ ){
				diver.transform.Find(string.Format("stars/star_{0:D2}",i+1)).gameObject.SetActive(false);
			}
			diver.transform.Find("faceicon").gameObject.SetActive(false);
			return;
		}
		
		ButtonObject button = diver.GetComponent<ButtonObject>() ;
		if(button != null) {
			button.callBackParam = idx;
			button.callBack = new ButtonObject.callbackButton(selectPartyInfo);
		}
		
		RootController rc = SingletonMonoBehaviour<RootController>.Instance;
		DiversData.DiverData diverData = rc.diverData.DiverSets[info.DiverID];
		
		for( int i = 0; i < 5; i++ ){
			// Star i shows when i is at most the rarity, so rarity 2 lights three stars.
			diver.transform.Find( string.Format("stars/star_{0:D2}",i+1)).gameObject.SetActive(i <= diverData.rarity );
		}
		MenuUtil.SpriteName( diver, "faceicon/faceiconmat", "party_faceicon_longframe_"+ElementUtil.Suffix((ELEMENT)diverData.attribution));
		MenuUtil.TextureASync( diver, "faceicon/faceicon", "chF_" + string.Format( "{0:D4}", diverData.image_id), null, ".png");
		MenuUtil.LabelText( diver, "faceicon/level_value", "Lv."+info.Level.ToString(),false);
		MenuUtil.SpriteName( diver, "faceicon/atb_icon", "atb_icon_128_"+ElementUtil.Suffix((ELEMENT)diverData.attribution));
		MenuUtil.SpriteName( diver, "faceicon/rare_frame", "party_faceicon_frame_"+MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));
		MenuUtil.SpriteName( diver, "faceicon/atb_frame", "atb_frame_"+ElementUtil.Suffix((ELEMENT)diverData.attribution));
		if( diverData.attribution_sub != -1 ){
			MenuUtil.Active( diver, "faceicon/atb_icon_sub", true );
			MenuUtil.SpriteName( diver, "faceicon/atb_icon_sub", "atb_icon_128_"+ElementUtil.Suffix((ELEMENT)diverData.attribution_sub));
		}
		if( info.overlap_count > 0 ){
			MenuUtil.Active( diver, "faceicon/overlap_count", true );
			MenuUtil.LabelText( diver, "faceicon/overlap_count", string.Format("+{0}",info.overlap_count.ToString()),false);
		}
	}

	/// <summary>
	/// Opens the profile popup for friend-party slot param. Diver id 1 takes the friend's user
	/// name, and a scroller lists only the slots that hold divers.
	/// </summary>
	private void selectPartyInfo(int idx, int param) {

		// パーティとフレンドリストを見るために
		GameObject root = GameObject.Find( "menu_sub_root/scroll_side");
		if(MenuSubRoot.MPopup.CreatePopup(root, 3, true, null) == true)
		{
			DiverProfileWindow diverProfileWindow = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo info = SaveData.friendPartySets[param];
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
			DiverProfile diverProfile = diverProfileWindow.makeDiverProfileWithDiverInfoData(info, diverData);
			diverProfileWindow.initWithDiverProfile(diverProfile);
			// 主人公
			if(info.DiverID == 1)
			{
				diverProfileWindow.setDiverName(SaveData.friendPartySetsUserName);
			}
			diverProfileWindow.hideLock();
			diverProfileWindow.hideSound();
			diverProfileWindow.callBack = new DiverProfileWindow.callbackProfile(callBackProfile);

			friendPartyList.Clear();
			for (int pIdx = 0; pIdx < SaveData.friendPartySets.Count; pIdx++)
			{
				if(0 < SaveData.friendPartySets[pIdx].DiverID)
					friendPartyList.Add(pIdx);
			}

			DiverProfileScroller scroller = root.GetComponent<DiverProfileScroller>();
			scroller.CreateList(friendPartyList, null);
			scroller.SetCallback(new DiverProfileWindow.callbackProfile(callBackProfile), 0);
			scroller.SetFriendPartyID(param, MenuSubRoot.MPopup);
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}



	// パーティ表示の方はいらない、終了ボタンを押したら終わる
	private void callBackProfile(int idx, int param)
	{
		// Any button in the profile popup simply closes it.
		Menu.MenuSubRoot.ClosePopup();
	}
	

	//------------------------------------------
	private void UpdatePopupFriendInfo(){
		
		// Steps: 1 wait for the server, 2 wait for a choice (selectPopupFriendInfo), 3 close and
		// wait back into FRIEND_INFO, 4 destroy, then 5 and 6 send and evaluate the friend
		// request.
		switch(SubSeq) {
		case 1:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				SubSeq++;
			}
			break;
			
		case 2:
			break;
		case 3:
			MenuUtil.SetBool(map_user_window, null, "switch", false);
			SetWait(Seq, 20); SubSeq++;
			break;

		case 4:
			Destroy(map_user_window);
			map_user_window = null;
			// The request confirmation appears only when the player chose it and a user id is set.
			if(!bFacebookFriendRequest || FacebookFriendUserID == 0) {
				Seq = (int)MAP_SEQ.SELECT;
				SubSeq = 0;
			} else {
				setPopup((int)POPUP_ID.SEL_FRIEND_REQUEST);
			}
			break;

		case 5:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST, FacebookFriendUserID);
				SubSeq++;
			}
			break;

		case 6:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				// A full application queue is not treated as a network error. Results ERROR_OK,
				// -9003, -3014 and -3003 map to popups, and any other result opens none.
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsError() && SingletonMonoBehaviour<ServerClient>.Instance.ErrorCode != (int)SCAPI_Base.RESULT_CODE.API_ERROR_FRIEND_APPLICATION_CUEUE_FULL) {
					setPopup((int)POPUP_ID.NETWORK_ERROR);
					break;
				}

				int result = SCAPI_FriendRequest.Data.RESULT;
				if(result == SCAPI.ERROR_OK ) {
					setPopup((int)POPUP_ID.SEND_FRIEND_REQUEST);
				} else if(result == -9003 || result == -3014 || result == -3003) {
					setPopup((int)POPUP_ID.REGISTED_FRIEND);
				}
			}
			break;
		}
	}

	//------------------------------------------
	private void selectPopupFriendInfo(int idx, int param) {
		
		// Acts only at step 2. Param 0 declines the request and anything else asks for it.
		if(SubSeq == 2) {
			if(param == 0) {
				bFacebookFriendRequest = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else {
				bFacebookFriendRequest = true;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			SubSeq++;
		}
	}
	
	//------------------------------------------
	// 女神情報表示
	private void InitPopupGoddessInfo(int id){
		// The cancel button reports -1 and the select button reports the goddess id. Both go to
		// closeGoddessCallback.
		GameObject prefab = Resources.Load("megami_detail") as GameObject;
		goddess_window = NGUITools.AddChild( base.gameObject, prefab);
		MenuUtil.SetLayer(goddess_window, prefab.layer);
		GoddessDetail gdetail = goddess_window.GetComponent<GoddessDetail>();
		gdetail.SetID(id);

		if(RootViewController.aspect5x8)
		{
			gdetail.SetResize((int)(1760 * RootViewController.fr), 1.12f * RootViewController.fr);
		}
		gdetail.SetCancelButton(closeGoddessCallback,-1);
		gdetail.SetSelectButton(closeGoddessCallback,id);
		
		gdetail.SetDetail();
		MenuUtil.SetTrigger( goddess_window, null, "start" );
		SubSeq = 1;
	}
		
	//------------------------------------------
	private void UpdatePopupGoddessInfo(){
		// Step 1 waits for a button, step 2 plays "end" and waits 20 frames, and step 3 destroys
		// the window and returns to SELECT.
		switch(SubSeq) {
		case 1:			// 表示中
			break;
			
		case 2:			// 終了
			MenuUtil.SetTrigger( goddess_window, null, "end" );
			SetWait((int)MAP_SEQ.GODDESS_INFO, 20); SubSeq++;
			break;
			
		case 3:
			Destroy(goddess_window);
			goddess_window = null;
			Seq = (int)MAP_SEQ.SELECT;
			SubSeq = 0;
			break;
		}
	}
		
	//------------------------------------------
	private void selectGoddessCallback(int idx, int param){

		if (Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		
		// The goddess window opens only from SELECT.
		if(Seq != (int)MAP_SEQ.SELECT) {
			return;
		}
		Seq = (int)MAP_SEQ.GODDESS_INFO;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		InitPopupGoddessInfo( param );
	}
	
	//------------------------------------------
	private void closeGoddessCallback(int idx, int param){
		// Any button starts the close. Selecting an owned goddess different from the current one
		// makes her the partner, with a server request only when she has a positive inventory id.
		// The current partner's selection voice then plays.
		SubSeq = 2;
		switch(param) {
		case -1:		// 戻る
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		default:
			
			if(SaveData.Data.setGoddess != param && SaveData.CheckGoddessID( param ))
			{
				SaveData.Data.setGoddess = param;
				int inventoryGID = SaveData.GetGoddessInfo( param ).InventoryGID;
				if( inventoryGID > 0 ){
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GODDESS_SET, inventoryGID, 1);
				}
			}
			GoddessesData.GoddessData goddess 
				= SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess];
			SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
			SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, "voice_select", goddess.voice_select);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, "voice_select");
			break;
		}
	}

	//------------------------------------------
	//SC用初期化
	private void InitScReq() {
		// The item path queues two requests, the item use and then an AP update, and UpdateScReq
		// reads the AP update's result.
		switch(Seq) {
		case (int)MAP_SEQ.SC_REQ_AP_HEAL:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
			break;
		case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
			SaveData.ItemInfo item = SaveData.FindItem(1001);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1);			// アイテム使用
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
			break;
		case (int)MAP_SEQ.SC_REQ_DFRAME:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);						// 枠の拡張
			break;
		}
		SubSeq++;
	}
	
	//------------------------------------------
	// SC用
	private void UpdateScReq() {
		
		// Step 1 waits for the server, reads the result matching Seq, and opens the success popup
		// on ERROR_OK or the network-error popup otherwise.
		switch(SubSeq) {
		case 0:
			Menu.Instance.MenuTabLock = true;
			InitScReq();
			break;
			
		case 1:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
				}
				
				int result = 0;
				switch(Seq) {
				case (int)MAP_SEQ.SC_REQ_AP_HEAL:
					result = SCAPI_ShopAP.Data.RESULT;
					break;
				case (int)MAP_SEQ.SC_REQ_DFRAME:
					result = SCAPI_ShopDiverWaku.Data.RESULT;
					break;
				case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
					result = SCAPI_ApUpdate.Data.RESULT;
					break;
				}
				if(result == (int)SCAPI.ERROR_OK ) {
					switch(Seq) {
					case (int)MAP_SEQ.SC_REQ_DFRAME:
						setPopup((int)POPUP_ID.CARD_FRAME_BUY_OK);
						break;
					case (int)MAP_SEQ.SC_REQ_AP_HEAL:
					case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
						setPopup((int)POPUP_ID.AP_HEAL_OK);
						break;
					}
				} else {
					setPopup((int)POPUP_ID.NETWORK_ERROR);
				}
				Menu.Instance.MenuTabLock = false;
			}
			break;			
		}
	}
	
}	// class MenuStageSelect
