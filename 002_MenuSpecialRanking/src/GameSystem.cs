/*
 * Holds, on one persistent instance, the references and tuning values a puzzle battle shares:
 * scene panels, data sets, managers, damage rates and per-stage ticket limits. Reset reloads the
 * per-stage values from RootController's attack data and the stage info. The gameEvent counter
 * together with EventManager decides IsEvent. Exit and Result both end the battle through
 * PuzzleGameSceneFinished, which clears play data and sound, picks the menu to return to, changes
 * scene and sends the result request chosen by stage type.
 */
using UnityEngine;

public class GameSystem : SingletonMonoBehaviour<GameSystem>
{

	[HideInInspector][SerializeField]
	public GameFieldObject field;

	[SerializeField]
	[HideInInspector]
	public GameFieldParam param;

	[HideInInspector][SerializeField]
	public DiversData diverData;                            // 初期化

	[SerializeField]
	[HideInInspector]
	public SkillsData skillData;						    // 初期化

	[SerializeField]
	[HideInInspector]
	public EnemiesData enemyData;						    // 初期化

	[HideInInspector][SerializeField]
	public MapData mapData;                                 // 初期化

	[SerializeField]
	[HideInInspector]
	public EnemyManager enemy_manager;

	[HideInInspector][SerializeField]
	public EnemyAttackManager enemy_atk_manager;

	[HideInInspector][SerializeField]
	public GameObject Panel_BottomLeft;

	[SerializeField]
	[HideInInspector]
	public GameObject Panel_Center_Center;				//　初期化

	[HideInInspector][SerializeField]
	public GameObject Panel_Top;							// 初期化

	[HideInInspector][SerializeField]
	public GameObject Panel_TopBottom;                      // 初期化

	[SerializeField]
	[HideInInspector]
	public GameObject Panel_Bottom;                         // 初期化

	[HideInInspector][SerializeField]
	public GameObject RootGameObject;                       // 初期化

	[HideInInspector][SerializeField]
	public GameObject PanelGemTop;

	[HideInInspector][SerializeField]
	public GameObject PanelGemBottom;

	[SerializeField]
	[HideInInspector]
	public GameObject Anchor_Top;

	[HideInInspector][SerializeField]
	public GameObject Anchor_Center;

	[SerializeField]
	[HideInInspector]
	public GameObject Anchor_Bottom;

	/// <summary>
	/// Nesting counter driven by Event: each Event(true) adds one and each Event(false) subtracts
	/// one. IsEvent treats any positive count as an event in progress.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public int gameEvent = 0;

	[HideInInspector][SerializeField]
    public bool InGameEvent = false;
    
    // 攻撃の仕様変更
    [SerializeField] [HideInInspector] public bool EnemyGuard = false;
    /// <summary>
    /// Damage multipliers, refreshed in Reset from RootController's attack data.
    /// </summary>
    [HideInInspector] [SerializeField] public float DamageRateResist;
    [HideInInspector] [SerializeField] public float DamageRateWeak;
    [SerializeField] [HideInInspector] public float DamageRatePurpleWhite;
    
    [HideInInspector] [SerializeField] public LobiWrapper m_lobi = null;

    /// <summary>
    /// Ticket limits copied from the stage info in Reset; when no stage info is set, they keep
    /// their previous values.
    /// </summary>
    [SerializeField] [HideInInspector] public int skill_charge_ticket_limit_count;

    [SerializeField] [HideInInspector] public int skill_all_charge_ticket_limit_count;

    [SerializeField] [HideInInspector] public bool NoHeal = false;

