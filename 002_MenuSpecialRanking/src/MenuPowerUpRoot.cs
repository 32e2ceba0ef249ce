/*
 * Runs the diver power-up menu as a frame-driven state machine. Update dispatches on Seq each
 * frame, and each screen's Update method calls its Init at SubSeq 0; an Init returns early until
 * its menu task is active, then advances SubSeq and waits. Button callbacks carry an int param
 * that falls in the range of one POWERUP_SEQ value; selectCallback and selectCallbackTap decode it
 * and move Seq and SubSeq through ChangeScreen, SetWait or callErrorPopup. Shared lists link the
 * screens: diversID or diversParam hold the listed diver indices, materials holds positions into
 * them, and materialDiverInventoryIds holds the chosen materials' inventory IDs, which survive
 * re-sorting. The usual path is base select, then base check (or the parameter check), then
 * material select and back, then a server request, then the synthesis effect, then the check
 * screen again with refreshed lists.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using SPR;
using SPTween;

using DIVER;

public class MenuPowerUpRoot : MonoBehaviour
{
	/// <summary>
	/// Each value is used both as a Seq state and as the base of a button callback param;
	/// selectCallback tests the param against the range between neighbouring values, for example
	/// BASE_CHECK + 3 + slot for a material slot. REMOVE and WAITE are both -1, so a button param
	/// of -1 means the clear action, while a Seq of -1 means the wait state.
	/// </summary>
	public enum POWERUP_SEQ	:int
	{
		ERROR				= -10,

		/// <summary>
		/// Also marks an empty slot for setMaterialFaceIcon, and is the callBackParam of the
		/// leading tile in the material list.
		/// </summary>
		REMOVE				= -1,
		WAITE				= -1,

		BASE_SELECT			= 0,

		BASE_CHECK			= 10000,

		MATERIAL_SELECT		= 20000,

		GO_POWERUP			= 30000,
		RESULT				= 30001,

		BASE_SORT			= 30002,
		MATERIAL_SORT		= 30003,

		BASE_CHECK_PARAM	= 90000,

		END					= 99999
	};

	/// <summary>
	/// Selected through callErrorPopup. InitErrorPopup gives NETWORK_ERROR, the ALL_LEVELMAX group
	/// and NO_MATERIAL a one-button popup, and gives every other value a yes/no popup. The _DIRECT
	/// variants come from Start when a base was preset by another menu, and their cancel action
	/// returns to BaseDiverIndexPrevMenu.
	/// </summary>
	public enum ERROR_ID :int
	{
		NONE				= 0,
		NETWORK_ERROR		= 1,
		LEVELMAX_POPUP		= 2,
		ALL_LEVELMAX		= 3,

		LEVELMAX_POPUP_DIRECT	= 4,
		ALL_LEVELMAX_DIRECT		= 5,

		LEVELMAX_POPUP_CHECK	= 6,
		ALL_LEVELMAX_CHECK		= 7,
		IN_RARE3_POPUP_CHECK	= 8,
		NO_MATERIAL				= 9,

		OVERDIVE_ONLY			= 10,
		OVERDIVE_ONLY_DIRECT	= 11,
	}

	/// <summary>
	/// Static, so a value set before this component starts is still here in Start; any value other
	/// than -1 skips base selection. It is reset to -1 whenever the screen returns to the previous
	/// menu.
	/// </summary>
	[SerializeField, HideInInspector]
	public static int BaseDiverIndex		= -1;
	/// <summary>
	/// Menu index passed to ChangeMenu when leaving a preset-base session.
	/// </summary>
	[SerializeField, HideInInspector]
	public static int BaseDiverIndexPrevMenu = -1;
	/// <summary>
	/// Caps the number of material slots; registMaterial refuses more, and the check screens draw
	/// exactly this many slots.
	/// </summary>
	const  int materials_max				= 10;

	/// <summary>
	/// Current POWERUP_SEQ state read by Update.
	/// </summary>
	private int Seq;
	/// <summary>
	/// State that Update restores when a WAITE countdown ends.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Step within the current state: 0 runs the state's Init, and later values are idle, request
	/// or animation steps.
	/// </summary>
	private int SubSeq;

	/// <summary>
	/// Frames left in WAITE. Update pre-decrements and leaves when the value drops below zero, so
	/// SetWait(x, 20) holds for 21 Update calls.
	/// </summary>
	public int WaitCount;

	/// <summary>
	/// Grid layout for listPos: 5 columns, 120 units apart horizontally and 150 apart downward,
	/// starting at (-256, -80).
	/// </summary>
	private int grid_x						= 5;
	private float grid_dx					= 120.0f;
	private float grid_dy					= -150.0f;
	private float grid_sx					= -256.0f;
	private float grid_sy					= -80.0f;

	/// <summary>
	/// Face icons of the list on screen. In material select, divers[0] is the leading clear tile,
	/// so the diver at list position i is divers[i + 1].
	/// </summary>
	public List<GameObject> divers			= new List<GameObject>();
	/// <summary>
	/// Diver indices (SaveData indices) in the current sort order, filled by
	/// MenuDiverInventory.updateDiverInventory; baseIndex and, outside param mode, the materials
	/// entries are positions in this list.
	/// </summary>
	public List<int> diversID				= new List<int>();

	/// <summary>
	/// Counter used by the list-creation callbacks to pick the next entry.
	/// </summary>
	public int diverListCount				= 0;

	/// <summary>
	/// Position of the base diver in diversID, or -1 when none is selected.
	/// </summary>
	private int baseIndex					= -1;
	/// <summary>
	/// Exp values for the gauges in setBaseWindow: now_exp is the current exp, base_exp the exp at
	/// the start of the current level (-1 when the base is at max level), next_exp the exp for the
	/// next level and add_exp the estimated gain.
	/// </summary>
	private int now_exp;
	private int now_lev;
	private int base_exp;
	private int next_exp;
	private int add_exp;

	/// <summary>
	/// Estimated stat and level gains shown with a "+" on the check screens; the parameter check
	/// sums the materials' stats here.
	/// </summary>
	private int add_hp;
	private int add_atk;
	private int add_rec;
	private int add_lev;
	private int price;
	/// <summary>
	/// Estimated skill-up chance in percent, capped at Defines.SKILL_UP_RATE_MAX and forced to 0
	/// when the skill is already maxed.
	/// </summary>
	private int skillup_rate;

	/// <summary>
	/// Positions of the chosen materials in diversID (normal mode) or diversParam (param mode).
	/// They are rebuilt from materialDiverInventoryIds whenever a list is reloaded or resorted,
	/// because positions change with the sort order.
	/// </summary>
	public List<int> materials				= new List<int>();
	/// <summary>
	/// Temporary list of diver indices: InitMaterialSort fills it from the materials before
	/// sorting, and InitPowerUpGoPowerUp clears it.
	/// </summary>
	public List<int> materials_back			= new List<int>();
	/// <summary>
	/// Master DiverIDs of the materials that the synthesis effect shows, one small face icon each.
	/// </summary>
	public List<int> materials_event		= new List<int>();
	/// <summary>
	/// Master DiverIDs appended by setMaterialFaceIcon and setMaterialFaceIcon_InventoryId for each
	/// filled slot.
	/// </summary>
	public List<int> materials_id			= new List<int>();
	[SerializeField]
	public List<int> materialDiverInventoryIds = new List<int>();

	/// <summary>
	/// Diver indices that setDiver found in the base's overlap_reinforce_card_ids while the base is
	/// at max level and max skill; in that case only these can be picked.
	/// </summary>
	private List<int> sameMaterial 			= new List<int>();
	/// <summary>
	/// Slot tapped on the check screen (param - BASE_CHECK - 3). The clear tile in material select
	/// releases this slot before falling back to the last one; -1 means no slot.
	/// </summary>
	private int materialsIndex				= -1;
	/// <summary>
	/// Diver index that gets the bonus badge, taken from the bonus estimate, or -1 when the
	/// estimate names none.
	/// </summary>
	private int bonusMaterialIndex			= -1;

	/// <summary>
	/// Estimated overlap gain, clamped by setBaseWindow so the count does not pass the base's
	/// limit, and the max-level increase derived from it.
	/// </summary>
	private int add_overlap					= 0;
	private int add_max_level				= 0;

	/// <summary>
	/// Category value passed to MenuUtil.isDiverCategory: in normal mode a diver must match it to
	/// be a material, and in param mode a diver that matches it is rejected.
	/// </summary>
	private int material_category			= 7;

	/// <summary>
	/// The base as an inventory ID, which keeps identifying it after sorts or after the synthesis
	/// reloads the lists. getDiversID and updateIndex map it back to an index, and only values
	/// above 0 count as set.
	/// </summary>
	private int baseIndex_BackInventoryID	= 0;	// ベース選択前ソート用に保持
	private bool bBaseLvSkillMax			= false;

	/// <summary>
	/// Master DiverID of the base, written by setBaseWindow and InitPowerUpGoPowerUp. At 0,
	/// CalculateDiverOverlapCount returns 0.
	/// </summary>
	private int baseDiverID					= 0;
	/// <summary>
	/// Exp and coin totals of the chosen materials for the material-select footer, recomputed by
	/// updateMaterialInfo. setDiver and IsDiverMoneyOver compare materialsPrice with the player's
	/// money.
	/// </summary>
	private int materialsExp				= 0;
	private int materialsPrice				= 0;

	/// <summary>
	/// Prefabs loaded in Start: the full and the simple face icon, and the synthesis effect.
	/// </summary>
	private GameObject faceIcon				= null;
	private GameObject faceIconS			= null;

	private GameObject prd_synthesis_rc		= null;
	private GameObject prd_synthesis		= null;
	/// <summary>
	/// Synthesis effect state: prd_lot is the result rank for the animator (2 SUPER, 1 GREAT, 0
	/// otherwise), prd_skill and prd_overlap are the gains, prd_index is the next prd_exp chunk and
	/// prd_count is a frame countdown.
	/// </summary>
	private int prd_lot						= 0;
	private int prd_skill					= 0;
	private int prd_overlap					= 0;
	private int prd_index					= 0;
	private int prd_count					= 0;
	/// <summary>
	/// Base diver before the synthesis (src), the copy that the gauge animation advances (cur), and
	/// the base after the synthesis (dst).
	/// </summary>
	private SaveData.DiverInfo prd_dinfo_src = new SaveData.DiverInfo();
	private SaveData.DiverInfo prd_dinfo_cur = new SaveData.DiverInfo();
	private SaveData.DiverInfo prd_dinfo_dst = new SaveData.DiverInfo();
	/// <summary>
	/// Exp gain split into chunks by Split_Exp; the effect fills the gauge one chunk at a time.
	/// </summary>
	private List<int> prd_exp				= new List<int>();

	/// <summary>
	/// Popup selected by callErrorPopup. actionButton0 runs for the OK/No button and actionButton1
	/// for Yes. errorSelect stores the param of the button that was pressed, so the action runs
	/// after the wait.
	/// </summary>
	private int ErrorID						= (int)ERROR_ID.NONE;
	private Action actionButton0			= null;
	private Action actionButton1			= null;
	private int errorSelect					= 0;

	/// <summary>
	/// Diver indices offered for parameter reinforcement, filled by updateDiverInventoryParameter;
	/// in param mode the materials entries are positions in this list.
	/// </summary>
	public List<int> diversParam			= new List<int>();

	/// <summary>
	/// Set once the user accepts the level-max warning, so LEVELMAX_POPUP_CHECK is skipped
	/// afterwards; InitPowerUpBaseSelect clears it.
	/// </summary>
	private bool bLevelMaxSkillUpPopOFF		= false;
	/// <summary>
	/// Set by InitPowerUpBaseCheckParam and cleared by InitPowerUpBaseCheck. It chooses between
	/// diversParam and diversID in every index lookup, the pricing rules and the request type.
	/// </summary>
	private bool isParamMode				= false;
	/// <summary>
	/// Set when a base at max level and max skill is picked; material rules then allow only
	/// sameMaterial divers.
	/// </summary>
	private bool isBaseMaxLeveAndlSkill		= false;
	/// <summary>
	/// Set when the picked base has no parameter promotions left; every parameter material is then
	/// shown disabled and taps on it are ignored.
	/// </summary>
	private bool isBaseParamLimitZero		= false;

	/// <summary>
	/// Promotions left after the chosen materials, computed in setBaseWindow. A negative value
	/// hides the price and OK-button parts on the parameter check screen.
	/// </summary>
	int promote_limit;

	private List<int> slists				= null;
	/// <summary>
	/// Scroll view and container widget of the list on screen, reassigned by each list screen's
	/// Init; setDiver grows the widget as icons are added.
	/// </summary>
	private UIScrollView scrollView			= null;
	private UIWidget widget					= null;
	
	/// <summary>
	/// Resets per-instance state; the static BaseDiverIndex is left alone so a preset base survives
	/// until Start.
	/// </summary>
	void  Awake()
	{
		Seq              = 0;
		SubSeq           = 0;
		WaitCount        = 0;
		baseIndex        = -1;
		baseIndex_BackInventoryID = 0;
		diversID.Clear();
		materials.Clear();
		materials_id.Clear();
		promote_limit = (int)DIVER.MATERIAL_LIMIT.DEFAULT;

		diversParam.Clear();
	}

	/// <summary>
	/// Loads the prefabs, then picks the entry screen. With a preset base, the list is rebuilt to
	/// find the base's position, and popups stop bases that cannot gain level; otherwise the menu
	/// opens on base select. ChangeScreen only switches the menu and Seq, and the screen's Init
	/// runs later from Update.
	/// </summary>
	void  Start()
	{
		faceIcon			 = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
		prd_synthesis_rc	 = Resources.Load("event/prd_synthesis") as GameObject;
		faceIconS			 = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;

		//まずはベースの状態に基づいて挙動を決める。
		if(BaseDiverIndex != -1)
		{
			diversID.Clear();
			baseIndex_BackInventoryID = 0;

			// Category and filter are set before updateDiverInventory, so the search below runs on
			// the list built with these settings.
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory	= SORT_CATEGORY.DIVER;
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverFilterALL();

			SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
			// If the preset diver is not in the list, baseIndex stays -1 and the backup stays 0,
			// so getDiversID returns 0.
			for(int i = 0; i < diversID.Count; i++)
			{
				if(diversID[i] == BaseDiverIndex)
				{
					baseIndex = i;
					baseIndex_BackInventoryID	= SaveData.DiverIndexToInventoryID(diversID[i]);
					break;
				}
			}

			diversParam.Clear();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);

			// Level max, skill max and overlap max gives ALL_LEVELMAX_DIRECT; level and skill max
			// with overlap room gives OVERDIVE_ONLY_DIRECT; level max alone gives
			// LEVELMAX_POPUP_DIRECT; any other base goes to the check screen.
			if(isMaxLevel(BaseDiverIndex))
			{
				if(isSkillMaxLevel(BaseDiverIndex))
				{
					if(isMaxOverlap(BaseDiverIndex))
					{
						callErrorPopup((int)ERROR_ID.ALL_LEVELMAX_DIRECT);
					}
					else
					{
						callErrorPopup((int)ERROR_ID.OVERDIVE_ONLY_DIRECT);
					}
				}
				else
				{
					callErrorPopup((int)ERROR_ID.LEVELMAX_POPUP_DIRECT);
				}
			}
			else
			{
				ChangeScreen("base_check");
			}
		}
		else
		{
			ChangeScreen("base_select");
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SOUND_BGM.MENU);
	}

	void  Update()
	{
		// BASE_SORT and MATERIAL_SORT do nothing here, because sorting completes in sortCallBack;
		// END has no case, so the component sits idle.
		switch(Seq)
		{
			case (int)POWERUP_SEQ.WAITE:
				if(--WaitCount < 0)
				{
					Seq       = BackSeq;
					WaitCount = 0;
				}
				break;
			case (int)POWERUP_SEQ.ERROR:
				UpdateErrorPopup();
				break;
			case (int)POWERUP_SEQ.BASE_SELECT:							UpdatePowerUpBaseSelect();				break;

			case (int)POWERUP_SEQ.BASE_CHECK:							UpdatePowerUpBaseCheck();				break;

			case (int)POWERUP_SEQ.MATERIAL_SELECT:						UpdatePowerUpMaterialSelect();			break;

			case (int)POWERUP_SEQ.GO_POWERUP:							UpdatePowerUpGoPowerUp();				break;
			case (int)POWERUP_SEQ.RESULT:								UpdatePowerUpResult();					break;
			case (int)POWERUP_SEQ.BASE_SORT:							UpdatePowerUpBaseSort();				break;
			case (int)POWERUP_SEQ.MATERIAL_SORT:						UpdatePowerUpMaterialSort();			break;

			case (int)POWERUP_SEQ.BASE_CHECK_PARAM:						UpdatePowerUpBaseCheckParam();			break;
		}
	}

	/*=========================================================================================================
	//
	//  ダイバーリストの位置取得処理
	//
	=========================================================================================================*/
	private Vector3  listPos(int num)
	{
		// Position index to grid cell, row by row: num 7 gives x = 2, y = 1, which is (2*120 -
		// 256, 1*-150 - 80) = (-16, -230).
		int x = num % grid_x;
		int y = num / grid_x;
		return new Vector3((float)(x * grid_dx + grid_sx), (float)(y * grid_dy + grid_sy), 0);
	}


	/*=========================================================================================================
	//
	//  ダイバーリストの初期化処理
	//
	=========================================================================================================*/
	private void  releaseDiverList()
	{
		// Unity's Destroy removes the objects at the end of the frame, so a container's childCount
		// can still be nonzero in the same frame.
		for(int i = 0; i < divers.Count; i++)
		{
			UnityEngine.Object.Destroy(divers[i]);
		}
		divers.Clear();
	}



	/*=========================================================================================================
	//
	//  ベースセレクト
	//
	=========================================================================================================*/
	private bool IsSell(int diverIndex)
	{
		// False when the master data has no entry for the diver; otherwise true only if the diver
		// is unlocked and its sell_flag is positive. Used as a material eligibility test.
		SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(diverIndex);
		if(false == SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return false;
		DiversData.DiverData diver_data_base = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
		return (!diverInfo.bLock && diver_data_base.sell_flag > 0);
	}

	/// <summary>
	/// Builds one face icon for the base list (bBase) or the material list and sets its flags:
	/// party, new, leader, error, selection badge, bonus badge and lock. The button param is
	/// offsetIndex + index, which selectCallback decodes back to the list position. Returns null
	/// with nothing added to divers when the diver has no master data.
	/// </summary>
	private GameObject  setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex, bool bBase)
	{
		SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(diverIndex);
		if(false == SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
		{
			return null;
		}

		GameObject obj						= NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon di						= obj.GetComponent<MenuFaceIcon>();

		ButtonObject btn        			= obj.GetComponent<ButtonObject>();
		if(btn != null)
		{
			// Base select passes DIVER_SELECT.DIVER_BASE as offset, and material select passes
			// MATERIAL_SELECT + 4.
			btn.callBackParam        		= offsetIndex + index;
			btn.callBack					= selectCallback;
			btn.callBackTap					= selectCallbackTap;
		}

		di.Position(pos);
		di.SetFaceIconUserID(diverIndex);
		di.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_PARTY,  	MenuUtil.CheckPartyAll(diverIndex)	);
		di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_NEW,    	SaveData.CheckNewDiverIndex(diverIndex));
		di.ResetDisp();
		
		if (MenuUtil.IsLeaderDiver(diverIndex)) {
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_PARTY,  	true);
		}

		bool isErr = false;

		// A base must pass IsSelectableForBase and be in the battle category.
		if(bBase)
		{
			if(!IsSelectableForBase(diverIndex))
			{
				isErr = true;
			}
			if(MenuUtil.isDiverCategory(diverInfo.DiverID, (int)DIVER.CATEGORY.BATTLE) == false)
			{
				isErr = true;
			}
		}
		else
		{
			// The base itself appears in the material list marked as selected and disabled.
			if(baseIndex == index)
			{
				di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_KIND_SELECT, true);
				isErr = true;
			}
			if(MenuUtil.CheckPartyAll(diverIndex))
			{
				isErr = true;
			}
			if (MenuUtil.IsLeaderDiver(diverIndex))
			{
				isErr = true;
			}
			// Normal-mode material rules.
			if(isParamMode == false)
			{
				if(MenuUtil.isDiverCategory(diverInfo.DiverID, material_category) == false)
				{
					isErr = true;
				}
				//ベースのダイバーがレベルメックス・スキルレベルマックスの状態なら素材にできないダイバーが存在する。
				if(isBaseMaxLeveAndlSkill)
				{
					// Starts disabled and is enabled only when the diver's master ID is in the
					// base's overlap list; matches are recorded in sameMaterial so selectCallback
					// can accept them.
					isErr = true;
					SaveData.DiverInfo base_diverInfo = SaveData.GetDiverInfoIndex(getDiversID());
					DiversData.DiverData diver_data_base = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[base_diverInfo.DiverID];
					List<int> overlap_ids = diver_data_base.overlap_reinforce_card_ids;
					if(overlap_ids != null)
					{
						foreach(int c in overlap_ids)
						{
							if(c == diverInfo.DiverID)
							{
								isErr = false;
								sameMaterial.Add(diverIndex);
								break; //見つかったら強制的に抜ける
							}
						}
					}
					//ベースに選択しているダイバーは押せないように。
					if(baseIndex == index)
					{
						isErr = true;
					}
				}
			}
			else
			{
				// Param mode enables only parameter-category divers. Others have bBase forced to
				// true, so they get no badge number and no bonus check below.
				isErr = true;

				bBase = true;
				if(MenuUtil.isParamCategory(diverInfo.DiverID))
				{
					isErr = false;
					bBase = false;
					di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_KIND_SELECT, false);
				}
				if(isBaseParamLimitZero)
				{
					isErr = true;
				}
			}
			// When the chosen materials already cost more than the player holds, every entry is
			// disabled.
			if(materialsPrice > SaveData.Data.Money)
			{
				isErr = true;
			}
			if(IsDiverMoneyOver(diverIndex))
			{
				isErr = true;
			}

			if(false == IsSell(diverIndex))
			{
				isErr = true;
			}
		}

		if(isErr)
		{
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_ERROR, true);
		}
		else
		{
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_ERROR, false);
		}
		// Shows the badge number on an entry that is already chosen, so a rebuilt list keeps its
		// numbering.
		if(bBase == false)
		{
			SetSelectNum(obj, index);
		}

		bool isBonus = false;
		// If the bonus estimate named a material, only that diver gets the badge; otherwise any
		// other diver sharing the base's master DiverID gets it.
		if(isParamMode == false && bBase == false)
		{
			if(bonusMaterialIndex >= 0)
			{
				if(diverIndex == bonusMaterialIndex)
				{
					isBonus = true;
				}
			}
			else if(baseIndex >= 0 && getDiversID() != diverIndex && baseDiverID == diverInfo.DiverID)
			{
				isBonus = true;
			}
		}
		di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_BONUS_BADGE, isBonus);
		di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_LOCK, diverInfo.bLock);
		di.DiverFindIndex = diverIndex;

		divers.Add(obj);

		// The container grows to the lowest icon plus 85 (10 + 150 / 2): an icon at y = -230 makes
		// the widget 600 by 315.
		int widget_y = (int)(Mathf.Abs(pos.y));
		int  materials_add_y = (materials_max + (Mathf.Abs((int)grid_dy)/2));

		widget.SetDimensions(600, widget_y + materials_add_y);
		scrollView.UpdateScrollbars(true);
		return obj;
	}

	/// <summary>
	/// Runs each frame until the base-select menu task is active, then clears the base and every
	/// selection, reloads the list with the category filter restored and starts lazy icon creation
	/// through ScrollViewController. The side profile scroller gets the same list.
	/// </summary>
	private void InitPowerUpBaseSelect()
	{
		if(isScreen("base_select") == false)
		{
			return;
		}

		// The screen's objects are siblings of this one, created under the parent by the menu
		// change.
		GameObject select_powerup				= gameObject.transform.Find("../diver_select(Clone)").gameObject;
		MenuDiverSelect Script					= select_powerup.GetComponent<MenuDiverSelect>();

		Menu.MenuSubRoot.showItemResources(-(365.0f));

		//ダイバーリスト初期化開始
		GameObject obj_scroll					= Script.getScrollViewObject();
		GameObject obj_container				= Script.getScrollGridObject();

		widget									= Script.getWidget();
		scrollView								= Script.getScrollView();

		//ページの見出し
		Script.setPageTitle(SaveData.Data.bSwitchPramTab == false? MenuDiverType.BASE_SELECT : MenuDiverType.PARAM_SELECT);

		//ソート用ボタンコールバック
		Script.setSortButton(selectCallback, (int)DIVER_SELECT.SORT);
		Script.setBackButton(selectCallback, (int)DIVER_SELECT.BACK);

		MenuUtil.Active(select_powerup, "title/title_bg/title_logo_base", SaveData.Data.bSwitchPramTab == false);
		MenuUtil.Active(select_powerup, "title/title_bg/title_logo_param", SaveData.Data.bSwitchPramTab == true);

		//リストの更新
		baseIndex								= -1;
		diversID.Clear();
		materials.Clear();
		materials_id.Clear();

		releaseDiverList();

		materialDiverInventoryIds.Clear();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory	= SORT_CATEGORY.DIVER;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
		Script.showSortNoneMessage(( 0 < diversID.Count)?false:true);

		diversParam.Clear();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);
		
		//上昇値によるボタンのロック
		sameMaterial.Clear();

		ScrollViewController obj_control		= obj_scroll.GetComponent<ScrollViewController>();

		// diverListCount is reset because the creation callback takes entries from this counter,
		// not from its index argument.
		obj_control.firstSetNum					= 20;
		diverListCount							= 0;
		// baseIndex is -1 at this point, so checkBonusMaterial leaves bonusMaterialIndex as it
		// was.
		checkBonusMaterial();
		obj_control.CreateListStart(obj_container, diversID.Count, callbackCreateDiverListBaseSelect, listPos);


		GameObject pGameobject					= GameObject.Find("menu_sub_root/scroll_side");
		if(pGameobject != null)
		{
			DiverProfileScroller	pScroler	= pGameobject.GetComponent<DiverProfileScroller>();
			pScroler.CreateList(diversID);
		}

		materials.Clear();
		materials_id.Clear();

		//ソートタイトルボタン
		Script.setSortTitle();

		bLevelMaxSkillUpPopOFF	= false;

		SubSeq++;
	}

	/// <summary>
	/// Takes diversID entries in the order the controller asks for them, using diverListCount,
	/// while the position comes from index; returns null for an empty list.
	/// </summary>
	private GameObject callbackCreateDiverListBaseSelect(GameObject parent, int index)
	{
		if (diversID.Count > 0){
			GameObject obj			= setDiver(parent, listPos(index), diversID[diverListCount], diverListCount, (int)DIVER_SELECT.DIVER_BASE, true);
			diverListCount ++;
			return obj;
		}
		return null;
	}

	private void UpdatePowerUpBaseSelect()
	{
		switch(SubSeq)
		{
			case 0:
				InitPowerUpBaseSelect();
				break;
			case 1:
				//ベース選択は今のところサーバとは通信無し
				break;
		}
	}



	/*=========================================================================================================
	//
	//  ベースチェック処理
	//
	=========================================================================================================*/
	private void InitPowerUpBaseCheck()
	{
		// Returns only when both the position and the backup are negative; a backup of 0 still
		// lets the screen build.
		if(baseIndex < 0 && baseIndex_BackInventoryID < 0)
		{
			//トラブル
			return;
		}
		if(isScreen("base_check") == false)
		{
			return;
		}

		// Rebuilds the material positions from the inventory IDs first, so the slots match the
		// current sort order.
		SaveData.DiverInfo diverInfo		= SaveData.GetDiverInfoIndex(getDiversID());
		setMaterialInventoryToMaterials();

		if(!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return;

		DiversData.DiverData diver_data_base = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		GameObject powerup_check				= gameObject.transform.Find("../powerup_check(Clone)").gameObject;

		Menu.MenuSubRoot.showItemResources(-(420.0f));

		// Snapshot of the base before reinforcing; the synthesis effect measures its gains against
		// it.
		prd_dinfo_src.Copy(diverInfo);

		ButtonObject btn						= powerup_check.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null)
		{
			// Back sends BASE_CHECK, OK sends BASE_CHECK + 1, the tab switch sends
			// BASE_CHECK_PARAM and the base icon sends BASE_CHECK + 2; material slots use
			// BASE_CHECK + 3 + slot.
			btn.callBackParam					= (int)POWERUP_SEQ.BASE_CHECK;
			btn.callBack						= selectCallback;
			btn.enableBack();
		}
		btn										= powerup_check.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)(POWERUP_SEQ.BASE_CHECK) + 1;
			btn.callBack						= selectCallback;
		}
		btn										= powerup_check.transform.Find("btn_switch").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)(POWERUP_SEQ.BASE_CHECK_PARAM);
			btn.callBack						= selectCallback;
		}

		MenuUtil.SpriteName(powerup_check, "faceicon_pos/icon_mat",				"party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data_base.attribution));

		GameObject	di							= NGUITools.AddChild((powerup_check.transform.FindChild("faceicon_pos/local")).gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		di.SendMessage("initWithDiverInfo", diverInfo);
		di.SendMessage("setMiniMode");
		
		btn										= di.GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBack					= selectCallback;
			btn.callBackTap					= selectCallbackTap;
			btn.callBackParam				= (int)(POWERUP_SEQ.BASE_CHECK) + 2;
		}
		
		now_exp									= diverInfo.Exp;
		now_lev									= diverInfo.Level;
		add_exp									= 0;
		add_hp									= 0;
		add_atk									= 0;
		add_rec									= 0;
		add_lev									= 0;
		price									= 0;
		skillup_rate							= 0;
		add_overlap								= 0;
		add_max_level							= 0;


		if(isParamMode)
		{
			isParamMode							= false;
		}

		materials_id.Clear();
		List<int> pramList						= new List<int>();
		// For each of the 10 slots, a filled slot gets an estimate. ServerClientDB keeps only the
		// most recent result in ExpResult, so price, exp and skill rate are read right after each
		// call.
		for(int j = 0; j < materials_max; j++)
		{
			if(j < materialDiverInventoryIds.Count)
			{
				int diverId						= (SaveData.DiverInventoryIdToDiverId(materialDiverInventoryIds[j]));
				setMaterialFaceIcon_InventoryId(powerup_check, j, materialDiverInventoryIds[j], true);
				SingletonMonoBehaviour<ServerClientDB>.Instance.EStimateExpRainforceInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds[j]);
				pramList.Add(diverId);
				price								+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
				add_exp								+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.result;
				skillup_rate						+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.skillUpRate;
			}
			else
			{
				setMaterialFaceIcon(powerup_check, j, (int)POWERUP_SEQ.REMOVE, false);
			}
		}
		// The bonus estimate over the whole list scales the exp total: 1000 exp at rate 1.5
		// becomes 1500, truncated to int.
		SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonusInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds);
		{
			add_exp					= (int)(add_exp * SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.rate);
			// Up to two bonus labels are filled in order, the incID bonus first and then the
			// fiveID bonus (1 or 2 picks the text); unused labels are hidden, and idx never
			// exceeds 2.
			string[]		text	= {"set_bonus/bonus_A", "set_bonus/bonus_B"};
			int				idx		= 0;
			
			if(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID)
			{
				MenuUtil.Active(powerup_check, text[idx], true);
				MenuUtil.LabelText(powerup_check, text[idx], string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_bonus_a_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID_rate) , false);
				idx++;
			}
			switch(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID)
			{
				case 1	:
					MenuUtil.Active(powerup_check, text[idx], true);
					MenuUtil.LabelText(powerup_check, text[idx], string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_bonus_b_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate) , false);
					idx++;
					break;
				case 2	:
					MenuUtil.Active(powerup_check, text[idx], true);
					MenuUtil.LabelText(powerup_check, text[idx], string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_bonus_c_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate) , false);
					idx++;
					break;
			}
			
			for(int i=idx; i<2; i++)
			{
				MenuUtil.Active(powerup_check, text[i], false);
			}
		}

		if(skillup_rate > Defines.SKILL_UP_RATE_MAX)
		{
			skillup_rate						= Defines.SKILL_UP_RATE_MAX;
		}

		// Below max level, the exp estimate gives gauge bounds and stat gains as estimated-after
		// minus current. At max level, base_exp -1 tells setBaseWindow to draw full gauges.
		if (!isMaxLevel(getDiversID()))
        {
			SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(getDiversID(), add_exp);
			base_exp							= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.baseExp;
			next_exp							= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp;
			SaveData.DiverInfo diverInfoAfter   = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.infoEstimate;

			add_hp								= diverInfoAfter.hp - diverInfo.hp;
			add_atk								= diverInfoAfter.atk - diverInfo.atk;
			add_rec								= diverInfoAfter.heal - diverInfo.heal;
			add_lev								= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.upLevel;
			add_overlap							= CalculateDiverOverlapCount();
		}
		else
		{
			base_exp							= -1;
			next_exp							= 0;

			add_hp								= 0;
			add_atk								= 0;
			add_rec								= 0;
			add_lev								= 0;
			add_overlap							= CalculateDiverOverlapCount();
		}

		// A maxed skill cannot level, so the skill-up chance is hidden.
		if(isSkillMaxLevel(getDiversID()))
		{
			skillup_rate						= 0;
		}

		MenuUtil.LabelText(powerup_check, "material_select/msg_tap_here/message", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_text"), false);
		// The hint to tap a slot is shown only while no exp is estimated.
		MenuUtil.Active   (powerup_check, "material_select/msg_tap_here",	add_exp > 0? false: true );
		
		setBaseWindow(powerup_check, baseIndex, false);

		// The price parts of the OK button appear only when there is a cost; the gray overlay is
		// added when the cost exceeds the player's money and the base is below max level.
		if(price > 0)
		{
			MenuUtil.LabelText(powerup_check, "btn_ok/gousei_price", price.ToString(), false);
			MenuUtil.Active(powerup_check, "btn_ok/gousei_price", true);
			MenuUtil.Active(powerup_check, "btn_ok/gousei_txt", true);
			MenuUtil.Active(powerup_check, "btn_ok/coin_icon", true);
			MenuUtil.Active(powerup_check, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(powerup_check, "btn_ok/btn_ok_mat", true);
			MenuUtil.Active(powerup_check, "material_select/get_exp", true);


			if(price > SaveData.Data.Money && !isMaxLevel(getDiversID()))
			{
				MenuUtil.Active(powerup_check, "btn_ok/btn_ok_mat_gray", true);
			}
		}
		else
		{
			MenuUtil.Active(powerup_check, "btn_ok/gousei_price", false);
			MenuUtil.Active(powerup_check, "btn_ok/gousei_txt", false);
			MenuUtil.Active(powerup_check, "btn_ok/coin_icon", false);
			MenuUtil.Active(powerup_check, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(powerup_check, "btn_ok/btn_ok_mat", false);
			MenuUtil.Active(powerup_check, "material_select/get_exp", false);
		}

		MenuUtil.LabelText(powerup_check, "material_select/get_exp", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_get_exp") + add_exp.ToString(), false);
		// Cleared so the next material list rebuilds the overlap matches from scratch.
		sameMaterial.Clear();

		SubSeq++;

	}

	/// <summary>
	/// Parameter variant of the check screen. It uses diversParam positions, sums the materials'
	/// own hp, atk and heal as the gains, prices them with param_promote_coin and hides the price
	/// when no promotions would remain. Its back button sends BASE_CHECK_PARAM + 2 and its switch
	/// sends + 1; OK shares BASE_CHECK + 1 with the normal screen.
	/// </summary>
	private void InitPowerUpBaseCheckParam()
	{
		if(baseIndex < 0 && baseIndex_BackInventoryID < 0)
		{
			//トラブル
			return;
		}
		if(isScreen("base_check_param") == false)
		{
			return;
		}

		SaveData.DiverInfo diverInfo		= SaveData.GetDiverInfoIndex(getDiversID());

		if(!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return;

		DiversData.DiverData diver_data_base = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		GameObject powerup_check_param			= gameObject.transform.Find("../powerup_check_param(Clone)").gameObject;

		Menu.MenuSubRoot.showItemResources(-(420.0f));

		prd_dinfo_src.Copy(diverInfo);

		ButtonObject btn						= powerup_check_param.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.BASE_CHECK_PARAM + 2;
			btn.callBack						= selectCallback;
			btn.enableBack();
		}
		btn										= powerup_check_param.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)(POWERUP_SEQ.BASE_CHECK) + 1;
			btn.callBack						= selectCallback;
		}
		btn										= powerup_check_param.transform.Find("btn_switch").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)(POWERUP_SEQ.BASE_CHECK_PARAM) + 1;
			btn.callBack						= selectCallback;
		}

		MenuUtil.SpriteName(powerup_check_param, "faceicon_pos/icon_mat",			"party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data_base.attribution));

		GameObject	di							= NGUITools.AddChild((powerup_check_param.transform.FindChild("faceicon_pos/local")).gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		di.SendMessage("initWithDiverInfo", diverInfo);
		di.SendMessage("setMiniMode");
		
		btn										= di.GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBack						= selectCallback;
			btn.callBackTap						= selectCallbackTap;
			btn.callBackParam					= (int)(POWERUP_SEQ.BASE_CHECK) + 2;
		}
		
		now_exp									= diverInfo.Exp;
		now_lev									= diverInfo.Level;
		add_exp									= 0;
		add_hp									= 0;
		add_atk									= 0;
		add_rec									= 0;
		add_lev									= 0;
		price									= 0;
		skillup_rate							= 0;
		add_overlap								= 0;

		// Reset before setBaseWindow recomputes it from the chosen materials.
		promote_limit							= (int)DIVER.MATERIAL_LIMIT.DEFAULT;

		if(!isParamMode)
		{
			isParamMode							= true;
		}

		List<int> pramList						= new List<int>();
		for(int j = 0; j < materials_max; j++)
		{
			if(j < materials.Count)
			{
				setMaterialFaceIcon(powerup_check_param, j, materials[j], true);
				// materials[j] is a position in diversParam here, not in diversID.
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(getDiversID(), diversParam[materials[j]]);
				pramList.Add(diversParam[materials[j]]);
				add_exp								+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.result;
				skillup_rate						+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.skillUpRate;
			}
			else
			{
				setMaterialFaceIcon(powerup_check_param, j, (int)POWERUP_SEQ.REMOVE, false);
			}
		}
		SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonus(getDiversID(), pramList);
		{
			add_exp					= (int)(add_exp * SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.rate);
			string[]		text	= {"set_bonus/bonus_A", "set_bonus/bonus_B"};
			int				idx		= 0;
			
			if(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID)
			{
				MenuUtil.Active(powerup_check_param, text[idx], true);
				MenuUtil.LabelText(powerup_check_param, text[idx], string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_bonus_a_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID_rate) , false);
				idx++;
			}
			switch(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID)
			{
				case 1	:
					MenuUtil.Active(powerup_check_param, text[idx], true);
					MenuUtil.LabelText(powerup_check_param, text[idx], string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_bonus_b_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate) , false);
					idx++;
					break;
				case 2	:
					MenuUtil.Active(powerup_check_param, text[idx], true);
					MenuUtil.LabelText(powerup_check_param, text[idx], string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_bonus_c_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate) , false);
					idx++;
					break;
			}
			
			for(int i=idx; i<2; i++)
			{
				MenuUtil.Active(powerup_check_param, text[i], false);
			}
		}
		
		if(skillup_rate > Defines.SKILL_UP_RATE_MAX)
		{
			skillup_rate						= Defines.SKILL_UP_RATE_MAX;
		}

		SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(getDiversID(), add_exp);
		base_exp								= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.baseExp;
		next_exp								= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp;

		DiversData.DiverData diver_data			= null;
		SaveData.DiverInfo diverInfoAfter      	= null;
		// Adds each material's stats and promotion coin to the displayed gains and price.
		foreach(int idx in materials)
		{
			diverInfoAfter						= SaveData.GetDiverInfoIndex(diversParam[idx]);
			diver_data							= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoAfter.DiverID];

			add_hp								+= diverInfoAfter.hp;
			add_atk								+= diverInfoAfter.atk;
			add_rec								+= diverInfoAfter.heal;
			price								+= diver_data.param_promote_coin;
		}

		add_overlap								= CalculateDiverOverlapCount();

		if(isSkillMaxLevel(getDiversID()))
		{
			skillup_rate						= 0;
		}

		MenuUtil.LabelText(powerup_check_param, "material_select/msg_tap_here/message", 	SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_param_text"), false);
		MenuUtil.Active   (powerup_check_param, "material_select/msg_tap_here",	add_exp > 0? false: true );


		setBaseWindow(powerup_check_param, baseIndex, false);

		if(price > 0)
		{
			MenuUtil.LabelText(powerup_check_param, "btn_ok/gousei_price", price.ToString(), false);
			MenuUtil.Active(powerup_check_param, "btn_ok/gousei_price", true);
			MenuUtil.Active(powerup_check_param, "btn_ok/gousei_txt", true);
			MenuUtil.Active(powerup_check_param, "btn_ok/coin_icon", true);
			MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat", true);
			MenuUtil.Active(powerup_check_param, "material_select/get_exp", true);


			if(price > SaveData.Data.Money && !isMaxLevel(getDiversID()))
			{
				MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat_gray", true);
			}
		}
		else
		{
			MenuUtil.Active(powerup_check_param, "btn_ok/gousei_price", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/gousei_txt", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/coin_icon", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat", false);
			MenuUtil.Active(powerup_check_param, "material_select/get_exp", false);
		}

		// The exp label stays hidden in param mode whatever the price branch above did.
		MenuUtil.Active(powerup_check_param, "material_select/get_exp", false);
		MenuUtil.LabelText(powerup_check_param, "material_select/get_exp", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_get_exp") + add_exp.ToString(), false);

		// Promotions would go below zero, so the price and OK parts are hidden.
		if(promote_limit < 0)
		{
			MenuUtil.Active(powerup_check_param, "btn_ok/gousei_price", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/gousei_txt", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/coin_icon", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(powerup_check_param, "btn_ok/btn_ok_mat", false);
		}

		SubSeq++;
	}

	/// <summary>
	/// Fills a base info window (check or result screen) for the diver from getDiversID: level and
	/// next-level exp, overlap, stats, skill and both exp gauges. It also clamps add_overlap, sets
	/// add_max_level and records baseDiverID. bResult hides the "+" gain labels.
	/// </summary>
	private void setBaseWindow(GameObject parent, int baseIndex, bool bResult)
	{
		SaveData.DiverInfo diverInfo		= SaveData.GetDiverInfoIndex(getDiversID());
		if(false == SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return;

		DiversData.DiverData diver_data		= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		GameObject base_win					= parent.transform.Find("base_select_window").gameObject;

		int over_max						= diver_data.overlap_reinforce_limit_count;

		//レベルの設定
		MenuValueDisp.Init(base_win,	null, "level", "level_max",	now_lev,		diverInfo.diver_max_level + diverInfo.diver_max_level_over, "level_title",	0, false, false, null);
		SetParamText(base_win, "level_add", "+", add_lev,			bResult? false: true	);

		// Exp still missing after the estimate: with next 500, now 300 and add 100, it shows 100;
		// a level-up or a value of 0 or less shows the zero text.
		int next_level_exp					= next_exp - (now_exp + add_exp);
		if(add_lev == 0 && next_level_exp > 0)
		{
			MenuUtil.LabelText(base_win, "level_next", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_next") + next_level_exp.ToString(), false);
		}
		else
		{
			MenuUtil.LabelText(base_win, "level_next", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_next_zero"), false);
		}

		//汎用・協力獲得数の設定
		MenuUtil.LabelText(base_win, "overlap_value", diverInfo.overlap_count.ToString(), false);

		//最大値に該当するなら0にする
		if(diverInfo.overlap_count == over_max)
		{
			add_overlap						= 0;
		}
		//最大値を超える判定になったら最大値までに留める
		else if((diverInfo.overlap_count + add_overlap) >= over_max)
		{
			add_overlap						= over_max - diverInfo.overlap_count;
		}
		
		//ステータスの設定
		if(isParamMode)
		{
			// Promotions left after this selection: limit 10, 7 used and 2 chosen give 1.
			promote_limit = (diver_data.param_promote_limit_count - diverInfo.diver_param_promote_count);
			promote_limit -= materials.Count;
			if(promote_limit < 0)
			{
				MenuUtil.LabelText(base_win, "limit_count", "0", false);
			}
			else
			{
				MenuUtil.LabelText(base_win, "limit_count", promote_limit.ToString(), false);
			}

			MenuUtil.LabelText(base_win, "hp_param_value", string.Format("+{0}", diverInfo.diver_life_promote.ToString()), false);
			MenuUtil.LabelText(base_win, "atk_param_value", string.Format("+{0}", diverInfo.diver_attack_promote.ToString()), false);
			MenuUtil.LabelText(base_win, "rec_param_value", string.Format("+{0}", diverInfo.diver_heal_promote.ToString()), false);

			// Param mode shows the stats without promotions, with the promotions in separate
			// labels.
			MenuUtil.LabelText(base_win, "hp_value", (diverInfo.hp - diverInfo.diver_life_promote).ToString(), false);
			MenuUtil.LabelText(base_win, "atk_value", (diverInfo.atk - diverInfo.diver_attack_promote).ToString(), false);
			MenuUtil.LabelText(base_win, "rec_value", (diverInfo.heal - diverInfo.diver_heal_promote).ToString(), false);
		}
		else
		{
			MenuUtil.LabelText(base_win, "hp_value", diverInfo.hp.ToString(), false);
			MenuUtil.LabelText(base_win, "atk_value", diverInfo.atk.ToString(), false);
			MenuUtil.LabelText(base_win, "rec_value", diverInfo.heal.ToString(), false);
		}
		// Gains are shown as 0 rather than negative.
		SetParamText(base_win, "hp_add",	"+", Mathf.Max(0, add_hp), 					bResult? false: true);
		SetParamText(base_win, "atk_add",	"+", Mathf.Max(0, add_atk), 				bResult? false: true	);
		SetParamText(base_win, "rec_add",	"+", Mathf.Max(0, add_rec), 				bResult? false: true	);

		MenuUtil.Active(base_win, "level_next", 	isParamMode == false);
		MenuUtil.Active(base_win, "level_add", 		isParamMode == false);

		SetParamText(base_win, "overlap_add",	"+", add_overlap, 					isParamMode == false);
		// Recomputed each time because the clamped overlap gain changes it.
		add_max_level							= CalculateDiverAddMaxLevelCount(diverInfo, add_overlap);
		SetParamText(base_win, "level_max_add",	"+", add_max_level, 				isParamMode == false);
		MenuUtil.Active(base_win, "level_max_add", 	isParamMode == false);

		if(diver_data.skill_id > 0)
		{
			int skill_lv							= diverInfo.SkillLevel;
			SkillsData.SkillData skills_data		= SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[diver_data.skill_id];

			MenuUtil.LabelText(base_win, "skill_name", skills_data.name, false);
			MenuValueDisp.Init(base_win,	null, "skill_lv_value", "skill_lv_value_max",	skill_lv,				skills_data.max_lv, "skill_lv_title",	0, false, false, null);

			if(skillup_rate > 0)
			{
				MenuUtil.Active(base_win, "skill_levelup_logo", true);
				MenuUtil.Active(base_win, "skill_levelup_value", true);
				MenuUtil.LabelText(base_win, "skill_levelup_value",	skillup_rate.ToString() + "%", false);
			}
			else
			{
				MenuUtil.Active(base_win, "skill_levelup_logo", false);
				MenuUtil.Active(base_win, "skill_levelup_value", false);
			}
		}
		else
		{
			MenuUtil.LabelText(base_win, "skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_skill_no_name"), false);
			MenuUtil.Active(base_win, "skill_lv_value", false);
			MenuUtil.Active(base_win, "skill_levelup_logo", false);
			MenuUtil.Active(base_win, "skill_levelup_value", false);
		}

		// ゲージを反映
		if(base_exp < 0)
		{
			MenuUtil.Gauge(base_win, "exp_gauge/exp_gauge_main",	1.0f);
		}
		else
		{
			MenuUtil.Gauge(base_win, "exp_gauge/exp_gauge_main",	(float)(now_exp - base_exp) / (float)(next_exp - base_exp));
		}

		// ゲージを反映
		// レベルアップするゲージは100%
		if(add_lev > 0 || base_exp < 0)
		{
			MenuUtil.Gauge(base_win, "exp_gauge/exp_gauge_add",		1.0f);
		}
		else
		{
			MenuUtil.Gauge(base_win, "exp_gauge/exp_gauge_add",		(float)(now_exp + add_exp - base_exp) / (float)(next_exp - base_exp));
		}
		// おおもと記録
		baseDiverID				= diverInfo.DiverID;
	}

	/// <summary>
	/// Sums the overlap gain of the chosen materials. Each material whose master ID is in the
	/// base's overlap list adds its own overlap_count, counting at least 1 because Clamp raises 0
	/// to 1. Uses baseDiverID as last recorded and returns 0 while it is 0.
	/// </summary>
	private int CalculateDiverOverlapCount()
	{
		int add					= 0;

		if(baseDiverID == 0){ return add; }


		DiversData.DiverData diver_data_base		= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];

		foreach(int diverID in materialDiverInventoryIds)
		{
			SaveData.DiverInfo diverInfo		= SaveData.GetDiverInfoDiverInventoryId(diverID);

			foreach(int c in diver_data_base.overlap_reinforce_card_ids)
			{
				if(diverInfo.DiverID == c)
				{
					add							+= Mathf.Clamp(diverInfo.overlap_count, 1, diverInfo.overlap_count);
					break; //見つかったら強制的に抜ける
				}
			}
		}
		return add;
	}

	/// <summary>
	/// Every two overlaps give one extra max level, up to the diver's limit, minus what is already
	/// granted: overlap 3 plus gain 2 gives 5 / 2 = 2 with integer division, and with limit 4 and 1
	/// already granted the result is 1.
	/// </summary>
	private int CalculateDiverAddMaxLevelCount(SaveData.DiverInfo diverInfo, int addOverDiveCount)
	{
		int allOverCount		= Mathf.Min(
						Mathf.FloorToInt((diverInfo.overlap_count + addOverDiveCount) / 2), 
						diverInfo.diver_max_level_over_limit
					);

		int addMaxLevelCount	= allOverCount - diverInfo.diver_max_level_over;


		return addMaxLevelCount;
	}

	/// <summary>
	/// Writes prefix + value into the label and shows or hides it.
	/// </summary>
	private void SetParamText(GameObject obj, string name, string prefix, int param, bool bdisp)
	{
		MenuUtil.LabelText(obj, name, prefix + param.ToString(), false);
		MenuUtil.Active(obj, name, bdisp);
	}

	/// <summary>
	/// Fills check-screen slot index from a material inventory ID; the slot button is wired to
	/// BASE_CHECK + 3 + index whether the slot is filled or not. REMOVE leaves the slot empty after
	/// hiding its icon.
	/// </summary>
	private void setMaterialFaceIcon_InventoryId(GameObject obj, int index, int inventoryId, bool active)
	{
		string		name 					= string.Format("material_select/faceicon_tree/faceicon_connect_{0}", index + 1);
		ButtonObject btn        			= obj.transform.Find(name).GetComponent<ButtonObject>();
		
		if(btn != null)
		{
			btn.callBackParam        		= (int)POWERUP_SEQ.BASE_CHECK + 3 + index;
			btn.callBack					= selectCallback;
			btn.callBackTap					= selectCallbackTap;
		}
		
		MenuUtil.Active(obj, name + "/faceicon_for_list", active);
		if(inventoryId == (int)POWERUP_SEQ.REMOVE){ return; }
		
		SaveData.DiverInfo diverInfo
			= null;
		if(!isParamMode)
		{
			diverInfo							= SaveData.GetDiverInfoIndex(SaveData.DiverInventoryIDToIndex(inventoryId));
		}
		else
		{
			if(diversParam.Count <= 0){ return; }
			diverInfo							= SaveData.GetDiverInfoIndex(SaveData.DiverInventoryIDToIndex(inventoryId));
		}

		if(!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return;

		DiversData.DiverData diver_data			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		// One master ID is appended for each filled slot drawn.
		materials_id.Add(diverInfo.DiverID);
		
		MenuUtil.SpriteName(obj, name + "/faceicon_for_list/icon_mat",					"party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));

		string		base_name					= name + "/faceicon_for_list";
		GameObject	di							= NGUITools.AddChild((obj.transform.FindChild(base_name)).gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		MenuDiverInfo MDI						= di.GetComponent<MenuDiverInfo>();
		// The child icon's collider and UIButton are disabled so it does not take touches away
		// from the slot's own button.
		MDI.GetComponent<BoxCollider>().enabled	= false;
		MDI.GetComponent<UIButton>().enabled	= false;
		MDI.initWithDiverInfo(diverInfo, (int)MenuDiverInfo.MODE.NONE, true);
		MDI.setMiniMode();
	}

	/// <summary>
	/// Same as setMaterialFaceIcon_InventoryId, but id is a position in diversID or, in param mode,
	/// in diversParam.
	/// </summary>
	private void setMaterialFaceIcon(GameObject obj, int index, int id, bool active)
	{
		string		name 						= string.Format("material_select/faceicon_tree/faceicon_connect_{0}", index + 1);
		ButtonObject btn        				= obj.transform.Find(name).GetComponent<ButtonObject>();

		if(btn != null)
		{
			btn.callBackParam        			= (int)POWERUP_SEQ.BASE_CHECK + 3 + index;
			btn.callBack						= selectCallback;
			btn.callBackTap						= selectCallbackTap;
		}

		MenuUtil.Active(obj, name + "/faceicon_for_list", active);

		if(id == (int)POWERUP_SEQ.REMOVE){ return; }

		SaveData.DiverInfo diverInfo
			= null;
		if(!isParamMode)
		{
			diverInfo							= SaveData.GetDiverInfoIndex(diversID[id]);
		}
		else
		{
			if(diversParam.Count <= 0){ return; }
			diverInfo							= SaveData.GetDiverInfoIndex(diversParam[id]);
		}

		if(!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return;

		DiversData.DiverData diver_data			= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		materials_id.Add(diverInfo.DiverID);

		string		base_name					= name + "/faceicon_for_list";
		GameObject	di							= NGUITools.AddChild((obj.transform.FindChild(base_name)).gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		MenuDiverInfo MDI						= di.GetComponent<MenuDiverInfo>();
		MDI.GetComponent<BoxCollider>().enabled	= false;
		MDI.GetComponent<UIButton>().enabled	= false;
		MDI.initWithDiverInfo(diverInfo, (int)MenuDiverInfo.MODE.NONE, true);
		MDI.setMiniMode();
	}

	/// <summary>
	/// Sends the reinforcement request: the base's inventory ID and the materials' inventory IDs,
	/// as a normal or a parameter request depending on the mode. Buttons are locked and SubSeq
	/// advances even without a connection, so waitServerClientPowerUp continues at once in that
	/// case.
	/// </summary>
	private void initServerClientPowerUp()
	{
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			int base_index		= SaveData.DiverIndexToInventoryID(getDiversID());
			List<int> materialList = new List<int>();
			
			if(!isParamMode)
			{
				for(int i = 0; i < materialDiverInventoryIds.Count; i++){
					materialList.Add(materialDiverInventoryIds[i]);
				}
			}
			else
			{
				for(int i = 0; i < materials.Count; i++){
					int material_inventory_id = (SaveData.DiverIndexToInventoryID(diversParam[materials[i]]));
					materialList.Add(material_inventory_id);
				}
			}
			if(!isParamMode)
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_REINFORCE, base_index, materialList);
			}
			else
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DVVER_REINFORCE_PARAMETER, base_index, materialList);
			}
		}

		Menu.Instance.WaitButtonLock(true);
		SubSeq++;
	}

	private void waitServerClientPowerUp()
	{
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			// SubSeq advances once the client is idle without an error; an error opens the
			// network error popup. With no connection it advances at once, and the effect uses
			// local estimates.
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false){
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsError()){
					Menu.Instance.WaitButtonLock(false);
					callErrorPopup((int)ERROR_ID.NETWORK_ERROR);
				}
				else {
					SubSeq++;
				}
			}
		}
		else{
			SubSeq++;
		}
	}

	/// <summary>
	/// SubSeq 1 idles until selectCallback accepts OK and raises it to 2; 2 sends the request, 3
	/// waits for it, 4 unlocks buttons and starts the effect.
	/// </summary>
	private void UpdatePowerUpBaseCheck()
	{
		switch(SubSeq)
		{
			case 0:
				InitPowerUpBaseCheck();
				break;
			case 1:
				//素材選択画面へ戻る場合はここで待つ
				break;
			case 2:
				//元ダイバーが選択されて、素材情報が入力されたら通信開始
				initServerClientPowerUp();
				break;
			case 3:
				//通信終了待ち
				waitServerClientPowerUp();
				break;
			case 4:
				Menu.Instance.WaitButtonLock(false);
				ChangeScreen("go_powerup");	//合成先（powerupgoだけど、合成アニメを挟むので先にチェック画面を隠すからPU）へ
				break;

		}
	}


	/*=========================================================================================================
	//
	//  素材選択
	//
	=========================================================================================================*/
	private void InitPowerUpMaterialSelect()
	{
		if(isScreen("material_select") == false)
		{
			return;
		}

		GameObject powerup_select				= gameObject.transform.Find("../powerup_material_select(Clone)").gameObject;


		//戻るボタンコールバック
		ButtonObject btn						= powerup_select.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.MATERIAL_SELECT;
			btn.callBack						= selectCallback;
			btn.enableBack();
		}

		//次へボタンコールバック
		btn										= powerup_select.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.MATERIAL_SELECT + 1;
			btn.callBack						= selectCallback;
		}

		//リセットボタンコールバック
		btn										= powerup_select.transform.Find("btn_reset").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.MATERIAL_SELECT + 2;
			btn.callBack						= selectCallback;
		}

		//ソートボタンコールバック
		btn										= powerup_select.transform.Find("btn_sort").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.MATERIAL_SELECT + 3;
			btn.callBack						= selectCallback;
		}


		if(isParamMode)
		{
			MenuUtil.Active(powerup_select, "title/title_bg/logo_img_1", false);
			MenuUtil.Active(powerup_select, "title/title_bg/logo_img_2", true);
			//パラメータにはソートボタンがいらないだけ
			powerup_select.transform.Find("btn_sort").gameObject.GetComponent<UIPanel>().alpha = 0;
		}
		else
		{
			MenuUtil.Active(powerup_select, "title/title_bg/logo_img_1", true);
			MenuUtil.Active(powerup_select, "title/title_bg/logo_img_2", false);
		}

		//リストの更新
		GameObject list1						= powerup_select.transform.Find("scroll_offset/scroll").gameObject;
		GameObject obj_container				= list1.transform.Find("container").gameObject;

		widget									= obj_container.GetComponent<UIWidget>();
		scrollView								= list1.GetComponent<UIScrollView>();



		// A container that still has icons keeps its list, so the sort order and icons survive a
		// return to this screen.
		if(obj_container.transform.childCount == 0)
		{
			releaseDiverList();
			diversID.Clear();

			SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.RAINFORCE;	// リストは強化
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
		}

		diversParam.Clear();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);

		//素材の位置登録
		materials.Clear();
		// Chosen materials that are missing from the current list get no position.
		foreach(int i in (materialDiverInventoryIds))
		{
			int materials_id					= SaveData.DiverInventoryIDToIndex(i);
			if(!isParamMode)
			{
				for(int l = 0; l < diversID.Count; l++)
				{
					if(diversID[l] == materials_id)
					{
						materials.Add(l);
					}
				}
			}
			else
			{
				for(int l = 0; l < diversParam.Count; l++)
				{
					if(diversParam[l] == materials_id)
					{
						materials.Add(l);
					}
				}
			}
		}

		ScrollViewController ObjControl			= list1.GetComponent<ScrollViewController>();
		ObjControl.firstSetNum					= 20;
		diverListCount							= 0;

		if(!isParamMode)
		{
			checkBonusMaterial();
			// One extra item for the leading clear tile at position 0.
			ObjControl.CreateListStart(obj_container, diversID.Count + 1, callbackCreateDiverListMaterialSelect, listPos);

			GameObject pGameobject					= GameObject.Find("menu_sub_root/scroll_side");
			if(pGameobject != null)
			{
				DiverProfileScroller	pScroler	= pGameobject.GetComponent<DiverProfileScroller>();
				pScroler.CreateList(diversID);
			}
		}
		else
		{
			ObjControl.CreateListStart(obj_container, diversParam.Count + 1, callbackCreateDiverListMaterialSelect, listPos);

			GameObject pGameobject					= GameObject.Find("menu_sub_root/scroll_side");
			if(pGameobject != null)
			{
				DiverProfileScroller	pScroler	= pGameobject.GetComponent<DiverProfileScroller>();
				pScroler.CreateList(diversParam);
			}
		}

		GameObject info_none					= powerup_select.transform.Find("title/info_none").gameObject;
		// The empty-list notice follows diversID even in param mode.
		info_none.SetActive(( 0 < diversID.Count)?false:true);

		// bInit true skips the lock pass; the icons set their own error flags when they are
		// created.
		updateMaterialInfo(true);

		//ソートボタンコールバックタイトル置き換え
		MenuUtil.LabelText(powerup_select.transform.Find("btn_sort").gameObject, "sort_mat/sort_item",	MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType), false);

		//強化対象の残数がなかった時の処理
		if(isParamMode && diversParam.Count == 0)
		{
			callErrorPopup((int)ERROR_ID.NO_MATERIAL);
		}
		else
		{
			SubSeq++;
		}
	}

	/// <summary>
	/// Creation callback of the material list: it returns an existing icon when divers already has
	/// one for index, builds the clear tile at 0 with param -1, and otherwise builds the diver at
	/// list position index - 1.
	/// </summary>
	private GameObject callbackCreateDiverListMaterialSelect(GameObject parent, int index)
	{
		if(isParamMode && diversParam.Count <= 0){ return null; }

		GameObject obj							= null;
		if(divers.Count > index)
		{
			obj	= divers[index];

			return obj;
		}
		if(index == 0)
		{
			obj									= NGUITools.AddChild(parent, faceIcon);
			MenuFaceIcon di						= obj.GetComponent<MenuFaceIcon>();
			
			ButtonObject btn        	= obj.GetComponent<ButtonObject>();
			if(btn != null)
			{
				btn.callBackParam        = -1;
				btn.callBack	= selectCallback;
				btn.callBackTap	= selectCallbackTap;
			}

			di.Position(listPos(0));
			di.SetFaceIconUserID(0);
			di.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_PARTY,	false	);
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_NEW,   	false);
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_BONUS_BADGE,	false	);

			di.ResetDisp();
			divers.Add(obj);
			
			return obj;
		}

		if(!isParamMode)
		{
			obj						= setDiver(parent, listPos(index), diversID[index - 1], index - 1, (int)POWERUP_SEQ.MATERIAL_SELECT + 4, false);
		}
		else
		{
			obj						= setDiver(parent, listPos(index), diversParam[index - 1], index - 1, (int)POWERUP_SEQ.MATERIAL_SELECT + 4, false);
		}
		diverListCount ++;
		return obj;

	}

	private void UpdatePowerUpMaterialSelect()
	{
		switch(SubSeq)
		{
			case 0:
				InitPowerUpMaterialSelect();
				break;
			case 1:
				//素材選択はサーバと通信しない
				break;
		}
	}


	/*=========================================================================================================
	//
	//  合成
	//
	=========================================================================================================*/
	private void InitPowerUpGoPowerUp()
	{
		if(isScreen("go_powerup") == false)
		{
			return;
		}

		Menu.Instance.ActiveFooter(false);
		SaveData.DiverInfo diverInfo  = null;

		prd_lot						= 0;
		prd_index					= 0;
		prd_skill					= 0;
		prd_overlap					= 0;

		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			if(!isParamMode)
			{
				prd_skill			= SCAPI_DiverReinforce.Data.BASE_DIVER.skillLevel - prd_dinfo_src.SkillLevel;
				add_exp				= SCAPI_DiverReinforce.Data.BASE_DIVER.diverExpAfter - prd_dinfo_src.Exp;

				if(SCAPI_DiverReinforce.Data.RESULT_TYPE == "SUPER")
				{
					prd_lot			= 2;
				}
				else if(SCAPI_DiverReinforce.Data.RESULT_TYPE == "GREAT")
				{
					prd_lot			= 1;
				}
				else
				{
					prd_lot			= 0;
				}

				prd_overlap			= SCAPI_DiverReinforce.Data.OVERLAP_REINFORCE_DATA.diverOverlapReinforceCountChangeAmount;
			}

			prd_exp.Clear();
			// The chunks from this split are cleared below; the later split, which also receives
			// dst, is the one the effect uses.
			SingletonMonoBehaviour<ServerClientDB>.Instance.Split_Exp(prd_exp, prd_dinfo_src, add_exp, null);
		}
		diverInfo							= SaveData.GetDiverInfoIndex(getDiversID());
		baseDiverID							= diverInfo.DiverID;
		prd_dinfo_cur.Copy(prd_dinfo_src);
		prd_dinfo_dst.Copy(SaveData.GetDiverInfoIndex(getDiversID()));

		prd_exp.Clear();
		SingletonMonoBehaviour<ServerClientDB>.Instance.Split_Exp(prd_exp, prd_dinfo_src, add_exp, prd_dinfo_dst);
		// Exp is applied first, then an estimate with 0 reads back the current exp, next exp and
		// level.
		SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_Exp(getDiversID(), add_exp);
		SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(getDiversID(), 0);

		next_exp							= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp;
		now_exp								= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nowExp;
		now_lev								= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.level;
		add_exp								= 0;

		add_hp								= 0;
		add_atk								= 0;
		add_rec								= 0;
		add_lev								= 0;
		price								= 0;
		skillup_rate						= 0;

		materials_event.Clear();
		materials_back.Clear();
		if(!isParamMode)
		{
			for(int i = 0; i < materialDiverInventoryIds.Count; i++)
			{
				// Only inventory IDs above 0 are shown in the effect.
				if(materialDiverInventoryIds[i] > 0)
				{
					diverInfo					= SaveData.GetDiverInfoDiverInventoryId(materialDiverInventoryIds[i]);
					materials_back.Add(diverInfo.DiverID);
					materials_event.Add(diverInfo.DiverID);
				}
			}
		}
		else
		{
			for(int i = 0; i < materials.Count; i++)
			{
				materials_back.Add(diversParam[materials[i]]);
				diverInfo						= SaveData.GetDiverInfoIndex(diversParam[materials[i]]);
				materials_event.Add(diverInfo.DiverID);
			}
		}
		// 演出で必要な情報の退避
		baseIndex_BackInventoryID					= SaveData.DiverIndexToInventoryID(getDiversID());	// ベースのダイバーが消えたのでここで退避しておく
		materials_back.Clear();

		SubSeq++;
	}

	/// <summary>
	/// Writes the result labels: normal mode shows the animated values and their gains over the
	/// snapshot, and param mode shows the server's promoted stats and hides the exp gauge and level
	/// labels.
	/// </summary>
	private void update_param()
	{
		if(!isParamMode)
		{
			int d							= 0;

			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/hp_param_root/hp_param",			prd_dinfo_cur.hp.ToString(), false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/hp_param_root/hp_up_param",		"+" + (Mathf.Max(0, prd_dinfo_cur.hp - prd_dinfo_src.hp)).ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/attack_param_root/attack_param",	prd_dinfo_cur.atk.ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/attack_param_root/attack_up_param",	"+" + (Mathf.Max(0, prd_dinfo_cur.atk - prd_dinfo_src.atk)).ToString(), false		);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/rec_param_root/rec_param",		prd_dinfo_cur.heal.ToString(), false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/rec_param_root/rec_up_param",		"+" + (Mathf.Max(0, prd_dinfo_cur.heal - prd_dinfo_src.heal)).ToString(), false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/skill_param_root/skill_param",	prd_dinfo_cur.SkillLevel.ToString(), false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/skill_param_root/skill_up_param",	"+" + (prd_dinfo_cur.SkillLevel - prd_dinfo_src.SkillLevel).ToString(), false	);

			MenuUtil.LabelText			(prd_synthesis, "prd_success/exp_gauge/LV/lv_count_label",	prd_dinfo_cur.Level.ToString(), false);

			d							= prd_dinfo_cur.Level - prd_dinfo_src.Level;
			if(d > 0)
			{
				MenuUtil.LabelText(prd_synthesis, "prd_success/exp_gauge/LV/lv_add_label",	"+" + d.ToString(), false);
			}
			else
			{
				MenuUtil.LabelText(prd_synthesis, "prd_success/exp_gauge/LV/lv_add_label",	string.Empty, false);
			}
			MenuUtil.Active(prd_synthesis, "prd_success/result_param/ui_base/base_02",				false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param",		prd_dinfo_cur.overlap_count.ToString(), false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param",	"+" + (prd_dinfo_cur.overlap_count - prd_dinfo_src.overlap_count).ToString(), false);
		}
		else
		{
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/hp_param_root/hp_param",			(SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_life - SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote).ToString(), false);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/hp_param_root/hp_up_param",		"+" + SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote.ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/attack_param_root/attack_param",	(SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_attack - SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote).ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/attack_param_root/attack_up_param",	"+" + SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote.ToString(), false		);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/rec_param_root/rec_param",		(SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_heal - SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote).ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/rec_param_root/rec_up_param",		"+" + SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote.ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/skill_param_root/skill_param",	prd_dinfo_cur.SkillLevel.ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/skill_param_root/skill_up_param",	"+" + (prd_dinfo_cur.SkillLevel - prd_dinfo_src.SkillLevel).ToString(), false	);

			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param",		prd_dinfo_cur.overlap_count.ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param",	"+" + (prd_dinfo_cur.overlap_count - prd_dinfo_src.overlap_count).ToString(), false		);

			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/exp_gauge_BG", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/exp_gauge_frame", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/LV/lv_count_label", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/LV/lv_add_label", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/LV/lv_tex", false);
			MenuUtil.Active(prd_synthesis, "prd_success/result_param/ui_base/base_02",				false	);

			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param",		prd_dinfo_cur.overlap_count.ToString(), false	);
			MenuUtil.LabelText			(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param",	"+0", false		);
		}
	}

	/// <summary>
	/// Synthesis effect: 1 builds it, 2 waits 240 frames, 3 and 4 animate the exp gauge chunk by
	/// chunk (a tap fills it at once), 5 shows the skill gain, 6 the overlap gain, 7 waits for a
	/// tap, 8 waits 60 frames and destroys the effect, 9 requests fresh lists, and 10 finds the
	/// base again and returns to the check screen.
	/// </summary>
	private void UpdatePowerUpGoPowerUp()
	{
		switch(SubSeq)
		{
			case 0:
				InitPowerUpGoPowerUp();
				break;

			case 1:
			{
				GameObject event_scenes		= gameObject.transform.Find("../powerup_event(Clone)").gameObject;
				prd_synthesis				= NGUITools.AddChild(event_scenes, prd_synthesis_rc);
				if(RootViewController.aspect5x8) MenuUtil.WidgetSize(prd_synthesis, "prd_success/success_bg/bg_image", RootViewController.fw, RootViewController.fh);
				MenuUtil.SetInteger(prd_synthesis, "prd_success", "success", prd_lot);
				MenuUtil.SetInteger(prd_synthesis, "prd_success", "mat_count", materials_event.Count);

				DiversData.DiverData diver_data				= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];
				// Image IDs are padded to four digits: 12 becomes "chB_0012".
				MenuUtil.TextureASync(prd_synthesis, "prd_success/success_main/mat_main", "chB_" + string.Format("{0:D4}", diver_data.image_id), null, ".png");

				for(int i = 0; i < materials_event.Count; i ++)
				{
					diver_data				= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[materials_event[i]];

					string mat_name			= "";
					// Two-digit names: the first material goes to mat_01 and the tenth to mat_10.
					int k					= (i + 1);
					if(k < 10) mat_name		= "prd_success/success_mat/mat_0" + k;
					else mat_name			= "prd_success/success_mat/mat_" + k;

					GameObject obj			= prd_synthesis.transform.Find(mat_name).gameObject;
					GameObject di			= NGUITools.AddChild(obj, faceIconS);

					if(di != null)
					{
						MenuUtil.TextureASync(di, "faceicon", "chF_" + string.Format("{0:D4}", diver_data.image_id), null, ".png");
						MenuUtil.SpriteName(di, "icon_mat",		"party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));
						MenuUtil.SpriteName(di, "atb_icon",		"atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));
						MenuUtil.SpriteName(di, "atb_frame",	"atb_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));
						MenuUtil.SpriteName(di, "rare_frame",	"party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diver_data.rarity));

						SaveData.DiverInfo diverInfo	= null;
						if(!isParamMode)
						{
							diverInfo					= SaveData.GetDiverInfoDiverInventoryId(materialDiverInventoryIds[i]);
						}
						else
						{
							diverInfo					= SaveData.GetDiverInfoIndex(diversParam[materials[i]]);
						}

						if(diver_data.attribution_sub != -1)
						{
							MenuUtil.Active(di, "atb_icon_sub", true);
							MenuUtil.SpriteName(di, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution_sub));
						}
						// Parameter-growth materials get a plain frame with its own depth and gray
						// colour instead of the element frame.
						if(diver_data.category == "grow_param")
						{
							MenuUtil.Active(di, "atb_icon", false);

							MenuUtil.SpriteName(di, "rare_frame",	"atb_frame_x");

							Transform t	= di.transform.Find("rare_frame");
							t.GetComponent<UIWidget>().depth		= 12;

							MenuUtil.SpriteName(di, "atb_frame",	"party_whitemat");

							t			= di.transform.Find("atb_frame");
							t.GetComponent<UIWidget>().depth		= materials_max;
							t.gameObject.GetComponent<UISprite>().color	= Color.gray;
						}
					}
				}

				// The selections are cleared because the materials are used up by the synthesis.
				materials.Clear();
				materials_id.Clear();
				materialDiverInventoryIds.Clear();

				update_param();
				MenuUtil.SetInteger(prd_synthesis, "prd_success", "play_stat", 1);	// スタートだけ動かし,一旦停止

				SubSeq++;
				prd_count			= 240;	// 最低進行時間分,一旦停止しておく
				break;
			}
			case 2:
				prd_count			= --prd_count;
				if(prd_count <= 0)
				{
					SubSeq++;
				}
				break;
			case 3:
			{
				// ExpRange is filled for the animated copy relative to the final state, and the
				// gauge math below reads it.
				SingletonMonoBehaviour<ServerClientDB>.Instance.Range_Exp(prd_dinfo_cur, prd_dinfo_dst);

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 9);
				if(prd_exp.Count <= 0)
				{
					SubSeq			= 5;
					prd_count		= 30;
				}
				else
				{
					// Animation length in frames is the chunk's share of the level range times 60,
					// clamped to 0..60: a chunk of 150 in a 300-exp level takes 30 frames.
					prd_count		= (60 * prd_exp[prd_index])/(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp);
					prd_count		= Mathf.Clamp(prd_count, 0, 60);

					MenuUtil.Gauge(	prd_synthesis,		"prd_success/exp_gauge/exp_gauge_main",
						(float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp) / (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp),
						(float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.exp + prd_exp[prd_index] - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp) / (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp),
						prd_count,
						0
					);

					SubSeq++;
				}
				break;
			}
			case 4:
				// タッチされたら,最大まで進める
				if(Input.GetMouseButtonDown(0) == true || isParamMode)
				{
					// Param mode takes this branch every frame, so its gauge is applied at once.
					while(prd_index < prd_exp.Count)
					{
						SingletonMonoBehaviour<ServerClientDB>.Instance.Diver_Exp(prd_dinfo_cur, (int)prd_exp[prd_index], null);
						prd_index ++;
					}
					update_param();

					SingletonMonoBehaviour<ServerClientDB>.Instance.Range_Exp(prd_dinfo_cur, prd_dinfo_dst);

					MenuUtil.GaugeCancel(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main");

					if(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.maxLevel == true)
					{
						MenuUtil.Gauge(
								prd_synthesis,
								"prd_success/exp_gauge/exp_gauge_main",
								(float)1.0f
							);
					}
					else
					{
						MenuUtil.Gauge(
								prd_synthesis,
								"prd_success/exp_gauge/exp_gauge_main",
								(float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp) / (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp)
							);

					}
					SubSeq++;
					prd_count	= 30;
				}
				// それ以外は,1目盛進ませる
				else
				{
					prd_count							= --prd_count;
					if(prd_count <= 0)
					{
						// When Diver_Exp returns true for a chunk, the labels are refreshed and
						// the gauge drawn full before the next chunk starts from step 3.
						if(SingletonMonoBehaviour<ServerClientDB>.Instance.Diver_Exp(prd_dinfo_cur, (int)prd_exp[prd_index], null) == true)
						{
							update_param();
							MenuUtil.Gauge(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main",
								(float)1.0f
							);

						}
						prd_index ++;
						if(prd_index >= prd_exp.Count)
						{
							SubSeq					= 5;
							prd_count				= 30;
						}
						else
						{
							MenuUtil.SetTrigger(prd_synthesis, "prd_success", "lvup");

							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 19);
							SubSeq		= 3;
						}
					}
				}
				break;
			case 5:
				// After the countdown, the skill gain is shown as the animated level plus
				// prd_skill; the next wait is 60 frames when an overlap gain follows, otherwise
				// 30.
				if(prd_skill > 0)
				{
					prd_count						= --prd_count;
					if(prd_count <= 0)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 19);
						MenuUtil.SetTrigger(prd_synthesis, "prd_success", "skill_up");
						MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_param", (prd_dinfo_cur.SkillLevel + prd_skill).ToString(), false	);
						MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_up_param", "+" + prd_skill.ToString(), false	);
						SubSeq++;
						if(prd_overlap > 0)
						{
							prd_count		= 60;
						}
						else
						{
							prd_count		= 30;
						}
					}
				}
				else
				{
					SubSeq++;
					prd_count = 30;
				}
				break;
			case 6:
				if(prd_overlap > 0)
				{
					prd_count						= --prd_count;
					if(prd_count <= 0)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 19);
						MenuUtil.SetTrigger(prd_synthesis, "prd_success", "overlap_up");
						MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param", (prd_dinfo_cur.overlap_count + prd_overlap).ToString(), false	);
						MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param", "+" + prd_overlap.ToString(), false	);
						SubSeq++;
						prd_count		= 30;
					}
				}
				else
				{
					SubSeq++;
				}
				break;
			case 7:
				// タッチされたら,最大まで進める
				if(prd_count > 0)
				{
					prd_count--;
				}
				else
				{
					if(Input.GetMouseButtonDown(0) == true)
					{
						MenuUtil.SetInteger(prd_synthesis, "prd_success", "play_stat", 2);	// 残りを全部,再生する
						prd_count	= 60;
						SubSeq++;
					}
				}
				break;
			case 8:
				if((prd_count = --prd_count) <= 0)
				{
					UnityEngine.Object.Destroy(prd_synthesis);
					prd_synthesis = null;
					SubSeq++;
				}
				break;
			case 9:
				// Reloads the diver and party lists, since the materials are gone and the base
				// changed; step 10 waits until the client is idle.
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
				SubSeq++;
				break;
			case 10:
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false){
					// Positions changed, so the base is found again from its saved inventory ID.
					if(baseIndex_BackInventoryID > 0)
					{
						diversID.Clear();
						SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
						diversParam.Clear();
						SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);

						int index						= SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
						for(int i = 0; i < diversID.Count; i++)
						{
							if(diversID[i] == index)
							{
								baseIndex				= i;
							}
						}
					}
					Menu.Instance.ActiveFooter(true);
					if(!isParamMode)
					{
						ChangeScreen("base_check");	// リザルト画面へ遷移する
					}
					else
					{
						ChangeScreen("base_check_param");	// リザルト画面へ遷移する
					}
				}
				break;
		}
	}


	/*=========================================================================================================
	//
	//  リザルト
	//
	=========================================================================================================*/
	private void InitPowerUpResult()
	{
		if(isScreen("result") == false)
		{
			return;
		}

		SaveData.DiverInfo diverInfo  = SaveData.GetDiverInfoIndex(getDiversID());
		if(!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
			return;

		DiversData.DiverData diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];

		GameObject powerup_result				= gameObject.transform.Find("../powerup_result(Clone)").gameObject;

		//おおもとダイバーフェイスアイコンの作成
		MenuUtil.TextureASync(powerup_result, "faceicon_pos/faceicon_for_list/faceicon", "chF_" + string.Format("{0:D4}", (object)diver_data.image_id), null, ".png");
		MenuUtil.SpriteName(powerup_result, "faceicon_pos/faceicon_for_list/icon_mat",				"party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));

		setBaseWindow(powerup_result, baseIndex, true);

		//戻るボタンコールバック
		ButtonObject btn						= powerup_result.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.RESULT;
			btn.callBack						= selectCallback;
			btn.enableBack();
		}

		//次へボタンコールバック
		btn										= powerup_result.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam					= (int)POWERUP_SEQ.RESULT + 1;
			btn.callBack						= selectCallback;
		}
		SubSeq++;
	}

	private void UpdatePowerUpResult()
	{
		switch(SubSeq)
		{
			case 0:
				InitPowerUpResult();
				break;
			case 1:
				//リザルト画面はサーバと通信無し
				break;
		}
	}

	/*=========================================================================================================
	//
	//  ソート
	//
	=========================================================================================================*/
	private void InitBaseSort()
	{
		if(isScreen("base_sort") == false)
		{
			return;
		}

		GameObject popup				= gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort Script			= popup.GetComponent<MenuDiverSort>();
		//ソートボタンコールバック
		if(Script != null)
		{
			Script.callBackSortBack		=sortCallBack;
			Script.callBackParam		=(int)POWERUP_SEQ.BASE_SORT;
			Script.callBackList			=diversID;
		}
	}
	/// <summary>
	/// Sorting finishes in sortCallBack, so this state has no per-frame work.
	/// </summary>
	private void UpdatePowerUpBaseSort()
	{
	}

	/// <summary>
	/// Same popup setup tagged MATERIAL_SORT. It also records the chosen materials as diver indices
	/// (0 for a negative position) and, only when baseIndex is above 0, the base's inventory ID.
	/// </summary>
	private void InitMaterialSort()
	{
		if(isScreen("material_sort") == false)
		{
			return;
		}

		GameObject popup				= gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort Script			= popup.GetComponent<MenuDiverSort>();
		
		//ソートボタンコールバック
		if(Script != null)
		{
			Script.callBackSortBack		=sortCallBack;
			Script.callBackParam		=(int)POWERUP_SEQ.MATERIAL_SORT;
			Script.callBackList			=diversID;
		}

		if(0 < materials_back.Count )
		{
			materials_back.Clear();
		}
		
		for(int i = 0; i < materials.Count; i++)
		{
			if (materials[i] >= 0){
				materials_back.Add(diversID[materials[i]]);
			}
			else
			{
				materials_back.Add(0);
			}
		}
		
		if(0 < baseIndex)
		{
			baseIndex_BackInventoryID			= SaveData.DiverIndexToInventoryID(getDiversID());	// ベースのダイバーが消えたのでここで退避しておく
		}
	}
	private void UpdatePowerUpMaterialSort()
	{
		
	}

	/// <summary>
	/// Same steps as UpdatePowerUpBaseCheck for the parameter screen.
	/// </summary>
	private void UpdatePowerUpBaseCheckParam()
	{
		switch(SubSeq)
		{
			case 0:
				InitPowerUpBaseCheckParam();
				break;
			case 1:
				//素材選択画面へ戻る場合はここで待つ
				break;
			case 2:
				//元ダイバーが選択されて、素材情報が入力されたら通信開始
				initServerClientPowerUp();
				break;
			case 3:
				//通信終了待ち
				waitServerClientPowerUp();
				break;
			case 4:
				Menu.Instance.WaitButtonLock(false);
				ChangeScreen("go_powerup");	//合成先（powerupgoだけど、合成アニメを挟むので先にチェック画面を隠すからPU）へ
				break;

		}
	}

	/*=========================================================================================================
	//
	//  エラーポップアップ
	//
	=========================================================================================================*/
	private void InitErrorPopup()
	{
		GameObject pop					= null;
		errorSelect						= 0;

		actionButton0					= null;
		actionButton1					= null;

		switch(ErrorID)
		{
			//OKならポップアップを閉じる
			case (int)ERROR_ID.NETWORK_ERROR:
			case (int)ERROR_ID.ALL_LEVELMAX:
			case (int)ERROR_ID.ALL_LEVELMAX_DIRECT:
			case (int)ERROR_ID.ALL_LEVELMAX_CHECK:
			case (int)ERROR_ID.NO_MATERIAL:
				Menu.MenuSubRoot.OpenPopup(4);
				pop							= gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
				break;

			//YES・NO
			case (int)ERROR_ID.LEVELMAX_POPUP:
			case (int)ERROR_ID.LEVELMAX_POPUP_DIRECT:
			case (int)ERROR_ID.OVERDIVE_ONLY:
			case (int)ERROR_ID.OVERDIVE_ONLY_DIRECT:
			case (int)ERROR_ID.LEVELMAX_POPUP_CHECK:
			case (int)ERROR_ID.IN_RARE3_POPUP_CHECK:
				Menu.MenuSubRoot.OpenPopup(5);
				pop							= gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
				break;
		}

		switch(ErrorID)
		{
			case (int)ERROR_ID.NETWORK_ERROR:
				MenuUtil.LabelText(pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title"), false);
				string msg0					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt"));
				MenuUtil.LabelText(pop, "pos/txt", msg0, false);
				// Network error returns to the check screen at SubSeq 1, so its Init does not run
				// again.
				actionButton0				= delegate{ Seq = isParamMode ? (int)POWERUP_SEQ.BASE_CHECK_PARAM : (int)POWERUP_SEQ.BASE_CHECK; SubSeq = 1; };
				actionButton1				= delegate{ Seq = isParamMode ? (int)POWERUP_SEQ.BASE_CHECK_PARAM : (int)POWERUP_SEQ.BASE_CHECK; SubSeq = 1; };
				break;
			case (int)ERROR_ID.LEVELMAX_POPUP:
			case (int)ERROR_ID.LEVELMAX_POPUP_DIRECT:
			case (int)ERROR_ID.LEVELMAX_POPUP_CHECK:
				MenuUtil.LabelText(pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_max_title"), false);
				string msg1					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_max_txt"));
				MenuUtil.LabelText(pop, "pos/txt", msg1, false);
				if(ErrorID == (int)ERROR_ID.LEVELMAX_POPUP)
				{
					// No returns to base select at SubSeq 1, keeping the list; Yes suppresses
					// later level-max warnings and reopens the check screen.
					actionButton0			= delegate{ SubSeq = 1;	Seq = (int)POWERUP_SEQ.BASE_SELECT; };
					actionButton1			= delegate{ bLevelMaxSkillUpPopOFF = true;	ChangeScreen("base_check"); };
				}
				else if(ErrorID == (int)ERROR_ID.LEVELMAX_POPUP_DIRECT)
				{
					actionButton0			= delegate{ BaseDiverIndex = -1; Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu, false, 20, null); Seq = (int)POWERUP_SEQ.END; };
					actionButton1			= delegate{ bLevelMaxSkillUpPopOFF = true;	ChangeScreen("base_check"); };
				}
				else if(ErrorID == (int)ERROR_ID.LEVELMAX_POPUP_CHECK)
				{
					actionButton0			= delegate{ SubSeq = 1;	Seq = (int)POWERUP_SEQ.BASE_CHECK; };
					// Yes goes straight to SubSeq 2 and sends the request.
					actionButton1			= delegate{ bLevelMaxSkillUpPopOFF = true;	SubSeq = 2;	Seq = (int)POWERUP_SEQ.BASE_CHECK; };
				}
				break;
			case (int)ERROR_ID.ALL_LEVELMAX:
			case (int)ERROR_ID.ALL_LEVELMAX_DIRECT:
			case (int)ERROR_ID.ALL_LEVELMAX_CHECK:
				MenuUtil.LabelText(pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_max_title"), false);
				string msg2					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_all_lv_max_txt"));
				MenuUtil.LabelText(pop, "pos/txt", msg2, false);
				if(ErrorID == (int)ERROR_ID.ALL_LEVELMAX)
				{
					actionButton0			= delegate{ SubSeq = 1;	Seq = (int)POWERUP_SEQ.BASE_SELECT; };
				}
				else if(ErrorID == (int)ERROR_ID.ALL_LEVELMAX_DIRECT)
				{
					actionButton0			= delegate{ BaseDiverIndex = -1; Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu, false, 20, null); Seq = (int)POWERUP_SEQ.END; };
				}
				else if(ErrorID == (int)ERROR_ID.ALL_LEVELMAX_CHECK)
				{
					actionButton0			= delegate{ SubSeq = 1;	Seq = (int)POWERUP_SEQ.BASE_CHECK; };
				}
				break;
			case (int)ERROR_ID.IN_RARE3_POPUP_CHECK:
				MenuUtil.LabelText(pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_in_rare3_title"), false);
				string msg3					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_in_rare3_txt"));
				MenuUtil.LabelText(pop, "pos/txt", msg3, false);
				actionButton0				= delegate{ SubSeq = 1;	Seq = (int)POWERUP_SEQ.BASE_CHECK; };
				// Yes sends the request unless the base is at max level and the level-max warning
				// has not been accepted; then it opens that warning, and callErrorPopup resets
				// SubSeq to 0 so the new popup builds on the next frame.
				actionButton1				= delegate
											{ 	if(isMaxLevel(getDiversID()) == false)
											{
												Seq = (int)POWERUP_SEQ.BASE_CHECK;
												SubSeq = 2;
											}
											else if(bLevelMaxSkillUpPopOFF)
											{
												Seq = (int)POWERUP_SEQ.BASE_CHECK;
												SubSeq = 2;
											}
											else
											{
												callErrorPopup((int)ERROR_ID.LEVELMAX_POPUP_CHECK);
											}
											};
				break;

			case (int)ERROR_ID.NO_MATERIAL:
				MenuUtil.LabelText(pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "divers_param_no_material_title"), false);
				string msg4					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "divers_param_no_material_txt"));
				MenuUtil.LabelText(pop, "pos/txt", msg4, false);
				// MATERIAL_SELECT has no step 2, so the screen stays as it is without running Init
				// again.
				actionButton0				= delegate{ Seq = (int)POWERUP_SEQ.MATERIAL_SELECT; SubSeq = 2; };
				actionButton1				= delegate{ Seq = (int)POWERUP_SEQ.MATERIAL_SELECT; SubSeq = 2; };
				break;

			case (int)ERROR_ID.OVERDIVE_ONLY:
			case (int)ERROR_ID.OVERDIVE_ONLY_DIRECT:
				MenuUtil.LabelText(pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_overdive_only_title"), false);
				string msg5					= string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_overdive_only_txt"));
				MenuUtil.LabelText(pop, "pos/txt", msg5, false);
				if(ErrorID == (int)ERROR_ID.OVERDIVE_ONLY)
				{
					actionButton0			= delegate{ Seq = (int)POWERUP_SEQ.BASE_CHECK; SubSeq = 1; };
					actionButton1			= delegate{ Seq = (int)POWERUP_SEQ.BASE_CHECK; SubSeq = 2; };
				}
				else if(ErrorID == (int)ERROR_ID.OVERDIVE_ONLY_DIRECT)
				{
					actionButton0			= delegate{ BaseDiverIndex = -1; Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu, false, 20, null); Seq = (int)POWERUP_SEQ.END; };
					actionButton1			= delegate{ bLevelMaxSkillUpPopOFF = true;	ChangeScreen("base_check"); };
				}
				break;
		}

		//OKならポップアップを閉じる
		switch(ErrorID)
		{
			case (int)ERROR_ID.NETWORK_ERROR:
			case (int)ERROR_ID.ALL_LEVELMAX:
			case (int)ERROR_ID.ALL_LEVELMAX_DIRECT:
			case (int)ERROR_ID.ALL_LEVELMAX_CHECK:
			case (int)ERROR_ID.NO_MATERIAL:
				ButtonObject btn            = pop.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if(btn != null)
				{
					btn.callBackParam        = (int)POWERUP_SEQ.ERROR;
					btn.callBack	= selectCallback;
				}
				break;

			case (int)ERROR_ID.LEVELMAX_POPUP:
			case (int)ERROR_ID.LEVELMAX_POPUP_DIRECT:
			case (int)ERROR_ID.LEVELMAX_POPUP_CHECK:
			case (int)ERROR_ID.IN_RARE3_POPUP_CHECK:
			case (int)ERROR_ID.OVERDIVE_ONLY:
			case (int)ERROR_ID.OVERDIVE_ONLY_DIRECT:
				ButtonObject btn2           = pop.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if(btn2 != null)
				{
					btn2.callBackParam        = (int)POWERUP_SEQ.ERROR;
					btn2.callBack	= selectCallback;
				}
				btn2                        	= pop.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if(btn2 != null)
				{
					btn2.callBackParam        = (int)POWERUP_SEQ.ERROR + 1;
					btn2.callBack	= selectCallback;
				}
				break;

		}
		SubSeq++;
	}

	/// <summary>
	/// SubSeq 1 waits for a button; selectCallback moves it to 2, where the stored action runs.
	/// </summary>
	private void UpdateErrorPopup()
	{
		switch(SubSeq)
		{
			case 0:
				InitErrorPopup();
				break;
			case 1:
				break;
			case 2:
				switch(errorSelect)
				{
					case (int)POWERUP_SEQ.ERROR:
						if(actionButton0 != null)
						{
							actionButton0();
						}
						break;
					case (int)POWERUP_SEQ.ERROR + 1:
						if(actionButton1 != null)
						{
							actionButton1();
						}
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Switches to the popup state at step 0, so InitErrorPopup runs on the next Update.
	/// </summary>
	private void callErrorPopup(int error_id)
	{
		ErrorID = error_id;
		Seq = (int)POWERUP_SEQ.ERROR;
		SubSeq = 0;
	}

	/*=========================================================================================================
	//
	//  コールバック用
	//
	=========================================================================================================*/
	private void sortCallBack(int idx, int param, List<int> lists)
	{
		if(lists != null)
		{
			if(param == (int)POWERUP_SEQ.MATERIAL_SORT)
			{
				GameObject powerup_select	= gameObject.transform.Find("../powerup_material_select(Clone)").gameObject;
				GameObject list1			= powerup_select.transform.Find("scroll_offset/scroll").gameObject;
				GameObject obj_container	= list1.transform.Find("container").gameObject;

				//素材の位置修正
				materials.Clear();
				materials_id.Clear();

				foreach(int i in (materialDiverInventoryIds))
				{
					int material_index	= SaveData.DiverInventoryIDToIndex(i);
					for(int l = 0; l < diversID.Count; l++)
					{
						if(diversID[l] == material_index)
						{
							materials.Add(l);
						}
					}
				}

				//ベースの修正
				int baseDiverId				= SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
				bool bFinded				= false;
				for(int i = 0; i < diversID.Count; i++)
				{
					if(diversID[i] == baseDiverId)
					{
						baseIndex			= i;
						bFinded				= true;
						break;
					}
				}
				if(bFinded == false)	{ baseIndex	= -1; }

				GameObject info_none		= powerup_select.transform.Find("title/info_none").gameObject;
				info_none.SetActive(( 0 < diversID.Count)?false:true);

				releaseDiverList();

				ScrollViewController ObjControl		= list1.GetComponent<ScrollViewController>();
				ObjControl.firstSetNum				= 20;
				diverListCount						= 0;
				checkBonusMaterial();
				
				ObjControl.CreateListStart(obj_container, diversID.Count + 1, callbackCreateDiverListMaterialSelect, listPos);

				updateMaterialInfo(true);

				Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
				SubSeq = 1;
			}
			else //BASE_SORTの場合
			{
				GameObject select_powerup					= gameObject.transform.Find("../diver_select(Clone)").gameObject;
				MenuDiverSelect Script						= select_powerup.GetComponent<MenuDiverSelect>();
				GameObject obj_scroll						= Script.getScrollViewObject();
				GameObject obj_container					= Script.getScrollGridObject();

				//ソート用タイトルボタン更新
				Script.setSortTitle();

				if(param == (int)POWERUP_SEQ.BASE_SORT)
				{
					releaseDiverList();

					ScrollViewController obj_control		= obj_scroll.GetComponent<ScrollViewController>();
					
					obj_control.firstSetNum					= 20;
					diverListCount							= 0;
					checkBonusMaterial();
					obj_control.CreateListStart(obj_container, diversID.Count, callbackCreateDiverListBaseSelect, listPos);
					Seq	= (int)POWERUP_SEQ.BASE_SELECT;
					SubSeq = 1;

				}

				//情報無しの処理
				Script.showSortNoneMessage(( 0 < diversID.Count)?false:true);
			}

			scrollView.ResetPosition();
			scrollView.UpdateScrollbars(true);
		}
		Menu.MenuSubRoot.ClosePopup();
	}



	/*=========================================================================================================
	//
	//  コールバック用
	//
	=========================================================================================================*/
	private void selectCallback(int idx, int param)
	{
		if(Menu.MenuSubRoot.IsMoveMenu())	//演出中なら無視する
		{
			return;
		}

		if(Seq == (int)POWERUP_SEQ.WAITE){	return;	}

		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		//エラーポップアップ共通ボタン
		if((param >= (int)POWERUP_SEQ.ERROR && param < (int)POWERUP_SEQ.WAITE))
		{
			if(Seq != (int)POWERUP_SEQ.ERROR){	return;	}

			//ここで登録しただけでは上手くいかないので、決定した時点で代入する。
			errorSelect		= param;
			Menu.MenuSubRoot.ClosePopup();
			SetWait((int)POWERUP_SEQ.ERROR, 20);
			SubSeq++;

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
		}
		//リセットボタン
		else if(param == (int)POWERUP_SEQ.REMOVE)
		{
			// Releases the slot tapped on the check screen if it is still valid, otherwise the
			// last chosen material.
			if(Seq != (int)POWERUP_SEQ.MATERIAL_SELECT){	return;	}
			if(materialsIndex != -1 && materialsIndex < materials.Count)
			{
				int releaseIndex	= materials[materialsIndex];

				releaseMaterial(releaseIndex);

				updateMaterialInfo(false);
				materialsIndex		= -1;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
			else if(materials.Count > 0)
			{
				int releaseIndex	= materials[materials.Count - 1];

				releaseMaterial(releaseIndex);
				updateMaterialInfo(false);
				materialsIndex		= -1;
				
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
		}
		//切り替えボタン
		else if(param == (int)POWERUP_SEQ.BASE_CHECK_PARAM)
		{
			SaveData.Data.bSwitchPramTab		= !SaveData.Data.bSwitchPramTab;
			materials.Clear();
			materialDiverInventoryIds.Clear();
			ChangeScreen("base_check_param");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
		}
		else if(param == (int)POWERUP_SEQ.BASE_CHECK_PARAM + 1)
		{
			SaveData.Data.bSwitchPramTab		= !SaveData.Data.bSwitchPramTab;
			materials.Clear();
			materialDiverInventoryIds.Clear();
			ChangeScreen("base_check");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
		}
		else if(param == (int)POWERUP_SEQ.BASE_CHECK_PARAM + 2)
		{
			// Back from the parameter check returns to base select with the parameter tab kept.
			SaveData.Data.bSwitchPramTab		= true;
			materials.Clear();
			materialDiverInventoryIds.Clear();
			ChangeScreen("base_select");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
		}
		//ベースセレクト専用項目
		else if(param >= (int)POWERUP_SEQ.BASE_SELECT && param < (int)POWERUP_SEQ.BASE_CHECK)
		{
			if(Menu.MenuSubRoot.IsPopupActive()){	return;	}
			if(Seq != (int)POWERUP_SEQ.BASE_SELECT){	return;	}

			// Base select: back returns to the diver list, + 1 opens sorting and any higher value
			// is a diver at position param - 2.
			if(param == (int)POWERUP_SEQ.BASE_SELECT)
			{
				ChangeScreen("back_to_party");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
			else if(param == ( 1 + (int)POWERUP_SEQ.BASE_SELECT))
			{
				ChangeScreen("base_sort");	//ポップアップ起動
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 0);
			}
			else
			{
				int index					= param - ( 2 + (int)POWERUP_SEQ.BASE_SELECT);
				if (MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversID[index]), (int)DIVER.CATEGORY.BATTLE) == true
				 && IsSelectableForBase(diversID[index]) == true)
				{
					//これはベースを選択する前に判定しておくのが重要
					if(isMaxLevel(diversID[index]) && isSkillMaxLevel(diversID[index]))
					{
						isBaseMaxLeveAndlSkill	= true;
					}
					else
					{
						isBaseMaxLeveAndlSkill	= false;
					}

					//同じく判定、こちらはパラメータ強化ダイバーの押せなくする処理
					if(isPromoteLimitZero(diversID[index]))
					{
						isBaseParamLimitZero	= true;
					}
					else
					{
						isBaseParamLimitZero	= false;
					}


					// The saved tab decides which check screen the new base opens.
					if(SaveData.Data.bSwitchPramTab == false)
					{
						baseIndex						= index;
						baseIndex_BackInventoryID		= SaveData.DiverIndexToInventoryID(diversID[index]);
						ChangeScreen("base_check");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
					}
					else
					{
						baseIndex						= index;
						baseIndex_BackInventoryID		= SaveData.DiverIndexToInventoryID(diversID[index]);
						ChangeScreen("base_check_param");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
					}
				}
			}
		}
		//ベースチェック画面専用項目
		else if(param >= (int)POWERUP_SEQ.BASE_CHECK && param < (int)POWERUP_SEQ.MATERIAL_SELECT)
		{
			if(Menu.MenuSubRoot.IsPopupActive()){	return;	}
			if(isParamMode)
			{
				if(Seq != (int)POWERUP_SEQ.BASE_CHECK_PARAM){	return;	}
			}
			else
			{
				if(Seq != (int)POWERUP_SEQ.BASE_CHECK){	return;	}
			}

			if(param == (int)POWERUP_SEQ.BASE_CHECK)
			{
				// A preset base means the session started from another menu, so back returns there
				// and ends this state machine.
				if(BaseDiverIndex != -1)
				{
					BaseDiverIndex = -1;
					Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu, false, 20, null);
					Seq = (int)POWERUP_SEQ.END;
				}
				else
				{
					ChangeScreen("base_select");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
			else if(param == ((int)POWERUP_SEQ.BASE_CHECK + 1))
			{
				// OK is accepted only at idle step 1; raising SubSeq to 2 starts the request on
				// the next Update.
				if(SubSeq == 1)
				{
					//強化に使われる数は一個以上必要で、理想合成の価格を超えたら強化出来ない処理
					if(isParamMode == false)
					{
						// Normal mode needs at least one material and enough money. A base at
						// level and skill max gets the overdive warning; a base below max level
						// gets the rare-material warning or proceeds; a base at level max with
						// skill room needs the accepted level-max warning first.
						if(materialDiverInventoryIds.Count > 0 && price <= SaveData.Data.Money)
						{
							if(isMaxLevel(getDiversID()) && isSkillMaxLevel(getDiversID()))
							{
								if(materialDiverInventoryIds.Count > 0 && price <= SaveData.Data.Money)
								{
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
									callErrorPopup((int)ERROR_ID.OVERDIVE_ONLY);
								}
							}
							else if(!isMaxLevel(getDiversID()))
							{
								if(isListInRareDiver())
								{
									callErrorPopup((int)ERROR_ID.IN_RARE3_POPUP_CHECK);
								}
								else
								{
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
									SubSeq++;
								}
							}
							else if(!isSkillMaxLevel(getDiversID()))
							{
								if(bLevelMaxSkillUpPopOFF)
								{
									if(isListInRareDiver())
									{
										callErrorPopup((int)ERROR_ID.IN_RARE3_POPUP_CHECK);
									}
									else
									{
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
										SubSeq++;
									}
								}
								else
								{
									callErrorPopup((int)ERROR_ID.LEVELMAX_POPUP_CHECK);
								}
							}
							else
							{
								callErrorPopup((int)ERROR_ID.ALL_LEVELMAX_CHECK);
							}
						}
					}
					else
					{
						// Param mode proceeds on the same material and money condition without
						// popups.
						if(materialDiverInventoryIds.Count > 0 && price <= SaveData.Data.Money)
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
							SubSeq++;
						}
					}
				}
			}
			else if(param == ((int)POWERUP_SEQ.BASE_CHECK + 2))
			{
				if(BaseDiverIndex != -1)
				{
					BaseDiverIndex = -1;
					Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu, false, 20, null);
					Seq = (int)POWERUP_SEQ.END;
				}
				else
				{
					ChangeScreen("base_select");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 0);
				}
			}
			else
			{
				// A slot tap opens material select remembering the slot: 10005 is slot 2.
				int index						= param - ( 3 + (int)POWERUP_SEQ.BASE_CHECK); 
				materialsIndex					= index;
				ChangeScreen("material_select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 0);
			}
		}
		//素材セレクト画面専用項目
		else if(param >= (int)POWERUP_SEQ.MATERIAL_SELECT && param < (int)POWERUP_SEQ.GO_POWERUP)
		{
			if(Menu.MenuSubRoot.IsPopupActive()){	return;	}
			if(Seq != (int)POWERUP_SEQ.MATERIAL_SELECT){	return;	}

			if(param == (int)POWERUP_SEQ.MATERIAL_SELECT){
				if(!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
			else if(param == (int)POWERUP_SEQ.MATERIAL_SELECT + 1){
				if(!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 0);
			}
			else if(param == (int)POWERUP_SEQ.MATERIAL_SELECT+2){
				resetMaterial();
				updateMaterialInfo(false);
				materialsIndex		= -1;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
			else if(param == (int)POWERUP_SEQ.MATERIAL_SELECT + 3){
				ChangeScreen("material_sort");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 0);
			}
			else
			{
				// Position in the material list: param 20007 is position 3.
				int index						= param - ((int)POWERUP_SEQ.MATERIAL_SELECT + 4);
				if(!isParamMode)
				{
					// The base, party members, the leader and unsellable divers are ignored
					// without feedback.
					if(baseIndex != index)
					{
						if(MenuUtil.CheckPartyAll(diversID[index]) == false
						&& MenuUtil.IsLeaderDiver(diversID[index]) == false
						&& IsSell(diversID[index]))
						{
							//ベースが上昇値リストに存在するダイバーセレクトで、レベルマックス・スキルマックスな必須項目が足りていないなら数値埋め込みのみ
							if(isBaseMaxLeveAndlSkill)
							{
								foreach(int c in sameMaterial)
								{
									if(c == diversID[index])
									{
										materialsIndex	= -1;
										// A tap toggles the diver: it is added when it passes
										// checkMaterial and the money check, otherwise released;
										// releaseMaterial does nothing for a diver that was not
										// chosen.
										if(checkMaterial(index) == false && IsDiverMoneyOver(diversID[index]) == false)
										{
											registMaterial(index);
											SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
										}
										else
										{
											releaseMaterial(index);
											SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
										}
										updateMaterialInfo(false);
										break; //見つかったら強制的に抜ける
									}
								}
							}
							else
							{
								materialsIndex	= -1;
								if(checkMaterial(index) == false && IsDiverMoneyOver(diversID[index]) == false)
								{
									registMaterial(index);
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
								}
								else
								{
									releaseMaterial(index);
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
								}
								updateMaterialInfo(false);
							}
						}
					}
				}
				else
				{
					if(MenuUtil.CheckPartyAll(diversParam[index]) == false
					&& IsSell(diversParam[index])
					&& isBaseParamLimitZero == false)
					{
						materialsIndex		= -1;
						SaveData.DiverInfo diverInfo  = SaveData.GetDiverInfoIndex(getDiversID());
						if(!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID))
							return;

						DiversData.DiverData diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
						// A local promote_limit is computed here. A diver is added only while
						// promotions left exceed the number chosen: with 3 left and 3 chosen, the
						// next tap releases instead.
						int promote_limit				= (diver_data.param_promote_limit_count - diverInfo.diver_param_promote_count);
						if(checkMaterial(index) == false && IsDiverMoneyOver(diversParam[index]) == false && promote_limit > materials.Count)
						{
							registMaterial(index);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.MENU, 2);
						}
						else
						{
							releaseMaterial(index);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
						}
						updateMaterialInfo(false);
					}
				}
			}
		}
		//理想合成フェーズ
		else if(param >= (int)POWERUP_SEQ.GO_POWERUP && param < (int)POWERUP_SEQ.RESULT)
		{
		}
		//リザルト画面専用項目
		else if(param >= (int)POWERUP_SEQ.RESULT && param < (int)POWERUP_SEQ.BASE_SORT)
		{
			if(Seq != (int)POWERUP_SEQ.RESULT){	return;	}
			if(param == (int)POWERUP_SEQ.RESULT){
				//タブによってチェック画面を切り替え、それ以外で呼びだされたときの対処を含む
				if(!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 1);
			}
			else if(param == (int)POWERUP_SEQ.RESULT + 1){
				if(!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SOUND_SE.RESULT, 0);
			}
		}
	}



	/*=========================================================================================================
	//
	//  コールバック用2
	//
	=========================================================================================================*/
	private void selectCallbackTap(int idx, int param)
	{
		if(Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())	//演出中なら無視する
		{
			return;
		}

		if(param >= (int)POWERUP_SEQ.BASE_SELECT + 2 && param < (int)POWERUP_SEQ.BASE_CHECK)
		{
			if(Seq != (int)POWERUP_SEQ.BASE_SELECT){	return;	}
			
			int index						= param - ((int)POWERUP_SEQ.BASE_SELECT + 2);
			Menu.MenuSubRoot.OpenProfileUserIndex(diversID[index], true, true, callBackProfile);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if(param >= (int)POWERUP_SEQ.BASE_CHECK + 2 && param < (int)POWERUP_SEQ.MATERIAL_SELECT)
		{
			if(Seq != (int)POWERUP_SEQ.BASE_CHECK && Seq != (int)POWERUP_SEQ.BASE_CHECK_PARAM){	return;	}

			if(param == (int)POWERUP_SEQ.BASE_CHECK + 2)
			{
				Menu.MenuSubRoot.OpenProfileUserIndex(getDiversID(), false, false, null);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else if(param >= (int)POWERUP_SEQ.BASE_CHECK + 3) //素材を選ぶ欄のダイバーアイコンだけ反応するように変更
			{
				int index					= param - ( 3 + (int)POWERUP_SEQ.BASE_CHECK);
				// Empty slots and positions no longer in the list open nothing.
				if(index < materials.Count && materials[index] >= 0)
				{
					int diverID				= isParamMode? diversParam[materials[index]] : diversID[materials[index]];
					Menu.MenuSubRoot.OpenProfileUserIndex(diverID, false, false, null);

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
		}
		else if(param >= (int)POWERUP_SEQ.MATERIAL_SELECT + 4 && param < (int)POWERUP_SEQ.GO_POWERUP)
		{
			if(Seq != (int)POWERUP_SEQ.MATERIAL_SELECT){	return;	}

			int index						= param - ((int)POWERUP_SEQ.MATERIAL_SELECT + 4);

			if(!isParamMode)
			{
				Menu.MenuSubRoot.OpenProfileUserIndex(diversID[index], true, true, callBackProfile);
			}
			else
			{
				Menu.MenuSubRoot.OpenProfileUserIndex(diversParam[index], true, true, callBackProfile);
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	/// <summary>
	/// Runs when an editable profile closes and refreshes lock flags. In material select, a diver
	/// that became locked is released and disabled, the badges are renumbered, the totals are
	/// refreshed and the save data is written.
	/// </summary>
	private void callBackProfile(int idx, int param)
	{
		switch(Seq)
		{
			case (int)POWERUP_SEQ.BASE_SELECT:
				foreach(GameObject obj in divers)
				{
					MenuFaceIcon face_icon			= obj.GetComponent<MenuFaceIcon>();
					int find						= face_icon.DiverFindIndex;
					SaveData.DiverInfo diverInfo	= SaveData.GetDiverInfoIndex(find);
					face_icon.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_LOCK, diverInfo.bLock);
				}
				break;
			case (int)POWERUP_SEQ.BASE_CHECK:
				break;
			case (int)POWERUP_SEQ.MATERIAL_SELECT:
				foreach(GameObject obj in divers)
				{
					MenuFaceIcon face_icon			= obj.GetComponent<MenuFaceIcon>();
					int find						= face_icon.DiverFindIndex;
					SaveData.DiverInfo diverInfo	= SaveData.GetDiverInfoIndex(find);

					if(diverInfo.bLock)
					{
						for(int i = 0; i < materials.Count; i++)
						{
							int index				= materials[i];
							if(index >= 0 && find == diversID[index])
							{
								releaseMaterial(index);
								break;
							}
						}
						face_icon.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_ERROR, true);
						face_icon.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_LOCK, true);
					}
					else
					{
						face_icon.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_LOCK, false);
					}
				}
				SetSelectNumAll();
				updateMaterialInfo(false);
				SaveData.Save();
				break;
			default: break;
		}
		Menu.MenuSubRoot.ClosePopup();
	}


	/*=========================================================================================================
	//
	//  ダイバーデータ取得
	//
	=========================================================================================================*/
	private bool isMaxLevel(int diverID)
	{
		return SaveData.IsDiverLevelMax(diverID);
	}

	private bool isSkillMaxLevel(int diverID)
	{
		return SaveData.IsSkillLevelMax(diverID);
	}

	private bool isMaxOverlap(int diverID)
	{
		return SaveData.IsDiverOverlapMax(diverID);
	}

	private bool isPromoteLimitZero(int diverID)
	{
		return SaveData.IsPromoteLimitZero(diverID);
	}

	/// <summary>
	/// Collects the chosen materials as diver indices and asks MenuUtil.CheckListInRareDiver about
	/// them; negative positions are skipped.
	/// </summary>
	private bool isListInRareDiver()
	{
		List<int> list	= new List<int>();

		foreach(int index in materials)
		{
			if(!isParamMode)
			{
				if(index >= 0)
				{
					list.Add(diversID[index]);
				}
			}
			else
			{
				if(index >= 0)
				{
					list.Add(diversParam[index]);
				}
			}
		}

		bool ret		= MenuUtil.CheckListInRareDiver(list);
		list.Clear();
		return ret;
	}

	/*=========================================================================================================
	//
	//  素材用配列に登録
	//
	=========================================================================================================*/
	private bool checkMaterial(int index)
	{
		for (int i = 0; i < materials.Count; i++)
		{
			if (index == materials[i])
			{
				return true;
			}
		}

		if(!isParamMode)
		{
			if(MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversID[index]), material_category) == false)
			{
				return true;
			}
		}
		else
		{
			if(MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversParam[index]), material_category) == true)
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Adds the position and its inventory ID while fewer than 10 are chosen; the icon's badge
	/// shows the new count, so the third pick shows 3.
	/// </summary>
	private void registMaterial(int index)
	{
		if(materialDiverInventoryIds.Count < materials_max)
		{
			materials.Add(index);

			if(!isParamMode)
			{
				materialDiverInventoryIds.Add(SaveData.DiverIndexToInventoryID(diversID[index]));
			}
			else
			{
				materialDiverInventoryIds.Add(SaveData.DiverIndexToInventoryID(diversParam[index]));
			}
			MenuUtil.Active            (divers[index + 1], "badge_select_root", true);
			MenuUtil.LabelText         (divers[index + 1], "badge_select_root/pos/value",	
				string.Format("{0}",materialDiverInventoryIds.Count), 		 false);

			updateBonusMaterial();
		}
	}
	
	/// <summary>
	/// Renumbers every chosen icon from its inventory ID's order: after the second of three is
	/// released, the former third shows 2.
	/// </summary>
	private void SetSelectNumAll()
	{
		for(int i = 0; i < materials.Count; i++)
		{
			int index						= materials[i];
			if(index + 1 < divers.Count)
			{
				int inventoryId				= SaveData.DiverIndexToInventoryID(isParamMode? diversParam[index] : diversID[index]);
				MenuUtil.Active            (divers[index + 1], "badge_select_root", true);
				MenuUtil.LabelText         (divers[index + 1], "badge_select_root/pos/value",	
					string.Format("{0}", materialDiverInventoryIds.IndexOf(inventoryId) + 1),		 false);
			}
		}
		updateBonusMaterial();
	}
	
	/// <summary>
	/// Gives a newly created icon its badge number when its position is chosen; an ID not in the
	/// inventory list would show 0.
	/// </summary>
	private void SetSelectNum(GameObject obj, int index)
	{
		for(int i = 0; i < materials.Count; i++)
		{
			int materials_index				= materials[i];
			if(materials_index == index)
			{
				int inventoryId				= SaveData.DiverIndexToInventoryID(isParamMode? diversParam[materials_index] : diversID[materials_index]);
				MenuUtil.Active            (obj, "badge_select_root", true);
				MenuUtil.LabelText         (obj, "badge_select_root/pos/value",	
					string.Format("{0}", materialDiverInventoryIds.IndexOf(inventoryId) + 1),	 false);
			}
		}
		updateBonusMaterial();
	}

	/// <summary>
	/// Clears the badge, removes the first matching position and every matching inventory ID, then
	/// renumbers the rest.
	/// </summary>
	private void releaseMaterial(int index)
	{
		bool IsChange			= false;
		for(int i = 0; i < materials.Count; i++)
		{
			if(index == materials[i])
			{
				MenuUtil.Active            (divers[index + 1], "badge_select_root", false);
				materials.RemoveAt(i);
				IsChange		= true;
				if(!isParamMode)
				{
					materialDiverInventoryIds.RemoveAll(inventoryId => inventoryId == SaveData.DiverIndexToInventoryID(diversID[index]));
				}
				else
				{
					materialDiverInventoryIds.RemoveAll(inventoryId => inventoryId == SaveData.DiverIndexToInventoryID(diversParam[index]));
				}
				
				break;
			}
		}

		if(IsChange)
		{
			SetSelectNumAll();
		}
	}

	/// <summary>
	/// Clears all badges and every selection list, then refreshes the bonus badges.
	/// </summary>
	private void resetMaterial()
	{
		for(int i = 0; i < materials.Count; i++)
		{
			int index						= materials[i];
			MenuUtil.Active(divers[index + 1], "badge_select_root", 		false);
		}
		materials.Clear();
		materials_id.Clear();
		materialDiverInventoryIds.Clear();

		updateBonusMaterial();
	}


	/*=========================================================================================================
	//
	//  ボーナス素材
	//
	=========================================================================================================*/
	private void checkBonusMaterial()
	{
		if(!isParamMode)
		{
			List<int> materials	= new List<int>();
			for(int i = 0; i < this.materials.Count; i++)
			{
				materials.Add(diversID[this.materials[i]]);
			}
			if(baseIndex >= 0)
			{
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonus(getDiversID(), materials);

				if(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID)
				{
					bonusMaterialIndex = materials[SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID_index];
				}
				else
				{
					bonusMaterialIndex = -1;
				}
			}
		}
	}

	/// <summary>
	/// Recomputes the bonus material and applies the same badge rule as setDiver to every icon in
	/// divers.
	/// </summary>
	private void updateBonusMaterial()
	{
		checkBonusMaterial();

		for(int i=0; i<divers.Count; i++)
		{
			bool isBonus			= false;
			MenuFaceIcon di			= divers[i].GetComponent<MenuFaceIcon>();
			if(bonusMaterialIndex >= 0)
			{
				if(di.DiverFindIndex == bonusMaterialIndex)
				{
					isBonus			= true;
				}
			}
			else if(baseIndex >= 0 && getDiversID() != di.DiverFindIndex && baseDiverID == di.DiverID)
			{
				isBonus			= true;
			}
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_BONUS_BADGE, isBonus);
		}
	}

	//追加できなくなるを個別で設定出来るようにする
	private void updateMaterialInfo(bool bInit)
	{
		materialsExp				= 0;
		materialsPrice				= 0;

		updateIndex();
		GameObject powerup_select	= gameObject.transform.Find("../powerup_material_select(Clone)").gameObject;

		if(!isParamMode)
		{
			List<int> materialIDs = new List<int>();
			for(int i = 0; i < materials_max; i++)
			{
				if(i < materialDiverInventoryIds.Count){
					int diverId	= SaveData.DiverInventoryIdToDiverId(materialDiverInventoryIds[i]);
					SingletonMonoBehaviour<ServerClientDB>.Instance.EStimateExpRainforceInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds[i]);
					materialIDs.Add(diverId);
					materialsPrice			+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
					materialsExp			+= SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.result;
				}
			}
			SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonusInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds);

			materialsExp				= (int)(materialsExp * SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.rate);

	
			MenuUtil.LabelText         (powerup_select, "compose_info/money/money_value",	materialsPrice.ToString(), false);
			MenuUtil.LabelText         (powerup_select, "compose_info/exp/exp_value",		materialsExp.ToString(), false);
		}
		else
		{
			DiversData.DiverData diver_data = null;
			SaveData.DiverInfo diverInfo    = null;
			materialsPrice					= 0;
			foreach(int index in materials)
			{
				diverInfo					= SaveData.GetDiverInfoIndex(diversParam[index]);
				diver_data					= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
				materialsPrice				+= diver_data.param_promote_coin;
			}

			MenuUtil.LabelText         (powerup_select, "compose_info/money/money_value",	materialsPrice.ToString(), false);
			MenuUtil.Active            (powerup_select, "compose_info/exp/exp_value",		false	);
			MenuUtil.Active            (powerup_select, "compose_info/exp/exp_logo",		false	);
		}

		if(!bInit)
		{
			if(materialsPrice <= SaveData.Data.Money)
			{
				diverSelectLockAll(false);
			}
			else
			{
				diverSelectLockAll(true);
			}
		}
	}

	private void diverSelectLockAll(bool value)
	{
		// Starts at 1 to skip the clear tile; icon i shows list position i - 1.
		for(int i = 1; i < divers.Count; i++)
		{
			if(i < divers.Count)
			{
				diverSelectLock(divers[i], i - 1, value);
			}
		}
	}

	/// <summary>
	/// true disables the icon outright; false re-evaluates the same rules as setDiver for the entry
	/// at list position index.
	/// </summary>
	private void diverSelectLock(GameObject obj, int index, bool value)
	{
		if(value)
		{
			MenuFaceIcon di					= obj.GetComponent<MenuFaceIcon>();
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_ERROR, true);
		}
		else
		{
			int diversIndex					= 0;
			if(!isParamMode)
			{
				diversIndex					= diversID[index];

			}
			else
			{
				diversIndex					= diversParam[index];
			}

			MenuFaceIcon di					= obj.GetComponent<MenuFaceIcon>();
			bool isErr						= false;
			if(baseIndex == index)
			{
				isErr						= true;
			}
			if(MenuUtil.CheckPartyAll(diversIndex) == true)
			{
				isErr						= true;
			}
			if (MenuUtil.IsLeaderDiver(diversIndex) == true)
			{
				isErr						= true;
			}

			if(!isParamMode)
			{
				if(MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversIndex), material_category) == false)
				{
					isErr					= true;
				}

				//ベースのダイバーの状態がレベルメックスかつスキルマックスならば、そのベースダイバーと上昇値が等しいダイバー
				//以外はエラーにする
				if(isBaseMaxLeveAndlSkill)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
					isErr						= true;
					foreach(int c in sameMaterial)
					{
						//上昇値が等しいダイバーはエラーを外す
						if(c == diversIndex)
						{
							isErr				= false;
						}
					}
					//ベースに選択しているダイバーは押せないように。
					if(baseIndex == index)
					{
						isErr					= true;
					}
				}
			}
			else
			{
				isErr							= true;
				if(MenuUtil.isParamCategory(SaveData.DiverIndexToDiverID(diversIndex)))
				{
					isErr						= false;
				}
				if(isBaseParamLimitZero)
				{
					isErr						= true;
				}
			}
			if(IsDiverMoneyOver(diversIndex) == true)
			{
				isErr							= true;
			}
			if(IsSell(diversIndex) == false)
			{
				isErr							= true;
			}
			di.SetActive(MenuFaceIcon.ONLY_VIEW_ID.FACE_ICON_FLAG_ERROR, isErr);
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}

	/*=========================================================================================================
	//
	//  Divers素材リストに登録出来ないパターン
	//
	//  ・既に選択したダイバーは登録出来ない
	//  ・所持コインを超える場合は登録出来ない
	//
	=========================================================================================================*/
	private bool  IsDiverMoneyOver(int diverID)
	{
		if(!isParamMode)
		{
			for(int i = 0; i < materials.Count; i++)
			{
				if(diverID == diversID[materials[i]]) { return true; }
			}
			
			//コインのチェック
			if(0 < baseIndex)
			{
				// Only when baseIndex is above 0 is a new estimate made; otherwise the price is
				// read from ExpResult as the last estimate left it.
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(getDiversID(), diverID);
			}
			int price = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price; 
			if(materialsPrice + price <= SaveData.Data.Money) { return false; }
			return true;
		}

		for(int i = 0; i < materials.Count; i++)
		{
			if(diverID == diversParam[materials[i]]) { return true; }
		}
		
		//コインのチェック
		SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(getDiversID(), diverID);
		DiversData.DiverData diver_data = MenuUtil.GetDiverData(diverID);
		int param_price = diver_data.param_promote_coin; 
		if(materialsPrice + param_price <= SaveData.Data.Money) { return false; }
		return true;
	}


	/*=========================================================================================================
	//
	//  内部処理
	//
	=========================================================================================================*/
	private void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)POWERUP_SEQ.WAITE;
	}

	/// <summary>
	/// Ignored during a wait. Screen tags switch the menu and set Seq with SubSeq 0, so the
	/// screen's Init runs once its menu task is active; the sort tags open the popup and set it up
	/// at once, leaving Seq unchanged.
	/// </summary>
	private void ChangeScreen(string tag)
	{
		if(Seq == (int)POWERUP_SEQ.WAITE){	return;	}
		if(tag == "base_select")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.POWER_UP_BASE, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.BASE_SELECT;
		}
		else if(tag == "base_check")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.POWER_UP, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.BASE_CHECK;
			Menu.MenuSubRoot.hideItemResources();
		}
		else if(tag == "base_check_param")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.DIVERS_PARAM_POWER_UP, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.BASE_CHECK_PARAM;
		}
		else if(tag == "material_select")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.POWER_UP_MATERIAL, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.MATERIAL_SELECT;
		}
		else if(tag == "back_to_party")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.DIVER_LIST, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.END;
		}
		else if(tag == "go_powerup")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.POWER_UP_GO, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.GO_POWERUP;
		}
		else if(tag == "result")
		{
			Menu.MenuSubRoot.ChangeMenu(MENU.POWER_UP_RESULT, false, 20, null);
			SubSeq  = 0;
			Seq     = (int)POWERUP_SEQ.RESULT;
		}
		else if(tag == "base_sort")
		{
			Menu.MenuSubRoot.OpenPopup(1);
			InitBaseSort();
		}
		else if(tag == "material_sort")
		{
			Menu.MenuSubRoot.OpenPopup(1);
			InitMaterialSort();
		}
	}

	/// <summary>
	/// Tells whether the menu task for tag is active; the sort tags are always treated as ready,
	/// and an unknown tag tests menu 0.
	/// </summary>
	private bool isScreen(string tag)
	{
		int menuIndex = 0;
		if(tag == "base_select")
		{
			menuIndex = MENU.POWER_UP_BASE;
		}
		else if(tag == "base_check")
		{
			menuIndex = MENU.POWER_UP;
		}
		else if(tag == "base_check_param")
		{
			menuIndex = MENU.DIVERS_PARAM_POWER_UP;
		}
		else if(tag == "material_select")
		{
			menuIndex = MENU.POWER_UP_MATERIAL;
		}
		else if(tag == "back_to_party")
		{
			menuIndex = MENU.DIVER_LIST;
		}
		else if(tag == "go_powerup")
		{
			menuIndex = MENU.POWER_UP_GO;
		}
		else if(tag == "result")
		{
			menuIndex = MENU.POWER_UP_RESULT;
		}
		else if(tag == "base_sort")
		{
			return true;
		}
		else if(tag == "material_sort")
		{
			return true;
		}

		return Menu.MenuSubRoot.IsMenuTask(menuIndex);
	}

	/// <summary>
	/// Base diver index: the list position when set, else the saved inventory ID, else 0.
	/// </summary>
	private int getDiversID()
	{
		int diverID = 0;
		if(0 <= baseIndex)
		{
			diverID = diversID[baseIndex];
		}
		else if(0 < baseIndex_BackInventoryID)
		{
			diverID = SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
		}
		return diverID;
	}

	/// <summary>
	/// Finds the base again from its saved inventory ID; baseIndex is unchanged when the base is
	/// not in the list.
	/// </summary>
	private void updateIndex()
	{
		int baseDiverId				= SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
		for(int i=0; i<diversID.Count; i++)
		{
			if(diversID[i] == baseDiverId)
			{
				baseIndex		= i;
			}
		}
	}

	//ベースセレクトの中身が最大値のディバーを弾くための判定メソッド
	private bool IsSelectableForBase(int _diverId)
	{
		// The base tab rejects divers at level, skill and overlap max; the parameter tab rejects
		// divers with no promotions left.
		if(SaveData.Data.bSwitchPramTab == false)
		{
			if(isMaxLevel(_diverId) && isSkillMaxLevel(_diverId) && isMaxOverlap(_diverId))
			{
				return false;
			}
		}
		else
		{
			//パラメータ強化限界値が0であれば、何がなんでも選択できるようにしない。
			if(isPromoteLimitZero(_diverId))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Maps the chosen inventory IDs to positions in diversID in selection order; IDs not in the
	/// list are skipped.
	/// </summary>
	private void setMaterialInventoryToMaterials()
	{
		materials.Clear();
		for(int i = 0; i < materialDiverInventoryIds.Count; i++)
		{
			int materials_id	= SaveData.DiverInventoryIDToIndex(materialDiverInventoryIds[i]);
			for(int l = 0; l < diversID.Count; l++)
			{
				if(diversID[l] == materials_id)
				{
					materials.Add(l);
				}
			}
		}
	}
}
