/*
 * Shows the detail screen for one special ranking stage and starts that stage. The screen covers
 * the stage banner, the ranking term, the player's own rank and a scrolling top-ranking list, in
 * either an overall view or a group view. Start builds the banner and panel prefabs, reads the
 * screen parameters, wires the buttons, and then either reuses data it was handed or requests it
 * from the server. The success handlers store the result in myData or myGroupData and call
 * SetReceivedData, which fills the banner and panel and then builds the list with CreateList.
 * GetRankingData picks one of the two datasets from m_isOverall, which RebuildList flips.
 * OnClick_Start checks diver capacity and AP, opening recovery popups whose success paths return
 * to it through the banner button callback, and otherwise writes the stage settings into
 * GlobalParamObject and moves to a briefing screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MenuSpecialRanking {
    public class RankingDetail : MenuSpecialRankingBase {
        /// <summary>
        /// Y of the first list row. Row i is placed at LIST_START_POS_Y - LIST_ITEM_HEIGHT * i, so
        /// index 0 sits at -40 and index 2 at -40 - 144 = -184.
        /// </summary>
        private const float LIST_START_POS_Y = (-40f);

        /// <summary>
        /// Vertical spacing between consecutive rows built in CreateList.
        /// </summary>
        private const float LIST_ITEM_HEIGHT = 72f;

        private const int ITEM_USE_AMOUNT = 1;

        [SerializeField]
        private ButtonObject buttonReward;

        [SerializeField]
        private GameObject prefabgBanner;

        [SerializeField]
        private GameObject prefabRankingPanel;

        [SerializeField]
        private GameObject prefabListItem;

        [SerializeField]
        private GameObject prefabPopup;

        [SerializeField]
        private UILabel labelRankingTerm;

        [SerializeField]
        private UILabel labelRankingRange;

        [SerializeField]
        private UILabel turnLabel;

        [SerializeField]
        private UICompositeToggle cooperatorToggle;

        [SerializeField]
        private UICompositeToggle gemToggle;

        [SerializeField]
        private GameObject buttonPlay;

        [SerializeField]
        private UILabel m_groupTerm;

        private RankingStageBanner banner;

        private GameObject userPopup;

        private RankingDetailPanel rankingPanel;

        /// <summary>
        /// Overall-ranking response. It comes either from the top of the cached data stack
        /// (ParseParameters) or from CallRankingDetailAPI, and stays null until one of those runs.
        /// </summary>
        private SCAPI_SpecialRankingStageDetail.RankingList myData;

        /// <summary>
        /// Group-ranking response. It is read from the GROUP_RANKING_DETAIL parameter or filled by
        /// CallGroupRankingDetailAPI. Several group-mode paths dereference it without a null check,
        /// so group mode relies on it being loaded.
        /// </summary>
        private SCAPI_SpecialRankingStageDetail.RankingList myGroupData;

        /// <summary>
        /// Server API handles, fetched lazily on first request. Their OnSuccess is cleared once at
        /// that point and then replaced on every request.
        /// </summary>
        private SCAPI_Base RankingDetailAPI;

        private SCAPI_Base GroupRankingDetailAPI;

        /// <summary>
        /// Master id and number sent with both detail requests. They are taken from the cached
        /// data, from the screen parameters, or from GlobalParamObject.
        /// </summary>
        private int rankingMasterID;

        private int rankingNumber;

        /// <summary>
        /// Single popup helper shared by every popup flow here. Update ticks it each frame, and the
        /// coroutines wait for its Object to become null before opening the next popup.
        /// </summary>
        private MenuPopup menuPopup = new MenuPopup();

        /// <summary>
        /// Ranking type read from the RANKING_TYPE parameter. Start treats any nonzero value as the
        /// group screen, while IsGroupEntry and the entry-deadline check in SetReceivedData test
        /// for exactly 1.
        /// </summary>
        private int group_flag;

        private PopUserInfo popupInfo;

        /// <summary>
        /// Set when the reward button is pressed before myData exists. The next
        /// CallRankingDetailAPI success then goes to the reward screen instead of filling the page,
        /// and while it is true further reward presses are ignored.
        /// </summary>
        private bool m_isRewardCall;

        private bool isPast;

        /// <summary>
        /// Chooses which dataset GetRankingData returns. Start sets it from group_flag, and
        /// RebuildList toggles it to switch tabs.
        /// </summary>
        private bool m_isOverall = true;

        /// <summary>
        /// The setter refreshes the display at once. Because UpdateDisplay touches banner and
        /// rankingPanel, it must only be assigned after Start has created them, which is why
        /// ParseParameters runs after those AddChild calls.
        /// </summary>
        public bool IsPast {
            get {
                return this.isPast;
            }
            set {
                this.isPast = value;
                this.UpdateDisplay();
            }
        }

        public RankingDetail() {
        }

        /// <summary>
        /// The order matters here: the banner and panel must exist before ParseParameters sets
        /// IsPast, and the buttons are wired before any data arrives. The data source is then
        /// chosen by screen type: data that was passed in is shown directly, otherwise the matching
        /// API is requested and its success handler fills the page.
        /// </summary>
        private void Start() {
            GameObject gameObject = NGUITools.AddChild(this.myTransform.Find("banner_area").gameObject, this.prefabgBanner);
            this.banner = gameObject.GetComponent<RankingStageBanner>();
            GameObject gameObject1 = NGUITools.AddChild(this.myTransform.Find("ranking_area").gameObject, this.prefabRankingPanel);
            this.rankingPanel = gameObject1.GetComponent<RankingDetailPanel>();
            this.rankingPanel.SetDetail(this);
            this.InitPopup();
            this.ParseParameters();
            this.SetEvents();
            if (this.group_flag != 0) {
                this.m_isOverall = false;
                if (this.myGroupData != null) {
                    this.SetReceivedData();
                } else {
                    this.CallGroupRankingDetailAPI();
                }
            } else {
                this.m_isOverall = true;
                if (this.myData != null) {
                    this.SetReceivedData();
                } else {
                    this.CallRankingDetailAPI();
                }
            }
            // Runs right away, independently of whether the data display is filled now or later
            // from a server response.
            this.SetBackgroundAspect();
        }

        /// <summary>
        /// Forwards the frame tick to menuPopup so its open and close transitions progress.
        /// </summary>
        private void Update() {
            this.menuPopup.Update();
        }

        /// <summary>
        /// Creates the user info popup once under this object, and keeps its component for the row
        /// click handlers in CreateList.
        /// </summary>
        private void InitPopup() {
            this.userPopup = NGUITools.AddChild(base.gameObject, this.prefabPopup);
            this.popupInfo = this.userPopup.GetComponent<PopUserInfo>();
        }

        /// <summary>
        /// Uses one of item 1001 for AP recovery, and does nothing while the server client reports
        /// a busy UI. On success it chains to CallAPUpdateAPI and clears its own handler, so a
        /// later use of the shared ITEM_USE API does not re-run this chain.
        /// </summary>
        private void CallItemUseAPI() {
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()) {
                return;
            }
            SCAPI_Base itemUseAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.ITEM_USE];
            SaveData.ItemInfo item = SaveData.FindItem(1001);
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1);
            itemUseAPI.OnSuccess = () => {
                this.CallAPUpdateAPI();
                itemUseAPI.OnSuccess = null;
            };
        }

        /// <summary>
        /// Buys AP through the SHOP_AP request, with the same busy guard and self-clearing success
        /// handler as CallItemUseAPI, and ends in CallAPUpdateAPI.
        /// </summary>
        private void CallShopAPAPI() {
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()) {
                return;
            }
            SCAPI_Base shopAPAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SHOP_AP];
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
            shopAPAPI.OnSuccess = () => {
                this.CallAPUpdateAPI();
                shopAPAPI.OnSuccess = null;
            };
        }

        /// <summary>
        /// Final step of both AP recovery paths. It refreshes AP from the server and then shows the
        /// recovered popup, whose OK button retries the stage start. Unlike the two callers it has
        /// no busy check.
        /// </summary>
        private void CallAPUpdateAPI() {
            SCAPI_Base apiAPUpdate = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.AP_UPDATE];
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
            apiAPUpdate.OnSuccess = () => {
                this.ShowAPUpdatePopup();
                apiAPUpdate.OnSuccess = null;
            };
        }

        /// <summary>
        /// Requests the overall ranking (last argument 0, while the group request passes 1). On
        /// success it clones the response into myData and pushes it onto the cache stack, then
        /// routes it. A pending reward press opens the reward screen. On a group screen it only
        /// refreshes the list, because this path is reached from RebuildList switching to the
        /// overall tab. Otherwise it fills the whole page.
        /// </summary>
        private void CallRankingDetailAPI() {
            if (this.RankingDetailAPI == null) {
                this.RankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_DETAIL];
                this.RankingDetailAPI.OnSuccess = null;
            }
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_DETAIL, this.rankingMasterID, this.rankingNumber, 0);
            this.RankingDetailAPI.OnSuccess = () => {
                this.myData = SCAPI_SpecialRankingStageDetail.Data.Clone();
                this.PushChache(this.myData);
                if (this.m_isRewardCall) {
                    this.CallRewardEvent();
                    return;
                }
                if (this.group_flag != 0) {
                    this.RefreshList();
                    return;
                }
                this.SetReceivedData();
            };
        }

        /// <summary>
        /// Requests the group ranking for the same master id and number. On success it stores a
        /// clone in myGroupData and fills the whole page. Unlike the overall request, it does not
        /// push the result onto the cache stack.
        /// </summary>
        private void CallGroupRankingDetailAPI() {
            if (this.GroupRankingDetailAPI == null) {
                this.GroupRankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_GROUP_DETAIL];
                this.GroupRankingDetailAPI.OnSuccess = null;
            }
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_GROUP_DETAIL, this.rankingMasterID, this.rankingNumber, 1);
            this.GroupRankingDetailAPI.OnSuccess = () => {
                this.myGroupData = SCAPI_SpecialRankingGroupStageDetail.GroupData.Clone();
                this.SetReceivedData();
            };
        }

        /// <summary>
        /// Fills the banner, labels, toggles and panel from whichever dataset GetRankingData
        /// currently selects, and ends by building the list. It is reached from Start or from
        /// either initial API success.
        /// </summary>
        private void SetReceivedData() {
            MenuUtil.SetBool(base.gameObject, null, "switch", true);
            SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = this.GetRankingData().RANKING_STAGE_DATA;
            string startDate = this.UnixTime2MD(rankingData.ranking_start_at);
            string endDate = this.UnixTime2MD(rankingData.ranking_end_at);
            // In the group screen (group_flag 1), if the server's current time is before
            // entry_end_at, the entry deadline is shown in local month/day/hour/minute. Otherwise
            // the group term stays hidden and the term label is moved to y 0.
            if (this.group_flag == 1 && this.myGroupData.CURRENT_TIME < this.myGroupData.RANKING_STAGE_DATA.entry_end_at) {
                DateTime dateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(this.myGroupData.RANKING_STAGE_DATA.entry_end_at);
                this.m_groupTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_group_time"), dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
                this.m_groupTerm.gameObject.SetActive(true);
            } else {
                Transform transforms = this.labelRankingTerm.gameObject.transform;
                transforms.localPosition = new Vector2(transforms.localPosition.x, 0f);
            }
            // Start and end dates go into the "rank_to_rank_w" pattern first, and that result is
            // then placed into the "masters_time" text.
            string str = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w"), startDate, endDate);
            this.labelRankingTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_time"), str);
            this.banner.SetBannerImage(rankingData.banner_url);
            this.banner.SetRankingTypeIcon(rankingData.ranking_type, rankingData.ranking_type_attribution);
            this.banner.SetRemainingTime(rankingData.ranking_end_at);
            this.banner.SetAP(rankingData.use_ap);
            // A positive continue_flag shows the no-continue text. OnClick_Start matches this by
            // enabling continues only when the flag is 0.
            bool flag = rankingData.continue_flag > 0;
            this.banner.TextNoContinueActive(flag);
            // Uses group data when it is present and falls back to overall data.
            // OnClick_Conditions, by contrast, always passes myData.
            this.banner.SetConditionsButtonEvent(() => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                ScoreRankingArchivedManager.ShowParticipationConditionsPopup((this.myGroupData != null ? this.myGroupData : this.myData));
            });
            // The key lock comes from the stage list data. The masters list is searched first and
            // the minor list second, each by ranking_master_id, and the first match is used. If
            // neither list has the stage, or no list data exists, the lock is turned off.
            SCAPI_SpecialRankingStageList.RankingList stageList = SCAPI_SpecialRankingStageList.Data;
            if (stageList != null) {
                SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList specialRankingMasterDataList = null;
                if (stageList.RANKING_STAGE_MASTERS_LIST_DATA != null) {
                    specialRankingMasterDataList = stageList.RANKING_STAGE_MASTERS_LIST_DATA.Find((SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList x) => x.ranking_master_id == rankingData.ranking_master_id);
                }
                if (specialRankingMasterDataList == null && stageList.RANKING_STAGE_MINOR_LIST_DATA != null) {
                    specialRankingMasterDataList = stageList.RANKING_STAGE_MINOR_LIST_DATA.Find((SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList x) => x.ranking_master_id == rankingData.ranking_master_id);
                }
                if (specialRankingMasterDataList != null) {
                    this.banner.SetKeyLock(specialRankingMasterDataList.unlock_key_flag == 1, specialRankingMasterDataList.unlock_key_id);
                } else {
                    this.banner.SetKeyLock(false, 0);
                }
            } else {
                this.banner.SetKeyLock(false, 0);
            }
            if (rankingData.event_ap.event_on) {
                this.banner.AddApDownIcon(rankingData.event_ap.effective_amount);
            }
            if (rankingData.event_exp.event_on) {
                this.banner.AddExpUpIcon(rankingData.event_exp.effective_amount);
            }
            if (rankingData.event_coin.event_on) {
                this.banner.AddCoinUpIcon(rankingData.event_coin.effective_amount);
            }
            // Only one reward-rate icon is added: the mid event takes precedence, and the big one
            // is checked only when mid is off. The drop-rate icons below follow the same rule.
            if (rankingData.event_reward_rate_mid.event_on) {
                this.banner.AddRewardUpIcon(1);
            } else if (rankingData.event_reward_rate_big.event_on) {
                this.banner.AddRewardUpIcon(2);
            }
            if (rankingData.event_treasurebox_drop_rate.event_on) {
                this.banner.AddDropUpIcon(1);
            } else if (rankingData.event_treasurebox_drop_rate_big.event_on) {
                this.banner.AddDropUpIcon(2);
            }
            this.cooperatorToggle.booleanValue = rankingData.cooperator_enable_flag > 0;
            // Loads the stage map named "stage_" plus client_ai_file_name, so "abc" loads
            // "stage_abc". The turn label and gem mask below read from this load, and
            // OnClick_Start later takes mapData.EventStage from it.
            SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp(string.Concat("stage_", rankingData.client_ai_file_name));
            this.turnLabel.text = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gameTurn.ToString();
            // Each gem element sets bit (element value & 31). For example, elements with values 1
            // and 3 give 2 + 8 = 10. Repeated elements set the same bit again, and the mask keeps
            // the shift within an int's 32 bits.
            int num = 0;
            SingletonMonoBehaviour<RootController>.Instance.mapData.Gems.ForEach((ELEMENT e) => {
                num = num | 1 << ((int)e & 31);
            });
            this.gemToggle.bitMaskValue = num;
            // Hides the past ranking button after UpdateDisplay may have shown it. It stays hidden
            // until IsPast is assigned again.
            this.rankingPanel.ButtonPastRanking.gameObject.SetActive(false);
            this.SetYourRankingInfo();
            this.rankingPanel.SetDiverID(this.GetRankingData().USER_DATA.diver_inventory_id);
            // A past ranking that is not yet fixed shows the "ranking_info_02" tip, and a fixed
            // one shows an empty tip. Current rankings leave the tip untouched.
            if (this.IsPast) {
                if (!rankingData.ranking_fix_flag) {
                    this.rankingPanel.SetTips(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_02"));
                } else {
                    this.rankingPanel.SetTips(string.Empty);
                }
            }
            // True for the overall screen. Group ranking UI is turned off there, and both tab and
            // ranking labels are switched to the overall variant.
            bool flag1 = this.group_flag == 0;
            if (flag1) {
                this.rankingPanel.GroupRankingOff();
            }
            this.rankingPanel.SwitchRankingTabLabel(flag1);
            this.rankingPanel.SwitchRankingLabel(flag1);
            if (this.IsGroupEntry()) {
                this.rankingPanel.SetGroupName(this.myGroupData.GROUP_INFO.groupName);
            }
            this.CreateList();
        }

        /// <summary>
        /// In the overall view this shows the player's rank plus whether the stage has been cleared
        /// (clearCount above 0). In the group view it shows the group rank together with the entry
        /// and unlock state. The group name is shown only for an entered group, and only while the
        /// group view is active.
        /// </summary>
        private void SetYourRankingInfo() {
            if (this.m_isOverall) {
                this.rankingPanel.SetMyRank(this.myData.OWN_RANKING.ranking, this.myData.RANKING_STAGE_DATA.clearCount > 0);
            } else {
                this.rankingPanel.SetMyGroupRank(this.myGroupData.OWN_RANKING.ranking, this.myGroupData.IS_GROUP_ENTRY, this.myGroupData.IS_GROUP_RANK_UNLOCKED);
            }
            if (this.IsGroupEntry()) {
                this.rankingPanel.SetGroupNameEnable(!this.m_isOverall);
            }
        }

        /// <summary>
        /// Returns false without reading myGroupData unless group_flag is exactly 1. With 1,
        /// myGroupData must already be loaded.
        /// </summary>
        private bool IsGroupEntry() {
            if (this.group_flag != 1) {
                return false;
            }
            return this.myGroupData.IS_GROUP_ENTRY;
        }

        private void ResetScroll() {
            this.rankingPanel.ScrollView.ResetPosition();
            this.rankingPanel.ScrollViewController.Initialize();
        }

        /// <summary>
        /// Called from outside to switch between the overall and group views. Switching to overall
        /// before myData exists starts a fetch, and that success handler refreshes the list because
        /// group_flag is nonzero on this path. Otherwise the list is rebuilt now and the scroll
        /// area is reset a frame later.
        /// </summary>
        public void RebuildList() {
            this.m_isOverall = !this.m_isOverall;
            if (this.m_isOverall && this.myData == null) {
                this.CallRankingDetailAPI();
                return;
            }
            this.RefreshList();
            base.StartCoroutine(this.CloseScrollBar());
        }

        /// <summary>
        /// Waits exactly one frame: the first pass has num 0 and yields, the second has num 1 and
        /// breaks. ScrollViewAreaReset therefore runs on the frame after the list was rebuilt.
        /// </summary>
        private IEnumerator CloseScrollBar() {
            int count = 0;
            while (true) {
                int num = count;
                count = num + 1;
                if (num >= 1) {
                    break;
                }
                yield return null;
            }
            this.rankingPanel.ScrollViewAreaReset();
        }

        /// <summary>
        /// Scroll position and controller are reset before the rows are recreated, so the new rows
        /// start from the top.
        /// </summary>
        private void RefreshList() {
            this.ResetScroll();
            this.SetYourRankingInfo();
            this.CreateList();
        }

        /// <summary>
        /// Does nothing when the panel or scroll view is missing, when the list is empty, or when
        /// the group view is locked. Otherwise rows are handed to ScrollViewController as a factory
        /// called per index. The range label then reads from 1 to the last entry's ranking, so a
        /// list ending at ranking 100 formats (1, 100); the empty check above guarantees Last has
        /// an element.
        /// </summary>
        private void CreateList() {
            int bias = 36;
            if (this.rankingPanel == null || this.rankingPanel.ScrollView == null) {
                return;
            }
            if (this.GetRankingData().TOP_RANKING_LIST.Count <= 0) {
                return;
            }
            if (!this.m_isOverall && !this.myGroupData.IS_GROUP_RANK_UNLOCKED) {
                return;
            }
            ScrollViewController scrollViewController = this.rankingPanel.ScrollViewController;
            scrollViewController.CreateListStart(this.rankingPanel.ScrollView.gameObject, this.GetRankingData().TOP_RANKING_LIST.Count, (GameObject parent, int index) => {
                // Row position follows LIST_START_POS_Y - LIST_ITEM_HEIGHT * index; for index 3
                // that is -40 - 216 = -256. bias is passed through to AddList unchanged.
                GameObject gameObject = this.rankingPanel.AddList(this.prefabListItem, bias, new Vector3(0f, LIST_START_POS_Y - LIST_ITEM_HEIGHT * (float)index, 0f));
                SCAPI_SpecialRankingStageDetail.TopRankingList item = this.GetRankingData().TOP_RANKING_LIST[index];
                SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = this.GetRankingData().RANKING_STAGE_DATA;
                RankingDetailListItem component = gameObject.GetComponent<RankingDetailListItem>();
                component.SetUserName(item.user_name);
                component.SetScore(item.high_score);
                component.SetUserRank(item.user_rank);
                component.SetRanking(item.ranking);
                component.SetEmblem(item.user_grade_level);
                component.SetFaceIcon(item.party_info.diver1.diverId);
                // Each row captures its own item and the stage data, so clicking it opens the user
                // popup for that user within this ranking's master id and number.
                component.OnClick = () => this.popupInfo.initUserInfoWithRanking(rankingData.ranking_master_id, rankingData.ranking_number, item.user_id);
                this.rankingPanel.ScrollView.UpdateScrollbars(true);
                return gameObject;
            }, null);
            SCAPI_SpecialRankingStageDetail.TopRankingList topRankingList = this.GetRankingData().TOP_RANKING_LIST.Last<SCAPI_SpecialRankingStageDetail.TopRankingList>();
            string str = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w_unit");
            this.labelRankingRange.text = string.Format(str, 1, topRankingList.ranking);
        }

        /// <summary>
        /// Shown after a successful AP refresh, and only if CreatePopup reports that the popup was
        /// created. The popup clone is found by its instance name. OK closes it and invokes the
        /// banner button callback, which SetBannerButtonEvent points at OnClick_Start, so the start
        /// attempt is retried with the new AP.
        /// </summary>
        private void ShowAPUpdatePopup() {
            if (!this.menuPopup.CreatePopup(base.gameObject, 9, false, null)) {
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            GameObject gameObject = base.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
            MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "sr_recovery_ap_title"), false);
            MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "sr_recovery_ap_txt"), false);
            ButtonObject component = gameObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                this.menuPopup.ClosePopup();
                this.banner.GetComponent<ButtonObject>().callBack(0, 0);
            };
        }

        /// <summary>
        /// Closes the current popup, waits until it is gone, then opens the diver screen with this
        /// detail screen as the return target.
        /// </summary>
        private IEnumerator CallbackPowerUp() {
            this.menuPopup.ClosePopup();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
            while (this.menuPopup.Object != null) {
                yield return null;
            }
            Menu.MenuSubRoot.ChangeMenu(SUB_MENU.DIVER_ROOT, false, SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, null);
        }

        /// <summary>
        /// Same wait-then-switch pattern as CallbackPowerUp, but opens the diver sell screen and
        /// sets sell mode on Menu after the switch request.
        /// </summary>
        private IEnumerator CallbackSell() {
            this.menuPopup.ClosePopup();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
            while (this.menuPopup.Object != null) {
                yield return null;
            }
            Menu.MenuSubRoot.ChangeMenu(SUB_MENU.DIVER_SELL, false, SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, null);
            Menu.Instance.bDiversViewSellMode = true;
        }

        /// <summary>
        /// Waits for any open popup to close, then shows an error popup saying the diver frames
        /// cannot be extended; OK just closes it.
        /// </summary>
        private IEnumerator CallbackCanNotExtensionDiverFrames() {
            while (this.menuPopup.Object != null) {
                yield return null;
            }
            this.menuPopup.CreatePopup(base.gameObject, 9, false, null);
            GameObject gameObject = base.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "sr_error_diver_count_over_title"), false);
            MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "sr_error_diver_count_over_txt"), false);
            ButtonObject component = gameObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup();
            };
        }

        /// <summary>
        /// Opens the shop screen and flags DC mode once the current popup has closed.
        /// </summary>
        private IEnumerator Callback_DC_Shop() {
            while (this.menuPopup.Object != null) {
                yield return null;
            }
            Menu.MenuSubRoot.ChangeMenu(SUB_MENU.SHOP_ROOT, false, SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, null);
            Menu.Instance.bShopDCMode = true;
        }

        /// <summary>
        /// Closes the popup, waits for it to disappear, then retries the stage start through the
        /// banner button callback.
        /// </summary>
        private IEnumerator CallbackReturn() {
            this.menuPopup.ClosePopup();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
            while (this.menuPopup.Object != null) {
                yield return null;
            }
            this.banner.GetComponent<ButtonObject>().callBack(0, 0);
        }

        /// <summary>
        /// Runs after the frame purchase request. It waits until the server is idle and no popup is
        /// open, then reports the result. RESULT 1 shows the new CardMax, and its OK retries the
        /// start via CallbackReturn; any other result shows a network error. The tab lock set by
        /// the purchase button is released at the end either way.
        /// </summary>
        private IEnumerator CallbackRequestUpgradeDiverFrames() {
            while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
                yield return 0;
            }
            while (this.menuPopup.Object != null) {
                yield return 0;
            }
            this.menuPopup.CreatePopup(base.gameObject, 9, false, null);
            GameObject gameObject = base.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            ButtonObject component = gameObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
            if (SCAPI_ShopDiverWaku.Data.RESULT == 1) {
                string str = string.Format(messageDatum.Get("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
                MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "sr_extend_diver_title"), false);
                MenuUtil.LabelText(gameObject, "pos/txt", str, false);
                component.callBack = (int _x, int _y) => this.StartCoroutine(this.CallbackReturn());
            } else {
                MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "pr_error_net_title"), false);
                MenuUtil.LabelText(gameObject, "pos/txt", string.Format(messageDatum.Get("menu", "pr_error_net_txt"), new object[0]), false);
                component.callBack = (int _x, int _y) => {
                    this.menuPopup.ClosePopup();
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                };
            }
            Menu.Instance.MenuTabLock = false;
        }

        /// <summary>
        /// Two-button offer to buy diver frames. The text depends on the DC count at display time,
        /// and the yes handler checks the count again when pressed. With none it goes to the shop,
        /// and otherwise it sends SHOP_DIVER_WAKU, locks the menu tabs and waits for the result in
        /// CallbackRequestUpgradeDiverFrames.
        /// </summary>
        private IEnumerator CallbackUpgradeDiverFrames() {
            while (this.menuPopup.Object != null) {
                yield return null;
            }
            this.menuPopup.CreatePopup(base.gameObject, 5, false, null);
            GameObject gameObject = base.gameObject.transform.Find("common_popup_2btn(Clone)").gameObject;
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "ss_diver_frame_buy_title"), false);
            if (SaveData.GetDCNum() <= 0) {
                MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "ss_diver_frame_buy_drop_txt"), false);
                MenuUtil.LabelText(gameObject, "pos/btn_yes/ok_txt", messageDatum.Get("menu", "ss_go_to_shop_btn"), false);
            } else {
                MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "ss_diver_frame_use_drop_txt"), false);
                MenuUtil.LabelText(gameObject, "pos/btn_yes/ok_txt", messageDatum.Get("menu", "ss_use_drop_btn"), false);
            }
            ButtonObject component = gameObject.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup();
            };
            component = gameObject.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                this.menuPopup.ClosePopup();
                if (SaveData.GetDCNum() <= 0) {
                    this.StartCoroutine(this.Callback_DC_Shop());
                    return;
                }
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
                Menu.Instance.MenuTabLock = true;
                this.StartCoroutine(this.CallbackRequestUpgradeDiverFrames());
            };
        }

        /// <summary>
        /// Shown when the diver count is at its limit. It offers three ways out: extend frames (or
        /// an error when the frame cap for DIVER_FRAME_BUY_NUM is already reached), power up, or
        /// sell. Each option closes this popup before its coroutine waits and continues.
        /// </summary>
        private void ShowPopupCardOver() {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            this.menuPopup.CreatePopup(base.gameObject, 6, false, null);
            GameObject gameObject = base.gameObject.transform.Find("common_popup_3btn(Clone)").gameObject;
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "ss_error_diver_count_over_title"), false);
            MenuUtil.LabelText(gameObject, "pos/txt", string.Format(messageDatum.Get("menu", "ss_error_diver_count_over_txt"), SaveData.GetCardOverNum()), false);
            Transform transforms = gameObject.transform;
            ButtonObject component = transforms.Find("pos/btn_close").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup();
                component.enableBack();
            };
            component = transforms.Find("pos/btn_01").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                this.menuPopup.ClosePopup();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM)) {
                    this.StartCoroutine(this.CallbackCanNotExtensionDiverFrames());
                    return;
                }
                this.StartCoroutine(this.CallbackUpgradeDiverFrames());
            };
            MenuUtil.LabelText(gameObject, "pos/btn_01/txt", messageDatum.Get("menu", "ss_pop_extend_btn"), false);
            component = transforms.Find("pos/btn_02").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => this.StartCoroutine(this.CallbackPowerUp());
            MenuUtil.LabelText(gameObject, "pos/btn_02/txt", messageDatum.Get("menu", "ss_pop_intension_btn"), false);
            component = transforms.Find("pos/btn_03").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => this.StartCoroutine(this.CallbackSell());
            MenuUtil.LabelText(gameObject, "pos/btn_03/txt", messageDatum.Get("menu", "ss_pop_sell_btn"), false);
        }

        /// <summary>
        /// Shown when the stage's AP cost exceeds the total maximum AP, so recovering AP cannot
        /// help; OK only closes it.
        /// </summary>
        private void ShowPopupOverAP() {
            if (!this.menuPopup.CreatePopup(base.gameObject, 4, false, null)) {
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            GameObject gameObject = base.gameObject.transform.Find("common_popup_1btn(Clone)").gameObject;
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "ss_error_short_ap_title"), false);
            MenuUtil.LabelText(gameObject, "pos/txt", string.Format(messageDatum.Get("menu", "ss_cost_apmax_over"), new object[0]), false);
            ButtonObject component = gameObject.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                this.menuPopup.ClosePopup();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
            };
        }

        /// <summary>
        /// Picks an AP recovery offer in this order: use item 1001 if the player holds at least
        /// one, otherwise buy AP with DC if they have any, otherwise go to the shop. The yes button
        /// closes the popup first and then runs the chosen action.
        /// </summary>
        private void ShowPopupAP() {
            if (!this.menuPopup.CreatePopup(base.gameObject, 5, false, null)) {
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            MessageData messageDatum = SingletonMonoBehaviour<MessageData>.Instance;
            GameObject gameObject = base.gameObject.transform.Find("common_popup_2btn(Clone)").gameObject;
            MenuUtil.LabelText(gameObject, "pos/title_txt", messageDatum.Get("menu", "ss_error_short_ap_title"), false);
            Action callBack = null;
            SaveData.ItemInfo item = SaveData.FindItem(1001);
            if (item == null || item.ItemNum <= 0) {
                if (SaveData.GetDCNum() <= 0) {
                    MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "ss_buy_drop_txt"), false);
                    MenuUtil.LabelText(gameObject, "pos/btn_yes/ok_txt", messageDatum.Get("menu", "ss_go_to_shop_btn"), false);
                    callBack = () => this.ChangeScreen(SUB_MENU.SHOP_ROOT, null, false);
                } else {
                    MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "ss_use_drop_txt"), false);
                    MenuUtil.LabelText(gameObject, "pos/btn_yes/ok_txt", messageDatum.Get("menu", "ss_use_drop_btn"), false);
                    callBack = () => this.CallShopAPAPI();
                }
            } else {
                MenuUtil.LabelText(gameObject, "pos/txt", messageDatum.Get("menu", "ss_use_ap_heal_txt"), false);
                MenuUtil.LabelText(gameObject, "pos/btn_yes/ok_txt", messageDatum.Get("menu", "ss_use_ap_heal_btn"), false);
                callBack = () => this.CallItemUseAPI();
            }
            ButtonObject component = gameObject.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.menuPopup.ClosePopup();
            };
            component = gameObject.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
            component.callBack = (int _x, int _y) => {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                this.menuPopup.ClosePopup();
                callBack();
            };
        }

        /// <summary>
        /// Points the banner's button at OnClick_Start. The popup flows that call this callback
        /// with (0, 0) rely on this wiring to retry the start.
        /// </summary>
        private void SetBannerButtonEvent() {
            this.banner.GetComponent<ButtonObject>().callBack = (int _x, int _y) => this.OnClick_Start();
        }

        /// <summary>
        /// The guards run in a fixed order: menu transition, past ranking, diver capacity, total
        /// max AP, then current AP. For example, with use_ap 30, a total max of 25 opens the
        /// over-AP popup. A max of 50 with ap 20 opens the recovery popup, and ap 30 proceeds to
        /// write the stage settings.
        /// </summary>
        public void OnClick_Start() {
            if (Menu.MenuSubRoot.IsMoveMenu()) {
                return;
            }
            if (this.IsPast) {
                return;
            }
            if (SaveData.IsCardMax(true, 0)) {
                this.ShowPopupCardOver();
                return;
            }
            SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = this.GetRankingData().RANKING_STAGE_DATA;
            int totallMaxAP = SaveData.GetTotallMaxAP();
            if (totallMaxAP < rankingData.use_ap) {
                this.ShowPopupOverAP();
                return;
            }
            if (SaveData.Data.ap < rankingData.use_ap) {
                this.ShowPopupAP();
                return;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            SingletonMonoBehaviour<GlobalParamObject>.Instance.CooperatorEnable = rankingData.cooperator_enable_flag;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingType = (RankingType)rankingData.ranking_type;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingAttribution = rankingData.ranking_type_attribution;
            // ParseParameters checks this same value 3 to restore the ids and group_flag from
            // these globals when the screen is reopened without a RankingMasterID.
            SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 3;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = false;
            // EventMasterID receives ranking_number and EventStageID receives ranking_master_id.
            // ParseParameters reads them back in the same pairing.
            SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = rankingData.ranking_number;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = rankingData.ranking_master_id;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageName = rankingData.client_ai_file_name;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.EventClearCount = rankingData.clearCount;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable = rankingData.continue_flag == 0;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.group_flag = this.group_flag;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag = rankingData.ip_flag == 1;
            // Reuses the loaded map's EventStage, then assigns it a new StageInfo whose fields are
            // filled after the assignment, and clears its reward.
            SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.EventStage;
            MapData.StageInfo stageInfo = new MapData.StageInfo();
            SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info = stageInfo;
            SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.reward = null;
            stageInfo.chapter_title = string.Empty;
            stageInfo.stage_name = rankingData.stage_name;
            stageInfo.use_ap = rankingData.use_ap;
            stageInfo.continue_cost = rankingData.continue_cost;
            stageInfo.stage_attribution = ElementUtil.Element(rankingData.ranking_type_attribution);
            // The cache stack, IsPast, group data and ranking type are passed under the same keys
            // ParseParameters reads, so the briefing screen can hand them back when returning
            // here.
            Dictionary<string, object> strs = new Dictionary<string, object>() {
                { "CahcedDataStack", this.cachedData },
                { "RankindDetailData", this.myData },
                { "IsPast", this.IsPast },
                { GROUP_RANKING_DETAIL, this.myGroupData },
                { RANKING_TYPE, this.group_flag }
            };
            // Stages that allow cooperators go to friend selection first, and the others go
            // straight to the party check.
            if (rankingData.cooperator_enable_flag <= 0) {
                this.ChangeScreen(SUB_MENU.BRIEFING_PARTY_CHECK, strs, false);
            } else {
                this.ChangeScreen(SUB_MENU.BRIEFING_FRIEND_SELECT, strs, false);
            }
        }

        public void OnClick_Info() {
        }

        /// <summary>
        /// Opens the conditions popup for the overall data only. The banner's conditions button
        /// instead prefers group data.
        /// </summary>
        public void OnClick_Conditions() {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            ScoreRankingArchivedManager.ShowParticipationConditionsPopup(this.myData);
        }

        /// <summary>
        /// Carries the cache stack, IsPast, group data and ranking type to the reward screen under
        /// the keys ParseParameters expects.
        /// </summary>
        private void CallRewardEvent() {
            Dictionary<string, object> strs;
            Dictionary<string, object> strs1 = new Dictionary<string, object> {
                { "CahcedDataStack", this.cachedData },
                { "IsPast", this.IsPast },
                { GROUP_RANKING_DETAIL, this.myGroupData },
                { RANKING_TYPE, this.group_flag }
            };
            strs = strs1;
            this.ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_REWARD, strs, false);
        }

        /// <summary>
        /// Ignores presses during a menu transition or while a reward fetch is pending. With myData
        /// present it opens the reward screen directly; otherwise it marks the reward call and
        /// fetches, and the success handler then opens the reward screen.
        /// </summary>
        private void SetRewardButtonEvent() {
            this.buttonReward.callBack = (int _x, int _y) => {
                if (Menu.MenuSubRoot.IsMoveMenu()) {
                    return;
                }
                if (this.m_isRewardCall) {
                    return;
                }
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                if (this.myData != null) {
                    this.CallRewardEvent();
                    return;
                }
                this.m_isRewardCall = true;
                this.CallRankingDetailAPI();
            };
        }

        /// <summary>
        /// Pops the cache entry when myData exists, which is either the entry ParseParameters
        /// peeked or the one CallRankingDetailAPI pushed. It then returns to the ranking root with
        /// the remaining stack, and enables the back button.
        /// </summary>
        protected virtual void SetBackButtonEvent() {
            this.buttonBack.callBack = (int _x, int _y) => {
                if (Menu.MenuSubRoot.IsMoveMenu()) {
                    return;
                }
                if (this.myData != null) {
                    this.PopChache();
                }
                Dictionary<string, object> strs = new Dictionary<string, object> {
                    { "CahcedDataStack", this.cachedData }
                };
                SUB_MENU menuSpecialRankingRoot = SUB_MENU.MENU_SPECIAL_RANKING_ROOT;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
                this.ChangeScreen(menuSpecialRankingRoot, strs, false);
            };
            this.buttonBack.enableBack();
        }

        /// <summary>
        /// Switches between the current and past layouts. The play button, AP cost, remaining time
        /// and past-ranking button are shown only for a current ranking, and the panel title
        /// switches between current and past score text.
        /// </summary>
        private void UpdateDisplay() {
            this.myTransform.Find("switch_group").gameObject.SetActive(!this.IsPast);
            this.myTransform.Find("switch_group_past").gameObject.SetActive(this.IsPast);
            this.rankingPanel.ButtonPastRanking.gameObject.SetActive(!this.IsPast);
            this.banner.TextApCostActive(!this.IsPast);
            this.banner.TextReminingTimeActive(!this.IsPast);
            string str = this.IsPast ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_score") : SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "title_current_score");
            this.rankingPanel.SetTitle(str);
            this.buttonPlay.SetActive(!this.IsPast);
        }

        private void SetEvents() {
            this.SetBackButtonEvent();
            this.SetBannerButtonEvent();
            this.SetRewardButtonEvent();
        }

        /// <summary>
        /// If the top of the cache stack is an overall RankingList, it becomes myData and supplies
        /// the ids, so Start skips the fetch for the overall screen. Otherwise the ids come from
        /// parameters, falling back to GlobalParamObject when no master id was given after a stage
        /// start. IsPast is assigned last because its setter redraws the display.
        /// </summary>
        private void ParseParameters() {
            this.cachedData = this.GetParameter<Stack<object>>("CahcedDataStack");
            this.group_flag = this.GetParameter<int>(RANKING_TYPE);
            if (this.cachedData == null || this.cachedData.Count <= 0 || !(this.cachedData.Peek() is SCAPI_SpecialRankingStageDetail.RankingList)) {
                this.rankingMasterID = this.GetParameter<int>("RankingMasterID");
                this.rankingNumber = this.GetParameter<int>("RankingNumber");
                if (this.rankingMasterID == 0 && SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == 3) {
                    this.rankingMasterID = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID;
                    this.rankingNumber = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID;
                    this.group_flag = SingletonMonoBehaviour<GlobalParamObject>.Instance.group_flag;
                }
            } else {
                this.myData = (SCAPI_SpecialRankingStageDetail.RankingList)this.cachedData.Peek();
                SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = this.myData.RANKING_STAGE_DATA;
                this.rankingMasterID = rankingData.ranking_master_id;
                this.rankingNumber = rankingData.ranking_number;
            }
            this.myGroupData = this.GetParameter<SCAPI_SpecialRankingStageDetail.RankingList>(GROUP_RANKING_DETAIL);
            this.IsPast = this.GetParameter<bool>("IsPast");
        }

        /// <summary>
        /// Overall view returns myData and group view returns myGroupData; either can be null until
        /// it has been loaded.
        /// </summary>
        private SCAPI_SpecialRankingStageDetail.RankingList GetRankingData() {
            return (this.m_isOverall ? this.myData : this.myGroupData);
        }
    }
}
