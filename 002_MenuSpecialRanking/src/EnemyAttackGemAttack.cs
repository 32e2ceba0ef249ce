/*
 * Turns the block at a grid cell, whatever its element, into an enemy attack block: SetEnemyAttack
 * tags it with the enemy guid, clears its effect and sets the attack status, then stores the
 * enemy's power and element, resets its break state and adds it to the field's enemy attack block
 * list.
 */
using UnityEngine;

public class EnemyAttackGemAttack : EnemyAttack {

	public EnemyAttackGemAttack()
	{
	}
	~EnemyAttackGemAttack()
	{
	}

	public override void update()
	{

	}

	void setAttackBlock( BlockObject block )
	{
		block.ClearEffect();
        block.Set(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_dustheel_move");
	}

	public override void SetEnemyAttack( int x, int y, int enemy_guid )
	{
		BlockObject block = getBlock( x, y );
        block.enemy_guid = enemy_guid;
		setAttackBlock( block );

        if (block != null && block.Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK))
        {
            block.enemy_power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower(enemy_guid);
            block.enemy_element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement(enemy_guid);
            block.ResetBreakBlock();
            SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
        }
	}
}
