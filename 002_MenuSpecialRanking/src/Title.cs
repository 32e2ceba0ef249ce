using UnityEngine;
using System.Collections;

public class Title : MonoBehaviour
{
	private enum SEQ
	{
		IDLE,		
		START,
		SHOW,
		WAIT,
		DOWNLOAD,
		DOWNLOAD_END,
		DOWNLOAD_END_POPUP,
		DOWNLOADED_TO_START,
		QUIT_POPUP,
        EVENT_RESUME,
        EVENT_RESUME_POPUP,
        EVENT_RESUME_POPUP_END,
		RESUME,
		RESUME_POPUP,
		RESUME_POPUP_END,
		END,
		WAIT_NET,
        WAIT_GALLEREX_CONNECT_MAPPING,
        WAIT_GALLEREX_CONNECT_TRANSFER,
        WAIT_GALLEREX_CONNECT_POPUP,
        MENU,
		SELECT,
		SEND,
		ERROR,
	}

	private SEQ seq;
	private SEQ seqNext;	
	private int download_type;

	private bool bStartReady;
	private bool bStart;
	private int seqCount;

	private GameObject titlePopup;
	private GameObject webView;
	private GameObject cachePopup;
	private GameObject transferPopup;
	private GameObject transferIssuePopup;
	private GameObject facebookObj;
	private GameObject safetyPopup;
	private GameObject errorPopup;
	private GameObject resumePopup;

	[SerializeField] private GameObject title_root;
	[SerializeField] private GameObject download_root;
	[SerializeField] private UILabel download_root_info;
	[SerializeField] private GameObject download_tips_root;
	[SerializeField] private GameObject titlePopupRc;
	[SerializeField] private GameObject webViewRc;
	[SerializeField] private GameObject cachePopupRc;
	[SerializeField] private GameObject transferPopupRc;
	[SerializeField] private GameObject transferIssuePopupRc;
	[SerializeField] private GameObject errorPopupRc;
	[SerializeField] private GameObject resumePopupRc;
	[SerializeField] private GameObject facebookPopupRc;
	[SerializeField] private GameObject ecomodePopup;
	[SerializeField] private GameObject optionTransferPopup;
	[SerializeField] private GameObject info_root;
	[SerializeField] private UILabel infoTitle;
	[SerializeField] private UILabel infoMessage;
	private InputObject input_id;
	private InputObject input_pass;
	[SerializeField] private UICompositeToggle facebookToggle;

	//TIPS情報
	private int tips_show_sec_min = 120; //TipsTime 最小値
	private int tips_show_sec_max = 600; //TipsTime 最大値
	private enum TIPS
	{
		IDLE,
		OPEN,
		SHOW,
		CLOSE,
	}
	private TIPS tips_seq;
	private int tips_count;
	private int tips_index;

	private static bool backTitleFromeTransfer = false;
	public AssetFileManager assetFileManager
	{
		get
		{
			return m_AssetFileManager ?? (m_AssetFileManager = SingletonMonoBehaviour<AssetFileManager>.Instance);
		}
	}

	private AssetFileManager m_AssetFileManager;

