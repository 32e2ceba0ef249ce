/*
 * Downloads diver skill master data; Response carries only RESULT, and on 1 with an active
 * connection the raw JSON is loaded into the diver skill data, while other results return false.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GameDataSkill : SCAPI_Base
{
	static public Response Data;

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );

		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SingletonMonoBehaviour<RootController>.Instance.skillData.LoadDiverSkillDataJson(res);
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
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/skill", null );
	}
	
	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
	
}
