// Stand-in for UnityEngine.Object: name, fake null after Destroy, Instantiate (deep copy), DontDestroyOnLoad, FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o is null && !this;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		/// <summary>
		/// The short type name is used, so a GameObject prints as "x (GameObject)", while Unity's
		/// string carries the namespace, as "x (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";

		// Takes effect at the end of the frame (OnDisable, then OnDestroy).
		public static void Destroy(Object obj)
		{
			if (obj is not null && !obj.destroyed) EngineLoop.pendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

		public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.Clone(original);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineLoop.Clone(original, position, rotation);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is null) return;
			Transform t = go.transform;
			while (t.parentT is not null) t = t.parentT;
			t.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		// The array has the element type asked for, as the engine's does (callers cast it).
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in EngineLoop.ActiveObjects()) {
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			}
			var arr = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(arr);
			return arr;
		}
	}
}
