public static class Def
{
	// gacha_type of the gacha list (NORMAL and RARE as GachaRoot.GACHA_TYPE).
	public enum GACHA_TYPE { NORMAL = 1, RARE = 2, STEP = 7 }
}
