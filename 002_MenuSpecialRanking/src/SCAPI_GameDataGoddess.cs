/*
 * Downloads goddess master data; Done returns true only for RESULT 1, and only then, while a
 * connection is active, passes the raw JSON to the goddess data loader.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GameDataGoddess : SCAPI_Base
{
	static public Response Data;

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );

		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SingletonMonoBehaviour<RootController>.Instance.goddessData.LoadGoddessDataJson(res);
			}
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public override void Open()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/goddess", null );
	}
	
	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
}
