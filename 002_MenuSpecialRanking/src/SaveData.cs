/*
 * Keeps the player's local save as one static GameData object, read and written as JSON through
 * LitJson, with static helpers that read and change it. The first read of Data runs Load, which
 * parses the file. When the file is missing, unreadable or empty, Load builds a fresh save through
 * CreateSaveFile. It then steps older version numbers forward in CheckVersion. Helpers change the
 * shared object in memory, and only Save (also called at the end of CreateSaveFile) writes it
 * back. CreateSaveFile and InitDiverList put a dummy diver at list slot 0, so party slots and
 * index helpers treat index 0 as empty.
 */
using System;
using System.IO;
using System.Collections.Generic;

using LitJson;
using UnityEngine;

public class SaveData 
{
    public static int DIVER_FRAME_BUY_NUM = 5;
    /// <summary>
    /// Version stamped on new saves. CheckVersion raises any lower stored version up to this one,
    /// one step at a time.
    /// </summary>
    private const int CURRENT_VERSION = 3;
    
    #region
    /// <summary>
    /// The integer values line up with stored save version numbers, so CheckVersion can cast
    /// data.version to this enum and pick the step to run.
    /// </summary>
    public enum VersionLevel
    {
        ALPHA = 1,
        BETA = 2,
        GAMMA = 3,
        DELTA = 4,
        EPSILON = 5,
        ZETA = 6,
        ETA = 7,
        THETA = 8,
        IOTA = 9,
        KAPPA = 10,
        LAMBDA = 11,
        MU = 12,
        NU = 13,
        XI = 14,
        OMICRON = 15,
        PI = 16,
        RHO = 17,
        SIGMA = 18,
        TAU = 19,
        UPSILON = 20,
        PHI = 21,
        CHI = 22,
        PSI = 23,
        OMEGA = 24
    }
    #endregion
    
    /// <summary>
    /// Everything in this class is written to disk. Save serializes the object with
    /// JsonMapper.ToJson and Load rebuilds it with JsonMapper.ToObject, so renaming a public field
    /// changes the JSON key and old files lose that value.
    /// </summary>
    [Serializable]
    public class GameData
    {
        /// <summary>
        /// New objects start at the current version. An object read from an older file carries its
        /// stored number until CheckVersion raises it.
        /// </summary>
        public int            version = CURRENT_VERSION;          /// セーブバージョン
        public int            playerRank;           ///プレイヤーランク
        public int            playerRankMax;        ///プレイヤーランク
        public int            rankupNowExp;         ///ランクアップ経験値（獲得時・消費前）
        public int            rankupRemainExp;      ///ランクアップ経験値（使用後）
        public int            rankupNextExp;        ///ランクアップ次の経験値
        public int            partyCost;  ///ポケパーティーコスト
        /// <summary>
        /// Bit set built from SYSTEM_FLAG values. Read and change it only through TestFlag, SetFlag
        /// and ClearFlag.
        /// </summary>
        public int            systemFlag;  ///システムフラグ
        /// <summary>
        /// Bit set built from DEBUG_FLAG values. TestDebugFlag reads it only when the server
        /// client's DebugOption is on.
        /// </summary>
        public int            debugFlag;  ///デバッグフラグ
        /// <summary>
        /// Holds each DiverID once, in the order it was first added until SortGetDiverList sorts
        /// it. CheckNewDiverID treats any ID missing from this list as new.
        /// </summary>
        public List<int>      get_diver_list = new List<int>();  /// ダイバー図鑑フラグ
        public double         playTimeNow;          /// プレイ時間
        /// <summary>
        /// Stage number here means the running StageNo that UpdateStageInfo assigns, not the index
        /// inside an area.
        /// </summary>
        public int            selectStageNo = 1;    /// ユーザ選択中ステージ番号
        public List<AreaInfo> areaList = new List<AreaInfo>();      /// エリア一括情報
        
        public double         apTime;               /// APリカバリータイマー.
        public double         ap_recovery_interval; /// apリカバリーの間隔.
        public double         ap_recovery_at;       /// 前回アップデート分.

        public int            USER_ID;/// XP用ユーザーID.
        public string         UserName = string.Empty;/// 自分の名前.
        
        public string         INVITE_CODE = string.Empty;/// 招待コード.
        
        public int            FriendSortID = 9;/// フレンド表示時のソート.

        public bool           canLobiRecord = true;/// Lobi記録してよしのフラグ.
        public bool           isLobiRecordPermit = false;/// LOBI記録して良しと返事するかのフラグ.

        /// <summary>
        /// Indexed by VOLUME_ID, with one entry for each of the three channels once AddVolume has
        /// run. An empty list means volumes were never set up (see IsInitVolume).
        /// </summary>
        public List<int>      volume = new List<int>();            /// ボリューム設定
        
        public int            ap;                                  /// AP.
        public int            apMax; 
        public int            friendMax;/// フレンド登録最大個数.
        public int            Exp;                                 ///  所持経験値
        public int            Money;                               /// 所持コイン
        public int            GachaPoint;                          /// 所持ガチャポイント    
        public int            GiftPoint;   /// 所持DCプレゼント
        public int            BuyPoint;   /// 所持DC購入
        public int            CardMax;              /// 所持カード枠数
        public int            CardFrameMax;              /// 最大到達カード枠数
        public int            setGoddess;           /// セットしている女神ID
        public int            TotalStars;
        
        public int            ExChangePoint;   /// EXチケット

        public List<PartyInfo>  partySets = new List<PartyInfo>();/// パーティ構成情報.
        /// <summary>
        /// Index into partySets of the party in use. RequestPartyAllUpdate sends that party's
        /// party_id last.
        /// </summary>
        public int             partyIndex;/// 現在の編成表.
        /// <summary>
        /// Slot 0 holds the dummy diver made by CreateDiver(0). The real diver count is Count - 1,
        /// and party slots store indices into this list.
        /// </summary>
        public List<DiverInfo>  diverList = new List<DiverInfo>(); /// ダイバーフレーム情報.
        public List<FriendInfo> friendList = new List<FriendInfo>();  /// フレンド情報.
        public List<FriendInfo> noticeList = new List<FriendInfo>();  /// 申請情報.
        public List<GoddessInfo>goddessList = new List<GoddessInfo>();   /// 女神アイテム一括情報
        public List<FriendInfo> cooperatorList = new List<FriendInfo>();/// 協力ダイバーの情報.
        public List<ItemInfo>   itemList = new List<ItemInfo>();/// アイテム一覧.
        public List<PresentInfo>presentList = new List<PresentInfo>();/// プレゼント（メールBOX）一覧.
        public List<string>     patchFileList = new List<string>();
        public bool             bUpdateLoginCount;  ///LOGINボーナスの取得判断フラグ
        public int              LoginBonusCount;       ///LOGINボーナス取得済みかのフラグ
        public int              LoginBonusTotalCount;  ///LOGINボーナス取得済み総数
        public int              PresentListCount;     ///プレゼント回数をカウントしておく
        public bool             bSwitchPramTab;///ステータスの切り替えボタンが押されたかどうか？
        public bool             bTutorialEnd;///チュートリアルをクリアしたか？
        public bool             bFirstTutorialEnd;///最初のチュートリアルをクリアしているか？
        public bool             bTutorialGacha;///チュートリアルガチャを引いたか?
        public List<Achievement> achievementList = new List<Achievement>();
        public bool             bEnable18;
        
        public int             GradeLevel;/// ランクIDを保存.
        public List<int>       pu_gachaIdList = new List<int>();
        public List<int>       pu_stageMasterIdList = new List<int>();

        public bool             isShownRankingTutorial = false;/// ランキングチュートリアル表示したか.
        public int              rankingStageUnlockUesrRank;/// アンロック予定のランキングステージ
        /// <summary>
        /// With rankingStageUnlockUesrRank at 0, as CreateSaveFile sets it, this is true for any
        /// rank of 0 or more. Setting it to 20 keeps it false until playerRank reaches 20.
        /// </summary>
        public bool isUnlockMasters { get { return rankingStageUnlockUesrRank <= this.playerRank; } }//アンロックになるランク

        public int friend_invite_flag = 0;/// フレンド招待状況. 0: 無し　1: 対象者 2: 被招待者.

        public int             serial_code_flag = 0;/// シリアルコード使用フラグ.

        public string webview_url_grade = null;/// webviewダウンロードページのURL.

        public int             MasterCnt;          ///  マスターダイバーを届けた回数
        
        public bool isFirstDownloadComplete = false;/// ファーストダウンロードが完了しているか.
        
        public bool isUnity5AssetBundleDownloadComplete = false;/// Unity5用アセットバンドルのダウンロードが完了しているか.
        
        public bool bSortOrder = false;//  ソート系
        /// <summary>
        /// Starts at StrFilterAll ("1"), which CreateSaveFile also restores. saveSortParam
        /// overwrites it from the diver inventory menu.
        /// </summary>
        public string ElementSortFilter = SaveData.StrFilterAll;
        public string RaritySortFilter = SaveData.StrFilterAll;
        public string CategorySortFilter = SaveData.StrFilterAll;
        public int SortType = 1;
        public string resumeEvent = string.Empty;//例：「ホロビすたーぶらす'いべんと'開催中！」
        public string eventTitle = string.Empty;
        
        public bool bSaleExShop;                                 /// 交換所セールフラグ
        public List<ExchangeItemInfo>   ExchangeItemList = new List<ExchangeItemInfo>();    ///  交換所セール商品リスト
        /// <summary>
        /// Five entries, one for each element index accepted by GetElementLeader and
        /// UpdateElementLeader. Entries hold diver inventory IDs, where 0 is none and -1 is skipped
        /// by CheckLeaderInDiverIndex.
        /// </summary>
        public List<int> elementLeader = new List<int> { 0, 0, 0, 0, 0 };/// 属性リーダー
        public List<int>       specialStageList = new List<int>();/// エクストラステージフラグリスト
        public InvitedInfo     invitedInfo      = new InvitedInfo();        // invite_code_flag 受け取ったinvite_codeのフラグ。1のとき、存在する。存在したら、stringの項目にtokenが入っている
        public string          NoticeUpdateTime = string.Empty;
    }
    
