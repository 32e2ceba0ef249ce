/// <summary>
/// Holds the board size in blocks and result codes; SUCCESS is 1 and the listed failures are
/// negative.
/// </summary>
public class GlobalDefine
{
	// Board size in blocks.
	public const int fieldX = 7;
	public const int fieldY = 8;

	public enum ResultCode
	{
		SUCCESS = 1,
		INVITEREGIST_LACK_CLEAR_STAGE = -1331,
		INVITEREGIST_NOT_EXIST_INVITE_MASTER = -1332,
		SELFINVITE = -9999,
		BUY_SHOP_ITEM_FAILED_UNFINISHED_PURCHASING_STEPS = -9112,
	}
}
