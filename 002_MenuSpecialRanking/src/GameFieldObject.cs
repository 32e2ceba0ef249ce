/*
 * Runs one battle of a gem-chaining puzzle as a scene singleton. Awake caches scene objects,
 * Initialize loads the stage, drops, voices and resume data, and Update calls UpdateGameField once
 * per frame. That method is a frame-counted state machine over GAME_STATUS: SetNextState parks it
 * in WAIT with GameWaitCount and GameStatusNext, while UI and effect callbacks set GameStatus
 * directly. In INPUT, TouchRegisterBlock grows selList, and CalcBlockCombo groups it into ComboCtx
 * and previews the damage. On release the chain is either merged into a MULTI block, committed or
 * dropped, and committed chains charge divers who attack before the enemy-turn, wave, win, lose
 * and continue states run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Other scripts reach this object through SingletonMonoBehaviour&lt;GameFieldObject&gt;.Instance,
/// and Initialize also stores it in GameSystem.field. The helper managers and skills therefore call
/// back into its public members, such as SetEvent, CalcBlockCombo, Shuffle and the valid-bottom
/// setters.
/// </summary>
public class GameFieldObject : SingletonMonoBehaviour<GameFieldObject>
{
    // ------------------- フィールド -------------------

    // バトルテキスト
    private GameObject battleTextRoot;
    /// <summary>
    /// battleTextRoot and battleNum are looked up by name in Awake. SetWave writes the "count/max"
    /// text into both and fires the panel_wave, panel_boss or panel_ex trigger on battleTextRoot,
    /// blanking its BATTLE_txt label for extra waves.
    /// </summary>
    private GameObject battleNum;

    // ダメージテスト
    private GameObject damageParam;

    // 女神の全属性
    private const ELEMENT GODDESS_ALL_ELEMENT = ELEMENT.MULTI;

    // シャッフル
    private const int c_shuffle_total_count = 34;
    /// <summary>
    /// SHUFFLE re-randomises one board row whenever GameWaitCount is a multiple of
    /// c_shuffle_row_count, and nextStatusShuffle starts the count at c_shuffle_total_count scaled
    /// by getMulBaseTime. With a multiplier of 1 the count runs from 34 down to 1, and rows change
    /// at 32, 28, 24, 20, 16, 12, 8 and 4, which is exactly rows 0 to 7. The state ends when the
    /// count reaches 0.
    /// </summary>
    private const int c_shuffle_row_count = 4;

    // 盤面使用制限
    private const int c_default_valid_bottom = 0;
    /// <summary>
    /// Lowest board row the player may use. valid_bottom_index starts at the default of 0. The
    /// goddess appearance callback and SetGoddessValidBottomIndex raise it to 1, and IsRange,
    /// TouchRegisterBlock and the trap-panel check in INPUT then reject row 0. GoddessCountdown and
    /// SetDefailtValidBottomIndex bring it back to 0.
    /// </summary>
    private const int c_goddess_valid_bottom = 1;

    // タッチ
    private const int c_blockPanelCount = 16;
    /// <summary>
    /// One-slot array whose entry Awake loads from Resources (the trap popup prefab). INPUT
    /// instantiates it under Anchor_Center when a short tap ends on a trap block. The instance is
    /// kept in blockPanelObj until endBlockPanelObject destroys it.
    /// </summary>
    private GameObject[] blockPanel = new GameObject[1];
    private GameObject blockPanelObj;
    /// <summary>
    /// blockPanelCounter counts touching frames in INPUT, capped at c_blockPanelCount, and
    /// blockPanelEnable records that a touch was seen. A release opens the trap panel only while
    /// the counter is still below 16, so a touch held for 16 frames or more never opens it. Both
    /// are cleared after any release that does not merge MULTI blocks, and again at INPUT_PRE.
    /// </summary>
    private int blockPanelCounter;
    private bool blockPanelEnable;

    // ブロックタッチ
    // Line特効・盤面考慮した値に変更
    public float BlockTouchDistL = 45f;      // ブロックのタッチ精度
    /// <summary>
    /// The three touch distances are in touch-position units, and TouchRegisterBlock multiplies
    /// them by gp.rateH. BlockTouchDistL is how close a touch must be to a block centre to add or
    /// pick it. BlockTouchDistC shortens the diagonal correction point. BlockTouchDistS is the
    /// tighter radius needed to backtrack onto one of the two most recent chain blocks. With rateH
    /// 1, a touch 40 away from a neighbour adds it, but backtracking onto the previous block needs
    /// to be within 30.
    /// </summary>
    public float BlockTouchDistC = 0.9f;    // 判定スケール
    public float BlockTouchDistS = 30f;     // ブロックのタッチ精度（解除用）

    /// <summary>
    /// Backtracking only looks at the most recent BlockTouchCancelNum entries of selList, because
    /// is_sellist_register_block_ridx starts its search at Count minus this value. With 3 and a
    /// chain of 7, only indices 4 to 6 can be touched again to shorten the chain.
    /// </summary>
    public int BlockTouchCancelNum = 3;     // ブロック通過から n 個以内が対象
    /// <summary>
    /// Recording toggle button. When it is left unassigned, Initialize stops right after score
    /// setup and the recording UI is never wired. When the recorder says the button should not be
    /// drawn, the button is deactivated instead.
    /// </summary>
    [SerializeField]
    private GameObject m_lobiObject     = default;

    /// <summary>
    /// Image and text children of the recording button, found in Initialize. The sprite name
    /// switches between the OFF and GO record images as recording stops or starts, and the text
    /// object receives the running animation.
    /// </summary>
    private UISprite m_imageSprite      = default;

    private GameObject m_imageText      = default;

    /// <summary>
    /// cam is the CameraCalc camera and camNGUI the NGUI camera, both found by name in Awake. The
    /// ratio and drain effects turn enemy and life-gauge positions into screen points with camNGUI,
    /// then back into world points with cam at depth -4, so the particles travel in cam's space.
    /// </summary>
    private Camera cam;
    private Camera camNGUI;
    // パラメータ
    private GameFieldParam gp;

    // 敵マネージャー
    public EnemyManager enemy_manager;
    /// <summary>
    /// Found by name in Initialize after the map has loaded, then copied into GameSystem so other
    /// systems share the same instances.
    /// </summary>
    public EnemyAttackManager enemy_atk_manager;

    // ゲームステータス
    public GAME_STATUS GameStatus;
    /// <summary>
    /// GameStatusNext and GameWaitCount matter only while GameStatus is WAIT, WAIT_POPUP or
    /// SHUFFLE. Each frame the count is decremented, and once it reaches 0 or below, GameStatus
    /// becomes GameStatusNext. SetNextState is the usual writer, though a few states write them
    /// directly.
    /// </summary>
    private GAME_STATUS GameStatusNext;
    private int GameWaitCount;

    /// <summary>
    /// These frame counts are scaled once, when the component is constructed, by
    /// TimeScaleController.getMulTime(). Counts passed to SetNextState are scaled a second time by
    /// getMulBaseTime(). Counts written straight into GameWaitCount, as in BLOCK_DELETING_DIVER and
    /// BLOCK_DELETING_ENEMY, keep only the first scaling. With a getMulTime() of 0.5, 30 becomes
    /// 15.
    /// </summary>
    private int GameBlockFallWaitCount = (int)(8 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

    private int GameWait_BlockToPlayer = (int)(30 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_PlayerChargeEff = (int)(30 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_PlayerChargeNon = (int)(10 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_ComboCharge = (int)(30 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_PlayerToEnemyPre = (int)(12 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_PlayerToEnemy = (int)(16 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_PlayerToEnemyDirect = (int)(90 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_PlayerToEnemyDirectCombo = (int)(30 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_EneAtkEndToEneAtkPre = (int)(10 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    /// <summary>
    /// Has no initializer, so it stays 0. SetNextState(TURN_END, 0, WAIT) then starts a WAIT with a
    /// count of 0; the first decrement reaches -1 and moves to TURN_END on the next frame, a
    /// one-frame pause.
    /// </summary>
    private int GameWait_EneAtkEndToTurnEnd;
    private int GameWait_EneAtkEndToWaveEnd = (int)(60 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_CountUp = (int)(20 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_EnemyDead = (int)(60 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int GameWait_WinWait = (int)(40 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	/// <summary>
	/// Also left at 0, so BLOCK_CHECK_TO_INPUT reaches INPUT_PRE after a single WAIT frame.
	/// GameWait_BlkChkToTurnAdd below behaves the same way for the step from BLOCK_CHECK to
	/// TURN_ADD.
	/// </summary>
	private int GameWait_BlkChkToInputPre;
    // 2013.3 @ 750ms把握用
    private int GameWait_BlkChkToTurnAdd;

    // カットインの表示時間１秒
    private int c_cutInStartTime_Diver = (int)(30 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int c_cutInStartTime_Enemy = (int)(30 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    /// <summary>
    /// nextStatusGoddessCutIn loads the goddess cut-in time into GameWaitCount. Like the other
    /// counts here, it is scaled by getMulTime() at construction.
    /// </summary>
    private int c_cutInGoddessTime = (int)(80 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int c_goddessAfterWait_EnemyDie = (int)(2 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int c_goddessDiverAfterWait_EnemyAlive = (int)(13 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
    private int c_goddessEnemyAfterWait_EnemyAlive = (int)(18 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

    // ゲームイベント
    public class GameFieldEvent
    {
        /// <summary>
        /// A delayed callback queued by SetEvent. delayCount drops by one on each UpdateGameField
        /// call, and the callback runs with param when it reaches 0. While any queued event has
        /// seqStop set, UpdateGameField only redraws and does not advance GameStatus.
        /// </summary>
        public int delayCount;
        public int param;
        public bool seqStop;
        public callbackEvent callBack;
    }
    /// <summary>
    /// Pending SetEvent entries. UpdateGameField walks the list from the end so entries can be
    /// removed during the loop.
    /// </summary>
    public List<GameFieldEvent> gameEvent = new List<GameFieldEvent>();

    // 敵選択中ブロック
    public List<BlockObject> selList = new List<BlockObject>();
    /// <summary>
    /// Blocks hit by enemy attacks that are waiting to be resolved. ENEMY_ATK_CHECK moves to
    /// BLOCK_DELETE_ENEMY while the list is non-empty. BLOCK_DELETING_ENEMY consumes it from the
    /// front, resolving at most one in-range block every GameBlockFallWaitCount frames.
    /// </summary>
    public List<BlockObject> enemyAttackBlockselList = new List<BlockObject>();
    /// <summary>
    /// BLOCK_DELETE_DIVER fills this with every block of every ComboInfo group before the chain is
    /// consumed, so the chained blocks stay listed after selList is cleared.
    /// </summary>
    public List<BlockObject> selectedBlocks = new List<BlockObject>();   // コンボの選択されているブロック

    /// <summary>
    /// Element of the most recently added or backtracked-to block, which is_same_element tests the
    /// next candidate against. It is reset to MULTI whenever the chain is emptied.
    /// </summary>
    private ELEMENT selListElement = ELEMENT.MULTI;
    /// <summary>
    /// Set only by Shuffle; SHUFFLE leaves blocks of these elements unchanged. nextStatusShuffle
    /// does not clear the list, so later shuffles started by ShuffleBySkill, or by a board with no
    /// deletable chain, reuse the last list given to Shuffle.
    /// </summary>
    private List<ELEMENT> ignoreElemList = new List<ELEMENT>();   // シャッフルで変換しない属性

    // 最後にタッチしたブロック
    private BlockObject touchObjectOld;

    // 選択ライン
    private GemLine gemLine;
    /// <summary>
    /// DrawUpdate rebuilds gemLine every frame from the adjacent connected pairs in selList and
    /// copies its mesh into gemLineMask.
    /// </summary>
    private GemLineMask gemLineMask;

    // ハイライトブロック
    public List<int> HilightBlocks = new List<int>();

    // 消えてる数字
    public List<GameObject> numberList = new List<GameObject>();

    // マネージャー
    [SerializeField]
    public BgGrid bgGrid;
    [SerializeField]
    public BgMask bgMask;
    [SerializeField]
    public BgBloom bgBloom;
    /// <summary>
    /// bgRange is hidden while a finger is down in INPUT and shown again on release.
    /// </summary>
    [SerializeField]
    public BgRange bgRange;

    // 宝箱流動判定 テスト用
    bool isBreakMode = false;
    /// <summary>
    /// The drop shop created by CONTINUE_DCSHOP_ST. It is destroyed when the WAIT_POPUP started by
    /// its close callback runs out.
    /// </summary>
    GameObject popup_dcshop;

    // 新規特殊ステージかのフラグ
    bool b_wave_event;
    /// <summary>
    /// Initialize sets b_wave_event for uncleared normal stages and for special stages with no
    /// clears, and stores the stage or event id in wave_event_id. The start and end fields remember
    /// the last wave number for which wave_start or wave_end was sent. Starting them at -1 lets the
    /// first wave fire, and comparing against them keeps each event from firing twice for the same
    /// wave.
    /// </summary>
    int wave_event_id;
    int wave_event_start = -1;
    int wave_event_start_l = -1;
    int wave_event_end = -1;

    /// <summary>
    /// Combo groups that CalcBlockCombo builds from selList, consumed by the deletion, combo and
    /// attack states. ComboCtx.All is passed to AttackEnemy as isAttackAll, so setting it makes the
    /// attack hit every living enemy.
    /// </summary>
    public ComboInfoLists ComboCtx = new ComboInfoLists();

    // 属性変換
    public bool b_calc_damage_any = false;

    /// <summary>
    /// count_connect is the floating chain counter that follows the finger, and
    /// m_AnimatorCountConnect drives its get_gem, get_multi and spawn_multi parameters. frame_gauge
    /// is the frame around the board, and its gem_count parameter tracks the chain length.
    /// </summary>
    GameObject count_connect;
    int count_connect_num = 0;
    Animator m_AnimatorCountConnect;
    GameObject frame_gauge;
    Animator m_AnimatorFrameGauge;
    /// <summary>
    /// Every child widget of the gauge segments named 01 to 18, added in order in Awake.
    /// CalcBlockCombo colours entries i*2 and i*2+1 for the i-th chained block, so each segment is
    /// expected to hold two widgets.
    /// </summary>
    List<UIWidget> frame_gauge_w = new List<UIWidget>();

    /// <summary>
    /// Next board row SHUFFLE will re-randomise. nextStatusShuffle resets it to 0, and SHUFFLE
    /// stops changing rows once it reaches 8.
    /// </summary>
    int shuffle_row_index = 0;
    /// <summary>
    /// nextStatusShuffle sets this from its is_skill argument, which is true only for
    /// ShuffleBySkill. INPUT_PRE clears it.
    /// </summary>
    public bool b_skill_shuffle = false;

    // BGM
    [HideInInspector]
    public int playBgmID_Now;
    [HideInInspector]
    public int playBgmID_Prev;
    /// <summary>
    /// playBgmID_Now is the track last requested, and playBgmID_Prev is the field track or the last
    /// regular wave track. playBgmID_Req holds an extra wave's track. ENEMY_WAVE_FREEZE plays it
    /// and then stores Prev in Req, so a following wave whose bgmID is below 0 plays Req (the
    /// earlier track) and clears it to 0.
    /// </summary>
    [HideInInspector]
    public int playBgmID_Req;

    int waitBGM_Count;
    /// <summary>
    /// TURN_ADD sets this when all enemies are dead, and ENEMY_WAVE_END reads it. While it is
    /// false, that state goes to TURN_ADD; once true, it is cleared and the next wave is released.
    /// </summary>
    public bool isWaveUpdate { get; set; }
    /// <summary>
    /// Frames that WAIT_BGM_CHANGE waits for a measure-synced BGM change (8 * 60 = 480).
    /// ChangeBGMCallback normally sets GameStatus from its int argument before then. If the count
    /// runs out first, the field moves to WaitBGM_NextGameStatus and the pending BGM callback is
    /// cancelled.
    /// </summary>
    int waitBGM_CountMax = 8 * 60;
    GAME_STATUS WaitBGM_NextGameStatus;

    //　有効行
    int valid_bottom_index = c_default_valid_bottom;

    // ダイヤグラム表示フラグ
    GameObject diagram;
    /// <summary>
    /// Last visibility applied to the diagram object. DispDiagram calls SetActive only when the
    /// saved HIDE_ATB flag has changed, unless forced.
    /// </summary>
    bool dispDiagram = true;

    // ウェイブターン
    GameObject wave_turn_num;
    /// <summary>
    /// wave_turn_num is the remaining-turn label under wave_turn_root. wave_turn_count is a prefab
    /// spawned on Panel_Center_Center to flash the remaining turns. Both are set only for stages
    /// with a turn limit.
    /// </summary>
    GameObject wave_turn_count;
    
    // フィールド開始トリガー
    bool StartReady = true;

    //最初の盤面が引かれた
    int FirstDrawCount = 3;

    // スキル使用フラグ
    bool b_used_skill = false;
    // 反撃フラグ(ダメージスキル中に反撃されるとゲージが0じゃないのにターンが進む)
    bool isDiverSkillCounter = false;
    // ライフへ向かっているエフェクトの数
    private int lifeChargeDelegateCount = 0;
    // 今のターンに保存しようしたことがあるのか
    private bool savedInCurrentTurn = false;

    // コールバック
    public System.Action OnDiverSkillEnded;
    /// <summary>
    /// DiverDamageEffect invokes OnDiverDamaged after spawning the damage number.
    /// </summary>
    public System.Action OnDiverDamaged;

    // ドロップアップ表示
    [SerializeField]
    private GameObject DropUpObject;
    /// <summary>
    /// Parts of the drop-up indicator, which SetDropUpUI shows while
    /// GemManager.ColorDropUpSurplusTurn is above 0. The gem sprite and frame colour follow the
    /// first target element, and DropUpTurn shows the remaining and maximum turns.
    /// </summary>
    [SerializeField]
    private UILabel DropUpTurn;
    [SerializeField]
    private UISprite DropUpFrame;
    [SerializeField]
    private UISprite DropUpJem;

    // ブロック移動テスト
    public bool MoveBlockTest;
    /// <summary>
    /// Test hook: while MoveBlockTest is on, Update moves the block at posX, posY to
    /// MoveBlockPosition through GemManager every frame, before any other check.
    /// </summary>
    public int posX;
    public int posY;
    public Vector2 MoveBlockPosition = Vector2.zero;

    private GameResourceManager grm;

    // エネミー攻撃のコールバックリスト
    public List<System.Action<EnemyAttackMeteo.CreateWitchBreatheParam>> CWBCBList = new List<System.Action<EnemyAttackMeteo.CreateWitchBreatheParam>>();         // コールバック
    /// <summary>
    /// CWBCBList and CWBPList are parallel queues. Each time BLOCK_DELETING_ENEMY consumes a queued
    /// enemy-hit block, it calls the front callback with the front parameter and removes both. It
    /// clears both when that queue empties, and Awake clears them for a fresh scene.
    /// </summary>
    public List<EnemyAttackMeteo.CreateWitchBreatheParam> CWBPList = new List<EnemyAttackMeteo.CreateWitchBreatheParam>();                                           // 引数

    // プレイデータを保存するか
    private bool savePlayData = true;
    // ゲーム開始最初の１度
    private bool isFirstSetup = true;

    
    // ---------------------------------------------------

    // 初期化
    void Awake()
    {
        // Caches the resource manager and the GameFieldParam singleton, then sets gp.offset_ly to
        // 152 before any board geometry is used in this method.
        grm = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance;
        gp = SingletonMonoBehaviour<GameFieldParam>.Instance;
        gp.offset_ly = 152.0f; // 画面幅を定義

        // GemManager is a property returning the GameFieldGemManager singleton, so this
        // initialisation runs on that shared instance before the field is built.
        GemManager.Initialize();

        // グラフィックの設定
        cam = GameObject.Find("CameraCalc").GetComponent<Camera>();
        // Scene objects here are found by exact name. Find returns null for a missing name, and
        // the chained GetComponent would then fail, so these names must match the scene.
        camNGUI = GameObject.Find("NGUICamera").GetComponent<Camera>();

        // 選択ライン
        gemLine = GameObject.Find("GemLine").GetComponent<GemLine>();
        // The line mask is the Mask child of GemLine. DrawUpdate feeds it the line mesh every
        // frame.
        gemLineMask = gemLine.transform.Find("Mask").GetComponent<GemLineMask>();

        // バトル
        battleTextRoot = GameObject.Find("battle_txt_root");
        battleNum = GameObject.Find("battle_num");

        // ダイヤグラム
        diagram = GameObject.Find("diagram");

        // ダメージ
        damageParam = Resources.Load("INGame/dmg_param") as GameObject;

        // エフェクト
        EffectManager.Load();

        // GameSystem is reset and then given the scene panels and anchors. Effects, popups and
        // labels throughout this class are parented to these by name.
        var gameSystem = SingletonMonoBehaviour<GameSystem>.Instance;
        gameSystem.Reset();

        // パネル情報
        gameSystem.Panel_BottomLeft = GameObject.Find("Panel_BottomLeft");
        gameSystem.Panel_Center_Center = GameObject.Find("Panel_Center_Center");
        gameSystem.Panel_Top = GameObject.Find("Panel_Top");
        gameSystem.Panel_TopBottom = GameObject.Find("Panel_TopBottom");
        gameSystem.Panel_Bottom = GameObject.Find("Panel_Bottom");
        gameSystem.RootGameObject = GameObject.Find("RootGameObject");
	    gameSystem.Anchor_Top = GameObject.Find("Anchor_Top");
	    gameSystem.Anchor_Center = GameObject.Find("Anchor_Center");
	    gameSystem.Anchor_Bottom = GameObject.Find("Anchor_Bottom");
        gameSystem.PanelGemTop = GameObject.Find("PanelGemTop");
        gameSystem.PanelGemBottom = GameObject.Find("PanelGemBottom");

        // コンボ
        count_connect = GameObject.Find("count_connect");
        // The Animator on count_connect receives get_gem, get_multi and spawn_multi in INPUT and
        // CalcBlockCombo.
        m_AnimatorCountConnect = count_connect.GetComponent<Animator>();

        frame_gauge = GameObject.Find("BG_Flame_Gauge");
        m_AnimatorFrameGauge = frame_gauge.GetComponent<Animator>();
        // Segment objects are named "01" to "18" by the {0:D2} format. All their children are
        // appended in that order, so the index into frame_gauge_w follows segment order.
        for(int i=1; i<=18; ++i) {
            Transform t = frame_gauge.transform.Find(string.Format("{0:D2}", i));
            for(int j=0; j<t.childCount; ++j) {
                frame_gauge_w.Add(t.GetChild(j).GetComponent<UIWidget>());
            }
        }
        // On screens other than the 5x8 aspect, the two side covers of the gauge frame are
        // switched off. On 5x8 the frame is rescaled below instead.
        if (!RootViewController.aspect5x8 && frame_gauge != null)
        {
            GameObject cover_L = frame_gauge.transform.Find("01_Flame_left/cover").gameObject;
            if (cover_L != null)
            {
                cover_L.SetActive(false);
            }
            GameObject cover_R = frame_gauge.transform.Find("01_Flame_right/cover").gameObject;
            if (cover_R != null)
            {
                cover_R.SetActive(false);
            }
        }

        // タッチパネル
        blockPanel[0] = Resources.Load("INGame/popup_window_trap_root") as GameObject;

        // ダイヤグラム表示
        DispDiagram(true);

        // 5x8 layout: widens the gauge frame by 1.06 times RootViewController.fr, shifts wave_root
        // by lx, and resizes the stage mask and the first-draw mask to fw.
        if(RootViewController.aspect5x8) {
            MenuUtil.Scale(frame_gauge, null, 1.06f * RootViewController.fr, 1f);
            MenuUtil.Position(GameObject.Find("wave_root"), null, RootViewController.lx, 0f);
            MenuUtil.WidgetSize(GameObject.Find("Stage_Mask"), null, RootViewController.fw, 40);
            MenuUtil.WidgetSize(GameObject.Find("FirstMask"), null, RootViewController.fw, RootViewController.fh);
        }

        CWBCBList.Clear();
        CWBPList.Clear();
    }
    /// <summary>
    /// Runs after Awake. Initialize loads the stage. Then, when SaveData holds a resumeEvent name,
    /// the play data is resumed, the event's resume data is restored and the saved data is cleared.
    /// </summary>
    void Start()
    {
        Initialize();

        // 中断セーブデータがあったら
        if (!string.IsNullOrEmpty(SaveData.Data.resumeEvent))
        {
            // 再開イベントを起動する
            SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume();
            SingletonMonoBehaviour<GameSystem>.Instance.playData.RestoreEventResumeData();
            SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData();
        }
    }
    /// <summary>
    /// Sets up one play of the stage. Reload true skips resume detection and gem loading, and it is
    /// passed on to diver setup. The order matters: the map must load before the enemy managers and
    /// GameSystem references are filled, and drop images need stageInfo and the server response.
    /// The recording button is wired last because its missing-button and hidden-button cases return
    /// early.
    /// </summary>
    public void Initialize(bool Reload = false)
    {
        GlobalParamObject GPO = SingletonMonoBehaviour<GlobalParamObject>.Instance;

        // ゲームステータス
        GameStatus = GAME_STATUS.NONE;
        GameStatusNext = GAME_STATUS.NONE;

        // 途中データを保存データからロードする
        SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteDataFirst();
        // Resume mode starts only when no resume event is pending, saved play data exists and this
        // is not a reload. GameStatus becomes RESUME only if Resume() succeeds; otherwise it stays
        // NONE and a fresh stage starts.
        if (String.IsNullOrEmpty(SaveData.Data.resumeEvent) && SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData(false) && !Reload)
        {
            // 復帰モードでスタート
            if (SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume())
            {
                GameStatus = GAME_STATUS.RESUME;
            }
        }

        // ウェイブ背景色
        Color? bgColor = null;
        // For stages of type 3, the ranking type changes the wave label. EIGHTEEN swaps its
        // sprite. ELEMENT moves it, chooses a background colour for the ranking attribute and
        // shows the element label.
        if (GPO.SpecialStageType == 3)
        {
            switch (GPO.SpecialRankingType)
            {
                // 歩数ランキングなら
                case RankingType.EIGHTEEN:
                    // ATBゲージをなしに
                    UISprite wave_label = GameObject.Find("wave_label").GetComponent<UISprite>();
                    wave_label.spriteName = "label_02";
                    var wave_label_w = wave_label.GetComponent<UIWidget>();
                    wave_label_w.MakePixelPerfect();
                    break;
                // 属性ダメージランキングなら
                case RankingType.ELEMENT:
                    // names is indexed by SpecialRankingAttribution to build label_03_<letter>, so
                    // the attribute must be 0 to 4, in the white, red, blue, green, purple order
                    // of this array.
                    var names = new[] { "w", "r", "b", "g", "p" };
                    switch ((ELEMENT)GPO.SpecialRankingAttribution)
                    {
                        case ELEMENT.WHITE:
                            bgColor = new Color(112f / 255f, 112f / 255f, 112f / 255f);
                            break;
                        case ELEMENT.RED:
                            bgColor = new Color(1f, 56f / 255f, 56f / 255f);
                            break;
                        case ELEMENT.BLUE:
                            bgColor = new Color(34f / 255f, 78f / 255f, 242f / 255f);
                            break;
                        case ELEMENT.GREEN:
                            bgColor = new Color(47f / 255f, 193f / 255f, 49f / 255f);
                            break;
                        case ELEMENT.PURPLE:
                            bgColor = new Color(201f / 255f, 17f / 255f, 212f / 255f);
                            break;
                    }
                    // ATBゲージを属性ダメージランキングに
                    GameObject wave_label_obj = GameObject.Find("wave_label");
                    var wave_label_trans = wave_label_obj.transform ;

                    wave_label_trans.localPosition = new Vector3(-285, wave_label_trans.localPosition.y, wave_label_trans.localPosition.z);

                    var wave_label_0 = wave_label_obj.GetComponent<UISprite>();
                    wave_label_0.spriteName = "label_03_base";
                    var wave_label_0_w = wave_label_0.GetComponent<UIWidget>();
                    wave_label_0_w.MakePixelPerfect();

                    var wave_label_1 = GameObject.Find("wave_label_element").GetComponent<UISprite>();
                    wave_label_1.gameObject.SetActive(true);
                    wave_label_1.enabled = true;
                    wave_label_1.spriteName = "label_03_" + names[GPO.SpecialRankingAttribution];
                    var wave_label_1_w = wave_label_1.GetComponent<UIWidget>();
                    wave_label_1_w.MakePixelPerfect();
                    break;
            }
        }
        // Any other stage type or attribute leaves bgColor null and falls back to the default
        // colour. The chosen colour also tints the turn panel later in this method.
        if (bgColor == null)
        {
            bgColor = new Color(236f / 255f, 0f / 255f, 92f / 255f);
        }

        GameObject.Find("stageNum_mat").GetComponent<UIWidget>().color = bgColor.Value;

        // フィールドセット
        if (GPO.SpecialStageType != 0)
        {
           // 回廊なら
           if(GPO.SpecialStageType == 4) { 
                // Corridor stages (type 4) load a substory map and other special stages an sp map,
                // both named from EventStageName.
                SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSubstory("substory_stage_" + GPO.EventStageName);
           } else { 
                SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp("stage_" + GPO.EventStageName);
           }
        }
        else
        {
            if (GPO.stageInfo == null)
            {
                // A normal stage without stageInfo cannot be loaded. StartReady is cleared so
                // Update does nothing, the scene changes to MpStage, and the rest of setup is
                // skipped.
                StartReady = false;
                SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpStage");
                return;
            }
            SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromName(GPO.stageInfo.set);
        }

        // （敵マネージャー）敵データを取得（敵データ初期化後に行うこと）
        enemy_manager = GameObject.Find("EnemyManager").GetComponent<EnemyManager>();
        // The enemy managers are looked up only after the map is loaded. GameSystem then receives
        // shared references to this field, the params, the data tables and both managers.
        enemy_atk_manager = GameObject.Find("EnemyAttackManager").GetComponent<EnemyAttackManager>();

        // ゲームシステムに欲しい物をセット
        SingletonMonoBehaviour<GameSystem>.Instance.field = this;
        SingletonMonoBehaviour<GameSystem>.Instance.param = gp;

        SingletonMonoBehaviour<GameSystem>.Instance.diverData = SingletonMonoBehaviour<RootController>.Instance.diverData;
        SingletonMonoBehaviour<GameSystem>.Instance.skillData = SingletonMonoBehaviour<RootController>.Instance.skillData;
        SingletonMonoBehaviour<GameSystem>.Instance.enemyData = SingletonMonoBehaviour<RootController>.Instance.enemyData;
        SingletonMonoBehaviour<GameSystem>.Instance.mapData = SingletonMonoBehaviour<RootController>.Instance.mapData;
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager = enemy_manager;
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager = enemy_atk_manager;

        // ジェムロード
        if (!Reload)
        {
            // Gems are loaded only on a non-reload Initialize. A reload keeps the gems already
            // loaded.
            GemManager.gemLoad();
        }

        // 宝箱ロード（サーバー未通信の時）
        if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
        {
            // Offline play rolls the four treasure boxes locally. A box drops when its rate is at
            // least Random.Range(0, 100), an integer from 0 to 99, so a rate of 30 drops on 31 of
            // the 100 values.
            GPO.dropBoxs.Clear();
            if (GPO.stageInfo != null)
            {
                var reward = GPO.stageInfo.reward;
                if (reward != null)
                {
                    if (reward.treasure_box1_drop_rate >= UnityEngine.Random.Range(0, 100))
                    {
                        GPO.dropBoxs.Add((int)TrapUtil.TRAP_TYPE.TRAP_BOX1);
                    }
                    if (reward.treasure_box2_drop_rate >= UnityEngine.Random.Range(0, 100))
                    {
                        GPO.dropBoxs.Add((int)TrapUtil.TRAP_TYPE.TRAP_BOX2);
                    }
                    if (reward.treasure_box3_drop_rate >= UnityEngine.Random.Range(0, 100))
                    {
                        GPO.dropBoxs.Add((int)TrapUtil.TRAP_TYPE.TRAP_BOX3);
                    }
                    if (reward.treasure_box4_drop_rate >= UnityEngine.Random.Range(0, 100))
                    {
                        GPO.dropBoxs.Add((int)TrapUtil.TRAP_TYPE.TRAP_BOX4);
                    }
                }
            }
        }

        // 宝箱登録
        if (GPO.stageInfo != null)
        {
            var reward = GPO.stageInfo.reward;
            if (reward != null)
            {
                GPO.dropBoxsImage.Clear();
                foreach (var drop in GPO.dropBoxs)
                {
                    // dropBoxs entries at or above TRAP_CLEAR_BOX show the clear-box image. Lower
                    // entries are mapped to the reward's box icon.
                    if (drop >= (int)TrapUtil.TRAP_TYPE.TRAP_CLEAR_BOX)
                    {
                        GPO.dropBoxsImage.Add((int)TrapUtil.TRAP_TYPE.TRAP_CLEAR_BOX);
                    }
                    else
                    {
                        GPO.dropBoxsImage.Add(reward.treasureBoxIcon(drop));
                    }
                }
            }
        }
        // Special stages discard those images and use the server's game-start response instead, or
        // the ranking response for type 3 stages.
        if (GPO.SpecialStageType != 0)
        {
            GPO.dropBoxsImage.Clear();
            if (GPO.SpecialStageType == 3)
            {
                if (SCAPI_GameStartRanking.Data.TREASURE_BOX1_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox1Reward.treasurebox_icon);
                }
                if (SCAPI_GameStartRanking.Data.TREASURE_BOX2_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox2Reward.treasurebox_icon);
                }
                if (SCAPI_GameStartRanking.Data.TREASURE_BOX3_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox3Reward.treasurebox_icon);
                }
                if (SCAPI_GameStartRanking.Data.TREASURE_BOX4_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox4Reward.treasurebox_icon);
                }
            }
            else
            {
                if (SCAPI_GameStart.Data.TREASURE_BOX1_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox1Reward.treasurebox_icon);
                }
                if (SCAPI_GameStart.Data.TREASURE_BOX2_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox2Reward.treasurebox_icon);
                }
                if (SCAPI_GameStart.Data.TREASURE_BOX3_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox3Reward.treasurebox_icon);
                }
                if (SCAPI_GameStart.Data.TREASURE_BOX4_DROP)
                {
                    GPO.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox4Reward.treasurebox_icon);
                }
            }
        }

        // Enemies are given the box images to carry and whether the stage is already cleared.
        enemy_manager.DropEnemyCheck(GPO.dropBoxsImage, SaveData.IsClearStage(GPO.stageNo));

        // ユニット情報取得
        if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
        {
            // Offline, diver info comes from the local server-client database before the divers
            // are initialised.
            SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo();
        }

        // ユニット初期化
        diverManager.Initialize(Reload);

        // 女神初期化
        GoddessesData.GoddessData gdd = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[
                                        SaveData.Data.setGoddess == 0 ? 99 : SaveData.Data.setGoddess];
        // The goddess data index is setGoddess, or 99 when setGoddess is 0.
        goddessManager.Initialize(gdd);

        // 敵データからエネミーボイスを読み込み
        GPO.getElement.Clear();
        // Preloads every voice of every enemy in every wave, keyed by enemy id and voice kind.
        // Enemy ids missing from EnemySets are skipped.
        foreach (var waveSet in SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets)
        {
            foreach (var enemy in waveSet.enemies)
            {
                var enemyID = enemy.enemyID;
                if (SingletonMonoBehaviour<RootController>.Instance.enemyData.EnemySets.ContainsKey(enemyID))
                {
                    var data = SingletonMonoBehaviour<RootController>.Instance.enemyData.EnemySets[enemyID];
                    if (data.voiceStart != null)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyID, "voiceStart", data.voiceStart);
                    }
                    if (data.voiceWin != null)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyID, "voiceWin", data.voiceWin);
                    }
                    if (data.voiceLose != null)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyID, "voiceLose", data.voiceLose);
                    }
                    foreach (var voice in data.voiceDmg)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyID, "voiceDmg", voice);
                    }
                    foreach (var voice in data.voiceAtk_long)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyID, "voiceAtk_long", voice);
                    }
                    foreach (var voice in data.voiceAtk_short)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(enemyID, "voiceAtk_short", voice);
                    }
                }
            }
        }

        // 女神ボイスをロード
        goddessManager.SetupVoice();

        // リザルトイベントがあるクリアしていないステージならイベント起動のフラグを立てる
        if (GPO.SpecialStageType == 0)
        {
            // Normal stages play the stage events only until the stage is cleared.
            if (!SaveData.IsClearStage(GPO.stageNo))
            {
                b_wave_event = true;
                wave_event_id = GPO.stageNo;
            }
        }
        else
        {
            // Special stages enable the events while EventClearCount is 0 or less, using the event
            // stage id.
            bool wave_event_clear_flag = GPO.EventClearCount <= 0 ? true : false;
            if (wave_event_clear_flag)
            {
                b_wave_event = true;
                wave_event_id = GPO.EventStageID;
            }
        }

        // 特殊ギミック初期化
        stageGimmickManager.Initialize();

        // プレイ回数カウント
        if (SCAPI_Analystycs.enable)
        {
            // Analytics events are sent only when SCAPI_Analystycs.enable is set.
            TapjoyUnity.Tapjoy.TrackEvent("Play", "Start", GPO.stageNo);
            MetapsAnalyticsScript.TrackEvent("PlayStage", "StartCount");
        }
        // The continue count restarts on every Initialize.
        GPO.GameContinueCount = 0;

        // ウェイブ残り数
        if (TurnRule())
        {
            // Stages with a turn limit (gameTurn above 0) show the remaining-turn panel tinted
            // with the stage colour and load the countdown prefab.
            Transform t = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top.transform.Find("wave_turn_root");
            if (t != null)
            {
                t.Find("stageNum_mat").GetComponent<UIWidget>().color = bgColor.Value;
                t.gameObject.SetActive(true);
                wave_turn_num = t.Find("turn_num").gameObject;

                // 縦画面端末
                if (RootViewController.aspect5x8)
                {
                    // ウェイブ・タイトル
                    MenuUtil.Position(GameObject.Find("wave_turn_root"), null, RootViewController.lx, 0f);
                }
            }
            wave_turn_count = Resources.Load("INGame/turn_count") as GameObject;
        }

        // Score is initialised before the optional recording setup, since the early returns that
        // follow would otherwise skip it.
        SingletonMonoBehaviour<GameSystem>.Instance.playScore.InitScore();
        if (m_lobiObject == null) {
            return;
        }
        LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
        // When the recorder reports that the button should not be drawn, the button is hidden and
        // never gets a callback.
        if(!lobi.IsRecordButtonDraw()) {
            m_lobiObject.SetActive(false);
            return;
        }
        Transform lobiObjectTrans = m_lobiObject.transform;
        m_imageText = lobiObjectTrans.Find("button_txt").gameObject;
        var recording_flag = 0;
        // Recording starts automatically only after the tutorial, outside IP event stages, when
        // recording is allowed and permitted, and not on a resumed play. IP filtering is switched
        // on with it, and off when the stage qualifies but recording is not permitted or the play
        // is resumed.
        if(SaveData.Data.bTutorialEnd && GPO.EventStageIPFlag == false && SaveData.Data.canLobiRecord) {
            if (SaveData.Data.isLobiRecordPermit && GameStatus != GAME_STATUS.RESUME)
            {
                diverManager.diver_manager.SetIPFiltering(true);
                lobi.RecordStart();
                recording_flag = 1;
                lobi.CreateTurmButtonAnimation(m_imageText);
            }
            else
            {
                diverManager.diver_manager.SetIPFiltering(false);
            }
        }
        // recording_flag selects the sprite: 0 gives the OFF image, 1 the GO image.
        LobiWrapper.RecordType[] RECORD_TYPES = new LobiWrapper.RecordType[] {
            LobiWrapper.RecordType.OFF, LobiWrapper.RecordType.GO
        };
        m_imageSprite = lobiObjectTrans.Find("button_image").GetComponent<UISprite>();
        m_imageSprite.spriteName = lobi.GetRecordFileName(RECORD_TYPES[recording_flag]);
        ButtonObject bo = m_lobiObject.GetComponent<ButtonObject>();
        // The button acts only during INPUT and moves the field to LOBI_RECORD_CHECK. A running
        // recording is stopped and posted, and the button is reset; otherwise a confirmation
        // dialog opens. LOBI_RECORD_CHECK returns to INPUT once the recorder's check ends,
        // starting a recording if one was allowed.
        bo.callBack = (int dummy1, int dummy2) => {
            if(GameStatus != GAME_STATUS.INPUT) {
                return;
            }
            GameStatus = GAME_STATUS.LOBI_RECORD_CHECK;
            if(lobi.isRecording) {
                lobi.RecordStop();
                lobi.PostMovie(LobiWrapper.PostType.EN_ROUTE);
                diverManager.diver_manager.SetIPFiltering(false);
                m_imageSprite.spriteName = lobi.GetRecordFileName(RECORD_TYPES[(int)LobiWrapper.RecordType.OFF]);
                lobi.DestroyTurmButtonAnimation(m_imageText);
            } else {
                lobi.ConfirmationRecord(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center);
            }
        };
    }
    /// <summary>
    /// Restores what a fresh start would have shown, for RESUME_UPDATE after play data is restored:
    /// the drop-up indicator, current BGM, wave label for the restored wave, wave background, pause
    /// button and move-floor display.
    /// </summary>
    void ResumeInitialize()
    {
        // ドロップアップ
        SetDropUpUI();

        // BGMを再生
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Now, SoundManager.BGM_CONNECT.IMMIDIATE, null);

        // ウェイブ情報初期化
        var ws = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
        // The label shows EnemyWaveCountDisp plus one, and the boss and extra flags come from the
        // current wave set.
        SetWave(enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountMaxDisp, ws.type == "boss", ws.extra);

        // ウェイブ背景
        backgroundManager.SetWaveBg(enemy_manager.EnemyWaveCount, true);

        // ポーズボタンにコールバックを設置
        uiManager.ResetPauseButton(PauseButtonCallback);

        // 移動フロア
        stageGimmickManager.VisibleMoveField();
    }
    public bool IsResumeStart()
    {
        return GameStatus == GAME_STATUS.RESUME;
    }
    public Camera Cam
    {
        get {
            return this.cam;
        }
    }
    public Camera CamNGUI
    {
        get
        {
            return this.camNGUI;
        }
    }
    public int goddessContinueCount
    {
        get
        {
            return goddessManager.continuityCount;
        }
        set
        {
            goddessManager.continuityCount = value;
        }
    }
    public GoddessSkill GoddessSkill
    {
        get
        {
            return goddessManager.goddessSkill;
        }
    }
    /// <summary>
    /// True while the goddess effect still has turns left.
    /// </summary>
    public bool GoddessSkillExecuted
    {
        get
        {
            return goddessManager.lastTurn > 0;
        }
    }
    /// <summary>
    /// These properties look the singletons up on every access instead of caching them, so they
    /// always return whichever instance is current.
    /// </summary>
    public GameFieldGemManager GemManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldGemManager>.Instance;
        }
    }
    public GameFieldInputManager InputManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldInputManager>.Instance;
        }
    }
    public GameFieldEffectManager EffectManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldEffectManager>.Instance;
        }
    }
    private GameFieldTreasureManager treasureManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldTreasureManager>.Instance;
        }
    }
    private GameFieldGoddessManager goddessManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;
        }
    }
    private GameFieldBackgroundManager backgroundManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldBackgroundManager>.Instance;
        }
    }
    private GameFieldCutInManager cutinManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldCutInManager>.Instance;
        }
    }
    public GameFieldDiverManager diverManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldDiverManager>.Instance;
        }
    }
    private GameFieldStageGimmickManager stageGimmickManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldStageGimmickManager>.Instance;
        }
    }
    private GameFieldUIManager uiManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldUIManager>.Instance;
        }
    }
    public GameFieldDebugManager debugManager
    {
        get
        {
            return SingletonMonoBehaviour<GameFieldDebugManager>.Instance;
        }
    }
    /// <summary>
    /// Builds the board for FIELD_MAKE and RESUME_UPDATE. It seeds the random generator, creates
    /// the blocks, places enemy-attack blocks from the map's init sets, and builds the background
    /// grid and images. isFirstSetup is cleared here, after FIELD_MAKE has already read it to
    /// choose BLOCK_START_FIRST.
    /// </summary>
    private void CreateField()
    {
        isFirstSetup = false;
        // ジェムのランダム開始位置決定（このゲーム限定）
        if (SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemRandom > 0 && !SaveData.IsClearStage(SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo))
        {
            // gemRandom seeds the board only while the stage is uncleared. A positive gemSeed is
            // applied after it, so it wins when both are set. Both change UnityEngine.Random for
            // everything that draws from it afterwards.
            UnityEngine.Random.seed = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemRandom;
        }

        // ジェムのランダムを固定する
        if (SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemSeed > 0)
        {
            UnityEngine.Random.seed = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemSeed;
        }

        // ブロック生成
        GemManager.CreateField();

        // 初期ブロック
        var initSetCount = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets.Count;
        // Each map init set becomes an enemy attack at its x, y with its status, passing 0 as the
        // last argument.
        for (var i = 0; i < initSetCount; ++i)
        {
            var setX = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].x;
            var setY = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].y;
            var setStatus = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].status;
            enemy_atk_manager.SetEnemyAttack(setX, setY, setStatus, 0);
        }

        // 背景格子
        MapData.FieldInfo info = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info;
        // The grid mesh is built from the 7 by 9 block array passed by ref. CreateBgMesh rebuilds
        // it the same way when the goddess leaves.
        bgGrid.CreateMesh(ref GemManager.fieldBlocks, 7, 9);
        bgGrid.SetImage(SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.FrontImageName);
        bgGrid.SetImage(info.FrontImageName);

        backgroundManager.SetBackImage();
        backgroundManager.SetWaveBg(0, true);
    }
    // ブロック選択リストをリセット
    private void ResetBlockList()
    {
        // Clears the connect flag on every chained block, empties the chain, forgets the last
        // touched block, and recomputes the combo so previews and counters return to their empty
        // state.
        int cnt = selList.Count;
        for (var i = 0; i < cnt; ++i)
        {
            selList[i].Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
        }
        selList.Clear();
        selListElement = ELEMENT.MULTI;
        touchObjectOld = null;
        CalcBlockCombo();
    }
    public void CreateBgMesh()
    {
        bgGrid.CreateMesh(ref GemManager.fieldBlocks, 7, 9);
        bgGrid.ReBuild();
    }
    /// <summary>
    /// Sends an effect from a diver's face to an enemy. The enemy takes its hit only when the
    /// effect arrives, through attackEnemyDelegate.
    /// </summary>
    public void CreateEffectToEnemy(int diverIndex, int enemyIndex, int point, GameFieldEffectManager.EFFECT_ID effectId, ELEMENT effectElement)
    {
        var start_pos = diverManager.diver_manager.Diver(diverIndex).GetFacePosition();
        var destPos = enemy_manager.GetEnemyTargetPos(enemyIndex);
		EffectManager.CreateEffectToTarget(effectId, start_pos, destPos, effectElement, () =>
        {
            attackEnemyDelegate(enemyIndex, destPos, point);
        });
    }
    /// <summary>
    /// Same, but starting from board cell x, y. CounterAttack and the goddess attacks pass cells
    /// such as (3, -1) and (3, 1), which need not be on the board.
    /// </summary>
    public void CreateEffectToEnemy(int x, int y, int enemyIndex, int point, GameFieldEffectManager.EFFECT_ID effectId, ELEMENT effectElement)
    {
        var start_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
        var destPos = enemy_manager.GetEnemyTargetPos(enemyIndex);
        EffectManager.CreateEffectToTarget(effectId, start_pos, destPos, effectElement, () =>
        {
            attackEnemyDelegate(enemyIndex, destPos, point);
        });
    }
    /// <summary>
    /// Applies the hit on arrival. If isDiverSkillCounter is set, as CounterAttack does, one extra
    /// turn is added to the score. The flag is cleared on every arrival.
    /// </summary>
    void attackEnemyDelegate(int EnemyIndex,Vector3 TargetPos, int Point)
    {
        enemy_manager.SetHitDamage(EnemyIndex, TargetPos, Point);
        if (isDiverSkillCounter)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
        }
        isDiverSkillCounter = false;
    }

    /// <summary>
    /// Sends an effect from a board cell to a diver's face, coloured by the diver's MAIN or sub
    /// element. On arrival it animates the matching charge label.
    /// </summary>
    private void CreateEffectToDiver(int x, int y, int diverIndex, int point, DiverObject.ELEMENT_TYPE Type = DiverObject.ELEMENT_TYPE.MAIN)
    {
        var diver = diverManager.diver_manager.Diver(diverIndex);
        var effect_id = GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER;
        var start_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
        var target_pos = diver.GetFacePosition();
        var element = diver.GetElement(Type);
        SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(effect_id, start_pos, target_pos, element, () =>
        {
            if (Type == DiverObject.ELEMENT_TYPE.MAIN)
                attackChargeDiverDelegate(target_pos, point, diverIndex);
            else
                attackChargeDiverDelegateSub(target_pos, point, diverIndex);
        });
    }
    /// <summary>
    /// Animates the main charge number. LabelNumber is given a starting value of ChargePoint minus
    /// point (floored at 0), the point and GameWait_CountUp, and the label is coloured by the
    /// diver's element; a ChargePoint of 500 with point 120 starts at 380. An idle or finished
    /// charge animator gets combo, otherwise start. A point of 0 does nothing.
    /// </summary>
    void attackChargeDiverDelegate(Vector3 pos, int point, int param)
    {
        if (point > 0)
        {
            var charge = diverManager.diver_manager.Diver(param).ChargeNumber;
            int value = Mathf.Max(diverManager.diver_manager.Diver(param).ChargePoint - point, 0);
            UILabel lbl = MenuUtil.LabelNumber(charge, "pos/charge_value", value, point, GameWait_CountUp);
            lbl.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diverManager.diver_manager.Diver(param).Element];

            var anim = charge.GetComponent<Animator>();
            if (anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_idle") ||
                anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_end"))
            {
                MenuUtil.SetTrigger(charge, null, "combo");
            }
            else
            {
                MenuUtil.SetTrigger(charge, null, "start");
            }
            diverManager.diver_manager.Diver(param).FaceIcon.Attack();
        }
    }
    /// <summary>
    /// Same as attackChargeDiverDelegate, but for the sub element's charge number, colour and
    /// ChargePointSub.
    /// </summary>
    void attackChargeDiverDelegateSub(Vector3 pos, int point, int param)
    {
        if (point > 0)
        {
            var charge = diverManager.diver_manager.Diver(param).ChargeNumberSub;
            int value = Mathf.Max(diverManager.diver_manager.Diver(param).ChargePointSub - point, 0);
            UILabel lbl = MenuUtil.LabelNumber(charge, "pos/charge_value", value, point, GameWait_CountUp);
            lbl.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diverManager.diver_manager.Diver(param).ElementSub];

            var anim = charge.GetComponent<Animator>();
            if (anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_idle") ||
                anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_end"))
            {
                MenuUtil.SetTrigger(charge, null, "combo");
            }
            else
            {
                MenuUtil.SetTrigger(charge, null, "start");
            }
            diverManager.diver_manager.Diver(param).FaceIcon.Attack();
        }
    }
	
    /// <summary>
    /// Sends an effect from board cell x, y to the life gauge. Only negative points hurt, because
    /// lifeChargeDelegate ignores positive ones. Heal effects are therefore visual here, while
    /// callers add the heal to ChargePoint themselves.
    /// </summary>
    public void CreateEffectToLife(int x, int y, int point, ELEMENT element, GameFieldEffectManager.EFFECT_ID effectId = GameFieldEffectManager.EFFECT_ID.PTCL_A, System.Action playDamageSE = null )
    {
        var effect_id = effectId;
        var start_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
        var target_pos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
        var effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(effect_id, start_pos, target_pos, element, () =>
        {
        });
        effect.random_circle = 0.0f;
        effect.AttackPoint = point;
        effect.callBackParam = (int)element;
        effect.callBack = (vPos,vPoint,vParam) =>
            {
                lifeChargeDelegate(vPos, vPoint, vParam);
            };
        // Raised for each effect and lowered on arrival. INPUT writes resume data only when this
        // is 0 or below, so no life effect is still in flight when the turn is saved.
        lifeChargeDelegateCount++;
    }
    /// <summary>
    /// Enemy-to-life version. The point is negated so a positive attack value arrives as damage.
    /// </summary>
    public void CreateEffectToLife(int enemyIndex, int point, ELEMENT element)
    {
        var effect_id = GameFieldEffectManager.EFFECT_ID.ENEMY_TO_LIFE;
        var start_pos = enemy_manager.GetEnemyTargetPos(enemyIndex);
        var target_pos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
        var effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(effect_id, start_pos, target_pos, element, () =>
        {
        });
        effect.random_circle = 0.0f;
        effect.AttackPoint = -point;
        effect.callBackParam = (int)element;
        effect.callBack = (vPos, vPoint, vParam) =>
        {
            lifeChargeDelegate(vPos, vPoint, vParam);
        };
        lifeChargeDelegateCount++;
    }
    /// <summary>
    /// Spawns three particles from the enemy to the life gauge, the second and third delayed by 0.1
    /// and 0.2. Only the first carries the damage callback and is counted in
    /// lifeChargeDelegateCount.
    /// </summary>
    public void CreateEffectToLifeForRatio(int enemyIndex, int point, ELEMENT elem)
    {
        var ptclObj = (GameObject)Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
        var ptclMove = ptclObj.GetComponent<PtclMoveTarget>();
        var enemyPos = enemy_manager.GetEnemyTargetPos(enemyIndex);
        enemyPos = camNGUI.WorldToScreenPoint(enemyPos);
        ptclObj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
        ptclObj.transform.position = cam.ScreenToWorldPoint(new Vector3(enemyPos.x, enemyPos.y, -4));
        var targetPos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
        targetPos = camNGUI.WorldToScreenPoint(targetPos);
        ptclMove.TargetPos = cam.ScreenToWorldPoint(new Vector3(targetPos.x, targetPos.y, -4));
        ptclMove.random_circle = 0.0f;
        ptclMove.AttackPoint = -point;
        ptclMove.callBackParam = (int)elem;
        ptclMove.callBack = (vPos, vPoint, vParam) =>
        {
            lifeChargeDelegate(vPos, vPoint, vParam);
        };
        lifeChargeDelegateCount++;

        ptclObj = (GameObject)Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
        ptclMove = ptclObj.GetComponent<PtclMoveTarget>();
        ptclObj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
        ptclObj.transform.position = cam.ScreenToWorldPoint(new Vector3(enemyPos.x, enemyPos.y, -4));
        ptclMove.TargetPos = cam.ScreenToWorldPoint(new Vector3(targetPos.x, targetPos.y, -4));
        ptclMove.delay = 0.1f;
        ptclObj = (GameObject)Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
        ptclMove = ptclObj.GetComponent<PtclMoveTarget>();
        ptclObj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
        ptclObj.transform.position = cam.ScreenToWorldPoint(new Vector3(enemyPos.x, enemyPos.y, -4));
        ptclMove.TargetPos = cam.ScreenToWorldPoint(new Vector3(targetPos.x, targetPos.y, -4));
        ptclMove.delay = 0.2f;
    }
    /// <summary>
    /// Drain visual from an enemy to a point offset from the life gauge. AttackPoint and
    /// callBackParam are set to 0, and this method sets no callback.
    /// </summary>
    public void CreateDrainEffect(int enemyIndex)
    {
        var ptclObj = (GameObject)Instantiate(EffectManager.EffectBtoD[0], Vector3.zero, Quaternion.identity);
        var ptclMove = ptclObj.GetComponent<PtclMoveTarget>();
        var enemyPos = enemy_manager.GetEnemyTargetPos(enemyIndex);
        enemyPos = camNGUI.WorldToScreenPoint(enemyPos);
        ptclObj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
        ptclObj.transform.position = cam.ScreenToWorldPoint(new Vector3(enemyPos.x, enemyPos.y, -4));
        var targetPos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
        targetPos.x += 0.35f;
        targetPos.y += -0.15f;
        targetPos = camNGUI.WorldToScreenPoint(targetPos);
        ptclMove.TargetPos = cam.ScreenToWorldPoint(new Vector3(targetPos.x, targetPos.y, -4));
        ptclMove.AttackPoint = 0;
        ptclMove.callBackParam = 0;
    }
    /// <summary>
    /// A diver counterattack. It picks an enemy for elem and dmg, starts the hit, sends a white
    /// effect from cell (3, -1) and sets isDiverSkillCounter. Until the hit lands, INPUT only locks
    /// dead divers instead of continuing, TURN_END waits, and enemies do not act in
    /// ENEMY_ATK_CHECK.
    /// </summary>
    public void CounterAttack(ELEMENT elem, int dmg)
    {
        var enemyIndex = enemy_manager.GetTargetEnemyEstimate(elem, dmg);
        enemy_manager.SetHitDamageStart(enemyIndex, dmg, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, elem, ATTACK_TYPE.NORMAL);
        CreateEffectToEnemy(3, -1, enemyIndex, dmg, GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_counter");
        isDiverSkillCounter = true;
    }
    /// <summary>
    /// Applies a life-gauge effect on arrival. Damage (a negative point) is negated, scaled by the
    /// leader guard rate for its element, reduced by the divers' Guard, and cut again while a
    /// DAMAGE_CUT goddess has turns left; a guard rate of 0.8 turns 200 into 160 before Guard. A
    /// result above 0 is applied with a random Damage SE. Counter runs for every damage hit, and
    /// the in-flight count drops on every call.
    /// </summary>
    void lifeChargeDelegate(Vector3 pos, int point, int param, System.Action playDamageSE = null )
	{
        if (point < 0)
        {
            // ダメージ
            point = -point;
            float leaderGuardRate = diverManager.leaderSkill.InvokeGetRate<DamageGuard>(s => s.GuardRate((ELEMENT)param));
            point = (int)(point * leaderGuardRate);
            point = diverManager.diver_manager.Guard(point, (ELEMENT)param);
            if (goddessManager.goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT && goddessManager.lastTurn > 0)
            {
                point = (int)(point * goddessManager.goddessSkill.ToBehave<DamageCut>().CutDamage());
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_barriar");
            }
            if (point > 0)
            {
                diverManager.diver_manager.SetDamagePoint(point, (ELEMENT)param);
                if (playDamageSE == null)
                {
                    int rand = UnityEngine.Random.Range(0, 3);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Damage", rand);
                }
                else
                {
                    playDamageSE();
                }
            }
            diverManager.diver_manager.Counter();
        }
        lifeChargeDelegateCount--;
    }
    /// <summary>
    /// Spawns the dmg_param prefab that Awake loaded, places it at pos on the centre panel with the
    /// number, then invokes OnDiverDamaged through Exec.
    /// </summary>
    public void DiverDamageEffect(Vector2 pos, int point)
    {
        GameObject go = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, this.damageParam);
        go.transform.localPosition = pos;
        MenuUtil.LabelText(go, "dmg_value", point.ToString(), false);
        OnDiverDamaged.Exec();
    }
    /// <summary>
    /// Board bounds for enemy-hit blocks: columns 0 to 6 and rows from the valid bottom to 8. The
    /// touch and trap checks stop at row 7 instead.
    /// </summary>
    public bool IsRange(int px, int py)
    {
        int bottom = GetValidBottomIndex();
        if (px < 0 || px >= 7 || py < bottom || py >= 9)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Plays a marker effect at the block's local position on the bottom-left panel.
    /// </summary>
    public void LookBlock(int x, int y)
    {
        var e = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, EffectManager.PfEffect[6]);
        var lp = gp.getLocalPosition(x, y);
        e.transform.localPosition = lp;
    }

    /// <summary>
    /// Collects every block whose IsNormal() is true, scanning the whole fieldBlocks array.
    /// </summary>
    public List<BlockObject> GetConvertibleBlock() {
        List<BlockObject> block_list = new List<BlockObject>();
        var blocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks;
        var fieldM = blocks.GetLength(0);
        var fieldN = blocks.GetLength(1);
        for (var m = 0; m < fieldM; ++m) {
            for (var n = 0; n < fieldN; ++n) {
                BlockObject block = blocks[m, n];
                if (block.IsNormal())
                {
                    block_list.Add(block);
                }
            }
        }
        return block_list;
    }

    /// <summary>
    /// Picks num distinct blocks at random from convertibleBlocks, marks each, changes only its
    /// element to elm, and removes it from the list, so the caller's list shrinks by num.
    /// </summary>
    public void RandomChangeBlock(List<BlockObject> convertibleBlocks, int num, ELEMENT elm) {
        for(int i = 0; i < num; ++i) {
            var index = UnityEngine.Random.Range(0, convertibleBlocks.Count);
            int x = convertibleBlocks[index].GetX();
            int y = convertibleBlocks[index].GetY();
            SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock(x, y);
            SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlockElementOnly(x, y, elm);
            convertibleBlocks.Remove(convertibleBlocks[index]);
        }
    }

    /// <summary>
    /// Same-element test for a touch candidate. NONE never matches, and neither does a block that
    /// is locked without being guarded or powered up. Otherwise ElementUtil.Equal compares the
    /// block with selListElement, which is reset to MULTI when the chain is empty.
    /// </summary>
    bool is_same_element(BlockObject obj)
    {
        if (obj.getElement() == ELEMENT.NONE) return false;
        if (obj.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !obj.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD) && obj.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !obj.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)) return false;
        if (selList.Count == 0) selListElement = ELEMENT.MULTI;
        if (ElementUtil.Equal(selListElement, obj.getElement()) == true)
			return true;
        return false;
}

    /// <summary>
    /// Checks adjacency in all eight directions to the last chained block; any block qualifies when
    /// the chain is empty. (2,3) links to (3,4) but not to (4,3).
    /// </summary>
    bool is_link_block(BlockObject obj)
    {
        if (obj.getElement() == ELEMENT.NONE) return false;
        if (selList.Count == 0) return true;
        var last_obj = selList[selList.Count - 1];
        int last_x = last_obj.GetX();
        int last_y = last_obj.GetY();
        int obj_x = obj.GetX();
        int obj_y = obj.GetY();
        if (Mathf.Abs(last_x - obj_x) <= 1 && Mathf.Abs(last_y - obj_y) <= 1) return true;
        return false;
    }
    public bool is_sellist_register_block(BlockObject obj)
    {
            var cnt = selList.Count;
            for (var i = 0; i < cnt; ++i)
            {
                if (selList[i] == obj)
                    return true;
            }
        return false;
    }
    /// <summary>
    /// Searches only the last ridx chain entries and returns how far from the end the block is: 0
    /// for the last, 1 for the one before, -1 when absent. With 5 entries and ridx 3, indices 2 to
    /// 4 are checked, and index 3 returns 1.
    /// </summary>
    private int is_sellist_register_block_ridx(BlockObject obj, int ridx)
    {
            var beg = Mathf.Max(selList.Count - ridx, 0);
            var cnt = selList.Count;
            for (var i = beg; i < cnt; ++i)
            {
                if (selList[i] == obj)
                    return selList.Count - 1 - i;
            }
        return -1;
    }

	/// <summary>
	/// Handles one touching frame. It first tries to add the nearest unselected neighbour of the
	/// last block within the touch radius. If none qualifies, it tries to backtrack to one of the
	/// recent chain blocks and truncates the chain there. CalcBlockCombo runs on every path so the
	/// preview follows the finger.
	/// </summary>
	void TouchRegisterBlock(float px, float py)
	{
        Vector2 touch_point = new Vector2(px, py);
		// Cell under the finger. The (int) cast truncates toward zero, so a touch slightly left of
		// or below the board still maps to column or row 0.
		int ix = (int)((px - gp.offset_x) / gp.bwidth);
		int iy = (int)((py - gp.offset_y) / gp.bheight);
        float sphareScale = gp.rateH;

        int bottom = GetValidBottomIndex();

        // --------------------------
        // 未選択のブロック 追加登録
        // --------------------------
        List<BlockObject> RegistBlock = new List<BlockObject>();
        // Candidates are the 3x3 cells around the touched cell, limited to columns 0 to 6 and rows
        // from the valid bottom up to 7. The last touched block and blocks of a non-matching
        // element are excluded.
        for (int y = iy - 1; y <= iy + 1; ++y)
		{
			for (int x = ix - 1; x <= ix + 1; ++x)
			{
                if (x < 0 || x >= 7 || y < bottom || y >= 8) continue;
                BlockObject block = GemManager.fieldBlocks[x, y];
                // 今回のタッチよりも変動している ブロックと属性が同じ
                if (touchObjectOld != block && is_same_element(block))
                {
                    // Item blocks can never join a chain.
                    if(block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)) {
                        continue;
                    }
                    // During an in-game event, blocks flagged MARKED are left out.
                    if (SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent)
                    {
                        if (!block.Test(BlockObject.FIELD_STATUS.MARKED))
                        {
                            RegistBlock.Add(block);
                        }
                    }
                    else
                    {
                        RegistBlock.Add(block);
                    }
                }
			}
		}

        // A chain made only of MULTI blocks can be extended only with more MULTI blocks.
        // MultiTestOnly is also true for an empty list, hence the Count check.
        bool isMulti = MultiTestOnly() && selList.Count > 0;
        int selectIndex = -1;
        float BlockTouchDist = BlockTouchDistL * sphareScale;
        // 選択しているブロックと繋がっているブロックを探す
        for (int i = 0; i < RegistBlock.Count; ++i)
        {
            bool multiOk = true;
            if (isMulti) multiOk = (RegistBlock[i].getElement() == ELEMENT.MULTI);
            if (is_link_block(RegistBlock[i]) && !is_sellist_register_block(RegistBlock[i]) && multiOk)
            {
                float dist = Vector2.Distance(get_block_pos(RegistBlock[i].GetX(), RegistBlock[i].GetY()), touch_point);
                int dir = 0;
                //レーダー補正
                if (touchObjectOld != null)
                {
                    // dx*dy is 1 or -1 only for a diagonal step. In that case the distance is
                    // measured to a point on the segment from the previous block toward the
                    // candidate, not to the candidate's centre. scale is 0.70710856 times
                    // BlockTouchDistC, about 0.636 with 0.9; with centres (0,0) and (100,100) the
                    // point is about (63.6, 63.6).
                    dir = (RegistBlock[i].GetX() - touchObjectOld.GetX()) * (RegistBlock[i].GetY() - touchObjectOld.GetY());
                    if (Mathf.Abs(dir) == 1)
                    {
                        Vector2 a = get_block_pos(RegistBlock[i].GetX(), RegistBlock[i].GetY());
                        Vector2 b = get_block_pos(touchObjectOld.GetX(), touchObjectOld.GetY());
                        float scale = 0.70710856f * BlockTouchDistC;
                        Vector2 lineOn = new Vector2(Mathf.Lerp(b.x, a.x, scale), Mathf.Lerp(b.y, a.y, scale));
                        dist = Vector2.Distance(lineOn, touch_point);
                    }
                }
                // 中心くらべ

                if (dist <= BlockTouchDist)
                {
                    // Shrinking BlockTouchDist to each accepted distance makes the nearest block
                    // within the radius win.
                    BlockTouchDist = dist;
                    selectIndex = i;
                }
            }
        }
        if (selectIndex >= 0)
        {
            var block = RegistBlock[selectIndex];
            // リストに登録
            selList.Add(block);

            // The block that was last gets the direction to the new block and a select_count of 24
            // for its chain animation.
            if (selList.Count >= 2)
            {
                var prev_obj = selList[selList.Count - 2];
                var last_obj = selList[selList.Count - 1];
                prev_obj.select_dx = last_obj.GetX() - prev_obj.GetX();
                prev_obj.select_dy = last_obj.GetY() - prev_obj.GetY();
                prev_obj.select_count = 24;
            }
			selListElement = block.getElement();
            // The Trace SE variant is the chain length minus one, so the sound steps as the chain
            // grows.
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Trace", selList.Count - 1);
            block.Set(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
            CalcBlockCombo();
            touchObjectOld = block;
            return;
        }

        // ---------------------------
        // 選択されているブロック 除外
        // ---------------------------
        selectIndex = -1;
        // Second pass, for backtracking. The radius is reset to the full BlockTouchDistL.
        BlockTouchDist = BlockTouchDistL * sphareScale;

        // タッチした座標で何かに重なっているブロック
        for (int i = 0; i < RegistBlock.Count; ++i)
        {
            // 範囲内にあるのは選択済みのブロック
            int selectRIdx = is_sellist_register_block_ridx(RegistBlock[i], BlockTouchCancelNum);
            if (selectRIdx >= 0)
            {
                bool skip = true;
                int x = RegistBlock[i].GetX();
                int y = RegistBlock[i].GetY();
                float dist = Vector2.Distance(get_block_pos(x, y), touch_point);

                // For the last two chain blocks (ridx 0 or 1), a touch farther than
                // BlockTouchDistS does not count; ridx 2 uses the full radius. With rateH 1,
                // touching 35 away from the previous block does not shorten the chain, but 25
                // does.
                if (selectRIdx <= 1 && dist > BlockTouchDistS * sphareScale) skip = false;
                if (dist <= BlockTouchDist && skip)
                {
                    BlockTouchDist = dist;
                    selectIndex = i;
                }
            }
        }
        if (selectIndex >= 0)
        {
            var selBlock = RegistBlock[selectIndex];
            // Truncation happens only when the chain holds two or more blocks.
            if (selList.Count - 1 > 0)
            {
                // selListを選択ブロック位置まで消去
                int cnt2 = 0;
                for (cnt2 = 0; cnt2 < selList.Count; ++cnt2)
                {
                    if (selList[cnt2] == selBlock) break;
                }
                // Everything after the touched block is removed. For chain A, B, C, D with B
                // touched, cnt2 is 1 and removeCount is 2, dropping C and D.
                int removeCount = selList.Count - (cnt2 + 1);
                for (int i = 0; i < removeCount; ++i)
                {
                    var block = selList[i + cnt2 + 1];
                    block.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
                    // Dropped blocks lose their connect flag. They also lose their combo number
                    // unless their specialPow is above the default.
                    if(block.combo_number != null && block.specialPow <= ComboCtx.ComboDefaultPow) {
                        Destroy(block.combo_number);
                        block.combo_number = null;
                    }
                    // Each dropped block's select direction is pointed back at its predecessor in
                    // the chain, with select_count 24.
                    if ((i + cnt2 + 1) >= 1)
                    {
                        var prev_obj = selList[i + cnt2 + 1];
                        var last_obj = selList[i + cnt2];
                        prev_obj.select_dx = last_obj.GetX() - prev_obj.GetX();
                        prev_obj.select_dy = last_obj.GetY() - prev_obj.GetY();
                        prev_obj.select_count = 24;
                    }
                }
                selList.RemoveRange(cnt2 + 1, removeCount);
                CalcBlockCombo();

                // The touched block becomes the end of the chain: it is now the last touched
                // block, the next addition must match its element, and the Trace SE plays for the
                // shorter length.
                touchObjectOld = selBlock;
                selListElement = selBlock.getElement();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Trace", selList.Count - 1);
            }
        }
        // Reached on the backtrack path and when nothing changed, so the preview is refreshed on
        // every touching frame.
        CalcBlockCombo();
    }

    /// <summary>
    /// Centre of cell x, y in touch coordinates: the offset plus the cell size times the index plus
    /// half a cell. With offset_x 10 and bwidth 80, column 2 is at 10 + 160 + 40 = 210.
    /// </summary>
    public Vector2 get_block_pos(int x, int y)
    {
        var pos = new Vector2(gp.offset_x + x * gp.bwidth + gp.bwidth / 2, gp.offset_y + y * gp.bheight + gp.bheight / 2);
        return pos;
    }
    /// <summary>
    /// Converts the cell centre to world space through RootViewController.camRoot at depth dist.
    /// </summary>
    public Vector3 get_block_pos_3d(int x, int y, float dist)
    {
        var pos2d = get_block_pos(x, y);
        return ScreenToWorldPoint(new Vector3(pos2d.x, pos2d.y, dist));
    }

    public Vector3 WorldToScreenPoint(Vector3 pos)
    {
        return SingletonMonoBehaviour<RootViewController>.Instance.camRoot.WorldToScreenPoint(pos);
    }
    public Vector3 ScreenToWorldPoint(Vector3 pos)
    {
        return SingletonMonoBehaviour<RootViewController>.Instance.camRoot.ScreenToWorldPoint(pos);
    }

    void BreakGem_CheckItem(int x, int y)
	{
        if (x < 0 || x >= 7 || y < 0 || y >= 9) return;
	}

    /// <summary>
    /// Counts how many full ComboBlockNum runs fit in the longest stretch of non-MULTI blocks. It
    /// returns 0 unless the chain has no MULTI and at least one connected block; with ComboBlockNum
    /// 5, a 12-block chain gives 2. INPUT uses it to flag spawn_multi, and BLOCK_DELETE_DIVER uses
    /// it to turn the last block into a MULTI.
    /// </summary>
    int MultiTest()
    {
        int multiNum = 0, multiCntMax = 0, cnt = 0;
        bool selected = false;
        if (selList.Count > 0)
        {
            foreach (BlockObject block in selList)
            {
                if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT)) selected = true;
                if (block.getElement() == ELEMENT.MULTI)
                {
                    ++multiNum;
                    cnt = 0;
                }
                else
                {
                    ++cnt;
                    multiCntMax = Mathf.Max(multiCntMax, cnt);
                }
            }
        }
        if (selected == false) return 0;
        int limit = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.ComboBlockNum;
        if (multiCntMax >= limit && multiNum <= 0) return multiCntMax / limit;
        return 0;
    }
	/// <summary>
	/// True when every chained block is MULTI, including when the chain is empty.
	/// </summary>
	public bool MultiTestOnly() {
		if(selList.Count > 0) {
			foreach(BlockObject block in selList) {
				if(block.getElement() != ELEMENT.MULTI) {
					return false;
				}
			}
		}
		return true;
	}
    
    /// <summary>
    /// True when the chain is long enough to call the goddess, compared with
    /// gameSystemData.Goddess18Num.
    /// </summary>
    bool Test18()
    {
        if (this.selList.Count >= SingletonMonoBehaviour<RootController>.Instance.gameSystemData.Goddess18Num)
        {
            return true;
        }
        return false;
    }

    public bool InGameGoddess()
    {
        return goddessManager.InGameGoddess();
    }
    bool IsGoddessExist()
    {
        return goddessManager.IsGoddessExist();
    }
    /// <summary>
    /// Records a cell as a packed x, y and immediately changes its element. While the list is
    /// non-empty, a release commits only when the chain length equals the number of highlighted
    /// cells.
    /// </summary>
    public void AddHilightBlock(int x, int y, ELEMENT elem)
    {
        HilightBlocks.Add(BlockObject.PackedXY(x, y));
        GemManager.fieldBlocks[x, y].element = elem;
    }
    public void ClearHilightBlock()
    {
        HilightBlocks.Clear();
    }
    public bool ExistHilightBlock()
    {
        return HilightBlocks.Count > 0 ? true : false;
    }
    /// <summary>
    /// Measure-synced BGM changes report back here with the state to enter, ending WAIT_BGM_CHANGE
    /// before its timeout.
    /// </summary>
    void ChangeBGMCallback(int param)
    {
        GameStatus = (GAME_STATUS)param;
    }
    /// <summary>
    /// Drops the current finger chain and every preview tied to it: the selection, damage
    /// estimates, active elements, enemy target blinking, and the combo counter and gauge.
    /// </summary>
    void InputSequenceCancel() {
        // セレクト中のブロックを解除
        ResetBlockList();
        // ダメージダイバーを解除
        diverManager.diver_manager.ClearChargePointEstimate(false);
        diverManager.diver_manager.ClearDiversActiveElement();
        // 敵のターゲット点滅を解除
        enemy_manager.SelectTargetAll(false);
        // コンボの解除
        m_AnimatorCountConnect.SetBool("get_multi", false);
        m_AnimatorCountConnect.SetInteger("get_gem", 0);
        m_AnimatorFrameGauge.SetInteger("gem_count", 0);
        MenuUtil.LabelText(count_connect, "Label_count", string.Empty, false);
        MenuUtil.LabelText(count_connect, "Label_total", string.Empty, false);
        count_connect_num = 0;
    }

    //ゲームステートの更新
    void UpdateGameField()
    {
        // The first-draw mask stays up for three updates while images load, then is hidden.
        if(FirstDrawCount > 0)
        {
            FirstDrawCount--;
            //３度フレームを表示したらマスク解除（画像ロード待ち）
            if (FirstDrawCount <= 0)
            {
                GameObject o = GameObject.Find("FirstMask");
                if(o != null)
                {
                    o.SetActive(false);
                }
            }
        }
        // ****新規 特効登録
        bool seqStop = false;
        // Queued SetEvent callbacks tick down on each update. seqStop is collected from every
        // entry seen, including ones that fire in this update, so the state machine also pauses
        // for that frame.
        for (var i = gameEvent.Count - 1; i >= 0; --i)
        {
            if (gameEvent[i].seqStop) seqStop = true;
            var ge = gameEvent[i];
            if (--ge.delayCount <= 0)
            {
                // A null callback is allowed and acts as a plain timed pause, which is how
                // TURN_ADD uses it after enemies die.
                if (gameEvent[i].callBack != null) gameEvent[i].callBack(gameEvent[i].param);
                gameEvent.Remove(gameEvent[i]);
            }
        }
        // ********************
        if (goddessManager.isSequenceStop) seqStop = true;

        // 種族限定ダメージスキル中もダイバーアニメーションチェックを行う
        diverManager.diver_manager.update();

        // Score updates run even while the sequence is paused.
        SingletonMonoBehaviour<GameSystem>.Instance.playScore.UpdateScore();

        // While paused by an event or the goddess, only drawing runs; no state, input or timer
        // advances.
        if (seqStop)
        {
            DrawUpdate();
            return;
        }

        // プレーヤー選択中なら
        if (GameStatus == GAME_STATUS.INPUT)
        {
            // ゲームコントローラ
            if (diverManager.diver_manager.CheckDiversAlive() == false)
            {
                // If all divers are dead during input while a counterattack hit is still
                // travelling, the divers are only locked and the outcome waits for the hit.
                // Otherwise the continue or lose flow starts.
                if (isDiverSkillCounter)
                {
                    diverManager.diver_manager.SetDiversLockAll(true);
                }
                else
                {
                    nextStatusContinue();
                }
            }
            else
            {
                // A diver whose skill has started takes over when no skill attack is already
                // running. Skill attack mode is switched on, the diver's face icon is raised, and
                // the field enters SKILL_ATK.
                var diver = diverManager.diver_manager.CheckDiversSkillStarted();

                // ユニットのアビリティチェック
                if (diver != null && diverManager.skillAttackDiver == null)
                {
                    diverManager.diver_manager.SetSkillAtk(true);
                    diverManager.skillAttackDiver = diver;
                    //アビリティの表情アイコンを上にする
                    SetSkillFaceIcon(diverManager.diver_manager.DiverIndex(diverManager.skillAttackDiver));
                    GameStatus = GAME_STATUS.SKILL_ATK;
                }
            }
        }

        switch (GameStatus)
        {
            // ---------------------
            // 休業中
            // ---------------------
            case GAME_STATUS.RESUME:
                // RESUME only defers the rebuild by one update.
                GameStatus = GAME_STATUS.RESUME_UPDATE;
                break;
            // Rebuilds the board, then overwrites it with the saved play data before the UI is
            // restored and input begins.
            case GAME_STATUS.RESUME_UPDATE:
                // ゲームフィールドパネル生成
                CreateField();
                SingletonMonoBehaviour<GameSystem>.Instance.playData.RestoreData();
                SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(goddessManager.goddessExist);
                ResumeInitialize();

                GameStatus = GAME_STATUS.INPUT_PRE;
                break;
            // ---------------------
            //       共通
            // ---------------------
            // ポップアップが出で後の待機
            case GAME_STATUS.WAIT_POPUP:
                // WAIT_POPUP works like WAIT, and also destroys the drop shop popup when the time
                // is up.
                if (--GameWaitCount <= 0)
                {
                    GameStatus = GameStatusNext;
                    if (popup_dcshop != null)
                    {
                        Destroy(popup_dcshop);
                        popup_dcshop = null;
                    }
                }
                break;
            // ---------------------
            //    　待機 BGM
            // ---------------------
            case GAME_STATUS.WAIT_BGM_CHANGE:
                // Timeout for WAIT_BGM_CHANGE, used when the BGM callback does not arrive within
                // waitBGM_CountMax frames.
                if (--waitBGM_Count <= 0)
                {
                    GameStatus = WaitBGM_NextGameStatus;
                    SingletonMonoBehaviour<SoundManager>.Instance.CancelBGM_Callback();
                }
                break;
            // ---------------------
            //     　待機
            // ---------------------
            case GAME_STATUS.WAIT:
                // Generic timer: GameWaitCount counts down, and GameStatusNext takes over at 0. A
                // count of 0 still costs one update.
                if (--GameWaitCount <= 0)
                {
                    GameWaitCount = 0;
                    GameStatus = GameStatusNext;
                }
                break;
            // ---------------------
            //     　待機
            // ---------------------
            case GAME_STATUS.WAIT2:
                // WAIT2 does nothing; the field stays here until other code sets GameStatus.
                break;
            // ---------------------
            //   　ブロック シャッフル
            // ---------------------
            case GAME_STATUS.SHUFFLE:
                // Every c_shuffle_row_count updates, the next row from 0 up to 7 gets a new random
                // element in each column, except for blocks whose element is in ignoreElemList.
                if ((GameWaitCount % c_shuffle_row_count) == 0)
                {
                    int count = shuffle_row_index;
                    if (count < 8)
                    {
                        for (int i = 0; i < 7; ++i)
                        {
                            if (!ignoreElemList.Contains(GemManager.fieldBlocks[i, count].getElement()))
                            {
                                int r = GemManager.get_element();
                                GemManager.ChangeBlockElementOnly(i, count, (ELEMENT)r);
                            }
                        }
                        shuffle_row_index++;
                    }
                }
                if (--GameWaitCount <= 0)
                {
                    // After the animation the board must offer a deletable chain. If it still does
                    // not, ChangeBlock_One is applied before the next state.
                    if (!GemManager.CheckDeleteBlock())
                    {
                        GemManager.ChangeBlock_One();
                    }
                    GameStatus = GameStatusNext;
                }
                break;
            // ---------------------
            //    ウェイブ初期処理
            // ---------------------
            case GAME_STATUS.NONE:
                // フィールド初期化
                GameStatus = GAME_STATUS.FIELD_MAKE;

                // イベント開始
                if (b_wave_event)
                {
                    // The stage_start event begins in the same update that moves on to FIELD_MAKE.
                    SingletonMonoBehaviour<EventManager>.Instance.Start("stage_start", wave_event_id, 0, 0, true);
                }
                break;
            // isFirstSetup is read before CreateField clears it, so only the first board build
            // takes the BLOCK_START_FIRST path. The field BGM then starts immediately and becomes
            // both the current and previous track.
            case GAME_STATUS.FIELD_MAKE:
                // ゲームフィールドパネル生成
                GameStatus = isFirstSetup ? GAME_STATUS.BLOCK_START_FIRST : GAME_STATUS.BLOCK_START;
                CreateField();

                // フィールドのBGMにセット
                playBgmID_Prev = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.bgmNo;
                playBgmID_Now = playBgmID_Prev;
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<RootController>.Instance.mapData.Info.bgmNo, SoundManager.BGM_CONNECT.IMMIDIATE);

                //ゲームフィールドパネル生成待
                break;

            // Each update runs the gem pipeline: item and move checks, starting moves, ordering
            // new blocks, then animating. The state waits until UpdateMovingBlock reports that
            // nothing is moving.
            case GAME_STATUS.BLOCK_START_FIRST:
            case GAME_STATUS.BLOCK_START:
                GemManager.CheckItemBlock();
                GemManager.CheckMoveBlock();
                GemManager.StartMoveBlock();
                GemManager.OrderNewBlock();
                // 最初にブロック落下
                if (!GemManager.UpdateMovingBlock())
                {
                    // Only on the first fill: flashes the remaining turns, hooks up the pause
                    // button and shows the move floors.
                    if (GameStatus == GAME_STATUS.BLOCK_START_FIRST)
                    {
						if(TurnRule())
						{
							int rt1 = RestTurn();
							GameObject o1 = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, wave_turn_count);
							MenuUtil.SetLayer(o1, wave_turn_count.layer);
							MenuUtil.LabelText(o1, "count_scale/count_value", rt1.ToString(), false);
						}
						uiManager.ResetPauseButton(PauseButtonCallback);
						
						// 移動フロア
						stageGimmickManager.VisibleMoveField();
					}
                    // --------- ウェイブ開始
                    GameStatus = GAME_STATUS.ENEMY_WAVE_DISP;
                }
                break;
            // ---------------------
            //  ウェイブ終了処理
            // ---------------------
            case GAME_STATUS.ENEMY_WAVE_END:
                // Ends any running event, then waits while treasure boxes are still dropping.
                SingletonMonoBehaviour<EventManager>.Instance.End(0);
                if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.CheckDropBox())
                {
                    break;
                }

                // When the wave was not marked as updated, the divers lock and the field goes
                // through TURN_ADD, which sets isWaveUpdate once it sees all enemies dead.
                if (!isWaveUpdate)
                {
                    GameStatus = GAME_STATUS.TURN_ADD;
                    // ダイバーたちをアニメーションロック
                    diverManager.diver_manager.SetDiversLockAll(true);
                    break;
                }
                else
                {
                    isWaveUpdate = false;
                }
                //　ウェイブの解放エフェクトを出す
                enemy_manager.ReleaseEnemy();

                // 次のウェイブ順点滅に設定
                GameStatus = GAME_STATUS.ENEMY_WAVE_WALK_START;

                // ****新規 ウェイブ終了の特効登録
                if (b_wave_event)
                {
                    // wave_end is sent at most once per displayed wave number.
                    if (wave_event_end != enemy_manager.EnemyWaveCountDisp)
                    {
                        SingletonMonoBehaviour<EventManager>.Instance.Start("wave_end", wave_event_id, enemy_manager.EnemyWaveCountDisp, 0, true);
                        wave_event_end = enemy_manager.EnemyWaveCountDisp;
                    }
                }
                // ********************
                // ウェイブ表記用ローカルカウンター 初期化
                enemy_manager.EnemyWaveCountLocal = 0;
                break;
            // ---------------------
            //  ウェイブ移動演出
            // ---------------------
            case GAME_STATUS.ENEMY_WAVE_WALK_START:
                //　背景テクスチャ変更
                backgroundManager.SetWaveBg(enemy_manager.EnemyWaveCount, false);
                // Sets the new wave background, then moves to ENEMY_WAVE_DISP after 10 frames.
                SetNextState(GAME_STATUS.ENEMY_WAVE_DISP, 10, GAME_STATUS.WAIT);
                //　新ウェイブ顔見せ演出
                break;
            // ---------------------
            //  ウェイブ表示演出
            // ---------------------
            case GAME_STATUS.ENEMY_WAVE_DISP:
                {
                    // カットインだしたら専用BGMを再生
                    var ws = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
                    // Extra waves defer their track to ENEMY_WAVE_FREEZE through playBgmID_Req.
                    // Other waves change BGM on the next measure when they have a track of their
                    // own, or restore the requested track after an extra wave. A successful
                    // PlayBGM sends the field to WAIT_BGM_CHANGE.
                    if (ws.extra)
                    {
                        playBgmID_Req = ws.bgmID;
                        GameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
                    }
                    else
                    {
                        // BGM
                        if (ws.bgmID >= 0)
                        {
                            playBgmID_Prev = ws.bgmID;
                            playBgmID_Now = playBgmID_Prev;
                            if (SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(ws.bgmID, SoundManager.BGM_CONNECT.MEASURE, ChangeBGMCallback, 54))
                            {
                                GameStatus = GAME_STATUS.WAIT_BGM_CHANGE;
                                WaitBGM_NextGameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
                                waitBGM_Count = waitBGM_CountMax;
                            }
                        }
                        else if (playBgmID_Req > 0)
                        {
                            playBgmID_Now = playBgmID_Req;
                            if (SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Req, SoundManager.BGM_CONNECT.MEASURE, ChangeBGMCallback, 54))
                            {
                                GameStatus = GAME_STATUS.WAIT_BGM_CHANGE;
                                WaitBGM_NextGameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
                                waitBGM_Count = waitBGM_CountMax;
                            }
                            playBgmID_Req = 0;
                        }

                        // スレディング不具合対策
                        if (GameStatus != GAME_STATUS.WAIT_BGM_CHANGE)
                        {
                            // Without a pending BGM change, the display starts after a plain
                            // 40-frame wait.
                            SetNextState(GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE, 40, GAME_STATUS.WAIT);
                        }
                    }
                }
                break;
            //  BGMの変更を通知、変更に合わせてウェイブ開始
            case GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE:
                {
                    // 枠出演
                    var ws = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
                    // SetWave returns true only for extra waves. Those freeze for 270 base frames
                    // while the EX panel shows, and then the extra track starts.
                    if (SetWave(enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountMaxDisp, ws.type == "boss", ws.extra))
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.ResetBGM();
                        GameStatus = GAME_STATUS.ENEMY_WAVE_FREEZE;
                        GameWaitCount = 270;
                        // This scaled value replaces the one above: 270 frames times
                        // getMulBaseTime().
                        GameWaitCount = (int)(270 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulBaseTime());
                    }
                    else
                    {
                        GameStatus = GAME_STATUS.ENEMY_WAVE_START;
                    }
                }
                break;
            case GAME_STATUS.ENEMY_WAVE_FREEZE:
                // 枠表示中
                if (--GameWaitCount <= 0)
                {
                    // Starts the extra wave's track and leaves the earlier track in playBgmID_Req
                    // for the next regular wave.
                    playBgmID_Now = playBgmID_Req;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Req, SoundManager.BGM_CONNECT.IMMIDIATE);
                    playBgmID_Req = playBgmID_Prev;
                    GameStatus = GAME_STATUS.ENEMY_WAVE_START;
                }
                break;
            // ---------------------
            //  ウェイブ実処理
            // ---------------------
            case GAME_STATUS.ENEMY_WAVE_START:
                // 敵情報設定
                enemy_manager.SetEnemy();
                // Enemies are placed and the stage gimmicks notified, then ENEMY_WAVE_START_WAIT
                // runs after 20 frames.
                stageGimmickManager.WaveStart();
                SetNextState(GAME_STATUS.ENEMY_WAVE_START_WAIT, 20, GAME_STATUS.WAIT);
                break;
            case GAME_STATUS.ENEMY_WAVE_START_WAIT:
                //　技
                enemy_manager.FirstAttack();
                // After any first attack the board is checked, and the black mask set in TURN_ADD
                // is removed.
                GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
                GemManager.fieldBlackMask = false;
                break;
                // 移動フロア
            case GAME_STATUS.MOVE_FLOOR:
                // Each gimmick state calls its Run method on every update spent here. Its callback
                // returns the field to BLOCK_CHECK_TO_INPUT and unbinds the enemy attack objects.
                stageGimmickManager.RunMoveField(() =>
                {
                    GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
                    enemy_atk_manager.UnbindObject();
                });
                break;
                // 大砲
            case GAME_STATUS.CANNON:
                stageGimmickManager.RunCannon(() =>
                    {
                        GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
                        enemy_atk_manager.UnbindObject();
                    });
                break;
                // ブラックホール
            case GAME_STATUS.BLACK_HOLE:
                stageGimmickManager.RunBlackHole(() =>
                {
                    GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
                    enemy_atk_manager.UnbindObject();
                });
                break;
            //  クリックが可能な状態を作成
            case GAME_STATUS.INPUT_PRE:
                // プレイヤー入力開始
                if (stageGimmickManager.isTurnOnceMoveField && !isSkillTurn() && 0 < SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList.Count)
                {
                    // INPUT_PRE runs the once-per-turn gimmicks in priority order (move floor,
                    // cannon, then black hole) and skips them on skill turns. Each comes back here
                    // through BLOCK_CHECK_TO_INPUT. Only when none applies is the turn set up for
                    // input.
                    GameStatus = GAME_STATUS.MOVE_FLOOR;
                }
                else if (stageGimmickManager.isTurnOnceCannon && !isSkillTurn())
                {
                    GameStatus = GAME_STATUS.CANNON;
                }
                else if (stageGimmickManager.isTurnOnceBlackHole && !isSkillTurn())
                {
                    enemy_atk_manager.BindObject();
                    GameStatus = GAME_STATUS.BLACK_HOLE;
                }
                else
                {
                    // プレイヤー入力開始
                    if (!GemManager.CheckDeleteBlock())
                    {
                        // A board with no deletable chain is shuffled first, then enters INPUT.
                        nextStatusShuffle(GAME_STATUS.INPUT);
                    }
                    else
                    {
                        GameStatus = GAME_STATUS.INPUT;
                    }
                    // Per-turn reset: enemy field attacks end, the attack zoom is restored, divers
                    // unlock, and estimates and active elements clear. A goddess skill that is not
                    // one-shot is switched off.
                    enemy_atk_manager.EndField();

                    //////////////////////////////////
                    // 攻撃位置カメラを入力位置に戻す
                    enemy_manager.SetPrevAttackZoom(false);

                    // ダイバーのアニメーションロックを解除する
                    diverManager.diver_manager.SetDiversLockAll(false);
                    // ダメージ予測を解除
                    diverManager.diver_manager.ClearChargePointEstimate(false);
                    diverManager.diver_manager.ClearDiversActiveElement();

                    // 女神スキルをセットしていなから
                    if (!goddessManager.goddessSkill.IsSkillOneShot())
                    {
                        // 女神スキル終了
                        goddessManager.goddessSkill.SetSkillStart(false);
                    }
                    // 女神スキルを一回のアタックで終了
                    goddessManager.goddessSkill.skillActivateOneTurn = false;

                    // ****新規 ウェイブ開始
                    if (b_wave_event)
                    {
                        // wave_start fires when either the displayed wave or the local turn
                        // counter differs from the last one sent. Extra waves skip it, and the
                        // wave index is bounds-checked before the wave set is read.
                        if (wave_event_start != enemy_manager.EnemyWaveCountDisp + 1 || wave_event_start_l != enemy_manager.EnemyWaveCountLocal + 1)
                        {
                            bool cutInFlag = true;
                            if (SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets.Count > enemy_manager.EnemyWaveCount)
                            {
                                var ws = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
                                if (ws.extra)
                                {
                                    cutInFlag = false;
                                }
                            }
                            if (cutInFlag)
                            {
                                SingletonMonoBehaviour<EventManager>.Instance.Start("wave_start", wave_event_id, enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountLocal + 1, true);
                                wave_event_start = enemy_manager.EnemyWaveCountDisp + 1;
                                wave_event_start_l = enemy_manager.EnemyWaveCountLocal + 1;
                            }
                        }
                    }
                    // ********************

                    // ターンフラグを初期化
                    if (b_used_skill)
                    {
                        b_used_skill = false;
                    }
                    // シャッフルフラグを初期化
                    b_skill_shuffle = false;
                    // （２位以下のアビリティは→）スキル用SEがはいらないように初期化しておく
                    SetSkillSETag("");   // 初期化
                    // ブロックパネル初期化
                    blockPanelCounter = 0;
                    blockPanelEnable = false;
                    // Lets the new turn write resume data once more.
                    savedInCurrentTurn = false;
                }
                break;
            // ここからプレイヤー
            // ---------------------
            case GAME_STATUS.LOBI_RECORD_CHECK:
                // Waits for the recorder's confirmation check to finish, then returns to INPUT and
                // starts recording if it was allowed.
                LobiWrapper lw = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
                if(!lw.IsRecoredCheckExit()) {
                    GameStatus = GAME_STATUS.INPUT;
                    if(lw.canRecored) {
                        diverManager.diver_manager.SetIPFiltering(true);
                        m_imageSprite.spriteName = lw.GetRecordFileName(LobiWrapper.RecordType.GO);
                        lw.CreateTurmButtonAnimation(m_imageText);
                        lw.RecordStart();
                    }
                }
                break;
            case GAME_STATUS.INPUT:
                // If enemies are already dead on entering input, the turn ends at once with the
                // divers locked.
                if (enemy_manager.CheckEnemyAlive() == false)
                {
                    GameStatus = GAME_STATUS.TURN_ADD;
                    // ダイバーたちをアニメーションロック
                    diverManager.diver_manager.SetDiversLockAll(true);
                }
                else
                {
                    // ユーザー操作
                    // レジュームできるデータを保存しておく
                    if (savedInCurrentTurn == false && lifeChargeDelegateCount <= 0)
                    {
                        // Resume data is written once per turn, and only after every life effect
                        // has landed.
                        SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
                        SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
                        savedInCurrentTurn = true;
                    }

                    //Main
                    if (InputManager.Touch)
                    {
                        // ブロック選択
                        TouchRegisterBlock(InputManager.TouchPosition.x, InputManager.TouchPosition.y);

                        bgRange.gameObject.SetActive(false);

                        // コンボ存在チェック
                        if (count_connect != null) {
                            // The counter follows the finger in cell units, clamped to columns 0
                            // to 6. Moving the finger above or below the board cancels the chain:
                            // with offset_y 0 and bheight 80, y 720 gives py 8.5 and cancels,
                            // while y 700 gives 8.25 and does not.
                            float px = (InputManager.TouchPosition.x - gp.offset_x) / gp.bwidth - 0.5f;
                            px = Mathf.Clamp(px, 0, 6);

                            float py = (InputManager.TouchPosition.y - gp.offset_y) / gp.bheight - 0.5f;
                            count_connect.transform.localPosition = gp.getLocalPosition(px, py);
                            
                            // ユーザーが上下盤面外をタッチしたらキャンセル
                            if(py >= 8.5f || py <= -1.5f) {
                                InputSequenceCancel();
                            }
                        }

                        // コンボカウント表示
                        bool isConnectedAtOnce = MultiTest() > 0 ? true : false;
                        m_AnimatorCountConnect.SetBool("spawn_multi", isConnectedAtOnce);
                        // ブロック実行予定のダメージを表示する(敵表示タップに変更された)
                        if (selList.Count <= 0)
                        {
                            // An empty chain clears the damage estimates; a non-empty one
                            // refreshes which divers are highlighted.
                            diverManager.diver_manager.ClearChargePointEstimate(true);
                            diverManager.diver_manager.ClearDiversActiveElement();
                        }
                        else
                        {
                            diverManager.diver_manager.UpdateDiversActiveElement();
                        }

                        // ブロックパネル
                        if (blockPanelCounter < c_blockPanelCount)
                        {
                            // Counts touching frames up to 16 for the tap-to-inspect check on
                            // release.
                            ++blockPanelCounter;
                            blockPanelEnable = true;
                        }
                    }
                    else
                    {
                        // Finger released: the counter and gauge are cleared, then the chain is
                        // merged, committed or discarded.
                        bgRange.gameObject.SetActive(true);

                        // コンボカウント削除
                        m_AnimatorCountConnect.SetBool("get_multi", false);
                        m_AnimatorCountConnect.SetInteger("get_gem", 0);
                        m_AnimatorFrameGauge.SetInteger("gem_count", 0);
                        MenuUtil.LabelText(count_connect, "Label_count", string.Empty);
                        MenuUtil.LabelText(count_connect, "Label_total", string.Empty);
                        count_connect_num = 0;

                        // マルチ窓開く
                        if (selList.Count >= 2 && MultiTestOnly())
                        {
                            // Two or more chained MULTI blocks fuse into one MULTI at the last
                            // position. Its specialPow is the sum of the special blocks' pow plus
                            // ComboAddPow for each default block, except the first default block
                            // when none is special. Three default blocks give 2 x ComboAddPow; one
                            // special S plus two default blocks give S + 2 x ComboAddPow.
                            int x = 0, y = 0;
                            int extraPow = 0;
                            bool useMultiExtraPow = false;
                            for (var i = 0; i < selList.Count; ++i)
                            {
                                if (selList[i].specialPow > ComboCtx.ComboDefaultPow)
                                {
                                    extraPow += selList[i].specialPow;
                                    useMultiExtraPow = true;
                                }
                            }
                            for (var i = 0; i < selList.Count; ++i)
                            {
                                x = selList[i].GetX();
                                y = selList[i].GetY();
                                if (selList[i].specialPow <= ComboCtx.ComboDefaultPow)
                                {
                                    if (useMultiExtraPow)
                                    {
                                        extraPow += ComboCtx.ComboAddPow;
                                    }
                                    else
                                    {
                                        // １盤目は加算しない・・・あとで盤面の状態が変わる場合、チェックが必要
                                        useMultiExtraPow = true;
                                    }
                                }
                                // Every chained block is broken and released, including the last,
                                // before a new MULTI object is created in that cell.
                                GemManager.BreakGem(x, y, true);
                                GemManager.ReleaseBlockObject(x, y);
                            }
                            // とりあえず最後に選択した場所をマルチにする
                            bool isMulti = true;
                            var multiObj = GemManager.CreateBlockObject(x, y, (int)ELEMENT.MULTI, Vector2.zero, isMulti);
                            multiObj.InitStat();
                            multiObj.specialPow = extraPow;

                            // A merge skips the deletion and turn states; the board refills
                            // through BLOCK_CHECK_TO_INPUT and returns to INPUT_PRE.
                            GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;

                            // ******** 新規 変換ブロックのチェック
                            if (HilightBlocks.Count > 0 && selList.Count == HilightBlocks.Count)
                            {
                                // A pending highlight is satisfied when the merged chain has
                                // exactly as many blocks as highlighted cells.
                                SingletonMonoBehaviour<EventManager>.Instance.End(0);
                                ClearHilightBlock();
                            }
                            // ********************

                            selList.Clear();
                            CalcBlockCombo();
                            // マルチ窓開くSE
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CreateCombo", 0);
                            // Leaves the switch here, skipping the tap-panel reset below.
                            break;
                        }
                        else
                        {
                            bool isOk = true;

                            // ******** 新規 変換ブロックのチェック
                            if (HilightBlocks.Count > 0 && selList.Count != HilightBlocks.Count)
                            {
                                // While cells are highlighted, any other chain length is refused.
                                isOk = false;
                            }
                            // ********************

                            if (selList.Count >= SingletonMonoBehaviour<GameSystem>.Instance.GemDeleteNum && isOk)    // 1
                            {
                                // Commit: the chain is long enough, so events end, the divers lock
                                // and the once-per-turn gimmicks reset before the deletion states
                                // run.
                                SingletonMonoBehaviour<EventManager>.Instance.End(1);
                                ClearHilightBlock();

                                GameStatus = GAME_STATUS.BLOCK_DELETE_DIVER;

                                // ユーザー攻撃
                                // プレイヤー操作は行わない
                                diverManager.diver_manager.SetDiversLockAll(true);

                                // ステージギミック整理
                                stageGimmickManager.TurnOnceReset();
                            }
                            else
                            {
                                //　相性ダメージをリセット
                                ResetBlockList();
                                // The chain is too short, so it and all estimates are discarded.
                                diverManager.diver_manager.ClearChargePointEstimate(false);
                                diverManager.diver_manager.ClearDiversActiveElement();
                                diverManager.diver_manager.HealPointEstimate = 0;

                                // A short tap that ends on a trap block opens the info panel and
                                // pauses in BLOCK_POPUP. Rows stop at 7 and respect the valid
                                // bottom.
                                if (blockPanelEnable && blockPanelCounter < c_blockPanelCount)
                                {
                                    Vector2 tp = new Vector2(InputManager.TouchPosition.x, InputManager.TouchPosition.y);
                                    var x = (int)((tp.x - gp.offset_x) / gp.bwidth);
                                    var y = (int)((tp.y - gp.offset_y) / gp.bheight);
                                    var bottom = GetValidBottomIndex();
                                    if (x >= 0 && x < 7 && y >= bottom && y < 8)
                                    {
                                        BlockObject block = GemManager.fieldBlocks[x, y];
                                        var trap = TrapUtil.GetTrapType(x, y, block);
                                        if (trap != TrapUtil.TRAP_TYPE.TRAP_NONE)
                                        {
                                            var obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center, blockPanel[0]);
                                            MenuUtil.SetLayer(obj, blockPanel[0].layer);
                                            blockPanelObj = obj;
                                            blockPanelObj.GetComponent<BlockPanelObject>().SetBlockInfo(trap);
                                            GameStatus = GAME_STATUS.BLOCK_POPUP;
                                        }

                                    }
                                }
                            }
                        }

                        // ブロックパネルリセット
                        blockPanelCounter = 0;
                        blockPanelEnable = false;

                        touchObjectOld = null;
                    }
                }
                break;
            // main状態でブロックパネル
            case GAME_STATUS.BLOCK_POPUP:
                // Waits until the panel reports it is finished, then destroys it and resumes
                // input.
                if (blockPanelObj != null)
                {
                    BlockPanelObject bpo = blockPanelObj.GetComponent<BlockPanelObject>();
                    if (bpo.IsEnd())
                    {
                        endBlockPanelObject();
                        GameStatus = GAME_STATUS.INPUT;
                    }
                }
                break;
            // ---------------------
            //    削除ブロック確定時処理
            // ---------------------
            // ユーザー制御
            case GAME_STATUS.BLOCK_DELETE_DIVER:
                // Entered once per committed chain, or from a FIELD skill. The combo is
                // recomputed, the goddess may appear, and the chain is handed to
                // BLOCK_DELETING_DIVER through ComboCtx.
                CalcBlockCombo();

                // ダメージリセット
                diverManager.diver_manager.ClearChargePointEstimate(false);

                // マルチが先頭だったら
                ComboCtx.All = false;

                bool sealGoddess = diverManager.diver_manager.IsCondition(DiverManager.PlayerCondition.SealGoddess);

                // The goddess appears for a long enough chain when her skill is active, 18 mode is
                // enabled, no skill was used this turn and the divers are not under SealGoddess.
                // Her callback raises the valid bottom row to 1.
                if (Test18() && goddessManager.goddessSkill.SkillActive && SaveData.Data.bEnable18 && !b_used_skill && !sealGoddess)
                {
                    goddessManager.Appear(() =>
                    {
                        valid_bottom_index = 1;
                    });
                }

                // チャージポイントリセット
                diverManager.diver_manager.ClearChargePoint();

                // 消去ブロック
                selectedBlocks.Clear();
                foreach (var cinfo in ComboCtx.ComboInfoList)
                {
                    foreach (var block in cinfo.blocks)
                    {
                        selectedBlocks.Add(block);
                    }
                }

                // マルチかつ先頭が特効付き
                if (selList.Count >= SingletonMonoBehaviour<RootController>.Instance.gameSystemData.ComboBlockNum)
                {
                    // A chain of ComboBlockNum or more with no MULTI, whose last block is neither
                    // an item nor moving, keeps that last block. It becomes a plain MULTI with the
                    // default pow, leaves selList, and is removed from the first combo group,
                    // which is the only group when the chain has no MULTI.
                    var block = selList[selList.Count - 1];
                    if (!block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_MOVE))
                    {
                        var combo = MultiTest();
                        if (combo > 0)
                        {
                            // 敵の設置型攻撃を停止させる
                            enemy_atk_manager.CheckBlockDelete(block.GetX(), block.GetY());
                            // 直下をまとめる
                            LookBlock(block.GetX(), block.GetY());
                            // 通常マルチに変換する
                            GemManager.ChangeBlockMulti(block.GetX(), block.GetY(), ELEMENT.MULTI);
                            // 通常値にリセットする
                            block.specialPow = ComboCtx.ComboDefaultPow;
                            block.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
                            // 実消去リストから外す
                            selList.RemoveAt(selList.Count - 1);
                            // コンボリストから外す
                            var lastCombo = ComboCtx.ComboInfoList[0];
                            lastCombo.blocks.Remove(block);
                        }
                    }
                }

                // スキル反応のための情報収集
                int multiNum = 0;
                // Score bookkeeping: counts the MULTI blocks and notes whether any chained element
                // matches a diver's main or sub element.
                bool elemEffective = false;
                var diverIndexList = new List<int>();
                var diverSubIndexList = new List<int>();
                foreach (var block in selList)
                {
                    if (block.getElement() == ELEMENT.MULTI)
                    {
                        ++multiNum;
                    }
                    if (!elemEffective)
                    {
                        diverManager.diver_manager.GetDiversIndex(block.getElement(), ref diverIndexList, ref diverSubIndexList);
                        if (diverIndexList.Count > 0 || diverSubIndexList.Count > 0)
                        {
                            elemEffective = true;
                        }
                    }
                }
                // 消した直後で気づいたパターン
                SingletonMonoBehaviour<GameSystem>.Instance.playScore.DeleteGem(selList.Count, multiNum, elemEffective);

                selList.Clear();

                // ユーザー攻撃・ダメージ計算
                SetNextState(GAME_STATUS.BLOCK_DELETE_LEADERSKILL, -1, GAME_STATUS.WAIT);
                break;
            case GAME_STATUS.BLOCK_DELETE_LEADERSKILL:
                // Leader field-change skills run between commit and deletion.
                diverManager.leaderSkill.Invoke<FieldChange>(s => s.FieldChangeSkill());
                GameStatus = GAME_STATUS.BLOCK_DELETING_DIVER;
                break;
            // Runs in two phases. While ComboCtx still has charge, each pass breaks the groups,
            // charges the divers and heals, then waits getComboTime frames and repeats. Once the
            // charge is empty, the default combos are popped and broken, the chain is scored, and
            // the field waits before BLOCK_COMBO.
            case GAME_STATUS.BLOCK_DELETING_DIVER:
                if (ComboCtx.ChargeEmpty())
                {
                    ComboCtx.ResetEvent();
                    GameStatus = GAME_STATUS.WAIT;
                    GameStatusNext = GAME_STATUS.BLOCK_COMBO;

                    // コンボMax数ブロック消し
                    BlockObject comboBlock;
                    ComboInfo ci;

                    // Leader combo-rate skills apply only on non-skill turns.
                    if (!isSkillTurn())
                    {
                        diverManager.leaderSkill.Invoke<ComboRate>(s => s.Combo());
                    }

                    ComboCtx.ClearNone();
                    int chain = 0;
                    // Each popped default combo breaks its first block and counts toward the chain
                    // score.
                    while ((ci = ComboCtx.PopDefault()) != null)
                    {
                        if (ci.blocks.Count > 0)
                        {
                            comboBlock = ci.blocks[0];
                            if (comboBlock.combo_number != null)
                            {
                                // 特効数字をだして消えるアニメ
                                MenuUtil.SetTrigger(comboBlock.combo_number, null, "end");
                                numberList.Add(comboBlock.combo_number);
                                comboBlock.combo_number = null;
                            }
                            // ジュエル消去アニメ
                            GemManager.BreakGem(comboBlock.GetX(), comboBlock.GetY(), true);
                            GemManager.ReleaseBlockObject(comboBlock.GetX(), comboBlock.GetY());
                        }
                        ++chain;
                    }
                    SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddChain(chain);
                    // 誰もいないからかなり短
                    if (ComboCtx.Empty())
                    {
                        // A short wait when no combos remain, and a longer one when the combo
                        // count or skill rate is above 0.
                        GameWaitCount = GameWait_PlayerChargeNon;
                    }
                    else if (ComboCtx.TotalComboCount() > 0 || ComboCtx.TotalComboSkillRate() > 0)
                    {
                        GameWaitCount = GameWait_PlayerChargeEff;
                    }
                    else
                    {
                        GameWaitCount = GameWait_PlayerChargeNon;
                    }
                    diverManager.skillBlockDeleteDiver = null;
                }
                else
                {
                    // comboRate is the per-gem damage step, and elemNum totals ElementCount
                    // entries 0 to 4 for the all-element mode.
                    float comboRate = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateGem;
                    int elemNum = 0;
                    for (int i = 0; i <= 4; ++i)
                    {
                        elemNum += ComboCtx.ElementCount[i];
                    }

                    int comboNum = 0;
                    ComboInfo cinfo;
                    cinfo = ComboCtx.Get();
                    while (cinfo != null)
                    {
                        comboNum += cinfo.num;
                        // Walks backwards because each processed block is removed from
                        // cinfo.blocks.
                        for (int i = cinfo.blocks.Count - 1; i >= 0; --i)
                        {
                            var block = cinfo.blocks[i];
                            // マルチ（＝強制終了）が見つかったなら、全て攻撃しておわりにする
                            if (block.Equal(ELEMENT.MULTI) && diverManager.skillBlockDeleteDiver == null)
                            {
                                // A MULTI stays on the board here and, for normal attacks, makes
                                // the attack hit every enemy.
                                ComboCtx.All = true;
                            }
                            else
                            {
                                block.Clear((BlockObject.BLOCK_STATUS)(BlockObject.BLOCK_STATUS.BLOCK_CONNECT | BlockObject.BLOCK_STATUS.BLOCK_SKILL));
                                int x = block.GetX();
                                int y = block.GetY();
                                GemManager.BreakGem(x, y, true);

                                // スキルもこのタイミングでチャージ

                                // スキル用
                                if (diverManager.skillBlockDeleteDiver != null)
                                {
                                    // When a FIELD skill drives the deletion, only the skill diver
                                    // is charged.
                                    if (diverManager.skillBlockDeleteDiver.skill != null)
                                    {
                                        diverManager.skillBlockDeleteDiver.skill.BlockDeleting();
                                    }
                                    if (cinfo.num > 0)
                                    {
                                        if (diverManager.skillBlockDeleteDiver.skill.SkillElement() == ELEMENT.LIFE)
                                        {
                                            // Skill heal is Healpoint x (1 + comboRate x (num -
                                            // 1)) x SkillElementPower. Healpoint 100 with rate 0.1
                                            // and 5 gems gives 140 times the power.
                                            var heal = (int)(diverManager.skillBlockDeleteDiver.Healpoint * (1 + comboRate * (cinfo.num - 1))) * diverManager.skillBlockDeleteDiver.skill.SkillElementPower();
                                            diverManager.diver_manager.ChargePoint += heal;
                                            CreateEffectToLife(x, y, heal, ELEMENT.LIFE);
                                        }
                                        else
                                        {
                                            int attackPoint = (int)(diverManager.skillBlockDeleteDiver.AttackPower * (1 + comboRate * (cinfo.num - 1)));
                                            if (diverManager.skillBlockDeleteDiver.AttackPowerSkillRate > 0.0f)
                                            {
                                                CreateEffectToDiver(x, y, diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver), attackPoint);
                                            }

                                            // The skill diver's charge grows by its attack point
                                            // times AttackPowerSkillRate, and the effect is shown
                                            // only when that rate is above 0.
                                            diverManager.skillBlockDeleteDiver.ChargePoint += (int)(attackPoint * diverManager.skillBlockDeleteDiver.AttackPowerSkillRate);
                                        }
                                    }
                                    else
                                    {
                                        if (diverManager.skillBlockDeleteDiver.AttackPowerSkillRate > 0.0f)
                                        {
                                            CreateEffectToDiver(x, y, diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver), 0);
                                        }
                                    }
                                }
                                // 通常攻撃
                                else
                                {
                                    var mainIndexList = new List<int>();
                                    var subIndexList = new List<int>();
                                    // In all-element mode every diver is charged by any gem up to
                                    // purple sub. Otherwise only divers whose main or sub element
                                    // matches are charged.
                                    bool all = IsCalcDamageAnyElement() && ElementUtil.IsLessThanPurpleSub(block.element);
                                    if (all)
                                    {
                                        diverManager.diver_manager.GetDiversIndexAll(ref mainIndexList);
                                    }
                                    else
                                    {
                                        diverManager.diver_manager.GetDiversIndex(block.element, ref mainIndexList, ref subIndexList);
                                    }

                                    ELEMENT SetupedGoddessElement = goddessManager.IsGoddessExist() ? GetNowSetGoddessElement() : ELEMENT.NONE;

                                    for (DiverObject.ELEMENT_TYPE type = DiverObject.ELEMENT_TYPE.MAIN; type < DiverObject.ELEMENT_TYPE.MAX; ++type)
                                    {
                                        List<int> el;
                                        if (type == DiverObject.ELEMENT_TYPE.MAIN)
                                        {
                                            el = mainIndexList;
                                        }
                                        else
                                        {
                                            el = subIndexList;
                                        }
                                        foreach (var diverIndex in el)
                                        {
                                            int point = 0;
                                            // cinfo.num is set to 0 after the first processed
                                            // block of the group. The group's charge is therefore
                                            // computed once, and the remaining blocks only send
                                            // effects with point 0.
                                            if (cinfo.num > 0)
                                            {
                                                var diver = diverManager.diver_manager.Diver(diverIndex);
                                                var diverElement = diver.GetElement(type);
                                                var diverElemCharge = diver.GetChargePointTotalElement(type);
                                                var rateup = RateUpSkill.AtkRate(diverElement, diver.DiverType);
                                                // A diver's total for this element type is computed
                                                // only while it is still 0 or below. Later groups of
                                                // the same element add 0.
                                                if (diverElemCharge <= 0)
                                                {
                                                    if (all)
                                                    {
                                                        point = (int)(diver.AttackPower * (1 + comboRate * (elemNum - 1)) * rateup * goddessManager.goddessSkill.GetRate());
                                                    }
                                                    else
                                                    {
                                                        // Per-element point is AttackPower x (1 + comboRate
                                                        // x (count - 1)) x rateup, so 1000 power, rate 0.1
                                                        // and 6 gems give 1500 x rateup. The all-element
                                                        // form uses elemNum and the goddess rate instead.
                                                        point = (int)(diver.AttackPower * (1 + comboRate * (ComboCtx.ElementCount[(int)diverElement] - 1)) * rateup);
                                                    }

                                                    // バフがある場合
                                                    if (0 < diver.buffTurnLeft)
                                                    {
                                                        // 先に％アップ
                                                        point = (int)(point * (diver.buffAtkRate * 0.01));
                                                        // その後に数値アップ
                                                        point += diver.buffAtkDmg;
                                                    }

                                                    // Buffs apply first as a percentage, then as a flat
                                                    // amount: rate 150 and dmg 50 turn 1500 into 2300.
                                                    // The goddess 18 boost then applies when her element
                                                    // equals the diver's main element or she is
                                                    // all-element.
                                                    if (SetupedGoddessElement == diver.Element || SetupedGoddessElement == GODDESS_ALL_ELEMENT)
                                                    {
                                                        point = goddessManager.GetEighteenPowerUpDamage(point);
                                                    }

                                                    // 複属性だったらなんでもよし
                                                    diver.SetChargePointTotalElement(type, diverElemCharge + point);
                                                }
                                                //　相性チャージ
                                                diver.SetChargePoint(type, (diver.GetChargePoint(type) + point));
                                            }
                                            // エフェクト
                                            CreateEffectToDiver(x, y, diverIndex, point, type);
                                        }
                                    }

                                    // 回復は下側
                                    if (block.element == ELEMENT.LIFE && cinfo.num > 0)
                                    {
                                        // Heal is charged once per LIFE group because num is
                                        // zeroed after the first block. LeaderHealRate adjusts it,
                                        // and the effect is shown only for a positive amount.
                                        int healPoint = diverManager.LeaderHealRate((int)(diverManager.diver_manager.Healpoint * (1 + comboRate * (cinfo.num - 1))));
                                        diverManager.diver_manager.ChargePoint += healPoint;
                                        if (0 < healPoint)
                                        {
                                            CreateEffectToLife(x, y, healPoint, ELEMENT.LIFE);
                                        }
                                    }

                                }
                                // クリア
                                cinfo.num = 0;
                                cinfo.heal_num = 0;
                                GemManager.ReleaseBlockObject(x, y);
                                cinfo.blocks.Remove(block);
                            }
                        }
                        // Moves on to the next group after this element.
                        cinfo = ComboCtx.Get(cinfo.element);
                    }

                    // SE

                    if (diverManager.skillSETag != "")
                    {
                        // A skill SE tag replaces the Disappear SE, whose variant advances with
                        // ComboCtx.EventCount.
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(diverManager.skillSETag);
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Disappear", ComboCtx.EventCount++);
                    }

                    // While more groups need charging, the field waits and runs this state again;
                    // the wait is replaced by getComboTime.
                    if (comboNum > 0 && !ComboCtx.ChargeEmpty())
                    {
                        SetNextState(GAME_STATUS.BLOCK_DELETING_DIVER, GameWait_BlockToPlayer, GAME_STATUS.WAIT);
                        GameWaitCount = SingletonMonoBehaviour<TimeScaleController>.Instance.getComboTime();
                    }
                }
                break;
            // スキルによるコンボ
            case GAME_STATUS.BLOCK_COMBO:
                // Skill combos are popped one per pass, with a GameWait_ComboCharge pause between
                // them. Each applies its skill power, breaks its first block and adds to the
                // score. When none remain, the charge numbers are removed and the attack starts.
                if (ComboCtx.Empty())
                {
                    diverManager.DeleteChargeNumber();
                    SetNextState(GAME_STATUS.BLOCK_ATTACK, GameWait_PlayerToEnemyPre, GAME_STATUS.WAIT);
                }
                else
                {
                    var ci = ComboCtx.Pop();
                    if (ci.skillPow > 0)
                    {
                        diverManager.CalcSkillPow(ci);
                        SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddCombo();
                    }
                    if (ci.blocks.Count > 0)
                    {
                        var comboBlock = ci.blocks[0];
                        if (comboBlock.combo_number != null)
                        {
                            comboBlock.combo_number.GetComponent<Animator>().SetBool("active", false);
                            numberList.Add(comboBlock.combo_number);
                            comboBlock.combo_number = null;
                        }
                        GemManager.BreakGem(comboBlock.GetX(), comboBlock.GetY(), true);
                        GemManager.ReleaseBlockObject(comboBlock.GetX(), comboBlock.GetY());

                        diverManager.CalcBreakMultiGem(ci);
                    }

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CmbSkillChain", ComboCtx.EventCount++);

                    SetNextState(GAME_STATUS.BLOCK_COMBO, GameWait_ComboCharge, GAME_STATUS.WAIT);
                }
                break;
            // プレイヤー攻撃処理
            case GAME_STATUS.BLOCK_ATTACK_POISON:
                // 多分使わないけど作っておく
                foreach (var number in numberList)
                {
                    GameObject.Destroy(number);
                }
                numberList.Clear();
                // ターゲットをセット
                enemy_manager.GetTargetEnemyEstimateBegin();
                // ポイズン登録
                for (var i = 0; i < diverManager.diver_manager.GetDiverNum(); ++i)
                {
                    var diver = diverManager.diver_manager.Diver(i);
                    if (0 < diver.poisonTurnLeft)
                    {
                        // Poison skill: each poisoned diver poisons one enemy, or all of them when
                        // poisonTarget contains "all". Poison and charge are then cleared, and the
                        // check follows after GameWait_PlayerToEnemyDirect plus 90 frames.
                        bool isAttackAll = diver.poisonTarget.Contains("all");
                        AttackEnemyPoison(diver, isAttackAll);
                    }
                }
                diverManager.diver_manager.ClearPoison();
                diverManager.diver_manager.ClearChargePoint();
                diverManager.diver_manager.ClearDiversActiveElement();

                SetNextState(GAME_STATUS.BLOCK_ATTACK_NOW_CHECK, GameWait_PlayerToEnemyDirect + 90, GAME_STATUS.WAIT);
                break;
            // Normal attacks (BLOCK_ATTACK) and skill attacks (BLOCK_ATTACK_NOW) share this code.
            // Leftover combo numbers are destroyed, the charged heal is applied unless healing is
            // disabled, and every diver with main or sub charge attacks.
            case GAME_STATUS.BLOCK_ATTACK:
            case GAME_STATUS.BLOCK_ATTACK_NOW:
                // 多分使わないけど作っておく
                foreach (var number in numberList)
                {
                    GameObject.Destroy(number);
                }
                numberList.Clear();
                // 回復
                if (!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal)
                {
                    // The heal is ChargePoint plus ChargePointCombo on the diver manager, applied
                    // only when positive.
                    int healPoint = diverManager.diver_manager.ChargePoint + diverManager.diver_manager.ChargePointCombo;
                    if (healPoint > 0)
                    {
                        diverManager.diver_manager.SetHealPoint(healPoint);
                    }
                }

                // 今回行うダメージ
                ATTACK_TYPE attackType = (GameStatus == GAME_STATUS.BLOCK_ATTACK) ? ATTACK_TYPE.NORMAL : ATTACK_TYPE.SKILL;
                // ターゲットをセット
                enemy_manager.GetTargetEnemyEstimateBegin();

                bool existsAttack = false;
                for (var i = 0; i < diverManager.diver_manager.GetDiverNum(); ++i)
                {
                    var diver = diverManager.diver_manager.Diver(i);
                    if (diver.ChargePoint > 0)
                    {
                        existsAttack = true;
                        int atk = diver.ChargePoint + diver.ChargePointCombo;
                        AttackEnemy(diver.Index, diver.Element, atk, ComboCtx.All, attackType);
                    }
                    // Sub-element charge always attacks as NORMAL, with isMainElement false.
                    if (diver.ChargePointSub > 0)
                    {
                        existsAttack = true;
                        int atk = diver.ChargePointSub + diver.ChargePointComboSub;
                        AttackEnemy(diver.Index, diver.ElementSub, atk, ComboCtx.All, ATTACK_TYPE.NORMAL, false);
                    }
                }
                diverManager.diver_manager.ClearChargePoint();
                diverManager.diver_manager.ClearDiversActiveElement();

                if (GameStatus == GAME_STATUS.BLOCK_ATTACK && goddessManager.goddessStart)
                {
                    // スキル：ダメージが素通りする
                    if (goddessManager.goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT)
                    {
                        goddessManager.goddessSkill.ToBehave<DamageCut>().BarrierEffect();
                    }
                }
                else if (GameStatus == GAME_STATUS.BLOCK_ATTACK_NOW)
                {
                    // Skill attacks wait the shorter combo delay while repeats remain, or the
                    // direct delay otherwise, before BLOCK_ATTACK_NOW_CHECK.
                    if (diverManager.skillAttackDiverAttackCount > 0 && diverManager.skillAttackDiver != null)
                    {
                        GameWaitCount = GameWait_PlayerToEnemyDirectCombo;
                    }
                    else
                    {
                        GameWaitCount = GameWait_PlayerToEnemyDirect;
                    }

                    GameStatus = GAME_STATUS.WAIT;
                    GameStatusNext = GAME_STATUS.BLOCK_ATTACK_NOW_CHECK;
                }
                else
                {
                    //5月12日 マルチ,属性変換スキルが次の攻撃に直撃しないように修正
                    if(existsAttack)
                    {
                        // Normal attacks go to BLOCK_CHECK, waiting for the effects only when some
                        // diver attacked.
                        SetNextState(GAME_STATUS.BLOCK_CHECK, GameWait_PlayerToEnemy, GAME_STATUS.WAIT);
                    }
                    else
                    {
                        SetNextState(GAME_STATUS.BLOCK_CHECK, -1, GAME_STATUS.WAIT);
                    }
                }
                break;
            case GAME_STATUS.BLOCK_ATTACK_NOW_CHECK:
                // After a skill attack, dead enemies end the turn. Otherwise the stored power is
                // reloaded for each remaining repeat. With an AttackCount of 3 the count goes 2,
                // 1, 0 before -1 stops it, so the skill attacks four times in all.
                if (enemy_manager.CheckEnemyAlive() == false)
                {
                    GameStatus = GAME_STATUS.TURN_ADD;
                    diverManager.skillAttackDiver = null;
                    diverManager.skillAttackDiverAttackCount = 0;
                }
                else
                {
                    // 全体攻撃処理
                    if (--diverManager.skillAttackDiverAttackCount >= 0 && diverManager.skillAttackDiver != null)
                    {
                        diverManager.skillAttackDiver.ChargePoint = diverManager.skillAttackDiverAttackPower;
                        GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
                    }
                    else
                    {
                        GameStatus = GAME_STATUS.INPUT_PRE;
                        diverManager.skillAttackDiver = null;
                        diverManager.skillAttackDiverAttackCount = 0;
                        // スキルターン点滅解除
                        if (isSkillTurn())
                        {
                            // Ending a skill turn still counts a turn in the score.
                            SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
                        }
                    }
                }
                break;
            // ブロック操作終了
            case GAME_STATUS.BLOCK_CHECK_TO_INPUT:
                // Refill after actions that take no turn, such as merges, gimmicks and skills.
                // Blocks fall, and a board without a deletable chain is shuffled before INPUT_PRE.
                GemManager.CheckItemBlock();
                GemManager.CheckMoveBlock();
                GemManager.StartMoveBlock();
                GemManager.OrderNewBlock();
                // 残ったブロックを順次落として消す
                if (!GemManager.UpdateMovingBlock())
                {
                    if (!GemManager.CheckDeleteBlock())
                    {
                        nextStatusShuffle(GAME_STATUS.INPUT_PRE);
                    }
                    else
                    {
                        SetNextState(GAME_STATUS.INPUT_PRE, GameWait_BlkChkToInputPre, GAME_STATUS.WAIT);
                    }
                }
                break;
            // プレイヤーのターン終了処理
            case GAME_STATUS.BLOCK_CHECK:
                // Refill after the player's attack: target blinking stops, blocks fall, and
                // TURN_ADD follows, with a shuffle first if nothing can be deleted.
                enemy_manager.SelectTargetAll(false);

                GemManager.CheckItemBlock();
                GemManager.CheckMoveBlock();
                GemManager.StartMoveBlock();
                GemManager.OrderNewBlock();
                // 残ったブロックを順次落として消す
                if (!GemManager.UpdateMovingBlock())
                {
                    if (!GemManager.CheckDeleteBlock())
                    {
                        nextStatusShuffle(GAME_STATUS.TURN_ADD);
                    }
                    else
                    {
                        SetNextState(GAME_STATUS.TURN_ADD, GameWait_BlkChkToTurnAdd, GAME_STATUS.WAIT);
                    }
                }
                break;
            // ---------------------
            //        敵攻撃
            // ---------------------
            // リセット
            case GAME_STATUS.RESET_GAME:
                // Clears every block and rebuilds the field through FIELD_MAKE.
                GemManager.AllDeleteFieldBlock();
                GameStatus = GAME_STATUS.FIELD_MAKE;
                break;
            case GAME_STATUS.TURN_ADD:
                // Waits until every pending enemy damage count has finished.
                if (!enemy_manager.IsDamageCountEnd())
                {
                    break;
                }
                // Every charge number not already in charge_end is sent its end trigger.
                for(var i = 0 ; i < diverManager.diver_manager.GetDiverNum() ; ++i)
                {
                    var charge = diverManager.diver_manager.Diver(i).ChargeNumber;
                    var anim = charge.GetComponent<Animator>();
                    if (anim.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.charge_end"))
                    {
                        MenuUtil.SetTrigger(diverManager.diver_manager.Diver(i).ChargeNumber, null, "end");
                    }

                    var chargeSub = diverManager.diver_manager.Diver(i).ChargeNumberSub;
                    var animSub = chargeSub.GetComponent<Animator>();
                    if (animSub.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.charge_end"))
                    {
                        MenuUtil.SetTrigger(diverManager.diver_manager.Diver(i).ChargeNumberSub, null, "end");
                    }

                    // 女神スキル使用時は次ターンにバフカウントを減らす
                    if (!goddessManager.goddessSkill.IsSkillStarted())
                    {
                        // Buff turns count down only while no goddess skill is running. At 1, the
                        // decrement reaches 0 and the message is hidden.
                        var diver = diverManager.diver_manager.Diver(i);
                        // バフがある場合
                        if (0 < diver.buffTurnLeft)
                        {
                            diver.buffTurnLeft--;
                            diver.SetBuffMsg(diver.buffTurnLeft, false);
                        }
                        // バフのターン数残0の時だけ表示する
                        if (diver.buffTurnLeft == 0)
                        {
                            diver.HideBuffMsg();
                        }
                    }
                }
                //カウントを加算
                SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
                //女神スキルを発動した次のターンで行動できるスキルじゃなく、
                //スキルを使用したターンじゃない、女神スキルを使用したターンじゃない場合こちらに入ります
                if(goddessManager.InGameGoddess() && !b_used_skill && goddessManager.goddessSkill.IsSkillDiverAfter() && !goddessManager.goddessSkill.skillActivateOneTurn)
                {
                    // A goddess whose skill acts after the divers takes her turn first, once per
                    // turn, when no diver skill was used.
                    GameStatus = GAME_STATUS.GODDESS_ATK_DIVER_AFTER_START;
                }
                else
                {
                    // 女神スキルを発動したターンじゃない、スキルを使用したターンじゃない場合こちらに入ります
                    // フィールドギミック
                    if (!isSkillTurn())
                    {
                        // ダイバー登場によるスキルゲージブースト情報処理
                        diverManager.diver_manager.AddDiverSkillGauge(1);
                        // 敵ターン処理
                        enemy_manager.AddTurn();
                        // ターン\表示
                        SetTurn();
                        // お邪魔ブロック・移動ブロック
                        GemManager.AddTurn();

                        // Non-skill turns advance the diver gauges, enemy timers, turn label and
                        // board gimmicks. The drop-up label is refreshed without changing its
                        // sprite.
                        SetDropUpUI(true);
                    }
                    // 相性表示を全部リセットする
                    diverManager.diver_manager.SetDiversActiveElement(ELEMENT.NONE);

                    // 生死判定
                    if (diverManager.diver_manager.CheckDiversAlive() == false)
                    {
                        nextStatusContinue();
                    }
                    else
                    {
                        if (enemy_manager.CheckEnemyAlive() == false)
                        {
                            // ****新規 特効登録
                            isWaveUpdate = true;
                            // When all enemies are dead and UpdateWaveCount returns true, the
                            // field goes to the win states, with a longer wait when treasure boxes
                            // remain.
                            if (enemy_manager.UpdateWaveCount())
                            {
                                if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxList.Count > 0)
                                {
                                    SetNextState(GAME_STATUS.WIN_BOX_WAIT, 90, GAME_STATUS.WAIT);
                                }
                                else
                                {
                                    SetNextState(GAME_STATUS.WIN_WAIT, 30, GAME_STATUS.WAIT);
                                }
                                break;
                            }
                            if (GameWait_EnemyDead > 0)
                            {
                                // Otherwise a null SetEvent with seqStop pauses the field for
                                // GameWait_EnemyDead frames, and the board is blacked out until
                                // the next wave starts.
                                SetEvent(null, 0, GameWait_EnemyDead, true);
                            }
                            // ********************

                            // ゲームオーバーを伝えるまではブロック黒幕・不正操作防止
                            GemManager.fieldBlackMask = true;
                        }

                        // スキルターンなら敵攻撃を行わずに終了
                        if (isSkillTurn())
                        {
                            // Skill turns skip the enemy attack.
                            GameStatus = GAME_STATUS.ENEMY_ATK_END;
                        }
                        else
                        {
                            //残りターン表示
                            if (TurnRule())
                            {
                                // With a turn limit, reaching 0 ends the stage through the
                                // continue flow. Otherwise the remaining count flashes when it is
                                // 3 or less or a multiple of 10, e.g. 30, 20, 10, 3, 2, 1.
                                int rt = RestTurn();
                                if (rt <= 0)
                                {
                                    nextStatusContinue();
                                    break;
                                }

                                if (rt <= 3 || rt % 10 == 0)
                                {
                                    GameObject o = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, wave_turn_count);
                                    MenuUtil.SetLayer(o, wave_turn_count.layer);
                                    MenuUtil.LabelText(o, "count_scale/count_value", rt.ToString(), false);
                                }
                            }

                            GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
                            GameWaitCount = 0;
                        }
                    }
                }
                break;
            case GAME_STATUS.ENEMY_ATK_CHECK_PRE:
                // Starts the enemy phase. Poison is checked first, and when CheckPoisoned reports
                // a poison death the field goes back to TURN_ADD.
                if (--GameWaitCount <= 0)
                {
                    GameStatus = GAME_STATUS.ENEMY_ATK_CHECK;

                    // 毒チェック
                    enemy_manager.BeginUpdate();

                    // 攻撃テクスチャ初期化
                    enemy_atk_manager.BeginField();

                    if (enemy_manager.CheckPoisoned())
                    {
                        // 敵がポイズンで死んだ
                        GameStatus = GAME_STATUS.TURN_ADD;
                    }
                }
                break;
            // こっから敵ターン Enemy Attack Begin
            case GAME_STATUS.ENEMY_ATK_CHECK:
                // An extra turn is cancelled when its enemy has no HP left, and the field returns
                // straight to input.
                if (enemy_atk_manager.ExtraTurn > 0)
                {
                    // リーダースキル：追加ターン。ダメージスキルで敵を倒した場合、敵攻撃に移行しない
                    EnemyObject EO = enemy_manager.GetEnemy(enemy_atk_manager.ExtraTurnEnemyGUID);
                    if (EO.isNoHp())
                    {
                        enemy_atk_manager.ExtraTurn = 0;
                        enemy_atk_manager.ExtraTurnEnemyGUID = 0;
                        GameStatus = GAME_STATUS.INPUT;
                        break;
                    }
                }

                // プレイヤー＆敵バトル開始時にロックオンしておいた、魔法陣箇所設置、複数回発動をみたす物を発動する
                // 敵攻撃による消去　
                if (enemyAttackBlockselList.Count > 0)
                {
                    // Queued enemy hits and field attacks are resolved through BLOCK_DELETE_ENEMY
                    // before enemies act.
                    GameStatus = GAME_STATUS.BLOCK_DELETE_ENEMY;
                }
                // 攻撃後のスキル設置物の消化
                else if (enemy_atk_manager.UpdateField())
                {
                    GameStatus = GAME_STATUS.BLOCK_DELETE_ENEMY;
                }
                else if (isSkipEnemyAttack())
                {
                    // 敵の攻撃をスキップする
                    GameStatus = GAME_STATUS.ENEMY_ATK_END;
                    // A goddess request skips the enemy attack once and is then consumed.
                    goddessManager.skipEnemyAttackReq = false;
                }
                else
                {
                    // 女神スキルを発動した後(アテナと戦闘時に反撃で死ぬとUpdateEnemyで止まって女神スキルが終了しないから、UpdateEnemyに入らないように)
                    // リーダースキルで敵をまとめて倒した場合、updateEnemyで止まるので、最初に倒した敵以外が生き残ることがある変
                    if (!isDiverSkillCounter && enemy_manager.CheckEnemyAlive() && enemy_manager.UpdateEnemy())
                    {
                        //　攻撃開始したなら
                    }
                    // 敵攻撃一覧
                    else if (enemy_atk_manager.UpdateFieldAfter())
                    {
                    }
                    // 敵以外のターン終了判定
                    else
                    {
                        // Enemies act one call at a time while UpdateEnemy returns true, then the
                        // field-after attacks run; during a counterattack hit, enemies do not act.
                        // When neither has work, the enemy phase ends.
                        GameStatus = GAME_STATUS.ENEMY_ATK_END;
                    }
                }
                break;
            // エネミーブロック操作
            case GAME_STATUS.BLOCK_DELETE_ENEMY:
                // Resetting the count makes the first hit resolve on the next update.
                GameWaitCount = 0;
                GameStatus = GAME_STATUS.BLOCK_DELETING_ENEMY;
                break;
            case GAME_STATUS.BLOCK_DELETING_ENEMY:
                if (enemyAttackBlockselList.Count > 0)
                {
                    // パネルを少しずつ壊して連鎖
                    if (--GameWaitCount <= 0)
                    {
                        GameWaitCount = GameBlockFallWaitCount;
                        // Entries outside IsRange are dropped in the same update, each with one
                        // paired callback. The first in-range entry is resolved and the loop
                        // stops, so hits land one every GameBlockFallWaitCount frames.
                        while (enemyAttackBlockselList.Count > 0)
                        {
                            var x = enemyAttackBlockselList[0].GetX();
                            var y = enemyAttackBlockselList[0].GetY();
                            if (IsRange(x, y))
                            {
                                // とりあえず下記のみ対応
                                // エネミー攻撃
                                int eatk = GemManager.fieldBlocks[x, y].enemy_power;
                                ELEMENT elatk = GemManager.fieldBlocks[x, y].enemy_element;
                                // A heal block restores its enemy through a negative hit and an
                                // effect. Any other block damages the divers through the life
                                // gauge, using its own effect and SE.
                                if (GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL))
                                {	// 回復対応修正240
                                    enemy_manager.SetHitDamageStart(enemy_manager.GetEnemyIndex(GemManager.fieldBlocks[x, y].enemy_guid), (-1 * eatk), EnemyManager.DamageInfo.EFFECT_KIND.NONE, ELEMENT.NONE, ATTACK_TYPE.HEAL);
                                    CreateEffectToEnemy(x, y, enemy_manager.GetEnemyIndex(GemManager.fieldBlocks[x, y].enemy_guid), -1 * eatk, GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE);
                                }
                                else
                                {	// 中性・・・でも有効ブロック含む
                                    //　ダイバーHP減＆直前黒幕表示
                                    CreateEffectToLife(x, y, -1 * eatk, elatk, GemManager.fieldBlocks[x, y].attackEffect, GemManager.fieldBlocks[x, y].playDamageSE);
                                }
                                // ブロック削除
                                if (!GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK))
                                {
                                    // Unbreakable blocks stay. Breakable ones run their break
                                    // callback and are removed only when IsBreakAttackAfterBlock
                                    // allows it.
                                    if (GemManager.fieldBlocks[x, y].cbBreak != null)
                                    {
                                        GemManager.fieldBlocks[x, y].cbBreak(x, y);
                                    }
                                    // 爆弾は登録している場所以外だったら爆発しない
                                    if (GemManager.fieldBlocks[x, y].IsBreakAttackAfterBlock())
                                    {
                                        GemManager.BreakGem(x, y, true);
                                        GemManager.ReleaseBlockObject(x, y);
                                    }
                                }
                                // 魔女ブレス 対策 35
                                if (CWBCBList.Count > 0 && CWBPList.Count>0)
                                {
                                    CWBCBList[0](CWBPList[0]);
                                    CWBCBList.RemoveAt(0);
                                    CWBPList.RemoveAt(0);
                                }

                                enemyAttackBlockselList.RemoveAt(0);
                                break;

                            }
                            if (CWBCBList.Count > 0 && CWBPList.Count > 0)
                            {
                                CWBCBList[0](CWBPList[0]);
                                CWBCBList.RemoveAt(0);
                                CWBPList.RemoveAt(0);
                            }
                            enemyAttackBlockselList.RemoveAt(0);
                        }
                    }
                    // Once the queue is empty, the enemy check resumes and any unused callbacks
                    // are dropped.
                    if (enemyAttackBlockselList.Count <= 0)
                    {
                        GameStatus = GAME_STATUS.ENEMY_ATK_CHECK;
                        CWBCBList.Clear();
                        CWBPList.Clear();
                    }
                }
                else
                {
                    // With nothing queued, the board refills through BLOCK_CHECK.
                    GameStatus = GAME_STATUS.BLOCK_CHECK;
                }
                break;
            // 敵操作終了
            case GAME_STATUS.ENEMY_ATK_END:
                enemy_atk_manager.eatkLists[22].EndField();
                GemManager.CheckItemBlock();
                GemManager.CheckMoveBlock();
                GemManager.StartMoveBlock();
                GemManager.OrderNewBlock();
                // The enemy turn ends once blocks stop moving. A pending extra turn repeats the
                // enemy phase after GameWait_EneAtkEndToEneAtkPre frames.
                if (!GemManager.UpdateMovingBlock())
                {
                    if (enemy_atk_manager.ExtraTurn > 0)
                    {
                        // リーダースキル：追加ターン。ダメージスキルで敵を倒した場合、敵攻撃に移行しない
                        enemy_atk_manager.ExtraTurn--;
                        enemy_manager.EnemyWaveCountLocal++;            // ウェイブ表記用ローカルカウンター 加算
                        GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
                        GameWaitCount = GameWait_EneAtkEndToEneAtkPre;
                        break;
                    }
                    if (!isSkillTurn())
                    {
                        // The local turn counter used by wave_start grows on every non-skill enemy
                        // turn.
                        enemy_manager.EnemyWaveCountLocal++;            // ウェイブ表記用ローカルカウンター 加算
                    }
                    // 生死判定
                    if (enemy_manager.CheckEnemyAlive() == false)
                    {
                        SetNextState(GAME_STATUS.ENEMY_WAVE_END, GameWait_EneAtkEndToWaveEnd, GAME_STATUS.WAIT);
                        // ダイバーたちをアニメーションロック
                        diverManager.diver_manager.SetDiversLockAll(true);
                        break;
                    }
                    SetNextState(GAME_STATUS.TURN_END, GameWait_EneAtkEndToTurnEnd, GAME_STATUS.WAIT);
                }
                break;
            case GAME_STATUS.TURN_END:
                // TURN_END holds while a counterattack hit is in flight.
                if (isDiverSkillCounter)
                {
                    break;
                }
                // 女神スキルを発動した次のターンで行動できるスキルじゃなく、
                // スキルを使用したターンじゃない、女神スキルを使用したターンじゃない場合こちらに入ります
                if (goddessManager.InGameGoddess() && !b_used_skill && diverManager.diver_manager.CheckDiversAlive() && goddessManager.goddessSkill.IsSkillEnemyAfter() && !goddessManager.goddessSkill.skillActivateOneTurn)
                {
                    // An enemy-after goddess skill takes its turn before input.
                    GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START;
                }
                else
                {
                    GameStatus = GAME_STATUS.INPUT_PRE;

                    // ****新規 ターン開始の特効登録
                    SingletonMonoBehaviour<EventManager>.Instance.End(0);

                    // ********************
                    break;
                }
                break;
            // ---------------------
            //     ウェイブ終了
            // ---------------------
            // ゲーム終了
            case GAME_STATUS.WIN_BOX_WAIT:
                // Waits for the treasure boxes to finish before the win sequence.
                if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.CheckDropBox())
                {
                    break;
                }
                SetNextState(GAME_STATUS.WIN_WAIT, 10, GAME_STATUS.WAIT);
                break;
            case GAME_STATUS.WIN_WAIT:
                // ****新規 ウェイブ終了の特効登録
                if (b_wave_event)
                {
                    // wave_end for the final wave uses the displayed count plus one.
                    if (wave_event_end != enemy_manager.EnemyWaveCountDisp + 1)
                    {
                        SingletonMonoBehaviour<EventManager>.Instance.Start("wave_end", wave_event_id, enemy_manager.EnemyWaveCountDisp + 1, 0, true);
                        wave_event_end = enemy_manager.EnemyWaveCountDisp + 1;
                    }
                }
                // ********************
                SetNextState(GAME_STATUS.WIN, GameWait_WinWait, GAME_STATUS.WAIT);
                break;
            case GAME_STATUS.WIN:
            case GAME_STATUS.LOSE:
                // Both outcomes close any trap panel and disable the divers before the results.
                if (blockPanelObj != null)
                {
                    endBlockPanelObject();
                }

                // GetInstance().enemyManager.Win()前に。呼ばないとInitialize()されてないから止まる
                // ダイバーたちをアニメーションロック
                diverManager.diver_manager.SetDiversDisableAll();
                // Win: applies the clear bonus and the stage-cleared bookkeeping, then shows the
                // GameClear prefab, whose tap calls ButtonCallback with param 2.
                if (GameStatus == GAME_STATUS.WIN)
                {
                    // 報酬計算
                    SingletonMonoBehaviour<GameSystem>.Instance.playScore.ClearBonus();
                    SingletonMonoBehaviour<MenuSystem>.Instance.StageCleard();

                    // クリアRoot
                    GameObject prefab = Resources.Load("GameClear") as GameObject;
                    GameObject clear_root = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
                    if(RootViewController.aspect5x8) {
                        MenuUtil.Scale(clear_root, "clear_logo_v2/logo_rot/logo_img", 1.12f * RootViewController.fr, 1.12f * RootViewController.fr);
                    }
                    MenuUtil.SetLayer(clear_root, prefab.layer);
                    ButtonObject cbo = clear_root.GetComponent<ButtonObject>();
                    cbo.callBack = ButtonCallback;
                    cbo.callBackParam = 2;

                    // 画面外タッチでもリザルト移動
                    cbo.enableBack();

                    // チップス
                    string title = null, message = null;
                    SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsGameClear(ref title, ref message);
                    MenuUtil.LabelText(clear_root, "tips/tips_labels/tips_title", title);
                    MenuUtil.LabelText(clear_root, "tips/tips_labels/tips_txt", message);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("GameClear", 0);
                }
                else
                {
                    // Lose: enemies are told of the result, and the game-over popup either posts
                    // or shows recordings, or exits. Stage numbers of 0 or below are reset to 1
                    // with an unlock event before leaving.
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("GameClear", 1);
                    // ゲームオーバーフラグを敵に渡す
                    enemy_manager.Win();
                    uiManager.OpenPopupGameOver(() =>
                    {
                        // リプレイステージをポストする
                        var lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
                        if (Kayac.Lobi.SDK.LobiRecBridge.IsCapturing())
                        {
                            lobi.RecordStop();
                            lobi.PostMovie(LobiWrapper.PostType.LOSE);
                        }
                        else
                        {
                            lobi.SeeThePlayVideos(false);
                        }
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    }, () =>
                    {
                        // ガチャステージならトップ開く前にチュートリアルを起動させる
                        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0)
                        {
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 1;
                            SingletonMonoBehaviour<EventManager>.Instance.Request("unlock_stg", 1, 0);
                            SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
                        }
                        //ステージ負け数カウント
                        if (SCAPI_Analystycs.enable)
                        {
                            TapjoyUnity.Tapjoy.TrackEvent("Play", "GameOver", 1);
                            MetapsAnalyticsScript.TrackEvent("PlayStage", "GameOver");
                        }

                        SingletonMonoBehaviour<GameSystem>.Instance.Exit();
                        GameStatus = GAME_STATUS.END_WAIT;
                    });
                }
                // The field rests in END, where nothing happens; button and popup callbacks move
                // it to END_WAIT.
                SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
                GameStatus = GAME_STATUS.END;
                break;
            // ---------------------
            //     ダイバーアビリティ
            // ---------------------
            case GAME_STATUS.GODDESS_ATK_DIVER_AFTER_START:
                // skillActivateOneTurn keeps the goddess from acting twice in one turn. If her
                // skill has not started, it starts now, and its callback sets BLOCK_CHECK, then
                // runs the optional extra attack and the countdown; both are skipped when no enemy
                // is alive. If it is already running, only the countdown happens before TURN_ADD.
                goddessManager.goddessSkill.skillActivateOneTurn = true;
                if(goddessManager.goddessSkill.IsCheckEnemyAlive())
                {
                    GameStatus = GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT;
                    if(!goddessManager.goddessSkill.IsSkillStarted())
                    {
                        // 女神スキル開始
                        goddessManager.goddessSkill.SetSkillStart(true);
                        goddessManager.UseDiverAfterSkill(() =>
                        {
                             GameStatus = GAME_STATUS.BLOCK_CHECK;
                            // 追加攻撃実行
                            if(goddessManager.addAttackReq)
                            {
                                if(!enemy_manager.CheckEnemyAlive())
                                {
                                    return;
                                }
                                enemy_manager.GetTargetEnemyEstimateBegin();
                                AttackEnemyGoddess(goddessManager.goddessSkill.GetAttackElement(), goddessManager.goddessSkill.GetAttackPoint());
                            }
                            //　女神スキル残りターン経過
                            GoddessCountdown();
                        });
                    }
                    else
                    {
                        //入力確定開始状態
                        GameStatus = GAME_STATUS.TURN_ADD;
                        // 女神効果終了表示
                        goddessManager.UpdateWaitMessage();
                        //　女神スキル残りターン経過
                        GoddessCountdown();
                    }
                }
                else
                {
                    //入力確定開始状態
                    GameStatus = GAME_STATUS.TURN_ADD;
                }
                break;

            // ---------------------
            //     女神スキル
            // ---------------------
            case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START:
                // Same pattern for an enemy-after goddess skill; every branch ends in
                // ENEMY_ATK_END.
                goddessManager.goddessSkill.skillActivateOneTurn = true;
                if (goddessManager.goddessSkill.IsCheckEnemyAlive())
                {
                    GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT;
                    if (!goddessManager.goddessSkill.IsSkillStarted())
                    {
                        // 女神スキル開始
                        goddessManager.goddessSkill.SetSkillStart(true);
                        goddessManager.UseEnemyAfterSkill(() =>
                        {
                            //　演出終了
                            if (!goddessManager.goddessSkill.IsSkillDiverStatus())
                            {
                            }

                            // 女神効果終了表示
                            goddessManager.UpdateWaitMessage();
                            // 敵ターンへ移行
                            GameStatus = GAME_STATUS.ENEMY_ATK_END;

                            //　女神スキル残りターン経過
                            GoddessCountdown();

                        });
                    }
                    else
                    {
                        // 敵ターンへ移行
                        GameStatus = GAME_STATUS.ENEMY_ATK_END;

                        // 女神効果終了表示
                        goddessManager.UpdateWaitMessage();
                        //　女神スキル残りターン経過
                        GoddessCountdown();
                    }
                }
                else
                {
                    // 敵ターンへ移行
                    GameStatus = GAME_STATUS.ENEMY_ATK_END;
                }
                break;
            // ---------------------
            case GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT:
            // Idle waiting states that the goddess callbacks leave.
            case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT:
                // なし
                break;
            // ---------------------
            //     ダイバーアビリティ
            // ---------------------
            case GAME_STATUS.SKILL_ATK:
                // Runs the skill diver's UpdateSkill on every update and maps its result to the
                // next state. b_used_skill is set on every pass. That marks a skill turn, which
                // skips enemy attacks and the turn-advance steps until INPUT_PRE clears the flag.
                if (diverManager.skillAttackDiver != null)
                {
                    var r = diverManager.skillAttackDiver.UpdateSkill();
                    switch (r)
                    {
                        case Skill.RESULT.IDLE:
                            break;
                        case Skill.RESULT.DIVER_ATK_RANDOM:
                            ComboCtx.All = false;
                            // Random attacks store the repeat count and per-hit power for
                            // BLOCK_ATTACK_NOW_CHECK; the _ALL form hits every enemy.
                            diverManager.skillAttackDiverAttackCount = diverManager.skillAttackDiver.skill.AttackCount();
                            diverManager.skillAttackDiverAttackPower = diverManager.skillAttackDiver.ChargePoint;
                            diverManager.diver_manager.SetSkillAtk(false);
                            GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
                            break;
                        case Skill.RESULT.DIVER_ATK_RANDOM_ALL:
                            ComboCtx.All = true;
                            diverManager.skillAttackDiverAttackCount = diverManager.skillAttackDiver.skill.AttackCount();
                            diverManager.skillAttackDiverAttackPower = diverManager.skillAttackDiver.ChargePoint;
                            diverManager.diver_manager.SetSkillAtk(false);
                            GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
                            break;
                        case Skill.RESULT.DIVER_ATK_POISON:
                            diverManager.diver_manager.SetSkillAtk(false);
                            diverManager.skillAttackDiver = null;
                            GameStatus = GAME_STATUS.BLOCK_ATTACK_POISON;
                            b_used_skill = true;
                            break;
                        case Skill.RESULT.DIVER_ATK_ALL:
                            ComboCtx.All = true;
                            diverManager.diver_manager.SetSkillAtk(false);
                            diverManager.skillAttackDiver = null;
                            GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
                            break;
                        case Skill.RESULT.DIVER_ATK:
                            ComboCtx.All = false;
                            diverManager.diver_manager.SetSkillAtk(false);
                            diverManager.skillAttackDiver = null;
                            GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
                            break;
                        // FIELD skills run their block deletion through BLOCK_DELETE_DIVER, which
                        // charges the skill diver instead of the party.
                        case Skill.RESULT.FIELD:
                            diverManager.skillAttackDiver.UpdateSkillField();
                            GameStatus = GAME_STATUS.BLOCK_DELETE_DIVER;
                            diverManager.diver_manager.SetSkillAtk(false);
                            diverManager.skillBlockDeleteDiver = diverManager.skillAttackDiver;
                            diverManager.skillAttackDiver = null;
                            break;
                        case Skill.RESULT.MOVE_BLOCK:
                        case Skill.RESULT.DIRECT:
                        case Skill.RESULT.END:
                            if (r == Skill.RESULT.MOVE_BLOCK)
                            {
                                GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
                            }
                            else
                            {
                                GameStatus = GAME_STATUS.INPUT_PRE;
                            }
                            diverManager.diver_manager.SetSkillAtk(false);
                            diverManager.skillAttackDiver = null;
                            selList.Clear();
                            break;
                        // END_DO_NOTHING stays in SKILL_ATK. With no skill diver left, the next
                        // update goes to INPUT_PRE.
                        case Skill.RESULT.END_DO_NOTHING:
                            diverManager.diver_manager.SetSkillAtk(false);
                            diverManager.skillAttackDiver = null;
                            selList.Clear();
                            break;
                    }
                }
                else
                {
                    GameStatus = GAME_STATUS.INPUT_PRE;
                }
                // 攻撃ターンに入る直前にターン終了処理を行っていたが
                // 攻撃処理後にターン終了する
                b_used_skill = true;
                break;
            // No continues allowed: the lose UI and then a notice are shown before LOSE.
            case GAME_STATUS.LOSE_CONTINUE_DISABLE:
                GameStatus = GAME_STATUS.POPUP_UI;
                uiManager.OpenLoseUI(() =>
                {
                    uiManager.OpenPopupDisableContinue(() =>
                    {
                        GameStatus = GAME_STATUS.LOSE;
                    });
                });
                break;
            // ---------------------
            case GAME_STATUS.TURN_OVER_CHECK:
                // Turn limit reached: the play data will be cleared on quit instead of saved, and
                // the lose UI and turn-over popup lead to LOSE.
                GameStatus = GAME_STATUS.POPUP_UI;
                // ****新規 セーブしない（開始時に戻る & 再開イベントもやらない）
                savePlayData = false;
                // ********************
                uiManager.OpenLoseUI(() =>
                {
                    uiManager.OpenPopupTurnOver(() =>
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                        GameStatus = GAME_STATUS.LOSE;
                    });
                });
                break;
            case GAME_STATUS.POPUP_UI:
                break;
            case GAME_STATUS.CONTINUE:
                // Stage numbers of 0 or below go straight to LOSE; other stages show the lose UI
                // first.
                if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0)
                {
                    GameStatus = GAME_STATUS.LOSE;
                }
                else
                {
                    GameStatus = GAME_STATUS.POPUP_UI;
                    uiManager.OpenLoseUI(() =>
                    {
                        GameStatus = GAME_STATUS.CONTINUE_YN_ST;
                    });
                }
                break;
            case GAME_STATUS.CONTINUE_YN_ST:
                GameStatus = GAME_STATUS.POPUP_UI;
                uiManager.OpenPopupContinue(() =>
                {
                    // Choosing to continue goes to the shop when the mode is BuyDrop, otherwise to
                    // the confirmation. Declining asks whether to give up.
                    GameStatus = uiManager.selectedMode == GameFieldUIManager.ContinueMode.BuyDrop ? GAME_STATUS.CONTINUE_DCSHOP_ST : GAME_STATUS.CONTINUE_RECONFIRM_ST;
                },() =>
                {
                    GameStatus = GAME_STATUS.GIVE_UP_YN_ST;
                });
                break;
            //　コンティニュー処理
            case GAME_STATUS.CONTINUE_YN_SERVER_CHECK:
                // Waits for the server. A RESULT of 1 heals fully, saves resume data, and returns
                // to the board after a 30-frame popup wait; any other result goes back to
                // CONTINUE.
                if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                {
                    // 選択情報は触らない
                    selList.Clear();
                    if (SCAPI_ShopContinue.Data.RESULT == 1)
                    {
                        // 状態回復
                        SetNextState(GAME_STATUS.BLOCK_CHECK_TO_INPUT, 30, GAME_STATUS.WAIT_POPUP);
                        diverManager.diver_manager.SetHealPoint(diverManager.diver_manager.MaxHitpoint);

                        uiManager.CloseLoseUI();

                        //続けるボタンを押した数を集計
                        if (SCAPI_Analystycs.enable)
                        {
                            TapjoyUnity.Tapjoy.TrackEvent("Play", "Continue", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
                            MetapsAnalyticsScript.TrackEvent("PlayStage", "ContinueCount");
                        }
                        SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount++;
                        SingletonMonoBehaviour<GameSystem>.Instance.playScore.Continue();

                        // ****新規
                        // リジューム用のセーブ
                        SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
                        SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();

                        // 敵の攻撃を止める
                        if (enemy_atk_manager.ExtraTurn > 0)
                        {
                            // リーダースキル：追加ターン。ダメージスキルで敵を倒した場合、敵攻撃に移行しない
                            enemy_atk_manager.ExtraTurn--;
                            enemy_manager.EnemyWaveCountLocal++;            // ウェイブ表記用ローカルカウンター 加算
                            // With an extra turn pending, the continue resumes the enemy phase
                            // instead of the board, right after the popup wait, since the count is
                            // 0.
                            GameStatusNext = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
                            GameWaitCount = 0;
                        }
                        // ********************
                    }
                    else
                    {
                        // コンティニュー選択に戻す
                        GameStatus = GAME_STATUS.CONTINUE;
                        // Returning here skips DrawUpdate for this update.
                        return;
                    }
                }
                break;
            // Giving up posts a running recording as a loss, outside IP event stages.
            case GAME_STATUS.GIVE_UP_YN_ST:
                GameStatus = GAME_STATUS.POPUP_UI;
                uiManager.OpenPopupGiveUp(() =>
                {
                    GameStatus = GAME_STATUS.LOSE;
                    var lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
                    if (lobi.CanUseRecord() &&
                        SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag == false &&
                        Kayac.Lobi.SDK.LobiRecBridge.IsCapturing())
                    {
                        lobi.RecordStop();
                        lobi.PostMovie(LobiWrapper.PostType.LOSE);
                    }
                }, () =>
                {
                    GameStatus = GAME_STATUS.CONTINUE_YN_ST;
                });
                break;
            case GAME_STATUS.CONTINUE_RECONFIRM_ST:
                GameStatus = GAME_STATUS.POPUP_UI;
                // Confirming spends item 1004 or one drop, both on the server and locally, saves,
                // and waits in CONTINUE_YN_SERVER_CHECK.
                uiManager.OpenPopupContinueConfirm(() =>
                {
                    GameStatus = GAME_STATUS.CONTINUE_YN_SERVER_CHECK;
                    switch (uiManager.selectedMode)
                    {
                        case GameFieldUIManager.ContinueMode.UseItem:
                            SaveData.ItemInfo item = SaveData.FindItem(1004);
                            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1);
                            SaveData.SubItem(1004, 1);
                            break;
                        case GameFieldUIManager.ContinueMode.UseDrop:
                            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_CONTINUE);
                            SaveData.SubDC(1);
                            break;
                    }
                    SaveData.Save();
                }, () =>
                {
                    GameStatus = GAME_STATUS.CONTINUE_YN_ST;
                });
                break;
            case GAME_STATUS.CONTINUE_DCSHOP_ST:
                {
                    // Opens the drop shop. Closing it returns to CONTINUE_YN_ST after 30 frames in
                    // WAIT_POPUP, which then destroys the shop.
                    GameObject prefab = Resources.Load("menu_dc_shop_root") as GameObject;
                    popup_dcshop = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
                    MenuUtil.SetLayer(popup_dcshop, prefab.layer);
                    MenuDCShopRoot scr = popup_dcshop.GetComponent<MenuDCShopRoot>();
                    if (scr != null)
                    {
                        scr.callBack = (int _, int __) =>
                        {
                            SetNextState(GAME_STATUS.CONTINUE_YN_ST, 30, GAME_STATUS.WAIT_POPUP);
                            MenuUtil.SetBool(popup_dcshop, null, "switch", false);
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                        };
                        scr.callBackParam = (int)GAME_STATUS.CONTINUE_DCSHOP;
                    }
                    MenuUtil.SetBool(popup_dcshop, null, "switch", true);
                }
                // CONTINUE_DCSHOP idles until the shop's close callback sets the next state.
                GameStatus = GAME_STATUS.CONTINUE_DCSHOP;
                break;
            case GAME_STATUS.CONTINUE_DCSHOP:
                // GameStatusNext = CONTINUE_YN_STへ
                break;
        }
        DrawUpdate();
    }
    /// <summary>
    /// Runs on every field update, including paused ones: gem drawing, the chain line and, outside
    /// the initial states, the move-floor drawing.
    /// </summary>
    void DrawUpdate()
    {
        // bloom除算
        GemManager.DrawUpdate();

        // 選択ライン表示
        gemLine.BeginPoint();
        // Segments are drawn only between neighbouring blocks that both still carry the connect
        // flag.
        for (var i = 1; i < selList.Count; ++i)
        {
            if (selList[i - 1].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) && selList[i].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT))
            {
                int last_x = selList[i - 1].GetX();
                int last_y = selList[i - 1].GetY();
                int obj_x = selList[i].GetX();
                int obj_y = selList[i].GetY();
                // 隣接しているブロック同士だけ線を引く
                if (Mathf.Abs(last_x - obj_x) <= 1 && Mathf.Abs(last_y - obj_y) <= 1)
                {
					gemLine.SetPoint(GemManager.fieldBlocks[last_x, last_y].position3D, GemManager.fieldBlocks[obj_x, obj_y].position3D);
                }
            }
        }
        gemLine.EndPoint();
        gemLineMask.SetMesh(gemLine.GetMesh());

        // Move floors are not drawn before the first board is built.
        switch (GameStatus)
        {
            default:
                stageGimmickManager.DrawUpdateMoveField();
                break;
            case GameFieldObject.GAME_STATUS.NONE:
            case GameFieldObject.GAME_STATUS.FIELD_MAKE:
            case GameFieldObject.GAME_STATUS.BLOCK_START_FIRST:
                break;
        }
    }
    // シャッフル用ステート
    void nextStatusShuffle(GAME_STATUS after_status, bool is_skill=false)
    {
        // エフェクト再生 対象は１つだけ
        GameObject effect = GameObject.Find("Effect_shuffle");
        // The single Effect_shuffle object plays its start animation, and SHUFFLE then runs for
        // c_shuffle_total_count scaled frames before after_status.
        effect.GetComponent<Animator>().SetTrigger("start");
        // シャッフルSE
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("InGame", 0);
        SetNextState(after_status, c_shuffle_total_count, GAME_STATUS.SHUFFLE);
        // 擬似アニメ用初期化
        shuffle_row_index = 0;
        b_skill_shuffle = is_skill;
    }
    /// <summary>
    /// Skill shuffle: returns to INPUT_PRE and reuses the last ignore list.
    /// </summary>
    public void ShuffleBySkill()
    {
        bool is_skill = true;
        nextStatusShuffle(GAME_STATUS.INPUT_PRE, is_skill);
    }
    /// <summary>
    /// Shuffle that leaves blocks of the listed elements unchanged.
    /// </summary>
    public void Shuffle(List<ELEMENT> ignoreElementList)
    {
        ignoreElemList = ignoreElementList;
        nextStatusShuffle(GAME_STATUS.INPUT_PRE);
    }
    /// <summary>
    /// Entered when the divers die or the turns run out. Resume data is saved unless a type-3 stage
    /// has no turns left. Then the turn-over, continue or no-continue state follows after 80
    /// frames.
    /// </summary>
    void nextStatusContinue()
    {
        // ***新規
        if (RestTurn() > 0 || SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType != 3)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
            SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
        }
        // ********************
        if (TurnRule() && RestTurn() <= 0)
        {
            SetNextState(GAME_STATUS.TURN_OVER_CHECK, 80, GAME_STATUS.WAIT);
        }
        else if (SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable)
        {
            SetNextState(GAME_STATUS.CONTINUE, 80, GAME_STATUS.WAIT);
        }
        else
        {
            SetNextState(GAME_STATUS.LOSE_CONTINUE_DISABLE, 80, GAME_STATUS.WAIT);
        }
    }
    /// <summary>
    /// Jumps straight to next_status with the cut-in time as GameWaitCount; only the wait-type
    /// states read that count.
    /// </summary>
    void nextStatusGoddessCutIn(GAME_STATUS next_status)
    {
        GameStatus = next_status;
        GameWaitCount = c_cutInGoddessTime;
    }
    void GoddessCountdown()
    {
        // リーダースキル効果消化
        if (goddessManager.lastTurn > 0)
        {
            // While the goddess still has turns, leader GoddessPresent skills fire before the
            // countdown.
            diverManager.leaderSkill.Invoke<GoddessPresent>(s => s.Present());
        }
        // When the countdown reaches 0 she leaves, and her callback rebuilds the grid mesh and
        // restores row 0.
        goddessManager.Countdown();
        // 女神効果終了確認
        if (goddessManager.lastTurn <= 0)
        {
            // 女神の演出終わり次第、入力移行する
            goddessManager.Disappear(() =>
                {
                    CreateBgMesh();
                    valid_bottom_index = c_default_valid_bottom;
                });
        }
    }

    /// <summary>
    /// Destroys the trap panel and resets the tap counter.
    /// </summary>
    void endBlockPanelObject()
    {
        Destroy(blockPanelObj.gameObject);
        blockPanelObj = null;
        blockPanelCounter = 0;
        blockPanelEnable = false;
    }

    /// <summary>
    /// Used by the pause button during INPUT. It clears MARKED flags on rows 0 to 7 and empties the
    /// chain; if a finger is down, input is cancelled and one field update runs at once.
    /// </summary>
    void selectBlockCancel()
    {
        if (GameStatus == GAME_STATUS.INPUT)
        {
            for (var i = 0; i < 8; ++i)
            {
                for (var j = 0; j < 7; ++j)
                {
                    GemManager.fieldBlocks[j, i].Clear(BlockObject.FIELD_STATUS.MARKED);
                }
            }
            selList.Clear();

            if (InputManager.Touch)
            {
                InputManager.Cancel();
                UpdateGameField();
            }
        }
    }

    //　アプデ
    private void Update()
    {
        // The test hook runs before the StartReady gate.
        if (MoveBlockTest)
        {
            GemManager.SetPositionBlockObject(posX, posY, MoveBlockPosition, false);
        }

        //　スタートボタン押したら
        if(StartReady == false)
        {
            // StartReady is false only when Initialize could not load a stage.
            return;
        }

        DispDiagram();

        if (SingletonMonoBehaviour<GameSystem>.Instance.IsActive() == false)
            return;
        // Touch input is read only in INPUT while gem touch is allowed; otherwise pending input is
        // cancelled.
        if (GameStatus == GAME_STATUS.INPUT && SingletonMonoBehaviour<GameSystem>.Instance.GemTouch)
        {
            InputManager.UpdateSelf();
        }
        else
        {
            InputManager.Cancel();
        }
        //イベント中じゃないか、イベント中もゲーム進行時 更新開始
        if (!SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() || SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent)
        {
            // The field advances outside events and during in-game events; during other events
            // only the diver skills update.
            UpdateGameField();	// ゲームフロー	入力も更新
        }
        else if (SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() && diverManager.diver_manager != null)
        {
            diverManager.diver_manager.update();// スキル更新
        }
    }

    /// <summary>
    /// All-element damage switch read by CalcBlockComboDamage and the deletion state.
    /// </summary>
    public void CalcDamageAnyElement(bool isOn)
    {
        b_calc_damage_any = isOn;
    }
    public bool IsCalcDamageAnyElement()
    {
        return b_calc_damage_any;
    }


    //入力終了時にブロック状態の確認
    private void calcBlockComboCheck(BlockObject selLatest)
    {
        // Clears stale numbers across the 7x9 board: combo numbers of unconnected blocks, except
        // on special MULTI blocks, and connect numbers of every non-MULTI block other than
        // selLatest.
        for (var y = 0; y < 9; ++y)
        {
            for (var x = 0; x < 7; ++x)
            {
                var obj = GemManager.fieldBlocks[x, y];
                //マルチはあとで消えなくちゃいけないこともあり、特効以外はオレンジ盤面で消える
                if (obj.element == ELEMENT.MULTI)
                {
                    if (obj.specialPow > ComboCtx.ComboDefaultPow)
                    {
                        //何もしない
                    }
                    else if (!obj.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) && obj.combo_number != null)
                    {
                        Destroy(obj.combo_number);
                        obj.combo_number = null;
                    }
                }
                else
                {
                    if (!obj.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) && obj.combo_number != null)
                    {
                        Destroy(obj.combo_number);
                        obj.combo_number = null;
                    }
                    if (selLatest != obj && obj.connect_number != null)
                    {
                        Destroy(obj.connect_number);
                        obj.connect_number = null;
                    }
                }
            }
        }
    }

    // ダメージ計算（丸め込んだりは行わない、出力部分で行う）
    private void CalcBlockComboDamage(ref int dmg, ref int heal)
    {
        // Previews the committed damage and heal and fills each diver's ChargePointEstimate. Gems
        // hidden by a void field do not count.
        float dmgRate = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateGem;
        float dmgRateCombo = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
        int resDmg = 0, resHeal = 0;
        ELEMENT OperationGoddessElement = ELEMENT.NONE;

        diverManager.diver_manager.ClearChargePointEstimate(true);
        diverManager.diver_manager.BeginDiversActiveElement();

        // ElementCount is rebuilt from every gem in every group.
        ComboCtx.ResetElementCount();
        // まずマルチを覗いたコンボリストを数える
        float specialMultiPow = 0;
        foreach (var info in ComboCtx.ComboInfoList)
        {
            foreach (var block in info.blocks)
            {
                if (!ElementUtil.IsGem(block.element)) continue;
                // 黒幕で見えていなかったら攻撃には加算しない
                if (enemy_atk_manager.IsVoidField(block.GetX(), block.GetY())) continue;
                ComboCtx.ElementCount[(int)block.element]++;
                // Special MULTI pow is summed for the final bonus.
                if (block.element == ELEMENT.MULTI && block.specialPow > ComboCtx.ComboDefaultPow)
                {
                    specialMultiPow += block.specialPow;
                }
            }
        }

        // 女神の属性
        if (goddessManager.InGameGoddess())
        {
            OperationGoddessElement = GetNowSetGoddessElement();
        }

        // All-element mode: every diver uses the total gem count of entries 0 to 4 and the goddess
        // rate, and LIFE gems add heal.
        if (IsCalcDamageAnyElement())
        {
            // すべてのエレメントを数える
            int elemNum = 0;
            for (int i = 0; i < 5; ++i)
            {
                elemNum += ComboCtx.ElementCount[i];
                diverManager.diver_manager.SetDiversActiveElement((ELEMENT)i);
            }
            // いずれかのダメージがあれば
            if (0 < elemNum)
            {
                // ダメージを入れるダイバーを取得する
                float goddessRate = goddessManager.goddessSkill.GetRate();
                var diverIndexList = new List<int>();
                diverManager.diver_manager.GetDiversIndexAll(ref diverIndexList);
                foreach (var diverIndex in diverIndexList)
                {
                    var diver = diverManager.diver_manager.Diver(diverIndex);
                    float d = RateUpSkill.AtkRate(diver.Element, diver.DiverType);
                    // AttackPower 800, dmgRate 0.1, 5 gems and rates of 1 give 800 x 1.4 = 1120
                    // before the 18 boost.
                    int point = (int)(diver.AttackPower * (1 + dmgRate * (elemNum - 1)) * d * goddessRate);
                    if (OperationGoddessElement == diver.Element || OperationGoddessElement == GODDESS_ALL_ELEMENT)
                    {
                        point = goddessManager.GetEighteenPowerUpDamage(point);
                    }
                    diver.ChargePointEstimate += point;
                    resDmg += point;
                }
            }
            if (0 < ComboCtx.ElementCount[(int)ELEMENT.LIFE])
            {
                resHeal += (int)(diverManager.diver_manager.Healpoint * (1 + dmgRate * (ComboCtx.ElementCount[(int)ELEMENT.LIFE] - 1)));
            }

        }
        else
        {
            // それぞれ
            for (var i = 0; i < 6; ++i)
            {
                // Per element: LIFE gives heal through LeaderHealRate, and every other element
                // charges the divers whose main or sub element matches it.
                if (ComboCtx.ElementCount[i] > 0)
                {
                    if (i == (int)ELEMENT.LIFE)
                    {
                        // 特殊計算あり
                        resHeal += diverManager.LeaderHealRate((int)(diverManager.diver_manager.Healpoint * (1 + dmgRate * (ComboCtx.ElementCount[i] - 1))));
                    }
                    else
                    {
                        var diverIndexList = new List<int>();
                        var diverSubIndexList = new List<int>();
                        diverManager.diver_manager.GetDiversIndex((ELEMENT)i, ref diverIndexList, ref diverSubIndexList);
                        foreach (var diverIndex in diverIndexList)
                        {
                            var diver = diverManager.diver_manager.Diver(diverIndex);
                            float d = RateUpSkill.AtkRate(diver.Element, diver.DiverType);
                            int point = (int)(diver.AttackPower * (1 + dmgRate * (ComboCtx.ElementCount[i] - 1)) * d);
                            if (OperationGoddessElement == (ELEMENT)i || OperationGoddessElement == GODDESS_ALL_ELEMENT)
                            {
                                point = goddessManager.GetEighteenPowerUpDamage(point);
                            }
                            diver.ChargePointEstimate += point;
                            resDmg += point;
                        }
                        // Sub-element divers use their AttackPower with the sub element's rate.
                        foreach (var diverIndex in diverSubIndexList)
                        {
                            var diver = diverManager.diver_manager.Diver(diverIndex);
                            float d = RateUpSkill.AtkRate(diver.ElementSub, diver.DiverType);
                            int point = (int)(diver.AttackPower * (1 + dmgRate * (ComboCtx.ElementCount[i] - 1)) * d);
                            if (OperationGoddessElement == (ELEMENT)i || OperationGoddessElement == GODDESS_ALL_ELEMENT)
                            {
                                point = goddessManager.GetEighteenPowerUpDamage(point);
                            }
                            diver.ChargePointEstimate += point;
                            resDmg += point;
                        }
                    }
                    diverManager.diver_manager.SetDiversActiveElement((ELEMENT)i);
                }
            }
        }

        diverManager.diver_manager.EndDiversActiveElement();

        // During a skill deletion, the skill diver's face stays highlighted.
        if (b_used_skill && diverManager.skillBlockDeleteDiver != null)
        {
            SetSkillFaceIcon(diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver));
        }

        // Special MULTIs add a share on top: 1000 damage with dmgRateCombo 0.1 and pow 3 gives
        // 1000 + 300 = 1300.
        resDmg += (int)(resDmg * dmgRateCombo * specialMultiPow);
        resHeal += (int)(resHeal * dmgRateCombo * specialMultiPow);

        dmg = resDmg;
        heal = resHeal;

        // The predicted damage is also published on CriticalAtk.
        CriticalAtk.predictionDmg = dmg;
    }

    /// <summary>
    /// Rebuilds ComboCtx from selList and updates the live counter. MULTI blocks split the chain:
    /// each MULTI closes the current group and opens a new one that starts with itself. Chain R, R,
    /// M, B, B gives {R, R} with element R and num 2, then {M, B, B} with element B and num 2.
    /// </summary>
    public void CalcBlockCombo()
    {
        ComboCtx.Reset();

        // 不要な場合はさっさとリセット
        if (selList.Count <= 0)
        {
            // An empty chain clears numbers and estimates and resets the leader combo check.
            calcBlockComboCheck(null);
            diverManager.diver_manager.ClearChargePointEstimate(false);
            diverManager.leaderSkill.Invoke<ComboRate>(s => s.ResetComboCheck());
            return;
        }

        bool isMulti = false;
        int multiLevel = 0;

        ComboInfo info = new ComboInfo();
        // スキル発動中は消して、チャージに加算する
        if (b_used_skill)
        {
            // On a skill turn the whole chain becomes one NONE group counted by length. No preview
            // or counter is drawn, and the leader ComboCheck is not called.
            info.element = ELEMENT.NONE;
            info.num = selList.Count;
            foreach (BlockObject block in selList)
            {
                info.blocks.Add(block);
            }
            ComboCtx.ComboInfoList.Add(info);
            return;
        }
        else
        {
            ELEMENT beforeElement = selList[0].element;

            foreach (BlockObject block in selList)
            {
                if (block.element == ELEMENT.MULTI)
                {
                    isMulti = true;
                    // マルチ追加
                    if (!enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()))
                    {
                        // multiLevel sums the specialPow of visible MULTIs for the multiplier
                        // label.
                        multiLevel += block.specialPow;
                    }
                    info.element = beforeElement;
                    ComboCtx.ComboInfoList.Add(info);

                    // 追加コンボ情報
                    info = new ComboInfo();
                    info.blocks.Add(block);
                    if (!enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()))
                    {
                        info.multi_level = block.specialPow;
                    }
                    beforeElement = ELEMENT.NONE;

                    // A MULTI above the default pow gets a floating number at its cell.
                    if (block.combo_number == null && block.specialPow - ComboCtx.ComboDefaultPow > 0)
                    {
                        GameObject comboNumber = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, EffectManager.PfEffect[3]);
                        MenuUtil.SetLayer(comboNumber, EffectManager.PfEffect[3].layer);
                        MenuUtil.SetTrigger(comboNumber, null, "start");
                        MenuUtil.LabelText(comboNumber, "combo_num", string.Empty, false);
                        comboNumber.transform.localPosition = gp.getLocalPosition(block.GetX(), block.GetY());
                        block.combo_number = comboNumber;
                    }
                }
                else
                {
                    // 普通ブロック追加
                    if (!enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()))
                    {
                        // Blocks under a void field stay in the group but do not count toward num.
                        info.num++;
                    }
                    info.blocks.Add(block);
                    beforeElement = block.element;
                }
            }
            // 最後に追加
            info.element = beforeElement;
            ComboCtx.ComboInfoList.Add(info);

            // 予定ダメージ計算 攻撃耐久
            int dmg = 0, heal = 0;
            CalcBlockComboDamage(ref dmg, ref heal);
            diverManager.diver_manager.HealPointEstimate = heal;

            // ゲージ用計算
            float comboValue = 1 + multiLevel * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
            if (count_connect != null && GameStatus == GAME_STATUS.INPUT)
            {
                if (isMulti)
                {
                    if(multiLevel > 0) {
                        m_AnimatorCountConnect.SetBool("get_multi", true);
                    } else {
                        m_AnimatorCountConnect.SetBool("get_multi", false);
                    }
                    // Enemies blink as all-targets when a MULTI is chained and damage is
                    // predicted.
                    enemy_manager.SelectTargetAll(dmg > 0 ? true : false);
                }
                else
                {
                    m_AnimatorCountConnect.SetBool("get_multi", false);
                    enemy_manager.SelectTargetAll(false);
                }
                int c = selList.Count;
                // Labels are rewritten only when the chain length changes.
                bool isUpdate = (count_connect_num != c) ? true : false;
                count_connect_num = c;
                if (isUpdate)
                {
                    BlockObject lastObj = selList[selList.Count - 1];

                    MenuUtil.LabelText(count_connect, "Label_count", c.ToString());
                    // When there is both damage and heal, the shown number follows the last
                    // chained block: heal in green when it is LIFE, damage in white otherwise.
                    if (dmg == 0 && heal == 0)
                    {
                        MenuUtil.LabelText(count_connect, "Label_total", string.Empty);
                    }
                    else if (dmg != 0 && heal != 0)
                    {
                        // ハイブリット
                        if (lastObj.element == ELEMENT.LIFE)
                        {
                            MenuUtil.LabelTextColor(count_connect, "Label_total", heal.ToString(), Color.green);
                        }
                        else
                        {
                            MenuUtil.LabelTextColor(count_connect, "Label_total", dmg.ToString(), Color.white);
                        }
                    }
                    else if (dmg != 0)
                    {
                        MenuUtil.LabelTextColor(count_connect, "Label_total", dmg.ToString(), Color.white);
                    }
                    else
                    {
                        MenuUtil.LabelTextColor(count_connect, "Label_total", heal.ToString(), Color.green);
                    }

                    if (ComboCtx.ComboInfoList.Count > 0)
                    {
                        if (multiLevel != 0)
                        {
                            MenuUtil.LabelText(count_connect, "Combo/Label_Combo", "x" + comboValue.ToString("f1"));
                        }
                        else
                        {
                            MenuUtil.LabelText(count_connect, "Combo/Label_Combo", string.Empty);
                        }
                    }
                    else
                    {
                        MenuUtil.LabelText(count_connect, "Combo/Label_Combo", string.Empty);
                    }

                    m_AnimatorCountConnect.SetInteger("get_gem", count_connect_num);
                    m_AnimatorFrameGauge.SetInteger("gem_count", count_connect_num);
                    // Chains of up to 18 colour one gauge segment per block; longer chains skip
                    // the recolouring.
                    if(count_connect_num <= 18) {
                        for(int i=0; i<count_connect_num; ++i) {
                            Color color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementGaugeColors[(int)selList[i].element];
                            frame_gauge_w[i * 2].color = color;
                            frame_gauge_w[i * 2 + 1].color = color;
                        }
                    }
                }
            }
        }
        diverManager.leaderSkill.Invoke<ComboRate>(s => s.ComboCheck());
    }
    // ---------------------
    //        共通
    // ---------------------
    // スキルターンな可能性もあり：行わないフラグ（ここに記述する事で全ての行動に対応する）
    bool isNotCountTurn()
    {
        return goddessManager.skipEnemyAttackReq || b_used_skill;
    }
    // スキルターン：敵の攻撃を受けないフラグ
    bool isSkipEnemyAttack()
    {
        return goddessManager.skipEnemyAttackReq;
    }
    // スキルの発動状態：ユーザーの攻撃を行わないフラグ
    bool isSkillTurn()
    {
        return b_used_skill;
    }
    // 残ターン設定されているか
    bool TurnRule()
    {
        // A positive gameTurn means the stage has a turn limit.
        var l = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.gameTurn;
        return l > 0 ? true : false;
    }
    int RestTurn()
    {
        var l = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.gameTurn;
        // Remaining turns, floored at 0: gameTurn 20 with 18 turns taken leaves 2.
        return Mathf.Max(l - enemy_manager.EnemyTotalTurn, 0);
    }
    // 現在掛かっているターンを表示する
    void SetTurn()
    {
        if (wave_turn_num != null)
            MenuUtil.LabelText(wave_turn_num, null, RestTurn().ToString());
    }
    //　ウェイブ表示変更
    bool SetWave(int count, int countMax, bool isBoss, bool extra)
    {
        // Updates the turn label, then the wave panel. Returns true only for extra waves, which
        // skip the wave SE.
        SetTurn();
        if (extra)
        {
            MenuUtil.LabelText(battleTextRoot, "BATTLE_txt", string.Empty);
            MenuUtil.LabelText(battleNum, null, string.Format("{0}/{1}", count, countMax));

            // エキストラ
            MenuUtil.SetTrigger(battleTextRoot, null, "panel_ex");
            return true;
        }
        MenuUtil.LabelText(battleTextRoot, "BATTLE_txt", string.Format("{0}/{1}", count, countMax));
        MenuUtil.LabelText(battleNum, null, string.Format("{0}/{1}", count, countMax));
        if (isBoss)
        {
            MenuUtil.SetTrigger(battleTextRoot, null, "panel_boss");
        }
        else
        {
            MenuUtil.SetTrigger(battleTextRoot, null, "panel_wave");
        }
        // ステージ開始
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("InGame", 4);
        return false;
    }

    /// <summary>
    /// Handles clear-screen taps (param 2) and the param 1 exit. param 0 is the debug path:
    /// GAME_CLEAR wins from INPUT, and ENEMY_BREAK calls DebugEnemyLife(1), gives diver 0 a charge
    /// of 100 and forces an all-enemy BLOCK_ATTACK_NOW.
    /// </summary>
    void ButtonCallback(int idx, int param)
    {
        if (param == 0)
        {
            if (SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GAME_CLEAR))
            {
                if (GameStatus == GAME_STATUS.INPUT)
                {
                    GameStatus = GAME_STATUS.WIN;
                }
                return;
            }
            else if (SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.ENEMY_BREAK))
            {
                enemy_manager.DebugEnemyLife(1);
                diverManager.diver_manager.Diver(0).ChargePoint = 100;
                ComboCtx.All = true;
                GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
                return;
            }
        }

        if (GameStatus == GAME_STATUS.END && param == 0)
        {
            return;
        }
        // ガチャステージならトップ開く前にチュートリアルを起動させる
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0)
        {
            // Stage numbers of 0 or below become 1, with an unlock request, before leaving.
            SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 1;
            SingletonMonoBehaviour<EventManager>.Instance.Request("unlock_stg", 1, 0);
            SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
        }

        // Result
        if (param == 0)
        {
            // Configへ
        }

        // ミニメニュー穴空き
        // メニューへ
        else if (param == 1)
        {
            // Both exits run only once; END_WAIT guards against a second call.
            if (GameStatus != GAME_STATUS.END_WAIT)
            {
                // リザルトステージをクリア数にカウント
                if (SCAPI_Analystycs.enable)
                {
                    TapjoyUnity.Tapjoy.TrackEvent("Play", "Clear", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
                    MetapsAnalyticsScript.TrackEvent("PlayStage", "ClearCount");
                }

                SingletonMonoBehaviour<GameSystem>.Instance.Exit();
                GameStatus = GAME_STATUS.END_WAIT;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
        }
        // リザルト（ゲームクリア）
        else if (param == 2)
        {
            if (GameStatus != GAME_STATUS.END_WAIT)
            {
                // リプレイステージをポストする
                var lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
                if (lobi.CanUseRecord() &&
                    SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag == false &&
                    Kayac.Lobi.SDK.LobiRecBridge.IsCapturing())
                {
                    lobi.RecordStop();
                    lobi.PostMovie(LobiWrapper.PostType.WIN);
                }

                // リザルトステージをクリア数にカウント
                if (SCAPI_Analystycs.enable)
                {
                    TapjoyUnity.Tapjoy.TrackEvent("Play", "Clear", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
                    MetapsAnalyticsScript.TrackEvent("PlayStage", "ClearCount");
                }

                // ログ監視する為の通信（リザルトに渡す）
                if (SingletonMonoBehaviour<GameSystem>.Instance.playScore.IsLogMonitor())
                {
                    // When log monitoring is on, the result screen opens only after the ranking
                    // score log request completes.
                    StartCoroutine(SingletonMonoBehaviour<GameSystem>.Instance.playScore.RequestRankingScoreLog(()=>
                    {
                        SingletonMonoBehaviour<GameSystem>.Instance.Result();
                    }));
                }
                else
                {
                    SingletonMonoBehaviour<GameSystem>.Instance.Result();
                }
                GameStatus = GAME_STATUS.END_WAIT;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }

        }
    }
    // ゲームイベント
    public void SetEvent(callbackEvent cbe, int param, int delayCount, bool seqStop = true)
    {
        // A positive delay queues the callback; a delay of 0 or below runs it immediately with
        // param.
        if (delayCount > 0)
        {
            GameFieldEvent gfe = new GameFieldEvent();
            gfe.delayCount = delayCount;
            gfe.callBack = cbe;
            gfe.param = param;
            gfe.seqStop = seqStop;
            gameEvent.Add(gfe);
        }
        else
        {
            cbe(param);
        }
    }

    public int GetValidBottomIndex()
    {
        return valid_bottom_index;
    }

    public void SetValidBottomIndex(int index)
    {
        valid_bottom_index = index;
    }

    public void SetDefailtValidBottomIndex()
    {
        valid_bottom_index = c_default_valid_bottom;
    }

    public void SetGoddessValidBottomIndex()
    {
        valid_bottom_index = c_goddess_valid_bottom;
    }

    public void NotifyDeadGoddess(int target_index)
    {
        if(goddessManager.goddessSkill != null)
        {
            goddessManager.goddessSkill.EnemyDead(target_index);
        }
    }

    public void DispDiagram(bool bForce=false)
    {
        bool isDisp = !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
        if (bForce)
        {
            this.dispDiagram = isDisp;
            diagram.SetActive(this.dispDiagram);
        }
        else
        {
            if (this.dispDiagram != isDisp)
            {
                this.dispDiagram = isDisp;
                diagram.SetActive(this.dispDiagram);
            }
        }
    }

    public void SetSkillSETag(string tag)
    {
        diverManager.skillSETag = tag;
    }

    public void SetSkillFaceIcon(int diverIndex)
    {
        // リセット処理
        diverManager.diver_manager.BeginDiversActiveElement();
        diverManager.diver_manager.EndDiversActiveElement();
        diverManager.diver_manager.SetDiverSkillActiveElement(diverIndex);
        diverManager.diver_manager.EndDiversActiveElement();
    }

    /// <summary>
    /// Replaces a column's bottom status only when it is already set to something other than
    /// BLOCK_NONE.
    /// </summary>
    public void SetBlockStatusBottom(int x, BlockObject.BLOCK_STATUS status)
    {
        if (GemManager.bottomBlockStatus[x] != BlockObject.BLOCK_STATUS.BLOCK_NONE)
        {
            GemManager.bottomBlockStatus[x] = status;
        }
    }

    // ポーズ
    private void PauseButtonCallback()
    {
        // Pause opens only in INPUT outside events. Quitting resets events and loses; resuming
        // returns to INPUT.
        if(SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() || SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent() || GameStatus != GAME_STATUS.INPUT) {
            return;
        }

        selectBlockCancel();

        // コールバック変更
        uiManager.OpenPopupPause(() =>
        {
            SingletonMonoBehaviour<EventManager>.Instance.Reset();
            GameStatus = GAME_STATUS.LOSE;
        },() =>
        {
            GameStatus = GAME_STATUS.INPUT;
        });

        // UI操作中
        GameStatus = GAME_STATUS.POPUP_UI;
        // ポーズ音
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    //
    //	Application
    //
    void OnApplicationPause(bool pauseStatus)
    {
        // On pause, a chain in progress is dropped so blocks do not stay lit, and play data is
        // suspended. Any pause or resume stops recording and IP filtering, and on resume the
        // record button returns to OFF.
        if(pauseStatus)
        {
            if (this.GameStatus == GAME_STATUS.INPUT)
            {//090　ブロック操作中にトップに戻ると、ブロックが光ったままになるので、セレクト中のブロックを解除
                InputSequenceCancel();
            }
            // アプリがフォーカスを失った
            SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
        }
        
        // ウィンドウがフォーカスを失ったことを検出する
        LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
        if (lobi == null)
        {
            return;
        }
        lobi.RecordStop();
        diverManager.diver_manager.SetIPFiltering(false);
        if (!pauseStatus)
        {
            // ウィンドウがアクティブ判定になった
            if (m_lobiObject == null)
            {
                return;
            }else

            if (lobi.IsRecordButtonDraw())
            {
                if( m_imageSprite != null)
                {
                    m_imageSprite.spriteName = lobi.GetRecordFileName(LobiWrapper.RecordType.OFF);
                }
                lobi.DestroyTurmButtonAnimation(m_imageText);
            }
        }
    }

    void OnApplicationQuit()
    {

        // セーブデータ退避
        if (savePlayData)
        {
            // Quitting suspends the play for later resume, unless a turn-over cleared
            // savePlayData, in which case the saved data is deleted.
            SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
        }
        else
        {
            SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData();
        }
    }

    void OnDestroy()
    {
        // 始末するものはしておく
        if (SingletonMonoBehaviour<GameSystem>.Instance != null)
        {
            // Recording is stopped when the field is destroyed.
            if (SingletonMonoBehaviour<GameSystem>.Instance.m_lobi != null)
            {
                SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.RecordStop();
            }
        }
    }
    /// <summary>
    /// Attribution 1 to 5 maps in order to WHITE, RED, BLUE, GREEN and PURPLE. A setGoddess of 0
    /// gives NONE.
    /// </summary>
    public static ELEMENT GetNowSetGoddessElement()
    {
        if (SaveData.Data.setGoddess != 0)
        {
            switch (SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess].attribution)
            {
                case 1:
                    return ELEMENT.WHITE;
                case 2:
                    return ELEMENT.RED;
                case 3:
                    return ELEMENT.BLUE;
                case 4:
                    return ELEMENT.GREEN;
                case 5:
                    return ELEMENT.PURPLE;
                case 99://全属性
                    return ELEMENT.MULTI;
               default://赤をデフォルトに
                    return ELEMENT.RED;
            }

        }
        else
        {
            return ELEMENT.NONE;
        }
    }

    // 特定ダイバーの特技から各種設定
    public void AddPlayerCondition(DiverManager.PlayerCondition condition)
    {
        diverManager.diver_manager.AddPlayerCondition(condition);
    }

    public void RemovePlayerCondition(DiverManager.PlayerCondition condition)
    {
        diverManager.diver_manager.RemovePlayerCondition(condition);
    }

    /// <summary>
    /// Flash time shortens by 0.02 per continuation: 1.0 at a continuity count of 1, 0.9 at 6.
    /// </summary>
    public float GetEighteenFlashTime()
    {
        return 1.0f - (goddessManager.continuityCount - 1) * 0.02f;
    }

    public int GetGoddessTurnCount()
    {
        return goddessManager.lastTurn;
    }

    //　特定の色を落ちやすく
    public void ColorDropUp(
        int EnableTurn,
        List<ELEMENT> ElementList,
        GameSystemData.GemElementRate RateData,
        List<ELEMENT> TargetElementList
        )
    {
        //　個数を一個にして
        GemManager.ColorDropUpSurplusTurn = GemManager.ColorDropUpSurplusMaxTurn = EnableTurn;
        //　確率割合
        GemManager.ColorDropUpRateData = RateData;
        //　重みを持って変換するリスト
        GemManager.ColorDropUpResultElementList = ElementList;
        //　生成対象になるリスト
        GemManager.ColorDropUpTargetElementList = TargetElementList;
        // The drop-up turns, rates and element lists are stored on the gem manager before the
        // indicator is shown.
        SetDropUpUI();
		// SE
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_counter"); 
    }

    private void SetDropUpUI(bool bSkipSprite = false)
    {
        //　変格処理中なら
        if(GemManager.ColorDropUpSurplusTurn > 0)
        {
            // The sprite and frame colour follow the first target element. bSkipSprite keeps them
            // and rewrites only the count text.
            DropUpObject.SetActive(true);
            if(!bSkipSprite)
            {
                //　宝石の画像を変更
                switch (GemManager.ColorDropUpTargetElementList[0])
                {
                    case ELEMENT.WHITE:
                        DropUpJem.spriteName = "h_light";
                        DropUpFrame.color = new Color(0.3424f, 0.3451f, 0.3126f);
                        break;
                    case ELEMENT.RED:
                        DropUpJem.spriteName = "h_red";
                        DropUpFrame.color = new Color(0.505f, 0.2257f, 0.2693f);
                        break;
                    case ELEMENT.BLUE:
                        DropUpJem.spriteName = "h_blue";
                        DropUpFrame.color = new Color(0.2532f, 0.2857f, 0.4611f);
                        break;
                    case ELEMENT.GREEN:
                        DropUpJem.spriteName = "h_green";
                        DropUpFrame.color = new Color(0.2726f, 0.4622f, 0.2652f);
                        break;
                    case ELEMENT.PURPLE:
                        DropUpJem.spriteName = "h_dark";
                        DropUpFrame.color = new Color(0.3973f, 0.1037f, 0.499f);
                        break;
                    case ELEMENT.LIFE:
                        DropUpJem.spriteName = "h_life_p";
                        DropUpFrame.color = new Color(0.4434f, 0.4731f, 0.0835f);
                        break;
                }
            }
            // Shown as remaining/max, for example 2/3.
            DropUpTurn.text = GemManager.ColorDropUpSurplusTurn +"/"+ GemManager.ColorDropUpSurplusMaxTurn;
        }
        else
        {
            ReSetDropUpUI();
        }
    }

    private void ReSetDropUpUI()
    {
        DropUpObject.SetActive(false);
    }

    // 女神のターン数を求める
    public int GetGoddessTurn()
    {
        // 女神スキルの基本発動ターン
        int usetuern = 3;
        // ダイバー所持の女神強化を取得
        List<GoddessTurnPlus> GTPList = diverManager.leaderSkill.ToBehave<GoddessTurnPlus>();
        // Base of 3 goddess turns plus every GoddessTurnPlus leader bonus; two bonuses of 1 give
        // 5.
        for (int i = 0; i < GTPList.Count; i++)
        {
            usetuern += GTPList[i].num;
        }

        return usetuern;
    }


    // 状態移行
    private void SetNextState(GAME_STATUS nextState, int delayCount = -1, GAME_STATUS waitStatus = GAME_STATUS.WAIT)
    {
        // 0以上ならタイマー配置
        if (0 <= delayCount)
        {
            // A delay of 0 or more parks the field in waitStatus with the scaled count; a negative
            // delay switches to nextState immediately.
            GameStatus = waitStatus;
            GameStatusNext = nextState;
            GameWaitCount = delayCount;
            // Replaces the raw count with delayCount x getMulBaseTime(), so 30 frames at a
            // multiplier of 2 become 60.
            GameWaitCount = (int)(delayCount * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulBaseTime());
        }
        else
        {
            GameStatus = nextState;
            GameWaitCount = 0;
        }
    }

    //　攻撃集約
    private void AttackEnemy(int diverIndex, ELEMENT diverElement, int damage, bool isAttackAll, ATTACK_TYPE atttackType, bool isMainElement = true)
    {
        // All-target attacks hit every living enemy with the same damage, and only the first hit
        // carries the ALL effect kind.
        if (isAttackAll)
        {
            var enemyIndexList = enemy_manager.GetEnemyAliveList();
            var effectType = EnemyManager.DamageInfo.EFFECT_KIND.ALL;
            foreach (var enemyIndex in enemyIndexList)
            {
                enemy_manager.SetHitDamageStart(enemyIndex, damage, effectType, diverElement, atttackType);
                CreateEffectToEnemy(diverIndex, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverElement);
                effectType = EnemyManager.DamageInfo.EFFECT_KIND.NONE;
            }
        }
        else
        {
            //　ダイバーのエレメントで狙われやすいエネミーを検索
            int enemyIndex = enemy_manager.GetTargetEnemyEstimate(diverElement, damage);
            //　エレメントをもとに対象エネミーダメージ登録
            enemy_manager.SetHitDamageStart(enemyIndex, damage, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, diverElement, atttackType);
            //　エレメントをもとにエフェクト発射
            CreateEffectToEnemy(diverIndex, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverElement);
        }
    }

    //　女神攻撃
    private void AttackEnemyGoddess(ELEMENT goddessElement,int damage)
    {
        // An AddAttack goddess hits every living enemy through SetHitDamageStart with -1.
        // Otherwise one estimated target takes the damage, with an element of NONE shown as white.
        if (goddessManager.goddessSkill.ToBehave<AddAttack>() != null)
        {
            var enemyIndexList = enemy_manager.GetEnemyAliveList();
            var effectType = EnemyManager.DamageInfo.EFFECT_KIND.ALL;
            foreach (var enemyIndex in enemyIndexList)
            {
                if (0 < enemy_manager.enemy_list[enemyIndex].Hitpoint)
                {
                    enemy_manager.SetHitDamageStart(enemyIndex, -1, effectType, goddessElement, ATTACK_TYPE.GODDESS);
                    CreateEffectToEnemy(3, 1, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE);
                    effectType = EnemyManager.DamageInfo.EFFECT_KIND.NONE;
                }
            }
        }
        else
        {
            //　ダイバーのエレメントで狙われやすいエネミーを検索
            int enemyIndex = enemy_manager.GetTargetEnemyEstimate(goddessElement, damage);
            if (0 < enemy_manager.enemy_list[enemyIndex].Hitpoint)
            {
                //　エレメントをもとに対象エネミーダメージ登録
                enemy_manager.SetHitDamageStart(enemyIndex, damage, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, goddessElement, ATTACK_TYPE.GODDESS);
                //　エレメントをもとにエフェクト発射
                goddessElement = ElementUtil.IsNone(goddessElement) ? ELEMENT.WHITE : goddessElement;
                CreateEffectToEnemy(3, 1, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER, goddessElement);
            }
        }
    }

	//　毒攻撃
	private void AttackEnemyPoison(DiverObject diver, bool isAttackAll) {
		// Poison hits deal 1 purple damage and send a 0-point effect, after the enemy gets the
		// poison state from the diver.
		var effectType = EnemyManager.DamageInfo.EFFECT_KIND.POISON;
		if(isAttackAll) {
			var enemyIndexList = enemy_manager.GetEnemyAliveList();
			foreach(var enemyIndex in enemyIndexList) {
                EnemyObject enemyObj = enemy_manager.enemy_list[enemyIndex];
                enemy_manager.SetPoisonToEnemy(diver, enemyObj);

				enemy_manager.SetHitDamageStart(enemyIndex, 1, effectType, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
				CreateEffectToEnemy(diver.Index, enemyIndex, 0, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diver.Element);
			}
		} else {
			//　ダイバーのエレメントで狙われやすいエネミーを検索
			int enemyIndex = enemy_manager.GetTargetEnemyEstimate(ELEMENT.PURPLE, 1);
            EnemyObject enemyObj = enemy_manager.enemy_list[enemyIndex];
            enemy_manager.SetPoisonToEnemy(diver, enemyObj);

            enemy_manager.SetHitDamageStart(enemyIndex, 1, effectType, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
			//　エレメントをもとにエフェクト発射
			CreateEffectToEnemy(diver.Index, enemyIndex, 0, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diver.Element);
		}

	}

    // ゲームステータス
    public enum GAME_STATUS
    {
        /// <summary>
        /// Values are cast to and from int in ChangeBGMCallback and in the drop shop callBackParam,
        /// so reordering the members changes those numbers.
        /// </summary>
        NONE,
        FIELD_MAKE,
        BLOCK_START_FIRST,
        BLOCK_START,
        RESUME,
        RESUME_UPDATE,
        MOVE_FLOOR,
        CANNON,
        BLACK_HOLE,
        INPUT_PRE,
        INPUT,
        BLOCK_POPUP,
        SHUFFLE,
        BLOCK_DELETE_ENEMY,
        BLOCK_DELETING_ENEMY,
        BLOCK_DELETE_DIVER,
        BLOCK_DELETE_LEADERSKILL,
        BLOCK_DELETING_DIVER,
        BLOCK_COMBO,
        BLOCK_ATTACK,
        BLOCK_ATTACK_NOW,
        BLOCK_ATTACK_NOW_CHECK,
        BLOCK_ATTACK_POISON,
        BLOCK_CHECK_TO_INPUT,
        BLOCK_CHECK,
        RESET_GAME,
        TURN_ADD,
        TURN_END,
        ENEMY_ATK_CHECK_PRE,
        ENEMY_ATK_CHECK,
        ENEMY_ATK_END,
        SKILL_ATK,
        WIN_BOX_WAIT,
        WIN_WAIT,
        WIN,
        LOSE,
        CONTINUE,
        CONTINUE_YN_ST,
        CONTINUE_RECONFIRM_ST,
        CONTINUE_YN_SERVER_CHECK,
        GIVE_UP_YN_ST,
        TURN_OVER_CHECK,
        LOSE_CONTINUE_DISABLE,
        CONTINUE_DCSHOP_ST,
        CONTINUE_DCSHOP,
        /// <summary>
        /// Timed states: WAIT and WAIT_POPUP count GameWaitCount down, while WAIT2, POPUP_UI and
        /// the goddess *_WAIT states idle until a callback moves on.
        /// </summary>
        WAIT,
        WAIT2,
        WAIT_BGM_CHANGE,
        WAIT_POPUP,
        POPUP_UI,
        END,
        END_WAIT,
        ENEMY_WAVE_WALK_START,
        ENEMY_WAVE_DISP,
        ENEMY_WAVE_DISP_WAIT_MEASURE,
        ENEMY_WAVE_START,
        ENEMY_WAVE_START_WAIT,
        ENEMY_WAVE_END,
        ENEMY_WAVE_FREEZE,
        GODDESS_ATK_DIVER_AFTER_START,
        GODDESS_ATK_DIVER_AFTER_WAIT,
        GODDESS_ATK_ENEMY_AFTER_START,
        GODDESS_ATK_ENEMY_AFTER_WAIT,
        LOBI_RECORD_CHECK,
    }

    // ゲームイベントのコールバック
    public delegate void callbackEvent(int param);
}
