/*
 * Accepts and declines several friend requests in one call. Open posts to the bulk path with the
 * session ID, the access token and ServerClient's current string parameter. Done parses the reply
 * into the static Data, including per-request outcome lists and refreshed friend lists. It then
 * hands time, token and result code to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

///----------------------------------------
/// フレンド一括時の受領
///----------------------------------------
public class SCAPI_FriendBulkAcceptDecline : SCAPI_Base {
	public static FriendList Data = null;

	[System.Serializable]
	public class ResultOK{
		public int user_id;
		public int friend_list_id;
	}
	[System.Serializable]
	public class ResultNG{
		public int error_code;
		public int friend_list_id;
	}

	/// <summary>
	/// Splits per-request outcomes four ways: accepted or declined, each either as successes
	/// carrying user and friend-list IDs or as failures carrying an error code.
	/// </summary>
	[System.Serializable]
	public class _RESULT_DETAIL{
		public List<ResultOK> accept_ok;
		public List<ResultNG> accept_ng;
		public List<ResultOK> decline_ok;
		public List<ResultNG> decline_ng;
	}
	///----------------------------------------

	[System.Serializable]
	public class FriendList{
		public int RESULT;
		public _RESULT_DETAIL	RESULT_DETAIL;
		public int FRIEND_COUNT = 0;
		public int FRIEND_COUNT_RECEIVED = 0;
		public int FRIEND_LIMIT_COUNT = 0;
		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_ACCEPTED = 
													new List<SCAPI_FriendList._FRIEND_LIST>();

		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_APPLICATE = 
													new List<SCAPI_FriendList._FRIEND_LIST>();

		public List<SCAPI_FriendList._FRIEND_LIST> FRIEND_LIST_RECEIVED = 
													new List<SCAPI_FriendList._FRIEND_LIST>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectPost_SID( "/friend/request/bulkacceptdecline/" + sc.SESSION_ID + "@" 
		                         + sc.ACCESS_TOKEN + "/" + sc.currentStringParam , null );
	}



	///----------------------------------------
	///	"RESULT":1
	///	"RESULT_DETAIL":{"accept_ok":[{"user_id":"510","friend_list_id":"1327"}],
	///					"accept_ng":[],"decline_ok":[],"decline_ng":[]}
	public override bool Done( string res ){
		// Lets quoted numbers such as "510" in RESULT_DETAIL fill the int fields. The importer is
		// registered on LitJson's static JsonMapper, so it stays in effect for later parses as
		// well. A non-numeric string makes int.Parse throw.
		LitJson.JsonMapper.RegisterImporter<string, int>( s => int.Parse( s ) );
		Data = LitJson.JsonMapper.ToObject<FriendList>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);

		// True only for OK. The detail lists are parsed before this check, so accept_ng and
		// decline_ng are still in Data after a non-OK result.
		return (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK);
	}
}
