/*
 * Opens the on-screen keyboard when touched, mirrors what is typed into the UILabel on the same
 * GameObject every frame, and on finish stores the text in InputString and passes it to callBack.
 * onTouch starts a session by creating keyboard; Update polls it and ends the session by setting
 * keyboard back to null, so a non-null keyboard is what IsShowKeyboard reports as input in
 * progress.
 */
using System;
using UnityEngine;

//--
//入力受けバッファ（TouchScreenKeyboard参照）
//--
public class InputObject : MonoBehaviour
{
	//デリゲートクラス
	[SerializeField][HideInInspector]
	public delegate void callbackInput(string str, int param);

	//パラメータ
	[HideInInspector][SerializeField]
	public int callBackParam;
	[SerializeField][HideInInspector]
	public callbackInput callBack;
	[HideInInspector][SerializeField]
	public string InputString = string.Empty;
	[HideInInspector][SerializeField]
	public bool TouchEraseString;
	[SerializeField][HideInInspector]
	public TouchScreenKeyboard keyboard;		//キーボードインスタンス
	[SerializeField][HideInInspector]
	public TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default; /// < 入力キーボードタイプ
	[HideInInspector][SerializeField]
	public int MaxText = 100; /// < 最大文字数

	/// < タッチ時のイベント
	public void onTouch()
	{
		bool bflg = false;

		//初期化
		if (keyboard == null) {
			bflg = true;
		}

		if (bflg) {
			if( TouchEraseString ) {	// 編集開始時点でTextをクリアする
				keyboard = TouchScreenKeyboard.Open(string.Empty, keyboardType );		//自由にキーボードタイプ設定可能

				UILabel label = GetComponent<UILabel>();
				if( label != null ) {
					label.text = string.Empty;
				}
			} else {
				keyboard = TouchScreenKeyboard.Open(InputString, keyboardType );		//自由にキーボードタイプ設定可能
			}
		}
	}

	/// < テキスト入力中判定用
	public bool IsShowKeyboard()
	{
		return keyboard != null;
	}

	/// <summary>
	/// 改行が入っていたら削除する。
	/// </summary>
	private void chomp()
	{
		// nullのときは何もしない
		if (string.IsNullOrEmpty(InputString))
		{
			return;
		}
		
		InputString = InputString.Replace("\r", string.Empty); // CRの削除
		InputString = InputString.Replace("\n", string.Empty); // LFの削除
	}
	
	//Use this for initialization
	public void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
		if (keyboard != null) {
			UILabel label = GetComponent<UILabel>();
			// The live text is cut to MaxText characters for display only; the keyboard buffer
			// itself can still hold longer text.
			if (label != null) {
				//入力中のキーボードバッファをライブ表示する
				label.text = keyboard.text;
				
				//最大文字数を超えたら
				if (!string.IsNullOrEmpty(label.text) && (label.text.Length > MaxText)) {
					//文字列を丸める
					label.text = label.text.Substring(0, MaxText);
				}
			}
			
			//入力完了か？
			if (keyboard.done) {
				//キャンセル以外
				if (!string.IsNullOrEmpty(keyboard.text)) {
					// When done arrives with empty text, the previous InputString is kept and that
					// old value is still passed to callBack below.
					InputString = keyboard.text;

					//最大文字数を超えたら
					if (InputString.Length > MaxText) {
						//文字列を丸める
						InputString = InputString.Substring(0, MaxText);
					}
					// Line breaks are removed after truncation, so the result can end shorter than
					// MaxText: with MaxText 5, "ab\ncdef" is cut to "ab\ncd" and then becomes
					// "abcd".
					chomp();
				}
				
				if( label != null) {
					label.text = InputString;
				}
				
				if (callBack != null) {
					callBack(InputString, callBackParam);
				}
				keyboard = null;
				return;
			} else if (keyboard.wasCanceled) {
				//キャンセル
				if( label != null) {
					label.text = InputString;
				}

				if (callBack != null) {
					// Cancellation passes null instead of a string so the callback can tell it
					// apart from a finished input; done is checked first, so a keyboard reporting
					// both counts as finished.
					callBack(null, callBackParam);
				}
				keyboard = null;
				return;
			}
		}
	}
}
