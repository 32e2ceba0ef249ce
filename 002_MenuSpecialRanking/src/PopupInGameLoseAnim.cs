/*
 * Lose popup that holds itself in the static instance while alive and calls onShowComplete
 * showTime seconds after Start. Hide plays every tween on the tweenOnHide objects forward and
 * destroys the popup when the first one finishes.
 */
using System.Collections;
using UnityEngine;

public class PopupInGameLoseAnim : MonoBehaviour
{
	public static PopupInGameLoseAnim instance = null;

	[SerializeField]
	private UITweener[] tweenOnHide;

	[SerializeField]
	private int showTime = 2; //表示完了コールバックを呼ぶまでの時間（秒）

	private EventDelegate.Callback mOnShowComplete;
	public EventDelegate.Callback onShowComplete {
		get { return this.mOnShowComplete; }
		set { this.mOnShowComplete = value; }
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		// Only clears the static slot while it still points here, so a newer popup that set it in
		// Awake is not lost.
		if (instance == this) {
			instance = null;
		}
	}

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(this.showTime);

		if (this.onShowComplete != null) {
			this.onShowComplete.Invoke();
		}
	}

	public void Hide()
	{
		EventDelegate.Set(this.tweenOnHide[0].onFinished, () => { Destroy(this.gameObject); });
		foreach (var tween in this.tweenOnHide) {
			foreach (var t in tween.GetComponents<UITweener>()) {
				t.PlayForward();
			}
		}
	}
}
