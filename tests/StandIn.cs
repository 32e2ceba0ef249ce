using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the server stand-in on a free port over a data folder of the test's own, and points a fresh engine at it.
static class StandIn
{
	public static Server.StandInServer Start(params string[] pathAndJson)
	{
		string root = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
		for (int i = 0; i < pathAndJson.Length; i += 2) {
			string file = Path.Combine(root, pathAndJson[i] + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, pathAndJson[i + 1]);
		}
		EngineLoop.Reset();
		EngineLoop.DataPath = Path.Combine(root, "save");
		var server = new Server.StandInServer(root).Start();
		EngineLoop.HostMap = new Dictionary<string, string> { { "sandbox.api.example:83", "127.0.0.1:" + server.Port } };
		return server;
	}

	// A save another test loaded is dropped: the run starts as on a clean checkout.
	class FreshSave : SaveData { public static void Clear() => data = null; }

	// The game as the player starts it, on the real data: from the logo through the title's download
	// and the login bonus to the menu's home screen.
	public static Server.StandInServer StartToHome()
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root);
		var server = new Server.StandInServer(Path.Combine(root, "stubs", "Server", "data")).Start();
		EngineLoop.Reset();
		EngineLoop.ResourcesPath = Path.Combine(root, "002_MenuSpecialRanking", "Resources");
		EngineLoop.DataPath = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
		FreshSave.Clear();
		string host = "127.0.0.1:" + server.Port;
		EngineLoop.HostMap = new Dictionary<string, string> { { "sandbox.api.example:83", host }, { "cdn.game.example", host } };
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
		SceneManager.LoadScene("MpLogo");
		try {
			// The title shows "tap to start" once the server has answered.
			Assert.True(Until(() => Application.loadedLevelName == "MpTitle" && GameObject.Find("Title/title_root").GetComponent<Animator>().GetBool(Animator.StringToHash("tap_switch"))));
			Tap("Title/title_root/btn_start");
			GameObject.Find("Title").SendMessage("infoOkButtonCallback");
			Tap("GameSystem/Panel_Center_Center/errorPopupRc(Clone)/pos/btn_ok");
			Tap("LoginBonusRoot/login_popup(Clone)/pos/btn_ok");
			Assert.True(Until(() => GameObject.Find("menu_sub_root/home_root(Clone)") != null));
		} catch {
			server.Dispose();
			throw;
		}
		return server;
	}

	// Frames until done (at most 1200); the patch unzip runs on a thread, so those frames give it real time.
	public static bool Until(Func<bool> done) => EngineLoop.RunUntil(() => {
		if (AssetFileManager.Instance != null && AssetFileManager.Instance.IsLoading()) Thread.Sleep(1);
		return done();
	}, 1200);

	// A tap on the button at that path, once it is there.
	public static void Tap(string path, string message = "onButton")
	{
		Assert.True(Until(() => GameObject.Find(path) != null), path);
		GameObject.Find(path).SendMessage(message);
	}
}
