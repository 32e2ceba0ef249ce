// Stand-in for UnityEngine.MonoBehaviour, Coroutine and the yield instructions: coroutines and Invoke timers run by EngineLoop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, 1) ?? EngineLoop.FindMethod(GetType(), methodName, 0);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.method == methodName);
		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, c => c == routine);

		public void Invoke(string methodName, float time) => EngineLoop.invokes.Add(new EngineLoop.Timer { owner = this, method = methodName, at = Time.time + time });
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			EngineLoop.invokes.Add(new EngineLoop.Timer { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		public void CancelInvoke() => EngineLoop.invokes.RemoveAll(t => t.owner == (object)this);
		public bool IsInvoking() => EngineLoop.invokes.Exists(t => t.owner == (object)this);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal float waitUntil;
		internal int stepFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
	}

	public sealed class WaitWhile
	{
		internal readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
	}
}
