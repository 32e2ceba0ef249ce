/*
 * Every frame, this header copies player profile values from the save data into labels, gauges and
 * a grade sprite. Its button handlers switch menus or open popups, and most of them also play the
 * system OK sound. ActiveParts sends one shared "switch" bool to the three slide and background
 * animators, and the mission button uses it to hide the header first.
 */
using UnityEngine;
using System;

public class HeaderRoot : MonoBehaviour {

	#region - SerializedField -
	[SerializeField] Animator SlideRight;

	[SerializeField] Animator SlideLeft;

	[SerializeField] Animator Bg;

    [SerializeField] UISprite rankGauge;
    [SerializeField] UILabel rankLabel;

    [SerializeField] UISprite apGauge;
    [SerializeField] UILabel apTimeLabel;
    [SerializeField] UILabel apNumLabel;

    [SerializeField] UILabel coinLabel;
	[SerializeField] UILabel dcLabel;

    [SerializeField] UISprite gradeSprite;

    [SerializeField] UILabel nameLabel;

    [SerializeField] GameObject goHasUnrecieveMissionReward;

    [SerializeField] Animator animButton;
	#endregion

	private FooterRoot.TAB_ID oldTab;

	private void Update(){
		UpdatePlayerProfile();
	}

	private void UpdatePlayerProfile(){
		SaveData.GameData src = SaveData.Data;

		int rank = src.playerRank;

        rankLabel.text = rank.ToString();

		// The gauge shows progress between this rank's threshold and the next: now 100, next 200,
		// Exp 150 gives 0.5. When the thresholds are equal or reversed, the gauge is full, so
		// there is no division by zero.
		if (src.rankupNowExp < src.rankupNextExp){
            rankGauge.fillAmount = (float)(src.Exp - src.rankupNowExp) / (src.rankupNextExp - src.rankupNowExp);
		} else {
            rankGauge.fillAmount = 1.0f;
		}

		nameLabel.text = SaveData.Data.UserName;

		if (src.ap < src.apMax) {

			// Values are in milliseconds, converted to seconds. The remaining time is the interval
			// minus the time elapsed since the last recovery, clamped to [0, interval]. With an
			// interval of 300000 and 120000 elapsed, this gives 180, and the int cast truncates
			// any fraction.
			int time = (int)Mathf.Clamp((float)src.ap_recovery_interval / 1000 - ((float)(src.playTimeNow - src.ap_recovery_at) / 1000), 0, (float)src.ap_recovery_interval / 1000);
            apTimeLabel.text = MenuSystem.TimeToString(time);

		} else {

            // At full AP no countdown is shown.
            apTimeLabel.text = string.Empty;
		}
        apNumLabel.text = src.ap.ToString() + "/" + src.apMax.ToString();
        apGauge.fillAmount = (float)src.ap / src.apMax;

        // The displayed DC is purchased plus gifted points.
        dcLabel.text = (SaveData.Data.BuyPoint + SaveData.Data.GiftPoint).ToString();
        coinLabel.text = SaveData.Data.Money.ToString();

        // グレード設定 
        string gradeName = string.Format("grade_{0:00}", SaveData.Data.GradeLevel);
        if (gradeSprite.spriteName != gradeName)
        {
            gradeSprite.spriteName = gradeName;
        }


        // The badge appears if either mission list reports one.
        bool hasUnrecievedReward = SCAPI_MissionList_Normal.IsShowBadge() || SCAPI_MissionList_Term.IsShowBadge();
        goHasUnrecieveMissionReward.SetActive(hasUnrecievedReward);
	}


    public void OnClickButtonDc()
    {

        Menu.Instance.ChangeMenu(Menu.MENU_ID.SHOP);
        Menu.Instance.bShopDCMode = true;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void OnClickButtonMenu()
    {
        MenuMenuSelect.InitOptions(true);
        Menu.Instance.ChangeMenu(Menu.MENU_ID.MENU);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void OnClickButtonGrade()
    {
        Menu.Instance.OpenPlayerUserInfoPopup();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }
	
	public void OnClickButtonCrown() {
		int num = (int)SaveData.Data.TotalStars;
		// Total stars go in the query, so 12 stars gives "?num=12".
		Menu.MenuSubRoot.OpenPopup(Menu.MenuSubRoot.POPUP_ID.WEBVIEW, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + num, true);
		
        // The webview is found by a relative path from the popup object and handed the home
        // callback.
        GameObject go = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
        if (go) {
            WebViewController c = go.GetComponentInChildren<WebViewController>();
            c.callback = MenuHomeRoot.webViewCallback;
		}
	}

    public void OnClickButtonMission()
    {
        ActiveParts(false);
		Menu.MenuSubRoot.ChangeMenu(MenuSubRootCoin.MENU_ID.MISSION);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void ActiveParts(bool flag)
    {
        SlideRight.SetBool("switch", flag);
        SlideLeft.SetBool("switch", flag);
        Bg.SetBool("switch", flag);

        // Bgの表示状態がおかしいので、一度操作する。
        UISprite bgImg = Bg.transform.FindChild("BgImg").GetComponent<UISprite>();
        // Assigning finalAlpha and then restoring the old value passes through the alpha setter
        // twice without changing the stored value.
        if (bgImg.alpha != bgImg.finalAlpha)
        {
            float alpha = bgImg.alpha;
            bgImg.alpha = bgImg.finalAlpha;
            bgImg.alpha = alpha;
        }
    }

    public void OnFooterChanged(FooterRoot.TAB_ID tab)
    {
    }
}
