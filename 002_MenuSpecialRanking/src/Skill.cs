/*
 * Supplies default behaviour for a skill that subclasses override: the hooks, guard, counter,
 * suspend/resume and element queries. It also provides shared helpers for a clamped gauge, an
 * asynchronously loaded cut-in texture and the on-field UI used while the player picks blocks.
 * That UI follows a create/start/update/end order. The create methods load prefabs into pfData,
 * and the start methods instantiate them under GameSystem anchors. updateSelPanel fades the guide
 * text on each call; after closeSelPanel it fades the panel out and destroys it along with the
 * touch icon. Lock markers placed on chosen blocks stay until releaseMarker or BlockDeleting
 * clears them.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief スキルクラス
 * スキル情報や振る舞いを定義する
 * スキル管理クラスから呼ばれる
 */
public class Skill 
{						//!< スキル情報
		// プロパティ
	public INFO ResumeInfo = new INFO();
	public int Id { get; set; }
	public TASK curTask { get; set; } 
	public string ProgID { get; set; }
	public string GuideText { get; set; }	//!< チケットガイドテキスト
	public string SkillName { get; set; }
	/// <summary>
	/// AddSkillGauge, MaxSkillGauge and DecSkillGauge clamp this to 0..SkillGaugeMax. Assigning
	/// through the setter does not clamp.
	/// </summary>
	public int SkillGauge { get; set; }		//!< スキルゲージ//チケット//リーダースキル	
	public int SkillGaugeMax { get; set; }		//!< スキルゲージ//チケット//リーダースキル
	public float SkillAttackPower { get; set; }
	public float HealPoint { get; set; }

	public int ElementID { get; set; }	//!< ディーバ使用時属性ID	
	public int Index { get; set; } // 何個目の character[] インデックスか(Init()で)
	public int DiverID { get; set; } // Index と等しけれど、id(1002)をセットする

	/// カットインスプライト
	protected Texture2D cutin_tex;
	/// <summary>
	/// createCutin sets this to false when a load starts, and the load callback sets it to true
	/// once TextureChB is assigned. startCutin does not check it.
	/// </summary>
	public bool IsLoadTexture = false;

	///	UIパネル
	protected UIPanel sel_panel;
	/// <summary>
	/// closeSelPanel raises this flag, which makes updateSelPanel fade the panel out. startSelPanel
	/// resets it.
	/// </summary>
	private bool b_close_panel = false;
	private bool b_cancel = false;

	///	選択アイコン
	protected GameObject touch_icon;
	private GameObject touch_ng_icon;

	// 選択表示していたブロックにロックマーカーをつける
	// これの記録は、消滅があるまで	
	private List<GameObject> marker_lock = new List<GameObject>();


	/// エフェクト
	protected GameObject[] pfData = new GameObject[(int)EFFECT.NUM];
	/// <summary>
	/// Holds the four guide-text label objects found under the ticker panel at indices 0-3. It is
	/// sized by EFFECT.NUM, which is 4.
	/// </summary>
	protected GameObject[] textObjects = new GameObject[(int)EFFECT.NUM];
	/// <summary>
	/// textFade[0] drives the label pair 0/1 and textFade[1] drives the pair 2/3 in textClossFade.
	/// </summary>
	protected bool[] textFade = new bool[2];

	protected bool b_skill_ready = false;	// スキル発動できる

	protected ButtonObject closeButton;      //閉じるボタン

	//どちらかの文字をフェードインして次に切り替わる
	private const float c_anim_alpha = 0.25f;   //変化量

	//! テクスチャキャッシュ
	private Texture TextureChB;


	/***
	 * @brief コンストラクタ
	 */
	public Skill()
	{
	}

	~Skill()
	{
	}

	/***
	 * @brief スキル開始時
	 */
	public virtual void StartSkill(){}

	/***
	 * @brief 更新
	 */
	public virtual RESULT Update() { return RESULT.END; }

	/***
	 * @brief リセット
	 */
	public virtual void Reset(){}

	/*!
	 * @brief スキル属性設定
	 */
	public virtual ELEMENT SkillElement() { return ELEMENT.NONE; }

	public virtual int SkillElementPower() { return 0; }

	/***
	 * @brief ガード	
	 */
	public virtual int Guard(ELEMENT element, int dmg)
	{
		return dmg;
	}

	/***
	 * @brief カウンター	
	 */
	public virtual bool Counter(ref ELEMENT element, ref int dmg)
	{
		return false;
	}

	public virtual int AttackCount()
	{
		return 0;
	}

