/*
 * Persistent menu singleton that lives across scenes. Each frame it copies server time into the
 * save data and regenerates action points. While a stage is paused it also drives the pause window
 * through the state held in pauseState. Pause() opens the window in TOP and routes its buttons to
 * selectCallback, which can open the options, start a two-step exit confirmation
 * (selectCallback_YN, then selectCallback_YN2) or close the window; Escape stands in for back or
 * no in each state. The option screen maps sliders to saved volumes and a flick switch to the
 * HIDE_ATB flag. It also owns the app-quit popup, the registered button list used for foreground
 * checks, and the Google Play achievement helper.
 */
using UnityEngine;
using System.Collections.Generic;

// メニューのメインシステム
public class MenuSystem : SingletonMonoBehaviour<MenuSystem>
{
	/// <summary>
	/// Knob x offset for the on side of the switch; the off side uses -52, so the knob travels
	/// between -52 and 52.
	/// </summary>
	private const float c_halfDist = 52.0f;

	public enum TYPE_SLIDER
	{
		BGM,
		SE,
		VOICE,

		COUNT,
	}

	public enum TYPE_FLICK
	{
		ATB,

		COUNT,
	}

	private enum PAUSE_STATE
	{
		NONE,
		TOP,
		OPTION,
		POPUP,
		POPUP2,
	}
	/// <summary>
	/// pauseUpdate dispatches on this state, and each callback checks it to ignore buttons from the
	/// wrong state; NONE means no pause window is in use.
	/// </summary>
	private PAUSE_STATE pauseState = PAUSE_STATE.NONE;

	/// <summary>
	/// Child object names under the option root, indexed by TYPE_SLIDER; the index is also cast to
	/// SaveData.VOLUME_ID, so the order must match both.
	/// </summary>
	private string[] typeSliderName = new string[]
	{
		"music",
		"fx",
		"voice",
	};
	private string[] typeFlickName = new string[]
	{
		"atb",
	};

	GameObject optionFlickObj; // スイッチ制御用（フリック）
	FlickButtonObject flick;

	GameObject pause;
	/// <summary>
	/// Current yes/no popup of the exit confirmation; it is replaced when moving between the two
	/// confirmation steps and set to null when the first step is cancelled.
	/// </summary>
	GameObject pause_yn;

	UISlider[] slider = new UISlider[(int)TYPE_SLIDER.COUNT];

	bool bPause = false;
	bool bCleard = false;
	/// <summary>
	/// Set when the player confirms leaving the stage; IsExit reads it and clears it.
	/// </summary>
	bool bExit = false;

	GooglePlayAchievement googlePlay = null;

	[SerializeField]
	[HideInInspector]
	public MenuUtil menuUtil = new MenuUtil();

	/// <summary>
	/// Buttons added through RegistButton; IsForeground compares a layer against the highest layer
	/// among them.
	/// </summary>
	List<GameObject> buttonList = new List<GameObject>();

	// ヘルプ
	[HideInInspector]
	[SerializeField]
	public Tips tips = new Tips();

	// 終了ポピュレーション表示用
	GameObject app_end_yn = null;

	public void Awake()
	{
		// The duplicate is destroyed, but the surviving instance still runs Init, so it looks up
		// the pause window in the newly loaded scene.
		if( this != SingletonMonoBehaviour<MenuSystem>.Instance )
		{
			// 重複生成防止
			Destroy( gameObject );
			SingletonMonoBehaviour<MenuSystem>.Instance.Init();
			return;
		}
		
		// 全シーン共通なので、破棄しない
		DontDestroyOnLoad(gameObject);
		Init();

		// TIPSデータ読み込み
		tips.LoadTips();
	}

	void Start()
	{
		ResetGooglePlay();
	}

	public void ResetGooglePlay()
	{
		googlePlay = new GooglePlayAchievement();
		googlePlay.Start();
	}

