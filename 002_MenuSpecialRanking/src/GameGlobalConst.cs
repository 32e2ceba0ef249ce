public static class GameGlobalConst
{
	// Server item ids (ServerClientDB.ItemInfo.id); INVALID marks the gem row, which is no item.
	public enum ITEM_ID
	{
		INVALID = -1,
		ITEM_1 = 1001,	// AP recovery (RankingDetail)
		ITEM_2,
		ITEM_3,
		ITEM_4,			// continue (GameFieldObject)
		ITEM_5,
		ITEM_6,			// skill tickets (SkillPanelObject)
		ITEM_7,
		PIECE_NORMAL = 2001,
		PIECE_AQUA,
		PIECE_WATER,
		PIECE_FIRE,
		PIECE_FOREST,
		PIECE_VENUS,
		PIECE_JAPAN,
		PIECE_CHRISTMAS,
		PIECE_VALENTINE,
		PIECE_EASTER,
	}

	// icon_no values for SaveData.GetIcon*.
	public enum ICON_ID
	{
		GEM = (int)MainConstants.ICON_NO.DIAMOND,
		ITEM_SUPERPORTION = (int)MainConstants.ICON_NO.AP_DRINK,
		ITEM_DIVER_FRAME = (int)MainConstants.ICON_NO.CARD_EXTEND,
		ITEM_PERSONALITY_REROLL = (int)MainConstants.ICON_NO.SKILL_CHARGE,
		ITEM_PIECE_W_RATE_UP = (int)MainConstants.ICON_NO.SKILLTICKET_ALL,
	}
}
