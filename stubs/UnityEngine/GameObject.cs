// Stand-in for UnityEngine.GameObject: active state, layer, components, SendMessage/BroadcastMessage, static Find (creates placeholders).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, placeholder, prefab, keep;
		readonly Transform trans;

		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public Transform transform => trans;
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null, false) { }
		// Roots outside a scene (prefab == true) are kept out of the scene's root list and get no life cycle.
		internal GameObject(string name, Transform parent, bool prefab)
		{
			this.name = name;
			this.prefab = prefab;
			trans = new Transform { go = this };
			components.Add(trans);
			if (parent is not null) trans.Attach(parent, -1);
			else if (!prefab) EngineLoop.roots.Add(trans);
		}

		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => !destroyed && activeFlag && (trans.parentT is null ? !prefab : trans.parentT.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeFlag == value || destroyed) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => EngineLoop.Add(this, type, true);

		// On a placeholder, a missing concrete component is added (its Awake runs).
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			if (placeholder && !destroyed && !type.IsAbstract && typeof(Component).IsAssignableFrom(type)) return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type) return c;
			Type found = placeholder ? Assets.FindType(type) : null;
			return found != null ? GetComponent(found) : null;
		}
		public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(trans, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.go.activeInHierarchy) return;
			foreach (Component c in t.go.components)
				if (c is T x) list.Add(x);
			foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = trans; t is not null; t = t.parentT) {
				if (!t.go.activeInHierarchy) continue;
				foreach (Component c in t.go.components)
					if (c is T x) return x;
			}
			return default;
		}

		// Calls every method of that name on every component (any access; 1-parameter methods get the argument).
		public void SendMessage(string methodName) => Send(methodName, false, null);
		public void SendMessage(string methodName, object value) => Send(methodName, true, value);
		public void BroadcastMessage(string methodName) => Broadcast(trans, methodName, false, null);
		public void BroadcastMessage(string methodName, object value) => Broadcast(trans, methodName, true, value);

		static void Broadcast(Transform t, string methodName, bool hasArg, object arg)
		{
			if (!t.go.activeInHierarchy) return;
			t.go.Send(methodName, hasArg, arg);
			foreach (Transform child in t.children.ToArray()) Broadcast(child, methodName, hasArg, arg);
		}

		void Send(string methodName, bool hasArg, object arg)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) {
				MethodInfo m = FindReceiver(c.GetType(), methodName, hasArg, arg);
				if (m == null || c.destroyed) continue;
				object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
				EngineLoop.Call(c, m, args);
			}
		}

		static MethodInfo FindReceiver(Type type, string methodName, bool hasArg, object arg)
		{
			MethodInfo none = null;
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (m.Name != methodName) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
					if (ps.Length == 0) none ??= m;
				}
			// A message with no receiving method is passed over silently here, while Unity's
			// SendMessage by default logs an error that the message has no receiver.
			return none;
		}

		// Active objects only: by name anywhere, or by path from a root ("a/b" or "/a/b").
		// Nothing active and nothing inactive of that path: blank placeholders are made (not for "(Clone)" names).
		public static GameObject Find(string name)
		{
			bool rooted = name.Contains('/');
			string[] segs = name.TrimStart('/').Split('/');
			bool inactive = false;
			foreach (GameObject go in EngineLoop.AllObjects()) {
				if (go.name != segs[^1] || !PathMatches(go.trans, segs, rooted)) continue;
				if (go.activeInHierarchy) return go;
				inactive = true;
			}
			if (inactive || name.Contains("(Clone)")) return null;
			GameObject first = segs.Length > 1 ? Find("/" + segs[0]) : null;
			if (first is null) first = new GameObject(segs[0]) { placeholder = true };
			return segs.Length == 1 ? first : first.trans.Find(string.Join("/", segs, 1, segs.Length - 1))?.go;
		}

		static bool PathMatches(Transform t, string[] segs, bool rooted)
		{
			for (int i = segs.Length - 1; i >= 0; i--, t = t.parentT)
				if (t is null || t.go.name != segs[i]) return false;
			return !rooted || t is null;
		}
	}
}
