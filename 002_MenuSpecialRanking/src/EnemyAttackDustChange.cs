/*
 * Schedules a normal block to turn into a purple block: setAttackBlock plays the dust-change
 * effect at the block's world position and a sound, then registers cbChangeDust as a field event,
 * passing the block's packed coordinates so the callback can unpack them and change that cell
 * later.
 */
using UnityEngine;

public class EnemyAttackDustChange : EnemyAttack {

	public EnemyAttackDustChange()
	{
	}
	~EnemyAttackDustChange()
	{
	}

	public override void update()
	{
	}

	void cbChangeDust(int param)
    {
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(BlockObject.UnPackedX(param), BlockObject.UnPackedY(param), ELEMENT.PURPLE, false);
	}

	void setAttackBlock( BlockObject block )
	{
		// Blocks that are not normal get no effect, no sound and no change.
		if (block.IsNormal() == false)
		{
			return;
		}

		int x = block.GetX();
		int y = block.GetY();

        Vector3 grid = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
        SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_CHANGE_DUST, grid, ELEMENT.WHITE);
        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(new GameFieldObject.callbackEvent(cbChangeDust), block.PackedXY(), 30, true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_changedust");
    }

	public override void SetEnemyAttack( int x, int y, int enemy_guid )
	{
		setAttackBlock (getBlock (x, y));
	}
}
