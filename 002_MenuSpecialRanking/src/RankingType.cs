/// <summary>
/// Ranking kinds numbered 1 to 4, with NONE at 0 as the default.
/// </summary>
public enum RankingType {
	NONE		= 0,	// なし
	EIGHTEEN	= 1,
	ELEMENT		= 2,
	SPEED		= 3,
	TREASURE	= 4,
}
