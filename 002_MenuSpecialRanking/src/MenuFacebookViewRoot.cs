/*
 * Drives a Facebook account screen as a per-frame state machine: Update dispatches on Seq (the
 * phase), and each phase steps through SubSeq. The select phase wires the back and OK buttons and
 * shows the current login state, then idles at SubSeq 1 while selectCallback turns taps into
 * ChangeScreen calls. The login and logout phases poll MenuFacebookAPI until it is no longer busy
 * before moving on. Any failure goes through callErrorPopup, which records where to resume and
 * hands control to the error popup phase. A WAITE phase counts down frames and then restores
 * BackSeq, and both selectCallback and ChangeScreen ignore input while it runs.
 */
using UnityEngine;
using Mathf = UnityEngine.Mathf;


	public class MenuFacebookViewRoot : MonoBehaviour {
	
		/// <summary>
		/// Chooses the error popup text in InitErrorPopup: SET_MESSAGE shows the string passed to
		/// callErrorPopup, and any other value shows the generic network error text.
		/// </summary>
		private enum FB_ERROR_ID {
		
			NONE = 0,
			NETWORK_ERROR,
			SET_MESSAGE,
		}
		
		/// <summary>
		/// Values stored in Seq. ERROR_POPUP also serves as the callBackParam of the popup's OK
		/// button, which is how selectCallback tells it apart from the screen buttons (params 0 and
		/// 1). END has no case in Update, so reaching it stops all per-frame work.
		/// </summary>
		public enum FB_SEQ {
		
			ERROR_POPUP = -2,
			WAITE = -1,
			SELECT = 0,
			LOGIN = 10,
			LOGOUT = 20,
			END = 99999,
		}
	
	
	    //--------------------------------------
	    private int Seq;
	    /// <summary>
	    /// Phase restored when a WAITE countdown finishes; only SetWait sets it.
	    /// </summary>
	    private int BackSeq;
	    /// <summary>
	    /// Step within the current phase. Step 1 is the idle step for SELECT and the popup-shown
	    /// step for ERROR_POPUP, and selectCallback acts only while SubSeq is 1.
	    /// </summary>
	    private int SubSeq;
	    private int WaitCount;
	    private MenuFacebookAPI fbApi;
	    
	    /// <summary>
	    /// Login state cached when the select screen is built and after each login or logout; the
	    /// OK button starts logout when this is true and login when it is false.
	    /// </summary>
	    private bool bLogin;
	    /// <summary>
	    /// Set once the screen leaves for the menu; InitFacebookLogin does nothing while it is
	    /// true.
	    /// </summary>
	    private bool bExit;
	    
	    /// <summary>
	    /// Popup instance, either the one opened through Menu.MenuSubRoot or a copy of the prefab;
	    /// selectCallback closes or destroys it.
	    /// </summary>
	    private GameObject ErrorPopupObj;
	    private int ErrorID;
	    /// <summary>
	    /// Resume point that UpdateErrorPopup applies after the popup is dismissed; it stays
	    /// ERROR_POPUP until callErrorPopup overwrites it.
	    /// </summary>
	    private int ErrorPopupNextSeq = (int)FB_SEQ.ERROR_POPUP;
	    private int ErrorPopupNextSubSeq;
	    private string ErrorPopupString;
	    
	    //--------------------------------------
	    void Awake()
	    {
	        Seq = 0;
	        SubSeq = 0;
	        WaitCount = 0;
	        
	        bExit = false;
	        
	    }
	    
	    void Start()
	    {
	        fbApi = SingletonMonoBehaviour<MenuFacebookAPI>.Instance;
	        Seq = 0;
	    }
	
	    void Update()
	    {
	        switch(Seq){
	        case (int)FB_SEQ.WAITE:
	            // Update decrements before it tests for a value below zero, so SetWait(x, 30)
	            // holds WAITE for 31 Update calls: 30 counts down to 0, and the next call reaches
	            // -1 and triggers the return.
	            if((WaitCount -= 1) < 0){
	                Seq = BackSeq;
	                WaitCount = 0;
	            }
	            break;
	        
	        case (int)FB_SEQ.ERROR_POPUP:
	            UpdateErrorPopup();
	            break;
	        
	        case (int)FB_SEQ.SELECT:
	            UpdateFacebookSelect();
	            break;
	        
	        case (int)FB_SEQ.LOGIN:
	            UpdateFacebookLogin();
	            break;
	        
	        case (int)FB_SEQ.LOGOUT:
	            UpdateFacebookLogout();
	            break;
	        
	        default:
	            break;
	        }        
	    }
	    
	    
	    /// <summary>
	    /// The back button reports param 0 and OK reports param 1 to selectCallback. After
	    /// refreshing the labels, it enters a 30-frame wait that returns to SELECT, and the SubSeq
	    /// increment makes that return land on idle step 1 instead of building the screen again.
	    /// </summary>
	    private void InitFacebookSelect()
		{
			GameObject obj = gameObject;
			
			Transform tran = obj.transform.Find( "btn_back" );
			
			if( null != tran )
			{
				ButtonObject TapObj = tran.GetComponent<ButtonObject>();
				
				if( TapObj != null ) {
					TapObj.callBackParam = 0;
					TapObj.callBack = selectCallback;
					TapObj.enableBack();
				}
			}
			
			tran = obj.transform.Find( "pos/btn_ok" );
			
			if( null != tran )
			{
				ButtonObject TapObj = tran.GetComponent<ButtonObject>();
				
				if( TapObj != null ) {
					TapObj.callBackParam = 1;
					TapObj.callBack = selectCallback;
				}
			}
			
			bLogin = fbApi.IsLogin();
			
			setLoginInfo(bLogin);
			
			SetWait( Seq, 30 );
			SubSeq ++;
			
		}
		
		/// <summary>
		/// When logged in, the OK button reads as logout and the account rows are shown, filled
		/// with the profile name or a placeholder if the profile has not been fetched. When logged
		/// out, OK reads as login and the find-friend row is shown instead.
		/// </summary>
		private void setLoginInfo(bool login)
		{
			GameObject obj = gameObject;
			MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;
			
			if (login==true) {
				MenuUtil.LabelText(obj, "pos/btn_ok/ok_txt", msg.Get("menu", "fb_logout") );
				MenuUtil.Active(obj, "pos/main/find_friend", false);
				MenuUtil.Active(obj, "pos/main/account_title", true);
				MenuUtil.Active(obj, "pos/main/account", true);
				if (fbApi.IsGetProfile()==true) {
					MenuUtil.LabelText(obj, "pos/main/account", fbApi.GetMyName());
				} else {
					MenuUtil.LabelText(obj, "pos/main/account", "Not GetProfile");
				}
			} else {
				MenuUtil.LabelText(obj, "pos/btn_ok/ok_txt", msg.Get("menu", "fb_login") );
				MenuUtil.Active(obj, "pos/main/find_friend", true);
				MenuUtil.Active(obj, "pos/main/account_title", false);
				MenuUtil.Active(obj, "pos/main/account", false);
			}
		}
	    
	    private void UpdateFacebookSelect()
	    {
	        switch(SubSeq){
	        case 0:
	            InitFacebookSelect();
	            break;
	
	        default:
	            break;
	        }
	    }
	    
	    
	    /// <summary>
	    /// Locks the menu tabs and shows the connecting indicator, or the ServerClient popup when
	    /// there is no Menu, then starts the auth request; every exit from the login flow undoes
	    /// this lock.
	    /// </summary>
	    private void InitFacebookLogin()
		{
			if (bExit==true) {
				return;
			}
			
			if (null != Menu.Instance) {
				Menu.Instance.MenuTabLock = true;
				Menu.Instance.ActiveConnect(true);
			} else {
				ServerClient.Instance.PopupConnectShow(false);
			}
			
			fbApi.Request( (int)MenuFacebookAPI.FB_SEQ.URL_AUTH );
			
			SubSeq ++;		
		}
		
		/// <summary>
		/// Polls until the API is idle. On a failed login, cancel, login-failure and network errors
		/// show the API's own message, other errors show the generic text, and both resume at
		/// SELECT step 1; with no error it simply returns to select. A successful login chains a
		/// profile request and moves to step 2.
		/// </summary>
		private void WaitFacebookLogin()
		{
			if( !fbApi.IsBusy() )
			{
				if (fbApi.IsLogin()==false){
					if (fbApi.IsError((int)MenuFacebookAPI.FB_SEQ.URL_AUTH)==true) {
						switch(fbApi.GetErrorID((int)MenuFacebookAPI.FB_SEQ.URL_AUTH)) {
						case (int)MenuFacebookAPI.FB_ERROR_ID.CANCEL:
						case (int)MenuFacebookAPI.FB_ERROR_ID.LOGIN_FAIL:
						case (int)MenuFacebookAPI.FB_ERROR_ID.NETWORK_ERROR:
							callErrorPopup(
								(int)FB_ERROR_ID.SET_MESSAGE,
								(int)FB_SEQ.SELECT,1,
								fbApi.GetErrorMessage((int)MenuFacebookAPI.FB_SEQ.URL_AUTH) );
							
							break;
						default:
							callErrorPopup((int)FB_ERROR_ID.NETWORK_ERROR,(int)FB_SEQ.SELECT,1,null);
							break;
						}
					}
					else
					{
						ChangeScreen("back_to_select");
					}
					
					// Runs after callErrorPopup or ChangeScreen, so the lock is released whichever
					// way the failed login ended.
					if (null != Menu.Instance) {
						Menu.Instance.MenuTabLock = false;
						Menu.Instance.ActiveConnect(false);
					} else {
						ServerClient.Instance.PopupConnectHide();
					}

				} else {
					fbApi.Request( (int)MenuFacebookAPI.FB_SEQ.GET_PROFILE );
					
					SubSeq ++;		
				}
			}
		}
		
		
		/// <summary>
		/// Waits only for the profile request made in step 1. An error shows the network popup and
		/// releases the lock; success advances to step 3.
		/// </summary>
		private void WaitGamePlayFacebookFriendList() {
			if( fbApi == null )
			{
				return;
			}
			if( !fbApi.IsBusy() )
			{
				if (fbApi.IsError((int)MenuFacebookAPI.FB_SEQ.GET_PROFILE)==true) {
					callErrorPopup((int)FB_ERROR_ID.NETWORK_ERROR,(int)FB_SEQ.SELECT,1,null);
					
					if (null != Menu.Instance) {
						Menu.Instance.MenuTabLock = false;
						Menu.Instance.ActiveConnect(false);
					} else {
						ServerClient.Instance.PopupConnectHide();
					}
					
				} else {
					SubSeq ++;
				}

			}
		}
		
		
				
		/// <summary>
		/// Steps 0 to 2 start auth, wait for auth and wait for the profile. Step 3 only advances,
		/// which adds one frame before step 4 releases the lock, refreshes the login state and
		/// labels, and returns to the idle select step.
		/// </summary>
		private void UpdateFacebookLogin()
	    {
	        switch(SubSeq){
	        case 0:
	            InitFacebookLogin();
	            break;
	        case 1:
				WaitFacebookLogin();
	            break;
	       
	        case 2:
				WaitGamePlayFacebookFriendList();
	            break;	
	            
	        case 3:
	        
	        SubSeq ++;
	        break;
	        
	        
	        case 4:
	        
	            if (null != Menu.Instance) {
					Menu.Instance.MenuTabLock = false;
					Menu.Instance.ActiveConnect(false);
				} else {
					ServerClient.Instance.PopupConnectHide();
				}
			
	            bLogin = fbApi.IsLogin();
							
				setLoginInfo(bLogin);
				
				ChangeScreen("back_to_select");
	            break;
	        
	        default:
	            break;
	        }
	    }
	    
	    
	    private void InitFacebookLogout()
		{
	    	fbApi.Request( (int)MenuFacebookAPI.FB_SEQ.LOGOUT );
	        SubSeq ++;
		}
		
		/// <summary>
		/// Starts the logout request, waits for the API to go idle, then rebuilds the labels from
		/// the resulting login state before returning to select; this flow raises no error popup.
		/// </summary>
		private void UpdateFacebookLogout()
	    {
	        switch(SubSeq) {
	        case 0:
	            InitFacebookLogout();
	            break;
	        
	        case 1:
	            if( fbApi.IsBusy() == false )
	            {
	            	bLogin = fbApi.IsLogin();
					setLoginInfo(bLogin);
	            	ChangeScreen("back_to_select");
				}
	            break;
	        
	        default:
	            break;
	        }
	    }
	    
	    
	    /// <summary>
	    /// Uses Menu.MenuSubRoot's common one-button popup when there is one and finds its clone as
	    /// a sibling of this object; otherwise it instantiates the prefab under
	    /// Panel_Center_Center. Either way the OK button reports ERROR_POPUP to selectCallback.
	    /// </summary>
	    private void InitErrorPopup()
		{
			if( null != Menu.MenuSubRoot )
			{
				Menu.MenuSubRoot.OpenPopup( MenuSubRoot.POPUP_KIND.COMMON_POPUP_1BTN, null, false );
				ErrorPopupObj = transform.Find( "../common_popup_1btn(Clone)" ).gameObject;
			}
			else
			{
		    	ErrorPopupObj = NGUITools.AddChild(
		    		GameObject.Find("Panel_Center_Center"),
		    		Resources.Load("menu/menu_common/common_popup_1btn") as GameObject);
			}
		    
		    Transform tran = ErrorPopupObj.transform.Find("pos/btn_ok");
		    if( tran != null ) {
		        ButtonObject TapObj = tran.gameObject.GetComponent<ButtonObject>();
		        if( TapObj != null ) {
		            TapObj.callBackParam = (int)FB_SEQ.ERROR_POPUP;
					TapObj.callBack = selectCallback;
		            TapObj.enableBack();
		        }
		    }
			
			switch(ErrorID) {
			case (int)FB_ERROR_ID.SET_MESSAGE:
				MenuUtil.LabelText( ErrorPopupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error") );
				MenuUtil.LabelText( ErrorPopupObj, "pos/txt", ErrorPopupString);
				break;
			case (int)FB_ERROR_ID.NETWORK_ERROR:
			default:
				MenuUtil.LabelText( ErrorPopupObj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error") );
				MenuUtil.LabelText( ErrorPopupObj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fb_error_net") );
				break;
			}
			
			SubSeq ++;
		}
		
		/// <summary>
		/// Step 1 waits for the OK tap, which selectCallback turns into step 2; step 2 jumps to the
		/// resume point saved by callErrorPopup.
		/// </summary>
		private void UpdateErrorPopup()
	    {
	        switch(SubSeq){
	        case 0:
	            InitErrorPopup();
	            break;
	        
	        case 1:
	            break;
	        
	        case 2:
	            Seq = ErrorPopupNextSeq;
	            SubSeq = ErrorPopupNextSubSeq;
	            break;
	        
	        default:
	            break;
	        }
	    }

	    /// <summary>
	    /// Records the text choice and the resume point, then switches to the popup phase at step 0
	    /// so the next Update builds the popup. Example: a cancelled login passes SET_MESSAGE,
	    /// SELECT and 1, so dismissing the popup lands on the idle select step.
	    /// </summary>
	    private void callErrorPopup(int error_id, int next_seq, int next_subseq, string message)
		{
			ErrorID = error_id;
			ErrorPopupNextSeq = next_seq;
			ErrorPopupNextSubSeq = next_subseq;
			ErrorPopupString = message;
			
			Seq = (int)FB_SEQ.ERROR_POPUP;
			SubSeq = 0;
		}
		
		
	    void selectCallback( int idx,int param)
	    {
	        if( Seq == (int)FB_SEQ.WAITE )  {
	            return;
	        }
	        
	        // Popup OK acts only while the popup is shown (step 1). It closes the popup through
	        // MenuSubRoot or, for a self-made copy, clears its switch flag and schedules its
	        // destruction, then advances to step 2 so UpdateErrorPopup resumes.
	        if( param == (int)FB_SEQ.ERROR_POPUP )
	        {
	        	//エラーポップアップ
		        if( SubSeq == 1) {
			        if( null != Menu.MenuSubRoot )
					{
						Menu.MenuSubRoot.ClosePopup();
					}
					else
					{
	                    MenuUtil.SetBool( ErrorPopupObj, null, "switch", false);
	            		MenuUtil.DestroyObject( ErrorPopupObj, 20 );
	            	}
	                
	                SubSeq ++;
	                
	                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	            }
	        }
	        else if ( 0 <= param && param < 99999 )
	        {
		        // Screen buttons act only on step 1. Param 0 leaves for the menu, and only from
		        // SELECT; param 1 starts logout or login according to bLogin.
		        if( SubSeq != 1) {
		            return;
		        }
		        
		        if( param == 0) {
		            if ( Seq == (int)FB_SEQ.SELECT ){
		                ChangeScreen("back_to_menu");
		                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		            }
		        }
		        else if(param == 1) {
		            ChangeScreen( bLogin ? "logout" : "login");
		            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		        }
	        }
	    }
	    
	
	    void SetWait( int nextSeq, int Count)
	    {
	        WaitCount = Count;
	        BackSeq = nextSeq;
	        Seq = (int)FB_SEQ.WAITE;
	    }
	    
	    /// <summary>
	    /// Ignored during WAITE. back_to_select resumes at step 1, so the buttons are not wired
	    /// again; login and logout start at step 0; back_to_menu switches menus and sets END and
	    /// bExit, so no more per-frame work runs.
	    /// </summary>
	    void ChangeScreen(string tag)
	    {
	    
	        if (Seq ==(int)FB_SEQ.WAITE) {
	            return;
	        }
	    
	        if (tag == "back_to_menu") {
		        Menu.MenuSubRoot.ChangeMenu((Menu.MenuSubRoot.BackTab == 41)? 41:43, false, 20, null);
	            Seq = (int)FB_SEQ.END;
	            SubSeq = 0;
	            bExit = true;
	        }
	        else if ( tag == "back_to_select") {
	            Seq = (int)FB_SEQ.SELECT;
	            SubSeq = 1;
	        }
	        else if ( tag == "login") {
	            Seq = (int)FB_SEQ.LOGIN;
	            SubSeq = 0;
	        }
	        else if ( tag == "logout") {
	            Seq = (int)FB_SEQ.LOGOUT;
	            SubSeq = 0;
	        }
	    }
	}
