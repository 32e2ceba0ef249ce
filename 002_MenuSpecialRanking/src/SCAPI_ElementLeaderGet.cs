/*
 * Reads the player's five attribute leaders. Open issues a GET carrying the session ID and access
 * token, and resets the stored result code. Done parses the reply and updates token, time and
 * result through the base helpers. On success it copies the five inventory IDs into
 * SaveData.Data.elementLeader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using LitJson;

public class SCAPI_ElementLeaderGet : SCAPI_Base {
    [Serializable]
    public class _USER_ATTRIBUTE_LEADER {
        public int diver_inventory_id_0;
        public int diver_inventory_id_1;
        public int diver_inventory_id_2;
        public int diver_inventory_id_3;
        public int diver_inventory_id_4;
    }

    [Serializable]
    public class ElementLeader {
        public int RESULT;
        public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }

    //結果格納
    public static ElementLeader Data = new ElementLeader();

    public override void Open() {

        sc = SingletonMonoBehaviour<ServerClient>.Instance;

        sc.createConnectGet("/user/attributeleader/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);

        // Only RESULT is reset while the request is pending; the rest of the previous reply stays
        // readable until Done replaces the whole Data object.
        Data.RESULT = 0;
    }

    public override bool Done(string res) {
        Data = JsonMapper.ToObject<ElementLeader>(res);

        //戻り値処理
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        // On success the list is rebuilt in slot order 0 to 4, replacing any earlier list. A
        // successful reply is expected to carry USER_ATTRIBUTE_LEADER, since its fields are read
        // directly.
        switch (Data.RESULT) {
            //通信成功
            case (int)GlobalDefine.ResultCode.SUCCESS:

                //要素リストを保存する
                SaveData.Data.elementLeader = new List<int> { Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_0,
                                                            Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_1,
                                                            Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_2,
                                                            Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_3,
                                                            Data.USER_ATTRIBUTE_LEADER.diver_inventory_id_4};

                return true;

            //通信失敗
            default:
                return false;
        }
    }
}
