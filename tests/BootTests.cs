using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
	// A save another test loaded is dropped: the run starts as on a clean checkout.
	class FreshSave : SaveData { public static void Clear() => data = null; }

	// Frames until done (at most 1200); the patch unzip runs on a thread, so those frames give it real time.
	static bool Until(Func<bool> done) => EngineLoop.RunUntil(() => {
		if (AssetFileManager.Instance != null && AssetFileManager.Instance.IsLoading()) Thread.Sleep(1);
		return done();
	}, 1200);

	static void Tap(string path)
	{
		Assert.True(Until(() => GameObject.Find(path) != null), path);
		GameObject.Find(path).SendMessage("onButton");
	}

	[Fact]
	public void TheGameStartsFromTheLogoThroughTheDownloadAndTheLoginBonusToTheHomeScreen()
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root);
		using (var server = new Server.StandInServer(Path.Combine(root, "stubs", "Server", "data")).Start()) {
			EngineLoop.Reset();
			EngineLoop.ResourcesPath = Path.Combine(root, "002_MenuSpecialRanking", "Resources");
			EngineLoop.DataPath = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
			FreshSave.Clear();
			string host = "127.0.0.1:" + server.Port;
			EngineLoop.HostMap = new Dictionary<string, string> { { "sandbox.api.example:83", host }, { "cdn.game.example", host } };
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
			SceneManager.LoadScene("MpLogo");

			// The title shows "tap to start" once the server has answered.
			Assert.True(Until(() => Application.loadedLevelName == "MpTitle" && GameObject.Find("Title/title_root").GetComponent<Animator>().GetBool(Animator.StringToHash("tap_switch"))));
			Tap("Title/title_root/btn_start");
			GameObject.Find("Title").SendMessage("infoOkButtonCallback");
			Tap("GameSystem/Panel_Center_Center/errorPopupRc(Clone)/pos/btn_ok");
			Assert.Contains("GET /patch/patch001.zip", server.Requests);
			Assert.True(File.Exists(Path.Combine(EngineLoop.DataPath, "dldata", "xml_enemydata.dat")));

			Tap("LoginBonusRoot/login_popup(Clone)/pos/btn_ok");
			Assert.True(Until(() => GameObject.Find("menu_sub_root/home_root(Clone)") != null));
			Assert.Equal("Player", GameObject.Find("Menu/m_HeaderRoot/nameLabel").GetComponent<UILabel>().text);
			Assert.Equal("12500", GameObject.Find("Menu/m_HeaderRoot/coinLabel").GetComponent<UILabel>().text);
		}
	}
}
