/// <summary>
/// Filter kinds start at 99, so RARITY is 100 and CATEGORY is 101.
/// </summary>
public enum FILTER_TYPE
{
	ELEMENT = 99,
	RARITY,
	CATEGORY
}