	private void Init()
	{
		{
			// ポーズウィンドウ
			do
			{
				// do/while(false) lets each failed lookup break out early; if the panel or the
				// window is absent, pause keeps its previous value.
				GameObject obj_parent = GameObject.Find("Panel_Center_Center");
				if( null == obj_parent ) break;

				Transform obj = obj_parent.transform.Find("pause_window_2");
				if( null == obj ) break;

				pause = obj.gameObject;
				if (RootViewController.aspect5x8)
				{
					MenuUtil.WidgetSize(pause, "blackmat", RootViewController.fw, RootViewController.fh);
				}
			} while( false );
		}
	}

	/// <summary>
	/// Formats seconds as h:mm:ss when at least one hour is present and as m:ss otherwise, with
	/// hours wrapping at 24. For example, 3725 gives 1:02:05, 125 gives 2:05, 45 gives 0:45, and
	/// 90000 (25 h) gives 1:00:00.
	/// </summary>
	public static string TimeToString( int time )
	{
		string s = string.Empty;
		int h = time/3600%24;
		int m = time/60%60;
		int sec = time%60;
		if( h > 0 )
		{
			s += h.ToString() + ":";
			s += string.Format("{0:D2}", m) + ":";
		}
		else if( m >= 0 )
		{
			s += m.ToString() + ":";
		}
		s += string.Format("{0:D2}", sec);
	
		return s;
	}

	private void Update()
	{
		// 現在の時間を取得
		SaveData.GameData data = SaveData.Data;
		data.playTimeNow = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;

		// While ap is below max, apTime is the time since the recovery baseline. For example, with
		// interval 300, ap 3 of 5 and 650 elapsed, two points are gained, leaving ap 5, apTime 50
		// and the baseline moved 600 later.
		if (data.ap < data.apMax)
		{
			// 個人ポイントを算出
			data.apTime = data.playTimeNow - data.ap_recovery_at;
			if (data.apTime < 0)
			{
				// 戻ってたら時刻取り直し
				data.ap_recovery_at = data.playTimeNow;
				data.apTime = 0;
			}

			// Every whole interval elapsed gains one point, up to max, and the remainder is
			// carried over by advancing the baseline one interval per point.
			while (data.ap < data.apMax && data.apTime >= data.ap_recovery_interval)
			{
				// 個人ポイント回復処理
				data.ap++;
				data.ap_recovery_at += data.ap_recovery_interval;
				data.apTime -= data.ap_recovery_interval;
			}
		}
		else
		{
			// At max the timer is held at zero with the baseline at now, so recovery counts from
			// the frame in which ap first drops below max.
			data.apTime = 0;
			data.ap_recovery_at = data.playTimeNow;
		}
		
		menuUtil.Update();

		if (bPause)
		{
			pauseUpdate();
		}
	}

	/// <summary>
	/// Escape acts as back: in TOP it opens the exit confirmation just as idx 2 does, and in either
	/// popup it picks no. In OPTION the sliders and switch are instead synced every frame.
	/// </summary>
	private void pauseUpdate()
	{
		switch (pauseState)
		{
		case PAUSE_STATE.TOP:
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					selectCallback(2, 0);
				}
				break;
			}
		
		case PAUSE_STATE.OPTION:
			{
				UpdateOptionButton(slider, optionFlickObj, flick);
				break;
			}

