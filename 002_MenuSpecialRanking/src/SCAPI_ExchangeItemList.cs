/*
 * Fetches the point exchange catalogue and copies it into saved client state. Open posts a request
 * keyed by session id and access token. Done parses the reply into static Data and passes the
 * server time and result code to the base class. On RESULT 1 with an active connection, Done also
 * stores the point balance and rebuilds SaveData's exchange list through setItemList. Done never
 * refreshes the access token, since this reply carries none.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

/*========================================================================*)
07-00 ポイント交換とか
*)========================================================================*/
public class SCAPI_ExchangeItemList : SCAPI_Base
{
	/// <summary>
	/// Holds the last parsed reply; null until the first Done, then replaced whole on each call.
	/// </summary>
	static public ExchangeItemList	Data;

	/// <summary>
	/// Replaces rather than merges the saved list: it is cleared first, so an empty server list
	/// leaves no items, and entries keep the server's order.
	/// </summary>
	public void setItemList(List<_exchange_item_info> list)
	{
		SaveData.Data.ExchangeItemList.Clear();
		for (int i = 0; i < list.Count; ++i)
		{
			_exchange_item_info item = list[i];
			
			ExchangeItemInfo exchangeitem = new ExchangeItemInfo();
			exchangeitem.title = item.shop_item_name;
			exchangeitem.content = item.shop_item_description;
			exchangeitem.price =  item.shop_item_price;
			exchangeitem.sale = item.event_item_price;
			exchangeitem.maximum = item.purchase_limit_count;
			// remain is copied as sent from user_purchase_count; nothing here derives it from
			// maximum.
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
			// shop_end_at is a raw server number; GetDateTime turns it into a DateTime and
			// ToLocalTime shifts it to the device's time zone.
			exchangeitem.endAt = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(item.shop_end_at).ToLocalTime();

			SaveData.Data.ExchangeItemList.Add(exchangeitem);
		}
	}

	//初期化
	public override void Open()
	{
		sc = ServerClient.Instance;

		sc.createConnectPost_SID("/game/pointexchange/get/list/"
								+ sc.SESSION_ID + "@"
								+ sc.ACCESS_TOKEN,
								null);
	}

	// Done
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ExchangeItemList>(res);
		
		//通信時間の更新
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		// Both branches return true, so callers see success for any RESULT; a code other than 1
		// only skips the refresh and has already gone to ResultCode.
		if (Data.RESULT == 1)
		{
			// 通信可能であれば、保持中のポイント情報を更新
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.Data.ExChangePoint = Data.POINT_BALANCE;		
				setItemList(Data.POINT_EXCHANGE_ITEM_LIST);
			}

			return true;
		}
		
		return true;
	}

	[System.Serializable]
	public class _exchange_item_info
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
	
	[System.Serializable]
	public class ExchangeItemList
	{
		public int						RESULT;
		public int						POINT_BALANCE;
		public List<_exchange_item_info> POINT_EXCHANGE_ITEM_LIST;
		public long						CURRENT_TIME;	// 現在のサーバー時間
	}
}
