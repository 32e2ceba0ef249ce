/*
 * Fetches the master list of weekly events into the static Data. Open posts the path with only the
 * session id and access token, with no extra parameter, and resets Data.RESULT to 0. Done replaces
 * Data with the parsed reply, passes on the token, time and result code, and returns true only
 * when RESULT is 1. SCAPI_WeekEventStageGrade declares a result class with the same name, but the
 * two are distinct nested types.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// データ / 週替わりイベントマスターリストAPI
/// </summary>
//[/game/eventstage/list/get/master/week/]の結果クラス.
public class SCAPI_WeekEventStageMaster : SCAPI_Base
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
        sc.createConnectPost_SID("/game/eventstage/list/get/master/week/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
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

        // Any RESULT other than 1 returns false, including 0 when the key is missing.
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
    /// One weekly event. enable_weekday and enable_flag arrive as plain Int32 values and nothing
    /// here interprets them.
    /// </summary>
    [Serializable]
    public class _WEEK_EVENT_STAGE_MASTER_DATA
    {
        public Int32 id;
        public Int32 enable_weekday;		// 何曜日に開催するか
        public String stage_name;
        public String chapter_title;
        /// <summary>
        /// JsonMapper matches fields by key, so declaring event_close_at apart from these times
        /// changes nothing in the parse.
        /// </summary>
        public Int64 event_start_at;		// イベント開始日時
        public Int64 event_end_at;			// イベント終了日時
        public Int32 enable_flag;			// 開催中フラグ(クエストセレクト画面上でランキング・報酬を見る為に参照するフラグ)
        public Int32 ip_flag;				// 購入対象
        public String banner_url;			// クエスト画面内バナー, スペシャルステー
        public Int32 banner_info_enable;	// クエスト画面内バナー リンク先表示
        public String banner_info_url;		// クエスト画面内バナー リンク先表示URL
        public String banner_info_link_url;	// ステージ選択画面右側のイベントバナークリックでジャンプするURL StageMaster.banner_info_link_url
        // SP自動発動スキル
        public List<Int32> sp_auto_skill_diver_ids;		// SP自動発動スキルを持つダイバーID
        // 限界突破
        public Int32 overlap_reinforce_lucky_flag;	// 限界突破
        // データ・ランキング開催期間
        public Int64 event_close_at;			// イベント非表示日時

        /// <summary>
        /// Per-player totals returned with the event master data.
        /// </summary>
        public Boolean isAllStageClear;		// すべてのステージがクリアされているか
        public Int32 playCountTotal;			// トータルの プレイ数
        // Event
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_ap;					// APイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_exp;					// EXPイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_coin;				// コインイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_mid;			// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_big;			// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate;		// ドロップ率イベント情報
    }
    // 結果データ
    [Serializable]
    public class WeekEventStageMasterListResult
    {
        public Int32 RESULT;
        /// <summary>
        /// Stays null if the reply has no WEEK_EVENT_STAGE_MASTER_LIST key.
        /// </summary>
        public List<_WEEK_EVENT_STAGE_MASTER_DATA> WEEK_EVENT_STAGE_MASTER_LIST;
        public String ACCESS_TOKEN_REGEN;
        public Int64 CURRENT_TIME;
    }
    #endregion
}