    /// パーティ構成情報クラス.
    public class PartyInfo
    {
        /// <summary>
        /// Each slot holds an index into GameData.diverList, and 0 means an empty slot because
        /// index 0 is the dummy diver. DeleteDiverIndex shifts these values when a diver is
        /// removed.
        /// </summary>
        public int[] partys = new int[4];/// パーティ番号.(0-3: 4ダイバー)
        public int party_id;/// パーティID.
        
        /// <summary>
        /// Sets all four slots to 0, so a new party starts fully empty.
        /// </summary>
        public PartyInfo() {
            for(int i = 0; i < 4; i++) {
                partys[i] = 0;
            }
        }
        ~PartyInfo() {}
    }
    
    /// ダイバー情報（所持ダイバー）.
    public class DiverInfo
    {
        public int DiverID;/// 基準ダイバーID.
        public int Level;/// レベル.
        public int Exp;/// 経験値.
        public int hp;/// 基礎＋レベル体力値.
        public int atk;/// 基礎＋レベル攻撃力.
        public int heal;/// 基礎＋レベル回復力.
        public int SkillLevel;/// スキルレベル.
        public int overlap_count;              /// 重なり数.
        public int Flag;/// フラグ.
        public int InventoryDID;/// インベントリにおけるID.
        /// <summary>
        /// AddDiver makes this grow strictly: each diver added through it gets a value above every
        /// CreatedAt already in diverList.
        /// </summary>
        public double CreatedAt;/// フィルター時の並び順情報提供用の値。1970/01/01 UTC からのミリ秒.
        public bool bNew;/// 新規ダイバー.
        public bool bLock;/// バーチャルダイバーの判定.
        
        public int             diver_life_promote;              /// ダイバー個人の体力プラス値.
        public int             diver_attack_promote;              /// ダイバー個人の攻撃力プラス値.
        public int             diver_heal_promote;              /// ダイバー個人の回復力プラス値.
        public int             diver_param_promote_count; /// ダイバー個人のステータス上昇補正回数.
        public int             diver_param_promote_reset_count; /// リセットした回数。再リセット回数を制限にかけた後に必要.
        public int             param_promote_limit_count;    /// パラメータを強化する上限回数.(リーダ素材で 5追加.)

        public int             diver_max_level;
        public int             diver_max_level_over; /// レベルの追加増加値。成長を促す
        public int             diver_max_level_over_limit; /// 最大レベル追加限界値
        
        ~DiverInfo() {}
        
        /// <summary>
        /// Copies stats, level, skill, flags for new and lock, and all promote and max-level fields
        /// from info. Flag, InventoryDID and CreatedAt are not copied, so the target keeps its own
        /// values for those.
        /// </summary>
        public void Copy(DiverInfo info) {
            this.DiverID = info.DiverID;
            this.Level = info.Level;
            this.Exp = info.Exp;
            this.hp = info.hp;
            this.atk = info.atk;
            this.heal = info.heal;
            this.SkillLevel = info.SkillLevel;
            this.bNew = info.bNew;
            this.bLock = info.bLock;
            this.overlap_count = info.overlap_count;
            this.diver_life_promote = info.diver_life_promote;
            this.diver_attack_promote = info.diver_attack_promote;
            this.diver_heal_promote = info.diver_heal_promote;
            this.diver_param_promote_count = info.diver_param_promote_count;
            this.diver_param_promote_reset_count = info.diver_param_promote_reset_count;
            this.param_promote_limit_count = info.param_promote_limit_count;
            this.diver_max_level = info.diver_max_level;
            this.diver_max_level_over = info.diver_max_level_over;
            this.diver_max_level_over_limit = info.diver_max_level_over_limit;
        }
    }

    ///フレンド情報.
    public class FriendInfo
    {
        /// <summary>
        /// Compared with "guest" by CheckGuest. RegistFriendList changes it to "friend" when it
        /// moves a guest into the friend list.
        /// </summary>
        public string               Type;
        public string               UserName;
        public int                  UserID;/// ユーザID.
        public int                  FriendListID;
        public int                  ListID;
        public int                  Rank;
        public int                  DiverID;            /// 基準ダイバーID.
        public int                  Level;              /// レベル.
        public int                  SkillLevel = 1;         /// スキルレベル.
        public int                  Cost;
        public int                  ClearStageNo;
        public double               PlayTime;
        
        public string               FaceBookListID;
        public int                  GachaPoint;         /// 所持ガチャポイント    
        public int                  TotalStars;
        public int                  InventoryDID;          /// ダイバーの情報表示で使っているのでリーダーとしてのデータで利用.
        
        public int                  LifePromote;            /// ダイバー個人の体力プラス値.
        public int                  AttackPromote;            /// ダイバー個人の攻撃力プラス値.
        public int                  HealPromote;            /// ダイバー個人の回復力プラス値.
        public int                  ParamPromoteCount;
        public int                  OverlapCount;            /// 重なり数.

        public int                  MasterCnt;          ///  マスターダイバーを届けた回数
        public int                  GradeLevel;                  /// プレーヤーのランク
        
        public FriendInfo()
        {
        }

        /// <summary>
        /// Copies identity, diver, promote and grade fields from info. ListID and ParamPromoteCount
        /// are not copied and keep the target's own values.
        /// </summary>
        public void Copy(FriendInfo info)
        {
            this.Type = info.Type;
            this.UserName = info.UserName;
            this.UserID = info.UserID;
            this.FriendListID = info.FriendListID;
            this.Rank = info.Rank;
            this.PlayTime = info.PlayTime;
            
            this.DiverID = info.DiverID;
            this.Level = info.Level;
            this.Cost = info.Cost;
            this.ClearStageNo = info.ClearStageNo;
            
            this.FaceBookListID = info.FaceBookListID;
            this.GachaPoint = info.GachaPoint;
            
            this.SkillLevel = info.SkillLevel;
            this.TotalStars = info.TotalStars;
            this.InventoryDID = info.InventoryDID;
            this.LifePromote = info.LifePromote;
            this.HealPromote = info.HealPromote;
            this.AttackPromote = info.AttackPromote;
            this.OverlapCount = info.OverlapCount;
            
            this.GradeLevel = info.GradeLevel;
            this.MasterCnt = info.MasterCnt;
        }
    }

    /// 女神アイテム情報（所持女神）.
    public class GoddessInfo
    {
        public int GoddessID;/// 基準ダイバーID.
        public int Level = 1;/// 女神レベル.
        public int Closeness;/// 親密度.
        public int Exp;/// 経験値.
        public int Luck;/// 幸運値.
        public int InventoryGID;/// インベントリにおけるID.
    }
    
    /// ステージ情報.
    public class StageInfo
    {
        public int Flag;                        /// フラグ情報.
        public int StarNum;                     /// 獲得星数.
        public long HighScore;                  /// ハイスコア.
        public int DropFlag;// 取得したドロップアイテム.
        /// <summary>
        /// Set by UpdateStageInfo as a running number across all areas, starting at 1. Lookups by
        /// stage number such as Stage(int) and SetStageFlag match on this field.
        /// </summary>
        public int StageNo;// ステージ番号.常に連番.
        /// <summary>
        /// Zero-based position inside the area. Stage(AreaInfo, int) matches on this field, and
        /// UpdateStageInfo uses it to find existing entries when renumbering.
        /// </summary>
        public int Index;// ステージ番号.エリア内の番号.Mapの定義と同じ.
    }

    /// エリア情報.
    public class AreaInfo
    {
        public int ID;
        /// <summary>
        /// Read by GoddessPiece and changed by AddGoddessPiece through a pieceType of 1 to 6. Other
        /// pieceType values are ignored.
        /// </summary>
        public List<StageInfo> Stage = new List<StageInfo>();
        
        public int GoddessID;/// 最終的に獲得する女神ID.
        public int PieceCount1;/// 女神のかけらの所持数１.
        public int PieceCount2;/// 女神のかけらの所持数２.
        public int PieceCount3;/// 女神のかけらの所持数３.
        public int PieceCount4;/// 女神のかけらの所持数４.
        public int PieceCount5;/// 女神のかけらの所持数５.
        public int PieceCount6;/// 女神のかけらの所持数６.
        public int PieceCompleteCount; /// 最終的にクリアしたステージ
    }

    /// アイテムのＩＤ.
    public enum ITEM_ID
    {
        NONE        = 0,
        AP_HEAL     = 1001,
        GACHA_TICKET= 1002,
        DIVER_FRAME = 1003,
        CONTINUE    = 1004,
        AP_HEAL_HALF= 1005,
        SKILL_CHARGE= 1006,
        SKILL_CHARGE_ALL = 1007,
        
        /// <summary>
        /// Members after this one without a value count up by one, so STAGE_UNLOCK_KEY_002 is 2002
        /// and STAGE_UNLOCK_KEY_010 is 2010.
        /// </summary>
        STAGE_UNLOCK_KEY_001 = 2001,
        STAGE_UNLOCK_KEY_002,
        STAGE_UNLOCK_KEY_003,
        STAGE_UNLOCK_KEY_004,
        STAGE_UNLOCK_KEY_005,
        STAGE_UNLOCK_KEY_006,
        STAGE_UNLOCK_KEY_007,
        STAGE_UNLOCK_KEY_008,
        STAGE_UNLOCK_KEY_009,
        STAGE_UNLOCK_KEY_010,
    }

    /// ステージ.
    public enum STAGE
    {
        TUTORIAL_END = 3,
    }

