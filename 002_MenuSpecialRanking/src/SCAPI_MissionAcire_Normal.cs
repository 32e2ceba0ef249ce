/*
 * Sends a normal mission acquire request with currentStringParam appended. Done writes the parsed
 * reply into SCAPI_MissionList_Normal.Data, replacing the cached list even when RESULT is not 1.
 */
using System.Linq;

public class SCAPI_MissionAcire_Normal : SCAPI_Base
{
    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
        
		this.sc.createConnectGet_SID("/mission/normal/acquire/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam);
    }

    public override bool Done(string res)
    {
        SCAPI_MissionList_Normal.Data = LitJson.JsonMapper.ToObject<SCAPI_MissionList_Normal.Response>(res);
        if (SCAPI_MissionList_Normal.Data.RESULT == 1)
        {
            // Only Cleared entries count: two Cleared and three Recieved missions give 2.
            SCAPI_SummaryInfomation.Data.COMPLETED_NORMAL_MISSION_COUNT = SCAPI_MissionList_Normal.Data.USER_MISSION_LIST.Count(x => x.status == MissionInfo.Status.Cleared);
            return true;
        }

        return false;
    }
}
