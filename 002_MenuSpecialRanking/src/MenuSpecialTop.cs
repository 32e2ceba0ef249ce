/*
 * Builds the top page of the special quest menu from SCAPI_EventStageEntrance data and routes its
 * buttons. Start picks a recommendation: the first entrance banner or, failing that, the week
 * stage. It then draws the week bonus markers, the banner and period, and exclamation marks on the
 * TERM, KEY and WEEK effects, and finds MenuSpecialRoot last. The Quest methods either change menu
 * directly or refresh an event list and hand control to MenuSpecialRoot. SpecialQuestEffect and
 * its two child components build the bonus markers under a parent object.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class SpecialQuestEffect
{
	[SerializeField]
	private GameObject m_parent;

	[SerializeField]
	private GameObject m_exclamationPoint;

	[SerializeField]
	private UIGrid m_grid;

	public void ExclamationPointActive()
	{
		m_exclamationPoint.SetActive(true);
	}

	public void SetGridPosition()
	{
		m_grid.Reposition();
	}

	/// <summary>
	/// target must be a prefab carrying SpecialQuestEffectArrow; otherwise GetComponent returns
	/// null and the next call throws. isMiddle picks the middle arrow, otherwise the big one.
	/// </summary>
	public void CreateQuestArrow(GameObject target, bool isMiddle)
	{
		GameObject create = NGUITools.AddChild(m_parent, target);
		SpecialQuestEffectArrow arrow = create.GetComponent<SpecialQuestEffectArrow>();
		if(isMiddle)
		{
			arrow.SetMiddle();
		}
		else
		{
			arrow.SetBig();
		}
	}

	public void CreateQuestValue(GameObject target, string text)
	{
		GameObject create = NGUITools.AddChild(m_parent, target);
		// The prefab must likewise carry SpecialQuestEffectValue.
		SpecialQuestEffectValue value = create.GetComponent<SpecialQuestEffectValue>();
		value.SetValueText(text);
	}
}

public class SpecialQuestEffectArrow : MonoBehaviour
{
	[SerializeField]
	private GameObject m_arrowMiddle;

	[SerializeField]
	private GameObject m_arrowBig;

	public void SetMiddle()
	{
		m_arrowMiddle.SetActive(true);
		m_arrowBig.SetActive(false);
	}

	public void SetBig()
	{
		m_arrowMiddle.SetActive(false);
		m_arrowBig.SetActive(true);
	}
}

public class SpecialQuestEffectValue : MonoBehaviour
{
	[SerializeField]
	private UILabel m_value;

	public void SetValueText(string text)
	{
		m_value.text = text;
	}
}

public class MenuSpecialTop : MonoBehaviour 
{
	class QuestType
	{
		public const int TERM = 0;
		public const int KEY = 1;
		public const int WEEK = 2;
		public const int SUBSTORY = 3;
	}

	/// <summary>
	/// Indexed by the QuestType constants 0 to 3. Values serialized in the Inspector replace these
	/// four defaults.
	/// </summary>
	[SerializeField]
	SpecialQuestEffect[] m_questEffects = new SpecialQuestEffect[4]
	{
		new SpecialQuestEffect(),
		new SpecialQuestEffect(),
		new SpecialQuestEffect(),
		new SpecialQuestEffect()
	};

	[SerializeField]
	private Transform m_transform;

	[SerializeField]
	private UILabel m_message;

	[SerializeField]
	private UILabel m_periodLabel;

	[SerializeField]
	private GameObject m_eventCoin;

	[SerializeField]
	private GameObject m_eventAp;

	[SerializeField]
	private GameObject m_eventExp;

	[SerializeField]
	private GameObject m_eventDrop;

	[SerializeField]
	private GameObject m_eventBox;

	[SerializeField]
	private UICompositeToggle m_substoryToggle;

	private MenuSpecialRoot m_special;

	private MessageData m_messages;

	private bool m_isRunning = true;

	private bool m_isRecommend = true;

	private SCAPI_EventStageEntrance._STAGE_ENTRANCE_BANNER_LIST m_recommend = null;

	private long m_masterCheckTime = 0;

	private void Start()
	{
		// Without a successful entrance response, both flags go false and Start stops, leaving
		// m_messages and m_special null. Methods that use them return first, through m_isRecommend
		// or the m_special null check.
		if(SCAPI_EventStageEntrance.Data == null ||
		   SCAPI_EventStageEntrance.Data.RESULT != 1)
		{
			m_isRunning = false;
			m_isRecommend = false;
			return;
		}

		m_messages = SingletonMonoBehaviour<MessageData>.Instance;

		#region 推奨しているものを取得する
		/// 推奨は現在有効なもののみID順
		/// 1件のみ選ばれているので0にアクセス
		/// 推奨がなければ1週間ものに行くように
		if(0 < SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST.Count) 
		{
			m_recommend = SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST[0];
		}

		// With no banner, a recommendation exists only when WEEK_STAGE_INFO is present with an id
		// above zero; SetBanner and QuestToRecommend rely on this.
		if(m_recommend == null)
		{
			SCAPI_EventStageEntrance._WEEK_STAGE_INFO week = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
			if(week == null || week.id <= 0)
			{
				m_isRecommend = false;
			}
		}
		#endregion

		// This and SetBanner both read m_messages, so they must follow its assignment.
		SetWeekQuestEffect();

		m_message.text = m_messages.Get("menu", "special_recommend_quest_message");

		SetBanner();

		#region 期間演出の!チェック
		// 期間演出の描画
		// section : お宝・期間限定あるいはスタミナ・期間限定
		if(SCAPI_EventStageEntrance.IsUpdateEventTermStage(true))
		{
			// The true/false argument here matches the one QuestToTerm and QuestToKey pass to
			// UpdateEventTermStageList.
			m_questEffects[QuestType.TERM].ExclamationPointActive();
		}

		if(SCAPI_EventStageEntrance.IsUpdateEventTermStage(false))
		{
			m_questEffects[QuestType.KEY].ExclamationPointActive();
		}
		#endregion

		// 特殊クエストかどうか
		if(SCAPI_EventStageEntrance.IsUpdateEventWeekStage())
		{
			m_questEffects[QuestType.WEEK].ExclamationPointActive();
		}

		m_substoryToggle.booleanValue = false;

		// Searched in the parent and all its descendants. If none is found, m_special stays null,
		// and QuestToTerm and QuestToKey do nothing.
		m_special = m_transform.parent.GetComponentInChildren<MenuSpecialRoot>();
	}

	/// <summary>
	/// Only runs while m_isRecommend is set; when a recommended banner exists, WEEK_STAGE_INFO may
	/// be missing or its id may be zero.
	/// </summary>
	private void SetWeekQuestEffect()
	{
		if(!m_isRecommend) { return; }

		SpecialQuestEffect effect = m_questEffects[QuestType.WEEK];

		SCAPI_EventStageEntrance._WEEK_STAGE_INFO weekeStage = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
		if(weekeStage == null) { return; }

		// グリッド演出・矢印
		if(weekeStage.event_ap.event_on)
		{
			// A positive effective_amount is taken as the reduction, so 30 shows 70 in the percent
			// template; zero or a negative amount shows 100.
			int percent = weekeStage.event_ap.effective_amount > 0 ? 100 - weekeStage.event_ap.effective_amount : 100;
			string text = string.Format(m_messages.Get("menu", "percent"), percent);
			effect.CreateQuestValue(m_eventAp, text);
		}

		if(weekeStage.event_coin.event_on)
		{
			string text = string.Format(m_messages.Get("menu", "scale"), weekeStage.event_coin.effective_amount);
			effect.CreateQuestValue(m_eventCoin, text);
		}

		if(weekeStage.event_exp.event_on)
		{
			string text = string.Format(m_messages.Get("menu", "scale"), weekeStage.event_exp.effective_amount);
			effect.CreateQuestValue(m_eventExp, text);
		}

		// The mid and big drop-rate flags each add their own arrow, so both can appear; the
		// treasure-box arrow always uses the middle size.
		if(weekeStage.event_drop_rate_mid.event_on)
		{
			effect.CreateQuestArrow(m_eventDrop, true);
		}

		if(weekeStage.event_drop_rate_big.event_on)
		{
			effect.CreateQuestArrow(m_eventDrop, false);
		}
		
		if(weekeStage.event_treasurebox_drop_rate.event_on)
		{
			effect.CreateQuestArrow(m_eventBox, true);
		}
	}

	private void SetBanner()
	{
		if(!m_isRecommend) { return; }

		string bannerURL = string.Empty;
		long endTime = 0;

		if(m_recommend != null)
		{
			bannerURL = m_recommend.banner_image;
			endTime = m_recommend.disabled_at;
		}
		else
		{
			// Reached only without a banner, where Start's check means week is non-null with an id
			// above zero.
			SCAPI_EventStageEntrance._WEEK_STAGE_INFO week = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
			bannerURL = week.banner_url;
			endTime = week.event_close_at;
		}

		// バナーの描画
		SingletonMonoBehaviour<WebFileManager>.Instance.Texture(gameObject, "recommended/special_list_top/banner_base", bannerURL, WebFileManager.TYPE.BANNER);
		m_periodLabel.text = string.Format(m_messages.Get("menu", "menu_special_top_period"), SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeStringLocal(endTime));
	}

	public void QuestToRecommend()
	{
		if(!m_isRecommend) { return; }

		if(m_recommend != null)
		{
			// Normal and unrecognised types both go to QuestToNormal; without a banner, the week
			// list opens instead.
			StageType type = GetParseOfStageType();
			switch(type)
			{
			case StageType.Ranking:
				{
					QuestToDreamMasters();
				}
				break;
			case StageType.Week:
				{
					QuestToWeek();
				}
				break;
			case StageType.Substory:
				{
					QuestToSubstoryForce();
				}
				break;
			case StageType.Term:
				{
					QuestToTermForce();
				}
				break;
			default:
				{
					QuestToNormal();
				}
				break;
			}
		}
		else
		{
			QuestToWeek();
		}
	}

	#region 推奨関連
	private void QuestToSubstoryForce()
	{
		// Moves only if the recommended stage id is in the current substory list; otherwise the
		// error popup shows.
		if(SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Any(_id => { return _id == m_recommend.stage_master_id; }) == true)
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest(m_recommend.stage_master_id, 0, StageType.Substory);

			m_special.QuestLevelForceMove();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else
		{
			ErrorPopup();
		}
	}

	private void QuestToTermForce()
	{
		System.Action<bool> callback = (bool isLock) =>
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageKeyLocked = isLock;
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest(m_recommend.stage_master_id, 0, StageType.Term);
			
			m_special.QuestLevelForceMove();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		};

		// The unlocked list is checked first, so an id found in both lists is treated as not
		// key-locked. The lock flag is set before the return target.
		if(SCAPI_EventStageEntrance.Data.SP_STAGE_NORMAL_LIST.Any(_id => { return _id == m_recommend.stage_master_id; }) == true)
		{
			callback(false);
		}
		else if
			(SCAPI_EventStageEntrance.Data.SP_STAGE_KEYLOCKED_LIST.Any(_id => { return _id == m_recommend.stage_master_id; }) == true)
		{
			callback(true);
		}
		else
		{
			ErrorPopup();
		}
	}

	private void QuestToNormal()
	{
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.QUEST_LEVEL_SELECT, false, MenuBackground.BACKGROUND, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	private StageType GetParseOfStageType()
	{
		switch(m_recommend.stage_type)
		{
		case (int)StageType.Normal:
			{
				return StageType.Normal;
			}
		case (int)StageType.Term:
			{
				return StageType.Term;
			}
		case (int)StageType.Week:
			{
				return StageType.Week;
			}
		case (int)StageType.Ranking:
			{
				return StageType.Ranking;
			}
		case (int)StageType.Substory:
			{
				return StageType.Substory;
			}
		}

		// Any stage_type outside the five known values, such as 99, maps to Normal.
		return StageType.Normal;
	}
	#endregion

	#region 催事関連
	public void QuestToTerm()
	{
		// Does nothing while ServerClient is busy or when MenuSpecialRoot was not found.
		if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() || m_special == null) { return; }

		SCAPI_EventStageEntrance.UpdateEventTermStageList(true);
		m_special.TopCallback();
	}

	public void QuestToWeek()
	{
		// Checks m_isRecommend rather than m_special, since a false flag is the only case in which
		// Start returned before looking up m_special.
		if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() || !m_isRecommend) { return; }

		SCAPI_EventStageEntrance.UpdateEventWeekStageList();
		m_special.WeekCallback();
	}

	public void QuestToKey()
	{
		if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() || m_special == null) { return; }

		SCAPI_EventStageEntrance.UpdateEventTermStageList(false);
		m_special.KeyLockCallback();
	}

	public void QuestToSubstory()
	{
		if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) { return; }
		
		// Apart from the busy check, this only plays the NG sound; no screen opens.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	public void QuestToDreamMasters()
	{
		if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) { return; }

		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SPECIAL_DREAM_MASTERS, false, MenuBackground.BACKGROUND, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	#endregion

	#region その他
	private void ErrorPopup()
	{
		System.Action closeCallback = delegate()
		{
			Menu.MenuSubRoot.ClosePopup();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		};

		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
		PopupParts popup = Menu.MenuSubRoot.OpenPopup(4, null, false);
		popup.SetText(message.Get("menu", "special_entrance_error_title"), message.Get("menu", "special_entrance_error_desc"));
		popup.SetButtonCallback(0, closeCallback);
		// The NG sound plays when the popup opens and again when its button closes it.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	private long GetDisableTime()
	{
		// Same fallback as SetBanner: the banner's disabled_at, otherwise the week's
		// event_close_at.
		return (m_recommend != null ? m_recommend.disabled_at : SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO.event_close_at);
	}

	private void Update()
	{
		if(!m_isRunning || !m_isRecommend) return;
	}
	#endregion
}