    /// システムフラグ.
    public enum SYSTEM_FLAG
    {
        /// <summary>
        /// Each member is a single bit: 1, 2, 4, 8, 16 and 32. Several can be stored together in
        /// GameData.systemFlag.
        /// </summary>
        NONE       = 0,
        MUTE_BGM   = 1 << 0,
        MUTE_SE    = 1 << 1,
        MUTE_VOICE = 1 << 2,
        HIDE_ATB   = 1 << 3,
        LOW_SPEC   = 1 << 4,
        MUTE_BANK  = 1 << 5,
    }

    /// デバッグフラグ.
    public enum DEBUG_FLAG
    {
        NONE        = 0,
        ENEMY_BREAK = 1 << 0,
        GEM_WL      = 1 << 1,
        GAME_CLEAR  = 1 << 2,
    }

    /// ボリューム設定項目.
    public enum VOLUME_ID
    {
        BGM   = 0,
        SE    = 1,
        VOICE = 2,
        /// <summary>
        /// Number of channels, not a channel. AddVolume loops from 0 up to this value to fill one
        /// entry per channel.
        /// </summary>
        COUNT = 3,
    }
    
    /// <summary>
    /// Default value for the three sort filter strings, used both by field initializers and by
    /// CreateSaveFile.
    /// </summary>
    const string StrFilterAll = "1";

    /// アイテム情報.
    public class ItemInfo
    {
        public int ID;/// インベントリID.
        public string Type;/// Type　kgr：コイン　gpo：ガチャポ　itm：アイテム　ext：EXチケット　dv：ダイバー　dvf：ダイバーフレーム　gch：ガチャチケ
                                                    /// 　　　　　qr：Qrチケット　pi：ピース
        public int ItemID;/// アイテムID.
        public int ItemNum;/// アイテム数.
    }

    // プレゼント情報
    public class PresentInfo
    {
        public long    ID;/// プレゼントID.
        public string Type;  /// Type　kgr：コイン　gpo：ガチャポ　itm：アイテム　ext：EXチケット　dv：ダイバー　dvf：ダイバーフレーム　gch：ガチャチケ
                                                    /// 　　　　　qr：Qrチケット　pi：ピース
        public int    ItemID;
        public int    ItemIcon;      /// プレゼントアイテムカテゴリ
        public int    Num;        /// プレゼント数
        public string Subject;   /// プレゼントタイトル
        public string Message;   /// プレゼントメッセージ
    }

    public class InvitedInfo
    {
        public string InviteCode;
        public string AccessToken;
        public bool   IsSavedOnAppServer;
        public bool   IsSavedOnZeroServer;
    }

    public class Achievement
    {
        public enum FLAG
        {
            NONE = 0,
            SEND = 1 << 0,
        }

        public Achievement()
        {
            Flag = 0;
        }

        /// <summary>
        /// True when any bit of flag is set in Flag. Passing NONE always gives false.
        /// </summary>
        public bool TestFlag(FLAG flag)
        {
            return ((Flag & (int) flag) != 0);
        }

        /// <summary>
        /// OR-ing in the bit leaves any other bits already set unchanged. Setting the same flag
        /// twice has no further effect.
        /// </summary>
        public void SetFlag(FLAG flag)
        {
            Flag |= (int) flag;
        }

        public int Flag;
    }
    
//セーブデータ管理領域----------
    /// セーブファイルのパス
    static private string SaveDataPath
    {
        // The file name is handed to ApplicationPath.PersistentPathPreferInternal, and Load and
        // Save both use the path it returns.
        get { return ApplicationPath.PersistentPathPreferInternal("/SaveData.dat"); }
    }

    ///ゲームデータ.
    protected static GameData data;
    /// <summary>
    /// Lazy access to the save. On first use Load runs. If data is still null afterwards, a fresh
    /// save is built. Each later read returns the same shared object until something replaces data.
    /// </summary>
    public static GameData Data
    {
        get 
        {
            if (data == null) 
            {
                Load();
                if (data == null)
                {
                    CreateSaveFile();
                }
            }
            return data;
        }
    }

    ///フレンド検索結果.
    public static List<FriendInfo> friendSearchList = new List<FriendInfo>();

    ///　パーティ編成での仲間にしたダイバーのリスト.
    public static List<DiverInfo>  friendPartySets = new List<DiverInfo>();
    public static string friendPartySetsUserName;

    ///　協力ボーナスを取得したか.
    public static bool bGetCooperatorBonus = false;

    ///　ランクアップフラグ.
    public static bool bDisplayGradeLevelUp = false;

    ///　イベント終了表示フラグ.
    public static bool bDisplaySeasonChange = false;

    /// システムフラグのテスト.
    public static bool TestFlag(SYSTEM_FLAG flag)
    {
        // Nonzero AND means at least one bit of flag is set. With MUTE_BGM|MUTE_SE in systemFlag
        // (value 3), testing MUTE_SE gives 3 & 2 = 2, so the result is true.
        return ((Data.systemFlag & (int)flag) == 0) ? false : true;
    }

    /// システムフラグの有効化.
    public static void SetFlag(SYSTEM_FLAG flag)
    {
        Data.systemFlag |= (int)flag;
    }

    /// システムフラグの無効化.
    public static void ClearFlag(SYSTEM_FLAG flag)
    {
        // Clears only the bits of flag. For example, a value of 3 with MUTE_BGM cleared becomes 3
        // & ~1 = 2.
        Data.systemFlag &= ~(int)flag;
    }

    /// デバッグフラグのテスト.
    public static bool TestDebugFlag(DEBUG_FLAG flag)
    {
        // Debug flags count as off unless the server client reports DebugOption, whatever bits
        // debugFlag holds.
        if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
            return ((Data.debugFlag & (int)flag) == 0) ? false : true;
        return false;
    }
    /// デバッグフラグの反転.
    public static void FlipDebugFlag(DEBUG_FLAG flag)
    {
        // XOR toggles the bit, so two calls in a row with the same flag restore the original
        // value.
        Data.debugFlag ^= (int)flag;
    }

    /// ボリューム設定の有効化.
    public static void SetVolume( VOLUME_ID id, int val )
    {
        int tmp = (int)id;
        // Writes outside the current list length are dropped silently, so calling this before
        // AddVolume has no effect.
        if( tmp < Data.volume.Count )
            Data.volume[tmp] = val;
    }

    /// ボリューム設定値の取得.
    public static int GetVolume(VOLUME_ID id)
    {
        int tmp = (int)id;

        // An index outside the list, for example before AddVolume has filled it, reads as 0
        // instead of throwing.
        if (tmp < Data.volume.Count)
            return Data.volume[tmp];
        else
            return 0;
    }
    ///ボリュームのセットがあるかないか
     public static bool IsInitVolume()
    {
        return (Data.volume.Count <= 0) ? true : false;
    }

    /// ボリューム設定項目を追加.
    public static void AddVolume()
    {
        // Uses the data field directly rather than the Data property, so data must already exist.
        // CreateSaveFile assigns it before calling here. Each default is multiplied by 100 and
        // cast to int, so 0.8 is stored as 80.
        for (int i=0; i<(int)VOLUME_ID.COUNT; i++)
        {
            data.volume.Add((int)(SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault( (VOLUME_ID)i ) * 100));
        }
    }

    /// フラグ.
    public enum FLAG
    {
        /// <summary>
        /// Bits stored in StageInfo.Flag. CLEAR combines OPEN and CHECK into 5. IsOpenStage tests
        /// only OPEN and IsClearStage tests only CHECK.
        /// </summary>
        NONE    = 0,       ///  なし
        OPEN    = 1 << 0,  ///  OPENフラグ
        NEW     = 1 << 1,       ///  NEWフラグ
        CHECK   = 1 << 2,       ///  CHECKフラグ
        CLEAR   = OPEN | CHECK, ///  クリア済み
    }
    ///ロード処理
    public static void Load()
    {
        string path = SaveDataPath;

        // A missing file goes straight to CreateSaveFile. An existing file is read, parsed and
        // checked in two separate try blocks.
        if (File.Exists(path))
        {
            Debug.Log("==== SaveData Load...:" + path + ", " + Directory.GetCurrentDirectory());

            string text = null;
            try
            {
                StreamReader reader = new StreamReader(path);
                text = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();
            }
            catch (Exception)
            {
                // A read failure leaves text null, and CheckSaveFile then replaces the save with a
                // freshly created one.
                text = null;
                CheckSaveFile(text);
            }

            try
            {
                if (text != null)
                {
                    // Only reached with text read successfully. A JSON error throws into the catch
                    // below, which clears data so CheckSaveFile rebuilds the save.
                    data = JsonMapper.ToObject<GameData>(text);
                }

                // Even after a successful parse, empty text or a null result from the mapper
                // triggers a fresh save before any version upgrade runs.
                CheckSaveFile(text);
                CheckVersion();
            }
            catch (Exception)
            {
                data = null;
                CheckSaveFile(text);
            }
        }
        else
        {
            CreateSaveFile();
        }   
    }

    public static void CheckSaveFile(string text)
    {
        // A fresh save is built when any one of these holds: no parsed data, no text, or
        // zero-length text. A filled, parsed save is left alone.
        if (data == null || text == null || text.Length == 0)
        {
            CreateSaveFile();

            // The error log fires only when the server client's session data file exists at the
            // time the save is rebuilt, and it records the local and UTC clock.
            if (File.Exists(SingletonMonoBehaviour<ServerClient>.Instance.SessionDataPath))
            {
                Debug.LogError("データを整理しました : Now:" + System.DateTime.Now + " UtcNow:" + System.DateTime.UtcNow);
            }
        }
    }

