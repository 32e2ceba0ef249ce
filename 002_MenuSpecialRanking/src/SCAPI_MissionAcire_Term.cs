/*
 * Sends a term mission acquire request and replaces SCAPI_MissionList_Term.Data with the parsed
 * reply. On RESULT 1, Done recounts cleared entries of USER_TERM_MISSION_LIST, split by type into
 * the daily and term totals of SCAPI_SummaryInfomation.Data.
 */
using LitJson;
using System;
using System.Linq;

public class SCAPI_MissionAcire_Term : SCAPI_Base
{
    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectGet_SID("/mission/term/acquire/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam);
    }

    public override bool Done(string res)
    {
        SCAPI_MissionList_Term.Data = LitJson.JsonMapper.ToObject<SCAPI_MissionList_Term.Response>(res);
        if (SCAPI_MissionList_Term.Data.RESULT == 1)
        {
            // Entries of type Normal fall into neither count, and Recieved entries are left out of
            // both.
            SCAPI_SummaryInfomation.Data.COMPLETED_DAILY_MISSION_COUNT = SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST.Count(x => x.missionType == MissionInfo.Type.Daily && x.status == MissionInfo.Status.Cleared);
            SCAPI_SummaryInfomation.Data.COMPLETED_TERM_MISSION_COUNT = SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST.Count(x => x.missionType == MissionInfo.Type.Term && x.status == MissionInfo.Status.Cleared);

            return true;
        }

        return false;
    }
}
