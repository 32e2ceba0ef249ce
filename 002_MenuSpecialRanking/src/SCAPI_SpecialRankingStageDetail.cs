/*
 * Requests the detail of one ranking stage and models the reply as nested serializable classes
 * under RankingList. Open posts with no body to session@token/currentStringParam. Done registers
 * an int to long importer, parses the reply into the static Data, and passes time, token and
 * result code to the base class. It then calls OnSuccess on RESULT 1 or OnError otherwise. LitJson
 * fills the nested types by field name, so renaming a field changes which JSON key it reads.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1121:UseBuiltInTypeAlias", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed.")]
[SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Reviewed.")]
public class SCAPI_SpecialRankingStageDetail : SCAPI_Base
{
    /// <summary>
    /// 報酬のキャンペーンの内容.
    /// </summary>
    [Serializable]
    public class Campaign
    {
        /// <summary>
        /// effective_amount carries the size of the campaign; this class fixes no unit for it.
        /// </summary>
        public bool event_on;
        public int effective_amount;
    }

    /// <summary>
    /// 報酬
    /// </summary>
    [Serializable]
    public class StagePrizeList
    {
        public int ranking_start;
        public int ranking_end;
        /// <summary>
        /// reward_category is a plain int and is not mapped to MissionReward.CATEGORY here.
        /// </summary>
        public int reward_category;
        public int reward_item_icon;
        public int reward_item_id;
        public int reward_item_level;
        public int reward_item_amount;
        public string subject;
        public int enable_flag;
        /// <summary>
        /// item_info and diver_info stay null when the JSON omits them, because LitJson leaves
        /// missing fields at their default.
        /// </summary>
        public SCAPI_SpecialRankingStageDetail.ItemInfo item_info;
        public SCAPI_SpecialRankingStageDetail.RewardDiverInfo diver_info;
    }
    
    /// <summary>
    /// セット効果の内容
    /// </summary>
    [Serializable]
    public class SetEffect
    {
        /// <summary>
        /// Nothing here checks that the two lists have the same length.
        /// </summary>
        public List<int> set_diver_ids;
        public List<int> set_effect_values;
    }

    /// <summary>
    /// 報酬の詳細.
    /// </summary>
    [Serializable]
    public class ItemInfo
    {
        public int id;
        public string item_name;
        public int item_type;
        public int item_effect;
        public int item_icon;
        public string item_description;
    }

    /// <summary>
    /// 報酬ダイバー詳細
    /// </summary>
    [Serializable]
    public class RewardDiverInfo
    {
        public int id;
        public string name;
    }

    /// <summary>
    /// ステージ開催中のランキング情報詳細.
    /// </summary>
    [Serializable]
    public class RankingStageData
    {
        public int ranking_master_id;
        public int ranking_category;
        public int ranking_number;
        public int ranking_type;
        public int group_flag;
        public int ranking_type_attribution;
        /// <summary>
        /// These time fields are long, so the int to long importer registered in Done is what lets
        /// LitJson fill them when a value fits in an int.
        /// </summary>
        public long ranking_start_at;
        public long ranking_end_at;
        public long entry_end_at;
        public string banner_url;
        public string stage_name;
        public int playCount;
        public int clearCount;
        public int continue_flag;
        public int ip_flag;
        public int use_ap;
        public int continue_cost;
        /// <summary>
        /// This flag is a bool while continue_flag, ip_flag and group_flag are ints, so the JSON
        /// must carry true or false here and numbers for the others.
        /// </summary>
        public bool ranking_fix_flag;
        public int ranking_turn_limit;
        public string client_ai_file_name;
        public int stage_attribution;
        public int cooperator_enable_flag;
        public int coop_type;
        /// <summary>
        /// Seven Campaign objects, one per bonus kind; each stays null if its key is missing.
        /// </summary>
        public SCAPI_SpecialRankingStageDetail.Campaign event_ap;
        public SCAPI_SpecialRankingStageDetail.Campaign event_exp;
        public SCAPI_SpecialRankingStageDetail.Campaign event_coin;
        public SCAPI_SpecialRankingStageDetail.Campaign event_reward_rate_mid;
        public SCAPI_SpecialRankingStageDetail.Campaign event_reward_rate_big;
        public SCAPI_SpecialRankingStageDetail.Campaign event_treasurebox_drop_rate;
        public SCAPI_SpecialRankingStageDetail.Campaign event_treasurebox_drop_rate_big;
        public SCAPI_SpecialRankingStageDetail.SetEffect set_effect;
    }

    /// <summary>
    /// 自分の順位情報
    /// </summary>
    [Serializable]
    public class OwnRanking
    {
        public int ranking;
        /// <summary>
        /// score is long while ranking is int, so the int to long importer is needed when a score
        /// small enough for int arrives.
        /// </summary>
        public long score;
    }

    /// <summary>
    /// ユーザーデータ
    /// </summary>
    [Serializable]
    public class UserData
    {
        public int user_id;
        public string user_name;
        public int user_rank;
        public int diver_id;
        public int diver_inventory_id;
        public int diver_attribution;
        public int diver_rarity;
        public int grade_point;
        public int grade_level;
        public int grade_rank;
    }

    /// <summary>
    /// 遊べるステージの条件式
    /// </summary>
    [Serializable]
    public class StagePlayCondition
    {
        /// <summary>
        /// The bounds come in _min and _max pairs read as they are; this class neither checks min
        /// against max nor applies any condition.
        /// </summary>
        public int condition_id;
        public int cond_user_rank_min;
        public int cond_user_rank_max;
        public int cond_score_grade_level_min;
        public int cond_score_grade_level_max;
        /// <summary>
        /// 所持ダイバーに必須なダイバーIDリスト
        /// </summary>
        public List<int> cond_diver_ids;
        /// <summary>
        /// 所持ダイバーに必須な属性順IDリスト
        /// </summary>
        public List<int> cond_diver_attributions;
        public int cond_diver_level_sum_min;
        public int cond_diver_level_sum_max;
        public int cond_diver_level_min;
        public int cond_diver_level_max;
        public int cond_diver_rarity_fix;
        public int cond_diver_rarity_min;
        public int cond_diver_rarity_max;
        public int cond_party_member_min;
        public int cond_party_member_max;
        public int cond_master_18_min;
        public int cond_master_18_max;
        public int cond_master_attr0_min;
        public int cond_master_attr0_max;
        public int cond_master_attr1_min;
        public int cond_master_attr1_max;
        public int cond_master_attr2_min;
        public int cond_master_attr2_max;
        public int cond_master_attr3_min;
        public int cond_master_attr3_max;
        public int cond_master_attr4_min;
        public int cond_master_attr4_max;
    }

    /// <summary>
    /// ランキング順位リスト
    /// </summary>
    [Serializable]
    public class TopRankingList
    {
        public int user_id;
        public int ranking;
        public string user_name;
        public int user_rank;
        public int user_grade_point;
        public int user_grade_level;
        public int user_grade_rank;
        /// <summary>
        /// high_score is long for the same reason as OwnRanking.score.
        /// </summary>
        public long high_score;
        public SCAPI_SpecialRankingStageDetail.PartyInfo party_info;
        public int goddess_id;
    }

    /// <summary>
    /// ダイバー
    /// </summary>
    [Serializable]
    public class PartyInfo
    {
        /// <summary>
        /// There are exactly five fixed diver slots, and an absent slot stays null, so check each
        /// one before use.
        /// </summary>
        public SCAPI_SpecialRankingStageDetail.DiverInfo diver1;
        public SCAPI_SpecialRankingStageDetail.DiverInfo diver2;
        public SCAPI_SpecialRankingStageDetail.DiverInfo diver3;
        public SCAPI_SpecialRankingStageDetail.DiverInfo diver4;
        public SCAPI_SpecialRankingStageDetail.DiverInfo diver5;
    }

    /// <summary>
    /// ダイバー情報
    /// </summary>
    [Serializable]
    public class DiverInfo
    {
        public int diverId;
        public string diverName;
        public int diverLevel;
        public int diverLife;
        public int diverAttack;
        public int diverOverdiveCount;
    }

	/// <summary>
	/// ギルド・国対抗時に自分が所属しているグループ情報
	/// </summary>
	[Serializable]
	public class _GROUP_INFO
	{
		/// <summary>グループID</summary>
		public int groupId;

		/// <summary>グループ名</summary>
		public string groupName;

		/// <summary>エントリー人数</summary>
		public int entryCount;
	}

    /// <summary>
    /// ギルド・国対抗のランキングリスト情報.
    /// </summary>
    [Serializable]
    public class RankingList
    {
        /// <summary>
        /// RESULT, CURRENT_TIME and ACCESS_TOKEN_REGEN feed ResultCode, UpdateTime and UpdateToken
        /// in Done. ERROR_MESSAGE, IS_OPEN and the sections below are only stored.
        /// </summary>
        public int RESULT;
        public string ERROR_MESSAGE;
        public long CURRENT_TIME;
        public string ACCESS_TOKEN_REGEN;
        public bool IS_OPEN;
        /// <summary>ステータスコード</summary>
        public int STATUS_CODE;
        /// <summary>ステージ開催情報</summary>
        public SCAPI_SpecialRankingStageDetail.RankingStageData RANKING_STAGE_DATA;
        /// <summary>自分の順位情報</summary>
        public SCAPI_SpecialRankingStageDetail.OwnRanking OWN_RANKING;
        /// <summary>ユーザーデータ</summary>
        public SCAPI_SpecialRankingStageDetail.UserData USER_DATA;
        /// <summary>遊べるステージの条件式</summary>
        public SCAPI_SpecialRankingStageDetail.StagePlayCondition STAGE_PLAY_CONDITION;
        /// <summary>ランキング順位リスト</summary>
        public List<SCAPI_SpecialRankingStageDetail.TopRankingList> TOP_RANKING_LIST;
        /// <summary>ステージ報酬情報</summary>
        public List<SCAPI_SpecialRankingStageDetail.StagePrizeList> STAGE_PRIZE_LIST;
		/// <summary>ギルド・国対抗の団体ランキング情報公開フラグ</summary>
		public bool IS_GROUP_RANK_UNLOCKED;
		/// <summary>ギルド・国対抗のエントリーフラグ</summary>
		public bool IS_GROUP_ENTRY;
		/// <summary>ギルド・国対抗時に自分が所属しているグループ情報</summary>
		public SCAPI_SpecialRankingStageDetail._GROUP_INFO GROUP_INFO;

        public SCAPI_SpecialRankingStageDetail.RankingList Clone()
        {
            // MemberwiseClone makes a shallow copy: top-level values are copied, but nested
            // objects and both lists are shared. Editing TOP_RANKING_LIST in a clone therefore
            // changes the original too.
            return (SCAPI_SpecialRankingStageDetail.RankingList)base.MemberwiseClone();
        }
    }
    /// <summary>
    /// ステージ詳細データ
    /// </summary>
    public static SCAPI_SpecialRankingStageDetail.RankingList Data;
    
    public override void Open()
    {
        this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// With SESSION_ID s1, ACCESS_TOKEN t1 and currentStringParam 42, the path is
		// /rankingstage/detail/get/s1@t1/42.
		this.sc.createConnectPost_SID("/rankingstage/detail/get/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, null);
    }

    public override bool Done(string res)
    {
        // The importer is registered on every call before parsing. LitJson keeps importers in a
        // global table, so it also applies to any later parse.
        JsonMapper.RegisterImporter<int, long>(input => Convert.ToInt64(input));
        Data = JsonMapper.ToObject<SCAPI_SpecialRankingStageDetail.RankingList>(res);
        // Time, token and result code are passed on before RESULT is checked, so they are updated
        // for failed replies too.
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        // Data is replaced before this check, so a failed reply overwrites the previous detail.
        // OnSuccess or OnError runs only after Data is set, so handlers can read it.
        if (Data.RESULT == 1)
        {
            OnSuccess.Exec();
            return true;
        }

        OnError.Exec();
        return false;
    }
}
