/*
 * Drives the shared menu scene. Awake publishes this component through the static Instance and
 * finds the MenuSubRoot, and other code then calls in to switch sub-screens, set the header and
 * footer tabs, open the player profile popup and create badge objects. Each frame Update polls
 * MenuPopup, writes a requested new-flag reset to SaveData, and counts down a timed scene button
 * lock. The bPopupProfile flag is set by OpenPlayerInfoPopup and overwritten by MenuPopup.Update
 * every frame, and it stops a second profile popup from opening while one is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
	//=========================================================================
	// 共通パーツ（全体）.
	public static  Menu Instance = null;
	public UIPanel MyPanel {get{return m_MyPanel;}}
	//=========================================================================
	// サブルート.
	public static  MenuSubRoot MenuSubRoot;
	#region // Seq.
	private int Seq;
	/// <summary>
	/// While this is true, OpenPlayerInfoPopup returns without doing anything. Update replaces it
	/// every frame with MenuPopup.Update's result.
	/// </summary>
	private bool bPopupProfile = false;
	#endregion
	#region // ポップアップ.
	private MenuPopup MPopup;
	#endregion
	#region public定義
	public enum MENU_ID {
		HOME,				// ホーム.
		QUEST,				// クエスト.
		DIVER,				// ダイバー一覧.
		GACHA,				// ガチャ.
		FRIEND,				// 友達.
		FRIEND_INVITE,		// 友達招待.
		SHOP,				// ショップ.
		MENU,				// メニュー.
	}
	// シーン切り替え時のトランジション種別
	public enum SceneTransition
	{
		Normal = 0, 		// 通常遷移。
		DiveFormation = 1,	// 出撃パーティ編成から遷移。
		TeamFormation = 2,	// チーム編成から遷移。
		NON,
	}
	// Screen ids (SUB_MENU) and popup ids (POPUP) under the names some screens use.
	public enum MENU {
		PARTY_DECKSELECT	= (int)SUB_MENU.PARTY_SELECT,
		TEAM_DECKEDIT		= (int)SUB_MENU.FORMATION_CHECK,
		GODDESS_SELECT		= (int)SUB_MENU.GODDESS_SELECT,
		GODDESS_CHECK		= (int)SUB_MENU.GODDESS_PROFILE,
		DIVE_DECKEDIT		= (int)SUB_MENU.BRIEFING_PARTY_CHECK,
	}
	public enum SUB_TASK {
		BASE_CAMP			= (int)SUB_MENU.POWERUP_ROOT,
		GACHA				= (int)SUB_MENU.GACHA_ROOT,
		GACHA_SELECT		= (int)SUB_MENU.GACHA_SELECT,
		GACHA_IN			= (int)SUB_MENU.GACHA_IN_ROOT,
		GACHA_RESULT		= (int)SUB_MENU.GACHA_RESULT_ROOT,
		DIVERS_VIEW			= (int)SUB_MENU.DIVERSVIEW_VIEW,
		SHOP				= (int)SUB_MENU.SHOP_ROOT,
		HOME				= (int)SUB_MENU.HOME_ROOT,
		NORMAL_CHECK_POPUP	= (int)POPUP.GACHA,
		POP_1BUTTON			= (int)POPUP.COMMON_1BTN,
		POP_2BUTTON			= (int)POPUP.COMMON_2BTN,
		CARD_OVER_POPUP		= (int)POPUP.COMMON_3BTN,
		WEB_VIEW			= (int)POPUP.WEBVIEW,
	}
	public enum MenuList {
		SELECT_STAGE			= (int)SUB_MENU.MAP_SELECT,
		HOME					= (int)SUB_MENU.HOME_ROOT,
		NATIONAL_RANK_STAGE		= (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT,
		NATIONAL_RANK_STAGE_OLD	= (int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD,
		NATIONAL_RANK_TOP		= (int)SUB_MENU.MENU_SCORE_RANKING_HEADER,
		NATIONAL_RANK_PAST_TOP	= (int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD,
		NATIONAL_RANK_LIST		= (int)SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST,
		NATIONAL_RANK_PAST_LIST	= (int)SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD,
		REWARD_INFO				= (int)SUB_MENU.MENU_SCORE_RANKING_REWARD,
	}
	public enum MENU_TASK {
		NONE		= (int)SUB_MENU.NONE,
		STATUS		= (int)SUB_MENU.SHOP_ROOT,
		ITEM_VIEW	= (int)SUB_MENU.MENU_ITEMSVIEW,
		LOGIN_BONUS	= (int)SUB_MENU.MENU_LOGIN_BONUS,
	}
	public enum ChangeSubRoot_YSORT { STATUS = (int)SUB_MENU.MENU_SELECT }
	public static class TOP_PARTS_ID { public const int OPTION = (int)SUB_MENU.MENU_SELECT; }
	public static class CommonSubRoot {
		public static class POPUP_BTN1_TYPE { public const int OK = (int)POPUP.COMMON_1BTN; }
	}
	#endregion
	#region private定義
	private UIPanel	m_MyPanel;
	/// <summary>
	/// A value of -1 means no timed unlock is pending. A value of 0 or more is decremented in
	/// Update, and when it reaches exactly 0, ButtonObject.ButtonLockScene is cleared.
	/// </summary>
	private int buttonLockCount = -1;
	#endregion
	#region Inspector上で設定するPrefab
	//表示するマップ情報のポップアップ一覧
	public GameObject map_user_info;
	public GameObject map_user_window;
	#endregion
	#region ヘッダーパーツ
	// ヘッダー.
	[SerializeField] private HeaderRoot m_HeaderRoot;
	#endregion
	#region フッターパーツ
	// フッター.
	[SerializeField] private FooterRoot m_FooterRoot;
	/// <summary>
	/// Reads the live state of the footer, so m_FooterRoot must be assigned.
	/// </summary>
	public FooterRoot.TAB_ID currentTab{get{return m_FooterRoot.m_RootTabID;}}
	public bool MenuTabLock {get{return m_FooterRoot.bMenuTabLock;} set{m_FooterRoot.bMenuTabLock = value;}}
	#endregion
	#region トランジション
	// トランジション指定.
	public SceneTransition	m_SceneTransition = SceneTransition.Normal;
	[SerializeField, HideInInspector] public bool bDiversViewSellMode = false; // ダイバー売却モード.
	[SerializeField, HideInInspector] public bool bShopDCMode         = false;
	#endregion
	#region バッジ
	// Badge.
	public Dictionary<string,GameObject> badges = new Dictionary<string, GameObject>();
	// new のフラグを「表示ずみ」に変更する
	[HideInInspector][SerializeField] public bool bNewFlagReset = false;
	#endregion
	void Awake() {
		// Instance is set only here, so code that runs before this Awake still sees null.
		Instance        = this.gameObject.GetComponent<Menu>();
		// GameObject.Find returns null when no active object has this name, and GetComponent would
		// then throw, so menu_sub_root must exist and be active at Awake.
		MenuSubRoot     = GameObject.Find("menu_sub_root").GetComponent<MenuSubRoot>();
		m_MyPanel       = this.gameObject.GetComponent<UIPanel>();
		MPopup = new MenuPopup();
		bDiversViewSellMode = false;
		bShopDCMode         = false;
		bNewFlagReset = false;
		// This setter writes into m_FooterRoot, so the serialized footer reference is required
		// before Awake runs.
		MenuTabLock = false;
		// Only the prefab is loaded here. The window instance is created the first time
		// OpenPlayerUserInfoPopup is called.
		map_user_info   = Resources.Load("menu/menu_stage_info/popup_user_info") as GameObject;
		map_user_window = null;
	}
	void Start()
	{
		ActiveFooter(true);
		ActiveHeader(true);
	}
	void Update()
	{
		if(MPopup != null){
			bPopupProfile = MPopup.Update();
		}
		if(bNewFlagReset == true){
			// Saves only when UpdateDisableNewFlag reports a change. The flag is cleared either
			// way, so each ResetNewFlag request is handled on one frame only.
			if( SaveData.UpdateDisableNewFlag() == true ){
				SaveData.Save();
			}
			bNewFlagReset = false;
		}
		//時限封印の猶予
		if(buttonLockCount >= 0){
			// Uses pre-decrement. A count of 3 unlocks on the third Update. A count of 0 drops to
			// -1 without unlocking, so it acts the same as no timer.
			if(--buttonLockCount == 0){
				ButtonObject.ButtonLockScene = false;
			}
		}
	}
	// アプリケーションが起動中（０）または一時停止中しているだけか(1)
	void OnApplicationPause(bool pauseStatus)
	{
		// A false pauseStatus means the app is resuming. The current server time is stored, and if
		// it is 60000 or more past ap_recovery_at, an AP_UPDATE request is sent. On pause, the
		// game data is saved instead.
		if(pauseStatus == false){
			SaveData.GameData gd = SaveData.Data;
			gd.playTimeNow = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			double pass_time = gd.playTimeNow - gd.ap_recovery_at;
			if( pass_time >= 60000.0){
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
			}
		}else{
			SaveData.Save();
		}
	}

	public void WaitButtonLock(bool block, int autoCount = -1)
	{
		// Does nothing when the lock is already in the requested state, so a repeated call does
		// not restart the countdown. For example, WaitButtonLock(true, 30) locks now and unlocks
		// on the 30th following Update. A plain WaitButtonLock(false) unlocks and sets the counter
		// back to -1.
		if( ButtonObject.ButtonLockScene != block){
			ButtonObject.ButtonLockScene = block;
			buttonLockCount  = autoCount;
		}
	}
	// フッター全体のアクティブ制御.
	public void DisableFooter(bool enable)
	{
		// The argument is passed to DisableTab unchanged.
		m_FooterRoot.DisableTab(enable);
	}
	public void ActiveFooter(bool flag)
	{
		m_FooterRoot.ActiveTab(flag);
	}
	// フッターのタブのアクティブ制御.
	public void ActiveFooterTab(FooterRoot.TAB_ID tabID)
	{
		m_FooterRoot.ActiveMenuTabButton(tabID);
	}
	// ヘッダー.
	public void ActiveHeader(bool flag)
	{
		m_HeaderRoot.ActiveParts(flag);
	}
	// メニュー切り替え.
	public void ChangeMenu(MENU_ID id)
	{
		// If no case matches, openPlacement stays empty and the placement shown is just "open_".
		string openPlacement = string.Empty;
		// Any tab switch resets the transition, so a non-Normal value must be set again after
		// ChangeMenu.
		m_SceneTransition = SceneTransition.Normal;
		switch(id){
		case MENU_ID.HOME:
			openPlacement = "home";
			// Only HOME and QUEST turn the header on. Every other case hides it. FRIEND_INVITE
			// highlights the friend tab.
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.HOME, false, 20);
			ActiveHeader(true);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_HOME);
			break;
		case MENU_ID.QUEST:
			openPlacement = "map";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.PLAY, false, 20);
			ActiveHeader(true);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
			break;
		case MENU_ID.DIVER:
			openPlacement = "party";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.TEAM, false, 20);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_DIVER);
			break;
		case MENU_ID.GACHA:
			openPlacement = "gacha";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.GACHA, false, 20);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_GACHA);
			break;
		case MENU_ID.FRIEND:
			openPlacement = "friend";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.FRIEND, false, 20);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
			break;
		case MENU_ID.FRIEND_INVITE:
			openPlacement = "friend_invite";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.FRIENDINVITE, false, 20);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_FRIEND);
			break;
		case MENU_ID.SHOP:
			openPlacement = "shop";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.SHOP, false, 20);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_SHOP);
			break;
		case MENU_ID.MENU:
			openPlacement = "menu";
			MenuSubRoot.ChangeMenu((int)MenuScene.ID.OPTION, false, 20);
			ActiveHeader(false);
			ActiveFooterTab(FooterRoot.TAB_ID.TAB_MENU);
			break;
		}
		SCAPI_PreloadPlacement.ShowPlacement("open_" + openPlacement);
	}
	public void OpenPlayerUserInfoPopup()
	{
		// The window is created once and reused. Later calls only send initUserInfoAll again with
		// the current USER_ID.
		if(null == map_user_window){//作成
			map_user_window = NGUITools.AddChild(this.gameObject, map_user_info);
			MenuUtil.SetLayer(map_user_window, map_user_info.layer);
		}
		map_user_window.SendMessage("initUserInfoAll",SaveData.Data.USER_ID);
	}	
	// プレイヤー情報ポップアップ を開く.
	public void OpenPlayerInfoPopup()
	{
		if(bPopupProfile == true) return;
		MPopup.CreatePopup(this.gameObject, (int)MenuPopup.PopupId.player, true);
		// Relies on CreatePopup placing an instance named player_info_root(Clone) under this
		// object. If it is not found, .gameObject throws.
		GameObject ResData  = this.gameObject.transform.Find("player_info_root(Clone)").gameObject;
		ButtonObject m_btn_ok;//ＯＫボタン.
		m_btn_ok = ResData.transform.Find("window/btn_ok").GetComponent<ButtonObject>();
		if (m_btn_ok != null)
		{
			// The OK button closes the popup through ClosePlayerInfoPopup. Update then picks up
			// the closed state from MenuPopup.
			m_btn_ok.callBack = delegate (int idx, int val) {
				ClosePlayerInfoPopup();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
			m_btn_ok.enableBack();
		}
		SaveData.GameData gd = SaveData.Data;
		MenuUtil.LabelText(ResData, "window/rank/rank_value", gd.playerRank.ToString(), false);
		MenuUtil.LabelText(ResData, "window/rank/max_rank_value", "/" + SaveData.Data.playerRankMax.ToString(), false);
		MenuUtil.LabelText(ResData, "window/rank/next_value", gd.rankupRemainExp.ToString(), false);
		// The gem count shown is the sum of both point kinds. For example, 100 gift points and 20
		// bought points show 120.
		int tmp = gd.GiftPoint + gd.BuyPoint;
		MenuUtil.LabelText(ResData, "window/jem/value", tmp.ToString(), false);
		int tmp_gold = gd.Money;
		MenuUtil.LabelText(ResData, "window/gold/value", tmp_gold.ToString(), false);
		int gachaPoint = gd.GachaPoint;
		MenuUtil.LabelText(ResData, "window/point/value", gachaPoint.ToString(), false);
		// For example, 11 list entries and a CardMax of 50 show "10/50".
		int protectiveNum = gd.diverList.Count - 1;//防護服はリストにある、このにん数数に入れない
		int protectiveMax = gd.CardMax;
		MenuUtil.LabelText(ResData, "window/diver/value", string.Format("{0}/{1}", protectiveNum, protectiveMax), false);
		int goddessNum = SaveData.Data.goddessList.Count;
		MenuUtil.LabelText(ResData, "window/goddess/value", goddessNum.ToString(), false);
		int crown = SaveData.Data.TotalStars;
		MenuUtil.LabelText(ResData, "window/crown/value", crown.ToString() + SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ko_unit"), false);
		// Set only after all labels are filled, which also blocks reopening until Update reads
		// MenuPopup's state again.
		bPopupProfile = true;
	}
	private void ClosePlayerInfoPopup()
	{
		if(bPopupProfile == true){
			MPopup.ClosePopup();
		}
	}
	// 通信用パーツ.
	public void ActiveConnect(bool flag)
	{
		if(flag == true){
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		}else{
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}
	// NewBadge生成.
	public GameObject CreateBadge(GameObject parent,int num)
	{
		if(parent != null){
			GameObject prefab = Resources.Load("menu/menu_badge/badge_root") as GameObject;
			GameObject res = NGUITools.AddChild(parent,prefab);
			// Values are capped for display, so 150 shows "99". For a count of 0 or less, the
			// badge is still created and returned, but it is hidden.
			num = num > 99 ? 99 : num;
			MenuUtil.LabelText(res, "pos/value", num.ToString(), false);
			MenuUtil.Active(res,null,num > 0 ? true : false);
			return res;
		}
		return null;
	}
	// 黄色いビックリMARK生成.
	public GameObject CreateExclamation(GameObject parent)
	{
		if(parent != null){
			GameObject prefab = Resources.Load("menu/menu_badge/badge_exclamation_root") as GameObject;
			GameObject res = NGUITools.AddChild(parent,prefab);
			res.SetActive(true);
			return res;
		}
		return null;
	}
	// フッターTabのバッジ修正.
	public void SetFooterTabBadgeValue(FooterRoot.TAB_ID tabID,int num)
	{
		m_FooterRoot.SetBadgeValue(tabID,num);
	}
	// フッターのビックリMARKアクティブ.
	public void ActiveFooterTabExclamationBage(FooterRoot.TAB_ID tabID,bool flag)
	{
		m_FooterRoot.ActiveExclamation(tabID,flag);
	}
	//（フッターの）New バッジ表示状態のリセットのトリガ
	public void ResetNewFlag()
	{
		// Only sets a flag. The save work happens on the next Update.
		bNewFlagReset = true;
	}

	// ポップアップ中判定用
	public bool IsPopupActive()
	{
		return MPopup.IsActive();
	}
}
