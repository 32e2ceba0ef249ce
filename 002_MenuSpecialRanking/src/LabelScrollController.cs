/*
 * Shows a single-line label either standing still or scrolling right to left in a loop, chosen by
 * how wide the text is against the screen width. Awake prepares the label and its base position,
 * SetString picks the mode and the starting state, and Update runs a small state machine: STOP
 * waits stopTime, SCROLL moves the label, and HIDE keeps it invisible at the right edge until the
 * partner set by SetAnother has moved far enough left. Hiding sets the widget alpha to 0, showing
 * sets it to 1.
 */
using UnityEngine;

public class LabelScrollController : MonoBehaviour {
	
	private enum MODE {
		STOP,
		LOOP,
	}

	private enum STATE {
		WAIT,
		HIDE,
		STOP,
		SCROLL,
	}
	
	private const int c_loop_offset = 200;	//ループ時の清算オフセット
	private UILabel infoLabel;
	private int textLength;
	
	private Vector2 infoScreenSize = new Vector2( 640, 1136 );
	
	private Vector2 posBase;

	private float distance = -0.2f;		//右から左へ流れる速度の指定
	private float stopTime;				//止まり続ける時間
	private float stopTimeBase;
	private MODE mode = MODE.LOOP;	//文字が国と文字長のサイズ次第で自動でモードが変化
	
	private LabelScrollController another;
	/// <summary>
	/// Starts as WAIT, the first enum member, so nothing moves until SetString, SetAnother or Reset
	/// chooses a state.
	/// </summary>
	private STATE state;
	private bool bAfter;
	
	// Use this for initialization
	private void Awake () {
		
		UILabel ul = gameObject.GetComponent<UILabel>();
		
		if (ul) {
			infoLabel = ul;
			
			// Letting the label grow freely on one line makes its width the full text width, which
			// textLength and the mode choice rely on.
			infoLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			infoLabel.maxLineCount = 1;

			posBase = infoLabel.transform.localPosition;
			posBase.x -= 20;		// ４桁で表示された時に１文字表示
			
			UIWidget uw = gameObject.GetComponent<UIWidget>();
			if (uw) {
				uw.pivot = UIWidget.Pivot.Left;	//左揃え
			}
			
			textLength = ul.width;

			// Aspect 5x8対応
			if( RootViewController.aspect5x8 ) {
				infoScreenSize.x = RootViewController.fw+10;
			}
		}
		
	}
	
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
		
		if (infoLabel == null) {
			return;
		}

		switch (state) {
		case STATE.WAIT:
			break;
		case STATE.STOP:
			// stopTime counts down in scaled time, so Time.timeScale changes how long the label
			// pauses.
			stopTime -= Time.deltaTime;
			if (stopTime <= 0.0f) {
				state = STATE.SCROLL;
			}
			break;
		case STATE.HIDE:
			// Leaves HIDE only when a partner is set and its X plus this label's own width drops
			// below 200; without a partner the label stays hidden.
			if (another && (another.GetX() + textLength) < c_loop_offset) {
				hide(false);
				state = STATE.SCROLL;
			}
			break;
		case STATE.SCROLL:
			infoLabel.transform.Translate(distance * Time.deltaTime, 0, 0);
			
			// infoScreenSize.x／2の値で国単位の右側画面外からインスタンス化
			if (infoLabel.transform.localPosition.x < -(textLength + infoScreenSize.x / 2) ) {
				// The label is now fully past the left side: with textLength 500 and a screen
				// width of 640 this happens once X drops below -820; it then jumps to X = 320,
				// hidden, and waits for its partner.
				setStartPos();
				hide(true);
				state = STATE.HIDE;
			}
			break;
		}
	}
	
	public void SetScreenSize( Vector2 sc_size )
	{
		infoScreenSize = sc_size;
	}

	public void SetStopTime( float stopTime )
	{
		this.stopTimeBase = this.stopTime = stopTime;
	}
	
	//文字列をセット
	public void SetString(string str) {
		if (infoLabel != null) {
			infoLabel.text = str;
			infoLabel.transform.localPosition = posBase;	//ローカル位置初期化
			
			textLength = infoLabel.width;

			// The threshold is screen width times sub: with the 640 default it is 448, so a
			// 500-wide text loops; on aspect5x8 Awake set the width to fw+10 and this factor
			// cancels it, giving 448 again unless SetScreenSize changed the width.
			float sub = 0.7f;	// 文章がデザインサイズより大きい場合はループ
			if( RootViewController.aspect5x8 ) {
				sub *= 640.0f/(RootViewController.fw+10);
			}

			//長さで動作モード決定
			if (textLength < infoScreenSize.x*sub) {
				mode = MODE.STOP;
			} else {
				mode = MODE.LOOP;
			}
			
			switch (mode) {
			case MODE.STOP:
				// A still label that is the second of a pair stays hidden.
				if (bAfter) {
					hide(true);
				} else {
					hide(false);
				}
				state = STATE.WAIT;
				break;
			case MODE.LOOP:
				if (bAfter) {
					setStartPos();
					hide(true);
					state = STATE.HIDE;
				} else {
					state = STATE.STOP;
				}
				break;
			}

		}
	}
	
	//画面２のスクロール時動作指定
	public void SetAnother(LabelScrollController lsc, bool bAfter = false) {
		// 画面1の文字列が画面３より Ｘ座標で求めて上にずれ上がったタイミングで画面３出現
		another = lsc;
		this.bAfter = bAfter;
		
		if (bAfter && infoLabel) {
			setStartPos();
			hide(true);
			state = STATE.HIDE;
		}
	}
	
	public float GetX() {
		return infoLabel.transform.localPosition.x;
	}
	
	public void Reset() {
		// A still label has nothing to restart, so Reset leaves it as it is.
		if (mode == MODE.STOP) {
			return;
		}
		
		if (bAfter) {
			setStartPos();
			hide(true);
			state = STATE.HIDE;
		} else {
			stopTime = stopTimeBase;
			infoLabel.transform.localPosition = posBase;
			hide(false);
			state = STATE.STOP;
		}
	}
	
	private void setStartPos() {
		Vector3 pos = infoLabel.transform.localPosition;
		pos.x = infoScreenSize.x / 2;
		infoLabel.transform.localPosition = pos;
	}
	
	private void hide(bool bHide) {
		UIWidget widget = gameObject.GetComponent<UIWidget>();
		if (widget) {
			Color c = widget.color;
			if (bHide) {
				c.a = 0.0f;
			} else {
				c.a = 1.0f;
			}
			widget.color = c;
		}
	}
}
