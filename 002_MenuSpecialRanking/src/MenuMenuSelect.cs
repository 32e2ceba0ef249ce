/*
 * Shows a nested, text-only option menu where the player can walk into submenus and back out.
 * InitOptions builds a static tree of Option nodes once. currentOption points at the node being
 * shown, and stackOption holds the parents passed through on the way down. Update calls
 * InitMenuSelect once per entry; it fills the table with the visible children of currentOption and
 * wires each row to callbackOption by its position. Picking a row either runs the row's callback,
 * or pushes currentOption and re-enters the MENU screen on the child, while the back button pops
 * the stack or leaves for the top menu. On resume it can also register a Gallerex connection and
 * report the server result in a popup.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuMenuSelect : MonoBehaviour
{
    /// <summary>
    /// Step values kept in Seq. SELECT and NAME both equal 0. After InitMenuSelect does Seq++, Seq
    /// is 1 (GALLERY), which Update's switch does not handle, so the list is built once per entry.
    /// </summary>
    public enum MENU_SEQ
    {
        WAITE = -1,
        SELECT = 0,
        NAME = 0,
        GALLERY,
		EVENT_GALLERY,
        ITEMUVIEW,
        INVITECODEINPUT,
        CAMPAIGN,
        FACEBOOK,
        TITLE,
        OPTION,
        ECO,
        INQUIRY,
        DATATRANSFER,
        HELP,
        CREDIT,
        TOS,
        END
    }

    [SerializeField]
    private UITable table;
    private float grid_sx;
    private float grid_sy = 250;
    private float grid_dy = -100.0f;
    private List<string> menuList = new List<string>();
    private int Seq = 0;
	private GameObject itemRS;
    private GameObject eco_pop;

    private WebViewController webview;

    /// <summary>
    /// Builds the tree only when optionRoot is still null. Because it is static it outlives this
    /// component, and its titles are looked up from MessageData at that moment. With rootMenu true
    /// the view resets to the root and the parent stack is emptied. With false the current node and
    /// the stack are kept.
    /// </summary>
    public static void InitOptions(bool rootMenu = true)
    {
        if (optionRoot == null)
        {
            // The root has six children. Each child either nests a list, runs an action, or
            // switches to a SUB_MENU. The campaign entry is listed only when IsNotExpo returns
            // true and the server config's serial_code_flag is 1.
            optionRoot = new Option(string.Empty, new List<Option> {
				new Option("ms_title_player_info", new List<Option>
				{
					new Option("ms_title_player_info", () => 
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						Menu.Instance.OpenPlayerInfoPopup();
					}),
					new Option("ms_title_name", SUB_MENU.MENU_USERNAMECHANGE),
					new Option("ms_title_itemview", SUB_MENU.MENU_ITEMSVIEW),
					new Option("ms_title_login_bonus", SUB_MENU.MENU_LOGIN_BONUS),
                }),
				new Option("ms_title_campaige", SUB_MENU.MENU_CAMPAIGN, () => IsNotExpo() && SCAPI_Config.Data.GAME_CONFIG.serial_code_flag == 1),
                new Option("ms_title_eco", OpenEcoPopup),
				new Option("ms_title_option", SUB_MENU.MENU_OPTION),
                new Option("ms_title_gallary", new List<Option> {
                    new Option ("ms_title_gallary", SUB_MENU.MENU_GALLERY),
                    new Option ("ms_title_event_gallary", SUB_MENU.MENU_EVENT_GALLERY),
                }),
				new Option("ms_title_return_title", () =>
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle");
				}),
			});

			currentOption = optionRoot;
        }
		
		if (rootMenu)
		{
			currentOption = optionRoot;
			stackOption.Clear();
		}
    }

    /// <summary>
    /// A node in the menu tree. An entry with a callback acts when it is picked. An entry without a
    /// callback but with a list opens that list as a submenu (see callbackOption). canDisplay
    /// defaults to returning true; when it returns false, InitMenuSelect leaves the entry out.
    /// </summary>
    private class Option
    {
        public string title;
        public List<Option> list;
        public Action callback;
        public Func<bool> canDisplay = ()=>{ return true; };

        public Option( string _title, List<Option> _list, Func<bool> _canDisplay = null)
        {
            title = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", _title );

			if (_list != null)
				list = _list;

            if (_canDisplay != null)
                canDisplay = _canDisplay;
        }

        public Option(string _title, Action _callback = null, Func<bool> _canDisplay = null)
        {
            title = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", _title );

			if (_callback != null)
				callback = _callback;

            if (_canDisplay != null)
                canDisplay = _canDisplay;
        }

		/// <summary>
		/// Wraps the SUB_MENU in a callback, so picking the entry plays the OK sound and switches
		/// the sub-root menu. This kind of node never gets a list.
		/// </summary>
		public Option(string _title, SUB_MENU _menu, Func<bool> _canDisplay = null)
		{
			title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _title);
			callback = () =>
			{
				ChangeMenu(_menu);
			};

			if (_canDisplay != null)
				canDisplay = _canDisplay;
		}
    }

	private static Option optionRoot;
    /// <summary>
    /// This is null after static initialization because optionRoot is still null then; InitOptions
    /// assigns it. InitMenuSelect reads currentOption.list, so it must point at a node that has a
    /// list, which the root and every pushed child do.
    /// </summary>
    private static Option currentOption = optionRoot;
	/// <summary>
	/// Holds the parents of currentOption. callbackOption pushes one on entering a submenu, and the
	/// back button pops one.
	/// </summary>
	private static Stack<Option> stackOption = new Stack<Option>();

	private static void ChangeMenu(SUB_MENU _menu)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.ChangeMenu( (int)_menu );
	}

    /// <summary>
    /// A null or empty URL does nothing. oldWebview true opens the WEBVIEW popup; otherwise the
    /// FB_WEBVIEW popup opens.
    /// </summary>
    private static void OpenWebview(string _url, bool oldWebview = false)
	{
		if (string.IsNullOrEmpty(_url))
			return;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.MenuSubRoot.OpenPopup(oldWebview ? (int)MENU_POPUP_ID.WEBVIEW : (int)MENU_POPUP_ID.FB_WEBVIEW, _url);
	}

	private static void OpenBrowser(string _url)
	{
		if (string.IsNullOrEmpty(_url))
			return;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		UnityEngine.Application.OpenURL(_url);
	}

	private static bool IsConnectedFB()
	{
		return SingletonMonoBehaviour<ServerClient>.Instance.FacebookConnectActive;
	}

	private static bool IsNotExpo()
	{
		return SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion;
	}

    private void Awake()
    {
        // Passes false so the node and stack set by callbackOption or the back button, just before
        // they re-enter this screen, are shown instead of the root.
        InitOptions(false);
    }

	void Start()
	{
		// Row prefab, cloned once for each visible option in InitMenuSelect.
		itemRS = Resources.Load("menu/menu_option/menu_option_list") as GameObject;
		Seq = (int)MENU_SEQ.SELECT;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SoundManager.BGM.TITLE, 30);
	}

	void Update()
	{
		switch ( (MENU_SEQ)Seq )
		{
		case MENU_SEQ.SELECT:
			InitMenuSelect();
			break;
		}
	}

    /// <summary>
    /// Does anything only when enableGallerexConnect is nonzero, and only on resume. It waits one
    /// frame before reading the URL-scheme parameter, and a non-empty parameter starts the
    /// registration.
    /// </summary>
    private IEnumerator OnApplicationPause(bool isPaused)
    {
		if (SCAPI_Config.Data.GAME_CONFIG.enableGallerexConnect == 0)
		{
			yield break;
		}
		
        if (isPaused == false)
        {
            yield return null;
            string param = UrlSchemeManager.CheckGallerexConnectMappingParam();
            if (param != string.Empty)
            {
                // Started by name, so this string must stay equal to the method name.
                StartCoroutine("gallerexConnectMapping", param);
            }
        }
    }

    private IEnumerator gallerexConnectMapping(string gallerexConnectMappingParam)
    {
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_CONNECT_REGISTER, gallerexConnectMappingParam);

        // Polls every frame until the server client is idle, so RESULT is read only after the
        // request has finished.
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }

        // If no popup can be opened there is nowhere to report the result, so the coroutine just
        // ends.
        PopupParts popupParts = Menu.MenuSubRoot.OpenPopup((int)MENU_POPUP_ID.GENERIC02, null, false);
        if (popupParts == null)
        {
            yield break;
        }

        var result = SCAPI_GallerexConnectRegister.Data.RESULT;
        // A result of 1 is shown as success. Any other code shows the error title with the code
        // put into the message; for example, 3 fills the sc_error_s text with "3".
        switch (result)
        {
            case 1:
                {
                    popupParts.SetText(title: SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping"),
                               message: SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallerex_connect_mapping_txt"));
                }
                break;

            default:
                {
                    popupParts.SetText(title: SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_error_title"),
                               message: string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sc_error_s"), SCAPI_GallerexConnectRegister.Data.RESULT.ToString()));
                }
                break;
        }
        popupParts.SetButtonCallback(0, () => { Menu.MenuSubRoot.ClosePopup(); });
    }

	/// <summary>
	/// param is the row number assigned in InitMenuSelect, an index into the filtered
	/// currentOptionList, not into the full list. A callback takes precedence over a list, and a
	/// node with neither does nothing.
	/// </summary>
	void callbackOption(int index, int param)
	{
		var option = currentOptionList[param];
		if (option.callback != null)
		{
			option.callback();
		}
		else if (option.list != null)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			stackOption.Push(currentOption);
			currentOption = option;
			// Re-entering the MENU screen shows the list of the child just made current.
			Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
		}
	}

    private List<Option> currentOptionList;

    void InitMenuSelect()
    {
        // The logo shows when the current title is null or empty; otherwise the title label shows.
        MenuUtil.Active(gameObject, "title/title_bg/logo_img", string.IsNullOrEmpty(currentOption.title));
		MenuUtil.Active(gameObject, "title/title_txt", !string.IsNullOrEmpty(currentOption.title));
        MenuUtil.LabelText(gameObject, "title/title_txt", currentOption.title);

        int i = 0;
        // Rows are numbered by their position after filtering. If the campaign entry is hidden at
        // the root, the five rows are 0 player info, 1 eco, 2 option, 3 gallery and 4 return, so
        // tapping row 1 runs the eco entry.
        currentOptionList = currentOption.list.Where(x => x.canDisplay()).ToList();
        foreach (var option in currentOptionList)
        {
            GameObject newObject = NGUITools.AddChild(table.gameObject, itemRS);

            MenuUtil.LabelText(newObject, "list_txt", option.title);

            ButtonObject clickButton = newObject.GetComponent<ButtonObject>();
            clickButton.callBack = callbackOption;
            clickButton.callBackParam = i;
            i = i + 1;
        }

        // Tells the UITable to lay out the rows just added.
        table.repositionNow = true;
        ButtonObject back = gameObject.transform.Find("btn_back").GetComponent<ButtonObject>();
		// Goes up one level while the stack is non-empty. At the root, it returns to MENU_TOP.
		back.callBack = (idx, prm) =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			if (0 < stackOption.Count)
			{
				currentOption = stackOption.Pop();
				Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
			}
			else
			{
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_TOP, true);
			}
		};
        back.enableBack();

		Menu.Instance.MenuTabLock = false;

        // Moves Seq off SELECT so Update stops adding rows every frame.
        Seq++;
    }

    /// <summary>
    /// Adds the eco-mode popup under Panel_Center_Center. The LOW_SPEC save flag decides both the
    /// current-mode line and which button shows its on image. All three buttons close the popup:
    /// normal clears the flag, eco sets it, and close leaves it unchanged.
    /// </summary>
    static void OpenEcoPopup()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

        GameObject newObject = MenuUtil.AddChild(GameObject.Find("Panel_Center_Center"), Resources.Load("menu/menu_common/ecomode_popup") as GameObject);
        if (newObject != null)
        {
            MenuUtil.LabelText(newObject, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_title"));
            MenuUtil.LabelText(newObject, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_txt") + "\n\n"
            + ((SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC) == true) ? (SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_eco")) : (SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_now_normal"))));
            MenuUtil.LabelText(newObject, "pos/btn_eco/eco_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_eco"));
            MenuUtil.LabelText(newObject, "pos/btn_normal/normal_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "eco_btn_normal"));
            if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC) == true)
            {
                MenuUtil.Active(newObject, "pos/btn_eco/img_on", true);
                MenuUtil.Active(newObject, "pos/btn_eco/img_off", false);
                MenuUtil.Active(newObject, "pos/btn_normal/img_on", false);
                MenuUtil.Active(newObject, "pos/btn_normal/img_off", true);
            }
            else
            {
                MenuUtil.Active(newObject, "pos/btn_eco/img_on", false);
                MenuUtil.Active(newObject, "pos/btn_eco/img_off", true);
                MenuUtil.Active(newObject, "pos/btn_normal/img_on", true);
                MenuUtil.Active(newObject, "pos/btn_normal/img_off", false);
            }

            // Shared close step: clears the bool "switch" on the popup, then hands the popup to
            // MenuUtil.DestroyObject with 10 as the second argument.
            Action closeAction = () =>
            {
                MenuUtil.SetBool(newObject, null, "switch", false);
                MenuUtil.DestroyObject(newObject, 10);
            };

            ButtonObject close = newObject.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
            close.callBack = (i, p) =>
            {
                closeAction();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            };
            close.enableBack();

            close = newObject.transform.Find("pos/btn_normal").GetComponent<ButtonObject>();
            close.callBack = (i, p) =>
            {
                closeAction();
                SaveData.ClearFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            };

            close = newObject.transform.Find("pos/btn_eco").GetComponent<ButtonObject>();
            close.callBack = (i, p) =>
            {
                closeAction();
                SaveData.SetFlag(SaveData.SYSTEM_FLAG.LOW_SPEC);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            };
        }
    }
}
