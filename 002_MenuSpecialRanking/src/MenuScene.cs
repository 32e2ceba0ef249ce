public static class MenuScene
{
	// Screen ids (SUB_MENU) and popup ids (POPUP) of the menu.
	public enum ID
	{
		PLAY = (int)SUB_MENU.MAP_SELECT,
		TEAM = (int)SUB_MENU.PARTY_SELECT,
		GACHA = (int)SUB_MENU.GACHA_ROOT,
		FRIEND = (int)SUB_MENU.FRIEND_ROOT,
		FRIENDINVITE = (int)SUB_MENU.FRIEND_INVITE,
		SHOP = (int)SUB_MENU.SHOP_ROOT,
		HOME = (int)SUB_MENU.HOME_ROOT,
		OPTION = (int)SUB_MENU.MENU_SELECT,
		COMMON_POPUP_1BTN = (int)POPUP.COMMON_1BTN,
	}
}
