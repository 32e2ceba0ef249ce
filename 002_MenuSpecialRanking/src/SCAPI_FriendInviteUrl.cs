/*
 * Fetches one invite URL per sharing space by running the same request four times, once each for
 * Line, Facebook, Twitter and Other. Each instance walks the Space values with its own enumerator.
 * Open builds the query from the current space, Done stores the URL in the matching field of the
 * static Data, and Next moves on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using LitJson;

public class SCAPI_FriendInviteUrl : SCAPI_Base
{
	static public InviteUrls Data = new InviteUrls();

	enum Space
	{
		Line		= 1,
		Facebook	= 2,
		Twitter		= 3,
		Other		= 6,
	}

	private Response response;
	private IEnumerator<Space> spaces;

	public SCAPI_FriendInviteUrl()
	{
		// Enum.GetValues returns values in ascending order, so the walk goes 1, 2, 3, 6; MoveNext
		// is needed because a new enumerator sits before the first item.
		spaces = ( Enum.GetValues( typeof( Space ) ) as IEnumerable<Space> ).GetEnumerator();
		spaces.MoveNext();
	}

	public override bool Done( string res )
	{
		response = JsonMapper.ToObject<Response>(res);
		if( response.status != "ok")
		{
			return false;
		}

		switch( spaces.Current )
		{
		case Space.Line:
			Data.Line = response.invite_url;
			break;
		case Space.Facebook:
			Data.Facebook = response.invite_url;
			break;
		case Space.Twitter:
			Data.Twitter = response.invite_url;
			break;
		case Space.Other:
			Data.Other = response.invite_url;
			break;
		}

		return true;
	}

	public override ServerClient.SEQ Next()
	{
		// While spaces remain, this request runs again. After the last one the enumerator is
		// rewound to Line for the next run and control passes to the base sequence.
		if( spaces.MoveNext() )
		{
			return ServerClient.SEQ.FRIEND_INVITE_URL;
		}

		spaces.Reset();
		spaces.MoveNext();

		return base.Next();
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		sc.createConnectGet_Zero( string.Format("/invite/apps/{0}/appusers/{1}/invite_url?space_id={2}&invite_code={3}", sc.MPZ_GALLEREX_GAME_ID, sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID, (int)spaces.Current, SaveData.Data.INVITE_CODE ) );
	}

	[System.Serializable]
	public class Response
	{
		public string status;
		public string invite_url;
		public string rid;
		public int time;
	}

	public class InviteUrls
	{
		public string Line;
		public string Facebook;
		public string Twitter;
		public string Other;
	}
}
