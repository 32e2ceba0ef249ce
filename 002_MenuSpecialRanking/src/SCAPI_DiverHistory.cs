/*
 * Fetches the IDs of every diver the user has ever acquired and replaces the local acquisition
 * list with them. Open issues a GET with the session ID and token joined by "@". Done parses the
 * reply into the static Data and records time, token and result code. On RESULT 1 while the
 * connection is active, it rebuilds Game.get_diver_list.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class SCAPI_DiverHistory : SCAPI_Base
{
	//----------------------------------------
	//	ダイバー取得履歴一覧の結果
	//----------------------------------------
	[System.Serializable]
	public class DiverHistory
	{
		public	int						RESULT;					// SCAPI実行結果コード	
		/// <summary>
		/// Pre-initialised, so the loop in Done sees an empty list rather than null when the JSON
		/// omits this key.
		/// </summary>
		public List<int>				ACQUIRE_DIVER_IDS = new List<int>();
		public	string					ACCESS_TOKEN_REGEN;
		public	long					CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// ダイバー取得履歴結果
	public static DiverHistory Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectGet_SID( "/user/diver/history/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<DiverHistory>(res);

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
				// Clearing first makes the local list match the server exactly; IDs are added in
				// server order, and any duplicates are kept.
				Game.get_diver_list.Clear();
				foreach ( int id in Data.ACQUIRE_DIVER_IDS )
				{
					Game.get_diver_list.Add( id );
				}
			}
			return true;
		}
		return false;
	}
}
