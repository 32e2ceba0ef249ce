/*
 * Downloads stage configuration with a GET whose path carries no session. On RESULT 1, Done hands
 * the whole raw response to mapData.LoadStageInfoJson. When ConnectActive is false, loading is
 * skipped but Done still returns true.
 */
using System;
using UnityEngine;
using LitJson;
using ICSharpCode.SharpZipLib.Zip;

public class SCAPI_GameDataStage : SCAPI_Base
{
	[Serializable]
	public class Response
	{
		public int RESULT;
	}
	public static Response Data;
	public SCAPI_GameDataStage ()
	{
	}
	
	public override bool Done (string res)
	{
		Data = LitJson.JsonMapper.ToObject<Response> (res);
		if (Data.RESULT == 1) {
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadStageInfoJson (res);
			}
			return true;
		}
		
		return false;
	}
	
			
	public override void Open ()
	{
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet ("/config/gamedata/stage", null);
	}
	
}
