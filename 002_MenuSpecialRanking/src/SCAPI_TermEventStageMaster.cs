/*
 * Fetches the master list of limited-term event stages into the static Data. Open posts the path
 * with the session id, the access token and, as the last segment, the current string parameter,
 * then resets Data.RESULT to 0. Done replaces Data with the parsed reply, passes on the token,
 * time and result code, and reports success only for RESULT 1. Each entry carries names in three
 * language variants, event times, key and shop-item settings, and several event records of the
 * SCAPI_EventStageLevelListWeek._EVENT_DATA type.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// 期間限定イベント マスターリスト
/// </summary>
//[/game/eventstage/list/get/master/term/]の結果クラス.
public class SCAPI_TermEventStageMaster : SCAPI_Base
{
    //結果データ
    public static TermEventStageMasterListResult Data = new TermEventStageMasterListResult();

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;
        // currentStringParam is read when Open runs, so it has to hold the intended value before
        // the call.
        sc.createConnectPost_SID("/game/eventstage/list/get/master/term/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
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
        Data = JsonMapper.ToObject<TermEventStageMasterListResult>(res);
        
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        // Example: RESULT 1 returns true and any other value returns false. In both cases Data has
        // already been replaced by this reply.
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
    /// One term event. JsonMapper fills only the fields whose names match the reply's keys.
    /// </summary>
    [Serializable]
	public class _TERM_EVENT_STAGE_MASTER_DATA {
        public Int32 id;
        public String stage_name;
        /// <summary>
        /// The _ko and _en variants arrive as separate keys beside the base name and title; nothing
        /// here picks between them.
        /// </summary>
        public String stage_name_ko;			//イベント名(韓国語)
        public String stage_name_en;			//イベント名(英語)
        public String chapter_title;
        public String chapter_title_ko;			//サブタイトル(韓国語)
        public String chapter_title_en;			//サブタイトル(英語)
        /// <summary>
        /// Start, end and close times all arrive as Int64 values.
        /// </summary>
        public Int64 event_start_at;			// イベント開始日時
        public Int64 event_end_at;				// イベント終了日時
        public Int64 event_close_at;			// イベント非表示日時
        public Int32 enable_flag;				// 開催中フラグ(ク エストセレクト画面上でランキング・報酬 を見る為に参照するフラグ)
        public Int32 ip_flag;					// 購入対象
        public String banner_url;				// クエスト画面内バナー、スペシャルステー
        public Int32 banner_info_enable;		// クエスト画面内バナー リンク先表示
        public String banner_info_url;			// クエスト画面内バナー リンク先表示URL
        public String banner_info_link_url;	// ステージ選択画面右側のイベントバナークリックでジャンプするURL StageMaster.banner_info_link_url
        public Int32 order_no;					// イベント表示順
        public Boolean isAllStageClear;		// すべてのステージがクリアされているか
        public Int32 playCountTotal;			// トータルの プレイ数
        // SP自動発動スキル
        public List<Int32> sp_auto_skill_diver_ids;		// SP自動発動スキルを持つダイバーID
        // 鍵
        public Int32 unlock_key_id;
        /// <summary>
        /// The lock settings sit beside the player's own key state: isKeyHold,
        /// key_item_inventory_id and key_item_amount.
        /// </summary>
        public Int32 unlock_key_flag;
        public Int32 unlock_key_shop_item_flag;		// アイテムショップから鍵アイテムを 取得可能かどうか
        public Int32 unlock_key_shop_item_id;			// アイテムショップから鍵アイテムを 取得可能な場合shop_item.id　・アイテムショップから鍵アイテムを 取得できない場合 0
        public Int32 unlock_key_shop_item_price;		// アイテムショップから鍵アイテムを取得する際に必要な価格設定
        public bool isKeyHold;							// 鍵保持フラグ
        public Int32 key_item_inventory_id;			// 鍵アイテム
        public Int32 key_item_amount;					// 鍵数
        // Event
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_ap;					// APイベント情報
        /// <summary>
        /// Each event field is a separate nested object parsed with the same type, and each is null
        /// when its key is absent.
        /// </summary>
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_exp;					// EXPイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_coin;				// コインイベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_mid;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_big;		// ドロップ率イベント情報
        public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate;		// ドロップ率イベント情報
	}
    // 結果データ構造.
    [Serializable]
    public class TermEventStageMasterListResult {
        public Int32 RESULT;
        /// <summary>
        /// Stays null if the reply lacks this key, since no initializer is given.
        /// </summary>
        public List<_TERM_EVENT_STAGE_MASTER_DATA> TERM_EVENT_STAGE_MASTER_DATA;
        public String ACCESS_TOKEN_REGEN;
        public Int64 CURRENT_TIME;
    }
    #endregion
	
}
