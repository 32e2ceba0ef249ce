/*
 * Initializes the purchase SDK for this user, asks for the point balances, and then waits. Done
 * returns false while Status is still NONE; after that it copies the first balance's free and
 * charge amounts into SaveData and clears sc.wwwAccessDummy.
 */
using UnityEngine;

public class SCAPI_GallerexBankInfo : SCAPI_Base
{
	private enum STATUS {ERROR = -1,NONE,COMPLTE,CANCEL};
	int Status=(int)STATUS.NONE;

	Gallerex.GALLANO.Balance balance;

	public SCAPI_GallerexBankInfo(){

	}

	public override void Open()
	{
		sc = ServerClient.Instance;

		Status = (int)STATUS.NONE;
		sc.wwwAccessDummy = true;
		
		int appId = sc.MPZ_GALLEREX_GAME_ID;
		string userId = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		Gallerex.GALLANO.ENV_TYPE env = sc.gallerexEnvType;
		RuntimePlatform runtimePlat = sc.sdkPlatform;
		
		Gallerex.GALLANO.Settings.Initialize(appId, userId, runtimePlat, env);
		Gallerex.GALLANO.Settings.DebugPurchase = sc.sdkDebugMode; // デバッグログの出力
		
		// Assigning with = replaces any handler left by an earlier call. An empty balance array
		// counts as an error.
		Gallerex.GALLANO.GallerexEventManager.getBalanceSuccessEvent = ( balance ) => 
		{
			if(balance.Length > 0)
			{
				this.balance = balance[0];
				Status=(int)STATUS.COMPLTE;
			}
			else
			{
				Status=(int)STATUS.ERROR;
			}
		};
		Gallerex.GALLANO.GallerexEventManager.getBalanceErrorEvent = delegate(long errorCode) {
			Status = (int)STATUS.ERROR;
		};

		GallerexBridge.Instance.getBalances();
	}
	
	public override bool  Done(string res)
	{
		// The balance arrives through the callbacks, so false here means neither has fired yet.
		if (Status == (int)STATUS.NONE)
		{
			return false;
		}

		if ( Status == (int)STATUS.COMPLTE )
		{
			SaveData.Data.GiftPoint = (int)balance.free;
			SaveData.Data.BuyPoint = (int)balance.charge;
			sc.wwwAccessDummy = false;
			return true;
		}
		if ( Status == (int)STATUS.CANCEL )
		{
			sc.wwwAccessDummy = false;
			return true;
		}
		if ( Status == (int)STATUS.ERROR )
		{
			sc.wwwAccessDummy = false;
			return true;
		}

		return false;
	}

}
