/*
 * Builds and runs a gallery screen of diver face icons on a scroll view, driven each frame by
 * Update dispatching on Seq. The first step of the select phase collects gallery entries from the
 * diver data and save data. It passes their count to ScrollViewController, which is given a
 * callback that builds each icon, and fills the side list with the same diver IDs. gallery_lists
 * and get_diver_list are filled together, so an icon's index selects both its layout entry and the
 * diver opened on tap. After a 30-frame wait the screen idles at SubSeq 1, refreshing scrollbars
 * every frame while selectCallback handles taps.
 */
using System.Collections.Generic;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

public class MenuGalleryView : MonoBehaviour
{
    public enum G_SEQ
    {
        ERROR = -2,
        WAITE = -1,
        SELECT = 0,
        DIVER_ST = 10,
        END = 99999,
    }

    //--------------------------------------
    private int Seq;
    /// <summary>
    /// Phase restored when the WAITE countdown reaches below zero; only SetWait sets it.
    /// </summary>
    private int BackSeq;
    private int SubSeq;
    private int WaitCount;
    private GameObject faceIcon;
    [SerializeField] UIScrollView scrollView;
    [SerializeField] GameObject container;
    [SerializeField] UIWidget widget;
    /// <summary>
    /// Icon grid of 5 columns, 120 apart horizontally and 150 down per row, with the first icon at
    /// (-256, -80).
    /// </summary>
    private int grid_x = 5;
    private float grid_dx = 120.0f;
    private float grid_dy = -150.0f;
    private float grid_sx = -256.0f;
    private float grid_sy = -80.0f;
    
    /// <summary>
    /// Icons created by callbackCreateGalleryList; releaseDiverList destroys them.
    /// </summary>
    private List<GameObject> divers = new List<GameObject>();
    /// <summary>
    /// Diver ID for each gallery entry, in the same order as gallery_lists, with -1 for a diver not
    /// in the saved list; the side list is built from it too.
    /// </summary>
    private List<int> get_diver_list = new List<int>();
    /// <summary>
    /// Next gallery_lists index to build. The creation callback uses this counter rather than its
    /// index argument, so icons are placed in the order the callbacks arrive; it is reset to 0
    /// before each build.
    /// </summary>
    private int galleryCount;
    
    public class GalleryInfo
    {
    	public int diverID = -1;
    	public int orderNO = -1;
	}
    private List<GalleryInfo> gallery_lists = new List<GalleryInfo>();

    //--------------------------------------
    void Awake()
    {
        Seq = 0;
        SubSeq = 0;
        WaitCount = 0;
        galleryCount = 0;
    }

    void Start()
    {
        faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
        Seq = 0;
    }

    void Update()
    {
        switch (Seq)
        {
            case (int)G_SEQ.WAITE:
                if ((WaitCount -= 1) < 0)
                {
                    Seq = BackSeq;
                    WaitCount = 0;
                }
                break;

            case (int)G_SEQ.ERROR:
                break;

            case (int)G_SEQ.SELECT:
                UpdateGallerySelect();
                break;
        }
    }

    //***************************************************************************
    // 初期化
    //***************************************************************************
    private void InitGallerySelect()
    {
        GameObject obj = gameObject;

        GameObject root_view = obj.transform.Find("scroll_offset/scroll").gameObject;

        //戻るボタンのイベント
        ButtonObject tapObj = obj.transform.Find("btn_back").GetComponent<ButtonObject>();
        if (tapObj != null)
        {
            tapObj.callBackParam = 0;
            tapObj.callBack = selectCallback;
            tapObj.callBackTap = selectCallbackTap;
            tapObj.enableBack();
        }

        MenuUtil.LabelText(gameObject, "title/title_bg/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallary"));

        get_diver_list.Clear();

        ScrollViewController listController = root_view.GetComponent<ScrollViewController>();
        listController.firstSetNum = 20;
        galleryCount = 0;
        setGalleryList();
        int num = gallery_lists.Count;

        if (num > 0)
        {
            listController.CreateListStart(container, num, callbackCreateGalleryList, listPos);
        }

        //サイドリスト生成
        GameObject side_list = GameObject.Find("menu_sub_root/scroll_side");
        if (null != side_list)
        {
            DiverProfileScroller scroller = side_list.GetComponent<DiverProfileScroller>();
            scroller.CreateList(get_diver_list, null);
        }

