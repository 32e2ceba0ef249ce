/*
 * Buys a point exchange item and refreshes saved exchange state from the reply. Open appends
 * sc.currentStringParam to the path, so the caller must set it before Open. Done parses the reply
 * and updates the server time, the token and the result code. On RESULT 1 with an active
 * connection, it then stores the new balance and rebuilds the saved list through setItemList. Any
 * other RESULT parses the same text again into DataError and returns false.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

/*========================================================================*)
07-01 ポイント交換購入
*)========================================================================*/
public class SCAPI_PurchaseExChangeItem : SCAPI_Base
{
	/// <summary>
	/// Replaced on every Done, failed or not, so after a failure read DataError instead.
	/// </summary>
	static public PurchaseExChangeItem		Data;
	/// <summary>
	/// Set only when RESULT is not 1; otherwise it keeps whatever an earlier failure left, so check
	/// Done's return value before reading it.
	/// </summary>
	static public PurchaseExChangeItemError	DataError;

	//初期化
	public override void Open()
	{
		sc = ServerClient.Instance;
		
		sc.createConnectPost_SID("/game/pointexchange/purchase/"
							+ sc.SESSION_ID + "@"
							+ sc.ACCESS_TOKEN + "/"
							+ sc.currentStringParam,null);
	}

	/// <summary>
	/// Uses the same field mapping as the catalogue call and writes the same SaveData list. That
	/// list is cleared first, so after a purchase it holds only the items returned with the
	/// purchase.
	/// </summary>
	public void setItemList(List<_POINT_EXCHANGE_ITEM_LIST_AFTER> list)
	{
		SaveData.Data.ExchangeItemList.Clear();
		for (int i = 0; i < list.Count; ++i)
		{
			_POINT_EXCHANGE_ITEM_LIST_AFTER item = list[i];
			
			ExchangeItemInfo exchangeitem = new ExchangeItemInfo();
			exchangeitem.title = item.shop_item_name;
			exchangeitem.content = item.shop_item_description;
			exchangeitem.price =  item.shop_item_price;
			exchangeitem.sale = item.event_item_price;
			exchangeitem.maximum = item.purchase_limit_count;
			exchangeitem.remain = item.user_purchase_count;
			exchangeitem.itemType = item.present_item_icon;
			exchangeitem.diverID = item.present_item_id;
			exchangeitem.itemID = item.shop_item_id;
			exchangeitem.diverLevel = item.present_item_level;
			exchangeitem.diverOverdiveCount = item.diver_overdive;
			exchangeitem.diverSkillLevel = item.diver_skill_level;
			exchangeitem.diverParamPromoteAtk = item.diver_param_promote_atk;
			exchangeitem.diverParamPromoteLife = item.diver_param_promote_life;
			exchangeitem.diverParamPromoteHeal = item.diver_param_promote_heal;
			
			exchangeitem.bSale = item.sale_flag;
			// Converts the raw server end time to a DateTime, then to the device's local time.
			exchangeitem.endAt = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(item.shop_end_at).ToLocalTime();
			
			SaveData.Data.ExchangeItemList.Add(exchangeitem);
		}
	}

	// Done
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<PurchaseExChangeItem>(res);
		
		//通信時間の更新
		UpdateTime(Data.CURRENT_TIME);
		// Time and token are refreshed for every reply, failed or not, before the result code is
		// handled.
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			// 通信可能であれば、保持中のポイント情報を更新
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.Data.ExChangePoint = Data.POINT_BALANCE_AFTER;		
				setItemList(Data.POINT_EXCHANGE_ITEM_LIST_AFTER);
			}
			
			return true;
		}
		else
		{
			// Parses the same response text a second time into the error shape, which adds
			// ERROR_MESSAGE.
			DataError = JsonMapper.ToObject<PurchaseExChangeItemError>(res);
			return false;
		}
	}

	[System.Serializable]
	public class _POINT_EXCHANGE_ITEM_LIST_AFTER
	{
		public int		shop_item_id;
		public string	shop_item_name;
		public string	shop_item_description;
		public string	present_subject;
		public string	present_message;
		public int		present_item_category;
		public int		present_item_icon;
		public int		present_item_id;
		public int		present_item_level;
		public int		present_item_amount;
		public int		present_game_gem;
		public int		present_game_coin;
		public int		present_gacha_point;
		public int		diver_overdive;
		public int		diver_skill_level;
		public int		diver_param_promote_atk;
		public int		diver_param_promote_life;
		public int		diver_param_promote_heal;
		public int		shop_item_price;
		public int		purchase_limit_count;
		public int		purchase_limit_multiple_count;
		public int		sale_flag;
		public int		order_no;
		public int		event_item_price;
		public int		user_purchase_count;
		public long		shop_end_at;
	}
	
	/// <summary>
	/// Done parses this into Data.PURCHASED_ITEM, but nothing here copies it into SaveData.
	/// </summary>
	public class _PURCHASED_ITEM
	{
		public string	present_subject;
		public string	present_message;
		public int		present_item_category;
		public int		present_item_icon;
		public int		present_item_id;
		public int		present_item_level;
		public int		present_item_amount;
		public int		present_game_gem;
		public int		present_game_coin;
		public int		present_gacha_point;
		public int		count;
	}
	
	public class PurchaseExChangeItem
	{
		public int						RESULT;
		public List<_POINT_EXCHANGE_ITEM_LIST_AFTER> POINT_EXCHANGE_ITEM_LIST_AFTER;
		public _PURCHASED_ITEM			PURCHASED_ITEM;
		public int						POINT_BALANCE_AFTER;
		public string					ACCESS_TOKEN_REGEN;
		public long						CURRENT_TIME;	// 現在のサーバー時間
	}

	public class PurchaseExChangeItemError
	{
		public int						RESULT;
		public string					ERROR_MESSAGE;
		public long						CURRENT_TIME;	// 現在のサーバー時間
	}
}
