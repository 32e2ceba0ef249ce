/*
 * Buys the shop entry named by sc.currentStringParam, so that value must be set before Open; on
 * success only the point balances in SaveData change. Its response class reuses the name
 * ShopContinue but is nested here and is separate from the one in SCAPI_ShopContinue.
 */
using UnityEngine;
using System.Collections.Generic;	//USER_CURRENCYのリスト対策
using LitJson;

public class SCAPI_ShopItem : SCAPI_Base
{
	public SCAPI_ShopItem(){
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
	public class ShopContinue{
		public int RESULT = 1;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}
	/// <summary>
	/// Shared static result that each Done replaces wholesale.
	/// </summary>
	public static SCAPI_ShopItem.ShopContinue Data = new SCAPI_ShopItem.ShopContinue ();
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID(
		                                 "/game/shop/purchase/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + sc.currentStringParam,null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_ShopItem.Data = JsonMapper.ToObject<SCAPI_ShopItem.ShopContinue>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			if(sc.ConnectActive){
				SaveData.GameData D = SaveData.Data;
				
				// Currency 1 feeds GiftPoint and 3 feeds BuyPoint from currency_balance. Other ids
				// are skipped, and later duplicates overwrite earlier ones.
				foreach( SCAPI_ShopItem.USER_CURRENCY UC in Data.USER_CURRENCY_LIST ){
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

			}
			return true;
		// These two codes return true without touching SaveData; unlisted codes return false.
		case -5002:	//所持金が足りない
			return true;
		case -5001:	//何かのエラー
			return true;
		default:
			return false;
		}
	}
	
}
