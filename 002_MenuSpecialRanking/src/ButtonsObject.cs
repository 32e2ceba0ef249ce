/*
 * Drives a group of up to 16 buttons. onButton01 to onButton16 pass their number as the index to
 * callBack, together with callBackParam, when Test finds neither ButtonLock nor ButtonLockNet set.
 * Long press works as in a single button, but 5 pixels of movement end the tap. enableBack(idx)
 * registers the object with MenuSystem and makes Escape call callBack with that index while the
 * object's layer is in the foreground; disableBack undoes this and runs again on destroy. Unlike
 * ButtonObject, this class has no cooldown, no per-object lock exemption and no EventManager
 * check.
 */
using UnityEngine;

/// <summary>
/// 複数ボタンイベント処理クラス
/// </summary>
/// <remarks>
/// ボタンにアタッチして複数ボタンイベントを処理させる
/// </remarks>

public class ButtonsObject : MonoBehaviour
{
	[HideInInspector]
	[SerializeField]
	public int callBackParam;
	/// <summary>
	/// -1 means there is no back button; only positive values enable the Escape path in Update and
	/// the unregistering in disableBack.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private int backButtonIdx = -1;

	[HideInInspector]
	[SerializeField]
	public callbackButton callBack;
	/// <summary>
	/// Called with index 0 after a long press, not with a button number.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public callbackButton callBackTap;
	
	private float		LongTapTime = 0.2f;
	private float		LastTime;
	private bool		bTap;
	/// <summary>
	/// Pixels of pointer movement that end a tap, tighter than the 20 used by ButtonObject.
	/// </summary>
	private float	tapOutRange = 5f;
	private Vector3		tapPos = new Vector3(0,0,0);

    [HideInInspector]
    [SerializeField]
    public delegate void callbackButton(int idx, int param);

	// Button indexes; 1 is the cancel button of the sort popups.
	public enum buttonID { BUTTON_ID_CANCEL = 1 }
		
	//-----------------------------------------------------
	//	初期化処理
	//-----------------------------------------------------
	void Start() {
	}
	/// <summary>
	/// Unregisters from MenuSystem if a back index is still set, so a destroyed group does not stay
	/// registered.
	/// </summary>
	void OnDestroy()
	{
		disableBack();
	}


	//-----------------------------------------------------
	//	更新処理
	//-----------------------------------------------------
	void Update ()
	{
		//---------------------------------------------------------------------
		// 5ピクセル以上移動している場合はタップ処理を抜ける
		//---------------------------------------------------------------------
		if( bTap )
		{
			if( (Input.mousePosition - tapPos).magnitude >= tapOutRange )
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
		
		// Escape is ignored while a tap is being held.
		if(!bTap)
		{
			if(0 < backButtonIdx)
			{
				// 戻るボタン判定
				if ( Input.GetKeyDown(KeyCode.Escape) == false )
				{
					return;
				}
				// 自分が最前面にいるオブジェクトかどうか
				if( SingletonMonoBehaviour<MenuSystem>.Instance.IsForeground(gameObject.layer) == false )
				{
					return;
				}
				// Escape reuses the index given to enableBack, so enableBack(1) makes Escape
				// produce the same callback call as onButton01.
				if( Test() )	callBack(backButtonIdx, callBackParam);

				bTap = false;
			}
		}
	}
	

	//-----------------------------------------------------
	//	ボタン類のロック判定テスト
	//-----------------------------------------------------
	bool Test()
	{
		// Only two of the four ButtonObject locks are checked here; ButtonLockScene and
		// ButtonLockEvent do not block these buttons.
		if(ButtonObject.ButtonLock )			return false; // ボタン全ロック中
		if(ButtonObject.ButtonLockNet )			return false; // ボタンロック（ネットワーク処理）
		return true;
	}
	
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton01()
	{
		// Each onButtonNN passes NN as the index; for example, onButton03 calls callBack(3,
		// callBackParam). Nothing happens while locked or when no callback is set.
		if( Test() )
		{
			if( callBack != null)	callBack(1, callBackParam);
		}
	}
	
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton02()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(2, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton03()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(3, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton04()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(4, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton05()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(5, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton06()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(6, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton07()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(7, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton08()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(8, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton09()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(9, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton10()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(10, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton11()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(11, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton12()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(12, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton13()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(13, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton14()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(14, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton15()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(15, callBackParam);
		}
	}
	//-----------------------------------------------------
	//	ボタンイベント
	//-----------------------------------------------------
	public void onButton16()
	{
		if( Test() )
		{
			if( callBack != null)	callBack(16, callBackParam);
		}
	}

	//-----------------------------------------------------
	//	Tap
	//-----------------------------------------------------
	public void onTap()
	{
		// Starts long-press timing without checking any lock, so callBackTap can fire while the
		// static locks are set.
		bTap = true;
		LastTime = Time.realtimeSinceStartup;
		tapPos = Input.mousePosition;
	}
	
	//-----------------------------------------------------
	//	Release
	//-----------------------------------------------------
	public void onRelease()
	{
		// Ends the tap. A held tap also ends by moving 5 pixels or by firing the long press.
		bTap = false;
	}
	
	/// <summary>
	/// ボタンの戻り処理を有効にする
	/// </summary>
	public void enableBack(int idx)
	{
		// Registration happens only with a live MenuSystem, but the index is stored either way.
		if(SingletonMonoBehaviour<MenuSystem>.Instance)
		{
			SingletonMonoBehaviour<MenuSystem>.Instance.RegistButton(gameObject);
		}
		backButtonIdx = idx;
	}

	//-----------------------------------------------------
	//	戻る処理無効化
	//-----------------------------------------------------
	public void disableBack()
	{
		// Resetting to -1 makes repeated calls do nothing, such as the call in OnDestroy after an
		// explicit disable.
		if(backButtonIdx > 0)
		{
			if(SingletonMonoBehaviour<MenuSystem>.Instance)
			{
				SingletonMonoBehaviour<MenuSystem>.Instance.UnregistButton(gameObject);
			}
			backButtonIdx = -1;
		}
	}
}
