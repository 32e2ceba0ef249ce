/// <summary>
/// Goddess constants; SealTurn is defined as Turn, so both equal 3 and change together.
/// </summary>
public static class Goddess
{
	public const int Turn = 3;

	public const int SealTurn = Turn;

	public const int MAX_CONTINUE_COUNT = 18;
}
