/*
 * Fetches summary counts and the current special stage ids with a GET and keeps the parsed reply
 * in the static Data. The static members then answer from that stored reply. The reply has no
 * regenerated token, so only the time and RESULT are passed on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using LitJson;

public class SCAPI_SummaryInfomation : SCAPI_Base {
	[Serializable] public class SummaryInfomation {
		public int RESULT;
		public List<int> SPECIAL_STAGE_TERM = new List<int>();
		public List<int> SPECIAL_STAGE_WEEK = new List<int>();
		public long NOTICE_UPDATE_TIME;
		public int PRESENT_BOX_COUNT;
		public int FRIEND_REQUEST_COUNT;
		public int COMPLETED_NORMAL_MISSION_COUNT;
		public int COMPLETED_DAILY_MISSION_COUNT;
		public int COMPLETED_TERM_MISSION_COUNT;
		public long CURRENT_TIME;
	}
	static public SummaryInfomation Data;

	public override void Open(){
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/profile/summaryInfo/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	public override bool Done(string res){
		Data = JsonMapper.ToObject<SummaryInfomation>(res);
		UpdateTime( Data.CURRENT_TIME );
		ResultCode(Data.RESULT);
		if(Data.RESULT==1){
			return true;
		}
		return false;
	}


	/// <summary>
	/// Returns true as soon as any id in SPECIAL_STAGE_WEEK or SPECIAL_STAGE_TERM is missing from
	/// SaveData.Data.specialStageList. With week [3,5] and a saved list [3], id 5 makes it true. It
	/// returns false when not connected, before any reply, or after a RESULT other than 1.
	/// </summary>
	static public bool IsUpdateSpecialStage()
	{
		if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && ( Data != null && Data.RESULT == 1 ) )
		{
			foreach( int stage in Data.SPECIAL_STAGE_WEEK )
			{
				if( !SaveData.Data.specialStageList.Contains( stage ) )
				{
					return true;
				}
			}
			
			foreach( int stage in Data.SPECIAL_STAGE_TERM )
			{
				if( !SaveData.Data.specialStageList.Contains( stage ) )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// These getters read Data without a null check, so Done must have stored a reply first.
	/// </summary>
	static public bool hasUnrecievedReward_Normal
	{
		get
		{
			return 0 < Data.COMPLETED_NORMAL_MISSION_COUNT; 
		}
	}
	
	static public bool hasUnrecievedReward_Term
	{
		get
		{
			return 0 < Data.COMPLETED_DAILY_MISSION_COUNT || 0 < Data.COMPLETED_TERM_MISSION_COUNT; 
		}
	}
}
