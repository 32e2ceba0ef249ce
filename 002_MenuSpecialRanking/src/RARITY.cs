// Diver rarity, 0-based like DiversData.DiverData.rarity.
public enum RARITY
{
	NORMAL = 0,
	SILVER,
	GOLD,
	PLATINUM,
	BLACK,
	TITANIUM,
}
