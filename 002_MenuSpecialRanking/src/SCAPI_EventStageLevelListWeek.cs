/*
 * Fetches the grade list for event stages. Open sends a GET carrying the session ID, access token
 * and sc.currentStringParam, then resets the stored result code. Done replaces the static Data
 * with the parsed reply and forwards its token, time and result to the base helpers. The reply can
 * carry both weekly and term stage lists plus two scenario flags. The term subclass sends its
 * request through the same Done, so both requests share one Data and the later reply overwrites
 * the earlier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using LitJson;

public class SCAPI_EventStageLevelListWeek : SCAPI_Base {
    [Serializable]
    public class _EVENT_DATA {
        /// <summary>
        /// One instance per boosted value in the stage record below. Its on flag, validity window
        /// and effect amount are kept as the plain bool and ints mapped from the reply.
        /// </summary>
        public bool event_on;  //キャンペーン有無
        public int enable_data;  //有効年月日
        public int disable_data;  //無効年月日
        public int enable_time;  //有効時刻
        public int disable_time; //無効時刻
        public int effective_amount;   //効果量
    }

    [Serializable]
    public class _WEEK_EVENT_STAGE_GRADE_DATA
    {
        public int stage_id; // ステージID
        public int stage_master_id; // ステージマスタID
        public int grade_type;  // 難易度種別
        public int use_ap; // 消費する行動PT
        public int stage_attribution; // ステージ属性
        public int get_coin; // クリア時に獲得する戦利品
        public int get_rank_exp; // クリア時に獲得する経験値
        public int get_diver_exp; // クリア時にダイバーに加算する経験値
        public int reward_rate_id; // 報酬レートID（STATUSランク）
        public int reward_rate_id_event_mid; // お宝BOXドロップ率(BOX名・３桁以下テキスト表示枠に表示)
        public int reward_rate_id_event_big; // お宝BOXドロップ率(BOX名・１０桁以下テキスト表示枠に表示)
        public int treasure_box_drop_rate_id; // お宝BOXドロップ率ID(スキップ対象のBOXを落とす確率計算)
        public int treasure_box_drop_rate_id_event; // お宝BOXドロップ率ID(スキップ対象ではないBOXを落とす確率計算)
        public string client_ai_file_name; // クライアントAIファイル名
        public string banner_url; // バナーURL
        public int continue_flag; // ステージクリア後の挑戦回数を増やせるか
        public int continue_cost; // 無料回数を超過したクリア後の挑戦回数をさらに増やすために必要なコスト

        public int playCount;
        public int clearCount;

        public string stage_name; // ステージ名（JA）
        public string stage_name_ko; // ステージ名（KO）
        public string stage_name_en; // ステージ名（EN）

        public string chapter_title; // 大のステージ名（JA）
        public string chapter_title_ko; // 大のステージ名（KO）
        public string chapter_title_en; // 大のステージ名（EN）

        public string scenario_title; // シナリオ名（JA）
        public string scenario_desc; // シナリオ説明

        public List<int> reward_diver_id_list;
        
        // 獲得AP
        public _EVENT_DATA event_ap;
        // 獲得コイン
        public _EVENT_DATA event_coin;
        // 獲得経験値
        public _EVENT_DATA event_exp;
        // お宝BOXドロップ(確率レート)
        public _EVENT_DATA event_reward_rate_mid;
        // お宝BOXドロップ(確率レート)
        public _EVENT_DATA event_reward_rate_big;
        // お宝BOXドロップ率(BOX名・３桁以下テキスト表示枠に表示)
        public _EVENT_DATA event_treasurebox_drop_rate_mid;
        // お宝BOXドロップ率(BOX名・１０桁以下テキスト表示枠に表示)
        public _EVENT_DATA event_treasurebox_drop_rate_big;

        // 消費AP
        public int use_ap_default;

    }

    [Serializable]
    public class EventStageLevelListWeekResult {
        public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;

        public bool TERM_EVENT_SCENARIO_OPENING;
        public bool TERM_EVENT_SCENARIO_VIEW;

        /// <summary>
        /// Both lists are initialized empty, so code reading the initial Data before any reply sees
        /// empty lists instead of null.
        /// </summary>
        public List<_WEEK_EVENT_STAGE_GRADE_DATA> WEEK_EVENT_STAGE_GRADE_DATA = new List<_WEEK_EVENT_STAGE_GRADE_DATA>();
        public List<_WEEK_EVENT_STAGE_GRADE_DATA> TERM_EVENT_STAGE_GRADE_DATA = new List<_WEEK_EVENT_STAGE_GRADE_DATA>();
    }

    //結果格納
    public static EventStageLevelListWeekResult Data = new EventStageLevelListWeekResult();

    public override void Open() {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet("/game/eventstage/list/get/grade/week/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam );
        // Only RESULT is reset here; the earlier stage lists stay readable until Done swaps in the
        // new object.
        Data.RESULT = 0;
    }

    public override bool Done(string res) {
        // Token renewal is applied from the decoded ACCESS_TOKEN_REGEN.
        Data = JsonMapper.ToObject<EventStageLevelListWeekResult>(res);


        //戻り値処理
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        switch (Data.RESULT) {
            //通信成功
            case (int)GlobalDefine.ResultCode.SUCCESS:

                // Success does no further processing; callers read the lists straight from Data.
                return true;

            //通信失敗
            default:
                return false;
        }
    }
}
