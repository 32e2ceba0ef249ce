/*
 * Requests the cooperator list from the server and, when the result is 1, rebuilds
 * SaveData.Data.cooperatorList from it. Open builds a POST path from the ServerClient singleton's
 * session ID, access token and current string parameter. Done later receives the JSON reply and
 * deserializes it with LitJson into the static Data field. It then passes the server time, the
 * regenerated token and the result code to the base class before acting on the result. Friend and
 * guest entries are both turned into the same SaveData.FriendInfo shape, so consumers can tell
 * them apart only through the Type string.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_CooperatorList : SCAPI_Base
{
	/// <summary>
	/// Holds the last deserialized reply. Every Done call replaces it, and it stays null until the
	/// first one.
	/// </summary>
	public static SCAPI_CooperatorList.CooperatorList Data;
	
	public SCAPI_CooperatorList()
	{
	}
	
	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam is appended directly after the token with no "/" between them,
		// whereas the other request paths in this folder insert one.
		string p = string.Format("/game/coop/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + this.sc.currentStringParam, new object[0]);
		this.sc.createConnectPost_SID(p, null);
	}
	
	public override bool Done(string res)
	{
		// Deserialization runs before any result check, so Data is overwritten even when RESULT is
		// not 1.
		SCAPI_CooperatorList.Data = JsonMapper.ToObject<SCAPI_CooperatorList.CooperatorList>(res);
		// Time, token and result code are forwarded whatever the result value is, so a failed call
		// still passes the regenerated token to UpdateToken.
		base.UpdateTime(SCAPI_CooperatorList.Data.CURRENT_TIME);
		base.UpdateToken(SCAPI_CooperatorList.Data.ACCESS_TOKEN_REGEN);
		base.ResultCode(SCAPI_CooperatorList.Data.RESULT);
		if (SCAPI_CooperatorList.Data.RESULT == 1)
		{
			// The saved list is rebuilt only while ServerClient reports ConnectActive. Otherwise
			// Done still returns true for a RESULT of 1 but leaves the previous cooperatorList as
			// it was.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				// Clearing first makes the list reflect only this reply; empty friend and guest
				// arrays leave it empty.
				SaveData.Data.cooperatorList.Clear();
				// Each friend entry becomes one FriendInfo, added in the order the reply lists
				// them.
				using (List<SCAPI_CooperatorList._COOPERATOR_LIST_FRIEND>.Enumerator enumerator = SCAPI_CooperatorList.Data.COOPERATOR_LIST_FRIEND.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
                        _COOPERATOR_LIST_FRIEND current = enumerator.Current;
						SaveData.FriendInfo friendInfo = new SaveData.FriendInfo();
						friendInfo.Type = "friend";
						friendInfo.FriendListID = current.friend_list_id;
						friendInfo.UserID = current.friend_user_id;
						friendInfo.FaceBookListID = current.friend_fb_id;
						friendInfo.UserName = current.user_name;
						friendInfo.Rank = current.user_rank;
						friendInfo.PlayTime = current.last_play_at;
						friendInfo.InventoryDID = current.diver_inventory_id;
						friendInfo.DiverID = current.diver_id;
						friendInfo.Cost = current.diver_cost;
						friendInfo.Level = current.diver_level;
						friendInfo.LifePromote = current.diver_life_promote;
						friendInfo.AttackPromote = current.diver_attack_promote;
						friendInfo.HealPromote = current.diver_heal_promote;
						friendInfo.OverlapCount = current.diver_overlap_reinforce_count;
						friendInfo.SkillLevel = current.diver_skill_level;
						friendInfo.GradeLevel = current.grade_level;
						// MasterCnt is the total of the six title counters from getMaxCnt; for
						// example, counts 1, 2, 0, 0, 3 and 0 give 6. This line needs
						// master_title_count to be present in every friend entry.
						friendInfo.MasterCnt = current.master_title_count.getMaxCnt();
						friendInfo.GachaPoint = current.cooperate_reward_point_owner;
						// A friend whose user ID is also a Facebook friend is retagged "fbfriend",
						// and its GachaPoint is replaced with the fixed 40. This discards the
						// cooperate_reward_point_owner value copied above.
						if (SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsFacebookFriendUserID(friendInfo.UserID))
						{
							friendInfo.Type = "fbfriend";
							friendInfo.GachaPoint = 40;
						}
						SaveData.Data.cooperatorList.Add(friendInfo);
					}
				}
				// Guests are appended only after every friend, so in cooperatorList all friends
				// come before all guests.
				using (List<SCAPI_CooperatorList._COOPERATOR_LIST_GUEST>.Enumerator guestEnumerator = SCAPI_CooperatorList.Data.COOPERATOR_LIST_GUEST.GetEnumerator())
				{
					while (guestEnumerator.MoveNext())
					{
                        _COOPERATOR_LIST_GUEST guest = guestEnumerator.Current;
						SaveData.FriendInfo guestInfo = new SaveData.FriendInfo();
						guestInfo.Type = "guest";
						// A guest has no friend-list entry, so FriendListID is set to 0 and
						// FaceBookListID to null. The reply's fb_id is not copied.
						guestInfo.FriendListID = 0;
						guestInfo.UserID = guest.user_id;
						guestInfo.FaceBookListID = null;
						guestInfo.UserName = guest.user_name;
						guestInfo.Rank = guest.user_rank;
						guestInfo.PlayTime = guest.last_play_at;
						guestInfo.InventoryDID = guest.diver_inventory_id;
						guestInfo.DiverID = guest.diver_id;
						guestInfo.Cost = guest.diver_cost;
						guestInfo.Level = guest.diver_level;
						guestInfo.LifePromote = guest.diver_life_promote;
						guestInfo.AttackPromote = guest.diver_attack_promote;
						guestInfo.HealPromote = guest.diver_heal_promote;
						guestInfo.OverlapCount = guest.diver_overlap_reinforce_count;
						guestInfo.SkillLevel = guest.diver_skill_level;
						guestInfo.GradeLevel = guest.grade_level;
						// As with friends, every guest entry must carry master_title_count for
						// this sum to be taken.
						guestInfo.MasterCnt = guest.master_title_count.getMaxCnt();
						guestInfo.GachaPoint = guest.cooperate_reward_point_owner;
						SaveData.Data.cooperatorList.Add(guestInfo);
					}
				}
			}
			// True means only that the server returned RESULT 1, not that cooperatorList was
			// rebuilt.
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Per-category title counts from the reply; Done reads only their total, through getMaxCnt.
	/// </summary>
	[Serializable]
	public class _master_title_count
	{
		public int Eighteen;
		
		public int AttributionRed;
		
		public int AttributionBlue;
		
		public int AttributionGreen;
		
		public int AttributionLight;
		
		public int AttributionPurple;
		
		public _master_title_count()
		{
		}
		
		public int getMaxCnt()
		{
			return this.Eighteen + this.AttributionRed + this.AttributionBlue + this.AttributionGreen + this.AttributionLight + this.AttributionPurple;
		}
	}
	
	/// <summary>
	/// One friend entry as the server sends it. LitJson fills fields by matching JSON keys to field
	/// names, so renaming a field breaks the mapping.
	/// </summary>
	[Serializable]
	public class _COOPERATOR_LIST_FRIEND
	{
		public string friend_fb_id;
		
		public int friend_list_id = 2;
		
		public int friend_user_id = 2;
		
		public string user_name;
		
		public int user_rank;
		
		public int user_exp;
		
		public int user_stage_clear;
		
		public long last_login_at;
		
		public long last_play_at;
		
		public int diver_inventory_id;
		
		public int diver_id;
		
		public int diver_attribution;
		
		public int diver_cost;
		
		public int diver_rarity;
		
		public string diver_name;
		
		public int diver_level;
		
		public int diver_exp;
		
		public int diver_attack;
		
		public int diver_life;
		
		public int diver_heal;
		
		public int diver_skill_level;
		
		public int cooperate_reward_point_owner;
		
		public int cooperate_reward_point;
		
		public int diver_life_promote;
		
		public int diver_attack_promote;
		
		public int diver_heal_promote;
		
		public int diver_overlap_reinforce_count;
		
		public int diver_param_promote_count;
		
		public int diver_param_promote_reset_count;
		
		public int grade_level;
		
		public SCAPI_CooperatorList._master_title_count master_title_count;
		
		public _COOPERATOR_LIST_FRIEND()
		{
		}
	}
	
	/// <summary>
	/// A guest entry has the same shape as a friend entry, but it is keyed by user_id and fb_id and
	/// uses stage_clear in place of user_stage_clear.
	/// </summary>
	[Serializable]
	public class _COOPERATOR_LIST_GUEST
	{
		public int user_id;
		
		public string fb_id;
		
		public string user_name;
		
		public int user_rank;
		
		public int user_exp;
		
		public int stage_clear;
		
		public long last_login_at;
		
		public long last_play_at;
		
		public int diver_inventory_id;
		
		public int diver_id;
		
		public int diver_attribution;
		
		public int diver_cost;
		
		public int diver_rarity;
		
		public string diver_name;
		
		public int diver_level;
		
		public int diver_exp;
		
		public int diver_attack;
		
		public int diver_life;
		
		public int diver_heal;
		
		public int diver_skill_level;
		
		public int cooperate_reward_point_owner;
		
		public int cooperate_reward_point;
		
		public int diver_life_promote;
		
		public int diver_attack_promote;
		
		public int diver_heal_promote;
		
		public int diver_overlap_reinforce_count;
		
		public int diver_param_promote_count;
		
		public int diver_param_promote_reset_count;
		
		public int grade_level;
		
		public SCAPI_CooperatorList._master_title_count master_title_count;
		
		public _COOPERATOR_LIST_GUEST()
		{
		}
	}
	
	/// <summary>
	/// Both lists start empty. If the reply omits either key, the matching loop in Done adds
	/// nothing for it.
	/// </summary>
	[Serializable]
	public class CooperatorList
	{
		public int RESULT;
		
		public List<SCAPI_CooperatorList._COOPERATOR_LIST_FRIEND> COOPERATOR_LIST_FRIEND = new List<SCAPI_CooperatorList._COOPERATOR_LIST_FRIEND>();
		
		public List<SCAPI_CooperatorList._COOPERATOR_LIST_GUEST> COOPERATOR_LIST_GUEST = new List<SCAPI_CooperatorList._COOPERATOR_LIST_GUEST>();
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public CooperatorList()
		{
		}
	}
}
