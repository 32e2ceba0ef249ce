/*
 * Drives the footer tab bar. Tab presses are filtered by tutorial, event and menu locks, then
 * switch the top-level menu or sub-menu. Badge, sale label and exclamation state is pushed to the
 * FooterParts entry indexed by TAB_ID. The current tab is recorded only in ActiveMenuTabButton,
 * which also drives the animator. onFooterChanged fires whenever a different tab is pressed or
 * activated.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Serializable so listeners can be set in the inspector; it carries the newly chosen tab.
/// </summary>
[System.Serializable]
public class FooterChangeEvent : UnityEvent<FooterRoot.TAB_ID> { }

public class FooterRoot : MonoBehaviour
{

	public enum TAB_ID
	{
		TAB_HOME,
		TAB_QUEST,
		TAB_DIVER,
		TAB_GACHA,
		TAB_FRIEND,
		TAB_SHOP,
		TAB_MENU,
        /// <summary>
        /// Number of tabs, used to size partsList; it is not a selectable tab.
        /// </summary>
        TAB_MAX,
	}

    private bool isSale;
    private MenuSubRoot m_MenuSubRoot;

    [SerializeField] private Animator anim;

    [Tooltip("enum TAB_ID順に登録すること")]
    [SerializeField] FooterParts[] partsList = new FooterParts[(int)TAB_ID.TAB_MAX];

    public FooterRoot.TAB_ID m_RootTabID;

    public FooterChangeEvent onFooterChanged = new FooterChangeEvent();

    /// <summary>
    /// タブ操作をロック状態にする
    /// </summary>
    [HideInInspector]
    public bool bMenuTabLock;

    //================================================================================
    //================================================================================

    void Awake() {
        // Requires an object named menu_sub_root with a MenuSubRoot, used to check menu movement
        // and the current sub tab.
        m_MenuSubRoot = GameObject.Find("menu_sub_root").GetComponent<MenuSubRoot>();
    }

    void Start() {
        if (SCAPI_SummaryInfomation.Data != null) {
            SetBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT);
        }
    }

    void Update() {
        int presentHistoryCount = 0;
        if (SCAPI_SummaryInfomation.Data != null) {
            presentHistoryCount = SCAPI_SummaryInfomation.Data.PRESENT_BOX_COUNT;
        }

        bool isNewMisson = SCAPI_MissionList_Normal.IsShowBadge() || SCAPI_MissionList_Term.IsShowBadge();

        // Home shows an exclamation when the saved present count differs from the summary's
        // present box count (0 when there is no summary), or when either mission list reports a
        // badge.
        ActiveExclamation(FooterRoot.TAB_ID.TAB_HOME, (SaveData.Data.PresentListCount != presentHistoryCount || isNewMisson));
    }

    void OnEnable() {
        SCAPI_CurrencyHistoryCheck.onChangeSale += OnChangeSale;
        // Applies the current sale state right away, so the label is correct without waiting for a
        // change event.
        OnChangeSale(SCAPI_CurrencyHistoryCheck.isSale);
    }

    void OnDisable() {
        SCAPI_CurrencyHistoryCheck.onChangeSale -= OnChangeSale;
    }

    void OnChangeSale(bool sale) {
        if (sale) SetAnimLabelString(FooterRoot.TAB_ID.TAB_SHOP, "SALE !");
        else SetAnimLabelString(FooterRoot.TAB_ID.TAB_SHOP, string.Empty);
    }


    /// <summary>
    /// タブ選択
    /// </summary>
    private void SelectTab(FooterRoot.TAB_ID tabID)
    {
        // Before the tutorial gacha flag is set, only taps the tutorial allows pass. Afterwards,
        // taps are blocked by the global button lock or by an active event that disallows them.
        if (!SaveData.Data.bTutorialGacha)
        {
            if (!SingletonMonoBehaviour<EventManager>.Instance.canTapTutorialButtons) return;
        }
        else
        {
            if (ButtonObject.ButtonLockEvent) return;

            EventManager eventManager = SingletonMonoBehaviour<EventManager>.Instance;
            if (eventManager.IsActive() && !eventManager.canTapTutorialButtons) return;
        }

		if (bMenuTabLock) return;
        if (m_MenuSubRoot.IsMoveMenu() || m_MenuSubRoot.IsPopupActive()) return;

        SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct();

        SingletonMonoBehaviour<EventManager>.Instance.Touch((int)tabID);

		// Fires only for a different tab; m_RootTabID itself changes only in ActiveMenuTabButton.
		if (m_RootTabID != tabID){
			onFooterChanged.Invoke(tabID);
		}

		switch (tabID)
        {
			case FooterRoot.TAB_ID.TAB_HOME:
                // Re-pressing Home returns home only from the listed sub tab numbers.
                if ((FooterRoot.TAB_ID)m_RootTabID != FooterRoot.TAB_ID.TAB_HOME)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.HOME);
                }
                else if ((m_MenuSubRoot.Tab >= 53 && m_MenuSubRoot.Tab <= 57)
                        || (m_MenuSubRoot.Tab >= 27 && m_MenuSubRoot.Tab <= 29)
                        || (m_MenuSubRoot.Tab >= 60 && m_MenuSubRoot.Tab <= 68)
                        || (m_MenuSubRoot.Tab >= 56 && m_MenuSubRoot.Tab <= 59)
                        || m_MenuSubRoot.Tab == 70
                        || m_MenuSubRoot.Tab == 71
                        || m_MenuSubRoot.Tab == 74
                        || m_MenuSubRoot.Tab == 42)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.HOME);
                }
                break;
			case FooterRoot.TAB_ID.TAB_QUEST:
                if (m_RootTabID != FooterRoot.TAB_ID.TAB_QUEST)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.QUEST);
                }
                else if (m_MenuSubRoot.Tab != 0)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.QUEST);
                }
                break;
			case FooterRoot.TAB_ID.TAB_DIVER:
                if ((FooterRoot.TAB_ID)m_RootTabID != FooterRoot.TAB_ID.TAB_DIVER)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.DIVER);
                }
                else if (m_MenuSubRoot.Tab != 1)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.DIVER);
                }
                break;
			case FooterRoot.TAB_ID.TAB_GACHA:
                // Gacha and Friend do nothing when re-pressed.
                if (m_RootTabID != FooterRoot.TAB_ID.TAB_GACHA)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.GACHA);
                }
                break;
            case FooterRoot.TAB_ID.TAB_FRIEND:
                if (m_RootTabID != FooterRoot.TAB_ID.TAB_FRIEND)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.FRIEND);
                }
                break;
            case FooterRoot.TAB_ID.TAB_SHOP: 
                if (m_RootTabID != FooterRoot.TAB_ID.TAB_SHOP)
                {
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.SHOP);
                }
                else if (m_MenuSubRoot.Tab != 39)
                {
                    m_MenuSubRoot.ChangeMenu(38, false, 20, null);
                }
                break;
            case FooterRoot.TAB_ID.TAB_MENU:
                if (m_RootTabID != FooterRoot.TAB_ID.TAB_MENU)
                {
                    MenuMenuSelect.InitOptions(true);
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
                }
                else if (m_MenuSubRoot.Tab != 43)
                {
                    MenuMenuSelect.InitOptions(true);
                    Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
                }
                break;
		}

		// The sound plays for every press that passed the locks, even when no menu changes.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

    public void ActiveMenuTabButton(FooterRoot.TAB_ID tabID)
    {
		if (m_RootTabID != tabID){
			onFooterChanged.Invoke(tabID);
		}
        m_RootTabID = tabID;
        // Records the tab and drives the tab_switch animator parameter with its enum value.
        anim.SetInteger("tab_switch", (int)tabID);
    }

    public void DisableTab(bool enable) {
        // Passes the flag straight to the tut_switch animator parameter.
        anim.SetBool("tut_switch", enable);
    }

    public void ActiveTab(bool flag)
    {
        anim.SetBool("all_start", flag);
    }

    public void SetBadgeValue(FooterRoot.TAB_ID tabID, int value) {
        // Indices beyond partsList are ignored, so a shorter array leaves those tabs without
        // decorations.
        if (partsList.Length <= (int)tabID) { return; }

        partsList[(int)tabID].SetBadge(value);
    }

    public void SetAnimLabelString(FooterRoot.TAB_ID tabID, string str) {
        if (partsList.Length <= (int)tabID) { return; }

        partsList[(int)tabID].SetAnimLabel(str);
    }

    public void ActiveExclamation(FooterRoot.TAB_ID tabID, bool flag) {
        if (partsList.Length <= (int)tabID) { return; }

        partsList[(int)tabID].ActiveExclamation(flag);
    }

    //================================================================================
    //  イベントハンドラ
    //================================================================================

    public void OnClickTabHome()
    {
        this.SelectTab(FooterRoot.TAB_ID.TAB_HOME);
    }

    public void OnClickTabQuest()
    {
        this.SelectTab(FooterRoot.TAB_ID.TAB_QUEST);
    }

    public void OnClickTabDiver()
    {
        this.SelectTab(FooterRoot.TAB_ID.TAB_DIVER);
    }

    public void OnClickTabGacha()
    {
        this.SelectTab(FooterRoot.TAB_ID.TAB_GACHA);
    }

    public void OnClickTabFriend()
    {
        this.SelectTab(FooterRoot.TAB_ID.TAB_FRIEND);
    }

    public void OnClickTabShop()
    {
        this.SelectTab(FooterRoot.TAB_ID.TAB_SHOP);
    }

}
