/*
 * Enemy attack subclass whose constructor, finalizer and update all do nothing.
 */
using UnityEngine;

public class EnemyAttackDirectAttack : EnemyAttack {

	public EnemyAttackDirectAttack()
	{
	}
	~EnemyAttackDirectAttack()
	{
	}

	public override void update()
	{

	}
}
