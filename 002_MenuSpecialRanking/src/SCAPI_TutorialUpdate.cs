/*
 * Posts the tutorial update path built from the session ID and access token, with no extra
 * parameter. Done parses the reply into the static Data, forwards time, token and result code to
 * the base class, and returns true only when RESULT equals OK.
 */
using UnityEngine;

public class SCAPI_TutorialUpdate : SCAPI_Base
{
    public static TutorialUpdate Data = null;

    [System.Serializable]
    public class TutorialUpdate
    {
        public int RESULT;		 
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

	public override void Open(){
		sc = ServerClient.Instance;
        sc.createConnectPost_SID("/game/tutorial/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}
	
	public override bool Done( string res )
    {
        Data = LitJson.JsonMapper.ToObject<TutorialUpdate>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);
		
        if (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK)
        {
            if (ServerClient.Instance.ConnectActive == true)
            {
            }
            return true;
        }
        return false;
	}
}
