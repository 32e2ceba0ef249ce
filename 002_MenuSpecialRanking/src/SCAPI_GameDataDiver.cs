/*
 * Downloads diver master data; Response reads only RESULT, and on 1 with an active connection the
 * whole raw JSON is handed to the diver data loader.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GameDataDiver : SCAPI_Base
{
	static public Response Data;

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );

		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SingletonMonoBehaviour<RootController>.Instance.diverData.LoadJson(res);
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
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/diver", null );
	}

	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}

}
