/*
 * Builds a party menu screen and sends each button press on to another submenu. Start plays
 * background music and resets Seq. The first Update then runs InitPartySelect, which fills in the
 * card and money labels, adds one button prefab per menu entry under the scroll list, wires every
 * button and the back button to SelectCallback, and lays out the table. SelectCallback reads the
 * enum value stored on the pressed button, plays a sound and asks Menu.MenuSubRoot to change menu.
 */
using UnityEngine;
using System;

public class MenuPartySelect : MonoBehaviour
{
   

    enum ButtonENUM
    {
        // メニュー
        menu_party_formation = 0,       //!< パーティ編成
        menu_party_powerup = 1,       //!< 育成する
        menu_party_param_powerup = 2,       //!< 育成する
        menu_party_evolve = 3,       //!< 進化させる
        menu_party_megami = 4,       //!< 女神編成
        menu_party_diverlist = 5,       //!< ダイバーリストへ
        back = 6
    };


    [SerializeField]
    private UITable                     table = null                        ;

    /// <summary>
    /// Step counter for Update: 0 means the buttons are not built yet, and InitPartySelect raises
    /// it so it runs only once.
    /// </summary>
    private int Seq;

    private readonly float TABLE_PADDING_X = -10f;
    private readonly float TABLE_PADDING_Y_6 = -43f;


    // Use this for initialization
    void Awake()
    {
    }


    void Start()
    {
        

        Seq = 0;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( 1, 30 );
    }

    // Update is called once per frame
    void Update()
    {
        switch ( Seq )
        {
            case 0:     //!< 初期化
                    InitPartySelect();
                
                break;
        }
    }

    /// <summary>
    /// 編成選択の初期化
    /// </summary>
    void InitPartySelect()
    {
        GameObject	listRoot		= gameObject.transform.Find( "scroll_offset/scroll" ).gameObject;

        // 所持カード表示初期化
        MenuValueDisp.InitHaveCard( gameObject );

        // Gemを取得
        MenuUtil.LabelMoney( gameObject, "have_diver/money/money_value" );


        // The padding is changed only when the goddess button will be added; otherwise the table
        // keeps its inspector padding.
        if ( SaveData.Data.goddessList.Count > 0 )
        {
            table.padding = new Vector2( TABLE_PADDING_X, TABLE_PADDING_Y_6 );
        }


        int num = 0;
        // Loops over enum values 0 to 5, so back (6) gets no list button and is wired to the
        // separate btn_back object below.
        for ( int i = 0 ; i < 6 ; i ++ )
        {
            if ( i == (int)ButtonENUM.menu_party_megami &&
                 SaveData.Data.goddessList.Count <= 0 )
            {
                continue;
            }

            // The prefab is found by the enum name, so for example i = 3 loads the Resources
            // prefab "menu_party_evolve"; renaming an enum member breaks its lookup.
            string prefabName = ((ButtonENUM)i).ToString();
            GameObject addObject = NGUITools.AddChild( listRoot, Resources.Load( prefabName ) as GameObject );

            if ( addObject != null )
            {
                ButtonObject button;

                button = addObject.transform.FindChild( "pos" ).GetComponent<ButtonObject>();
                if ( button != null )
                {
                    // Storing i lets SelectCallback tell the buttons apart by the same enum value,
                    // even when the goddess entry is skipped.
                    button.callBackParam = i;
                    button.callBack = SelectCallback;
                }

                num++;
                    
            }

        }

		//----------------------------------------------
		// 戻るボタンの処理
		//----------------------------------------------
		GameObject backObject = gameObject.transform.Find( "btn_back" ).gameObject;
		if ( backObject != null )
		{
			ButtonObject button = backObject.GetComponent<ButtonObject>();
            if ( button != null )
            {
                button.callBackParam = (int)ButtonENUM.back;
                button.callBack = SelectCallback;
                button.enableBack();
            }
		}

        // Runs after all children are added, so the layout includes every button and the padding
        // set above.
        table.Reposition();

        // Moves Seq past 0, so Update stops calling InitPartySelect.
        Seq ++;
    }

    public void SelectCallback( int idx, int param )
    {
		//----------------------------------------
		// メニューが移動中は動かないようにする
		//----------------------------------------
		if ( Menu.MenuSubRoot.IsMoveMenu() )
		{
			return;
		}

		// Runs only when no menu move is in progress, since the early return above skips
		// everything after it.
		SingletonMonoBehaviour<EventManager>.Instance.Touch( idx );

        // Only the back button plays the "Result" sound with argument 1; every other value,
        // including unknown ones, uses 0.
        switch ( param )
        {
            default:
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" ,
                                                                      0);
                break;

            case (int)ButtonENUM.back:
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" ,
                                                                      1);
                break;
        }

		switch ( param )
		{
			default:
				break;

            case (int)ButtonENUM.menu_party_formation:
                Menu.MenuSubRoot.ChangeMenu( 9,false,20);
                break;

            // Both powerup entries open the same menu and differ only in the bSwitchPramTab value
            // written to SaveData before the change.
            case (int)ButtonENUM.menu_party_powerup:
                SaveData.Data.bSwitchPramTab = false;
                Menu.MenuSubRoot.ChangeMenu( 2,false,20);
                break;

            case (int)ButtonENUM.menu_party_param_powerup:
                SaveData.Data.bSwitchPramTab = true;
                Menu.MenuSubRoot.ChangeMenu( 2,false,20);
                break;

            case (int)ButtonENUM.menu_party_evolve:
                Menu.MenuSubRoot.ChangeMenu( 12,false,20);
                break;

            case (int)ButtonENUM.menu_party_megami:
                Menu.MenuSubRoot.ChangeMenu( 24,false,20);
                break;

            case (int)ButtonENUM.menu_party_diverlist:
                Menu.MenuSubRoot.ChangeMenu( 31,false,20);
                break;

            case (int)ButtonENUM.back:
                // Back is the only case that passes true as the second argument to ChangeMenu.
                Menu.MenuSubRoot.ChangeMenu( 41,true,20);
                break;
		}
    }
}
