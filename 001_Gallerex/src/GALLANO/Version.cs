/*
 * CheckUpdate caches the market URL and release version, then reports a display type. GetMarketURL
 * and IsReleased read those cached statics, so they reflect the server only after a successful
 * CheckUpdate.
 */
using System;
using Gallerex.Impl;

namespace Gallerex.GALLANO
{
	public class Version
	{
		private static string marketURL;
		private static long releaseVersion;

		private Version()
		{
		}

		// The market's version against Settings.CurrentAppVersion: an older app gets the reply's display type, a newer one is not yet released.
		public static void CheckUpdate(Action<int> success, Action<long> failed)
		{
			string url = String.Format(ENV.GET_APP_VERSION_URL, ENV.getBaseURL(), Settings.AppID, Settings.marketType);
			ApiResponse.Request(url, null, (data) => {
				marketURL = (string)data["market_url"];
				releaseVersion = (long)data["release_version"];
				int displayType = (int)(long)data["display_type"];
				// Example: with app version 12 and release 10, a reply of UPDATE (1) becomes NONE
				// (0), while SHUTDOWN (3) stays 3.
				if (Settings.CurrentAppVersion >= releaseVersion && displayType != VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_SHUTDOWN) {
					displayType = VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_NONE;
				}
				success(displayType);
			}, failed);
		}

		public static string GetMarketURL()
		{
			return marketURL;
		}

		public static bool IsReleased()
		{
			return Settings.CurrentAppVersion <= releaseVersion;
		}
	}
}
