/*
 * Runs the home screen as a per-frame state machine driven by Update, which makes two passes each
 * frame. The first pass switches on Seq, which holds a HOME_SEQ value: the normal home state, a
 * frame-count wait, or one of the popup flows. SubSeq tracks the step inside that state. The
 * second pass walks SCSeq through a one-way startup chain: banner, user summary, profile, login
 * bonus, the post-login popups, notices, ad preload and invite registration. It then unlocks the
 * menu tabs. Buttons and popups report back through selectCallback, whose param ranges mirror the
 * HOME_SEQ values. The bLock flag, set by active startup stages, makes selectCallback ignore
 * input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

//---------------------------------------------------------------------
// ホーム画面
//---------------------------------------------------------------------
public class MenuHomeRoot : MonoBehaviour
{
	//---------------------------------------------------------------------
	// 定数
	//---------------------------------------------------------------------
	/** リクエストシーケンス */
	public enum HOME_SEQ
	{
		/// <summary>
		/// The values double as selectCallback param bands: 0–9 are home buttons, 10–9999 banners,
		/// and 10000–19999 notices. 20000–29999 is the cooperator popup. 50000 and 60000 are
		/// matched exactly, and 30000–99998 otherwise means achievements.
		/// </summary>
		BACK_MENU = -2,
		WAITE     = -1,
		HOME      = 0,			// HOME メイン
		BANNER    = 10,			// 共通処理(バナー)
		INFORMATION = 10000,      // お知らせOPEN
		CB_POPUP = 20000,         // 協力者報酬額獲得を通知するOPEN
		ACHIEVEMENT = 30000,      // 実績関連
		QUIT_POPUP = 40000,  // ゲーム終了確認ポップ表示
        GRADEUP_POPUP = 50000, // グレードレベルUP
		SEASON_CHANGE_POPUP = 60000, // シーズン切り替え
		END = 99999,

	}

	/// <summary>
	/// Holds a HOME_SEQ value as an int, so Update and selectCallback compare it against casts of
	/// the enum.
	/// </summary>
	private int Seq = 0;				// シーケンス番号
	/// <summary>
	/// State to resume once the WAITE countdown runs out; only SetWait sets it.
	/// </summary>
	private int BackSeq = 0;
	/// <summary>
	/// Step within the current Seq. Each popup flow uses 0 to build the popup, 1 to wait for OK, 2
	/// to close it and 3 to finish; grade-up adds 4. UpdateHome uses 0–3.
	/// </summary>
	private int SubSeq = 0;
	/// <summary>
	/// Index of the startup chain in Update's second switch. Any value past 9 lands in the default
	/// branch, which then runs every frame.
	/// </summary>
	private int SCSeq = 0;
	/// <summary>
	/// Frames left in WAITE; decremented once per Update.
	/// </summary>
	private int WaitCount = 0;			// ウェイト用カウント

	/// <summary>
	/// Set in startup step 6 and cleared when the cooperator popup finishes. While it is true, step
	/// 6 does not advance and UpdateHome ignores the Android back key.
	/// </summary>
	private bool bCooperate = false;	// 協力者獲得の報酬通知表示のフラグ
    /// <summary>
    /// Set in startup step 4 and cleared in UpdateGradeLevelUpPopup step 3. Step 4 only advances
    /// once it is false.
    /// </summary>
    private bool bGradeLevelUp = false; // グレードレベルUP表示フラグ
	/// <summary>
	/// Set in startup step 5 and cleared in UpdateSeasonChangePopup step 3. Step 5 only advances
	/// once it is false.
	/// </summary>
	private bool bSeasonChange = false;	// シーズン変更表示
	/// <summary>
	/// Stays null until a notice message is appended. Once non-null, Update stops rebuilding the
	/// ticker.
	/// </summary>
	private string infoText_MQ = null;
	private MenuHomeBanner banner = null;
	private MenuHomeGetFBProfile fbprofile = null;
	private MenuLoginBonusCheck lbcheck = null;
	private MenuUserSummaryCheck uscheck = null;
	/// <summary>
	/// Reset to false at the start of each SCSeq pass and set again by any stage still working.
	/// selectCallback reads the value left by the latest frame.
	/// </summary>
	private bool bLock = false;
	/// <summary>
	/// Keeps the background skill request in the default startup branch to one call per instance.
	/// </summary>
	private bool bBackgroundApiCalled = false;
	/// <summary>
	/// Set at the end of InitHome. Popup flows return to SubSeq 1, and step 1 jumps to 3 once this
	/// is true, so the home screen is never rebuilt.
	/// </summary>
	private bool bHomeInit = false;		// HOME画面初期化済みフラグ
	/// <summary>
	/// Decided in InitGradeLevelUpPopup and consumed in step 2 of UpdateGradeLevelUpPopup.
	/// </summary>
	private bool m_isExcuteGradeUpEvent = false; // 発生条件に当てはまる可能性があるので求めて結果を保持するためのフラグ
	private DiversData.DiverData viewDiver = null;
	/// <summary>
	/// Starts at -1, so the first random message index is never excluded.
	/// </summary>
	private int oldMessageNo = -1;
	[SerializeField]
	private TypewriterEffectEx messageLabel = null;		// セリフ
	[SerializeField]
	private GameObject messageObj = null;				
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake ()
	{
		// Starting at HOME with SubSeq 0 makes the first UpdateHome fire the force-update check.
		Seq = (int)HOME_SEQ.HOME;
		SubSeq = 0;
		WaitCount = 0;
	}
	
	void Start ()
	{
		SoundManager soundInstance = SingletonMonoBehaviour<SoundManager>.Instance;
		soundInstance.PlayBGM( 12, 30 );
		
		// シリアルコードがPush通知経由で送られている場合は、ここでの実行となる
		UrlSchemeManager.CheckSerialCode();
		
		// MQ情報は、リクエストを行い取得した時点からカウントし5分以上経過している場合はサーバーからデータを取得する。
		long passedTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.MQ);
		// The difference is in milliseconds, matching the five-minute rule above. A gap of 240000
		// skips the request; 300001 sends it.
		if (passedTime > 300000L)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MQ);
		}

		// バナーオブジェクトのインスタンス生成
		banner = new MenuHomeBanner(this.gameObject);
		fbprofile = new MenuHomeGetFBProfile();
		lbcheck = new MenuLoginBonusCheck();
		uscheck = new MenuUserSummaryCheck(this.gameObject);
		// Records this screen as the tab to return to.
		Menu.MenuSubRoot.toBackTab = (int)SUB_MENU.MENU_HOME_ROOT;

		// Tabs stay locked through the startup chain; the default SCSeq branch unlocks them.
		Menu.Instance.MenuTabLock = true;

		// リクエストが多いので同時に送信する。
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);
	}


	/// <summary>
	/// Picks a new line for viewDiver, which InitHome chose.
	/// </summary>
	public void OnClick_Diver()
	{
		SetDiverMessage();
	}
	/// <summary>
	/// 繰り返し関数
	/// </summary>
	void Update ()
	{
			// Main state switch. Popup states do their own work through their Update* methods;
			// BANNER and INFORMATION do nothing here.
			switch(Seq)
		{
		case (int)HOME_SEQ.WAITE:		// WAITE
			// Pre-decrement: with WaitCount 20 the counter reaches -1 on the 21st frame, so WAITE
			// lasts Count+1 frames before restoring BackSeq.
			if (0 > --WaitCount)
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)HOME_SEQ.HOME:		// HOME
			UpdateHome();
			break;
		case (int)HOME_SEQ.BANNER:		// バナー更新
			break;
		case (int)HOME_SEQ.INFORMATION:	// お知らせ
			break;
		case (int)HOME_SEQ.CB_POPUP:	// 協力者報酬通知
			UpdateCooperatorBonusPopup();
			break;
		case (int)HOME_SEQ.GRADEUP_POPUP:	// グレードレベルUP通知
				UpdateGradeLevelUpPopup();
			break;
		case (int)HOME_SEQ.SEASON_CHANGE_POPUP: // シーズン変更ポップアップ
				UpdateSeasonChangePopup();
			break;
		case (int)HOME_SEQ.QUIT_POPUP:   // ゲーム終了確認ポップ
			// UpdateConfirmQuit returning false ends the quit dialog. SubSeq is left unchanged, so
			// home resumes at step 3.
			if (!SingletonMonoBehaviour<MenuSystem>.Instance.UpdateConfirmQuit())
			{
				Seq = (int)HOME_SEQ.HOME;
			}
			break;
		case (int)HOME_SEQ.ACHIEVEMENT: // 実績アクティブ
			// Same pattern for the achievement view opened from selectCallback.
			if (!SingletonMonoBehaviour<MenuSystem>.Instance.UpdateGooglePlay())
			{
				Seq = (int)HOME_SEQ.HOME;
			}
			break;
		default:
			break;
		}

		// お知らせが準備されたらここでメニュー画面に表示しておく
		if ( (null == infoText_MQ) &&
			 (false == SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) &&
			 (null != SCAPI_MQ.Data) &&
			 (null != SCAPI_MQ.Data.MQ_NOTICE_LISTS) ) 
		{
			// Joins every non-empty notice, each prefixed with nine tabs. For messages "A" and "B"
			// the text becomes nine tabs, A, nine tabs, B. Appending to null gives just the
			// appended text, so the first message makes the field non-null.
			foreach(SCAPI_MQ._MQ_NOTICE_LISTS listData in SCAPI_MQ.Data.MQ_NOTICE_LISTS)
			{
				if(false == string.IsNullOrEmpty(listData.notice_message))
				{
					infoText_MQ += "\t\t\t\t\t\t\t\t\t" + listData.notice_message;
				}
			}

			GameObject homeObj = this.gameObject;
			MenuUtil.Active(homeObj, "information", true);
			LabelScrollController tmpLabelScrollController1 = homeObj.transform.Find("information/clipview/txt_1").GetComponent<LabelScrollController>();
			LabelScrollController tmpLabelScrollController2 = homeObj.transform.Find("information/clipview/txt_2").GetComponent<LabelScrollController>();
			if (tmpLabelScrollController1 && tmpLabelScrollController2)
			{
				Vector2 screenSize = homeObj.transform.Find("information/clipview").GetComponent<UIPanel>().GetViewSize();

				// Each scroll label gets the other as its partner, with opposite flags. Both then
				// receive the same panel size and the same text.
				tmpLabelScrollController1.SetAnother(tmpLabelScrollController2, false);
				tmpLabelScrollController2.SetAnother(tmpLabelScrollController1, true);

				tmpLabelScrollController1.SetScreenSize(screenSize);
				tmpLabelScrollController2.SetScreenSize(screenSize);

				tmpLabelScrollController1.SetString(infoText_MQ);
				tmpLabelScrollController2.SetString(infoText_MQ);
			}
		}

		// Cleared here so that only a stage still working this frame blocks input.
		bLock = false;
		switch(SCSeq)
		{
		//-----------------------------------------------------------
		// バナー表示
		//-----------------------------------------------------------
		case 0:
			// Steps 0–3 each tick one helper every frame and advance only when its IsBusy turns
			// false. Start creates these helpers before the first Update runs.
			if (null != banner)
			{
				banner.Update();
				bLock = true;
				if(false == banner.IsBusy())
				{
					SCSeq++;
				}
			}
			break;
		//-----------------------------------------------------------
		// ユーザー状態更新
		//-----------------------------------------------------------
		case 1:
			if (null != uscheck)
			{
				uscheck.Update();
				bLock = true;
				if(false == uscheck.IsBusy())
				{
					SCSeq++;
				}
			}
			break;
		//-----------------------------------------------------------
		// FBProfile更新
		//-----------------------------------------------------------
		case 2:
			if (null != fbprofile)
			{
				fbprofile.Update();
				bLock = true;
				if(false == fbprofile.IsBusy())
				{
					SCSeq++;
				}
			}
			break;
		//-----------------------------------------------------------
		// ログインボーナスチェック
		//-----------------------------------------------------------
		case 3:
			if (null != lbcheck)
			{
				lbcheck.Update();
				bLock = true;
				if(false == lbcheck.IsBusy())
				{
					SCSeq++;
				}
			}
			break;
		//-----------------------------------------------------------
		// ログボ後のポップアップ処理(グレードレベルUP)
		//-----------------------------------------------------------
		case 4:
			// The SaveData flag makes the check run once. A grade change from 3 to 5 gives 2 > 0
			// and opens the popup while SCSeq stays at 4. From 5 to 5 it does not, and the next
			// frame takes the else branch and advances.
			if (false == SaveData.bDisplayGradeLevelUp)
			{
				if (null != SCAPI_Login.Data && null != SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA)
				{
					SCAPI_Login._CURRENT_SEASON_GRADE_CHANGE_DATA gradeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
					bGradeLevelUp = (gradeData.gradeLevelAfter - gradeData.gradeLevelBefore) > 0;
					if (true == bGradeLevelUp) {
						Seq = (int)HOME_SEQ.GRADEUP_POPUP;
						SubSeq = 0;
						bLock = true;
					}
				}
				SaveData.bDisplayGradeLevelUp = true;
			} else if (false == bGradeLevelUp)
			{
				bLock = true;
				SCSeq++;
			}

			break;
		//-----------------------------------------------------------
		// ログボ後のポップアップ処理(シーズン変更)
		//-----------------------------------------------------------
		case 5:
			// Shows the season popup only when IS_SEASON_CHANGED is 1 and grade change data
			// exists. As in step 4, SCSeq waits until bSeasonChange is cleared.
			if (false == SaveData.bDisplaySeasonChange) {
				if (null != SCAPI_Login.Data && 1 == SCAPI_Login.Data.IS_SEASON_CHANGED)
				{
					bSeasonChange = (null != SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA);
					if (true == bSeasonChange)
					{
						SCAPI_Login._CURRENT_SEASON_GRADE_CHANGE_DATA gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
						Seq = (int)HOME_SEQ.SEASON_CHANGE_POPUP;
						SubSeq = 0;
						bLock = true;
					}
				}
				SaveData.bDisplaySeasonChange = true;
			} else if (false == bSeasonChange) {
				bLock = true;
				SCSeq++;
			}
			break;
		//-----------------------------------------------------------
		// ログボ後のポップアップ処理(協力者報酬)
		//-----------------------------------------------------------
		case 6:
			// Shows the cooperator popup when cooperate_reward_point is positive. A value of 0
			// leaves bCooperate false, so the next frame advances.
			if (false == SaveData.bGetCooperatorBonus) {
				if (null != SCAPI_Login.Data && null != SCAPI_Login.Data.COOPERATE_INFO)
				{
					bCooperate = (SCAPI_Login.Data.COOPERATE_INFO.cooperate_reward_point > 0) ? true : false;

					if(bCooperate == true)
					{
						Seq = (int)HOME_SEQ.CB_POPUP;
						SubSeq = 0;
						bLock = true;
					}
				}
				SaveData.bGetCooperatorBonus = true;
			} else if (false == bCooperate)
			{
				bLock = true;
				SCSeq++;
			}
			break;
		//-----------------------------------------------------------
		// お知らせ表示
		//-----------------------------------------------------------
		case 7:
			// Opens the notice web view when IsUpdateNoticeTime(true) allows it, and advances in
			// the same frame either way.
			if(MenuUtil.IsUpdateNoticeTime(true) == true)
			{
				openNoticeView();
				bLock = true;

			}
			SCSeq++;
			break;
		//-----------------------------------------------------------
		// 広告用のプリロード
		//-----------------------------------------------------------
		case 8:
			// Waits until no popup is open, which includes the notice opened in step 7, before
			// preloading the "open_home" placement.
			if ( !Menu.MenuSubRoot.IsPopupActive() )
			{
				// 広告枠が用意できたら、広告用のプリロードを行っておく
				SCAPI_PreloadPlacement.ShowPlacement("open_home");

				SCSeq++;
			}
			break;

		//-----------------------------------------------------------
		// 招待者登録
		//-----------------------------------------------------------
		case 9:
			// サーバーに保存されておらず
			// 招待者の招待者があると判定した時のみ登録を実施する
			if ( SaveData.Data.bTutorialEnd && !string.IsNullOrEmpty( SaveData.Data.invitedInfo.InviteCode) )
			{
				// ローカルで保存されていなかったら実施
				if ( !SaveData.Data.invitedInfo.IsSavedOnAppServer ) {
					// Registers the invite code with the app server only if it is not yet marked
					// saved there.
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.INVITEREGIST , SaveData.Data.invitedInfo.InviteCode);
				}

				// 以下の条件を満たし、外部サーバー未登録の場合は登録要求送信
				// ・リリース後状態であること
				// ・招待キャンペーン終了フラグが立っていないこと
				if (!SaveData.Data.invitedInfo.IsSavedOnZeroServer && SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion &&
					SCAPI_Config.Data.GAME_CONFIG.friend_invite_flag == 1)
				{
					// The external notification also needs IsSavedOnZeroServer false,
					// ReleasedVersion set and friend_invite_flag equal to 1.
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_INVITE_RESULT_NOTIFICATION);
				}
			}
			// Advances unconditionally, so the invite checks run at most once per instance.
			SCSeq++;
			break;

		default:
			// Reached once SCSeq passes 9 and repeated every frame from then on.
			Menu.Instance.MenuTabLock = false;
			// スキルのデータが未取得であったら、バックグラウンドで取得をかける
			if ( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() &&
			     (0 == SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets.Count) &&
			     !bBackgroundApiCalled )
			{
				// PopupConnectEnable is passed false before the background request. The request
				// fires only while the server is idle, the skill table is empty and the request
				// has not been sent yet.
				SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(false);
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
				bBackgroundApiCalled = true;

			}
			break;
		}
	}
	
	/// <summary>
	/// HOME画面初期化
	/// </summary>
	void InitHome ()
	{
		// Wires each button's callBackParam to a selectCallback case: present 0, information 1,
		// special 3, DC 5, debug 8, and Google ACHIEVEMENT.
		GameObject obj = this.gameObject;

		//ボタンのCallback設定
		ButtonObject btn = obj.transform.Find("buttons/btn_present").GetComponent<ButtonObject>();
		if (null != btn)
		{
			btn.callBackParam = 0;
			btn.callBack = selectCallback;
		}

		btn = obj.transform.Find("buttons/btn_infomation").GetComponent<ButtonObject>();
		if (null != btn)
		{
			btn.callBackParam = 1;
			btn.callBack = selectCallback;
		}

		// The national button is shown with a lock label and gets no callback. When
		// isUnlockMasters is set, its child toggle is switched to false.
		MenuUtil.Active(obj, "buttons/btn_national", true);
		MenuUtil.LabelText(obj, "buttons/btn_national/lock/Label", "暂不开放" , false );
		if(SaveData.Data.isUnlockMasters == true)
		{
			btn = obj.transform.Find("buttons/btn_national").GetComponent<ButtonObject>();
			UICompositeToggle unlcokCTglObj = btn.GetComponentInChildren<UICompositeToggle>();
			if(unlcokCTglObj)
			{
				unlcokCTglObj.booleanValue = false;
			}
		}

		btn = obj.transform.Find("buttons/btn_special").GetComponent<ButtonObject>();
		if (null != btn)
		{
			btn.callBackParam = 3;
			btn.callBack = selectCallback;
		}

		btn = obj.transform.Find("buttons/btn_dc").GetComponent<ButtonObject>();
		if (null != btn)
		{
			btn.callBackParam = 5;
			btn.callBack = selectCallback;
		}
		
		//デバッグメニューボタンの表示とコールバックの設定
		if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
		{
			// The debug button is active only with DebugOption, and only then gets param 8.
			obj.transform.Find("buttons/btn_debug").gameObject.SetActive(true);
			btn = obj.transform.Find("buttons/btn_debug").GetComponent<ButtonObject>();
			if (null != btn)
			{
				btn.callBackParam = 8;
				btn.callBack = selectCallback;
			}
		}
		else
		{
			obj.transform.Find("buttons/btn_debug").gameObject.SetActive(false);	
		}
		
		
		btn = obj.transform.Find("buttons/btn_google").GetComponent<ButtonObject>();
		if (null != btn)
		{
			btn.callBackParam = (int)HOME_SEQ.ACHIEVEMENT;
			btn.callBack = selectCallback;
		}

		List<int> idList = new List<int>();
		// Starts at index 1, so diverList[0] is never a candidate. Only known IDs of category
		// "diver" are kept, each once. For IDs [10, 12, 12, 15] with 15 not a diver, the
		// candidates are [12].
		for ( int i = 1; i < SaveData.Data.diverList.Count; i++ )
		{
			int diverID = SaveData.Data.diverList[i].DiverID;
			if ( SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverID) )
			{
				DiversData.DiverData divdat = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
				if ( (divdat.category == "diver") && !idList.Contains(diverID) )
				{
					idList.Add(diverID);
				}
			}
		}

		if ( 0 < idList.Count )
		{
			// The int overload of Random.Range excludes the upper bound, giving an index from 0 to
			// Count-1.
			int randId = idList[UnityEngine.Random.Range(0 , idList.Count)];
			viewDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[randId];
			// An image_id of 7 loads "chB_0007" with the ".png" extension.
			MenuUtil.TextureASync(obj, "chara/pos/Texture", "chB_" + string.Format("{0:D4}",viewDiver.image_id), null, ".png");
			SetDiverMessage();
			MenuUtil.DiverOffset(obj, "chara/pos/Texture", randId, "home");

		}
		MenuUtil.LabelText(obj, "buttons/btn_dc/img/txt/value",  SaveData.GetDCNum().ToString() , false );

		//お知らせボタン
		Menu.Instance.CreateExclamation( obj.transform.Find("buttons/btn_infomation/badge_pos").gameObject );
		MenuUtil.Active(obj, "buttons/btn_infomation/badge_pos", false);

		//スペシャル
		Menu.Instance.CreateExclamation( obj.transform.Find("buttons/btn_special/badge_pos").gameObject );
		MenuUtil.Active(obj, "buttons/btn_special/badge_pos", false);

		//プレゼント
		Menu.Instance.CreateBadge( obj.transform.Find("buttons/btn_present/badge_pos").gameObject , 0 );
		// Waits 41 frames before home input resumes. The increment moves SubSeq from 2 to 3.
		SetWait( (int)HOME_SEQ.HOME , 40 );
		SubSeq ++;
		bHomeInit = true;
	}
	
	/// <summary>
	/// HOME画面更新
	/// </summary>
	void UpdateHome ()
	{
		switch(SubSeq)
		{
		case 0:
			// The callback moves SubSeq to 2 so the next frame runs InitHome. Until then, step 1
			// waits.
			SingletonMonoBehaviour<ForceUpdateCheck>.Instance.Request(delegate()
			{
				SubSeq = 2;
			});
			SubSeq = 1;
			break;
		case 1:
			if (bHomeInit)
			{
				SubSeq = 3;
			}
			break;
		case 2:
		InitHome();
		break;
		case 3:
			// The Android back key opens the quit popup only when no cooperator popup is pending.
			if (true == bCooperate)
			{
			} else {
			if (SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android())
			{
				SingletonMonoBehaviour<MenuSystem>.Instance.CreateQuitPopup();
				Seq = (int)HOME_SEQ.QUIT_POPUP;
			}
			}
			break;
		}
	}

	/// <summary>
	/// 協力者獲得ボーナスリワード通知ポップアップ 初期化処理
	/// </summary>
	void InitCooperatorBonusPopup()
	{
		// Popups are found by their clone name under this object's parent, so OpenPopup must
		// create them first.
		Menu.MenuSubRoot.OpenPopup(4, null, false);
		SCAPI_Login._COOPERATE_INFO data = SCAPI_Login.Data.COOPERATE_INFO;
		GameObject popup = transform.parent.Find("common_popup_1btn(Clone)").gameObject;

		ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (null != btn)
		{
			// The OK button reports CB_POPUP, which selectCallback maps to advancing step 1 to 2.
			btn.callBackParam = (int)HOME_SEQ.CB_POPUP;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		MenuUtil.LabelText( popup , "pos/title_txt" , SingletonMonoBehaviour<MessageData>.Instance.Get("menu" , "hr_coop_bonus_title") , false );
		// The placeholders are friends, guests, their sum and reward points. For 2 friends and 3
		// guests, {2} is 5.
		string text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu" , "hr_coop_bonus_txt") ,
			data.cooperate_friend ,
			data.cooperate_guest ,
			data.cooperate_friend + data.cooperate_guest ,
			data.cooperate_reward_point
		);
		MenuUtil.LabelText( popup , "pos/txt" , text , false );
		Menu.Instance.MenuTabLock = true;

		// Moves SubSeq from 0 to 1, where the flow waits for OK.
		SubSeq ++;
	}

	/// <summary>
	/// 協力者獲得ボーナスリワード通知ポップアップ メイン処理
	/// </summary>
	void UpdateCooperatorBonusPopup()
	{
		// Step 2 closes the popup and waits 21 frames. Step 3 unlocks the tabs, clears bCooperate
		// so startup step 6 can advance, and returns home at step 1.
		switch(SubSeq)
		{
		case 0:
			InitCooperatorBonusPopup();
			break;
		case 1:
			// ユーザー処理待ち
			break;
		case 2:
			Menu.MenuSubRoot.ClosePopup();
			SubSeq ++;
			SetWait( (int)HOME_SEQ.CB_POPUP , 20 );
			break;
		case 3:
			Menu.Instance.MenuTabLock = false;
			bCooperate = false;
			Seq = (int)HOME_SEQ.HOME;
			SubSeq = 1;
			break;
		}
	}

	/// <summary>
	/// グレードレベルUP ※初期化処理
	/// </summary>
	void InitGradeLevelUpPopup()
	{
		SCAPI_Login._CURRENT_SEASON_GRADE_CHANGE_DATA gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
		Menu.MenuSubRoot.OpenPopup(13, null, false);
		GameObject popup = transform.parent.Find("login_greadup(Clone)").gameObject;
		ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if ( null != btn )
		{
			btn.callBackParam = (int)HOME_SEQ.GRADEUP_POPUP;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		// 選出した報酬イベント発生条件を満たすかを調べる
		{
			// The event is flagged only when the new level equals the highest level across all
			// seasons and exactly one valid point entry has that level. With a maximum of 6 and
			// entries [4, 6] it is set; with [6, 6] it is not.
			var maxGradeLevel = SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason ();
			if (maxGradeLevel == gradeChangeData.gradeLevelAfter) {
				int validSeasonGradeLevelCount = SCAPI_UserProfile.GetValidPointList().Count(_point => _point.grade_level == maxGradeLevel);
				m_isExcuteGradeUpEvent = validSeasonGradeLevelCount == 1;
            }
		}

		// Emblem sprites use two digits: level 3 becomes "grade_03".
		MenuUtil.SpriteName( popup , "pos/emblem_before" , "grade_" + string.Format("{0:D2}" , gradeChangeData.gradeLevelBefore ) );
		MenuUtil.SpriteName( popup , "pos/emblem" , "grade_" + string.Format("{0:D2}" , gradeChangeData.gradeLevelAfter ) );
		// Only the first reward is shown, as "name×amount". A category outside the five cases
		// leaves the label text unchanged.
		if(gradeChangeData.gradeLevelUpRewardInfo.Count > 0)
		{
			SCAPI_Login._gradeLevelUpRewardInfo info = gradeChangeData.gradeLevelUpRewardInfo[0];
			UILabel text = popup.transform.FindChild("pos/item_txt").GetComponent<UILabel>();
			switch( info.item_category )
			{
				// G
				case (int)SCAPI_Login._gradeLevelUpRewardInfo.ITEM_CATEGORY.GEM:
					text.text = string.Format("{0}×{1}" , SaveData.GetItemCategoryName( info.item_category ) , info.game_gem );
					break;
				// C
				case (int)SCAPI_Login._gradeLevelUpRewardInfo.ITEM_CATEGORY.COIN:
					text.text = string.Format("{0}×{1}" , SaveData.GetItemCategoryName( info.item_category ) , info.game_coin );
					break;
				// G.P
				case (int)SCAPI_Login._gradeLevelUpRewardInfo.ITEM_CATEGORY.GACHA_POINT:
					text.text = string.Format("{0}×{1}" , SaveData.GetItemCategoryName( info.item_category ) , info.gacha_point );
					break;
				// ダイバー
				case (int)SCAPI_Login._gradeLevelUpRewardInfo.ITEM_CATEGORY.DIVER:
					text.text = string.Format("{0}×{1}" , info.diver_info.name , info.item_amount );
					break;
				// アイテム
				case (int)SCAPI_Login._gradeLevelUpRewardInfo.ITEM_CATEGORY.ITEM:
					text.text = string.Format("{0}×{1}" , info.item_info.item_name , info.item_amount );
					break;
			}

			GameObject faceIcon = popup.transform.Find("pos/faceicon_pos/faceicon_for_list_simple").gameObject;
			string iconName = SaveData.GetIconSpriteName(info.item_icon);
			// Card rewards show the diver's face, attribute and rarity frames. Other icons hide
			// those and show a tinted material sprite. A null icon name changes neither.
			if(iconName == "icon_card")
			{
				DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.diver_info.id];
				if (null != faceIcon)
				{
					MenuUtil.TextureASync(faceIcon, "faceicon", "chF_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
					MenuUtil.SpriteName(faceIcon, "atb_icon", "atb_icon_48_"  + ElementUtil.Suffix((ELEMENT)diverData.attribution) );
					MenuUtil.SpriteName(faceIcon, "atb_frame", "atb_frame_"  + ElementUtil.Suffix((ELEMENT)diverData.attribution) );
					MenuUtil.SpriteName(faceIcon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity) );
				}
			}
			else if (iconName != null) {
				MenuUtil.Active(faceIcon,"faceicon",false);
				MenuUtil.Active(faceIcon,"atb_icon",false);
				MenuUtil.Active(faceIcon,"atb_frame",false);
				MenuUtil.Active(faceIcon,"rare_frame",false);
				MenuUtil.SpriteName(faceIcon,"icon_mat",iconName);
				MenuUtil.WidgetColor(faceIcon,"icon_mat",SaveData.GetIconSpriteColor(info.item_icon));	
			}
		}
		else
		{
			// With no rewards, the reward text and icon are hidden.
			MenuUtil.Active(popup, "pos/info_txt", false);
			MenuUtil.Active(popup, "pos/info_txt2", false);
			MenuUtil.Active(popup, "pos/item_txt", false);
			MenuUtil.Active(popup, "pos/faceicon_pos", false);
		}

		Menu.Instance.MenuTabLock = true;
		SubSeq ++;
	}

	/// <summary>
	/// グレードレベルUP ※メイン処理
	/// </summary>
	void UpdateGradeLevelUpPopup()
	{
		switch(SubSeq)
		{
		case 0:
			InitGradeLevelUpPopup();
			break;
		case 1:
			// ユーザー処理待ち
			break;
		case 2:
			// If the event starts, it is reserved and requested, and the scene changes. SubSeq
			// parks at 4 without closing the popup or unlocking tabs. If Start fails, control
			// falls through to the normal close.
			if( m_isExcuteGradeUpEvent == true )
			{
				m_isExcuteGradeUpEvent = false;
				EventManager eventMgr = SingletonMonoBehaviour<EventManager>.Instance;
				string eventName = "ranking_grade_up";
				// The event ID is the level reached, so reaching level 7 starts "ranking_grade_up"
				// with ID 7.
				int eventID = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA.gradeLevelAfter;
				if (eventMgr.Start(eventName, eventID, 0, 0, false)) {
					// イベントトリガーを予約してイベントシーンへ遷移
					eventMgr.reserveEventTrigger = eventName;
    eventMgr.Request(eventName, eventID, 0);

					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent");

					SubSeq = 4;
					break;
                }
			}

			Menu.MenuSubRoot.ClosePopup();
			SubSeq ++;
			SetWait( (int)HOME_SEQ.GRADEUP_POPUP , 20 );
			break;
		case 3:
			Menu.Instance.MenuTabLock = false;
			bGradeLevelUp = false;
			Seq = (int)HOME_SEQ.HOME;
			SubSeq = 1;
			break;
        // Nothing more happens here once the scene change is underway.
        case 4:
            // イベントシーンへの遷移待ち
            break;
        }
	}

	/// <summary>
	/// シーズン変更ポップアップ ※初期化処理
	/// </summary>
	void InitSeasonChangePopup()
	{
		// シーズンの更新処理
		SCAPI_Login._CURRENT_SEASON_GRADE_CHANGE_DATA gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
		Menu.MenuSubRoot.OpenPopup(14, null, false);
		GameObject popup = transform.parent.Find("login_season_change(Clone)").gameObject;
		ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (null != btn)
		{
			btn.callBackParam = (int)HOME_SEQ.SEASON_CHANGE_POPUP;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		// 前シーズン情報の取得
		var listSeasonData = SCAPI_GameDataGradeSeason.Data.GAME_DATA.gameDataGradeSeason;
		SCAPI_GameDataGradeSeason.GameDataGradeSeason currentSeasonData = 
			listSeasonData.FirstOrDefault(data => data.season_id == gradeChangeData.seasonId);
		SCAPI_GameDataGradeSeason.GameDataGradeSeason prevSeasonData = listSeasonData.FirstOrDefault(data => data.season_id == currentSeasonData.change_base_season_id);

		// 前シーズンのESA取得
		// ※前シーズンのレートが存在すればシーズントップでは必ず最終グレードレートは存在するはず
		var listUserProfileData = SCAPI_UserProfile.Data.USER_PROFILE.gradePointList;
		// If the user has no point entry for the previous season, its level is passed as 0.
		var prevSeasonPoint = listUserProfileData.FirstOrDefault(data => data.season_id == prevSeasonData.season_id);
		
		var serverClient = SingletonMonoBehaviour<ServerClient>.Instance;
		LoginSeasonChangePopup seasonChangePopup = popup.GetComponent<LoginSeasonChangePopup>();
		// The season start and end come from GetDateTime and are converted to local time for
		// display.
		seasonChangePopup.Init(
			prevSeasonData.season_name,
			prevSeasonPoint != null ? prevSeasonPoint.grade_level : 0,
			currentSeasonData.season_name,
			gradeChangeData.gradeLevelAfter,
			serverClient.GetDateTime(currentSeasonData.season_start_at).ToLocalTime(),
			serverClient.GetDateTime(currentSeasonData.season_end_at).ToLocalTime());

		Menu.Instance.MenuTabLock = true;
		SubSeq++;
	}

	/// <summary>
	/// シーズン変更ポップアップ ※メイン処理
	/// </summary>
	void UpdateSeasonChangePopup()
	{
		// Mirrors the cooperator flow. Clearing bSeasonChange in step 3 lets startup step 5
		// advance.
		switch (SubSeq)
		{
			case 0:
				InitSeasonChangePopup();
				break;
			case 1:
				// ユーザー処理待ち
				break;
			case 2:
				Menu.MenuSubRoot.ClosePopup();
				SubSeq++;
				SetWait((int)HOME_SEQ.SEASON_CHANGE_POPUP, 20);
				break;
			case 3:
				Menu.Instance.MenuTabLock = false;
				bSeasonChange = false;
				Seq = (int)HOME_SEQ.HOME;
				SubSeq = 1;
				break;
		}
	}

	/// <summary>
	/// WebViewからのコールバック
	/// </summary>
	/// <param name="msg">メッセージ</param>
	/// <param name="_id">リンク先Id</param>
	/// <param name="_param">特別なパラメタ</param>
	public static void webViewCallback(string msg, int _id, int _param)
	{
		// Static, so it touches only the shared sub-menu and globals. The popup closes first, and
		// an _id of -1 stops there.
		var submenu = Menu.MenuSubRoot;
		submenu.ClosePopup();
		if (_id == -1)
		{
			return;
		}

		switch ((SUB_MENU)_id) {
		case SUB_MENU.MENU_SPECIAL_ROOT:
			// Leaving from a special or substory tab marks isWebViewSpecial before switching to
			// the special root.
			switch ((SUB_MENU)submenu.Tab) {
			case SUB_MENU.MENU_SPECIAL_SELECT:
			case SUB_MENU.MENU_SPECIAL_LEVEL:
			case SUB_MENU.MENU_SUBSTORY_ROOT:
			case SUB_MENU.MENU_SUBSTORY_LEVEL:
				submenu.isWebViewSpecial = true;
				break;
			}
			submenu.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT);
			// A positive _param is taken as EventMasterID with GameCleard set. Otherwise the stage
			// globals are cleared.
			if (_param > 0) {
				SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = true;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = _param;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = 0;
			} else {
				SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 0;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = false;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = 0;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = 0;
			}
			break;
		case SUB_MENU.GACHA_ROOT:
			// The gacha page ID is passed as text: 25 becomes "25".
			SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID = _param.ToString();
			submenu.ChangeMenu(_id);
			break;
		default:
			submenu.ChangeMenu(_id);
			break;
		}
    }

	// お知らせ画面を表示する
	private void openNoticeView()
	{
		// The web view is found relative to the popup object through "../". The callback is
		// attached before the notice time is recorded and the badge hidden.
		Menu.MenuSubRoot.OpenPopup( (int)SUB_MENU.WEBVIEW_ROOT , SCAPI_Config.Data.GAME_CONFIG.webview_url_notice , true );
		GameObject webviewRoot = MenuSubRoot.MPopup.Object.transform.Find( "../webview(Clone)").gameObject;
		if (webviewRoot)
		{
			WebViewController webController = webviewRoot.GetComponentInChildren<WebViewController>();
			webController.callback = webViewCallback;
		}
		MenuUtil.UpdateNoticeTime();

		MenuUtil.Active(this.gameObject, "buttons/btn_infomation/badge_pos", false);
	}
	
	/// <summary>
	/// ウェイト状態へ移行
	/// </summary>
	/// <param name="nextSeq">復帰先のシーケンス番号を設定する</param>
	/// <param name="Count">カウンター</param>
	void SetWait ( int nextSeq , int Count )
	{
		// WAITE then lasts Count+1 frames, after which Update restores nextSeq.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)HOME_SEQ.WAITE;
	}
	
	/// <summary>
	/// ユーザー選択コールバック
	/// </summary>
	/// <param name="idx">選択ボタンのindex</param>
	/// <param name="param">選択ボタンのパラメータ</param>
	void selectCallback ( int idx , int param )
	{
		// Input is dropped while the menu is moving, during a wait, or while a startup stage holds
		// bLock.
		if ( Menu.MenuSubRoot.IsMoveMenu()
		||  (int)HOME_SEQ.WAITE == Seq )
		{
			return;
		}
		
		if (bLock) {
			return;
		}
		if ( param == (int)HOME_SEQ.BACK_MENU )
		{
		}
		else if ( param >= 0 && param < 10 )
		{
			// Home buttons respond only in the HOME state, so taps during a popup flow are
			// ignored.
			if ( Seq != (int)HOME_SEQ.HOME )
			{
				return;
			}

			switch( param )
			{
			//プレゼントBOX
			case (int)HOME_SEQ.HOME +0:
				// Also triggers the "open_presentbox" ad placement.
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_PRESENTBOX_ROOT);
				SCAPI_PreloadPlacement.ShowPlacement("open_presentbox");
				break;

			//お知らせ
			case (int)HOME_SEQ.HOME +1:
				openNoticeView();
				break;

			//ギフト
			case (int)HOME_SEQ.HOME +2:
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.GACHA_ROOT);
				break;

			//特別な探究
			case (int)HOME_SEQ.HOME +3:
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT);
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ClearStageInfo();
				break;

			// 探究密林
			case (int)HOME_SEQ.HOME + 4:
				// 未使用
				break;

			// DCの交換ボタン
			case (int)HOME_SEQ.HOME + 5:
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SHOP_ROOT);
				Menu.Instance.bShopDCMode = true;
				break;

			//チームトップ
			case (int)HOME_SEQ.HOME + 6:
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_TEAM_TOP);
				break;
			//WEBVIEW
			case (int)HOME_SEQ.HOME + 7:
				// webview表示
				Menu.MenuSubRoot.OpenPopup( (int)SUB_MENU.WEBVIEW_ROOT , SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars , true );
				GameObject webviewRoot1 = MenuSubRoot.MPopup.Object.transform.Find( "../webview(Clone)").gameObject;
				if (webviewRoot1)
				{
					WebViewController webController = webviewRoot1.GetComponentInChildren<WebViewController>();
					webController.callback = webViewCallback;
				}
				break;
			//デバック
			case (int)HOME_SEQ.HOME + 8:
				if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
				{
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpDebugOption");
					SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = (int)SUB_MENU.MENU_HOME_ROOT;
				}
				break;
			}
			// The confirm sound plays for every 0–9 param, including the empty case 4.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if ( param >= 10 && param < 10000 )
		{
			// BANNER処理
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if ( param >= (int)HOME_SEQ.INFORMATION && param < (int)HOME_SEQ.CB_POPUP )
		{
			// お知らせ処理
			Menu.MenuSubRoot.ClosePopup();
			// Returning at step 1 lets UpdateHome skip straight to step 3, because bHomeInit is
			// already set.
			Seq = (int)HOME_SEQ.HOME;
			SubSeq = 1;
		}
		else if ( param >= (int)HOME_SEQ.CB_POPUP && param < (int)HOME_SEQ.ACHIEVEMENT )
		{
			// 協力者報酬通知OK
			if (1 == SubSeq)
			{
				// Advancing only from step 1 means extra taps cannot skip the close and wait
				// steps.
				SubSeq ++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if ( param == (int)HOME_SEQ.GRADEUP_POPUP )
		{
			// グレードレベルUP
			if (1 == SubSeq)
			{
				// Exact match, tested before the achievement range so that 50000 is not taken as
				// an achievement.
				SubSeq ++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if ( param == (int)HOME_SEQ.SEASON_CHANGE_POPUP)
		{
			// シーズン変更
			if (1 == SubSeq) {
				// Exact match, also tested before the achievement range, for 60000.
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if(param >= (int)HOME_SEQ.ACHIEVEMENT && param <  (int)HOME_SEQ.END)
		{
			//実績
			SingletonMonoBehaviour<MenuSystem>.Instance.ShowAchievementList();
			// Update returns to HOME once UpdateGooglePlay reports false.
			Seq = (int)HOME_SEQ.ACHIEVEMENT;
			SubSeq = 1;
		}
	}

	/// <summary>
	/// ダイバーメッセージ選択
	/// </summary>
	void SetDiverMessage()
	{
		int msgNo = 0;
		do
		{
			// Rerolls among 0–3 until the pick differs from the last one, so a tap always changes
			// the line when it can.
			msgNo = UnityEngine.Random.Range(0, 4);
		}
		while(msgNo == oldMessageNo);

		// デフォルトのメッセージ設定 
		string tmpMsg = SingletonMonoBehaviour<MessageData>.Instance.Get("menu" , "hr_diver_dialogue");
		// Each index falls back to the default dialogue when the diver's matching home_words entry
		// is null.
		switch(msgNo)
		{
		case 0:
			if(viewDiver.home_words1 != null )
			{
				tmpMsg = viewDiver.home_words1;
			}
			break;
		case 1:
			if(viewDiver.home_words2 != null )
			{
				tmpMsg = viewDiver.home_words2;
			}
			break;
		case 2:
			if(viewDiver.home_words3 != null )
			{
				tmpMsg = viewDiver.home_words3;
			}
			break;
		case 3:
			if(viewDiver.home_words4 != null )
			{
				tmpMsg = viewDiver.home_words4;
			}
			break;
		}

		// Hides the speech bubble only if even the default text is null.
		if (tmpMsg != null)
		{
			messageObj.SetActive(true);
			messageLabel.Reset(tmpMsg);
		}
		else
		{
			messageObj.SetActive(false);
		}

		oldMessageNo = msgNo;
	}
}
