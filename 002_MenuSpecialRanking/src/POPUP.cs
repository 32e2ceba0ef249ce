/*
 * Popup kinds numbered from SORT=1 up to MISSION_DETAIL=15, so the default zero matches no member.
 */
using UnityEngine;

public enum POPUP {
	SORT = 1,
	GACHA,
	PROFILE,
	COMMON_1BTN,
	COMMON_2BTN,
	COMMON_3BTN,
	PLAYER_PROFILE,
	FRIEND_SORT,
	COMMON_1BTN_SMALL,
	COMMON_2BTN_SMALL,
	WEBVIEW,
	UNI_WEBVIEW,
	GRADEUP,
	SEASON_CHANGE,
	MISSION_DETAIL
}
