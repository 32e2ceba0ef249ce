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
			public Dictionary<string, Type> arrayTypes = new Dictionary<string, Type>();
			public Dictionary<string, string> refs = new Dictionary<string, string>();
			public List<string[]> events = new List<string[]>();
			public List<Entry> children = new List<Entry>();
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
				// "KEY > a/b": a child of the prefab (of the scene's root named a) at that path, made before the root's components.
				string child = null;
				if (key.Contains('>')) {
					child = key.Substring(key.IndexOf('>') + 1).Trim();
					key = key.Substring(0, key.IndexOf('>')).Trim();
				}
				var e = new Entry();
				int eq = rest.IndexOf('='), comma = rest.IndexOf(',');
				if (kind == "scene" && child == null && eq >= 0 && (comma < 0 || eq < comma)) {
					e.name = rest.Substring(0, eq).Trim();
					rest = rest.Substring(eq + 1);
				}
				string[] names = rest.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				foreach (string n in names) {
					string[] lr = n.Split('=', 2, StringSplitOptions.TrimEntries);
					// "field[N]": that array field holds N blank children ("field[N]=Type": each carrying Type); [0] leaves any field empty.
					if (lr[0].EndsWith("]")) {
						string f = lr[0].Substring(0, lr[0].IndexOf('['));
						e.arrays[f] = int.Parse(lr[0].Substring(lr[0].IndexOf('[') + 1).TrimEnd(']'));
						if (lr.Length > 1) e.arrayTypes[f] = FindType(lr[1]);
					} else if (lr.Length > 1 && lr[1].EndsWith(")")) {
						// "onClick=Type.Method(ArgType)": an event wired in the editor, calling Method on the nearest Type at or
						// above this object with the nearest ArgType as its argument.
						string[] parts = lr[1].TrimEnd(')').Split('(', '.');
						e.events.Add(new[] { lr[0], parts[0], parts[1], parts.Length > 2 ? parts[2] : "" });
					} else if (lr.Length > 1) e.refs[lr[0]] = lr[1];	// "field=path": the object at that path ("." itself); a string field: that text
					else if (FindType(n) is Type t) e.types.Add(t);
					else Debug.LogWarning("assets.txt: unknown component type " + n);
				}
				if (child != null) {
					Entry owner;
					if (kind == "scene") {
						string root = child.Split('/')[0];
						owner = scenes.GetValueOrDefault(key)?.FindLast(r => r.name == root);
						child = child.Substring(root.Length).TrimStart('/');
					} else owner = prefabs.GetValueOrDefault(key);
					e.name = child;
					owner?.children.Add(e);
					continue;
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
			Build(go, e);
			return go;
		}

		// The entry's children with their components first, then its own components; then the wired events and texts.
		internal static void Build(GameObject go, Entry e)
		{
			BuildTree(go, e);
			Wire(go, e);
		}

		static void BuildTree(GameObject go, Entry e)
		{
			foreach (Entry c in e.children) BuildTree(go.transform.Find(c.name).gameObject, c);
			foreach (Type t in e.types) {
				Placeholders.spec = e;
				Placeholders.specObject = go;
				if (go.components.Find(t.IsInstanceOfType) == null) EngineLoop.Add(go, t, true);
			}
			Placeholders.spec = null;
			Placeholders.specObject = null;
		}

		static void Wire(GameObject go, Entry e)
		{
			foreach (Entry c in e.children) Wire(go.transform.Find(c.name).gameObject, c);
			foreach (string[] ev in e.events) {
				Component owner = go.components.Find(c => c.GetType().GetField(ev[0]) != null);
				if (owner == null || owner.GetType().GetField(ev[0]).GetValue(owner) is not System.Collections.IList list) continue;
				Type dt = list.GetType().GetGenericArguments()[0];
				object del = Activator.CreateInstance(dt, Above(go, ev[1]), ev[2]);
				if (ev[3] != "") {
					FieldInfo pf = dt.GetField("parameters");
					Array ps = Array.CreateInstance(pf.FieldType.GetElementType(), 1);
					ps.SetValue(Activator.CreateInstance(pf.FieldType.GetElementType(), new object[] { Above(go, ev[3]) }), 0);
					pf.SetValue(del, ps);
				}
				list.Add(del);
			}
			foreach (var r in e.refs)
				foreach (Component c in go.components)
					if (c.GetType().GetField(r.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f && f.FieldType == typeof(string)) f.SetValue(c, r.Value);
		}

		static Component Above(GameObject go, string type)
		{
			Type t = FindType(type);
			for (Transform at = go.transform; at is not null && t != null; at = at.parentT)
				if (at.go.components.Find(t.IsInstanceOfType) is Component c) return c;
			return null;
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
				// Unity would return the asset in its real type, but here the type is guessed from
				// the folder names: "UI/se/click" has the folder "se", so it gives an AudioClip if
				// that type is defined here and a GameObject otherwise, while "UI/click" matches
				// no folder rule and gives a GameObject.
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
				// When nothing is at the path, this gives a placeholder for most types, while
				// Unity's Resources.Load returns null; only a request typed as TextAsset still
				// gets null.
				o = prefab is null ? Assets.Blank(path, type) : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			Assets.loaded[key] = o;
			return o;
		}

		/// <summary>
		/// The asset is loaded before the request is returned, so the request is already done,
		/// while Unity loads over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path) };
		/// <summary>
		/// Frees nothing, while Unity unloads the assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always true, so code that polls isDone goes on at once, while Unity's operations finish
		/// on later frames.
		/// </summary>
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
		/// <summary>
		/// Any file that exists counts as a bundle whatever its bytes are, while Unity returns null
		/// for a file that is not a valid bundle.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
		public Object LoadAsset(string name) => null;
		public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest();
		public string[] GetAllAssetNames() => new string[0];
		/// <summary>
		/// The argument is ignored and the bundle is only marked destroyed, while Unity, when the
		/// argument is true, also destroys the assets loaded from it.
		/// </summary>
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
