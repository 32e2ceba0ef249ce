/*
 * Fetches the player profile with a GET. On RESULT 1 while ConnectActive, it copies the user id,
 * rank, experience, coins, points, inventory size and exchange point balance into SaveData.Data.
 * GEM and the goddess fields are parsed but stay only in Data.
 */
using System;
using UnityEngine;
using LitJson;

public class SCAPI_PlayerInfomation : SCAPI_Base {
	[Serializable] public class PlayerInfomation {
		public int RESULT;
		public int USER_ID;
		public int RANK;
		public int EXP;
		public int GEM;
		public int POINT;
		public int COIN;
		public int DIVER_INVENTORY_MAX;
		public int GODDESS_INVENTORY_MAX;
		public int GODDESS_COUNT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public int EXCHANGE_POINT_BALANCE;
		public int EXCHANGE_POINT_SALE_FLAG;	// 交換ポイントショップ商品セール状態
	}
	static public PlayerInfomation Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/profile/playerInfo/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<PlayerInfomation>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
				SaveData.GameData dat = SaveData.Data;
				dat.USER_ID = Data.USER_ID;
				dat.playerRank = Data.RANK;
				dat.Exp = Data.EXP;
				// COIN is saved as Money and POINT as GachaPoint.
				dat.Money = Data.COIN;
				dat.GachaPoint = Data.POINT;
				dat.CardMax = Data.DIVER_INVENTORY_MAX;
				dat.ExChangePoint = Data.EXCHANGE_POINT_BALANCE;
				// Any flag above 0 turns the sale on, so 2 gives true and 0 or a negative value
				// gives false.
				dat.bSaleExShop = 0 < Data.EXCHANGE_POINT_SALE_FLAG ? true : false;
			}
			return true;
		}
		return false;
	}
}
