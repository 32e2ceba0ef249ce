/*
 * Fetches ranking special quest lists from the server. The base class holds only the shared JSON
 * shapes for a quest's master record, its campaign bonuses and the category banners. One subclass
 * posts for the quests currently open and stores both the masters and minor lists. The other posts
 * for past quests, sending sc.currentStringParam, and stores a single list. Both Done methods
 * register an int-to-long importer before parsing and forward time, token and result to the base
 * helpers. Besides returning a bool, they invoke OnSuccess or OnError.
 */
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

// スペシャル復刻クエスト一覧のMaster情報
public class SCAPI_SpecialRankingStageBase : SCAPI_Base {
    // 復刻クエストのMaster情報
    [Serializable]
    public class SpecialRankingMasterDataList {
        public int ranking_master_id;
        public int ranking_category;
        public int ranking_number;
        public int ranking_type;
        public int ranking_type_attribution;
        public int group_flag;
        public int set_effect_id;
        public string stage_name;
        public string stage_name_ko;
        public string stage_name_en;
        public string stage_name_short;
        public string chapter_title;
        public string chapter_title_ko;
        public string chapter_title_en;
        public long ranking_start_at;
        public long ranking_end_at;
        public int ip_flag;
        public string banner_url;
        public int banner_info_enable;
        public string banner_info_url;
        public string banner_info_link_url;
        public string banner_url_fix;
        public int unlock_key_flag;
        public int unlock_key_id;
        public int unlock_key_shop_item_flag;
        public int unlock_key_shop_item_id;
        public int unlock_key_shop_item_price;
        public int key_item_amount;
        public bool isKeyHold;
        public int use_ap;
        public int continue_flag;
        public int continue_cost;
        public int skill_charge_ticket_enable_flag;
        public int skill_charge_ticket_limit_count;
        public int skill_all_charge_ticket_limit_count;
        public int playCount;
        public int clearCount;
        public int stage_attribution;

        // 復刻ランキングクエストのキャンペーン情報
        public Campaign event_ap;
        public Campaign event_exp;
        public Campaign event_coin;
        public Campaign event_reward_rate_mid;
        public Campaign event_reward_rate_big;
        /// <summary>
        /// The mapper matches keys to these field names, so the single drop-rate campaign has to
        /// arrive as event_treasurebox_drop_rate, with no _mid suffix.
        /// </summary>
        public Campaign event_treasurebox_drop_rate;
        public Campaign event_treasurebox_drop_rate_big;
    }

    // 復刻カテゴリのバナー情報
    [Serializable]
    public class RankingStageCategoryBanner {
        /// <summary>
        /// MASTERS and MINOR hold the banner for each of the two list categories returned by the
        /// open-quest call.
        /// </summary>
        public BannerInfo MASTERS;
        public BannerInfo MINOR;
    }

    [Serializable]
    public class BannerInfo {
        public string banner_url;
        public string banner_link_url;
    }

    [Serializable]
    public class Campaign {
        public bool event_on;            // キャンペーン有無
        public int effective_amount;     // 効果量
    }
}

public class SCAPI_SpecialRankingStageList : SCAPI_SpecialRankingStageBase {
    // ランキング情報
    public class RankingList {
        public int RESULT;
        public string ERROR_MESSAGE;
        public long CURRENT_TIME;
        public string ACCESS_TOKEN_REGEN;
        public List<SpecialRankingMasterDataList> RANKING_STAGE_MASTERS_LIST_DATA; // 復刻スペシャルクエスト
        public List<SpecialRankingMasterDataList> RANKING_STAGE_MINOR_LIST_DATA;// 復刻クエスト
        public RankingStageCategoryBanner RANKING_STAGE_CATEGORY_BANNER;

