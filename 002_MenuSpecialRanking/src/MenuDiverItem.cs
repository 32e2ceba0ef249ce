/*
 * Toggles the sale and new badges of a menu button. The setters are private, but Unity's
 * SendMessage can still reach them by name.
 */
using UnityEngine;

public class MenuDiverItem : MonoBehaviour
{
	[SerializeField]
	private GameObject saleObj;

	[SerializeField]
	private GameObject newObj;

	private void setSale(bool flag)
	{
		this.saleObj.SetActive(flag);
	}

	private void setNew(bool flag)
	{
		this.newObj.SetActive(flag);
	}
}
