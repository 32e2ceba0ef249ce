/*
 * Shows the quantity dialog for buying one exchange item. Show binds the list screen and calls
 * initData, which fixes the unit price and the highest count; the plus and minus buttons move the
 * count between 1 and that cap while updateItem shows the total. Confirming hides the dialog and
 * sends the purchase. The OK button on the result popup closes it and asks the list screen to
 * rebuild.
 */
using System.Collections;
using UnityEngine;

public class PopupExchange : MonoBehaviour
{
	private const int _iconDiver = 4;
	private const int _min = 1;
	private const int _max = 10;

	[SerializeField]
	private GameObject _faceIconObject;
	[SerializeField]
	private UILabel _lblTitle;
	[SerializeField]
	private GameObject _iconObject;
	[SerializeField]
	private UILabel _lblCount;
	[SerializeField]
	private UILabel _lblNeed;
	[SerializeField]
	private UILabel _lblCurrent;
	[SerializeField]
	private UILabel _lblContent;

	private int _count;
	private int _maxcnt;
	private int _price;
	private int _sum;
	private GameObject _diverObject;
	private ExchangeItemInfo _mInfo;
	private MenuExchangeItems _parent;

	public void Show(GameObject go, ExchangeItemInfo info)
	{
		_parent = go.GetComponent<MenuExchangeItems>();
		initData(info);
		MenuUtil.SetBool(gameObject, null, "switch", true);
	}

	public void Hide()
	{
		// initData adds a new icon child on each Show, so clearing here keeps icons from piling
		// up.
		NGUITools.DestroyChildren(_iconObject.transform);
		MenuUtil.SetBool(gameObject, null, "switch", false);
	}
	
	public void OnConfirm()
	{
		Hide();
		StartCoroutine("purchaseItemStart");
	}

	public void purchaseItem()
	{
		StartCoroutine("purchaseItemStart");
		Hide();
	}

	private IEnumerator purchaseItemStart()
	{
		// The request carries item ID, count and unit price, e.g. "12/3/80"; the result popup
		// opens only when ErrorCode is above zero.
		string param = string.Format("{0}/{1}/{2}", _mInfo.itemID, _count, _price);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EXCHANGE_ITEM_PURCHASE, param);
		
		while(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true)
		{
			yield return new WaitForSeconds( 0.01f );
		}
		
		if (0 < SingletonMonoBehaviour<ServerClient>.Instance.ErrorCode)
		{
			yield return StartCoroutine("purchaseItemEnd");
		}
		yield return null;
	}

	private IEnumerator purchaseItemEnd()
	{
		Menu.MenuSubRoot.OpenPopup(4, null, false);
		// Two levels up is the list screen's parent, the same place popErrWindow in ExchangeItem
		// looks for this popup.
		GameObject obj = gameObject.transform.Find("../../common_popup_1btn(Clone)").gameObject;
		ButtonObject btn =  obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(null != btn)
		{
			btn.callBack = (idx, param) => 
			{
				Menu.MenuSubRoot.ClosePopup();
				_parent.resetItemList();
			};
		}
		MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_pop_title"), false);
		MenuUtil.LabelText(obj, "pos/txt", 
		                   string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_pop_desc"), _mInfo.title), false);
		yield return null;
	}

	public void onButtonMinus()
	{
		// Minus refreshes the labels even at the floor of 1; plus refreshes only when the count
		// actually rises.
		if(PopupExchange._min < _count)
		{
			_count--;
		}
		updateItem();
	}

	public void onButtonPlus()
	{
		if(_maxcnt > _count)
		{
			_count++;
			updateItem();
		}
	}

	private void updateItem()
	{
		_lblCount.text = string.Format("{0}個", _count.ToString());
		_sum = _price * _count;
		_lblNeed.text = _sum.ToString();
		_lblCurrent.text = SaveData.Data.ExChangePoint.ToString();
	}
	
	public void initData(ExchangeItemInfo info)
	{
		_mInfo = info;
		_lblTitle.text = info.title;
		_count= 1;
		// The cap is 10 unless the points cannot cover 10 units: 1000 points at 80 gives 10, and
		// 500 points gives 500 / 80 = 6. A positive remain lowers it further, so remain 3 gives 3,
		// while remain -1 leaves it unchanged.
		_price = (info.sale > 0)?info.sale:info.price;
		_maxcnt = (SaveData.Data.ExChangePoint > _price*PopupExchange._max)?PopupExchange._max:(SaveData.Data.ExChangePoint/_price);
		if(_maxcnt > info.remain && 0 < info.remain)
			_maxcnt = info.remain;
		updateItem();

		if(info.itemType == PopupExchange._iconDiver)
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
			MenuUtil.SetItemIcon(_iconObject, null,
			                     SaveData.GetIconSpriteName(info.itemType),
			                     SaveData.GetIconFrameSpriteName(info.itemType),
			                     SaveData.GetIconBGSpriteName(info.itemType),
			                     SaveData.GetIconSpriteColor(info.itemType),
			                     -1, -1);
			
		}
	}

	private void selectCallbackTap(int idx, int param)
	{
		if(Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
			return;
		
		// param carries the diverID set on the icon's button.
		Menu.MenuSubRoot.OpenProfileDiverID(param, false, null, false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
}
