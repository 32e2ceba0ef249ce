/*
 * Sells divers on the server and updates the local currency totals. Open posts to the sell
 * endpoint, with the session ID and token joined by "@" and followed by currentStringParam. Done
 * parses the reply into the static Data and records time, token and result code. On RESULT 1 while
 * the connection is active, it copies the gold and exchange-point balances into the save.
 */
using UnityEngine;

using LitJson;

public class SCAPI_DiverSell : SCAPI_Base
{
	[System.Serializable]
	public class DiverSell
	{
		public	int						RESULT;						// SCAPI実行結果コード	
		public	int						DIVER_SELL_AMOUNT;			// 売却ゴールド
		public	int						EXCHANGE_POINT_BALANCE;		// 交換ポイント所持数
		public	int						GAME_COIN_BALANCE;			// ゴールド所持数
		public	string					ACCESS_TOKEN_REGEN;
		public	long					CURRENT_TIME;				// サーバー現在時刻
	}
	//-----------------

	// 売却結果
	public static DiverSell Data;

	// SCAPI実行：
	public override void Open()
	{
		// Reaches the client through SingletonMonoBehaviour<ServerClient>.Instance, the same
		// accessor that Done uses for the ConnectActive check.
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;

		this.sc.createConnectPost_SID( "/user/diver/sell/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<DiverSell>(res);

		// 処理時間記録
		this.UpdateTime(Data.CURRENT_TIME);
		// トークン記録
		this.UpdateToken(Data.ACCESS_TOKEN_REGEN);
		// 結果コード記録
		this.ResultCode( Data.RESULT );

		if( Data.RESULT == 1 )	// 成功
		{
			if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.GameData	Game = SaveData.Data;
				// Both values are balances after the sale, so they are assigned, not added;
				// DIVER_SELL_AMOUNT is not applied to the save.
				Game.Money = Data.GAME_COIN_BALANCE;
				Game.ExChangePoint = Data.EXCHANGE_POINT_BALANCE;
			}
			return true;
		}
		return false;
	}
}
