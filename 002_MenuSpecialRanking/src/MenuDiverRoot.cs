/*
 * Builds and handles the diver submenu. Start resets the sequence, plays background music and
 * places the resource bar. The first Update builds one button per ButtonENUM value before back,
 * skipping the goddess button when there are no goddesses, wires the back button, and then
 * advances Seq so the build runs only once. Every button calls SelectCallback with its enum value,
 * which plays a sound and switches to the matching menu screen.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using Gallerex.Sdk.Manager;
using Gallerex.GeneralUtil;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Extensions;
using Object = UnityEngine.Object;

public class MenuDiverRoot : MonoBehaviour
{
	enum ButtonENUM
	{
		[AliasAttribute("menu_diver_btntxt_team")]
		menu_party_formation,
		[AliasAttribute("menu_diver_btntxt_leader")]
		menu_element_leader,
		[AliasAttribute("menu_diver_btntxt_powerup")]
		menu_party_powerup,
		[AliasAttribute("menu_diver_btntxt_parameter")]
		menu_party_param_powerup,
		[AliasAttribute("menu_diver_btntxt_evolve")]
		menu_party_evolve,
		[AliasAttribute("menu_diver_btntxt_diverlist")]
		menu_party_diverlist,
		[AliasAttribute("menu_diver_btntxt_goddess")]
		menu_party_megami,
		[AliasAttribute("menu_diver_btntxt_exshop")]
		menu_exchange_items,
		back,
	};

	[SerializeField]
	private UITable table;
	/// <summary>
	/// Build state: 0 means the buttons have not been built yet, and 1 means idle.
	/// </summary>
	private int Seq;
	private readonly float TABLE_PADDING_X = -10f;
	private readonly float TABLE_PADDING_Y_6 = -43f;

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		Seq = 0;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);
		// -420 is the vertical position of the resource bar on this screen.
		Menu.MenuSubRoot.showItemResources(-420f);
	}

	void OnDestroy()
	{
	}

	// Update is called once per frame
	void Update()
	{
		switch (Seq)
		{
			case 0:
				{
					InitPartySelect();
				}
				break;
			case 1:
				{

				}
				break;
		}
	}

	/// <summary>
	/// 各パーツとボタンの初期化
	/// </summary>
	void InitPartySelect()
	{
		GameObject menuTable = table.gameObject;

		int nButton = 0;
		// Indexed by enum value rather than by the number of buttons created, so skipping the
		// goddess button does not shift the colours. 1 selects pink and 0 purple, one entry for
		// each of the eight values before back.
		int[] btnType = new int[8] { 0, 1, 1, 0, 0, 1, 1, 0};

		for(int i = 0;i < (int)ButtonENUM.back;i++)
		{
			if (i == (int)ButtonENUM.menu_party_megami && SaveData.Data.goddessList.Count <= 0) continue;

			string path = "menu_diver_item";
			// Each button is instantiated from the "menu_diver_item" Resources prefab as a child
			// of the table.
			GameObject buttonobj = NGUITools.AddChild(menuTable , Resources.Load(path) as GameObject);

			if(buttonobj != null)
			{
				// The object is named after the enum value, for example
				// "menu_party_evolve(Clone)".
				buttonobj.name = string.Format("{0}(Clone)", (ButtonENUM)i);
				ButtonObject button = buttonobj.transform.FindChild("pos").GetComponent<ButtonObject>();
				if(button != null)
				{
					// The enum value travels as callBackParam, and SelectCallback switches on it.
					button.callBackParam = i;
					button.callBack = SelectCallback;
				}

				UISprite sprite = buttonobj.transform.FindChild("pos/bg").GetComponent<UISprite>();
				if(null != sprite)
				{
					sprite.spriteName = (btnType[i] > 0) ? "menu_diver_btnbox_pink" : "menu_diver_btnbox_purple";
					sprite.MakePixelPerfect();
				}

				sprite = buttonobj.transform.FindChild("pos/title").GetComponent<UISprite>();
				if(null != sprite)
				{
					// The title sprite comes from the alias on the enum value, for example
					// "menu_diver_btntxt_evolve".
					sprite.spriteName = ((ButtonENUM)i).GetAlias();
					sprite.MakePixelPerfect();

					sprite.transform.localPosition = new Vector3(15f, 0f, 0f);
				}

				// The badges are set by message name, so any component on the button with setNew
				// or setSale receives the call.
				if (i == (int)ButtonENUM.menu_party_diverlist && SaveData.CheckNewDiver())
				{
					buttonobj.SendMessage("setNew", true);
				}
				if (i == (int)ButtonENUM.menu_exchange_items && SaveData.Data.bSaleExShop)
				{
					buttonobj.SendMessage("setSale", true);
				}

				++nButton;
			}
		}

		GameObject btnBack = gameObject.transform.Find("btn_back").gameObject;
		if(btnBack != null)
		{
			ButtonObject button = btnBack.GetComponent<ButtonObject>();
			if(button != null)
			{
				// Giving the back button the value back makes SelectCallback play the cancel sound
				// and go to screen 41.
				button.callBackParam = (int)ButtonENUM.back;
				button.callBack = SelectCallback;
				button.enableBack();
			}
		}

		// Repositioning happens after all children have been added, so the table lays them out in
		// a single pass.
		table.Reposition();
		++Seq;
	}

	/// <summary>
	/// ボタンが押されたときの動作
	/// </summary>
	/// <param name="idx"> idx番目のボタン </param> 
	/// <param name="param"> パラメータ </param> 
	public void SelectCallback(int idx, int param)
	{
		//すでに遷移が始まっていたら
		if(Menu.MenuSubRoot.IsMoveMenu()) return;
		SingletonMonoBehaviour<EventManager>.Instance.Touch((int)idx);
		// The first switch picks only the sound: cancel for back, OK for everything else.
		switch (param)
		{
			case (int)ButtonENUM.back:{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SE_RESULT_NO.SE_RESULT_NO_CANCEL);

					break;
				}
			default:
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SE_RESULT_NO.SE_RESULT_NO_OK);
				}
				break;
		}
		
		// The second switch picks the target screen. Power-up and parameter power-up both open
		// screen 2 and differ only in the bSwitchPramTab flag set before the change.
		switch (param)
		{
			case (int)ButtonENUM.menu_party_formation:
				{
					Menu.MenuSubRoot.ChangeMenu(9);
				}
				break;
			case (int)ButtonENUM.menu_element_leader:
				{
					Menu.MenuSubRoot.ChangeMenu(10);
					Menu.MenuSubRoot.prevTab = 1;
				}
				break;
			case (int)ButtonENUM.menu_party_powerup:
				{
					SaveData.Data.bSwitchPramTab = false;
					Menu.MenuSubRoot.ChangeMenu(2);
				}
				break;
			case (int)ButtonENUM.menu_party_param_powerup:
				{
					SaveData.Data.bSwitchPramTab = true;
					Menu.MenuSubRoot.ChangeMenu(2);
				}
				break;
			case (int)ButtonENUM.menu_party_evolve:
				{
					Menu.MenuSubRoot.ChangeMenu(12);
				}
				break;
			case (int)ButtonENUM.menu_party_megami:
				{
					Menu.MenuSubRoot.ChangeMenu(24);
				}
				break;
			case (int)ButtonENUM.menu_party_diverlist:
				{
					Menu.MenuSubRoot.ChangeMenu(31);
				}
				break;
			case (int)ButtonENUM.menu_exchange_items:
				{
					Menu.MenuSubRoot.ChangeMenu(73);
				}
				break;
			case (int)ButtonENUM.back:
				{
					// Back is the only transition that passes true as the second argument.
					Menu.MenuSubRoot.ChangeMenu(41, true);
				}
				break;
			default:
				{
				}
				break;
		}
	}
}
