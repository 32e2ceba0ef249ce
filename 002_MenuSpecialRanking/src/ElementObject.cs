using UnityEngine;

/// <summary>
/// 属性アイコン
/// </summary>
public class ElementObject : MonoBehaviour
{
	ELEMENT elementIDSmall = ELEMENT.NONE;

	public ELEMENT ElementIDSmall
	{
		get { return elementIDSmall; }
		set {
			elementIDSmall = value;
			// The sprite follows the value. A non-gem element has an empty suffix and gives
			// "atb_icon_48_".
			GetComponent<UISprite>().spriteName = "atb_icon_48_" + ElementUtil.Suffix(value);
		}
	}
}
