// Stand-in for the Unity player loop: the host's API (settings, frames), the life cycle, coroutines, Invoke timers,
// destruction at the end of the frame, Instantiate's deep copy, placeholder fields and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

// The Player dumps the scene's roots.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Player")]

namespace UnityEngine
{
	public static class EngineLoop
	{
		static string resourcesPath, dataPath;
		static Dictionary<string, string> hostMap;

		public static string ResourcesPath {
			get => resourcesPath ??= Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? "Resources";
			set { resourcesPath = value; Assets.Clear(); }
		}
		public static string DataPath {
			get => dataPath ??= Environment.GetEnvironmentVariable("UNITY_DATA") ?? "./savedata";
			set { dataPath = value; PlayerPrefs.prefs = null; }
		}
		public static Dictionary<string, string> HostMap {
			get {
				if (hostMap == null) {
					hostMap = new Dictionary<string, string>();
					foreach (string pair in (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
						string[] kv = pair.Split('=', 2);
						if (kv.Length == 2) hostMap[kv[0].Trim()] = kv[1].Trim();
					}
				}
				return hostMap;
			}
			set => hostMap = value;
		}
		public static int FrameCount;
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested;
		public static string KeyboardText;

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> invokes = new List<Timer>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
		internal static int wwwInFlight, wwwFinished;
		internal static readonly object wwwLock = new object();
		static bool inFrame;
		static string pendingScene;

		internal sealed class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		public static void PressKey(KeyCode key) => keysNext.Add(key);

		// The touch (mouse button 0) at a screen position: "press" and "release" give the next frame's down and up edges.
		public static Vector3 MousePosition;
		internal static bool mouseDown, mouseUp, mouseDownNext, mouseUpNext;
		public static void Touch(string phase, float x, float y)
		{
			MousePosition = new Vector3(x, y, 0f);
			if (phase == "press") mouseDownNext = true;
			else if (phase == "release") mouseUpNext = true;
		}

		// Immediate-mode GUI: what OnGUI drew in the last frame, and the button label the host presses in the next.
		public static readonly List<string> GuiDrawn = new List<string>();
		public static string GuiPress;
		internal static string guiPressing;

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !done(); i++) Frame();
			return done();
		}

