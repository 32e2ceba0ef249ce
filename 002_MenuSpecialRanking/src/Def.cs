public static class Def
{
	// gacha_type of the gacha list (NORMAL and RARE as GachaRoot.GACHA_TYPE).
	public enum GACHA_TYPE { NORMAL = (int)GachaRoot.GACHA_TYPE.NORMAL, RARE = (int)GachaRoot.GACHA_TYPE.RARE, STEP = 7 }
}
