/*
 * Sends a gallerex transfer request and, on success, switches the client to the session ID the
 * server returns. Open posts currentStringParam as encryptData. The path carries the session and
 * token, then device, language, market, device UUID and push registration IDs from the base class,
 * joined by '/'. Done reports time, token and result code before checking RESULT.
 */
using System.IO;
using System.Xml.Serialization;
using LitJson;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine;
using UniRx;

public class SCAPI_GallerexConnectTransfer : SCAPI_Base
{
    public class Response
    {
        public int RESULT;
        public string NEW_SESSION_ID;
        public int USER_ID;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    public static Response Data;

    public SCAPI_GallerexConnectTransfer()
    {
    }

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		string parameter_json = "{\"encryptData\":\"" + this.sc.currentStringParam + "\"}";
		string url = "/gallerex/connect/transfer/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + DeviceID() + "/"+ LanguageID() + "/"+ MarketID() + "/"+ DeviceUUID() + "/" + PushRegistrationID();
		this.sc.createConnectPost(url, null, parameter_json, null, null);
    }

    public override bool Done(string res)
    {
        SCAPI_GallerexConnectTransfer.Data = JsonMapper.ToObject<SCAPI_GallerexConnectTransfer.Response>(res);
        base.UpdateTime(SCAPI_GallerexConnectTransfer.Data.CURRENT_TIME);
        base.UpdateToken(SCAPI_GallerexConnectTransfer.Data.ACCESS_TOKEN_REGEN);
        base.ResultCode(SCAPI_GallerexConnectTransfer.Data.RESULT);
        // When RESULT is 1, the new session ID is written as a single line to SessionDataPath.
        // StreamWriter(string) creates or overwrites that file, so the stored session is replaced.
        if (SCAPI_GallerexConnectTransfer.Data.RESULT == 1)
        {
            this.sc.SESSION_ID = SCAPI_GallerexConnectTransfer.Data.NEW_SESSION_ID;
            StreamWriter streamWriter = new StreamWriter(this.sc.SessionDataPath);
            streamWriter.WriteLine(this.sc.SESSION_ID);
            streamWriter.Close();
            streamWriter.Dispose();
        }
        return true;
    }
}