	/***
	 * @brief ブロック取得	
	 */
	protected BlockObject getBlock(int x, int y)
	{
		// There is no bounds check, so x and y must lie inside the fieldBlocks grid.
		return SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
	}

	/***
	 * @brief ゲージ増加	
	 */
	public void AddSkillGauge(int gauge)
	{
		SkillGauge += gauge;
		// Gauge 8 with a max of 10, plus 5, gives 13, which is clamped to 10. A negative amount
		// lowers the gauge but never below 0.
		SkillGauge = Mathf.Clamp(SkillGauge, 0, SkillGaugeMax);
	}

	/***
	 * @brief ゲージ最大	
	 */
	public void MaxSkillGauge()
	{
		SkillGauge = SkillGaugeMax;
		SkillGauge = Mathf.Clamp(SkillGauge, 0, SkillGaugeMax);
	}

	/***
	 * @brief ゲージ減少	
	 */
	public void DecSkillGauge(int gauge)
	{
		SkillGauge -= gauge;
		SkillGauge = Mathf.Clamp(SkillGauge, 0, SkillGaugeMax);
	}

	/*!
	 * @brief スキルゲージ状態取得
	 */
	public bool IsSkillCharged()
	{
		// A max of zero never counts as charged, even though the gauge then equals the max.
		return (SkillGauge == SkillGaugeMax && SkillGaugeMax != 0) ? true : false;
	}

	/***
	 * @brief スキルカットイン生成
	 */
	protected void createCutin(int skillID, int imageID, int elementID)
	{
		SkillsData.SkillData skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];

		SkillName = skillData.name_cutin;
		ElementID = elementID;

		IsLoadTexture = false;

