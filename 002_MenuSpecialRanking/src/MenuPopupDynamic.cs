// Popups that screens build at run time; the values are POPUP ids.
public static class MenuPopupDynamic
{
	public enum POP_DYNAMIC_TYPE
	{
		DISPPLAY_DIVER_SORT_POPUP = 1,
	}
}
