/*
 * Sets up the diver selection screen. Awake instantiates the scroll prefab under the offset
 * object, keeps its MenuDiverScroll, hides the cost display and the empty-sort message, and shows
 * the sort button. The getters expose the scroll's parts and return null until Awake has created
 * the scroll. Callers then configure the title, the party cost total, the sort label, the back and
 * sort buttons, and the side profile list.
 */
using UnityEngine;
using Gallerex.Sdk.Extensions;

/// <summary>
/// ダイバー選択スクロールリストの設定
/// </summary>
public class MenuDiverSelect : MonoBehaviour
{
	public GameObject menuDiverScrollPrefab;
	private MenuDiverScroll _menudiverScroll;
	
	[SerializeField]
	private ButtonObject _backButton;
	[SerializeField]
	private ButtonObject _sortButton;
	[SerializeField]
	private GameObject _scrollOffset;
	[SerializeField]
	private GameObject _costObject;
	[SerializeField]
	private GameObject _sortInfoNone;
	[SerializeField]
	private UISprite _titleSprite;
	[SerializeField]
	private UILabel _costValueLabel;
	[SerializeField]
	private UILabel _costMaxValueLabel;
	[SerializeField]
	private UILabel _sortTitleLabel;
	private Color _overColor = new Color(1f, 0f, 0f, 1f);

	private const float TITLE_LOGO_SCALE = 1.25f;	//ロゴの拡大倍率

	void Awake()
	{
		GameObject menudiverSelectObj = NGUITools.AddChild(_scrollOffset, menuDiverScrollPrefab);
		_menudiverScroll = menudiverSelectObj.GetComponent<MenuDiverScroll>();
		
		_costObject.SetActive(false);
		_sortButton.gameObject.SetActive(true);
		_sortInfoNone.SetActive(false);
	}

	void Start()
	{
		// -365 is the vertical position of the resource bar on this screen.
		Menu.MenuSubRoot.showItemResources(-365f);
	}

	/// <summary>
	/// ページのタイトルを指定して変更
	/// </summary>
	public void setPageTitle(MenuDiverType type)
	{
		if (null != _titleSprite)
		{
			_titleSprite.spriteName = type.GetAlias();
			_titleSprite.MakePixelPerfect();
			// The sprite is first made pixel-perfect and then enlarged by 1.25 with truncation, so
			// 200×40 becomes 250×50.
			_titleSprite.width = (int)(_titleSprite.width * TITLE_LOGO_SCALE);
			_titleSprite.height = (int)(_titleSprite.height * TITLE_LOGO_SCALE);
		}
	}

	public GameObject getScrollViewObject()
	{
		if(null == _menudiverScroll)
		{
			return null;
		}
		return _menudiverScroll.scrollViewObject;
	}
	public UIScrollView getScrollView()
	{
		if (null == _menudiverScroll)
		{
			return null;
		}
		return _menudiverScroll.scrollView;
	}
	public GameObject getScrollBarObject()
	{
		if (null == _menudiverScroll)
		{
			return null;
		}
		return _menudiverScroll.scrollBarObject;
	}
	public GameObject getScrollGridObject()
	{
		if (null == _menudiverScroll)
		{
			return null;
		}
		return _menudiverScroll.gridObject;
	}
	public UIWidget getWidget()
	{
		if (null == _menudiverScroll)
		{
			return null;
		}
		return _menudiverScroll.widget;
	}

	public void setCostValues(int index)
	{
		if (null != _costObject)
		{
			_costObject.SetActive(true);
		}
		if(null != _costMaxValueLabel)
		{
			_costMaxValueLabel.text = string.Format("/{0}", SaveData.Data.partyCost);
		}
		if (null != _costValueLabel)
		{
			int cost = 0;
			// Walks the four slots of party index. An id of 0 or less is an empty slot; any other
			// id is resolved to its saved record and then to master data for the cost.
			for (int i = 0; i < 4; i++)
			{
				int diverid = SaveData.GetPartySetsIndex(index, i);
				if (0 < diverid)
				{
					SaveData.DiverInfo devir = SaveData.GetDiverInfoIndex(diverid);
					DiversData.DiverData divder = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[devir.DiverID];
					cost += divder.cost;
				}
			}
			_costValueLabel.text = cost.ToString();

			// For example, costs 10, 12, 15 and 8 total 45; against a partyCost of 40 the label
			// shows "45" in red next to "/40".
			bool flag = (cost > SaveData.Data.partyCost);
			if (flag == true)
			{
				_costValueLabel.color = this._overColor;
			}
		}
	}

	public void setSortTitle()
	{
		if(null != _sortTitleLabel)
		{
			_sortTitleLabel.text = MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		}
	}

	public void hideSortButton()
	{
		if(null != _sortButton)
		{
			// Collapses the vertical scale immediately instead of deactivating the object, so the
			// button stays active while unseen.
			TweenScale.Begin(_sortButton.gameObject, 0f, new Vector3(1f, 0f, 1f));
		}
	}

	public void setBackButton(ButtonObject.callbackButton callback, int param)
	{
		if(null != _backButton)
		{
			_backButton.callBackParam = param;
			_backButton.callBack = callback;
			_backButton.enableBack();
		}
	}

	public void setSortButton(ButtonObject.callbackButton callback, int param)
	{
		if (null != _sortButton)
		{
			_sortButton.callBackParam = param;
			_sortButton.callBack = callback;
		}
	}

	public void setProfileScroll(System.Collections.Generic.List<int> list)
	{
		// Finds the side scroller by its scene path. If it is not found, nothing happens. The list
		// is passed with null as the second argument.
		GameObject subobj = GameObject.Find("menu_sub_root/scroll_side");
		if (subobj != null)
		{
			DiverProfileScroller sideScroll = subobj.GetComponent<DiverProfileScroller>();
			sideScroll.CreateList(list, null);
		}
	}

	public void showSortNoneMessage(bool flag)
	{
		_sortInfoNone.SetActive(flag);
	}
}
