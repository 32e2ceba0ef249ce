/*
 * Reports an accepted invitation by posting the saved access token, the prefixed user ID and the
 * invite code taken from the stored invite info. Done keeps the reply in Data and returns true
 * whatever its status field says.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class SCAPI_FriendInviteResultNotification : SCAPI_Base
{
	static public Response Data;

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		return true;
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		Dictionary<string, string> postData = new Dictionary<string, string>();

		postData.Add( "access_token", SaveData.Data.invitedInfo.AccessToken );
		// The user ID is sent with GALLEREX_USER_ID_PREFIX in front of it.
		postData.Add( "appuid_to", sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID );
		postData.Add( "invite_code", SaveData.Data.invitedInfo.InviteCode );

		sc.createConnectPost_Zero( string.Format( "/invite/apps/{0}/result_notification", sc.MPZ_GALLEREX_GAME_ID ), postData );
	}

	[System.Serializable]
	public class Response
	{
		public string status;
		public string rid;
		public int time;
	}
}
