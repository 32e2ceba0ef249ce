public static class MenuBackground
{
	// Wait (frames) of ChangeMenu for screens over the menu background; the default wait.
	public const int BACKGROUND = 20;
}
