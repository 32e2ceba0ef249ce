/*
 * Tells the server which goddess to use. Open posts to the use endpoint, with the session ID and
 * token joined by "@" and followed by currentStringParam. Done parses the reply into the static
 * Data, records time, token and result code, and returns true only for RESULT 1, without changing
 * the save.
 */
using UnityEngine;

using LitJson;

public class SCAPI_GoddessSet : SCAPI_Base
{
	//----------------------------------------
	//	女神設定の結果
	//----------------------------------------
	[System.Serializable]
	public class GoddessSet
	{
		public	int							RESULT;					// SCAPI実行結果コード	
		public	string						ACCESS_TOKEN_REGEN;
		public	long						CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// 結果
	public static GoddessSet Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		// SCAPI_GoddessList triggers this call through ServerClient.Request with the first
		// goddess's inventory ID when no goddess is in use.
		this.sc.createConnectPost_SID( "/user/goddess/use/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<GoddessSet>(res);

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
			}
			return true;
		}
		return false;
	}
}
