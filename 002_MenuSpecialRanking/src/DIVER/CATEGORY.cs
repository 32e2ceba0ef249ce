namespace DIVER
{
	// Bits of MenuUtil.isDiverCategory: 1 is the "diver" category.
	public enum CATEGORY
	{
		BATTLE = 1,
	}
}
