/*
 * Centres the child of a UITable that is nearest the scroll panel's centre. Every interval seconds
 * while not dragged, it springs to the next child, wrapping from the last to the first.
 * SetupWrapContent makes the strip endless by cloning edge children. Once the table has
 * repositioned, it jumps the view by one loop length whenever the clip offset leaves the range
 * between the first child and its clone. An optional UIPageIndicator follows the centred child.
 */
using UnityEngine;

/// <summary> 
/// スクロールで子要素を中央に動かしていく処理
/// </summary>
[RequireComponent(typeof(UITable))]
public class UIAutoScrollOnChild : UICenterOnChild
{
	[SerializeField]
	UIPageIndicator pageIndicator;

	UITable _table;
	UITable table
	{
		get
		{
			if( _table == null )
			{
				_table = GetComponent<UITable>();
			}
			return _table;
		}
	}

	void Start ()
	{
		// The first automatic advance waits two intervals, for example 10 seconds with the default
		// interval of 5.
		wait = interval * 2f;
		currentIndex = 0;
		Recenter();
	}

	void Update ()
	{
		Cache();

		if( !m_ScrollView )
		{
			return;
		}

		if( transform.childCount == 0 )
		{
			return;
		}

		CheckClosest();

		UpdateAutoScroll();

		UpdateWrapContent();

		UpdatePageIndicator();
	}
	
	[SerializeField]
	Vector2 m_Offset;
	[SerializeField]
	Vector2 clipOffset;
	[SerializeField]
	Vector3 moveAbsolute = Vector3.zero;

	Transform m_CenteredObject;
	Transform m_NextCenterObject;
	bool  isWraped;
	[SerializeField]
	float currentOffset = 5f;
	[SerializeField]
	int currentIndex;
	float wait;
	[SerializeField]
	float interval = 5f;

	UIScrollView m_ScrollView;
	bool m_Cached;
	void Cache()
	{
		if( m_Cached )
		{
			return;
		}
		originalStrength = springStrength;
		// The strength read here is put back every time centring finishes.
		onFinished += delegate(){ springStrength = originalStrength; };

		m_Cached = true;
		m_ScrollView = NGUITools.FindInParents< UIScrollView >( gameObject );
		m_Table = GetComponent< UITable >();
	}

	void CheckClosest()
	{
		Cache();

		Vector3[] v = m_ScrollView.panel.worldCorners;
		// worldCorners 0 and 2 are opposite corners, so their midpoint is the panel centre.
		Vector3 scrollCenter = (v[2] + v[0]) * 0.5f;

		float min = float.MaxValue;
		for( int i = 0, imax = transform.childCount; i < imax; i++ )
		{
			Transform t = transform.GetChild( i );
			float sqrDist = Vector3.SqrMagnitude( t.position - scrollCenter );
			if( sqrDist < min )
			{
				min = sqrDist;
				m_CenteredObject = t;
				currentIndex = i;
			}
		}

		if( pageIndicator )
		{
			pageIndicator.currentPage = currentIndex;
		}

		// With 4 children, the child after index 3 is index 0.
		int nextIndex = ( currentIndex + 1 ) % transform.childCount;
		m_NextCenterObject = transform.GetChild( nextIndex );
	}

	void UpdateAutoScroll()
	{
		// Dragging, a non-positive interval or a missing next child keep restarting the countdown.
		if( interval <= 0 || m_ScrollView.isDragging || !m_NextCenterObject ) 
		{
			wait = interval;	// reset time
			return;
		}

		wait -= Time.deltaTime;

		if( wait < 0 )
		{
			wait = interval;	// reset time
			CenterOn( m_NextCenterObject );
		}

	}

	public void SetupPageIndicator()
	{
		Cache();
		if( pageIndicator )
		{
			pageIndicator.maxPage = transform.childCount;
		}
	}
	void UpdatePageIndicator()
	{
		if( !pageIndicator || pageIndicator.maxPage ==  0 )
		{
			return;
		}

		// After wrapping, child 0 is the clone of the last page, so indices shift by one: with 3
		// pages, A at index 1 and its clone at index 4 both give page 0.
		pageIndicator.currentPage = (isWraped ? currentIndex - 1 : currentIndex) % pageIndicator.maxPage;
	}

