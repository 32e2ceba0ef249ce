/*
 * Base type for enemy attacks: every hook is an empty virtual method and every bool query returns
 * false, so a subclass overrides only the steps it needs. getBlock gives subclasses the block at a
 * cell of the shared field grid, read through the GameSystem singleton.
 */
using UnityEngine;

public class EnemyAttack
{
	protected bool b_done = false;

	public EnemyAttack()
	{
	}

	~EnemyAttack()
	{
	}

	public virtual void Init()
	{
	}

	public virtual void Reset()
	{
	}

	public virtual void update()
	{
	}

	public virtual void AddTurn(int turn)
	{
	}

	public virtual void Cancel( int num )
	{
	}

	public virtual void CheckBlockDelete(int x,int y)
	{
	}

	public virtual void CheckBlockDeleteBySkill(int x,int y)
	{
	}

	public virtual void ReleaseAttackBlock(int x,int y)
	{
	}

	public virtual void SetEnemyAttack(int x,int y, int enemy_guid)
	{
	}

	public virtual void CheckFieldBottom( int x, int y )
	{
	}

	public virtual void SetEnemyAttackParam( int param, string param_str, ELEMENT elem, int enmy_guid)
	{
	}

	public virtual void SetEnemyAttackStart()
	{
	}

	public virtual void SetEnemyAttackEnd()
	{
	}

	protected BlockObject getBlock( int x, int y )
	{
		// Indexes fieldBlocks directly with no range check, so callers must pass coordinates
		// inside the grid.
		return SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
	}

	public virtual void BindObject()
	{
	}

	public virtual void UnbindObject()
	{
	}

	public virtual bool UpdateField()
	{
		return false;
	}

	public virtual bool UpdateFieldAfter()
	{
		return false;
	}

	public virtual void EndField()
	{
	}

	public virtual void Restore(BlockObject block, int x, int y)
	{
	}

	public virtual void Restore()
	{
	}

	public virtual bool IsChangeField()
	{
		return false;
	}

};
