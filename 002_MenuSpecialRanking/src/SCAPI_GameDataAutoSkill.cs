/*
 * Downloads leader skill master data; when RESULT is 1 and a connection is active the raw JSON
 * goes to the skill data loader, and Done returns true only for RESULT 1.
 */
using UnityEngine;
using LitJson;

public class SCAPI_GameDataAutoSkill : SCAPI_Base
{
	static public Response Data;

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );

		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SingletonMonoBehaviour<RootController>.Instance.skillData.LoadLeaderSkillDataJson(res);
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
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/autoskill", null );
	}
	
	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
	
}
