/*
 * Turns a dust-element block at a grid cell into an enemy heal block: SetEnemyAttack tags it with
 * the enemy's guid, sets the heal status, stores the enemy's heal amount as its power along with
 * the enemy's element, queues it in the field's enemy attack block list and posts a field event
 * without a callback.
 */
using UnityEngine;

public class EnemyAttackDustHeal : EnemyAttack
{
	public EnemyAttackDustHeal() {
	}
	~EnemyAttackDustHeal() {
	}

	public override void update()
	{

	}

	void setAttackBlock( BlockObject block )
	{
		if (block.getElement() != ELEMENT.PURPLE)
		{
			return;
		}

		block.ClearEffect();
        block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_dustheel_move");

	}

	public override void SetEnemyAttack( int x, int y, int enemy_guid )
	{
		BlockObject block = getBlock( x, y );
        // Only dust blocks are affected; any other element returns before the guid is written.
        if (ElementUtil.IsDust(block.getElement()) == false)
        {
            return;
        }
		block.enemy_guid = enemy_guid;

        // The status check keeps a block that is already a heal block from being queued a second
        // time.
        if (block != null && !block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL))
        {
            block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL);
            block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyHeal(enemy_guid);
            block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);

            SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, 15);
        }
	}
}
