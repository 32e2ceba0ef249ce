/*
 * Holds popup references. SetText fills whichever labels are assigned, and SetButtonCallback binds
 * an action to a button's click by index.
 */
using UnityEngine;
using System;
using Gallerex.Coffee.UI;

public class PopupParts : MonoBehaviour {
    public ButtonObject m_button1;
	public ButtonObject m_button2;
	public ButtonObject m_button3;
    public UIButton[] m_UiButton;

    public UILabel m_title;
    public UILabel m_description; 
	
    public void SetText(string title = "", string message = ""){
        if(m_title != null){
        m_title.text = title;
        }
        if(m_description != null){
        m_description.text = message;
        }
    }
        
    public void SetButtonCallback(int Idx, Action Callback = null) {
        if (m_UiButton != null && Idx < m_UiButton.Length) {
            // EventDelegate.Set replaces existing click handlers. A null callback installs a
            // no-op, and an index at or past the array length is ignored.
            EventDelegate.Set(m_UiButton[Idx].onClick, new EventDelegate.Callback(Callback ?? (() => { })));
        }
    }       
}
