/*
 * Loads the normal mission list into the static Data and decides whether the mission badge shows.
 * Before sending, Open registers LitJson importers that turn int and long JSON values into
 * DateTime through ServerClient.GetDateTime, so Done can fill startAt, endAt and completedAt. Data
 * starts as an empty Response, so IsShowBadge returns false before any reply.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SCAPI_MissionList_Normal : SCAPI_Base
{
    public class Response
    {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        public List<MissionInfo> USER_MISSION_LIST = new List<MissionInfo>(); // 個人ミッションリスト
        public List<MissionInfo> RECEIVED_USER_MISSION_LIST = new List<MissionInfo>(); // クリア済みミッションリスト
    }
    public static Response Data = new Response();

    public override void Open()
    {
        JsonMapper.RegisterImporter<int, DateTime>(input => SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(input));
        JsonMapper.RegisterImporter<long, DateTime>(input => SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(input));
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectGet_SID("/mission/normal/list/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<Response>(res);
        if (Data.RESULT == 1)
        {
            Data.USER_MISSION_LIST.ForEach(x =>
            {
            });

            return true;
        }

        return false;
    }

    public static bool IsShowBadge()
    {
        // missionId 12 with missionDay 3 reads the key UIViewMissionItem_12_3. An unset key reads
        // 0 and shows the badge, and so does any Cleared mission.
        return Data.USER_MISSION_LIST.Any(info => PlayerPrefs.GetInt("UIViewMissionItem_" + info.missionId + "_" + info.missionDay, 0) == 0 || info.status == MissionInfo.Status.Cleared);
    }
}
