// Stand-in for UnityEngine's Application, PlayerPrefs (a JSON file under the save folder), Input, KeyCode,
// TouchScreenKeyboard (text from the host) and Debug (to standard error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";

		public static string persistentDataPath => Dir(EngineLoop.DataPath);
		public static string temporaryCachePath => Dir(Path.Combine(persistentDataPath, "cache"));
		/// <summary>
		/// dataPath and streamingAssetsPath are folders under the save folder, made on first use,
		/// while in Unity they name the game's read-only install data.
		/// </summary>
		public static string dataPath => Dir(Path.Combine(persistentDataPath, "data"));
		public static string streamingAssetsPath => Dir(Path.Combine(persistentDataPath, "streaming"));
		static string Dir(string path)
		{
			path = Path.GetFullPath(path);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(string name) => EngineLoop.LoadScene(name);
		public static void OpenURL(string url) => EngineLoop.OpenedURLs.Add(url);
		public static void Quit() => EngineLoop.QuitRequested = true;
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, object> Prefs {
			get {
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
						prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
				return prefs;
			}
		}
		static void Set(string key, object value)
		{
			Prefs[key] = value;
			// Every set rewrites the whole file at once, while Unity keeps changes in memory until
			// PlayerPrefs.Save or a normal quit; so here nothing set is lost if the process ends
			// abruptly.
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}

		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
	}

	public static class Input
	{
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition => EngineLoop.MousePosition;
		/// <summary>
		/// Fixed at zero, while Unity reports the device accelerometer.
		/// </summary>
		public static Vector3 acceleration => Vector3.zero;
		public static bool GetKeyDown(KeyCode key) => EngineLoop.keysDown.Contains(key);
		// The host's press and release (EngineLoop.Touch) hold for one frame each.
		public static bool GetMouseButtonDown(int button) => button == 0 && EngineLoop.mouseDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && EngineLoop.mouseUp;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
	}

	// Done at once with the text the host gave (EngineLoop.KeyboardText), else the text it opened with.
	public sealed class TouchScreenKeyboard
	{
		public string text { get; private set; }
		public bool done => true;
		public bool wasCanceled => false;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			var k = new TouchScreenKeyboard { text = EngineLoop.KeyboardText ?? text };
			EngineLoop.KeyboardText = null;
			return k;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine("[Log] " + message);
		public static void LogWarning(object message) => Console.Error.WriteLine("[Warning] " + message);
		public static void LogError(object message) => Console.Error.WriteLine("[Error] " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("[Exception] " + exception);
	}
}
