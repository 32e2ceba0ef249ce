/*
 * Loads the counts of goddess pieces per area into the save. Open issues a GET with the session ID
 * and token joined by "@". Done parses the reply into the static Data and records time, token and
 * result code. On RESULT 1 while the connection is active, it clears the existing piece data. It
 * then writes the goddess ID, the six piece counts and the completion count into the AreaInfo
 * named by each entry's area_id.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class SCAPI_GoddessPiece : SCAPI_Base
{
	[System.Serializable]
	public class _GODDESS_PIECE_INVENTORY_LIST
	{
		public	int id;							// メルテク女神ピースインベントリID
		public	int area_id;					// ピースが割り当て可能なエリアのID(現在はエリアID=4のみ)
		public	int goddess_id;					// 女神のDB-ID
		public	int piece1_count;				// ピース1の数
		public	int piece2_count;				// ピース2の数
		public	int piece3_count;				// ピース3の数
		public	int piece4_count;				// ピース4の数
		public	int piece5_count;				// ピース5の数
		public	int piece6_count;				// ピース6の数
		public	int piece_complete_count;		// コンプリート数
	}

	//----------------------------------------
	//	所持女神ピース一覧の結果
	//----------------------------------------
	[System.Serializable]
	public class GoddessPiece
	{
		public	int							RESULT;						// SCAPI実行結果コード	
		public List<_GODDESS_PIECE_INVENTORY_LIST>GODDESS_PIECE_INVENTORY_LIST = new List<_GODDESS_PIECE_INVENTORY_LIST>();
		public	string						ACCESS_TOKEN_REGEN;
		public	long						CURRENT_TIME;				// サーバー現在時刻
	}
	//-----------------

	// 結果
	public static GoddessPiece Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectGet_SID( "/user/goddess/piece/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<GoddessPiece>(res);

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
				// Pieces are cleared before refilling, so an area absent from the reply keeps no
				// stale counts.
				SaveData.ClearGoddessPiece();
				foreach( var list in Data.GODDESS_PIECE_INVENTORY_LIST )
				{
					// The area is looked up by ID; if two entries share an area_id, the later one
					// overwrites the earlier.
					SaveData.AreaInfo	ainfo = SaveData.Area(list.area_id);
					
					if ( ainfo != null )
					{ 
						ainfo.GoddessID = list.goddess_id;
						ainfo.PieceCount1 = list.piece1_count;
						ainfo.PieceCount2 = list.piece2_count;
						ainfo.PieceCount3 = list.piece3_count;
						ainfo.PieceCount4 = list.piece4_count;
						ainfo.PieceCount5 = list.piece5_count;
						ainfo.PieceCount6 = list.piece6_count;
						ainfo.PieceCompleteCount = list.piece_complete_count;
					}
					else
					{
						// An unknown area is logged and skipped, and the loop carries on with the
						// remaining entries.
						Debug.LogError("illegal area piece!");					// ここには来ないはず
					}
				}
			}
			return true;
		}
		return false;
	}
}