    private static void CheckVersion()
    {
        // Runs one step per version number until the stored version equals CURRENT_VERSION. A save
        // at version 1 runs the ALPHA step, then the BETA step, and ends at 3. A save at 3 or
        // higher runs no step. Numbers with no matching case still count up.
        while (data.version < CURRENT_VERSION)
        {
            switch ((VersionLevel)data.version)
            {
            case VersionLevel.ALPHA:
                data.isLobiRecordPermit = false;
                break;

            case VersionLevel.BETA:
                // A sort ID of 0 or 1 is replaced by 9, the same default that new GameData objects
                // use. Higher IDs are kept.
                if (data.FriendSortID <= 1) {
                    data.FriendSortID = 9;
                }
                break;

            case VersionLevel.GAMMA:
                break;
            case VersionLevel.DELTA:
                break;
            case VersionLevel.EPSILON:
                break;
            case VersionLevel.ZETA:
                break;
            case VersionLevel.ETA:
                break;
            case VersionLevel.THETA:
                break;
            case VersionLevel.IOTA:
                break;
            case VersionLevel.KAPPA:
                break;
            case VersionLevel.LAMBDA:
                break;
            case VersionLevel.MU:
                break;
            case VersionLevel.NU:
                break;
            case VersionLevel.XI:
                break;
            case VersionLevel.OMICRON:
                break;
            case VersionLevel.PI:
                break;
            case VersionLevel.RHO:
                break;
            case VersionLevel.SIGMA:
                break;
            case VersionLevel.TAU:
                break;
            case VersionLevel.UPSILON:
                break;
            case VersionLevel.PHI:
                break;
            case VersionLevel.CHI:
                break;
            case VersionLevel.PSI:
                break;
            case VersionLevel.OMEGA:
                break;
            }

            data.version++;
        }
    }

    /// <summary>
    /// セーブデータ作成
    /// </summary>
    public static void CreateSaveFile()
    {
        // data must be assigned before the calls below. UpdateStageInfo and the other helpers read
        // the Data property, and with data still null that property would start Load again.
        data                = new GameData();
        data.version        = CURRENT_VERSION;

        SingletonMonoBehaviour<MenuSystem>.Instance.ResetGooglePlay();

        //ステージ情報生成
        UpdateStageInfo();
        SetStageFlag(1, FLAG.OPEN);

        PlayerInitData initdata = new PlayerInitData();
        // Starting rank, AP, cost, currencies, card slots and starting diver IDs all come from the
        // first entry that PlayerInitData loads.
        initdata.LoadFromIndex(0);

        //プレイヤー基本情報
        data.playerRank         = initdata.playerData.rank;
        data.ap                 = initdata.playerData.ap;
        data.partyCost          = initdata.playerData.partyCost;
        data.CardMax            = initdata.playerData.initCardSlotNum;
        data.BuyPoint            = initdata.playerData.initGem;
        data.GachaPoint         = initdata.playerData.initGP;
        data.Money              = initdata.playerData.initCoin;
        data.ExChangePoint      = 0;
        data.systemFlag         = (int)SYSTEM_FLAG.NONE;

        if (IsInitVolume())
            AddVolume();

        // Starts AP full: apMax and ap both take the initial AP value.
        data.apMax = data.ap = initdata.playerData.ap;
        data.friendMax          = 10;
        
        data.playTimeNow        = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;   // 作成時は開始時刻をセットするの
        data.ap_recovery_interval = 480000d;
        data.ap_recovery_at       = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;   // 作成時は開始時刻をセットするの
        data.Exp                = 0;    //  所持経験値.
        data.GiftPoint          = 0;     //  所持プレゼントDC
        data.setGoddess         = 0;
        data.LoginBonusCount    = 0;
        data.LoginBonusTotalCount   = 0;
        data.PresentListCount   = 0;    
        data.bUpdateLoginCount  = false;
        data.bTutorialEnd       = false;
        data.bFirstTutorialEnd  = false;
        data.canLobiRecord      = true;
        data.isLobiRecordPermit = false;
        data.isShownRankingTutorial = false;
        data.rankingStageUnlockUesrRank = 0;
        data.friend_invite_flag         = 0;
        data.serial_code_flag           = 0;
        data.webview_url_grade          = null;

        data.bSortOrder = false;
        data.ElementSortFilter = SaveData.StrFilterAll;
        data.RaritySortFilter  = SaveData.StrFilterAll;
        data.CategorySortFilter = SaveData.StrFilterAll;
        data.SortType = 1;
        data.bSaleExShop   = false;
        data.ExchangeItemList = new List<ExchangeItemInfo>();

        
        //ダイバーメニューで使用するダイバー情報リストを作成
        data.diverList.Add(CreateDiver(0));         //  最初の１体はダミーなので、最初に入れて置く
        for (int i = 0; i < initdata.playerData.diverSets.Count; i++)
        {
            DiverInfo diver_info = CreateDiver( initdata.playerData.diverSets[ i ] );
            AddDiver( diver_info );
        }
        UpdateGetDiverList();

        //編成表設定
        for (int i = 0; i < 5; i++)
        {
            PartyInfo pi = new PartyInfo();
            if ( i != 0 )
            {
                pi.partys[0] = 1;
            }
            else
            {
                // Party 0 gets the first up to four real divers in order. With three starting
                // divers, diverList.Count is 4 and party 0 becomes [1, 2, 3, 0]. Parties 1 to 4
                // hold only diver 1, in slot 0.
                for (int j = 0; j < data.diverList.Count-1 && j < 4; j++)
                {
                    pi.partys[j] = j + 1;
                }
            }
            data.partySets.Add(pi);
        }



        //属性リーダー.
        data.elementLeader = new List<int> { 0, 0, 0, 0, 0 };

        //フレンド、申請リスト
        data.friendList.Clear();
        data.noticeList.Clear();

        //女神アイテム一括情報.
        data.goddessList.Clear();

        //協力ダイバー一括
        data.cooperatorList.Clear();

        //アイテム情報一括情報.
        data.itemList.Clear();

        //プレゼント情報一括.
        data.presentList.Clear();

        //データを保存
        SingletonMonoBehaviour<ServerClientDB>.Instance.SetRankStatus_Local(data.playerRank);
        Save();
    }

    ///セーブ
    public static void Save()
    {
        string path = SaveDataPath;

        Debug.Log( "==== SaveData Save...:" + path );

        try {
            // LitJson writes every public field of GameData, including nested lists, to one JSON
            // string.
            string jsonString = JsonMapper.ToJson( data );

            // Opening the writer on an existing path replaces the old file contents.
            StreamWriter writer = new StreamWriter( path );
            writer.WriteLine( jsonString );
            writer.Close();
            writer.Dispose();
        } catch( Exception ) {
        }
    }

    /// <summary>
    /// Accepts 0 to Count - 1. Index 0 passes too, even though it is the dummy diver.
    /// </summary>
    public static bool TestDiverInfoIndex(int index)
    {
        if (index < 0) {
            return false;
        }
        if (index >= SaveData.Data.diverList.Count) {
            return false;
        }
        return true;
    }

    //ダイバーメニューで使用するダイバー情報取得
    public static DiverInfo GetDiverInfoIndex(int index)
    {
        // Returns null instead of throwing for a negative index or one past the end.
        if (index < 0 || SaveData.Data.diverList.Count <= index) {
            return null;
        }
        return SaveData.Data.diverList[index];
    }

    /// ダイバーインベントリのIDからダイバー情報取得
    public static DiverInfo GetDiverInfoDiverInventoryId(int inventoryId)
    {
        // Linear scan. Returns the first diver with a matching InventoryDID, or null when none
        // matches.
        for (int i = 0; i < Data.diverList.Count; ++i) {
            DiverInfo info = Data.diverList[i];
            if (info.InventoryDID == inventoryId) {
                return info;
            }
        }
        return null;
    }

