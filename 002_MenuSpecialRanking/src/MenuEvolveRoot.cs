/*
 * Runs the diver evolution menu: the player picks a base diver from a grid, reviews the material
 * divers its recipe needs, sends the evolve request to the server, watches the evolution animation
 * and returns to the list. Update drives a two-level state machine in which Seq holds an
 * EVOLVE_SEQ stage and SubSeq steps through it; each Init method does one-time setup and then
 * advances SubSeq. Button params fall into the same numeric ranges as EVOLVE_SEQ, so
 * selectCallback routes a press by range and ignores it unless Seq is in that stage. SetWait parks
 * the machine in WAITE for some frames before resuming. diversID, baseIndex and materials are
 * shared by all stages, and materials is rebuilt from the base diver's recipe each time the check
 * screen initialises.
 */
using System;
using System.Xml.Schema;
using System.Collections.Generic;
using UnityEngine;

public class MenuEvolveRoot : MonoBehaviour {



	/// <summary>
	/// Face icon objects created by setDiver for the grid that is shown now; releaseDiverList
	/// destroys them and empties the list before the grid is rebuilt.
	/// </summary>
	public List<GameObject> divers = new List<GameObject>();
	/// <summary>
	/// Diver indices as passed to SaveData.GetDiverInfoIndex, in display order. baseIndex and
	/// MaterialInfo.diverIndex hold positions in this list, not its values.
	/// </summary>
	public List<int> diversID = new List<int>();


	/// <summary>
	/// One material slot. diverIndex is the position in diversID of an owned diver picked to be
	/// consumed, or -1 when none qualifies; diverID is the diver ID the recipe asks for, and 0
	/// marks an empty slot.
	/// </summary>
	public class MaterialInfo {
		public int diverIndex = -1;
		public int diverID = -1;
		public MaterialInfo() {}
		~MaterialInfo() {}
		public void Set(int index, int id) {
			diverIndex = index;
			diverID = id;
		}
	}

	/// <summary>
	/// Filled in slot order by setEvolveMaterial. It has five entries after InitEvolveBaseCheck,
	/// and the check methods read it by slot number 0 to 4.
	/// </summary>
	public List<MaterialInfo> materials = new List<MaterialInfo>();
	/// <summary>
	/// Diver IDs of the materials actually sent with the request. InitEvolveEventStart shows one
	/// icon per entry.
	/// </summary>
	public List<int> materials_event = new List<int>();

	/// <summary>
	/// Holds an EVOLVE_SEQ value as an int. Values with no case in Update, such as END, leave the
	/// machine idle.
	/// </summary>
	private int		Seq;
	/// <summary>
	/// Stage that Update restores when a WAITE countdown runs out.
	/// </summary>
	private int		BackSeq;
	/// <summary>
	/// Step within the current stage. ChangeScreen resets it to 0 so that the stage's Init method
	/// runs again.
	/// </summary>
	private int		SubSeq;
	public  int		WaitCount;

	/// <summary>
	/// Grid layout read by listPos: five columns, 120 units apart horizontally and 150 units down
	/// per row, starting at (-256, -80).
	/// </summary>
	private int grid_x = 5; 
	private float grid_dx = 120;
	private float grid_dy = -150;
	private float grid_sx = -256;
	private float grid_sy = -80;


	/// <summary>
	/// Stage identifiers, which also open the param ranges for buttons. Each stage owns the params
	/// from its value up to the next stage's value. The error popup uses -10 and -9, the base
	/// select screen uses 0 (back), 1 (sort) and 2 onward (grid icons), and the check screen uses
	/// 1000 to 1003 plus 1004 to 1008 for the five material slots.
	/// </summary>
	public enum EVOLVE_SEQ
	{
		ERROR			= -10,
		WAITE			= -1,
		BASE_SELECT		= 0,
		BASE_CHECK		= 1000,
		MATERIAL_ST		= 1004,
		DETAIL			= 2000,
		EVENT			= 3000,
		RESULT			= 4000,
		SORT			= 5000,
		END				= 99999,
	}
	/// <summary>
	/// Diver ID (not an index) of the chosen base, used by the evolution animation for the base
	/// image.
	/// </summary>
	public int	baseDiverID		= -1;
	/// <summary>
	/// Position in diversID of the chosen base diver, or -1 when none is chosen.
	/// </summary>
	public int	baseIndex 		= -1;
	/// <summary>
	/// Diver ID the base turns into. A value of 0 or less skips building the result showcase and
	/// profile.
	/// </summary>
	public int	evolveDiverID 	= 0;
	/// <summary>
	/// Money the evolution costs, compared against SaveData.Data.Money by isMoney.
	/// </summary>
	public int	evolveCost 		= 0;
	/// <summary>
	/// Frame countdown for the event stage, set to 300 and then 200. A tap during the event sets it
	/// to 0 so the countdown ends at once.
	/// </summary>
	public int evolve_count;
	/// <summary>
	/// Base diver stats recorded before the request is sent; InitEvolveResult2 uses them to build
	/// the evolved diver's profile.
	/// </summary>
	public int prevBaseDiverOverlap = 0;
	public int prevBaseDiverParam1 = 0;
	public int prevBaseDiverParam2 = 0;
	public int prevBaseDiverParam3 = 0;
	/// <summary>
	/// Inventory ID of the base diver, set on the check screen and again just before the request.
	/// GetSkillLevel maps it back to an index.
	/// </summary>
	int	baseInventory = 0;
	GameObject faceIcon = null;
	GameObject faceIconS = null;
	GameObject evolveEventObj = null;
	GameObject diverProfile = null;
	/// <summary>
	/// Set by ChangeScreen: true shows the base as it is, and false shows the projected evolved
	/// diver.
	/// </summary>
	bool	bBeforeProfile = false;
	/// <summary>
	/// ERROR_ID value of the popup being shown.
	/// </summary>
	int ErrorID = 0;
	/// <summary>
	/// Actions for the two popup buttons, chosen by InitErrorPopup and run by UpdateErrorPopup once
	/// the popup has closed.
	/// </summary>
	Action	actionButton0 = null;
	Action	actionButton1 = null;
	/// <summary>
	/// 0 or 1, worked out in selectCallback as the pressed button's param minus EVOLVE_SEQ.ERROR.
	/// </summary>
	int ErrorSelect = 0;
	/// <summary>
	/// Recipe for the gem route. InitEvolveBaseCheck fills slots 0 to 3 with the base's own diver
	/// ID. Slot 4 keeps the 0 set at allocation, so it counts as empty.
	/// </summary>
	int[] evolve_gem_card;
	float scrollNowPosY = 0;
	/// <summary>
	/// Set by selectCallback for event-stage presses and cleared at the end of every Update, so
	/// only a press since the previous Update counts.
	/// </summary>
	bool isTouch = false;
	/// <summary>
	/// Taken from the diver select screen in InitEvolveBaseSelect. setDiver resizes these, so that
	/// Init must run before any icon is created.
	/// </summary>
	UIScrollView scrollView;
	UIWidget widget;
	public enum ERROR_ID
	{
		NONE = 0,
		NETWORK_ERROR,
		EVOLVE_PARTY_COST_OVER,
		EVOLVE_LOCK_ITEM,
	};

	/// <summary>
	/// Static, so the values outlive this component. Other menus set BaseDiverIndex to open this
	/// screen with a base already chosen, with -1 meaning none. While it is set, back buttons
	/// return to menu BaseDiverIndexPrevMenu.
	/// </summary>
	[SerializeField][HideInInspector] static public int BaseDiverIndexPrevMenu = 0;
	[SerializeField][HideInInspector] static public int BaseDiverIndex = -1;
	[SerializeField] GameObject _preFabFaceIcon;

	// Use this for initialization
	void Awake () {
		// Puts the state machine at BASE_SELECT step 0 and allocates the five-slot gem recipe
		// before Start picks the first screen.
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;

		baseIndex 		= -1;
		evolveDiverID 	= 0;
		evolveCost 		= 0;
		evolve_gem_card = new int[5];
	}

	void Start()
	{
		// faceIcon is the prefab for grid entries, and faceIconS the simpler one used for material
		// icons in the animation.
		faceIcon = Resources.Load( "menu/menu_common/faceicon_for_list_v2" ) as GameObject;
		faceIconS = Resources.Load( "menu/menu_common/faceicon_for_list_simple" ) as GameObject;
		
		baseIndex = -1;
		// With a preselected base, the default-order list is rebuilt and searched for the entry
		// whose value equals BaseDiverIndex. If one is found, the list screen is skipped and the
		// check screen opens directly.
		if( BaseDiverIndex != -1 ){
			diversID.Clear();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.setDefaultDiverList( diversID );
			for( int i=0; i<diversID.Count; i++ ){
				if( diversID[i] == BaseDiverIndex ){
					baseIndex = i;
					break;
				}
			}
		}
		if( baseIndex != -1 ){
			ChangeScreen( "base_check" );
		}
		else{
			ChangeScreen( "base_select" );
		}
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
	}

