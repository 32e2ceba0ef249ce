/// <summary>
/// Sort keys run consecutively from 0x0 to 0xA, with NONE as the zero default.
/// </summary>
public enum FSORT_ID
{
	NONE = 0x0,
	GETORDER = 0x1,
	ATTRIBUTE = 0x2,
	LEVEL = 0x3,
	COST = 0x4,
	HP = 0x5,
	ATK = 0x6,
	RARITY = 0x7,
	HEAL = 0x8,
	LASTPLAY = 0x9,
	PLAYERRANK = 0xA
}
