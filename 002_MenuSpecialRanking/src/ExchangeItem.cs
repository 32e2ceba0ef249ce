/*
 * Holds one exchange-shop entry as ExchangeItemInfo and renders it as a list row in ExchangeItem.
 * initWithItemInfo fills the labels, picks a diver face icon or an item sprite by itemType, and
 * starts a repeating UpdateTimer that counts down to endAt. Confirming compares the effective
 * price with SaveData.Data.ExChangePoint and opens either the shared purchase popup or an error
 * popup. Tapping a diver icon opens its profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExchangeItemInfo
{
	public string title;
	public int price;
	public int sale;
	public int maximum;
	public int remain;
	public string content;
	public int itemType;
	public int diverID;
	public int itemID;
	public int diverLevel;
	public int diverOverdiveCount;
	public int diverSkillLevel;
	public int diverParamPromoteAtk;
	public int diverParamPromoteLife;
	public int diverParamPromoteHeal;
	public int bSale;
	public DateTime endAt;
	
	/// <summary>
	/// The -1 defaults act as absent, because the shown checks compare sale, remain and bSale with
	/// zero. A sale of -1 falls back to price, and a remain of -1 neither shows a count nor caps
	/// purchases.
	/// </summary>
	public ExchangeItemInfo()
	{
		this.title = null;
		this.price = 0;
		this.sale = -1;
		this.maximum = 0;
		this.remain = -1;
		this.content = null;
		this.itemType = 0;
		this.diverID = -1;
		this.itemID = -1;
		this.bSale = -1;
		this.endAt = default(DateTime);
	}
}
public class ExchangeItem : MonoBehaviour
{
	private const int _iconDiver = 4;
	private const string _strSale = "[s]";
	private const string _strPoint = "Pt";
	private const int _maxdays = 90;

	[SerializeField]
	private UILabel _lblTitle;
	[SerializeField]
	private UILabel _lblPrice;
	[SerializeField]
	private UILabel _lblSale;
	[SerializeField]
	private GameObject _saleObject;
	[SerializeField]
	private GameObject _remainObject;
	[SerializeField]
	private UILabel _lblRemain;
	[SerializeField]
	private GameObject _faceIconObject;
	[SerializeField]
	private GameObject _iconObject;
	[SerializeField]
	private BlinkingObject blinkingNotice;
	[SerializeField]
	private UILabel _lblDesc;
	[SerializeField]
	private UILabel _lblLimit;

	/// <summary>
	/// MenuExchangeItems reads this to size the scroll content: half of it plus 10 pads below the
	/// newest row.
	/// </summary>
	public int size = 120;

	private ExchangeItemInfo _myInfo;
	private GameObject _popupObject;
	private GameObject _parentObject;
	
	public void initWithItemInfo(ExchangeItemInfo info, GameObject parent, GameObject popup)
	{
		this._myInfo = info;
		this._popupObject = popup;
		this._parentObject = parent;

		_lblTitle.text = info.title;
		_lblPrice.text = string.Format("{0}{1}", info.price.ToString(), _strPoint);

		// The remaining count shows only for limited items with stock left, e.g. maximum 5 and
		// remain 2; the default remain of -1 hides it.
		if(0 < info.maximum && 0 < info.remain)
		{
			_remainObject.SetActive(true);
			_lblRemain.text = string.Format("残り{0}個", info.remain);
		}
		else _remainObject.SetActive(false);

		if (info.bSale > 0) 
		{
			_saleObject.SetActive(true);
			_lblPrice.text = string.Format("{0}{1}", _strSale, _lblPrice.text);
			_lblSale.text = string.Format("{0}{1}", info.sale.ToString(), _strPoint);
		}
		else _saleObject.SetActive(false);
		if (!string.IsNullOrEmpty(info.content))
		{
			_lblDesc.text = info.content;
		}

		if (blinkingNotice)
		{
			// An end time 100 days ahead is more than 90 whole days away, so only the description
			// blinks; 10 days ahead blinks both the description and the limit label.
			var setTime = _myInfo.endAt - DateTime.UtcNow;
			blinkingNotice.list = (setTime.Days > ExchangeItem._maxdays) ? new List<UIWidget>() { _lblDesc } : new List<UIWidget>() { _lblDesc, _lblLimit };
		}

		// Cancelling first keeps a reused row from stacking timers; UpdateTimer then runs at once
		// and again every 5 seconds.
		if(IsInvoking()) CancelInvoke();
		InvokeRepeating("UpdateTimer", 0.0f, 5.0f);

		// Diver rewards get a face icon whose tap opens the profile. Other types get a sprite,
		// frame, background and colour looked up from SaveData by itemType, with the icon moved
		// back to y 0.
		if(info.itemType == _iconDiver)
		{
			GameObject icon = NGUITools.AddChild(_iconObject, _faceIconObject);
			MenuFaceIcon faceIcon = icon.GetComponent<MenuFaceIcon>();
			Vector3 m_DiverIconPos = new Vector3(-2.0f, 12.0f, 0.0f);
			faceIcon.Position(m_DiverIconPos);
			faceIcon.SetFaceIcon(info.diverID, 1);
			faceIcon.DisableSubject();
			faceIcon.DisableOverDive();

			var itemCallBack = icon.GetComponent<ButtonObject>();
			if (itemCallBack != null)
			{
				itemCallBack.callBackParam = info.diverID;
				itemCallBack.callBackTap = selectCallbackTap;
			}
		}
		else
		{
			_iconObject.transform.localPosition = new Vector3(_iconObject.transform.localPosition.x, 0.0f, 0.0f);
			MenuUtil.SetItemIcon(_iconObject, null
			                     , SaveData.GetIconSpriteName(info.itemType)
			                     , SaveData.GetIconFrameSpriteName(info.itemType)
			                     , SaveData.GetIconBGSpriteName(info.itemType)
			                     , SaveData.GetIconSpriteColor(info.itemType)
			                     , -1
			                     , -1);

		}
	}

	private void selectCallbackTap(int idx, int param)
	{
		if(Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
			return;

		Menu.MenuSubRoot.OpenProfileExchangeItem(_myInfo, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void onConfirm()
	{
		// A positive sale price replaces the list price, e.g. sale 80 and price 100 needs 80
		// points; a sale of -1 needs 100.
		int need = (_myInfo.sale > 0)?_myInfo.sale:_myInfo.price;
		if(need > SaveData.Data.ExChangePoint)
		{
			popErrWindow();
		}
		else if(null != _popupObject)
		{
			PopupExchange popExchange = _popupObject.GetComponent<PopupExchange>();
			popExchange.Show(_parentObject, _myInfo);
		}
	}

	public void popErrWindow()
	{
		Menu.MenuSubRoot.OpenPopup(4, null, false);
		// The one-button popup opened just above is looked up as a sibling of the list screen by
		// its clone name, so this path depends on where OpenPopup places it.
		GameObject obj = _parentObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
		ButtonObject btn =  obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(null != btn)
		{
			btn.callBack = (idx, param) => 
			{
				Menu.MenuSubRoot.ClosePopup();
			};
		}
		MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_error_nopoint"), false);
	}

	protected virtual void UpdateTimer()
	{
		if (!base.gameObject || _myInfo == null)
			return;
		
		// Shows the largest unit with a positive count: 2 days 5 hours shows days, 3 hours shows
		// hours, and under an hour shows minutes with a floor of 1, so 30 seconds reads as 1
		// minute. Once endAt has passed, the limit label is hidden and only the description keeps
		// blinking.
		TimeSpan setTime = _myInfo.endAt - DateTime.UtcNow;
		if(_lblLimit)
		{
			var message = SingletonMonoBehaviour<MessageData>.Instance;
			if (0 < setTime.Days) {
				_lblLimit.text = string.Format(message.Get("menu", "dc_sale_days"), setTime.Days);
			} else if (0 < setTime.Hours) {
				_lblLimit.text = string.Format(message.Get("menu", "dc_sale_hours"), setTime.Hours);
			} else if (0 < setTime.Ticks) {
				_lblLimit.text = string.Format(message.Get("menu", "dc_sale_minutes"), Mathf.Max(1, setTime.Minutes));
			} else if (blinkingNotice)
			{
				blinkingNotice.list.Clear();
				blinkingNotice.list = new List<UIWidget>() { _lblDesc };
				_lblLimit.gameObject.SetActive(false);
			}
		}
	}
}
