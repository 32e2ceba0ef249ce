/*
 * Sends a mission post request with currentStringParam appended and receives both the normal and
 * the term lists in one reply. Open registers the int and long to DateTime importers before
 * sending. On RESULT 1, Done pushes the four lists into SCAPI_MissionList_Normal.Data and
 * SCAPI_MissionList_Term.Data, so their IsShowBadge checks see the new state without another list
 * request.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class SCAPI_MissionPost : SCAPI_Base
{
    public class Response
    {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        //ノーマルミッション
        public List<MissionInfo> USER_MISSION_LIST = new List<MissionInfo>(); // 個人ミッションリスト
        public List<MissionInfo> RECEIVED_USER_MISSION_LIST = new List<MissionInfo>(); // クリア済みミッションリスト
        //タームミッション
        public List<MissionInfo> USER_TERM_MISSION_LIST = new List<MissionInfo>(); // 個人ミッションリスト
        public List<MissionInfo> RECEIVED_USER_TERM_MISSION_LIST = new List<MissionInfo>(); // クリア済みミッションリスト
    }
    public static Response Data = new Response();

    public override void Open()
    {
        JsonMapper.RegisterImporter<int, DateTime>(input => SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(input));
        JsonMapper.RegisterImporter<long, DateTime>(input => SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(input));
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectGet_SID("/mission/post/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<Response>(res);
        if (Data.RESULT == 1)
        {
            //ノーマルミッション
            SCAPI_MissionList_Normal.Data.USER_MISSION_LIST = Data.USER_MISSION_LIST;
            // The lists are assigned by reference, so this Data and both list caches share the
            // same List objects. RESULT and the other fields of those caches keep their earlier
            // values.
            SCAPI_MissionList_Normal.Data.RECEIVED_USER_MISSION_LIST = Data.RECEIVED_USER_MISSION_LIST;
            //タームミッション
            SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST = Data.USER_TERM_MISSION_LIST;
            SCAPI_MissionList_Term.Data.RECEIVED_USER_TERM_MISSION_LIST = Data.RECEIVED_USER_TERM_MISSION_LIST;
            return true;
        }

        return false;
    }
}
