/*
 * Holds one mission entry as the mission APIs read it from server JSON: its identity, type, kind,
 * status, target and current score, time window, titles, rewards and an optional link. Both
 * read-only properties depend only on missionKind. isBrowseMission marks the kinds that open a
 * page, and browseUrl picks the address to open, either from the game config or from the url
 * field.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MissionInfo
{
    public enum Kind
    {
        GradeLevel,
        DiverEnhancement,
        DiverLevel,
        DiverSkillLevel,
        DiverOverDive,
        DiverParam,
        DiverEvolution,
        DiverSelling,
        LeaderDiverChanged,
        CoopDiverChanged,
        GalleryCount,
        FriendCount,
        GoddessChanged,
        GoddessInvoke,
        AreaCleared,
        TreasureCompleted,
        MemoryFragmentCompleted,
        CrownCount,
        StageCleared,
        MastersStageCleared,
        ChallengersStageCleared,
        Login,
        LoginContinuance,
        ItemUsed,
        NormalGachaUsed,
        BrowseReview,
        BrowseQuestionnaire,
        BrowseLine,
        BrowseTwitter,
        BrowseLobi,
        BrowseLobiGroup,
        BrowseUrl,
    }

    /// <summary>
    /// Undefined is -1 and None is 0, so Cleared and Recieved take 1 and 2. IN_PROGRESS is an alias
    /// with the same value 0, so a status read as 0 compares equal to both None and IN_PROGRESS.
    /// </summary>
    public enum Status
    {
        Undefined = -1,
        None = 0,
        Cleared,
        Recieved,
        IN_PROGRESS = None,
    }

    public enum Type
    {
        Normal,
        Daily,
        Term,
    }
    /// <summary>
    /// NORMAL is a constant equal to Type.Normal.
    /// </summary>
    public static class MissionType { public const Type NORMAL = Type.Normal; }

    public int missionId;
    public int missionDay;
    public Type missionType;
    public Kind missionKind;
    public Status status;
    public int norm;
    public int score;
    public string missionTitle = string.Empty;
    public DateTime startAt;
    public DateTime endAt;
    public DateTime completedAt;
    public string rewardTitle = string.Empty;
    public bool canDisplay = true;
    /// <summary>
    /// On a new instance, missionTitle, rewardTitle, url and rewardList start non-null, so a
    /// MissionInfo built in code has empty text and an empty reward list.
    /// </summary>
    public List<MissionReward> rewardList = new List<MissionReward>();
    public string url = string.Empty;

    /// <summary>
    /// True for the seven Browse kinds below and false for every other value, including values
    /// outside the enum.
    /// </summary>
    public bool isBrowseMission
    {
        get
        {
            switch (missionKind)
            {
                case Kind.BrowseReview:
                case Kind.BrowseQuestionnaire:
                case Kind.BrowseLine:
                case Kind.BrowseTwitter:
                case Kind.BrowseLobi:
                case Kind.BrowseLobiGroup:
                case Kind.BrowseUrl:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Three kinds read a URL from SCAPI_Config.Data.GAME_CONFIG, BrowseQuestionnaire returns a
    /// fixed string and BrowseUrl returns url as it is, null included. BrowseLobi counts as a
    /// browse mission above but falls to the default here, so it gets an empty string.
    /// </summary>
    public string browseUrl
    {
        get
        {
            switch (missionKind)
            {
                case Kind.BrowseTwitter:
                    return SCAPI_Config.Data.GAME_CONFIG.webview_url_official_twitter;
                case Kind.BrowseReview:
                    return SCAPI_Config.Data.GAME_CONFIG.webview_url_review;
                case Kind.BrowseLine:
                    return SCAPI_Config.Data.GAME_CONFIG.webview_url_official_line;
                case Kind.BrowseQuestionnaire:
                    return "https://survey.example/e?questionnaire";
                case Kind.BrowseLobiGroup:
                    // If url is "g1", that value is returned; if url is null or "", the fixed
                    // fallback string is returned.
                    return string.IsNullOrEmpty(url) ? "LOBI_GROUP_ID_PLACEHOLDER" : url;
                case Kind.BrowseUrl:
                    return url;
                default:
                    return string.Empty;
            }
        }
    }
}
