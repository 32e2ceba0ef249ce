/*
 * Runs a menu that shows five party pages of four diver slots each, and a diver list that fills
 * either a party slot or an element leader slot. Update dispatches on Seq, which selects the
 * screen, and SubSeq, which is the step within that screen. ChangeScreen sets both values and asks
 * Menu.MenuSubRoot to switch menus; each init method waits until its menu task is active, builds
 * the screen, and then advances SubSeq. Button callbacks pack their target into an integer param,
 * and selectCallback decodes it by range: below 100 for the party check, 101 to 9999 for the diver
 * list, and 10000 and above for the profile. PartyIndex, currentIndex, diversID and selectDiver
 * carry the selection across screens, and the chosen page is written back to
 * SaveData.Data.partyIndex.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class MenuFormationRoot : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the live instance or is null.
	/// </summary>
	public static MenuFormationRoot instance;
	
	/// <summary>
	/// Resources path of the prefab that SetDiverInfo instantiates into each of a party page's four
	/// slots.
	/// </summary>
	private static readonly string prefab_diver = "menu/menu_diver/diver_info";
		
	/// <summary>
	/// Grid used by listPos for the diver list: five icons per row, 120 units per column, 150 units
	/// down per row, starting at (-256, -80).
	/// </summary>
	private int grid_x = 5;
	private float grid_dx = 120.0f;
	private float grid_dy = -150.0f;
	private float grid_sx = -256.0f;
	private float grid_sy = -80.0f;
	
	/// <summary>
	/// Seq holds a FORMATION_SEQ value as an int. SubSeq 0 means the screen still needs its init,
	/// and 1 means idle or accepting input. On the check screen, 2 and 3 are the animated snaps to
	/// the right and to the left.
	/// </summary>
	private int Seq, SubSeq;
	/// <summary>
	/// While Seq is -1, this is decreased by one per frame and held at zero.
	/// </summary>
	public int WaitCount;
	
	/// <summary>
	/// Records which screen, party check or leader select, opened the diver list.
	/// </summary>
	private FORMATION_SEQ backSeqForDiverSelect;
	
	/// <summary>
	/// REMOVE and WAITE share -1. PARTY_DIVER_INDEX is not a screen but the base of party slot
	/// params: param = 6 + page*5 + slot. Page 2, slot 3 gives 19, and selectCallback decodes it as
	/// (19-6)/5 = 2 and (19-6)%5 = 3.
	/// </summary>
	public enum FORMATION_SEQ {
		REMOVE	= -1,
		WAITE	= -1,
		CHECK	= 0,
		GODDESS_SELECT	= 1,
		FORMATION_LEADER_SELECT	= 3,
		PARTY_DIVER_INDEX	= 6,
		SORT	= 100,
		DIVER_SELECT	= 101,
		DIVER_PROFILE	= 10000,
		END	= 999999
	}

	// ---

	private int	currentIndex;
	/// <summary>
	/// Index into diversID of the diver picked in the list, or of the one last shown by the profile
	/// scroller.
	/// </summary>
	private int	selectDiver;
	
	private GameObject	faceIcon;
	private GameObject	diverDetailRc;
	/// <summary>
	/// Scroll view of the party pages. It sits at x = -700 * page, and its clip offset moves the
	/// opposite way so the visible window stays on the page.
	/// </summary>
	private GameObject PartyScroll = null;
	/// <summary>
	/// Current page, 0 to 4. Every path that changes it also refreshes the page indicator.
	/// </summary>
	private int PartyIndex = 0;
	/// <summary>
	/// Set true when a touch is released on the check screen. The snap logic in SubSeq 1 to 3 only
	/// runs while this is true.
	/// </summary>
	private bool bAutoFocus = false;
	
	/// <summary>
	/// Inventory indices of the divers currently listed, filled by
	/// MenuDiverInventory.updateDiverInventory. List params and selectDiver index into it.
	/// </summary>
	private List<int> diversID = new List<int>();
	/// <summary>
	/// Face icons created by setDiver. releaseDiverList destroys them and checkDiverLockAll
	/// refreshes them.
	/// </summary>
	private List<GameObject> divers = new List<GameObject>();
	
	/// <summary>
	/// Next position in diversID to consume while the grid is built. It is separate from the grid
	/// index because grid index 0 can be the remove icon.
	/// </summary>
	private int diverListCount = 0;
	
	public List<GameObject> partys = new List<GameObject>();
	/// <summary>
	/// Width of one party page. Page i is laid out at x = 700 * i.
	/// </summary>
	private float partyScrollOffset = 700.0f;
	private int ScrollIndex = 0;
	/// <summary>
	/// Start and end of an eased snap, both measured from the base position -700 * ScrollIndex.
	/// </summary>
	private float ScrollPosX_S;
	private float ScrollPosX_E;
	/// <summary>
	/// -1 snaps back to the same page; 1 moves to the neighbouring page.
	/// </summary>
	private float ScrollDir = 0;
	/// <summary>
	/// Clip offset the panel had before InitFormationCheck shifted it. Later shifts add the page
	/// distance to this value.
	/// </summary>
	private Vector2 partyPanelClipOffset = new Vector2(0f, 0f);
	
	private UIScrollView scrollView = null;
	private UIWidget widget = null;
	/// <summary>
	/// Awake and BackToRoot set this to true; GoToDiverList sets it to false.
	/// </summary>
	private bool m_isTeamSelect = true; // true: ダイバー選択 false: リーダー選択
	private int m_elementIndex = -1;	//リーダー選択先のインデックス
	/// <summary>
	/// 1 or -1 forces a page change in that direction the next time SubSeq 1 runs. callbackTouch,
	/// both snap states and EndStart reset it to 0.
	/// </summary>
	private int ScrollDirForce = 0;
	/// <summary>
	/// Set to move while the MoveScroll coroutine runs. arrowTouch ignores presses in that state.
	/// </summary>
	private ScrollMoveState scrollMoveState;
	
	private enum ScrollMoveState
	{
		none = 0,
		move,
	};
	
	// ---
	
	private void Awake() {
		// Starts on the check screen (Seq 0, SubSeq 0), so the first Updates keep trying
		// InitFormationCheck.
		instance = this;
		Seq = 0;
		WaitCount = 0;
		SubSeq = 0;
		PartyIndex = 0;
		divers.Clear();
		diversID.Clear();
		partys.Clear();
		m_isTeamSelect = true;
	}

	private void OnDestroy() {
		instance = null;
	}
	
	// Use this for initialization
	void Start () {
		// Prefabs used later by callbackCreateDiverList, setDiver and InitFormationDiverProfile.
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
		diverDetailRc = Resources.Load("diver_profile_window") as GameObject;
		// While an EventManager event is active the menu opens on page 0; otherwise it restores
		// the saved page.
		PartyIndex = SingletonMonoBehaviour<EventManager>.Instance.IsActive() ? 0 : SaveData.Data.partyIndex;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;

		// The check screen is a sibling clone. If it is absent, the goddess setup is skipped here
		// and is done again in InitFormationCheck.
		GameObject obj = base.gameObject.transform.Find("../formation_party_check(Clone)")
			? base.gameObject.transform.Find("../formation_party_check(Clone)").gameObject
				: null ;
		if(obj) {
			Transform goddess = obj.transform.Find("btn_goddess");
			Transform goddessImg = goddess.Find("goddess_img");
			Transform goddessButton = goddess.Find("button_img");

			// The goddess is hidden when none is set (0) or the tutorial has not ended. Otherwise
			// the texture name is built from two digits: setGoddess 3 gives "chF_8003_mcb".
			if(SaveData.Data.setGoddess == 0 || !SaveData.Data.bTutorialEnd) {
				goddessImg.gameObject.SetActive(false);
				goddessButton.gameObject.SetActive(false);
			}else{
				MenuUtil.TextureASync(goddess.gameObject,"goddess_img", "chF_80" + SaveData.Data.setGoddess.ToString("D2") + "_mcb", "megami", ".png");

				UISprite goddessSprite = goddessButton.GetComponent<UISprite>();
				// The button sprite suffix comes from DiverSelect.PATHS, indexed by the element of
				// the goddess currently set.
				goddessSprite.spriteName = "megami_button_" + DiverSelect.PATHS[(int)GameFieldObject.GetNowSetGoddessElement()];
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Dragging the party pages is turned off while an event is active and turned back on each
		// frame otherwise.
		if (PartyScroll != null) {
			if (SingletonMonoBehaviour<EventManager>.Instance.IsActive() == true) {
				PartyScroll.GetComponent<UIScrollView>().enabled = false;
			} else {
				PartyScroll.GetComponent<UIScrollView>().enabled = true;
			}
		}
		// Seq values without a case here (1, 3, 999999) do nothing per frame in this component.
		switch(Seq) {
			case -1:
				if ((WaitCount -= 1) < 0) WaitCount = 0;
				break;

				// フォーメーション確認画面
			case 0:
				UpdateFormationCheck();
				break;
			case 101:
				UpdateFormationDiverSelect();
				break;
			case 100:
				UpdateFormationSort();
				break;
			case 10000:
				UpdateFormationDiverProfile();
				break;
		}
	}
	
	/// <summary>
	/// Example: num 7 gives column 2 and row 1, so (2*120-256, -150-80, 0) = (-16, -230, 0).
	/// </summary>
	private Vector3 listPos(int num) {
		int dx = num % grid_x;
		int dy = num / grid_x;
		Vector3 ret = new Vector3(dx * grid_dx + grid_sx, dy * grid_dy + grid_sy, 0.0f);
		return ret;
	}
	
	/// <summary>
	/// The param is not used. On the check screen, a press stops the snap and a release restarts it
	/// from SubSeq 1, which decides the target. In every case all five pages are shown while
	/// dragging, and any forced direction is cleared.
	/// </summary>
	private void callbackTouch(bool touch, Vector3 dir, int param) {
		if(Seq == 0) {
			if(touch == true) {
				bAutoFocus = false;
			}
			else {
				bAutoFocus = true;
				SubSeq = 1;
			}
		}
		showIndex(-1);
		ScrollDirForce = 0;
	}
	
	/// <summary>
	/// The page indicator follows PartyIndex while the label shows index+1. Every caller here
	/// passes PartyIndex, so the two agree.
	/// </summary>
	void setPageToScrollPosition(int index) {
		GameObject obj = base.gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		page_switch();
		MenuUtil.LabelText(obj, "main_frame/pages/party_num/party_num_value", (index + 1).ToString(), false);
	}

	/// <summary>
	/// Only the indicator whose position matches PartyIndex stays active.
	/// </summary>
	void page_switch() {
		for(int i = 0; i < scrollBarList.Count; i++) {
			scrollBarList[i].gameObject.SetActive(i == PartyIndex);
		}
	}
	
	/// <summary>
	/// Only calls SetActive when the state actually changes.
	/// </summary>
	void showIndex(int index, bool show) {
		if (show) {
			if (partys[index].activeSelf == false) {
				partys[index].SetActive(true);
			}
		}else {
			if (partys[index].activeSelf == true) {
				partys[index].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// -1 shows all five pages; any other index shows only that page. The fixed count of five
	/// requires partys to hold at least five entries.
	/// </summary>
	void showIndex(int index) {
		for(int i = 0; i < 5; i++) {
			if(index < 0) {
				showIndex(i, true);
			}else {
				showIndex(i, i == index);
			}
		}
	}

	private void UpdateFormationCheck() {
		
		switch(SubSeq) {
		case 0:
			InitFormationCheck();
			break;
		case 1:
			// フリック受付
			if(bAutoFocus == true) {
				Vector3 pos = PartyScroll.transform.localPosition;
				int targetIndex = PartyIndex;
				float scrollOffset = Mathf.Abs(pos.x) / partyScrollOffset;
				scrollOffset -= targetIndex;
				float ScrollPosX_S_Diff = pos.x + PartyIndex * partyScrollOffset;
				
				// When settled within 0.001 of the page with no forced direction, every page but
				// the current one is hidden.
				if (Mathf.Abs(scrollOffset) < 0.001f && ScrollDirForce == 0) {
					showIndex(PartyIndex);
				}
				if (ScrollDirForce != 0) {
					showIndex(-1);
				}

				// A negative difference means the content was dragged toward the next page. On
				// page 4 nothing is started because it is the last page.
				if (pos.x + PartyIndex * partyScrollOffset < 0 || ScrollDirForce == 1) {				// 右側へスクロールしたい
					if (PartyIndex == 4) {
						break;
					}
					// Under a tenth of a page, the view eases back to the same page. Example: x =
					// -735 on page 1 gives 0.05, so it snaps back; x = -840 gives 0.2, so
					// PartyIndex becomes 2 and is saved.
					if (scrollOffset < 0.1 && ScrollDirForce == 0) {
						ScrollIndex = PartyIndex;
						ScrollPosX_S = ScrollPosX_S_Diff;
						ScrollPosX_E = 0;
						ScrollDir = -1;
						SubSeq = 2;
					}else {
						ScrollIndex = PartyIndex;
						ScrollPosX_S = ScrollPosX_S_Diff;
						ScrollPosX_E = -partyScrollOffset;
						ScrollDir = 1;
						SubSeq = 2;
						PartyIndex++;
						setPageToScrollPosition(PartyIndex);
						SaveData.Data.partyIndex = PartyIndex;
					}
				} else if (pos.x + PartyIndex * partyScrollOffset > 0 || ScrollDirForce == -1) {		// 左側へスクロールしたい
					if (PartyIndex == 0) {
						break;
					}
					if (scrollOffset > -0.1 && ScrollDirForce == 0) {
						ScrollIndex = PartyIndex;
						ScrollPosX_S = ScrollPosX_S_Diff;
						ScrollPosX_E = 0;
						ScrollDir = -1;
						SubSeq = 3;
					}else {
						ScrollIndex = PartyIndex;
						ScrollPosX_S = ScrollPosX_S_Diff;
						ScrollPosX_E = partyScrollOffset;
						ScrollDir = 1;
						SubSeq = 3;
						PartyIndex--;
						setPageToScrollPosition(PartyIndex);
						SaveData.Data.partyIndex = PartyIndex;
					}
				}
			}
			break;
		// Each frame moves an eighth of the remaining distance from ScrollPosX_S to ScrollPosX_E,
		// which eases out. Example: S = -140 and E = -700 give a first step of -70, then -61.25,
		// and so on. Within one unit of the target it lands exactly and returns to SubSeq 1.
		case 2:			// Partyを右スクロール
			ScrollDirForce = 0;
			if(bAutoFocus == true) {
				Vector3 pos = new Vector3(-partyScrollOffset * ScrollIndex, 0, 0);
				if(ScrollDir < 0) {
					float newSpeed = (ScrollPosX_E - ScrollPosX_S) / 8;
					pos.x += ScrollPosX_S + newSpeed;
					if(pos.x >= -partyScrollOffset * ScrollIndex - 1) {
						pos.x = -partyScrollOffset * ScrollIndex;
						SubSeq = 1;
					}
					ScrollPosX_S += newSpeed;
				}else {
					float newSpeed = (ScrollPosX_E - ScrollPosX_S) / 8;
					pos.x += ScrollPosX_S + newSpeed;
					if(pos.x <= -partyScrollOffset * (ScrollIndex + 1) + 1) {
						pos.x = -partyScrollOffset * (ScrollIndex + 1);
						SubSeq = 1;
					}
					ScrollPosX_S += newSpeed;
				}
				PartyScroll.transform.localPosition = pos;
				UIPanel panel = PartyScroll.GetComponent<UIPanel>();
				// The clip offset moves opposite to the position so the panel keeps showing the
				// same content region.
				panel.clipOffset = new Vector2(partyPanelClipOffset.x + -pos.x, 0);
			}
			break;
		// Mirror of the right snap: it approaches the current page from the positive side, or
		// heads to page ScrollIndex-1.
		case 3:			// Partyを左スクロール
			ScrollDirForce = 0;
			if(bAutoFocus == true) {
				Vector3 pos = new Vector3(-partyScrollOffset * ScrollIndex, 0, 0);
				if(ScrollDir < 0) {
					float newSpeed = (ScrollPosX_E - ScrollPosX_S) / 8;
					pos.x += ScrollPosX_S + newSpeed;
					if(pos.x <= -partyScrollOffset * ScrollIndex + 1) {
						pos.x = -partyScrollOffset * ScrollIndex;
						SubSeq = 1;
					}
					ScrollPosX_S += newSpeed;
				}else {
					float newSpeed = (ScrollPosX_E - ScrollPosX_S) / 8;
					pos.x += ScrollPosX_S + newSpeed;
					if(pos.x >= -partyScrollOffset * (ScrollIndex - 1) - 1) {
						pos.x = -partyScrollOffset * (ScrollIndex - 1);
						SubSeq = 1;
					}
					ScrollPosX_S += newSpeed;
				}
				PartyScroll.transform.localPosition = pos;
				UIPanel panel = PartyScroll.GetComponent<UIPanel>();
				panel.clipOffset = new Vector2(partyPanelClipOffset.x + -pos.x, 0);
			}
			break;
		}
			
	}
	
	/// <summary>
	/// Returns while menu task 9 is not yet active. SubSeq stays 0, so the next frame retries.
	/// </summary>
	private void InitFormationCheck() {
		if (isScreen("formation_check") == false)
			return ;
        GameObject party_check = base.gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		PartyScroll =party_check.transform.Find("page_scrollview_offset/page_scrollview").gameObject;
		{
			// Param 0 makes selectCallback return to party select.
			ButtonObject tmpButton = party_check.transform.Find("btn_back").GetComponent<ButtonObject>();
			if(tmpButton != null) {
				tmpButton.callBackParam = 0;
				tmpButton.callBack = selectCallback;
				tmpButton.enableBack();
			}
		}
		{
			// This button gets its own delegate, which ignores the param of 3.
			ButtonObject tmpButton = party_check.transform.Find("btn_leader_diver").GetComponent<ButtonObject>();
			if(tmpButton != null) {
				tmpButton.callBackParam = 3;
				tmpButton.callBack = delegate (int idx, int param) {
					// フォーメーション確認
					ChangeScreen("leader_select");
					Menu.MenuSubRoot.prevTab = 8;//リーダー選択後にフォメ確認を表示するため
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				};
			}
		}


		Transform goddess = party_check.transform.Find("btn_goddess");
		Transform goddessImg = goddess.Find("goddess_img");
		Transform goddessButton = goddess.Find("button_img");

		// The goddess button is wired only when the goddess is shown. Its param 1 makes
		// selectCallback open menu 23.
		if(SaveData.Data.setGoddess == 0 || !SaveData.Data.bTutorialEnd) {
			goddessImg.gameObject.SetActive(false);
			goddessButton.gameObject.SetActive(false);
		}else{
			ButtonObject tmpButton = goddess.GetComponent<ButtonObject>();
			if(tmpButton != null) {
				tmpButton.callBackParam = 1;
				tmpButton.callBack = selectCallback;
			}

			MenuUtil.TextureASync(goddess.gameObject,"goddess_img", "chF_80" + SaveData.Data.setGoddess.ToString("D2") + "_mcb", "megami", ".png");

			UISprite goddessSprite = goddessButton.GetComponent<UISprite>();
			goddessSprite.spriteName = "megami_button_" + DiverSelect.PATHS[(int)GameFieldObject.GetNowSetGoddessElement()];
		}

		// Builds the five pages 700 apart. startIndex 6 + i*5 gives page i the slot params 6+5i to
		// 9+5i.
		GameObject scrollList = PartyScroll.transform.FindChild("ListPanel").gameObject;
		partys.Clear();
		for(int i = 0; i < 5; i++) {
			createParty(scrollList, new Vector3(0 + partyScrollOffset * i, 0, 0), i, (int)FORMATION_SEQ.PARTY_DIVER_INDEX + i * 5);
		}

		scrollBarList.Clear();
		GameObject ScrollBarPanel = party_check.transform.FindChild("main_frame/pages/ScrollBarPanel").gameObject;
		for(int i = 0; i < partys.Count; i++) {
			// Names page_01, page_02 and so on; this single-digit pattern only covers up to nine
			// pages.
			string target_name = "page_0" + (i + 1);
			GameObject scrollbar = ScrollBarPanel.transform.FindChild(target_name).gameObject;
			scrollBarList.Add(scrollbar);
		}

		UIWrapContent wrapContent = scrollList.GetComponent<UIWrapContent>();
		wrapContent.SortBasedOnScrollMovement();

		// NGUI centre-on-child reports to onScrollFinished when a drag settles and to PageCheck
		// whenever a page becomes centred.
		UICenterOnChild centerOnChild = scrollList.GetComponent<UICenterOnChild>();
		centerOnChild.onFinished = onScrollFinished;
		centerOnChild.onCenter += PageCheck;

		// Moves the view to the saved page. The original clip offset is captured before the shift
		// so it can serve as the base. Page 2 puts x at -1400 and the clip offset at the base +
		// 1400.
		int tmpIndex	= PartyIndex;
		Vector3 tmpPos	= PartyScroll.transform.localPosition;
		
		tmpPos.x		= -partyScrollOffset * tmpIndex;
		PartyScroll.transform.localPosition = tmpPos;
		
		UIPanel panel = PartyScroll.GetComponent<UIPanel>();
		partyPanelClipOffset = panel.clipOffset;
		panel.clipOffset = new Vector2(partyPanelClipOffset.x + -tmpPos.x, 0);
		
		setPageToScrollPosition(PartyIndex);
		showIndex(PartyIndex);
		
		// Advanced before the arrows are wired, because arrowTouch only acts when SubSeq is 1.
		SubSeq++;
        {//ページ送りボタンの生成
            GameObject formation_party_check = base.gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
            // Arrow params -1 and 1 tell arrowTouch the direction.
            ButtonObject tmpButton = formation_party_check.transform.Find("main_frame/pages/page_arrow/arrow_left").GetComponent<ButtonObject>();
            if (tmpButton != null)
            {
                tmpButton.callBackParam = -1;
                tmpButton.callBack = this.arrowTouch;
            }           
            tmpButton = formation_party_check.transform.Find("main_frame/pages/page_arrow/arrow_right").GetComponent<ButtonObject>();//右側
            if (tmpButton != null)
            {
                tmpButton.callBackParam = 1;
                tmpButton.callBack = this.arrowTouch;
            }
        }
	}

    private void arrowTouch(int idx, int param)
    {
        // Ignored during menu transitions, popups, other screens, before init, and while a move is
        // already running.
        if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
            return;

        //フォメ確認画面以外なら何もしない
        if (this.Seq != (int)FORMATION_SEQ.CHECK)
        {
            return ;
        }
        //フォメ確認の初期化前なら何もしない
        if (this.SubSeq != 1)
        {
            return;
        }

        //移動中なら何もしない
        if (this.scrollMoveState == ScrollMoveState.move)
        {
            return;
        }

        // Only param 1 means right; any other value moves left.
        bool right_move = param == 1 ? true : false;
        StartCoroutine(this.MoveScroll(right_move));
    }

    /// <summary>
    /// Slides the pages 50 units per frame toward the neighbouring page, moving position and clip
    /// offset in opposite directions. It stops early, with PartyIndex unchanged, if the user drags
    /// or a spring panel is animating. Arriving wraps the index (past page 4 goes to page 0, before
    /// page 0 goes to page 4), saves it and lets ScrollPanelPosReset place everything exactly.
    /// </summary>
    private IEnumerator MoveScroll(bool right)
    {
        this.scrollMoveState = ScrollMoveState.move;

        UIPanel partyScrollPanel = this.PartyScroll.GetComponent<UIPanel>();
        UIScrollView partyScrollView = this.PartyScroll.GetComponent<UIScrollView>();
        SpringPanel spingPanel = this.PartyScroll.GetComponent<SpringPanel>();

        Vector3 targetPos		= partyScrollPanel.transform.localPosition;
        Vector3 curPos			= Vector3.zero;
        Vector2 offset			= Vector2.zero;
        int tempPartyIndex		= this.PartyIndex;
        float addValue			= 50;

        if (right)
        {
            tempPartyIndex++;
            addValue *= -1;
            targetPos.x -= this.partyScrollOffset;
        }
        else
        {
            tempPartyIndex--;
            targetPos.x += this.partyScrollOffset;
        }

        while (true)
        {
            // The spring panel component may be absent, so it is only checked when present.
            if (partyScrollView.isDragging == true || spingPanel != null && spingPanel.enabled == true)
            {
                break;
            }

            curPos = partyScrollPanel.transform.localPosition;
            offset = partyScrollPanel.clipOffset;

            curPos.x	+= addValue;
            offset.x	-= addValue;
            partyScrollPanel.transform.localPosition = curPos;
            partyScrollPanel.clipOffset = offset;

            // The loop ends on the first frame the position passes the target, so it can overshoot
            // by up to 50 units before the reset.
            if ( (right && curPos.x < targetPos.x) || (!right && curPos.x > targetPos.x) )
            {
                //指定したスクロール位置に到達

                //循環補正
                if (tempPartyIndex < 0)
                {
                    tempPartyIndex = this.partys.Count - 1;
                }
                else if (tempPartyIndex >= this.partys.Count)
                {
                    tempPartyIndex = 0;
                }

                this.PartyIndex = tempPartyIndex;
                SaveData.Data.partyIndex = this.PartyIndex;
                this.ScrollPanelPosReset();

                break;
            }

            yield return null;
        }

        // Cleared on both the arrival exit and the abort exit, so arrows work again.
        this.scrollMoveState = ScrollMoveState.none;
    }

    /// <summary>
    /// Puts the view exactly on PartyIndex (x = -700 * PartyIndex, clip offset x = 700 *
    /// PartyIndex, keeping y). It also lays every page back at 700 * i, undoing any reordering done
    /// while scrolling.
    /// </summary>
    private void ScrollPanelPosReset()
    {
        UIPanel panel = this.PartyScroll.GetComponent<UIPanel>();
        Vector3 pos = panel.transform.localPosition;
        Vector2 clipOffset = panel.clipOffset;

        pos = new Vector3(this.PartyIndex * -this.partyScrollOffset, 0, 0);
        clipOffset = new Vector2(-pos.x, clipOffset.y);

        panel.transform.localPosition = pos;
        panel.clipOffset = clipOffset;

        for (int i = 0; i < this.partys.Count; i++)
        {
            Vector3 partyPos = this.partys[i].transform.localPosition;
            partyPos.x = i * this.partyScrollOffset;
            this.partys[i].transform.localPosition = partyPos;
        }

        this.setPageToScrollPosition(this.PartyIndex);
    }

	/// <summary>
	/// Maps the centred object back to its page. An object not in partys leaves PartyIndex
	/// unchanged. Unlike onScrollFinished, nothing is saved here.
	/// </summary>
	private void PageCheck(GameObject go) {
		int findIndex = -1;

		UIScrollView sv = PartyScroll.GetComponent<UIScrollView>();
		for(int i = 0; i < partys.Count; i++) {
			if(partys[i] == go) {
				findIndex = i;
				break;
			}
		}
		if(findIndex != -1) {
			PartyIndex = findIndex;
			setPageToScrollPosition(PartyIndex);
		}
	}

	/// <summary>
	/// Falls back to page 0 when nothing is centred or the centred object is not a page. It then
	/// saves, resets positions and hides the other pages.
	/// </summary>
	private void onScrollFinished () {
		if(PartyScroll == null) {
			return ;
		}
		int findIndex = 0;
		UIScrollView sv = PartyScroll.GetComponent<UIScrollView>();

		if(sv.centerOnChild != null && sv.centerOnChild.centeredObject != null) {
			for(int i = 0; i < partys.Count; i++) {
				if(sv.centerOnChild.centeredObject == partys[i]) {
					findIndex = i;
					break;
				}
			}
		}
		PartyIndex = findIndex;
		SaveData.Data.partyIndex = PartyIndex;
        this.ScrollPanelPosReset();

		showIndex(PartyIndex);
	}

	#region createParty
	private List<GameObject> scrollBarList = new List<GameObject>();

	/// <summary>
	/// Adds one page under the list panel and fills slots diver_01 to diver_04. Each slot button
	/// gets param startIndex+i, so page 1 uses 11 to 14, for both press and tap.
	/// </summary>
	private void createParty(GameObject parent, Vector3 pos, int index, int startIndex) {
		GameObject obj = Resources.Load("formation_party_list") as GameObject;
		GameObject elem = NGUITools.AddChild(parent, obj);

		if(elem != null) {
			elem.transform.localPosition = pos;
			for(int i = 0; i < 4; i++) {
				GameObject diver = elem.transform.Find("divers/diver_" + string.Format("{0:D2}",(i + 1))).gameObject;
				GameObject go = SetDiverInfo(diver, i, SaveData.GetPartySetsIndex(index, i));
				ButtonObject bo = go.GetComponent<ButtonObject>();
				if(bo != null) {
					bo.callBackParam = startIndex + i;
					bo.callBack = selectCallback;
					bo.callBackTap = selectCallbackTap;
				}
			}

			// Touch-info components on the page receive the page index as their param.
			TouchInfoObject[] tio_list = elem.GetComponentsInChildren<TouchInfoObject>();
			foreach(TouchInfoObject tio in tio_list) {
				tio.callBackParam = index;
			}

			// Only filled slots (index above 0) count. HP and heal come from the saved diver, cost
			// from master data looked up by DiverID.
			int hpTotal = 0;
			int healTotal = 0;
			int costTotal = 0;
			for(int i = 0; i < 4; i++) {
				int setIndex = SaveData.GetPartySetsIndex(index, i);

				if(setIndex > 0) {
					SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(setIndex);
					DiversData.DiverData td = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[d.DiverID];
					
					costTotal += td.cost;
					healTotal += d.heal;
					hpTotal += d.hp;
				}
			}

			MenuUtil.LabelText(elem, "diver_total/01.t_hp/t_hp_value", hpTotal.ToString(), false);
			MenuUtil.LabelText(elem, "diver_total/02.t_recover/t_recover_value", healTotal.ToString(), false);

			// Shows the cost total against the player's partyCost limit.
			MenuValueDisp.Init(elem, "diver_total/03.t_cost", "t_cost_value", "t_cost_value_max", costTotal, SaveData.Data.partyCost, null);

			// Leader skill text comes from slot 0. A leader without an auto skill gets a blank
			// name and a "no skill" message. With slot 0 empty, the labels keep the prefab's text.
			if(SaveData.GetPartySetsIndex(index, 0) > 0) {
				SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(index, 0));
				DiversData.DiverData td = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[d.DiverID];

				if(td.skill_id_auto > 0) {
					SkillsData.LeaderSkillData skill = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[td.skill_id_auto];

					MenuUtil.LabelText(elem, "skill_info/skill_base_learder/skill_info", skill.info_text, false);
					MenuUtil.LabelText(elem, "skill_info/skill_base_learder/skill_name", skill.name, false);
				}else {
					MenuUtil.LabelText(elem, "skill_info/skill_base_learder/skill_name", string.Empty, false);
					MenuUtil.LabelText(elem, "skill_info/skill_base_learder/skill_info", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill"), false);
				}
			}
			// Only pages that were created are added, so their order in partys is their index.
			partys.Add(elem);
		}
	}

	/// <summary>
	/// Returns the slot object so the caller can wire its ButtonObject. Slot 0 gets setLeader and
	/// the others get setInvisible. An empty slot (id 0) also gets showStates. The master frame
	/// goes on the leader slot only, and only when MasterCnt is above 0.
	/// </summary>
	private GameObject SetDiverInfo(GameObject diver, int index, int id) {
		GameObject obj = NGUITools.AddChild(diver, Resources.Load(prefab_diver) as GameObject);
		SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(id);
		
		MenuDiverInfo di = obj.GetComponent<MenuDiverInfo>();
		di.initWithDiverInfo(d, 0, true);
		
		obj.SendMessage(index == 0 ? "setLeader" : "setInvisible");
		if(id == 0) {
			obj.SendMessage("showStates", true);
		}
		
		if(index == 0 && 0 < SaveData.Data.MasterCnt) {
			obj.SendMessage("setFrameMaster", SaveData.Data.MasterCnt);
		}
		
		return obj;
	}
	
	#endregion

	/// <summary>
	/// Only SubSeq 0 does work; after init, input arrives through the callbacks.
	/// </summary>
	private void UpdateFormationDiverSelect() {
		switch(SubSeq) {
			case 0:
				InitFormationDiverSelect();
				break;
			case 1:
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Waits for menu task 11. The widget and scrollView kept here are used later by setDiver and
	/// sortCallBack.
	/// </summary>
	private void InitFormationDiverSelect() {
		if (isScreen("diver_select") == false)
			return ;

		GameObject diver_select = base.gameObject.transform.Find("../diver_select(Clone)").gameObject;
		MenuDiverSelect MenuDiverSelect = diver_select.GetComponent<MenuDiverSelect>();
		GameObject ScrollViewObject = MenuDiverSelect.getScrollViewObject();
		GameObject ScrollGridObject = MenuDiverSelect.getScrollGridObject();
		widget = MenuDiverSelect.getWidget();
		scrollView = MenuDiverSelect.getScrollView();

		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
		// The rarity filter is restored only in leader mode. The inventory call then refills
		// diversID in list order.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
		if(!m_isTeamSelect) SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverRarityFilter();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
		
		ScrollViewController svc = ScrollViewObject.GetComponent<ScrollViewController>();
		svc.firstSetNum = 20;
		
		// Resets the counter and destroys old icons before the list is rebuilt.
		diverListCount = 0;
		releaseDiverList();

		// Party mode. An extra grid entry, the remove icon, is added only when a non-leader slot
		// that already holds a diver is being edited, so the leader slot cannot be emptied from
		// here.
		if (m_isTeamSelect) {
			MenuDiverSelect.setPageTitle(MenuDiverType.Team);
			MenuDiverSelect.setCostValues(PartyIndex);
			MenuDiverSelect.setSortButton(selectCallback, param: 102);
			
			if (currentIndex != 0 && SaveData.GetPartySetsIndex(PartyIndex, currentIndex) > 0)
			{
				svc.CreateListStart(ScrollGridObject, diversID.Count + 1, callbackCreateDiverList, listPos);
			}
			else
			{
				svc.CreateListStart(ScrollGridObject, diversID.Count, callbackCreateDiverList, listPos);
			}
		} else {
			//SortFilterをリーダーにあるパラメータに固定
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = ((int)FILTER_ELEMENT.RED).ToString();
			
			MenuDiverSelect.setPageTitle(MenuDiverType.Leader);
			MenuDiverSelect.hideSortButton();
			
			if (0 < diversID.Count)
			{
				svc.CreateListStart(ScrollGridObject, diversID.Count + 1, callbackCreateDiverList, listPos);
			}
		}
		MenuDiverSelect.setSortTitle();
		MenuDiverSelect.setBackButton(selectCallback, param: 101);
		
		MenuDiverSelect.setProfileScroll(diversID);

		// The "none" message shows exactly when diversID is empty.
		MenuDiverSelect.showSortNoneMessage(0 < diversID.Count ? false : true);
		SubSeq++;
	}
	
	/// <summary>
	/// Called once per grid index. When the remove icon applies, index 0 becomes that icon with
	/// param -1. Every other call consumes the next diversID entry, so with the icon, grid 4 shows
	/// diversID[3] with param 106.
	/// </summary>
	private GameObject callbackCreateDiverList(GameObject parent, int index) {
		GameObject elem = null;
		
		if (m_isTeamSelect && (currentIndex == 0 || SaveData.GetPartySetsIndex(PartyIndex, currentIndex) == 0))
		{
		} else if (index == 0) {
			elem = NGUITools.AddChild(parent, faceIcon);
			MenuFaceIcon MenuFaceIcon = elem.GetComponent<MenuFaceIcon>();
			ButtonObject ButtonObject = elem.GetComponent<ButtonObject>();
			if(ButtonObject != null) {
				ButtonObject.callBackParam = -1;
				ButtonObject.callBack = selectCallback;
				ButtonObject.callBackTap = selectCallbackTap;
			}
			
			MenuFaceIcon.Position(listPos(0));
			MenuFaceIcon.SetFaceIconUserID(0);
			MenuFaceIcon.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
			// The remove icon has no diver, so flags 4 and 3 are turned off.
			MenuFaceIcon.SetActive(4, false);
			MenuFaceIcon.SetActive(3, false);
			MenuFaceIcon.ResetDisp();
			
			return elem;
		}
		if(0 < diversID.Count) {
			// Returns null when the list is empty.
			elem = setDiver(parent, listPos(index), diversID[diverListCount], diverListCount, 103, PartyIndex);
			diverListCount++;
			return elem;
		}
		
		return null;
	}
	
	/// <summary>
	/// Destroys every icon made by setDiver and empties the list.
	/// </summary>
	private void releaseDiverList() {                  
		for(int i = 0; i < divers.Count; i++) {
			Destroy(divers[i]);
		}
		
		divers.Clear();
	}
	
	private bool checkNew(int id) {
		return SaveData.CheckNewDiverIndex(id);
	}
	
	/// <summary>
	/// Returns null when the diver's DiverID is missing from master data. The caller still advances
	/// diverListCount, so that diver is left out of the grid.
	/// </summary>
	private GameObject setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex, int partyIndex) {
		SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(diverIndex);
		if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(d.DiverID) == false)
			return null;
		
		GameObject elem = NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon MenuFaceIcon = elem.GetComponent<MenuFaceIcon>();
		ButtonObject ButtonObject = elem.GetComponent<ButtonObject>();
		if(ButtonObject != null) {
			// Param 103 + list index; selectCallback reads it back as diversID[param - 103].
			ButtonObject.callBackParam = offsetIndex + index;
			ButtonObject.callBack = selectCallback;
			ButtonObject.callBackTap = selectCallbackTap;
		}
		
		MenuFaceIcon.Position(pos);
		MenuFaceIcon.SetFaceIconUserID(diverIndex);
		MenuFaceIcon.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		// Flag 4 marks divers already in this party, in party mode only. Flag 3 follows the
		// new-diver check.
		MenuFaceIcon.SetActive(4, m_isTeamSelect ? MenuUtil.CheckParty(partyIndex, diverIndex) : false);
		MenuFaceIcon.SetActive(3, checkNew(diverIndex));
		MenuFaceIcon.ResetDisp();
		
		// チーム編成済み
		bool findPartyFlag = false;
		
		// カテゴリ対象ダイバー
		bool isCategoryDiver = MenuUtil.IsCategoryDiverIndex(diverIndex);
		// Divers outside the category always get flag 5.
		if (!isCategoryDiver)
		{
			findPartyFlag = true;
		}

		// In party mode, flag 5 is also set for members of this party and for divers
		// CheckPartyJoin refuses. Flag 7 is added only for refused category divers that are not
		// members.
		if (m_isTeamSelect) {
			if (MenuUtil.CheckParty(partyIndex, diverIndex)) findPartyFlag = true;
			if (MenuUtil.CheckPartyJoin(partyIndex, currentIndex, diverIndex) == false) {
				if (MenuUtil.CheckParty(partyIndex, diverIndex) == false && isCategoryDiver)
					MenuFaceIcon.SetActive(7, true);
				findPartyFlag = true;
			}
		}
		
		if (findPartyFlag)
		{
		MenuFaceIcon.SetActive(5, true);
		}else
		{
			MenuFaceIcon.SetActive(5, false);
		}
		
		// Flag 19 follows the lock state; checkDiverLockAll refreshes it later through
		// DiverFindIndex.
		MenuFaceIcon.SetActive(19,	d.bLock);

        MenuFaceIcon.DiverFindIndex	= diverIndex;

		divers.Add(elem);
		
		// The scroll content grows with each icon to |pos.y| + 10 + 75. Row 2 (pos.y = -380) gives
		// a height of 465 at a width of 600.
		int widgetOffsetY	= Mathf.Abs((int)pos.y);
		int widgetMargin	= 10 + Mathf.Abs((int)grid_dy) / 2;
		widget.SetDimensions(600, widgetOffsetY + widgetMargin);
		scrollView.UpdateScrollbars(true);

		return elem;
	}
	
	/// <summary>
	/// Only SubSeq 0 does work, so the profile is opened once per entry.
	/// </summary>
	private void UpdateFormationDiverProfile() {
		switch(SubSeq) {
			case 0:
				InitFormationDiverProfile();
				break;
			case 1:
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Builds the profile window for diversID[selectDiver] from saved data and master data. Its
	/// buttons and the side scroller report to selectCallbackProfile with param 10000. The scroller
	/// gets the whole list plus the current party and slot.
	/// </summary>
	private void InitFormationDiverProfile() {
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");

		GameObject detail = NGUITools.AddChild(obj, diverDetailRc) ;
		MenuUtil.SetLayer(detail, diverDetailRc);
		DiverProfileWindow dpw = detail.GetComponent<DiverProfileWindow>();
		SaveData.DiverInfo d = SaveData.GetDiverInfoIndex(diversID[selectDiver]);
		DiversData.DiverData td = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[d.DiverID];

		DiverProfile dp = dpw.makeDiverProfileWithDiverInfoData(d, td);
		dpw.callBack = selectCallbackProfile;
		dpw.callBackParam = 10000;
		dpw.initWithDiverProfile(dp);
		dpw.setTwoButtons();
		
		if(obj != null) {
			DiverProfileScroller scroll = obj.GetComponent<DiverProfileScroller>();
			scroll.CreateList(diversID, null);
			scroll.SetChildObject(diverDetailRc, detail);
			scroll.SetCallback(selectCallbackProfile, 10000);
			scroll.SetDiverInfoSelect(diversID[selectDiver], PartyIndex, currentIndex);
		}

		// Advancing prevents the profile from being opened again on later frames.
		SubSeq++;
	}

	/// <summary>
	/// The user may have paged through the scroller, so selectDiver is re-read from it before the
	/// scroller is destroyed. Param 10000 becomes selectCallback idx 1 (back to list); any other
	/// param becomes idx 2 (confirm).
	/// </summary>
	private void selectCallbackProfile(int idx, int param) {
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
		if(obj != null) {
			DiverProfileScroller scroll = obj.GetComponent<DiverProfileScroller>();
			selectDiver = scroll.GetCurrentListIndex();
			scroll.DestroyObject();
		}

		if(param == 10000) {
			selectCallback(1, 10000);
		}else {
			selectCallback(2, 10000);
		}
	}

	/// <summary>
	/// isScreen("sort") always returns true. The popup receives diversID and reports back through
	/// sortCallBack.
	/// </summary>
	private void InitFormationSort() {
		if (isScreen("sort") == false)
			return ;

		GameObject popup_diver_sort = base.gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort MenuDiverSort = popup_diver_sort.GetComponent<MenuDiverSort>();
		if(MenuDiverSort != null) {
			MenuDiverSort.callBackSortBack = sortCallBack;
			MenuDiverSort.callBackList = diversID;
		}
	}

	private void UpdateFormationSort() {
	}

	/// <summary>
	/// A non-null list means a sort was applied. The grid is then rebuilt from diversID with the
	/// same remove-icon rule as party mode, and the view is scrolled back to the top.
	/// </summary>
	private void sortCallBack(int idx, int param, List<int> lists) {
		if(lists != null) {
			GameObject diver_select = base.gameObject.transform.Find("../diver_select(Clone)").gameObject;
			MenuDiverSelect MenuDiverSelect = diver_select.GetComponent<MenuDiverSelect>();
			GameObject ScrollViewObject = MenuDiverSelect.getScrollViewObject();
			GameObject ScrollGridObject = MenuDiverSelect.getScrollGridObject();
			ScrollViewController svc = ScrollViewObject.GetComponent<ScrollViewController>();
			releaseDiverList();
			
			diverListCount = 0;

			int diverNum = diversID.Count;
			int setNum;
			if(currentIndex != 0 && SaveData.GetPartySetsIndex(PartyIndex, currentIndex) > 0) {
				setNum = 1;
			}else {
				setNum = 0;
			}

			int createNum = diverNum + setNum;
			svc.CreateListStart(ScrollGridObject, createNum, callbackCreateDiverList, listPos);
			MenuDiverSelect.setProfileScroll(diversID);
			MenuDiverSelect.setSortTitle();

			MenuDiverSelect.showSortNoneMessage(0 < diversID.Count ? false : true);
			scrollView.ResetPosition();
		}
		
		// Returns to the list with SubSeq 1, so InitFormationDiverSelect does not run again and
		// refetch the inventory.
		Menu.MenuSubRoot.ClosePopup();
		Seq = (int)FORMATION_SEQ.DIVER_SELECT;
		SubSeq = 1;
	}
	
	
	/// <summary>
	/// Central button handler. Param ranges choose the screen, and each range only acts when Seq
	/// matches. Nothing happens during transitions, popups, or when Seq is -1.
	/// </summary>
	private void selectCallback(int idx, int param) {
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive()) return ;
		if (Seq == (int)FORMATION_SEQ.REMOVE) return ;

		// EventManager is told about the touch before it is handled.
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		// Remove icon. Party mode empties the slot (0) and returns to the check screen. Leader
		// mode clears the element's leader with -1.
		if(param == -1) {
			if (m_isTeamSelect) {
				SaveData.SetPartySetsIndex(PartyIndex, currentIndex, 0);
				SaveData.Data.partyIndex = PartyIndex;
				ChangeScreen("formation_check");
			}else {
				SaveData.UpdateElementLeader(m_elementIndex,-1);
				ChangeScreen("leader_select");
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}else if(0 <= param && param < 100) {
			// フォーメーション確認
			if(Seq !=  (int)FORMATION_SEQ.CHECK) return ;
			
			if(param == 0) {
				ChangeScreen("back_to_party_select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			} else if(param == 1) {
				Menu.MenuSubRoot.ChangeMenu(23, false, 20);
				Menu.Instance.m_SceneTransition = Menu.SceneTransition.TeamFormation;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			} else if(param >= 2) {
				// Decodes the page and slot from the party slot param. Param 19 gives page 2, slot
				// 3.
				PartyIndex = (param - (int)FORMATION_SEQ.PARTY_DIVER_INDEX) / 5;
				currentIndex = (param - (int)FORMATION_SEQ.PARTY_DIVER_INDEX) % 5;
				backSeqForDiverSelect = FORMATION_SEQ.CHECK;
				ChangeScreen("diver_select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
			}
		}else if(101 <= param && param < 10000) {
			// ダイバー選択
			if(Seq != (int)FORMATION_SEQ.DIVER_SELECT) return ;
			
			// Back from the list. Leader mode switches back to party mode before returning to
			// leader select.
			if(param == 101) {
				if (m_isTeamSelect) {
					ChangeScreen("formation_check");
				}else {
					m_isTeamSelect = true;
					ChangeScreen("leader_select");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			} else if(param == 102) {
				ChangeScreen("sort");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}else {
				// List entry. Only category divers can be picked.
				int setIndex = param - 103;
				
				// カテゴリ対象ダイバーかどうか
				bool isCategoryDiver = MenuUtil.IsCategoryDiverIndex(diversID[setIndex]);
				if (!isCategoryDiver) return ;

				if (m_isTeamSelect)
				{
						// A non-member goes to the profile only if CheckPartyJoin allows it. A
						// member is only offered when it sits in another slot, and the leader is
						// not offered for an empty slot: the later swap would leave slot 0 empty.
						if (MenuUtil.CheckParty(PartyIndex, diversID[setIndex]) == false)
						{
							if (MenuUtil.CheckPartyJoin(PartyIndex, currentIndex, diversID[setIndex]))
							{
							selectDiver = setIndex;
							ChangeScreen("diver_profile");
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
						}
					}
					else
					{
						int partyIndexNomber = MenuUtil.CheckPartyNomber(PartyIndex, diversID[setIndex]);
						int partyIndexNomber_id = SaveData.GetPartySetsIndex(PartyIndex, currentIndex);
						if (partyIndexNomber != currentIndex)
						{
							if(partyIndexNomber != 0 || partyIndexNomber_id > 0) {
							selectDiver = setIndex;
							ChangeScreen("diver_profile");
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
						}
						}
					}
				}
				else
				{
					// Leader mode always opens the profile.
					selectDiver = setIndex;
					ChangeScreen("diver_profile");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
				
			}
		}else if(10000 <= param) {
			// From the profile. Lock flags are refreshed and saved first. idx 1 returns to the
			// list with SubSeq left at 1, so the list is not rebuilt.
			checkDiverLockAll();
			if(idx == 1) {
				Seq = (int)FORMATION_SEQ.DIVER_SELECT;
			}else {
				if(m_isTeamSelect) {
					// -1 means not in this party, so the diver is placed. Otherwise the two slots
					// swap: if slot 1 holds A and B sits in slot 3, choosing B for slot 1 leaves B
					// in slot 1 and A in slot 3.
					int partyIndexNomber = MenuUtil.CheckPartyNomber(PartyIndex, diversID[selectDiver]);
					if(partyIndexNomber == -1) {
						SaveData.SetPartySetsIndex(PartyIndex, currentIndex, diversID[selectDiver]);
						SaveData.Data.partyIndex = PartyIndex;
						ChangeScreen("formation_check");
					}else {
						int currentId = SaveData.GetPartySetsIndex(PartyIndex, currentIndex);
						SaveData.SetPartySetsIndex(PartyIndex, currentIndex, diversID[selectDiver]);
						SaveData.SetPartySetsIndex(PartyIndex, partyIndexNomber, currentId);
						SaveData.Data.partyIndex = PartyIndex;
						ChangeScreen("formation_check");
					}
				}else {
					// Leader mode stores the diver's InventoryDID for the selected element.
					SaveData.DiverInfo d_info = SaveData.GetDiverInfoIndex(diversID[selectDiver]);
					SaveData.UpdateElementLeader(m_elementIndex,d_info.InventoryDID);
					ChangeScreen("leader_select");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
			}
		}
	}
	
	/// <summary>
	/// A tap opens the detailed profile popup without changing the party. On the check screen this
	/// only happens for filled slots, with the scroller given that party's members; in the list,
	/// the scroller is given all of diversID.
	/// </summary>
	private void selectCallbackTap(int idx, int param) {
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive()) return ;
		if(2 <= param && param < 100) {
			// フォーメーション確認
			if(Seq != (int)FORMATION_SEQ.CHECK) return ;
			int partyIndex = (param - (int)FORMATION_SEQ.PARTY_DIVER_INDEX) / 5;
			int divPartyIndex = (param - (int)FORMATION_SEQ.PARTY_DIVER_INDEX) % 5;
			if(SaveData.GetPartySetsIndex(partyIndex, divPartyIndex) > 0) {
				GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
				DiverProfileScroller scroll = obj.GetComponent<DiverProfileScroller>();
				
				scroll.CreateList(SaveData.GetPartySetsList(partyIndex), null);
		
				Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(SaveData.GetPartySetsIndex(partyIndex, divPartyIndex), 8, true, callBackProfile);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}else if(103 <= param && param < 10000) {
			// ダイバー選択
			if(Seq != (int)FORMATION_SEQ.DIVER_SELECT) return ;
			
			GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
			DiverProfileScroller scroll = obj.GetComponent<DiverProfileScroller>();
			
			scroll.CreateList(diversID, null);

			int setIndex = param - 103;
			Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[setIndex], m_isTeamSelect ? 8 : 10, true, callBackProfile);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}
	
	/// <summary>
	/// After the popup closes, lock flags are refreshed and saved if the list is showing.
	/// </summary>
	private void callBackProfile(int idx, int param) {
		switch(Seq) {
		case (int)FORMATION_SEQ.DIVER_SELECT:
			// ダイバー選択
			checkDiverLockAll();
			break;
		default:
			break;
		}
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Re-reads bLock for each icon through its DiverFindIndex, then saves SaveData.
	/// </summary>
	private void checkDiverLockAll(){
		foreach (GameObject i in divers) {
			MenuFaceIcon MenuFaceIcon = i.GetComponent<MenuFaceIcon>();
			int diverId = MenuFaceIcon.DiverFindIndex;
			SaveData.DiverInfo d_info = SaveData.GetDiverInfoIndex(diverId);
			MenuFaceIcon.SetActive(19,	d_info.bLock);
		}
		SaveData.Save();
	}

	/// <summary>
	/// Deactivates every page except partyIndex.
	/// </summary>
	void ActivePartyOutHide(int partyIndex) {
		for(int i = 0; i < partys.Count; i++) {
			if(i != partyIndex) {
				MenuUtil.Active(partys[i], null, false);
			}
		}
	}
	
	/// <summary>
	/// Puts the check screen on PartyIndex with only that page active, restores the clip offset
	/// from its saved base, and clears any forced direction.
	/// </summary>
	public void EndStart() {
		ActivePartyOutHide(PartyIndex);
		Vector3 tmpPos	= new Vector3(-partyScrollOffset * PartyIndex, 0, 0);
		PartyScroll.transform.localPosition = tmpPos;
		UIPanel panel = PartyScroll.GetComponent<UIPanel>();
		panel.clipOffset = new Vector2(partyPanelClipOffset.x + -tmpPos.x, 0);
		ScrollDirForce = 0;
	}
	
	/// <summary>
	/// Ignored when Seq is -1. Each branch except sort sets SubSeq 0, so the next Update runs that
	/// screen's init once its menu task is active. Menu ids 1, 11, 9 and 10 match those isScreen
	/// checks.
	/// </summary>
	void ChangeScreen(string tag) {
		if(Seq == (int)FORMATION_SEQ.REMOVE) return ;

		if(tag == "back_to_party_select") {
			ActivePartyOutHide(PartyIndex);
			Menu.MenuSubRoot.ChangeMenu(1, false, 20);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.END;
			SaveData.Data.partyIndex = PartyIndex;
		} else if(tag == "diver_select") {
			ActivePartyOutHide(PartyIndex);
			Menu.MenuSubRoot.ChangeMenu(11, false, 20);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.DIVER_SELECT;
		} else if(tag == "formation_check") {
			Menu.MenuSubRoot.ChangeMenu(9, false, 20);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.CHECK;
		} else if(tag == "diver_profile") {
			// 遷移で初期化をかけないように. プロフィールの重複起動防止
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.DIVER_PROFILE;
		} else if(tag == "sort") {
			// Sort opens a popup without changing Seq, so the list stays the current screen.
			Menu.MenuSubRoot.OpenPopup(1);
			InitFormationSort();
		} else if(tag == "leader_select") {
			// Update has no case for Seq 3, so this component stays idle while leader select is
			// shown.
			Menu.MenuSubRoot.ChangeMenu(10, false, 20);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.FORMATION_LEADER_SELECT;
		}
	}

	/// <summary>
	/// Maps a tag to its menu number for IsMenuTask. Sort is always reported as ready, and an
	/// unknown tag checks menu 0.
	/// </summary>
	private bool isScreen(string tag) {
		int	no = 0;

		if(tag == "back_to_party_select") {
			no = 1;
		} else if(tag == "diver_select") {
			no = 11;
		} else if(tag == "formation_check") {
			no = 9;
		} else if(tag == "sort") {
			return true;
		}

		return Menu.MenuSubRoot.IsMenuTask(no);
	}
	
	/// <summary>
	/// prevTab 1 returns to party select; anything else returns to the check screen. Party mode is
	/// restored in both cases.
	/// </summary>
	public void BackToRoot() {
		if(Menu.MenuSubRoot.prevTab == 1) {
			ChangeScreen("back_to_party_select");
		} else {
			ChangeScreen("formation_check");
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
		m_isTeamSelect = true;
	}
	
	/// <summary>
	/// Called from leader select. m_isTeamSelect is cleared after ChangeScreen, which still works
	/// because InitFormationDiverSelect only runs on a later Update.
	/// </summary>
	public void GoToDiverList(int element) {
		m_elementIndex = element;
		backSeqForDiverSelect = FORMATION_SEQ.FORMATION_LEADER_SELECT;
		ChangeScreen("diver_select");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		m_isTeamSelect = false;
	}
}
