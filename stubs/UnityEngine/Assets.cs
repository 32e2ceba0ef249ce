// Stand-in for Unity's asset side: the assets.txt table (scenes, prefabs, animator states), Resources, TextAsset,
// AssetBundle (no bundles exist here), the async requests and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class Assets
	{
		internal sealed class Entry
		{
			public string name;
			public List<Type> types = new List<Type>();
			public Dictionary<string, int> arrays = new Dictionary<string, int>();
		}
		internal sealed class AnimRule
		{
			public string param, value, state;
		}

		static Dictionary<string, List<Entry>> scenes;
		static Dictionary<string, Entry> prefabs;
		static Dictionary<string, List<AnimRule>> animators;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static void Clear()
		{
			scenes = null;
			loaded.Clear();
		}

		static void Read()
		{
			if (scenes != null) return;
			scenes = new Dictionary<string, List<Entry>>();
			prefabs = new Dictionary<string, Entry>();
			animators = new Dictionary<string, List<AnimRule>>();
			string file = Path.Combine(EngineLoop.ResourcesPath, "assets.txt");
			if (!File.Exists(file)) return;
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Split('#')[0].Trim();
				int colon = line.IndexOf(':');
				int space = line.IndexOf(' ');
				if (colon < 0 || space < 0 || space > colon) continue;
				string kind = line.Substring(0, space), key = line.Substring(space + 1, colon - space - 1).Trim(), rest = line.Substring(colon + 1).Trim();
				if (kind == "animator") {
					string[] lr = rest.Split("->");
					if (lr.Length != 2) continue;
					string[] pv = lr[0].Split('=');
					if (!animators.TryGetValue(key, out List<AnimRule> rules)) animators[key] = rules = new List<AnimRule>();
					rules.Add(new AnimRule { param = pv[0].Trim(), value = pv.Length > 1 ? pv[1].Trim() : null, state = lr[1].Trim() });
					continue;
				}
				var e = new Entry();
				int eq = rest.IndexOf('=');
				if (eq >= 0) {
					e.name = rest.Substring(0, eq).Trim();
					rest = rest.Substring(eq + 1);
				}
				string[] names = rest.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				foreach (string n in names) {
					// "field[N]": that array field of the root's components holds N blank children; [0] leaves any field empty.
					if (n.EndsWith("]")) {
						e.arrays[n.Substring(0, n.IndexOf('['))] = int.Parse(n.Substring(n.IndexOf('[') + 1).TrimEnd(']'));
						continue;
					}
					Type t = FindType(n);
					if (t != null) e.types.Add(t);
					else Debug.LogWarning("assets.txt: unknown component type " + n);
				}
				if (kind == "scene") {
					if (!scenes.TryGetValue(key, out List<Entry> roots)) scenes[key] = roots = new List<Entry>();
					if (names.Length == 0 && e.name == null) continue;
					e.name ??= names[0];
					roots.Add(e);
				} else if (kind == "prefab") {
					e.name = key.Substring(key.LastIndexOf('/') + 1);
					prefabs[key] = e;
				}
			}
		}

		internal static List<Entry> Scene(string name)
		{
			Read();
			return scenes.TryGetValue(name, out List<Entry> list) ? list : new List<Entry>();
		}

		internal static List<AnimRule> AnimatorRules(string objName)
		{
			Read();
			if (objName.EndsWith("(Clone)")) objName = objName.Substring(0, objName.Length - 7);
			return animators.TryGetValue(objName, out List<AnimRule> list) ? list : new List<AnimRule>();
		}

		// A component type by name over all loaded assemblies (the game's is loaded if it is not yet).
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type found)) return found;
			try {
				Assembly.Load("MenuSpecialRanking");
			} catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] all;
				try {
					all = a.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					all = e.Types.Where(t => t != null).ToArray();
				}
				found = all.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
				if (found != null) break;
			}
			return types[name] = found;
		}

		internal static GameObject Prefab(string path)
		{
			Read();
			if (!prefabs.TryGetValue(path, out Entry e)) return null;
			var go = new GameObject(e.name, null, true) { placeholder = true };
			Placeholders.counts = e.arrays;
			foreach (Type t in e.types) EngineLoop.Add(go, t, true);
			Placeholders.counts = new Dictionary<string, int>();
			return go;
		}

		internal static string TextFile(string path)
		{
			string dir = Path.Combine(EngineLoop.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, stem + ".*").FirstOrDefault(f => !f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == stem);
		}

		// A blank asset named after the path's last segment; for an untyped Load the folder names tell the kind.
		internal static Object Blank(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == null) {
				string[] dirs = path.ToLowerInvariant().Split('/').SkipLast(1).ToArray();
				type = dirs.Any(d => d.StartsWith("shader")) ? EngineType("Shader")
					: dirs.Any(d => d == "sound" || d == "bgm" || d == "se" || d == "audio") ? EngineType("AudioClip")
					: dirs.Any(d => d.StartsWith("texture") || d == "tex" || d == "hint" || d.StartsWith("icon") || d.StartsWith("image")) ? EngineType("Texture2D")
					: typeof(GameObject);
			}
			if (type == typeof(TextAsset)) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object)) {
				var go = new GameObject(name, null, true) { placeholder = true };
				return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
			}
			Object o;
			try {
				o = (Object)Activator.CreateInstance(type, true);
			} catch (MissingMethodException) {
				o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			}
			o.name = name;
			return o;
		}

		static Type EngineType(string name) => typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(GameObject);
	}

	public sealed class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}
		public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
		public byte[] bytes => data;
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, null);
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		// A text file of that path (any extension), a prefab of assets.txt, else a blank placeholder; cached per path and type.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance?.FullName;
			if (Assets.loaded.TryGetValue(key, out Object o) && o) return o;
			Type type = systemTypeInstance;
			string file = type == null || type == typeof(TextAsset) || type == typeof(Object) ? Assets.TextFile(path) : null;
			if (file != null) o = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			else {
				GameObject prefab = type == null || type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type) ? Assets.Prefab(path) : null;
				o = prefab is null ? Assets.Blank(path, type) : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			Assets.loaded[key] = o;
			return o;
		}

		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset => null;
	}

	// No bundle contents exist here: a bundle file that is present loads, but holds no assets.
	public sealed class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
		public Object LoadAsset(string name) => null;
		public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest();
		public string[] GetAllAssetNames() => new string[0];
		public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => EngineLoop.LoadScene(sceneName);
	}
}

namespace UnityEngine.SocialPlatforms
{
	// The namespace is only imported by the scripts.
	public interface ISocialPlatform { }
}