	// Use this for initialization
	private void Awake()
	{
		seq = SEQ.IDLE;

		ButtonObject buttonStart = title_root.transform.Find("btn_start").GetComponent<ButtonObject>();
		buttonStart.callBack = okButtonCallback;
		buttonStart.callBackParam = 0;

		ButtonObject btnSupport = title_root.transform.Find("bg_img/btn_support").GetComponent<ButtonObject>();
		btnSupport.callBack = okButtonCallback;
		btnSupport.callBackParam = 1;

		string bundleVersionText = ServerClient.BundleVersion;
		MenuUtil.LabelText(title_root, "bg_img/version", "Version " + bundleVersionText);

		if (RootViewController.aspect5x8) {
			MenuUtil.WidgetSize(title_root, "bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(title_root, "btn_start/btn_bg", (int)(776 * RootViewController.fr), 90);
		}

		facebookToggle.booleanValue = SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsLogin();


	}

	// Use this for initialization
	private void Start()
	{
		seq = SEQ.START;
		bStart = false;
		bStartReady = false;

		if (SingletonMonoBehaviour<ServerClient>.Instance.AppConnectError)
		{
			return;
		}
		SingletonMonoBehaviour<RootController>.Instance.StartServer();
		if (SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MAINTENANCE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.VERSION_CHECK);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CONFIG);
        }
        else
        {
            SingletonMonoBehaviour<ServerClient>.Instance.StartSequence();
        }
        if (backTitleFromeTransfer)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
        }
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(true);


	}

    private IEnumerator OnApplicationPause(bool isPaused)
    {
		#if UNITY_EDITOR
		yield break;
		#endif
		
		if (!isPaused)
        {
            yield return null;

            while (SCAPI_Config.Data == null)
            {
                yield return null;
            }

            if (SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0)
            {
                yield break;
            }

            while (seq != SEQ.MENU)
            {
                yield return null;
            }

            string mappingString = UrlSchemeManager.CheckGallerexConnectMappingParam();
            if (mappingString != string.Empty)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_REGISTER, mappingString);
                seqNext = seq;
                seq = SEQ.WAIT_GALLEREX_CONNECT_MAPPING;
            }

            string transferString = UrlSchemeManager.CheckGallerexConnectTransferParam();
            if (transferString != string.Empty)
            {
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_TRANSFER, transferString);
                seqNext = seq;
                seq = SEQ.WAIT_GALLEREX_CONNECT_TRANSFER;
            }
        }
    }

	/// <summary>
	/// コールバック
	/// </summary>		
	private void okButtonCallback(int idx, int param)
	{
		switch (param)
		{
		case 0:
            if (bStartReady)
            {
                bool downloadFlag = assetFileManager.CheckDownloadFile();

                if (downloadFlag) {
                    
                    // 差分アプデの場合ポップアップ表示
                    MenuUtil.SetBool(info_root, null, "switch", true);
                    infoTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_title");
                    infoMessage.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_info_message");
                    
                } else {
                    bStart = true;
                }
            }
			break;
		case 1:
			if (seq == SEQ.SHOW)
			{
				if (titlePopup != null)
				{
					MenuUtil.SetBool(titlePopup, null, "switch", true);
				}
				else
				{
					titlePopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), titlePopupRc);
				}
				seq = SEQ.MENU;
				ButtonObject btn_close = titlePopup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
				btn_close.callBack = selectButtonCallback;
				btn_close.callBackParam = 0;
				btn_close.enableBack();
				ButtonObject btn01 = titlePopup.transform.Find("pos/Table/btn_01").GetComponent<ButtonObject>();
				btn01.callBack = selectButtonCallback;
				btn01.callBackParam = 1;
				ButtonObject btn02 = titlePopup.transform.Find("pos/Table/btn_02").GetComponent<ButtonObject>();
				btn02.callBack = selectButtonCallback;
				btn02.callBackParam = 2;

				ButtonObject btn03 = titlePopup.transform.Find("pos/Table/btn_03").GetComponent<ButtonObject>();
				btn03.callBack = selectButtonCallback;
				btn03.callBackParam = 3;

				ButtonObject btn04 = titlePopup.transform.Find("pos/Table/btn_04").GetComponent<ButtonObject>();
				btn04.callBack = selectButtonCallback;
				btn04.callBackParam = 4;

				ButtonObject btn05 = titlePopup.transform.Find("pos/Table/btn_05").GetComponent<ButtonObject>();
				btn05.callBack = selectButtonCallback;
				btn05.callBackParam = 5;

				ButtonObject btn06 = titlePopup.transform.Find("pos/Table/btn_06").GetComponent<ButtonObject>();
				btn06.callBack = selectButtonCallback;
				btn06.callBackParam = 6;

				ButtonObject btn07 = titlePopup.transform.Find("pos/Table/btn_07").GetComponent<ButtonObject>();
				btn07.callBack = selectButtonCallback;
				btn07.callBackParam = 7;

                //引き継ぎ諦めたのでボタン止める
                btn06.gameObject.SetActive(false);
                btn07.gameObject.SetActive(false);

				btn01.gameObject.SetActive(false);
				btn05.gameObject.SetActive(false);
				btn03.gameObject.SetActive(false);

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			break;
		}
	}

	/// <summary>
	/// 番号：Webビュー閉じる
	/// </summary>		
	private void webCloseButtonCallback(int idx, int param)
	{
		if (webView != null)
		{
			MenuUtil.SetBool(webView, null, "switch", false);
			MenuUtil.DestroyObject(webView);
			webView = null;

			MenuUtil.SetBool(titlePopup, null, "switch", true);
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	/// <summary>
	/// 番号：キャッシュ削除
	/// </summary>		
	private void cacheButtonCallback(int idx, int param)
	{
		if (cachePopup != null)
		{
			MenuUtil.SetBool(cachePopup, null, "switch", false);
			MenuUtil.DestroyObject(cachePopup);
			cachePopup = null;

			switch (param)
			{
			case 0:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
			case 1:
				SingletonMonoBehaviour<SoundManager>.Instance.Reset();
				SingletonMonoBehaviour<AssetFileManager>.Instance.DeleteData();
				SingletonMonoBehaviour<WebFileManager>.Instance.DeleteData();
				
                SCAPI_Config.UpdatePatchFiles();

				if (SingletonMonoBehaviour<AssetFileManager>.Instance.AssetBundleReady)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.Load();
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(0);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;
			}

			MenuUtil.SetBool(titlePopup, null, "switch", true);
		}
	}

	/// <summary>
	/// 番号：引き継ぎ
	/// </summary>		
	private void transferButtonCallback(int idx, int param)
	{
		if (transferPopup != null)
		{
			switch (param)
			{
			case 0:
				MenuUtil.SetBool(transferPopup, null, "switch", false);
                MenuUtil.DestroyObject(transferPopup);
				MenuUtil.SetBool(titlePopup, null, "switch", true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
			case 1:
				ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
				if (string.IsNullOrEmpty(ServerClient.RequestString(input_id.InputString)))
				{
					input_id.InputString = "error";
				}
				if (string.IsNullOrEmpty(ServerClient.RequestString(input_pass.InputString)))
				{
					input_pass.InputString = "error";
				}
				client.TRANSFER_CODE = ServerClient.RequestString(input_id.InputString);
				client.TRANSFER_PASSWORD = ServerClient.RequestString(input_pass.InputString);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_TRANSFER);
				seq = SEQ.WAIT_NET;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;
			}
		}
	}

	/// <summary>
	/// 番号：エコモード
	/// </summary>		
	private void ecoButtonCallback(int idx, int param)
	{
		if (safetyPopup != null)
		{
			MenuUtil.SetBool(safetyPopup, null, "switch", false);
			MenuUtil.DestroyObject(safetyPopup);
			safetyPopup = null;

			MenuUtil.SetBool(titlePopup, null, "switch", true);

			switch (param)
			{
			case 1:
				SaveData.ClearFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;
			case 2:
				SaveData.SetFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;
			default:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
			}
		}
	}

	public void facebookOpenButtonCallBack()
	{
        facebookObj = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), facebookPopupRc);
		if (facebookObj != null)
		{
			MenuUtil.SetLayer(facebookObj, facebookPopupRc.layer);
			MenuUtil.SetBool(facebookObj, null, "switch", true);
			ButtonObject btn = facebookObj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			btn.callBack = facebookCloseButtonCallback;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	private void facebookCloseButtonCallback(int idx, int param)
	{
		if (facebookObj != null)
		{
			MenuUtil.SetBool(facebookObj, null, "switch", false);
			MenuUtil.DestroyObject(facebookObj);
			facebookObj = null;
		}

		facebookToggle.booleanValue = SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsLogin();

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}
	/// <summary>
	/// 選択ボタン
	/// </summary>		
	private void selectButtonCallback(int idx, int param)
	{
		if (seq != SEQ.MENU)
		{
			return;
		}
		if (titlePopup == null)
		{
			return;
		}

		switch (param)
		{
		case 0:
			MenuUtil.SetBool(titlePopup, null, "switch", false);
			seq = SEQ.SHOW;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;

		case 1:
			transferPopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), transferPopupRc);
			if (transferPopup != null)
			{
				ButtonObject btn_no = transferPopup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				btn_no.callBack = transferButtonCallback;
				btn_no.callBackParam = 0;
				btn_no.enableBack();
				ButtonObject btn_yes = transferPopup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				btn_yes.callBack = transferButtonCallback;
				btn_yes.callBackParam = 1;
				Transform idText = transferPopup.transform.Find("pos/id_input/input_txt");
				Transform passText = transferPopup.transform.Find("pos/pass_input/input_txt");
				input_id = idText.GetComponent<InputObject>();
				input_id.MaxText = 10;
				input_id.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				input_pass = passText.GetComponent<InputObject>();
				input_pass.MaxText = 10;
				input_pass.keyboardType = TouchScreenKeyboardType.ASCIICapable;
			}
			MenuUtil.SetBool(titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;

		case 2:
			cachePopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), cachePopupRc);
			if (cachePopup != null)
			{
				MenuUtil.SetLayer(cachePopup, cachePopupRc.layer);
				ButtonObject btn_no = cachePopup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				btn_no.callBack = cacheButtonCallback;
				btn_no.callBackParam = 0;
				btn_no.enableBack();
				ButtonObject btn_yes = cachePopup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				btn_yes.callBack = cacheButtonCallback;
				btn_yes.callBackParam = 1;
			}
			MenuUtil.SetBool(titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;

		case 3:
			
			webView = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), webViewRc);
			if (webView != null)
			{
				MenuUtil.SetLayer(webView, webViewRc.layer);
				var web = webView.GetComponentInChildren<WebViewController>();
				web.ClearHeader();
				web.AddHeader("X-APP-VERSION", ServerClient.AppVersion.ToString());
				web.AddHeader("X-USER-ID", SaveData.Data.INVITE_CODE);
				web.AddHeader("X-OS-VERSION", SystemInfo.operatingSystem);
				web.LoadUrl(SCAPI_Config.Data.GAME_CONFIG.webview_url_cs);				
				MenuUtil.SetBool(webView, null, "switch", true);
				ButtonObject btn_close = webView.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
				btn_close.callBack = webCloseButtonCallback;
				btn_close.callBackParam = 0;
				btn_close.enableBack();
			}

			MenuUtil.SetBool(titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			
			break;

		case 4:
			safetyPopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), ecomodePopup);
			if (safetyPopup != null)
			{
				MenuUtil.LabelText(safetyPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_title"));
				MenuUtil.LabelText(safetyPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_txt") + "\n\n" + (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC) ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_eco") : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_normal")));
				MenuUtil.LabelText(safetyPopup, "pos/btn_eco/eco_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_eco"));
				MenuUtil.LabelText(safetyPopup, "pos/btn_normal/normal_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_normal"));

				if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC))
				{
					MenuUtil.Active(safetyPopup, "pos/btn_eco/img_on", true);
					MenuUtil.Active(safetyPopup, "pos/btn_eco/img_off", false);
					MenuUtil.Active(safetyPopup, "pos/btn_normal/img_on", false);
					MenuUtil.Active(safetyPopup, "pos/btn_normal/img_off", true);
				}
				else
				{
					MenuUtil.Active(safetyPopup, "pos/btn_eco/img_on", false);
					MenuUtil.Active(safetyPopup, "pos/btn_eco/img_off", true);
					MenuUtil.Active(safetyPopup, "pos/btn_normal/img_on", true);
					MenuUtil.Active(safetyPopup, "pos/btn_normal/img_off", false);
				}

				ButtonObject btn_close = safetyPopup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
				btn_close.callBack = ecoButtonCallback;
				btn_close.callBackParam = 0;
				btn_close.enableBack();
				ButtonObject btn_no = safetyPopup.transform.Find("pos/btn_normal").GetComponent<ButtonObject>();
				btn_no.callBack = ecoButtonCallback;
				btn_no.callBackParam = 1;
				ButtonObject btn_yes = safetyPopup.transform.Find("pos/btn_eco").GetComponent<ButtonObject>();
				btn_yes.callBack = ecoButtonCallback;
				btn_yes.callBackParam = 2;
			}
			MenuUtil.SetBool(titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;

		case 5:	// 引き継ぎコード発行
			transferIssuePopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), transferIssuePopupRc);
			if (transferIssuePopup != null)
			{
				// 入力フォーム
				var idText = transferIssuePopup.transform.Find("pos_/group/id_input/input_txt");
				input_id = idText.GetComponent<InputObject>();
				input_id.MaxText = 10;
				input_id.keyboardType = TouchScreenKeyboardType.ASCIICapable;

				var input = idText.GetComponent<InputObject>();
				input.MaxText = 10;
				input.keyboardType = TouchScreenKeyboardType.ASCIICapable;
				input.InputString = string.Empty;
				var label = idText.GetComponent<UILabel>();
				if (label != null)
				{
					label.text = input.InputString;
				}

				// NO
				ButtonObject btn_no = transferIssuePopup.transform.Find("pos_/group/btn_no").GetComponent<ButtonObject>();
				btn_no.callBack = delegate { 
					MenuUtil.SetBool(transferIssuePopup, null, "switch", false);
                    MenuUtil.DestroyObject(transferIssuePopup);
					MenuUtil.SetBool(titlePopup, null, "switch", true);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				};

				// YES
				ButtonObject btn_yes = transferIssuePopup.transform.Find("pos_/group/btn_yes").GetComponent<ButtonObject>();
				btn_yes.callBack = delegate {					
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

					if (string.IsNullOrEmpty(input.InputString))
					{
						ShowErrorPopup(0);
						return;
					}
					
					SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD = input.InputString;
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_TRANSFER_PASSWORD);
					SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.USER_TRANSFER_PASSWORD];
					api.OnSuccess = delegate {
						seq = SEQ.SHOW;
						MenuUtil.SetBool(transferIssuePopup, null, "switch", false);
						showTransferCodePopup(transferIssuePopup);
					};
					api.OnError = delegate {
						ShowErrorPopup(SCAPI_TransferCode.Data.RESULT);
					};					
				};
			}
			MenuUtil.SetBool(titlePopup, null, "switch", false);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;

        case 6:
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            Application.OpenURL(SCAPI_GallerexConnectUrl.Data.DATA.mappingURL);
            break;

        case 7:
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            Application.OpenURL(SCAPI_GallerexConnectUrl.Data.DATA.transferURL);
            break;
		}
	}

	/// <summary>
	/// 差分ダウンロード許可
	/// </summary>
	public void infoOkButtonCallback()
	{
		MenuUtil.SetBool(info_root, null, "switch", false);
		bStart = true;
	}

	/// <summary>
	/// 差分ダウンロード拒否
	/// </summary>
	public void infoCancelButtonCallback()
	{
		MenuUtil.SetBool(info_root, null, "switch", false);
	}

	private void showTransferCodePopup(GameObject parent)
	{
		var obj = NGUITools.AddChild(parent, optionTransferPopup);
		MenuUtil.SetLayer(obj, optionTransferPopup.layer);
		ButtonObject btn = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBack = delegate { 
				MenuUtil.SetBool(transferIssuePopup, null, "switch", false);
                MenuUtil.DestroyObject(transferIssuePopup);
				MenuUtil.SetBool(titlePopup, null, "switch", false);
				MenuUtil.SetBool(obj, null, "switch", false);
			};
		}
		MenuUtil.LabelText(obj, "pos/code/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_CODE);
		MenuUtil.LabelText(obj, "pos/password/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD);
		MenuUtil.LabelText(obj, "pos/validity/input_txt", SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString(SCAPI_TransferCode.Data.TRANSFER_EXPIRE));
		MenuUtil.SetBool(obj, null, "switch", true);
	}

	private void ShowErrorPopup(int errorCode)
	{	
		errorPopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), errorPopupRc);
		MenuUtil.SetLayer(errorPopup, errorPopupRc.layer);
		ButtonObject btn = errorPopup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBack = delegate {
				MenuUtil.SetBool(errorPopup, null, "switch", false);
				MenuUtil.DestroyObject(errorPopup);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				seq = SEQ.MENU;
			};
		}

		var msg = SingletonMonoBehaviour<MessageData>.Instance;
		switch (errorCode)
		{
			case 0:
				MenuUtil.LabelText(errorPopup, "pos/title_txt", msg.Get("menu", "dt_error"));
				MenuUtil.LabelText(errorPopup, "pos/txt", msg.Get("menu", "dt_error_code"));
				break;
			case -9002:
			case -9001:
			case -9999:
			case -9112:
				MenuUtil.LabelText(errorPopup, "pos/title_txt", msg.Get("menu", "dt_error"));
				MenuUtil.LabelText(errorPopup, "pos/txt", msg.Get("menu", "dt_error_code_illegal"));
				break;
			case -1312:
				MenuUtil.LabelText(errorPopup, "pos/title_txt", msg.Get("menu", "dt_error"));
				MenuUtil.LabelText(errorPopup, "pos/txt", msg.Get("menu", "dt_error_code_term"));
				break;
			default:
				MenuUtil.LabelText(errorPopup, "pos/title_txt", msg.Get("menu", "dt_error"));
				MenuUtil.LabelText(errorPopup, "pos/txt", msg.Get("menu", "dt_error_net"));
				break;
		}

		seq = SEQ.SHOW;
		MenuUtil.SetBool(errorPopup, null, "switch", true);
	}

	private void callbackInput(string str, int param)
	{
		MenuUtil.Active(gameObject, "pos/btn_ok", true);
	}

	private void errorButtonCallback(int idx, int param)
	{
		if (seq != SEQ.MENU)
		{
			return;
		}
		if (errorPopup == null)
		{
			return;
		}
		MenuUtil.SetBool(errorPopup, null, "switch", false);
        MenuUtil.DestroyObject(errorPopup);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	private void downloadReadyButtonCallback( int idx, int param )
	{
		if (seq != SEQ.DOWNLOAD_END_POPUP)
		{
			return;
		}
		if (errorPopup == null)
		{
			return;
		}
		MenuUtil.SetBool(errorPopup, null, "switch", false);
        MenuUtil.DestroyObject(errorPopup);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		seqCount = 10;
		seq = SEQ.WAIT;
		seqNext = SEQ.DOWNLOADED_TO_START;
	}

	private void eventResumeButtonCallback( int idx, int param )
	{
		if (seq != SEQ.EVENT_RESUME_POPUP)
		{
			return;
		}
		MenuUtil.SetBool(resumePopup, null, "switch", false);
        MenuUtil.DestroyObject(resumePopup);

		switch(param) {
		default:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData();
			SaveData.Data.resumeEvent = string.Empty;
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			break;
		case 1:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			if(SingletonMonoBehaviour<AssetFileManager>.Instance.UseAssetBundle) {
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence();
			}

			if(SaveData.Data.resumeEvent.Contains("sp")) {
				SingletonMonoBehaviour<EventManager>.Instance.Start(SaveData.Data.resumeEvent, "dive_special", true);
			} else {
				SingletonMonoBehaviour<EventManager>.Instance.Start(SaveData.Data.resumeEvent, "dive", true);
			}
			
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.EVENT_RESUME_POPUP_END;
			break;
		}
		
	}

	private void resumeButtonCallback( int idx, int param )
	{
		if (seq != SEQ.RESUME_POPUP)
		{
			return;
		}
		MenuUtil.SetBool(resumePopup, null, "switch", false);
        MenuUtil.DestroyObject(resumePopup);

		switch(param) {
		default:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData();
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			break;
		case 1:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			if(SingletonMonoBehaviour<AssetFileManager>.Instance.UseAssetBundle) {
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence();
			}
			
			seqCount = 10;
			seq = SEQ.WAIT;
			seqNext = SEQ.RESUME_POPUP_END;
			break;
		}
	}
	
	private void updateTips()
	{
		
		switch(tips_seq) {
		case TIPS.IDLE: // 次のTIPSを取得
			string tipsTitle = null;
			string tipsText = null;
			string tipsImg = null;
			SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsDownload(ref tipsTitle, ref tipsText, ref tipsImg, tips_index++);
			MenuUtil.LabelText(download_tips_root, "tips/tips_labels/tips_title", tipsTitle);
			download_tips_root.transform.Find("tips/tips_labels/tips_txt").GetComponent<TypewriterEffectEx>().Reset(tipsText);
			MenuUtil.Texture(download_tips_root, "image/hint_img", "hint/" + tipsImg);
			
			if(tipsImg != null) { MenuUtil.SetBool(download_tips_root, null, "img_switch", true); }
			MenuUtil.SetBool(download_tips_root, null, "txt_switch", true);
			
			tips_count = 20;
			tips_seq = TIPS.OPEN;
			break;
		case TIPS.OPEN:
			if((tips_count -= 1) <= 0) { 
				tips_seq = TIPS.SHOW;
				tips_count = tips_show_sec_max;
			}
			break;
		case TIPS.SHOW:
			tips_count--;
			if(tips_count <= 0 || (tips_count <= tips_show_sec_max - tips_show_sec_min && Input.GetMouseButtonDown(0))) {
				tips_seq = TIPS.CLOSE;
				MenuUtil.SetBool(download_tips_root, null, "img_switch", false);
				MenuUtil.SetBool(download_tips_root, null, "txt_switch", false);
				tips_count = 20;
			}
			break;
		case TIPS.CLOSE:
			if((tips_count -= 1) <= 0) {
				tips_seq = TIPS.IDLE; // IDLE化
			}
			break;
		}
	}
	
	// Update is called once per frame	
	private void Update()
	{
		switch (seq)
		{
		case SEQ.WAIT_NET:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				if (SCAPI_Transfer.Data.RESULT == 1)
				{
					seq = SEQ.SHOW;
                    SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
					backTitleFromeTransfer = true;
					SaveData.Data.isFirstDownloadComplete = false;
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
					
				} else {
					
					errorPopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), errorPopupRc);
					MenuUtil.SetLayer(errorPopup, errorPopupRc.layer);
					MenuUtil.LabelText(errorPopup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_ok_btn"));
					MenuUtil.LabelText(errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"));
					switch (SCAPI_Transfer.Data.RESULT)
					{
					case -1301:
					case -9002:
					default:
						MenuUtil.LabelText(errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_txt_1301"));
						break;
					case -1304:
						MenuUtil.LabelText(errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_txt_1304"));
						break;
					case -1305:
						MenuUtil.LabelText(errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_txt_1305"));
						break;
					case -1312:
						MenuUtil.LabelText(errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dt_error_code_term"));
						break;
					}
					ButtonObject btn = errorPopup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					btn.callBack = errorButtonCallback;
					btn.callBackParam = 0;
					btn.enableBack();
					MenuUtil.SetBool(errorPopup, null, "switch", true);
					seq = SEQ.MENU;
					
				}
			}
			break;

		case SEQ.WAIT_GALLEREX_CONNECT_MAPPING:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				GameObject popup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), errorPopupRc);
				MenuUtil.SetLayer(popup, errorPopupRc.layer);

				if (SCAPI_GallerexConnectRegister.Data.RESULT == 1)
				{
					MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping"));
					MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping_txt"));
				}
				else
				{
					MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"));
					MenuUtil.LabelText(popup, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"), SCAPI_GallerexConnectRegister.Data.RESULT.ToString()));
				}

				ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if (btn != null)
				{
					btn.callBack = delegate {
						MenuUtil.SetBool(popup, null, "switch", false);
						MenuUtil.DestroyObject(popup);

						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						seq = seqNext;
					};
				}

				seq = SEQ.WAIT_GALLEREX_CONNECT_POPUP;
				MenuUtil.SetBool(popup, null, "switch", true);
			}
			break;

        case SEQ.WAIT_GALLEREX_CONNECT_TRANSFER:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				if (SCAPI_GallerexConnectTransfer.Data.RESULT == 1)
				{
					seq = SEQ.SHOW;
					SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = false;
					backTitleFromeTransfer = true;
					SaveData.Data.isFirstDownloadComplete = false;
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
				}
				else
				{
					GameObject popup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), errorPopupRc);
					MenuUtil.SetLayer(popup, errorPopupRc.layer);
					MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"));
					MenuUtil.LabelText(popup, "pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"), SCAPI_GallerexConnectTransfer.Data.RESULT.ToString()));

					ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					if (btn != null)
					{
						btn.callBack = delegate {
							MenuUtil.SetBool(popup, null, "switch", false);
							MenuUtil.DestroyObject(popup);

							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
							seq = seqNext;
						};
					}

					seq = SEQ.WAIT_GALLEREX_CONNECT_POPUP;
					MenuUtil.SetBool(popup, null, "switch", true);
				}
			}
			break;

        case SEQ.WAIT_GALLEREX_CONNECT_POPUP:
			break;

		case SEQ.MENU:
			break;

		case SEQ.WAIT:
			if (--seqCount <= 0)
			{
				seq = seqNext;
			}
			break;
		case SEQ.IDLE:
			break;
		case SEQ.START:
			seq = SEQ.WAIT;
			seqNext = SEQ.SHOW;
			seqCount = 60;
			MenuUtil.SetBool(title_root, null, "switch", true);
			if (SingletonMonoBehaviour<AssetFileManager>.Instance.AssetBundleReady)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.Load();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(0);
			break;
		case SEQ.SHOW:
            if (!bStartReady)
            {
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI() && !SingletonMonoBehaviour<ServerClient>.Instance.AppConnectError)
				{
					if (!SingletonMonoBehaviour<AssetFileManager>.Instance.NeedDownloadFile()) {
					
						if (SingletonMonoBehaviour<AssetFileManager>.Instance.UseAssetBundle) {
							SingletonMonoBehaviour<RootController>.Instance.Load(false);
						}
						SingletonMonoBehaviour<SoundManager>.Instance.Load();
					}
					
					if (backTitleFromeTransfer)
					{
						SCAPI_Config.UpdatePatchFiles();
					}
					backTitleFromeTransfer = false;
					
					// 簡易DL進捗復帰
					if(!string.IsNullOrEmpty(SaveData.Data.resumeEvent)) {
						seq = SEQ.EVENT_RESUME;
					}
					if(
						SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData()
					) {
						seq = SEQ.RESUME;
						if (SingletonMonoBehaviour<AssetFileManager>.Instance.NeedDownloadFile()) {
							if (SingletonMonoBehaviour<AssetFileManager>.Instance.UseAssetBundle) {
								SingletonMonoBehaviour<RootController>.Instance.Load(false);
							}
							SingletonMonoBehaviour<SoundManager>.Instance.Load();							
						}
					
					} else {
						MenuUtil.SetBool(title_root, null, "tap_switch", true);
						bStartReady = true;
					}
				}
            }
            else
            {
                if (bStart && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_start");
					MenuUtil.SetBool(title_root, null, "switch", false);
					MenuUtil.SetBool(title_root, null, "tap_switch", false);
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					if (SingletonMonoBehaviour<AssetFileManager>.Instance.DownloadFile())
					{
						if (!SaveData.Data.bTutorialGacha) {
							download_type = 1;
						} else {
							download_type = 0;
							if (!SaveData.Data.isFirstDownloadComplete) {
								download_root_info.text = "根据通讯情况、\n会花费几分钟。\n请在通讯环境良好的地方进行尝试。";
							}
						}

						switch (download_type)
						{
						
						case 0:
							MenuUtil.SetBool(download_root, null, "switch", true);
							break;
						default:
							MenuUtil.SetBool(download_tips_root, null, "switch", true);
							break;
						}

						seq = SEQ.DOWNLOAD;
					}
					else
					{
						if (SingletonMonoBehaviour<AssetFileManager>.Instance.UseAssetBundle) {
							SingletonMonoBehaviour<ServerClient>.Instance.UserSequence();
						}
						if (SaveData.Data.bTutorialGacha && !SaveData.Data.isFirstDownloadComplete) { 
							SaveData.Data.isFirstDownloadComplete = true;
							seq = SEQ.DOWNLOADED_TO_START;
						} else {
							seq = SEQ.END;
						}
					}
				}
				else
				{
					bStart = false;
					if ((webView == null) && (SingletonMonoBehaviour<EventManager>.Instance != null)
						&& (!SingletonMonoBehaviour<EventManager>.Instance.IsActive()) && (SingletonMonoBehaviour<ServerClient>.Instance != null)
						&& (!SingletonMonoBehaviour<ServerClient>.Instance.IsPopupShow()) && Input.GetKeyDown(KeyCode.Escape))
					{
						SingletonMonoBehaviour<MenuSystem>.Instance.CreateQuitPopup();
						seq = SEQ.QUIT_POPUP;
					}
				}
			}
			break;
		case SEQ.QUIT_POPUP:
			if ((null != SingletonMonoBehaviour<MenuSystem>.Instance) && !SingletonMonoBehaviour<MenuSystem>.Instance.UpdateConfirmQuit())
			{
				seq = SEQ.SHOW;
			}
			break;
		case SEQ.DOWNLOAD:
			if (SingletonMonoBehaviour<AssetFileManager>.Instance.IsLoading())
			{
				float progress = SingletonMonoBehaviour<AssetFileManager>.Instance.Progress();

				float step = (1 / (float)SingletonMonoBehaviour<AssetFileManager>.Instance.DownloadNum);
				float load = Mathf.Min(step * SingletonMonoBehaviour<AssetFileManager>.Instance.DownloadedNum + step * progress, 1.0f);
				float view = load * 100.0f;
				switch (download_type)
				{
				
				case 0:
					MenuUtil.Gauge(download_root, "window/gauge/gauge", load);
					MenuUtil.LabelText(download_root, "window/gauge/download_value", view.ToString("F1") + "%");
					break;
				default:
					MenuUtil.Gauge(download_tips_root, "download_bar/gauge/gauge", load);
					MenuUtil.LabelText(download_tips_root, "download_bar/gauge/download_value", view.ToString("F1") + "%");

					updateTips(); // TIPSを更新する
					break;
				}
			}
			else
			{
				switch(download_type) {
				case 0:
					MenuUtil.SetBool(download_root, null, "switch", false);
					break;
				default:
					MenuUtil.SetBool(download_tips_root, null, "switch", false);
					break;
				}
				MenuUtil.SetBool(title_root, null, "switch", true);
				seqCount = 10;
				seq = SEQ.WAIT;
				seqNext = (download_type == 1) ? SEQ.DOWNLOAD_END : SEQ.DOWNLOADED_TO_START;

				if(download_type == 0) {
					//こっちの状態のときはアセットバンドル含め
					//マスターデータのDLしかしない
					//ＤＬ完了後先へ進ませてよい
					SaveData.Data.isFirstDownloadComplete = true;
					SaveData.Data.isUnity5AssetBundleDownloadComplete = true;
				}
			}
			break;
		case SEQ.DOWNLOAD_END:
			errorPopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), errorPopupRc);
			MenuUtil.SetLayer(errorPopup, errorPopupRc.layer);
			MenuUtil.LabelText(errorPopup, "pos/btn_ok/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_ok_btn"));
			MenuUtil.LabelText(errorPopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_download_ready_title"));
			MenuUtil.LabelText(errorPopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_download_ready_text"));
			ButtonObject btnReady = errorPopup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			btnReady.callBack = downloadReadyButtonCallback;
			btnReady.callBackParam = 0;
			btnReady.enableBack();
			MenuUtil.SetBool(errorPopup, null, "switch", true);
			seq = SEQ.DOWNLOAD_END_POPUP;
			break;
		case SEQ.DOWNLOAD_END_POPUP:
			break;
		case SEQ.DOWNLOADED_TO_START:
			if (SingletonMonoBehaviour<AssetFileManager>.Instance.UseAssetBundle) {
				SingletonMonoBehaviour<RootController>.Instance.Load();
				SingletonMonoBehaviour<ServerClient>.Instance.UserSequence();
			}
			SingletonMonoBehaviour<SoundManager>.Instance.Load();

			seq = SEQ.END;

			break;

		case SEQ.EVENT_RESUME:
			resumePopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), resumePopupRc);
			if (resumePopup != null) {
				MenuUtil.LabelText(resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_event_resume_title"));
				MenuUtil.LabelText(resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_event_resume_text"));
				ButtonObject btnEvtRu = resumePopup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				btnEvtRu.callBack = eventResumeButtonCallback;
				btnEvtRu.callBackParam = 0;
				btnEvtRu.enableBack();
				btnEvtRu = resumePopup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				btnEvtRu.callBack = eventResumeButtonCallback;
				btnEvtRu.callBackParam = 1;
				seq = SEQ.EVENT_RESUME_POPUP;
			}
			break;
		
		case SEQ.EVENT_RESUME_POPUP:
			break;

		case SEQ.EVENT_RESUME_POPUP_END:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
				SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
				seq = SEQ.IDLE;
			}
			break;
		case SEQ.RESUME:
			if(!string.IsNullOrEmpty(SaveData.Data.resumeEvent)) {
				seq = SEQ.EVENT_RESUME;
			} else {
				resumePopup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), resumePopupRc);
				if (resumePopup != null)
				{
					MenuUtil.LabelText(resumePopup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_resume_title"));
					MenuUtil.LabelText(resumePopup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_resume_text"));
					ButtonObject btnRu = resumePopup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
					btnRu.callBack = resumeButtonCallback;
					btnRu.callBackParam = 0;
					btnRu.enableBack();
					btnRu = resumePopup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
					btnRu.callBack = resumeButtonCallback;
					btnRu.callBackParam = 1;
					seq = SEQ.RESUME_POPUP;
				}
			}
			break;
		case SEQ.RESUME_POPUP:
			break;
		case SEQ.RESUME_POPUP_END:
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpStage", false);
				seq = SEQ.IDLE;
			}
			break;
		case SEQ.END:
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				break;
			}
			SingletonMonoBehaviour<ServerClient>.Instance.FirstConnected = true;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			// コード読み取り処理
			UrlSchemeManager.CheckSerialCode();

			// 招待処理
            // サーバー側の紹介コードと招待Facebook AccessTokenを保存する
            // 招待コードをSaveDataに保存する --> UrlSchemeで呼び出されるとクリアされてしまうため
            if (string.IsNullOrEmpty(SaveData.Data.invitedInfo.InviteCode))
            {
                SaveData.Data.invitedInfo.InviteCode = UrlSchemeManager.GetStringWithClear("UrlSchemeQuery_InviteCode");
            }
            if (string.IsNullOrEmpty(SaveData.Data.invitedInfo.AccessToken))
            {
                SaveData.Data.invitedInfo.AccessToken = UrlSchemeManager.GetStringWithClear("UrlSchemeQuery_AccessToken");
            }

            SaveData.Save();

			
			if (!SaveData.Data.bFirstTutorialEnd)
			{	// 初回チュートリアル未完了
                SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.TutorialStage;
                SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 0;
                SaveData.Data.cooperatorList.Clear();
				SingletonMonoBehaviour<EventManager>.Instance.Request("op", 1, 0);
				SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
			}
			else
			{
				// ゲームデータの読込
				if(SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0) {
					SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 1;
				}

				if (SaveData.Data.bTutorialEnd) {
					if(SaveData.Data.bTutorialGacha) {
						int loginCount = 0;
						int loginTotalCount = 0;
						bool isLogin = false;
						if (SCAPI_Login.Data != null)
						{
							if (SCAPI_Login.Data.RESULT == 1)
							{
								isLogin = true;
								loginCount = SCAPI_Login.Data.LOGIN_COUNT.cons;
								loginTotalCount = SCAPI_Login.Data.LOGIN_COUNT.accu;
							}
						}
						if (isLogin && (loginCount != SaveData.Data.LoginBonusCount || loginTotalCount != SaveData.Data.LoginBonusTotalCount))
						{	// ログインボーナスあり
							SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName("MpTitle");
							SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogin", false);
						}
						else
						{	// ログインボーナスなし
							if (isLogin && SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count > 0)
							{   // まだランキング開催中
								SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName("MpTitle");
								SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogin", false);
							}
							else
							{	// 通常画面
								SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
								SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 41;
							}
						}
						SingletonMonoBehaviour<EventManager>.Instance.RequestReject();
					} else {
						// チュートリアルガチャ
						SingletonMonoBehaviour<EventManager>.Instance.Request("op_gacha", 1, 0);
						SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
						SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
					}
				} else {
					//通常のスタート
					SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
					SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
				}
			}

			//チュートリアルガチャ終わったら後はもう任せてしまう
			if (!SaveData.Data.bTutorialEnd || !SaveData.Data.bTutorialGacha)
			{
				assetFileManager.BackGroundDownloadFile();
			}
			seq = SEQ.IDLE;
			break;
		}
	}
}
