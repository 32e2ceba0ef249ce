/// <summary>
/// 敵の攻撃 ブロック色の反転
/// </summary>
public class EnemyAttackInverseColor : EnemyAttack
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public EnemyAttackInverseColor()
    {
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 色反転で呼ばれるコールバック
    /// </summary>
    /// <param name="param">対象ブロックの座標</param>
    private void cbChangeInverse(int param)
    {
        // The single int parameter carries both coordinates, packed by PackedXY in setAttackBlock.
        int x = BlockObject.UnPackedX(param);
        int y = BlockObject.UnPackedY(param);
        SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock(x, y);
        ELEMENT elem
            = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].getElement();
        // The block's color is read when the event fires, not when it was scheduled, and is then
        // replaced by its inverse.
        elem = ElementUtil.Inverse(elem);
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, false);
        SoundManager.Instance.PlaySE("EneSkill_changedust", 0);
    }

    /// <summary>
    /// 反転対象ブロックを設定
    /// </summary>
    /// <param name="block"></param>
    private void setAttackBlock(BlockObject block)
    {
        // Only normal blocks are scheduled; any other block is left alone.
        if (!block.IsNormal())
        {
            return;
        }

        // Passes the packed coordinates to cbChangeInverse with a delay of 16 and true as the last
        // argument.
        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(
            cbChangeInverse,
            block.PackedXY(),
            16,
            true);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ブロック配置時、敵攻撃配置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="enemy_guid"></param>
    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        // enemy_guid is not used; every targeted block is treated the same way.
        BlockObject block = getBlock(x, y);

        setAttackBlock(block);
    }
};
