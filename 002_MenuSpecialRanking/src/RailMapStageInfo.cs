/*
 * Fills the quest map's stage window from a MapData.StageInfo and save data, and wires its
 * buttons. SetStageData stores the stage, and SetBonusItem and SetGems read that stored stage, so
 * it must be called first. Each Set method shows or hides a child object found by path, and each
 * button setter stores a callback and its parameter on a ButtonObject.
 */
using System.Linq;
using UnityEngine;

// The stage window of the quest map: stage data, crowns, treasure boxes found, the box-complete
// bonus, the first-clear gems, the substory entry, the friend ranking and its buttons.
public class RailMapStageInfo : MonoBehaviour
{
	/// <summary>
	/// Boxes use drop flags 0 to 3; flag 4, equal to BOX_COUNT, marks the completion reward as
	/// given.
	/// </summary>
	const int BOX_COUNT = 4;
	const int CROWN_COUNT = 3;

	[SerializeField]
	private ButtonObject m_closeButton = null;
	[SerializeField]
	private ButtonObject m_okButton = null;
	[SerializeField]
	private ButtonObject m_crownButton = null;
	[SerializeField]
	private ButtonObject m_recollectionButton = null;
	[SerializeField]
	private ButtonObject m_nationalButton = null;
	[SerializeField]
	private RailMap.StageInfoFriendRanking m_friendRanking = null;

	/// <summary>
	/// Null until SetStageData; SetBonusItem and SetGems dereference it.
	/// </summary>
	private MapData.StageInfo stage;

	void Awake()
	{
		// Only score-ranking stages show the national ranking button.
		m_nationalButton.gameObject.SetActive(false);
	}

	public void SetCloseButton(ButtonObject.callbackButton callback, int param)
	{
		setButton(m_closeButton, callback, param);
	}

	public void SetOkButton(ButtonObject.callbackButton callback, int param)
	{
		setButton(m_okButton, callback, param);
	}

	public void SetCrownButton(ButtonObject.callbackButton callback, int param)
	{
		setButton(m_crownButton, callback, param);
	}

	public void SetRecollectionButton(ButtonObject.callbackButton callback, int param)
	{
		setButton(m_recollectionButton, callback, param);
	}

	public void SetNationalButton(ButtonObject.callbackButton callback, int param)
	{
		setButton(m_nationalButton, callback, param);
		// Setting the callback also shows the button that Awake hid.
		m_nationalButton.gameObject.SetActive(true);
	}

	public void RecollectionButtonOff()
	{
		m_recollectionButton.gameObject.SetActive(false);
	}

	public void FriendRankingOff()
	{
		m_friendRanking.gameObject.SetActive(false);
	}

	public RailMap.StageInfoFriendRanking GetFriendRanking()
	{
		return m_friendRanking;
	}

	public void SetStageData(MapData.StageInfo info)
	{
		stage = info;
		MenuUtil.LabelText(gameObject, "chapter_title", info.chapter_title);
		MenuUtil.LabelText(gameObject, "stage_name", info.stage_name);
		MenuUtil.LabelText(gameObject, "ap_value", info.use_ap.ToString());
		MenuUtil.SpriteName(gameObject, "atb_icon", "atb_icon_128_" + ElementUtil.Suffix(info.stage_attribution));
	}

	public void SetCrown(int count)
	{
		for (int i = 1; i <= CROWN_COUNT; i++) {
			// Crowns 1 to 3 show while their index is at most count, so 0 hides all of them and
			// anything above 3 shows all of them.
			MenuUtil.Active(gameObject, "crown/crown_" + i, i <= count);
		}
	}

	// Boxes already found show their "get" mark.
	public void SetDropItems(int stageNo)
	{
		for (int i = 0; i < BOX_COUNT; i++) {
			MenuUtil.Active(gameObject, "drop_items/box_" + (i + 1) + "/get", SaveData.TestDropBox(stageNo, i));
		}
	}

	// The reward for finding every box, until it has been given (drop flag 4).
	public void SetBonusItem(int stageNo)
	{
		// Shown only when the completion reward has a positive amount and flag 4 is unset; the
		// icon and count are still written while it is hidden.
		bool show = stage.treasure_box_comp_item_amount > 0 && !SaveData.TestDropBox(stageNo, BOX_COUNT);
		MenuUtil.Active(gameObject, "bonus_item", show);
		MenuUtil.SpriteName(gameObject, "bonus_item/icon", SaveData.GetIconSpriteName(stage.treasure_box_comp_item_icon));
		MenuUtil.LabelText(gameObject, "bonus_item/num_txt", stage.treasure_box_comp_item_amount.ToString());
	}

	public void SetSubstory(int stageNo)
	{
		MenuUtil.Active(gameObject, "substory", true);
		// First throws when no substory names this stage, so call this only for stages that have
		// one.
		SCAPI_StageInfo._SUBSTORY_STAGE_LIST substory = SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST.First(s => s.cond_main_stage_id == stageNo);
		MenuUtil.LabelText(gameObject, "substory/name_txt", substory.stage_name);
	}

	public void SubstoryOff()
	{
		MenuUtil.Active(gameObject, "substory", false);
	}

	// The gems a first clear gives, while the stage is not cleared.
	public void SetGems(int stageNo)
	{
		// Shown only when the first-clear reward is the DIAMOND icon and the stage is not yet
		// cleared.
		bool show = stage.first_clear_reward_item_icon == (int)MainConstants.ICON_NO.DIAMOND && !SaveData.IsClearStage(stageNo);
		MenuUtil.Active(gameObject, "gems", show);
		MenuUtil.LabelText(gameObject, "gems/num_txt", stage.first_clear_reward_item_amount.ToString());
	}

	private void setButton(ButtonObject button, ButtonObject.callbackButton callback, int param)
	{
		// The parameter is stored before the callback, so the callback never runs with the
		// previous parameter.
		button.callBackParam = param;
		button.callBack = callback;
	}
}
