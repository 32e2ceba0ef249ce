/*
 * Runs the exchange-shop list screen. Start requests the item list from the server, then creates
 * the sort popup and the purchase popup once each. The sort popup filters the saved items and
 * hands the result to sortCallBack, which starts makeItemList to rebuild the scroll grid row by
 * row through callbackCreateItemList. After a purchase, resetItemList asks the sort popup to sort
 * again, which repeats the same path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuExchangeItems : MonoBehaviour
{
	[SerializeField]
	private ButtonObject _backButton;
	[SerializeField]
	private UIScrollView _scrollView;
	[SerializeField]
	private UIGrid _gridView;
	[SerializeField]
	private GameObject _exItemObject;
	[SerializeField]
	private GameObject _prefabPopup;
	[SerializeField]
	private ScrollViewController _scrollviewController;
	[SerializeField]
	private UIWidget _widget;
	[SerializeField]
	private GameObject _prefabSort;
	[SerializeField]
	private UILabel _lblSort;
	[SerializeField]
	private GameObject _noListObj;
	[SerializeField]
	private GameObject _scrollBarObj;

	private GameObject _sortObject = null;
	private GameObject _popobj;

	private List<ExchangeItemInfo> itemsList = null;
	
	private void Awake()
	{
		itemsList = new List<ExchangeItemInfo>();
		_lblSort.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_filter_diver");
	}
	
	// Use this for initialization
	private void Start()
	{
		Menu.MenuSubRoot.showItemResources( -425f);
		
		if(null != _backButton)
		{
			_backButton.callBack = OnBackButton;
			_backButton.enableBack();
		}
		StartCoroutine("getItemList");
	}
	
	/// <summary>
	/// Polls every 0.01 seconds until the server client is no longer busy, so the saved exchange
	/// list is filled before initFilter sorts it; initFilter's first sort already triggers the list
	/// build.
	/// </summary>
	private IEnumerator getItemList()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		yield return new WaitForSeconds( 0.01f );
		
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EXCHANGE_ITEM_LIST);
		
		while(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true)
		{
			yield return new WaitForSeconds( 0.01f );
		}
		yield return new WaitForSeconds( 0.01f );
		if(!_sortObject)
		{
			_sortObject = NGUITools.AddChild(gameObject, _prefabSort);
		}
		PopupSortExchange pse = _sortObject.GetComponent<PopupSortExchange>();
		pse.callBackSortBack = sortCallBack;
		pse.initFilter();
		yield return new WaitForSeconds( 0.01f );
		if(!_popobj)
		{
			_popobj = NGUITools.AddChild(gameObject, _prefabPopup);
		}
		yield return null;
	}
	
	public void resetItemList()
	{
		if(_sortObject)
		{
			_sortObject.SendMessage("sortItem");
		}
	}

	/// <summary>
	/// Waits 0.1 seconds and clears every existing row, then either builds one row per item or
	/// shows the empty-list object with the scrollbar hidden.
	/// </summary>
	private IEnumerator makeItemList()
	{
		yield return new WaitForSeconds( 0.1f );
		
		NGUITools.DestroyChildren( _gridView.gameObject.transform );
		
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		
		if(0 < itemsList.Count)
		{
			_noListObj.SetActive(false);
			_scrollBarObj.SetActive(true);
			_scrollviewController.CreateListStart(_widget.gameObject, itemsList.Count
			                                     , callbackCreateItemList, null);
		}
		else
		{
			_noListObj.SetActive(true);
			_scrollBarObj.SetActive(false);
		}
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		yield return null;
	}

	/// <summary>
	/// The scroll controller calls this once per index. Each row receives _popobj, so the purchase
	/// popup must exist by then. After repositioning, the content widget is resized to the newest
	/// row's depth plus padding: a row at y -360 with size 120 gives a height of 360 + 10 + 60 =
	/// 430, at width 600.
	/// </summary>
	private GameObject callbackCreateItemList(GameObject parent, int index)
	{
		GameObject item = NGUITools.AddChild(parent, _exItemObject);
		ExchangeItem exItem = item.GetComponent<ExchangeItem>();
		if (null != exItem)
		{
			exItem.initWithItemInfo(itemsList[index], gameObject, _popobj);
		}
		_gridView.Reposition();
		int Y = Mathf.Abs((int)item.transform.localPosition.y);
		int size = 10 + Mathf.Abs(exItem.size) / 2;
		_widget.SetDimensions(600, Y + size);
		_scrollView.UpdateScrollbars(true);
		_scrollView.ResetPosition();
		return item;
	}

	private void sortCallBack(List<ExchangeItemInfo> list, FILTER_EXCHANGE filter)
	{
		// Stores the sort popup's own list instance, which the popup's next sortItem clears and
		// refills in place.
		itemsList = list;
		_lblSort.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", filter.GetAlias());
		StartCoroutine("makeItemList");
	}

	public void OnBackButton(int idx, int param)
	{
		Menu.MenuSubRoot.ChangeMenu(1, false, 20);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.RESULT.EFFECT_CURSOR_CANCEL );
	}
	
	public void OnSortButton()
	{
		MenuUtil.SetBool(_sortObject, null,"switch",true);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.RESULT.EFFECT_CURSOR_DECIDE );
	}
} // MenuExchangeItems class
