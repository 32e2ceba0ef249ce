/// <summary>
/// バトル中の敵１体
/// </summary>
public class EnemyObject
{
	public int GUID;
	public int EnemyID;
	public EnemiesData.EnemyData data;
	public int Hitpoint;
	public int MaxHitpoint;
	public ELEMENT Element { get; set; }
	public int ImageID;
	public bool IsElementSpriteUpdate = true;
	public EnemyDispObject enemy_disp;

	// 行動テーブルの進み (blockTurn は何ターン目か、0 は出現したターン)
	public MapData.ActionTable actionTable;
	public int blockIndex;
	public int blockTurn;
	public int loopCount;
	public int turnTotal;

	// ダイバーの毒
	public int poisonTurn;
	public int poisonDmg;
	public int poisonRate;

	public int DustAttack { get { return data.dustAttack; } }

	public bool isNoHp()
	{
		return Hitpoint <= 0;
	}

	// 出現してからのターン数 (0 は最初のターン)
	public int GetActionBlockTurnTotal()
	{
		return turnTotal;
	}
}
