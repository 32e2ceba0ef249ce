/*
 * Requests the gallerex mapping and transfer URLs with a post that has no body. Done always stores
 * the reply in Data and reports its time, token and result code first. Data therefore holds the
 * latest reply even when Done returns false, which it does for any RESULT other than 1.
 */
using System;
using System.Xml.Serialization;
using LitJson;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine;
using UniRx;

public class SCAPI_GallerexConnectUrl : SCAPI_Base
{
	
	[Serializable]
	public class _DATA
	{
		public string mappingURL;
		public string transferURL;
	}
	
	public class Response
	{
		public int RESULT;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
		public _DATA DATA;
	}
	
	public static Response Data;
	
    public SCAPI_GallerexConnectUrl()
    {
    }

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		this.sc.createConnectPost("/gallerex/connect/url/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN, null, null, null, null);
		
		
    }

    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<Response>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        if (Data.RESULT == 1)
        {
			return true;
        }
		return false;
    }
}
