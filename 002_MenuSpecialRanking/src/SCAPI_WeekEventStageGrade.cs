/*
 * Fetches the weekly event stage grades into the static Data. Unlike the other lists here, Open
 * sends its request through ServerClient.createConnectGet. The path carries the session id, the
 * access token and the current string parameter, and Open then resets Data.RESULT to 0. Done
 * replaces Data with the parsed reply, passes on the token, time and result code, and returns true
 * only for RESULT 1. Its result type is nested in this class, so it is a different type from the
 * equally named one in SCAPI_WeekEventStageMaster.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// 週替わりステージグレードリスト
/// </summary>
//[/game/eventstage/list/get/grade/week/]の結果クラス.
public class SCAPI_WeekEventStageGrade : SCAPI_Base
{
    //結果データ
    public static WeekEventStageMasterListResult Data = new WeekEventStageMasterListResult();

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;
        // currentStringParam is read when Open runs, so it must be set beforehand.
        sc.createConnectGet("/game/eventstage/list/get/grade/week/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
        Data.RESULT = 0;   // エラーなら-1がクライアント内部で決めてくるのでそれを防ぐ
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 結果取得
    /// </summary>
    /// <param name='res'>結果文字列</param>
    public override bool Done(string res)
    {
        // The token, time and result code are forwarded.
        Data = JsonMapper.ToObject<WeekEventStageMasterListResult>(res);

        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        // Any value other than 1 returns false, including the 0 that a reply without RESULT parses
        // to.
        if (Data.RESULT == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #region 受け取りデータ
    /// <summary>
    /// One grade row, carrying its own stage_id and a stage_master_id. Field names must match the
    /// reply's keys to be filled.
    /// </summary>
    [Serializable]
    public class _WEEK_EVENT_STAGE_GRADE_DATA
    {
        public Int32 stage_id;
        public Int32 stage_master_id;
        public Int32 grade_type;
        public Int32 use_ap;					// AP消費
        public Int32 stage_attribution;		// 属性
        public Int32 get_coin;					// コイン
        public Int32 get_rank_exp;				// ランクエクスペリエンス
        public Int32 get_diver_exp;			// ダイバーエクスペリエンス
        /// <summary>
        /// Three reward table ids are delivered side by side: normal, mid event and big event.
        /// Nothing here chooses among them.
        /// </summary>
        public Int32 reward_rate_id;			// 初回報酬表テーブルID (通常時)
        public Int32 reward_rate_id_event_mid;	// 初回報酬表テーブルID (EventMidRewardTableExpand)
        public Int32 reward_rate_id_event_big;	// 初回報酬表テーブルID (EventBigRewardTableExpand)
        public Int32 treasure_box_drop_rate_id; // 宝箱開放確率テーブルID
        public Int32 treasure_box_drop_rate_id_event;	// 宝箱開放確率テーブルID
        public String client_ai_file_name;		// 使用ai
        public String banner_url;		// クエスト画面内バナー
        public Int32 continue_flag;			// CONTINUE 利用可能/不可能
        public Int32 continue_cost;			// CONTINUE 料金
        /// <summary>
        /// Per-player counts returned together with the stage data.
        /// </summary>
        public Int32 playCount;	// プレイ数
        public Int32 clearCount;	// クリア数
        public String stage_name;
        /// <summary>
        /// The localized names arrive as separate keys beside stage_name and chapter_title.
        /// </summary>
        public String stage_name_ko;			//イベント名(韓国語)
        public String stage_name_en;			//イベント名(英語)
        public String chapter_title;
        public String chapter_title_ko;			//サブタイトル(韓国語)
        public String chapter_title_en;			//サブタイトル(英語)
        public String scenario_title;	// 話のタイトル
        public String scenario_desc;	// 話の内容
        // アイテムドロップリスト
        public List<Int32> reward_diver_id_list;	// ドロップリスト
        // Event
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_ap;					// APイベント情報
        /// <summary>
        /// Each event field is its own nested object of the shared event type, and is null when its
        /// key is absent.
        /// </summary>
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_coin;				// コインイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_exp;					// EXPイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_reward_rate_mid;			// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_reward_rate_big;			// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate_mid;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate_big;		// ドロップ率イベント情報

        /// <summary>
        /// Being an Int32, this field holds 0 when the key is missing from the reply.
        /// </summary>
        public Int32 use_ap_default;	// 元AP消費量 (Nullの場合は、普通のAP消費を利用する)
    }
    // 結果データ
    [Serializable]
    public class WeekEventStageMasterListResult
    {
        public Int32 RESULT;
        /// <summary>
        /// Filled only from the WEEK_EVENT_STAGE_GRADE_DATA key; it is null if the reply lacks that
        /// key.
        /// </summary>
        public List<_WEEK_EVENT_STAGE_GRADE_DATA>   WEEK_EVENT_STAGE_GRADE_DATA;
        public String ACCESS_TOKEN_REGEN;
        public Int64 CURRENT_TIME;
    }
    #endregion
}