        /// <summary>
        /// Builds a new object from the argument, not from the instance it is called on. The two
        /// lists are new List instances holding the same entry objects, so adding or removing
        /// entries leaves the source untouched, but editing an entry affects both. ERROR_MESSAGE
        /// and the category banner are not carried over. A null list in the argument makes the List
        /// constructor throw.
        /// </summary>
        public SCAPI_SpecialRankingStageList.RankingList Clone( SCAPI_SpecialRankingStageList.RankingList list ) {
            return new SCAPI_SpecialRankingStageList.RankingList() {
                RESULT = list.RESULT,
                RANKING_STAGE_MASTERS_LIST_DATA = new List<SpecialRankingMasterDataList>(list.RANKING_STAGE_MASTERS_LIST_DATA),
                RANKING_STAGE_MINOR_LIST_DATA = new List<SpecialRankingMasterDataList>(list.RANKING_STAGE_MINOR_LIST_DATA),
                ACCESS_TOKEN_REGEN = list.ACCESS_TOKEN_REGEN,
                CURRENT_TIME = list.CURRENT_TIME,
            };
        }
    }

    // リストの結果
    public static RankingList Data;

    // 開催中のランキングスペシャルクエスト一覧API
    public override void Open() {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // Posts for the quests open now; the path carries only the session ID and access token.
        sc.createConnectPost_SID("/rankingstage/list/get/open/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }
    public override bool Done( string res ) {
        // Registered before parsing on every call, so numbers the reader yields as int can fill
        // long fields such as CURRENT_TIME and ranking_start_at. The importer table is static in
        // JsonMapper, so it also applies to later parses elsewhere.
        JsonMapper.RegisterImporter<int, long>(input => System.Convert.ToInt64(input));
        Data = JsonMapper.ToObject<RankingList>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch ((GlobalDefine.ResultCode)Data.RESULT) {
            case GlobalDefine.ResultCode.SUCCESS:
                // OnSuccess runs after Data and the base helpers are updated, so the callback can
                // read the new lists.
                OnSuccess.Exec();
                return true;
            default:
                // OnError runs for every result other than SUCCESS, with Data already holding the
                // failed reply.
                OnError.Exec();
                return false;
        }
    }
}

public class SCAPI_SpecialPastRankingStageList : SCAPI_SpecialRankingStageBase {
    // ランキング情報
    public class RankingList {
        public int RESULT;
        public string ERROR_MESSAGE;
        public long CURRENT_TIME;
        public string ACCESS_TOKEN_REGEN;
        public List<SpecialRankingMasterDataList> RANKING_STAGE_PAST_MASTERS_LIST_DATA;

        /// <summary>
        /// Same copying rule as the open-list Clone, but built from this instance rather than from
        /// an argument.
        /// </summary>
        public SCAPI_SpecialPastRankingStageList.RankingList Clone() {
            return new SCAPI_SpecialPastRankingStageList.RankingList() {
                RESULT = RESULT,
                RANKING_STAGE_PAST_MASTERS_LIST_DATA = new List<SpecialRankingMasterDataList>(RANKING_STAGE_PAST_MASTERS_LIST_DATA),
                ACCESS_TOKEN_REGEN = ACCESS_TOKEN_REGEN,
                CURRENT_TIME = CURRENT_TIME,
            };
        }
    }

    // リストの結果
    public static RankingList Data;

    // 開催中以外のランキングスペシャルクエスト一覧API
    public override void Open() {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // Unlike the open-list call, this path appends sc.currentStringParam, which must be set
        // before Open runs.
        sc.createConnectPost_SID("/rankingstage/list/get/past/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
    }
    public override bool Done( string res ) {
        JsonMapper.RegisterImporter<int, long>(input => System.Convert.ToInt64(input));
        Data = JsonMapper.ToObject<RankingList>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch ((GlobalDefine.ResultCode)Data.RESULT) {
            case GlobalDefine.ResultCode.SUCCESS:
                OnSuccess.Exec();
                return true;
            default:
                OnError.Exec();
                return false;
        }
    }
}
