/*
 * Fetches the substory stage master list and keeps it in the static Data. Open posts the path with
 * the session id and access token, then resets Data.RESULT to 0 until the reply arrives. Done
 * replaces Data with the parsed reply and passes on the token, time and result code. It returns
 * true only when RESULT is 1.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

/// <summary>
/// サブストーリーステージ マスターリスト
/// </summary>
//[/game/substory/list/master/]の結果クラス.
public class SCAPI_SubstoryStageMasterList : SCAPI_Base
{
    //結果データ
    public static SubstoryStageMasterListResult Data = new SubstoryStageMasterListResult();

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        // Open reads the session id and access token from ServerClient at call time, so they must
        // already be current.
        sc = ServerClient.Instance;
        sc.createConnectPost_SID("/game/substory/list/master/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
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
        Data = JsonMapper.ToObject<SubstoryStageMasterListResult>(res);

        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        // Any other value returns false, including the 0 that a reply without RESULT parses to.
        // Data still holds that reply afterwards.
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
    /// One substory master entry as sent by the server. JsonMapper fills fields by matching key
    /// names, so renaming a field here stops it from being filled.
    /// </summary>
    [Serializable]
    public class _SUBSTORY_STAGE_MASTER_DATA
    {
        public Int32 stage_master_id;
        public String stage_name;
        public Int32 cond_main_stage_id;
        public Int32 cond_get_diver_id;
        public Int32 cond_lv_max_diver_id;
        public Int32 cond_overdive_diver_id;
        public Int32 cond_overdive_count;
        public String banner_url;
        public Int32 banner_info_enable;
        public String banner_info_url;
        public String banner_info_link_url;
        public Int64 start_at;
        public Int64 end_at;
        // 購入対象
        public Int32 ip_flag;				// クエストからの購入が可能か(true:リストに表示する,false:リストに表示しない)
        public Int32 order_no;				// 初期状態表示順
        /// <summary>
        /// Uses the unlock condition type declared in SCAPI_StageInfo.
        /// </summary>
        public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus;	// アンロック条件
        public Boolean isStageUnlock;	// アンロックを解除されているか
        public Boolean isAllStageClear;	// すべてのステージがクリアされているか
        public Int32 playCountTotal;	// プレイ数

        public String chapter_title;	// 話数(数字)
        // SP自動発動スキル
        public List<Int32> sp_auto_skill_diver_ids;		// SP自動発動スキルを持つダイバーID
    }
    // 結果データ構造.
    [Serializable]
    public class SubstoryStageMasterListResult
    {
        public Int32 RESULT;
        /// <summary>
        /// Stays null when the reply has no such key, since this field has no initializer.
        /// </summary>
        public List<_SUBSTORY_STAGE_MASTER_DATA> SUBSTORY_STAGE_MASTER_LIST_DATA;
        public String ACCESS_TOKEN_REGEN;
        public Int64 CURRENT_TIME;
    }
    #endregion
}
