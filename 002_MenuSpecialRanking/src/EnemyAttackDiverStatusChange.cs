using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 敵の攻撃 ダイバーの状態異常 (魅惑・睡眠の基底)。
/// 攻撃ごとに状態異常のないダイバーを１人選んで行動不能にし、敵ターンごとに count を減らして 0 で解除する。
/// </summary>
public class EnemyAttackDiverStatusChange : EnemyAttack
{
	public class BadStatusInfo
	{
		public int diver_index;
		public int count;
	}

	protected GameObject pfEffect;
	protected GameObject pfEffectGen;
	protected string applySEName;

	public List<BadStatusInfo> statusList = new List<BadStatusInfo>();
	int statusCount;

	DiverManager diverManager { get { return SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager; } }

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		statusCount = Mathf.Max(param, 1);
	}

	public override void SetEnemyAttackStart()
	{
		List<int> targets = new List<int>();
		for (int i = 0; i < diverManager.GetDiverNum(); ++i) {
			if (diverManager.Diver(i).Status == DiverObject.STATUS.ACTIVE && !statusList.Exists(s => s.diver_index == i)) {
				targets.Add(i);
			}
		}
		if (targets.Count <= 0) {
			return;
		}
		BadStatusInfo info = new BadStatusInfo();
		info.diver_index = targets[Random.Range(0, targets.Count)];
		info.count = statusCount;
		statusList.Add(info);
		setEffect(diverManager.Diver(info.diver_index), info);
		CountdownStatus(info);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(applySEName);
	}

	// 敵ターンごとのカウントダウン
	public override bool UpdateField()
	{
		if (b_done) {
			return false;
		}
		b_done = true;
		for (int i = statusList.Count - 1; i >= 0; --i) {
			BadStatusInfo info = statusList[i];
			if (--info.count <= 0) {
				release(info);
			} else {
				CountdownStatus(info);
			}
		}
		return false;
	}

	public override void EndField()
	{
		b_done = false;
	}

	// ダメージを受けたときなど、すべて解除
	public void Cancel()
	{
		Cancel(0);
	}

	// num 人解除 (0 はすべて)
	public override void Cancel(int num)
	{
		if (num <= 0) {
			num = statusList.Count;
		}
		while (0 < num-- && statusList.Count > 0) {
			release(statusList[0]);
		}
	}

	public override void Restore()
	{
		foreach (BadStatusInfo info in statusList) {
			setEffect(diverManager.Diver(info.diver_index), info);
			CountdownStatus(info);
		}
	}

	// 状態異常の見た目とロック
	protected virtual void setEffect(DiverObject diver, BadStatusInfo info)
	{
		GameObject iconObject = diver.GetFaceIconObject();
		diver.StatusEffect = NGUITools.AddChild(iconObject, pfEffect);
		diver.Status = DiverObject.STATUS.LOCK;
		NGUITools.AddChild(iconObject, pfEffectGen);
	}

	protected virtual void CountdownStatus(BadStatusInfo info)
	{
	}

	void release(BadStatusInfo info)
	{
		statusList.Remove(info);
		DiverObject diver = diverManager.Diver(info.diver_index);
		if (diver.StatusEffect != null) {
			GameObject.Destroy(diver.StatusEffect);
			diver.StatusEffect = null;
		}
		diver.Status = DiverObject.STATUS.ACTIVE;
		diver.SetStatusClearEffect();
	}
}
