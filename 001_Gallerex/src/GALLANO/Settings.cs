/*
 * Static SDK configuration: Initialize sets the id, user and environment and creates the host. All
 * other fields keep their defaults, such as the 30-second timeout, until the game sets them.
 */
using UnityEngine;

namespace Gallerex.GALLANO
{
	public class Settings
	{
		public static int AppID;
		public static string AppUID;
		public static ENV_TYPE EnvType;
		public static bool IsNetworkDebug;
		public static float NetworkTimeOut = 30f;
		public static int CurrentAppVersion;
		public static int marketType;
		public static bool DebugPurchase;

		private Settings()
		{
		}

		public static void Initialize(int appId, string appUid, RuntimePlatform platform, ENV_TYPE envType)
		{
			AppID = appId;
			AppUID = appUid;
			EnvType = envType;
			GallerexEventManager.Create();
		}
	}
}