		case PAUSE_STATE.POPUP:
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					selectCallback_YN(0, 0);
				}
				break;
			}
		
		case PAUSE_STATE.POPUP2:
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					selectCallback_YN2(0, 0);
				}
				break;
			}
		}
	}

	public void StageStart()
	{
		bCleard = false;
	}

	public void StageCleard()
	{
		bCleard = true;
	}

	public bool IsStageCleard()
	{
		return bCleard;
	}

	public void StageCleardReset()
	{
		bCleard = false;
	}

	/// <summary>
	/// Sets each volume slider from its saved percent, scaled so that the default volume sits at
	/// the slider midpoint. With default 0.5 the ratio is 1.0, so a saved 50 shows as 0.5 and
	/// anything above 100 clamps to 1. The ATB switch is then shown from HIDE_ATB.
	/// </summary>
	public void InitOptionButton(ref UISlider[] slider, ref GameObject flickObj, ref FlickButtonObject flickButton, GameObject parent, string rootName)
	{
		for (int i = 0; i < (int)TYPE_SLIDER.COUNT; i++)
		{
			string name = rootName + "/" + typeSliderName[i];
			GameObject obj = parent.transform.Find(name).gameObject;
			if (null != obj)
			{
				Transform trans = obj.transform.Find("volume_slider/Slider");
				if (null != trans)
				{
					slider[i] = trans.GetComponent<UISlider>();
					if (null != slider[i])
					{
						float ratio = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault((SaveData.VOLUME_ID)i) * 2.0f;
						int value = SaveData.GetVolume((SaveData.VOLUME_ID)i);

						float fValue = (((float)value) * 0.01f) / ratio;
						slider[i].value = Mathf.Clamp(fValue, 0.0f, 1.0f);
					}
				}	
			}
		}
		{
			string name = rootName + "/" + typeFlickName[(int)TYPE_FLICK.ATB];
			flickObj = parent.transform.Find(name).gameObject;
			if (null != flickObj)
			{
				Transform trans = flickObj.transform.Find("switch");
				if (null != trans)
				{
					flickButton = trans.GetComponent<FlickButtonObject>();
					if (null != flickButton)
					{
						// Param 0 is the one case selectCallbackFlick forwards to Check.
						flickButton.callBackParam = 0;
						SwitchOptionButton(!SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB), flickObj);
					}
				}	
			}
		}
	}

	/// <summary>
	/// Shows the on or the off label and places the knob at +52 for on or -52 for off.
	/// </summary>
	public void SwitchOptionButton(bool flag, GameObject obj)
	{
		if (null != obj)
		{
			{
				UILabel uiLabel = obj.transform.Find("switch/on").GetComponent<UILabel>();
				if(uiLabel) uiLabel.gameObject.SetActive( flag ? true : false );

				uiLabel = obj.transform.Find("switch/off").GetComponent<UILabel>();
				if(uiLabel) uiLabel.gameObject.SetActive( flag ? false : true );
					
				UISprite movePos = obj.transform.Find("switch/switch_move").GetComponent<UISprite>();
				if(movePos) movePos.transform.localPosition = new Vector3( (flag ? c_halfDist : -52.0f), 0, 0 );
			}
		}
	}

	/// <summary>
	/// Handles the pause window buttons by idx. 4 returns from options to the top, 3 opens options,
	/// 2 opens the first exit confirmation, and 1 closes the pause, which is ignored unless the
	/// state is TOP.
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		switch (idx)
		{
		case 4:
			bExit = false;
			pause.GetComponent<Animator>().SetTrigger("pause");
			pauseState = PAUSE_STATE.TOP;

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	
			ButtonsObject buttonNT = pause.GetComponent<ButtonsObject>();
			if(null != buttonNT) buttonNT.disableBack();

			break;

		// 設定
		case 3:
			bExit = false;
			pause.GetComponent<Animator>().SetTrigger("option");
			InitOptionButton(ref slider, ref optionFlickObj, ref flick, pause, "option_parts");
			// The flick callback is attached only while it is unset, so reopening the options does
			// not reassign it.
			if (null != flick && null == flick.callBack) flick.callBack = selectCallbackFlick;
			pauseState = PAUSE_STATE.OPTION;

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	
			ButtonsObject buttonOP = pause.GetComponent<ButtonsObject>();
			if(null != buttonOP) buttonOP.enableBack(4);

			break;

		// 戻る.
		case 2:
		
			// The popup is built from a prefab on the centre panel; yes (param 1) and no (param 0)
			// both lead to selectCallback_YN.
			GameObject baseObj = GameObject.Find("Panel_Center_Center");
			GameObject rsc = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
			pause_yn = NGUITools.AddChild(baseObj, rsc);
			MenuUtil.SetLayer(pause_yn, rsc.layer);

			MenuUtil.LabelText(pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pause_yn"));

			ButtonObject yes = pause_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			yes.callBackParam = 1;
			yes.callBack = selectCallback_YN;

			ButtonObject no = pause_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			no.callBackParam = 0;
			no.callBack = selectCallback_YN;

			MenuUtil.SetBool(pause_yn, null, "switch", true);

			pauseState = PAUSE_STATE.POPUP;

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	
			break;

		// 閉じる
		case 1:
			if (PAUSE_STATE.TOP != pauseState) return;
			bExit = false;
			// Undoes what Pause() set up: sound resumes, divers are unlocked and the state returns
			// to NONE.
			pause.GetComponent<Animator>().SetTrigger("end");
			SingletonMonoBehaviour<SoundManager>.Instance.Pause( false );
			SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll( false );
			bPause = false;
			pauseState = PAUSE_STATE.NONE;

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	
			break;
		}
	}

	// dir: 左 => -1, tap　=> 0, 右 => 1, time: 押された時間
	private void selectCallbackFlick( int dir, int param, float time )
	{
		switch( param )
		{
			case 0:	Check( dir, time, optionFlickObj ); break;
		}
	}

	/// <summary>
	/// b is the state the switch shows, the inverse of the HIDE_ATB flag. A press shorter than 0.2 s counts
	/// as a flick; a longer one is judged by where the knob was left.
	/// </summary>
	public void Check( int dir, float time, GameObject obj )
	{
		bool b = !SaveData.TestFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );

		if( dir == 0 )
		{	// タップ
			b = !b;
		}
		else if( time < 0.2f )
		{	// 最初の数値と移動量で判定
			// A short flick changes the state only when it points away from the current side: with
			// the switch on, a left flick turns it off and a right flick leaves it on.
			if(( 0 < dir && !b ) || ( dir < 0 && b ))
			{	// ドラッグする方向にスイッチが入っていない(オフ位置にある)ので位置を反転
				b = !b;
			}
		}
		else
		{	// スライド中はスイッチの位置で判定
			if( optionFlickObj != null )
			{
				UISprite uiSprite = obj.transform.Find("switch/switch_move").GetComponent<UISprite>();
				if(uiSprite)
				{
					float pos = uiSprite.transform.localPosition.x;
					// A knob left at exactly 0 keeps the current state.
					if( pos < 0.0f )	b = false;
					else if( 0.0f < pos )	b = true;
				}
			}
		}

		SwitchOptionButton( b, obj );
		// The switch state is stored inverted: on clears HIDE_ATB and off sets it.
		if( b )		SaveData.ClearFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		else		SaveData.SetFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	// 画面更新
	public void UpdateOptionButton( UISlider[] sliderObj, GameObject optionObj, FlickButtonObject flickObj )
	{
		// Reverses the mapping in InitOptionButton: the 0..1 slider becomes 0..ratio and is saved
		// as an integer percent, so with default 0.5 a slider at 0.75 saves 75. Every slider is
		// written every frame while the options are open.
		for( int i = 0; i < (int)TYPE_SLIDER.COUNT; i++ )
		{
			if( sliderObj[i] != null )
			{
				float ratio = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault((SaveData.VOLUME_ID)i) * 2.0f;
				float fValue = Mathf.Lerp( 0.0f, ratio, sliderObj[i].value );
				SaveData.SetVolume( (SaveData.VOLUME_ID)i, (int)( fValue * 100.0f ));
			}
		}
		// スイッチ
		if( flickObj != null && flickObj.IsTap() )
		{
			UISprite uISprite = optionObj.transform.Find("switch/switch_move").GetComponent<UISprite>();
			if( uISprite != null )
			{
				bool b = !SaveData.TestFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );

				// While held, the knob starts from its current side and is offset by GetDir,
				// clamped to the track; for example, on at 52 with -30 gives 22.
				float org = ( b ) ? c_halfDist : -52.0f;
				float pos = org + flickObj.GetDir();
                pos = Mathf.Clamp(pos, -52.0f, c_halfDist);
				uISprite.transform.localPosition = new Vector3( pos, 0, 0);
			}
		}
	}

	// 終了ボタン
	void selectCallback_YN( int idx, int param )
	{
		// Ignored once the exit is confirmed, when no popup exists, or while the second step is
		// up, so buttons on a replaced popup cannot act.
		if( null == pause_yn || pauseState == PAUSE_STATE.POPUP2 || bExit ) return;

		MenuUtil.SetBool(pause_yn, null, "switch", false);

		// Param 0 (no) closes the popup back to TOP; param 1 (yes) swaps it for a second
		// confirmation whose buttons lead to selectCallback_YN2.
		switch( param )
		{
			case 0:
				MenuUtil.DestroyObject( pause_yn, 10 );
				pauseState = PAUSE_STATE.TOP;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_backicon");
	
				pause_yn = null;
				break;
			case 1:
				MenuUtil.DestroyObject( pause_yn, 10 );
				GameObject baseObj = GameObject.Find("Panel_Center_Center");
				GameObject rsc = Resources.Load( "menu/menu_common/common_popup_2btn_small" ) as GameObject;
				pause_yn = NGUITools.AddChild( baseObj, rsc );
				MenuUtil.SetLayer( pause_yn, rsc.layer );

				MenuUtil.LabelText( pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu",	"gf_continue_yn_info" ));

				ButtonObject yes = pause_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				yes.callBackParam = 1;
				yes.callBack = selectCallback_YN2;
				ButtonObject no = pause_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				no.callBackParam = 0;
				no.callBack = selectCallback_YN2;

				MenuUtil.SetBool( pause_yn, null, "switch", true );

				pauseState = PAUSE_STATE.POPUP2;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	
				break;
		}
	}

	// 終了確認ボタン
	void selectCallback_YN2( int idx, int param )
	{
		if( null == pause_yn || bExit || PAUSE_STATE.NONE == pauseState ) return;

		MenuUtil.SetBool(pause_yn, null, "switch", false);

		// Param 0 returns to the first confirmation rather than to TOP; param 1 commits the exit.
		switch( param )
		{
			case 0:
				MenuUtil.DestroyObject( pause_yn, 10 );
				GameObject baseObj = GameObject.Find("Panel_Center_Center");
				GameObject rsc = Resources.Load( "menu/menu_common/common_popup_2btn_small" ) as GameObject;
				pause_yn = NGUITools.AddChild( baseObj, rsc );
				MenuUtil.SetLayer( pause_yn, rsc.layer );

				MenuUtil.LabelText( pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu",	"pause_yn" ));

				ButtonObject yes = pause_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				yes.callBackParam = 1;
				yes.callBack = selectCallback_YN;
				ButtonObject no = pause_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				no.callBackParam = 0;
				no.callBack = selectCallback_YN;

				MenuUtil.SetBool( pause_yn, null, "switch", true );
	
				pauseState = PAUSE_STATE.POPUP;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;

			case 1:
				LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
				// A running recording, where recording is allowed and the stage is not an event
				// stage, is stopped and posted as a loss before leaving.
				if( lobi.CanUseRecord() && !SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag )
				{ 
					if( Kayac.Lobi.SDK.LobiRecBridge.IsCapturing() )
					{
						lobi.RecordStop();	// 中断
						lobi.PostMovie( LobiWrapper.PostType.LOSE ); 
					}
				}

				// The caller is expected to consume bExit through IsExit; here the pause state is
				// cleared, but sound and divers are not restored as they are when closing.
				bExit = true;
				pause.GetComponent<Animator>().SetTrigger("end");

				bPause = false;
				pauseState = PAUSE_STATE.NONE;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_ok");
				break;
		}
	}

	public void Pause()
	{
		// Does nothing while already paused. Otherwise it opens the window, pauses sound, fills in
		// the labels, locks divers and routes the window buttons to selectCallback.
		if( bPause ) return;

		pause.SetActive( true );
		pause.GetComponent<Animator>().SetTrigger("start");
		SingletonMonoBehaviour<SoundManager>.Instance.Pause( true );

		// タイトル切り替え
		if( SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType > 0 )
			MenuUtil.LabelText( pause, "pause_parts/stage_num", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.chapter_title );
		else
			MenuUtil.LabelText( pause, "pause_parts/stage_num", string.Format("Stage {0}", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo));

		EnemyManager enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		// The wave counter has 1 added, so a counter of 0 with a max of 3 reads BATTLE 1/3.
		MenuUtil.LabelText( pause, "pause_parts/battle_num", string.Format("BATTLE {0}/{1}", enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountMaxDisp ));
		MenuUtil.LabelText( pause, "pause_parts/stage_name", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.stage_name);

		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll( true );

		ButtonsObject basicButton = pause.GetComponent<ButtonsObject>();
		if(null != basicButton)
		{
			basicButton.callBackParam = 0;
			basicButton.callBack = selectCallback;
		}

		bPause = true;
		pauseState = PAUSE_STATE.TOP;
	}

	public bool IsPause()
	{
		return bPause;
	}

	public bool IsExit()
	{
		// Reads the flag and clears it, so a confirmed exit is reported only to the first caller.
		bool ret = bExit;
		bExit = false;

		return ret;
	}

	public void RegistButton( GameObject obj )
	{
		buttonList.Add( obj );
	}

	public void UnregistButton( GameObject obj )
	{
		buttonList.Remove( obj );
	}

	public bool IsForeground( int layer_id )
	{
		// True when layer_id is at least the highest layer among registered non-null buttons. With
		// buttons on layers 5 and 8, layer 8 passes and layer 5 does not; with no buttons the
		// highest stays -1, so any layer of -1 or more passes.
		int priorId = -1;
		foreach( var obj in buttonList )
		{
			if( obj != null && priorId <= obj.layer ) priorId = (int)obj.layer;
		}

		if( priorId <= layer_id ) return true;

		return false;
	}

	// Androidの端末のバックキーの状態を取得
	public bool IsPressBackKey_Android()
	{
		// 全部見て最前面、バックキー有効チェック
		if( SingletonMonoBehaviour<EventManager>.Instance != null &&
			!SingletonMonoBehaviour<EventManager>.Instance.IsActive() &&

			SingletonMonoBehaviour<ServerClient>.Instance != null &&
			!SingletonMonoBehaviour<ServerClient>.Instance.IsPopupShow() &&

			Menu.MenuSubRoot != null &&
			!Menu.MenuSubRoot.IsPopupActive() &&

			!Menu.Instance.IsPopupActive() &&

			Input.GetKeyDown(KeyCode.Escape) )
		{
			// Reached only when no event, server popup or menu popup is active and Escape went
			// down this frame.
			return true;
		}

		return false;
	}

	// アプリ終了のポピュレーションを作成
	public void CreateQuitPopup()
	{
		// Only one quit popup exists at a time; calling again while it is open does nothing.
		if( app_end_yn == null )
		{
			GameObject baseObj = GameObject.Find("Panel_Center_Center");
			GameObject rsc = Resources.Load( "menu/menu_common/common_popup_2btn" ) as GameObject;
			app_end_yn = NGUITools.AddChild( baseObj, rsc );
			MenuUtil.SetLayer( app_end_yn, rsc.layer );
			MenuUtil.LabelText( app_end_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "app_end_yn" ));

			ButtonObject yes = app_end_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			// Here yes is param 0 and no is param 1, the reverse of the pause popups.
			yes.callBackParam = 0;
			yes.callBack = selectCallbackQuit;
			ButtonObject no = app_end_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			no.callBackParam = 1;
			no.callBack = selectCallbackQuit;
			no.enableBack();
		}
	}

	void selectCallbackQuit( int idx, int param )
	{
		if( app_end_yn != null )
		{
			// The popup is destroyed first, so UpdateConfirmQuit returns false whichever button
			// was pressed.
			Destroy( app_end_yn );
			app_end_yn = null;
		}

		switch( param )
		{
			case 0:	// 終了
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

				Application.Quit();
				break;
			case 1:	// 終了キャンセル
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
		}
	}

	// アプリ終了確認ポピュレーション実行中か
	public bool UpdateConfirmQuit()
	{
		return ( app_end_yn != null );
	}

	public void ShowAchievementList()
	{
		if( googlePlay != null )
		{
			googlePlay.ShowAchievementList();
		}
	}

	// GooglePlay Achievement更新クラスUpdate
	public bool UpdateGooglePlay()
	{
		if( googlePlay != null )
		{
			return googlePlay.Update();
		}

		return false;
	}

	// アチーブメント実績チェック
	public void CheckAchievement()
	{
		if( googlePlay != null ) googlePlay.CheckAchievement();
	}
}
