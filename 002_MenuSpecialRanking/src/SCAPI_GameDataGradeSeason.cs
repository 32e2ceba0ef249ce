/*
 * Downloads the grade season definitions into the static Data. Unlike the other master data
 * requests here, Done checks neither RESULT nor the connection state and always returns true, so a
 * failed reply still counts as done and Data.RESULT holds the server's code.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_GameDataGradeSeason : SCAPI_Base
{
	/// <summary>
	/// One season: its start and end times, reward group, enabled flag, the season used when
	/// crossing into the next, and the level at which each of ranks 1 to 7 begins.
	/// </summary>
	public class GameDataGradeSeason
	{
		public int season_id;						// シーズンID
		public string season_name;					// シーズン名
		public long season_start_at;				// シーズン開始
		public long season_end_at;					// シーズン終了
		public int grade_levelup_reward_group_id;	//	報酬
		public byte enable_flag;					// 有効フラグ
		public int change_base_season_id;			// シーズン跨ぎ時の変更後シーズンID
		public int grade_rank_1_start_level;		// ランク1開始レベル
		public int grade_rank_2_start_level;		// ランク2開始レベル
		public int grade_rank_3_start_level;		// ランク3開始レベル
		public int grade_rank_4_start_level;		// ランク4開始レベル
		public int grade_rank_5_start_level;		// ランク5開始レベル
		public int grade_rank_6_start_level;		// ランク6開始レベル
		public int grade_rank_7_start_level;		// ランク7開始レベル
	}
	
	public class _GAME_DATA
	{
		public int version;
		public bool updateLock;
		public List<GameDataGradeSeason> gameDataGradeSeason = new List<GameDataGradeSeason>();
	}

	public class Response
	{
		public int RESULT;
		public _GAME_DATA GAME_DATA;
		public long CURRENT_TIME;
	}

	static public Response Data;

	public override void Open()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/config/gamedata/grade_season", null );
	}

	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );
		return true;
	}
}
