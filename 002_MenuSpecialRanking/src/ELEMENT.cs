/// <summary>
/// Colours take 0–5, then MULTI is 6, MULTI2 and NUM are 7, and GEM is 10; enemy values restart at
/// 100, so ENEMY_SP equals E_WITCH and MAX is 103.
/// </summary>
public enum ELEMENT {
	NONE		= -1,
	WHITE		= 0x0,
	RED			= 0x1,
	BLUE		= 0x2,
	GREEN		= 0x3,
	PURPLE		= 0x4,
	LIFE		= 0x5,	// 回復属性

	MULTI,
	MULTI2,

	ANY,	// 何でもアリ
	LOCK,
	GEM,

	NUM = MULTI2,

	ENEMY_SP = 100, 
	E_WITCH = 100,	// 魔女属性
	E_HEAVY,		// 重装属性
	E_METEO,		// 海星属性

	MAX
}
