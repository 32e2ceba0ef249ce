/*
 * Fetches stage data for the player's friends. Open issues a GET on the friend stage path with the
 * session ID and access token. Done parses the reply into the static Data, forwards time, token
 * and result code, and returns true only for OK. Nothing is copied into SaveData here, so the
 * FRIEND_STAGE_DATA list is reachable only through Data.
 */
using UnityEngine;
using System.Collections.Generic;


///----------------------------------------
/// フレンドのステージ情報取得
///----------------------------------------
public class SCAPI_StageInfoFriend : SCAPI_Base {
	public static StageInfoFriend Data = null;


	[System.Serializable]
	public class _FRIEND_STAGE_DATA{
		public int		user_rank = 0;
		public int		user_exp = 0;
		public int		user_stage_clear = 0;
		public long		last_login_at = 0;
		public long		last_play_at = 0;
		
		public int		diver_inventory_id  = 0;
		public int		diver_id = 0;
		public int		diver_attribution = 0;
		public int		diver_cost = 0;
		public int		diver_rarity = 0;
		
		public string	diver_name;
		public int		diver_level = 0;
		public int		diver_exp = 0;
		public int		diver_attack = 0;
		public int		diver_life = 0;
		public int		diver_heal = 0;
			
		public long		friend_list_created_at = 0;
		/// <summary>
		/// Fields the JSON omits keep these initial values: 2 for both IDs and empty strings for
		/// the Facebook ID and name.
		/// </summary>
		public int		friend_list_id = 2;
		public int		friend_user_id = 2;
		public string	friend_fb_id = string.Empty;
		public string	user_name = string.Empty;
	}
	
	///
	[System.Serializable]
	public class StageInfoFriend{
		public int RESULT;
		public List<SCAPI_StageInfoFriend._FRIEND_STAGE_DATA> FRIEND_STAGE_DATA
		= new List<SCAPI_StageInfoFriend._FRIEND_STAGE_DATA>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	///----------------------------------------
	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectGet_SID( "/game/stage/get/friend/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}
	
	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<StageInfoFriend>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		
		// Data has already been replaced before this check, so a non-OK reply still overwrites the
		// previous one.
		if (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK){
			return true;
		}
		return false;
	}
}
