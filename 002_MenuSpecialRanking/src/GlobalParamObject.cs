/*
 * A scene-persistent singleton component that holds the game state passed between scenes: the
 * selected stage and its map info, clear and continue results, event and gacha unlock data, drop
 * lists, party diver ids and element colour tables. Awake keeps the first instance alive across
 * scene loads and destroys any later copy. Start fills the diver list from save data.
 * SetupStageInfo needs save data and the RootController map data to be loaded already. Other code,
 * LobiWrapper for one, reads fields such as stageInfo, SpecialStageType and EventStageID directly,
 * so ClearStageInfo and SetReturnTargetQuest decide what those readers see after a battle.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalParamObject : SingletonMonoBehaviour<GlobalParamObject>
{
  //ステージのスクロール位置
  [System.NonSerialized] public int  stage_scroll_pos = 0;
  //現在選択されているステージ番号
  [System.NonSerialized] public int  stageNo;
	//ガチャTOPに戻った際の画面State
	public int toMenuScreen = 41;
  //BattleUIObjectHolder.CLEAR_TYPE確認用
  [System.NonSerialized] public int ScoreType = 0;
  //得点ドロップ情報
  [System.NonSerialized] public int ExtraDropInfo = 0;
  //ゲームクリア
  [System.NonSerialized] public bool GameCleard = false;
  //ゲームコンティニュー
  [System.NonSerialized] public int GameContinueCount = 0;
  [System.NonSerialized] public bool GameContinueEnable = true;

  [System.NonSerialized] public int ScoreRankingStageNo = -1;	//スコアランキング確認時のステージ指定

  //ログイン時の日付変更検出
  [System.NonSerialized] public bool loginDayChange = false;

	// ステージセレクトからA.Zまでに渡したい情報
	[System.NonSerialized] public MapData.AreaStageInfo stageInfo;

  // ガチャ時の女神ID
  [System.NonSerialized] public int UnlockedGoddesID;

  // ガチャ時のエリアID
  [System.NonSerialized] public int UnlockedAreaID;

  // ガチャ時のステージ番号
  [System.NonSerialized] public int UnlockedStageNo;

  //全ステージクリアフラグ
  [System.NonSerialized] public bool IsAllStageClear = false;
  //全エリアクリアでイベント開放
  [System.NonSerialized] public bool UnlockedEvent;
  
  //イベント情報
  [System.NonSerialized] public int EventMasterID = 0;
  /// <summary>
  /// LobiWrapper appends this id to the ranking and event movie ids, so it must match the stage
  /// being played when a movie is posted or viewed.
  /// </summary>
  [System.NonSerialized] public int EventStageID = 0;
  [System.NonSerialized] public int EventClearCount;
  [System.NonSerialized] public string EventStageName = string.Empty;
  [System.NonSerialized] public bool EventStageKeyLocked = false;
  [System.NonSerialized] public bool isEventRecollectionFlag = false;
  [System.NonSerialized] public string gachaWebID;
  //戻り先の情報
  [System.NonSerialized] public bool EventStageIPFlag = false;
  //女神のチェンジ情報
  [System.NonSerialized] public int CooperatorEnable;
  //女神・ドロップ情報
  [System.NonSerialized] public List<int> dropBoxs  = new List<int>();
  [System.NonSerialized] public List<int> dropBoxsImage  = new List<int>();
  [System.NonSerialized] public List<ELEMENT> getElement = new List<ELEMENT>(); 
  [System.NonSerialized] public RankingType SpecialRankingType;//スペシャルステージをどっちのランキング表示するか
  [System.NonSerialized] public int SpecialRankingAttribution;//初期表示をどっちにするか

  //マルチ情報
  [System.NonSerialized] public int  friendIndex = -1;      // フレンドプレイの為に選択されたフレンド
  [System.NonSerialized] public int  group_flag = 0;

  /// <summary>
  /// Start fills this with up to four positive diver ids from party set 0. Nothing in this class
  /// clears it.
  /// </summary>
  [System.NonSerialized] public List<int> divers = new List<int>();
  //SpecialStageの判定
  [System.NonSerialized] public int SpecialStageType = 0;  
  //エレメント対応色
  public Color[] ElementColors = {
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f)
  };
	//エレメント対応色
	public Color[] ElementGaugeColors = {
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f),
		  new Color(1.0f,1.0f,1.0f,1.0f)
	};

  /// <summary>
  /// getElementDarkColor takes its index modulo 5, so only the first five entries are reachable
  /// through it.
  /// </summary>
  private Color[] ElementDarkColors = 
  {
    new Color (0.38431373f, 0.38431373f, 0.38431373f),
    new Color (0.23529412f, 0.05882353f, 0.08627451f),
    new Color (0.03529412f, 0.12156863f, 0.24705882f),
    new Color (0.09019608f, 0.20784314f, 0.043137256f),
    new Color (0.18431373f, 0.07450981f, 0.2627451f),
		new Color(1.0f,1.0f,1.0f,1.0f),
		new Color(1.0f,1.0f,1.0f,1.0f)
	};
	/// <summary>
	/// GameObject.DontDestroyOnLoadで破棄されない設定を行う。
	/// また複数あるばあいは自身を破棄する。
	/// </summary>
	public void Awake()
	{
		// A copy that arrives with a later scene destroys its whole GameObject, not just this
		// component, so the first instance stays the one every caller reaches through Instance.
		if( this != SingletonMonoBehaviour<GlobalParamObject>.Instance ) {
			UnityEngine.Object.Destroy(this.gameObject);
		}
		else {
			// The surviving instance is kept across scene loads, so field values live on until
			// code resets them.
			UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		}
	}

  void Start () 
  {
    //save data
    //let's first diver set 1P 1
    for(int i = 0;i<4;i++)
    {
      // A slot value of zero or below counts as empty and is skipped. For example, slots 5, 0, 8
      // and 0 give divers [5, 8].
      if(0 < SaveData.GetPartySetsIndex(0, i))
      {
        
          divers.Add(SaveData.GetPartySetsIndex(0, i));
        
      }
    }
  }
  //初期ステージ選択ステージの取得 fromSTARTSCENE
  public void SetupStageInfo()
  {
		// Until the first tutorial ends, this returns at once, leaving stageNo and stageInfo
		// unchanged and friendIndex not reset.
		if(!SaveData.Data.bFirstTutorialEnd)
      return;

	  if(SaveData.IsOpenStage(SaveData.Data.selectStageNo))
	  {
		  stageNo  = SaveData.Data.selectStageNo;
	  }
	  else
	  {
		  // A selected stage that is not open falls back to stage 1, and that value is also
		  // written back into the save data.
		  stageNo  = SaveData.Data.selectStageNo = 1;
	  }
		// The map data must hold an entry for stageNo, which is either the saved open stage or 1.
		stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets[ stageNo];

		//マルチ情報初期化
    friendIndex = -1;
  }

  void Update ()
  {
  
  }
  //エレメント
  public Color getElementColor(int index)
  {
    // The index must be non-negative, because a negative remainder would index out of range. For
    // example, index 7 reads entry 2.
    return ElementColors[index % 5];
  }
	public Color getGaugeColor(int index)
	{
		return ElementGaugeColors[index % 5];
	}

  public Color getElementDarkColor(int index)
  {
    // Same wrap as getElementColor: index 6 reads entry 1, and entries 5 and 6 are never returned.
    return ElementDarkColors [index % 5];
  }
  //viewerがよみこむ図鑑No
  public int getPieceId(int areaId)
  {
    int id = 1;
    // Area ids 1 to 12 map to fixed GODDESS_ID values, and any other id falls back to KUSHINADA_I.
    switch (areaId) {
    case 1:
      id = (int)(GODDESS_ID.KUSHINADA_I);
      break;
    case 2:
      id = (int)(GODDESS_ID.KUSHINADA_II);
      break;
    case 3:
      id = (int)(GODDESS_ID.KUSHINADA_III);
      break;
    case 4:
      id = (int)(GODDESS_ID.KUSHINADA_IV);
      break;
    case 5:
      id = (int)(GODDESS_ID.NADA_I);
      break;
    case 6:
      id = (int)(GODDESS_ID.NADA_II);
      break;
    case 7:
      id = (int)(GODDESS_ID.NADA_III);
      break;
    case 8:
      id = (int)(GODDESS_ID.NADA_IV);
      break;
    case 9:
      id = (int)(GODDESS_ID.NADA_Ⅴ);
      break;
    case 10:
      id = (int)(GODDESS_ID.NADA_VI);
      break;
    case 11:
      id = (int)(GODDESS_ID.KUSHINADA_III);
      break;
    case 12:
      id = (int)(GODDESS_ID.KUSHINADA_I);
      break;
      
    default:
      id = (int)(GODDESS_ID.KUSHINADA_I);
      break;
    }
    return id;
  }


  /// <summary>
  /// ステージ情報のクリア.
  /// </summary>
  public void ClearStageInfo()
  {
    // Resets the clear flag, the stage type and the event ids. EventStageName, EventClearCount and
    // the other event fields keep their values.
    this.GameCleard = false;
    this.SpecialStageType = 0;
    this.EventMasterID = 0;
    this.EventStageID = 0;
    this.EventStageKeyLocked = false;
  }

  /// <summary>
  /// GameからCraftに戻ったときの情報を設定
  /// </summary>
  public void SetReturnTargetQuest(int masterID, int stageID, StageType type)
  {
    // The stage type is stored as an int in SpecialStageType. LobiWrapper casts it back to
    // StageType to choose its Normal, Ranking or default branch.
    this.EventMasterID = masterID;
    this.EventStageID = stageID;
    this.SpecialStageType = (int)type;
    this.GameCleard = true;
  }
}
