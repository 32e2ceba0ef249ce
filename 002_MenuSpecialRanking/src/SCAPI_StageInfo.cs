/*
 * Loads the player's stage state from /game/stage/get and copies it into SaveData. Open issues the
 * request with the session id and access token. Done parses the reply into the static Data and
 * passes on the time, token and result code. On a successful result with an active connection, it
 * clears SaveData's drop boxes, scores and friend list and refills them from the reply.
 * HasSubstoryQuest then uses the cached Data to answer whether any substory names a given main
 * stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using LitJson;

// [/game/stage/get/] の結果クラス.
public class SCAPI_StageInfo : SCAPI_Base
{
    //結果データ
    public static StageInfo Data;

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;

        sc.createConnectGet_SID("/game/stage/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<SCAPI_StageInfo.StageInfo>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            // When the connection is not active, the reply still counts as success but SaveData is
            // left untouched.
            if (ServerClient.Instance.ConnectActive)
            {
                // Each section is cleared before it is refilled, so entries absent from this reply
                // do not survive from an earlier call.
                SaveData.ClearDropBox();

                // Each flag above zero marks one slot: box1 to box4 go to slots 0 to 3 and
                // drop_complete goes to slot 4. Example: stage 12 with box2 flag 1 and
                // drop_complete 1 calls SetDropBox(12, 1) and then SetDropBox(12, 4).
                foreach (_USER_STATE_TREASUREBOX_LIST _dropbox in Data.USER_STATE_TREASUREBOX_LIST)
                {
                    if (_dropbox.treasure_box1_drop_flag > 0)
                    {
                        SaveData.SetDropBox(_dropbox.stage_id, 0);
                    }
                    if (_dropbox.treasure_box2_drop_flag > 0)
                    {
                        SaveData.SetDropBox(_dropbox.stage_id, 1);
                    }
                    if (_dropbox.treasure_box3_drop_flag > 0)
                    {
                        SaveData.SetDropBox(_dropbox.stage_id, 2);
                    }
                    if (_dropbox.treasure_box4_drop_flag > 0)
                    {
                        SaveData.SetDropBox(_dropbox.stage_id, 3);
                    }
                    if (_dropbox.drop_complete > 0)
                    {
                        SaveData.SetDropBox(_dropbox.stage_id, 4);
                    }
                }

                SaveData.ClearScoreInfo();

                foreach (_USER_STATE_SCORE_LIST _score in Data.USER_STATE_SCORE_LIST)
                {
                    // Stars and high score go across unchanged, one call per listed stage.
                    SaveData.SetScoreInfo(_score.stage_id, _score.stars, _score.high_score);
                }

                SaveData.Data.friendList.Clear();

                foreach (_GAME_FRIEND_STAGE_DATA _friendlist in Data.GAME_FRIEND_STAGE_DATA)
                {
                    // Every friend from the server becomes a FriendInfo with Type "friend". Some
                    // fields are renamed on the way: friend_list_id becomes FriendListID,
                    // friend_fb_id becomes FaceBookListID, user_stage_clear becomes ClearStageNo
                    // and last_play_at becomes PlayTime.
                    SaveData.FriendInfo clasFriend = new SaveData.FriendInfo();
                    clasFriend.Type = "friend";
                    clasFriend.UserName = _friendlist.user_name;
                    clasFriend.UserID = _friendlist.friend_user_id;
                    clasFriend.FriendListID = _friendlist.friend_list_id;
                    clasFriend.FaceBookListID = _friendlist.friend_fb_id;
                    clasFriend.Rank = _friendlist.user_rank;
                    clasFriend.DiverID = _friendlist.diver_id;
                    clasFriend.Level = _friendlist.diver_level;
                    clasFriend.Cost = _friendlist.diver_cost;
                    clasFriend.ClearStageNo = _friendlist.user_stage_clear;
                    clasFriend.PlayTime = _friendlist.last_play_at;
                    SaveData.Data.friendList.Add(clasFriend);
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public static Boolean HasSubstoryQuest(int stageNo)
    { 
        // Returns false before the first reply has been parsed and when RESULT is -1, so callers
        // need not check Data themselves.
        if (Data == null || Data.RESULT == -1)
            return false;

        // Returns true if at least one substory entry has stageNo as its cond_main_stage_id; an
        // empty list gives false.
        return Data.SUBSTORY_STAGE_LIST.Any(_sbstory => _sbstory.cond_main_stage_id == stageNo);
    }

    //API別クラス
    #region _GAME_FRIEND_STAGE_DATA
    [Serializable]
    public class _GAME_FRIEND_STAGE_DATA
    {
        /// <summary>
        /// Done copies only some of these fields into SaveData: the name, the user, list and
        /// Facebook ids, rank, diver id, level and cost, stage clear count and last play time. The
        /// rest stay in Data only.
        /// </summary>
        public Int32 user_rank;
        public Int32 user_exp;
        public Int32 user_stage_clear;
        public Int64 last_login_at;
        public Int64 last_play_at;
        public Int32 diver_inventory_id;
        public Int32 diver_id;
        public Int32 diver_attribution;
        public Int32 diver_cost;
        public Int32 diver_rarity;
        public String diver_name;
        public Int32 diver_level;
        public Int32 diver_exp;
        public Int32 diver_attack;
        public Int32 diver_life;
        public Int32 diver_heal;
        public Int64 friend_list_created_at;
        public Int32 friend_list_id = 2;
        public Int32 friend_user_id = 2;
        public string friend_fb_id = string.Empty;
        public string user_name = string.Empty;
    }
    #endregion

    #region _USER_STATE_TREASUREBOX_LIST
    /// <summary>
    /// Drop state for one stage; Done turns it into up to five SaveData slots.
    /// </summary>
    public class _USER_STATE_TREASUREBOX_LIST
    {
        public Int32 stage_id;					//ステージ情報.
        public Int32 drop_complete;				//ドロップ完了.
        public Int32 treasure_box1_drop_flag;	//箱０.
        public Int32 treasure_box2_drop_flag;	//箱１.
        public Int32 treasure_box3_drop_flag;	//箱２.
        public Int32 treasure_box4_drop_flag;	//箱３.
    }
    #endregion

    #region _USER_STATE_SCORE_LIST
    /// <summary>
    /// One stage's stars and high score, passed straight to SaveData.SetScoreInfo.
    /// </summary>
    public class _USER_STATE_SCORE_LIST
    {
        public Int32 stage_id;		// ステージ情報
        public Int64 high_score;	// ハイスコア
        public Int32 stars;			// スター
    }
    #endregion

    #region _FRIEND_HIGH_SCORE_RANKING_DATA
    public class _FRIEND_HIGH_SCORE_RANKING_DATA
    {
        public Int32 stage_id;
        public Int32 ranking;
    }
    #endregion

    #region _stageUnlockConditionStatus
    /// <summary>
    /// One unlock condition and whether it is met. The substory master and grade list results reuse
    /// this type.
    /// </summary>
    public class _stageUnlockConditionStatus
    {
        public String cond_text;		// 条件の文章
        public bool cond_clear;			// クリア状況
    }
    #endregion

    #region _SUBSTORY_STAGE_LIST
    /// <summary>
    /// HasSubstoryQuest matches entries on cond_main_stage_id.
    /// </summary>
    public class _SUBSTORY_STAGE_LIST
    {
        public Int32 stage_master_id;
        public String stage_name;
        public Int32 cond_main_stage_id;
        public String banner_url;
        public int playCount;
        public List<_stageUnlockConditionStatus> stageUnlockConditionStatus;
        public bool isStageUnlock;
        public String character_name;
    }
    #endregion

    #region StageInfo
    public class StageInfo
    {
        // Model
        public Int32 RESULT;
        public Int32 USER_STAGE_CLEAR;
        /// <summary>
        /// These initializers give Done and HasSubstoryQuest empty lists to loop over when a key is
        /// missing from the reply, because the parser sets only the fields it finds.
        /// </summary>
        public List<_USER_STATE_TREASUREBOX_LIST> USER_STATE_TREASUREBOX_LIST = new List<_USER_STATE_TREASUREBOX_LIST>();
        public List<_GAME_FRIEND_STAGE_DATA> GAME_FRIEND_STAGE_DATA = new List<_GAME_FRIEND_STAGE_DATA>();
        public List<_USER_STATE_SCORE_LIST> USER_STATE_SCORE_LIST = new List<_USER_STATE_SCORE_LIST>();
        public List<_FRIEND_HIGH_SCORE_RANKING_DATA> FRIEND_HIGH_SCORE_RANKING_DATA = new List<_FRIEND_HIGH_SCORE_RANKING_DATA>();
        public List<_SUBSTORY_STAGE_LIST> SUBSTORY_STAGE_LIST = new List<_SUBSTORY_STAGE_LIST>();
        public String ACCESS_TOKEN_REGEN;
        public Int64 CURRENT_TIME;
    }
    #endregion
}
