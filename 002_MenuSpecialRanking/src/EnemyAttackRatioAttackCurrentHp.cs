/*
 * Deals damage equal to a percentage of the diver's current hit points: the parameter call stores
 * the owning enemy and the ratio, and the start call plays that enemy's attack effect and passes
 * the amount to the field.
 */
using UnityEngine;

/// <summary>敵の主回線攻撃時に現在HPの％分のダメージを与える敵の"技"</summary>
public class EnemyAttackRatioAttackCurrentHp : EnemyAttack
{
	#region フィールド変数
	/// <summary>攻撃対象となる敵のGUID</summary>
	private int enemyGUID;

	/// <summary>変動する比率ダメージ</summary>
	private int targetRatio;
	#endregion フィールド変数

	#region メソッド
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// 全員の敵にかける必要は無いので、発動時にかけるために記憶する(複数の敵に対応しているEnemyParamDataCSVを流用しているため)
		this.enemyGUID = enmy_guid;
		// Only a positive param replaces the ratio; otherwise the old value stays, which starts at
		// 0 and disables the attack.
		if (param > 0) this.targetRatio = param;
	}

	public override void SetEnemyAttackStart()
	{
		if (this.targetRatio <= 0) return;
		EnemyObject sp_Attack_Enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(this.enemyGUID);
		if (null != sp_Attack_Enemy)
		{
			if (sp_Attack_Enemy.enemy_disp != null) sp_Attack_Enemy.enemy_disp.StartAttackEffect();
			float diverAppendPower = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
			// hp / (100 / ratio) equals hp * ratio / 100, truncated: 1234 HP at ratio 10 gives
			// 123.4, so 123 damage.
			int ratiodamage = (int)(diverAppendPower / (100f / this.targetRatio));	// 何を持って1％とするか、思いついた数式こんな感じ
			SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLifeForRatio(SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(this.enemyGUID), ratiodamage, sp_Attack_Enemy.Element);
		}
	}
	#endregion メソッド
}
