// Screen ids opened from the header's coin area; the values are SUB_MENU ids.
public static class MenuSubRootCoin
{
	public static class MENU_ID
	{
		public const int MISSION = (int)SUB_MENU.MENU_MISSION;
	}
}