	public void SetupWrapContent( System.Action<Transform, Transform> _act = null )
	{
		Cache();

		if( isWraped || transform.childCount < 2 )
		{
			return;
		}
		isWraped = true;
		
		SetupPageIndicator();
	
		m_ScrollView.restrictWithinPanel = false;
		m_Table.keepWithinPanel = false;

		// Children A B … C become C' A B … C A' B', keeping a copy of each neighbour at both ends;
		// the page count is taken before the clones exist.
		Transform a1 = m_WrapContentFirst = transform.GetChild( 0 );
		Transform b1 = transform.GetChild( 1 );
		Transform c1 = transform.GetChild( transform.childCount - 1 );
		
		Transform a2 = m_WrapContentFirst2 = a1.CopyObject( Hierarchy.Sibling.Last, _act );
		b1.CopyObject( Hierarchy.Sibling.Last, _act );
		c1.CopyObject( Hierarchy.Sibling.First, _act );

		m_Table.repositionNow = true;

		// Clone positions are only valid after the table repositions, so the offsets are measured
		// a little later in TableReset.
		Invoke("TableReset", 0.1f);
	}
	
	void TableReset()
	{
		m_Table.onReposition -= TableReset;
		isWrapReady = true;
		
		Vector3 reset = Vector3.zero;

		switch(m_ScrollView.movement)
		{
		case UIScrollView.Movement.Horizontal:
			m_Offset.x = m_WrapContentFirst.localPosition.x - 0.5f;
			m_Offset.y = m_WrapContentFirst2.localPosition.x - 0.5f;
			// Example: A at x 0 and A' at x 600 give a range of -0.5 to 599.5 and a jump of 600.
			moveAbsolute.x = m_Offset.y - m_Offset.x;
			moveAbsolute.y = 0;
			
			reset.x = m_WrapContentFirst.localPosition.x;
			break;
		case UIScrollView.Movement.Vertical:
			m_Offset.x = m_WrapContentFirst.localPosition.y - 0.5f;
			m_Offset.y = m_WrapContentFirst2.localPosition.y - 0.5f;
			moveAbsolute.x = 0;
			moveAbsolute.y = m_Offset.y - m_Offset.x;

			reset.y = m_WrapContentFirst.localPosition.y;
			break;
		}

		m_ScrollView.MoveRelative(m_ScrollView.transform.localPosition - reset);
	}

	Transform m_WrapContentFirst;
	Transform m_WrapContentFirst2;
	bool isWrapReady;

	void UpdateWrapContent()
	{
		if( !isWrapReady )
		{
			return;
		}

		clipOffset = m_ScrollView.panel.clipOffset;
		int mode = 0;
		switch(m_ScrollView.movement)
		{
		case UIScrollView.Movement.Horizontal:
			currentOffset = clipOffset.x;
			break;
		case UIScrollView.Movement.Vertical:
			currentOffset = clipOffset.y;
			break;
		default:
			return;
		}
		
		if( currentOffset < m_Offset.x )
		{
			mode = -1;
		}
		else if( m_Offset.y < currentOffset )
		{
			mode = 1;
		}

		if( mode != 0 )
		{
			// MoveRelative shifts the clip offset by the opposite amount, so in the example 610
			// becomes 10. Momentum and spring are stopped so the jump is not undone, and then the
			// view is recentred.
			m_ScrollView.MoveRelative( moveAbsolute * mode );
			m_ScrollView.currentMomentum = Vector2.zero;
			m_ScrollView.DisableSpring();

			CheckClosest();
			if( m_CenteredObject )
			{
				CenterOn( m_CenteredObject );
			}
		}
	}

	private UITable m_Table;

	float originalStrength;
}
