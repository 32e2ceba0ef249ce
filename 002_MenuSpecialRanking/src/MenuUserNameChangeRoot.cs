/*
 * Runs the screen for changing the user name as a per-frame state machine: Update dispatches on
 * Seq, and each section runs its Init step when SubSeq is 0 and then idles or polls. SELECT wires
 * the back and OK buttons and the input field, then waits 30 frames; each edit shows the OK button
 * only when checkName passes. OK moves to SEND, which stores the name in SaveData, requests
 * USER_NAME from ServerClient and, once the client is idle, opens a one-button popup chosen by the
 * result. A rejected or failed request restores the old name. Closing the popup returns to SELECT
 * at SubSeq 1, and button callbacks act only at SubSeq 1 while neither a wait nor the keyboard is
 * active.
 */
using UnityEngine;
using System;

public class MenuUserNameChangeRoot : MonoBehaviour 
{
	public enum SEQ : int {
		ERROR_POPUP = -2,
		WAITE       = -1,
		SELECT      = 0,
		SEND        = 1,
		END		    = 99999,
	}

	private enum ERROR_ID : int
	{
		NONE          = 0,
		NETWORK_ERROR = 1,	//通信エラー
		NAME_TABOO    = 2,	//禁止文字が含まれている
		NAME_COMPLETED= 3,	//変更完了
	}
	
	/// <summary>
	/// Seq holds a SEQ value; SubSeq is the step inside it and is reset to 0 on each switch so that
	/// section's Init runs once.
	/// </summary>
	private int Seq;
	/// <summary>
	/// Seq to resume when the WAITE countdown ends.
	/// </summary>
	private int BackSeq;
	private int SubSeq;
	private int WaitCount;
	
	private InputObject input;
	private string oldUserName;
	
	private int ErrorID;
	/// <summary>
	/// Where the popup returns after it closes, set by callErrorPopup.
	/// </summary>
	private int ErrorPopupNextSeq = (int)SEQ.ERROR_POPUP;
	private int ErrorPopupNextSubSeq;
	
	void Awake()
	{
		Seq = (int)SEQ.SELECT;
		SubSeq    = 0;
		WaitCount = 0;
	}
	
	void Start ()
	{
		Seq = (int)SEQ.SELECT;
	}
	
	void Update ()
	{
		switch( Seq ) {
		case (int)SEQ.WAITE :
			// Pre-decrement: with WaitCount 30 the value reaches 0 on the 30th frame and -1 on the
			// 31st, so Seq returns to BackSeq after 31 Update calls.
			if( 0 > --WaitCount ) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		
		case (int)SEQ.ERROR_POPUP :
			UpdateErrorPopup();
			break;
		
		case (int)SEQ.SELECT :
			UpdateUserNameChange();
			break;
		
		case (int)SEQ.SEND :
			UpdateSCSend();
			break;
		}
	}
	
	////////////////////////////////////////
	//
	// 名前変更
	//
	private void InitUserNameChange()
	{
		GameObject self = gameObject;
		
		ButtonObject btnObj = self.transform.Find( "btn_back" ).GetComponent<ButtonObject>();
		if( btnObj != null ) {
			btnObj.callBackParam = 0;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}
		btnObj = self.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
		if( btnObj != null ) {
			btnObj.callBackParam = 1;
			btnObj.callBack = selectCallback;
		}
		// Snapshot of the last confirmed name, used by checkName and restored if sending fails.
		oldUserName = String.Copy( SaveData.Data.UserName );
		
		GameObject inputObj = self.transform.Find( "pos/input/input_txt" ).gameObject;
		input = inputObj.GetComponent<InputObject>();
		input.MaxText = 8;
		input.InputString = SaveData.Data.UserName;
		input.callBack = new InputObject.callbackInput(callbackInput);
		input.callBackParam = 0;
		UILabel label = inputObj.GetComponent<UILabel>();
		if( label != null ) {
			label.text = input.InputString;
		}
		// OK stays hidden until an edit passes checkName.
		dispOkButton( false );
		
		// SetWait returns to SELECT, and the SubSeq increment makes it resume at step 1, so this
		// setup does not run again.
		SetWait( (int)Seq, 30 );
		SubSeq ++;
	}

    private void dispOkButton( bool f )
	{
		MenuUtil.Active( gameObject, "pos/btn_ok", f );
	}

    private void callbackInput( string str, int param )
	{
		// Runs on each input change and shows or hides OK to match the current text.
		dispOkButton( checkName()? true: false );
	}
	
	private void UpdateUserNameChange()
	{
		switch( SubSeq ) {
		case 0 :
			InitUserNameChange();
			break;
			
		case 1 :
			break;
		}
	}
	
