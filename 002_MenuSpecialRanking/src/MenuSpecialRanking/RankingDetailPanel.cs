/*
 * Drives the ranking detail panel. It sets the title, the player's own overall or group rank, the
 * tips, and the player's diver icon. It holds list items in a container that grows as items are
 * added. Tab clicks set the toggle bitmask, swap the depths of two panels and ask the
 * RankingDetail set through SetDetail to rebuild its list, so SetDetail has to be called before
 * any tab click. Start caches the widget's size so ScrollViewAreaReset can restore it later.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MenuSpecialRanking
{
public class RankingDetailPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel				title				= null;
	[SerializeField]
	private UILabel				myRank				= null;
	[SerializeField]
	private UILabel				tips				= null;
	[SerializeField]
	private GameObject			prefabDiverInfo		= null;
	[SerializeField]
	private UIWidget			listItemContainer	= null;
	public UIScrollView			ScrollView			= null;
	public ButtonObject			ButtonPastRanking	= null;
	
	[SerializeField]
	private UICompositeToggle	m_toggle			= null;
	[SerializeField]
	private UICompositeToggle	m_rightFrameToggle	= null;
	[SerializeField]
	private UIWidget			m_leftFrameWidget	= null;
	[SerializeField]
	private UIPanel[]			m_panels			= null;
	[SerializeField]
	private UILabel				m_myRankLabel		= null;
	[SerializeField]
	private UILabel				m_tabLabel			= null;
	[SerializeField]
	private UIWidget			m_widget			= null;
	[SerializeField]
	private GameObject			m_groupName			= null;
	[SerializeField]
	private UILabel				m_groupLabel		= null;

	public ScrollViewController ScrollViewController
	{
		// Looks up the ScrollViewController on the scroll view on first access and caches it in
		// the field declared further down.
		get { return scrollViewController ?? ( scrollViewController = ScrollView.gameObject.GetComponent< ScrollViewController >() ); }
	}

	/// <summary>
	/// Holds the items created by AddList in the order they were added; the indexer reads from it.
	/// </summary>
	List<GameObject> list = new List<GameObject>();
	RankingDetail m_detail;
	int m_width;
	int m_height;

	/// <summary>
	/// The values are single bits, so they combine into the bitmask given to UICompositeToggle.
	/// </summary>
	public enum PanelKind
	{
		NONE						= 0,
		WINDOW_LEFT					= 1,
		PANEL_RIGHT					= 2,
		FRAME_LEFT					= 4,
		FRAME_RIGHT					= 8,
		TAB_SYMBOL					= 16,
	}

	public void Start()
	{
		Vector4 drawingSize	= m_widget.drawingDimensions;
		// Height is the absolute bottom edge of the drawing rectangle. Width is the left edge
		// doubled after truncation; for example, x = -250.4 gives 500.
		m_height = Math.Abs( ( int )drawingSize.y );
		m_width = Math.Abs( ( int )drawingSize.x * 2 );
	}

	public void SetTitle( string title )
	{
		this.title.text = title;
	}

	public void SetMyRank( int rank, bool isClear )
	{
		// The numbered rank is shown only for a positive rank on a cleared entry; everything else
		// reads as not joined.
		if( 0 < rank && isClear ){
			myRank.text = string.Format( SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", "rank_rank" ), rank );
		} else {
			myRank.text = SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", "not_joined" );
		}
	}

	public void SetMyGroupRank( int rank, bool isEntry, bool isUnlocked )
	{
		// A group rank shows only when unlocked and positive. An entry without one shows the
		// calculating message, and no entry shows not joined.
		if( isUnlocked && 0 < rank ){
			myRank.text = string.Format( SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", "rank_rank" ), rank );
		} else if( isEntry ){
			myRank.text = SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", "group_ranking_calculate" );
		} else {
			myRank.text = SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", "not_joined" );
		}
	}
	
	public void SetDiverID( int inventoryID )
	{
		int index = SaveData.DiverInventoryIDToIndex( inventoryID );
		
		SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex( index );
		
		// The diver icon goes under a fixed child path of this panel.
		GameObject iconPosObject = transform.Find( "list/your_rank/faceicon_pos" ).gameObject;
		
		GameObject diverObject = NGUITools.AddChild( iconPosObject, prefabDiverInfo );
		
		// SendMessage calls these methods by name on the new object's components, passing the
		// save-data diver info first and then switching to mini mode.
		diverObject.SendMessage( "initWithDiverInfo", diverInfo );
		diverObject.SendMessage( "setMiniMode" );
	}
	
	public void SetTips( string tips )
	{
		this.tips.text = tips;
	}
	
	public GameObject AddList( GameObject prefab, int bias, Vector3 pos = default(Vector3) )
	{
		GameObject obj = NGUITools.AddChild( listItemContainer.gameObject, prefab );
		obj.transform.localPosition = pos;
		list.Add( obj );
		int posY = Mathf.Abs( ( int )pos.y );
		// Width is fixed at 500 and height is the item's |y| plus bias. Each call overwrites the
		// size, so the last item added decides it; for example, y -800 with bias 120 gives 920.
		listItemContainer.SetDimensions( 500, posY + bias );
		ScrollView.UpdateScrollbars( true );
		
		return obj;
	}
	
	public GameObject this[ int index ]
	{
		get{ return list[ index ]; }
	}
	
	public void SetDetail( RankingDetail detail )
	{
		m_detail = detail;
	}

	void SwitchPanel()
	{
		// Swaps the depths of the first two panels, so whichever was behind is drawn in front;
		// calling it twice restores the order.
		int tmp = m_panels[ 0 ].depth;
		m_panels[ 0 ].depth = m_panels[ 1 ].depth;
		m_panels[ 1 ].depth = tmp;
	}

	public void GroupRankingOff()
	{
		// 23 is 16 + 4 + 2 + 1, the bits of TAB_SYMBOL, FRAME_LEFT, PANEL_RIGHT and WINDOW_LEFT.
		m_toggle.bitMaskValue = 23;
		// The left frame takes the colour of the second entry in the right frame toggle's list.
		m_leftFrameWidget.color = m_rightFrameToggle.toggleList[ 1 ].color;
	}

	public void SwitchRankingTabLabel( bool isOverall )
	{
		m_tabLabel.text = SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", isOverall ? "ranking_overall" : "ranking_group" );
	}

	public void SwitchRankingLabel( bool isOverall )
	{
		m_myRankLabel.text = SingletonMonoBehaviour< MessageData >.Instance.Get( "menu", isOverall ? "your_ranking" : "your_ranking_group" );
	}

	public void OnClick_Overall()
	{
		//リザルトからのアニメ中は制限する
		if( Menu.MenuSubRoot.IsMoveMenu() ){
			return;
		}

		// Only the FRAME_RIGHT bit is set, replacing any bits set before.
		m_toggle.bitMaskValue = ( int )PanelKind.FRAME_RIGHT;
		SwitchRanking( true );
	}
	
	public void OnClick_Group()
	{
		//リザルトからのアニメ中は制限する
		if( Menu.MenuSubRoot.IsMoveMenu() ){
			return;
		}

		m_toggle.bitMaskValue = ( int )PanelKind.FRAME_LEFT;
		SwitchRanking( false );
	}

	void SwitchRanking( bool isOverall )
	{
		// 効果音を再生
		SingletonMonoBehaviour< SoundManager >.Instance.PlaySE_ButtonSysOK();

		SwitchRankingLabel( isOverall );
		SwitchPanel();

		// Uses the RankingDetail stored by SetDetail to rebuild the list for the selected tab.
		m_detail.RebuildList();
	}

	public void SetGroupNameEnable( bool isEnable )
	{
		m_groupName.SetActive( isEnable );
	}

	public void SetGroupName( string name )
	{
		m_groupLabel.text = name;
	}
	
	ScrollViewController scrollViewController;

	public void ScrollViewAreaReset()
	{
		// Restores the size cached in Start before resetting the scroll position.
		m_widget.SetDimensions(m_width, m_height);
		ScrollView.ResetPosition();
	}
}
}