	void Update () {
		switch( Seq ){
			// WaitCount is decremented before the test, so SetWait(Seq, 30) resumes on the 31st
			// Update: 30 falls to 0 over 30 frames, and the next frame gives -1.
			case (int)EVOLVE_SEQ.WAITE:
				if( (WaitCount -= 1) < 0 ){
					Seq = BackSeq;
					WaitCount = 0;
				}
				break;
			case (int)EVOLVE_SEQ.ERROR:
				UpdateErrorPopup();
				break;
			case (int)EVOLVE_SEQ.BASE_SELECT:
				UpdateEvolveBaseSelect();
				break;
			case (int)EVOLVE_SEQ.BASE_CHECK:
				UpdateEvolveBaseCheck();
				break;
			case (int)EVOLVE_SEQ.DETAIL:
				UpdateEvolveDetail();
				break;
			case (int)EVOLVE_SEQ.EVENT:
				UpdateEvolveEvent();
				break;
			case (int)EVOLVE_SEQ.RESULT:
				UpdateEvolveResult();
				break;
			case (int)EVOLVE_SEQ.SORT:
				UpdateEvolveSort();
				break;
		}
		// Cleared after the stage has run, so a press counts for one frame only.
		isTouch = false;
	}

	/// <summary>
	/// Builds the error popup in three passes over ErrorID: open a one- or two-button popup, fill
	/// its texts and pick the button actions, then wire the buttons. The popup is found by its
	/// clone name as a sibling of this object, so OpenPopup must have created it under the same
	/// parent.
	/// </summary>
	void InitErrorPopup()
	{
		GameObject popup = null;

		ErrorSelect = 0;
		actionButton0 = null;
		actionButton1 = null;

		switch( ErrorID )
		{
			case (int)ERROR_ID.EVOLVE_PARTY_COST_OVER:
			case (int)ERROR_ID.EVOLVE_LOCK_ITEM:
				Menu.MenuSubRoot.OpenPopup( (int)MenuSubRoot.PopupID.POPUP_2BTN, null, false );
				popup = gameObject.transform.Find( "../common_popup_2btn(Clone)" ).gameObject;
				break;
			case (int)ERROR_ID.NETWORK_ERROR:
			default:
				Menu.MenuSubRoot.OpenPopup( (int)MenuSubRoot.PopupID.POPUP_1BTN, null, false );
				popup = gameObject.transform.Find( "../common_popup_1btn(Clone)" ).gameObject;
				break;
		}

		switch( ErrorID )
		{
			case (int)ERROR_ID.EVOLVE_PARTY_COST_OVER:
				MenuUtil.LabelText( popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ev_party_cost_over_title"), false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ev_party_cost_over_text"), false );
				// "No" goes back to the idle check screen (SubSeq 1). "Yes" moves on to the server
				// request (SubSeq 2), unless the base or a material is locked, in which case the
				// lock popup follows.
				actionButton0 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
				actionButton1 = () => { 
					bool isUnLockOk = isUnLockCheckOk();
					if( isUnLockOk == false ){
						callErrorPopup( (int)ERROR_ID.EVOLVE_LOCK_ITEM );
					}else{
						Seq = (int)EVOLVE_SEQ.BASE_CHECK;
						SubSeq = 2;
					}
				};
				break;
			case (int)ERROR_ID.EVOLVE_LOCK_ITEM:
				MenuUtil.LabelText( popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ev_lock_item_title"), false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ev_lock_item_text"), false );
				actionButton0 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
				actionButton1 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 2; };
				break;
			case (int)ERROR_ID.NETWORK_ERROR:
			default:
				MenuUtil.LabelText( popup, "pos/title_txt",	SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pr_error_net_title"), false );
				// Formatted with no arguments, so the message text is used as it is.
				string text = String.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","pr_error_net_txt"), new object[0] );
				MenuUtil.LabelText( popup, "pos/txt",		text, false );
				actionButton0 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
				actionButton1 = () => { Seq = (int)EVOLVE_SEQ.BASE_CHECK; SubSeq = 1; };
				break;
		}

		switch( ErrorID )
		{
			case (int)ERROR_ID.EVOLVE_PARTY_COST_OVER:
				// Button params -10 and -9 give ErrorSelect 0 and 1 once selectCallback subtracts
				// EVOLVE_SEQ.ERROR.
				ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if( button != null ){
					button.callBackParam	= (int)EVOLVE_SEQ.ERROR;
					button.callBack			= selectCallback;
				}
				button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if( button != null ){
					button.callBackParam	= (int)EVOLVE_SEQ.ERROR + 1;
					button.callBack			= selectCallback;
				}
				break;
			case (int)ERROR_ID.EVOLVE_LOCK_ITEM:
				ButtonObject button2 = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if( button2 != null ){
					button2.callBackParam	= (int)EVOLVE_SEQ.ERROR;
					button2.callBack		= selectCallback;
				}
				button2 = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if( button2 != null ){
					button2.callBackParam	= (int)EVOLVE_SEQ.ERROR + 1;
					button2.callBack		= selectCallback;
				}
				break;
			case (int)ERROR_ID.NETWORK_ERROR:
			default:
				ButtonObject button3 = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if( button3 != null ){
					button3.callBackParam	= (int)EVOLVE_SEQ.ERROR;
					button3.callBack		= selectCallback;
				}
				break;
		}
		// SubSeq 1 waits for selectCallback to take a button press.
		SubSeq++;
	}

	/// <summary>
	/// Step 0 locks the menu tabs and builds the popup. Step 1 idles until selectCallback closes
	/// the popup, waits 20 frames and advances. Step 2 unlocks the tabs and runs the chosen action,
	/// which moves Seq out of ERROR, so the action runs once.
	/// </summary>
	void UpdateErrorPopup( )
	{
		switch( SubSeq ){
			case 0:
				Menu.Instance.MenuTabLock = true;
				InitErrorPopup();
				break;
			case 1:
				break;
			case 2:
				Menu.Instance.MenuTabLock = false;
				switch( ErrorSelect )
				{
					case 0:
						if( actionButton0 != null ){ actionButton0(); }
						break;
					case 1:
						if( actionButton1 != null ){ actionButton1(); }
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Entry point for showing an error. Step 0 of UpdateErrorPopup builds the popup on the next
	/// Update.
	/// </summary>
	void callErrorPopup( int error_id )
	{
		ErrorID = error_id;
		Seq = (int)EVOLVE_SEQ.ERROR;
		SubSeq = 0;
	}

	/// <summary>
	/// Maps a list position to a grid position. For num 7: column 7 % 5 = 2 and row 7 / 5 = 1,
	/// which gives x = 2*120 - 256 = -16 and y = 1*-150 - 80 = -230.
	/// </summary>
	Vector3 listPos( int num )
	{
		int pointX = num % grid_x;
		int pointY = num / grid_x;

		return new Vector3(
				 pointX * grid_dx + grid_sx,
				 pointY * grid_dy + grid_sy,
				0.0f
		);
	}
	
	/// <summary>
	/// Called by ScrollViewController for each grid position. It passes offset 2, so icon button
	/// params start at 2 and selectCallback gets the list position back as param - 2.
	/// </summary>
	GameObject callbackCreateDiverListBaseSelect( GameObject parent, int index )
	{
		GameObject obj = null;
		if( 0 < diversID.Count ){
			obj = setDiver( parent, listPos(index), diversID[index], index, 2 );
		}
		return obj;
	}

	/// <summary>
	/// Destroys every grid icon and empties divers so the grid can be rebuilt from scratch.
	/// </summary>
	void releaseDiverList()
	{
		for( int i=0; i<divers.Count; i++ ){
			Destroy(divers[i]);
		}
		divers.Clear();
	}

	/// <summary>
	/// Creates one grid icon, or returns null when the master diver data has no entry for this
	/// diver. The button param is offsetIndex + index, and both the press and the tap callbacks are
	/// wired.
	/// </summary>
	GameObject setDiver( GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex )
	{
		SaveData.DiverInfo	diver = SaveData.GetDiverInfoIndex(diverIndex);
		if( !RootController.Instance.diverData.DiverSets.ContainsKey(diver.DiverID) ){
			return null;
		}

		GameObject obj = NGUITools.AddChild( listView, faceIcon );

		MenuFaceIcon faceCont = obj.GetComponent<MenuFaceIcon>();

		ButtonObject btnObj = obj.GetComponent<ButtonObject>();
		if( btnObj != null ){
			btnObj.callBackParam	= offsetIndex + index;
			btnObj.callBack			= selectCallback;
			btnObj.callBackTap		= selectCallbackTap;
		}

		faceCont.Position( pos );
		faceCont.SetFaceIconUserID( diverIndex );
		faceCont.ChangeSubDispSortID( (int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType );

		// パーティメンバー
		bool partyFlag = MenuUtil.CheckPartyAll( diverIndex ) || MenuUtil.IsLeaderDiver( diverIndex );
		faceCont.SetActive( (int)MenuFaceIcon.Elements.PARTY, partyFlag );

		faceCont.SetActive( (int)MenuFaceIcon.Elements.NEW, (SaveData.CheckNewDiverIndex( diverIndex )) );

		faceCont.ResetDisp();

		bool active = false;
		// The UNABLE overlay goes on only when the diver can evolve by neither the normal route
		// nor the gem route.
		if( !isEvolve( diverIndex ) ){
			active = true;
		}
		if( isGemEvolve( diverIndex ) ){
			active = false;
		}

		if( active ){
			faceCont.SetActive( (int)MenuFaceIcon.Elements.UNABLE, true );
		}else{
			faceCont.SetActive( (int)MenuFaceIcon.Elements.UNABLE, false );
		}

		// ロック
		faceCont.SetActive( (int)MenuFaceIcon.Elements.LOCK, diver.bLock );

		faceCont.DiverFindIndex = diverIndex;

		divers.Add( obj );
		
		// Grows the scroll content to reach the lowest icon made so far. An icon at y = -230 makes
		// the height 230 + 150 = 380, with a fixed width of 600.
		int h = (int)Mathf.Abs( pos.y );
		int t = (int)Mathf.Abs( grid_dy );
		widget.SetDimensions( 600, h + t );
		scrollView.UpdateScrollbars(true);

		return obj;
	}

	/// <summary>
	/// Returns without advancing SubSeq until the base select menu is the active task, so Update
	/// retries it each frame while the menu transition runs.
	/// </summary>
	void InitEvolveBaseSelect()
	{
		if( isScreen( "base_select" ) == false ){
			return;
		}

		GameObject evolveSetObj = gameObject.transform.Find( "../diver_select(Clone)" ).gameObject;

		MenuDiverSelect	evolveRoot = evolveSetObj.GetComponent<MenuDiverSelect>();

		GameObject scrollViewObject = evolveRoot.getScrollViewObject();
		GameObject scrollGridObject = evolveRoot.getScrollGridObject();
		widget		= evolveRoot.getWidget();
		scrollView		= evolveRoot.getScrollView();

		evolveRoot.setPageTitle( MenuDiverType.Evolve );
		// Params 1 and 0 match BASE_SELECT+1 (sort) and BASE_SELECT (back) in selectCallback.
		evolveRoot.setSortButton( selectCallback, 1 );
		evolveRoot.setBackButton( selectCallback, 0 );

		// Clears the chosen base and rebuilds diversID in the EVOLVE sort category before the grid
		// is created from it.
		baseIndex = -1;
		diversID.Clear();
		releaseDiverList();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.EVOLVE;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory( diversID );

		ScrollViewController scrollController = scrollViewObject.GetComponent<ScrollViewController>();
		scrollController.firstSetNum = 20;
		// The controller builds the grid with callbackCreateDiverListBaseSelect and listPos,
		// setting 20 entries first.
		scrollController.CreateListStart( scrollGridObject, diversID.Count, callbackCreateDiverListBaseSelect, listPos );

		// The side profile scroller is optional and is filled from the same list when it exists.
		GameObject sideObj = UnityEngine.GameObject.Find( "menu_sub_root/scroll_side" );
		if( sideObj != null )
		{
			DiverProfileScroller profile = sideObj.GetComponent<DiverProfileScroller>();
			profile.CreateList(diversID,null);
		}

		// Drops material picks from any earlier base so they can't carry over.
		materials.Clear();

		evolveRoot.setSortTitle();
		// Shows the "none" message only when the list is empty.
		evolveRoot.showSortNoneMessage( (0 < diversID.Count) ? false : true );
		SubSeq++;
	}

	void UpdateEvolveBaseSelect()
	{
		switch( SubSeq ){
			case 0:
				InitEvolveBaseSelect();
				break;
			case 1:
				break;
		}
	}

	/// <summary>
	/// Builds the check screen for diversID[baseIndex]. Like the select screen, it waits for its
	/// menu to become active. The buttons are wired before baseIndex is checked, so back works even
	/// with no base. A base with param_promote_evolve_flag == 1 uses the gem route (its own ID as
	/// material, promote target and cost). Any other base uses its recipe in evolve_card.
	/// </summary>
	void InitEvolveBaseCheck()
	{
		if( isScreen( "base_check" ) == false ){
			return;
		}

		GameObject obj = gameObject.transform.Find( "../evolve_check(Clone)" ).gameObject;

		ButtonObject btnObj = obj.transform.Find( "btn_back" ).GetComponent<ButtonObject>();
		if( btnObj != null ){
			btnObj.callBackParam	= (int)EVOLVE_SEQ.BASE_CHECK;
			btnObj.callBack			= selectCallback;
			btnObj.enableBack();
		}
		btnObj = obj.transform.Find( "btn_ok" ).GetComponent<ButtonObject>();
		if( btnObj != null ){
			// 1001 to 1003 are BASE_CHECK+1 to +3: evolve, show the evolved profile and show the
			// current profile.
			btnObj.callBackParam	= 1001;
			btnObj.callBack			= selectCallback;
		}
		btnObj = obj.transform.Find( "btn_detail" ).GetComponent<ButtonObject>();
		if( btnObj != null ){
			btnObj.callBackParam	= 1002;
			btnObj.callBack			= selectCallback;
		}
		btnObj = obj.transform.Find( "btn_detail_before" ).GetComponent<ButtonObject>();
		if( btnObj != null ){
			btnObj.callBackParam	= 1003;
			btnObj.callBack			= selectCallback;
		}

		if( baseIndex == -1 ){
			// Without a base, SubSeq stays 0 and this step repeats each frame.
			return;
		}

		SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diversID[baseIndex]);
		DiversData.DiverData baseData = RootController.Instance.diverData.DiverSets[diver.DiverID];
		baseDiverID = diver.DiverID;

		if( baseData.param_promote_evolve_flag == 1 ){
			evolveDiverID = baseData.param_promote_evolve_id;
			evolveCost = baseData.param_promote_evolve_cost;

			// Gem route: four copies of the base's own diver ID as materials. setEvolveMaterial
			// fills materials in slot order and picks owned copies other than the base.
			for( int i=0; i<4; i++ ){
				evolve_gem_card[i] = diver.DiverID;
			}

			materials.Clear();
			for( int i=0; i<5; i++ ){
				setEvolveMaterial( i, evolve_gem_card[i] );
			}

			// BEFORE
			MenuUtil.TextureASync( obj, "diver_images/before/diver_tex", "chB_" + String.Format("{0:D4}", baseData.image_id), null, ".png" );
			// Evolution pips for the current diver; the AFTER block below draws them for the
			// target diver.
			setEvolveStatus( obj, diver.DiverID, false );
			// AFTER
			if( baseData.param_promote_evolve_id > 0 )
			{
				DiversData.DiverData data = RootController.Instance.diverData.DiverSets[baseData.param_promote_evolve_id];
				MenuUtil.TextureASync( obj, "diver_images/after/diver_tex", "chB_" + String.Format("{0:D4}", data.image_id), null, ".png" );
				MenuUtil.TextureASync( obj, "diver_images/after/after_mask/diver_tex_mask", "chB_" + String.Format("{0:D4}", data.image_id), null, ".png" );
				MenuUtil.Active( obj, "diver_images/after/after_mask", (SaveData.CheckNewDiverID(baseData.param_promote_evolve_id)) ? true : false );
				setEvolveStatus( obj, baseData.param_promote_evolve_id, true );
			}

			// Records the base's inventory ID for GetSkillLevel.
			baseInventory = SaveData.DiverIndexToInventoryID( diversID[baseIndex] );
			// materials has five entries here, so each slot gets an icon unless its diver ID is 0.
			for( int i=0; i<5; i++ ){
				if( i < materials.Count ){
					setMaterialIcon(obj, i, materials[i], true );
				}else{
					setMaterialIcon(obj, i, null, false);
				}
			}
			// Each slot button gets param MATERIAL_ST + i, and selectCallbackTap opens that
			// material's profile.
			for( int i=0; i<5; i++ ){
				string tag = String.Format("material_select/faceicon_tree/faceicon_connect_{0}",(i+1));
				Transform tr = obj.transform.Find( tag );
				if( tr )
				{
					btnObj = obj.transform.Find( tag ).GetComponent<ButtonObject>();
					if( btnObj != null ){
						btnObj.callBackParam	= (int)EVOLVE_SEQ.MATERIAL_ST + i;
						btnObj.callBack			= selectCallbackTap;
						btnObj.callBackTap		= selectCallbackTap;
					}
				}
			}

			MenuUtil.LabelText( obj, "money/money_value", SaveData.Data.Money.ToString(), false );
			MenuUtil.LabelText( obj, "btn_ok/gousei_price", evolveCost.ToString(), false );

			// isOK is true when the gem material check fails.
			bool
			isOK  = false;

			// キャンディー
			if( !isEvolveGemCheckOk(diversID[baseIndex]) ){ isOK = true; }

			// The OK button is grayed when materials are missing or money is short. The message
			// line stays visible only when money is enough, so with materials missing and money
			// short it is hidden again.
			if( isOK || !isMoney() )
			{
				MenuUtil.Active( obj, "btn_ok/btn_ok_mat_gray", true );
				if( isOK ) {
					MenuUtil.Active( obj, "material_select/info_txt", true );
					MenuUtil.LabelText( obj, "material_select/info_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","er_title"), false );
				}
				MenuUtil.Active( obj, "material_select/info_txt", (!isMoney()) ? false : true );
			}
			else
			{
				MenuUtil.Active( obj, "btn_ok/btn_ok_mat_gray", false );
				MenuUtil.Active( obj, "material_select/info_txt", false );
				MenuUtil.Active( obj, "material_select/use_diver", false );
			}
		}
		else{
			// Normal route: the target, cost and material list come from the base's evolve_*
			// fields.
			evolveDiverID = baseData.evolve_id;
			evolveCost = baseData.evolve_cost;

			materials.Clear();
			for( int i=0; i<5; i++ ){
				setEvolveMaterial( i, baseData.evolve_card[i] );
			}

			// BEFORE
			MenuUtil.TextureASync( obj, "diver_images/before/diver_tex", "chB_" + String.Format("{0:D4}", baseData.image_id), null, ".png" );
			setEvolveStatus( obj, diver.DiverID, false );
			// AFTER
			if( baseData.evolve_id > 0 )
			{
				DiversData.DiverData data = RootController.Instance.diverData.DiverSets[baseData.evolve_id];
				MenuUtil.TextureASync( obj, "diver_images/after/diver_tex", "chB_" + String.Format("{0:D4}", data.image_id), null, ".png" );
				MenuUtil.TextureASync( obj, "diver_images/after/after_mask/diver_tex_mask", "chB_" + String.Format("{0:D4}", data.image_id), null, ".png" );
				MenuUtil.Active( obj, "diver_images/after/after_mask", (SaveData.CheckNewDiverID(baseData.evolve_id)) ? true : false );
				setEvolveStatus( obj, baseData.evolve_id, true );
			}

			baseInventory = SaveData.DiverIndexToInventoryID( diversID[baseIndex] );
			for( int i=0; i<5; i++ ){
				if( i < materials.Count ){
					setMaterialIcon(obj, i, materials[i], true );
				}else{
					setMaterialIcon(obj, i, null, false);
				}
			}
			for( int i=0; i<5; i++ ){
				string tag = String.Format("material_select/faceicon_tree/faceicon_connect_{0}",(i+1));
				btnObj = obj.transform.Find( tag ).GetComponent<ButtonObject>();
				if( btnObj != null ){
					btnObj.callBackParam	= (int)EVOLVE_SEQ.MATERIAL_ST + i;
					btnObj.callBack			= selectCallbackTap;
					btnObj.callBackTap		= selectCallbackTap;
				}
			}

			MenuUtil.LabelText( obj, "money/money_value", SaveData.Data.Money.ToString(), false );
			MenuUtil.LabelText( obj, "btn_ok/gousei_price", evolveCost.ToString(), false );

			bool
			isOK  = false;
			bool
			isFull= false;
			// isOK is true when the normal route check fails, which also requires the base to be
			// at max level.
			if( !isEvolveCheckOk(diversID[baseIndex]) ){ isOK = true; }

			if( isOK || isFull || !isMoney() )
			{
				MenuUtil.Active( obj, "btn_ok/btn_ok_mat_gray", true );
				if( isOK ) {
					MenuUtil.Active( obj, "material_select/info_txt", true );
					MenuUtil.LabelText( obj, "material_select/info_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","er_title"), false );
				}
				MenuUtil.Active( obj, "material_select/use_diver", isFull ? true : false );
				MenuUtil.Active( obj, "material_select/info_txt", (!isMoney()) ? false : true );
			}
			else
			{
				MenuUtil.Active( obj, "btn_ok/btn_ok_mat_gray", false );
				MenuUtil.Active( obj, "material_select/info_txt", false );
				MenuUtil.Active( obj, "material_select/use_diver", false );
			}
		}
		
		// Moves to step 1, where the check screen waits for button presses.
		SubSeq++;
	}

	/// <summary>
	/// Draws up to eight evolution pips, lv_01 to lv_08, and lights the one equal to
	/// evolve_num_status. The before side fills from the left and the after side from the right.
	/// With evolve_num 3 and status 2, the before side shows pips 1 to 3 and lights pip 2; the
	/// after side shows pips 6 to 8 and lights pip 7, since 7 - (8 - 3) = 2.
	/// </summary>
	void setEvolveStatus( GameObject obj, int diverID, bool bAfter )
	{
		DiversData.DiverData diver = RootController.Instance.diverData.DiverSets[diverID];
		string tag;

		if( !bAfter ){ tag = String.Format( "diver_images/evolve_lv_before" ); }
		else 	 	{ tag = String.Format( "diver_images/evolve_lv_after" ); }

		if( diver.evolve_num == 0 ){
			MenuUtil.Active( obj, tag, false );
		}else{
			MenuUtil.Active( obj, tag, true );
			if( !bAfter ){
				for( int i=1; i<8+1; i++ ){
					string tag2 = tag + String.Format( "/lv_{0:D2}", i );
					if( i <= diver.evolve_num ){
						MenuUtil.Active( obj, tag2, true );
						if( i == diver.evolve_num_status ){
							MenuUtil.Active( obj, tag2+"/on", true );
							MenuUtil.Active( obj, tag2+"/off", false );
						}else{
							MenuUtil.Active( obj, tag2+"/on", false );
							MenuUtil.Active( obj, tag2+"/off", true );
						}
					}else{
						MenuUtil.Active( obj, tag2, false );
					}
				}
			}else{
				for( int i=1; i<8+1; i++ ){
					string tag2 = tag + String.Format( "/lv_{0:D2}", i );
					if( i > (8 - diver.evolve_num ) ){
						MenuUtil.Active( obj, tag2, true );
						if( (i - (8 - diver.evolve_num)) == diver.evolve_num_status ){
							MenuUtil.Active( obj, tag2+"/on", true );
							MenuUtil.Active( obj, tag2+"/off", false );
						}else{
							MenuUtil.Active( obj, tag2+"/on", false );
							MenuUtil.Active( obj, tag2+"/off", true );
						}
					}else{
						MenuUtil.Active( obj, tag2, false );
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a face icon under slot index+1. A null entry or diver ID 0 adds nothing. A slot with no
	/// owned diver matched (diverIndex -1) gets the UNABLE overlay.
	/// </summary>
	void setMaterialIcon( GameObject obj, int index, MaterialInfo minfo, bool active )
	{
		string tag = String.Format("material_select/faceicon_tree/faceicon_connect_{0}",(index+1));

		if( minfo == null || minfo.diverID == 0 ){
			active = false;
		}else if( minfo != null && active ){
			GameObject faceObj = NGUITools.AddChild( obj.transform.FindChild(tag).gameObject, _preFabFaceIcon );

			DiversData.DiverData	diver	= RootController.Instance.diverData.DiverSets[minfo.diverID];
			MenuFaceIcon faceIcon = faceObj.GetComponent<MenuFaceIcon>();
			if( faceIcon ){
				faceIcon.SetEvolveFaceIcon( minfo.diverID );
				faceIcon.DisableSubject();

				if( minfo.diverIndex == -1 ){
					faceIcon.SetActive( (int)MenuFaceIcon.Elements.UNABLE, true );
				}
			}
		}
	}

	/// <summary>
	/// Sends the evolve request when connected. It collects inventory IDs only for slots that
	/// matched an owned diver, keeps their diver IDs for the animation, and records the base stats
	/// first. The request type follows the gem flag. Buttons lock and SubSeq advances even when
	/// offline.
	/// </summary>
	void initServerClientEvolve()
	{
		if( ServerClient.Instance.ConnectActive )
		{
			materials_event.Clear();

			baseInventory = SaveData.DiverIndexToInventoryID( diversID[baseIndex] );
			List<int> materials_sc = new List<int>();
			for( int i=0; i<materials.Count; i++ ){
				if( materials[i].diverIndex != -1 ){
					int inventory = SaveData.DiverIndexToInventoryID( diversID[materials[i].diverIndex] );
					materials_sc.Add(inventory);

					SaveData.DiverInfo materialDiver = SaveData.GetDiverInfoIndex( diversID[materials[i].diverIndex]);
					materials_event.Add(materialDiver.DiverID);
				}
			}

			SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diversID[baseIndex]);
			prevBaseDiverOverlap = diver.overlap_count;
			prevBaseDiverParam1 = diver.diver_life_promote;
			prevBaseDiverParam2 = diver.diver_attack_promote;
			prevBaseDiverParam3 = diver.diver_heal_promote;

			DiversData.DiverData baseData = RootController.Instance.diverData.DiverSets[diver.DiverID];
			if( baseData.param_promote_evolve_flag != 1 ){
				ServerClient.Instance.Request( ServerClient.SEQ.DIVER_EVOLVE, baseInventory, materials_sc );
			}else{
				ServerClient.Instance.Request( ServerClient.SEQ.DIVER_EVOLVE_PARAMETER, baseInventory, materials_sc );
			}
		}
		Menu.Instance.WaitButtonLock( true, -1 );
		SubSeq++;
	}

	/// <summary>
	/// Step 3 waits for the server. When it is idle, an error unlocks the buttons and shows the
	/// network popup, which returns to the idle check screen; success moves to step 4. Offline, it
	/// advances at once.
	/// </summary>
	void waitServerClientEvolve()
	{
		if( ServerClient.Instance.ConnectActive ){
			if( !ServerClient.Instance.IsBusy() ){
				if( ServerClient.Instance.IsError() ){
					Menu.Instance.WaitButtonLock( false, -1 );
					callErrorPopup( (int)ERROR_ID.NETWORK_ERROR );
				}else{
					SubSeq++;
				}
			}
		}else{
			SubSeq++;	// ダミーの処理
		}
	}

	/// <summary>
	/// Step 0 builds the screen and step 1 idles for input; selectCallback moves 1 to 2 once every
	/// check passes. Steps 2 and 3 send the request and wait for it, and step 4 unlocks the buttons
	/// and starts the evolution event.
	/// </summary>
	void UpdateEvolveBaseCheck()
	{
		switch( SubSeq ){
			case 0:
				InitEvolveBaseCheck();
				break;
			case 1:
				break;
			case 2:	// 通信
				initServerClientEvolve();
				break;
			case 3:
				waitServerClientEvolve();
				break;
			case 4:
				Menu.Instance.WaitButtonLock( false, -1 );
				ChangeScreen( "event" );
				break;
		}

	}
	
	/// <summary>
	/// Opens the profile window under menu_sub_root, either for the base as it is or for the
	/// projected result. The result uses the promote target for "grow_param" divers, else
	/// evolve_id, else a blank DiverData. It gets Level 1 and the base's promote stats and overlap
	/// count. Its skill level is 1 unless both divers share the same nonzero skill, in which case
	/// the base's level carries over.
	/// </summary>
	void InitEvolveDetail()
	{
		// パーティ選択画面での詳細表示の流用
		GameObject base_root = UnityEngine.GameObject.Find( "menu_sub_root" );
		GameObject prefab = Resources.Load( "diver_profile_window" ) as GameObject;
		GameObject obj = NGUITools.AddChild( base_root, prefab );
		MenuUtil.SetLayer( obj, prefab );

		diverProfile = obj;
		MenuUtil.SetBool( diverProfile, null, "switch", true );

		DiverProfileWindow		windowComp	= diverProfile.GetComponent<DiverProfileWindow>();

		SaveData.DiverInfo			diver		= SaveData.GetDiverInfoIndex(diversID[baseIndex]);
		DiversData.DiverData		baseData	= RootController.Instance.diverData.DiverSets[diver.DiverID];

		DiverProfile				profile		= null;

		if( bBeforeProfile ){
			profile = windowComp.makeDiverProfileWithDiverInfoData( diver, baseData );
		}else{
			DiversData.DiverData	evolveData	= null;
			if( baseData.category == "grow_param" && baseData.param_promote_evolve_id > 0)
				evolveData = RootController.Instance.diverData.DiverSets[baseData.param_promote_evolve_id];
			else if( baseData.evolve_id > 0)
				evolveData = RootController.Instance.diverData.DiverSets[baseData.evolve_id];
			else
				evolveData = new DiversData.DiverData();

			SaveData.DiverInfo	evolve = new SaveData.DiverInfo();
			evolve.Level				= 1;
			evolve.SkillLevel			= 1;
			evolve.diver_life_promote	= diver.diver_life_promote;
			evolve.diver_attack_promote	= diver.diver_attack_promote;
			evolve.diver_heal_promote	= diver.diver_heal_promote;
			evolve.overlap_count		= diver.overlap_count;
			if( 0 < evolveData.skill_id && baseData.skill_id == evolveData.skill_id ){
				evolve.SkillLevel		= diver.SkillLevel;
				windowComp.showSkillInherit();
			}

			profile = windowComp.makeDiverProfileWithDiverInfoData( evolve, evolveData );

			if(SaveData.CheckNewDiverID(baseData.evolve_id))
			{
				windowComp.showDiverMask();
			}
		}

		windowComp.initWithDiverProfile( profile );
		windowComp.hideLock();
		windowComp.hideDiverComment();
		windowComp.hideSound();
		windowComp.setButtomProfileActive(false);
		windowComp.callBack = callBackDetail;
		// After a 30-frame wait the stage resumes at step 1, where callBackDetail is accepted.
		SetWait( Seq, 30 );
		SubSeq++;
	}

	/// <summary>
	/// Only acts at DETAIL step 1, so a close during the opening wait is ignored. It clears the
	/// window's "switch", waits 30 frames and then moves to step 2.
	/// </summary>
	void callBackDetail( int idx, int param )
	{
		if( Seq == (int)EVOLVE_SEQ.DETAIL && SubSeq == 1 )
		{
			if( bBeforeProfile )
			{
				SaveData.Save();
			}
			MenuUtil.SetBool( diverProfile, null, "switch", false );
			SubSeq++;
			SetWait( Seq, 30 );
		}
	}

	void UpdateEvolveDetail()
	{
		switch( SubSeq ){
			case 0:
				InitEvolveDetail();
				break;
			case 1:
				break;
			case 2:
				// Returns to check step 1 without going through ChangeScreen, so the check screen
				// is not rebuilt.
				if( diverProfile != null ){
					Destroy( diverProfile );
					diverProfile = null;
				}
				Seq = (int)EVOLVE_SEQ.BASE_CHECK;
				SubSeq = 1;
				break;
		}

	}

	/// <summary>
	/// Runs once the event menu is active.
	/// </summary>
	void InitEvolveEvent()
	{
		if( isScreen( "event" ) == false ){
			return;
		}

		SetWait( Seq, 6 );	// スキップされているっぽいので待ちを挟む
		SubSeq++;
	}
	/// <summary>
	/// Hides the footer and plays the evolution animation: the base image, plus one icon per sent
	/// material in slots mat_01 onward. The mat_count value is set to the number of materials. It
	/// then waits 200 frames.
	/// </summary>
	void InitEvolveEventStart()
	{
		if( isScreen( "event" ) == false ){
			return;
		}

		Menu.Instance.ActiveFooter( false );

		GameObject obj = gameObject.transform.Find( "../evolve_event(Clone)" ).gameObject;

		evolveEventObj = NGUITools.AddChild( obj, Resources.Load( "event/prd_evolution" ) as GameObject );
		if( evolveEventObj != null )
		{
			// On 5:8 screens the background is stretched to the full frame size.
			if(RootViewController.aspect5x8)
			{
				MenuUtil.WidgetSize( evolveEventObj, "prd_evolution/success_bg/bg_image", RootViewController.fw, RootViewController.fh);
			}

			MenuUtil.SetInteger( evolveEventObj, "prd_evolution", "mat_count", materials_event.Count );

			DiversData.DiverData diver = RootController.Instance.diverData.DiverSets[baseDiverID];
			MenuUtil.TextureASync( evolveEventObj, "prd_evolution/success_main/mat_main", "chB_" + String.Format("{0:D4}", diver.image_id), null, ".png" );
			for( int i=0; i<materials_event.Count; i++ ){
				DiversData.DiverData mat_diver = RootController.Instance.diverData.DiverSets[materials_event[i]];
				GameObject parentObj = evolveEventObj.transform.Find( "prd_evolution/success_mat/mat_" + String.Format("{0:D2}",(i+1)) ).gameObject;
				GameObject faceObj = NGUITools.AddChild( parentObj, faceIconS );
				if( faceObj != null ){
					MenuUtil.TextureASync( faceObj, "faceicon", "chF_" + String.Format("{0:D4}", mat_diver.image_id), null, ".png" );
					MenuUtil.SpriteName( faceObj, "icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)mat_diver.attribution) );
					MenuUtil.SpriteName( faceObj, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)mat_diver.attribution) );
					MenuUtil.SpriteName( faceObj, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)mat_diver.attribution) );
					MenuUtil.SpriteName( faceObj, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(mat_diver.rarity) );
					if( mat_diver.attribution_sub != (int)ELEMENT.NONE ){
						MenuUtil.Active( faceObj, "atb_icon_sub", true );
						MenuUtil.SpriteName( faceObj, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)mat_diver.attribution_sub) );
					}
					// Material divers of category "grow_param" get a plain frame, a hidden
					// attribute icon, gray backing and their own widget depths.
					if( mat_diver.category == "grow_param" ){
						MenuUtil.Active( faceObj, "atb_icon", false );
						MenuUtil.SpriteName( faceObj, "rare_frame", "atb_frame_x" );
						Transform rareTr = faceObj.transform.Find("rare_frame");
						rareTr.GetComponent<UIWidget>().depth = 12;

						MenuUtil.SpriteName( faceObj, "atb_frame", "party_whitemat" );
						Transform atbTr = faceObj.transform.Find("atb_frame");
						atbTr.GetComponent<UIWidget>().depth = 10;
						atbTr.gameObject.GetComponent<UISprite>().color = Color.gray;
					}
				}
			}

			MenuUtil.SetBool( evolveEventObj, "prd_evolution", "play", true );
 		}
		SetWait( Seq, 200 );
		SubSeq++;
	}
	/// <summary>
	/// Swaps the animation for the acquired-diver showcase of evolveDiverID. The whole showcase is
	/// a button with param EVENT, so a tap zeroes evolve_count. Step 3 then counts 300 frames,
	/// after a 60-frame wait, before triggering "end".
	/// </summary>
	void InitEvolveEventResult()
	{
		if( evolveDiverID > 0 ){
			GameObject obj = gameObject.transform.Find( "../evolve_event(Clone)" ).gameObject;

			DiversData.DiverData 	diver	= RootController.Instance.diverData.DiverSets[evolveDiverID];

			Destroy( evolveEventObj );
			evolveEventObj = null;

			evolveEventObj = NGUITools.AddChild( obj, Resources.Load( "result/result_get_diver" ) as GameObject );

			// 装備詳細ボタンを非表示
			Transform t = evolveEventObj.transform.Find("quest_result/baloon");
			if( null != t)
			{
				t.gameObject.SetActive(false);
			}

			ButtonObject btnObj = evolveEventObj.GetComponent<ButtonObject>();
			if( btnObj != null ){
				btnObj.callBackParam	= (int)EVOLVE_SEQ.EVENT;
				btnObj.callBack			= selectCallback;
			}

			if(RootViewController.aspect5x8)
			{
				MenuUtil.WidgetSize( evolveEventObj, "black_top", RootViewController.fw, 640);
				MenuUtil.WidgetSize( evolveEventObj, "black_bottom", RootViewController.fw, 640);
				MenuUtil.WidgetSize( evolveEventObj, "get_diver_dummy", RootViewController.fw, RootViewController.fh);
				MenuUtil.WidgetSize( evolveEventObj, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
			}

			MenuUtil.TextureASync( evolveEventObj, "pos/diver", "chB_" + String.Format("{0:D4}", diver.image_id), null, ".png" );
			MenuUtil.DiverOffset( evolveEventObj, "pos", diver, "diverget" );
			// Passed as rarity + 1.
			MenuUtil.SetInteger( evolveEventObj, null, "rarity", diver.rarity+1 );
			MenuUtil.SetBool( evolveEventObj, null, "evolution", true );
			MenuUtil.SetTrigger( evolveEventObj, null, "start" );
		}
		SetWait( Seq, 60 );
		evolve_count = 300;
		SubSeq++;
	}

	/// <summary>
	/// Replaces the showcase with a profile window of the new diver. Its callback param 3001 is
	/// EVENT+1, so a tap sets isTouch and ends the countdown. Stats come from the values recorded
	/// before the request. The diver is marked as acquired and saved.
	/// </summary>
	void InitEvolveResult2()
	{
		if( evolveEventObj != null ){
			Destroy( evolveEventObj );
			evolveEventObj = null;
		}

		if( evolveDiverID > 0 ){

			GameObject obj2 = Resources.Load( "diver_profile_window" ) as GameObject;
			evolveEventObj = NGUITools.AddChild( base.gameObject, obj2 );
			MenuUtil.SetLayer( evolveEventObj, obj2 );

			DiverProfileWindow windowComp = evolveEventObj.GetComponent<DiverProfileWindow>();
			windowComp.callBack 		= selectCallback;
			windowComp.callBackParam 	= 3001;

			SaveData.DiverInfo	evolve = new SaveData.DiverInfo();
			evolve.DiverID				= evolveDiverID;
			evolve.Level				= 1;
			evolve.diver_life_promote	= prevBaseDiverParam1;
			evolve.diver_attack_promote	= prevBaseDiverParam2;
			evolve.diver_heal_promote	= prevBaseDiverParam3;
			evolve.overlap_count		= prevBaseDiverOverlap;

			DiversData.DiverData	evolveData	= RootController.Instance.diverData.DiverSets[evolveDiverID];

			DiverProfile				profile		= windowComp.makeDiverProfileWithDiverInfoData( evolve, evolveData );
			windowComp.initWithDiverProfile( profile );
			windowComp.hideLock();

			SaveData.UpdateGetDiverList( evolveDiverID );
			SaveData.Save();
		}

		SetWait( Seq, 20 );
		evolve_count = 200;
		SubSeq++;
	}

	/// <summary>
	/// Maps baseInventory back to a diver index and returns that diver's skill level as text. It
	/// returns "1" unless the lookup gives a positive index and a diver.
	/// </summary>
	string GetSkillLevel()
	{
		string text = "1";
		int at = SaveData.DiverInventoryIDToIndex( baseInventory );
   		if( at > 0 ){
   			SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(at);
			if( diver != null ){
				text = diver.SkillLevel.ToString();
			}
		}
		return text;
	}

	/// <summary>
	/// Steps 0 to 2 build the animation and the showcase. Step 3 waits out evolve_count and then
	/// triggers "end". Step 4 shows the profile. Step 5 needs both the 200-frame count to run out
	/// and a tap in that frame. Step 6 requests fresh diver and party lists, and step 7 waits for
	/// them, then restores the footer and goes back to base select whether or not the request
	/// failed.
	/// </summary>
	void UpdateEvolveEvent()
	{
		switch( SubSeq ){
			case 0:
				InitEvolveEvent();
				break;
			case 1:
				InitEvolveEventStart();
				break;
			case 2:
				InitEvolveEventResult();
				break;
			case 3:
				evolve_count--;
				if( evolve_count <= 0 ){
					MenuUtil.SetTrigger( evolveEventObj, null, "end" );
					SubSeq++;
				}
				break;
			case 4:
				InitEvolveResult2();
				break;
			case 5:
			evolve_count--;
			if( evolve_count <= 0 && isTouch )
			{
				MenuUtil.SetBool( evolveEventObj, null, "switch", false );
				SetWait( Seq, 20 );
				SubSeq++;
			}
			break;
			case 6:
				ServerClient.Instance.Request( ServerClient.SEQ.DIVER_LIST );
				ServerClient.Instance.Request( ServerClient.SEQ.PARTY_LIST );
				SubSeq++;
				break;
			case 7:
				if( !ServerClient.Instance.IsBusy() ){
					if( ServerClient.Instance.IsError() ){
					}
					Menu.Instance.ActiveFooter( true );
					ChangeScreen( "base_select" );
				}
				break;
		}
	}

	/// <summary>
	/// Fills the result screen with the evolved diver's image, name, skills and base stats at level
	/// 1. Like the other screens, it retries until its menu is active.
	/// </summary>
	void InitEvolveResult()
	{
		if( isScreen( "result" ) == false ){
			return;
		}

		if( evolveEventObj != null ){
			Destroy( evolveEventObj );
			evolveEventObj = null;
		}
		GameObject obj = gameObject.transform.Find( "../evolve_result(Clone)" ).gameObject;
		ButtonObject btnObj = obj.transform.Find( "btn_ok" ).GetComponent<ButtonObject>();
		if( btnObj != null ){
			btnObj.callBackParam	= (int)EVOLVE_SEQ.RESULT;
			btnObj.callBack			= selectCallback;
		}

		if( evolveDiverID <= 0 ){
			return;
		}
		DiversData.DiverData diver = RootController.Instance.diverData.DiverSets[evolveDiverID];
		MenuUtil.TextureASync( obj, "get_diver/diver_img", "chB_" + String.Format("{0:D4}", diver.image_id), null, ".png" );
		MenuUtil.LabelText( obj, "get_diver_info/after_param/diver_name", diver.name, false );
		// スキル名
		if( diver.skill_id > 0 ){
			SkillsData.SkillData skill_data = RootController.Instance.skillData.SkillSets[diver.skill_id];
			MenuUtil.LabelText( obj, "get_diver_info/after_param/skill_name", String.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cmn_skill"), skill_data.name ), false );
		}else{
			MenuUtil.LabelText( obj, "get_diver_info/after_param/skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cmn_not_skill"), false );
		}
		if( diver.skill_id_auto > 0 ){
			SkillsData.LeaderSkillData skill_auto_data = RootController.Instance.skillData.LeaderSkillSets[diver.skill_id_auto];
			MenuUtil.LabelText( obj, "get_diver_info/after_param/leadskill_name", skill_auto_data.info_text, false );
		}else{
			MenuUtil.LabelText( obj, "get_diver_info/after_param/leadskill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cmn_not_skill"), false );
		}
		MenuUtil.LabelText( obj, "get_diver_info/after_param/level", String.Format( "Lv.{0}", 1 ), false );

		MenuUtil.LabelText( obj, "get_diver_info/after_param/hp_value",  diver.base_life.ToString(), false );
		MenuUtil.LabelText( obj, "get_diver_info/after_param/atk_value", diver.base_attack.ToString(), false );
		MenuUtil.LabelText( obj, "get_diver_info/after_param/rec_value", diver.base_heal.ToString(), false );

		// Resets the scroll position for the new result screen.
		scrollNowPosY = 0;

		SubSeq++;
	}

	void UpdateEvolveResult()
	{
		switch( SubSeq ){
			case 0:
				InitEvolveResult();
				break;
			case 1:
				break;
		}
	}

	/// <summary>
	/// Hands the sort popup the diversID list object itself and sortCallBack as the callback. Back
	/// on the popup is enabled with 1.
	/// </summary>
	void InitEvolveSort()
	{
		if( isScreen( "sort" ) == false ){
			return;
		}

		GameObject obj = gameObject.transform.Find( "../popup_diver_sort(Clone)" ).gameObject;
		
		MenuDiverSort divSortComp = obj.GetComponent<MenuDiverSort>();
		if( divSortComp != null ){
			divSortComp.callBackSortBack		= sortCallBack;
			divSortComp.callBackParam			= 0;
			divSortComp.callBackList			= diversID;
		}

		ButtonsObject btnsObj = obj.GetComponent<ButtonsObject>();
		if( btnsObj != null ){
			btnsObj.enableBack(1);
		}
	}

	void UpdateEvolveSort()
	{
	}

	/// <summary>
	/// Parks the machine in WAITE for Count+1 Updates and then resumes nextSeq. SubSeq is left
	/// unchanged, so callers set it to the step the stage should resume at.
	/// </summary>
	void SetWait( int nextSeq, int Count )
	{
		WaitCount	= Count;
		BackSeq		= nextSeq;
		Seq			= (int)EVOLVE_SEQ.WAITE;
	}

	/// <summary>
	/// With a result, it rebuilds the grid from diversID, the list object given to the sort popup,
	/// and scrolls back to the top. The local scrollView is the list controller; this.scrollView is
	/// the field. Either way it returns to base select step 1 and closes the popup.
	/// </summary>
	void sortCallBack( int idx, int param, List<int> lists )
	{
		if( lists != null ){
			GameObject obj = gameObject.transform.Find( "../diver_select(Clone)" ).gameObject;

			MenuDiverSelect	evolveRoot = obj.GetComponent<MenuDiverSelect>();

			GameObject scrollViewObject = evolveRoot.getScrollViewObject();
			GameObject scrollGridObject = evolveRoot.getScrollGridObject();

			evolveRoot.setSortTitle();

			releaseDiverList();
			ScrollViewController scrollView = scrollViewObject.GetComponent<ScrollViewController>();
			scrollView.firstSetNum = 20;
			scrollView.CreateListStart( scrollGridObject, diversID.Count, callbackCreateDiverListBaseSelect, listPos );
			this.scrollView.ResetPosition();
			
			evolveRoot.showSortNoneMessage( (0 < diversID.Count) ? false : true );
		}
		Seq = (int)EVOLVE_SEQ.BASE_SELECT;
		SubSeq = 1;

        Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Central button handler. It ignores presses while menus move. While a popup is open, it
	/// accepts only error-popup buttons at ERROR step 1. It ignores presses during WAITE. Otherwise
	/// it routes by param range, acting only when Seq is that range's stage.
	/// </summary>
	void selectCallback( int idx, int param )
	{
		if( Menu.MenuSubRoot.IsMoveMenu() ){
			return;
		}

		if( Menu.MenuSubRoot.IsPopupActive() )
		{
			if( param >= (int)EVOLVE_SEQ.ERROR && param < (int)EVOLVE_SEQ.WAITE ){
				if( Seq == (int)EVOLVE_SEQ.ERROR && SubSeq == 1 ){
					ErrorSelect = param - (int)EVOLVE_SEQ.ERROR;
					Menu.MenuSubRoot.ClosePopup();
					SetWait( Seq, 20 );
					SubSeq++;
					SoundManager.Instance.PlaySE( "Menu", 2 );
				}
			}
			return;
		}
			
		if( Seq == (int)EVOLVE_SEQ.WAITE ){
			return;
		}

		if( param >= (int)EVOLVE_SEQ.BASE_SELECT && param < (int)EVOLVE_SEQ.BASE_CHECK ){
			if( Seq != (int)EVOLVE_SEQ.BASE_SELECT ){ return; }
			if( param == (int)EVOLVE_SEQ.BASE_SELECT ){
				// With a preselected base, back returns to the menu that opened this one rather
				// than the party screen.
				if( BaseDiverIndex != -1 ){
					BaseDiverIndex = -1;
					Menu.MenuSubRoot.ChangeMenu( BaseDiverIndexPrevMenu, false, 20, null );
				}else{
					ChangeScreen( "back_to_party" );
				}
				SoundManager.Instance.PlaySE( "Result" ,1 );
			}else if( param == (int)EVOLVE_SEQ.BASE_SELECT+1 ){
				ChangeScreen( "sort" );
				SoundManager.Instance.PlaySE( "Result" ,0 );
			}else{
				// Icon param minus 2 gives the position in the list as sorted now. The inventory
				// ID is then looked up again in the default-order list, so baseIndex refers to
				// that order. For param 7, sorted position 5 gives an inventory ID, whose
				// default-order position becomes baseIndex.
				int index = param - 2;
				SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diversID[index]);
				int id = diver.InventoryDID;

				SingletonMonoBehaviour<MenuDiverInventory>.Instance.setDefaultDiverList( diversID );

				index = getIndexFromInventoryID( id );
				// Only divers that can evolve by one route or the other are taken as a base; other
				// presses do nothing.
				if( isEvolve( diversID[index] ) || isGemEvolve( diversID[index] ) ){
					BaseDiverIndex = -1;
					baseIndex = index;
					ChangeScreen( "base_check" );
					SoundManager.Instance.PlaySE( "Menu", 2 );
				}
			}
		}
		if( param >= (int)EVOLVE_SEQ.BASE_CHECK && param < (int)EVOLVE_SEQ.DETAIL ){
			if( Seq != (int)EVOLVE_SEQ.BASE_CHECK ){ return; }
			if( param == (int)EVOLVE_SEQ.BASE_CHECK ){
				if( BaseDiverIndex != -1 ){
					BaseDiverIndex = -1;
					Menu.MenuSubRoot.ChangeMenu( BaseDiverIndexPrevMenu, false, 20, null );
				}else{
					ChangeScreen( "base_select" );
				}
				SoundManager.Instance.PlaySE( "Result", 1 );
			}else if( param == (int)EVOLVE_SEQ.BASE_CHECK+1 ){
				// Only while the check screen idles. If all checks pass, it advances to the
				// request step. A failed route or money check does nothing. Failing the party cost
				// check shows its popup before any lock failure, and that popup's "Yes" checks the
				// locks next.
				if( SubSeq == 1 ){
					bool isPartyOK = isEvolvePartyCost( diversID[baseIndex] );
					bool isRouteOK = ( RootController.Instance.diverData.DiverSets[SaveData.GetDiverInfoIndex(diversID[baseIndex]).DiverID].param_promote_evolve_flag == 1 )
						? isEvolveGemCheckOk( diversID[baseIndex] ) : isEvolveCheckOk( diversID[baseIndex] );
					bool isMoneyOK = isMoney();
					bool isUnLockOk = isUnLockCheckOk();

					if( isRouteOK && isMoneyOK && isPartyOK && isUnLockOk )
					{
						SoundManager.Instance.PlaySE_ButtonFix();
						SubSeq++;
					}
					else if( isRouteOK && isMoneyOK && (isPartyOK == false) )
					{
						callErrorPopup( (int)ERROR_ID.EVOLVE_PARTY_COST_OVER );
					}
					else if( isRouteOK && isMoneyOK && (isUnLockOk == false) )
					{
						callErrorPopup( (int)ERROR_ID.EVOLVE_LOCK_ITEM );
					}
				}
			}else if( param == (int)EVOLVE_SEQ.BASE_CHECK+2 ){
				ChangeScreen( "detail" );
				SoundManager.Instance.PlaySE( "Result", 0 );
			}else if( param == (int)EVOLVE_SEQ.BASE_CHECK+3 ){
				ChangeScreen( "detail_before" );
				SoundManager.Instance.PlaySE( "Result", 0 );
			}
		}
		if( param >= (int)EVOLVE_SEQ.DETAIL && param < (int)EVOLVE_SEQ.EVENT ){
			if( Seq != (int)EVOLVE_SEQ.DETAIL ){ return; }
			if( param == (int)EVOLVE_SEQ.DETAIL ){
				ChangeScreen( "base_check" );
				SoundManager.Instance.PlaySE( "Result", 0 );
			}
		}
		if( param >= (int)EVOLVE_SEQ.EVENT && param < (int)EVOLVE_SEQ.RESULT ){
			if( Seq != (int)EVOLVE_SEQ.EVENT ){ return; }
			// Any event-range press counts as a touch for step 5.
			isTouch = true;
			if( param == (int)EVOLVE_SEQ.EVENT ){
				evolve_count = 0;
				SoundManager.Instance.PlaySE( "Result", 0 );
			}
			else if( param == (int)EVOLVE_SEQ.EVENT+1 )	// 表示オブジェクトタッチ
			{
				evolve_count = 0;
				SoundManager.Instance.PlaySE_ButtonSysNG();
			}
		}
		if( param >= (int)EVOLVE_SEQ.RESULT && param < (int)EVOLVE_SEQ.SORT ){
			if( Seq != (int)EVOLVE_SEQ.RESULT ){ return; }
			if( param == (int)EVOLVE_SEQ.RESULT ){
				ChangeScreen( "base_select" );
				SoundManager.Instance.PlaySE( "Result", 0 );
			}
		}
		if( param >= 5000 ){
			if( Seq != (int)EVOLVE_SEQ.SORT ){ return; }
			SoundManager.Instance.PlaySE( "Result", 0 );
		}
	}
	/// <summary>
	/// Grid icons (param 2 onward) open the profile of diversID[param - 2]. Material slots (1004 to
	/// 1008) open the profile of the matched owned diver, or the generic profile of the required
	/// diver ID when no owned diver matched. Empty slots do nothing.
	/// </summary>
	void selectCallbackTap( int idx, int param )
	{
		if( param >= (int)EVOLVE_SEQ.BASE_SELECT+2 && param < (int)EVOLVE_SEQ.BASE_CHECK ){
			if( Seq != (int)EVOLVE_SEQ.BASE_SELECT ){ return; }
			int no = param - 2;
			if( Menu.MenuSubRoot.OpenProfileUserIndex( diversID[no], true, true, callBackProfile ) ){
				SoundManager.Instance.PlaySE_ButtonSysOK();
			}
		}
		else if( param >= (int)EVOLVE_SEQ.MATERIAL_ST && param < (int)EVOLVE_SEQ.DETAIL ){
			if( Seq != (int)EVOLVE_SEQ.BASE_CHECK ){ return; }
			int no = param - (int)EVOLVE_SEQ.MATERIAL_ST;
			if( no < materials.Count )
			{
				if( materials[no].diverID != 0 ){
					bool isCard = false;
					if( materials[no].diverIndex != -1 ){
						if( Menu.MenuSubRoot.OpenProfileUserIndex( diversID[materials[no].diverIndex], false, false, callBackProfile ) ){
							SoundManager.Instance.PlaySE_ButtonSysOK();
						}
					}else{
						if( Menu.MenuSubRoot.OpenProfileDiverID( materials[no].diverID, isCard, null, false ) ){
							SoundManager.Instance.PlaySE_ButtonSysOK();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// When a profile closes, the grid's lock icons are refreshed on base select and the save is
	/// written on the check screen.
	/// </summary>
	void callBackProfile( int idx, int param )
	{
		switch( Seq )
		{
			case (int)EVOLVE_SEQ.BASE_SELECT:
				checkDiverLockAll();
				break;
			case (int)EVOLVE_SEQ.BASE_CHECK:
				SaveData.Save();
				break;
			default:
				break;
		}

		Menu.MenuSubRoot.ClosePopup();
	}
	
	/// <summary>
	/// Reapplies each grid icon's lock overlay from save data, using the diver index stored on the
	/// icon, then saves.
	/// </summary>
	void	checkDiverLockAll()
	{
		foreach(GameObject iconObj in divers){
            MenuFaceIcon iconComp = iconObj.GetComponent<MenuFaceIcon>();
           	int index		= iconComp.DiverFindIndex;
			SaveData.DiverInfo diver	= SaveData.GetDiverInfoIndex( index );
			iconComp.SetActive( (int)MenuFaceIcon.Elements.LOCK, diver.bLock );
		}
		SaveData.Save();
	}

	// 切り換え
	void ChangeScreen( string tag )
	{
		// Ignored during WAITE, so a screen change requested mid-wait is dropped. Each tag
		// switches the main menu where needed and resets SubSeq to 0. Both detail tags stay on the
		// same menu, and "sort" opens a popup without changing Seq or SubSeq.
		if( Seq == (int)EVOLVE_SEQ.WAITE ) return;

		if( tag == "base_select" ){
			Menu.MenuSubRoot.ChangeMenu( (int)MenuSubRoot.MainGUIType.EVOLVE, false, 20, null );
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.BASE_SELECT;
		}
		else if( tag == "base_check" ){
			Menu.MenuSubRoot.ChangeMenu( (int)MenuSubRoot.MainGUIType.EVOLVE_CHECK, false, 20, null );
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.BASE_CHECK;
		}else if( tag == "detail" ){
			bBeforeProfile = false;
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.DETAIL;
		}else if( tag == "detail_before" ){
			bBeforeProfile = true;
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.DETAIL;
		}else if( tag == "event" ){
			Menu.MenuSubRoot.ChangeMenu( (int)MenuSubRoot.MainGUIType.EVOLVE_EVENT, false, 20, null );
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.EVENT;
		}else if( tag == "result" ){
			Menu.MenuSubRoot.ChangeMenu( (int)MenuSubRoot.MainGUIType.EVOLVE_RESULT, false, 20, null );
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.RESULT;
		}else if( tag == "back_to_party" ){
			Menu.MenuSubRoot.ChangeMenu( (int)MenuSubRoot.MainGUIType.PARTY, false, 20, null );
			SubSeq		= 0;
			Seq			= (int)EVOLVE_SEQ.END;
		}else if( tag == "sort" ){
			Menu.MenuSubRoot.OpenPopup( (int)MenuSubRoot.PopupID.DIVER_SORT, null, false );
			InitEvolveSort();
		}
	}

	// アクティブなトップメニュー名を得る
	bool isScreen( string tag )
	{
		// Maps a tag to its main menu type and asks whether that menu task is active. "sort"
		// always counts as active. An unknown tag checks id 0.
		int		id = 0;

		if( tag == "base_select" ) {
			id = (int)MenuSubRoot.MainGUIType.EVOLVE;
		}
		else if( tag == "base_check" ) {
			id = (int)MenuSubRoot.MainGUIType.EVOLVE_CHECK;
		}
		else if( tag == "detail" ) {
			id = (int)MenuSubRoot.MainGUIType.EVOLVE_DETAIL;
		}
		else if( tag == "event" ) {
			id = (int)MenuSubRoot.MainGUIType.EVOLVE_EVENT;
		}
		else if( tag == "result" ) {
			id = (int)MenuSubRoot.MainGUIType.EVOLVE_RESULT;
		}
		else if( tag == "back_to_party" ) {
			id = (int)MenuSubRoot.MainGUIType.PARTY;
		}
		else if( tag == "sort" ){
			return true;
		}
		return Menu.MenuSubRoot.IsMenuTask( id );
	}


	// リセット
	public void Reset()
	{
	}

	/// <summary>
	/// Passes through to MenuUtil's check for the normal route.
	/// </summary>
	bool	isEvolve( int diverIndex )
	{
		// 進化出来るかチェック
		return MenuUtil.IsEvolve( diverIndex );
	}
	/// <summary>
	/// Passes through to MenuUtil's check for the gem route.
	/// </summary>
	bool	isGemEvolve( int diverIndex )
	{
		// 進化出来るかチェック
		return MenuUtil.IsGemEvolve( diverIndex );
	}
	/// <summary>
	/// Appends exactly one entry for slot index. It uses the first candidate, ordered by lowest
	/// level then skill level, that regist_material does not reject, or -1 if none is left. Because
	/// every call appends, slot order matches materials order after a Clear.
	/// </summary>
	void setEvolveMaterial( int index, int diverID )
	{
		MaterialInfo minfo = new MaterialInfo();
		
		List<int> materialIndexList = getMaterialDiverIDList( diverID );
		for( int i=0; i<materialIndexList.Count; i++ ){
			if( regist_material( materialIndexList[i] ) == false  ){
				minfo.Set( materialIndexList[i], diverID );
				materials.Add( minfo );
				return;
			}
		}
		minfo.Set( -1, diverID );
		materials.Add( minfo );
	}

	/// <summary>
	/// True when the base is at max level, materials has at least five entries, and each nonzero
	/// recipe slot has a matched owned diver.
	/// </summary>
	bool	isEvolveCheckOk( int diverIndex )
	{
		SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData baseData	= RootController.Instance.diverData.DiverSets[diver.DiverID];
		// レベル MAX
		if( SaveData.IsDiverLevelMaxEvolve(diverIndex) == false ){
			return false;
		}
		// 進化素材の数が足りない
		if( materials.Count < 5 ){
			return false;
		}
        for( int i=0; i<5; i++ ){
			int material_id = baseData.evolve_card[i];
            if( material_id != 0  ){
	            if( materials[i].diverIndex == -1 ){
					//その素材が見つからない
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The gem-route form of isEvolveCheckOk: there is no level check, and slots are read from
	/// evolve_gem_card.
	/// </summary>
	bool	isEvolveGemCheckOk( int diverIndex )
	{
		SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData baseData	= RootController.Instance.diverData.DiverSets[diver.DiverID];
		
		// 進化素材の数が足りない
		if( materials.Count < 5 ){ 	// 5
			return false;
		}
		for( int i=0; i<5; i++ ){
			int material_id = evolve_gem_card[i];
			if( material_id != 0  ){
				if( materials[i].diverIndex == -1 ){
					//その素材が見つからない
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A base outside the current party always passes. Otherwise MenuUtil decides whether the
	/// target diver ID can join that party in its place.
	/// </summary>
	bool	isEvolvePartyCost( int diverIndex )
	{
		SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData baseData	= RootController.Instance.diverData.DiverSets[diver.DiverID];
		int partyNo = MenuUtil.CheckPartyNomber( SaveData.Data.partyIndex, diverIndex );
		if( partyNo == -1 ){
			// パーティに入っていない
			return true;
		}

		return MenuUtil.CheckPartyJoinDiverID( SaveData.Data.partyIndex, partyNo, ( baseData.param_promote_evolve_flag == 1 ) ? baseData.param_promote_evolve_id : baseData.evolve_id );
	}

	/// <summary>
	/// Enough money when Money - evolveCost is not negative: 500 against a cost of 600 gives -100
	/// and fails.
	/// </summary>
	bool	isMoney()
	{
		int money = SaveData.Data.Money;
		if( (money - evolveCost) < 0 ){ return false; }
		return true;
	}

	/// <summary>
	/// Fails when the base or any matched material diver is locked. Unmatched slots are skipped.
	/// </summary>
	bool	isUnLockCheckOk()
	{
		SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diversID[baseIndex]);

		if( diver.bLock ){ return false; }

		for( int i=0; i<materials.Count; i++ ){
			if( materials[i].diverIndex != -1 ){
				SaveData.DiverInfo	diverCheck	= SaveData.GetDiverInfoIndex(diversID[materials[i].diverIndex]);
				if( diverCheck.bLock ){ return false; }
			}
		}
		return true;
	}


	/// <summary>
	/// Returns true to reject a candidate position: it points at the same diver index as the base,
	/// it is in a party or is the leader, or another slot already uses it.
	/// </summary>
	bool	regist_material( int diverIndex )
	{
		if( diversID[baseIndex] == diversID[diverIndex]){ return true; }
		// パーティにすでに入っていたら使用しない
		if( MenuUtil.CheckPartyAll( diversID[diverIndex] ) || MenuUtil.IsLeaderDiver( diversID[diverIndex] ) ){
			return true;
		}
		// 既に登録されている
		for( int i=0; i<materials.Count; i++ ){
			if( diverIndex == materials[i].diverIndex ){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Orders by level, then skill level, ascending. Level 10 against 10 with skill 3 against 1
	/// gives 2, so the lower skill level comes first.
	/// </summary>
	int compareMaterialDiverID( int a, int b )
	{
		SaveData.DiverInfo	diver_a	= SaveData.GetDiverInfoIndex(diversID[a]);
		SaveData.DiverInfo	diver_b	= SaveData.GetDiverInfoIndex(diversID[b]);
		if( ( diver_a.Level - diver_b.Level ) == 0 ){
			return ( diver_a.SkillLevel - diver_b.SkillLevel );
		}
		return ( diver_a.Level - diver_b.Level );
	}
	/// <summary>
	/// Positions in diversID of unlocked owned divers with the given diver ID, weakest first. The
	/// base itself can be among them, and regist_material filters it out.
	/// </summary>
	List<int> getMaterialDiverIDList( int diverID )
	{
		List<int> idList = new List<int>();
		for( int i=0; i<diversID.Count; i++ ){
			SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diversID[i]);
			if( diverID == diver.DiverID && diver.bLock == false ){
				idList.Add( i );
			}
		}
		if( idList.Count > 0 ){
			idList.Sort( compareMaterialDiverID );
		}
		return idList;
	}

	/// <summary>
	/// Empties the target and appends each element of the source in order.
	/// </summary>
	void copyDiversID( List<int> from, List<int> to )
	{
		to.Clear();
		for( int i=0; i<from.Count; i++ ){
			to.Add( from[i] );
		}
	}

	/// <summary>
	/// Linear search of diversID for the given inventory ID. An ID of 0, or one that is not found,
	/// gives -1.
	/// </summary>
	int getIndexFromInventoryID( int inventoryid )
	{
		if( inventoryid == 0 ){ return -1; }
		for( int i=0; i<diversID.Count; i++ ){
			SaveData.DiverInfo	diver	= SaveData.GetDiverInfoIndex(diversID[i]);
			if( diver.InventoryDID == inventoryid ){ return i; }
		}
		return -1;
	}
}
