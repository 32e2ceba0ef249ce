/*
 * A name-entry dialog. Start wires the OK button, sets up an input limited to 8 characters with a
 * placeholder label, and clears the saved name. Pressing OK validates the text, stores it in
 * SaveData, sends a USER_NAME request and moves to WAIT. Update then polls ServerClient until it
 * is idle and branches on SCAPI_UserName.Data.RESULT: 1 closes the dialog and fires the
 * EventObject callback, -9112 and -9005 open an error popup, and any other value wipes the name.
 * Only the INPUT state accepts a new press.
 */
using UnityEngine;

public class UserName : MonoBehaviour {
	private enum SEQ {
		INPUT,
		WAIT,
		POPUP,
	}
	/// <summary>
	/// Seq starts at INPUT, the enum's first value; WAIT blocks presses until the server replies,
	/// and POPUP blocks them until the error popup is dismissed.
	/// </summary>
	private SEQ Seq;

	private InputObject iobj;
	private UILabel label;

	private static readonly string default_name = "请输入姓名"; 
	// Use this for initialization
	void Awake () {
	}

	void Start () {
		// 決定ボタンのイベント登録
		ButtonObject button = transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		button.callBack = ButtonCallback;
		button.callBackParam = 0;

		// The "switch" flag is set true here and set back to false only when the server accepts
		// the name.
		MenuUtil.SetBool( gameObject, null, "switch", true );

		Transform t = transform.Find("pos/input/input_txt");
		iobj = t.GetComponent<InputObject>();
		iobj.TouchEraseString = true;
		iobj.MaxText = 8;
		iobj.InputString = string.Empty;

		label = t.GetComponent<UILabel>();
		if( label != null ){
			label.text = default_name;
		}

		SaveData.Data.UserName = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
		switch( Seq ){
		case SEQ.INPUT:
			break;
		case SEQ.WAIT:
			// RESULT is read only once the client is no longer busy; until then WAIT simply
			// repeats each frame.
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false ){
				switch( SCAPI_UserName.Data.RESULT ){
				case 1:
					// 入力の完了を呼んであげる
					Seq = SEQ.INPUT;
					MenuUtil.SetBool( gameObject, null, "switch", false );

					// This branch needs an EventObject on the same GameObject; its callback runs
					// only if one has been assigned.
					EventObject evobj = GetComponent<EventObject>();
					if( evobj.callBack != null ){
						evobj.callBack( evobj.callBackParam );
					}
					break;
				case -9112:
				case -9005:
					// ポップアップ
					var popupResource = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
					// The popup is parented under the object found by the name Panel_Center_Center
					// and given the prefab's layer.
					var popupObject = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), popupResource);
					MenuUtil.SetLayer(popupObject, popupResource.layer );

					ButtonObject buttonObj = popupObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if( buttonObj != null ){
						buttonObj.callBackParam = 0;
						buttonObj.callBack = ButtonCallbackError;
					}

					MenuUtil.LabelText( popupObject, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_title"), false );
					MenuUtil.LabelText( popupObject, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "uncr_error_taboo_txt"), false );
					Seq = SEQ.POPUP;
					// The popup is kept so ButtonCallbackError can close it, and Seq stays POPUP
					// until then.
					popup = popupObject;
					break;
				default:
					// SaveDataで名前を削除する
					SaveData.Data.UserName = string.Empty;
					// iobjもリセットしとく
					Seq = SEQ.INPUT;
					iobj.InputString = string.Empty;
					if( label != null ){
						label.text = default_name;
					}
					break;
				}
			}
			break;
		case SEQ.POPUP:
			break;
		}
	}

	private GameObject popup;
	/// <summary>
	/// エラーポップアップのOKボタン
	/// </summary>
	void ButtonCallbackError( int idx, int param ){
		// Presses count only while a popup is open; the popup is switched off, passed to
		// DestroyObject with 10, and input resumes.
		if( Seq == SEQ.POPUP ){
			if( popup != null ){
				MenuUtil.SetBool( popup, null, "switch", false );
				MenuUtil.DestroyObject( popup, 10 );
				popup = null;
				Seq = SEQ.INPUT;
			}
		}
	}
	
	/// <summary>
	/// 決定ボタンが押されたイベント
	/// </summary>
	void ButtonCallback( int idx, int param ){
		if( iobj == null ){
			return ;
		}
		// The guards run in order: no input object, keyboard still shown, or a request or popup
		// already active each ignore the press.
		if( iobj.IsShowKeyboard() ){
			// 入力中は押せない
			return ;
		}
		if( Seq != SEQ.INPUT ){
			return ;
		}

		// 入力チェック(同じだったら問答無用で入力完了)
		if( ServerClient.EnableUserName( iobj.InputString ) == false ){
			// 入力間違いなので完了しない
			return ;
		}

		// Empty text is checked after EnableUserName; it resets the field to the placeholder and
		// sends no request.
		if( string.IsNullOrEmpty( iobj.InputString ) ){
			// 空の文字列の時は空扱いする
			iobj.InputString = string.Empty;
			if( label != null ){
				label.text = default_name;
			}
			return ;
		}

		// OK音
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		// 名前を保存する
		SaveData.Data.UserName = string.Copy( iobj.InputString );

		// 通信
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_NAME );

		// Moving to WAIT after the request starts the Update polling and blocks further presses.
		Seq = SEQ.WAIT;
	}
}
