/*
 * Fetches the player's friend lists and copies them into SaveData. Open issues a GET with the
 * session ID and access token. Done parses the reply into the static Data and forwards time, token
 * and result code. On OK while ServerClient reports ConnectActive, it rebuilds
 * SaveData.Data.friendList from the accepted friends and, through UpdateNoticeList,
 * SaveData.Data.noticeList from the received requests. _FRIEND_LIST is also the element type of
 * the friend lists in other replies.
 */
using UnityEngine;
using System.Collections.Generic;

///----------------------------------------
/// フレンド一覧取得
///----------------------------------------
public class SCAPI_FriendList : SCAPI_Base {
	public static FriendList Data = null;


	///------------------------------
	[System.Serializable]
	public class _master_title_count{
		public int Eighteen;
		public int AttributionRed;
		public int AttributionBlue;
		public int AttributionGreen;
		public int AttributionLight;
		public int AttributionPurple;
		public _master_title_count(){}
		public int getMaxCnt(){
			return	(Eighteen + AttributionRed + AttributionBlue + AttributionGreen + AttributionLight + AttributionPurple);
		}
	}



	[System.Serializable]
	public class _FRIEND_LIST{
		public int		user_rank			= 0;
		public int		user_exp			= 0;
		public int		user_stage_clear	= 0;
		public long		last_login_at		= 0;
		public long		last_play_at		= 0;
		public int		diver_inventory_id  = 0;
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

		public long		friend_list_created_at = 0;

		public int		total_stars = 0;

		public int		grade_level		 = 0;

	    public int      diver_skill_level = 0;

	    /// <summary>
	    /// Done and UpdateNoticeList both call getMaxCnt on this without a null check. An entry
	    /// whose JSON lacks it makes those loops throw.
	    /// </summary>
	    public SCAPI_FriendList._master_title_count	master_title_count;



		/// <summary>
		/// Whatever the JSON leaves out keeps these initial values, 2 for both IDs and empty
		/// strings for the Facebook ID and name.
		/// </summary>
		public int		friend_list_id = 2;
		public int		friend_user_id = 2;
		public string	friend_fb_id = string.Empty;
		public string	user_name = string.Empty;
	}



	///------------------------------
	[System.Serializable]
	public class FriendList{
		public int RESULT;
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
		sc.createConnectGet_SID( "/friend/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}



	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<FriendList>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);

		// SaveData lists change only on OK with ConnectActive set. On OK without it, Data is
		// updated but SaveData keeps its old friend and notice lists.
		if (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK)
		{
			//API送信の結果返ってきたもので再ログイン中なら
			//情報を更新する
			if (ServerClient.Instance.ConnectActive == true)
			{
				//フレンド情報を更新する
				SaveData.Data.friendList.Clear ();

				//フレンド情報の更新
				foreach (var f in Data.FRIEND_LIST_ACCEPTED)
				{
					// Each accepted friend becomes a FriendInfo of type "friend". The list was
					// cleared first, so it mirrors this reply alone, in server order.
					SaveData.FriendInfo t = new SaveData.FriendInfo ();
					t.Type = "friend";
					t.UserName = f.user_name;
					t.UserID = f.friend_user_id;
					t.FriendListID = f.friend_list_id;
					t.FaceBookListID = f.friend_fb_id;
					t.Rank = f.user_rank;
					t.DiverID = f.diver_id;
					t.Level = f.diver_level;
					t.Cost = f.diver_cost;
					t.ClearStageNo = f.user_stage_clear;
					t.PlayTime = f.last_play_at;
                    t.TotalStars = f.total_stars;
					t.LifePromote = f.diver_life_promote;
					t.AttackPromote = f.diver_attack_promote;
					t.HealPromote = f.diver_heal_promote;
					t.OverlapCount = f.diver_overlap_reinforce_count;

					t.GradeLevel = f.grade_level;

					t.SkillLevel = f.diver_skill_level;

					// MasterCnt holds the total over all six title categories, not any single one.
					t.MasterCnt = f.master_title_count.getMaxCnt();
					SaveData.Data.friendList.Add (t);
				}

				//ここでたまってるノチファイカウントを
				//さらにたす
				UpdateNoticeList(Data.FRIEND_LIST_RECEIVED);
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Replaces SaveData.Data.noticeList with one "guest" FriendInfo per entry of list. It reads
	/// nothing from Data, so any list of _FRIEND_LIST entries works. An empty list leaves the
	/// notice list empty.
	/// </summary>
	public static void UpdateNoticeList( List<SCAPI_FriendList._FRIEND_LIST> list )
	{
		// Clearing first means entries from earlier calls do not remain.
		SaveData.Data.noticeList.Clear ();
		foreach (var f in list)
		{
			SaveData.FriendInfo t = new SaveData.FriendInfo ();
			t.Type = "guest";
			t.UserName = f.user_name;
			t.UserID = f.friend_user_id;
			t.FriendListID = f.friend_list_id;
			t.FaceBookListID = f.friend_fb_id;
			t.Rank = f.user_rank;
			t.DiverID = f.diver_id;
			t.Level = f.diver_level;
			t.Cost = f.diver_cost;
			t.ClearStageNo = f.user_stage_clear;
			t.PlayTime = f.last_play_at;
            t.TotalStars = f.total_stars;
			t.LifePromote = f.diver_life_promote;
			t.AttackPromote = f.diver_attack_promote;
			t.HealPromote = f.diver_heal_promote;
			t.OverlapCount = f.diver_overlap_reinforce_count;

			t.GradeLevel = f.grade_level;
			t.SkillLevel = f.diver_skill_level;

			t.MasterCnt = f.master_title_count.getMaxCnt();
			SaveData.Data.noticeList.Add (t);
		}
	}
}
