/*
 * Registers a serial code for an event. Open posts the session ID, access token and
 * sc.currentStringParam in the request path. Done parses the reply into the static Data and passes
 * its time, regenerated token and result code to the base helpers. It returns true for success and
 * for four listed error codes, and false otherwise.
 */
using UnityEngine;
using System;

using MiniJSON;
using LitJson;

public class SCAPI_EventRegist : SCAPI_Base
{
    [Serializable]
    public class EventRegist
    {
        public int RESULT = (int)GlobalDefine.ResultCode.SUCCESS;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    //結果格納
    public static EventRegist Data;

    //create API and Connect
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_Enc_SID( "/event/serialcode/regist/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam );
    }

    //接続後処理
    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<EventRegist>(res);
        //戻り値処理
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
        switch (Data.RESULT)
        {
            //通信成功
            case (int)GlobalDefine.ResultCode.SUCCESS:
                if (!sc.ConnectActive){ return true;}
                return true;

            // These codes also give true, so the caller has to read Data.RESULT to tell them apart
            // from success.
            case -7004:
            case -7003:
            case -7001:
            case (int)GlobalDefine.ResultCode.BUY_SHOP_ITEM_FAILED_UNFINISHED_PURCHASING_STEPS:
                return true;
                
            //通信失敗
            default:
                return false;
        }
    }
}
