/*
 * Builds the popup that explains the entry conditions of a special ranking stage, and holds a
 * bit-flag error code for invalid condition fields. ShowParticipationConditionsPopup instantiates
 * the condition prefab under the centre panel. It then walks the stage's play conditions in a
 * fixed order, adding one localized row for each restriction that is set, and shows a no-condition
 * text when no row was added. OutputError turns each set bit of errorCode into a labelled text
 * fragment, and calls to it are kept only in builds that define DEVELOP.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Opencoding.CommandHandlerSystem;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

/// <summary>
/// スコアランキングアーカイブのシステムをまとめるクラス
/// </summary>
public static class ScoreRankingArchivedManager
{
    /// <summary>エラーコード</summary>
    public enum ErrorCode
    {
        /// <summary>
        /// NONE is zero, so it never matches a bitwise test. Every member below is a single
        /// distinct bit from 0 to 28, so several faults can be OR-ed into one errorCode value and
        /// each one tested separately with AND.
        /// </summary>
        NONE = 0, // エラーなし

        condition_id = 1 << 0, // ランキングの出場条件が不正

        cond_user_rank_min = 1 << 1, // ユーザーランク下限値が不正
        cond_user_rank_max = 1 << 2, // ユーザーランク上限値が不正

        cond_score_grade_rank_min = 1 << 3, // スコアグレード下限値が不正
        cond_score_grade_rank_max = 1 << 4, // スコアグレード上限値が不正

        cond_diver_ids = 1 << 5, // ダイバーIDが不正
        cond_diver_attributions = 1 << 6, // 属性が不正
        cond_diver_level_sum_min = 1 << 7, // ダイバーの合計レベルの下限値が不正
        cond_diver_level_sum_max = 1 << 8, // ダイバーの合計レベルの上限値が不正
        cond_diver_level_min = 1 << 9, // ダイバーのレベル下限値が不正
        cond_diver_level_max = 1 << 10, // ダイバーのレベル上限値が不正

        cond_party_member_min = 1 << 11, // 人数制限の下限値が不正
        cond_party_member_max = 1 << 12, // 人数制限の上限値が不正

        cond_master_18_min = 1 << 13, // マスターレア度の下限値が不正
        cond_master_18_max = 1 << 14, // マスターレア度の上限値が不正

        cond_master_attr0_min = 1 << 15, // マスターパッシブスキルレベルの下限値が不正（火）
        cond_master_attr0_max = 1 << 16, // マスターパッシブスキルレベルの上限値が不正（火）
        cond_master_attr1_min = 1 << 17, // マスターパッシブスキルレベルの下限値が不正（水）
        cond_master_attr1_max = 1 << 18, // マスターパッシブスキルレベルの上限値が不正（水）
        cond_master_attr2_min = 1 << 19, // マスターパッシブスキルレベルの下限値が不正（風）
        cond_master_attr2_max = 1 << 20, // マスターパッシブスキルレベルの上限値が不正（風）
        cond_master_attr3_min = 1 << 21, // マスターパッシブスキルレベルの下限値が不正（土）
        cond_master_attr3_max = 1 << 22, // マスターパッシブスキルレベルの上限値が不正（土）
        cond_master_attr4_min = 1 << 23, // マスターパッシブスキルレベルの下限値が不正（光）
        cond_master_attr4_max = 1 << 24, // マスターパッシブスキルレベルの上限値が不正（光）

        cond_diver_rarity_fix      = 1 << 25, // ダイバーの固定レアリティが不正
        cond_diver_rarity_min      = 1 << 26, // ダイバーの最低レアリティが不正
        cond_diver_rarity_max      = 1 << 27, // ダイバーの最大レアリティが不正
        /// <summary>
        /// Highest bit in use. A new member takes the next free shift, and OutputError covers it
        /// without change because its loop length comes from the number of enum names.
        /// </summary>
        cond_diver_rarity_limit    = 1 << 28  // ダイバーのレアリティ指定が不正 ( SR ～ SSR レアリティの指定が必要 )
    }

    /// <summary>
    /// フレンド枠のインデックス
    /// </summary>
    private const int FRIEND_INDEX = 4;

    /// <summary>
    /// エラーコード
    /// </summary>
    public static ErrorCode errorCode { get; private set; }

    /// <summary>
    /// 属性フィーチャー配列
    /// </summary>
    private static readonly char[] ELEMENTS = { 'w', 'r', 'b', 'g', 'p' };

    /// <summary>
    /// 参加条件の解説を表示する
    /// </summary>
    /// <param name="detail"></param>
    public static void ShowParticipationConditionsPopup(SCAPI_SpecialRankingStageDetail.RankingList detail)
    {
        // A null detail returns before anything is instantiated, so no popup appears.
        if (null == detail)
            return;

        // The prefab is loaded from Resources and added as a child of whatever GameObject.Find
        // returns for Panel_Center_Center, so the popup's placement depends on that scene object.
        GameObject content = MenuUtil.AddChild(
            UnityEngine.GameObject.Find("Panel_Center_Center"),
            Resources.Load("menu/menu_special_ranking/ranking_detail_condition") as GameObject);
        MenuSpecialRanking.RankingDetailCondition component = content.GetComponent<MenuSpecialRanking.RankingDetailCondition>();
        // If the instantiated prefab lacks the RankingDetailCondition component, the new object is
        // destroyed at once so no half-built popup stays on screen.
        if (null == component)
        {
            MenuUtil.DestroyObject(content);
            return;
        }

        // Every check below reads this one condition object. Rows are appended in the order the
        // checks run, so that order is also the order in which conditions appear in the popup.
        SCAPI_SpecialRankingStageDetail.StagePlayCondition playCondition = detail.STAGE_PLAY_CONDITION;
        List<string> filterDiverNames = new List<string>();

        // All titles and texts come from the menu category of the message table. Range texts are
        // formatted with two values (min, max), and single-bound texts with one.
        MessageData messageData = MessageData.Instance;

        // 参加条件

        // ポップアップのタイトル
        component.SetTitle(messageData.Get("menu", "special_ranking_popup_title"));

        // title and contents are shared by all blocks. Each block assigns both before its
        // AddCondition call, so nothing carries over from an earlier block.
        string title;
        string contents;
        // Pattern used by every numeric pair below: a bound of zero or less is unset. When both
        // bounds are positive, one range row is added. Otherwise at most one of them can be
        // positive, so the else branch adds a single min row, a single max row, or nothing.
        // Example: min 10 and max 0 add only the min row; min 0 and max 0 add no row.
        if (0 < playCondition.cond_user_rank_min && 0 < playCondition.cond_user_rank_max)
        {   // ユーザーランクの範囲指定
            title = messageData.Get("menu", "special_ranking_user_rank_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_user_rank_range"), playCondition.cond_user_rank_min, playCondition.cond_user_rank_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_user_rank_min)
            {   // ユーザーランクの下限
                title = messageData.Get("menu", "special_ranking_user_rank_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_user_rank_min"), playCondition.cond_user_rank_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_user_rank_max)
            {   // ユーザーランクの上限
                title = messageData.Get("menu", "special_ranking_user_rank_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_user_rank_max"), playCondition.cond_user_rank_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Score grade bounds come from the cond_score_grade_level fields and follow the same
        // range-or-single-bound rule as the user rank.
        if (0 < playCondition.cond_score_grade_level_min && 0 < playCondition.cond_score_grade_level_max)
        {   // スコアグレードの範囲指定
            title = messageData.Get("menu", "special_ranking_score_grade_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_score_grade_range"), playCondition.cond_score_grade_level_min, playCondition.cond_score_grade_level_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_score_grade_level_min)
            {   // スコアグレードの下限
                title = messageData.Get("menu", "special_ranking_score_grade_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_score_grade_min"), playCondition.cond_score_grade_level_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_score_grade_level_max)
            {   // スコアグレードの上限
                title = messageData.Get("menu", "special_ranking_score_grade_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_score_grade_max"), playCondition.cond_score_grade_level_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // An empty diver-id list adds no row. The list is passed both as the format argument and
        // as AddCondition's third parameter; this is the only block that fills that parameter.
        if (0 < playCondition.cond_diver_ids.Count)
        {   // ダイバー制限
            title = messageData.Get("menu", "special_ranking_score_diver_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_score_diver"), playCondition.cond_diver_ids);
            component.AddCondition(title, contents, playCondition.cond_diver_ids, null, string.Empty);
        }

        // Attribute restrictions leave contents empty and instead pass the attribute list and the
        // element message as the fourth and fifth arguments; no other block fills those two.
        if (0 < playCondition.cond_diver_attributions.Count)
        {   // 属性制限
            title = messageData.Get("menu", "special_ranking_score_element_title");
            contents = string.Empty;
            component.AddCondition(title, contents, null, playCondition.cond_diver_attributions, messageData.Get("menu", "special_ranking_score_element"));
        }

        // The three rarity fields are cast to DiversData.RARITY and tested against -1 rather than
        // zero, so a value of 0 counts as set and only negative values mean no restriction.
        DiversData.RARITY rarity_fix = (DiversData.RARITY)playCondition.cond_diver_rarity_fix;
        DiversData.RARITY rarity_min = (DiversData.RARITY)playCondition.cond_diver_rarity_min;
        DiversData.RARITY rarity_max = (DiversData.RARITY)playCondition.cond_diver_rarity_max;

        // A fixed rarity takes priority: when it is set, min and max are not shown even if they
        // are set. Example: fix 2, min 1 and max 3 yield only the fixed row. Without a fixed
        // value, the same range-or-single-bound rule as the numeric pairs applies, with -1 as the
        // unset value.
        if (-1 < (int)rarity_fix)
        {   // レアリティ固定
            title = messageData.Get("menu", "special_ranking_diver_rarity_title");
            // The rarity is shown through GetAlias rather than as its number.
            contents = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_fix"), rarity_fix.GetAlias());
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else if (-1 < (int)rarity_min && -1 < (int)rarity_max)
        {   // レアリティの範囲指定
            title = messageData.Get("menu", "special_ranking_diver_rarity_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_range"), rarity_min.GetAlias(), rarity_max.GetAlias());
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (-1 < (int)rarity_min)
            {   // レアリティの下限
                title = messageData.Get("menu", "special_ranking_diver_rarity_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_min"), rarity_min.GetAlias());
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (-1 < (int)rarity_max)
            {   // レアリティの上限
                title = messageData.Get("menu", "special_ranking_diver_rarity_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_diver_rarity_max"), rarity_max.GetAlias());
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Bounds on the summed level of the divers, using the same rule; a bound of 0 or below
        // means no restriction.
        if (0 < playCondition.cond_diver_level_sum_min && 0 < playCondition.cond_diver_level_sum_max)
        {   // ダイバーの合計レベルの範囲指定
            title = messageData.Get("menu", "special_ranking_diver_total_level_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_diver_total_level_range"), playCondition.cond_diver_level_sum_min, playCondition.cond_diver_level_sum_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_diver_level_sum_min)
            {   // ダイバーの合計レベルの下限
                title = messageData.Get("menu", "special_ranking_diver_total_level_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_diver_total_level_min"), playCondition.cond_diver_level_sum_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_diver_level_sum_max)
            {   // ダイバーの合計レベルの上限
                title = messageData.Get("menu", "special_ranking_diver_total_level_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_diver_total_level_max"), playCondition.cond_diver_level_sum_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Bounds on each single diver's level, separate from the sum checked above, using the same
        // rule.
        if (0 < playCondition.cond_diver_level_min && 0 < playCondition.cond_diver_level_max)
        {   // ダイバーのレベルの範囲指定
            title = messageData.Get("menu", "special_ranking_diver_level_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_diver_level_range"), playCondition.cond_diver_level_min, playCondition.cond_diver_level_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_diver_level_min)
            {   // ダイバーのレベルの下限
                title = messageData.Get("menu", "special_ranking_diver_level_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_diver_level_min"), playCondition.cond_diver_level_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_diver_level_max)
            {   // ダイバーのレベルの上限
                title = messageData.Get("menu", "special_ranking_diver_level_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_diver_level_max"), playCondition.cond_diver_level_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Party size bounds, using the same rule, so a minimum of 0 is shown as no lower limit.
        if (0 < playCondition.cond_party_member_min && 0 < playCondition.cond_party_member_max)
        {   // 人数制限の範囲指定
            title = messageData.Get("menu", "special_ranking_party_member_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_party_member_range"), playCondition.cond_party_member_min, playCondition.cond_party_member_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_party_member_min)
            {   // 人数制限の下限
                title = messageData.Get("menu", "special_ranking_party_member_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_party_member_min"), playCondition.cond_party_member_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_party_member_max)
            {   // 人数制限の上限  
                title = messageData.Get("menu", "special_ranking_party_member_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_party_member_max"), playCondition.cond_party_member_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // cond_master_18 bounds, using the same range-or-single-bound rule as the other numeric
        // pairs.
        if (0 < playCondition.cond_master_18_min && 0 < playCondition.cond_master_18_max)
        {   // マスターレア度の範囲指定
            title = messageData.Get("menu", "special_ranking_master_18_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_master_18_range"), playCondition.cond_master_18_min, playCondition.cond_master_18_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_master_18_min)
            {   // マスターレア度の下限
                title = messageData.Get("menu", "special_ranking_master_18_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_18_min"), playCondition.cond_master_18_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_master_18_max)
            {   // マスターレア度の上限
                title = messageData.Get("menu", "special_ranking_master_18_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_18_max"), playCondition.cond_master_18_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // The five cond_master_attrN pairs, N from 0 to 4, are handled by blocks that are
        // identical except for the field pair and the atrN message keys. The keys are spelled atr
        // while the fields are spelled attr, so a new element needs both names.
        if (0 < playCondition.cond_master_attr0_min && 0 < playCondition.cond_master_attr0_max)
        {   // マスターパッシブスキルレベルの範囲指定（火）
            title = messageData.Get("menu", "special_ranking_master_atr0_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_master_atr0_range"), playCondition.cond_master_attr0_min, playCondition.cond_master_attr0_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_master_attr0_min)
            {   // マスターパッシブスキルレベルの下限（火）
                title = messageData.Get("menu", "special_ranking_master_atr0_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr0_min"), playCondition.cond_master_attr0_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_master_attr0_max)
            {   // マスターパッシブスキルレベルの上限（火）
                title = messageData.Get("menu", "special_ranking_master_atr0_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr0_max"), playCondition.cond_master_attr0_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Same pattern with the attr1 fields and the atr1 message keys.
        if (0 < playCondition.cond_master_attr1_min && 0 < playCondition.cond_master_attr1_max)
        {   // マスターパッシブスキルレベルの範囲指定（水）
            title = messageData.Get("menu", "special_ranking_master_atr1_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_master_atr1_range"), playCondition.cond_master_attr1_min, playCondition.cond_master_attr1_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_master_attr1_min)
            {   // マスターパッシブスキルレベルの下限（水）
                title = messageData.Get("menu", "special_ranking_master_atr1_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr1_min"), playCondition.cond_master_attr1_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_master_attr1_max)
            {   // マスターパッシブスキルレベルの上限（水）
                title = messageData.Get("menu", "special_ranking_master_atr1_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr1_max"), playCondition.cond_master_attr1_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Same pattern with the attr2 fields and the atr2 message keys.
        if (0 < playCondition.cond_master_attr2_min && 0 < playCondition.cond_master_attr2_max)
        {   // マスターパッシブスキルレベルの範囲指定（風）
            title = messageData.Get("menu", "special_ranking_master_atr2_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_master_atr2_range"), playCondition.cond_master_attr2_min, playCondition.cond_master_attr2_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_master_attr2_min)
            {   // マスターパッシブスキルレベルの下限（風）
                title = messageData.Get("menu", "special_ranking_master_atr2_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr2_min"), playCondition.cond_master_attr2_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_master_attr2_max)
            {   // マスターパッシブスキルレベルの上限（風）
                title = messageData.Get("menu", "special_ranking_master_atr2_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr2_max"), playCondition.cond_master_attr2_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Same pattern with the attr3 fields and the atr3 message keys.
        if (0 < playCondition.cond_master_attr3_min && 0 < playCondition.cond_master_attr3_max)
        {   // マスターパッシブスキルレベルの範囲指定（土）
            title = messageData.Get("menu", "special_ranking_master_atr3_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_master_atr3_range"), playCondition.cond_master_attr3_min, playCondition.cond_master_attr3_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_master_attr3_min)
            {   // マスターパッシブスキルレベルの下限（土）
                title = messageData.Get("menu", "special_ranking_master_atr3_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr3_min"), playCondition.cond_master_attr3_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_master_attr3_max)
            {   // マスターパッシブスキルレベルの上限（土）
                title = messageData.Get("menu", "special_ranking_master_atr3_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr3_max"), playCondition.cond_master_attr3_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // Same pattern with the attr4 fields and the atr4 message keys. This is the last condition
        // checked, so its rows appear at the bottom of the popup.
        if (0 < playCondition.cond_master_attr4_min && 0 < playCondition.cond_master_attr4_max)
        {   // マスターパッシブスキルレベルの範囲指定（光）
            title = messageData.Get("menu", "special_ranking_master_atr4_title");
            contents = string.Format(messageData.Get("menu", "special_ranking_master_atr4_range"), playCondition.cond_master_attr4_min, playCondition.cond_master_attr4_max);
            component.AddCondition(title, contents, null, null, string.Empty);
        }
        else
        {
            if (0 < playCondition.cond_master_attr4_min)
            {   // マスターパッシブスキルレベルの下限（光）
                title = messageData.Get("menu", "special_ranking_master_atr4_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr4_min"), playCondition.cond_master_attr4_min);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
            if (0 < playCondition.cond_master_attr4_max)
            {   // マスターパッシブスキルレベルの上限（光）
                title = messageData.Get("menu", "special_ranking_master_atr4_title");
                contents = string.Format(messageData.Get("menu", "special_ranking_master_atr4_max"), playCondition.cond_master_attr4_max);
                component.AddCondition(title, contents, null, null, string.Empty);
            }
        }

        // ここまでの条件が1つもなかった場合は空であることを伝えるテキストを表示する
        if (0 >= component.GetCount())
            component.SetBody(messageData.Get("menu", "special_ranking_no_condition"));
    }

    /// <summary>
    /// エラーの出力
    /// </summary>
    [Conditional("DEVELOP")]
    public static void OutputError()
    {
        // Builds one "(bit)name:" fragment for each flag set in errorCode. Example:
        // cond_user_rank_min | cond_diver_ids gives "(1)cond_user_rank_min:(5)cond_diver_ids:".
        // Because of the Conditional attribute, calls to this method are removed from builds that
        // do not define DEVELOP.
        string messages = string.Empty;
        // The loop runs once per enum name, 30 here counting NONE, so it probes bits 0 to 29.
        var elemNum = System.Enum.GetNames(typeof(ErrorCode)).Length;
        for (int i = 0; i < elemNum; ++i)
        {
            // i is the bit position, not the position of the name in the enum, so the number in
            // parentheses equals the shift used in the enum declaration.
            ErrorCode code = (ErrorCode)(1 << i);
            if ((errorCode & code) != 0)
            {
                messages += string.Format("({0}){1}:", i, code);
            }
        }

        if (0 < messages.Length)
        {
        }
    }
}
