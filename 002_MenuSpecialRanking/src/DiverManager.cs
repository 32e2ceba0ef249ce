/*
 * Runs the player's party of up to five divers during a stage. CreateDiversList builds a
 * DiverObject for each party slot from save data and master data, adds up their HP, attack and
 * heal into party totals, and finds the life gauge object. The gauge-based members (myAnimator,
 * SealTurnLabel, update, damage and heal) depend on that object, so CreateDiversList must run
 * before them. Damage and healing change Hitpoint at once, and each update call moves the
 * displayed DispHitpoint toward it. Element highlighting runs in order: BeginDiversActiveElement
 * clears the flags, the Set methods raise them, and EndDiversActiveElement turns them into icon
 * states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiverManager
{
	/// <summary>
	/// GetEffect indexes pfEffect by this value, and the constructor fills only index 0, for
	/// STATUS_CLEAR.
	/// </summary>
	public enum EFFECT
	{
		STATUS_CLEAR,
		COUNT
	}

	/// <summary>
	/// Each value is its own bit, so several conditions can be held at once in playerCondition.
	/// </summary>
	[Flags]
	public enum PlayerCondition
	{
		None = 0x0,
		Poison = 0x2,
		SealGoddess = 0x4
	}

	private bool bSkillAttack;

	/// <summary>
	/// Filled in party-slot order by CreateDiversList, but skipped slots leave no entry, so a list
	/// index can differ from the slot number i used there.
	/// </summary>
	private List<DiverObject> divers = new List<DiverObject>();

	/// <summary>
	/// Stays null until the end of CreateDiversList, and the lazy properties below read it without
	/// a null check.
	/// </summary>
	private GameObject lifeGauge;

	/// <summary>
	/// The gauge's local position, captured once and passed to DiverDamageEffect as the spot where
	/// damage is shown.
	/// </summary>
	private Vector3 damagePoint;

	private Animator myanimator;

	private UILabel sealTurnLabel;

	/// <summary>
	/// Put in front of each voice file name. It is empty here, so names are loaded exactly as
	/// listed in master data.
	/// </summary>
	private string diverSkillVoicePath = string.Empty;

	private GameObject pfDiverObject;

	private GameObject[] pfEffect;

	/// <summary>
	/// Party HP: the sum of each diver's hp. subHitPoint and addHitpoint keep it between 0 and
	/// MaxHitpoint.
	/// </summary>
	public int Hitpoint { get; set; }

	public int MaxHitpoint { get; set; }

	/// <summary>
	/// Shown HP, which update_DispHitPoint eases toward Hitpoint a step at a time.
	/// </summary>
	public int DispHitpoint { get; set; }

	public int Healpoint { get; set; }

	public int Atkpoint { get; set; }

	public int ChargePoint { get; set; }

	public int ChargePointCombo { get; set; }

	/// <summary>
	/// Heal preview that the third gauge bar draws on top of Hitpoint. addHitpoint sets it back to
	/// 0 once a heal is applied.
	/// </summary>
	public int HealPointEstimate { get; set; }

	private Animator myAnimator
	{
		get
		{
			return myanimator ?? (myanimator = lifeGauge.GetComponent<Animator>());
		}
	}

	private UILabel SealTurnLabel
	{
		get
		{
			return sealTurnLabel ?? (sealTurnLabel = lifeGauge.transform.Find("seal_goddess/time_message/seal_turn_label").GetComponent<UILabel>());
		}
	}

	/// <summary>
	/// Bitmask of PlayerCondition values, kept as an int so that bitwise tests need no enum casts.
	/// </summary>
	public int playerCondition { get; private set; }

	public int ChargePointSub { get; set; }

	public int ChargePointComboSub { get; set; }

	public DiverManager()
	{
		Hitpoint = 0;
		MaxHitpoint = 0;
		DispHitpoint = 0;
		Healpoint = 0;
		Atkpoint = 0;
		ChargePoint = 0;
		ChargePointCombo = 0;
		DispHitpoint = 0;
		HealPointEstimate = 0;
		// The "as GameObject" casts give null if the resource is missing or is not a GameObject.
		pfEffect = new GameObject[1];
		pfEffect[0] = Resources.Load("INGame/FX_skill_release") as GameObject;
		ChargePointSub = 0;
		ChargePointComboSub = 0;
		pfDiverObject = Resources.Load("diver_object") as GameObject;
	}

	public bool IsCondition(PlayerCondition condition)
	{
		// True if any bit of the argument is set, so PlayerCondition.None always gives false.
		return (playerCondition & (int)condition) != 0;
	}

	public void AddPlayerCondition(PlayerCondition condition)
	{
		playerCondition |= (int)condition;
		// The Animator parameter is the lowercased enum name, for example "poison" or
		// "sealgoddess".
		myAnimator.SetBool(condition.ToString().ToLower(), true);
	}

	public void RemovePlayerCondition(PlayerCondition condition)
	{
		playerCondition &= ~(int)condition;
		myAnimator.SetBool(condition.ToString().ToLower(), false);
	}

	~DiverManager()
	{
	}

	public void update()
	{
		update_DispHitPoint();
	}

	/// <summary>
	/// Hitpoint, MaxHitpoint and DispHitpoint are added to, never reset here, and divers is
	/// appended to, so this expects to start from the constructor's zeros and an empty list.
	/// </summary>
	public void CreateDiversList()
	{
		GlobalParamObject instance = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		DiversData diverData = SingletonMonoBehaviour<GameSystem>.Instance.diverData;
		// If the global parameters are missing, no divers are built, but the life gauge is still
		// looked up below.
		if (instance != null)
		{
			Healpoint = 0;
			Atkpoint = 0;
			int count = instance.divers.Count;
			List<int> list = new List<int>();
			// On a special stage, the server gives the diver IDs whose special auto skill replaces
			// their normal one.
			if (0 < SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType)
			{
				list = SingletonMonoBehaviour<ServerClient>.Instance.GetEventStageMasterSpecialDivers(SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID);
			}
			// At most five slots are used, even if the global list is longer.
			for (int i = 0; i < 5 && i < count; i++)
			{
				int slot = instance.divers[i];
				int diverId = 0;
				// Default stats of 1 apply when a slot matches neither the own-diver branch nor
				// the cooperator branch.
				int hp = 1;
				int atk = 1;
				int heal = 1;
				int skillLevel = 1;
				int level = 1;
				int overLap = 0;
				int masterCount = 0;
				DiverObject.TYPE type = DiverObject.TYPE.MEMBER;
				// When a friend is present (friendIndex >= 0), the last entry is the friend. For
				// example, 5 entries with a friend give ownCount 4, so slots 0 to 3 are own divers
				// and i = 4 is the friend.
				int ownCount = instance.divers.Count;
				if (instance.friendIndex >= 0)
				{
					ownCount--;
				}
				if (i < ownCount)
				{
					SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(slot);
					diverId = diverInfoIndex.DiverID;
					hp = diverInfoIndex.hp;
					atk = diverInfoIndex.atk;
					heal = diverInfoIndex.heal;
					skillLevel = diverInfoIndex.SkillLevel;
					level = diverInfoIndex.Level;
					// The first own slot is the leader, and only the leader carries the saved
					// master count.
					type = ((i == 0) ? DiverObject.TYPE.LEADER : DiverObject.TYPE.MEMBER);
					if (i == 0)
					{
						masterCount = SaveData.Data.MasterCnt;
					}
					overLap = diverInfoIndex.overlap_count;
				}
				else if (slot < SaveData.GetCooperatorCount() && instance.friendIndex >= 0)
				{
					// Here slot indexes the cooperator list, and cooperator data is converted into
					// DiverInfo form to read its stats.
					SaveData.FriendInfo cooperatorIndex = SaveData.GetCooperatorIndex(slot);
					SaveData.DiverInfo friendInfoToDiverInfo = SaveData.GetFriendInfoToDiverInfo(cooperatorIndex);
					diverId = friendInfoToDiverInfo.DiverID;
					hp = friendInfoToDiverInfo.hp;
					atk = friendInfoToDiverInfo.atk;
					heal = friendInfoToDiverInfo.heal;
					// A cooperator whose Type is "guest" becomes GUEST; any other type becomes
					// FRIEND.
					type = ((!(cooperatorIndex.Type == "guest")) ? DiverObject.TYPE.FRIEND : DiverObject.TYPE.GUEST);
					skillLevel = cooperatorIndex.SkillLevel;
					level = friendInfoToDiverInfo.Level;
					masterCount = cooperatorIndex.MasterCnt;
					overLap = cooperatorIndex.OverlapCount;
				}
				// A negative slot marks an empty party position, and no object is created for it.
				if (slot < 0)
				{
					continue;
				}
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(pfDiverObject, Vector3.zero, Quaternion.identity);
				DiverObject component = gameObject.GetComponent<DiverObject>();
				if (diverData.DiverSets.ContainsKey(diverId))
				{
					int image_id = diverData.DiverSets[diverId].image_id;
					int skill_id = diverData.DiverSets[diverId].skill_id;
					int skill_id_auto = diverData.DiverSets[diverId].skill_id_auto;
					// The first matching ID switches the auto skill, and only when its special
					// skill ID is positive.
					if (list != null)
					{
						foreach (int item in list)
						{
							if (item == diverId && 0 < diverData.DiverSets[diverId].skill_id_auto_special)
							{
								skill_id_auto = diverData.DiverSets[diverId].skill_id_auto_special;
								break;
							}
						}
					}
					ELEMENT element = (ELEMENT)diverData.DiverSets[diverId].attribution;
					ELEMENT sub_element = (ELEMENT)diverData.DiverSets[diverId].attribution_sub;
					// Friend and guest icons always take position 4; own divers use their slot
					// index.
					component.CreateDiverIcon(i, (type != DiverObject.TYPE.FRIEND && type != DiverObject.TYPE.GUEST) ? i : 4, type, element, sub_element, diverData.DiverSets[diverId].rarity, diverId, image_id, level, skillLevel, skill_id, skill_id_auto, atk, heal, overLap, masterCount);
					component.Hitpoint = hp;
					// Party totals grow with each diver that is built, so with three divers of
					// 300, 400 and 500 HP, Hitpoint, MaxHitpoint and DispHitpoint all start at
					// 1200.
					Hitpoint += hp;
					MaxHitpoint += hp;
					DispHitpoint += hp;
					Healpoint += heal;
					Atkpoint += atk;
					component.DiverType = (DiverObject.DIVER_TYPE)diverData.DiverSets[diverId].type;
					divers.Add(component);
					// Voices are loaded under a category made from the diver ID and keyed by their
					// index in voice_skill.
					string category = string.Format("voice_diver_{0}_skill", component.DiverID);
					List<string> voice_skill = diverData.DiverSets[component.DiverID].voice_skill;
					for (int j = 0; j < voice_skill.Count; j++)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(j, category, diverSkillVoicePath + voice_skill[j]);
					}
				}
			}
		}
		lifeGauge = GameObject.Find("life_guage");
		damagePoint = lifeGauge.transform.localPosition;
	}

	/// <summary>
	/// Clamps the result to 0..MaxHitpoint. At 0 HP, any Remains leader skill whose Defens accepts
	/// the HP from before the hit leaves the party at 1. For example, 100 HP taking 150 damage
	/// drops to 0, then Defens(100) returning true sets it to 1.
	/// </summary>
	private void subHitPoint(int point)
	{
		float previousHp = Hitpoint;
		Hitpoint -= point;
		Hitpoint = Mathf.Clamp(Hitpoint, 0, MaxHitpoint);
		if (Hitpoint <= 0)
		{
			List<Remains> list = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill.ToBehave<Remains>();
			foreach (Remains item in list)
			{
				if (item.Defens(previousHp))
				{
					Hitpoint = 1;
				}
				// This check is inside the Remains loop, so it applies only when that list has
				// entries.
				if (!SaveData.Data.bTutorialEnd)
				{
					Hitpoint = 1;
				}
			}
		}
	}

	/// <summary>
	/// Clamps at MaxHitpoint, so overhealing is lost. It also ends the heal preview.
	/// </summary>
	private void addHitpoint(int point)
	{
		Hitpoint += point;
		Hitpoint = Mathf.Clamp(Hitpoint, 0, MaxHitpoint);
		HealPointEstimate = 0;
	}

	public void SetDiversDisableAll()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].FaceIcon.GemCharge(false);
			divers[i].FaceIcon.TouchIcon(0);
			divers[i].FaceIcon.LeaderSkillCharge(false);
			divers[i].FaceIcon.GemChargeFlag = false;
			divers[i].FaceIcon.GemChargeSub(false);
			divers[i].FaceIcon.GemChargeFlagSub = false;
		}
	}

	/// <summary>
	/// Unlike SetDiversDisableAll, this also stops the attack state and leaves the leader-skill
	/// charge alone.
	/// </summary>
	public void ClearDiversActiveElement()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].FaceIcon.GemCharge(false);
			divers[i].FaceIcon.GemChargeFlag = false;
			divers[i].FaceIcon.TouchIcon(0);
			divers[i].FaceIcon.Attack(false);
			divers[i].FaceIcon.GemChargeSub(false);
			divers[i].FaceIcon.GemChargeFlagSub = false;
		}
	}

	/// <summary>
	/// Clears only the flags; icons keep their look until EndDiversActiveElement applies the new
	/// flags.
	/// </summary>
	public void BeginDiversActiveElement()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].FaceIcon.GemChargeFlag = false;
			divers[i].FaceIcon.GemChargeFlagSub = false;
		}
	}

	/// <summary>
	/// Flags only get set here, never cleared, so several calls between Begin and End add up. In
	/// any-element damage mode, an element that passes IsLessThanPurpleSub lights both flags on
	/// every active diver.
	/// </summary>
	public void SetDiversActiveElement(ELEMENT elem)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.IsCalcDamageAnyElement())
			{
				if (ElementUtil.IsLessThanPurpleSub(elem) && divers[i].IsStatusActive())
				{
					divers[i].FaceIcon.GemChargeFlag = true;
					divers[i].FaceIcon.GemChargeFlagSub = true;
				}
			}
			else if (divers[i].IsStatusActive())
			{
				if (elem == divers[i].Element)
				{
					divers[i].FaceIcon.GemChargeFlag = true;
				}
				if (elem == divers[i].ElementSub)
				{
					divers[i].FaceIcon.GemChargeFlagSub = true;
				}
			}
		}
	}

	/// <summary>
	/// index is not range-checked, so it must be a valid position in divers.
	/// </summary>
	public void SetDiverSkillActiveElement(int index)
	{
		if (divers[index].IsStatusActive())
		{
			divers[index].FaceIcon.GemChargeFlag = true;
			divers[index].FaceIcon.GemChargeFlagSub = true;
		}
	}

	/// <summary>
	/// Turns the two flags into a TouchIcon code: both flags give 3, main only gives 1, sub only
	/// gives 2, and neither gives -1.
	/// </summary>
	public void EndDiversActiveElement()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].FaceIcon.GemChargeFlag && divers[i].FaceIcon.GemChargeFlagSub)
			{
				divers[i].FaceIcon.GemCharge(true);
				divers[i].FaceIcon.GemChargeSub(true);
				divers[i].FaceIcon.TouchIcon(3);
			}
			else if (divers[i].FaceIcon.GemChargeFlag)
			{
				divers[i].FaceIcon.GemCharge(true);
				divers[i].FaceIcon.GemChargeSub(false);
				divers[i].FaceIcon.TouchIcon(1);
			}
			else if (divers[i].FaceIcon.GemChargeFlagSub)
			{
				divers[i].FaceIcon.GemCharge(false);
				divers[i].FaceIcon.GemChargeSub(true);
				divers[i].FaceIcon.TouchIcon(2);
			}
			else
			{
				divers[i].FaceIcon.GemCharge(false);
				divers[i].FaceIcon.GemChargeSub(false);
				divers[i].FaceIcon.TouchIcon(-1);
			}
		}
	}

	public void UpdateDiversActiveElement()
	{
		EndDiversActiveElement();
	}

	public void AddDiverSkillGauge(int gauge)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].AddSkillGauge(gauge);
		}
	}

	/// <summary>
	/// Touches in progress are cancelled after locking, so no half-finished touch stays active.
	/// </summary>
	public void SetDiversLockAll(bool sw)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].SetLock(sw);
		}
		SetDiversTouchCancel();
	}

	public void SetDiversTouchCancel()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].FaceIcon.TouchCancel();
		}
	}

	/// <summary>
	/// Returns the first diver in list order whose skill has started, or null if none has.
	/// </summary>
	public DiverObject CheckDiversSkillStarted()
	{
		DiverObject result = null;
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].SkillStarted())
			{
				result = divers[i];
				break;
			}
		}
		return result;
	}

	public void SetSkillAtk(bool flag)
	{
		bSkillAttack = flag;
	}

	public bool IsSkillAtk()
	{
		return bSkillAttack;
	}

	/// <summary>
	/// The percentage uses integer division before the float conversion, and MaxHitpoint must not
	/// be 0. For example, 29 of 100 HP gives 29, which is caution level 2, and 49 gives level 1.
	/// </summary>
	private void updateCaution()
	{
		float percent = 100 * Hitpoint / MaxHitpoint;
		if (Hitpoint <= 0)
		{
			MenuUtil.SetInteger(lifeGauge, null, "caution_lv", 0);
		}
		else if (percent < 30f)
		{
			MenuUtil.SetInteger(lifeGauge, null, "caution_lv", 2);
		}
		else if (percent < 50f)
		{
			MenuUtil.SetInteger(lifeGauge, null, "caution_lv", 1);
		}
		else
		{
			MenuUtil.SetInteger(lifeGauge, null, "caution_lv", 0);
		}
	}

	/// <summary>
	/// Each call moves DispHitpoint by 5% of the gap, truncated, with at least 1 in the right
	/// direction, and never past Hitpoint. For example, Hitpoint 500 and DispHitpoint 1000 give a
	/// gap of -500, a step of -25, and DispHitpoint 975. A gap of -10 gives -0.5, which truncates
	/// to 0 and is forced to -1.
	/// </summary>
	private void update_DispHitPoint()
	{
		float hp = Hitpoint;
		float maxHp = MaxHitpoint;
		if (DispHitpoint != Hitpoint)
		{
			int step = Hitpoint - DispHitpoint;
			step = (int)((float)step * 0.05f);
			if (step < 0)
			{
				if (step > -1)
				{
					step = -1;
				}
				DispHitpoint += step;
				if (DispHitpoint < Hitpoint)
				{
					DispHitpoint = Hitpoint;
				}
			}
			else
			{
				if (step < 1)
				{
					step = 1;
				}
				DispHitpoint += step;
				if (DispHitpoint > Hitpoint)
				{
					DispHitpoint = Hitpoint;
				}
			}
			// While the shown HP is still moving, the preview bar shows the real HP, or is empty
			// under NoHeal.
			if (!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal)
			{
				MenuUtil.Gauge(lifeGauge, "life_guage_bar_03", hp / maxHp);
			}
			else
			{
				MenuUtil.Gauge(lifeGauge, "life_guage_bar_03", 0f / maxHp);
			}
		}
		else if (!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal)
		{
			// When settled, the preview bar adds the heal estimate, capped at a full bar.
			MenuUtil.Gauge(lifeGauge, "life_guage_bar_03", Mathf.Min((hp + (float)HealPointEstimate) / maxHp, 1f));
		}
		else
		{
			MenuUtil.Gauge(lifeGauge, "life_guage_bar_03", Mathf.Min(hp / (float)MaxHitpoint, 1f));
		}
		MenuUtil.Gauge(lifeGauge, "life_guage_bar", hp / maxHp);
		MenuUtil.Gauge(lifeGauge, "life_guage_bar_02", (float)DispHitpoint / maxHp);
		MenuUtil.LabelText(lifeGauge, "life_value", string.Format("{0}/{1}", DispHitpoint, MaxHitpoint), false);
		// Rounds down but shows 1% while any HP remains. For example, 3 of 1000 gives 0.3, which
		// becomes 0 and then 1.
		int percent = Mathf.FloorToInt(100 * DispHitpoint / maxHp);
		if (percent <= 0 && DispHitpoint > 0)
		{
			percent = 1;
		}
		MenuUtil.LabelText(lifeGauge, "life_percent", string.Format("{0}%", percent), false);
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i] != null)
			{
				divers[i].UpdateGauge();
			}
		}
		updateCaution();
	}

	public bool CheckDiversAlive()
	{
		return Hitpoint > 0;
	}

	/// <summary>
	/// Animates only the life gauge, while SetDamagePoint also shakes the face icon tree.
	/// </summary>
	public void SetDamageWithoutEffect(int point, ELEMENT elem)
	{
		subHitPoint(point);
		lifeGauge.GetComponent<Animator>().SetTrigger("dmg");
		MenuUtil.LabelText(lifeGauge, "dmg_value", string.Empty, false);
		SingletonMonoBehaviour<GameSystem>.Instance.field.DiverDamageEffect(damagePoint, point);
	}

	public void SetDamagePoint(int point, ELEMENT elem)
	{
		subHitPoint(point);
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("faceicon_tree").gameObject.GetComponent<Animator>().SetTrigger("dmg");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.GetComponent<Animator>().SetTrigger("dmg");
		MenuUtil.LabelText(lifeGauge, "dmg_value", string.Empty, false);
		SingletonMonoBehaviour<GameSystem>.Instance.field.DiverDamageEffect(damagePoint, point);
	}

	/// <summary>
	/// is_full chooses the full-recovery animation trigger and sound effect instead of the normal
	/// ones.
	/// </summary>
	public void SetHealPoint(int point, bool is_full = false)
	{
		addHitpoint(point);
		GameObject faceIconTree = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("faceicon_tree").gameObject;
		MenuUtil.SetTrigger(faceIconTree, null, "recover");
		GameObject lifeGaugeObject = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
		MenuUtil.LabelText(lifeGaugeObject, "recover_value", point.ToString(), false);
		if (is_full)
		{
			MenuUtil.SetTrigger(lifeGaugeObject, null, "recover_all");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("liferecovery_full");
		}
		else
		{
			MenuUtil.SetTrigger(lifeGaugeObject, null, "recover");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("liferecovery");
		}
	}

	public void DiversAttackStart(ELEMENT elem, int blockNum)
	{
	}

	/// <summary>
	/// A diver counts under its main element first and is added to the sub list only if the main
	/// element does not match. Both lists are appended to, not cleared, so the result counts any
	/// entries the caller already had.
	/// </summary>
	public int GetDiversIndex(ELEMENT elem, ref List<int> diversIndex, ref List<int> diversIndexSub)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].IsStatusActive())
			{
				if (divers[i].Element == elem)
				{
					diversIndex.Add(i);
				}
				else if (divers[i].ElementSub == elem)
				{
					diversIndexSub.Add(i);
				}
			}
		}
		return diversIndex.Count + diversIndexSub.Count;
	}

	public int GetDiversIndexAll(ref List<int> diversIndex)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].IsStatusActive())
			{
				diversIndex.Add(i);
			}
		}
		return diversIndex.Count;
	}

	public int GetDiverNum()
	{
		return divers.Count;
	}

	/// <summary>
	/// An out-of-range index falls back to the first diver. With an empty list this still throws.
	/// </summary>
	public DiverObject Diver(int index)
	{
		if (index < 0 || index >= divers.Count)
		{
			index = 0;
		}
		return divers[index];
	}

	/// <summary>
	/// Returns 0 both for the first diver and for a diver not in the list.
	/// </summary>
	public int DiverIndex(DiverObject diver)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i] == diver)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Falls back to the first diver when no diver has the LEADER type.
	/// </summary>
	public DiverObject DiverLeader()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].Type == DiverObject.TYPE.LEADER)
			{
				return divers[i];
			}
		}
		return divers[0];
	}

	public void ClearChargePoint()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].ChargePoint = 0;
			divers[i].ChargePointCombo = 0;
			divers[i].ChargePointTotalElement = 0;
			divers[i].ChargePointSub = 0;
			divers[i].ChargePointComboSub = 0;
			divers[i].ChargePointTotalElementSub = 0;
		}
		ChargePoint = 0;
		ChargePointCombo = 0;
		ChargePointSub = 0;
		ChargePointComboSub = 0;
	}

	/// <summary>
	/// Gem estimates are always cleared; charge-point estimates are cleared only when all is true.
	/// </summary>
	public void ClearChargePointEstimate(bool all)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (all)
			{
				divers[i].ChargePointEstimate = 0;
			}
			divers[i].ChargeGemEstimate = 0;
		}
	}

	public void ClearPoison()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			divers[i].poisonDmg = 0;
			divers[i].poisonTarget = null;
			divers[i].poisonTurnLeft = 0;
			divers[i].poisonRate = 0;
		}
	}

	/// <summary>
	/// Also changes AttackPowerStart, so ResetAttackPower goes back to the boosted value. For
	/// example, with rate 1.5, a power of 100 becomes 150 for both values.
	/// </summary>
	public void SetAttackPowerLeaderSkill(float rate)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			float num = divers[i].AttackPower * rate;
			divers[i].AttackPower = num;
			divers[i].AttackPowerStart = num;
		}
		CalcPartyAttackPower();
	}

	/// <summary>
	/// Leaves AttackPowerStart unchanged, so ResetAttackPower undoes this change.
	/// </summary>
	public void SetAttackPower(float rate)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			float num = divers[i].AttackPower * rate;
			divers[i].AttackPower = num;
		}
		CalcPartyAttackPower();
	}

	/// <summary>
	/// Weak divers drop to 1 instead of their start value.
	/// </summary>
	public void ResetAttackPower()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].IsWeak())
			{
				divers[i].AttackPower = 1f;
			}
			else
			{
				divers[i].AttackPower = divers[i].AttackPowerStart;
			}
		}
		CalcPartyAttackPower();
	}

	public void CalcPartyAttackPower()
	{
		Atkpoint = 0;
		for (int i = 0; i < divers.Count; i++)
		{
			// Each diver's power is truncated before adding, so 150.7 counts as 150.
			Atkpoint += (int)divers[i].AttackPower;
		}
	}

	public void CalcPartyHealPoint()
	{
		Healpoint = 0;
		for (int i = 0; i < divers.Count; i++)
		{
			Healpoint += (int)divers[i].Healpoint;
		}
	}

	/// <summary>
	/// Each diver's skill reduces the damage passed on from the one before, in list order.
	/// </summary>
	public int Guard(int point, ELEMENT element)
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].skill != null)
			{
				point = divers[i].skill.Guard(element, point);
			}
		}
		return point;
	}

	public void Counter()
	{
		for (int i = 0; i < divers.Count; i++)
		{
			if (divers[i].skill == null)
			{
				continue;
			}
			ELEMENT element = ELEMENT.NONE;
			int point = 0;
			// Only a skill whose Counter returns true sends a counterattack with the element and
			// power it filled in.
			if (divers[i].skill.Counter(ref element, ref point))
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.CounterAttack(element, point);
			}
		}
	}

	public GameObject GetEffect(EFFECT id)
	{
		return pfEffect[(int)id];
	}

	public void SetIPFiltering(bool isFiltering)
	{
		foreach (DiverObject diver in divers)
		{
			diver.SetIPFiltering(isFiltering);
		}
	}

	/// <summary>
	/// Needs lifeGauge to be set, since the label is found under it when first used.
	/// </summary>
	public void SetSealTurnCount(int count)
	{
		SealTurnLabel.text = count.ToString();
	}
}
