/// <summary>
/// Element filters from ALL=1; their order differs from ELEMENT, where WHITE is 0.
/// </summary>
public enum FILTER_ELEMENT
{
	ALL = 1,
	RED,
	BLUE,
	GREEN,
	WHITE,
	PURPLE,
	COUNT
}
