/*
 * Loads the gacha lineup and the player's gacha point and ticket balances. Open discards the
 * previous result and sends a GET carrying the session ID and access token. Done replaces Data
 * with the parsed reply and forwards time, token and result to the base helpers. The static
 * helpers then read or adjust Data. They look entries up in GACHA_LIST by gacha_type, and consult
 * the single GACHA_NORMAL and GACHA_RARE fields only when GACHA_LIST is null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using LitJson;

public class SCAPI_GachaList : SCAPI_Base {
    [Serializable]
    public class _GACHA_DATA {
        public int id;
        public int gacha_type;
        public int gacha_payment_method;
        public string gacha_name;
        public int gacha_play_limit_count;
        public int gacha_play_count_multiple;
        public int gacha_first_play_once_sale_flag;
        public int gacha_first_play_multiple_sale_flag;
        public int gacha_play_price_once;
        public int gacha_play_price_multiple;
        public int gacha_play_price_once_first_sale;
        public int gacha_play_price_multiple_first_sale;
        public int gacha_play_special_count;
        public int gacha_play_special_count_cond;
        public int gacha_bonus_item_flag;
        public int gacha_bonus_item_limit_count;
        public int gacha_ticket_usable;
        public int gacha_ticket_only_flag;
        public long gacha_start_at;
        public long gacha_end_at;
        public string gacha_banner_url;
        public string gacha_banner_link_url;

        /// <summary>
        /// isFirstPlayOnce and isFirstPlayMultiple are the flags that SetFirstPlayOnce and
        /// SetFirstPlayMultiple clear locally.
        /// </summary>
        public bool isFirstPlayOnce;
        public int gachaPlayCountOnce;
        public bool isFirstPlayMultiple;
        public int gachaPlayCountMultiple;
        public int gacha_display_order;//0:ふつう 1:表示 2:表示「NEW!」
        public int user_ticket_amount;
        public int gacha_ticket_view_type;
        public int gacha_ticket_id;
        public int gacha_ticket_amount;
        public string gacha_ticket_name;
        public int gacha_ticket_icon;
        public int is_step_show;
        public int step_max;
        public int step_current;
    }

    [Serializable]
    public class GachaListResult {
        public int RESULT;
        public int GACHA_POINT_BALANCE;
        public int GACHA_TICKET_AMOUNT;
        public _GACHA_DATA GACHA_NORMAL;
        public _GACHA_DATA GACHA_RARE;
        public _GACHA_DATA GACHA_NORMAL_EVENT;
        public _GACHA_DATA GACHA_RARE_EVENT;
        public List<_GACHA_DATA> GACHA_LIST = new List<_GACHA_DATA>();
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    //結果格納
    public static GachaListResult Data = new GachaListResult();

    //create API and Connect
    public override void Open() {
        // Replacing Data first drops the previous lineup, so helpers see an empty GACHA_LIST until
        // the reply arrives.
        Data = new GachaListResult();
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID( "/gacha/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }

    //接続後処理
    public override bool Done(string res) {
        Data = JsonMapper.ToObject<GachaListResult>( res );

        //戻り値処理
        UpdateTime   (Data.CURRENT_TIME);
        UpdateToken  (Data.ACCESS_TOKEN_REGEN);
        ResultCode   (Data.RESULT);

        switch (Data.RESULT) {
            //通信成功
            case 1:
                if (!sc.ConnectActive) { return true; }
                return true;

            default:
                return false;
        }
    }

    public static int GetNormalGachaPlayCount() {
        // Returns how many single normal plays the balance in SaveData.Data.GachaPoint covers,
        // using integer division: 250 points at a single price of 100 gives 2. A price of 0 is
        // treated as 1, so the whole balance is returned. If Data is not a successful result or no
        // normal entry is found, the answer is 0. A non-null GACHA_LIST without a normal entry
        // also gives 0, because GACHA_NORMAL is then not consulted.
        if (Data != null && Data.RESULT == (int)GlobalDefine.ResultCode.SUCCESS) {
            _GACHA_DATA data = null;
            if (Data.GACHA_LIST != null) {
                data = Data.GACHA_LIST.Find(x => x.gacha_type == (int)Def.GACHA_TYPE.NORMAL);
            } else {
                if (Data.GACHA_NORMAL != null) {
                    data = Data.GACHA_NORMAL;
                }
            }
            if (data != null) {
                var normalGachaPrice = data.gacha_play_price_once;
                if (normalGachaPrice == 0) normalGachaPrice = 1;
                return SaveData.Data.GachaPoint / normalGachaPrice;
            }
        }
        return 0;
    }

    public static void SetFirstPlayOnce() {
        // Clears isFirstPlayOnce on every rare and step entry and leaves normal entries as they
        // are; without a GACHA_LIST, only GACHA_RARE is updated.
        if (Data.GACHA_LIST != null) {
            Data.GACHA_LIST.FindAll(x => x.gacha_type == (int)Def.GACHA_TYPE.RARE ||
                                         x.gacha_type == (int)Def.GACHA_TYPE.STEP)
                           .ForEach(x => x.isFirstPlayOnce = false);
        } else {
            if (Data.GACHA_RARE != null) {
                Data.GACHA_RARE.isFirstPlayOnce = false;
            }
        }
    }

    public static void SetFirstPlayMultiple() {
        // Same selection as SetFirstPlayOnce, applied to the multiple-play flag.
        if (Data.GACHA_LIST != null) {
            Data.GACHA_LIST.FindAll(x => x.gacha_type == (int)Def.GACHA_TYPE.RARE ||
                                         x.gacha_type == (int)Def.GACHA_TYPE.STEP)
                           .ForEach(x => x.isFirstPlayMultiple = false);
        } else {
            if (Data.GACHA_RARE != null) {
                Data.GACHA_RARE.isFirstPlayMultiple = false;
            }
        }
    }

}
