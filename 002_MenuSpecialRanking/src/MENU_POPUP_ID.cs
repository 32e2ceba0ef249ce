// Popup ids (POPUP values) of the menu list screen.
public enum MENU_POPUP_ID
{
	GENERIC02 = (int)POPUP.COMMON_1BTN,
	WEBVIEW = (int)POPUP.WEBVIEW,
	FB_WEBVIEW = (int)POPUP.UNI_WEBVIEW,
}
