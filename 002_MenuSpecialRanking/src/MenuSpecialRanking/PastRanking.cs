/*
 * Lists past special-ranking stages in a scroll view and opens a stage's detail screen when a row
 * is tapped. Start reads the cache stack from the screen parameters. If a past-ranking list is on
 * top of that stack, the list is built from it straight away. Otherwise the past list for
 * rankingMasterID is requested from ServerClient, and the success callback passes the result to
 * PushChache and then builds the list. The back button first pops the stack, then ReturnProcess
 * picks the root or detail screen from what is left on top.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MenuSpecialRanking
{
    public class PastRanking : MenuSpecialRankingBase
    {
        [SerializeField]
        private UIScrollView scrollview;
        [SerializeField]
        private GameObject prefabListItem;
        // API
        private SCAPI_Base RankingDetailAPI;
        private SCAPI_Base ItemUseAPI;

        // 参加中のデータ
        private SCAPI_SpecialPastRankingStageList.RankingList myData;
        private SCAPI_SpecialRankingStageDetail.RankingList detailData;
        private int rankingMasterID;

        /// <summary>
        /// Popups made through this object are driven by the Update call below each frame.
        /// </summary>
        MenuPopup menuPopup = new MenuPopup();


        void Start()
        {
            ParseParameters();
            SetEvents();
            // myData is only non-null here when ParseParameters found a past-ranking list on top
            // of the cache stack, so no request is sent in that case.
            if (myData == null)
            {
                CallSpecialPastRnakingAPI();
            }
            else
            {
                CreateList();
            }
            SetBackgroundAspect();
        }

        void Update()
        {
            menuPopup.Update();
        }

        private void CallSpecialPastRnakingAPI()
        {
            if (RankingDetailAPI == null)
            {
                RankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SPECIAL_PAST_RANKING_LIST];
                // The success handler is cleared only the first time the API object is fetched.
                // After that, the assignment below replaces it on every call.
                RankingDetailAPI.OnSuccess = null;
            }
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_PAST_RANKING_LIST, rankingMasterID);
            // The handler reads the static result data, so it must stay attached to this request
            // rather than to any earlier one.
            RankingDetailAPI.OnSuccess = () => PastRankingAPIOnSuccess();
        }

        private void PastRankingAPIOnSuccess()
        {
            myData = SCAPI_SpecialPastRankingStageList.Data;

            // スペシャルランキング無し
            if (myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA.Count <= 0)
            {
                if (menuPopup.CreatePopup(this.gameObject, 9))
                {
                    // The popup is found by the name of its instantiated clone under this screen's
                    // object.
                    GameObject obj = this.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
                    MenuUtil.LabelText(obj, "pos/title_txt", string.Empty);
                    MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "past_ranking_not_found"));
                    ButtonObject btn_ok = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
                    btn_ok.callBack = delegate(int _, int __)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                        ReturnProcess();
                    };
                }
            }
            else
            {
                // The result is handed to PushChache before the list is built, so rows and the
                // back button work with the stack that now includes it.
                PushChache(myData);
                CreateList();
            }
        }

        private void CreateList()
        {
            // Without a scroll view assigned, no rows are built.
            if (scrollview == null) return;
            ScrollViewController svc = scrollview.GetComponent<ScrollViewController>();

            svc.CreateListStart(scrollview.gameObject, myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA.Count, delegate(GameObject prefab, int index)
            {
                GameObject clone = NGUITools.AddChild(scrollview.gameObject, prefabListItem);
                // Rows are placed 72 units apart going down from y 270. For example, index 0 sits
                // at 270 and index 3 at 270 − 216 = 54.
                clone.transform.localPosition = new Vector3(0, 270 - 72 * index, 0);
                PastRankingListItem item = clone.GetComponent<PastRankingListItem>();
                // Each row's delegate captures its own listItem, which its click handler later
                // reads.
                SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList listItem = myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA[index];
                item.SetCategory(listItem.ranking_type, listItem.ranking_type_attribution);
                item.SetStageName(listItem.stage_name_short);
                item.SetClearCount(listItem.clearCount);
                ButtonObject btn = clone.transform.Find("pos/mat").GetComponent<ButtonObject>();

                // 詳細へ
                btn.callBack = delegate(int _, int __)
                {
                    // The detail screen gets IsPast true, the row's master id and ranking number,
                    // the shared cache stack, and the row's group flag under the RANKING_TYPE key.
                    Dictionary<string, object> viewSkill = new Dictionary<string, object>()
                {
                    { "IsPast", true },
                    { "RankingMasterID", listItem.ranking_master_id },
                    { "RankingNumber", listItem.ranking_number },
                    { "CahcedDataStack", cachedData },
                    { RANKING_TYPE, listItem.group_flag }
                };
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, viewSkill);
                };
                return clone;
            },
            null);

            svc.OnCreateFinished = delegate()
            {
                // Once every row is created, CreateList is removed from the menu move-end event so
                // it does not build the list again.
                Menu.MenuSubRoot.OnMoveEnd -= CreateList;
            };
        }
        void SetEvents()
        {
            SetBackButtonEvent();
        }

        protected virtual void SetBackButtonEvent()
        {
            buttonBack.callBack = delegate(int _, int __)
            {
                // Back presses are ignored while a menu transition is running.
                if (Menu.MenuSubRoot.IsMoveMenu())
                {
                    return;
                }
                if (cachedData != null && cachedData.Count > 0)
                {
                    PopChache();
                }
                Dictionary<string, object> dic = new Dictionary<string, object>()
                {{"CahcedDataStack", cachedData}};
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                ReturnProcess();
            };
            buttonBack.enableBack();
        }

        /// <summary>
        /// An empty or null stack goes to the ranking root. A detail list on top goes to the detail
        /// screen. Any other top leaves SUB_MENU.NONE.
        /// </summary>
        void ReturnProcess()
        {
            SUB_MENU submenuScreen = SUB_MENU.NONE;
            if (cachedData == null || cachedData.Count <= 0)
            {
                submenuScreen = SUB_MENU.MENU_SPECIAL_RANKING_ROOT;
            }
            else if (cachedData.Count > 0)
            {
                if (cachedData.Peek() as SCAPI_SpecialRankingStageDetail.RankingList != null)
                {
                    submenuScreen = SUB_MENU.MENU_SPECIAL_RANKING_DETAIL;
                }
            }
            // The screen's original parameters are passed on unchanged.
            ChangeScreen(submenuScreen, parameters);
        }
        private void ParseParameters()
        {
            cachedData = GetParameter<Stack<object>>("CahcedDataStack");
            if (cachedData != null && cachedData.Count > 0)
            {
                // With a detail list on top, its ranking_master_id becomes the id for the
                // past-list request.
                if (cachedData.Peek() as SCAPI_SpecialRankingStageDetail.RankingList != null)
                {
                    detailData = (SCAPI_SpecialRankingStageDetail.RankingList)cachedData.Peek();
                    rankingMasterID = detailData.RANKING_STAGE_DATA.ranking_master_id;
                }
                else if (cachedData.Peek() as SCAPI_SpecialPastRankingStageList.RankingList != null)
                {
                    // A past list on top is reused as-is, so rankingMasterID stays at its default
                    // because no request follows.
                    myData = (SCAPI_SpecialPastRankingStageList.RankingList)cachedData.Peek();
                }
            }
            else
            {
                // With no cached stack, the id comes straight from the RankingMasterID parameter.
                rankingMasterID = GetParameter<int>("RankingMasterID");
            }
        }
    }
}
