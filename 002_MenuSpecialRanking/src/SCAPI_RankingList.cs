/*
 * Fetches the list of score ranking events into the static Data field. Each event has a stage, a
 * time window, a banner URL and two reward tables. The GET path carries only the session ID and
 * the access token, with no currentStringParam. Done registers the same int-to-long importer as
 * SCAPI_Ranking before deserializing, forwards time, token and result code to the base class, and
 * returns whether RESULT is 1.
 */
using System;
using System.Collections.Generic;
using LitJson;
public class SCAPI_RankingList : SCAPI_Base
{
	public static SCAPI_RankingList.RankingList Data;
	
	public SCAPI_RankingList()
	{
	}
	
	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectGet_SID("/game/ranking/list/get/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res)
	{
		// Needed for the long fields scoreRankingId, rankinStartAt, rankinEndAt and CURRENT_TIME
		// when their JSON values are read as int.
		JsonMapper.RegisterImporter<int, long>((int input) => {
			return Convert.ToInt64(input);
		});
		SCAPI_RankingList.Data = JsonMapper.ToObject<SCAPI_RankingList.RankingList>(res);
		base.UpdateTime(SCAPI_RankingList.Data.CURRENT_TIME);
		base.UpdateToken(SCAPI_RankingList.Data.ACCESS_TOKEN_REGEN);
		base.ResultCode(SCAPI_RankingList.Data.RESULT);
		if (SCAPI_RankingList.Data.RESULT == 1)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The same type serves both rewardList and entryRewardList, so the two tables share one JSON
	/// shape.
	/// </summary>
	[Serializable]
	public class _rewardList
	{
		public int rankingStart;
		
		public int rankingEnd;
		
		public int rewardCategory;
		
		public int rewardItemIcon;
		
		public int rewardItemId;
		
		public int rewardItemLevel;
		
		public int rewardItemAmount;
		
		public string subject;
		
		public _rewardList()
		{
		}
	}
	
	public class _SCORE_RANKING_MASTER_DATA_LIST
	{
		public long scoreRankingId;
		
		public int stageId;
		
		public long rankinStartAt;
		
		public long rankinEndAt;
		
		public string bannerUrl;
		
		/// <summary>
		/// Stays null if the reply omits the key, as does entryRewardList.
		/// </summary>
		public List<SCAPI_RankingList._rewardList> rewardList;

        public List<SCAPI_RankingList._rewardList> entryRewardList;
		
		public _SCORE_RANKING_MASTER_DATA_LIST()
		{
		}
	}
	
	public class RankingList
	{
		public int RESULT;
		
		public List<SCAPI_RankingList._SCORE_RANKING_MASTER_DATA_LIST> SCORE_RANKING_MASTER_DATA_LIST;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public RankingList()
		{
		}
	}
}
