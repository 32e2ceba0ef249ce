/*
 * Drives a screen where the player types a password of up to 10 characters, sends it to the server
 * to register a data transfer, and then shows the returned code, password and expiry in a popup.
 * Update runs a state machine on Seq and SubSeq. SELECT sets up the input and buttons, SEND makes
 * the request and shows the result popup, ERROR shows a one-button message, and WAITE counts
 * frames before resuming BackSeq. Button presses arrive through selectCallback, which only changes
 * Seq or SubSeq or calls helpers, so Update does the work on later frames. Every error popup and
 * the closed result popup return to SELECT step 1.
 */
using UnityEngine;

public class MenuDataTransferRoot : MonoBehaviour
{
	// シーケンス
	public enum SEQ
	{
		ERROR = -2,
		WAITE = -1,
		SELECT = 0,
		SEND = 10,
		END = 99999,
	}

	/// <summary>
	/// Seq holds a SEQ value as an int and SubSeq is the step inside it. SubSeq is reset to 0 on
	/// most changes of Seq, but SetWait leaves it as it is.
	/// </summary>
	private int Seq;
	private int BackSeq;
	private int SubSeq;
	private int WaitCount;

	private InputObject inputObj;

	private GameObject popupObj;

	private enum ERROR_ID
	{
		NONE,
		NETWORK_ERROR,
		CODE_ERROR,
		CODE_ERROR_TERM,
		CODE_EMPTY,
	}

	private int ErrorID;

	/// <summary>
	/// Tells UpdateErrorPopup where to go once the popup is closed. Every callErrorPopup call here
	/// passes SELECT with step 1.
	/// </summary>
	private int ErrorPopupNextSeq = (int)SEQ.ERROR;
	private int ErrorPopupNextSubSeq = 0;

