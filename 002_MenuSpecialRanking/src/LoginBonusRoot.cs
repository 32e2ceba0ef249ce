/*
 * Runs the login bonus screen as a frame-driven state machine. Update dispatches on Seq, and each
 * step function uses SubSeq for its own stages: build a prefab, wait for a button, play a closing
 * animation, then pick the next screen through ChangeScreen. The flow first requests the bonus and
 * present lists and compares the server login counts with SaveData to decide which stamp sheet and
 * popups to show. It then shows ranking results and any master titles before switching to the menu
 * scene. SetWait parks the machine in WAITE for a number of frames, and then resumes the same step
 * at its already-advanced SubSeq.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ログインボーナス画面のルート
/// </summary>
public class LoginBonusRoot : MonoBehaviour
{
	/// <summary>
	/// Matches the item_01 to item_18 slots in the stamp sheet prefab; it caps how many day entries
	/// are drawn and wraps the stamped position.
	/// </summary>
	public const int loginBonusFrameMax = 18;	//!< スタンプ台紙の枠数

	/// <summary>
	/// Stage inside the current Seq. ChangeScreen resets it to 0, step functions advance it, and
	/// selectCallback moves it from 1 to 2 when a popup button is pressed.
	/// </summary>
	private int SubSeq;
	/// <summary>
	/// Frames left in the WAITE state; it is set only through SetWait.
	/// </summary>
	private int WaitCount;
	/// <summary>
	/// Stamp sheet instance, kept after InitBonusStamp so its animator can be driven.
	/// </summary>
	private GameObject baseObject;
	/// <summary>
	/// The one popup currently shown; each popup step destroys it and clears this before changing
	/// screen.
	/// </summary>
	private GameObject popupObject;
	private GameObject webObj;
	private bool bLB;				//!< 連続ログインボーナス取得
	private bool bTotalLB;			//!< 累計ログインボーナス取得
	/// <summary>
	/// Number of consecutive-login entries whose loginday is at or below today's consecutive count;
	/// minus one, it indexes the entry shown in the popup.
	/// </summary>
	private int getLoginBonusIndex;
	/// <summary>
	/// Same count for the accumulated-login list, used by setTotalLBInfo.
	/// </summary>
	private int getLoginTotalBonusIndex;
	private bool bStampSE;
	/// <summary>
	/// Current step; Awake sets INFORMATION, but Start replaces it with BONUS_CHECK before the
	/// first Update runs.
	/// </summary>
	private LB_SEQ Seq = LB_SEQ.BONUS_CHECK;
	/// <summary>
	/// Step to return to when the WAITE countdown ends.
	/// </summary>
	private LB_SEQ BackSeq = LB_SEQ.BONUS_CHECK;
	/// <summary>
	/// Seconds left in the stamp animation stage; it counts down from 2 in UpdateBonusStamp.
	/// </summary>
	private float nextTime = 2f;

	public enum ERROR_ID
	{
		NONE = 0,
	}

	/// <summary>
	/// Values dispatched by Update; END has no case, so once the menu scene change is requested,
	/// Update does nothing.
	/// </summary>
	public enum LB_SEQ
	{
		ERROR = -2,
		WAITE = -1,
		INFORMATION = 0,
		BONUS_CHECK = 1,
		BONUS_STAMP = 2,
		LB_POPUP = 3,
		TOTAL_LB_POPUP = 4,
		RANKING_RESULT_POPUP = 5,
		MASTER_GET_POPUP = 6,
		CB_POPUP = 7,
		END = 99999,
	}

	/// <summary>
	/// Resets the state machine before Start runs.
	/// </summary>
	void Awake()
	{
		Seq = LB_SEQ.INFORMATION;
		SubSeq = 0;
		WaitCount = 0;
	}

	void Start()
	{
		// On 5:8 screens, the dark bottom bar and the three background layers are stretched to the
		// full view size.
		if (RootViewController.aspect5x8)
		{
			MenuUtil.WidgetSize(GameObject.Find("dark_base_bottom"), null, RootViewController.fw, 327);
			GameObject subRoot = GameObject.Find("login_sub_root");
			MenuUtil.WidgetSize(subRoot, "menu_bg/bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(subRoot, "menu_bg/bg_black", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(subRoot, "menu_bg/bg_mat", RootViewController.fw, RootViewController.fh);
		}
		Seq = LB_SEQ.BONUS_CHECK;
		GameObject menuBg = GameObject.Find("menu_bg").gameObject;
		if (menuBg != null)
		{
			// Starts the background's opening animation; the master title step fires the matching
			// "end" trigger.
			MenuUtil.SetTrigger(menuBg, null, "start");
		}
		bStampSE = false;
		//タイトルから来た場合はホームボイスを準備
		if (SingletonMonoBehaviour<RootViewController>.Instance.GetSaveSceneName() == "MpTitle")
		{
			// When coming from the title scene, the selected goddess's home voice is loaded now so
			// the stamp screen can play it; an id of 0 or below, or one without data, skips this.
			int goddessId = SaveData.Data.setGoddess;
			if (0 < goddessId && SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets.ContainsKey(goddessId))
			{
				GoddessesData.GoddessData goddess = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[goddessId];
				SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, "voice_home", goddess.voice_home);
			}
		}
	}

	void Update()
	{
		switch (Seq)
		{
		// Counting down through -1 means a wait of N frames lasts N+1 Updates; for example, 30
		// resumes BackSeq on the 31st frame.
		case LB_SEQ.WAITE:
			if (--WaitCount < 0)
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case LB_SEQ.INFORMATION:
			// INFORMATION is a pass-through: the next frame leaves for the menu scene.
			ChangeScreen("go_to_home");
			break;
		case LB_SEQ.BONUS_CHECK:
			UpdateBonusCheck();
			break;
		case LB_SEQ.BONUS_STAMP:
			UpdateBonusStamp();
			break;
		case LB_SEQ.LB_POPUP:
			UpdateLBPopup();
			break;
		case LB_SEQ.TOTAL_LB_POPUP:
			UpdateTotalLBPopup();
			break;
		case LB_SEQ.RANKING_RESULT_POPUP:
			UpdateRankingResultPopup();
			break;
		case LB_SEQ.MASTER_GET_POPUP:
			UpdateMasterGetPopup();
			break;
		}
	}

	//ログイン日数から取得ボーナスを判定
	private void InitBonusCheck()
	{
		// Both counts come from the login response, which UpdateBonusCheck has verified with
		// RESULT 1 before calling this.
		int consecutive = SCAPI_Login.Data.LOGIN_COUNT.cons;
		int accumulated = SCAPI_Login.Data.LOGIN_COUNT.accu;
		ServerClientDB.LoginBonusInfo info = null;
		// Walks the day list until the first entry past today's count, so it expects loginday in
		// ascending order. For example, with days 1, 2, 3, 5 and consecutive 3, three entries are
		// counted and entry 3 is an exact match.
		for (int i = 0; i < SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[i];
			if (info.loginday <= consecutive)
			{
				getLoginBonusIndex++;
				// A bonus counts as new only when some entry falls exactly on today's count and
				// that count differs from the one saved last time, so reopening the screen on the
				// same count shows no popup again.
				if (info.loginday == consecutive && consecutive != SaveData.Data.LoginBonusCount)
				{
					bLB = true;
				}
			}
			else
			{
				break;
			}
		}
		// Saving the counts here is what stops a repeat popup; it must happen after both
		// comparisons above.
		SaveData.Data.LoginBonusCount = consecutive;
		for (int i = 0; i < SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists[i];
			if (info.loginday <= accumulated)
			{
				getLoginTotalBonusIndex++;
				// The accumulated bonus uses a strict greater-than against the saved total, unlike
				// the consecutive check, which accepts any change.
				if (info.loginday == accumulated && accumulated > SaveData.Data.LoginBonusTotalCount)
				{
					bTotalLB = true;
				}
			}
			else
			{
				break;
			}
		}
		SaveData.Data.LoginBonusTotalCount = accumulated;
		SaveData.Data.bUpdateLoginCount = false;
		SaveData.Save();
		// Moves UpdateBonusCheck from its polling stage to its routing stage.
		SubSeq++;
	}

	private void UpdateBonusCheck()
	{
		switch (SubSeq)
		{
		case 0:
			// Both requests go out together; stage 1 waits until the client is no longer busy with
			// them.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN_BONUS_LIST);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
			SubSeq++;
			break;
		case 1:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				// On a request error the check is skipped, so bLB and bTotalLB stay false and
				// routing depends only on the ranking list.
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
				{
					SubSeq++;
				}
				else if (SCAPI_Login.Data != null && SCAPI_LoginBonusList.Data != null && SCAPI_Login.Data.RESULT == 1 && SCAPI_LoginBonusList.Data.RESULT == 1)
				{
					InitBonusCheck();
				}
			}
			break;
		case 2:
			// The stamp sheet appears only when at least one bonus is new; otherwise routing goes
			// to ranking results or straight to the menu.
			if (bLB || bTotalLB)
			{
				ChangeScreen("bonus_stemp");
			}
			else if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0)
			{
				ChangeScreen("ranking_result");
			}
			else
			{
				ChangeScreen("information");
			}
			break;
		}
	}

	private string GetIconSpriteName(ServerClientDB.LoginBonusInfo info)
	{
		return SaveData.GetIconSpriteName(info.item_icon);
	}

	private string GetIconFrameSpriteName(ServerClientDB.LoginBonusInfo info)
	{
		return SaveData.GetIconFrameSpriteName(info.item_icon);
	}

	private string GetIconBGSpriteName(ServerClientDB.LoginBonusInfo info)
	{
		return SaveData.GetIconBGSpriteName(info.item_icon);
	}

	private Color GetIconSpriteColor(ServerClientDB.LoginBonusInfo info)
	{
		return SaveData.GetIconSpriteColor(info.item_icon);
	}

	//キャラのフェイスアイコンを生成
	private void AddFaceIcon(GameObject iconPos, DiversData.DiverData diver, bool showSubAttribute)
	{
		// Builds a list-style face icon under iconPos; the portrait name pads image_id to four
		// digits, so 12 becomes chF_0012.
		GameObject faceIcon = NGUITools.AddChild(iconPos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
		if (faceIcon == null)
		{
			return;
		}
		MenuUtil.TextureASync(faceIcon, "faceicon", "chF_" + string.Format("{0:D4}", diver.image_id), null, ".png");
		MenuUtil.SpriteName(faceIcon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
		MenuUtil.SpriteName(faceIcon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diver.attribution));
		MenuUtil.SpriteName(faceIcon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver.rarity));
		// An attribution_sub of -1 means no sub attribute, so that icon stays hidden.
		if (showSubAttribute && diver.attribution_sub != -1)
		{
			MenuUtil.Active(faceIcon, "atb_icon_sub", true);
			MenuUtil.SpriteName(faceIcon, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diver.attribution_sub));
		}
	}

	//スタンプ台紙の生成
	private void InitBonusStamp()
	{
		GameObject prefab = Resources.Load("menu/menu_login_bonus/login_bonus_root") as GameObject;
		GameObject root = NGUITools.AddChild(gameObject, prefab);
		// Tapping the sheet sends param 2, which ends the stamp stage only once the animation
		// stage (SubSeq 1) is reached.
		ButtonObject button = root.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 2;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
		}
		ServerClientDB.LoginBonusInfo info = null;
		// Draws at most loginBonusFrameMax entries. Cards get a face icon from the diver data;
		// other categories get an item icon, or nothing if no sprite name exists.
		for (int i = 0; i < loginBonusFrameMax && i < SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[i];
			GameObject item = root.transform.Find(string.Format("items/item_{0:D2}", i + 1)).gameObject;
			if (item == null)
			{
				continue;
			}
			if (info.category != "card")
			{
				MenuUtil.Active(item, "faceicon_pos", false);
				if (GetIconSpriteName(info) != null)
				{
					MenuUtil.Active(item, "item_img", true);
					MenuUtil.SetItemIcon(item, "item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName(info), GetIconSpriteColor(info), 15, 128);
				}
			}
			else
			{
				MenuUtil.Active(item, "item_img", false);
				MenuUtil.Active(item, "faceicon_pos", true);
				DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
				GameObject iconPos = item.transform.Find("faceicon_pos").gameObject;
				AddFaceIcon(iconPos, diver, true);
			}
		}
		baseObject = root;
		MenuUtil.SetBool(baseObject, null, "switch", true);
		// The animator's item_num is set from the counted entries. For example, an index of 5
		// gives stampIndex 4 and item_num 5, an index of 19 gives 18 % 18 + 1 = 1, and an index of
		// 0 or 1 gives 0.
		int stampIndex = getLoginBonusIndex - 1 < 0 ? 0 : getLoginBonusIndex - 1;
		MenuUtil.SetInteger(baseObject, null, "item_num", stampIndex > 0 ? stampIndex % loginBonusFrameMax + 1 : 0);
		// Pauses 30 frames before the timed stage; SubSeq is advanced right after, so the wait
		// resumes at stage 1.
		SetWait(Seq, 30);
		SubSeq++;
	}

	private void UpdateBonusStamp()
	{
		switch (SubSeq)
		{
		case 0:
			InitBonusStamp();
			break;
		case 1:
			nextTime -= Time.deltaTime;
			// nextTime starts at 2, below 2.2, so the stamp sound plays on the first frame after
			// the wait; bStampSE keeps it to one play.
			if (!bStampSE && nextTime <= 2.2f)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_login");
				bStampSE = true;
			}
			if (nextTime <= 0f)
			{
				SubSeq++;
			}
			break;
		case 2:
			// Route order after the stamp sheet: consecutive popup, accumulated popup, ranking
			// results, then the menu.
			if (bLB)
			{
				ChangeScreen("login_bonus_popup");
			}
			else if (bTotalLB)
			{
				ChangeScreen("career_login_bonus_popup");
			}
			else if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0)
			{
				ChangeScreen("ranking_result");
			}
			else
			{
				ChangeScreen("information");
			}
			break;
		}
	}

	//連続ログインボーナスのポップアップ
	private void InitLBPopup()
	{
		GameObject prefab = Resources.Load("menu/menu_login_bonus/login_popup") as GameObject;
		GameObject popup = NGUITools.AddChild(gameObject, prefab);
		// The particle child goes one layer above the popup so it renders on its own layer.
		MenuUtil.SetLayer(popup, prefab.layer);
		MenuUtil.SetLayer(popup.transform.Find("pos/ptcl").gameObject, prefab.layer + 1);
		setLBInfo(popup);
		ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			// Param 3 advances the popup from stage 1 and also plays the OK sound.
			button.callBackParam = 3;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
			button.enableBack();
		}
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setLBInfo(GameObject parent)
	{
		// Shows the last counted entry; when bLB is set, that is the one whose loginday equals
		// today's consecutive count.
		ServerClientDB.LoginBonusInfo info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[getLoginBonusIndex - 1];
		MenuUtil.LabelText(parent, "pos/item_txt", info.subject, false);
		if (info.category != "card")
		{
			MenuUtil.Active(parent, "pos/faceicon_pos", false);
			if (GetIconSpriteName(info) != null)
			{
				MenuUtil.Active(parent, "pos/item_img", true);
				MenuUtil.SetItemIcon(parent, "pos/item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName(info), GetIconSpriteColor(info), 100, 138);
			}
		}
		else
		{
			MenuUtil.Active(parent, "pos/item_img", false);
			MenuUtil.Active(parent, "pos/faceicon_pos", true);
			DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
			GameObject iconPos = parent.transform.Find("pos/faceicon_pos").gameObject;
			AddFaceIcon(iconPos, diver, true);
		}
	}

	private void UpdateLBPopup()
	{
		switch (SubSeq)
		{
		case 0:
			InitLBPopup();
			break;
		// Idles until the OK button moves SubSeq to 2.
		case 1:
			break;
		case 2:
			// Starts the closing animation and waits 20 frames before stage 3 destroys the popup.
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			// The accumulated popup still follows if that bonus is also new.
			if (bTotalLB)
			{
				ChangeScreen("career_login_bonus_popup");
			}
			else if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0)
			{
				ChangeScreen("ranking_result");
			}
			else
			{
				ChangeScreen("information");
			}
			break;
		}
	}

	//累計ログインボーナスのポップアップ
	private void InitTotalLBPopup()
	{
		GameObject prefab = Resources.Load("menu/menu_login_bonus/total_login_popup") as GameObject;
		GameObject popup = NGUITools.AddChild(gameObject, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		setTotalLBInfo(popup);
		ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 3;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
			button.enableBack();
		}
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setTotalLBInfo(GameObject parent)
	{
		// As in setLBInfo, the last counted accumulated entry is the one shown; this popup also
		// fills total_txt from the entry's message.
		ServerClientDB.LoginBonusInfo info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists[getLoginTotalBonusIndex - 1];
		MenuUtil.LabelText(parent, "pos/total_txt", info.message, false);
		MenuUtil.LabelText(parent, "pos/item_txt", info.subject, false);
		if (info.category != "card")
		{
			MenuUtil.Active(parent, "pos/faceicon_pos", false);
			if (GetIconSpriteName(info) != null)
			{
				MenuUtil.Active(parent, "pos/item_img", true);
				MenuUtil.SetItemIcon(parent, "pos/item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName(info), GetIconSpriteColor(info), 100, 138);
			}
		}
		else
		{
			MenuUtil.Active(parent, "pos/item_img", false);
			MenuUtil.Active(parent, "pos/faceicon_pos", true);
			DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
			GameObject iconPos = parent.transform.Find("pos/faceicon_pos").gameObject;
			AddFaceIcon(iconPos, diver, true);
		}
	}

	private void UpdateTotalLBPopup()
	{
		switch (SubSeq)
		{
		case 0:
			InitTotalLBPopup();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			// After the accumulated popup, only ranking results or the menu can follow.
			if (SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0)
			{
				ChangeScreen("ranking_result");
			}
			else
			{
				ChangeScreen("information");
			}
			break;
		}
	}

	//ランキング結果のポップアップ
	private void InitRankingResultPopup()
	{
		GameObject prefab = Resources.Load("menu/menu_login_bonus/login_ranking") as GameObject;
		GameObject popup = NGUITools.AddChild(gameObject, prefab);
		MenuUtil.SetLayer(popup, prefab.layer);
		setRankingInfo(popup);
		// Both the OK button at the end of the scroll table and the close button send param 5, so
		// either one ends the popup.
		ButtonObject okButton = popup.transform.Find("pos/scroll_offset/scroll/table/btn_ok").GetComponent<ButtonObject>();
		if (okButton != null)
		{
			okButton.callBackParam = 5;
			okButton.callBack = new ButtonObject.callbackButton(selectCallback);
			okButton.enableBack();
		}
		ButtonObject closeButton = popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
		if (closeButton != null)
		{
			closeButton.callBackParam = 5;
			closeButton.callBack = new ButtonObject.callbackButton(selectCallback);
			closeButton.enableBack();
		}
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setRankingInfo(GameObject parent)
	{
		GameObject table = parent.transform.Find("pos/scroll_offset/scroll/table").gameObject;
		// Adds one row per participated ranking stage, each with name, banner, term, rank, score
		// and reward lists.
		foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
		{
			GameObject item = NGUITools.AddChild(table, Resources.Load("menu/menu_login_bonus/login_ranking_item") as GameObject);
			item.transform.Find("stage_name_txt").GetComponent<UILabel>().text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_stage_name"), data.ranking_number, data.stage_name);
			if (data.banner_url != null)
			{
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(item, "banner_base", data.banner_url, WebFileManager.TYPE.BANNER);
			}
			// Start and end times are converted to local time and shown as month/day without
			// leading zeros.
			item.transform.Find("term_txt").GetComponent<UILabel>().text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_term"), SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(data.ranking_start_at).ToString("M/d"), SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(data.ranking_end_at).ToString("M/d"));
			item.transform.Find("ranking_txt").GetComponent<UILabel>().text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_ranking"), data.ranking);
			// A group_id of 0 means there is no group ranking, so its text and header are hidden.
			if (data.group_id != 0)
			{
				item.transform.Find("group_ranking_txt").GetComponent<UILabel>().text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_ranking"), data.group_ranking);
			}
			else
			{
				item.transform.Find("group_ranking_txt").gameObject.SetActive(false);
				item.transform.Find("group_ranking_head_txt").gameObject.SetActive(false);
			}
			// Formats the score with thousands separators, so 1234567 shows as 1,234,567.
			item.transform.Find("score_value_txt").GetComponent<UILabel>().text = string.Format("{0:#,0}", data.high_score);

			//順位の王冠
			UISprite crown = item.transform.Find("ranking_crown").GetComponent<UISprite>();
			// Ranks 1 to 3 get gold, silver and copper crowns; any other rank hides the crown.
			switch (data.ranking)
			{
			case 1:
				crown.spriteName = "ranking_crown_gold";
				break;
			case 2:
				crown.spriteName = "ranking_crown_silver";
				break;
			case 3:
				crown.spriteName = "ranking_crown_copper";
				break;
			default:
				item.transform.Find("ranking_crown").gameObject.SetActive(false);
				break;
			}
			UISprite groupCrown = item.transform.Find("group_ranking_crown").GetComponent<UISprite>();
			switch (data.group_ranking)
			{
			case 1:
				groupCrown.spriteName = "ranking_crown_gold";
				break;
			case 2:
				groupCrown.spriteName = "ranking_crown_silver";
				break;
			case 3:
				groupCrown.spriteName = "ranking_crown_copper";
				break;
			default:
				item.transform.Find("group_ranking_crown").gameObject.SetActive(false);
				break;
			}
			// The group crown is hidden whenever there is no group, even if group_ranking is 1 to
			// 3.
			if (data.group_id == 0)
			{
				item.transform.Find("group_ranking_crown").gameObject.SetActive(false);
			}

			//報酬一覧
			GameObject rewardTable = item.transform.Find("table").gameObject;
			generateRankingResultRewardTable(rewardTable.transform.Find("reward/table").gameObject, data.prizeData);
			if (data.group_id != 0)
			{
				generateRankingResultRewardTable(rewardTable.transform.Find("group_reward/table").gameObject, data.prizeDataGroup);
			}
			else
			{
				rewardTable.transform.Find("group_reward").gameObject.SetActive(false);
			}
			// Lays out the row's reward sections after the group section may have been hidden.
			rewardTable.GetComponent<UITable>().Reposition();
		}
		// Moves the OK button after all generated rows in the hierarchy before the table is laid
		// out.
		table.transform.Find("btn_ok").SetAsLastSibling();
		table.GetComponent<UITable>().Reposition();
	}

	private void UpdateRankingResultPopup()
	{
		switch (SubSeq)
		{
		case 0:
			InitRankingResultPopup();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			// Goes to the master title popup if any stage carries a master title; otherwise it
			// goes to the menu.
			string nextTag = "information";
			foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
			{
				if (data.master_title_id > 0)
				{
					nextTag = "master_get";
					break;
				}
			}
			ChangeScreen(nextTag);
			break;
		}
	}

	//マスター称号取得のポップアップ
	private void InitMasterGetPopup()
	{
		GameObject prefab = Resources.Load("menu/menu_login_bonus/login_master_get") as GameObject;
		GameObject popup = NGUITools.AddChild(gameObject, prefab);
		// Unlike the other popups, only the root's own layer is set here, not the whole hierarchy.
		popup.layer = prefab.layer;
		setMasterInfo(popup);
		// The button is on the popup root itself, so tapping anywhere it covers sends param 6.
		ButtonObject button = popup.transform.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 6;
			button.callBack = new ButtonObject.callbackButton(selectCallback);
			button.enableBack();
		}
		popupObject = popup;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	//称号を1件表示して一覧から外す
	private void setMasterInfo(GameObject parent)
	{
		// Shows the first stage with a master title and then removes that stage from the login
		// data, so repeated calls step through the titles one by one.
		foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
		{
			if (data.master_title_id <= 0)
			{
				continue;
			}
			parent.transform.Find("info_txt").GetComponent<UILabel>().text = string.Format("[ffff00]{0}[-]を\n取得しました。", data.master_title_name);
			GameObject badge18 = parent.transform.Find("base/gold_badge/18").gameObject;
			GameObject badge18Shadow = parent.transform.Find("base/gold_badge_shadow/18").gameObject;
			GameObject badgeSheep = parent.transform.Find("base/gold_badge/sheep").gameObject;
			GameObject badgeSheepShadow = parent.transform.Find("base/gold_badge_shadow/sheep").gameObject;
			// Title id 1 shows the "18" badge; any other id shows the sheep badge. Ids 2 to 6 pick
			// its element sprite, and other ids leave the sprite as it was.
			if (data.master_title_id == 1)
			{
				badge18.SetActive(true);
				badge18Shadow.SetActive(true);
				badgeSheep.SetActive(false);
				badgeSheepShadow.SetActive(false);
			}
			else
			{
				badge18.SetActive(false);
				badge18Shadow.SetActive(false);
				badgeSheep.SetActive(true);
				badgeSheepShadow.SetActive(true);
				UISprite element = parent.transform.Find("base/gold_badge/sheep/element").GetComponent<UISprite>();
				switch (data.master_title_id)
				{
				case 2:
					element.spriteName = "trophy_sheep_fire";
					break;
				case 3:
					element.spriteName = "trophy_sheep_water";
					break;
				case 4:
					element.spriteName = "trophy_sheep_tree";
					break;
				case 5:
					element.spriteName = "trophy_sheep_light";
					break;
				case 6:
					element.spriteName = "trophy_sheep_dark";
					break;
				}
			}
			// Returning right after Remove means the foreach never advances on the changed list.
			SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Remove(data);
			return;
		}
	}

	private void UpdateMasterGetPopup()
	{
		switch (SubSeq)
		{
		case 0:
			InitMasterGetPopup();
			break;
		case 1:
			break;
		case 2:
			// Because setMasterInfo removes each title it shows, any master_title_id still above 0
			// here is a title not yet displayed.
			bool hasNext = false;
			foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA data in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
			{
				if (data.master_title_id > 0)
				{
					hasNext = true;
					break;
				}
			}
			if (hasNext)
			{
				//次の称号へ切り替え
				MenuUtil.SetBool(popupObject, null, "change", true);
				// Stage 4 waits for the change animation before swapping in the next title.
				SubSeq = 4;
			}
			else
			{
				GameObject menuBg = GameObject.Find("menu_bg").gameObject;
				// The last title also ends the background animation, so the wait is longer (100
				// frames) before the popup is destroyed.
				MenuUtil.SetTrigger(menuBg, null, "end");
				MenuUtil.SetBool(popupObject, null, "switch", false);
				SetWait(Seq, 100);
				SubSeq++;
			}
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			ChangeScreen("information");
			break;
		case 4:
			// Polls the popup's base layer each frame; once it sits in the change-idle state, the
			// next title is filled in while hidden, and the popup returns to stage 1 to wait for a
			// tap.
			GameObject popup = gameObject.transform.Find("login_master_get(Clone)").gameObject;
			AnimatorStateInfo state = popup.transform.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			if (state.nameHash == Animator.StringToHash("Base Layer.login_master_get_change_idle"))
			{
				setMasterInfo(popup);
				MenuUtil.SetBool(popupObject, null, "change", false);
				SubSeq = 1;
			}
			break;
		}
	}

	private void selectCallback(int idx, int param)
	{
		// Taps during a frame wait are ignored, so a closing animation cannot be skipped or
		// counted twice.
		if (Seq == LB_SEQ.WAITE)
		{
			return;
		}
		switch (param)
		{
		case -2:
		case 2:
		case 4:
		case 5:
		case 6:
		case 7:
			// Each popup advances only from its waiting stage 1, so extra taps after the first do
			// nothing.
			if (SubSeq == 1)
			{
				SubSeq++;
			}
			break;
		case 0:
			if (SubSeq == 1)
			{
				MenuUtil.SetBool(webObj, null, "switch", false);
				SetWait(Seq, 20);
				SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			break;
		case 3:
			// Param 3 plays the OK sound even when the tap does not advance the stage.
			if (SubSeq == 1)
			{
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;
		}
	}

	/// <summary>
	/// Records the step to resume and switches Seq to WAITE; the caller's SubSeq stays as it was,
	/// and the caller is expected to advance it.
	/// </summary>
	private void SetWait(LB_SEQ nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = LB_SEQ.WAITE;
	}

	private void ChangeScreen(string tag)
	{
		// Requests made while waiting are dropped, so callers must not change screen in the same
		// frame as SetWait.
		if (Seq == LB_SEQ.WAITE)
		{
			return;
		}
		if (tag == "bonus_stemp")
		{
			// Plays the home voice that Start preloaded when the flow began at the title scene.
			if (SingletonMonoBehaviour<RootViewController>.Instance.GetSaveSceneName() == "MpTitle")
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, "voice_home");
			}
			Seq = LB_SEQ.BONUS_STAMP;
			SubSeq = 0;
		}
		else if (tag == "bonus_check")
		{
			Seq = LB_SEQ.BONUS_CHECK;
			SubSeq = 0;
		}
		else if (tag == "login_bonus_popup")
		{
			Seq = LB_SEQ.LB_POPUP;
			SubSeq = 0;
		}
		else if (tag == "information")
		{
			Seq = LB_SEQ.INFORMATION;
			SubSeq = 0;
		}
		else if (tag == "career_login_bonus_popup")
		{
			Seq = LB_SEQ.TOTAL_LB_POPUP;
			SubSeq = 0;
		}
		else if (tag == "ranking_result")
		{
			Seq = LB_SEQ.RANKING_RESULT_POPUP;
			SubSeq = 0;
		}
		else if (tag == "master_get")
		{
			Seq = LB_SEQ.MASTER_GET_POPUP;
			SubSeq = 0;
		}
		else if (tag == "go_to_home")
		{
			// Clears the title-scene marker and the loaded voice so they do not carry into the
			// menu.
			if (SingletonMonoBehaviour<RootViewController>.Instance.GetSaveSceneName() == "MpTitle")
			{
				SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName(null);
			}
			SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
			// END has no Update case, so the machine stops here while the scene changes.
			Seq = LB_SEQ.END;
			SubSeq = 0;
		}
	}

	//ランキング報酬の一覧を生成
	private void generateRankingResultRewardTable(GameObject table, List<SCAPI_Login._prizeData> prizeList)
	{
		// Each prize row is chosen by its icon sprite name: a card shows a face icon (only if
		// diver_info is present), a gacha ticket uses the full item icon at its own size (-1, -1),
		// and any other non-null name shows a plain tinted sprite. A null name leaves only the
		// text.
		foreach (SCAPI_Login._prizeData prize in prizeList)
		{
			GameObject item = NGUITools.AddChild(table, Resources.Load<GameObject>("menu/menu_login_bonus/login_ranking_reward_item"));
			item.transform.Find("txt").GetComponent<UILabel>().text = prize.subject;
			string spriteName = SaveData.GetIconSpriteName(prize.reward_item_icon);
			if (spriteName == "icon_card")
			{
				MenuUtil.Active(item, "item", false);
				MenuUtil.Active(item, "item_base", false);
				MenuUtil.Active(item, "faceicon_pos", true);
				if (prize.diver_info != null)
				{
					DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[prize.diver_info.id];
					GameObject iconPos = item.transform.Find("faceicon_pos").gameObject;
					AddFaceIcon(iconPos, diver, false);
				}
			}
			else if (spriteName == "gacha_ticket_base")
			{
				MenuUtil.Active(item, "item", false);
				MenuUtil.Active(item, "item_base", true);
				MenuUtil.Active(item, "faceicon_pos", false);
				MenuUtil.SetItemIcon(item, "item_base", SaveData.GetIconSpriteName(prize.reward_item_icon), SaveData.GetIconFrameSpriteName(prize.reward_item_icon), SaveData.GetIconBGSpriteName(prize.reward_item_icon), SaveData.GetIconSpriteColor(prize.reward_item_icon), -1, -1);
			}
			else if (spriteName != null)
			{
				MenuUtil.Active(item, "item", true);
				MenuUtil.Active(item, "item_base", false);
				MenuUtil.Active(item, "faceicon_pos", false);
				MenuUtil.SpriteName(item, "item", spriteName);
				MenuUtil.WidgetColor(item, "item", SaveData.GetIconSpriteColor(prize.reward_item_icon));
			}
		}
		// Lays out the reward rows; setRankingInfo then repositions the parent table after this
		// returns.
		table.GetComponent<UITable>().Reposition();
	}
}
