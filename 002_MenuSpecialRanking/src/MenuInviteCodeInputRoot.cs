/*
 * Runs a frame-driven state machine for an invite-code entry screen. On start it requests the
 * invite campaign master list and the invite count list from ServerClient, builds InviteInfo
 * entries from both responses and spawns list rows under a scroll object; the user then types a
 * code and sends it for registration. Update dispatches on Seq, and each Update* method steps
 * through SubSeq, where 0 runs the matching Init* method and later values wait. Button callbacks
 * all arrive in selectCallback, told apart by callBackParam (-2 popup OK, 1 back, 11 or more
 * send). Results and errors go through callErrorPopup, which stores the Seq/SubSeq to resume once
 * the popup's OK is pressed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Seq and SubSeq are read and written both by Update and by button callbacks, so a callback can
/// move the screen to another state between two frames.
/// </summary>
public class MenuInviteCodeInputRoot : MonoBehaviour {
	/// <summary>
	/// Campaign settings copied from the master list response, plus this user's counts and the rows
	/// spawned for the campaign.
	/// </summary>
	public class InviteHeader {
		public Int32				master_id;					// 招待キャンペーンのID
		public Int64				invite_end_at;				// 招待終了時間(UNIXタイムスタンプ)
		public Int32				condition_rank_invite;		// キーコードを発行するために必要な未フォロワーのランク
		public Int32				condition_clear_stage_id_invite;	// キーコードを発行するために必要な未フォロワーの通過ステージ
		public Int32				condition_limit_invite_count_invite;	// キーコードを発行できる最大人数
		public Int32				condition_rank_invited;			// キーコードを登録するために必要なフォロワーのランク
		public Int32				condition_clear_stage_id_invited;	// キーコードを登録するために必要なフォロワーの通過ステージ
		public Int32				condition_limit_invite_count_invited;	// フォローを登録できる最大数
		public String				banner_url_to;						// バナーURL(プレゼンの報酬受け取り後に表示するバナー)
		public String				banner_url_from;					// バナーURL
		public Int32				invite_count;						// 発行したキーコードの人数
		public Int32				invite_count_accu;					// 発行キーコードの人数（通算）
		/// <summary>
		/// Filled by setInviteInfoGameObject; nowInviteObj is reassigned as later rows are created,
		/// so after layout it points at the last row built.
		/// </summary>
		public GameObject			topObj;
		public GameObject			nowInviteObj;
		public GameObject			endBannerObj;
		public GameObject			noticeObj;
	}

	/// <summary>
	/// One reward entry from the master list response; obj is the row built for it, or stays null
	/// if no row was created.
	/// </summary>
	public class RewardItem {
		public Int32		invite_master_id;		// 招待キャンペーンID
		public Int32		target_count;			// 発行したキーコードの人数
		public Int32		item_category;			// アイテムカテゴリ
		public Int32		item_icon;				// アイコンID
		public Int32		item_id;				// アイテムID
		public Int32		item_level;				// アイテムレベル
		public Int32		item_amount;			// 個数
		public Int32		num;					// 数（詳細はDB参照）
		public String		subject;		// アイテム情報メッセージ
		public String		message;		// メッセージ情報メッセージ
		public GameObject	obj;
	}

	/// <summary>
	/// Groups one campaign's header with its input field and rewards; the constructor creates
	/// header and reward_list so neither is null.
	/// </summary>
	public class InviteInfo {
		public InviteHeader				header;
		/// <summary>
		/// Null until the list rows are built; IsShowKeyboard checks for null because of this.
		/// </summary>
		public InputObject				input;
		/// <summary>
		/// At most one reward for the user who enters a code; stays null when no matching reward is
		/// found.
		/// </summary>
		public RewardItem				input_reward;
		/// <summary>
		/// Every reward found for the user whose code is entered, in response order.
		/// </summary>
		public List<RewardItem>			reward_list;

		public InviteInfo() {
			header			= new InviteHeader();
			reward_list		= new List<RewardItem>();
		}
	}

	/// <summary>
	/// Update has no case for INVITE_ST or END, so in those states Update does nothing; END is
	/// where the screen rests after leaving for the menu.
	/// </summary>
	public enum SEQ {
		ERROR_POPUP  = (-2),
		WAITE        = (-1),
		SC_CHECK     = (0),
		SELECT       = (  1),
		INVITE_ST	 = ( 11 ),
		SEND         = (10000),
		END          = (99999),
	};

	/// <summary>
	/// Picks the title and text in InitErrorPopup; SEND_OK uses the same popup path to report a
	/// successful send.
	/// </summary>
	private enum ERROR_ID {
		NONE = 0,
		NETWORK_ERROR,
		SEND_OK,
		NO_EVENT_CODE,
		REGISTERED_CODE,
		CODE_EMPTY,
		NO_EVENT,
	};

	/// <summary>
	/// Current SEQ value, stored as Int32 so it can also hold the raw numbers passed to
	/// callErrorPopup and SetWait.
	/// </summary>
	private Int32		Seq;
	/// <summary>
	/// Seq to resume when a WAITE countdown ends; set only by SetWait.
	/// </summary>
	private Int32		BackSeq;
	/// <summary>
	/// Step inside the current Seq; 0 means its Init method has not run yet.
	/// </summary>
	private Int32		SubSeq;
	/// <summary>
	/// Never assigned in this class, so it keeps 0 and every row sits at x = 0.
	/// </summary>
	private float		grid_sx;
	private float		grid_sy				= 100.0f;
	/// <summary>
	/// Vertical advances used by setInviteInfoGameObject; negative values move each following row
	/// further down the scroll.
	/// </summary>
	private float		top_dy				= -358.0f;
	private float		present_dy			= -106.0f;
	private float		nowinvite_dy		= ( -228.0f );
	private float		item_dy				= ( -128.0f );
	private float		endlist_notice_dy	= ( -48.0f );
	private float		last_banner_dy		= ( -256.0f );
	private float		last_notice_dy		= ( -150.0f );

	/// <summary>
	/// Frames left in WAITE; Update decrements it and leaves the state once it drops below zero.
	/// </summary>
	private Int32		WaitCount;

	/// <summary>
	/// Row prefabs by use: 0 header row with input and OK button, 1 entry reward, 2 invite count, 3
	/// bottom banner, 4 bottom notice, 5 reward list row.
	/// </summary>
	private GameObject[]	inviteObj;
			
	/// <summary>
	/// Index into inviteList of the campaign whose send button was pressed; InitSendCode reads it.
	/// </summary>
	private Int32 selectInvite				= 0;
	private Int32 ErrorID					= 0;
	/// <summary>
	/// Seq and SubSeq that UpdateErrorPopup moves to after the popup's OK; set by callErrorPopup.
	/// </summary>
	private Int32 ErrorPopupNextSeq			= (int)SEQ.ERROR_POPUP;
	private Int32 ErrorPopupNextSubSeq		= 0;

	private List<InviteInfo>	inviteList	= new List<InviteInfo>();

	//	---------------------------------------------------------------------------
	//	シーケンス内部処理
	//	---------------------------------------------------------------------------
	private void Awake() {
		// Prefabs are loaded once here; setInviteInfoGameObject only instantiates them.
		inviteObj = new GameObject[6];
		inviteObj[ 0 ] = Resources.Load( "menu/menu_option/option_invite_01" ) as GameObject;
		inviteObj[ 1 ] = Resources.Load( "menu/menu_option/option_invite_02" ) as GameObject;
		inviteObj[ 2 ] = Resources.Load( "menu/menu_option/option_invite_03" ) as GameObject;
		inviteObj[ 3 ] = Resources.Load( "menu/menu_option/option_invite_04" ) as GameObject;
		inviteObj[ 4 ] = Resources.Load( "menu/menu_option/option_invite_05" ) as GameObject;
		inviteObj[ 5 ] = Resources.Load( "menu/menu_option/option_invite_list" ) as GameObject;

		Seq			= (int)SEQ.SC_CHECK;
		SubSeq		= 0;
		WaitCount	= 0;
	}

	/// <summary>
	/// Sets SC_CHECK again without touching SubSeq, which Awake has already reset to 0.
	/// </summary>
	void Start(){
		Seq = (int)SEQ.SC_CHECK;
	}

	/// <summary>
	/// Seq values with no case here (INVITE_ST, END or anything else) leave Update idle.
	/// </summary>
	private void Update() {
		switch ( Seq ) {
		case (int)SEQ.ERROR_POPUP:	UpdateErrorPopup();		break;
		// With WaitCount 30 the pre-decrement yields 29 down to -1, so the state lasts 31 frames
		// before Seq returns to BackSeq.
		case (int)SEQ.WAITE:		if ( (--WaitCount) < 0 ) { Seq = BackSeq; WaitCount = 0; } break;
		case (int)SEQ.SC_CHECK:		UpdateSCCheck();		break;
		case (int)SEQ.SELECT:		UpdateInviteSelect();	break;
		case (int)SEQ.SEND:			UpdateSendCode();		break;
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーン一覧取得
	//-----------------------------------------------------------
	private void InitSCCheck() {

		// Sets up the back button, issues both list requests and advances SubSeq so UpdateSCCheck
		// starts polling.
		GameObject self = this.gameObject;
		//戻る
		ButtonObject btn_back = self.transform.Find( "btn_back" ).GetComponent<ButtonObject>();
		// Param 1 is what selectCallback treats as the back button; enableBack is called only when
		// the button component is found.
		if ( btn_back != null ) { btn_back.callBackParam = 1;
			btn_back.callBack = new ButtonObject.callbackButton( selectCallback );
			btn_back.enableBack( );
		}

		// Both requests are issued in the same frame; SubSeq 1 then polls the client until it is
		// no longer busy.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(
			ServerClient.SEQ.INVITEMASTAER_LIST
		);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(
			ServerClient.SEQ.INVITECOUNT_LIST
		);
		// Moves UpdateSCCheck to case 1 so the requests are sent only once.
		++SubSeq;
	}

	//-----------------------------------------------------------
	//招待キャンペーン情報をセット
	//-----------------------------------------------------------
	private void setInviteInfo() {
		// Builds one InviteInfo from the single master record in the response and appends it to
		// inviteList.
		SCAPI_InviteMasterList._INVITE_MASTER_DATA master_data = SCAPI_InviteMasterList.Data.INVITE_MASTER_DATA;

		InviteInfo info = new InviteInfo();
		info.header.master_id					= master_data.id;
		info.header.invite_end_at				= master_data.invite_end_at;
		info.header.condition_rank_invite		= master_data.condition_rank_invite;
		info.header.condition_clear_stage_id_invite		= master_data.condition_clear_stage_id_invite;
		info.header.condition_limit_invite_count_invite	= master_data.condition_limit_invite_count_invite;
		info.header.condition_clear_stage_id_invited	= master_data.condition_clear_stage_id_invited;
		info.header.condition_limit_invite_count_invited	= master_data.condition_limit_invite_count_invited;
		info.header.banner_url_to				= master_data.banner_url_to;
		info.header.banner_url_from				= master_data.banner_url_from;
		// Counts default to 0 and are replaced only when the count record belongs to the same
		// campaign id.
		info.header.invite_count				= 0;
		info.header.invite_count_accu			= 0;

		SCAPI_InviteCountList._INVITE_COUNT_DATA count_data = SCAPI_InviteCountList.Data.INVITE_COUNT_DATA;
		// For example, master id 5 with a count record for id 5 copies that record's counts; a
		// record for id 6 leaves both at 0.
		if ( count_data.invite_master_id == info.header.master_id ) {
			info.header.invite_count			= count_data.invite_count;
			info.header.invite_count_accu		= count_data.invite_count_accu;
		}

		inviteList.Add( info );


		// Walks every entry in inviteList, not just the one added above, and attaches rewards by
		// matching campaign id.
		foreach( InviteInfo item in inviteList ) {
			foreach( SCAPI_InviteMasterList._INVITE_REWARD_DATA data in SCAPI_InviteMasterList.Data.INVITE_REWARD_FOR_INVITED_USER ) {
				if ( data.invite_master_id == item.header.master_id ) {
					RewardItem r_item		= new RewardItem();
					r_item.invite_master_id = data.invite_master_id;
					r_item.item_category	= data.item_category;
					r_item.item_icon		= data.item_icon;
					r_item.item_id			= data.item_id;
					r_item.item_level		= data.item_level;
					r_item.item_amount		= data.item_amount;
					r_item.num				= GetNum( data );
					r_item.subject			= data.reward_item_info;
					r_item.message			= data.reward_info_text;

					item.input_reward		= r_item;
					// Stops at the first match, so only one entry reward is kept even if the
					// response lists several.
					break;
				}
			}

			// Unlike the loop above there is no break, so every matching entry is appended in
			// response order.
			foreach( SCAPI_InviteMasterList._INVITE_REWARD_DATA data in SCAPI_InviteMasterList.Data.INVITE_REWARD_FOR_INVITE_USER ) {
				if ( data.invite_master_id == item.header.master_id ) {
					RewardItem r_item		= new RewardItem();
					r_item.invite_master_id = data.invite_master_id;
					r_item.item_category	= data.item_category;
					r_item.item_icon		= data.item_icon;
					r_item.item_id			= data.item_id;
					r_item.item_level		= data.item_level;
					r_item.item_amount		= data.item_amount;
					r_item.num				= GetNum( data );
					r_item.subject			= data.reward_item_info;
					r_item.message			= data.reward_info_text;
					item.reward_list.Add( r_item );
				}
			}
		}
	}

	/// <summary>
	/// Returns the amount shown for a reward by category: 1 gems, 2 coins, 3 gacha points, 4 and 5
	/// item_amount; 0 and any other value give 0.
	/// </summary>
	private Int32 GetNum( SCAPI_InviteMasterList._INVITE_REWARD_DATA info ) {
		switch ( info.item_category ) {
			case 0:								break;	// なし
			case 1:		return info.game_gem;			// ジェム
			case 2:		return info.game_coin;			// コイン
			case 3:		return info.gacha_point;		// ガチャポイント
			case 4:		return info.item_amount;		// アイテム
			case 5:		return info.item_amount;		// プレゼント
		}
		return 0;
	}
	/// <summary>
	/// Maps the reward's icon id to a sprite name through SaveData.
	/// </summary>
	private String GetIconSpriteName( RewardItem info ) {
		return SaveData.GetIconSpriteName( info.item_icon );
	}

	//-----------------------------------------------------------
	//招待キャンペーン一覧取得待ち
	//-----------------------------------------------------------
	private void UpdateSCCheck() {
		// Case 0 sends the requests once; case 1 runs every frame until the client is idle.
		switch ( SubSeq ) {
		case 0:
			InitSCCheck();
			break;
		case 1:
			// Returning while busy keeps SubSeq at 1, so the same check repeats next frame.
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) { break; }
			// On an error, the network error popup is shown and nothing is built. The list is
			// built only when both results are OK.
			if ( ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() )) {
				//エラー処理
				callErrorPopup( (int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 1 );	// ネットワークエラー
			} else if ( ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
					&& ( SCAPI_InviteMasterList.Data.RESULT == (int) ServerDataDefine.RESULT.RESULT_OK )
					&& ( SCAPI_InviteCountList.Data.RESULT == (int) ServerDataDefine.RESULT.RESULT_OK )
			) {
				// Builds the data before switching to SELECT, whose first step lays out rows from
				// inviteList.
				setInviteInfo();
				ChangeScreen( "select" );
			} else if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ) {
				callErrorPopup( (int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 1 );	// ネットワークエラー
			}
			break;
		}
	}

	//-----------------------------------------------------------
	//報酬アイコンを設定
	//-----------------------------------------------------------
	private void setItemIcon( GameObject obj, RewardItem info ) {
		//==================================================
		// けものアイコン
		//==================================================
		if ( info.item_category == 4 ) {
			// Category 4 rewards get a face icon: item_id indexes DiverSets, and the image id is
			// zero-padded to four digits, so image_id 12 gives the texture "chF_0012".
			DiversData.DiverData divdata = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ info.item_id ];
			GameObject pt = obj.transform.Find( "item_icon" ).gameObject;
			GameObject __clone = NGUITools.AddChild( pt, Resources.Load( "menu/menu_common/faceicon_for_list_simple" ) as GameObject );
			if ( __clone != null ) {
				// Attribute and rarity of the same entry pick the icon, frame and rarity frame
				// sprite suffixes.
				MenuUtil.TextureASync( __clone, "faceicon", "chF_" + string.Format( "{0:D4}", divdata.image_id ), null, ".png" );
				MenuUtil.SpriteName( __clone, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix( (ELEMENT)divdata.attribution ) );
				MenuUtil.SpriteName( __clone, "atb_frame", "atb_frame_" + ElementUtil.Suffix( (ELEMENT)divdata.attribution ) );
				MenuUtil.SpriteName( __clone, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix( divdata.rarity ) );
			}
			// The plain item sprites are hidden so only the face icon clone shows.
			MenuUtil.Active( obj, "item_icon/item_icon", false );
			MenuUtil.Active( obj, "item_icon/item_icon_mat", false );
		//==================================================
		// 通常アイコン
		//==================================================
		} else {
			MenuUtil.SpriteName( obj, "item_icon/item_icon", GetIconSpriteName( info ) );
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーン一覧を表示
	//-----------------------------------------------------------
	private void setInviteInfoGameObject( GameObject parent ) {
		// Each row is placed at the current dy, then dy moves down by that row's height. Example
		// with one entry reward and two list rewards: header 100, reward -258, count -364, rewards
		// -592 and -720, banner -1024, notice -1227.
		float dy = grid_sy;
		Int32 count = 0;
		foreach( InviteInfo info in inviteList ) {
			GameObject obj = NGUITools.AddChild( parent, inviteObj[ 0 ] );
			if ( obj != null ) {
				GameObject txt = obj.transform.Find( "input/input_txt" ).gameObject;
				info.input = txt.gameObject.GetComponent<InputObject>();
				// Codes are limited to 10 characters on an ASCII keyboard; the field starts empty
				// so the send check sees no input until the user types.
				info.input.MaxText = 10;
				info.input.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				info.input.InputString = string.Empty;
				info.input.callBack = null;
				// Same param as the OK button below; selectCallback subtracts 11 to turn it back
				// into an inviteList index.
				info.input.callBackParam = 11 + count;

				UILabel label = txt.GetComponent<UILabel>();
				if ( label != null ) {
					label.text = info.input.InputString;
				}

				ButtonObject btn = obj.transform.Find( "btn_ok" ).GetComponent<ButtonObject>();
				if ( btn != null ) { btn.callBackParam = 11 + count;
					btn.callBack = new ButtonObject.callbackButton( selectCallback );
				}
				if ( !String.IsNullOrEmpty( info.header.banner_url_from ) ) {
					SingletonMonoBehaviour<WebFileManager>.Instance.Texture( obj, "invite_banner", info.header.banner_url_from, WebFileManager.TYPE.BANNER );
				}

				// Remembered in the header so the campaign's top row can be found later.
				obj.transform.localPosition = new Vector3( grid_sx, dy, 0 );
				info.header.topObj = obj;

				// -358 is the height of the header row.
				dy += top_dy;
			}

			// The entry reward row is only added when setInviteInfo found one; otherwise the count
			// row moves up into its place.
			if ( info.input_reward != null ) {
				obj = NGUITools.AddChild( parent, inviteObj[ 1 ] );
				if ( obj != null ) {
					obj.transform.localPosition = new Vector3( grid_sx, dy, 0 );
					MenuUtil.LabelText( obj, "info_item_txt", info.input_reward.subject, false );
					setItemIcon( obj, info.input_reward );
					info.input_reward.obj = obj;

					dy += present_dy;
				}
			}

			// Shows this user's invite count using the "icir_invite_times" format string.
			obj = NGUITools.AddChild( parent, inviteObj[ 2 ] );
			float dy_local = 0.0f;
			if ( obj != null ) {
				obj.transform.localPosition = new Vector3( grid_sx, dy, 0 );
				string nowInvite = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_invite_times" ), info.header.invite_count );
				MenuUtil.LabelText( obj, "invite_times_value", nowInvite, false );
				info.header.nowInviteObj = obj;

				dy += nowinvite_dy;
				// Saved so the reward rows' total height can be measured afterwards.
				dy_local = dy;
			}

			for( Int32 i=0; i<info.reward_list.Count; ++i ) {
				obj = NGUITools.AddChild( parent, inviteObj[ 5 ] );
				if ( obj != null ) {
					obj.transform.localPosition = new Vector3( grid_sx, dy, 0 );
					MenuUtil.LabelText( obj, "invite_times_txt", info.reward_list[ i ].subject, false );
					MenuUtil.LabelText( obj, "info_item_txt", info.reward_list[ i ].message, false );
					setItemIcon( obj, info.reward_list[ i ] );
					info.reward_list[ i ].obj = obj;

					dy += item_dy;
				}
			}
			// Moves the count row's bottom text below the last reward row. In the example, (-848 -
			// -592) + -228 = -484 in the count row's local space.
			if ( info.header.nowInviteObj != null ) {
				GameObject endlist = info.header.nowInviteObj.transform.Find( "txt_02_bottom" ).gameObject;
				// The x here is also grid_sx, since the text is positioned inside the count row.
				endlist.transform.localPosition = new Vector3( grid_sx, (dy - dy_local) + nowinvite_dy, 0 );
				dy += endlist_notice_dy;
			}

			obj = NGUITools.AddChild( parent, inviteObj[ 3 ] );
			if ( obj != null ) {
				// Banner and notice rows are placed by their centre, so half their height is
				// added. The banner sits at dy - 128 and then dy moves the full -256.
				obj.transform.localPosition = new Vector3( grid_sx, dy + (last_banner_dy/2), 0 );
				info.header.nowInviteObj = obj;

				dy += last_banner_dy;
				if ( !String.IsNullOrEmpty( info.header.banner_url_to ) ) {
					SingletonMonoBehaviour<WebFileManager>.Instance.Texture( obj, "invite_banner_special", info.header.banner_url_to, WebFileManager.TYPE.BANNER );

				}
			}

			// The notice row is placed by its centre as well: dy - 75, then dy moves -150.
			obj = NGUITools.AddChild( parent, inviteObj[ 4 ] );
			if ( obj != null ) {
				obj.transform.localPosition = new Vector3( grid_sx, dy + (last_notice_dy/2), 0 );
				info.header.nowInviteObj = obj;
				dy += last_notice_dy;
			}
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーン一覧を表示
	//-----------------------------------------------------------
	private void InitInviteSelect() {
		GameObject self		= this.gameObject;
		// Rows are added under the scroll object, so layout coordinates are relative to it.
		GameObject scroll	= self.transform.Find( "scroll_offset/scroll" ).gameObject;
		setInviteInfoGameObject( scroll );

		//ウェイト入れる
		SetWait( (int)Seq, 30 );

		SubSeq++;
		// With no campaigns, the error popup replaces the wait at once and, when closed, returns
		// to SELECT with SubSeq 1, where only the back button acts.
		if ( inviteList.Count <= 0 ) {
			callErrorPopup( (int)ERROR_ID.NO_EVENT, 1, 1 );
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーン一覧を表示
	//-----------------------------------------------------------
	private void UpdateInviteSelect() {
		switch ( SubSeq ) {
		case 0:
			InitInviteSelect();
			break;
		case 1:
			break;
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーンキーを送信
	//-----------------------------------------------------------
	private void InitSendCode() {
		// selectInvite was set by selectCallback from the send button's param before switching to
		// SEND.
		InviteInfo info = inviteList[ selectInvite ];

		// An empty result shows the "no event code" popup instead of sending anything.
		String	send_key = ServerClient.RequestString( info.input.InputString );
		if ( !String.IsNullOrEmpty( send_key ) ) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request(
				ServerClient.SEQ.INVITEREGIST, send_key
			);
			SubSeq++;
		} else {
			callErrorPopup( (int)ERROR_ID.NO_EVENT_CODE, (int)SEQ.SELECT, 1 );		// キーが登録されていないエラー
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーンキーを送信
	//-----------------------------------------------------------
	private void WaitSendCode() {
		// Called every frame in SubSeq 1; returning while busy retries next frame.
		if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) { return; }

		if ( ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() )) {
			callErrorPopup( (int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 1 );	// ネットワークエラー
		} else if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ) {
			switch( SCAPI_InviteRegist.Data.RESULT ) {
				case	(int)ServerDataDefine.RESULT.RESULT_OK:
					callErrorPopup( (int)ERROR_ID.SEND_OK, (int)SEQ.SELECT, 1 );	// 通常完了
					// The present box list is requested after a successful registration, while the
					// success popup is shown.
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.PRESENTBOX_LIST );
					break;

				case	(int)ServerDataDefine.RESULT.RESULT_ERROR_NOT_EXIST_RECORD:
					callErrorPopup( (int)ERROR_ID.NO_EVENT_CODE, (int)SEQ.SELECT, 1 );	// キーが登録されていないエラー
					break;

				case	(int)ServerDataDefine.RESULT.RESULT_ERROR_ENTRY_CAMPAIGN:
					callErrorPopup( (int)ERROR_ID.REGISTERED_CODE, (int)SEQ.SELECT, 1 );  // 招待登録済みエラー
					break;

				// Any other result code is shown as an unknown code, like
				// RESULT_ERROR_NOT_EXIST_RECORD.
				default:
					callErrorPopup( (int)ERROR_ID.NO_EVENT_CODE, (int)SEQ.SELECT, 1 );	// キーが登録されていないエラー
					break;
			}
		}
	}

	//-----------------------------------------------------------
	//招待キャンペーンキーを送信
	//-----------------------------------------------------------
	private void UpdateSendCode() {
		switch ( SubSeq ) {
		case 0:
			InitSendCode();
			break;
		case 1:
			WaitSendCode();
			break;
		}
	}

	//-----------------------------------------------------------
	//情報表示
	//-----------------------------------------------------------
	private void InitErrorPopup() {
		// Opens the common one-button popup, then finds it as a sibling under the same parent by
		// its clone name.
		Menu.MenuSubRoot.OpenPopup( Menu.MenuSubRoot.POPUP_ID.COMMON_POPUP_1_BTN, null, false );

		// The path depends on the popup being created next to this object with its default
		// "(Clone)" name.
		GameObject popup	= this.gameObject.transform.Find("../common_popup_1btn(Clone)" ).gameObject;

		ButtonObject btn   = popup.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
		// Param -2 routes the popup's OK to the branch in selectCallback that closes it.
		if ( btn != null ) { btn.callBackParam = -2;
			btn.callBack = new ButtonObject.callbackButton( selectCallback );
		}

		// NETWORK_ERROR and every id without its own case fall through to the connection error
		// text.
		switch ( ErrorID ) {
			case (int)ERROR_ID.SEND_OK:			// 通常完了
				MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_complete_title" ), false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_complete_txt" ),  false );
				break;

			case (int)ERROR_ID.NO_EVENT:		// 開催イベントなし
				MenuUtil.LabelText( popup, "pos/title_txt", string.Empty, false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_no_event_txt" ),  false );
				break;

			case (int)ERROR_ID.NO_EVENT_CODE:	// キーが登録されていないエラー
				MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_title" ),	  false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_no_event_code" ), false );
				break;

			case (int)ERROR_ID.REGISTERED_CODE:		// 登録済みエラー
				MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_title" ),	  false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_registered_code" ), false );
				break;

			case (int)ERROR_ID.CODE_EMPTY:		// 未入力エラー
				MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_title" ),	  false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_code_empty" ), false );
				break;

			case (int)ERROR_ID.NETWORK_ERROR:	// ネットワークエラー
			default:
				MenuUtil.LabelText( popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_title" ),		  false );
				MenuUtil.LabelText( popup, "pos/txt",		SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "icir_error_connect_net" ), false );
				break;
		}

		// SubSeq 1 waits; selectCallback closes the popup and moves SubSeq to 2.
		SubSeq++;
	}

	private void UpdateErrorPopup() {
		switch ( SubSeq ) {
			case 0:
				InitErrorPopup();
				break;
			case 1:
				break;

			case 2:
				// Resumes the state passed to callErrorPopup; resuming at SubSeq 1 skips the
				// target state's Init method.
				Seq    = ErrorPopupNextSeq;
				SubSeq = ErrorPopupNextSubSeq;
				break;
		}
	}

	//-----------------------------------------------------------
	//情報表示
	//-----------------------------------------------------------
	private void callErrorPopup( Int32 error_id, Int32 next_seq, Int32 next_subseq ) {
		// Stores the message id and the resume state, then forces the popup sequence from its
		// first step.
		ErrorID					= error_id;
		ErrorPopupNextSeq		= next_seq;
		ErrorPopupNextSubSeq	= next_subseq;
		Seq						= (int)SEQ.ERROR_POPUP;
		SubSeq					= 0;
	}

	//-----------------------------------------------------------
	//キーボード表示中か
	//-----------------------------------------------------------
	private Boolean IsShowKeyboard()
	{
		// True while any campaign's input field has the on-screen keyboard open.
		foreach ( InviteInfo info in inviteList ) {
			if ( info.input != null && info.input.IsShowKeyboard() )	return true;
		}
		return false;
	}

	//-----------------------------------------------------------
	//各画面へ移動
	//-----------------------------------------------------------
	private void selectCallback( Int32 idx, Int32 param ) {
		// Presses are ignored while the keyboard is open or during a WAITE countdown.
		if ( IsShowKeyboard() )	return;

		if ( Seq == (int)SEQ.WAITE ) {	// 入力無効
			return;
		}

		if ( param == -2 ) {	// エラーポップアップ
			// The OK press counts only once the popup has been set up; afterwards SubSeq 2 blocks
			// repeated presses.
			if ( SubSeq == 1 ) {
				Menu.MenuSubRoot.ClosePopup();
				++SubSeq;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
		} else if ( param >= 1 && param < 10000 ) {
			// Params 1 to 9999 act only when SubSeq is 1 and Seq is not SEND, so no second send
			// can start while one is in progress.
			if ( SubSeq == 1 && Seq != (int)SEQ.SEND ) {
				if ( param == 1) {
					ChangeScreen( "back_to_menu" );
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				} else if ( param >= 11 ) {
					// For example, param 11 selects inviteList[0].
					Int32		inviteIndex = ( param - 11 );
					selectInvite = inviteIndex;

					InviteInfo	info = inviteList[ selectInvite ];
					if ( !String.IsNullOrEmpty( info.input.InputString ) ) {
						ChangeScreen("send");
					} else {
						callErrorPopup( (int)ERROR_ID.CODE_EMPTY, (int)SEQ.SELECT, 1 );
					}
					// The OK sound plays both when the code is sent and when the empty code popup
					// opens.
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
		} else if ( param >= 10000 && param < 99999 ) {
		}
	}

	//-----------------------------------------------------------
	//input処理
	//-----------------------------------------------------------
	private void callbackInput( String str, Int32 param ) {
	}

	//-----------------------------------------------------------
	//frame数
	//-----------------------------------------------------------
	private void SetWait( Int32 nextSeq, Int32 Count ) {
		// Stores the Seq to resume; Update's WAITE case counts down and restores it.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq		= (Int32) SEQ.WAITE;
	}

	//-----------------------------------------------------------
	//モードの切り替え。
	//-----------------------------------------------------------
	private void ChangeScreen( String tag ) {
		// Screen changes are ignored during a WAITE countdown.
		if ( Seq == (Int32) SEQ.WAITE) {
			return;
		}

		// Leaving for the option menu puts this object in END, where Update does nothing further.
		if ( tag == "back_to_menu" ) {
			Menu.MenuSubRoot.ChangeMenu( Menu.MenuSubRoot.SECOND_PARENT_ID.OPTION, false, (int)Menu.MenuSubRoot.PARENT_ID.INFO, null );
			Seq		= (int) SEQ.END;
			SubSeq	= 0;
		} else if ( tag == "select" ) {
			Seq       = (int)SEQ.SELECT;
			SubSeq    = 0;
		} else if ( tag == "send" ) {
			Seq			= (int)SEQ.SEND;
			SubSeq		= 0;
		} 
	}
}
