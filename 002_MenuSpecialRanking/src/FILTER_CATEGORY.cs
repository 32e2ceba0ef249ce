/// <summary>
/// Filter categories numbered from ALL=1, so COUNT is 7, one past ETC.
/// </summary>
public enum FILTER_CATEGORY
{
	ALL = 1,
	RAINFORCE,
	GRADE,
	SKILL,
	PARAM,
	ETC,
	COUNT
}