	////////////////////////////////////////
	//
	// サーバに送信
	//
	private void InitSCSend()
	{
		// The new name is stored before the request; the result branches below either confirm it
		// or put oldUserName back.
		SaveData.Data.UserName = input.InputString;
			
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_NAME );
		SubSeq ++;
	}

	private void UpdateSCSend()
	{
		switch( SubSeq ) {
		case 0 :
			InitSCSend();
			break;
		
		case 1 :
			if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
				// A failed request or any other result code is treated as a network error and rolls the name back.
				switch( SingletonMonoBehaviour<ServerClient>.Instance.IsError()? 0: SCAPI_UserName.Data.RESULT ) {
				case 1 :	//変更完了
					callErrorPopup( (int)ERROR_ID.NAME_COMPLETED, (int)SEQ.SELECT, 1 );
					// Updating the snapshot makes checkName reject resending the same name.
					oldUserName = String.Copy( SaveData.Data.UserName );
					break;
				
				case (int)ServerClient.RESULT_CODE.INVALID_PARAM://ParamError //ADD FROM:20130110 アプリ側に直提供があった為、切替
				case (int)ServerClient.RESULT_CODE.EXISTING_USER_NAME :	//名前が存在している
					callErrorPopup( (int)ERROR_ID.NAME_TABOO, (int)SEQ.SELECT, 1 );
					SaveData.Data.UserName = string.Copy( oldUserName );
					break;
				
				default :
					callErrorPopup( (int)ERROR_ID.NETWORK_ERROR, (int)SEQ.SELECT, 1 );
					SaveData.Data.UserName = string.Copy( oldUserName );
					break;
				}
				dispOkButton( false );//ADD FROM:OKボタンの二度押し防止
			}
			break;
		}
	}
	
	////////////////////////////////////////
	//
	// エラーポップアップ
	//
	private void InitErrorPopup()
	{
		Menu.MenuSubRoot.OpenPopup( Popup.TYPE.ONE_BUTTON, null, false );//ボタン1つのポップアップ
		
		// The popup is found after OpenPopup by its clone name as a sibling of this object.
		GameObject obj = transform.Find( "../common_popup_1btn(Clone)" ).gameObject;
		ButtonObject btnObj = (ButtonObject)obj.transform.Find( "pos/btn_ok" ).GetComponent( typeof(ButtonObject) );
		if( btnObj != null ) {
			// Param -2 lets selectCallback tell this OK apart from the screen's back (0) and OK
			// (1) buttons.
			btnObj.callBackParam = (int)SEQ.ERROR_POPUP;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}
		
		// NETWORK_ERROR and any unknown ID share the connection-error text.
		switch( ErrorID ) {
		case (int)ERROR_ID.NAME_COMPLETED :
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "uncr_change_name_title" ), false );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "uncr_change_name_txt" ),false );
			break;
		case (int)ERROR_ID.NAME_TABOO :
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "uncr_error_title" ), false );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "uncr_error_taboo_txt" ), false );
			break;
		case (int)ERROR_ID.NETWORK_ERROR :
		default :
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "uncr_error_title" ),	false );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "uncr_error_connect_net_txt" ), false );
			break;
		}
		
		SubSeq ++;
	}
	
	private void UpdateErrorPopup()
	{
		switch( SubSeq ) {
		case 0 :
			InitErrorPopup();
			break;
		
		case 1 :
			break;
			
		// Reached when selectCallback closes the popup; each caller passes SELECT and 1, so the
		// name screen resumes idle without re-running its setup.
		case 2 :
			Seq    = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}
	
	/// <summary>
	/// SubSeq 0 makes InitErrorPopup run on the next frame.
	/// </summary>
	private void callErrorPopup( int error_id, int next_seq, int next_subseq )
	{
		ErrorID                = error_id;
		ErrorPopupNextSeq      = next_seq;
		ErrorPopupNextSubSeq   = next_subseq;
		Seq = (int)SEQ.ERROR_POPUP;
		SubSeq = 0;
	}


	bool IsShowKeyboard()
	{
		if (input!=null){
			if (input.IsShowKeyboard()){
				return true;
			}
		}
		return false;
	}

	private void selectCallback( int idx, int param )
	{
		// Taps are ignored while the keyboard is open or a wait is running.
		if (IsShowKeyboard()){ return ; }
		if (Seq == (int)SEQ.WAITE) return;
		
		if( param == (int)SEQ.ERROR_POPUP ) {
			if( SubSeq == 1 ) {
				Menu.MenuSubRoot.ClosePopup();
				SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if( 0<=param && 99999>param ) {
			if( SubSeq == 1 ) {
				//ルートTOP画面に戻る
				if( param == 0 ) {
					ChangeScreen( "back_to_menu" );
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				//名前変更
				} else if( param == 1 ) {
					// OK is checked again here because it may still be visible after an edit.
					if( checkName() ) {
						ChangeScreen( "send" );
					}
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
		}
	}
	
	private bool checkName()
	{
		// The text must pass the server client's name check and differ from oldUserName; an
		// unchanged name returns false.
		if( ServerClient.EnableUserName( input.InputString) == true && input.InputString != oldUserName ) {
			return true;
		}
		return false;
	}

	private void SetWait( int nextSeq, int Count )
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SEQ.WAITE;
	}
	
	private void ChangeScreen( string tag )
	{
		if( Seq == (int)SEQ.WAITE ) return;
		
		if( tag == "back_to_menu" ) {
			Menu.MenuSubRoot.ChangeMenu( 	(int)Menu.ChangeSubRoot_YSORT.STATUS,		//Next
											false,	//Forced
											20,	//FadeTime
											null );
			// END has no case in Update, so this object stays idle after leaving.
			Seq = (int)SEQ.END;
			SubSeq = 0;
			
		} else if( tag == "send" ) {
			Seq = (int)SEQ.SEND;
			SubSeq = 0;
		}
	}
}
