using System.Linq;
using Gallerex.GALLANO;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DebugPurchaseTests
{
	// A tap once the menu has settled, as in StageTests.
	static void Tap(string path, string message = "onButton")
	{
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy() && !Menu.MenuSubRoot.IsMoveMenu()));
		EngineLoop.Frames(30);
		StandIn.Tap(path, message);
	}

	// A debug build's home screen: its debug button opens the debug options.
	static void OpenDebugOptions()
	{
		Tap("menu_sub_root/webview(Clone)/pos/btn_close");
		ServerClient.Instance.DebugOption = true;
		Tap("Menu/m_FooterRoot", "OnClickTabQuest");
		Tap("Menu/m_FooterRoot", "OnClickTabHome");
		Tap("menu_sub_root/home_root(Clone)/buttons/btn_debug");
		Assert.True(StandIn.Until(() => Application.loadedLevelName == "MpDebugOption" && GameObject.Find("Label_AppVersion") != null));
		EngineLoop.Frames(2);
	}

	static string Label(string path) => GameObject.Find(path).GetComponent<UILabel>().text;

	static void Press(string button)
	{
		GameObject.Find("DebugOption").SendMessage(button);
		Assert.True(StandIn.Until(() => !ServerClient.Instance.IsBusy()));
	}

	[Fact]
	public void TheDebugOptionsShowTheSettingsAndTheirButtonsChangeTheSaveAndTheServer()
	{
		using (var server = StandIn.StartToHome()) {
			OpenDebugOptions();
			Assert.Equal("1", Label("Label_AppVersion"));
			Assert.EndsWith(server.Url, Label("TopLabel"));
			Assert.Equal("服务器 用户等级提升:10", Label("Grid/btn_11/Label_11"));

			// The rank goes up by 5 on the server.
			Press("onButton11");
			Assert.Contains(server.Requests, r => r.StartsWith("POST /user/profile/update/userRank/") && r.EndsWith("/15"));
			Assert.Equal("服务器 用户等级提升:15", Label("Grid/btn_11/Label_11"));

			// The divers the csv names come at its level; those not in a party are then sold.
			Press("onButton09");
			Assert.Contains(server.Requests, r => r.StartsWith("POST /user/diver/add/") && r.EndsWith("/1003/30/0"));
			Assert.Contains(SaveData.Data.diverList, d => d.InventoryDID == 5104 && d.DiverID == 1004 && d.Level == 30);
			Press("onButton12");
			Assert.Contains(server.Requests, r => r.StartsWith("POST /user/diver/sell/") && r.EndsWith(",5103,5104]"));

			// The party's divers each gain a level; the debug flags flip.
			int first = SaveData.GetPartySetsIndex(0, 0);
			int level = SaveData.GetDiverInfoIndex(first).Level;
			Press("onButton04");
			Assert.Equal(level + 1, SaveData.GetDiverInfoIndex(first).Level);
			Press("onButton08");
			Assert.Equal("一发通关", Label("Grid/btn_08/Label_08"));

			// Full open: every stage open, the card box and AP raised.
			Press("onButton02");
			Assert.Equal(9999, SaveData.Data.CardMax);
			Assert.Equal(100, SaveData.Data.ap);

			// Tutorial skip, app version, the downloaded data deleted.
			Press("SkipTutorial");
			Assert.Equal(1, PlayerPrefs.GetInt("DevelopTutorialSkip", 0));
			Press("AddAppVersion");
			EngineLoop.Frames(1);
			Assert.Equal("2", Label("Label_AppVersion"));
			Assert.DoesNotContain("内部=True(0)", Label("Label_Ab"));
			Press("AssetBundleDeleteData");
			EngineLoop.Frames(1);
			Assert.Contains("内部=True(0)", Label("Label_Ab"));

			// The skip and the version are the process's own: put back for the tests after this one.
			Press("SkipTutorial");
			Press("AddSubVersion");
		}
	}

	[Fact]
	public void TheStageClearRunStartsAndReportsEveryStageToTheServer()
	{
		using (var server = StandIn.StartToHome()) {
			OpenDebugOptions();
			int from = server.Requests.Count;
			Press("onButton03");
			// The profile is fetched once the last stage is done.
			Assert.True(EngineLoop.RunUntil(() => server.Requests.Skip(from).Any(r => r.StartsWith("GET /user/profile/")), 5000));
			string[] starts = server.Requests.Where(r => r.StartsWith("POST /game/start/")).ToArray();
			Assert.Equal(90, starts.Length);
			Assert.EndsWith("/1/0/0/0/0/0", starts[0]);
			Assert.EndsWith("/90/0/0/0/0/0", starts[89]);
			// Each result names the play log of its start.
			Assert.Equal(90, server.Requests.Count(r => r.StartsWith("POST /game/result/") && r.EndsWith("/880001/1/0")));
		}
	}

	static string[] Gui(string press = null)
	{
		EngineLoop.GuiPress = press;
		EngineLoop.Frames(1);
		EngineLoop.WaitIdle();
		EngineLoop.Frames(1);
		return EngineLoop.GuiDrawn.ToArray();
	}

	[Fact]
	public void ThePurchaseTestBuysNothingUnpaidAndConfirmsATestSetPurchase()
	{
		using (var server = StandIn.StartToHome()) {
			SceneManager.LoadScene("MpPurchaseTest");
			Assert.Contains(" State Menu", string.Join("\n", Gui()));
			Gui("ジェムショップ");
			Assert.Contains("[【5 gems】 5コ  120円]", Gui());
			Assert.Contains("[購入する]", Gui("【5 gems】 5コ  120円"));

			// The store answers unpaid: the screen shows the error, the balance stays and nothing is confirmed.
			string[] shown = Gui("購入する");
			Assert.Contains("エラーが発生しました。", shown);
			Assert.StartsWith("無料分 50 ｼﾞｪﾑ\n有料分 0 ｼﾞｪﾑ", shown[0]);
			Assert.Contains("POST /currency/apps/1/appusers/YOUR_APP_ID/transactions", server.Requests);
			Assert.DoesNotContain(server.Requests, r => r.StartsWith("POST /currency/apps/1/appusers/YOUR_APP_ID/transactions/"));
			Assert.Equal(0, Bank.ReadMonthlyPurchase());

			// A purchase the test sets is confirmed to the server and shown bought.
			Gui("OK");
			Gui("【5 gems】 5コ  120円");
			OpenIAB.SetTestPurchase(new Purchase { OrderId = "o-1", Token = "tk", OriginalJson = "{}" });
			Assert.Contains("【5 gems】 を120円で購入しました。", Gui("購入する"));
			Assert.Contains("POST /currency/apps/1/appusers/YOUR_APP_ID/transactions/tx-test-1", server.Requests);
			Assert.Equal(120, Bank.ReadMonthlyPurchase());
		}
	}
}
