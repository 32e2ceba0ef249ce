using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
	static GameFieldObject Field => GameFieldObject.Instance;

	// From the home screen through the map, the stage window and the briefing into the stage's first move.
	static void StartStage(string button)
	{
		foreach (string path in new[] { "menu_sub_root/webview(Clone)/pos/btn_close", "Menu/m_FooterRoot",
			"menu_sub_root/StageSelectRoot(Clone)/scroll/map_root_01(Clone)/" + button + "/m_smallStageButton(Clone)/m_button",
			"menu_sub_root/StageSelectRoot(Clone)/stage_info(Clone)/m_okButton", "menu_sub_root/briefing_friend_select(Clone)/btnNext",
			"menu_sub_root/briefing_party_check(Clone)/btn_start" }) {
			Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
			EngineLoop.Frames(30);
			StandIn.Tap(path, path == "Menu/m_FooterRoot" ? "OnClickTabQuest" : "onButton");
		}
		Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpStage" && Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT));
	}

	// A finger drags along three side-by-side gems of one colour (the party's colours first), one cell every 3 frames,
	// each touch frame running without an exception (the frame gauge shows the chain); then frames run until the
	// player's turn comes back or the battle stops for a popup or its end. Two gems only are the harmless mistake:
	// the selection resets and the turn stays.
	static void Move(int n = 3)
	{
		BlockObject[,] f = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks;
		var steps = new[] { (1, 0), (-1, 0), (0, 1), (0, -1) };
		bool Is(int x, int y, ELEMENT e) => 0 <= x && x < GlobalDefine.fieldX && 0 <= y && y < GlobalDefine.fieldY && f[x, y].element == e;
		var chain = (from e in new[] { ELEMENT.BLUE, ELEMENT.GREEN, ELEMENT.WHITE, ELEMENT.RED, ELEMENT.LIFE, ELEMENT.PURPLE }
			from x in Enumerable.Range(0, GlobalDefine.fieldX) from y in Enumerable.Range(0, GlobalDefine.fieldY) from a in steps from b in steps
			where (a.Item1 + b.Item1, a.Item2 + b.Item2) != (0, 0) && Is(x, y, e) && Is(x + a.Item1, y + a.Item2, e) && Is(x + a.Item1 + b.Item1, y + a.Item2 + b.Item2, e)
			select new[] { (x, y), (x + a.Item1, y + a.Item2), (x + a.Item1 + b.Item1, y + a.Item2 + b.Item2) }).First();
		TextWriter err = Console.Error, log = new StringWriter();
		Console.SetError(log);
		try {
			for (int i = 0; i < n; i++) {
				EngineLoop.Touch(i == 0 ? "press" : "move", 50 + 90 * chain[i].Item1, 197 + 90 * chain[i].Item2);
				EngineLoop.Frames(3);
			}
		} finally {
			Console.SetError(err);
		}
		Assert.DoesNotContain("[Exception]", log.ToString());
		EngineLoop.Touch("release", 50 + 90 * chain[n - 1].Item1, 197 + 90 * chain[n - 1].Item2);
		EngineLoop.Frames(1);
		if (n < 3) {
			Assert.Empty(Field.selList);
			Assert.Equal(GameFieldObject.GAME_STATUS.INPUT, Field.GameStatus);
			return;
		}
		Assert.NotEqual(GameFieldObject.GAME_STATUS.INPUT, Field.GameStatus);
		Assert.True(StandIn.Until(() => Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT || Field.GameStatus == GameFieldObject.GAME_STATUS.POPUP_UI || Field.GameStatus == GameFieldObject.GAME_STATUS.END));
	}

	// The battle's popup once it shows that message (the one before it closes by its tween first), then a tap on its button.
	static void Answer(string message, string button)
	{
		string popup = "GameSystem/Panel_Center_Center/PopupInGame2Btn(Clone)";
		Assert.True(StandIn.Until(() => GameObject.Find(popup + "/labelMessage")?.GetComponent<UILabel>().text == message), message);
		StandIn.Tap(popup + "/" + button, "OnClick");
	}

	[Fact]
	public void StageOneWonByMovesSendsTheResultAndTheMapShowsWhatItRecorded()
	{
		using (var server = StandIn.StartToHome()) {
			StartStage("m_buttons0");
			Move(2);
			Assert.Equal(new[] { 300, 300 }, GameSystem.Instance.enemy_manager.enemy_list.Select(e => e.Hitpoint));
			for (int i = 0; i < 20 && Field.GameStatus != GameFieldObject.GAME_STATUS.END; i++) Move();
			Assert.Equal(GameFieldObject.GAME_STATUS.END, Field.GameStatus);
			Assert.All(GameSystem.Instance.enemy_manager.enemy_list, e => Assert.True(e.isNoHp()));

			// GameClear's button: the result goes to the server, the suspended battle is dropped, the scene is MpResult.
			StandIn.Tap("GameSystem/Panel_Center_Center/GameClear(Clone)");
			Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpResult" && !ServerClient.Instance.IsBusy()));
			Assert.Matches("^POST /game/result/[^/]+/880001/1/0$", server.Requests.Last(r => r.Contains("/game/result/")));
			Assert.False(File.Exists(ApplicationPath.PersistentPathPreferInternal("/PlayData.dat")));

			// The menu opens the map, with the coins the result reply gave.
			SceneManager.LoadScene("MpMenu");
			Assert.True(StandIn.Until(() => GameObject.Find("menu_sub_root/StageSelectRoot(Clone)/scroll/map_root_01(Clone)") != null && !ServerClient.Instance.IsBusy()));
			Assert.Equal("12600", GameObject.Find("Menu/m_HeaderRoot/coinLabel").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void StageFourLostIsContinuedWithTheTicketThenWithDCThenGivenUpAndTheResultSaysNotCleared()
	{
		using (var server = StandIn.StartToHome()) {
			StartStage("m_buttons3");
			// The Dream Eater hits for more than the party's life: the continue offer, with the ticket in the save.
			Move();
			Assert.Equal(0, Field.diverManager.diver_manager.Hitpoint);
			Answer("Use a continue ticket? You have 1.", "buttonYes");
			Answer("Really use a continue ticket?", "buttonYes");
			Assert.True(StandIn.Until(() => Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT));
			Assert.Matches("^POST /user/item/use/[^/]+/9003/1$", server.Requests.Last(r => r.Contains("/user/item/use/")));
			Assert.Equal(2332, Field.diverManager.diver_manager.Hitpoint);
			Assert.Null(GameObject.Find("GameSystem/Panel_Center_Center/PopupInGameLoseAnim(Clone)"));
			Assert.Null(GameObject.Find("GameSystem/Panel_Center_Center/PopupInGame2Btn(Clone)"));

			// The pause popup's No button resumes the battle; so does the back key, which (the pause button's) opened it again.
			StandIn.Tap("GameFieldUIManager/buttonPause", "OnClick");
			Assert.Equal(GameFieldObject.GAME_STATUS.POPUP_UI, Field.GameStatus);
			StandIn.Tap("GameSystem/Panel_Center_Center/PopupInGamePause(Clone)/buttonNo", "OnClick");
			Assert.True(StandIn.Until(() => Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT));
			foreach (var status in new[] { GameFieldObject.GAME_STATUS.POPUP_UI, GameFieldObject.GAME_STATUS.INPUT }) {
				EngineLoop.Frames(30);
				EngineLoop.PressKey(KeyCode.Escape);
				Assert.True(StandIn.Until(() => Field.GameStatus == status));
			}

			// Lost again without a ticket, the continue is bought with DC: the purchase, life restored, the reply's balance.
			Move();
			Answer("Continue for 5 DC? You have 50 DC.", "buttonYes");
			Answer("Really use 5 DC to continue?", "buttonYes");
			Assert.True(StandIn.Until(() => Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT));
			Assert.Matches("^POST /game/shop/purchase/[^/]+/3/1/4/0$", server.Requests.Last(r => r.Contains("/game/shop/purchase/")));
			Assert.Equal(2332, Field.diverManager.diver_manager.Hitpoint);

			// Lost a third time: No, then giving up, leads to game over and its button to the map.
			Move();
			Answer("Continue for 5 DC? You have 45 DC.", "buttonNo");
			Answer("Give up the battle?", "buttonYes");
			StandIn.Tap("GameSystem/Panel_Center_Center/PopupInGameGameOver(Clone)/buttonNo", "OnClick");
			Assert.True(StandIn.Until(() => GameObject.Find("menu_sub_root/StageSelectRoot(Clone)/scroll/map_root_01(Clone)") != null && !ServerClient.Instance.IsBusy()));
			Assert.Matches("^POST /game/result/[^/]+/880001/0/2$", server.Requests.Last(r => r.Contains("/game/result/")));
		}
	}

	// A device with comma decimals reads the system data's dot decimals as written.
	[Fact]
	public void SystemDataReadsDotDecimalsOnACommaDecimalDevice()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			EngineLoop.Reset();
			GameSystemData data = new GameObject("xml").AddComponent<GameSystemData>();
			data.Load("<data><dmgRateResist>0.5</dmgRateResist><gemRate><red>0.2</red></gemRate></data>");
			Assert.Equal(0.5f, data.AttackData.dmgRateResist);
			Assert.Equal(0.2f, data.GemCreateRateData.rate[(int)ELEMENT.RED]);
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}
}
