// Stand-in for NGUI's EventDelegate: a callback, or a method on a target looked up by name (with the objects of its
// parameters as arguments, as the editor wires them); lists of them run in order.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Event callbacks in NGUI's style: a raw callback, or a parameterless void method found by name on
/// a target and its base types; static helpers set a list, add without duplicates, and run a list
/// in order, removing one-shot entries after they run. With parameters set, Execute calls the first
/// method of that name and parameter count, passing each parameter's obj itself; NGUI's Parameter
/// can instead pass a named field or property read from that object.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback ();

	[System.Serializable]
	public class Parameter
	{
		public Object obj;
		public Parameter (Object obj) { this.obj = obj; }
	}

	MonoBehaviour mTarget;
	string mMethodName;
	[System.NonSerialized] Callback mCachedCallback;
	public Parameter[] parameters;
	bool mRawDelegate;
	public bool oneShot = false;

	public EventDelegate (Callback call)
	{
		mCachedCallback = call;
		mRawDelegate = true;
	}

	public EventDelegate (MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }

	// The method is looked up on the target's type and its bases, whatever its access modifier.
	Callback Resolve ()
	{
		if (mCachedCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName)) {
			for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType) {
				MethodInfo mi = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if (mi != null && mi.ReturnType == typeof(void)) {
					mCachedCallback = (Callback)mi.CreateDelegate(typeof(Callback), mTarget);
					break;
				}
			}
		}
		return mCachedCallback;
	}

	public bool Execute ()
	{
		if (parameters != null && parameters.Length > 0 && mTarget) {
			for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType) {
				MethodInfo mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == mMethodName && m.GetParameters().Length == parameters.Length);
				if (mi == null) continue;
				mi.Invoke(mTarget, parameters.Select(p => (object)p.obj).ToArray());
				return true;
			}
			return false;
		}
		Callback call = Resolve();
		if (call == null || (!mRawDelegate && !mTarget)) return false;
		call();
		return true;
	}

	public override bool Equals (object obj)
	{
		if (obj == null) return mCachedCallback == null && mTarget == null;
		if (obj is Callback callback) return mRawDelegate && callback.Equals(mCachedCallback);
		if (obj is EventDelegate del) return mRawDelegate ? del.mRawDelegate && Equals(del.mCachedCallback, mCachedCallback) : mTarget == del.mTarget && mMethodName == del.mMethodName;
		return false;
	}

	public override int GetHashCode () { return 0; }

	static public void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ) {
			EventDelegate del = list[i];
			if (del != null) {
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) {
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	static public EventDelegate Set (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	static public EventDelegate Add (List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	static public EventDelegate Add (List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate del in list) {
			if (del != null && del.Equals(callback)) return del;
		}
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	static public void Add (List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	static public void Add (List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (ev.mRawDelegate || ev.target == null || string.IsNullOrEmpty(ev.methodName)) {
			Add(list, ev.mCachedCallback, oneShot);
		} else if (list != null) {
			foreach (EventDelegate del in list) {
				if (del != null && del.Equals(ev)) return;
			}
			EventDelegate copy = new EventDelegate(ev.target, ev.methodName);
			copy.oneShot = oneShot;
			list.Add(copy);
		}
	}
}
