/*
 * Sends start and result requests for weekly and term event stages. Each class sets specialStage
 * and posts only the session path to its own endpoint, with no body. Response handling is
 * inherited, so the result classes use SCAPI_GameResult.Done with the item_* reward mapping.
 */
using UnityEngine;

public class SCAPI_GameStartWeek : SCAPI_GameStart
{
	public override void Open ()
	{
		specialStage = true;
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/eventstage/start/week/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}
}

public class SCAPI_GameResultWeek : SCAPI_GameResult
{
	public override void Open ()
	{
		specialStage = true;
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Unlike the base Open, no score, hash or EBP body is built or sent here.
		sc.createConnectPost_SID("/game/eventstage/result/week/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}
}

public class SCAPI_GameStartTerm : SCAPI_GameStart
{
	public override void Open ()
	{
		specialStage = true;
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/eventstage/start/term/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}
}

public class SCAPI_GameResultTerm : SCAPI_GameResult
{
	public override void Open ()
	{
		specialStage = true;
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/eventstage/result/term/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}
}
