// Stand-in for Metaps Analytics (MetapsAnalyticsScript): tracks nothing and shows no interstitial.
using System;

public class MetapsAnalyticsScript
{
	public static event Action<int> onShowNotPossible;

	public static void SetLogEnabled(bool enabled) { }
	public static void SetUserProfile(string key, string value) { }
	public static void SetAttribute(string key, string value) { }
	public static void TrackEvent(string category, string name) { }
	public static void TrackEvent(string category, string name, int value) { }
	public static void TrackPurchase(string productId, double price, string currencyCode) { }

	public class Interstitial
	{
		public Interstitial(string spotId, string name) { }
		public void Load() { }
		public static void Show() { }
	}
}
