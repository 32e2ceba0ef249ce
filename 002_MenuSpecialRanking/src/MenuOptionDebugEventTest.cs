/*
 * Debug screen with four labels for an event trigger and three parameters. Its OK handler does
 * nothing, and back returns to the menu-select screen.
 */
using UnityEngine;

public class MenuOptionDebugEventTest : MonoBehaviour
{
    [SerializeField]
    private UILabel eventTriggerLabel;

    [SerializeField]
    private UILabel eventParam1Label;

    [SerializeField]
    private UILabel eventParam2Label;

    [SerializeField]
    private UILabel eventParam3Label;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void OnOkButton()
    {
    }

    public void OnBackButton()
    {
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_MENUSELECT);
    }
}
