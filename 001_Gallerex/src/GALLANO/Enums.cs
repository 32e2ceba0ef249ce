/*
 * Shared enumerations and int constants for environments, platforms, purchase state, product group
 * kinds and update prompts.
 */
namespace Gallerex.GALLANO
{
	public enum ENV_TYPE
	{
		SAND,
		TRIAL,
		EXPO,
		PRODUCTION,
		/// <summary>
		/// DEVELOP has the same value as SAND, so the two compare equal.
		/// </summary>
		DEVELOP = SAND,
	}

	public enum PlatformID
	{
		FACEBOOK = 1,
		Facebook = FACEBOOK,
	}

	public enum TransactionStatus
	{
		NONE = 0,
		/// <summary>
		/// PURCHASING is the only state that Bank.ContinuePurchase resumes.
		/// </summary>
		PURCHASING = 1,
	}
}

namespace Gallerex.GALLANO
{
	public enum GROUP_TYPE
	{
		NONE = 0,
		FIRST = 1,
		ONE_TIME = FIRST,
		PERIOD = 2,
		ANYTIME = PERIOD,
		spesial = 3,
		evolution = 4,
		gem = 5,
	}

	public class VersionUpdateDisplayTypeSet
	{
		public const int UPDATE_DISPLAY_TYPE_NONE = 0;
		public const int UPDATE_DISPLAY_TYPE_UPDATE = 1;
		public const int UPDATE_DISPLAY_TYPE_UPDATE_RELEASE = 2;
		/// <summary>
		/// Version.CheckUpdate passes SHUTDOWN through even when the app is current.
		/// </summary>
		public const int UPDATE_DISPLAY_TYPE_SHUTDOWN = 3;
	}
}