		public static bool WaitIdle(int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames; i++) {
				int finished = wwwFinished;
				Frame();
				if (wwwInFlight == 0 && wwwFinished == finished && !coroutines.Exists(c => !c.done && c.wait is WWW w && !w.isDone)) return true;
			}
			return false;
		}

		public static void Frame()
		{
			inFrame = true;
			try {
				FrameCount++;
				Time.Advance();
				keysDown = keysNext;
				keysNext = new HashSet<KeyCode>();
				mouseDown = mouseDownNext;
				mouseUp = mouseUpNext;
				mouseDownNext = mouseUpNext = false;
				AwaitWWW();
				List<Component> comps = ActiveComponents();
				foreach (Component c in comps)
					if (!c.started && c.awoken && IsEnabled(c) && Live(c)) {
						c.started = true;
						Call(c, Magic.For(c.GetType()).Start, null);
					}
				foreach (Component c in comps)
					if (c.started && IsEnabled(c) && Live(c)) Call(c, Magic.For(c.GetType()).Update, null);
				RunTimers();
				RunCoroutines(false);
				foreach (Component c in comps)
					if (c.started && IsEnabled(c) && Live(c)) Call(c, Magic.For(c.GetType()).LateUpdate, null);
				guiPressing = GuiPress;
				GuiPress = null;
				GuiDrawn.Clear();
				// Each started, enabled component gets OnGUI once per frame here; Unity calls
				// OnGUI several times a frame, once per GUI event such as layout and repaint.
				foreach (Component c in comps)
					if (c.started && IsEnabled(c) && Live(c)) Call(c, Magic.For(c.GetType()).OnGUI, null);
				guiPressing = null;
				RunCoroutines(true);
				FlushDestroy();
				for (int i = 0; i < 8 && pendingScene != null; i++) {
					string s = pendingScene;
					pendingScene = null;
					DoLoadScene(s);
					FlushDestroy();
				}
			} finally {
				inFrame = false;
			}
		}

		// A download started in one frame is done in the next: each frame first waits (in real time) for those in flight.
		static void AwaitWWW()
		{
			// Unity never stalls a frame on downloads; here the frame blocks for up to 15 real
			// seconds, rechecking every 100 ms or when the lock is pulsed.
			lock (wwwLock) {
				DateTime end = DateTime.UtcNow.AddSeconds(15);
				while (wwwInFlight > 0 && DateTime.UtcNow < end) Monitor.Wait(wwwLock, 100);
			}
		}

		public static void Reset()
		{
			inFrame = true;
			try {
				foreach (Transform t in roots.ToArray()) DestroyNow(t.go);
				FlushDestroy();
			} finally {
				inFrame = false;
			}
			roots.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingScene = null;
			keysDown.Clear();
			keysNext.Clear();
			mouseDown = mouseUp = mouseDownNext = mouseUpNext = false;
			MousePosition = Vector3.zero;
			GuiPress = null;
			GuiDrawn.Clear();
			FrameCount = 0;
			Time.Reset();
			// Reseeding with 0 makes every reset start the same random sequence; Unity's player
			// does not begin from a fixed seed.
			Random.InitState(0);
			Application.loadedLevelName = "";
			OpenedURLs.Clear();
			QuitRequested = false;
			KeyboardText = null;
			PlayerPrefs.prefs = null;
			Assets.Clear();
		}

		internal static void LoadScene(string name)
		{
			// Unity finishes LoadScene only in the next frame; here a load asked for during a
			// frame runs at that frame's end, and one asked for outside a frame runs at once.
			if (inFrame) pendingScene = name;
			else {
				inFrame = true;
				try {
					DoLoadScene(name);
					FlushDestroy();
				} finally {
					inFrame = false;
				}
			}
		}

		static void DoLoadScene(string name)
		{
			foreach (Transform t in roots.ToArray())
				if (!t.go.keep) DestroyNow(t.go);
			var made = new List<GameObject>();
			foreach (Assets.Entry e in Assets.Scene(name)) {
				var go = new GameObject(e.name) { activeFlag = false, placeholder = true };
				Assets.Build(go, e);
				made.Add(go);
			}
			// As in a loaded scene, every root is active before the first Awake runs.
			foreach (GameObject go in made) go.activeFlag = true;
			foreach (GameObject go in made)
				if (go.activeInHierarchy) ActiveChanged(go, true);
			Application.loadedLevelName = name;
			foreach (Component c in ActiveComponents())
				if (Live(c)) {
					MethodInfo m = Magic.For(c.GetType()).OnLevelWasLoaded;
					// The level argument is always 0 here; Unity passes the loaded scene's build
					// index.
					if (m != null) Call(c, m, m.GetParameters().Length == 1 ? new object[] { 0 } : null);
				}
		}

		// ---- objects in the scene ----

		internal static IEnumerable<GameObject> AllObjects()
		{
			var stack = new Stack<Transform>(roots.AsEnumerable().Reverse());
			while (stack.Count > 0) {
				Transform t = stack.Pop();
				yield return t.go;
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		internal static List<GameObject> ActiveObjects()
		{
			var list = new List<GameObject>();
			foreach (Transform t in roots.ToArray()) CollectActive(t, list);
			return list;
		}
		static void CollectActive(Transform t, List<GameObject> list)
		{
			if (!t.go.activeFlag || t.go.destroyed) return;
			list.Add(t.go);
			foreach (Transform c in t.children.ToArray()) CollectActive(c, list);
		}

		internal static List<Component> ActiveComponents()
		{
			var list = new List<Component>();
			foreach (GameObject go in ActiveObjects()) list.AddRange(go.components);
			return list;
		}

		// The host ends the run: every live component gets OnApplicationQuit, as when the player quits.
		public static void Quit()
		{
			foreach (Component c in ActiveComponents()) Call(c, FindMethod(c.GetType(), "OnApplicationQuit", 0), null);
		}

		static bool Live(Component c) => !c.destroyed && c.go.activeInHierarchy;
		static bool IsEnabled(Component c) => c is not Behaviour b || b.enabledFlag;

		// ---- life cycle ----

		internal sealed class Magic
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnLevelWasLoaded;
			static readonly Dictionary<Type, Magic> cache = new Dictionary<Type, Magic>();

			public static Magic For(Type t)
			{
				if (!cache.TryGetValue(t, out Magic m))
					cache[t] = m = new Magic {
						Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
						Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), OnGUI = FindMethod(t, "OnGUI", 0), OnDisable = FindMethod(t, "OnDisable", 0),
						OnDestroy = FindMethod(t, "OnDestroy", 0), OnLevelWasLoaded = FindMethod(t, "OnLevelWasLoaded", 0) ?? FindMethod(t, "OnLevelWasLoaded", 1),
					};
				return m;
			}
		}

		// The most-derived method of that name and parameter count, whatever its access.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == argc) return m;
			return null;
		}

		// Runs a method; an IEnumerator result runs as a coroutine; exceptions are logged.
		internal static void Call(Component c, MethodInfo m, object[] args)
		{
			if (m == null) return;
			try {
				// Any magic method that returns IEnumerator starts a coroutine here; Unity allows
				// this for Start and a few others but rejects it for Awake and Update with a
				// script error.
				if (m.Invoke(c, args) is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static Component Add(GameObject go, Type type, bool lifeCycle)
		{
			foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				Type req = a.m_Type0;
				if (!req.IsAbstract && go.components.Find(req.IsInstanceOfType) == null) Add(go, req, lifeCycle);
			}
			Component c = Create(type);
			if (c is null) return null;
			c.go = go;
			go.components.Add(c);
			if (lifeCycle) {
				Placeholders.Fill(c);
				if (go.activeInHierarchy) Awaken(c);
			}
			return c;
		}

		// Field initializers run here; one that throws is logged and the component is left out.
		static Component Create(Type type)
		{
			try {
				return (Component)Activator.CreateInstance(type, true);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static void Awaken(Component c)
		{
			if (!c.awoken) {
				c.awoken = true;
				Call(c, Magic.For(c.GetType()).Awake, null);
			}
			Enable(c);
		}

		internal static void Enable(Component c)
		{
			if (c.enableCalled || !c.awoken || !IsEnabled(c) || !Live(c)) return;
			c.enableCalled = true;
			Call(c, Magic.For(c.GetType()).OnEnable, null);
		}

		internal static void Disable(Component c)
		{
			if (!c.enableCalled) return;
			c.enableCalled = false;
			Call(c, Magic.For(c.GetType()).OnDisable, null);
		}

		// go became active (or inactive) in the hierarchy: Awake/OnEnable, or OnDisable and its coroutines stop.
		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed) continue;
				if (active) {
					if (go.activeInHierarchy) Awaken(c);
				} else {
					Disable(c);
					if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.go.activeFlag) ActiveChanged(t.go, active);
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject go) {
				foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.go);
				foreach (Component c in go.components.ToArray()) Kill(c);
				go.destroyed = true;
				go.transform.Detach();
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (o is Component c) {
				Kill(c);
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}

		static void Kill(Component c)
		{
			Disable(c);
			if (c.awoken) Call(c, Magic.For(c.GetType()).OnDestroy, null);
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				StopCoroutines(mb, _ => true);
				invokes.RemoveAll(t => t.owner == (object)mb);
			}
		}

		static void FlushDestroy()
		{
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		// ---- coroutines and timers ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner || !owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && match(c)) {
					c.done = true;
					coroutines.Remove(c);
				}
		}

		static void Step(Coroutine co)
		{
			co.stepFrame = FrameCount;
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (co.done) return;
			if (!more) {
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object y = co.routine.Current;
			if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested, null);
			if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
			co.wait = y;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (co.wait) {
			case Coroutine c: return c.done;
			case WWW w: return w.isDone;
			case AsyncOperation a: return a.isDone;
			case WaitUntil u: return u.predicate();
			case WaitWhile u: return !u.predicate();
			case WaitForSeconds _: return Time.time >= co.waitUntil && FrameCount > co.stepFrame;
			default: return FrameCount > co.stepFrame;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (!co.owner) {
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				if (!co.owner.go.activeInHierarchy) continue;
				bool ready;
				try {
					ready = Ready(co, endOfFrame);
				} catch (Exception e) {
					Debug.LogException(e);
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				if (ready) Step(co);
			}
		}

		static void RunTimers()
		{
			foreach (Timer t in invokes.ToArray()) {
				if (!invokes.Contains(t)) continue;
				if (!t.owner) {
					invokes.Remove(t);
					continue;
				}
				if (!t.owner.go.activeInHierarchy || Time.time < t.at) continue;
				if (t.repeat > 0f) t.at += t.repeat;
				else invokes.Remove(t);
				Call(t.owner, FindMethod(t.owner.GetType(), t.method, 0), null);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position = null, Quaternion? rotation = null)
		{
			GameObject src = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(src, null, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c && c is not Transform) CopyFields(c, (Component)kv.Value, map);
			copy.name = src.name + "(Clone)";
			copy.prefab = false;
			if (position.HasValue) copy.transform.localPosition = position.Value;
			if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
			roots.Add(copy.transform);
			if (copy.activeFlag) ActiveChanged(copy, true);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var n = new GameObject(src.name, parent, true) {
				activeFlag = src.activeFlag, layer = src.layer, tag = src.tag, placeholder = src.placeholder,
			};
			Transform st = src.transform, nt = n.transform;
			nt.localPosition = st.localPosition;
			nt.localRotation = st.localRotation;
			nt.localScale = st.localScale;
			map[src] = n;
			map[st] = nt;
			foreach (Component c in src.components)
				if (c is not Transform && !c.destroyed) {
					Component nc = Create(c.GetType());
					if (nc is null) continue;
					nc.go = n;
					n.components.Add(nc);
					map[c] = nc;
				}
			foreach (Transform child in st.children)
				if (!child.go.destroyed) CopyTree(child.go, nt, map);
			return n;
		}

		static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();

		// Field values of every access level down to MonoBehaviour; references into the copied tree point into the copy,
		// arrays and lists are copied. Delegates and other collections keep the copy's own (fresh) values.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
			Type type = src.GetType();
			if (!copyFields.TryGetValue(type, out FieldInfo[] fields)) {
				var list = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsInitOnly));
				copyFields[type] = fields = list.ToArray();
			}
			foreach (FieldInfo f in fields) {
				object v = f.GetValue(src);
				if (v is Delegate || (v is IEnumerable && v is not Object && v is not string && v is not Array && !IsList(v))) continue;
				f.SetValue(dst, Remap(v, map));
			}
		}

		static bool IsList(object v) => v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>);

		// [Serializable] class instances of the game's are copied as Unity's serialization copies them (at most 7 deep); one whose
		// object references moved into the copy loses its [NonSerialized] state (e.g. a callback bound to the original).
		static int remapDepth;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a) {
				var na = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
				return na;
			}
			if (v != null && IsList(v)) {
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) nl.Add(Remap(e, map));
				return nl;
			}
			// Plain objects deeper than 7 levels keep the original reference; Unity's serializer
			// goes down 10 levels.
			if (v == null || !Placeholders.IsPlainClass(v.GetType()) || remapDepth >= 7) return v;
			object copy = memberwiseClone.Invoke(v, null);
			bool moved = false;
			remapDepth++;
			try {
				var fields = new List<FieldInfo>();
				for (Type t = v.GetType(); t != typeof(object); t = t.BaseType)
					fields.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
				foreach (FieldInfo f in fields) {
					object fv = f.GetValue(v);
					if (f.IsNotSerialized || fv is Delegate) continue;
					object nv = Remap(fv, map);
					moved |= fv is Object && !ReferenceEquals(fv, nv);
					f.SetValue(copy, nv);
				}
				if (moved)
					foreach (FieldInfo f in fields)
						if (f.IsNotSerialized) f.SetValue(copy, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			} finally {
				remapDepth--;
			}
			return copy;
		}
	}

	public static class Time
	{
		static double scaled, realtime;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float time => (float)scaled;
		public static float realtimeSinceStartup => (float)realtime;
		public static float unscaledTime => (float)realtime;

		/// <summary>
		/// Each frame adds exactly 1/60 s of real time and timeScale/60 s of scaled time, and
		/// realtimeSinceStartup holds still within a frame; Unity measures real elapsed time, and
		/// its realtimeSinceStartup keeps moving.
		/// </summary>
		internal static void Advance()
		{
			realtime += 1.0 / 60;
			deltaTime = timeScale / 60f;
			scaled += deltaTime;
		}
		internal static void Reset()
		{
			scaled = realtime = 0;
			deltaTime = 0f;
			timeScale = 1f;
		}
	}
}
