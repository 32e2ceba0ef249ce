// Stand-in for NGUI's UIButtonColor and UIButton: the button runs its onClick list when it gets OnClick (as NGUI's camera sends on a tap) while enabled; colours are kept.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mIsEnabled = true;
	[SerializeField] string mNormalSprite;

	public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

	// A non-empty name is shown on this object's sprite at once, as in the button's normal state.
	public string normalSprite {
		get { return mNormalSprite; }
		set {
			mNormalSprite = value;
			UISprite sp = string.IsNullOrEmpty(value) ? null : GetComponent<UISprite>();
			if (sp != null) sp.spriteName = value;
		}
	}

	void OnClick ()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
