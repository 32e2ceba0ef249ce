/// <summary>
/// Single-bit values, so categories combine with bitwise OR; for example DIVER|GROW_EXP is 0x3.
/// </summary>
enum CHECK_CATEGORY
{
	DIVER = 0x1,
	GROW_EXP = 0x2,
	GROW_SKILL = 0x4,
	GROW_EVOLVE = 0x10,
	GROW_PARAM = 0x40
}
