/// <summary>
/// Stage kinds valued 0 to 4, with Normal as the zero default.
/// </summary>
public enum StageType {
	Normal		= 0,
	Week	    = 1,
	Term		= 2,
	Ranking	    = 3,
	Substory	= 4,	// サブストーリー
}
