/*
 * Runs a user profile search using ServerClient's current string parameter. Open issues a GET on
 * the search path. Done parses the reply into the static Data and forwards time, token and result
 * code. On OK with ConnectActive set, it rebuilds SaveData.friendSearchList as "guest" FriendInfo
 * entries. A not-found result also counts as success but leaves that list untouched.
 */
using UnityEngine;
using System.Collections.Generic;


///----------------------------------------
/// フレンドからユーザーを名前から検索
///----------------------------------------
public class SCAPI_FriendSearch : SCAPI_Base {
	public static FriendSearch Data = null;


	/// <summary>
	/// Holds the same six title counts as SCAPI_FriendList's version, but reads them by index
	/// instead of summing them.
	/// </summary>
	[System.Serializable]
	public class _master_title_count{
		public int Eighteen;
		public int AttributionRed;
		public int AttributionBlue;
		public int AttributionGreen;
		public int AttributionLight;
		public int AttributionPurple;
		public _master_title_count(){}


		/// <summary>
		/// Maps 0 to 5 to the six counts in declaration order; for example, 2 returns
		/// AttributionBlue. Any other index, including a negative one, returns 0.
		/// </summary>
		public int getValueFromIndex( int idx ){
			switch( idx){
			case 0: return Eighteen;
			case 1: return AttributionRed;
			case 2: return AttributionBlue;
			case 3: return AttributionGreen;
			case 4: return AttributionLight;
			case 5: return AttributionPurple;
			default:
				return 0;
			}
		}
	}

	/// <summary>
	/// One season's grade record in a searched user's gradePointList. Done does not copy these into
	/// SaveData.
	/// </summary>
	[System.Serializable]
	public class _gradePointList{
		public int	season_id;
		public int	grade_point;
		public int	grade_level;
		public int	grade_rank;
		public string	season_name;

	}

	[System.Serializable]
	public class _SEARCH_USER_LIST{
		///----------------------------------------
		public int		user_rank			= 0;
		public int		user_exp			= 0;
		public int		user_stage_clear	= 0;
		
		public long		last_login_at		= 0;
		public long		last_play_at		= 0;
		
		public int		diver_inventory_id	= 0;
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
		
		///フレンドのイベント情報でもいいんじゃね～とはおもったけど適当に混ぜます。
		public int		goddess_id			= 0;
		
		public int		total_stars = 0;

		public int		grade_level		 = 0;
		public List<SCAPI_FriendSearch._gradePointList>	gradePointList
												= new List<SCAPI_FriendSearch._gradePointList>();
		public SCAPI_FriendSearch._master_title_count	master_title_count;
		

		public int		user_id = 2;
		public string	fb_id = string.Empty;
		public string	user_name = string.Empty;
	}
	
	

	[System.Serializable]
	public class FriendSearch{
		/// RESULT  	API 終了時の結果
		/// SEARCH_COUNT    検索されたユーザ数
		/// SEARCH_USER_LIST[] 	検索されたユーザの情報
		/// ACCESS_TOKEN_REGEN  更新済みアクセストークン
		/// CURRENT_TIME    サーバの現在UNIX時間
		public int RESULT;
		///----------------------------------------
		public int SEARCH_COUNT = 0;
		/// <summary>
		/// Done iterates this list and does not read SEARCH_COUNT, so the list's own length decides
		/// how many entries are added.
		/// </summary>
		public List<SCAPI_FriendSearch._SEARCH_USER_LIST> SEARCH_USER_LIST
												= new List<SCAPI_FriendSearch._SEARCH_USER_LIST>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectGet_SID( "/user/profile/search/"+ sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
		                        + "/" + sc.currentStringParam );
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
				// friendSearchList was just cleared, so after this loop it holds only this reply's
				// users. FriendListID is set to 0 for every hit.
				foreach (var f in Data.SEARCH_USER_LIST)
				{
					SaveData.FriendInfo t = new SaveData.FriendInfo ();
					t.Type = "guest";
					t.UserName = f.user_name;
					t.UserID = f.user_id;
					t.FriendListID = 0;
					t.FaceBookListID = f.fb_id;
					t.Rank = f.user_rank;
					t.DiverID = f.diver_id;
					t.Level = f.diver_level;
					t.Cost = f.diver_cost;
					t.ClearStageNo = f.user_stage_clear;
					t.PlayTime = f.last_play_at;

					t.LifePromote = f.diver_life_promote;
					t.AttackPromote = f.diver_attack_promote;
					t.HealPromote = f.diver_heal_promote;
					t.OverlapCount = f.diver_overlap_reinforce_count;

					t.GradeLevel = f.grade_level;
					SaveData.friendSearchList.Add (t);
				}
			}
			return true;

		// Returns true without clearing friendSearchList, so results from an earlier search stay
		// in place.
		case (int)SCAPI_Base.RESULT_CODE.API_ERROR_PLAYER_DATA_NOT_FOUND:			/// 該当ユーザがいない
			return true;

		// Every other code returns false.
		default:
			return false;

		}
	}
}
