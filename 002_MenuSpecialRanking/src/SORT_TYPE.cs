/// <summary>
/// Sort keys with explicit values 1 to 12, so the default zero matches no member.
/// </summary>
public enum SORT_TYPE
{
	GETORDER = 1,
	USE = 2,
	ATTRIBUTE = 3,
	LEVEL = 4,
	RARITY = 5,
	OVERDIVE = 6,
	ATK = 7,
	HEAL = 8,
	HP = 9,
	TYPE = 10,
	EXPT = 11,
	ID = 12
}
