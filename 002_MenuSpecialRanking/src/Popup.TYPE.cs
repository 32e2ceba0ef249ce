// Popup kinds passed to MenuSubRoot.OpenPopup; the values are POPUP ids.
public static class Popup
{
	public static class TYPE
	{
		public const int ONE_BUTTON = (int)POPUP.COMMON_1BTN;
	}
}
