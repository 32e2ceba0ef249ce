// Stand-in for UnityEngine's Screen, SystemInfo, QualitySettings and the Android Java bridge (no Java here: calls do nothing).
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 640;
		public static int height => 1136;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => "stand-in";
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	// Calls reach no Java object: they return default values, and a blank object where an object is asked for,
	// so chained calls (activity.Call<AndroidJavaObject>(...).Call<string>(...)) give null and do not throw.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => Blank<T>();
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => Blank<T>();
		public T GetStatic<T>(string fieldName) => Blank<T>();
		public void Dispose() { }
		static T Blank<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
