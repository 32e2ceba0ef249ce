/*
 * Buys a continue through path tail "3/" plus a suffix built from GlobalParamObject's current
 * stage. On success it copies the returned currency balances into SaveData. Codes -5002 and -5001
 * return true without changes, and other failures return false.
 */
using UnityEngine;
using System.Collections.Generic;	//USER_CURRENCYのリスト対策
using LitJson;

public class SCAPI_ShopContinue : SCAPI_Base
{
	public SCAPI_ShopContinue(){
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
	public class ShopContinue {
		public int RESULT = 1;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}
	public static SCAPI_ShopContinue.ShopContinue Data = new SCAPI_ShopContinue.ShopContinue ();
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		GlobalParamObject param = GlobalParamObject.Instance;
		// If the stage type matches no case, the suffix stays empty and the path ends in "3/".
		string ext = string.Empty;
		// Normal gives "1/stageNo/0", Week "3/…" and Term "2/…" with EventStageID then
		// EventMasterID, and Substory "4/…" with the master id first. With stageNo 12, a Normal
		// stage posts ".../3/1/12/0". With stage 5 and master 7, Week posts ".../3/3/5/7" and
		// Substory posts ".../3/4/7/5".
		switch(param.SpecialStageType)
		{
		case (int)StageType.Normal:
			ext = string.Format("1/{0}/0",param.stageNo);
			break;
		case (int)StageType.Week:
			ext = string.Format("3/{0}/{1}",param.EventStageID,param.EventMasterID);
			break;
		case (int)StageType.Term:
			ext = string.Format("2/{0}/{1}",param.EventStageID,param.EventMasterID);
			break;
		case (int)StageType.Substory:
			ext = string.Format("4/{0}/{1}",param.EventMasterID,param.EventStageID);
			break;

		}
		sc.createConnectPost_SID(
		                                 "/game/shop/purchase/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + "3/"+ext,null);
	}
	
	public override bool Done(string res)
	{
		SCAPI_ShopContinue.Data = JsonMapper.ToObject<SCAPI_ShopContinue.ShopContinue>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			// Unlike the AP purchase, this copies no profile fields and runs no OnSuccess
			// callback.
			if(sc.ConnectActive){
				SaveData.GameData D = SaveData.Data;
				
				foreach( SCAPI_ShopContinue.USER_CURRENCY UC in Data.USER_CURRENCY_LIST ){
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
		case -5002:	//所持金が足りない
			return true;
		case -5001:	//何かのエラー
			return true;
		default:
			return false;
		}
	}
	
}
