/*
 * Gives other code the substory screen's list view and lets it wire the back button with a
 * callback and an integer parameter.
 */
using UnityEngine;

public class MenuSubstory : MonoBehaviour
{
	public enum ObjectType
	{
		NEW,
		CLEAR,
		LOCK,
		QUEST,
		TIME,
		NO_CONTINUE,
	}

	[SerializeField]
	private ButtonObject m_backButton;

	[SerializeField]
	private GameObject m_listView;

	public void SetBackButton(ButtonObject.callbackButton callback, int param)
	{
		m_backButton.callBackParam = param;
		m_backButton.callBack = callback;
		m_backButton.enableBack();
	}

	public GameObject GetScrollView()
	{
		return m_listView;
	}
}
