/*
 * Buys the shop entry at path tail "1". On success it copies the returned ap, ap_max and currency
 * balances into SaveData and runs OnSuccess. Codes -5003, -5002 and -5001 return true like success
 * but change nothing, and other codes return false.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ShopAP : SCAPI_Base
{
	public SCAPI_ShopAP(){
	}

	[System.SerializableAttribute]
	public class _USER_PROFILE_DATA
	{
		public int user_id;
		public string user_name;
		public int ap;
		public int ap_max;
		public long ap_recovery_at;
		public double ap_recovery_interval;
		public int diver_inventory_max;
	}
	[System.SerializableAttribute]
	public class USER_CURRENCY {
		public int currency_id;
		public int currency_amount;
		public int currency_balance;
	}

	[System.Serializable]
	public class ShopAP {
		/// <summary>
		/// With no initializer, a response without RESULT leaves 0 here, and Done returns false.
		/// </summary>
		public int RESULT;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;

		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}
	public static SCAPI_ShopAP.ShopAP Data = new SCAPI_ShopAP.ShopAP ();
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID(
		                                 "/game/shop/purchase/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + "1",null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_ShopAP.Data = JsonMapper.ToObject<SCAPI_ShopAP.ShopAP>(res);
	
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);

		switch (Data.RESULT)
		{
		case 1:	//成功
			// SaveData and OnSuccess are touched only while a connection is active; code 1 returns
			// true either way.
			if(sc.ConnectActive){
					SaveData.GameData D = SaveData.Data;
	
					D.ap = Data.USER_PROFILE_DATA.ap;
					D.apMax = Data.USER_PROFILE_DATA.ap_max;

					// Currency 1 sets GiftPoint and 3 sets BuyPoint from currency_balance. Id 2
					// and other ids are ignored, and a later duplicate id overwrites an earlier
					// one.
					foreach( SCAPI_ShopAP.USER_CURRENCY UC in Data.USER_CURRENCY_LIST ){
						switch(UC.currency_id){
						case 1:		//プレゼントポイント
							D.GiftPoint = UC.currency_balance;
							break;
						case 2:		//ゲーム内通貨GEM
							break;
						case 3:		//買ったポイント
							D.BuyPoint = UC.currency_balance;
							break;
						}
					}
					
					OnSuccess.Exec();
			}
			return true;
		case -5003:	//APが満タン
			return true;
		case -5002:	//所持金が足りない
			return true;
		case -5001:	//何かのエラー
			return true;
		default:
			return false;
		}
	}

}
