/*
 * Downloads stage reward configuration. On RESULT 1 while ConnectActive, Done passes the raw
 * response to mapData.LoadStageRewardJson, then runs mapData.LoadArea and then
 * GlobalParamObject.SetupStageInfo. SCAPI_GameDataStage loads stage info but calls neither of
 * these.
 */
using System;
using UnityEngine;
using LitJson;
using ICSharpCode.SharpZipLib.Zip;

public class SCAPI_GameDataStageReward : SCAPI_Base
{
	[Serializable]
	public class Response
	{
		public int RESULT;		
	}
	public static Response Data;
	public SCAPI_GameDataStageReward ()
	{
	}
	
	public override bool Done (string res)
	{
		Data = LitJson.JsonMapper.ToObject<Response> (res);
		if (Data.RESULT == 1) {
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadStageRewardJson (res);
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadArea ();

				SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();
			}
			return true;
		}
		return false;
	}
	
	
	public override void Open ()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet ("/config/gamedata/stage_reward", null);
	}
	
}
