/*
 * Runs a developer debug menu. Labelled grid buttons go through selectCallback to unlock content,
 * edit local save data or send server requests, while the public methods toggle the skip flags,
 * the app version and asset bundle storage. Update redraws the status labels every frame. When the
 * server client is idle, Update also advances a stage-clear sequence started from button 3, which
 * starts, clears and cleans up after each stage in turn. The skip flags are static, so other
 * classes can read them, and Awake restores them from PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

public class DebugOption : MonoBehaviour
{
    public static bool TutorialSkip = false;
    public static bool MessageSkip;

	GameObject grid;

	public enum SEQ_CLEAR
	{
		IDLE,
		START,
		CLEAR,
		REMOVE_DIVER,
		WAIT,
	}

	SEQ_CLEAR seq;
	SEQ_CLEAR seqNext;
	int seqCount;
	/// <summary>
	/// clearStageMax is exclusive: starting from clearStage 1, the sequence clears stages up to 90
	/// and stops once the counter reaches 91.
	/// </summary>
	int clearStageMax = 91;
	int clearStage = 1;
	/// <summary>
	/// Inventory IDs owned when the sequence started; REMOVE_DIVER sells only divers whose IDs are
	/// not in this snapshot.
	/// </summary>
	List<int> baseInventoryList = new List<int>();

	void Awake ()
	{
        // Any stored value above zero counts as enabled, and a missing key reads as 0, so both
        // flags default to off.
        TutorialSkip = (0 < PlayerPrefs.GetInt("DevelopTutorialSkip" , 0));
        MessageSkip = (0 < PlayerPrefs.GetInt("DevelopMessageSkip", 0));
	}

	void Start ()
	{
		grid = GameObject.Find ("Grid");

		GameObject parent = GameObject.Find ("DebugOption");
		if (parent != null) {
			ButtonsObject bo = parent.GetComponent<ButtonsObject> ();
			if (bo != null) {
				// The button component gets callBackParam 1 and selectCallback as its handler.
				bo.callBackParam = 1;
				bo.callBack = selectCallback;
			}
		}
		
		// Calls handlers 2 to 14 with param 0, which skips every action and only writes the
		// initial button labels.
		for (int i = 2; i <= 14; ++i) {
			selectCallback (i, 0);
		}
	}

	private void selectCallback (int idx, int param)
	{
		// Only param 1 performs an action; any other value just refreshes the label. For idx 3,
		// objName becomes btn_03/Label_03, the label path under the grid.
		bool onOff = (param != 1 ? false : true);
		string objName = string.Format ("btn_{0:D2}/Label_{0:D2}", idx, idx);

		switch(idx) {
		case 2: // Game Full Open (Stage/Cards)
			if (onOff) {
				// pass cleared stages.
				for (int i = 0; i < 100; ++i) {
					if (SaveData.Stage(i) != null) {
						if (SaveData.Stage(i) == null) {
							break;
						}

						SaveData.SetStageFlag (i, SaveData.FLAG.OPEN);
					}
				}

				// add diver all.
				foreach(KeyValuePair<int, DiversData.DiverData> pair in SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets) {
					SaveData.AddDiver (pair.Key);
				}

				// update diver data.
				SaveData.UpdateGetDiverList ();

				SaveData.Data.CardMax = 9999;		// 無限箱
				SaveData.Data.bTutorialEnd = true;	// チュートリアルスキップ
				SaveData.Data.bEnable18 = true;		// 18禁解除
				SaveData.Data.ap = SaveData.Data.apMax = 100;	// AP回復

				// 神々を入手
				for (int i=1; i<=8; ++i) {
					if( !SaveData.CheckGoddessID(i) ) {
						SaveData.AddGoddess(i, 0);
					}
				}
			
				SaveData.Save();
			}

			MenuUtil.LabelText (grid, objName, "local Debug Full Open");
			break;

		case 3:
			if (onOff) {
				// Records the current inventory IDs so the cleanup step can tell new divers from
				// owned ones, then arms the sequence at stage 1; Update carries it out.
				baseInventoryList.Clear ();
				for (int i = 0; i < SaveData.Data.diverList.Count; ++i) {
					baseInventoryList.Add(SaveData.Data.diverList[i].InventoryDID);
				}
				clearStage = 1;
				seq = SEQ_CLEAR.START;
			}
			MenuUtil.LabelText (grid, objName, "区域８通关到最后");
			break;
		case 4:
			if (onOff) {

				// Checks the four slots of party set 0, skipping any sets index below 1. The exp
				// to post is read from ExpResult right after the estimate request as nextExp minus
				// nowExp, e.g. 1200 - 900 posts 300.
				for (int i = 0; i < 4; ++i) {
					int sets_index = SaveData.GetPartySetsIndex (0, i);
					
					if ((sets_index >= 1) && !SaveData.IsDiverLevelMax (sets_index)) {
						SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate (sets_index, 0);
						SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_Exp (sets_index, SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nowExp);
					}
				}
				SaveData.Save ();
			}
			MenuUtil.LabelText (grid, objName, "local 潜梦者升级");
			break;

		case 5:
			MenuUtil.LabelText (grid, objName, "保存数据初始化");
			if (onOff) {
				// Recreates the save file, then returns to the logo scene and drops the stored
				// session so the server client starts over.
				SaveData.CreateSaveFile ();
				SingletonMonoBehaviour<SoundManager>.Instance.ResetBGM ();
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpLogo", false);
				SingletonMonoBehaviour<ServerClient>.Instance.DeleteSessionFile ();
				SingletonMonoBehaviour<ServerClient>.Instance.Init ();
			}
			break;

		case 6:
			// Each press flips the flag, and the label then shows the flag's current state, so the
			// call from Start displays it without changing it.
			if (onOff) {
				SaveData.FlipDebugFlag (SaveData.DEBUG_FLAG.ENEMY_BREAK);
			}
			if (SaveData.TestDebugFlag (SaveData.DEBUG_FLAG.ENEMY_BREAK)) {
				MenuUtil.LabelText (grid, objName, "敌人全灭");
			} else {
				MenuUtil.LabelText (grid, objName, "无stage debug");
			}
			break;

		case 7:
			if (onOff) {
				SaveData.FlipDebugFlag (SaveData.DEBUG_FLAG.GEM_WL);
			}
			if (SaveData.TestDebugFlag (SaveData.DEBUG_FLAG.GEM_WL)) {
				MenuUtil.LabelText (grid, objName, "只有GEM 白、生命之壶");
			} else {
				MenuUtil.LabelText (grid, objName, "GEM 普通游戏");
			}
			break;

		case 8:
			if (onOff) {
				SaveData.FlipDebugFlag (SaveData.DEBUG_FLAG.GAME_CLEAR);
			}
			if (SaveData.TestDebugFlag (SaveData.DEBUG_FLAG.GAME_CLEAR)) {
				MenuUtil.LabelText (grid, objName, "一发通关");
			} else {
				MenuUtil.LabelText (grid, objName, "普通通关");
			}
			break;

		case 9:
			if (onOff) {
				int index = 0;
				var csv = Resources.Load ("csv/debug_diver") as TextAsset;
                string[] dataline = csv.text.Split ('\n');
                for (int i = 0; i < dataline.Length; ++i) {
                    string[] data = dataline [i].Split (',');
                    if (data.Length >= 2) {
						int level = int.Parse (data [1]);
						// Column 1 holds the level and columns 5 to 12 hold up to eight diver IDs.
						// The length check keeps data[5 + j] in range, so a 7-field row reads only
						// columns 5 and 6. Empty or non-numeric cells are skipped.
						for (int j = 0; j < 8; ++j) {
							int did;
							if (((6 + j) <= data.Length) && !string.IsNullOrEmpty (data [5 + j]) && int.TryParse (data [5 + j], out did)) {
								SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.DIVER_ADD, did, level, index);
							}
						}
					}
				}
			}
			MenuUtil.LabelText (grid, objName, "服务器 添加特定LV潜梦者");
			break;

		case 10:
			if (onOff) {
				foreach (KeyValuePair<int, DiversData.DiverData> pair in SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets) {
					// Adds every diver with a positive sell_flag whose name is not no_entry, then
					// requests fresh diver and party lists.
					if (pair.Value.sell_flag > 0 && pair.Value.name != "no_entry") {
						SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.DIVER_ADD, pair.Key);
					}
				}
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.DIVER_LIST);
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.PARTY_LIST);
			}
			MenuUtil.LabelText (grid, objName, "服务器 添加全体潜梦者");
			break;

		case 11:
			MenuUtil.LabelText (grid, objName, string.Format ("服务器 用户等级提升:{0}", SaveData.Data.playerRank));
			if (onOff) {
				// Raises the rank by 5 locally, sends it to the server and rewrites the label,
				// e.g. rank 10 becomes 15.
				SaveData.Data.playerRank += 5;
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.USER_RANK, SaveData.Data.playerRank);
				MenuUtil.LabelText (grid, objName, string.Format ("服务器 用户等级提升:{0}", SaveData.Data.playerRank));
				SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.USER_PROFILE);
			}
			break;

		case 12:
			MenuUtil.LabelText (grid, objName, "出售除使用中以外的潜梦者");
			if (onOff) {
				List<int> inventories = new List<int> ();
				int sets = 0;
				int pos = 0;

				// Collects divers that are in no party, unlocked, present in DiverSets and
				// sellable, and sells them in one request; nothing is sent when none qualify.
				for (int i = 0; i < SaveData.Data.diverList.Count; ++i) {
					if (!SaveData.CheckPartyInDiverIndex (i, ref sets, ref pos)) {
						SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex (i);

						if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey (diver.DiverID)) {
							DiversData.DiverData divData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets [diver.DiverID];
							if (!diver.bLock && divData.sell_flag > 0) {
								inventories.Add (SaveData.DiverIndexToInventoryID (i));
							}
						}
					}
				}

				if (inventories.Count > 0) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.DIVER_SELL, inventories);
					SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.DIVER_LIST);
					SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.PARTY_LIST);
				}
			}
			break;

		case 13:
			if (onOff) {
				// XOR with 1 switches ScoreType between 0 and 1.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreType ^= 1;
			}
			if (SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreType == 0) {
				MenuUtil.LabelText (grid, objName, "ScoreType0");
			} else {
				MenuUtil.LabelText (grid, objName, "ScoreType1");
			}
			break;

		case 14:
			MenuUtil.LabelText (grid, objName, "OK");
			if (onOff) {
				// reload diver data.
				SaveData.UpdateGetDiverList ();
				SaveData.Save ();
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene ("MpLogo", false);
			}
			break;
		}
	}

    public void AddAppVersion() {
        AddAppVersionValue(1);
    }

    public void AddSubVersion() {
        AddAppVersionValue(-1);
    }

    public void AddAppVersionValue(int add) {
        // Writes ServerClient's private static _appVersion field through reflection, offset from
        // the current AppVersion; AddSubVersion passes -1 and lowers it by one.
        typeof(ServerClient).GetField("_appVersion", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, ServerClient.AppVersion + add);
    }

    public void SkipTutorial() {
        // The flag is written to PlayerPrefs at once, so Awake restores it on the next launch.
        TutorialSkip = !TutorialSkip;
        PlayerPrefs.SetInt("DevelopTutorialSkip", TutorialSkip ? 1 : 0);
    }
    
	public void SkipMessage() {
        MessageSkip = !MessageSkip;
        PlayerPrefs.SetInt("DevelopMessageSkip", MessageSkip ? 1 : 0);
    }

	public void AssetBundleUseInternal() {
		SingletonMonoBehaviour<AssetFileManager>.Instance.UseInternal();
	}

	public void AssetBundleUseExternal() {
		SingletonMonoBehaviour<AssetFileManager>.Instance.UseExternal();
	}

	public void AssetBundleDeleteData() {
		SingletonMonoBehaviour<AssetFileManager>.Instance.DeleteData();
	}

	public void AssetBundleFirstDownload() {
		SaveData.Data.isFirstDownloadComplete = !SaveData.Data.isFirstDownloadComplete;
		SaveData.Save();
	}

	void Update() {
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;

		// 情報表示
		if (client.IsBusy()) {
			MenuUtil.LabelText(GameObject.Find("TopInfo"), null, "Busy..");
		}
		else {
			MenuUtil.LabelText(GameObject.Find("TopInfo"), null, string.Empty);
			MenuUtil.LabelText(GameObject.Find("TopLabel"), null,
				ServerClient.serverEnvironment + " : " + ServerClient.BundleVersion + " (App: " + ServerClient.AppVersion + ")\n" +
				"TutorialSkip : " + TutorialSkip + " MessageSkip : " + MessageSkip + "\n" +
				client.SESSION_ID + "\n" +
				client.base_url);
			MenuUtil.LabelText(GameObject.Find("Label_AppVersion"), null, ServerClient.AppVersion.ToString());
			MenuUtil.LabelText(GameObject.Find("Label_TutorialSkip"), null, "跳过新手引导 : " + TutorialSkip);
			MenuUtil.LabelText(GameObject.Find("Label_MessageSkip"), null, "点击 : " + Input.multiTouchEnabled);

			// アセットバンドルの保存先
			string storageInfo = string.Empty;
			// Counts asset bundle files in internal storage, falling back to persistentDataPath
			// when filesDir is empty; the block below repeats this for external storage.
			string dir = ApplicationPath.filesDir;
			if (string.IsNullOrEmpty(dir)) {
				dir = ApplicationPath.persistentDataPath;
			}
			bool exists = Directory.Exists(dir + AssetFileManager.assetBundlePath);
			int fileCount = exists ? Directory.GetFiles(dir + AssetFileManager.assetBundlePath).Length : 0;
			storageInfo += string.Format("文件数量: 内部={0}({1}), ", exists, fileCount);

			dir = ApplicationPath.externalFilesDir;
			if (string.IsNullOrEmpty(dir)) {
				dir = ApplicationPath.persistentDataPath;
			}
			exists = Directory.Exists(dir + AssetFileManager.assetBundlePath);
			fileCount = exists ? Directory.GetFiles(dir + AssetFileManager.assetBundlePath).Length : 0;
			storageInfo += string.Format("外部={0}({1})", exists, fileCount);

			MenuUtil.LabelText(GameObject.Find("Label_Ab"), null, "Asset Bundle Storage\n" + AssetFileManager.GetStoragePath() + "\n" + storageInfo);
			MenuUtil.LabelText(GameObject.Find("Label_IsCompleteFirstDL"), null, "首次全部下载：" + SaveData.Data.isFirstDownloadComplete);
		}

		// While a request is pending the sequence pauses, so each step runs only after earlier
		// requests finish, and WAIT counts only idle frames.
		if (client.IsBusy()) {
			return;
		}

		// ステージ連続クリア
		switch (seq) {
		case SEQ_CLEAR.WAIT:
			// With seqCount 1, the first idle frame decrements it to 0 and switches to seqNext,
			// which then runs on the following idle frame.
			if (--seqCount <= 0) {
				seq = seqNext;
			}
			break;

		case SEQ_CLEAR.START:
			// Prepares the start score string with zero values before requesting GAME_START for
			// the current stage.
			SCAPI_GameStart.MakeScoreString(0, 0, 0, null);
			client.Request(ServerClient.SEQ.GAME_START, clearStage, 0, 0, 0, 0, 0);
			seq = SEQ_CLEAR.WAIT;
			seqNext = SEQ_CLEAR.CLEAR;
			seqCount = 1;
			break;

		case SEQ_CLEAR.CLEAR:
			// Builds the server score from the game system's play score, then posts the result for
			// the play log ID held in SCAPI_GameStart.Data.
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.MakeSrvScore();
			SCAPI_GameResult.MakeScoreString(SingletonMonoBehaviour<GameSystem>.Instance.playScore.SRV_SCORE);
			client.Request(ServerClient.SEQ.GAME_RESULT, SCAPI_GameStart.Data.PLAY_LOG_ID, 1, 0);
			client.Request(ServerClient.SEQ.DIVER_LIST);
			seq = SEQ_CLEAR.WAIT;
			seqNext = SEQ_CLEAR.REMOVE_DIVER;
			seqCount = 1;
			break;

		case SEQ_CLEAR.REMOVE_DIVER:
			{
				List<int> inventories = new List<int>();
				int sets = 0;
				int pos = 0;

				// Sells unlocked, sellable divers outside any party that were not owned when the
				// sequence began, so the pre-run collection stays intact.
				for (int i = 0; i < SaveData.Data.diverList.Count; ++i) {
					if (!SaveData.CheckPartyInDiverIndex(i, ref sets, ref pos)) {
						SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(i);
						DiversData.DiverData divData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
						if (!diver.bLock && divData.sell_flag > 0) {
							int inventoryId = SaveData.DiverIndexToInventoryID(i);
							if (!baseInventoryList.Contains(inventoryId)) {
								inventories.Add(inventoryId);
							}
						}
					}
				}

				if (inventories.Count > 0) {
					client.Request(ServerClient.SEQ.DIVER_SELL, inventories);
					client.Request(ServerClient.SEQ.DIVER_LIST);
				}

				if (SaveData.Data.ap < SaveData.Data.apMax) {
					client.Request(ServerClient.SEQ.SHOP_AP);
				}

				// The counter advances after cleanup. Finishing stage 90 makes it 91, which equals
				// clearStageMax, so the profile is refreshed and the sequence returns to IDLE.
				clearStage++;
				if (clearStage < clearStageMax) {
					seq = SEQ_CLEAR.WAIT;
					seqNext = SEQ_CLEAR.START;
					seqCount = 1;
				}
				else {
					client.Request(ServerClient.SEQ.USER_PROFILE);
					seq = SEQ_CLEAR.IDLE;
				}
			}
			break;
		}
	}
}
