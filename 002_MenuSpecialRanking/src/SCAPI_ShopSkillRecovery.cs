/*
 * Buys the shop entry at path tail "5". On success it sets SaveData's CardMax from the response's
 * diver_inventory_max and refreshes the point balances. Codes -5004, -5002 and -5001 return true
 * with nothing changed locally, and other failures return false.
 */
using UnityEngine;
using System.Collections.Generic;	//USER_CURRENCYのリスト対策
using LitJson;

public class SCAPI_ShopSkillRecovery : SCAPI_Base
{
	public SCAPI_ShopSkillRecovery(){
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
	public class SkillRecovery {
		/// <summary>
		/// RESULT defaults to 0, so a response lacking it goes to the default branch and Done
		/// returns false.
		/// </summary>
		public int RESULT;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}
	public static SCAPI_ShopSkillRecovery.SkillRecovery Data = new SCAPI_ShopSkillRecovery.SkillRecovery ();
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID(
		                                 "/game/shop/purchase/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + "5",null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_ShopSkillRecovery.Data = JsonMapper.ToObject<SCAPI_ShopSkillRecovery.SkillRecovery>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			if(sc.ConnectActive){
				SaveData.GameData D = SaveData.Data;
				
				// The diver inventory limit is taken from this response too, so USER_PROFILE_DATA
				// must be present on success.
				D.CardMax = Data.USER_PROFILE_DATA.diver_inventory_max;
				
				// Ids 1 and 3 set GiftPoint and BuyPoint, and id 2 and unlisted ids are skipped.
				// If an id appears twice, its last balance is kept.
				foreach( SCAPI_ShopSkillRecovery.USER_CURRENCY UC in Data.USER_CURRENCY_LIST ){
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
		case -5004:	//スキルの枠が満タン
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
