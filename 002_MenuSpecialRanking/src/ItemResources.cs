/*
 * Shows the player's money, exchange points and diver count against capacity in a bar. Start
 * collapses the bar's vertical scale to zero, and Show and Hide tween it open or shut over 0.2
 * seconds. Update rewrites every label from SaveData each frame, so the values stay current
 * without any notification.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ItemResources : MonoBehaviour
{
	private const float _animationSpeed = 0.2f;

	[SerializeField]
	private UILabel lblHaveMoney;
	[SerializeField]
	private UILabel lblExchangePoint;
	[SerializeField]
	private UILabel lblHaveDiver;
	[SerializeField]
	private UILabel lblMaxDiver;

	void Start()
	{
		// A zero duration applies the collapsed scale immediately, so the bar starts hidden.
		TweenScale.Begin(this.gameObject, 0f, new Vector3(1f, 0f, 1f));
	}

	void Update()
	{
		this.setMoney();
		this.setExchangePoint();
		this.setHaveDiver();
	}

	public void setPosition(float height)
	{
		// Callers such as MenuDiverRoot and MenuDiverSelect place the bar at a screen-specific
		// height through Menu.MenuSubRoot.showItemResources.
		this.gameObject.transform.localPosition = new Vector3(0f, height, 0f);
	}

	public void Show()
	{
		TweenScale.Begin(this.gameObject, _animationSpeed, new Vector3(1f, 1f, 1f));
	}

	public void Hide()
	{
		TweenScale.Begin(this.gameObject, _animationSpeed, new Vector3(1f, 0f, 1f));
	}

	private void setMoney()
	{
		if (null != lblHaveMoney)
		{
			lblHaveMoney.text = SaveData.Data.Money.ToString();
		}
	}

	private void setExchangePoint()
	{
		if (null != lblExchangePoint)
		{
			lblExchangePoint.text = SaveData.Data.ExChangePoint.ToString();
		}
	}

	private void setHaveDiver()
	{
		if (null != lblHaveDiver)
		{
			// The displayed count is one less than diverList.Count.
			lblHaveDiver.text = (SaveData.Data.diverList.Count - 1).ToString();
		}
		if (null != lblMaxDiver)
		{
			lblMaxDiver.text = string.Format("/{0}", SaveData.Data.CardMax);
		}

		// The red check uses the full Count. For example, with CardMax 100 and 101 list entries,
		// the labels read "100" and "/100" and turn red.
		if (SaveData.Data.CardMax < SaveData.Data.diverList.Count)
		{
			lblHaveDiver.color = lblMaxDiver.color = Color.red;
		}
		else
		{
			lblHaveDiver.color = lblMaxDiver.color = Color.white;
		}
	}
}
