// Stand-in for UnityEngine.Component and Behaviour: the owner object, component look-ups, enabled (drives OnEnable/OnDisable).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, enableCalled, started;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	/// <summary>
	/// Unity's Behaviour also has isActiveAndEnabled; this stub offers only enabled.
	/// </summary>
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled {
			get => enabledFlag;
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (value) EngineLoop.Enable(this);
				else EngineLoop.Disable(this);
			}
		}
	}
}
