/*
 * Turns a dust-element block at a grid cell into an enemy attack block: SetEnemyAttack checks the
 * element, tags the block with the enemy's guid, marks it through setAttackBlock, then stores the
 * enemy's power and element on it and adds it to the field's enemy attack block list.
 */
using UnityEngine;

public class EnemyAttackDustAttack : EnemyAttack
{
	public EnemyAttackDustAttack() {
	}
	~EnemyAttackDustAttack() {
	}

	public override void update()
	{

	}

	void setAttackBlock( BlockObject block )
	{
		block.ClearEffect();
        block.Set( BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK );
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_dustheel_move");
	}

	public override void SetEnemyAttack( int x, int y, int enemy_guid )
	{
		BlockObject block = getBlock( x, y );
        // A cell that is not dust is left unchanged, so nothing is tagged or queued.
        if (ElementUtil.IsDust(block.getElement()) == false)
        {
            return;
        }

        block.enemy_guid = enemy_guid;
		setAttackBlock( block );
        if (block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK))
        {
            block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower(enemy_guid);
            block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
            SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
        }
	}
}
