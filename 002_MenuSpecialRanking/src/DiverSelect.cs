using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Root of the briefing screens (menu_briefing_root). It takes the player from the friend select
// to the party check, and the party check's start button into the stage: the saved party goes
// with no cooperator, the server is asked to start the stage of the selected type, and on success
// the scene changes to MpStage.
public class DiverSelect : MonoBehaviour
{
	// Sprite suffix of each element, by ELEMENT value 0-4 (white, red, blue, green, purple).
	public static string[] PATHS = { "w", "r", "b", "g", "p" };

	private GameObject friendSelect;
	private ButtonObject startButton;
	private bool starting;

	void Update()
	{
		// The screens of the group are created and replaced by MenuSubRoot; each new one is wired.
		Dictionary<int, GameObject> screens = Menu.MenuSubRoot.MenuList;
		GameObject screen;
		if (screens.TryGetValue((int)SUB_MENU.BRIEFING_FRIEND_SELECT, out screen) && screen != friendSelect) {
			friendSelect = screen;
			screen.GetComponent<BriefingFriendSelect>().btnNext.callBack = (idx, param) => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.BRIEFING_PARTY_CHECK);
			};
		}
		if (screens.TryGetValue((int)SUB_MENU.BRIEFING_PARTY_CHECK, out screen) && startButton == null) {
			startButton = screen.transform.Find("btn_start").GetComponent<ButtonObject>();
			startButton.callBack = (idx, param) => {
				if (!starting && !Menu.MenuSubRoot.IsMoveMenu()) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					StartCoroutine(gameStart());
				}
			};
		}
	}

	// The party check is leaving: its start button no longer starts the stage.
	public void EndStart()
	{
		if (startButton != null) {
			startButton.callBack = null;
			startButton = null;
		}
	}

	private IEnumerator gameStart()
	{
		starting = true;
		GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		ServerClient client = SingletonMonoBehaviour<ServerClient>.Instance;

		// The party played is the saved one; its empty slots (0) are left out.
		List<SCAPI_GameStart._SEND_USE_DIVER> useDivers = new List<SCAPI_GameStart._SEND_USE_DIVER>();
		global.divers.Clear();
		global.friendIndex = -1;
		foreach (int diverIndex in SaveData.GetPartySetsList(SaveData.Data.partyIndex)) {
			if (diverIndex > 0) {
				SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diverIndex);
				global.divers.Add(diverIndex);
				useDivers.Add(new SCAPI_GameStart._SEND_USE_DIVER(info.DiverID, info.Level));
			}
		}
		SCAPI_GameStart.MakeScoreString(0, 0, 0, useDivers);

		// The stage (normal: its number; special: the level's stage id; ranking: master id and
		// number as the detail screen sends them), then the cooperator and item fields, none here.
		switch ((StageType)global.SpecialStageType) {
		case StageType.Week:
			client.Request(ServerClient.SEQ.GAME_START_WEEK, global.EventStageID, 0, 0, 0, 0, 0);
			break;
		case StageType.Term:
			client.Request(ServerClient.SEQ.GAME_START_TERM, global.EventStageID, 0, 0, 0, 0, 0);
			break;
		case StageType.Substory:
			client.Request(ServerClient.SEQ.GAME_START_SUBSTORY, global.EventStageID, 0, 0, 0, 0, 0);
			break;
		case StageType.Ranking:
			client.Request(ServerClient.SEQ.GAME_START_RANKING, global.EventStageID, global.EventMasterID, global.group_flag, 0, 0, 0);
			break;
		default:
			client.Request(ServerClient.SEQ.GAME_START, global.stageNo, 0, 0, 0, 0, 0);
			break;
		}
		while (client.IsBusy()) {
			yield return null;
		}
		if (!client.IsError()) {
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(Scene.STAGE);
		}
		starting = false;
	}
}
