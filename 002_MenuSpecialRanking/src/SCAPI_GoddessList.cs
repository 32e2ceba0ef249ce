/*
 * Loads the user's goddess inventory and picks the active goddess. Open issues a GET with the
 * session ID and token joined by "@". Done parses the reply into the static Data and records time,
 * token and result code. On RESULT 1 while the connection is active, it rebuilds goddessList and
 * sets setGoddess from the in-use entry. When none is in use, it selects the first goddess and
 * sends a GODDESS_SET request for it.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class SCAPI_GoddessList : SCAPI_Base
{
	[System.Serializable]
	public class _GODDESS_INVENTORY_LIST
	{
		public	int id;			// ゲームメルテク女神インベントリID
		public	int user_id;		// ゲームメルテク女神を持つゲームメルテクユーザーのuser_id
		public	int area_id;		// 女神が割り当て可能なエリアのID(現在はエリアID=4のみ)
		public	int goddess_id;		// 女神のDB-ID
		public	int use_flag;		// 使用中のフラグ(0で未使用)
	}

	//----------------------------------------
	//	女神一覧取得の結果
	//----------------------------------------
	[System.Serializable]
	public class GoddessList
	{
		public	int							RESULT;					// SCAPI実行結果コード	
		public List<_GODDESS_INVENTORY_LIST>GODDESS_INVENTORY_LIST = new List<_GODDESS_INVENTORY_LIST>();
		public	string						ACCESS_TOKEN_REGEN;
		public	long						CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// 結果
	public static GoddessList Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectGet_SID( "/user/goddess/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<GoddessList>(res);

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
				
				// Both are cleared first, so a goddess that is no longer listed does not survive,
				// and setGoddess stays 0 until an in-use entry appears.
				Game.goddessList.Clear();
				SaveData.Data.setGoddess = 0;

				foreach( var list in Data.GODDESS_INVENTORY_LIST )
				{
					SaveData.AddGoddess( list.goddess_id, list.id );
					// If several entries have use_flag above 0, the last one in server order wins.
					if( list.use_flag > 0 )
					{
						SaveData.Data.setGoddess = list.goddess_id;
					}
				}
				// This fallback runs only when goddesses exist and none is in use. It issues a
				// second server request from inside Done, passing the first entry's inventory ID
				// and 1.
				if (SaveData.Data.goddessList.Count > 0 && SaveData.Data.setGoddess == 0)
				{
					SaveData.Data.setGoddess = SaveData.Data.goddessList[0].GoddessID;
					ServerClient.Instance.Request( ServerClient.SEQ.GODDESS_SET, SaveData.Data.goddessList[0].InventoryGID, 1 );
				}
			}
			return true;
		}
		return false;
	}
}