	void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
	}

	void Start()
	{
		Seq = 0;
	}

	void Update()
	{
		switch( Seq )
		{
		case (int)SEQ.WAITE:
			// Because of the pre-decrement, a count of 20 takes 21 frames: the count goes from 19
			// down to 0 while waiting, and the frame that reaches -1 resumes BackSeq.
			if( --WaitCount < 0 )
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;

		case (int)SEQ.ERROR:
			UpdateErrorPopup();
			break;

		case (int)SEQ.SELECT:
			UpdateDataTransferSelect();
			break;

		case (int)SEQ.SEND:
			UpdateSend();
			break;
		}
	}

	private void InitDataTransferSelect()
	{
		GameObject topObj = gameObject;

		ButtonObject bObj;
		bObj = topObj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( bObj != null )
		{
			// The back button sends param 0 and the OK button sends param 1, both to
			// selectCallback.
			bObj.callBackParam = 0;
			bObj.callBack = selectCallback;
			bObj.enableBack();
		}


		bObj = topObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( bObj != null )
		{
			bObj.callBackParam = 1;
			bObj.callBack = selectCallback;
		}
		// OK stays hidden until callbackInput reports an entry.
		MenuUtil.Active( topObj, "pos/btn_ok", false );

		// input
		GameObject inputObj = topObj.transform.Find("pos/input/input_txt").gameObject;
		InputObject input = inputObj.GetComponent<InputObject>();
		input.MaxText = 10;
		input.keyboardType = TouchScreenKeyboardType.ASCIICapable;
		input.InputString = string.Empty;
		input.callBack = callbackInput;
		input.callBackParam = 2;

		UILabel label = inputObj.GetComponent<UILabel>();
		if( label != null )
		{
			label.text = input.InputString;
		}

		this.inputObj = input;

		
		// Step 1 idles, and selectCallback accepts params 0 and 1 only there.
		SubSeq ++;
	}

	private void callbackInput(string str,int param)
	{
		// Nothing hides OK again after this, so an emptied field is caught by the empty check in
		// selectCallback instead.
		MenuUtil.Active( gameObject, "pos/btn_ok", true );
	}

	private void UpdateDataTransferSelect()
	{
		switch( SubSeq )
		{
		case 0:
			InitDataTransferSelect();
			break;
		case 1:
			{
			}
			break;
		}
	}

	// --------------------------------------------------------
	// 送信
	private void InitSend()
	{
		// Reads the input captured in InitDataTransferSelect, so SELECT must have initialized
		// before SEND runs.
		SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD = inputObj.InputString;
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.USER_TRANSFER_PASSWORD );

		SubSeq ++;
	}

	private void InitPopup()
	{
		GameObject topObj = gameObject;
		// Loads the popup prefab and instantiates it as a child of this object.
		GameObject trObj = Resources.Load( "menu/menu_option/option_transfer_popup" ) as GameObject;
		GameObject popObj = NGUITools.AddChild(topObj,trObj);
		MenuUtil.SetLayer(popObj, trObj.layer);

		ButtonObject bObj;
		bObj = popObj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if( bObj != null )
		{
			bObj.callBackParam = 10;
			bObj.callBack = selectCallback;

		}

		// Fills the popup from ServerClient and the transfer response, which are set only after
		// the request has returned result 1.
		MenuUtil.LabelText( popObj, "pos/code/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_CODE );
		MenuUtil.LabelText( popObj, "pos/password/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD );
		MenuUtil.LabelText( popObj, "pos/validity/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString( SCAPI_TransferCode.Data.TRANSFER_EXPIRE) );
		// The "switch" flag is set true here and cleared when yes is pressed, before the wait that
		// ends in destroying the popup.
		MenuUtil.SetBool( popObj, null, "switch", true );

		popupObj = popObj;
		
		SubSeq ++;

	}

	private void UpdateSend()
	{
		switch( SubSeq )
		{
		case 0:
			InitSend();
			break;

		case 1:
			// Waits while the request is busy. A transport error skips the result check and opens
			// the network error popup, returning to SELECT with SubSeq 1.
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false )
			{
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true )
				{
					callErrorPopup( (int)ERROR_ID.NETWORK_ERROR, 0, 1 );
				}
				else
				{
					// Result 1 moves on to the popup. The listed codes show the illegal-code
					// message, -1312 shows the term message, and any other result shows the
					// network message.
					switch(SCAPI_TransferCode.Data.RESULT)
					{
					case 1:
						SubSeq ++;
						break;

					case -9002:
					case -9001:
					case -9999:
					case -9112:
						callErrorPopup( (int)ERROR_ID.CODE_ERROR, 0, 1 );
						break;
					case -1312:
						callErrorPopup( (int)ERROR_ID.CODE_ERROR_TERM, 0, 1 );
						break;
						
					default:
						callErrorPopup( (int)ERROR_ID.NETWORK_ERROR, 0, 1 );
						break;
					}
				}
			}
			break;

		case 2:
			InitPopup();
			break;

		// Idles until the yes press (param 10) makes selectCallback start a wait and set SubSeq to
		// 4.
		case 3:
			break;

		case 4:
			{
				// Reached only after the WAITE frames, so the popup is removed after its flag has
				// been cleared for that long.
				if( popupObj != null )
				{
					Destroy( popupObj );
					popupObj = null;
				}

				Seq = (int)SEQ.SELECT;
				// Step 1 skips re-initializing, so the button wiring and the typed password are
				// kept.
				SubSeq = 1;
			}
			break;
		}
	}
	
	// --------------------------------------------------------
	// エラーポップアップ
	private void InitErrorPopup()
	{
		Menu.MenuSubRoot.OpenPopup( Menu.CommonSubRoot.POPUP_BTN1_TYPE.OK, null, false );

		// Finds the popup by its clone name as a sibling of this object, so OpenPopup must have
		// created it under the same parent.
		GameObject obj = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;

		ButtonObject bObj;
		bObj = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if( bObj != null )
		{
			// Param -2 routes the OK press to the close branch of selectCallback.
			bObj.callBackParam = -2;
			bObj.callBack = selectCallback;
		}

		switch(ErrorID)
		{
		case (int)ERROR_ID.CODE_EMPTY:
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error") );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error_code") );
			break;
			
		case (int)ERROR_ID.CODE_ERROR:
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error") );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error_code_illegal") );
			break;

		case (int)ERROR_ID.CODE_ERROR_TERM:
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error") );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error_code_term") );
			break;

		case (int)ERROR_ID.NETWORK_ERROR:
		default:
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error") );
			MenuUtil.LabelText( obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "dt_error_net") );
			break;
		}
		
		SubSeq ++;
	}
	
	private void UpdateErrorPopup()
	{
		switch( SubSeq )
		{
		case 0:
			InitErrorPopup();
			break;
			
		// Waits for OK, which closes the popup and advances to step 2.
		case 1:
			break;
		case 2:
			// PopupClose
			Seq = ErrorPopupNextSeq;
			SubSeq = ErrorPopupNextSubSeq;
			break;
		}
	}

	private void callErrorPopup(int error_id,int next_seq,int next_subseq)
	{
		ErrorID = error_id;
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		// Setting SubSeq to 0 makes the next Update open the popup.
		Seq = (int)SEQ.ERROR;
		SubSeq = 0;
	}

	private void selectCallback(int idx,int param)
	{
		// Presses during a WAITE countdown are dropped.
		if( Seq == (int)SEQ.WAITE) return;

		if( param == -2 )
		{
			//エラーポップアップを閉じる
			if( SubSeq == 1 )
			{
				Menu.MenuSubRoot.ClosePopup();
				SubSeq ++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}

		if( param >= 0 && param < 10 )
		{
			if( Seq == (int)SEQ.SELECT && SubSeq == 1 )
			{
				if( param == 0)
				{
					ChangeScreen("back_to_menu");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
				else if( param == 1 )
				{
					// Null or empty input opens the CODE_EMPTY popup instead of sending.
					if( !string.IsNullOrEmpty( inputObj.InputString ) )
					{
						ChangeScreen("send");
					}
					else
					{
						callErrorPopup( (int)ERROR_ID.CODE_EMPTY, 0, 1 );
					}

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				else if( param == 2)
				{
					// 入力
				}
			}

		}
		else if( param >= 10 && param < 99999 )
		{
			// Only the result popup's yes button (param 10) lands here, and only while SubSeq is
			// 3.
			if( SubSeq == 3 )
			{
				MenuUtil.SetBool( popupObj, null, "switch", false );
				// SEND resumes after 21 frames, and the SubSeq++ makes that resume land on step 4.
				SetWait( 10, 20);
				SubSeq ++;
			}
		}
	}

	private void SetWait( int nextSeq,int Count )
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SEQ.WAITE;
	}

	private void ChangeScreen( string tag )
	{
		if( Seq == (int)SEQ.WAITE) return;

		if( tag == "back_to_menu" )
		{
			Menu.MenuSubRoot.ChangeMenu( Menu.TOP_PARTS_ID.OPTION, false, 20 );
			// END has no case in Update, so this object stops acting while the menu changes.
			Seq= (int)SEQ.END;
			SubSeq = 0;
		}
		else if( tag == "send" )
		{
			Seq= (int)SEQ.SEND;
			SubSeq = 0;
		}
	}
}
