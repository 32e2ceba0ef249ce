/// <summary>
/// Two ranking groups: MASTERS at 0, which is the default, and MINOR at 1.
/// </summary>
public enum RankingCategory{
	MASTERS = 0,
	MINOR
}
