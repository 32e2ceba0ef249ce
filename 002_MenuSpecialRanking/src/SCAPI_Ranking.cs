/*
 * Fetches one score ranking from the server and keeps the parsed reply in the static Data field.
 * Open issues a GET built from the session ID, the access token and currentStringParam. Done
 * registers a LitJson int-to-long importer and deserializes into Data. It forwards time, token and
 * result code to the base class and returns whether RESULT is 1. The reply holds a top list plus
 * one more entry of the same shape.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_Ranking : SCAPI_Base
{
	public static SCAPI_Ranking.Ranking Data;
	
	public SCAPI_Ranking()
	{
	}
	
	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectGet_SID("/ranking/get/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam);
	}
	
	public override bool Done(string res)
	{
		// The importer lets JSON integers that are read as int be assigned to long fields such as
		// SCORE_RANKING_ID, date and CURRENT_TIME. JsonMapper is static, so the registration also
		// applies to every later parse in the program.
		JsonMapper.RegisterImporter<int, long>((int input) => {
			return Convert.ToInt64(input);
		});
		SCAPI_Ranking.Data = JsonMapper.ToObject<SCAPI_Ranking.Ranking>(res);
		base.UpdateTime(SCAPI_Ranking.Data.CURRENT_TIME);
		base.UpdateToken(SCAPI_Ranking.Data.ACCESS_TOKEN_REGEN);
		base.ResultCode(SCAPI_Ranking.Data.RESULT);
		if (SCAPI_Ranking.Data.RESULT == 1)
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
	/// Five diver slots, one per field; a slot missing from the JSON stays null.
	/// </summary>
	public class _partyInfo
	{
		public SCAPI_Ranking._diver_info diver1;
		
		public SCAPI_Ranking._diver_info diver2;
		
		public SCAPI_Ranking._diver_info diver3;
		
		public SCAPI_Ranking._diver_info diver4;
		
		public SCAPI_Ranking._diver_info diver5;
		
		public _partyInfo()
		{
		}
	}
	
	public class _TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST
	{
		public int ranking;
		
		public int userId;
		
		public string userName;
		
		public int score;
		
		public int rank;
		
		public SCAPI_Ranking._partyInfo partyInfo;
		
		public long date;
		
		public _TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST()
		{
		}
	}
	
	public class Ranking
	{
		public int RESULT;
		
		public long SCORE_RANKING_ID;
		
		public int SCORE_RANKING_STATUS;
		
		public int TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST_COUNT;
		
		/// <summary>
		/// Entries keep the order they have in the JSON array; no sorting is done here.
		/// </summary>
		public List<SCAPI_Ranking._TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST> TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST;
		
		public SCAPI_Ranking._TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST GLOBAL_STAGE_SCORE_USER_RANKING;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public Ranking()
		{
		}
	}
}
