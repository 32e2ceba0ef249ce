/*
 * Downloads the diver experience reinforce table. The response is parsed twice: once into Response
 * to read RESULT, and, when it is 1 and a connection is active, again into the table type stored
 * on the server client database singleton. Any other RESULT returns false without touching that
 * table.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 【クライアント用APIレスポンス仕様】/config/gamedata/diverExpReinforceTable
/// </summary>
public class SCAPI_GameDataDiverExpReinforceTable : SCAPI_Base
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
				SingletonMonoBehaviour<ServerClientDB>.Instance.diverExpReinforceTable = JsonMapper.ToObject<ServerClientDB._diverExpReinforceTable>(res);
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
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/diverExpReinforceTable", null );
	}
	
	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
	
}
