/*
 * Fetches the player's divers with a GET and, on RESULT 1 while ConnectActive, rebuilds the
 * SaveData diver list from the reply. Lock and new flags exist only on the client, so they are
 * read from the old list first and put back on the matching new entries. Done relies on sc, which
 * Open sets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_DiverList : SCAPI_Base {
	/// <summary>
	/// LitJson maps these fields by name from each entry of USER_DIVER_LIST; only some of them are
	/// copied into SaveData.
	/// </summary>
	[Serializable] public class _USER_DIVER {
		public int id;
		public int user_id;
		public int diver_id;
		public int diver_level;
		public int diver_exp;
		public int diver_life;
		public int diver_attack;
		public int diver_heal;
		public int diver_skill_auto;
		public int diver_skill_auto_level;
		public int diver_skill;
		public int diver_skill_level;
		public long created_at;
		public long update_at;
		public string name;
		public int category_id;
		public int rarity;
		public int cost;
		public int attribution;
		public int skill_id;
		public int skill_id_auto;
		public int evolve;
		public int diver_max_level;
		public int diver_max_level_over;
		public int diver_max_level_over_limit;
		public bool diver_overlap_reinforce_enable_flag;
		public bool diver_overlap_reinforce_rate_up_flag;
		public int diver_overlap_reinforce_count;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public int param_promote_limit_count;
		public int param_promote_reset_cost;
	}
	[Serializable] public class UserDiverList {
		public int RESULT;
		public List<_USER_DIVER> USER_DIVER_LIST = new List<_USER_DIVER>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	static public UserDiverList Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/diver/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<UserDiverList>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
				// isLock is keyed by inventory id and isNew by diver id, so a new flag carries
				// over to every owned copy of that diver kind, while a lock stays with one
				// inventory entry.
				Dictionary<int,bool> isLock = new Dictionary<int, bool>();
				Dictionary<int,bool> isNew = new Dictionary<int, bool>();
				int count=0;
				foreach(SaveData.DiverInfo di in SaveData.Data.diverList){
					// Entries without a positive inventory id keep no lock state; Dictionary.Add
					// throws if two old entries share an inventory id.
					if(di.InventoryDID>0 ){
						isLock.Add(di.InventoryDID,di.bLock);
						count++;
					}
					if(di.bNew && !isNew.ContainsKey(di.DiverID)){
						isNew.Add(di.DiverID,di.bNew);
					}
				}
				// The flags are gathered before InitDiverList is called, so they can be reapplied
				// to the entries rebuilt from the server list below.
				SaveData.InitDiverList();
				foreach( _USER_DIVER ud in Data.USER_DIVER_LIST ){
					SaveData.DiverInfo info = new SaveData.DiverInfo();
					info.DiverID = ud.diver_id;
					info.Level = ud.diver_level;
					info.Exp = ud.diver_exp;
					info.SkillLevel = ud.diver_skill_level;
					info.Flag = 0;
					info.InventoryDID=ud.id;
					info.hp = ud.diver_life;
					info.atk = ud.diver_attack;
					info.heal = ud.diver_heal;
					info.CreatedAt = ud.created_at;
					info.bNew = isNew.ContainsKey(info.DiverID);
					// Example: if an old entry with inventory id 57 was locked and the reply again
					// holds id 57, the new entry stays locked; an inventory id not seen before
					// starts unlocked.
					info.bLock = isLock.ContainsKey(info.InventoryDID) ? isLock[info.InventoryDID] : false;
					info.overlap_count = ud.diver_overlap_reinforce_count;
					info.diver_life_promote = ud.diver_life_promote;
					info.diver_attack_promote = ud.diver_attack_promote;
					info.diver_heal_promote = ud.diver_heal_promote;
					info.diver_param_promote_count = ud.diver_param_promote_count;
					info.diver_param_promote_reset_count = ud.diver_param_promote_reset_count;
					info.param_promote_limit_count = ud.param_promote_limit_count;
					info.diver_param_promote_reset_count = ud.param_promote_reset_cost;
					info.diver_max_level = ud.diver_max_level;
					info.diver_max_level_over = ud.diver_max_level_over;
					info.diver_max_level_over_limit = ud.diver_max_level_over_limit;
					SaveData.AddDiver(info);
				}
				isLock.Clear();
			}
			return true;
		}
		return false;
	}
}
