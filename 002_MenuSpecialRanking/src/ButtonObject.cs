/*
 * Drives one button. onButton checks the shared static locks and a cooldown of cancelCounterMax
 * Update calls, then calls callBack or, if there is none, sets a flag that IsOn reads and clears.
 * onTap and onRelease frame a long press, which fires callBackTap once after LongTapTime seconds
 * unless the pointer moves c_tapOutRange pixels. enableBack registers the object with MenuSystem
 * and lets Escape act as a press while the object's layer is in the foreground and no EventManager
 * event is active.
 */
using UnityEngine;

/// <summary>
/// ボタンイベント処理クラス
/// </summary>
/// <remarks>
/// ボタンにアタッチしてボタンイベントを処理させる
/// </remarks>

public class ButtonObject : MonoBehaviour
{
	[HideInInspector]
	[SerializeField]
	public int callBackParam;
	
	/// <summary>
	/// When false, this button ignores the four static locks.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public bool LockEnable = true; // ボタン押下ロック
	[HideInInspector]
	[SerializeField]
	private bool backButton;
	const float		c_tapOutRange = 20;

	[HideInInspector]
	[SerializeField]
	public callbackButton callBack;
	[HideInInspector]
	[SerializeField]
	public callbackButton callBackTap = null;

	private float		LongTapTime = 0.2f;
	private float		LastTime;
	private bool		bTap;
	private Vector3		tapPos = new Vector3(0,0,0);
	
	private bool		b_On;
	/// <summary>
	/// Counted down once per Update. While it is above zero, presses are dropped, so with the
	/// maximum of 30 a second press waits 30 frames.
	/// </summary>
	private int			cancelCounter  = 0;
	private int			cancelCounterMax = 30;

	/// <summary>
	/// Static and shared by every button; ButtonsObject.Test reads only ButtonLock and
	/// ButtonLockNet.
	/// </summary>
	public static bool ButtonLock = false;		// ボタン全ロック
	public static bool ButtonLockNet = false;	// ボタンロック（ネットワーク処理）
	public static bool ButtonLockScene = false;	// ボタンロック（シーン処理）
	public static bool ButtonLockEvent = false;	// ボタンロック（Event処理）

    [HideInInspector]
    [SerializeField]
    public delegate void callbackButton(int idx, int param);

	//-----------------------------------------------------
	//	初期化処理
	//-----------------------------------------------------
	void Start()
	{
		b_On=false;
	}
	void OnDestroy()
	{
		if(backButton)
		{
			// 戻るボタン登録を解除
			if(SingletonMonoBehaviour<MenuSystem>.Instance)
			{
				SingletonMonoBehaviour<MenuSystem>.Instance.UnregistButton(gameObject);
			}
		}
	}
	//-----------------------------------------------------
	//	更新処理
	//-----------------------------------------------------
	void Update ()
	{
		//---------------------------------------------------------------------
		// 20ピクセル以上移動している場合はタップ処理を抜ける
		//---------------------------------------------------------------------
		if( bTap )
		{
			// Measured in screen pixels from where onTap started; moving 20 or more cancels the
			// long press for this tap.
			if( (Input.mousePosition - tapPos).magnitude >= c_tapOutRange )
			{
				bTap = false;
			}
		}
		//---------------------------------------------------------------------
		// 長押し処理
		//---------------------------------------------------------------------
		if( bTap && Time.realtimeSinceStartup - LastTime > LongTapTime )
		{
			// 長押しCallback
			if( callBackTap != null)
			{
				callBackTap(0, callBackParam);
			}
			bTap = false;
		}

		if (cancelCounter > 0)
		{
			cancelCounter--;
		}

		// 戻るボタン判定
		if (backButton == true) {
			if ( Input.GetKeyDown(KeyCode.Escape) == false ) {
				return;
			}
			// 自分が最前面にいるオブジェクトかどうか
			if( SingletonMonoBehaviour<MenuSystem>.Instance.IsForeground(gameObject.layer) == false ) {
				return;
			}
			// チェックする場合
			if( ButtonLock == true || ButtonLockNet == true || ButtonLockScene == true || ButtonLockEvent == true ) {
				// 対象GameObjectはチェックする
				if ( LockEnable == true ) {
					return;	// ボタンロック中
				}
			}
			// Event中は受け付けない
			if (SingletonMonoBehaviour<EventManager>.Instance.IsActive() == true) {
				return;	// ボタンロック中
			}
			if (cancelCounter > 0)
			{
				return;
			}
			// The cooldown starts only after every check has passed, so blocked presses do not use
			// it up.
			cancelCounter = cancelCounterMax;
			if (callBack != null) {
				callBack(0, callBackParam);
			} else {
				b_On = true;
			}
		}
	}

	public bool IsOn()
	{
		// Read and clear: a second call returns false until the next press made without a
		// callback.
		bool ret = b_On;
		b_On = false;
		return (ret);
	}
	
	/// <summary>
	/// ボタンイベント
	/// </summary>
	public void onButton()
	{
		if( ButtonLock == true || ButtonLockNet == true || ButtonLockScene == true || ButtonLockEvent == true )
		{
			if( LockEnable == true )
			{
				return;	// ボタンロック中
			}
		}
		if (cancelCounter > 0)
		{
			return;
		}
		cancelCounter = cancelCounterMax;
		if( callBack != null )
		{
			callBack(0, callBackParam);
		}
		else
		{
			b_On = true;
		}
	}
	/// <summary>
	/// タップ開始（長押し判定の開始）
	/// </summary>
	public void onTap()
	{
		if( ButtonLock == true || ButtonLockNet == true || ButtonLockScene == true || ButtonLockEvent == true )
		{
			if( LockEnable == true )
			{
				return;	// ボタンロック中
			}
		}
		
		if (SingletonMonoBehaviour<EventManager>.Instance.IsActive() == true) {
			return;	// ボタンロック中
		}
		
		bTap = true;
		LastTime = Time.realtimeSinceStartup;
		tapPos = Input.mousePosition;
	}

	public void onRelease()
	{
		// Only ButtonLock blocks a release; when it is set and LockEnable is true, bTap keeps its
		// value.
		if( ButtonLock && LockEnable)
		{
			return; // ロック中
		}
		bTap = false;
	}

	/// <summary>
	/// ボタンの戻り処理を有効にする
	/// </summary>
	public void enableBack()
	{
		// Registration needs a live MenuSystem, but the flag is set either way.
		if(SingletonMonoBehaviour<MenuSystem>.Instance)
		{
			SingletonMonoBehaviour<MenuSystem>.Instance.RegistButton(gameObject);
		}
		backButton = true;
	}

	public void disableBack()
	{
		if(SingletonMonoBehaviour<MenuSystem>.Instance)
		{
			SingletonMonoBehaviour<MenuSystem>.Instance.UnregistButton(gameObject);
		}
		backButton = false;
	}
}
