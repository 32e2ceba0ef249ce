/*
 * Builds and runs a gacha banner carousel that pages sideways. setGachaInfo filters the incoming
 * list, then initItems reuses or creates one grid child per shown entry. initSubPanel then sets up
 * the page dots and arrows and hooks the centering callback. Pages are 640 units wide, and
 * onScrollFinished, the arrow slide and ResetScrollPos all read and write the page index in
 * pageTempCount. An arrow click slides the view frame by frame, wraps the index and snaps the
 * panel to the exact page; a pending web gacha ID is matched against item names to open this tab
 * at that page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GachaWindow : MonoBehaviour
{
    public enum ScrollMoveState
    {
        ready,
        move,
    }

    [SerializeField]
    GameObject _gachaItem;

    [SerializeField]
    UIScrollView _scrollView;

    [SerializeField]
    UIGrid _objGrid;
	
	[SerializeField]
	GachaPageControl _pageControl;
	
	[SerializeField]
	GachaArrow _arrows;

    [SerializeField]
    GameObject _noList;

    /// <summary>
    /// Shown banner objects in page order; the item at index i is laid out at x = i * 640.
    /// </summary>
    List<GameObject> listItems = new List<GameObject>();

    public List<GachaRoot.GachaInfo> listGachaInfo = new List<GachaRoot.GachaInfo>();
    static readonly int pWidth = 640;
    /// <summary>
    /// -1 means no page was picked from a web ID; initSubPanel runs its hide and show sequence only
    /// when this is 0 or more.
    /// </summary>
    int _curPage = -1;
    GachaRoot gRoot;
    /// <summary>
    /// Blocks a second arrow click while ScrollMoveDoing is still sliding.
    /// </summary>
    private ScrollMoveState scrollMoveState;
    /// <summary>
    /// Current page index; during an arrow slide it can briefly pass either end before PageReset
    /// wraps it.
    /// </summary>
    int pageTempCount;

    void Start()
    {
        // The tab objects compared in checkItemCount, setSchemePage and hideGameObject come from
        // this parent component.
        gRoot = gameObject.transform.parent.GetComponent<GachaRoot>();
    }

    public void initItems()
    {
        listItems.Clear();
        int i = 0;
		
		for (int j = 0; j < listGachaInfo.Count; j++)
		{
			SCAPI_GachaList._GACHA_DATA data = listGachaInfo[j].data;
			// Type 6 entries with no user tickets and ticket view type 0 get no page.
			if (data.gacha_type == 6 && data.user_ticket_amount == 0 && data.gacha_ticket_view_type == 0)
			{
				continue;
			}
			
			GameObject goItem;
			// Existing grid children are reused by position, so a rebuild only creates objects for
			// entries beyond the current child count.
			if (i < _objGrid.transform.childCount)
			{
				goItem = _objGrid.transform.GetChild(i).gameObject;
			}
			else
			{
				goItem = NGUITools.AddChild(_objGrid.gameObject, _gachaItem);
				// New items are placed at the 640-unit page pitch; for example, the third item (i
				// = 2) goes to x = 1280.
				goItem.transform.localPosition = new Vector2(i * 640, 0);
			}
	        
			if (null != goItem)
			{
				listItems.Add(goItem);
				i++;
				GachaItem script = goItem.GetComponent<GachaItem>();
				script.initWithInfo(listGachaInfo[j]);
			}
		}

        // Children left over from a longer earlier list are destroyed, starting after the last
        // used index, and the grid is then laid out again.
        if (_objGrid.transform.childCount > listItems.Count)
        {
            GachaItem[] itemScripts = _objGrid.transform.GetComponentsInChildren<GachaItem>();
            for (int k = listItems.Count; k < itemScripts.Length; k++)
            {
                Destroy(itemScripts[k].gameObject);
                onScrollFinished();
            }
            _objGrid.repositionNow = true;
        }

        checkItemCount();
    }

    public void checkItemCount()
    {
        bool noItem = listItems.Count == 0 ? true : false;
        _noList.SetActive(noItem);

        // Only the ticket tab reports to the root, which lights the tab badge when the tab has at
        // least one item.
        if (gameObject == gRoot.tabTicket)
        {
            gRoot.setTicketTabBadge(!noItem);
        }
    }

    public void onScrollFinished()
    {
        // With fewer than two entries there is nothing to page, so the page control and arrows are
        // left unchanged.
        if (2 > listGachaInfo.Count)
            return;

        // Falls back to page 0 when nothing is centered or the centered object is not in
        // listItems.
        int newCenter = 0;
        if (null != _scrollView.centerOnChild && null != _scrollView.centerOnChild.centeredObject)
        {
            for (int i = 0; i < listItems.Count; i++)
            {
                if (_scrollView.centerOnChild.centeredObject == listItems[i])
                {
                    newCenter = i;
                    break;
                }
            }
        }

        _pageControl.setPage(newCenter);
		_arrows.setPage(newCenter);

		pageTempCount = newCenter;
        if (newCenter != -1)
        {
            ResetScrollPos();
        }
    }
	
    /// <summary>
    /// Returns false only outside the tutorial, when a play limit is set and the remaining plays
    /// reach zero or below. For example, limit 10 minus single count 3 minus 1 × 7 leaves 0, so the
    /// entry is dropped. A limit of 0 means no limit.
    /// </summary>
    bool CheckRemain(GachaRoot root, SCAPI_GachaList._GACHA_DATA data)
    {
        bool flg = true;
        if (root.isTutorial() == false)
        {
            if (data.gacha_play_limit_count > 0)
            {
                int remain = data.gacha_play_limit_count - data.gachaPlayCountOnce - data.gacha_play_count_multiple * data.gachaPlayCountMultiple;
                flg = 0 >= remain ? false : true;
            }
        }
        return flg;
    }

    public void setGachaInfo(List<GachaRoot.GachaInfo> list)
    {
        // Keeps the caller's list object, so entries removed below are also removed from the list
        // that was passed in.
        listGachaInfo = list;

        GachaRoot gachaRoot = GameObject.Find("menu_gacha_root(Clone)").GetComponent<GachaRoot>();
        if (null != gachaRoot)
        {
            for (int i = 0; i < listGachaInfo.Count; i++)
            {
                SCAPI_GachaList._GACHA_DATA data = listGachaInfo[i].data;
                if (false == CheckRemain(gachaRoot, data))
                {
                    listGachaInfo.RemoveAt(i);
                    // Steps back after RemoveAt so the element that moved into index i is checked
                    // too.
                    i--;
                }
            }
        }

        if (0 < listGachaInfo.Count)
        {
            initItems();
            // A pending web gacha ID picks the matching page and switches to this tab.
            if (!string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID))
            {
                _curPage = checkScheme();
                setSchemePage();
            }
            StartCoroutine(initSubPanel());
        }
        else
        {
            // initItems still runs on an empty list, so old grid children are destroyed before the
            // empty message appears.
            initItems();
            _noList.SetActive(true);
            _arrows.gameObject.SetActive(false);
            _pageControl.gameObject.SetActive(false);
        }
    }

    IEnumerator initSubPanel()
    {
        // Waits a frame so newly added grid children exist before the pages are set up.
        yield return null;
        if (0 <= _curPage)
        {
            // Items stay hidden for 0.3 s while the connect popup opened in setSchemePage is up,
            // then they are shown again.
            hideGameObject();
            yield return new WaitForSeconds(0.3f);
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
            yield return null;
            showGameObject();
            yield return null;
        }
        // The page count returned by the page control also sets the range of the arrows.
        int maxPage = _pageControl.initWithParents(_objGrid.gameObject);
		_arrows.initWithPages(maxPage);
        yield return null;
        onScrollFinished();
        yield return null;
        _objGrid.repositionNow = true;
        UIWrapContent warp = _objGrid.GetComponent<UIWrapContent>();
        warp.SortBasedOnScrollMovement();
        UICenterOnChild center = _objGrid.GetComponent<UICenterOnChild>();
        // Hooked last, so later drag-centering updates the page through onScrollFinished.
        center.onFinished = onScrollFinished;

    }

    public void showWindow()
    {
        // An inactive "pos" child marks the window as closed; opening plays the "start" trigger
        // and resets the scroll after 0.2 s.
        if (!gameObject.transform.FindChild("pos").gameObject.activeSelf)
        {
            MenuUtil.SetTrigger(gameObject, null, "start");
            StartCoroutine(updateTable());
        }
    }

    public void hideWindow()
    {
        if (gameObject.transform.FindChild("pos").gameObject.activeSelf)
        {
            MenuUtil.SetTrigger(gameObject, null, "end");
        }
    }

    public void hideWindowWithNoAnimation()
    {
        if (gameObject.transform.FindChild("pos").gameObject.activeSelf)
        {
			// Deactivates "pos" at once, so the window disappears without waiting for the "end"
			// animation.
			gameObject.transform.FindChild("pos").gameObject.SetActive(false);
            MenuUtil.SetTrigger(gameObject, null, "end");
        }
    }

    IEnumerator updateTable()
    {
        yield return new WaitForSeconds(0.2f);
        _scrollView.ResetPosition();
        onScrollFinished();
        yield return null;
    }

    /// <summary>
    /// Returns the page of the first active item whose name contains the web ID, or -1 when no item
    /// matches or the list is empty. Inactive items are skipped and not counted, so they do not
    /// shift page numbers.
    /// </summary>
    int checkScheme()
    {
        if (0 < listItems.Count)
        {
            int listCount = 0;
            for (int i = 0; i < listItems.Count; i++)
            {
                if (false == listItems[i].activeSelf)
                    continue;

                string name = listItems[i].name;
                if (name.Contains(SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID))
                {
                    return listCount;
                }
                listCount++;
            }
        }

        return -1;
    }

    void setSchemePage()
    {
        if (0 <= _curPage)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
            if (null != gRoot)
            {
                gRoot.changeTab(gameObject);
            }
            showWindow();

            // Clears the ID so it opens a page only once.
            SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID = null;
        }
        else
        {
            if (null != gRoot)
            {
                // When no page matches and this is the normal tab, the rare tab is shown instead.
                if (gameObject == gRoot.tabNormal)
                {
                    gRoot.changeTab(gRoot.tabRare);
                    gRoot.tabRare.SendMessage("showWindow");
                }
            }
        }
    }

    void hideGameObject()
    {
        // Items on the ticket tab are never hidden.
        if (gameObject == gRoot.tabTicket)
        {
            return;
        }

        for (int i = 0; i < listItems.Count; i++)
        {
            GachaItem script = listItems[i].GetComponent<GachaItem>();
            if (null != script)
            {
                script.hideItems();
            }
        }
    }

    void showGameObject()
    {
		_arrows.gameObject.SetActive(true);
        for (int i = 0; i < listItems.Count; i++)
        {
            {
                GachaItem script = listItems[i].GetComponent<GachaItem>();
                if (null != script)
                {
                    script.showItems();
                }
                _objGrid.repositionNow = true;
            }
        }
    }

    public void ArrowsClick(GameObject go)
    {
        // The click is ignored while a slide is running or while the user drags or the spring
        // panel is still moving.
        if (scrollMoveState == ScrollMoveState.move)
        {
            return;
        }
        SpringPanel springPanel = _scrollView.GetComponent<SpringPanel>();
        if (_scrollView.isDragging || (springPanel != null && springPanel.enabled))
        {
            return;
        }
        scrollMoveState = ScrollMoveState.move;

        // Only "left" and "right" change the page; the index may leave 0..count-1 here and is
        // wrapped after the slide.
        bool rigth = false;
        if (go.name == "left")
        {
            pageTempCount--;
        }
        else if (go.name == "right")
        {
            pageTempCount++;
            rigth = true;
        }

        StartCoroutine(ScrollMoveDoing(rigth));
    }

    IEnumerator ScrollMoveDoing(bool rigth)
    {
        // Target scroll x for the page; for example, page 1 gives -640. Moving right from 0 in
        // steps of -50 per frame passes -640 after 13 frames.
        int targetValue = pageTempCount * -pWidth;
        float speed = 50;
        if (rigth)
        {
            speed *= -1;
        }
        bool breakOn = false;
        SpringPanel springPanel = _scrollView.GetComponent<SpringPanel>();
        while (true)
        {
            if (_scrollView.isDragging || (springPanel != null && springPanel.enabled))
            {
                breakOn = true;
                break;
            }

            // Moving the view and the clip offset in opposite directions slides the content while
            // the visible panel area stays in place.
            Vector3 pos = _scrollView.transform.localPosition;
            pos.x += speed;
            _scrollView.transform.localPosition = pos;

            Vector3 clipOffset = _scrollView.panel.clipOffset;
            clipOffset.x -= speed;
            _scrollView.panel.clipOffset = clipOffset;

            // Stops on the first frame past the target; ResetScrollPos then snaps to the exact
            // offset.
            if ((rigth && (pos.x < targetValue)) || (!rigth && (pos.x > targetValue)))
            {
                break;
            }
            yield return null;
        }

        // If a drag or spring took over mid-slide, the slide ends without changing the page, but
        // the state still returns to ready.
        if (!breakOn)
        {
            PageReset();
            _curPage = pageTempCount;
            _pageControl.setPage(_curPage);
            _arrows.setPage(_curPage);
            ResetScrollPos();
        }

        scrollMoveState = ScrollMoveState.ready;
    }

    private void PageReset()
    {
        // Wraps the page index after a slide; with 3 items, 3 becomes 0 and -1 becomes 2.
        if (pageTempCount >= listItems.Count)
        {
            pageTempCount = pageTempCount % listItems.Count;
        }
        else if (pageTempCount < 0)
        {
            pageTempCount = listItems.Count - 1;
        }
    }

    private void ResetScrollPos()
    {
        // Sets the panel exactly to the page; for example, page 2 gives clip offset x 1280 and
        // view x -1280.
        _scrollView.panel.clipOffset = new Vector2((float)pageTempCount * pWidth, 0);
        _scrollView.transform.localPosition = new Vector3((float)-pageTempCount * pWidth, 0, 0);

        if (null != _scrollView.centerOnChild && null != _scrollView.centerOnChild.centeredObject)
        {
            GameObject centeredObject = _scrollView.centerOnChild.centeredObject;

            float locX = centeredObject.transform.localPosition.x;
            float targetValue = pageTempCount * pWidth;
            // If the centered item is off its page position, every item is placed back at index ×
            // 640 so positions match page indices again.
            if (locX != targetValue)
            {
                for (int i = 0; i < listItems.Count; i++)
                {
                    if (listItems[i])
                    {
                        Vector3 pos = listItems[i].transform.localPosition;
                        pos.x = i * pWidth;
                        listItems[i].transform.localPosition = pos;
                    }
                }
            }
        }
    }

    public UIScrollView GetUIScrollView()
    {
        return _scrollView;
    }
}
