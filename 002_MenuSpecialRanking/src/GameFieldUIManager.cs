/*
 * Opens and configures the in-game popups for a field battle: continue offers, confirmations,
 * give-up, turn-limit and game-over dialogs, pause, and the lose animation. Most dialogs go
 * through Create, which instantiates a prefab under the GameSystem center panel, and the result is
 * recorded in popup, so isBusy reports true once any of them has opened. OpenPopupContinue also
 * records which continue route it offered in selectedMode for the caller to act on after onYes.
 * Texts come from MessageData's "menu" table, and the callbacks are passed straight through to the
 * popup component.
 */
using UnityEngine;
using Gallerex.Sdk.Manager;
using Gallerex.Sdk.Util;
using ValraLix;
using ConstParameter;

public class GameFieldUIManager : GameFieldManager<GameFieldUIManager>
{
	[SerializeField]
	private UIButton buttonPause = null;

	private PopupInGame2Btn popup = null;

	/// <summary>
	/// Set only by OpenPopupContinue; it keeps its last value until that method runs again.
	/// </summary>
	public ContinueMode selectedMode = ContinueMode.Undefined;
	public enum ContinueMode : int{
		//裏も表も表示してないとき用(プレイヤーターン、移動終了時)
		Undefined  = 0,
		//少数を持っていないとき
		BuyDrop    = 1,
		//ドロップを消費して継続
		UseDrop    = 2,
		//アイテムを消費して継続
		UseItem    = 3,
	}

	/// <summary>
	/// Resolved on every access rather than cached, so the singletons need only exist when a popup
	/// is actually opened.
	/// </summary>
	private static GameSystem gameSystem   { get { return SingletonMonoBehaviour<GameSystem>.Instance; } }
	private static MessageData messageData { get { return SingletonMonoBehaviour<MessageData>.Instance; } }

	/// <summary> popUp表示中かどうか </summary>
	public bool isBusy { get { return popup != null; } }

	/// <summary> ポーズを可能にするか </summary>
	public bool enablePause
	{
		get
		{
			GlobalParamObject temp = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			// A positive SpecialStageType always allows pausing, zero allows it only after the
			// tutorial is finished, and a negative value never does.
			return (temp.SpecialStageType > 0) || (temp.SpecialStageType == 0 && SaveData.Data.bTutorialEnd);
		}
	}

	public void ResetPauseButton( EventDelegate.Callback onPause )
	{
		// Read once into a local so the button visibility and the handler setup agree on a single
		// evaluation.
		bool enablePause = this.enablePause;
		buttonPause.gameObject.SetActive( enablePause );
		if (enablePause)
		{
			EventDelegate.Set( buttonPause.onClick, onPause );
			var btnObj = buttonPause.GetComponent<ButtonObject>();
			// Routes the ButtonObject callback through the same onClick list, so both paths run
			// the onPause handler.
			btnObj.callBack = (index, param) => EventDelegate.Execute( buttonPause.onClick );
			btnObj.enableBack();
		}
	}

	private PopupInGame2Btn Create( string path, GameObject parent )
	{
		var prefab = Resources.Load( path ) as GameObject;
		var child = NGUITools.AddChild( parent, prefab ).GetComponent<PopupInGame2Btn>();

		// The true argument includes inactive children, so every object in the popup, hidden or
		// not, takes the prefab's own layer instead of the parent's.
		foreach (var trans in child.GetComponentsInChildren<Transform>( true ))
			trans.gameObject.layer = prefab.layer;

		return child;
	}
	
	/// <summary> コンティニュー画面を開く </summary>
	public PopupInGame2Btn OpenPopupContinue( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );


		int cost = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.continue_cost;
		int dcNum = SaveData.GetDCNum();

		string	textTitle	= string.Empty;
		string	textInfo	= string.Empty;
		string	textYes		= messageData.Get( "menu", "gf_continue_t_btn" );
		string	textNo		= null;// use the default.
		
		// Priority is item, then drops, then purchase: e.g. with no item 1004, a cost of 5 and 3
		// drops, neither of the first two tests passes, so the buy message and buy button text are
		// used and selectedMode becomes BuyDrop.
		SaveData.ItemInfo item = SaveData.FindItem(1004);

		//アイテムを持っていたら
		if (item != null && item.ItemNum > 0)
		{
			textInfo			= string.Format( messageData.Get( "menu", "gf_continue_t" ), item.ItemNum );
			selectedMode		= ContinueMode.UseItem;
		}
		//ドロップが足りていたら
		else if (dcNum >= cost)
		{
			textInfo			= string.Format( messageData.Get( "menu", "gf_continue_y" ), cost, dcNum );
			selectedMode		= ContinueMode.UseDrop;
		}
		//足りていなかったら
		else
		{
			textInfo			= string.Format( messageData.Get( "menu", "gf_continue_b" ), cost, dcNum );
			textYes				= messageData.Get( "menu", "gf_continue_b_btn" );
			selectedMode		= ContinueMode.BuyDrop;
		}