    /// ダイバー情報作成.
    private static DiverInfo CreateDiver(int diverID)
    {
        DiverInfo diver = new DiverInfo();
        diver.DiverID = diverID;
        diver.Level = 1;
        diver.SkillLevel = 1;
        diver.Exp = 0;

        // Base HP, attack and heal come from the master diver data when the ID is listed there.
        // Otherwise, as for the dummy ID 0, those stats stay 0. Level and skill level start at 1.
        if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverID)) {
            DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
            diver.hp = data.base_life;
            diver.atk = data.base_attack;
            diver.heal = data.base_heal;
        }

        return diver;
    }

    /// 獲得済みダイバー一覧情報更新.
    public static void UpdateGetDiverList()
    {
        // Adds each owned DiverID once and skips the dummy ID 0. IDs already in get_diver_list are
        // not added again, so calling this twice changes nothing.
        for (int i = 0; i < Data.diverList.Count; ++i) {
            DiverInfo info = Data.diverList[i];
            if (info.DiverID == 0) {
                continue;
            }
            if (Data.get_diver_list.Contains(info.DiverID) == false) {
                Data.get_diver_list.Add(info.DiverID);
            }
        }
    }

    /// 獲得済みダイバー一覧情報更新.
    public static void UpdateGetDiverList(int diverID)
    {
        // ID 0 is the dummy and is never recorded.
        if (diverID == 0) {
            return;
        }
        // Only the first time an ID is recorded does every owned copy of that diver get marked
        // new. Later calls for the same ID do nothing.
        if (Data.get_diver_list.Contains(diverID) == false) {
            Data.get_diver_list.Add(diverID);
            for (int i = 0; i < Data.diverList.Count; ++i) {
                DiverInfo info = Data.diverList[i];
                if (info.DiverID == diverID) {
                    info.bNew = true;
                }
            }
        }
    }

    /// 獲得済みダイバー一覧情報更新.
    public static void SortGetDiverList()
    {
        Data.get_diver_list.Sort();
    }
    
    /// 新着フラグの解除
    public static bool UpdateDisableNewFlag()
    {
        // Clears the new mark on every diver, and returns true when at least one was set before
        // the clear, so callers can tell whether anything changed.
        bool bChange = false;
        for (int i = 0; i < Data.diverList.Count; ++i) {
            DiverInfo info = Data.diverList[i];
            if (info.bNew == true) {
                bChange = true;
            }
            info.bNew = false;
        }
        return bChange;
    }

    /// 新着ダイバーチェック.
    /// true: 新着
    public static bool CheckNewDiverID(int diverID)
    {
        // True means the ID is not yet in get_diver_list, so the diver has never been recorded as
        // acquired.
        return (Data.get_diver_list.Contains(diverID) == false);
    }
    public static bool CheckNewDiverIndex(int diverIndex)
    {
        DiverInfo info = GetDiverInfoIndex(diverIndex);
        // Reads the new mark of the diver at that list index, as found by GetDiverInfoIndex.
        return info.bNew;
    }
    
    public static bool CheckNewDiver()
    {
        for(int i = 0; i < Data.diverList.Count; ++i) {
            DiverInfo info = Data.diverList[i];
            if (info.bNew == true) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Largest CreatedAt in the list, or 0 when the list is empty or no value is above 0. AddDiver
    /// uses it to keep creation times strictly increasing.
    /// </summary>
    public static double DiverCreatedAtLatest() {
        double latestAt = 0;
        foreach(var diver in Data.diverList) {
            if (latestAt < diver.CreatedAt) {
                latestAt = diver.CreatedAt;
            }
        }
        
        return latestAt;
    }
    
    public static void AddDiver(DiverInfo di) {
        double latestAt = DiverCreatedAtLatest();
        // Forces strictly increasing creation times. If the latest existing value is 1000 and di
        // has 900, or exactly 1000, it is stored as 1001. A larger value is kept as it is.
        if (di.CreatedAt <= latestAt) {
            // 最新のダイバーの作成時間以下なら、最新のダイバーの作成時間+1にする
            di.CreatedAt = latestAt + 1;
        }
        Data.diverList.Add(di);
    }

    /// ダイバー情報追加.
    public static int AddDiver(int diverID)
    {
        double latestAt = DiverCreatedAtLatest();
        DiverInfo di = CreateDiver(diverID);
        // The count before adding equals the index the new diver will have, and that index is
        // returned.
        int result = Data.diverList.Count;
        // サーバー時刻またはに最新のダイバーの作成時間+1のうち、大きい方とする。
        di.CreatedAt = Math.Max(latestAt + 1, SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
        if (CheckNewDiverID(diverID)) {
            di.bNew = true;
        }

        Data.diverList.Add(di);

        return result;
    }

    /// ダイバー情報削除.
    public static void DeleteDiverIndex(int index)
    {
        // Party slots store list indices, so every index above the one being removed moves down by
        // one. Removing index 3 turns a slot holding 5 into 4 and leaves a slot holding 2 as it
        // is. Slots holding 0 are left empty.
        for (int j = 0; j < 5; j++) {
            for (int i = 0; i < 4; i++) {
                if (Data.partySets[j].partys[i] > 0 && index < Data.partySets[j].partys[i]) {
                    Data.partySets[j].partys[i]--;
                }
            }
        }

        Data.diverList.RemoveAt(index);
    }

    /// ダイバー情報削除
    public static void InitDiverList()
    {
        // After clearing, the dummy at index 0 is restored so that index-based helpers and party
        // slots keep their meaning.
        SaveData.Data.diverList.Clear();
        //ダミーの情報を入れる
        SaveData.Data.diverList.Add(CreateDiver(0));
    }

    /// インデックス↔ﾀﾞｲﾊﾞｰID変換.
    public static int DiverIndexToDiverID(int diverIndex)
    {
        DiverInfo info = GetDiverInfoIndex(diverIndex);
        // Out-of-range indices give 0, the same ID as the dummy.
        return (info == null) ? 0 : info.DiverID;
    }

    /// インデックス↔個体ID変換.
    public static int DiverInventoryIDToIndex(int inventoryID)
    {
        // Inventory ID 0 and any ID not found both map to index 0, the dummy, so callers get an
        // empty slot rather than an error.
        if (inventoryID == 0) {
            return 0;
        }

        for (int i = 0; i < Data.diverList.Count; ++i) {
            DiverInfo info = Data.diverList[i];
            if (info.InventoryDID == inventoryID) {
                return i;
            }
        }

        // 所持していないときは先頭の情報とする.
        return 0;
    }

    ///　インデックスから個体のIDを取得
    public static int DiverIndexToInventoryID(int index)
    {
        // Index 0 is the dummy and maps to inventory ID 0, as does an index past the end.
        // RequestPartyAllUpdate relies on this to send empty slots as 0.
        if (index == 0) {
            return 0;
        }

        if (index >= Data.diverList.Count) {
            return 0;
        }

        DiverInfo diver_info = SaveData.Data.diverList[index];
        return diver_info.InventoryDID;
    }

    /// ダイバーIDの取得
    /// 引数:ダイバーIDインベントリID
    public static int DiverInventoryIdToDiverId(int inventoryId)
    {
        // Returns the DiverID of the first diver whose InventoryDID matches, or 0 when none does.
        for (int i = 0; i < Data.diverList.Count; ++i) {
            if (Data.diverList[i].InventoryDID == inventoryId) {
                return Data.diverList[i].DiverID;
            }
        }
        
        return 0;
    }

    /// ダイバーが溢れているか
    public static bool IsCardMax(bool bMaxOver, int add_num=0)
    {
        // Subtracts one for the dummy at index 0. With CardMax 50, 49 real divers and add_num 1,
        // the non-strict check gives 50 >= 50, which is true, while bMaxOver gives 50 > 50, which
        // is false.
        int num = Data.diverList.Count - 1;
        if (bMaxOver) {
            return (num + add_num) > Data.CardMax ? true : false;
        }
        return (num + add_num) >= Data.CardMax ? true : false;
    }

    /// ダイバーが溢れている数
    public static int GetCardOverNum(){
        // Real diver count minus CardMax. The result is negative while room is left: 45 divers
        // with CardMax 50 give -5.
        int num = Data.diverList.Count - 1;
        return num - Data.CardMax;
    }

    /// 強化レベルMAX.(ダイバーIndex)
    public static bool IsDiverLevelMax(int diverIndex)
    {
        DiverInfo info = Data.diverList[ diverIndex ];
        
        DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ info.DiverID ];
        
        // The cap is the master max_level plus this diver's own increase. With max_level 50 and
        // diver_max_level_over 5, the diver counts as maxed from level 55.
        return info.Level >= diverData.max_level + info.diver_max_level_over ? true : false;
    }

    /// 進化前の強化レベルMAX.(ダイバーIndex)
    public static bool IsDiverLevelMaxEvolve(int diverIndex)
    {
        DiverInfo info = Data.diverList[ diverIndex ];
        DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ info.DiverID ];
        
        // Ignores diver_max_level_over and compares only with the master max_level.
        return info.Level >= diverData.max_level ? true : false;
    }

    /// スキルレベルMAX.(ダイバーIndex)
    public static bool IsSkillLevelMax(int diverIndex)
    {
        DiverInfo info = Data.diverList[ diverIndex ];
        DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ info.DiverID ];

        // A diver whose master data has no skill (skill_id 0 or below) is treated as already at
        // maximum skill level.
        if( diverData.skill_id > 0 ) {
            SkillsData.SkillData skillData = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[diverData.skill_id];
            return info.SkillLevel >= skillData.max_lv ? true : false;
        }

        return true;
    }

    /// パラメータプロモート上限.(ダイバーIndex)
    public static bool IsPromoteLimitZero(int diverIndex)
    {
        DiverInfo info = Data.diverList[ diverIndex ];
        DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ info.DiverID ];
        // Uses the master data's limit rather than the diver's own param_promote_limit_count. With
        // a limit of 10 and 10 promotes used, num is 0 and the result is true.
        int num = diverData.param_promote_limit_count - info.diver_param_promote_count;
        return ( num == 0 ) ? true : false;
    }

    /// 装着総数.(ダイバーIndex)
    public static bool IsDiverOverlapMax( int diverIndex )
    {
        DiverInfo info = Data.diverList[ diverIndex ];
        DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ info.DiverID ];

        // True only when the overlap count equals the master limit exactly.
        return ( info.overlap_count == diverData.overlap_reinforce_limit_count ) ? true : false;
    }

    /// 編成情報取得.
    public static List<int> GetPartySetsList(int partyIndex)
    {
        List<int> list = new List<int>();

        // Copies the four slot values into a new list, so changing the list does not change the
        // stored party.
        for (int i = 0; i < 4; i++)
        {
            list.Add( Data.partySets[partyIndex].partys[i] );
        }

        return list;
    }

    /// 編成情報セットインデックス.
    public static void SetPartySetsIndex( int partyIndex, int index, int diverIndex )
    {
        Data.partySets[ partyIndex ].partys[ index ] = diverIndex;
    }

    /// 編成情報を全部送信.
    public static void RequestPartyAllUpdate() {
        string param = string.Empty;
        for(int i = 0; i < 5; ++i) {
            // 一つのパーティセット
            param += Data.partySets[i].party_id.ToString();
            param += "/[";

            for(int partyIndex = 0; partyIndex < 4; ++partyIndex) {
                // パーティに入っているダイバーのインベントリIDをカンマ区切りで入れていく
                int inventoryId = DiverIndexToInventoryID(Data.partySets[i].partys[partyIndex]);
                param += inventoryId.ToString();
                if (partyIndex < 4-1) {
                    param += ",";
                }
            }
            param += "]";
            
            // パーティセット間の区切り
            if (i < 5-1) {
                param += "/";
            }
        }

        param = param + "/" + Data.partySets[Data.partyIndex].party_id;

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_ALL_UPDATE, param);
    }

    /// 編成情報取得インデックス.
    public static int GetPartySetsIndex(int partyIndex, int index)
    {
        int result = Data.partySets[ partyIndex ].partys[ index ];
        return result;
    }

    /// ダイバー組み込み情報チェック.(ダイバーインデックスから)
    public static bool CheckPartyInDiverIndex(int diverIndex, ref int partyIndex, ref int index)
    {
        // Scans party 0 slot 0 first, then the next slots and parties. The first matching position
        // is written to the ref arguments. When nothing matches they are left unchanged and false
        // is returned.
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (Data.partySets[i].partys[j] == diverIndex)
                {
                    partyIndex = i;
                    index = j;
                    return true;
                }
            }
        }

        return false;
    }
    public static bool CheckPartyInDiverIndex(int diverIndex)
    {
        for(int i = 0; i < 5; i++)
        {
            for(int j = 0; j < 4; j++)
            {
                if(Data.partySets[i].partys[j] == diverIndex)
                {
                    return true;
                }
            }
        }

        return false;
    }
    public static bool CheckLeaderInDiverIndex(int diverIndex, ref int element) {
        for (int i = 0; i < Data.elementLeader.Count; i++) {
            int leaderIndex = Data.elementLeader[i];
            // elementLeader holds inventory IDs, so each one is turned into a list index before
            // comparing. Entries of -1 are skipped. On the first match, element receives the
            // element index.
            if (leaderIndex != -1 && diverIndex == SaveData.DiverInventoryIDToIndex(leaderIndex)) {
                element = i;
                return true;
            }
        }
        return false;
    }

    /// フレンド情報追加.
    public static void AddFriend(FriendInfo info)
    {
        Data.friendList.Add(info);
    }

    /// フレンド情報削除.
    public static  void DeleteFriendIndex(int index)
    {
        // Removes by position in friendList. The index must be inside the list.
        Data.friendList.RemoveAt(index);
    }

    /// フレンド情報削除(フレンド情報から)
    public static void RemoveFriend(FriendInfo info)
    {
        // Removes the first entry equal to info and does nothing when info is not in the list.
        Data.friendList.Remove(info);
    }

    public static FriendInfo GetFriendIndex(int index)
    {
        return Data.friendList[index];
    }

    public static FriendInfo GetFriendUserID(int user_id)
    {
        for ( int i = 0; i < Data.friendList.Count; i++ )
        {
            if ( Data.friendList[ i ].UserID == user_id ) {
                return Data.friendList[ i ];
            }
        }
        return null;
    }

    public static int GetFriendListCount()
    {
        return Data.friendList.Count;
    }

    /// フレンド登録最大数.
    public static bool IsFriendMax()
    {
        // Full when the number of friends reaches friendMax. CreateSaveFile sets friendMax to 10,
        // so the tenth friend makes this true.
        return (Data.friendList.Count >= Data.friendMax) ? true : false;
    }

    /// 申請リスト情報追加.
    public static void AddFriendNotice(FriendInfo info)
    {
        Data.noticeList.Add(info);
    }

    /// 申請リスト削除.
    public static void DeleteFriendNoticeIndex(int index)
    {
        Data.noticeList.RemoveAt(index);
    }

    /// フレンド情報削除
    public static void RemoveFriendNotice(FriendInfo info)
    {
        Data.noticeList.Remove(info);
    }

    public static FriendInfo GetFriendNoticeIndex(int index)
    {
        return Data.noticeList[index];
    }

    public static int GetFriendNoticeListCount()
    {
        return Data.noticeList.Count;
    }

    public static FriendInfo GetFriendNoticeUserID(int user_id)
    {
        for (int i = 0; i < Data.noticeList.Count; i++)
        {
            if (Data.noticeList[i].UserID == user_id)
            {
                return Data.noticeList[i];
            }
        }
        return null;
    }

    //  フレンド情報からDiverInfoへの変換
    public static DiverInfo GetFriendInfoToDiverInfo(FriendInfo finfo)
    {
        // Only ID, level, skill level and overlap are copied from the friend before
        // ServerClientDB.GetDiverInfo is called on the new object.
        DiverInfo result        = new DiverInfo();

        result.DiverID          = finfo.DiverID;
        result.Level            = finfo.Level;
        result.SkillLevel       = finfo.SkillLevel;
        result.overlap_count    = finfo.OverlapCount;

        SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(result);

        // The promote amounts are added onto whatever hp, atk and heal hold after the
        // ServerClientDB call. They are also stored in the matching promote fields.
        result.hp   += finfo.LifePromote;
        result.diver_life_promote = finfo.LifePromote;
        result.atk  += finfo.AttackPromote;
        result.diver_attack_promote = finfo.AttackPromote;
        result.heal += finfo.HealPromote;
        result.diver_heal_promote = finfo.HealPromote;

        return result;
    }

    public static bool CheckGuest( FriendInfo finfo )
    {
        // Plain string comparison, so only the exact lowercase "guest" matches.
        if( finfo.Type == "guest" )
        {
            return true;
        }

        return false;
    }

    public static bool CheckRegistFriend( FriendInfo finfo )
    {
        // Matches on UserID only, so two FriendInfo objects for the same user both count as
        // registered.
        for( int i = 0; i < Data.friendList.Count; i++ )
        {
            if( Data.friendList[ i ].UserID == finfo.UserID )
            {
                return true;
            }
        }

        return false;
    }
    
    public static void RegistFriendList( FriendInfo finfo )
    {
        // Only guest entries are converted and added. Anything else is ignored, and duplicates are
        // not checked here.
        if( CheckGuest( finfo ) )
        {
            finfo.Type = "friend";
            AddFriend( finfo );
        }
    }

    /// <summary>
    /// Returns the first cooperator whose lead diver has that DiverID, or null.
    /// </summary>
    public static FriendInfo GetCooperatorDiverID(int diverID)
    {
        for (int i = 0; i < Data.cooperatorList.Count; i++)
        {
            if (Data.cooperatorList[i].DiverID == diverID)
            {
                return Data.cooperatorList[i];
            }
        }
        return null;
    }

    public static FriendInfo GetCooperatorIndex(int index)
    {
        return Data.cooperatorList[index];
    }

    public static int GetCooperatorCount()
    {
        return Data.cooperatorList.Count;
    }

    /// <summary>
    /// Linear search by area ID. Returns null when no area has that ID, and callers such as
    /// GoddessPiece treat null as no data.
    /// </summary>
    public static AreaInfo Area(int id)
    {
        for (int i = 0; i < Data.areaList.Count; i++)
        {
            if (Data.areaList[i].ID == id) {
                return Data.areaList[i];
            }
        }
        return null;
    }

    public static AreaInfo AreaFromStageNo(int stageNo)
    {
        // Searches every stage of every area by running StageNo and returns the area that holds
        // it, or null.
        foreach (AreaInfo area in Data.areaList) {
            foreach(StageInfo stageinfo in area.Stage) {
                if (stageinfo.StageNo == stageNo) {
                    return area;
                }
            }
        }

        return null;

    }

    public static StageInfo Stage(AreaInfo info, int id)
    {
        // A null area gives null, so Stage(Area(id), index) can be chained without a separate
        // check.
        if (info == null) {
            return null;
        }
        for (int i = 0; i < info.Stage.Count; i++)
        {
            if (info.Stage[i].Index == id) {
                return info.Stage[i];
            }
        }
        return null;
    }

    public static StageInfo Stage(int stageNo)
    {
        // Finds a stage by its running StageNo across all areas. Stage numbers are unique only
        // after UpdateStageInfo has numbered them.
        foreach (AreaInfo area in Data.areaList) {
            foreach(StageInfo stageinfo in area.Stage) {
                if (stageinfo.StageNo == stageNo) {
                    return stageinfo;
                }
            }
        }

        return null;
    }

    public static int GetStageMax()
    {
        if ( SaveData.Data.areaList.Count <= 0 ) {
            return 0;
        }

        // StageNo of the last stage in the last area, which after UpdateStageInfo is the highest
        // stage number.
        SaveData.AreaInfo info  = SaveData.Data.areaList[SaveData.Data.areaList.Count - 1];
        return info.Stage[info.Stage.Count - 1].StageNo;
    }

    public static int GetClearedStageMax()
    {
        // Walks stage numbers 1 to the maximum and keeps the highest one whose OPEN bit is set. It
        // returns 1 when none is open or there are no areas.
        int result = 1;
        int max = GetStageMax();
        for(int i = 1; i <= max; ++i) {
            if (IsOpenStage(i) == true) {
                result = i;
            }
        }
        return result;
    }

    public static void SetStageFlag(int stageNo, FLAG flag)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return;
        }
        // OR keeps bits already set. SetStageFlag(n, FLAG.CLEAR) sets both OPEN and CHECK at once.
        info.Flag |= (int)flag;
    }

    public static void ClearStageFlag(int stageNo, FLAG flag)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return;
        }
        // AND with the inverted bits clears only the given bits. The other bits stay as they are.
        info.Flag &= ~(int)flag;
    }

    public static bool IsOpenStage(int stageNo)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return false;
        }
        // Tests only the OPEN bit, so a stage with CHECK alone reads as not open.
        return ((info.Flag & (int)FLAG.OPEN) != 0) ? true : false;
    }

    public static bool IsClearStage(int stageNo)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return false;
        }
        // Tests only the CHECK bit. FLAG.CLEAR includes it, so stages marked CLEAR pass.
        return ((info.Flag & (int)FLAG.CHECK) != 0) ? true : false;
    }

    ///エリアが解放してるか
    public static bool IsOpenArea(int areaID)
    {
        // Only the first area with a matching ID is looked at. It counts as open when it has
        // stages and its first stage has the OPEN bit.
        foreach (AreaInfo area in Data.areaList) {
            if(area.ID == areaID) {
                //該当エリアが見つかった
                if(area.Stage.Count > 0 && (area.Stage[0].Flag & (int)FLAG.OPEN) != 0) {
                    //最初のステージが開通してる
                    return true;
                }
                else {
                    break;
                }
            }

        }
        return false;
    }

    public static void SetDropBox(int stageNo, int boxID)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return;
        }
        // The box ID is masked to 0..31 so the shift stays within the int. Box 33 sets bit 1, the
        // same bit as box 1.
        info.DropFlag |= (1 << (boxID & 31));
    }

    public static bool TestDropBox(int stageNo, int boxID)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return false;
        }
        // For an int, C# uses only the low five bits of a shift count, so 1 << 33 tests the same
        // bit as 1 << 1, matching SetDropBox.
        return ((info.DropFlag & (1 << boxID)) != 0) ? true : false;
    }

    public static void ClearDropBox()
    {
        foreach (AreaInfo area in Data.areaList) {
            foreach(StageInfo stageinfo in area.Stage) {
                // Resets drop boxes on every stage of every area. Flags, stars and scores are
                // kept.
                stageinfo.DropFlag = 0;
            }
        }
    }

    public static void ClearScoreInfo()
    {
        foreach (AreaInfo area in Data.areaList) {
            foreach(StageInfo stageinfo in area.Stage) {
                // Resets stars and high score on every stage. Flags and drop boxes are kept.
                stageinfo.StarNum  = 0;
                stageinfo.HighScore= 0;
            }
        }
    }

    public static void SetScoreInfo(int stageNo, int stars, long highScore)
    {
        SaveData.StageInfo info = Stage(stageNo);
        if (info == null) {
            return;
        }
        // Overwrites both values without comparing with the stored ones, so a lower score replaces
        // a higher one.
        info.StarNum = stars;
        info.HighScore = highScore;
    }

    public static void UpdateStageInfo()
    {
        // Stage numbers are assigned again on each call, counting across areas in the order
        // AreaSets enumerates them. An area with three stages followed by one with two gives 1, 2,
        // 3, then 4, 5.
        int stage_no = 1;

        foreach (var pair in SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets) {
            int ID = pair.Value.id;

            // データベースからSaveDataに追加していく。SaveDataが存在していれば、そこに追加していく
            // エリア
            SaveData.AreaInfo areaInfo = SaveData.Area(ID);
            if (areaInfo == null) {
                areaInfo = new SaveData.AreaInfo();
                areaInfo.ID = ID;
                Data.areaList.Add(areaInfo);
            }
            
            // ステージ
            for (int i = 0; i < pair.Value.stageList.Count; i++) {
                // Stages are matched by in-area index. An existing stage keeps its progress but
                // takes the new running number. A new one starts with all flags clear.
                SaveData.StageInfo stageInfo = SaveData.Stage(areaInfo, i);
                if (stageInfo == null) {
                    stageInfo = new SaveData.StageInfo();
                    stageInfo.Index = i;
                    stageInfo.StageNo = stage_no++;
                    areaInfo.Stage.Add(stageInfo);
                }
                else {
                    stageInfo.StageNo = stage_no++;
                }
            }
        }
    }

    /// <summary>
    /// Linear search by goddess ID. Returns the first match or null.
    /// </summary>
    public static GoddessInfo GetGoddessInfo(int goddessID)
    {
        for (int i = 0; i < Data.goddessList.Count; ++i) {
            if (Data.goddessList[i].GoddessID == goddessID) {
                return Data.goddessList[i];
            }
        }

        return null;
    }

    public static GoddessInfo GetGoddessInfoInventoryID(int InventoryGID)
    {
        for (int i = 0; i < Data.goddessList.Count; ++i) {
            if (Data.goddessList[i].InventoryGID == InventoryGID) {
                return Data.goddessList[i];
            }
        }

        return null;
    }

    public static bool CheckGoddessID(int goddessID)
    {
        for (int i = 0; i < Data.goddessList.Count; ++i) {
            if (Data.goddessList[i].GoddessID == goddessID) {
                return true;
            }
        }

        return false;
    }

    public static bool AddGoddess(int goddessID, int inventoryID)
    {
        // Each goddess ID is kept only once. A second add for the same ID returns false and leaves
        // the list as it is.
        if (CheckGoddessID( goddessID ) ) {
            return false;
        }

        GoddessInfo info = new GoddessInfo();
        info.GoddessID = goddessID;
        info.InventoryGID = inventoryID;

        Data.goddessList.Add( info );

        return true;
    }

    public static int GoddessPiece( int area, int pieceType )
    {
        SaveData.AreaInfo info  = SaveData.Area( area );
        if( info == null )
        {
            return 0;
        }

        // Piece types 1 to 6 map to the six piece counters. Any other value, like a missing area,
        // gives 0.
        switch( pieceType )
        {
        case 1: return info.PieceCount1;
        case 2: return info.PieceCount2;
        case 3: return info.PieceCount3;
        case 4: return info.PieceCount4;
        case 5: return info.PieceCount5;
        case 6: return info.PieceCount6;
        default: return 0;
        }
    }

    public static void AddGoddessPiece(int area, int pieceType)
    {
        SaveData.AreaInfo info = SaveData.Area(area);
        if (info == null) {
            return;
        }

        // Adds one piece of the given type. A pieceType outside 1 to 6 changes nothing.
        switch (pieceType) {
        case 1:
            info.PieceCount1 += 1;
            break;
        case 2:
            info.PieceCount2 += 1;
            break;
        case 3:
            info.PieceCount3 += 1;
            break;
        case 4:
            info.PieceCount4 += 1;
            break;
        case 5:
            info.PieceCount5 += 1;
            break;
        case 6:
            info.PieceCount6 += 1;
            break;
        }
    }

    public static void ClearGoddessPiece()
    {
        // Resets all six piece counts in every area. PieceCompleteCount and GoddessID are kept.
        foreach (AreaInfo area in Data.areaList) {
            area.PieceCount1 = 0;
            area.PieceCount2 = 0;
            area.PieceCount3 = 0;
            area.PieceCount4 = 0;
            area.PieceCount5 = 0;
            area.PieceCount6 = 0;
        }
    }

    public static bool AddItem(int itemID, int addcount)
    {
        // Adds to the first entry with that item ID. When none exists, a new entry is made with
        // inventory ID 0 and Type "item". It returns true in both cases.
        for( int i = 0; i < Data.itemList.Count; i++ )
        {
            if( Data.itemList[ i ].ItemID == itemID )
            {
                Data.itemList[i].ItemNum += addcount;
                return true;
            }
        }

        SaveData.ItemInfo info  = new SaveData.ItemInfo();
        info.ID = 0;
        info.ItemID = itemID;
        info.Type = "item";
        info.ItemNum = addcount;
        Data.itemList.Add( info );

        return true;
    }

    public static bool SubItem(int itemID, int subcount)
    {
        for( int i = 0; i < Data.itemList.Count; i++ )
        {
            if( Data.itemList[ i ].ItemID == itemID ) 
            {
                // Takes the count away only when enough are held. Otherwise the count is left
                // unchanged and false is returned, as it is when the item is missing.
                if( Data.itemList[ i ].ItemNum >= subcount )
                {
                    Data.itemList[ i ].ItemNum -= subcount;
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    public static void DeleteItemIndex(int index)
    {
        // An index at or past the end is ignored.
        if (Data.itemList.Count > index) {
            Data.itemList.RemoveAt(index);
        }
    }

    public static SaveData.ItemInfo FindItem(int itemID)
    {
        for( int i = 0; i < Data.itemList.Count; i++ )
        {
            if( Data.itemList[ i ].ItemID == itemID )
            {
                return Data.itemList[i];
            }
        }

        return null;
    }

    /// アイコンのスプライト名変換
    public static string GetIconSpriteName( int icon_no )
    {
        string result = null;

        // Maps an icon number to a sprite name. HARD_QR, DIVER_FRAME_PIECE and any number not
        // listed give null. All ten stage keys share one base sprite, as do all seven bonus gacha
        // tickets.
        switch( icon_no )
        {
        case ( int )MainConstants.ICON_NO.NONE:         //  0
            result = "item_yet";
            break;

        case ( int )MainConstants.ICON_NO.DIAMOND:      //  1
            result = "icon_gem";
            break;

        case ( int )MainConstants.ICON_NO.COIN:         //  2
            result = "icon_money";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_POINT:           //  3(ガチャポ)
            result = "icon_gachapoint";
            break;

        case ( int )MainConstants.ICON_NO.DIVER:        //  4
            result = "icon_card";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_TICKET: //  5
            result = "icon_gachaticket";
            break;

        case ( int )MainConstants.ICON_NO.AP_DRINK:     //  6
            result = "icon_drink";
            break;

        case ( int )MainConstants.ICON_NO.HARD_QR:          //  7
            result = null;
            break;
        case ( int )MainConstants.ICON_NO.CARD_EXTEND:  //  8
            result = "icon_extend";
            break;

        case ( int )MainConstants.ICON_NO.DIVER_FRAME_PIECE:        //  9
            result = null;
            break;

        case ( int )MainConstants.ICON_NO.SKILL_CHARGE:             // 10
            result = "icon_skillTicket";
            break;

        case ( int )MainConstants.ICON_NO.SKILLTICKET_ALL:         // 11
            result = "icon_skillTicketAll";
            break;

        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_001:     // 100
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_002:     // 101
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_003:     // 102
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_004:     // 103
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_005:     // 104
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_006:     // 105
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_007:     // 106
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_008:     // 107
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_009:     // 108
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_010:     // 109
            result = "icon_key_base";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS1:      // 200
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS2:      // 201
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS3:      // 202
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS4:      // 203
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS5:      // 204
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS6:      // 205
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS7:      // 206
            result = "gacha_ticket_base";
            break;

        default:
            result = null;
            break;
        }

        return result;
    }

    /// アイテムカテゴリ名を取得
    public static string GetItemCategoryName( int category_no )
    {
        string result = null;

        // Category numbers 1 to 5 map to fixed display names. Anything else gives null.
        switch( category_no )
        {
        case 1:
            result = "夢ドロップ";
            break;

        case 2:
            result = "コイン";
            break;

        case 3:
            result = "ダイバーポイント";
            break;

        case 4:
            result = "ダイバー";
            break;

        case 5:
            result = "アイテム";
            break;

        default:
            result = null;
            break;
        }

        return result;
    }

    /// アイコン番号から色を取得
    public static Color GetIconSpriteColor(int icon_no)
    {
        Color result = Color.black;
        // Only the stage-key and bonus gacha ticket icons get their own tint. Every other icon
        // number falls to the default and is returned as white.
        switch (icon_no) {
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_001:    // 100
                return new Color32(0xf9, 0xb0, 0x28, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_002:     // 101
                return new Color32(0xee, 0xa8, 0xa8, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_003:     // 102
                return new Color32(0x7e, 0xff, 0xf3, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_004:     // 103
                return new Color32(0x64, 0xa2, 0xff, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_005:     // 104
                return new Color32(0xff, 0x8c, 0x8c, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_006:     // 105
                return new Color32(0xca, 0xff, 0x60, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_007:     // 106
                return new Color32(0xe1, 0xa1, 0xff, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_008:     // 107
                return new Color32(0xb7, 0x60, 0xff, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_009:     // 108
                return new Color32(0xd2, 0xd2, 0xd2, 0xff);
            case (int)MainConstants.ICON_NO.STAGE_UNLOCK_KEY_010:     // 109
                return new Color32(0xff, 0xf7, 0x80, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS1:      // 200
                return new Color32(0xf0, 0x30, 0x3b, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS2:      // 201
                return new Color32(0x0c, 0xa9, 0x0c, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS3:      // 202
                return new Color32(0x45, 0x45, 0xf0, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS4:      // 203
                return new Color32(0xac, 0x28, 0xdb, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS5:      // 204
                return new Color32(0xff, 0x7d, 0x00, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS6:      // 205
                return new Color32(0x1a, 0x1a, 0x1a, 0xff);
            case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS7:      // 206
                return new Color32(0xbc, 0xbc, 0xbc, 0xff);
            default:
                result = Color.white;
                break;
        }

        return result;
    }

    /// アイコンフレーム画像を取得
    public static string GetIconFrameSpriteName( int icon_no )
    {
        string result = null;

        // Every icon listed here gets the silver frame except HARD_QR, DIVER_FRAME_PIECE and
        // SKILLTICKET_ALL, which give null. Numbers not listed, including SKILL_CHARGE, also give
        // null.
        switch( icon_no )
        {
        case ( int )MainConstants.ICON_NO.DIAMOND:      //  1
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.COIN:         //  2
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_POINT:           //  3(ガチャポ)
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.DIVER:        //  4
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_TICKET: //  5
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.AP_DRINK:     //  6
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.HARD_QR:          //  7
            result = null;
            break;
        case ( int )MainConstants.ICON_NO.CARD_EXTEND:  //  8
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.DIVER_FRAME_PIECE:        //  9
            result = null;
            break;

        case ( int )MainConstants.ICON_NO.SKILLTICKET_ALL:         // 11
            result = null;
            break;

        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_001:     // 100
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_002:     // 101
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_003:     // 102
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_004:     // 103
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_005:     // 104
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_006:     // 105
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_007:     // 106
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_008:     // 107
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_009:     // 108
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_010:     // 109
            result = "icon_frame_silver";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS1:      // 200
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS2:      // 201
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS3:      // 202
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS4:      // 203
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS5:      // 204
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS6:      // 205
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS7:      // 206
            result = "icon_frame_silver";
            break;

        default:
            result = null;
            break;
        }

        return result;
    }

    /// アイコンBG画像を取得
    public static string GetIconBGSpriteName( int icon_no )
    {
        string result = null;

        // Uses the same case layout as the frame lookup. Listed icons get icon_bg_00. HARD_QR,
        // DIVER_FRAME_PIECE, SKILLTICKET_ALL and numbers not listed give null.
        switch( icon_no )
        {
        case ( int )MainConstants.ICON_NO.DIAMOND:      //  1
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.COIN:         //  2
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_POINT:           //  3(ガチャポ)
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.DIVER:        //  4
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_TICKET: //  5
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.AP_DRINK:     //  6
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.HARD_QR:          //  7
            result = null;
            break;
        case ( int )MainConstants.ICON_NO.CARD_EXTEND:  //  8
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.DIVER_FRAME_PIECE:        //  9
            result = null;
            break;

        case ( int )MainConstants.ICON_NO.SKILLTICKET_ALL:         // 11
            result = null;
            break;

        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_001:     // 100
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_002:     // 101
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_003:     // 102
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_004:     // 103
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_005:     // 104
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_006:     // 105
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_007:     // 106
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_008:     // 107
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_009:     // 108
        case ( int )MainConstants.ICON_NO.STAGE_UNLOCK_KEY_010:     // 109
            result = "icon_bg_00";
            break;

        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS1:      // 200
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS2:      // 201
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS3:      // 202
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS4:      // 203
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS5:      // 204
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS6:      // 205
        case ( int )MainConstants.ICON_NO.GACHA_TICKET_BONUS7:      // 206
            result = "icon_bg_00";
            break;

        default:
            result = null;
            break;
        }

        return result;
    }

    /// ＤＣ所持数取得
    public static int GetDCNum()
    {
        // The spendable total is the sum of the gift and bought balances. CheckDC and SubDC use
        // the same two fields.
        return Data.GiftPoint + Data.BuyPoint;
    }

    /// ＤＣ追加
    public static void AddDC(int num)
    {
        // Adds only to the bought balance. Gift amounts go through AddGiftDC instead.
        Data.BuyPoint += num;
    }

    /// プレゼントポイント変更
    public static void AddGiftDC(int num)
    {
        Data.GiftPoint += num;
    }

    /// ＤＣ減算
    public static void SubDC(int num)
    {
        // Spends the bought balance first and takes any remainder from the gift balance. With
        // BuyPoint 3, GiftPoint 10 and num 5, value becomes -2, so GiftPoint ends at 8 and
        // BuyPoint at 0.
        int value = Data.BuyPoint;
        value -= num;
        if (value < 0) {
            Data.GiftPoint += value;
            value = 0;
        }
        Data.BuyPoint = value;
    }

    /// ＤＣ減算試行
    public static bool CheckDC(int num)
    {
        // True when the combined balance covers num. For example, 3 + 10 covers 13 but not 14.
        return (Data.GiftPoint + Data.BuyPoint) >= num ? true : false;
    }

    ///プレゼント情報追加
    public static void AddPresentInfo(PresentInfo info)
    {
        Data.presentList.Add(info);
    }

    ///プレゼント情報全部消す
    public static void ClearPresentInfo()
    {
        Data.presentList.Clear();
    }

    /// プレゼント情報全部取得.
    public static int GetPresentInfoMax()
    {
        return Data.presentList.Count;
    }

    /// プレゼント情報取得
    public static PresentInfo GetPresentInfo(int index)
    {
        // Only the upper bound is checked. An index at or past Count gives null.
        if (Data.presentList.Count > index) {
            return Data.presentList[index];
        }
        else {
            return null;
        }
    }

    /// プレゼント情報削除
    public static bool DeletePresentInfoIndex(int index)
    {
        Data.presentList.RemoveAt(index);
        return true;
    }

    /// プレゼント情報削除
    public static bool DeletePresentInfoID(int presentID)
    {
        // Removes only the first present whose ID matches, and returns false when none does.
        for( int i=0; i<Data.presentList.Count; ++i)
        {
            if( Data.presentList[i].ID == presentID )
            {
                Data.presentList.RemoveAt(i);
                return true;
            }
        }

        return false;
    }
    
    /// カードフレームを超えてるか
    public static bool IsCardFrameMax(int add_num){
        // True when growing CardMax by add_num would exceed CardFrameMax. With CardMax 95,
        // CardFrameMax 100 and add_num 5, 100 > 100 is false, so the purchase still fits.
        return (Data.CardMax + add_num) > Data.CardFrameMax ? true : false;
    }

    //属性リーダー。
    public static List<int> GetElementLeader() {
        // Returns the stored list itself, so changes made through it go into the save data without
        // the server request that UpdateElementLeader sends.
        return Data.elementLeader;
    }
    //属性リーダー
    public static int GetElementLeader(int elementIndex) {
        // An index outside the list gives 0, the same value as an empty leader slot.
        return 0 <= elementIndex && elementIndex < Data.elementLeader.Count ? Data.elementLeader[elementIndex] : 0;
    }
    //属性リーダー
    public static void UpdateElementLeader(int elementIndex, int diverInventoryId) {
        // An element index outside the list is ignored and sends no request. A valid one is stored
        // locally first and then sent to the server.
        if (0 <= elementIndex && elementIndex < Data.elementLeader.Count) {
            Data.elementLeader[elementIndex] = diverInventoryId;
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ELEMENT_LEADER_UPDATE, elementIndex, diverInventoryId);
        }
    }

    #region 

    /// プレイヤーの「最大AP」の取得/
    public static int GetTotallMaxAP() {
        return Data.ap == Data.apMax ? Data.apMax
                                   : Data.ap + Data.apMax;
    }

    public static void saveSortParam() {
        // Copies the diver inventory menu's current sort order, filters and sort type into the
        // save. It only changes memory, and a later Save is needed to write them.
        Data.bSortOrder                = SingletonMonoBehaviour<MenuDiverInventory>.Instance.bSortOrder;
        Data.ElementSortFilter         = SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter;
        Data.RaritySortFilter          = SingletonMonoBehaviour<MenuDiverInventory>.Instance.RaritySortFilter;
        Data.CategorySortFilter        = SingletonMonoBehaviour<MenuDiverInventory>.Instance.CategorySortFilter;
        Data.SortType                  = (int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType;
    }
    #endregion
}
