/*
 * Sends a register request to the gallerex connect endpoint and keeps the parsed reply in the
 * static Data field. Open posts currentStringParam as encryptData to a path ending in
 * SESSION_ID@ACCESS_TOKEN. Done parses the reply, passes its time, regenerated token and result
 * code to the base class, and returns true whatever RESULT holds.
 */
using System;
using System.Xml.Serialization;
using LitJson;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine;
using UniRx;

public class SCAPI_GallerexConnectRegister : SCAPI_Base
{
	[Serializable]
	public class _data
	{
		public string message;
	}
	[Serializable]
	public class _DATA
	{
		public _data data;
	}

	public class Response
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public _DATA DATA;
	}
	
	public static Response Data;
	
    public SCAPI_GallerexConnectRegister()
    {
    }

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
       
	   	string parameter_json = "{\"encryptData\":\"" + this.sc.currentStringParam + "\"}";
        this.sc.createConnectPost("/gallerex/connect/register/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN, null, parameter_json, null, null);

    }

    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<Response>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        return true;
    }
}
