/*
 * Each constant is the int value of a SUB_MENU entry, fixed at compile time so code can switch on
 * int screen ids. DIVER_LIST reuses the party select screen.
 */
namespace DIVER
{
	// Screen ids (SUB_MENU values) of the power-up flow.
	public static class MENU
	{
		public const int DIVER_LIST = (int)SUB_MENU.PARTY_SELECT;
		public const int POWER_UP_BASE = (int)SUB_MENU.POWERUP_BASE_SELECT;
		public const int POWER_UP = (int)SUB_MENU.POWERUP_CHECK;
		public const int POWER_UP_MATERIAL = (int)SUB_MENU.POWERUP_MATERIAL_SELECT;
		public const int POWER_UP_GO = (int)SUB_MENU.POWERUP_EVENT;
		public const int POWER_UP_RESULT = (int)SUB_MENU.POWERUP_RESULT;
		public const int DIVERS_PARAM_POWER_UP = (int)SUB_MENU.POWERUP_CHECK_PARAM;
	}
}
