/// <summary>
/// Exchange filters numbered 1 to 6, each with a string Alias; COUNT is 7 and has none.
/// </summary>
public enum FILTER_EXCHANGE
{
	[Alias("ms_filter_diver")]
	ALL = 1,
	[Alias("ms_filter_like")]
	LIKE,
	[Alias("ms_filter_rainforce")]
	RAINFORCE,
	[Alias("ms_filter_evolve")]
	EVOLVE,
	[Alias("ms_filter_skill")]
	SKILL,
	[Alias("ms_filter_param")]
	PARAM,
	COUNT
}
