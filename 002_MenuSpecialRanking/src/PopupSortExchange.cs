/*
 * Filters the saved exchange list for the list screen. The filter buttons only change _curFilter
 * and the highlighted button. sortItem rebuilds _itemList from SaveData.Data.ExchangeItemList
 * through checkItem and passes it to callBackSortBack. Closing without confirming keeps the chosen
 * filter, so the next sortItem, such as one sent by resetItemList, uses it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupSortExchange : MonoBehaviour
{
	private const int _iconDiver = 4;
	private const string StrFilterAll = "1";
	private const string StrFilterOn = "ON";
	private const string StrFilterOff = "off";

	[HideInInspector]
	public callbackSort callBackSortBack;
	
	[SerializeField]
	private ButtonsObject _exchangeButtons;
	[SerializeField]
	private List<GameObject> _exchangeList;

	private GameObject _curObject;
	private List<ExchangeItemInfo> _itemList;
	private FILTER_EXCHANGE _curFilter;

	public delegate void callbackSort(List<ExchangeItemInfo> list, FILTER_EXCHANGE filter);

	private void Awake()
	{
		_exchangeButtons.callBack = onFilterExchange;
	}

	public void initFilter()
	{
		_itemList = new List<ExchangeItemInfo>();
		setFilterAll();
		sortItem();
	}

	private void setFilterAll()
	{
		_curFilter = FILTER_EXCHANGE.ALL;
		_curObject = _exchangeList[0];
		toggleAnimationFilter(_exchangeList[0], true);
		for (int i=1; i<_exchangeList.Count; i++)
		{
			toggleAnimationFilter(_exchangeList[i], false);
		}
	}

	private void setFilter(int index)
	{
		// Button list index i maps to filter value i + 1, and onFilterExchange passes idx - 1. So
		// button idx 3 highlights list entry 2 and selects filter value 3.
		_curFilter = (FILTER_EXCHANGE)(index+1);
		toggleAnimationFilter(_exchangeList[index], true);
		_curObject = _exchangeList[index];
	}

	private void onFilterExchange(int idx, int param)
	{
		// Button idx 1 resets to ALL; any other idx first dims the previously highlighted button.
		if (1 == idx)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.RESULT.EFFECT_CURSOR_DECIDE );
			setFilterAll();
		}
		else
		{
			if(null != _curObject)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.RESULT.EFFECT_CURSOR_DECIDE );
				toggleAnimationFilter(_curObject, false);
			}
			setFilter(idx-1);
		}
	}

	public void OnConfirm()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.RESULT.EFFECT_CURSOR_DECIDE );
		sortItem();
		MenuUtil.SetBool(gameObject, null,"switch", false);
	}

	public void ClosePopup()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.RESULT.EFFECT_CURSOR_CANCEL );
		MenuUtil.SetBool(gameObject, null,"switch", false);
	}

	public void sortItem()
	{
		_itemList.Clear();
		for (int i=0; i<SaveData.Data.ExchangeItemList.Count; i++)
		{
			if(checkItem(SaveData.Data.ExchangeItemList[i]))
			{
				_itemList.Add(SaveData.Data.ExchangeItemList[i]);
			}
		}
		if(null != callBackSortBack)
		{
			callBackSortBack(_itemList, _curFilter);
		}
	}

	private bool checkItem(ExchangeItemInfo info)
	{
		// Sold-out limited items are dropped under every filter. LIKE keeps items on sale or with
		// stock counted. The category filters keep only diver items whose category_id + 1 is 2 to
		// 5, e.g. SKILL needs category_id 3. Non-diver items fail every filter except ALL and
		// LIKE.
		if(0 < info.maximum && info.remain == 0)
		{
			return false;
		}
		if(_curFilter == FILTER_EXCHANGE.ALL)
		{
			return true;
		}
		else if(_curFilter == FILTER_EXCHANGE.LIKE)
		{
			return (0 < info.bSale || 0 < info.remain)?true:false;
		}
		else if(info.itemType == PopupSortExchange._iconDiver)
		{
			DiversData.DiverData dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.diverID];
			switch(_curFilter)
			{
			case FILTER_EXCHANGE.RAINFORCE:
				return (dd.category_id+1==2)?true:false;
			case FILTER_EXCHANGE.EVOLVE:
				return (dd.category_id+1==3)?true:false;
			case FILTER_EXCHANGE.SKILL:
				return (dd.category_id+1==4)?true:false;
			case FILTER_EXCHANGE.PARAM:
				return (dd.category_id+1==5)?true:false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Selected buttons tween to full alpha and 1.1 scale, others to half alpha and 0.9 scale, over
	/// 0.15 seconds.
	/// </summary>
	private void toggleAnimationFilter( GameObject g, bool on)
	{
		if( null != g )
		{
			if(on)
			{
				TweenAlpha.Begin( g, 0.15f, 1.0f );
				TweenScale.Begin( g, 0.15f, new Vector3( 1.1f, 1.1f, 1.1f ) );
			}
			else
			{
				TweenAlpha.Begin( g, 0.15f, 0.5f );
				TweenScale.Begin( g, 0.15f, new Vector3( 0.9f, 0.9f, 0.9f ) );
			}
		}
	}
}
