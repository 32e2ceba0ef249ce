/*
 * Drives the top screen of the special rankings. It plays the BGM, wires the back button, requests
 * the stage list, hides the story object when the grade-up event does not start, and sets the
 * grade sprite and season label. When the stage list arrives, it fills the masters and minor
 * banners and accordion sections. Tapping a stage banner opens the ranking detail screen. A
 * banner's conditions button first fetches the stage detail and then shows the
 * participation-conditions popup built from it. The remaining public handlers play the button
 * sound and open the past rankings, story and help screens or the schedule popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MenuSpecialRanking
{
	public class RankingRoot : MenuSpecialRankingBase
	{
		[SerializeField] ButtonObject buttonRankingDescription;
		[SerializeField] ButtonObject buttonGradeDescription;
		[SerializeField] ButtonObject buttonPastRankings;
		[SerializeField] GameObject BannerMasters;
		[SerializeField] GameObject BannerMinor;
		[SerializeField] UIAccordionPanel accordion;
		[SerializeField] GameObject prefabAccordionElement;
		[SerializeField] GameObject storyObject;
		[SerializeField] UISprite gradeSprite = null;
		[SerializeField] UILabel seasonLabel = null;

		SCAPI_Base RankingListAPI = null;
		SCAPI_Base RankingDetailAPI = null;
		SCAPI_SpecialRankingStageList.RankingList rankingList = null;

		void Start()
		{
			SoundManager.Instance.PlayBGM(71, 30);
			this.SetEvents();
			this.CallRankingListAPI();
			this.SetBackgroundAspect();

            // The story object stays visible only when EventManager.Start returns true for this
            // event.
            if (!EventManager.Instance.Start("ranking_grade_up", 1))
            {
                storyObject.SetActive(false);
            }

			// Sprite name built from the grade level, padded to two digits (level 5 gives
			// grade_05); it is assigned only when it differs from the current one.
			var gradeId = string.Format("grade_{0:00}", SaveData.Data.GradeLevel);
			if (gradeSprite.spriteName != gradeId)
			{
				gradeSprite.spriteName = gradeId;
			}

			seasonLabel.text = SCAPI_UserProfile.Data.USER_PROFILE.season_name;
		}

		// Update is called once per frame
		void Update()
		{

		}

		void OnAnimationEnded()
		{

		}

		#region RankingList

		/// <summary>
		/// ランキングの一覧情報を取得する
		/// </summary>
		void CallRankingListAPI()
		{
			// The shared API object is looked up and cleared once; the success handler is attached
			// after the request is issued.
			if (null == RankingListAPI)
			{
				RankingListAPI = ServerClient.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_LIST];
				RankingListAPI.OnSuccess = null;
			}

			ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_LIST);
			RankingListAPI.OnSuccess = delegate ()
			{
				MenuUtil.SetBool(gameObject, null, "switch", true);
				var list = SCAPI_SpecialRankingStageList.Data;
				this.SetTopBanner(BannerMasters, list.RANKING_STAGE_CATEGORY_BANNER.MASTERS.banner_url);
				this.SetTopBanner(BannerMinor, list.RANKING_STAGE_CATEGORY_BANNER.MINOR.banner_url);
				// accordion[0] receives the masters stages and accordion[1] the minor stages; both
				// sections are expanded only after they are filled.
				this.SetAccordionElementChildren(accordion[0], list.RANKING_STAGE_MASTERS_LIST_DATA);
				this.SetAccordionElementChildren(accordion[1], list.RANKING_STAGE_MINOR_LIST_DATA);
				accordion[0].Expand(0.4f);
				accordion[1].Expand(0.4f);
			};
		}

		/// <summary>
		/// ランキングの詳細情報を取得する
		/// </summary>
		/// <param name="rankingMasterID">ランキングの試練ID</param>
		/// <param name="rankingNumber">ランキングの試練IDのうち何回目かを表わすID</param>
		void CallRankingDetailAPI(int rankingMasterID, int rankingNumber, Action OnSuccess)
		{
			// Follows the same pattern as the list request, but always asks for the NORMAL ranking
			// type and only runs the given callback on success.
			if (null == RankingDetailAPI)
			{
				RankingDetailAPI = ServerClient.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_DETAIL];
				RankingDetailAPI.OnSuccess = null;
			}

			ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_DETAIL, rankingMasterID, rankingNumber, (int)SCAPI_SpecialRankingStageBase.RANKING_TYPE.NORMAL);
			this.RankingDetailAPI.OnSuccess = delegate ()
			{
				OnSuccess.Exec();
			};
		}
		#endregion

		void SetTopBanner(GameObject go, string url)
		{
			// A null or empty URL keeps the default sprite; otherwise the banner texture is
			// downloaded and the UITexture is shown in place of the sprite.
			bool isDefaultBg = string.IsNullOrEmpty(url);

			if (!isDefaultBg)
			{
				WebFileManager.Instance.Texture(go, null, url, WebFileManager.TYPE.BANNER);
			}

			go.GetComponent<UISprite>().enabled = isDefaultBg;
			go.GetComponent<UITexture>().enabled = !isDefaultBg;
		}

		void SetAccordionElementChildren(UIAccordionElement element, List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList> list)
		{
			if (null == element) { return; }

			// An empty stage list hides the whole section.
			if (0 >= list.Count)
			{
				element.gameObject.SetActive(false);
				return;
			}
			else
			{
				element.gameObject.SetActive(true);
			}

			// The index is carried with each item, so each conditions callback reads its own list
			// entry.
			foreach (var value in list.Select((v, i) => new { v, i }))
			{
				var item = value.v;
				var index = value.i;
				var child = element.Add(prefabAccordionElement);
				var banner = child.GetComponent<RankingStageBanner>();

				banner.SetBannerImage(item.banner_url);
				banner.SetRankingTypeIcon(item.ranking_type, item.ranking_type_attribution);
				banner.SetRemainingTime(item.ranking_end_at);
				banner.TextNoContinueActive(item.continue_flag > 0);

				banner.SetConditionsButtonEvent(delegate ()
				{
					SoundManager.Instance.PlaySE_ButtonSysOK();
					// The detail is requested again on every press, and the popup reads the latest
					// detail response.
					this.CallRankingDetailAPI(list[index].ranking_master_id, list[index].ranking_number, delegate ()
					{
						var detail = SCAPI_SpecialRankingStageDetail.Data;
						ScoreRankingArchivedManager.ShowParticipationConditionsPopup(detail);
					});
				});

				banner.TextApCostActive(false);
				banner.SetKeyLock(1 == item.unlock_key_flag, item.unlock_key_id);

				if (item.event_ap.event_on)
				{
					banner.AddApDownIcon(item.event_ap.effective_amount);
				}
				if (item.event_exp.event_on)
				{
					banner.AddExpUpIcon(item.event_exp.effective_amount);
				}
				if (item.event_coin.event_on)
				{
					banner.AddCoinUpIcon(item.event_coin.effective_amount);
				}
				// The mid reward-rate event takes precedence over the big one, so at most one
				// reward icon is added; the drop-rate icons follow the same rule.
				if (item.event_reward_rate_mid.event_on)
				{
					banner.AddRewardUpIcon(1);
				}
				else if (item.event_reward_rate_big.event_on)
				{
					banner.AddRewardUpIcon(2);
				}
				if (item.event_treasurebox_drop_rate.event_on)
				{
					banner.AddDropUpIcon(1);
				}
				else if (item.event_treasurebox_drop_rate_big.event_on)
				{
					banner.AddDropUpIcon(2);
				}

				var button = child.GetComponent<ButtonObject>();
				// The item is captured per banner; tapping it opens the detail screen for that
				// stage.
				button.callBack = (int _, int __) =>
				{
					SoundManager.Instance.PlaySE_ButtonSysOK();
					this.SelectButtonCallback(item);
				};
			}
		}

		protected virtual void SetBackButtonEvent()
		{
			this.buttonBack.callBack = (int _, int __) =>
			{
				if (Menu.MenuSubRoot.IsMoveMenu()) return;
				SoundManager.Instance.PlaySE("Menu", 2);
				ChangeScreen(SUB_MENU.HOME_ROOT, null, true);
			};

			this.buttonBack.enableBack();
		}

		void SetEvents()
		{
			this.SetBackButtonEvent();
		}

		/// <summary>
		/// ボタンイベントコールバック
		/// </summary>
		void SelectButtonCallback(SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList RankingData)
		{
			// A null entry is ignored.
			if (null == RankingData) { return; }

			SoundManager.Instance.PlaySE_ButtonSysOK();

			// The detail screen receives the master id, the round number and the stage's
			// group_flag under the RANKING_TYPE key.
			var transitionParams = new Dictionary<string, object>
			{
				{ "RankingMasterID", RankingData.ranking_master_id },
				{ "RankingNumber", RankingData.ranking_number },
				{ RANKING_TYPE, RankingData.group_flag }
			};

			this.ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, transitionParams);
		}

		public void OnClick_PastRanking()
		{
			SoundManager.Instance.PlaySE_ButtonSysOK();
			ChangeScreen(SUB_MENU.MENU_SPECIAL_PAST_RANKING);
		}
	    public void OnClick_Help()
	    {
	        SoundManager.Instance.PlaySE_ButtonSysOK();
	        // Opens the same popup kind as OnClick_EventSchedule, with the help webview URL from
	        // the game config.
	        Menu.MenuSubRoot.OpenPopup(12, SCAPI_Config.Data.GAME_CONFIG.webview_url_masters_help);
	    }
        
        //イベント開催中はこっちから説明
        public void OnClick_Story()
        {
            SoundManager.Instance.PlaySE_ButtonSysOK();
            ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION);
        }

		/// <summary>
		/// イベント開催スケジュールボタンの処理
		/// </summary>
		public void OnClick_EventSchedule()
		{
			SoundManager.Instance.PlaySE_ButtonSysOK();
			// Opens the same popup kind as OnClick_Help, with the event schedule URL.
			Menu.MenuSubRoot.OpenPopup(12, SCAPI_Config.Data.GAME_CONFIG.webview_url_masters_event_schedule);
		}
	}
}
