// Stand-in for UnityEngine.Animator: keeps its parameters; the states it reports come from assets.txt
// ("animator OBJNAME: param=value -> Layer.state"), nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		int stateHash;

		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value) => Set(name, value, value ? "true" : "false");
		public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
		public bool GetBool(int id) => parameters.TryGetValue(NameOf(id), out object v) && v is bool b && b;
		public void SetInteger(string name, int value) => Set(name, value, value.ToString());
		public void SetInteger(int id, int value) => SetInteger(NameOf(id), value);
		/// <summary>
		/// The trigger stays stored as true and is never reset, while Unity clears a trigger once a
		/// transition consumes it.
		/// </summary>
		public void SetTrigger(string name) => Set(name, true, null);
		public void SetTrigger(int id) => SetTrigger(NameOf(id));
		public void Play(string stateName) => stateHash = StringToHash(stateName);

		/// <summary>
		/// layerIndex is ignored, so every layer reports the one state last set; Unity keeps a
		/// separate current state for each layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(stateHash);

		void Set(string name, object value, string text)
		{
			parameters[name] = value;
			foreach (Assets.AnimRule r in Assets.AnimatorRules(gameObject.name))
				if (r.param == name && (r.value == null || r.value == text)) stateHash = StringToHash(r.state);
		}

		string NameOf(int id)
		{
			foreach (string n in parameters.Keys)
				if (StringToHash(n) == id) return n;
			foreach (Assets.AnimRule r in Assets.AnimatorRules(gameObject.name))
				if (StringToHash(r.param) == id) return r.param;
			return id.ToString();
		}

		// FNV-1a: fixed and deterministic.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int hash) { nameHash = hash; }
		public int nameHash { get; }
	}
}
