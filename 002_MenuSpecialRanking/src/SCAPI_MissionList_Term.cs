/*
 * Loads the term and daily mission list into the static Data, which starts empty so IsShowBadge
 * returns false before any reply. Open registers no DateTime importer of its own. LitJson
 * importers are global, so the ones registered by SCAPI_MissionList_Normal.Open or
 * SCAPI_MissionPost.Open also apply here.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SCAPI_MissionList_Term : SCAPI_Base
{
    public class Response
    {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        public List<MissionInfo> USER_TERM_MISSION_LIST = new List<MissionInfo>(); // 個人ミッションリスト
        public List<MissionInfo> RECEIVED_USER_TERM_MISSION_LIST = new List<MissionInfo>(); // クリア済みミッションリスト
    }
    public static Response Data = new Response();

    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectGet_SID("/mission/term/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<Response>(res);
        if (Data.RESULT == 1)
        {
            return true;
        }

        return false;
    }

    public static bool IsShowBadge()
    {
        // Uses the same key format as the normal list, so a normal mission and a term mission with
        // equal id and day share one seen flag.
        return Data.USER_TERM_MISSION_LIST.Any(info => PlayerPrefs.GetInt("UIViewMissionItem_" + info.missionId + "_" + info.missionDay, 0) == 0 || info.status == MissionInfo.Status.Cleared);
    }
}
