/// <summary>
/// Holds the const BADGE_MAX of 99, which is inlined into every place that uses it.
/// </summary>
public static class Constant
{
	public const int BADGE_MAX = 99;
}
