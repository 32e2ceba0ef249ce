/*
 * Requests the game's invite location URL and keeps the reply in Data; Done succeeds only on
 * status "ok", and Next always moves the sequence on to the session step.
 */
using UnityEngine;
using LitJson;

public class SCAPI_FriendInviteLocationUrl : SCAPI_Base
{
	static public Response Data;

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>(res);
		return Data.status == "ok";
	}

	public override ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.SESSION;
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_Zero( string.Format("/invite/apps/{0}/invite_location_url", sc.MPZ_GALLEREX_GAME_ID ) );
	}

	[System.Serializable]
	public class Response
	{
		public string status;
		public string invite_location_url;
		public string rid;
		public int time;
	}
}
