/*
 * Turns a press and release, reported by onTap and onRelease from NGUI button messages, into a tap
 * or a horizontal flick and passes it to callBack with a direction, callBackParam and the hold
 * time. onTap records the start time and pointer X and sets bTap; onRelease measures both against
 * those values and clears bTap. The three static lock flags are shared by every instance: onTap
 * checks all three, onRelease only ButtonLock.
 */
using UnityEngine;

//--
//Touch感知＆コールバック＆Tap/Flick感知
//--
public class FlickButtonObject : MonoBehaviour
{
	private const float c_TapTime = 0.01f;
	private const float c_flickDistMin = 4.0f;		// フリックと判定する距離[px]（タッチUp座標 - Down座標）
	private const int c_cancelCounterMax = 30;		// divreleaseSeqが動き始めた後、目的の場所に着く（on~mouse~off 判定が入らなくなる）までの約30F（driftが減り続ける必要がある為）

	public static bool ButtonLock = false;		// 押せなくする場合に true にする
	public static bool ButtonLockNet = false;		// 通信中に押せないようにする
	public static bool ButtonLockScene = false;	// シーンチェンジ中に押せないようにする

	//デリゲートクラス
	[SerializeField][HideInInspector]
	public delegate void callbackButton(int dir, int param, float tapTime);

	//パラメータ
	[HideInInspector][SerializeField]
	public int callBackParam;
	[SerializeField][HideInInspector]
	public callbackButton callBack;

	//内部データ
	float tapLastTime;	//前回のタッチタイム[s]
	bool bTap;			//タッチフラグ
	float tapPosSrcX;	//onTap()時のTouch Ｘ座標
	int cancelCounter;	// onRelease()以降処理を抜けさせるカウンタ

	// Update is called once per frame
	private void Update()
	{
		if( cancelCounter > 0 ) {	// 処理を抜けさせるカウンタ
			cancelCounter--;
		}
	}

	//NGUIのUIButtonMessageから指定　（OnHover使うと音が鳴るのでそれと差別化する為のOnTap）
	public void onTap()
	{
		if (ButtonLock || ButtonLockNet || ButtonLockScene) {
			return;
		}
		if (SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
			return;
		}

		bTap = true;
		// realtimeSinceStartup ignores Time.timeScale, so the measured hold time is not stretched
		// when the game speed changes.
		tapLastTime = Time.realtimeSinceStartup;	// Start the timer
		tapPosSrcX = Input.mousePosition.x;
	}

	//NGUIのUIButtonMessageから指定
	public void onRelease()
	{
		// If ButtonLock is set while a press is held, this return leaves bTap set until a later
		// release.
		if (ButtonLock) {
			return;
		}

		float dt  = Time.realtimeSinceStartup - tapLastTime;	//タッチ時間

		if ( bTap ) {
			if( c_TapTime < dt && callBack != null ) {	// Tap時間より時間長く、かつデリゲートが登録されている場合

				// フリック判定
				int dir = 0;
				float tapDistX = Input.mousePosition.x - tapPosSrcX;	// フリック距離

				// Example: pressed at x=100 and released at x=103 gives 3 px, inside ±4, so dir
				// stays 0 (a tap); released at x=106 gives dir +1.
				if ( c_flickDistMin < tapDistX ) {			// 右フリック確定
					dir = +1;
				} else if ( tapDistX < -c_flickDistMin ){	// 左フリック確定
					dir = -1;
				}

				callBack( dir, callBackParam, dt );

				// Update counts this down by one per frame, from 30 to 0.
				cancelCounter = c_cancelCounterMax;		// 処理を抜けさせるタイマー起動

			}
		}

		bTap = false;
	}

	//タッチ中判定
	public bool IsTap()
	{
		return bTap;
	}

	//タッチ中方向取得
	public float GetDir()
	{
		return Input.mousePosition.x - tapPosSrcX;
	}
}
