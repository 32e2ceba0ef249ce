/*
 * Runs the gacha menu header: the back button, the tab highlights, a play-count badge on the
 * normal tab, and the labels for gacha points and gems. Awake wires the back button, highlights
 * the current tab, sets the badge and refreshes the point labels. A tab is marked by activating
 * the "image_active" object named in its alias. curTab remembers which image to switch off on the
 * next change.
 */
using UnityEngine;

public class GachaHeader : MonoBehaviour {

	public enum Tabs {
		[Alias("tabs/pos/tab_rare/image_active")]		Rare = 0,
		[Alias("tabs/pos/tab_normal/image_active")]		Normal = 1,
		[Alias("tabs/pos/tab_ticket/image_active")]		Ticket = 2,
		/// <summary>
		/// Premium has the same value and path as Rare, so changeTab(Tabs.Premium) and
		/// changeTab(Tabs.Rare) do the same thing.
		/// </summary>
		[Alias("tabs/pos/tab_rare/image_active")]		Premium = Rare,
	}

	/// <summary>
	/// Not assigned before Awake, so it starts as Rare (0), and initTab highlights the rare tab.
	/// </summary>
	Tabs curTab;

	static readonly string prefab_point = "gem/point/value";
	static readonly string prefab_gem = "gem/gem/value";

	void Awake() {
		initBackButton();
		initTab();
		updateGemValues();
		
		if(RootViewController.aspect5x8) {
			MenuUtil.WidgetSize(this.gameObject, "bg", RootViewController.fw, RootViewController.fh);
		}
	}

	public GachaRoot gRoot;
	void Start() {
		// Set in Start, so it is still unset while Awake runs.
		gRoot = transform.parent.GetComponent<GachaRoot>();
	}

		void initBackButton() {
			GameObject goButton = transform.Find("btn_back").gameObject;
			if (goButton != null) {
				ButtonObject buttonObject = goButton.GetComponent<ButtonObject>();
				if (buttonObject != null) {
					buttonObject.callBack = selectCallback;
					buttonObject.enableBack();
				}
			}
	}

		void initTab() {
			// Here curTab and newtab are the same tab, so its image is switched off and then
			// straight back on.
			changeTab(curTab);
			initBedge();
		}

			void initBedge()
			{
				int num = SCAPI_GachaList.GetNormalGachaPlayCount();
				if (0 < num) {
					// The badge is capped at two digits, so a count of 150 shows "99". A count of
					// zero or below hides the badge.
					num = (99 < num) ? 99 : num;
					MenuUtil.Active(gameObject, "tabs/pos/tab_normal/badge_root", true);
					MenuUtil.LabelText(gameObject, "tabs/pos/tab_normal/badge_root/pos/num", num.ToString());
				} else {
					MenuUtil.Active(gameObject, "tabs/pos/tab_normal/badge_root", false);
				}
			}


	public void updateGemValues() {
		initBedge();

		int value = SaveData.Data.GachaPoint;
		MenuUtil.LabelText(this.gameObject, prefab_point, value.ToString());

		// The gem label shows the sum of gift and bought points, which is also the balance
		// GachaItem.getPoint uses by default.
		value = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
		MenuUtil.LabelText(this.gameObject, prefab_gem, value.ToString());
	}

	public void selectCallback(int idx, int param) {
		Menu.MenuSubRoot.ChangeMenu(41, true, 20, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",1);
	}
	

	public void onButtonShop() {
		Menu.MenuSubRoot.ChangeMenu(38, false, 20, null);
		Menu.Instance.bShopDCMode = true;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
	}

	public void onTabPremium() {
		changeTab(Tabs.Rare);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
	}

	public void onTabNormal() {
		changeTab(Tabs.Normal);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
	}

	public void onTabTicket() {
		changeTab(Tabs.Ticket);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0);
	}

	public void changeTab(Tabs newtab) {
		// Switch the old image off before switching the new one on. When newtab equals curTab, the
		// image therefore ends up active.
		MenuUtil.Active(gameObject, curTab.GetAlias(), false);
		MenuUtil.Active(gameObject, newtab.GetAlias(), true);
		curTab = newtab;
	}

	public Tabs getCurTab() {
		return curTab;
	}
}
