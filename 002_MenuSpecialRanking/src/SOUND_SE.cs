public static class SOUND_SE
{
	// Tags of PlaySE(string, int).
	public const string MENU = "Menu", RESULT = "Result";
}
