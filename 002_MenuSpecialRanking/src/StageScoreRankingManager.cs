using System.Collections.Generic;
using UnityEngine;

// Fetches the national score rankings for the quest map, which offers the ranking button on the
// stages that have one running. Busy until the list has arrived.
public class StageScoreRankingManager
{
	private Dictionary<int, GameObject> posList;
	private int seq;

	public StageScoreRankingManager(Dictionary<int, GameObject> posList)
	{
		this.posList = posList;
	}

	public void Update()
	{
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
		if (seq < 2 && !client.IsBusy()) {
			if (seq == 0) {
				client.Request(ServerClient.SEQ.RANKING_LIST);
			}
			seq++;
		}
	}

	public bool IsBusy()
	{
		return seq < 2;
	}

	// A stage of this map with a ranking whose entry period has not ended.
	public bool IsScoreRankingStage(int stageNo)
	{
		if (IsBusy() || !posList.ContainsKey(stageNo) || SCAPI_RankingList.Data == null || SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST == null) {
			return false;
		}
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;
		return SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST.Exists(r => r.stageId == stageNo && client.IsTimeOver(r.rankinStartAt) && !client.IsTimeOver(r.rankinEndAt));
	}
}
