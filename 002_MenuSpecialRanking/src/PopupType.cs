// Popup ids (POPUP values) of the friend screens.
public static class PopupType
{
	public const int COMMON_OK = (int)POPUP.COMMON_1BTN;
	public const int FRIEND_LIST_OVER = (int)POPUP.COMMON_1BTN;
	public const int FRIEND_SORT_CRITERIA = (int)POPUP.FRIEND_SORT;
	public const int WITHDRAWAL_CONFIRMATION = (int)POPUP.COMMON_2BTN_SMALL;
	public const int WEBVIEW = (int)POPUP.WEBVIEW;
}
