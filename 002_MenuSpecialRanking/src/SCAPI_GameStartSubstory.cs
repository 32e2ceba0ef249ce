/*
 * Starts a substory game. Open sets the inherited specialStage flag, then posts to
 * session@token/currentStringParam. The reply is handled by the Done inherited from
 * SCAPI_GameStart.
 */
using System.Xml.Serialization;
using LitJson;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine;
using UniRx;

public class SCAPI_GameStartSubstory : SCAPI_GameStart
{
    public SCAPI_GameStartSubstory()
    {
    }

    public override void Open()
    {
        this.specialStage = true;
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectPost_SID("/game/substory/start/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
    }
}
