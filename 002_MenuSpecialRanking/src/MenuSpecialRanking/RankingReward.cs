/*
 * Shows the reward list for one special ranking stage and lets the player switch between the
 * overall and the group prize lists. Start reads the transition parameters first: the top of the
 * cached data stack becomes the overall detail, and the group detail and ranking type are read
 * next. It then fills the term and stage labels and the own-rank label, wires the back button,
 * requests the reward list only if the overall prize list is empty, and builds the list.
 * CreateList groups the prizes into rows by ranking_start and puts participation prizes last. It
 * stacks each row below the previous one through a running offset. The toggle callbacks flip
 * m_isOverall, refresh the rank label and rebuild the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MenuSpecialRanking
{

	public class RankingReward : MenuSpecialRankingBase
	{
		private const float LIST_START_POS_Y = 0f;
		/// <summary>
		/// A row holds one to six prizes; prefabListItem and rewardPrefabOffsets are both indexed
		/// by prize count minus one, so they need at least six entries.
		/// </summary>
		private const int MAX_REWARD_COUNT = 6;

		[SerializeField] UILabel rankingTerm = null;
		[SerializeField] UILabel rankingStage = null;
		[SerializeField] UILabel ranking = null;
		[SerializeField] UIScrollView scrollview = null;
		[SerializeField] UIWidget listItemContainer = null;
		[SerializeField] GameObject[] prefabListItem = null;
		[SerializeField] UICompositeToggle m_toggle = null;
		[SerializeField] Transform m_overallButton = null;
		[SerializeField] GameObject m_groupButton = null;
		SCAPI_Base RankingDetailAPI = null;
        SUB_MENU backSubMenuID;
		int rankingMasterID = 0;
		int rankingNumber = 0;
		SCAPI_SpecialRankingStageDetail.RankingList detailData = null;
		SCAPI_SpecialRankingStageDetail.RankingList myGroupData = null;
		/// <summary>
		/// Vertical step for each row prefab, indexed by prize count minus one; the values are
		/// negative, so adding them moves the next row down. Example: a 1-prize row is placed at 0
		/// and leaves offsetY at -124, so a following 3-prize row sits at -124 and leaves offsetY
		/// at -358.
		/// </summary>
		readonly float[] rewardPrefabOffsets = new float[]
			{ -124,
				-164,
				-234,
				-304,
				-374,
			  -444 };

		ScrollViewController m_scrollView = null;

		bool m_isOverall = true;
		/// <summary>
		/// Stays NORMAL until GetParameters overwrites it with the RANKING_TYPE transition
		/// parameter.
		/// </summary>
		int group_flag = (int)SCAPI_SpecialRankingStageBase.RANKING_TYPE.NORMAL;

		void Start()
		{
			// Must run first, because every following step reads detailData or myGroupData.
			GetParameters();

			var rankingStageData = detailData.RANKING_STAGE_DATA;
			var start_at = UnixTime2MD(rankingStageData.ranking_start_at);
			var end_at = UnixTime2MD(rankingStageData.ranking_end_at);
			var message = MessageData.Instance;
			rankingTerm.text = string.Format(message.Get("menu", "masters_time"), string.Format(message.Get("menu", "rank_to_rank_w"), start_at, end_at));
			rankingStage.text = string.Format(message.Get("menu", "rank_stage_no"), rankingStageData.stage_name);

			// Only the NORMAL ranking type opens on the overall list; any other type opens on the
			// group list.
			m_isOverall = (group_flag == (int)SCAPI_SpecialRankingStageBase.RANKING_TYPE.NORMAL);
			m_toggle.booleanValue = m_isOverall;

			this.SetNowRanking();
			this.SetEvents();
			// If the prize list is still empty, CreateList below returns at its empty check, and
			// the success callback of this request builds the list later.
			this.CallRankingRewardAPI();
			this.CreateList();

			// グループに参加していないユーザーはグループトグルを表示しない
			if ((int)SCAPI_SpecialRankingStageBase.RANKING_TYPE.NORMAL == group_flag)
			{
				m_groupButton.SetActive(false);
				// With the group button hidden, the overall button is moved to a fixed position
				// and the toggle is forced to overall.
				m_overallButton.localPosition = new Vector2(-125f, 0);
				m_toggle.booleanValue = true;
			}

			SetBackgroundAspect();
		}

		/// <summary>
		/// 現在の順位を設定する
		/// </summary>
		void SetNowRanking()
		{
			var message = MessageData.Instance;
			if (m_isOverall)
			{
				// A ranking of zero or less is treated as not taking part.
				if (detailData.OWN_RANKING.ranking <= 0)
				{
					ranking.text = message.Get("menu", "not_joined");
				}
				else
				{
					ranking.text = string.Format(message.Get("menu", "rank_now_my_rank2"), detailData.OWN_RANKING.ranking);
				}
			}
			else
			{// グループ
				// A group rank number is shown only when group ranking is unlocked and the rank is
				// positive; an entered player without a rank gets the generic group-rank text.
				if ((myGroupData.IS_GROUP_RANK_UNLOCKED) &&
					(0 < myGroupData.OWN_RANKING.ranking))
				{ // ランキング情報が取得できていて順位をもっているとき
					ranking.text = string.Format(message.Get("menu", "rank_now_my_rank2"), myGroupData.OWN_RANKING.ranking);
				}
				else if (myGroupData.IS_GROUP_ENTRY)
				{ // グループのランキングに参加しているとき
					ranking.text = message.Get("menu", "rank_now_my_group_rank");
				}
				else
				{
					ranking.text = message.Get("menu", "not_joined");
				}
			}
		}


		/// <summary>
		/// トグルボタン押下時のコールバック
		/// </summary>
		/// <param name="isOverall">総合ランキングはtrue</param>
		void CallbackRewardChange(bool isOverall)
		{
			//遷移先が遷移中なら遷移しない、選択中のボタンが押されても遷移しない
			if (Menu.MenuSubRoot.IsMoveMenu() || (m_isOverall == isOverall)) return;

			SoundManager.Instance.PlaySE_ButtonSysOK();

			// Updated before SetNowRanking and CreateList, because both of them read m_isOverall
			// to choose the data set.
			m_isOverall = isOverall;

			m_toggle.booleanValue = m_isOverall;

			this.SetNowRanking();

			// The scroll position and the controller are reset before rebuilding, so the new list
			// is not shown at the old scroll offset.
			scrollview.ResetPosition();
			if (m_scrollView != null)
			{
				m_scrollView.Initialize();
			}
			this.CreateList();
		}


		//--------------------------------------------------------
		//  トグルボタン コールバック
		//--------------------------------------------------------
		public void CallbackOverall()
		{
			this.CallbackRewardChange(true);
		}
		public void CallbackGroup()
		{
			this.CallbackRewardChange(false);
		}


		void Update()
		{

		}


		#region SEQ_SPECIAL_RANKING_LIST

		void CreateList()
		{
			if (scrollview == null) { return; }

			// --- フォーマットを整える
			var editedRewardList = new List<List<SCAPI_SpecialRankingStageDetail.StagePrizeList>>();

			// 対象の報酬一覧
			var rewardOriginList =
				new List<SCAPI_SpecialRankingStageDetail.StagePrizeList>(m_isOverall ? detailData.STAGE_PRIZE_LIST : myGroupData.STAGE_PRIZE_LIST);

			// 報酬が0個の時は何もしない
			if (rewardOriginList.Count <= 0)
			{
				return;
			}

			// Prizes whose start and end are both zero or less are participation prizes; they are
			// pulled out here and appended as the final row.
			var allParticipatedPrizes = rewardOriginList.Where(item => item.ranking_end <= 0 && item.ranking_start <= 0).ToList();
			rewardOriginList.RemoveAll(allParticipatedPrizes.Contains);

			// Each pass takes the first remaining prize, collects every prize with the same
			// ranking_start into one row and removes them. Example: starts [1,2,1,3] give the rows
			// [1,1], [2], [3], in order of first appearance.
			while (rewardOriginList.Count > 0)
			{
				var first = rewardOriginList.First();
				var select = rewardOriginList.Where(item => first.ranking_start == item.ranking_start).ToList();
				rewardOriginList.RemoveAll(select.Contains);
				editedRewardList.Add(select);
			}
			if (0 < allParticipatedPrizes.Count)
			{
				editedRewardList.Add(allParticipatedPrizes);
			}

			// --- スクロールリスト
			if (m_scrollView == null)
			{
				m_scrollView = scrollview.GetComponent<ScrollViewController>();
			}
			// offsetY is captured by the item callback and advanced on each call, so the row
			// positions depend on the order in which the controller invokes it.
			float offsetY = LIST_START_POS_Y;
			var message = MessageData.Instance;
			m_scrollView.CreateListStart(
					  listItemContainer.gameObject
					, editedRewardList.Count
					, delegate (GameObject present, int index)
					{
						var prizes = editedRewardList[index];
						// Zero-based index into the prefab and offset arrays: an empty row gives
						// -1, and a row of more than six prizes gives 6 or more; both are logged
						// and produce no item.
						int rewardCount = prizes.Count - 1;
						if (rewardCount < 0)
						{
							Debug.LogError(message.Get("error", "ranking_reward_01"));
							return null;
						}
						else if (rewardCount >= MAX_REWARD_COUNT)
						{
							var overPrize = prizes.First();
							Debug.LogError(string.Format(message.Get("error", "ranking_reward_02"), overPrize.ranking_start, overPrize.ranking_end, rewardCount));
							return null;
						}

						// 報酬prefabを生成する
						var result = NGUITools.AddChild(
							listItemContainer.gameObject,
							this.prefabListItem[rewardCount]);

						//配置位置を決定して次のAddChildの時のために自分の高さ分をずらしておく
						result.transform.localPosition = new Vector3(0, LIST_START_POS_Y + offsetY, 0);
						float prefabHeight = this.rewardPrefabOffsets[rewardCount];
						offsetY += prefabHeight;

						var firstPrize = prizes.First();
						// The plate follows the first prize: a ranked row with a start below 3
						// uses its start, and anything else uses 4. Example: rank 1–1 gives plate
						// 01 with the gold crown; rank 4–10 gives plate 04, for which
						// GetCrownSpriteName returns null.
						int plateNum = (0 < firstPrize.ranking_end && firstPrize.ranking_start < 3) ? firstPrize.ranking_start : 4;
						MenuUtil.Active(result, "base/crown", true);
						MenuUtil.SpriteName(result, "base", string.Format("ranking_plate_l_{0:D2}", plateNum));
						MenuUtil.SpriteName(result, "base/crown", this.GetCrownSpriteName(plateNum));

						// base/ranking_valueには順位を指定する
						string placeTxt = string.Empty;
						// Label rule: an end of zero or less shows the participation text, equal
						// bounds show a single rank, and otherwise a range such as 4 to 10 is
						// shown.
						if (firstPrize.ranking_end <= 0)
						{
							placeTxt = message.Get("menu", "ranking_entry_reward_name");
						}
						else if (firstPrize.ranking_start == firstPrize.ranking_end)
						{
							placeTxt = string.Format(message.Get("menu", "rank_rank"), firstPrize.ranking_start);
						}
						else
						{
							placeTxt = string.Format(message.Get("menu", "rank_to_rank_h_unit"), firstPrize.ranking_start, firstPrize.ranking_end);
						}
						MenuUtil.LabelText(result, "base/ranking_value", placeTxt, false);

						// Each prize fills the slot matching its position: prize 0 fills get_01,
						// prize 1 fills get_02, and so on.
						for (int i = 0; i < prizes.Count; ++i)
						{
							var prize = prizes[i];
							var icon_id = prize.reward_item_icon;
							var path = string.Format("item_list/get_{0:D2}", (i + 1));
							var icon_name = SaveData.GetIconSpriteName(prize.reward_item_icon);
							// Card rewards get a face icon built from the diver entry keyed by
							// reward_item_id. Other icons with a known sprite name use the item
							// icon and hide the face slot. A null icon name only sets the text.
							if (icon_name == "icon_card")
							{
								MenuUtil.Active(result, path + "/faceicon_pos", true);
								var diverData = RootController.Instance.diverData.DiverSets[prize.reward_item_id];
								var faceObj = result.transform.Find(path + "/faceicon_pos").gameObject;
								var mFaceIcon = NGUITools.AddChild(faceObj, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
								if (mFaceIcon != null)
								{
									MenuUtil.TextureASync(mFaceIcon, "faceicon", "chF_" + string.Format("{0:D4}", diverData.image_id), null);
									MenuUtil.SpriteName(mFaceIcon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
									MenuUtil.SpriteName(mFaceIcon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
									MenuUtil.SpriteName(mFaceIcon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));
								}
							}
							else if (icon_name != null)
							{ // だめなら無視
								MenuUtil.SetItemIcon(result, path, icon_name,
									SaveData.GetIconFrameSpriteName(icon_id),
									SaveData.GetIconBGSpriteName(icon_id),
									SaveData.GetIconSpriteColor(icon_id));
								MenuUtil.Active(result, path + "/faceicon_pos", false);
							}

							MenuUtil.LabelText(result, path + "/txt", prize.subject, false);
						}

						// Resized after every row, so the container height always equals the total
						// height stacked so far; the width is fixed at 600.
						this.listItemContainer.SetDimensions(600, (int)Mathf.Abs(offsetY));
						this.scrollview.UpdateScrollbars(true);

						return result;
					}
					, null);

			this.scrollview.ResetPosition();
		}

		/// <summary>
		/// Maps plate numbers 1–3 to crown sprites; every other value returns null.
		/// </summary>
		private string GetCrownSpriteName(int ranking)
		{
			switch (ranking)
			{
				case 1: return "ranking_crown_gold";
				case 2: return "ranking_crown_silver";
				case 3: return "ranking_crown_coppera";
				default: return null;
			}
		}
		#endregion

		void SetEvents()
		{
			this.SetBackButtonEvent();
		}

		protected virtual void SetBackButtonEvent()
		{
			// Ignored while a menu transition is running. Returns to the detail screen and hands
			// back the same cached stack, the IsPast flag, the group detail and the ranking type.
			this.buttonBack.callBack = (int _, int __) =>
			{
				if (Menu.MenuSubRoot.IsMoveMenu()) return;

				SoundManager.Instance.PlaySE_ButtonSysOK();

				var transitionParams = new Dictionary<string, object>
				{
					{ "CahcedDataStack", cachedData },
					{ "IsPast", GetParameter<bool>("IsPast") },
					{ MenuSpecialRankingBase.GROUP_RANKING_DETAIL, myGroupData },
					{ MenuSpecialRankingBase.RANKING_TYPE, group_flag },
				};
				ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, transitionParams, false);
				SoundManager.Instance.PlaySE("Menu", 2);
			};

			this.buttonBack.enableBack();
		}

		void GetParameters()
		{
			// The key must match the spelling used by the screen that sends the parameters.
			this.cachedData = this.GetParameter<Stack<object>>("CahcedDataStack");

			if (null != this.cachedData && 0 < this.cachedData.Count)
			{
				// Peek leaves the stack intact, so the same stack can be passed back on the back
				// button.
				this.detailData = (SCAPI_SpecialRankingStageDetail.RankingList)cachedData.Peek();
			}

			this.myGroupData = GetParameter<SCAPI_SpecialRankingStageDetail.RankingList>(GROUP_RANKING_DETAIL);
			this.group_flag = GetParameter<int>(RANKING_TYPE);

			if (null != this.detailData)
			{
				this.rankingMasterID = detailData.RANKING_STAGE_DATA.ranking_master_id;
				this.rankingNumber = detailData.RANKING_STAGE_DATA.ranking_number;
			}
		}

		#region SEQ_SPECIAL_RANKING_REWARD

		void CallRankingRewardAPI()
		{
			// ランキング情報の報酬リストが取得済みなら何もしない
			if (0 < detailData.STAGE_PRIZE_LIST.Count) return;

			this.RankingDetailAPI = ServerClient.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_REWARD];
			// The API object is shared through ServerClient, so any earlier handler is cleared
			// before the request and the new one is attached after it.
			this.RankingDetailAPI.OnSuccess = null;

			ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_REWARD, rankingMasterID, rankingNumber);
			this.RankingDetailAPI.OnSuccess = delegate ()
			{
				var rewardData = SCAPI_SpecialRankingStageReward.Data.Clone();
				// Both prize lists are replaced from the reward response before the list is
				// rebuilt for the currently selected tab.
				this.detailData.STAGE_PRIZE_LIST = rewardData.PRIZE_LIST_ALL;
				// グループランキングのデータにも手動で新報酬リストを紐づける
				if (null != this.myGroupData) { this.myGroupData.STAGE_PRIZE_LIST = rewardData.PRIZE_LIST_GROUP; }
				this.CreateList();
			};
		}
		#endregion
	}
}
