/*
 * Runs the present box menu as a per-frame state machine: Update dispatches on Seq, and each stage
 * steps through SubSeq one frame at a time. The select stage asks ServerClient for the present
 * list, rebuilds the scroll list from SaveData and then waits for button callbacks. A press stores
 * a choice in selectIndex and moves to the send stage, which checks card capacity, sends the
 * acquire request, queues refreshes of related data, rebuilds the list and picks a result popup.
 * Popups bind their buttons to the actionButton delegates, which run after a 20-frame closing wait
 * and usually call ChangeScreen to pick the next stage.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MenuPresentBoxRoot : MonoBehaviour
{
	/// <summary>
	/// Used only as the denominator of the "count/limit" labels and as the argument of the limit
	/// info text.
	/// </summary>
	private int PRESENT_LIMIT_MAX = 200;

	/// <summary>
	/// Values of Seq; selectCallback also uses them as button parameter ranges: 0 up to 9999 is the
	/// list screen, 10000 up to 19999 is the send stage, and 20000 up to 99998 is a popup button.
	/// </summary>
	public enum PBOX_SEQ
	{
		BACK_MENU	= -2,
		WAITE		= -1,
		SELECT		= 0,
		PRESENT_TOP	= 10,
		SC_SEND		= 10000,
		POPUP		= 20000,
		END			= 99999
	};

	/// <summary>
	/// Set just before ChangeScreen("popup"); setPopupInfo reads it to choose which popup prefab,
	/// texts and actions to build.
	/// </summary>
	enum POPUP_ID
	{
		NONE = 0,
		NETWORK_ERROR,
		NO_PRESENT,
		ONE_GET,
		ALL_GET,
		TENS_GET,
		CARD_OVER,
		CARD_FRAME_BUY,
		CARD_FRAME_BUY_OK,
		CARD_FRAME_BUY_OVER
	};

	/// <summary>
	/// Current stage; Update does nothing for stages without a case, such as END.
	/// </summary>
	private int Seq = 0;
	/// <summary>
	/// Stage that WAITE returns to when WaitCount runs out.
	/// </summary>
	private int BackSeq = 0;
	/// <summary>
	/// Step inside the current stage; ChangeScreen resets it to 0 for "popup" and "sc_check" and to
	/// 2 for "back_to_select".
	/// </summary>
	private int SubSeq = 0;
	/// <summary>
	/// Frames left in WAITE.
	/// </summary>
	private int WaitCount = 0;
	private GameObject itemObject = null;
	private GameObject popupObject = null;
	private GameObject listView;
	
	private int popupID		= (int)POPUP_ID.NONE;
	/// <summary>
	/// Which receive action was chosen: -1 items only, -2 everything, -3 buy a card frame, 0 or
	/// more a single row index into presentsID.
	/// </summary>
	private int selectIndex = 0;
	/// <summary>
	/// Position in sendList of the present sent by StartServerSend; InitServerSend resets it to 0.
	/// </summary>
	private int sendIndex = 0;
	/// <summary>
	/// Offset of the pressed popup button from PBOX_SEQ.POPUP, 0 to 3, which setNextScenePopup maps
	/// to actionButton0 to actionButton3.
	/// </summary>
	private int popupSelect = 0;
	
	/// <summary>
	/// Row layout: y = grid_dy * index + grid_sy, so row 0 sits at 190, row 1 at 72 and row 2 at
	/// -46.
	/// </summary>
	private float grid_sx = 0.0f;
	private float grid_sy = 190.0f;
	private float grid_dy = -118.0f;

	/// <summary>
	/// Pairs a SaveData present index with the row object built for it, so releasePresentList can
	/// destroy the rows.
	/// </summary>
	private class PresentInfo
	{
		public int id;
		public GameObject			obj;
	};

	/// <summary>
	/// Actions for the current popup's buttons 0 to 3; InitPopup clears them so a popup can never
	/// run an action left over from the previous one.
	/// </summary>
	private System.Action actionButton0;
	private System.Action actionButton1;
	private System.Action actionButton2;
	private System.Action actionButton3;

	private List<PresentInfo>		presents = new List<PresentInfo>();
	/// <summary>
	/// Indices 0 to GetPresentInfoMax()-1 into SaveData's present table, rebuilt by
	/// getPresentBoxList.
	/// </summary>
	private List<int>				presentsID = new List<int>();
	/// <summary>
	/// Server IDs of the presents sent one at a time; only a single-row selection fills it.
	/// </summary>
	private List<long>				sendList = new List<long>();

	// Use this for initialization
	void Awake ()
	{
		// Row prefab, cloned once per present by createPresent.
		itemObject = Resources.Load("menu/menu_presentbox/present_list") as GameObject;

		// Starting at SELECT with SubSeq 0 makes the first Update call InitPresentBoxSelect and
		// fetch the list.
		Seq			= (int)PBOX_SEQ.SELECT;
		SubSeq		= 0;
		WaitCount	= 0;
		selectIndex	= 0;
		presentsID.Clear();
		presents.Clear();
		sendList.Clear();
	}
	
	void Start ()
	{
		// releasePresentList and createPresentList need this scroll view, and they are first
		// reached from Update, which Unity runs after Start.
		listView	= gameObject.transform.Find("scroll_offset/scrollview").gameObject;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch( Seq ){
		case (int)PBOX_SEQ.WAITE:
			// With WaitCount 20 the count reaches -1 on the 21st frame, and only then is BackSeq
			// resumed.
			if( (--WaitCount) < 0 ){ Seq = BackSeq; WaitCount = 0; }
			break;
		case (int)PBOX_SEQ.SELECT:
			UpdatePresentBoxSelect ();
			break;
		case ((int)PBOX_SEQ.SC_SEND):
			UpdateServerSend();
			break;
		case ((int)PBOX_SEQ.POPUP):
			UpdatePopup();
			break;
		}
	}

	//PRESENTBOX_LISTの初期化設定.
	void InitPresentBoxSelect ()
	{
		// The parameters 0, 1 and 2 given here are read by selectCallback as back, receive items
		// only and receive all.
		GameObject parent	= gameObject;
		ButtonObject button	= parent.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( button != null ) { button.callBackParam = 0; button.callBack = selectCallback; button.enableBack(); }
		button				= parent.transform.Find("receive/btn_without_diver").GetComponent<ButtonObject>();
		if( button != null ) { button.callBackParam = 1; button.callBack = selectCallback; }
		button				= parent.transform.Find("receive/btn_receive_all").GetComponent<ButtonObject>();
		if( button != null ) { button.callBackParam = 2; button.callBack = selectCallback; }
		MenuUtil.LabelText( parent, "present_limit_top/info_txt", string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_limit_over_info_txt" ), PRESENT_LIMIT_MAX ) );

		// SubSeq moves to 1 so the following frames poll ServerClient until this request finishes.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
		SubSeq ++;
	}

	//プレゼント一覧の取得.
	void getPresentBoxList()
	{
		// presentsID is rebuilt as 0, 1, ... up to the count SaveData reports, so each entry is
		// its own position.
		presentsID.Clear();
	
		for (int i = 0; i < SaveData.GetPresentInfoMax(); i++){
			presentsID.Add(i);
		}
		SaveData.Data.PresentListCount = SaveData.GetPresentInfoMax();

		// The stored count is saved locally before comparing it with the server summary.
		SaveData.Save();

		//現在のプレゼントの総数と取得したプレゼントの総数が一致するか.
		var summary = SCAPI_SummaryInfomation.Data;
		// A missing summary counts as 0 presents, so any stored count above 0 turns the badge on.
		var presentCount = summary != null ? summary.PRESENT_BOX_COUNT : 0;
		// The exclamation badge on the gacha footer tab is shown when the saved count differs from
		// the summary's PRESENT_BOX_COUNT.
		Menu.Instance.ActiveFooterTabExclamationBage(FooterRoot.TAB_ID.TAB_GACHA, !(SaveData.Data.PresentListCount == presentCount));
	}

	// ListViewの初期化.
	void UpdatePresentBoxSelect ()
	{
		switch (SubSeq) {
			case 0:
				InitPresentBoxSelect();
				break;
			case 1:
				// Polls each frame until the list request finishes; on error the list is emptied
				// and shown as 0 presents with no popup.
				if( false == SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ){
					if( true == SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
						presentsID.Clear();
						releasePresentList();
						SubSeq++;
					} else {
						getPresentBoxList();
						// With no presents the NO_PRESENT popup is opened and SubSeq stays at 1,
						// because ChangeScreen moves Seq to POPUP anyway.
						if( presentsID.Count == 0 ) {
							popupID = (int)POPUP_ID.NO_PRESENT;	ChangeScreen( "popup" );
						} else {
							releasePresentList();
							createPresentList(listView, 10, presentsID);
							SubSeq++;
						}
					}
					// Runs after error, empty and filled lists alike, so the count labels always
					// match presentsID.
					setPresentBoxInfo();
				}
				break;
			case 2:
				// Idle step: the list screen now waits for selectCallback, and a SubSeq above 0 is
				// what lets the back button leave.
				break;
			}
	}

	void setPresentBoxInfo(){
		GameObject parent	= gameObject;
		// For example 37 presents show "37/200" on both the top and bottom labels.
		string inforstr		= string.Format("{0}/{1}", presentsID.Count, PRESENT_LIMIT_MAX );
		MenuUtil.LabelText( parent, "present_limit_top/value", inforstr );
		MenuUtil.LabelText( parent, "present_limit_bottom/value", inforstr );
	}

	// ListViewのプレゼントを積み込み.
	void createPresentList(GameObject parent, int offsetIndex, List<int> lists ) {
		ScrollViewController scrollView	= parent.GetComponent<ScrollViewController>();
		// The controller calls callbackCreatePresent once for each of lists.Count rows after
		// resetting the scroll position.
		scrollView.ResetScroll();
		scrollView.CreateListStart(parent, lists.Count, callbackCreatePresent );
	}

	GameObject callbackCreatePresent(GameObject parent, int index){
		PresentInfo info	= null;
		// The row index is mapped through presentsID, and each built row is recorded in presents
		// for later release.
		var presentID		= presentsID[index];
		info				= new PresentInfo();
		info.id				= presentID;
		// Passing 10 gives the row button the parameter 10 + index, which selectCallback reverses
		// by subtracting 10.
		info.obj			= createPresent( parent, info, index, 10 );
		presents.Add( info );
		return info.obj;
	}

	/// <summary>
	/// These four wrappers turn the present's ItemIcon into the sprite name, color, frame and
	/// background used by MenuUtil.SetItemIcon.
	/// </summary>
	string GetIconSpriteName( SaveData.PresentInfo info ){
		return SaveData.GetIconSpriteName( info.ItemIcon );
	}

	Color GetIconSpriteColor( SaveData.PresentInfo info ){
		return SaveData.GetIconSpriteColor( info.ItemIcon );
	}

	string GetIconFrameSpriteName( SaveData.PresentInfo info ){
		return SaveData.GetIconFrameSpriteName( info.ItemIcon );
	}

	string GetIconBGSpriteName( SaveData.PresentInfo info ){
		return SaveData.GetIconBGSpriteName( info.ItemIcon );
	}

	//プレゼント作成.
	GameObject createPresent(GameObject parent, PresentInfo info, int index, int offsetIndex ) {
		// Builds one row: clones the prefab under the scroll view, places it on the grid and fills
		// the subject and message labels.
		SaveData.PresentInfo presentInfo = SaveData.GetPresentInfo( info.id );
		var obj					= NGUITools.AddChild( parent, itemObject );
		var button				= obj.GetComponent<ButtonObject>();
		// Row buttons share selectCallback with the screen buttons; their parameter 10 + index
		// keeps them clear of the values 0 to 2.
		if( button != null ) { button.callBackParam = offsetIndex + index; button.callBack = selectCallback; }
		obj.transform.localPosition = new Vector3( grid_sx, grid_dy * (float)index + grid_sy, 0.0f );
		MenuUtil.LabelText( obj, "name_item_txt", presentInfo.Subject );
		MenuUtil.LabelText( obj, "present_txt", presentInfo.Message );	//スクロールビューにgridを使用するとsubject, messageが上手く表示できないので使用しない

		// Card presents show a face icon built from diverData.DiverSets, keyed by the present's
		// ItemID, and hide the item icon.
		if( presentInfo.Type == "card" ){
			MenuUtil.Active( obj, "item_icon", false );
			MenuUtil.Active( obj, "faceicon_pos", true );
			var diver_data		= SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[presentInfo.ItemID];
			var face			= obj.transform.Find( "faceicon_pos" ).gameObject;
			var face_object		= NGUITools.AddChild( face, Resources.Load( "menu/menu_common/faceicon_for_list_simple" ) as GameObject );
		
			if( face_object != null ) {
				FaceIconSimpleObject face_obj = face_object.GetComponent<FaceIconSimpleObject>();
				face_obj.SetFaceIcon( diver_data.image_id );
				face_obj.SetAttribute( (ELEMENT)diver_data.attribution );
				face_obj.SetSubAttribute( (ELEMENT)diver_data.attribution_sub );
				face_obj.SetRarity( diver_data.rarity );
			}
		}else if( GetIconSpriteName(presentInfo) != null ){
			MenuUtil.Active( obj, "item_icon", true );
			MenuUtil.SetItemIcon( obj, "item_icon", GetIconSpriteName(presentInfo), GetIconFrameSpriteName(presentInfo), GetIconBGSpriteName(presentInfo), GetIconSpriteColor(presentInfo) );
		}

		return obj;
	}

	//プレゼントBOXのリリース.
	void releasePresentList(){
		// Destroys every row object, clears the bookkeeping and lets the scroll controller drop
		// its own list, so a rebuild starts empty.
		for (int i = 0; i < presents.Count; i++) {
			Destroy( presents[i].obj );
			presents[i].obj		= null;
		}
		presents.Clear();
		ScrollViewController scrollView		= listView.GetComponent<ScrollViewController>();
		scrollView.ReleaseList();
	}

	/// <summary>
	/// Step 0 of sending: checks whether the chosen presents can be received and advances SubSeq,
	/// or opens the CARD_OVER popup instead.
	/// </summary>
	void InitServerSend ()
	{
		sendList.Clear();
		if (selectIndex == -3) {
			SubSeq++;
		} else if (selectIndex == -2) {
			// Receiving everything is blocked when any listed present is a card and
			// SaveData.IsCardMax(true, 0) reports the card limit.
			if( IsPresentListInCard() == true && SaveData.IsCardMax( true, 0 ) ) {
				popupID = (int)POPUP_ID.CARD_OVER;	ChangeScreen( "popup" );
			} else {
				SubSeq++;
			}
		} else if (selectIndex == -1) {
			SubSeq++;
		} else if (selectIndex >= 0) {
			// A single card row is checked the same way; only this branch puts a server ID into
			// sendList.
			if( IsCard(presentsID[selectIndex]) == true && SaveData.IsCardMax( true, 0 ) ) {
				popupID = (int)POPUP_ID.CARD_OVER;	ChangeScreen( "popup" );
			} else {
				SaveData.PresentInfo presentInfo = SaveData.GetPresentInfo( presentsID[selectIndex] );
				sendList.Add( presentInfo.ID );
				SubSeq++;
			}
		}
		sendIndex = 0;
	}
	
	/// <summary>
	/// Step 1: sends the request that matches selectIndex; SubSeq advances in every case, so the
	/// next frames wait for the reply.
	/// </summary>
	void StartServerSend ()
	{
		if( selectIndex >= 0 ) {
			if( sendIndex < sendList.Count ) {
				// The diver is added to SaveData before the acquire request is sent.
				DiverCheck( presentsID[selectIndex] );
				// The single present's server ID is passed to the request as a string through
				// currentStringParam.
				SingletonMonoBehaviour<ServerClient>.Instance.currentStringParam = sendList[sendIndex].ToString();
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_ACQUIRE );
			}
		} else if (selectIndex == -1) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_ACQUIRE_ITEMALL );
		} else if (selectIndex == -2) {
			// For "receive all", each card in the list is added locally as a diver before the
			// request.
			for( int i = 0; i < presentsID.Count; i++ ) {
				DiverCheck( presentsID[i] );
			}
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_ACQUIRE_ALL );
		} else if (selectIndex == -3) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SHOP_DIVER_WAKU );
		}

		SubSeq++;
	}

	/// <summary>
	/// Takes a SaveData present index; when that present is a card its ItemID is registered with
	/// SaveData.AddDiver.
	/// </summary>
	void DiverCheck( int index ){
		if( IsCard(index) ) {
			SaveData.PresentInfo presentInfo	= SaveData.GetPresentInfo( presentsID[index] );
			SaveData.AddDiver( presentInfo.ItemID );
		}
	}

	/// <summary>
	/// Step 2: once the request is done, an error returns to the list screen without a popup, and a
	/// frame purchase ends in a popup with no refresh.
	/// </summary>
	void WaitServerSend (){
		if( false == SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			if( true == SingletonMonoBehaviour<ServerClient>.Instance.IsError()){
				ChangeScreen("back_to_select" );
			}else if( selectIndex == -3 ){
				// A RESULT of 1 counts as a successful frame purchase; any other value shows the
				// network error popup.
				if( SCAPI_ShopDiverWaku.Data.RESULT == 1 ) {
					popupID = (int)POPUP_ID.CARD_FRAME_BUY_OK;	ChangeScreen( "popup" );
				} else {
					popupID = (int)POPUP_ID.NETWORK_ERROR;	ChangeScreen( "popup" );
				}
			} else {
				// After a receive, the present list, player, bank and summary data are queued
				// again, plus diver data and/or the item list depending on what could have been
				// received.
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_LIST );
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PLAYER_INFO );
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GALLEREX_BANK_INFO );
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_SUMMARY_INFOMATION );
				if( selectIndex == -2 ) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_LIST );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_HISTORY );
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
				} else if( selectIndex == -1 ) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
				} else if( selectIndex >= 0 ) {
					SaveData.PresentInfo presentInfo = SaveData.GetPresentInfo( presentsID[selectIndex] );
					// A single row is checked by type: cards refresh diver data, other types
					// refresh the item list.
					if( presentInfo.Type == "card" ) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_LIST );
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.DIVER_HISTORY );
					} else {
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_ITEM_LIST );
					}
				}
				SubSeq++;
			}
		}
	}
	
	void EndServerSend ()
	{
		// Step 3: waits for every queued refresh, then rebuilds the rows from the new SaveData; an
		// empty box just leaves the list released.
		if(false == SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			if( true == SingletonMonoBehaviour<ServerClient>.Instance.IsError()){
				ChangeScreen("back_to_select" );
			} else {
				getPresentBoxList();
				releasePresentList();
				if( presentsID.Count == 0 ){
				} else {
					createPresentList(listView, 10, presentsID);
				}
				setPresentBoxInfo();
				// The result popup matches the action: all, items only or a single present; SubSeq
				// 4 then opens it on the next frame.
				if( selectIndex == -2 ) {
					popupID = (int)POPUP_ID.ALL_GET;
				} else if( selectIndex == -1 ) {
					popupID = (int)POPUP_ID.TENS_GET;
				} else if( selectIndex >= 0 ) {
					popupID = (int)POPUP_ID.ONE_GET;
				}
				SubSeq++;
			}
		}
	}
	void UpdateServerSend ()
	{
		// Send steps run in order, one step or more per frame: 0 check, 1 request, 2 wait and
		// queue refreshes, 3 rebuild list, 4 show the result popup.
		switch ( SubSeq ) {
			case 0:
				InitServerSend();
				break;
			
			case 1:
				StartServerSend();
				break;

			case 2:
				WaitServerSend();
				break;

			case 3:	
				EndServerSend();
				break;

			case 4:	
				ChangeScreen( "popup" );
				break;

			}
	}

	void InitPopup ()
	{
		actionButton0		= null;
		actionButton1		= null;
		actionButton2		= null;
		actionButton3		= null;

		// Sets the popup's "switch" flag to true; UpdatePopup sets it back to false before the
		// closing wait.
		popupObject			= setPopupInfo( gameObject );
		MenuUtil.SetBool( popupObject, null, "switch", true );

		SubSeq++;
	}

	GameObject setPopupInfo(GameObject parent){
		GameObject popup = null;
		// Each popup's buttons get POPUP + n, where n is 0 for OK, close or no; an unknown popupID
		// builds nothing and returns null.
		switch ( popupID ) {
			case (int)POPUP_ID.NETWORK_ERROR:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title" ) );
					string titleStr		= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt" ) );
					MenuUtil.LabelText( popup, "pos/txt", titleStr );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
				}
				break;
			case (int)POPUP_ID.NO_PRESENT:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title" ) );
					string titleStr		= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_no_present_txt" ) );
					MenuUtil.LabelText( popup, "pos/txt", titleStr );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
				}
				break;
			case (int)POPUP_ID.ONE_GET:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title" ) );
					string titleStr		= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_present_txt" ) );
					MenuUtil.LabelText( popup, "pos/txt", titleStr );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
				}
				break;
			case (int)POPUP_ID.ALL_GET:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title" ) );
					string titleStr		= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_present_all_txt" ) );
					MenuUtil.LabelText( popup, "pos/txt", titleStr );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
				}
				break;
			case (int)POPUP_ID.TENS_GET:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_title" ) );
					string titleStr		= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_recieve_present_10_txt" ) );
					MenuUtil.LabelText( popup, "pos/txt", titleStr );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
				}
				break;
			case (int)POPUP_ID.CARD_OVER:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_3btn") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					ButtonObject button	= popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					button				= popup.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = ((int)PBOX_SEQ.POPUP)+1; button.callBack = selectCallback; MenuUtil.LabelText( popup, "pos/btn_01/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_extend_btn" ) ); }
					button				= popup.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = ((int)PBOX_SEQ.POPUP)+2; button.callBack = selectCallback; MenuUtil.LabelText( popup, "pos/btn_02/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_intension_btn" ) ); }
					button				= popup.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = ((int)PBOX_SEQ.POPUP)+3; button.callBack = selectCallback; MenuUtil.LabelText( popup, "pos/btn_03/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_pop_sell_btn" )); }
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_error_diver_count_over_title" ) );
					var overNum			= SaveData.GetCardOverNum();
					string messageStr	= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pb_error_diver_count_over_txt" ), overNum );
					MenuUtil.LabelText( popup, "pos/txt", messageStr );
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
					// Extending the frames first checks IsCardFrameMax with DIVER_FRAME_BUY_NUM
					// and opens either the "no more frames" popup or the purchase popup.
					actionButton1		= () => { if( SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM) == true ){ popupID = (int)POPUP_ID.CARD_FRAME_BUY_OVER; ChangeScreen( "popup" ); } else {popupID = (int)POPUP_ID.CARD_FRAME_BUY;ChangeScreen( "popup" );} };
					// Buttons 2 and 3 leave the present box for power-up or for the diver list in
					// sell mode, to free card space.
					actionButton2		= () => { ChangeScreen( "go_to_powerup" ); };
					actionButton3		= () => { ChangeScreen( "go_to_diverview" ); };
				}
				break;
			case (int)POPUP_ID.CARD_FRAME_BUY:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					ButtonObject button	= popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					button				= popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = ((int)PBOX_SEQ.POPUP)+1; button.callBack = selectCallback;}
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title" ) );
					// The text and yes-button label depend on whether GetDCNum() is above 0: use
					// what is held, or go to the shop.
					if( SaveData.GetDCNum() > 0 ) {
						MenuUtil.LabelText( popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_use_drop_txt" ) );
						MenuUtil.LabelText( popup, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn" ) );
					} else {
						MenuUtil.LabelText( popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_drop_txt" ) );
						MenuUtil.LabelText( popup, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn" ) );
					}
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
					// With some held, selectIndex -3 sends the frame purchase through the send
					// stage; otherwise it opens the shop and sets bShopDCMode.
					actionButton1		= () => { if( SaveData.GetDCNum() > 0 ) { selectIndex = -3; ChangeScreen( "sc_check" ); } else {ChangeScreen( "go_to_shop" ); Menu.Instance.bShopDCMode = true;} };
				}
				break;
			case (int)POPUP_ID.CARD_FRAME_BUY_OK:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_title" ) );
					// The message is formatted with the new SaveData.Data.CardMax.
					string messageStr	= string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_txt" ), SaveData.Data.CardMax );
					MenuUtil.LabelText( popup, "pos/txt", messageStr );
					// If the cards still exceed the limit after extending, the CARD_OVER popup
					// opens again; otherwise the list screen returns.
					actionButton0		= () => { if( SaveData.IsCardMax( true, 0 ) ) { popupID = (int)POPUP_ID.CARD_OVER;	ChangeScreen( "popup" ); } else {ChangeScreen( "back_to_select" );} };
				}
				break;
			case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
				{
					GameObject popup_prefab = Resources.Load("menu/menu_common/common_popup_1btn_small") as GameObject;
					popup					= NGUITools.AddChild( parent, popup_prefab ) as GameObject;
					MenuUtil.SetLayer( popup, popup_prefab.layer );
					ButtonObject button	= popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( button != null ) { button.callBackParam = (int)PBOX_SEQ.POPUP; button.callBack = selectCallback; button.enableBack(); }
					MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_title" ) );
					MenuUtil.LabelText( popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_txt" ) );
					actionButton0		= () => { ChangeScreen( "back_to_select" ); };
				}
				break;
			}
		return popup;
	}

	void setNextScenePopup(){
		// The popup is destroyed before its action runs, so an action that opens another popup
		// starts from a clean parent.
		Destroy( popupObject );	popupObject = null;
		switch ( popupSelect ) {
			case 0: if( actionButton0 != null ) { actionButton0(); } break;
			case 1: if( actionButton1 != null ) { actionButton1(); } break;
			case 2: if( actionButton2 != null ) { actionButton2(); } break;
			case 3: if( actionButton3 != null ) { actionButton3(); } break;
			}
	}

	void UpdatePopup ()
	{
		// Popup steps: 0 build, 1 wait for a press, 2 set the close flag and wait 20 frames, 3 run
		// the chosen action.
		switch ( SubSeq ) {
			case 0:
				InitPopup();
				break;
			
			case 1:
				break;

			case 2:
				MenuUtil.SetBool( popupObject, null, "switch", false );
				// Seq is POPUP here, so after the 21-frame wait step 3 runs in the popup stage.
				SetWait( Seq, 20 );
				SubSeq++;
				break;

			case 3:	
				// The action normally calls ChangeScreen; the "popup" tag resets SubSeq to 0 so
				// the next popup is built on the next frame.
				setNextScenePopup();
				break;

			}
	}
	
	/// <summary>
	/// Parks Update in WAITE for Count frames, then returns to nextSeq; ChangeScreen ignores every
	/// tag meanwhile.
	/// </summary>
	void SetWait (int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)PBOX_SEQ.WAITE;
	}

	void selectCallback ( int idx, int param ){
		// Every press is ignored while the menu system is moving between menus.
		if( Menu.MenuSubRoot.IsMoveMenu() == true )		{ return; }
		if( param >= 0 && param < (int)PBOX_SEQ.POPUP ) {
			// List-screen buttons count only in the SELECT stage, so they cannot start a second
			// send during a send or popup.
			if( Seq != (int)PBOX_SEQ.SELECT ){ return; }
			if( param == 0 ) {
				// Back leaves only once list setup has started, and the NG sound plays in both
				// cases.
				if( SubSeq > 0 ){
					ChangeScreen( "back_to_home" );
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			} else if( param == 1 ) {
				// "Receive items" needs at least one gem, item, coin or gacha present among the
				// built rows.
				if( presentsID.Count > 0 && IsPresentListInItem() ){
					selectIndex = -1;
					ChangeScreen( "sc_check" );
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				} else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			} else if( param == 2 ) {
				if( presentsID.Count > 0 ){
					selectIndex = -2;
					ChangeScreen( "sc_check" );
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				} else {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			} else if( param >= 10 ) {
				// Row buttons carry 10 + index, so a parameter of 13 selects row 3; the values 3
				// to 9 do nothing.
				var num			= param - 10;
				selectIndex		= num;
				ChangeScreen( "sc_check" );
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if( param >= (int)PBOX_SEQ.SC_SEND && param < (int)PBOX_SEQ.POPUP ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		} else if( param >= (int)PBOX_SEQ.POPUP && param < (int)PBOX_SEQ.END ) {
			// Popup presses count only in the popup stage at step 1, so a popup takes one press
			// and later ones are ignored until the next popup.
			if( Seq != (int)PBOX_SEQ.POPUP ){ return; }
			//プレゼントBOXのボタンクリック.
			if( SubSeq == 1 ) {
				popupSelect	= param - (int)PBOX_SEQ.POPUP;
				SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
	}

	void ChangeScreen( string tag ){
		// Tags arriving during WAITE are dropped, which keeps a press or action from cutting the
		// closing wait short.
		if( Seq == (int)PBOX_SEQ.WAITE ){ return; }
		if( tag == "back_to_home" ) {
			// Tags that leave this screen hand a menu number to MenuSubRoot.ChangeMenu and set
			// END, which stops Update from running any stage.
			Menu.MenuSubRoot.ChangeMenu(41, false, 20, null);	Seq = (int)PBOX_SEQ.END;
		} else if( tag == "go_to_shop" ) {
			Menu.MenuSubRoot.ChangeMenu(38, false, 20, null);	Seq = (int)PBOX_SEQ.END;
		} else if( tag == "go_to_powerup" ) {
			Menu.MenuSubRoot.ChangeMenu(2, false, 20, null);	Seq = (int)PBOX_SEQ.END;
		} else if( tag == "go_to_diverview" ) {
			Menu.MenuSubRoot.ChangeMenu(31, false, 20, null);	Menu.Instance.bDiversViewSellMode = true;	Seq = (int)PBOX_SEQ.END;
		} else if( tag == "popup" ) {
			Seq = (int)PBOX_SEQ.POPUP;	SubSeq = 0;
		} else if( tag == "sc_check" ) {
			Seq = (int)PBOX_SEQ.SC_SEND;	SubSeq = 0;
		} else if( tag == "back_to_select" ) {
			// Returning to the list screen uses step 2, the idle step, so the list is not fetched
			// again.
			Seq = (int)PBOX_SEQ.SELECT;	SubSeq = 2;
		}
	}

	/// <summary>
	/// Takes a SaveData present index and reports whether that present's Type is "card".
	/// </summary>
	bool IsCard( int index ){
		SaveData.PresentInfo presentInfo = SaveData.GetPresentInfo( index );
		return presentInfo.Type == "card" ? true : false;
	}

	bool IsPresentListInItem(){
		// Only rows already built in presents are scanned, and the scan returns on the first
		// matching type.
		foreach( var info in presents ) {
			SaveData.PresentInfo presentInfo = SaveData.GetPresentInfo( info.id );
			switch (presentInfo.Type) {
				case "gem":
				case "item":
				case "coin":
				case "gacha":
					return true;
				}
		}
		return false;
	}
	
	bool IsPresentListInCard(){
		// Returns true on the first row whose present is a card, and false when no rows exist.
		foreach( var info in presents ) {
			SaveData.PresentInfo presentInfo = SaveData.GetPresentInfo( info.id );
			switch (presentInfo.Type) {
				case "card":
					return true;
				}
		}
		return false;
	}

}