        SetWait(Seq, 30);
        SubSeq++;
    }

    /// <summary>
    /// Appends entries in the order DiverSets enumerates, skipping null divers; the order number is
    /// kept only for display and does not sort the list.
    /// </summary>
    void setGalleryList()
    {
        gallery_lists.Clear();

        SaveData.UpdateGetDiverList();

        foreach (KeyValuePair<int, DiversData.DiverData> it in SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets)
        {
            int diverID = it.Key;
            int gallatyNO = -1;
            DiversData.DiverData diver = it.Value;
            if (diver == null)
            {
                continue;
            }

            //ギャラリー登録があるダイバーでそれぞれのダイバーの処理
            if (diver.gallary_type == 0 && diver.gallary_order_no > 0)
            {
                gallatyNO = diver.gallary_order_no;

                // List<int>.Find returns 0 when nothing matches, so a diver absent from the saved
                // list is recorded as -1, and a tap on it opens no profile.
                if (SaveData.Data.get_diver_list.Find(x => x == diverID) == 0)
                {
                    diverID = -1;
                }
                if (gallatyNO > 0)
                {
                    GalleryInfo info = new GalleryInfo();
                    info.orderNO = gallatyNO;
                    info.diverID = diverID;
                    gallery_lists.Add(info);
                    get_diver_list.Add(diverID);
                }
            }
        }
    }


    /// <summary>
    /// Example: num 7 gives column 2 and row 1, so the position is (2*120 - 256, 1*-150 - 80) =
    /// (-16, -230).
    /// </summary>
    private Vector3 listPos(int num)
    {
        int x = num % grid_x;
        int y = num / grid_x;

        return new Vector3(x * grid_dx + grid_sx, y * grid_dy + grid_sy, 0);
    }

    private GameObject callbackCreateGalleryList(GameObject parent, int index)
    {
        GameObject container = setDiver(parent, listPos(galleryCount), gallery_lists[galleryCount].diverID, galleryCount, gallery_lists[galleryCount].orderNO, 10);
        divers.Add(container);
        galleryCount++;
        return container;
    }


    void releaseDiverList()
    {
        for (int i = 0; i < divers.Count; i++)
        {
            Destroy(divers[i]);
        }
        divers.Clear();
        get_diver_list.Clear();
    }

    /// <summary>
    /// The tap param is offsetIndex + index: for example 10 + 2 = 12 for the third icon, which
    /// selectCallback maps back to index 2.
    /// </summary>
    private GameObject setDiver(GameObject listView, Vector3 pos, int diverID, int index, int orderNo, int offsetIndex)
    {
        GameObject go = NGUITools.AddChild(listView, this.faceIcon);
        MenuFaceIcon faceIcon = go.GetComponent<MenuFaceIcon>();
        ButtonObject tapObj = go.GetComponent<ButtonObject>();
        if (tapObj != null)
        {
            tapObj.callBackParam = offsetIndex + index;
            tapObj.callBack = selectCallback;
            tapObj.callBackTap = selectCallbackTap;
        }
        faceIcon.Position(pos);
        faceIcon.SetFaceIconDiverID(diverID);
        faceIcon.SetActive((int)FACE_ICON_SPRITE.MASK, false);
        faceIcon.ResetDisp();
        faceIcon.SetActive((int)FACE_ICON_SPRITE.BANNER_PEKE, false);
        faceIcon.SetGalleryNumber(orderNo);

        // Grows the scroll content height to reach half a row below this icon; for pos.y of -230
        // it gives 230 + 75 = 305.
        int y = Mathf.Abs((int)pos.y);
        int yy = Mathf.Abs((int)grid_dy) / 2;
        widget.SetDimensions(600, y + yy);
        scrollView.UpdateScrollbars(true);

        return go;
    }

    private void UpdateGallerySelect()
    {
        switch (SubSeq)
        {
            case 0:
                InitGallerySelect();
                break;

            // Scrollbars are refreshed every frame while the screen idles.
            case 1:
                scrollView.UpdateScrollbars(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Acts only after the initial wait, on step 1. Param 0 leaves for the menu; params from 10
    /// upward are icon taps, offset by 10 as setDiver assigns them.
    /// </summary>
    void selectCallback(int idx, int param)
    {
        if (Seq == (int)G_SEQ.WAITE)
        {
            return;
        }

        //エラーポップアップ
        if (param == (int)G_SEQ.ERROR)
        {
            if (SubSeq == 1)
            {
                SubSeq++;
            }

            return;
        }

        if (param >= 0 && param < 99999)
        {
        }
        else
        {
            return;
        }

        if (SubSeq != 1)
        {
            return;
        }

        //戻る
        if (param == 0)
        {
            ChangeScreen("back_to_menu");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        }
        //プロフィール表示
        else if (param >= 10 && param < 99999)
        {
            int index = param - 10;

            // A -1 entry opens nothing, but the sound still plays.
            if (get_diver_list[index] != -1)
            {
                Menu.MenuSubRoot.OpenProfileDiverID(get_diver_list[index], true);
            }

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
        }


    }

    void selectCallbackTap(int idx, int param)
    {
        //メニュー中なら無視
        if (Menu.MenuSubRoot.IsMoveMenu() == true
        || Menu.MenuSubRoot.IsPopupActive() == true)
        {
            return;
        }

        if (Seq == (int)G_SEQ.WAITE)
        {
            return;
        }

    }


    void SetWait(int nextSeq, int Count)
    {
        WaitCount = Count;
        BackSeq = nextSeq;
        Seq = (int)G_SEQ.WAITE;
    }

    /// <summary>
    /// Only back_to_menu is handled; END has no Update case, so the screen stops its per-frame
    /// work.
    /// </summary>
    void ChangeScreen(string tag)
    {

        if (Seq == (int)G_SEQ.WAITE)
        {
            return;
        }

        if (tag == "back_to_menu")
        {
            Menu.MenuSubRoot.ChangeMenu(43, false, 20, null);
            Seq = (int)G_SEQ.END;
            SubSeq = 0;
        }
    }
}
