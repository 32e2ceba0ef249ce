// Stand-in for what scene and prefab files would fill in: serialized Component/GameObject fields left null get blank child objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> filling = new HashSet<Type>();

		// Fields Unity would serialize (public or [SerializeField], not static, [NonSerialized] or readonly)
		// of a Component or GameObject type, or arrays/lists of them.
		static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttributes(false).Any(a => a.GetType().Name == "SerializeField")) && IsObjectType(ElementType(f.FieldType)))
						list.Add(f);
			return cache[type] = list.ToArray();
		}

		static Type ElementType(Type t) =>
			t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;
		static bool IsObjectType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

		// What assets.txt gives for the root being made ("field[N]"): an array field gets N blank children; any other
		// field given 0 stays empty, as a scene leaves a field that the code fills itself.
		internal static Dictionary<string, int> counts = new Dictionary<string, int>();

		static void FillArray(Component c, FieldInfo f, int n)
		{
			Type et = f.FieldType.GetElementType();
			Array a = Array.CreateInstance(et, n);
			for (int i = 0; i < n; i++) {
				var child = new GameObject(f.Name + i, c.go.transform, false) { placeholder = true };
				a.SetValue(et == typeof(GameObject) ? child : et == typeof(Transform) ? child.transform : child.GetComponent(et), i);
			}
			f.SetValue(c, a);
		}

		internal static void Fill(Component c)
		{
			Type type = c.GetType();
			FieldInfo[] fields = Fields(type);
			if (fields.Length == 0 || filling.Contains(type) || filling.Count > 8) return;
			filling.Add(type);
			try {
				foreach (FieldInfo f in fields) {
					// An array of nulls only (a field initializer's size) counts as unset: each slot gets a blank child, as
					// a scene fills the slots the editor showed; a null array stays empty.
					if (f.GetValue(c) is Array a ? a.Cast<object>().Any(e => e is not null) : f.GetValue(c) is not null) continue;
					Type ft = f.FieldType;
					if (c.go.transform.parent == null && counts.TryGetValue(f.Name, out int n)) {
						if (ft.IsArray) FillArray(c, f, n);
					} else if (ft.IsArray) FillArray(c, f, (f.GetValue(c) as Array)?.Length ?? 0);
					else if (ft != ElementType(ft)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft == typeof(GameObject) || ft == typeof(Transform) || !ft.IsAbstract && !filling.Contains(ft)) {
						var child = new GameObject(f.Name, c.go.transform, false) { placeholder = true };
						f.SetValue(c, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : child.GetComponent(ft));
					}
				}
			} finally {
				filling.Remove(type);
			}
		}
	}
}
