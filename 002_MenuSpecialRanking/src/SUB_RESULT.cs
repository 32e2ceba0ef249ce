// リザルトやイベント戦闘でポップアップする場合
public enum SUB_RESULT{
	/// <summary>
	/// NONE is -1, so the first real entry REPORT is 0 and GET_LUCK_GIFT is 8.
	/// </summary>
	NONE = -1,
	REPORT,
	DIVER_REPORT,
	FRIEND_REGIST,
	GET_PIECE,
	GET_GIFT,
	GET_DIVER,
	GET_COMP,
	SCORE,
	GET_LUCK_GIFT,
}
