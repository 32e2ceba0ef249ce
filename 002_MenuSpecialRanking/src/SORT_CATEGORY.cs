/// <summary>
/// Sort categories from ALL at 0 to PARAM at 5, unlike the filters, which start at 1.
/// </summary>
public enum SORT_CATEGORY
{
	ALL = 0,
	DIVER,
	RAINFORCE,
	EVOLVE,
	SKILL,
	PARAM
}
