using UnityEngine;

// A stage button on the quest map: one attribute button per element under st_button_ac, a
// shadow over locked stages, the stage number label and the sign shown while the cursor is on it.
public class StageSymbol : MonoBehaviour
{
	[SerializeField]
	private ButtonObject m_button = null;
	[SerializeField]
	private GameObject m_sign = null;

	private int id;

	public void SetID(int id)
	{
		this.id = id;
	}

	public void SetButton(ButtonObject.callbackButton callback, int param)
	{
		m_button.callBackParam = param;
		m_button.callBack = callback;
	}

	// Shows the button of the stage's element (ELEMENT value) and lifts the shadow.
	public void Enable(int attr)
	{
		for (int i = (int)ELEMENT.WHITE; i <= (int)ELEMENT.PURPLE; i++) {
			MenuUtil.Active(gameObject, "st_button_ac/button_" + i, i == attr);
		}
		MenuUtil.Active(gameObject, "st_button_shadow", false);
	}

	public void Disable()
	{
		Enable(-1);
		MenuUtil.Active(gameObject, "st_button_shadow", true);
	}

	// A stage being unlocked looks locked until its opening effect (MenuStageSelect OPEN_STAGE_WAIT).
	public void ToDisableColor()
	{
		Disable();
	}

	public void SetStageText(string text)
	{
		MenuUtil.LabelText(gameObject, "st_num_label", text);
	}

	public void SetTextColor(Color color)
	{
		MenuUtil.WidgetColor(gameObject, "st_num_label", color);
	}

	public GameObject GetObject()
	{
		return m_sign;
	}
}
