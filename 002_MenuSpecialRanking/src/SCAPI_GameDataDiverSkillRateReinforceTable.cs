/*
 * Downloads the diver skill rate reinforce table. Response only exposes RESULT; on 1 with an
 * active connection the same JSON text is mapped again into the skill rate table type and replaces
 * the copy held by the server client database singleton. Done returns false for any other RESULT,
 * leaving the previous table in place.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 【クライアント用APIレスポンス仕様】/config/gamedata/diverSkillRateReinforceTable
/// </summary>
public class SCAPI_GameDataDiverSkillRateReinforceTable : SCAPI_Base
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
				SingletonMonoBehaviour<ServerClientDB>.Instance.diverSkillRateReinforceTable = JsonMapper.ToObject<ServerClientDB._diverSkillRateReinforceTable>(res);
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
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/diverSkillRateReinforceTable", null );
	}

	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
	
}
