/*
 * Loads the player's five parties with a GET. On RESULT 1 while ConnectActive, the first entry of
 * each of party0 to party4 goes into SaveData.Data.partySets slots 0 to 4, with inventory ids
 * mapped to list indexes. GlobalParamObject.divers is then rebuilt from party 0.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using LitJson;

public class SCAPI_PartyList : SCAPI_Base {
	[Serializable] public class _USER_PARTY {
		public int party_id;
		public int party_no;
		public string party_name;
		public int diver_inven_id_0;
		public int diver_inven_id_1;
		public int diver_inven_id_2;
		public int diver_inven_id_3;
		public int party_play_count;
		public long created_at;
	}
	[Serializable] public class _USER_PARTY_LIST {
		public List<_USER_PARTY> party0 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party1 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party2 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party3 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party4 = new List<_USER_PARTY>();
	}
	[Serializable] public class UserPartyList {
		public int RESULT;
		public _USER_PARTY_LIST USER_PARTY_LIST;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	static public UserPartyList Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/party/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	/// <summary>
	/// Appends new PartyInfo entries until index pid exists and fills a null slot, so a short or
	/// sparse list works. Example: with 2 sets and pid 4, three are added.
	/// </summary>
	void setInfo(int pid,_USER_PARTY up){
		SaveData.GameData dat = SaveData.Data;
		while(dat.partySets.Count<=pid){
			dat.partySets.Add(new SaveData.PartyInfo());
		}
		if(dat.partySets[pid]==null){
			dat.partySets[pid] = new SaveData.PartyInfo();
		}
		dat.partySets[pid].party_id = up.party_id;
		dat.partySets[pid].partys[0] = SaveData.DiverInventoryIDToIndex( up.diver_inven_id_0 );
		dat.partySets[pid].partys[1] = SaveData.DiverInventoryIDToIndex( up.diver_inven_id_1 );
		dat.partySets[pid].partys[2] = SaveData.DiverInventoryIDToIndex( up.diver_inven_id_2 );
		dat.partySets[pid].partys[3] = SaveData.DiverInventoryIDToIndex( up.diver_inven_id_3 );
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<UserPartyList>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			if( sc.ConnectActive ){
				// Each partyN list must hold at least one entry; an empty list makes the [0] index
				// throw ArgumentOutOfRangeException.
				setInfo(0,Data.USER_PARTY_LIST.party0[0]);
				setInfo(1,Data.USER_PARTY_LIST.party1[0]);
				setInfo(2,Data.USER_PARTY_LIST.party2[0]);
				setInfo(3,Data.USER_PARTY_LIST.party3[0]);
				setInfo(4,Data.USER_PARTY_LIST.party4[0]);
				SingletonMonoBehaviour<GlobalParamObject>.Instance.divers.Clear();
				// Only slots of party 0 whose index is above 0 are added, in slot order, so
				// indexes [3,0,7,0] give divers [3,7].
				for(int i=0;i<4;i++){
					if(SaveData.GetPartySetsIndex(0,i) > 0){
						SingletonMonoBehaviour<GlobalParamObject>.Instance.divers.Add(SaveData.GetPartySetsIndex(0,i));
					}
				}
			}
			return true;
		}
		return false;
	}
}
