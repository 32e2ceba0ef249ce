/// <summary>
/// Rarity filters are offset from their names: ONE is 2, SIX is 7 and COUNT is 8.
/// </summary>
public enum FILTER_RARITY
{
	ALL = 1,
	ONE,
	TWO,
	THREE,
	FOUR,
	FIVE,
	SIX,
	COUNT
}
