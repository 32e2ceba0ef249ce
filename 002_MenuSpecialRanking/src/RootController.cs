/*
 * Persistent root singleton that wires the master-data components and loads them at startup. Awake
 * keeps one instance across scenes and runs Init. Init fills each unset data field from a
 * component on xmlData and loads the menu and error messages. When no server connection is active,
 * it also loads master data, stage rewards and areas, sets up stage info, and creates a save file
 * if the area list is empty. Load runs the full load once, and later calls reload the tables only
 * when asked.
 */
using UnityEngine;

public class RootController : SingletonMonoBehaviour<RootController>
{
	// Menu screens (SUB_MENU) a finished stage returns to.
	public enum ScreenType { QuestScene = (int)SUB_MENU.MAP_SELECT, RankingSelect = (int)SUB_MENU.MENU_SPECIAL_RANKING_ROOT, SubStoryScene = (int)SUB_MENU.MENU_SPECIAL_ROOT }

	static readonly string prefab_timescale = "util/TimeScaleController";

	// 各データへのアクセスポイントがほしい!!
	[SerializeField]
	private GameObject prefab_diverinventory = null;

	[HideInInspector]
	[SerializeField]
	public GameObject xmlData;	// 共通データ格納
	[SerializeField]
	[HideInInspector]
	public MapData mapData;
	[HideInInspector]
	[SerializeField]
	public DiversData diverData;
	[SerializeField]
	[HideInInspector]
	public SkillsData skillData;
	[SerializeField]
	[HideInInspector]
	public GoddessesData goddessData;
	[SerializeField]
	[HideInInspector]
	public EnemiesData enemyData;
	[SerializeField]
	[HideInInspector]
	public AttacksData attackData;
	[SerializeField]
	[HideInInspector]
	public GameSystemData gameSystemData;
	[HideInInspector]
	[SerializeField]
	public MessageData messageData;
	[HideInInspector]
	[SerializeField]
	public GemStatusData gemStatusData;

	private bool bConfigLoaded;
	private bool bServerStarted;
	
	void Awake()
	{
		// The duplicate is destroyed before Init, so only the first instance wires and loads data.
		if( this != SingletonMonoBehaviour<RootController>.Instance )
		{
			// 重複生成防止
			Destroy( gameObject );
			return;
		}

		// 全シーン共通なので、破棄しない
		DontDestroyOnLoad(gameObject);
		
		Init();

	}

	void Start()
	{
		// multiTouch禁止
	 	Input.multiTouchEnabled = false;
	}

  	void OnApplicationQuit()
  	{
  		// 起動時にセーブファイルを作成しておかなければ要らない
  		SaveData.Save();
	}

	// 一時的にRootをここから編集する為に記述
	private void Init()
	{
		//ゲームシステムホルダ
		NGUITools.AddChild( this.gameObject, prefab_diverinventory );

		GallerexBridge gallerex = GallerexBridge.Instance;
		// Fields already set are kept; missing ones come from components on xmlData, which is
		// itself taken from the XmlLoader child when unset.
		if( xmlData == null )	xmlData 		= this.transform.Find("XmlLoader").gameObject;
		if( mapData == null )	mapData 		= xmlData.GetComponent<MapData>();
		if( diverData == null )	diverData 		= xmlData.GetComponent<DiversData>();
		if( skillData == null )	skillData 		= xmlData.GetComponent<SkillsData>();
		if( goddessData == null )	goddessData = xmlData.GetComponent<GoddessesData>();
		if( enemyData == null )	enemyData 		= xmlData.GetComponent<EnemiesData>();
		if( attackData == null ) attackData 	= xmlData.GetComponent<AttacksData>();
		if( gameSystemData == null ) gameSystemData = xmlData.GetComponent<GameSystemData>();
		if( messageData == null ) messageData 	= xmlData.GetComponent<MessageData>();
		if( gemStatusData == null ) gemStatusData = xmlData.GetComponent<GemStatusData>();

		// メッセージデータ読み込み(LoadAssetだとリトライできない...)
		messageData.Load("menu", "message_menu");
		messageData.Load("error", "message_error");

		// サーバーと接続がこの時点でなかったら
		if( !SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
		{
			// マスターデータ読み込み
			Load();

			// 各ステージのリワード読み込み
			mapData.LoadStageInfoReward();

			// エリアデータ読み込み.
			mapData.LoadArea();

			// ステージ情報のセットアップ
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();

			if( SaveData.Data.areaList.Count <= 0 )
			{
				SaveData.CreateSaveFile();
			}
		}

		// タイムスケールを触る用
		Instantiate( Resources.Load( prefab_timescale ) as GameObject );
	}

	public void StartServer()
	{
		// bServerStarted makes ServerClient.Init run at most once for this instance.
		if( !bServerStarted )
		{
			bServerStarted = true;
			SingletonMonoBehaviour<ServerClient>.Instance.Init();
		}
	}

	public void Load( bool bReload = false )
	{
		// After the first full load, calls return early; bReload repeats the table loads but skips
		// ServerClientDB.LoadLocalData.
		if( bConfigLoaded )
		{
			if( bReload )
			{
				// ディバーデータ
				diverData.Load();

				// スキルデータ
				skillData.Load();
				
				//エネミーデータ
				enemyData.Load();
	
				// 闘気攻撃データ
				attackData.Load();

				// ゲームシステムデータ取得
				gameSystemData.Load();

				// ステータス異常用宝石データ取得
				gemStatusData.Load();

				// 女神データ
				goddessData.Load();

				// イベントメッセージ
				messageData.LoadAsset( "default", "event_message", false );

				// イベントマネージャーのデータ読込
				SingletonMonoBehaviour<EventManager>.Instance.Load();
			}
			return;
		}

		SingletonMonoBehaviour<ServerClientDB>.Instance.LoadLocalData();

		// ディバーデータ
		diverData.Load();

		// スキルデータ
		skillData.Load();
		
		//エネミーデータ
		enemyData.Load();
	
		// 闘気攻撃データ
		attackData.Load();

		// ゲームシステムデータ取得
		gameSystemData.Load();

		// ステータス異常用宝石データ取得
		gemStatusData.Load();

		// 女神データ
		goddessData.Load();
		
		// イベントメッセージ
		messageData.LoadAsset( "default", "event_message", false );

		// イベントマネージャーのデータ読込
		SingletonMonoBehaviour<EventManager>.Instance.Load();

		// Set only after every load above has run, so the first-load path repeats until it
		// completes.
		bConfigLoaded = true;
	}
}
