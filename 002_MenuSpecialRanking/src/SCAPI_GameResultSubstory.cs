/*
 * Sends a substory game result. Open sets the inherited specialStage flag, then posts to
 * session@token/currentStringParam. The reply is handled by the Done inherited from
 * SCAPI_GameResult.
 */
using System.Xml.Serialization;
using LitJson;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine;
using UniRx;

public class SCAPI_GameResultSubstory : SCAPI_GameResult
{
    public SCAPI_GameResultSubstory()
    {
    }

    public override void Open()
    {
        this.specialStage = true;
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectPost_SID("/game/substory/result/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
    }
}
