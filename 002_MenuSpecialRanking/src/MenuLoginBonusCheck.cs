/*
 * A plain class whose Update its owner must call each frame. It decides whether to send the login
 * request again after the local date changes or after the day passes LOGIN_CHECK_HOUR, and then
 * waits for the reply. If the server's consecutive-login count differs from the saved one, it
 * shows a one-button popup whose OK reloads the login scene. IsBusy turns false once the check
 * completes without a popup. The loginDayChange flag on the shared GlobalParamObject carries the
 * day-change state from one instance to the next.
 */
using UnityEngine;
using System;

/// <summary>
/// ログインボーナスダイアログ表示
/// </summary>
public class MenuLoginBonusCheck
{
	//------------------------------------------------------
	// Private 定義
	//------------------------------------------------------
	private enum Sequence		// ログインボーナスチェック
	{
		PREPARE				= 0,
		EXECUTION			= 1,
		COMPLETE			= 2,
		SETUP_POPUP			= 3,
		WAIT				= 4,
		END					= 5,
	};

	/// <summary>
	/// Local hour boundary: a login recorded before this hour, checked at or after it, forces a new
	/// login.
	/// </summary>
	private const int LOGIN_CHECK_HOUR = 4;

	//------------------------------------------------------
	// Private 変数
	//------------------------------------------------------
	private MenuLoginBonusCheck.Sequence		Seq;
	/// <summary>
	/// True from construction until the COMPLETE state runs; it stays true while the popup path is
	/// active.
	/// </summary>
	private bool								bBusy;
	
	// ログインボーナス参照用
	private GlobalParamObject					globalParamObject = null;

	//------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------
	public MenuLoginBonusCheck()
	{
		Seq = MenuLoginBonusCheck.Sequence.PREPARE;
		bBusy = true;
		globalParamObject = SingletonMonoBehaviour<GlobalParamObject>.Instance;
	}

	~MenuLoginBonusCheck()
	{
	}

	//------------------------------------------------------
	// 更新
	//------------------------------------------------------
	public void Update()
	{
		switch (Seq)
		{
		//------------------------------------------------------
		case Sequence.PREPARE:
			// With no active connection, the check ends without sending a request.
			if(!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				bBusy = false;
				Seq = MenuLoginBonusCheck.Sequence.COMPLETE;
			}
			else if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				long serverTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
				long loginTime = SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.LOGIN);
				System.DateTime nowTime = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(serverTime).ToLocalTime();
				System.DateTime loginTimeTime = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(loginTime).ToLocalTime();

				bool isForceLogin = false ;
				// Example: last login at 23:50 on the 10th, now 00:10 on the 11th, flag false, so
				// a login is forced and the flag is set. The flag is cleared by the branch below
				// once the hour is 2 or later.
				if( !globalParamObject.loginDayChange && nowTime.Day != loginTimeTime.Day){
					// 日付が変更されたら一度ログインする
					isForceLogin = true ;
					globalParamObject.loginDayChange = true ;
				}else if ( globalParamObject.loginDayChange && nowTime.Hour > 1 ) {
					// 日付をまたいだことを認識したフラグを解除
					globalParamObject.loginDayChange = false ;
				}
				// Example: last login at 03:30, now 04:10, flag false, so a login is forced. This
				// can also fire right after the branch above clears the flag in the same call.
				if( !globalParamObject.loginDayChange && nowTime.Hour >= LOGIN_CHECK_HOUR && loginTimeTime.Hour < LOGIN_CHECK_HOUR ){
					// 午前４時以前にログインしていて、前回チェックした時点で午前４時を超えていた場合
					isForceLogin = true ;
					globalParamObject.loginDayChange = true ;
				}
				// Apart from a forced login, a request is also sent while the flag stays set and
				// serverTime exceeds loginTime by more than 300000.
				if ( isForceLogin || (( globalParamObject.loginDayChange ) && ( ( serverTime - loginTime ) > 300000 )) ) {
					// 不正なパケットが送られてくる様子なので、日付が変わってから最低５分は動作しないようにする（やむを得ずワークアラウンド）
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
					bBusy = true;
					Seq = MenuLoginBonusCheck.Sequence.EXECUTION;
				
				} else {
					bBusy = false;
					Seq = MenuLoginBonusCheck.Sequence.COMPLETE;
				}
			}
			break;
			
		//-----------------------------
		case Sequence.EXECUTION:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
				{
					// On error, bBusy turns false only on the next frame, when COMPLETE runs.
					Seq = MenuLoginBonusCheck.Sequence.COMPLETE;
				}
				else if((SCAPI_Login.Data != null) && (SCAPI_Login.Data.RESULT == 1))
				{
					// Only a changed consecutive count leads to the popup, and the day-change flag
					// is cleared for it; an equal count ends quietly.
					if(SCAPI_Login.Data.LOGIN_COUNT.cons != SaveData.Data.LoginBonusCount) {
						Seq = MenuLoginBonusCheck.Sequence.SETUP_POPUP;
						globalParamObject.loginDayChange = false ;
					} else {
						Seq = MenuLoginBonusCheck.Sequence.COMPLETE;
					}
				}
				else
				{
					Seq = MenuLoginBonusCheck.Sequence.COMPLETE;
				}
			}
			break;
			
		//-----------------------------
		case Sequence.COMPLETE:
			bBusy = false;
			break;
			
		//-----------------------------
		case Sequence.SETUP_POPUP:
			// The popup is opened only when no other popup is active, so this state keeps retrying
			// every frame until then.
			if(!Menu.MenuSubRoot.IsPopupActive()) {
				Menu.MenuSubRoot.OpenPopup(4, null, false);
				// The OpenPopup call must have created the one-button popup under menu_sub_root,
				// or this lookup has nothing to find.
				GameObject baseObject = GameObject.Find("menu_sub_root/common_popup_1btn(Clone)").gameObject;
				
				ButtonObject objButton = baseObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if (objButton != null)
				{
					objButton.callBackParam = 0;
					objButton.callBack = selectCallback;
					objButton.enableBack();
				}
				MessageData messageData = SingletonMonoBehaviour<MessageData>.Instance;
				MenuUtil.LabelText(baseObject, "pos/title_txt", messageData.Get("menu", "login_day_change_title"));
				MenuUtil.LabelText(baseObject, "pos/txt", messageData.Get("menu", "login_day_change_message"));
				
				// WAIT does nothing, so only the OK callback moves the state forward.
				Seq = MenuLoginBonusCheck.Sequence.WAIT;
			}
			break;
		
		//-----------------------------
		case Sequence.WAIT:
			break;
		}
	}
	

	//--------------------------------------------------
	// 各ボタンが押された時
	//--------------------------------------------------
	private void selectCallback(int idx, int param)
	{
		// メニューに戻る
		if(Seq == MenuLoginBonusCheck.Sequence.WAIT)
		{
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogin" , false );
			globalParamObject.toMenuScreen = (int)Menu.MENU_TASK.LOGIN_BONUS;
			Seq = MenuLoginBonusCheck.Sequence.END;
		}
	}

	//------------------------------------------------------
	public bool IsBusy()
	{
		return bBusy;
	}
}
