/*
 * Registers a new diver on the server and mirrors it into the local save. Open posts to the add
 * endpoint, with the session ID and access token joined by "@" and followed by
 * ServerClient.currentStringParam. Done parses the JSON reply into the shared static Data and
 * passes the server time, regenerated token and result code to the base class. On RESULT 1 while
 * the connection is active, it builds a DiverInfo and appends it. Done reads currentStringParam
 * again, so that value must stay unchanged between Open and Done.
 */
using UnityEngine;

using LitJson;

public class SCAPI_DiverAdd : SCAPI_Base
{
	[System.Serializable]
	public class _ADDED_DIVER_DATA
	{
		public	int	diver_inventory_id;			// 追加結果ダイバーID
	}

	//----------------------------------------
	//	ダイバー追加の結果
	//----------------------------------------
	[System.Serializable]
	public class DiverAdd
	{
		public	int						RESULT;					// SCAPI実行結果コード	
		public	_ADDED_DIVER_DATA		ADDED_DIVER_DATA;		// 追加されたダイバーの結果
		public	string					ACCESS_TOKEN_REGEN;
		public	long					CURRENT_TIME;			// サーバー現在時刻
	}
	//-----------------

	// ダイバー追加結果
	public static DiverAdd Data;

	// SCAPI実行：
	public override void Open()
	{
		this.sc = ServerClient.Instance;

		this.sc.createConnectPost_SID( "/user/diver/add/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null );
	}

	public override bool Done( string res )
	{
		// Data is replaced on every reply, including failed ones, so readers see the last response
		// whatever its RESULT.
		Data = JsonMapper.ToObject<DiverAdd>(res);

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
				SaveData.DiverInfo	DInfo = new SaveData.DiverInfo();

				// The diver ID comes from the request parameter, not the reply: "12/5" gives
				// DiverID 12 and Level 5, while "12" gives Level 1. A non-numeric segment makes
				// int.Parse throw a FormatException.
				string[]	sid = this.sc.currentStringParam.Split('/');

				DInfo.DiverID = int.Parse(sid[0]);
				DInfo.Level = sid.Length >= 2 ? int.Parse(sid[1]) : 1;
				DInfo.Exp = 0;
				DInfo.SkillLevel = 0;
				DInfo.Flag = 0;
				// Only the inventory ID comes from the server; exp, skill, flag and stats all
				// start at zero.
				DInfo.InventoryDID = Data.ADDED_DIVER_DATA.diver_inventory_id;
				DInfo.hp = 0;
				DInfo.atk = 0;
				DInfo.heal = 0;

				// スチルはこのタイミングでサーバーから取得する必要がある
				SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(DInfo);
				SaveData.AddDiver( DInfo );
			}
			return true;
		}
		return false;
	}
}
