/*
 * Requests the same ranking stage detail as the base class, from the same path and into the same
 * RankingList type, but keeps the result in GroupData instead of Data. This lets a group stage
 * detail and a normal stage detail be held side by side. Done reports time, token and result code,
 * then calls OnSuccess on RESULT 1 or OnError otherwise.
 */
using LitJson;
using System;
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1121:UseBuiltInTypeAlias", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Reviewed.")]
public class SCAPI_SpecialRankingGroupStageDetail : SCAPI_SpecialRankingStageDetail
{
    /// <summary>
    /// ギルド・国対抗ステージ詳細データ
    /// </summary>
    public static SCAPI_SpecialRankingStageDetail.RankingList GroupData;
    
    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
       
	   this.sc.createConnectPost_SID("/rankingstage/detail/get/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
    }

    public override bool Done(string res)
    {
        // The importer is registered before ToObject, so JSON integers can fill long fields such
        // as CURRENT_TIME, score and high_score.
        JsonMapper.RegisterImporter<int, long>(input => Convert.ToInt64(input));
        GroupData = JsonMapper.ToObject<SCAPI_SpecialRankingStageDetail.RankingList>(res);
        UpdateTime(GroupData.CURRENT_TIME);
        UpdateToken(GroupData.ACCESS_TOKEN_REGEN);
        ResultCode(GroupData.RESULT);

        if (GroupData.RESULT == 1)
        {
            OnSuccess.Exec();
            return true;
        }

        OnError.Exec();
        return false;
    }
}
