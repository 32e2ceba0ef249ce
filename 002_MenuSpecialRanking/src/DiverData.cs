/// <summary>
/// Shared constants: ID sentinel values, over-dive limits and cumulative bonus thresholds, party
/// size, and a nested set of category key strings.
/// </summary>
public class DiverDefine
{
	public const int		ID_Invalid				= -1;		// idの無効値
	public const int		ID_Empty				= 0;		// idの未使用値
	public const int		MAX_OVER_DIVE			= 99;		// 旧旧来(Ver.3.0以前)やり込みアイテム保有量の最大値
	public const int		TOTAL_OVER_DIVE_BONUS1	= 5;		// やり込みボーナスの節目1
	public const int		TOTAL_OVER_DIVE_BONUS2	= 20;		// やり込みボーナスの節目2
	public const int		TOTAL_OVER_DIVE_BONUS3	= 80;		// やり込みボーナスの節目3
	public const int		TOTAL_OVER_DIVE_BONUS4	= 200;		// やり込みボーナスの節目4

	public const	int		MAX_PARTY_MEMBERS		= 4;		// パーティメンバのMAX数

	public class Category
	{
		public const string	DIVER			= "diver";			// コレクション図鑑区分
		public const string GROW_EXP		= "grow_exp";		// 経験値の育成
		public const string GROW_SKILL		= "grow_skill";		// スキルの育成
		public const string	GROW_EVOLVE		= "grow_evolve";	// 進化による育成
		public const string GROW_PARAM		= "grow_param";		// パラメータの上限値アップ
	}
}
/// <summary>
/// Maps true and false onto the integers 1 and 0 for values kept as ints.
/// </summary>
internal class BOOLEAN {
	public const int FALSE	= 0;
	public const int TRUE	= 1;
}
