/*
 * Buys the shop entry at path tail "10". On success it stores the returned AP recovery time and
 * interval in SaveData and refreshes the point balances. Only code 1 returns true; every other
 * result returns false.
 */
using UnityEngine;
using System.Collections.Generic;	//USER_CURRENCYのリスト対策
using LitJson;

public class SCAPI_ShopGEM : SCAPI_Base
{
	public SCAPI_ShopGEM(){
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
	public class ShopGEM {
		public int RESULT = 1;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}
	public static SCAPI_ShopGEM.ShopGEM Data = new SCAPI_ShopGEM.ShopGEM ();
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID(
		                                 "/game/shop/purchase/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + "10",null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_ShopGEM.Data = JsonMapper.ToObject<SCAPI_ShopGEM.ShopGEM>(res);
	
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			// When no connection is active, code 1 still returns true but SaveData keeps its old
			// values.
			if(sc.ConnectActive){
				SaveData.GameData D = SaveData.Data;
				
				// ap_recovery_at is copied unconverted. For an interval of 300, the next line
				// stores 300000.
				D.ap_recovery_at = Data.USER_PROFILE_DATA.ap_recovery_at;
				D.ap_recovery_interval = Data.USER_PROFILE_DATA.ap_recovery_interval * 1000;// sec to ms
				
				// Only ids 1 and 3 change SaveData, through GiftPoint and BuyPoint. If an id
				// repeats, its last entry wins.
				foreach( SCAPI_ShopGEM.USER_CURRENCY UC in Data.USER_CURRENCY_LIST ){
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
		default:
			return false;
		}
	}
	
}
