// Screen ids the friend screens use; the values are SUB_MENU ids.
public static class MenuId
{
	// The friend sub-screens follow FRIEND: +1 list, +2 notices, +3 invite, +4 and +5 Facebook.
	public const int FRIEND = (int)SUB_MENU.FRIEND_ROOT;
	public const int HOME = (int)SUB_MENU.HOME_ROOT;

	// A screen id in its own type, for the ChangeMenu and IsMenuTask overloads.
	public enum MENU_ID
	{
	}
}
