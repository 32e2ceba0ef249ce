/*
 * Downloads the player's purchase counts per shop product and decides from them which products can
 * still be bought and whether any sale product is available. Done stores the parsed list in the
 * static Data and, while a connection is active, recomputes the sale flag. After a purchase,
 * LocalUpdate bumps a count without a new request and recomputes the flag too. PurchasableCount
 * and IsAvailableProduct read Data, so a response must have been stored first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Gallerex.GALLANO;

/// <summary>
/// 課金ショップ利用状態を確認
/// </summary>
public class SCAPI_CurrencyHistoryCheck : SCAPI_Base
{
	/// <summary>
	/// Last computed sale result; onChangeSale fires only when a new result differs from it, so a
	/// first result of false raises no event.
	/// </summary>
	public static bool isSale;

	/// <summary>
	/// 課金ショップ利用状態一覧
	/// </summary>
	static public Response Data = null;
	
	/// <summary>
	/// 課金ショップで利用可能なセール商材
	/// </summary>
	public static event Action<bool> onChangeSale;

	/// <summary>
	/// (Inherited) Invoked when it is connected by server successfully.
	/// </summary>
	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );
		
		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				CheckAvailableSaleProduct();
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// (Inherited) サーバーへの問合せを行います。
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		
		string url = "/user/zero/currency/history/check/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN;
		sc.createConnectGet( url, null );
	}

	/// <summary>
	/// 購入可能なセール商材が存在するかチェックし、結果を返します。
	/// </summary>
	public static bool CheckAvailableSaleProduct()
	{
		bool flag = false;

		foreach( Product product in GallerexBridge.ProductList )
		{
			// saleOnly makes regular products return false, so only sale products can set the
			// flag.
			if( IsAvailableProduct( product, true ) )
			{
				flag = true;
				break;
			}
		}
		
		if( isSale != flag )
		{
			isSale = flag;

			if( onChangeSale != null )
			{
				onChangeSale( flag );
			}
		}
		return isSale;
	}

	/// <summary>
	/// 商材ごとの現在の購入可能個数を取得します。
	/// </summary>
	public static int PurchasableCount( Product product )
	{
		var currency = Data.ZERO_CURRENCY_HISTORY_LIST.Find( x => x.currency_product_id == product.Serial );
		int count = ( currency != null ) ? currency.count : 0;
		int countMax = ( int )product.Group.PaymentCount;
		// A PaymentCount of 0 means no limit and yields -1; otherwise the remainder is clamped at
		// zero, so a limit of 3 with 1 bought gives 2 and with 5 bought gives 0.
		return ( countMax == 0 ) ? -1 : Mathf.Max( 0, ( countMax - count ) );
	 }

	/// <summary>
	/// 指定された商材の購入可能状態を調べます。
	/// </summary>
	public static bool IsAvailableProduct( Product product, bool saleOnly = false )
	{
		// グループが無い純正であれば
		if( product.Group == null )
		{
			return !saleOnly;
		}

		var price = Data.ZERO_CURRENCY_HISTORY_LIST.Find( x => x.currency_product_id == product.Serial );
		int count = ( price != null ) ? price.count : 0;
		int countMax = ( int )product.Group.PaymentCount;

		switch( product.Group.TypeCode )
		{
		// A one-time sale stays available until any purchase of this product is recorded, whatever
		// saleOnly says.
		case GROUP_TYPE.ONE_TIME:
			// 一度きりセール
			return count == 0;

		// A repeatable sale needs an unreached limit (0 meaning none) and the local clock strictly
		// between the group's start and end times.
		case GROUP_TYPE.ANYTIME:
			// 繰り返しセール
			bool isHitMaxCount = ( countMax != 0 ) && ( countMax <= count );
			DateTime now = DateTime.Now;
			return ( !isHitMaxCount && product.Group.StartTime < now && now < product.Group.EndTime );

		default:
			// 純正
			return !saleOnly;
		}
	}

	[System.Serializable]
	public class Response
	{
		public int RESULT;
		public List<ZERO_CURRENCY_HISTORY> ZERO_CURRENCY_HISTORY_LIST = new List<ZERO_CURRENCY_HISTORY>();
	}

	public class ZERO_CURRENCY_HISTORY
	{
		public int group_id;
		public int currency_product_id;
		public int count;
	}

	// ローカル処理でデータを更新する
	public static void LocalUpdate( int groupId, int productId )
	{
		// Does nothing, not even a sale recheck, until a response has been stored.
		if( Data == null || Data.ZERO_CURRENCY_HISTORY_LIST == null ) return;

		var tmp = Data.ZERO_CURRENCY_HISTORY_LIST.Find( x => x.currency_product_id == productId );

		if( tmp != null )
		{
			tmp.count++;
		}
		else
		{
			ZERO_CURRENCY_HISTORY tmp2 = new ZERO_CURRENCY_HISTORY();
			
			// The group ID is set only for a new entry; lookups match on product ID alone.
			tmp2.group_id = groupId;
			tmp2.currency_product_id = productId;
			tmp2.count = 1;
			
			Data.ZERO_CURRENCY_HISTORY_LIST.Add( tmp2 );
		}

		CheckAvailableSaleProduct();
	}
}
