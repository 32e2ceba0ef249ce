/*
 * Table of page dots driven by a UICompositeToggle on the same object. Raising maxPage clones the
 * inactive origin dot until there are that many children and registers each clone with the toggle,
 * whose index then marks the current page. A one-time reposition handler then recentres the row.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(UICompositeToggle))]
public class UIPageIndicator : UITable
{
	[SerializeField]
	UICompositeToggle origin;

	UICompositeToggle _toggle;
	UICompositeToggle toggle
	{
		get
		{
			if( !_toggle )
			{
				_toggle = GetComponent< UICompositeToggle >();
			}
			return _toggle;
		}
	}

	bool repositionHandlerAdded;
	Vector3? basePosition;

	[SerializeField]
	int maxpage;
	public int maxPage
	{
		get
		{
			return maxpage;
		}

		set
		{
			if(maxpage != value)
			{
				maxpage = value;
				ResetIndicator();
			}
		}
	}

	public int currentPage
	{
		get
		{
			return toggle.indexValue;
		}
		set
		{
			toggle.indexValue = value;
		}
	}
	
	void ResetIndicator()
	{
		if(!origin)
		{
			return;
		}
		origin.gameObject.SetActive(false);

		int num = GetChildList().Count;

		if(maxpage <= num)
		{
			return;
		}

		for( int i = 0; i < maxpage - num; i++ )
		{

			UICompositeToggle compositeToggle = origin.CopyObject< UICompositeToggle >( Hierarchy.Sibling.Last );
			
			compositeToggle.transform.parent = transform;
			
			compositeToggle.gameObject.SetActive(true);
			
			// AddToggleList only takes the clone when the toggle is in ToggleGroup mode.
			toggle.AddToggleList( compositeToggle );
		}

		// Reassigning the index reapplies it across the now longer list.
		toggle.indexValue = currentPage;

		repositionNow = true;

		// A single handler is added to onReposition, and it shifts the table left
		// by half its width from its original position.
		if( repositionHandlerAdded )
		{
			return;
		}
		repositionHandlerAdded = true;
		onReposition += () =>
		{
			var children = GetChildList();
			if( children.Count == 0 )
			{
				return;
			}
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( children[ 0 ] );
			Vector3 v = ( children.Last().localPosition - children.First().localPosition );
			v /= 2;
			// Example: first dot at x 0, last at 80, half width 10 and padding 2 give v.x 52, so
			// the row sits 52 left of its first recorded position.
			v.x += padding.x + bounds.extents.x;

			if( !basePosition.HasValue )
			{
				basePosition = transform.localPosition;
			}
			transform.localPosition = basePosition.Value - v;
		};
	}
}
