/*
 * Finds a single user by invite code. Open URL-escapes ServerClient's current string parameter and
 * issues an encoded GET on the invite-code search path. Done parses the reply into the static Data
 * and forwards time, token and result code. On OK with ConnectActive set, it replaces
 * SaveData.friendSearchList with one "guest" entry built from SEARCH_USER_DATA. Three listed error
 * codes also return true but leave that list as it was.
 */
using UnityEngine;


///----------------------------------------
/// 招待コードからユーザーを検索
///----------------------------------------
public class SCAPI_InviteCodeSearch : SCAPI_Base {
    public static FriendSearch Data = null;


    /// <summary>
    /// Unlike the name search reply, this holds one user object rather than a list, and it has no
    /// Facebook ID field.
    /// </summary>
    [System.Serializable]
	public class _SEARCH_USER_DATA{
        ///----------------------------------------
        public int		user_id;
		public int		user_rank			= 0;
		public int		user_exp			= 0;
		public int		user_stage_clear	= 0;
		
		public long		last_login_at		= 0;
		public long		last_play_at		= 0;
		
		public int		diver_id			= 0;
		public int		diver_attribution	= 0;
		public int		diver_cost			= 0;
		public int		diver_rarity		= 0;
		
		public string	diver_name;
		public int		diver_level			= 0;
		public int		diver_exp			= 0;
		public int		diver_attack		= 0;
		public int		diver_life			= 0;
		public int		diver_heal			= 0;
		
		public int		diver_attack_promote = 0;
		public int		diver_life_promote   = 0;
		public int		diver_heal_promote	 = 0;
		public int		diver_overlap_reinforce_count = 0;

		public int		grade_level		 = 0;

		public string	user_name = string.Empty;
	}
	
	

	[System.Serializable]
	public class FriendSearch{
		/// RESULT  	API 終了時の結果
		/// SEARCH_COUNT    検索されたユーザ数
		/// SEARCH_USER_DATA 	検索されたユーザの情報
		/// ACCESS_TOKEN_REGEN  更新済みアクセストークン
		/// CURRENT_TIME    サーバの現在UNIX時間
		public int RESULT;
		///----------------------------------------
		public int SEARCH_COUNT = 0;
		/// <summary>
		/// A single object, not a list. Done dereferences it on OK with ConnectActive set, so that
		/// path needs it present in the JSON.
		/// </summary>
		public _SEARCH_USER_DATA SEARCH_USER_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}

    /// <summary>
    /// 招待コード入力
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;
        //送信データに日本語が入ってるのでURLエンコードする
        sc.createConnectGet_Enc_SID("/user/profile/search/inviteCode/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN
                                + "/" + UnityEngine.WWW.EscapeURL(sc.currentStringParam));
    }

	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<FriendSearch>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		
		switch (Data.RESULT){
		case (int)SCAPI_Base.RESULT_CODE.OK:
			//API送信の結果返ってきたもので再ログイン中なら
			//情報を更新する
			if (ServerClient.Instance.ConnectActive == true)
			{
				//フレンド情報を更新する
				SaveData.friendSearchList.Clear ();
				// The list is cleared and refilled with exactly one entry. FaceBookListID is null
				// here rather than an empty string, and FriendListID is 0.
				SaveData.FriendInfo t = new SaveData.FriendInfo ();
                t.Type = "guest";
                t.UserName = Data.SEARCH_USER_DATA.user_name;
                t.UserID = Data.SEARCH_USER_DATA.user_id;
                t.FriendListID = 0;
                t.FaceBookListID = null;
                t.Rank = Data.SEARCH_USER_DATA.user_rank;
                t.DiverID = Data.SEARCH_USER_DATA.diver_id;
                t.Level = Data.SEARCH_USER_DATA.diver_level;
                t.Cost = Data.SEARCH_USER_DATA.diver_cost;
                t.ClearStageNo = Data.SEARCH_USER_DATA.user_stage_clear;
                t.PlayTime = Data.SEARCH_USER_DATA.last_play_at;

                t.LifePromote = Data.SEARCH_USER_DATA.diver_life_promote;
                t.AttackPromote = Data.SEARCH_USER_DATA.diver_attack_promote;
                t.HealPromote = Data.SEARCH_USER_DATA.diver_heal_promote;
                t.OverlapCount = Data.SEARCH_USER_DATA.diver_overlap_reinforce_count;

                t.GradeLevel = Data.SEARCH_USER_DATA.grade_level;
				SaveData.friendSearchList.Add (t);

                //招待IDは保管しない
            }
			
			return true;
			
		// These three codes return true like OK but skip the SaveData update, so friendSearchList
		// keeps whatever an earlier search left.
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_PLAYER_DATA_LOGIN_OVERLAPTED:			//「エラー：対象ユーザが申請していない」
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_PLAYER_DATA_NOT_FOUND:			//「エラー：対象ユーザが存在していない」
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_OVER_MY_SEARCH_COUNT:			//「エラー：制限をオーバーしています」「24時間あたり招待コード５回」
            return true;
		// Any code not listed makes Done return false.
		default:
			return false;
			
		}
	}
}