		// The texture key is the image id zero-padded to four digits, so 12 gives chB_0012. The
		// callback runs later, so TextureChB keeps its previous value until then.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(string.Format("chB_{0:D4}", imageID), () =>
		{
			IsLoadTexture = true;
			TextureChB = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(string.Format("chB_{0:D4}", imageID));
		});
	}
	protected void startCutin()
	{
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartDiverSkillCutIn((ELEMENT)ElementID, SkillName, TextureChB, DiverID);

		int wait = 96;
		// The 96-frame wait is scaled by the time multiplier and truncated; a multiplier of 0.5
		// gives 48 frames. The field is held for that long during the cut-in.
		wait = (int)(wait * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, wait);
	}
	/*!
	 * @brief セレクトパネル生成
	 */
	protected void createSelPanel()
	{
		pfData[(int)EFFECT.TICKER_PANEL] = Resources.Load("ds_ticker_Panel") as GameObject;
	}
	/*!
	 * @brief セレクトパネル開始
	 */
	protected void startSelPanel()
	{
		// createSelPanel must have run first, or this pfData slot is empty.
		GameObject o = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Top, pfData[(int)EFFECT.TICKER_PANEL]);
		MenuUtil.SetLayer(o, pfData[(int)EFFECT.TICKER_PANEL].layer);

		sel_panel = o.gameObject.GetComponent<UIPanel>();

		closeButton = sel_panel.transform.Find("button_back").GetComponent<ButtonObject>();  //閉じるボタン

		textObjects[0] = o.transform.Find("tickermat/ds_msg_01_1").gameObject;
		textObjects[1] = o.transform.Find("tickermat/ds_msg_01_2").gameObject;
		textObjects[2] = o.transform.Find("tickermat/ds_msg_02_1").gameObject;
		textObjects[3] = o.transform.Find("tickermat/ds_msg_02_2").gameObject;

		textFade[0] = true;   //0番の文字情報を表示(フィードイン)
		textFade[1] = false;  //1番の文字情報を透明(フェードアウト)
		// With bAnimCut true the alpha snaps: pair 0/1 becomes fully shown and pair 2/3 hidden.
		textClossFade(textFade[0], textFade[1], true);

		//チケットスキルの使い方の画面表示
		startTouchIcon();
		startTouchNg();

		b_close_panel = false;
		b_cancel = false;

		//ディーバスキル
		textObjects[0].GetComponent<UILabel>().text = GuideText;
		textObjects[1].GetComponent<UILabel>().text = GuideText;

		if (textObjects[0] && textObjects[1])
		{
			LabelScrollController scrollControll0 = textObjects[0].GetComponent<LabelScrollController>();
			LabelScrollController scrollControll1 = textObjects[1].GetComponent<LabelScrollController>();

			// Each pair is linked both ways so the two labels scroll together; only the second
			// link passes true.
			scrollControll0.SetAnother(scrollControll1);
			scrollControll1.SetAnother(scrollControll0, true);

			scrollControll0.SetStopTime(1.0f);
			scrollControll1.SetStopTime(1.0f);

			scrollControll0.SetString(GuideText);
			scrollControll1.SetString(GuideText);
		}

		//チケットスキル一時停止用タッチパネル
		if (textObjects[2] && textObjects[3])
		{
			LabelScrollController scrollControll2 = textObjects[2].GetComponent<LabelScrollController>();
			LabelScrollController scrollControll3 = textObjects[3].GetComponent<LabelScrollController>();

			scrollControll2.SetAnother(scrollControll3);
			scrollControll3.SetAnother(scrollControll2, true);

			scrollControll2.SetStopTime(1.0f);
			scrollControll3.SetStopTime(1.0f);

			// The second pair keeps the text already in its prefab labels rather than GuideText.
			scrollControll2.SetString(textObjects[2].GetComponent<UILabel>().text);
			scrollControll3.SetString(textObjects[3].GetComponent<UILabel>().text);
		}

	}

	/*!
	 * @brief 文字列のフェードインフェードアウト
	 */
	protected void textClossFade(bool bDisp0, bool bDisp1, bool bAnimCut)
	{
		//ディーバスキルのテキスト表示処理
		if (textObjects[0] && textObjects[1])
		{
			UIWidget scrollControll0Widgetariss = textObjects[0].GetComponent<UIWidget>();
			UIWidget scrollControll1Widgetariss = textObjects[1].GetComponent<UIWidget>();

			// Both widgets of a pair end up with the alpha computed from the first widget's color.
			Color finalWidgetColor = scrollControll0Widgetariss.color;

			if(bDisp0)
			{
				//0番目を徐々に表示
				if(bAnimCut)
				{
					// With bAnimCut, alpha is set to its end value before the step and clamp, so
					// the change is instant. Without it, alpha moves 0.25 per call, so going from
					// 0 to 1 takes four calls.
					finalWidgetColor.a = 1.0f;
				}
				finalWidgetColor.a += (c_anim_alpha);
				if(finalWidgetColor.a > 1.0f)
				{
					finalWidgetColor.a = 1.0f;
				}
				scrollControll0Widgetariss.color = finalWidgetColor;
			}else{
				//0番目を徐々に消す
				if(bAnimCut)
				{
					finalWidgetColor.a = 0.0f;
				}
				finalWidgetColor.a -= (c_anim_alpha);
				if(finalWidgetColor.a < 0.0f)
				{
					finalWidgetColor.a = 0.0f;
				}
				scrollControll0Widgetariss.color = finalWidgetColor;
			}
				
			scrollControll1Widgetariss.color = finalWidgetColor;
		}

		//チケットスキルのテキスト表示処理
		if (textObjects[2] && textObjects[3])
		{

			UIWidget scrollControll2Widgetariss = textObjects[2].GetComponent<UIWidget>();
			UIWidget scrollControll3Widgetariss = textObjects[3].GetComponent<UIWidget>();

			// Applies the same fade rule to the second pair, driven by bDisp1.
			Color finalWidgetColor = scrollControll2Widgetariss.color;

			if(bDisp1)
			{
				//2番目を徐々に表示
				if(bAnimCut)
				{
					finalWidgetColor.a = 1.0f;
				}
				finalWidgetColor.a += (c_anim_alpha);
				if(finalWidgetColor.a > 1.0f)
				{
					finalWidgetColor.a = 1.0f;
				}
				scrollControll2Widgetariss.color = finalWidgetColor;
			}else{
				//2番目を徐々に消す
				if(bAnimCut)
				{
					finalWidgetColor.a = 0.0f;
				}
				finalWidgetColor.a -= (c_anim_alpha);
				if(finalWidgetColor.a < 0.0f)
				{
					finalWidgetColor.a = 0.0f;
				}
				scrollControll2Widgetariss.color = finalWidgetColor;
			}
				
			scrollControll3Widgetariss.color = finalWidgetColor;
		}
	}

	/*!
	 * @brief 準備完了かどうか
	 */
	protected bool Ready()
	{
		return b_skill_ready;
	}

	/*!
	 * @brief セレクトパネル更新
	 */
	protected bool updateSelPanel()
	{
		// Returns true while the panel is open or still fading out. It returns false once the
		// panel is destroyed, or when closing with no panel at all.
		textClossFade(textFade[0], textFade[1], true); //フェードイン・アウト表示処理

		if(b_close_panel)
		{
			if (sel_panel != null)
			{
				// Alpha drops 0.1 per call, so a fully opaque panel reaches zero after about ten
				// calls. The panel and touch icon are then destroyed.
				sel_panel.alpha -= 0.1f;
				if (sel_panel.alpha <= 0.0f)
				{
					sel_panel.alpha = 0.0f;
					endSelPanel();
					endTouchIcon();
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		return true;
	}
	/*!
	 * @brief セレクトパネル終了
	 */
	protected void endSelPanel()
	{
		if (sel_panel != null)
		{
			Object.Destroy(sel_panel.gameObject);
			sel_panel = null;
			closeButton = null;  //閉じるボタン

			// Clearing these makes later textClossFade calls skip both pairs.
			textObjects[0] = null;
			textObjects[1] = null;
			textObjects[2] = null;
			textObjects[3] = null;

		}
	}
	/*!
	 * @brief セレクトパネル閉じる
	 */
	protected void closeSelPanel()
	{
		b_close_panel = true;
	}
	/*!
	 * @brief 閉じるボタンが押された？
	 */
	protected bool isCloseButtonOn()
	{
		if(closeButton != null && closeButton.IsOn() == true)
		{
			return true;
		}
		return false;
	}
	/*!
	 * @brief スキルキャンセル
	 */
	protected void cancel()
	{
		// Only sets the flag and hides the NG icon; callers poll isCancel.
		b_cancel = true;
		hideTouchNg();
	}
	/*!
	 * @brief
	 */
	protected bool isCancel()
	{
		return b_cancel;
	}
	/*!
	 * @brief タッチアイコン生成
	 */
	protected void createTouchIcon()
	{
		pfData[(int)EFFECT.SELECT_ICON] = Resources.Load("ds_select_icon") as GameObject;
		pfData[(int)EFFECT.MARKER] = Resources.Load("INGame/marker_player_lock") as GameObject;
	}
	/*!
	 * @brief タッチアイコン開始
	 */
	protected void startTouchIcon()
	{
		// Keeps a single touch icon, which starts hidden until setTouchIconBlockPos activates it.
		if (touch_icon == null)
		{
			GameObject o = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfData[(int)EFFECT.SELECT_ICON]);
			touch_icon = o;
			touch_icon.SetActive(false);
		}
	}
	/*!
	 * @brief タッチアイコン場所変更
	 */
	protected void setTouchIconBlockPos(int x, int y, bool active)
	{
		// The lock sound plays on every activation, even when the icon is already visible.
		Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getLocalPosition(x, y);
		if (touch_icon != null)
		{
			touch_icon.transform.localPosition = pos;
			touch_icon.SetActive(active);
			if (active)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("lock");
			}
		}
	}
	/*!
	 * @brief タッチアイコン終了
	 */
	protected void endTouchIcon()
	{
		if (touch_icon != null)
		{
			GameObject.Destroy(touch_icon.gameObject);
			touch_icon = null;
		}
	}
	/*!
	 * @brief タッチアイコンの状態取得
	 */
	protected bool isActiveTouchIcon()
	{
		if (touch_icon != null)
		{
			return touch_icon.activeSelf;
		}
		return false;
	}

	/*!
	 * @brief ブロッククリック禁止生成
	 */
	protected void createTouchNg()
	{
		pfData[(int)EFFECT.SELECT_NG_ICON] = Resources.Load("INGame/fx_ui_ng_sign") as GameObject;
	}
	/*!
	 * @brief ブロッククリック禁止開始
	 */
	protected void startTouchNg()
	{
		// Does nothing when createTouchNg has not loaded the prefab.
		if (touch_ng_icon == null && pfData[(int)EFFECT.SELECT_NG_ICON] != null)
		{
			touch_ng_icon = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfData[(int)EFFECT.SELECT_NG_ICON]);
			touch_ng_icon.SetActive(false);
		}
	}
	/*!
	 * @brief ブロッククリック禁止表示
	 */
	protected void dispTouchNg(int x, int y)
	{
		if (touch_ng_icon != null)
		{
			Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getLocalPosition(x, y);
			touch_ng_icon.transform.localPosition = pos;
			touch_ng_icon.SetActive(true);
		}
	}
	/*!
	 * @brief アイコン削除
	 */
	protected void hideTouchNg()
	{
		if (touch_ng_icon)
		{
			touch_ng_icon.SetActive(false);
		}
	}
	/*!
	 * @brief アイコン場所取得
	 */
	protected bool isActiveTouchNg()
	{
		if (touch_ng_icon != null)
		{
			return touch_ng_icon.activeSelf;
		}
		return false;
	}

	/*!
	 * @brief テキストスクロールリセット
	 */
	protected void resetLabelScroll()
	{
		// Needs all four text objects set, which holds only between startSelPanel and endSelPanel.
		for (int i = 0; i < 4; i++)
		{
			LabelScrollController scrollControl = textObjects[i].GetComponent<LabelScrollController>();
			if (scrollControl)
			{
				scrollControl.Reset();
			}
		}
	}

	/*!
	 * @brief ロックマーカー生成
	 * @param x
	 * @param y
	 */
	protected void setMarker(int x, int y)
	{
		// Every call adds a new marker with no duplicate check, so one block can get several.
		GameObject o = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfData[(int)EFFECT.MARKER]);
		o.transform.localPosition = SingletonMonoBehaviour<GameSystem>.Instance.param.getLocalPosition(x, y);

		Animator animator = o.GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("start");
		}

		marker_lock.Add(o);
	}

	protected void releaseMarker()
	{
		foreach (GameObject a in marker_lock)
		{
			if (a != null)
				GameObject.Destroy(a);
		}

		// Markers already destroyed compare equal to null through Unity's overloaded comparison
		// and are skipped. The list is then emptied.
		marker_lock.Clear();
	}

	protected void playConvertSE(bool is_dust)
	{
		if (is_dust)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("DiverSkill_dustchange");
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("DiverSkill_convert");
		}
	}

	public void BlockDeleting()
	{
		releaseMarker();
	}

	public int PlayCount = 0;

	/// <summary>
	/// The base class keeps no state and returns null; subclasses can fill ResumeInfo.
	/// </summary>
	public virtual INFO Resume()
	{
		return null;
	}
	public virtual void Suspend(INFO info)
	{
	}

	protected void DebugLog(string message)
	{
		Debug.Log(message);
	}

	protected void Wait(int frame)
	{
		// Uses the same field event as startCutin, but the frame count is not scaled by time.
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, frame);
	}

	protected List<ELEMENT> string2ElementList(string str)
	{
		List<ELEMENT> elementList = new List<ELEMENT>();

		// An '&' counts only at an index above 0, so a string starting with '&' goes to the else
		// branch. Here "self" becomes the numeric ElementID text and each token is parsed, with
		// duplicates dropped; with ElementID 3, "self&x" yields the tokens "3" and "x".
		if (str.IndexOf('&') > 0)
		{
			// 全て属性
			str = str.Replace("self", ElementID.ToString().ToLower());
			string[] tmp = str.Split('&');
			foreach (string elem in tmp)
			{
				ELEMENT e = ElementUtil.Element(elem);
				if (!elementList.Contains(e))
				{
					elementList.Add(e);
				}
			}

		}
		else
		{
			// 指定属性のみ
			elementList = ElementUtil.elements(str);

			// Otherwise the whole string is parsed, and any 'S' in it appends the skill's own
			// element if it is not already listed.
			if (str.IndexOf('S') >= 0)
			{
				if (!elementList.Contains((ELEMENT)ElementID))
				{
					elementList.Add((ELEMENT)ElementID);
				}
			}
		}
		return elementList;
	}

	public class INFO
	{
		public int num;
	}

	public enum RESULT
	{
		IDLE,		//!< 何もしていない。
		FIELD,		//!< リザルト演出を行う
		MOVE_BLOCK,	//!< 移動禁止設定を行う
		DIVER_ATK_ALL,
		DIVER_ATK,
		DIVER_ATK_POISON,
		DIVER_ATK_RANDOM,
		DIVER_ATK_RANDOM_ALL,
		DIRECT,//演出
		END,
		END_DO_NOTHING,
	}
	public enum TASK
	{
		IDLE = 99,		//!< 何もしていない。
		CANCEL = 100,	//!< キャンセル
		READY = 101,	//!< 準備
		START = 102,	//!< 開始
		PLAY = 103,		//!< 実行
		END = 104,	//!< 終了
		RESULT = 105,	//!< リザルト
	}
	/// <summary>
	/// NUM (4) sizes both pfData and textObjects; in textObjects it only counts the four labels.
	/// </summary>
	private enum EFFECT
	{
		TICKER_PANEL,			//!< 使い方
		SELECT_ICON,
		SELECT_NG_ICON,
		MARKER,
		NUM,					
	}

};
