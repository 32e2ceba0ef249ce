// Stand-in for the Tapjoy SDK (TapjoyUnity): never connected; every call does nothing.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static bool IsConnected { get { return false; } }
		public static void SetDebugEnabled(bool enable) { }
		public static void SetAppDataVersion(string version) { }
		public static void SetUserID(string userId) { }
		public static void SetUserLevel(int level) { }
		public static void SetUserFriendCount(int count) { }
		public static void SetUserCohortVariable(int index, string value) { }
		public static void TrackEvent(string name, long value) { }
		public static void TrackEvent(string category, string name, long value) { }
		public static void TrackPurchase(string productId, string currencyCode, double productPrice) { }
	}

	public class TJPlacement
	{
		/// <summary>
		/// These events are never raised here, since RequestContent does nothing; the Tapjoy SDK
		/// raises them when a placement request finishes.
		/// </summary>
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;

		string name;

		// Not connected, so there is no placement.
		public static TJPlacement CreatePlacement(string name) { return null; }

		public string GetName() { return name; }
		public void RequestContent() { }
		public bool IsContentReady() { return false; }
		public bool IsContentAvailable() { return false; }
		public void ShowContent() { }
	}
}
