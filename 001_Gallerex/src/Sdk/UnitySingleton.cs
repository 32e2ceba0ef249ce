using UnityEngine;

namespace Gallerex.Sdk.Util
{
	// The one T of the game: found, or made on a kept object of its own.
	public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance {
			get {
				if (instance == null) {
					instance = (T)FindObjectOfType(typeof(T));
				}
				if (instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
				return instance;
			}
		}

		// The singletons' error log: any number of parts, joined.
		protected static class Debug
		{
			public static void LogError(params object[] message)
			{
				UnityEngine.Debug.LogError(string.Join(" ", message));
			}
		}
	}
}
