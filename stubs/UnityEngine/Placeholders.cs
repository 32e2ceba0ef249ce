// Stand-in for what scene and prefab files would fill in: serialized Component/GameObject fields left null get blank child
// objects (an existing child of the field's name is used), and so do those of [Serializable] class instances in fields;
// assets.txt's lines for the object being made (Assets.Entry) give array sizes and types, references and wired events.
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
		// of a Component or GameObject type or a [Serializable] class of the game's, or arrays/lists of them.
		static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttributes(false).Any(a => a.GetType().Name == "SerializeField"))
						&& (IsObjectType(ElementType(f.FieldType)) || IsPlainClass(ElementType(f.FieldType))))
						list.Add(f);
			return cache[type] = list.ToArray();
		}

		static Type ElementType(Type t) =>
			t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : t;
		static bool IsObjectType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
		internal static bool IsPlainClass(Type t) => t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& t != typeof(string) && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Object).Assembly;

		// The assets.txt entry of the object being made, and that object.
		internal static Assets.Entry spec;
		internal static GameObject specObject;

		static GameObject Child(Transform parent, string name) =>
			parent.children.Find(x => x.go.name == name)?.go ?? new GameObject(name, parent, false) { placeholder = true };

		static object Slot(Type et, GameObject child) => et == typeof(GameObject) ? child : et == typeof(Transform) ? child.transform : child.GetComponent(et);

		static void FillArray(object owner, FieldInfo f, Transform parent, int n, Type carried)
		{
			Type et = ElementType(f.FieldType);
			Array a = Array.CreateInstance(et, n);
			for (int i = 0; i < n; i++) {
				GameObject child = Child(parent, f.Name + i);
				if (carried != null && child.GetComponent(carried) == null) child.AddComponent(carried);
				a.SetValue(Slot(et, child), i);
			}
			f.SetValue(owner, f.FieldType.IsArray ? a : Activator.CreateInstance(f.FieldType, a));
		}

		internal static void Fill(Component c) => Fill(c, c.GetType(), c.go.transform, c.go == specObject ? spec : null);

		static void Fill(object owner, Type type, Transform at, Assets.Entry e)
		{
			FieldInfo[] fields = Fields(type);
			if (fields.Length == 0 || filling.Contains(type) || filling.Count > 8) return;
			filling.Add(type);
			try {
				foreach (FieldInfo f in fields) {
					Type ft = f.FieldType, et = ElementType(ft);
					object v = f.GetValue(owner);
					if (e != null && e.refs.TryGetValue(f.Name, out string path)) {
						Transform t = path == "." ? at : at.Find(path);
						f.SetValue(owner, t is null ? null : Slot(ft, t.go));
						continue;
					}
					// [Serializable] class instances the code made (e.g. an array's initializer) get their own fields filled.
					if (IsPlainClass(et)) {
						// "field[N]" on a list of them: the list is given N instances (the entries the editor showed).
						if (v is System.Collections.IList grow && !ft.IsArray && e != null && e.arrays.TryGetValue(f.Name, out int size))
							while (grow.Count < size) grow.Add(Activator.CreateInstance(et));
						if (!Fields(et).Any(x => IsObjectType(ElementType(x.FieldType)))) continue;
						if (v is System.Collections.IList items)
							for (int i = 0; i < items.Count; i++) {
								if (items[i] is not null) Fill(items[i], items[i].GetType(), Child(at, f.Name + i).transform, null);
							}
						else if (v is not null) Fill(v, v.GetType(), Child(at, f.Name).transform, null);
						continue;
					}
					// An array of nulls only (a field initializer's size) counts as unset: each slot gets a blank child, as
					// a scene fills the slots the editor showed; a null array stays empty. So does a list the code made empty.
					bool listed = e != null && e.arrays.ContainsKey(f.Name);
					if (v is Array a ? a.Cast<object>().Any(x => x is not null) : v is not null && !(listed && v is System.Collections.IList { Count: 0 })) continue;
					if (listed && e.arrays[f.Name] is int n) {
						if (ft.IsArray || ft != et && n > 0) FillArray(owner, f, at, n, e.arrayTypes.GetValueOrDefault(f.Name));
					} else if (ft.IsArray) FillArray(owner, f, at, (v as Array)?.Length ?? 0, null);
					else if (ft != et) f.SetValue(owner, Activator.CreateInstance(ft));
					else if (ft == typeof(GameObject) || ft == typeof(Transform) || !ft.IsAbstract && !filling.Contains(ft))
						f.SetValue(owner, Slot(ft, Child(at, f.Name)));
				}
			} finally {
				filling.Remove(type);
			}
		}
	}
}
