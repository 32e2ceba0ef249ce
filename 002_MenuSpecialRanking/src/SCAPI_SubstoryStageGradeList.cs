using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// サブストーリーステージ グレードリスト
/// </summary>
//[/game/substory/list/grade/]の結果クラス.
public class SCAPI_SubstoryStageGradeList : SCAPI_Base
{
    //結果データ
    public static SubstoryStageGradeListResult Data = new SubstoryStageGradeListResult();

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;
        sc.createConnectPost_SID("/game/substory/list/grade/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
        // Clears the earlier RESULT when the request starts, so until Done replaces Data, readers
        // see 0 rather than a stale 1 or -1.
        Data.RESULT = 0;   // エラーなら-1がクライアント内部で決めてくるのでそれを防ぐ
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 結果取得
    /// </summary>
    /// <param name='res'>結果文字列</param>
    public override bool Done(string res)
    {
        // Replaces the whole object. Anyone holding the old Data keeps the old values. Only the
        // token, time and result code are forwarded.
        Data = JsonMapper.ToObject<SubstoryStageGradeListResult>(res);

        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        // Only 1 is success. No callbacks run here; the caller acts on the returned bool.
        if (Data.RESULT == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #region 渡されるデータ定義
    /// <summary>
    /// LitJson matches fields to JSON keys by exact name, so renaming a field stops it from being
    /// filled.
    /// </summary>
    [Serializable]
    public class _playConditionData
    {
        // 前提難易度
        public Int32 cond_clear_before_grade_stage;
        // 獲得キャラ := 図鑑解放
        public Int32 cond_get_diver_id;
        // リーダー設定あり
        public Int32 cond_leader_diver_id;
        public List<Int32> cond_leader_diver_ids;
        // 最大Lvキャラ
        public Int32 cond_lv_max_diver_id;
        // オーバーダイブキャラ
        public Int32 cond_overdive_diver_id;
        public Int32 cond_overdive_count;
    }
    [Serializable]
    public class _SUBSTORY_STAGE_GRADE_DATA
    {
        public Int32 stage_master_id;	// サブストーリーステージマスタID
        public Int32 stage_id;			// サブストーリーステージID
        public Int32 grade_type;		// 0:Normal 1:Hard 2:Hell
        public Int32 play_condition_id;
        public Int64 start_at;			// サブストーリーステージ開始日時
        public Int64 end_at;			// サブストーリーステージ終了日時
        public Int32 stage_attribution;	// 属性
        public String stage_name_sub;	// サブタイトル
        public String comment;			// コメント
        public Int32 use_ap;			// AP消費
        public Int32 get_coin;			// 入手コイン
        public Int32 get_rank_exp;		// 入手ランクEXP
        public Int32 get_diver_exp;		// 入手ダイバーEXP
        public String client_ai_file_name;	// 使用ai
        public String client_bg_file_name;	// 使用背景
        public Int32 continue_flag;		// CONTINUE 利用可能/不可能
        public Int32 continue_cost;		// CONTINUE 料金
        public Int32 clear_max;			// 最高クリア数
        public Int32 clear_max_disp_flag;	// 最高クリア数表示
        public String banner_url;		// クエスト画面内バナー
        public Int32 banner_info_enable;	// クエスト画面内バナー リンク先表示
        public String banner_info_url;		// クエスト画面内バナー リンク先表示URL
        public String banner_info_link_url;	// クエスト画面内バナー リンク先URL
        // スキルチャージチケット
        public Int32 skill_charge_ticket_enable_flag;		// コスト10のダイバースキルチャージチケットを使用可能か
        public Int32 skill_charge_ticket_limit_count;		// ダイバースキルチャージチケット上限数
        public Int32 skill_all_charge_ticket_limit_count;	// 全ダイバースキルチャージチケット上限数
        // SP自動発動スキル
        public List<Int32> sp_auto_skill_diver_ids;		// SP自動発動スキルを持つダイバーID
        public Int32 overlap_reinforce_lucky_flag;	// 限界突破
        // STAGE後ろstory
        public String scenario_title;	// 話のタイトル
        public String scenario_desc;	// 話の内容
        // Event
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_ap;					// APイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_exp;					// EXPイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_coin;				// コインイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate;			// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_mid;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_big;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_reward_rate;			// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_reward_rate_mid;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_reward_rate_big;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate_mid;	// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate_big;	// ドロップ率イベント情報
        /// <summary>
        /// This is null when the response omits it.
        /// </summary>
        public _playConditionData playConditionData;

        public Int32 playCount;	// プレイ数
        public Int32 clearCount;	// クリア数

        /// <summary>
        /// No initializer, so this is null when the key is absent, unlike the lists in
        /// SCAPI_StageInfo.StageInfo.
        /// </summary>
        public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus;	// アンロック条件
        public Boolean isStageUnlock;	// アンロックを解除されているか

        public String chapter_title;	// 話数(数字)
        /// <summary>
        /// As an Int32 this cannot hold null. A missing key leaves it 0.
        /// </summary>
        public Int32 use_ap_default;	// 元AP消費量 (Nullの場合は 普通のAP消費を利用する)
        // アイテムドロップリスト
        public List<Int32> reward_diver_id_list;	// ドロップリスト
    }
    // 結果データ構造.
    [Serializable]
    public class SubstoryStageGradeListResult
    {
        public Int32 RESULT;
        /// <summary>
        /// This is null when the key is absent, even with RESULT 1. Check it before iterating.
        /// </summary>
        public List<_SUBSTORY_STAGE_GRADE_DATA> SUBSTORY_STAGE_GRADE_LIST_DATA;

        public Boolean SUBSTORY_STAGE_SCENARIO_OPENING;
        public Boolean SUBSTORY_STAGE_SCENARIO_VIEW;
        
        public String ACCESS_TOKEN_REGEN;
        public Int64 CURRENT_TIME;
    }
    #endregion
}
