using UnityEngine;
using LitJson;

/// <summary>
/// 【クライアント用APIレスポンス仕様】/config/gamedata/diver_exp_table
/// </summary>
public class SCAPI_GameDataDiverExpTable : SCAPI_Base
{
	static public Response Data;

	/// <summary>
	/// (Inherited) Invoked when it is connected by server successfully.
	/// </summary>
	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );
		
		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				// The raw response is parsed again into the database type. The table is replaced
				// only while ConnectActive is true.
				SingletonMonoBehaviour<ServerClientDB>.Instance.gameDataDiverExpTable = JsonMapper.ToObject<ServerClientDB._gameDataDiverExpTable>(res);
			}
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// (Inherited) サーバーへの問合せを行います。
	/// </summary>
	public override void Open()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/diver_exp_table", null );
	}

	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
}
