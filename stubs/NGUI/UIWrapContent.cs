// Stand-in for NGUI's UIWrapContent: lines its children up itemSize apart along the scroll view's direction, in their current order; no wrapping while scrolling.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	public void SortBasedOnScrollMovement ()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		UIScrollView scroll = panel != null ? panel.GetComponent<UIScrollView>() : null;
		if (scroll == null) return;
		bool horizontal = scroll.movement == UIScrollView.Movement.Horizontal;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) children.Add(transform.GetChild(i));
		if (horizontal) children.Sort(UIGrid.SortHorizontal);
		else children.Sort(UIGrid.SortVertical);
		for (int i = 0; i < children.Count; ++i) {
			children[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
		}
	}
}
