/*
 * Shows a two-button in-game popup whose tweens all play forward from their start when it appears.
 * Callers fill the title and message with SetText, relabel the buttons with SetupButtonText and
 * wire clicks with SetCallback or SetCallbackWithoutClose. A button that closes the popup goes
 * through Close. Close plays the chosen sound, clears both buttons' click lists and runs the
 * tweens in reverse. It destroys the GameObject when the first tween finishes, calling the
 * caller's callback just before. With no tweens, the callback runs and the object is destroyed at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// インゲーム中に発生する横並び2ボタンのポップアップウィンドウ
/// </summary>
public class PopupInGame2Btn : MonoBehaviour {

	/// <summary>
	/// 閉じるときの効果音
	/// </summary>
	public enum CloseSe
	{
		None,
		Ok,
		Ng,
	}

	#region Serialize

	/// <summary>
	/// Yesボタン
	/// </summary>
	[SerializeField]
	protected UIButton buttonYes;
	/// <summary>
	/// Noボタン
	/// </summary>
	[SerializeField]
	protected UIButton buttonNo;

	/// <summary>
	/// タイトルのラベル
	/// </summary>
	[SerializeField]
	protected UILabel labelTitle;

	/// <summary>
	/// メッセージのラベル
	/// </summary>
	[SerializeField]
	protected UILabel labelMessage;

	/// <summary>
	/// 表示時と閉じる時に再生するトゥイーン
	/// </summary>
	[SerializeField]
	protected List<UITweener> tweens = new List<UITweener>();

	#endregion

	/// <summary>
	/// ResetToBeginning before PlayForward makes every tween start from its first frame, even if it
	/// had already played.
	/// </summary>
	protected virtual void Start()
	{
		if (this.tweens.Any()) {
			foreach (var tween in this.tweens) {
				tween.ResetToBeginning();
				tween.PlayForward();
			}
		}
	}

	/// <summary>
	/// まど閉じる
	/// </summary>
	/// <param name="onClose">閉じ切ったら呼ぶコールバック</param>
	/// <param name="seClose">閉じるときの効果音</param>
	private void Close(EventDelegate.Callback onClose = null, CloseSe seClose = CloseSe.None)
	{
		switch (seClose) {
		case CloseSe.Ok:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;
		case CloseSe.Ng:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		};

		// Clearing both click lists stops a second press on either button from starting another
		// close while the reverse tweens run.
		if (this.buttonYes) {
			this.buttonYes.onClick.Clear();
		}
		if (this.buttonNo) {
			this.buttonNo.onClick.Clear();
		}

		if (this.tweens.Any()) {
			if (onClose != null) {
				// Only the first tween drives completion. SetOnFinished replaces its finished list
				// with onClose, so it must come before AddOnFinished or the Destroy handler would
				// be dropped.
				this.tweens[0].SetOnFinished(onClose);
			}
			this.tweens[0].AddOnFinished(()=>{
				Destroy(this.gameObject);
			});
			foreach (var tween in this.tweens) {
				tween.PlayReverse();
			}
		}
		else {
			if (onClose != null) {
				onClose.Invoke();
			}
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// ボタンを押したときにコールバックするメソッドをセット
	/// </summary>
	/// <param name="onYes">横のボタンで呼ぶやつ</param>
	/// <param name="onNo">横のボタンで呼ぶやつ</param>
	/// <param name="seYes">はいを押したときの効果音</param>
	/// <param name="seNo">いいえを押したときの効果音</param>
	public void SetCallback(EventDelegate.Callback onYes = null, EventDelegate.Callback onNo = null,
		CloseSe seYes = CloseSe.Ok, CloseSe seNo = CloseSe.Ng)
	{
		var onButtonYes = onYes;
		var onButtonNo = onNo;
		// EventDelegate.Set replaces whatever the click list held. A button whose callback is null
		// keeps its existing handlers and does not close the popup.
		if (onButtonYes != null && this.buttonYes) {
			onYes = onButtonYes;
			EventDelegate.Set(this.buttonYes.onClick, () => { this.Close(onYes, seYes); });
		}
		if (onButtonNo != null && this.buttonNo) {
			onNo = onButtonNo;
			EventDelegate.Set(this.buttonNo.onClick, () => { this.Close(onNo, seNo); });
			// The No button must carry a ButtonObject. Its callBack is pointed at the same click
			// list, so that route runs the identical close with seNo, and enableBack is then
			// called on it.
			var buttonObj = this.buttonNo.GetComponent<ButtonObject>();
			buttonObj.callBack = (index, param) => { EventDelegate.Execute(this.buttonNo.onClick); };
			buttonObj.enableBack();
		}
	}

	/// <summary>
	/// ボタンを押したときにコールバックするメソッドをセット
	/// </summary>
	/// <param name="onYes">横のボタンで呼ぶやつ</param>
	/// <param name="onNo">横のボタンで呼ぶやつ</param>
	/// <param name="seNo">いいえを押したときの効果音</param>
	public void SetCallbackWithoutClose(EventDelegate.Callback onYes = null, EventDelegate.Callback onNo = null,
		CloseSe seNo = CloseSe.Ng)
	{
		var onButtonNo = onNo;
		// Yes runs onYes directly, without Close, so the popup stays open and neither click list
		// is cleared; only No closes it.
		if (onYes != null && this.buttonYes) {
			var onButtonYes = onYes;
			EventDelegate.Set(this.buttonYes.onClick, onButtonYes);
		}
		if (onButtonNo != null && this.buttonNo) {
			onNo = onButtonNo;
			EventDelegate.Set(this.buttonNo.onClick, () => { this.Close(onNo, seNo); });
			var buttonObj = this.buttonNo.GetComponent<ButtonObject>();
			buttonObj.callBack = (index, param) => { EventDelegate.Execute(this.buttonNo.onClick); };
			buttonObj.enableBack();
		}
	}

	/// <summary>
	/// ウインドウのタイトルとメッセージを設定
	/// </summary>
	/// <param name="title">タイトルのテキスト</param>
	/// <param name="message">メッセージのテキスト</param>
	public void SetText(string title = "", string message = "")
	{
		if (this.labelTitle) {
			this.labelTitle.text = title;
		}
		if (this.labelMessage) {
			this.labelMessage.text = message;
		}
	}

	/// <summary>
	/// ウインドウのボタンのテキストを設定
	/// </summary>
	/// <param name="yes">Yesボタンのテキスト</param>
	/// <param name="no">Noボタンのテキスト</param>
	public void SetupButtonText(string yes = null, string no = null)
	{
		// A null or empty string leaves the button's current text. Otherwise the first UILabel
		// found under the button receives it.
		if (this.buttonYes && !string.IsNullOrEmpty(yes)) {
			this.buttonYes.GetComponentInChildren<UILabel>().text = yes;
		};
		if (this.buttonNo && !string.IsNullOrEmpty(no)) {
			this.buttonNo.GetComponentInChildren<UILabel>().text = no;
		};
	}
}
