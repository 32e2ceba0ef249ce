// Stand-in for the Unity player's start: starts the server stand-in, sets the engine's settings, loads a scene
// and runs frames from typed commands: dotnet run --project stubs/Player -- [SCENE] [--server URL]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	/// <summary>
	/// Runs the game from the console: Main takes a scene name and an optional --server URL,
	/// otherwise starts a StandInServer on its data folder (under the folder holding Game.sln when
	/// one is found), maps the game's hosts to that server and loads the scene. Unlike Unity's
	/// player, which runs frames by itself, frames here run from typed commands, one per line
	/// through Run, such as frames and wait. Dump prints paths whose same-named siblings carry an
	/// index, and Find reads that form back, so a dumped path can be clicked.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			string scene = "MpLogo", serverUrl = null;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--server" && i + 1 < args.Length) serverUrl = args[++i];
				else scene = args[i];
			}
			string root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
			if (serverUrl == null) {
				string data = root != null ? Path.Combine(root, "stubs", "Server", "data") : Path.Combine(AppContext.BaseDirectory, "data");
				int port = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_PORT"), out int p) ? p : 8780;
				server = new StandInServer(data, port).Start();
				serverUrl = server.Url;
				Console.WriteLine("server " + serverUrl + " (" + data + ")");
			}
			Environment.SetEnvironmentVariable("GAME_SERVER", serverUrl);
			if (root != null) EngineLoop.ResourcesPath = Path.Combine(root, "002_MenuSpecialRanking", "Resources");
			EngineLoop.HostMap["sandbox.api.example:83"] = EngineLoop.HostMap["cdn.game.example"] = new Uri(serverUrl).Authority;
			// The game's assembly must be loaded before the scene's component names are looked up.
			Console.WriteLine("game " + typeof(SingletonMonoBehaviour<>).Assembly.GetName().Name);

			SceneManager.LoadScene(scene);
			string line = Console.ReadLine();
			// When input ends at once, one wait and a full dump stand in for the session; the loop
			// below then does not run.
			if (line == null) {
				Run("wait");
				Run("dump");
			}
			for (; line != null && !EngineLoop.QuitRequested; line = Console.ReadLine()) {
				try {
					if (!Run(line.Trim())) break;
				} catch (Exception e) {
					Console.WriteLine("error: " + e.Message);
				}
			}
			if (EngineLoop.QuitRequested) Console.WriteLine("quit");
			EngineLoop.Quit();
			server?.Dispose();
			return 0;
		}

		static StandInServer server;
		static int shown;

		static string FindRoot(string dir)
		{
			for (; dir != null; dir = Path.GetDirectoryName(dir))
				if (File.Exists(Path.Combine(dir, "Game.sln"))) return dir;
			return null;
		}

		// One command; false ends the program.
		static bool Run(string line)
		{
			string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return true;
			string arg = parts.Length > 1 ? parts[1].Trim() : null;
			switch (parts[0]) {
			case "frames":
				EngineLoop.Frames(arg != null ? int.Parse(arg) : 1);
				Console.WriteLine("frame " + EngineLoop.FrameCount);
				break;
			case "wait":
				bool idle = Wait();
				Console.WriteLine((idle ? "idle" : "busy") + " at frame " + EngineLoop.FrameCount);
				break;
			case "dump":
				Dump(arg);
				break;
			case "click": {
				string[] a = (arg ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
				GameObject go = a.Length > 0 ? Find(a[0]) : null;
				if (go == null) Console.WriteLine("not found: " + arg);
				else go.SendMessage(a.Length > 1 ? a[1] : "OnClick");
				break;
			}
			case "key":
				if (Enum.TryParse(arg, true, out KeyCode key)) EngineLoop.PressKey(key);
				else Console.WriteLine("unknown key: " + arg);
				break;
			case "press":
			case "move":
			case "release": {
				string[] xy = (arg ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Vector3 at = EngineLoop.MousePosition;
				EngineLoop.Touch(parts[0], xy.Length > 1 ? float.Parse(xy[0]) : at.x, xy.Length > 1 ? float.Parse(xy[1]) : at.y);
				break;
			}
			case "requests":
				if (server == null) break;
				foreach (string r in server.Requests.Skip(shown)) {
					Console.WriteLine(r);
					shown++;
				}
				break;
			case "field":
				Field();
				break;
			case "gui":
				if (arg != null) EngineLoop.GuiPress = arg;
				else foreach (string drawn in EngineLoop.GuiDrawn) Console.WriteLine(drawn);
				break;
			case "keyboard":
				EngineLoop.KeyboardText = arg ?? "";
				break;
			case "scene":
				SceneManager.LoadScene(arg);
				Console.WriteLine("scene " + Application.loadedLevelName);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
			}
			return true;
		}

		// Frames until no WWW is in flight, the game's request queue is empty and no patch download runs
		// (at most 600); the unzip runs on a thread, so those frames give it real time.
		static bool Wait()
		{
			for (int i = 0; i < 600; i++) {
				bool idle = EngineLoop.WaitIdle(1);
				if (AssetFileManager.Instance != null && AssetFileManager.Instance.IsLoading()) Thread.Sleep(1);
				else if (idle && !(ServerClient.Instance != null && ServerClient.Instance.IsBusy())) return true;
			}
			return false;
		}

		// Each object's path, whether it is active, and what its widgets show.
		static void Dump(string path)
		{
			List<Transform> roots = EngineLoop.roots.ToList();
			foreach (Transform t in roots) Dump(t, Name(roots, t), path);
		}

		static void Dump(Transform t, string p, string under)
		{
			bool inside = under == null || p == under || p.EndsWith("/" + under) || p.StartsWith(under + "/") || p.Contains("/" + under + "/");
			if (inside) Console.WriteLine(p + (t.gameObject.activeSelf ? " [on]" : " [off]") + Widgets(t.gameObject));
			List<Transform> children = t.Cast<Transform>().ToList();
			foreach (Transform c in children) Dump(c, p + "/" + Name(children, c), under);
		}

		// Same-named siblings are told apart by their place among them: "row(Clone)[2]" is the third (from [0]).
		static string Name(List<Transform> siblings, Transform t)
		{
			List<Transform> same = siblings.FindAll(x => x.gameObject.name == t.gameObject.name);
			return t.gameObject.name + (same.Count > 1 ? "[" + same.IndexOf(t) + "]" : "");
		}

		// A path as GameObject.Find takes it, or with "[N]" segments from a root, as dump prints them.
		static GameObject Find(string path)
		{
			if (!path.Contains('[')) return GameObject.Find(path);
			List<Transform> level = EngineLoop.roots.ToList();
			Transform at = null;
			foreach (string seg in path.TrimStart('/').Split('/')) {
				int b = seg.IndexOf('[');
				string name = b < 0 ? seg : seg.Substring(0, b);
				int n = b < 0 ? 0 : int.Parse(seg.Substring(b + 1).TrimEnd(']'));
				at = level.FindAll(x => x.gameObject.name == name).ElementAtOrDefault(n);
				if (at == null) return null;
				level = at.Cast<Transform>().ToList();
			}
			return at.gameObject;
		}

		// The battle field's gems by colour, top row first; cell (x, y) is touched at (50+90x, 197+90y).
		static void Field()
		{
			BlockObject[,] blocks = SingletonMonoBehaviour<GameFieldGemManager>.Instance?.fieldBlocks;
			if (blocks == null) {
				Console.WriteLine("no field");
				return;
			}
			for (int y = blocks.GetLength(1) - 1; y >= 0; y--) {
				string row = "y=" + y + ":";
				for (int x = 0; x < blocks.GetLength(0); x++) row += " " + (blocks[x, y] == null ? "-" : blocks[x, y].element.ToString());
				Console.WriteLine(row);
			}
		}

		static string Widgets(GameObject go)
		{
			string s = "";
			foreach (Component c in go.GetComponents<Component>())
				for (Type type = c.GetType(); type != null; type = type.BaseType) {
					string member = type.Name switch { "UILabel" => "text", "UISprite" => "spriteName", "UITexture" => "mainTexture", _ => null };
					if (member == null) continue;
					object v = Get(c, type, member);
					if (v is UnityEngine.Object o) v = o ? o.name : null;
					s += " " + type.Name + "=" + (v == null ? "null" : "\"" + v + "\"");
					break;
				}
			return s;
		}

		static object Get(object target, Type type, string member)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo pi = type.GetProperty(member, all);
			if (pi != null) return pi.GetValue(target);
			return type.GetField(member, all)?.GetValue(target);
		}
	}
}
