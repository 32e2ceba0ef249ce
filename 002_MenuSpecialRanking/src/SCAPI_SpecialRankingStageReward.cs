/*
 * Requests the special ranking stage rewards and keeps them in the static Data. Open posts the
 * reward path with the session id, the access token and the current string parameter. Done parses
 * the reply and passes on the time, the regenerated token and the result code. It then runs
 * OnSuccess or OnError and returns whether RESULT was 1.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// スペシャルステージランキング報酬受取り
/// </summary>
//[/rankingstage/detail/get/reward/]の結果クラス.
public class SCAPI_SpecialRankingStageReward : SCAPI_Base
{
    //結果データ
    public static RewardList Data;

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;

        sc.createConnectPost_SID("/rankingstage/detail/get/reward/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }

    public override bool Done(string res)
    {
        // Lets integers read from the JSON be stored into Int64 fields such as CURRENT_TIME during
        // the parse below.
        JsonMapper.RegisterImporter<int, Int64>((int input) =>
        {
            return Convert.ToInt64(input);
        });

        Data = JsonMapper.ToObject<SCAPI_SpecialRankingStageReward.RewardList>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            OnSuccess.Exec();
            return true;
        }
        else
        {
            OnError.Exec();
            return false;
        }
    }

    [Serializable]
    public class RewardList
    {
        public Int32 RESULT;
        public String ERROR_MESSAGE;
        public Int64 CURRENT_TIME;
        public String ACCESS_TOKEN_REGEN;
        public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> PRIZE_LIST_ALL;
        public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> PRIZE_LIST_GROUP;

        // シャローコピーを作る
        public RewardList Clone()
        {
            // Shallow copy: the clone shares both prize lists with the original, so a change to a
            // list shows in both.
            return this.MemberwiseClone() as RewardList;
        }

    }
}
