/*
 * Sets up a diver status attack: the constructor supplies the effect prefabs and start sound used
 * by EnemyAttackDiverStatusChange, and each countdown writes the remaining count onto the diver's
 * status effect label.
 */
using UnityEngine;

/// <summary>
/// 魅惑効果
/// </summary>
public class EnemyAttackCharm : EnemyAttackDiverStatusChange
{
	/// <summary>
	/// 構築
	/// </summary>
	public EnemyAttackCharm()
	{
		pfEffectGen = Resources.Load("INGame/FX_DM_Charm") as GameObject;
		pfEffect = Resources.Load("INGame/FX_Status_Charm_01") as GameObject;
		applySEName = "charm_start";
	}

	/// <summary>
	/// 破棄
	/// </summary>
	~EnemyAttackCharm() { }

	/// <summary>
	/// ステータスカウントダウンを行う
	/// </summary>
	protected override void CountdownStatus(BadStatusInfo info)
	{
		// 表示数字を更新
		DiverManager man = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		DiverObject diver = man.Diver(info.diver_index);

		// A diver with no status effect object gets no label update.
		if (diver.StatusEffect != null)
		{
			MenuUtil.LabelText(diver.StatusEffect, "03_chain/count_label", info.count.ToString(), false);
		}
	}
}