	/// <summary>
	/// A second instance destroys its own GameObject, so only the registered one survives scene
	/// loads.
	/// </summary>
	public void Awake()
	{
		if (this != SingletonMonoBehaviour<GameSystem>.Instance)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		GameObject.DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Cleared when the battle finishes and set again by Reset; read through IsActive.
	/// </summary>
	private bool bActive = true;

	[HideInInspector][SerializeField]
	public PlayData playData = new PlayData();			// 初期化

	[SerializeField]
	[HideInInspector]
	public PlayScore playScore = new PlayScore();		// 初期化

	// Use this for initialization
	void Start ()
	{
		// Save data is loaded when this persistent instance starts.
		SaveData.Load();

        m_lobi = new LobiWrapper();
	}

	// Update is called once per frame
	void Update () {
	
	}

    [HideInInspector][SerializeField] public bool GemTouch = true;

	public void Event( bool ev )
	{
		if ( ev )
			gameEvent++;
		else
			gameEvent--;
	}
	
	public bool IsEvent()
	{
		// EventManager's game-event flag takes priority and forces false, then its active flag
		// forces true, and only then does the local counter decide. With Event(true) called twice
		// and Event(false) once, and both EventManager flags off, the count is 1 and the result is
		// true.
		if ( SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent() ) {
			return false;
		}
		if ( SingletonMonoBehaviour<EventManager>.Instance.IsActive() ) {
			return true;
		}
		return gameEvent > 0 ? true : false;
	}

	private void SetBackMenu()
	{
		GlobalParamObject gDataObj = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		// Week, Term and any other unlisted type fall to the default and return to the sub-story
		// screen, the same as Substory.
		switch(( StageType )gDataObj.SpecialStageType)
		{
		case StageType.Normal	: gDataObj.toMenuScreen = (int)RootController.ScreenType.QuestScene;		break;
		case StageType.Ranking	: gDataObj.toMenuScreen = (int)RootController.ScreenType.RankingSelect;		break;
		case StageType.Substory	: gDataObj.toMenuScreen = (int)RootController.ScreenType.SubStoryScene;		break;
		default					: gDataObj.toMenuScreen = (int)RootController.ScreenType.SubStoryScene;		break;
		}
	}

	// メモリ解放とかを挿入する
	public void Reset()
	{
		field = null;
		param = null;
		diverData = null;
		skillData = null;
		enemyData = null;
		mapData = null;
		enemy_atk_manager = null;

		// Counters and flags go back to their starting values, and GemDeleteNum is set back to 3,
		// matching its initializer.
		gameEvent = 0;
		bActive = true;
        InGameEvent = false;
        
        GemTouch = true;
        EnemyGuard = false;
		GemDeleteNum = 3;
		this.DamageRateWeak = RootController.Instance.gameSystemData.AttackData.dmgRateWeak;
		this.DamageRateResist = RootController.Instance.gameSystemData.AttackData.dmgRateResist;
		DamageRatePurpleWhite = RootController.Instance.gameSystemData.AttackData.dmgRatePurpleWhite;
		if(SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info != null)
		{
			skill_charge_ticket_limit_count = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.skill_charge_ticket_limit_count;
			skill_all_charge_ticket_limit_count = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.skill_all_charge_ticket_limit_count;
		}
	}

    public bool IsActive() { return bActive; }

	[HideInInspector][SerializeField]
	public int GemDeleteNum = 3;

	/// <summary>
	/// 退出
	/// </summary>
	public void Exit()
	{
		// Leaving counts as not cleared, and the cooperator list is requested afterward.
		PuzzleGameSceneFinished(false);
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.COOPERATOR_LIST );
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void Result()
	{
		PuzzleGameSceneFinished(true);
	}

	private void PuzzleGameSceneFinished( bool isClear )
	{
		SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);

		// 記憶
		SingletonMonoBehaviour<RootController>.Instance.messageData.RemoveCategory("game");
		SingletonMonoBehaviour<RootController>.Instance.messageData.RemoveCategory("game_ex");

		SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice(); // Puzzle SE も含める
		SingletonMonoBehaviour<SoundManager>.Instance.StopBGM(); // Puzzle BGMも含める
		SingletonMonoBehaviour<SoundManager>.Instance.Pause( false ); // Puzzle SE も含める

		// IsActive returns false from here until the next Reset.
		bActive = false;

        this.SetBackMenu();
        
        SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = isClear;

		// A clear goes to the result scene and a retreat goes to the menu scene; the result
		// request is sent after the scene change has started.
		SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(isClear? "MpResult": "MpMenu", false );

		this.GameResultAPIRequest(isClear);

		// フラグ初期化
		SingletonMonoBehaviour<EventManager>.Instance.ResetGameEvent();
	}

	private void GameResultAPIRequest( bool isClear )
	{
		// この数値は勝手に変更しないでください。サーバ側の敵IDが変更になるからです。
		int clear = isClear? 1: 0;
		// Each branch first builds the score string from playScore.SRV_SCORE, then sends the
		// matching request with the play log id, the clear flag (1 or 0) and the continue count.
		// Only the Ranking branch uses the ranking-specific score builder and play log id; Normal
		// and other types take the default.
		switch( ( StageType )SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType )
		{
		// 週間（イベント）ダンジョン挑戦結果
		case StageType.Week	:
            SCAPI_GameResult.MakeScoreString(this.playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GAME_RESULT_WEEK, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		// 期間限定ダンジョン挑戦結果
		case StageType.Term	:
            SCAPI_GameResult.MakeScoreString(this.playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GAME_RESULT_TERM, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		// ランキングイベント挑戦結果
		case StageType.Ranking	:
            SCAPI_GameResultRanking.MakeScoreString(this.playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GAME_RESULT_RANKING, SCAPI_GameStartRanking.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		// サブストーリー挑戦結果
		case StageType.Substory:
            SCAPI_GameResult.MakeScoreString(this.playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GAME_RESULT_SUBSTORY, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		default					:
            SCAPI_GameResult.MakeScoreString(this.playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GAME_RESULT, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		}
	}
}
