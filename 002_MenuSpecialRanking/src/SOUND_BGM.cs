/// <summary>
/// Holds the menu background music number, 1.
/// </summary>
public static class SOUND_BGM
{
	public const int MENU = 1;
}
