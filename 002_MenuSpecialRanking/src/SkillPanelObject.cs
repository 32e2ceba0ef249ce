/*
 * Drives the skill confirmation panel. Awake caches buttons by fixed child paths; callers fill the
 * panel through SetSkillID, SetElementInfo, a gauge setter and SetSkillItemEnable, and Update
 * polls the buttons each frame. The gauge setters decide bSkillActive, which picks the button set
 * Update reads: start and close when the gauge is full, or the two ticket buttons, yes/no and
 * close otherwise. A choice fires an Animator trigger, records b_Ok or b_Charge and starts a frame
 * countdown, after which IsEnd turns true and the caller reads IsOk, IsCharge and GetChargeIdx.
 */
using UnityEngine;

public class SkillPanelObject : MonoBehaviour {
	ButtonObject		closeButton;
	ButtonObject		okButton;

	/// <summary>
	/// waitCount starts at waitCountMin, but every path that enters seq 1 first sets it to
	/// waitCountMax, so the countdown always runs from 30.
	/// </summary>
	const int	waitCountMin = 4;
	const int	waitCountMax = 30;
	/// <summary>
	/// Panel sequence: 0 waits for input, 1 counts waitCount down, 2 raises b_End.
	/// </summary>
	int		seq = 0;
	/// <summary>
	/// Nothing in this class clears b_End once set; Awake resets seq but not this flag.
	/// </summary>
	bool	b_End = false;
	bool	b_Ok = false;
	/// <summary>
	/// True only when the last gauge call saw gaugeNow equal to gaugeMax; it switches which buttons
	/// Update listens to and how SetSkillItemEnable lays out the panel.
	/// </summary>
	bool	bSkillActive = false;
	int		waitCount = waitCountMin;
	/// <summary>
	/// Kept from the last gauge call so the OK button can refuse to fire the skill trigger when the
	/// gauge size is 0.
	/// </summary>
	int		GaugeMax = 0;

	/// <summary>
	/// 0 means the single-diver ticket (item 1006), 1 the all-diver ticket (item 1007); it also
	/// selects the item in SetSkillItemUse and the yes handler.
	/// </summary>
	int		skillChargeIdx = 0;

	/// <summary>
	/// Set only after yes is pressed and the chosen item was found and its use was requested.
	/// </summary>
	bool	b_Charge = false;

	GameObject	btn_skill;
	GameObject	btn_skill_charge;
	GameObject	btn_skill_charge_yesno;
	ButtonObject skill_charge_diver_Button;
	ButtonObject skill_charge_all_diver_Button;
	GameObject	skill_charge_closeButton;
	GameObject	skill_charge_itemButton;
	ButtonObject skill_charge_yesButton;
	ButtonObject skill_charge_noButton;

	/// <summary>
	/// Every lookup uses a fixed path under ds_confimation, so renaming a child in the prefab
	/// breaks the matching field.
	/// </summary>
	void Awake() {
		closeButton = gameObject.transform.Find("ds_confimation/btn_back/backmat_01").GetComponent<ButtonObject>();
		okButton = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").GetComponent<ButtonObject>();
		seq = 0;
		bSkillActive = false;
		waitCount = waitCountMin;

		btn_skill = gameObject.transform.Find("ds_confimation/skill/btn_skill").gameObject;

		btn_skill_charge = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge").gameObject;

		btn_skill_charge_yesno = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno").gameObject;

		skill_charge_diver_Button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<ButtonObject>();

		skill_charge_all_diver_Button = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<ButtonObject>();

		skill_charge_yesButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_yes/zc_skill_yes").GetComponent<ButtonObject>();

		skill_charge_noButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_no/zc_skill_no").GetComponent<ButtonObject>();

		skill_charge_closeButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_short").gameObject;

		skill_charge_itemButton = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_item").gameObject;
	}

	/// <summary>
	/// Clears the short-skill text and both cost labels to empty strings.
	/// </summary>
	public void SetDiverInfo (int diverID) {
		MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt", string.Empty, false);
		MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_charge", string.Empty, false);
		MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_value", string.Empty, false);
	}

