/*
 * Posts a client score log and checks the reply. Unlike the other calls here, Open uses a fixed
 * path and passes sc.currentDictionaryParam to the post call. Done parses the reply, refreshes
 * time and token, hands the code to ResultCode and returns true only for RESULT 1, storing nothing
 * in SaveData.
 */
using UnityEngine;
using LitJson;

public class SCAPI_SpecialRankingScoreLog : SCAPI_Base
{
	static public SpecialRankingScoreLog	Data;
	
	//初期化
	public override void Open()
	{
		sc = ServerClient.Instance;

		sc.createConnectPost_SID("/log/client/score/", sc.currentDictionaryParam);
	}

	// Done
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SpecialRankingScoreLog>(res);
		
		//通信時間の更新
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
			}
			return true;
		}

		return false;
	}

	[System.Serializable]
	public class _SCORE_LOG_INFO 
	{
		public int			session_id;
		public int			stage_type;
		public int			start_log_id;
		public int			stage_score;
		public string		stage_score_history;
	}
	
	[System.Serializable]
	public class SpecialRankingScoreLog
	{
		public int						RESULT;
		public string					ACCESS_TOKEN_REGEN;
		public long						CURRENT_TIME;
	}
}
