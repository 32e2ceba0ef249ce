/*
 * Scroll view that lays out accordion headers. In Awake it takes every UIAccordionElement beneath
 * it in hierarchy order, initialises each, gives them a grid arrangement matching the scroll
 * movement and shared cell sizes, and subscribes to their open and close events. When one opens or
 * closes, each header after it in the list is tweened down or up by that element's child count
 * times CellHeight.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent (typeof(UIPanel))]
public class UIAccordionPanel : UIScrollView 
{
	Transform myTransform;

	[SerializeField]
	float CellHeight = 100f;
	[SerializeField]
	float CellWidth = 100f;

	public System.Action OnStarted;

	/// <summary>
	/// 子要素のリスト
	/// </summary>
	List<UIAccordionElement> list 			= new List<UIAccordionElement>();

	public bool IsAnimating
	{
		get
		{
			if(tweenPosition == null)
			{
				return false;
			}
			return tweenPosition.enabled;
		}
	}
	void Awake()
	{
		myTransform = transform;

		// The list order decides which headers count as following ones in OnExpand and OnCollapse.
		list = myTransform.GetComponentsInChildren<UIAccordionElement> ().ToList();
		foreach (UIAccordionElement element in list) 
		{
			element.Init();
			
			element.OnExpand += OnExpand;
			element.OnCollapse += OnCollapse;
			
			switch(movement)
			{
			case Movement.Horizontal:
				element.arrangement = UIGrid.Arrangement.Horizontal;
				break;
			case Movement.Vertical:
				element.arrangement = UIGrid.Arrangement.Vertical;
				break;
			}
			element.CellHeight = CellHeight;
			element.CellWidth = CellWidth;
		}
		
		OnStarted.Exec ();
	}

	TweenPosition tweenPosition;
	
	void Update ()
	{
		if(tweenPosition != null)
		{
			tweenPosition = null;
		}
	}

	#region アコーディオンの開閉時のアニメーション
	void OnExpand(UIAccordionElement element)
	{
		int index = list.IndexOf (element);

		for (int i = index + 1; i < list.Count; i++) 
		{
			Vector3 v = list [i].transform.localPosition;
			// Example: CellHeight 100 and an element with 3 children move each later header 300
			// units down from where it currently is, with x set to 0.
			tweenPosition = TweenPosition.Begin (
				list [i].gameObject,
				0.2f,
				new Vector3 (0f, v.y - (CellHeight * element.Count), 0f)
			);
		}
	}
	void OnCollapse(UIAccordionElement element)
	{
		int index = list.IndexOf (element);

		for (int i = index + 1; i < list.Count; i++) 
		{
			Vector3 v = list [i].transform.localPosition;
			tweenPosition = TweenPosition.Begin (
				list [i].gameObject,
				0.2f,
				new Vector3 (0f, v.y + (CellHeight * element.Count), 0f)
			);
		}
	}
	#endregion

	#region ユーティリティ
	/// <summary>
	/// Each Expand call fires OnExpand, so later headers shift once per opened element; elements
	/// still tweening are skipped.
	/// </summary>
	public void ExpandAll()
	{
		foreach (UIAccordionElement element in list) 
		{
			element.Expand();
		}
	}

	public void CollapseAll()
	{
		foreach (UIAccordionElement element in list) 
		{
			element.Collapse();
		}
	}
	
	public void HideHeaders()
	{
		foreach (UIAccordionElement element in list) 
		{
			element.gameObject.SetActive (false);
		}
	}
	
	public UIAccordionElement this [int index]
	{
		get{return list [index];}
	}

	#endregion
}