	/// <summary>
	/// Resets the ticket choice and shows the right button rows; it reads bSkillActive, so a gauge
	/// setter has to run first for the layout to match.
	/// </summary>
	public void SetSkillItemEnable () {
		skillChargeIdx = 0;
		b_Charge = false;

		// A full gauge needs no charging, so only the skill button row stays visible.
		if(bSkillActive) {
			btn_skill.SetActive(true);
			btn_skill_charge_yesno.SetActive(false);
			btn_skill_charge.SetActive(false);
			return;
		}

		btn_skill.SetActive(true);

		MapData.AreaStageInfo areaStageInfo = GlobalParamObject.Instance.stageInfo;
		MapData.StageInfo stageInfo = areaStageInfo.info;

		UILabel skill_charge_short_txt = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_charge_short_txt").GetComponent<UILabel>();
		// The ticket row appears only when the stage's ticket flag is nonzero; otherwise the short
		// text is shown instead.
		if (stageInfo != null && stageInfo.skill_charge_ticket_enable_flag != 0) {
			skill_charge_short_txt.gameObject.SetActive(false);
			btn_skill_charge.SetActive(true);

			MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge/button_skill_diver/skill_charge_txt_02", string.Format("技能卷\n使用\n剩余{0}次", GameSystem.Instance.skill_charge_ticket_limit_count), false);
			UIButton skill_charge_diver_button = gameObject.transform.Find ("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<UIButton> ();
			if (skill_charge_diver_button != null) {
				// Each ticket button is enabled only while its remaining count is above 0; with a
				// count of 0 it shows the gray disabled color set in set_element_color.
				if (GameSystem.Instance.skill_charge_ticket_limit_count > 0) {
					skill_charge_diver_button.isEnabled = true;
				} else {
					skill_charge_diver_button.isEnabled = false;
				}
			}

			MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge/button_skill_all_diver/skill_charge_txt_02", string.Format("技能卷\n使用\n剩余{0}次", GameSystem.Instance.skill_all_charge_ticket_limit_count), false);
			UIButton skill_charge_all_diver_button = gameObject.transform.Find ("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<UIButton> ();
			if (skill_charge_all_diver_button != null) {
				if (GameSystem.Instance.skill_all_charge_ticket_limit_count > 0) {
					skill_charge_all_diver_button.isEnabled = true;
				} else {
					skill_charge_all_diver_button.isEnabled = false;
				}
			}
		} else {
			skill_charge_short_txt.gameObject.SetActive(true);
			btn_skill_charge.SetActive(false);
		}

		// The yes/no confirmation row stays hidden until a ticket button is pressed.
		btn_skill_charge_yesno.SetActive(false);
	}

	/// <summary>
	/// Swaps the ticket row for the confirmation row and shows the owned count of the item chosen
	/// by idx.
	/// </summary>
	public void SetSkillItemUse (int idx) {
		btn_skill_charge.SetActive(false);
		btn_skill_charge_yesno.SetActive(true);

		SaveData.ItemInfo item = null;
		if(idx == 0) {
			item = SaveData.FindItem(1006);
		} else {
			item = SaveData.FindItem(1007);
		}
		// With at least one item owned, yes/no and the prompt are shown and the skill row hidden;
		// for example idx 1 with 3 owned shows the all-diver prompt with 3.
		if(item != null && item.ItemNum > 0) {
			skill_charge_yesButton.transform.parent.gameObject.SetActive (true);
			skill_charge_noButton.transform.parent.gameObject.SetActive (true);
			skill_charge_itemButton.SetActive (true);
			btn_skill.SetActive (false);
			skill_charge_closeButton.SetActive (false);

			if(idx == 0) {
				MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge_yesno/button_skill_item/skill_short_fx/skill_short_txt", string.Format("确定使用技能卷吗？\n所持数{0}张", item.ItemNum), false);
			} else {
				MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill_charge_yesno/button_skill_item/skill_short_fx/skill_short_txt", string.Format("确定使用全员技能卷吗？\n所持数{0}张", item.ItemNum), false);
			}
		} else {
			// With no item owned the prompt and yes/no are hidden and the skill row and the short
			// button come back, so Update cannot reach the yes handler through this row.
			skill_charge_yesButton.transform.parent.gameObject.SetActive (false);
			skill_charge_noButton.transform.parent.gameObject.SetActive (false);
			skill_charge_itemButton.SetActive (false);
			btn_skill.SetActive (true);
			skill_charge_closeButton.SetActive (true);
		}
	}

	/// <summary>
	/// Updates the gauge display in three cases: gaugeMax 0 hides both skill buttons, gaugeNow
	/// equal to gaugeMax readies the skill, and any other value shows partial progress.
	/// </summary>
	public void SetSkillGaugeEx (int skillType, int gaugeNow, int gaugeMax) {
		bool bRefreshEx = false;

		GaugeMax = gaugeMax;
		// In this case bSkillActive keeps whatever value it had before.
		if(gaugeMax == 0) {
			GameObject goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			goChild.SetActive(false);
			goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			goChild.SetActive(false);

			bRefreshEx = true;
		} else if(gaugeNow == gaugeMax) {
			// Only exact equality counts as full; a gaugeNow above gaugeMax falls to the partial
			// branch.
			bSkillActive = true;

			GameObject goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			goChild.SetActive(false);
			goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			goChild.SetActive(true);

			goChild = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite sprite = goChild.GetComponent<UISprite>();
			if(sprite != null) {
				sprite.fillAmount = 1.0f;
			}

			bRefreshEx = true;
		} else {
			// Partial gauge: the short button is shown, the start button hidden and the fill set
			// to the ratio.
			bSkillActive = false;

			if(closeButton != null) {
				closeButton.gameObject.SetActive(false);
			}
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(obj != null) {
				obj.SetActive(false);
			}

			GameObject goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			goChild.SetActive(true);
			goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			goChild.SetActive(false);

			goChild = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite sprite = goChild.GetComponent<UISprite>();
			if(sprite != null) {
				// The float casts keep the ratio from truncating; gaugeNow 3 and gaugeMax 5 give
				// 0.6 rather than 0.
				sprite.fillAmount = (float)gaugeNow / (float)gaugeMax;
			}

			bRefreshEx = true;

			if(closeButton != null) {
				closeButton.gameObject.SetActive(true);
			}
			obj = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(obj != null) {
				obj.SetActive(true);
			}
		}

		// Every branch sets bRefreshEx, so the cost labels are always rewritten with gaugeMax
		// turns and the current gaugeNow.
		if(bRefreshEx) {
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_charge", string.Format("{0}回合",gaugeMax), false);
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_value", string.Format("{0}",gaugeNow), false);

			if(bSkillActive == false) {
				// Remaining turns is gaugeMax − gaugeNow; with 3 of 5 the label shows 2.
				MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt", string.Format("剩余{0}回合",gaugeMax-gaugeNow), false);
			}
		}
	}

	/// <summary>
	/// Fills the skill name, description and level labels from skillData.SkillSets.
	/// </summary>
	public void SetSkillID (int skillID, int leaderSkillID, int skillLevel) {
		// skillID 0 means no skill: a menu message replaces the name, the info is cleared and the
		// level label is left untouched.
		if( skillID == 0) {
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill"), false);
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_info", string.Empty, false);
		} else {
			SkillsData.SkillData skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[ skillID ];
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_name", skillData.name, false);
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_info", skillData.info_text, false);
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/skill_level", string.Format("Lv.{0}",skillLevel), false);
		}
	}

	/// <summary>
	/// Applies the same three cases and label writes as SetSkillGaugeEx.
	/// </summary>
	public void SetSkillGauge (int skillType, int gaugeNow, int gaugeMax) {
		bool bRefreshEx = false;

		GaugeMax = gaugeMax;
		if(gaugeMax == 0) {
			GameObject goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			goChild.SetActive(false);
			goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			goChild.SetActive(false);

			bRefreshEx = true;
		} else if(gaugeNow == gaugeMax) {
			bSkillActive = true;

			GameObject goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			goChild.SetActive(false);
			goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			goChild.SetActive(true);

			goChild = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite sprite = goChild.GetComponent<UISprite>();
			if(sprite != null) {
				sprite.fillAmount = 1.0f;
			}

			bRefreshEx = true;
		} else {
			bSkillActive = false;

			if(closeButton != null) {
				closeButton.gameObject.SetActive(false);
			}
			GameObject obj = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(obj != null) {
				obj.SetActive(false);
			}

			GameObject goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_short").gameObject;
			goChild.SetActive(true);
			goChild = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start").gameObject;
			goChild.SetActive(false);

			goChild = gameObject.transform.Find("ds_confimation/skill/cost/zc_costguage").gameObject;
			UISprite sprite = goChild.GetComponent<UISprite>();
			if(sprite != null) {
				sprite.fillAmount = (float)gaugeNow / (float)gaugeMax;
			}

			bRefreshEx = true;

			if(closeButton != null) {
				closeButton.gameObject.SetActive(true);
			}
			obj = gameObject.transform.Find("ds_confimation/skill/skill_bg/zc_skill_frame/btn_base").gameObject;
			if(obj != null) {
				obj.SetActive(true);
			}
		}

		if(bRefreshEx) {
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_charge", string.Format("{0}回合",gaugeMax), false);
			MenuUtil.LabelText(gameObject, "ds_confimation/skill/cost/cost_value", string.Format("{0}",gaugeNow), false);

			if(bSkillActive == false) {
				MenuUtil.LabelText(gameObject, "ds_confimation/skill/btn_skill/button_skill_short/skill_short_fx/skill_short_txt", string.Format("剩余{0}回合",gaugeMax-gaugeNow), false);
			}
		}
	}

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update () {
		// Without a full gauge, input goes to close, the two ticket buttons and the yes/no
		// confirmation.
		if(bSkillActive == false) {
			if(closeButton != null && closeButton.IsOn ()) {
				gameObject.GetComponent<Animator>().SetTrigger("back");
				b_Ok = false;
				waitCount = waitCountMax;
				seq = 1;

				SoundManager.Instance.PlaySE_ButtonSysNG ();
			}

			// A ticket with uses left opens the confirmation row; with none left the panel closes
			// as if cancelled.
			if(skill_charge_diver_Button != null && skill_charge_diver_Button.IsOn()) {
				if(GameSystem.Instance.skill_charge_ticket_limit_count > 0) {
					SoundManager.Instance.PlaySE_ButtonSysOK ();

					skillChargeIdx = 0;
					b_Charge = false;
					
					SetSkillItemUse(skillChargeIdx);
				}
				else
				{
					SoundManager.Instance.PlaySE_ButtonSysNG ();

					gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Charge = b_Ok = false;
					waitCount = waitCountMax;
					seq = 1;
				}
			}

			if(skill_charge_all_diver_Button != null && skill_charge_all_diver_Button.IsOn()) {
				if(GameSystem.Instance.skill_all_charge_ticket_limit_count > 0) {
					SoundManager.Instance.PlaySE_ButtonSysOK ();

					skillChargeIdx = 1;
					b_Charge = false;
					
					SetSkillItemUse(skillChargeIdx);
				}
				else
				{

					SoundManager.Instance.PlaySE_ButtonSysNG ();

					gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Charge = b_Ok = false;
					waitCount = waitCountMax;
					seq = 1;
				}
			}

			// Yes uses the ticket chosen earlier, through skillChargeIdx, and sends an ITEM_USE
			// request for one unit of it.
			if(skill_charge_yesButton != null && skill_charge_yesButton.IsOn()) {
				MapData.AreaStageInfo areaStageInfo = GlobalParamObject.Instance.stageInfo;
				MapData.StageInfo stageInfo = areaStageInfo.info;

				SaveData.ItemInfo item = null;

				int itemID = 0;
				int useNum = 1;
				int option_type = 0;
				int special_stage_id = 0;
				int special_master_id = 0;

				if(skillChargeIdx == 0) {
					item = SaveData.FindItem(1006);
				} else {
					item = SaveData.FindItem(1007);
				}
				if(item != null) {
					// Normal stages (SpecialStageType 0 or less) report option_type 1 with the
					// stage number; special stages report 3 for type 1 and 2 for any other type,
					// with the event stage and master IDs.
					if(GlobalParamObject.Instance.SpecialStageType <= 0) {
						itemID = item.ID;
						useNum = 1;
						option_type = 1;
						special_stage_id = GlobalParamObject.Instance.stageNo;
						special_master_id = 0;
					} else {
						itemID = item.ID;
						useNum = 1;
						option_type = GlobalParamObject.Instance.SpecialStageType == 1 ? 3 : 2;
						special_stage_id = GlobalParamObject.Instance.EventStageID;
						special_master_id = GlobalParamObject.Instance.EventMasterID;
					}
					ServerClient.Instance.Request(ServerClient.SEQ.ITEM_USE, item.ID, 1, option_type, special_stage_id, special_master_id);

					// The charge result is set here, before the request's outcome is known; the
					// caller reads it through IsCharge once the panel ends.
					b_Charge = true;

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Charge", 0);
					gameObject.GetComponent<Animator> ().SetTrigger ("charge");

					EventManager.Instance.Touch();
					waitCount = waitCountMax;
					seq = 1;

					SoundManager.Instance.PlaySE_ButtonSysOK ();
				} else {
					// If the item is missing, the panel closes like a cancel, with both results
					// false.
					gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Ok = b_Charge = false;
					waitCount = waitCountMax;
					seq = 1;

					SoundManager.Instance.PlaySE_ButtonSysNG ();
				}
			}

			// No leaves the charge and OK results false and closes the panel.
			if(skill_charge_noButton != null && skill_charge_noButton.IsOn()) {
				gameObject.GetComponent<Animator>().SetTrigger("back");
				b_Ok = b_Charge = false;
				waitCount = waitCountMax;
				seq = 1;

				SoundManager.Instance.PlaySE_ButtonSysNG ();
			}
		} else {
			// With a full gauge, only close and the start button are polled.
			if(closeButton != null && closeButton.IsOn ()) {
				gameObject.GetComponent<Animator>().SetTrigger("back");
				b_Ok = false;
				waitCount = waitCountMax;
				seq = 1;

				SoundManager.Instance.PlaySE_ButtonSysNG ();
			}

			if(okButton != null && okButton.IsOn()) {
				// If CheckDiversAlive returns false, the start press closes the panel with b_Ok
				// false.
				if (GameFieldDiverManager.Instance.diver_manager.CheckDiversAlive()) {
					// A zero gauge size skips the skill trigger and b_Ok, but the countdown still
					// starts, so the panel ends with b_Ok unchanged.
					if (GaugeMax > 0) {
						gameObject.GetComponent<Animator>().SetTrigger("skill");
						b_Ok = true;

						SoundManager.Instance.PlaySE_ButtonSysOK ();
					}

					EventManager.Instance.Touch();
					waitCount = waitCountMax;
					seq = 1;
				} else {
					gameObject.GetComponent<Animator>().SetTrigger("back");
					b_Ok = false;
					waitCount = waitCountMax;
					seq = 1;

					SoundManager.Instance.PlaySE_ButtonSysNG ();
				}
			}
		}

		// Runs every frame after input, so the frame of a press already counts as the first
		// countdown step.
		updateSkillPanel();
	}

	/// <summary>
	/// Advances the sequence: after a press waitCount falls from 30 to 0 over 30 frames, seq moves
	/// to 2, and the next frame sets b_End.
	/// </summary>
	void updateSkillPanel () {
		switch(seq) {
			case 0 :
			break;
			case 1 :
				--waitCount;
				if(waitCount <= 0) {
					++seq;
				}
				break;
			case 2 :
				b_End = true;
			break;
			default :
			break;
		}
	}

	/// <summary>
	/// True once the countdown has finished; the caller should read the other results only after
	/// this.
	/// </summary>
	public bool IsEnd () {
		return b_End;
	}

	public bool IsOk () {
		return b_Ok;
	}

	/// <summary>
	/// True when the yes button sent an item use request for the selected ticket.
	/// </summary>
	public bool IsCharge() {
		return b_Charge;
	}

	/// <summary>
	/// Meaningful together with IsCharge: 0 for the single-diver ticket, 1 for the all-diver
	/// ticket.
	/// </summary>
	public int GetChargeIdx() {
		return skillChargeIdx;
	}

	/// <summary>
	/// Picks the gem sprite by appending the element's suffix to "dsc_gems_", then tints the panel
	/// in that element's color.
	/// </summary>
	public void SetElementInfo (ELEMENT elementID) {
		Transform gem_zi = transform.Find("ds_confimation/skill/cost/zi_gem");
		UISprite gem_sprite = gem_zi.GetComponent<UISprite>();
		gem_sprite.spriteName = "dsc_gems_"+ElementUtil.Suffix(elementID);
		set_element_color(elementID);
	}

	/// <summary>
	/// Passes the element color to MenuUtil for the "zc" children and the frame base, then sets it
	/// on every state of each button's UIButtonColor.
	/// </summary>
	void set_element_color(ELEMENT elementID) {
		int id_index = ElementUtil.ToIndex(elementID);
		Color new_color = GlobalParamObject.Instance.getElementColor(id_index);
		MenuUtil.ChildListWidgetColor(gameObject, "zc", new_color);
		MenuUtil.WidgetColor(gameObject, "ds_confimation/skill/skill_bg/zc_skill_frame/btn_base", new_color);

		UIButton diver_btn = gameObject.transform.Find("ds_confimation/skill/btn_skill/button_skill_start/zc_skill_start").GetComponent<UIButton>();
		if(diver_btn != null) {
			UIButtonColor btn_color = diver_btn.GetComponent<UIButtonColor>();
			btn_color.hover = new_color;
			btn_color.disabledColor = new_color;
			btn_color.defaultColor = new_color;
			btn_color.pressed = new_color;
		}

		// Both ticket buttons use gray as their disabled color so an exhausted ticket stands
		// apart, while the other buttons keep the element color in every state.
		diver_btn = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_diver/zc_skill_charge").GetComponent<UIButton>();
		if(diver_btn != null) {
			UIButtonColor btn_color = diver_btn.GetComponent<UIButtonColor>();
			btn_color.hover = new_color;
			btn_color.disabledColor = Color.gray;
			btn_color.defaultColor = new_color;
			btn_color.pressed = new_color;
		}

		diver_btn = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge/button_skill_all_diver/zc_skill_all_charge").GetComponent<UIButton>();
		if(diver_btn != null) {
			UIButtonColor btn_color = diver_btn.GetComponent<UIButtonColor>();
			btn_color.hover = new_color;
			btn_color.disabledColor = Color.gray;
			btn_color.defaultColor = new_color;
			btn_color.pressed = new_color;
		}

		diver_btn = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_yes/zc_skill_yes").GetComponent<UIButton>();
		if(diver_btn != null) {
			UIButtonColor btn_color = diver_btn.GetComponent<UIButtonColor>();
			btn_color.hover = new_color;
			btn_color.disabledColor = new_color;
			btn_color.defaultColor = new_color;
			btn_color.pressed = new_color;
		}

		diver_btn = gameObject.transform.Find("ds_confimation/skill/btn_skill_charge_yesno/button_skill_no/zc_skill_no").GetComponent<UIButton>();
		if(diver_btn != null) {
			UIButtonColor btn_color = diver_btn.GetComponent<UIButtonColor>();
			btn_color.hover = new_color;
			btn_color.disabledColor = new_color;
			btn_color.defaultColor = new_color;
			btn_color.pressed = new_color;
		}
	}
}
