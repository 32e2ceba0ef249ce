/*
 * Fetches another user's party, chosen by sc.currentStringParam, with a GET. On RESULT 1 while
 * ConnectActive, it fills SaveData.friendPartySets with one DiverInfo per member, diver0 to diver3
 * in order. Open empties that list before sending, so the list stays empty if the request or
 * result fails.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;
using LitJson;

public class SCAPI_PartyListSearch : SCAPI_Base {
	/// <summary>
	/// Holds one member's JSON object. setInfo skips rarity, cost, base stats, attribution and grow
	/// type, so those stay only in Data.
	/// </summary>
	[Serializable] public class diver_info {
		public int diver_id;
		public int diver_rarity;
		public int diver_cost;
		public int diver_base_life;
		public int diver_base_attack;
		public int diver_base_heal;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_attack;
		public int diver_heal;
		public int diver_skill_auto_level;
		public int diver_skill_level;
		public int diver_attribution;
		public int diver_grow_type;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_overlap_reinforce_count;
	}
	[Serializable] public class _SEARCH_USER_PARTY_DATA {
		public diver_info diver0;
		public diver_info diver1;
		public diver_info diver2;
		public diver_info diver3;
		/// <summary>
		/// Maps 0 to 3 onto diver0 to diver3 and returns null for any other index.
		/// </summary>
		public diver_info getDiverInfoFromIndex(int idx){
			switch(idx){
			case 0: return diver0;
			case 1: return diver1;
			case 2: return diver2;
			case 3: return diver3;
			}
			return null;
		}
	}
	[Serializable] public class PartyListSearch {
		public int RESULT;
		public _SEARCH_USER_PARTY_DATA SEARCH_USER_PARTY_DATA;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public PartyListSearch Data;
	
	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SaveData.friendPartySets.Clear();
		sc.createConnectGet_SID("/user/party/list/search/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+"/"+sc.currentStringParam);
	}
	/// <summary>
	/// Fills an existing DiverInfo rather than creating one, so the caller keeps the reference it
	/// has already put in the list.
	/// </summary>
	void setInfo(SaveData.DiverInfo info, diver_info di){
		info.DiverID = di.diver_id;
		info.Level = di.diver_level;
		info.Exp = di.diver_exp;
		info.SkillLevel = di.diver_skill_level;
		info.hp = di.diver_life;
		info.atk = di.diver_attack;
		info.heal = di.diver_heal;
		info.diver_attack_promote = di.diver_attack_promote;
		info.diver_heal_promote = di.diver_heal_promote;
		info.diver_life_promote = di.diver_life_promote;
		info.overlap_count = di.diver_overlap_reinforce_count;
		info.diver_max_level = di.diver_max_level;
		info.diver_max_level_over = di.diver_max_level_over;
		info.diver_max_level_over_limit = di.diver_max_level_over_limit;
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<PartyListSearch>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
				SaveData.DiverInfo info;
				// Each DiverInfo is added to the list before it is filled; this works because the
				// list holds the same object that setInfo then changes.
				SaveData.friendPartySets.Add( info = new SaveData.DiverInfo());
				setInfo(info,Data.SEARCH_USER_PARTY_DATA.diver0);
				SaveData.friendPartySets.Add( info = new SaveData.DiverInfo());
				setInfo(info,Data.SEARCH_USER_PARTY_DATA.diver1);
				SaveData.friendPartySets.Add( info = new SaveData.DiverInfo());
				setInfo(info,Data.SEARCH_USER_PARTY_DATA.diver2);
				SaveData.friendPartySets.Add( info = new SaveData.DiverInfo());
				setInfo(info,Data.SEARCH_USER_PARTY_DATA.diver3);
			}
			return true;
		}
		return true;
	}
}
