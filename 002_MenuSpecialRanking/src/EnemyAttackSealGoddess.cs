/*
 * Seals the goddess for a number of turns. SetEnemyAttackStart applies the SealGoddess condition
 * with a fresh count and hides the goddess, UpdateField counts down on each call while the
 * condition holds, and Restore applies the condition again when turns remain.
 */
using UnityEngine;

/// <summary>
/// 女神"封印"を発生させる敵の"技"
/// </summary>
public class EnemyAttackSealGoddess : EnemyAttack
{
	#region フィールド変数
	/// <summary>ターン表示ラベル</summary>
	private UILabel labelTurn;

	/// <summary>女神封印ターン</summary>
	private int sealTurn = 3;

	/// <summary>設定された女神封印ターン</summary>
	private int sealTurnConfig = 3;
	#endregion フィールド変数


	#region プロパティ
	/// <summary>女神封印ターン数</summary>
	public int SealTurn
	{
		get { return sealTurn; }
		set { sealTurn = value; }
	}
	#endregion プロパティ


	#region メソッド
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// csvから値設定
		this.sealTurn = (param == 0) ? this.sealTurn : param;
		this.sealTurnConfig = (param == 0) ? this.sealTurnConfig : param;
	}

	public override void SetEnemyAttackStart()
	{
		// 女神封印状態にする。
		DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		diverManager.AddPlayerCondition(DiverManager.PlayerCondition.SealGoddess);
		// The countdown restarts from the configured value, so sealing again resets the remaining
		// turns instead of adding to them.
		this.sealTurn = this.sealTurnConfig;
		diverManager.SetSealTurnCount(this.sealTurn);

		// 女神表示を消す。
		SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.isSequenceStop = true;
		// isSequenceStop holds the goddess sequence until the disappear animation ends and its
		// callback clears the flag.
		SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.Disappear(()=>
			{
				// 演出が終わったらシーケンスやターン処理を動かす
				SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.isSequenceStop = false;
			}
		);

	}

	// ターン終了時に残り時間推移
	public override bool UpdateField()
	{
		DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		if (diverManager.IsCondition(DiverManager.PlayerCondition.SealGoddess))
		{
			// 女神封印状態中は残りターン数を減らす。
			this.sealTurn--;
			// With 3 turns, the first two calls leave 2 and 1 and update the shown count, and the
			// third reaches 0 and lifts the seal.
			if (0 >= this.sealTurn)
			{
				diverManager.RemovePlayerCondition(DiverManager.PlayerCondition.SealGoddess);
			}
			else
			{
				diverManager.SetSealTurnCount(this.sealTurn);
			}
		}

		// Always false; this attack reports no field change.
		return false;
	}

	// リストア処理
	override public void Restore()
	{
		// The condition is restored only while turns remain.
		if (this.sealTurn > 0)
		{
			DiverManager diverManager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			diverManager.AddPlayerCondition(DiverManager.PlayerCondition.SealGoddess);
			diverManager.SetSealTurnCount(this.sealTurn);
		}

	}
	#endregion メソッド
}