		popup.SetupButtonText( textYes, textNo );
		popup.SetText( textTitle, textInfo );
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}
	//アイテムを本当に使っていいか確認する用
	public PopupInGame2Btn OpenPopupContinueConfirm( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		int cost = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.continue_cost;
		int dcNum = SaveData.GetDCNum();


		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );

		string	textTitle	= string.Empty;		// No title for 2Btn, originally!!
		string	textInfo	= string.Empty;
		string	textYes		= messageData.Get( "menu", "gf_continue_yn_y_btn" );// original 'y' style.
		string	textNo		= messageData.Get( "menu", "gf_continue_yn_n_btn" );// original 'n' style.

		SaveData.ItemInfo item = SaveData.FindItem(1004);


		if (item != null && item.ItemNum > 0)
		{
			// The item message takes no arguments, while the drop message below is formatted with
			// the continue cost; selectedMode is not touched here.
			textInfo			= string.Format( messageData.Get( "menu", "gf_continue_reconfirm_yn_info_item" ) );
		}
		else
		{
			textInfo			= string.Format( messageData.Get( "menu", "gf_continue_reconfirm_yn_info_drop" ), cost );
		}


		popup.SetupButtonText( textYes, textNo );
		popup.SetText( textTitle, textInfo );
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	/// <summary> 諦める __πponὠ〆(・ω ・`)</summary>
	public PopupInGame2Btn OpenPopupGiveUp( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGame2Btn", gameSystem.Panel_Center_Center );
		
		//普通の2Btnだからタイトルあるよ
		popup.SetText
		(
			messageData.Get( "menu", "gf_continue_yn_t" ),
			messageData.Get( "menu", "gf_continue_yn_info" )
		);
		popup.SetupButtonText
		(
			messageData.Get( "menu", "gf_continue_yn_y_btn" ),
			messageData.Get( "menu", "gf_continue_yn_n_btn" )
		);
		popup.SetCallback( onYes, onNo, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	/// <summary> ターン制限オーバー </summary>
	public PopupInGame2Btn OpenPopupTurnOver( EventDelegate.Callback onYes )
	{
		// Uses the one-button prefab with a null onNo, and expects that prefab to still carry a
		// PopupInGame2Btn component.
		popup = Create( "popup/PopupInGame1Btn", gameSystem.Panel_Center_Center );
		popup.SetText( messageData.Get( "menu", "gf_turn_over_title" ), messageData.Get( "menu", "gf_turn_over_text" ) );
		popup.SetCallback( onYes, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	/// <summary> continueできなくなった </summary>
	public PopupInGame2Btn OpenPopupDisableContinue( EventDelegate.Callback onYes )
	{
		popup = Create( "popup/PopupInGame1Btn", gameSystem.Panel_Center_Center );
		popup.SetText( messageData.Get( "menu", "gf_nc_over_title" ), messageData.Get( "menu", "gf_nc_over_text" ) );
		popup.SetCallback( onYes, null, PopupInGame2Btn.CloseSe.Ok, PopupInGame2Btn.CloseSe.Ng );
		return popup;
	}

	/// <summary> ゲームオーバー時のポップアップ </summary>
	public PopupInGameLoseAnim OpenLoseUI( EventDelegate.Callback onShowCimplete )
	{
		// Does not use Create or assign popup, so this animation leaves isBusy unchanged; the
		// layer copy below mirrors the one in Create.
		var prefab = Resources.Load( "popup/PopupInGameLoseAnim" ) as GameObject;
		var child = NGUITools.AddChild( gameSystem.Panel_Center_Center, prefab ).GetComponent<PopupInGameLoseAnim>();

		foreach (var trans in child.GetComponentsInChildren<Transform>(true))
			trans.gameObject.layer = prefab.layer;

		child.onShowComplete = onShowCimplete;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "lose" );
		return child;
	}
	
	/// <summary> ゲームオーバー時のポップアップを閉じる </summary>
	public void CloseLoseUI()
	{
		// Unity's object truth test also fails for a destroyed instance, and clearing the static
		// afterwards makes a second call do nothing.
		if (PopupInGameLoseAnim.instance)
		{
			PopupInGameLoseAnim.instance.Hide();
			PopupInGameLoseAnim.instance = null;
		}
	}

	/// <summary> ゲームオーバー時のポップアップ </summary>
	public PopupInGame2Btn OpenPopupGameOver( EventDelegate.Callback onYes, EventDelegate.Callback onNo )
	{
		popup = Create( "popup/PopupInGameGameOver", gameSystem.Panel_Center_Center );

		string	titleTip	= null;
		string	infoTip		= null;
		SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsGameOver( ref titleTip, ref infoTip );

		popup.SetText( titleTip, infoTip );
		// Unlike the other dialogs this uses SetCallbackWithoutClose and passes only the Ok sound.
		popup.SetCallbackWithoutClose( onYes, onNo, PopupInGame2Btn.CloseSe.Ok );
		return popup;
	}

	/// <summary> ポーズ画面を開く </summary>
	public PopupInGamePause OpenPopupPause( EventDelegate.Callback onGiveUp, EventDelegate.Callback onClose )
	{
		popup = Create( "popup/PopupInGamePause", gameSystem.Panel_Center_Center );

		// The as cast yields null unless the prefab's component is a PopupInGamePause, so the
		// assignments below require that.
		var p = popup as PopupInGamePause;
		p.onGiveUp = onGiveUp;
		p.onClose = onClose;
		return p;
	}
}
