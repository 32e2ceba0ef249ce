/*
 * Fetches the friend score ranking for one stage, with currentStringParam appended to the GET
 * path, and keeps the parsed reply in Data. Done deserializes the reply, forwards time, token and
 * result code to the base class, and returns whether RESULT is 1. It does not register the
 * int-to-long importer itself. The registration made by SCAPI_Ranking or SCAPI_RankingList is
 * global to JsonMapper and stays in place once either has run.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_StageInfoRanking : SCAPI_Base
{
	public static SCAPI_StageInfoRanking.StageInfoRanking Data;
	
	public SCAPI_StageInfoRanking()
	{
	}
	
	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectGet_SID("/game/stage/get/ranking/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam);
	}
	
	public override bool Done(string res)
	{
		SCAPI_StageInfoRanking.Data = JsonMapper.ToObject<SCAPI_StageInfoRanking.StageInfoRanking>(res);
		base.UpdateTime(SCAPI_StageInfoRanking.Data.CURRENT_TIME);
		base.UpdateToken(SCAPI_StageInfoRanking.Data.ACCESS_TOKEN_REGEN);
		base.ResultCode(SCAPI_StageInfoRanking.Data.RESULT);
		if (SCAPI_StageInfoRanking.Data.RESULT == 1)
		{
			return true;
		}
		return false;
	}
	
	[Serializable]
	public class _diver_info
	{
		public int diverId;
		
		public int diverLevel;
		
		public int diverSkillLevel;
		
		public _diver_info()
		{
		}
	}
	
	/// <summary>
	/// Five diver slots with the same shape as the party in SCAPI_Ranking, but a separate type, so
	/// objects from the two replies are not interchangeable.
	/// </summary>
	public class _party_info
	{
		public SCAPI_StageInfoRanking._diver_info diver1;
		
		public SCAPI_StageInfoRanking._diver_info diver2;
		
		public SCAPI_StageInfoRanking._diver_info diver3;
		
		public SCAPI_StageInfoRanking._diver_info diver4;
		
		public SCAPI_StageInfoRanking._diver_info diver5;
		
		public _party_info()
		{
		}
	}
	
	/// <summary>
	/// One user's record for the stage: high_score is a long, while the play counts and turn counts
	/// are int.
	/// </summary>
	public class _ranking
	{
		public int user_id;
		
		public int stage_id;
		
		public int play_count;
		
		public int no_continue_clear_count;
		
		public int continue_clear_count;
		
		public long high_score;
		
		public int min_clear_turn;
		
		public int total_clear_turn;
		
		public int stars;
		
		public SCAPI_StageInfoRanking._party_info party_info;
		
		public _ranking()
		{
		}
	}
	
	/// <summary>
	/// ranking holds one record per user in JSON order, and LitJson leaves it null if the key is
	/// absent.
	/// </summary>
	public class _FRIEND_SCORE_RANKING_LIST
	{
		public int stage_id;
		
		public List<SCAPI_StageInfoRanking._ranking> ranking;
		
		public _FRIEND_SCORE_RANKING_LIST()
		{
		}
	}
	
	public class StageInfoRanking
	{
		public int RESULT;
		
		public SCAPI_StageInfoRanking._FRIEND_SCORE_RANKING_LIST FRIEND_SCORE_RANKING_LIST;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public StageInfoRanking()
		{
		}
	}
}
