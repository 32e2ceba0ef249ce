/*
 * Fetches the player's profile and mirrors it into SaveData. Open issues a GET with the session ID
 * and access token, and Done parses the reply into the static Data and updates time and token. On
 * RESULT 1 with an active connection, Done copies name, rank, experience, AP, stars and grade into
 * SaveData, then rebuilds stage flags from the last cleared stage. It derives the tutorial flags
 * from those stage flags and saves. The static helpers read the grade point list from the last
 * parsed Data, so they need a successful Done first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 0414

//========================================
// 
//========================================
public class SCAPI_UserProfile : SCAPI_Base
{
    // グレードポイント用
    [System.Serializable]
    public class _gradePointList
    {
        public int season_id;
        public int grade_point;
        public int grade_level;
        public int grade_rank;
        public long updated_at;
    }
    
    // マスター称号所持数
    [System.Serializable]
    public class _master_title_count
    {
        /// <summary>
        /// Per-kind title counts; getMaxCnt returns their sum, e.g. 2 + 1 + 0 + 0 + 0 + 0 = 3, not
        /// the largest one.
        /// </summary>
        public int Eighteen = 0;          // 18 聖牙
        public int AttributionRed= 0;     // 属性 赤
        public int AttributionBlue = 0;     // 属性 ブルー
        public int AttributionGreen = 0;     // 属性 グリーン
        public int AttributionLight = 0;     // 属性 ライト
        public int AttributionPurple = 0;     // 属性 パープル
        
        ///------------------------------------------
        /// @return プレイヤーの称号所持数の最大値。
        ///------------------------------------------
        public int getMaxCnt() { return Eighteen + AttributionRed + AttributionBlue + AttributionGreen + AttributionLight + AttributionPurple; }
    }
    
    // ランク
    [System.Serializable]
    public class _rankup_data
    {
        /// <summary>
        /// Sent as a double; Done truncates it to int when copying, e.g. 1520.7 becomes 1520.
        /// </summary>
        public double current_rank_exp_min;   // 現在の経験値の最小値
        public int remain_exp;          // 次ランクアップまでの必要経験値
        public int rankup_target_exp;     // 次ランクアップに必要な経験値
    }
    
    [System.Serializable]
    public class _USER_PROFILE
    {
        public int user_id;               // 13                  // ユーザーID
        public string user_name = string.Empty;         // "ジャイアントロボ"        // プレイヤー名
        public string language_code = "JA";       // "JA"                // 言語
        public string invite_code = string.Empty;        // "9555"             // シリアルコード
        public int rank = 1;                // 20                  // プレイヤーランク
        public int exp = 0;               // 0                   // プレイヤー経験値
        public int stage_clear;           // 1000                // ストーリークリア最終ステージ
        public int stage_unlocked;          // 1002                // ストーリー解放最終ステージ
        public int gacha_point;           // 10                   // ガシャポイント
        public int game_coin;             // 10000               // ゲームコイン
        public int ap;                  // 5                   // ゲームのAP数
        public int ap_max = 10;                // 10                  // ゲームのAP数許容最大値
        public long ap_recovery_at;         // 1409360088000       // AP回復時間
        public int ap_recovery_interval = 480;    // 480                 // AP回復間隔（分）
        public int friend_request_flag;     // 0                   // フレンド全体申請フラグ
        public int tutorial_flag;         // 0                   // チュートリアル消化フラグ
        public long last_login_at;           // 1409360088000       // 最終ログイン日時
        public int login_count_day_cons;    // 1                   // 
        public int login_count_day_accu;    // 5                   // 
        public long created_at;              // 1409360088000       // 作成日時
        public int cost = 28;                // 28                  // プレイヤーのコスト値
        public int diver_inventory_max = 50;     // 50                  // ダイバー枠拡張後の最大値
        public int friend_num_max = 10;			// フレンド最大数
        public _rankup_data rankup_data;
        
        public int total_stars;         // 所持スターの合計数
        public int season_id;       // グレードのシーズンID
        public string season_name;    // グレードシーズン名
        public int grade_level;       // 現在のグレードレベル
        public int grade_point;       // 現在のグレードポイント
        public int grade_rank;        //現在のグレードランク
        public _master_title_count master_title_count;    // マスター称号所持数
        /// <summary>
        /// Starts empty; GetValidPointList filters this list.
        /// </summary>
        public List<_gradePointList> gradePointList = new List<_gradePointList>();
    }

    [System.Serializable]
    public class UserProfile
    {
        public int RESULT;										// エラーコード
        public _USER_PROFILE USER_PROFILE;						// ユーザー情報
        public string ACCESS_TOKEN_REGEN;						// 次のAPI実行に必要なアクセストークン
        public long CURRENT_TIME;								// サーバー時刻(接続テストに利用してください。)
    }

    //--------------------

    public static UserProfile Data;
  
    public override void Open()
    {
        sc = ServerClient.Instance;
        sc.createConnectGet_SID("/user/profile/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }
    
    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<UserProfile>(res);
        UpdateTime(Data.CURRENT_TIME);
        // The regenerated token is applied before the result is checked, so it is kept even on
        // failure.
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
        {
        case 1:
            // With no active connection the reply still counts as success, but SaveData is left
            // untouched.
            if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                // プレイヤー情報のコピー
                SaveData.GameData target = SaveData.Data;
            
                target.UserName        = Data.USER_PROFILE.user_name;         // プレイヤー名
                target.INVITE_CODE     = Data.USER_PROFILE.invite_code;       // シリアルコード
                target.playerRank      = Data.USER_PROFILE.rank;              // プレイヤーランク
                target.rankupNowExp    = (int)Data.USER_PROFILE.rankup_data.current_rank_exp_min;  // 現在ランク経験値
                target.rankupRemainExp = Data.USER_PROFILE.rankup_data.remain_exp;          // 次ランクアップまでの必要経験値
                target.rankupNextExp   = Data.USER_PROFILE.rankup_data.rankup_target_exp;   // 次ランクアップに必要な経験値
                target.Exp             = Data.USER_PROFILE.exp;               // プレイヤー経験値
                target.friendMax       = Data.USER_PROFILE.friend_num_max;    // フレンド最大数
                target.partyCost       = Data.USER_PROFILE.cost;              // プレイヤーのコスト値
                target.ap              = Data.USER_PROFILE.ap;                // ゲームのAP数
                target.apMax           = Data.USER_PROFILE.ap_max;            // ゲームのAP数許容最大値
                target.ap_recovery_at  = Data.USER_PROFILE.ap_recovery_at;    // AP回復時間
                // Scaled by 1000 on copy, so the default 480 is stored as 480000.
                target.ap_recovery_interval = Data.USER_PROFILE.ap_recovery_interval * 1000;    // AP回復間隔（ミリ秒）

                target.TotalStars        = Data.USER_PROFILE.total_stars;    // 所持スター合計数
                target.GradeLevel        = Data.USER_PROFILE.grade_level;   // 現在のグレードレベル
                // Stores the sum of all title counts, not a maximum.
                target.MasterCnt   = Data.USER_PROFILE.master_title_count.getMaxCnt();   // マスター称号数

                // ストーリー進行度
                SaveData.UpdateStageInfo();
            
                // The loop below derives every stage flag from this value; with 3, stages 1 to 3
                // get CLEAR, stage 4 loses CHECK and gets OPEN, and stages 5 and up lose CLEAR.
                int _clear = Data.USER_PROFILE.stage_clear; //クリア済み最終ステージ
            
                // clearでクリア　openで選択可　それ以外は初期化
                for( int stage =1; stage <= SaveData.GetStageMax(); stage++ )
                {
                    if( stage <= _clear ) SaveData.SetStageFlag( stage, SaveData.FLAG.CLEAR );
                    else if( stage == _clear+1 )
                    {
                        //前回チェックフラグは消す
                        SaveData.ClearStageFlag( stage, SaveData.FLAG.CHECK );
                        // Only the stage right after the last clear is opened; later stages just
                        // have CLEAR removed, and their other flags stay as they were.
                        SaveData.SetStageFlag( stage, SaveData.FLAG.OPEN );
                    }
                    else SaveData.ClearStageFlag( stage, SaveData.FLAG.CLEAR );
                }
                //チュートリアル
                if( SaveData.IsClearStage( 3 ) ) {
                	// Checked after the stage loop, so the tutorial flags follow the server's
                	// cleared stage rather than older local flags.
                	SaveData.Data.bTutorialEnd = true;
                	SaveData.Data.bEnable18 = true;
                }
                else {
                	SaveData.Data.bTutorialEnd = false;
                	SaveData.Data.bEnable18 = false;
                }
                
                if( SaveData.IsClearStage( 1 ) )
                {
                	SaveData.Data.bFirstTutorialEnd = true;
                }
                else
                {
                	// Until stage 1 is cleared, the name copied from the profile above is blanked
                	// again.
                	SaveData.Data.UserName = string.Empty;
                }

                // チュートリアルガシャ
                SaveData.Data.bTutorialGacha = Data.USER_PROFILE.tutorial_flag > 0 ? true : false;
                
                // Persists the copied fields and flags, including bTutorialGacha, which the config
                // call's UpdatePatchFiles reads to split tutorial patch files from the rest.
                SaveData.Save();
            }
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// ユーザーの総評価グレードリストを取得
    /// プロダクション環境のため、シーズンIDが「1」の値を除外して返す
    /// </summary>
	public static List<_gradePointList> GetValidPointList()
	{
        // Drops every entry with season_id 1 and needs Data and its USER_PROFILE from a prior
        // Done; e.g. seasons 1, 2 and 3 yield the entries for 2 and 3.
        return Data.USER_PROFILE.gradePointList
				   .Where( _point => _point.season_id != 1 )
				   .ToList();
	}
	
	/// <summary>
	/// "すべてのシーズンで達成した"段位で最も高い値を取得
	/// </summary>
	public static int GetHighestGradeLevelAllOfSeason()
	{
        List<_gradePointList> pointList = GetValidPointList();
        // The count check returns 0 for an empty list, because Max on an empty sequence throws;
        // e.g. levels 4 and 7 give 7.
        return ( 0 < pointList.Count )
				? pointList.Max( _point => _point.grade_level )
				: 0;
	}
}
