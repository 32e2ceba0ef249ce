/*
 * Represents one party member in the puzzle battle: its attack and heal values, main and sub
 * element, per-element charge counters and the Skill built from the skill table. CreateDiverIcon
 * must run first; it spawns the face icon and two charge-number objects under a slot anchor and
 * builds the Skill through getSkill. Each frame, Update refreshes the gauge display. On a valid
 * tap it locks every diver, opens a skill confirmation panel and sets skillSeq to WINDOW.
 * UpdateSkill then moves skillSeq through WINDOW, SELECT or CHARGE states, returning Skill.RESULT
 * values, and clears b_Skill when the flow ends. Status helpers switch between ACTIVE and WEAK,
 * and the buff helpers show a counter badge on the face icon.
 */
using System;
using UnityEngine;

public class DiverObject : MonoBehaviour
{
	/// <summary>
	/// Current attack value. CreateDiverIcon sets it, SetStatusWeak forces it to 1, and
	/// SetStatusDefault restores it. getSkill also reads it to size direct-attack damage, so it
	/// must be set before the skill is built.
	/// </summary>
	public float AttackPower { get; set; }

	public float AttackPowerBase { get; set; }

	/// <summary>
	/// Restore value used by SetStatusDefault whenever it is zero or greater; a negative value
	/// makes SetStatusDefault fall back to AttackPowerBase.
	/// </summary>
	public float AttackPowerStart { get; set; }

	/// <summary>
	/// Multiplier set only by getSkill for rectBreak and crossBreak (dmg_rate/100 clamped to
	/// 1..1000) and for rmN (clamped to 0..1000). For example, dmg_rate 50 gives 1 for rectBreak
	/// but 0.5 for rmN. Otherwise it keeps the 1 from Awake.
	/// </summary>
	public float AttackPowerSkillRate { get; set; }

	public int Level = 1;

	public ELEMENT Element { get; set; }

	/// <summary>
	/// Second element. Awake sets it to NONE, and CreateDiverIcon writes it only after the skill is
	/// built. Every ELEMENT_TYPE accessor below returns this value for any type other than MAIN.
	/// </summary>
	public ELEMENT ElementSub { get; set; }

	public int SkillLevel = 1;

	public int SkillID;

	public int LeaderSkillID;

	/// <summary>
	/// Position in the skill flow driven by UpdateSkill. Update sets it to WINDOW when the panel
	/// opens, and it starts at IDLE, the enum's zero value.
	/// </summary>
	private DiverObject.SKILL_SEQ skillSeq;

	public int DiverID { get; set; }

	public int ImageID { get; set; }

	public float Hitpoint { get; set; }

	public float Healpoint { get; set; }

	public float HealpointBase { get; set; }

	public float HealpointTemp { get; set; }

	public int Index { get; set; }

	public DiverObject.TYPE Type { get; set; }

	/// <summary>
	/// World position of the face icon. Update re-reads it every frame, and GetFacePosition returns
	/// it.
	/// </summary>
	private Vector3 FacePosition = default(Vector3);

	public int Rarity;

	public FaceIconObject FaceIcon;

	private GameObject faceObject;

	/// <summary>
	/// Each charge value comes as a main/sub pair. The ELEMENT_TYPE getters and setters below
	/// choose between the two fields.
	/// </summary>
	public int ChargePoint { get; set; }

	public int ChargePointSub { get; set; }

	public int ChargePointCombo { get; set; }

	public int ChargePointComboSub { get; set; }

	public int ChargePointEstimate { get; set; }

	/// <summary>
	/// Added to the skill gauge for display only, capped at the gauge maximum. It is never written
	/// into the Skill itself.
	/// </summary>
	public int ChargeGemEstimate { get; set; }

	public int ChargePointTotalElement { get; set; }

	public int ChargePointTotalElementSub { get; set; }

	public GameObject ChargeNumber;

	public GameObject ChargeNumberSub;

	public Skill skill;

	/// <summary>
	/// True from the tap that opens the panel until the skill flow ends. While true, Update ignores
	/// further taps. SkillStarted exposes it.
	/// </summary>
	private bool b_Skill;

	/// <summary>
	/// Confirmation panel prefab, loaded once in Awake and instantiated on each valid tap.
	/// </summary>
	private GameObject pfData;

	private SkillPanelObject panelObj;

	/// <summary>
	/// Set through SetLock. While true, Update skips tap handling.
	/// </summary>
	private bool b_Lock;

	public DiverObject.STATUS Status;

	public Texture2D TextureChL;

	[HideInInspector]
	public GameObject StatusEffect;

	public DiverObject.DIVER_TYPE DiverType;

	public int poisonTurnLeft;

	public int poisonDmg;

	public int poisonRate;

	public string poisonTarget = "single";

	public int buffAtkRate = 100;

	public int buffAtkDmg;

	public int buffTurnLeft;

	/// <summary>
	/// Badge created lazily by SetBuffMsg and destroyed by HideBuffMsg.
	/// </summary>
	public GameObject buffObj;

    public int OverlapCount { get; set; }

	/// <summary>
	/// Only MAIN selects the main element; SUB and MAX both return ElementSub. The same mapping
	/// holds in every getter and setter that takes an ELEMENT_TYPE.
	/// </summary>
	public ELEMENT GetElement(DiverObject.ELEMENT_TYPE Type)
	{
		return (Type != DiverObject.ELEMENT_TYPE.MAIN) ? this.ElementSub : this.Element;
	}

    public GameObject GetChargeNumber(DiverObject.ELEMENT_TYPE Type)
	{
		return (Type != DiverObject.ELEMENT_TYPE.MAIN) ? this.ChargeNumberSub : this.ChargeNumber;
	}

	public int GetChargePoint(DiverObject.ELEMENT_TYPE Type)
	{
		return (Type != DiverObject.ELEMENT_TYPE.MAIN) ? this.ChargePointSub : this.ChargePoint;
	}

	/// <summary>
	/// Writes ChargePoint for MAIN. Any other type, including MAX, writes ChargePointSub.
	/// </summary>
	public void SetChargePoint(DiverObject.ELEMENT_TYPE Type, int Value)
	{
		if (Type == DiverObject.ELEMENT_TYPE.MAIN)
		{
			this.ChargePoint = Value;
		}
		else
		{
			this.ChargePointSub = Value;
		}
	}

	public int GetChargePointCombo(DiverObject.ELEMENT_TYPE Type)
	{
		return (Type != DiverObject.ELEMENT_TYPE.MAIN) ? this.ChargePointComboSub : this.ChargePointCombo;
	}

	public void SetChargePointCombo(DiverObject.ELEMENT_TYPE Type, int Value)
	{
		if (Type == DiverObject.ELEMENT_TYPE.MAIN)
		{
			this.ChargePointCombo = Value;
		}
		else
		{
			this.ChargePointComboSub = Value;
		}
	}

	public int GetChargePointTotalElement(DiverObject.ELEMENT_TYPE Type)
	{
		return (Type != DiverObject.ELEMENT_TYPE.MAIN) ? this.ChargePointTotalElementSub : this.ChargePointTotalElement;
	}

	public void SetChargePointTotalElement(DiverObject.ELEMENT_TYPE Type, int Value)
	{
		if (Type == DiverObject.ELEMENT_TYPE.MAIN)
		{
			this.ChargePointTotalElement = Value;
		}
		else
		{
			this.ChargePointTotalElementSub = Value;
		}
	}

	/// <summary>
	/// Matches exact lowercase strings, so "Attack", null or any unknown text all map to NONE.
	/// </summary>
	public static DiverObject.DIVER_TYPE GetDiverType(string _type)
	{
		switch (_type)
		{
		case "attack":
			return DiverObject.DIVER_TYPE.ATTACK;
		case "heal":
			return DiverObject.DIVER_TYPE.HEAL;
		case "guard":
			return DiverObject.DIVER_TYPE.GUARD;
		case "balance":
			return DiverObject.DIVER_TYPE.BALANCE;
		default:
			return DiverObject.DIVER_TYPE.NONE;
		}
	}

	/// <summary>
	/// Puts the object into a neutral state before CreateDiverIcon fills it in.
	/// AttackPowerSkillRate starts at 1 because getSkill changes it only for a few prog_id values.
	/// </summary>
	private void Awake()
	{
		this.Element = ELEMENT.WHITE;
		this.DiverID = 0;
		this.ImageID = 0;
		this.AttackPower = 0f;
		this.AttackPowerStart = 0f;
		this.AttackPowerBase = 0f;
		this.AttackPowerSkillRate = 1f;
		this.Healpoint = 0f;
		this.HealpointBase = 0f;
		this.HealpointTemp = 0f;
		this.FaceIcon = null;
		this.skill = null;
		this.pfData = (Resources.Load("ds_confimation_panel_3") as GameObject);
		this.b_Lock = false;
		this.b_Skill = false;
		this.ChargePointEstimate = 0;
		this.ChargeGemEstimate = 0;
		this.Status = DiverObject.STATUS.ACTIVE;
		this.DiverType = DiverObject.DIVER_TYPE.NONE;
		this.ElementSub = ELEMENT.NONE;
		this.OverlapCount = 0;
	}

	private void Start()
	{
	}

	/// <summary>
	/// position is zero-based; the anchor searched for is "faceicon_connect_" plus position+1, so
	/// position 0 uses "faceicon_connect_1". The face icon, the main charge number and the sub
	/// charge number all become children of that anchor. Update reads faceObject's transform, so
	/// this call has to happen before the first frame.
	/// </summary>
	public void CreateDiverIcon(int index, int position, DiverObject.TYPE type, ELEMENT element, ELEMENT element_sub, int rarity, int id, int imageID, int level, int skill_level, int skillID, int leaderSkillID, float atk_point, float heal_point, int overlap_count, int master_count)
	{
		this.faceObject = NGUITools.AddChild(GameObject.Find("faceicon_connect_" + (position + 1).ToString()), (GameObject)Resources.Load("diver/FaceIcon_full"));
		this.FaceIcon = this.faceObject.GetComponent<FaceIconObject>();
		this.FaceIcon.SetFaceIcon(imageID, id);
		this.FaceIcon.Rarity(rarity);
		this.FaceIcon.Index = index;
		this.FaceIcon.SetElements(element, element_sub);
		// The master badge is set only for a positive master_count; zero or a negative value
		// leaves the icon unchanged.
		if (0 < master_count)
		{
			this.FaceIcon.setMaster(master_count);
		}
		this.FacePosition = this.faceObject.transform.position;
		this.ChargeNumber = NGUITools.AddChild(GameObject.Find("faceicon_connect_" + (position + 1).ToString()), (GameObject)Resources.Load("charge"));
		this.ChargeNumberSub = NGUITools.AddChild(GameObject.Find("faceicon_connect_" + (position + 1).ToString()), (GameObject)Resources.Load("charge"));
		// Both charge objects come from the same "charge" prefab. Renaming the second one keeps
		// the two instances apart by name.
		this.ChargeNumberSub.name = "chargeSub(Clone)";
		this.Index = index;
		this.Type = type;
		this.Element = element;
		this.DiverID = id;
		this.ImageID = imageID;
		this.AttackPower = atk_point;
		this.AttackPowerBase = atk_point;
		this.AttackPowerStart = atk_point;
		// Reparents the diver under the GameSystem root object. The face and charge objects stay
		// under the slot anchor.
		base.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		this.Level = level;
		this.SkillID = skillID;
		this.SkillLevel = skill_level;
		this.LeaderSkillID = leaderSkillID;
		this.Rarity = rarity;
		this.Healpoint = heal_point;
		this.HealpointBase = heal_point;
		this.HealpointTemp = -1f;
		// This call must come after AttackPower, Healpoint, Index and DiverID are set. getSkill
		// uses the first two in damage and heal amounts and copies the last two into the Skill.
		// The element is passed as its integer value.
		this.skill = this.getSkill(skill_level, skillID, imageID, (int)element);
		if (this.skill != null)
		{
			// A missing skill shows a 0/0 gauge instead of leaving the icon's previous count.
			this.FaceIcon.SetSkillChargeCount(this.skill.SkillGauge, this.skill.SkillGaugeMax);
		}
		else
		{
			this.FaceIcon.SetSkillChargeCount(0, 0);
		}
		this.ElementSub = element_sub;
		this.OverlapCount = overlap_count;
	}

	/// <summary>
	/// Looks skillID up in the GameSystem skill table and builds the Skill subclass named by the
	/// entry's prog_id. It returns null when the id is absent or the prog_id matches no branch.
	/// Each branch passes the table fields that kind of skill uses, and a few branches also change
	/// AttackPowerSkillRate. Every built skill then receives its guide text, gauge maximum, attack
	/// rate and an empty gauge.
	/// </summary>
	private Skill getSkill(int skill_level, int skillID, int imageID, int elementID)
	{
		Skill skill = null;
		if (SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets.ContainsKey(skillID))
		{
			string prog_id = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].prog_id;
			if (prog_id == "convColor")
			{
				skill = new SkillColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color, 0);
			}
			else if (prog_id == "rectBreak")
			{
				skill = new SkillRectBreak(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal / 100f);
				// rectBreak and crossBreak never scale damage below 1. For example, dmg_rate 250
				// gives 2.5, and dmg_rate 80 becomes 1.
				float dmgRate = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
				this.AttackPowerSkillRate = Mathf.Clamp(dmgRate, 1f, 1000f);
			}
			else if (prog_id == "crossBreak")
			{
				skill = new SkillCrossBreak(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal / 100f);
				float dmgRate = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
				this.AttackPowerSkillRate = Mathf.Clamp(dmgRate, 1f, 1000f);
			}
			else if (prog_id == "changeN")
			{
				skill = new SkillColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
			}
			else if (prog_id == "rmN")
			{
				skill = new SkillColorBreak(skillID, imageID, elementID, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rm_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
				float dmgRate = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
				// Unlike the break branches, rmN allows rates below 1, down to 0.
				this.AttackPowerSkillRate = Mathf.Clamp(dmgRate, 0f, 1000f);
			}
			else if (prog_id == "healColor")
			{
				skill = new SkillHeal(skillID, imageID, elementID, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, false);
			}
			else if (prog_id == "healDiver")
			{
				// The heal amount is a percentage of this diver's Healpoint. For example,
				// Healpoint 500 with p_heal 30 gives 500/100*30 = 150.
				skill = new SkillHeal(skillID, imageID, elementID, ELEMENT.NONE, this.Healpoint / 100f * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, true);
			}
			else if (prog_id == "heal")
			{
				skill = new SkillHeal(skillID, imageID, elementID, ELEMENT.NONE, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, false);
			}
			else if (prog_id == "directAtk")
			{
				bool isAll = false;
				string type = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type;
				// Only the exact type "all" targets all enemies; null or any other text keeps a
				// single target.
				if (type != null && type == "all")
				{
					isAll = true;
				}
				// Damage is fixed when the skill is built: (int)(AttackPower * dmg_rate / 100).
				// For example, 1200 attack with dmg_rate 150 gives 1800, truncated toward zero.
				// Later changes to AttackPower do not change it.
				skill = new SkillDirectAtk(skillID, imageID, elementID, (int)(this.AttackPower * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f), isAll);
			}
			else if (prog_id == "directAtkEx")
			{
				bool isAll = false;
				string type = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type;
				if (type != null && type == "all")
				{
					isAll = true;
				}
				// Besides the damage and the num count, this variant also takes the entry's
				// rc_left value.
				skill = new SkillDirectAtkEx(skillID, imageID, elementID, (int)(this.AttackPower * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, isAll);
			}
			else if (prog_id == "directAtkHp")
			{
				bool isAll = false;
				string type = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type;
				if (type != null && type == "all")
				{
					isAll = true;
				}
				skill = new SkillDirectAtkHp(skillID, imageID, elementID, (int)(this.AttackPower * SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].p_heal, isAll);
			}
			else if (prog_id == "statusChange")
			{
				skill = new SkillStatusChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
			}
			else if (prog_id == "unlock")
			{
				skill = new SkillUnlock(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
			}
			else if (prog_id == "addTurn")
			{
				skill = new SkillAddTurn(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
			}
			else if (prog_id == "rectColorChange")
			{
				skill = new SkillRectColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate);
			}
			else if (prog_id == "crossColorChange")
			{
				skill = new SkillCrossColorChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_left, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_top, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_right, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rc_bottom, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color));
			}
			else if (prog_id == "linkColorChange")
			{
				skill = new SkillLinkColorChange(skillID, imageID, elementID, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color));
			}
			else if (prog_id == "colorChangeEx")
			{
				skill = new SkillColorChangeEx(skillID, imageID, elementID, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate);
			}
			else if (prog_id == "gemStatusChange")
			{
				skill = new SkillGemStatusChange(skillID, imageID, elementID, ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type);
			}
			else if (prog_id == "guardNR")
			{
				skill = new SkillGuard(skillID, imageID, elementID, ElementUtil.elements(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f);
			}
			else if (prog_id == "field")
			{
				skill = new SkillField(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type);
			}
			else if (prog_id == "counter")
			{
				bool isCounterAttack = false;
				string type = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type;
				// The counter flag is set only when type is exactly "counter".
				if (type != null && type == "counter")
				{
					isCounterAttack = true;
				}
				skill = new SkillCounter(skillID, imageID, elementID, ElementUtil.elements(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].src_color), ElementUtil.Element(SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dst_color), SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f, isCounterAttack);
			}
			else if (prog_id == "allBreak")
			{
				skill = new SkillAllBreak(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].type, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].rm_color, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].num);
			}
			else if (prog_id == "shuffle")
			{
				SkillsData.SkillData skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
				skill = new SkillShuffle(skillID, imageID, elementID, skillData.type, skillData.dst_color);
			}
			else if (prog_id == "drain")
			{
				SkillsData.SkillData skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
				skill = new SkillDrainHp(skillID, imageID, elementID, skillData.dmg_rate, skillData.dst_color, skillData.p_heal, skillData.type, skillData.src_color);
			}
			else if (prog_id == "poison")
			{
				SkillsData.SkillData skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
				skill = new SkillPoison(skillID, imageID, elementID, skillData.dmg_rate, skillData.type, skillData.src_color, skillData.num);
			}
			else if (prog_id == "explosivepower")
			{
				SkillsData.SkillData skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID];
				skill = new SkillExplosivePower(skillID, imageID, elementID, skillData.dmg_rate, skillData.dst_color, skillData.p_heal, skillData.type, skillData.src_color, skillData.num);
			}
			else if (prog_id == "dropUpColor")
			{
				skill = new SkillColorDropChange(skillID, imageID, elementID, SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].genericParamDic);
			}
			// These identity fields are set only for a skill built from a table entry.
			// SetDiversHealPoint later reads ProgID.
			if (skill != null)
			{
				skill.ProgID = prog_id;
				skill.Index = this.Index;
				skill.DiverID = this.DiverID;
			}
		}
		if (skill != null)
		{
			skill.GuideText = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].info_guide_text;
			// The gauge maximum shrinks as the skill level grows. For example, cost 10 at
			// skill_level 3 gives 10 + 1 - 3 = 8.
			skill.SkillGaugeMax = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].cost + 1 - skill_level;
			skill.SkillAttackPower = SingletonMonoBehaviour<GameSystem>.Instance.skillData.SkillSets[skillID].dmg_rate / 100f;
			skill.SkillGauge = 0;
		}
		return skill;
	}

	/// <summary>
	/// Shows the gauge plus the pending gem estimate, capped at the maximum. For example, gauge 5,
	/// estimate 4 and maximum 8 display as 8.
	/// </summary>
	public void UpdateGauge()
	{
		if (this.FaceIcon != null && this.skill != null)
		{
			int SkillGauge = Mathf.Min(this.skill.SkillGauge + this.ChargeGemEstimate, this.skill.SkillGaugeMax);
			this.FaceIcon.SetSkillChargeCount(SkillGauge, this.skill.SkillGaugeMax);
		}
	}

	/// <summary>
	/// Runs each frame. It refreshes the cached face position and the gauge display, then checks
	/// for a tap that should open the skill panel.
	/// </summary>
	private void Update()
	{
		this.FacePosition = this.faceObject.transform.position;
		if (this.FaceIcon != null)
		{
			if (this.skill != null)
			{
				int SkillGauge = Mathf.Min(this.skill.SkillGauge + this.ChargeGemEstimate, this.skill.SkillGaugeMax);
				this.FaceIcon.SetSkillChargeCount(SkillGauge, this.skill.SkillGaugeMax);
			}
			// No tap handling happens while a skill flow is running, while the diver is locked, or
			// when there is no skill.
			if (this.b_Skill || this.b_Lock || this.skill == null)
			{
				return;
			}
			bool flag = false;
			// With a full gauge the tap is detected through TouchTest; otherwise it is detected
			// through Pressed.
			if (this.skill != null && this.skill.IsSkillCharged())
			{
				flag = this.FaceIcon.TouchTest();
			}
			else
			{
				flag = this.FaceIcon.Pressed();
			}
			if (flag)
			{
				EventManager instance = SingletonMonoBehaviour<EventManager>.Instance;
				// While the tutorial flag in SaveData is false, an active event blocks taps unless
				// canTapTutorialButtons allows them. Once the flag is true, any active event
				// blocks taps.
				if (!SaveData.Data.bTutorialGacha)
				{
					if (instance.IsActive() && !instance.canTapTutorialButtons)
					{
						return;
					}
				}
				else if (instance.IsActive())
				{
					return;
				}
				// The panel opens only if this diver is not LOCK and the diver manager reports
				// divers alive. Otherwise, a TouchTest hit plays the NG sound.
				if (this.Status != DiverObject.STATUS.LOCK && SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.CheckDiversAlive())
				{
					// Every diver is locked before b_Skill is set, so only this diver's panel
					// stays active until the flow ends.
					SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll(true);
					this.b_Skill = true;
					this.FaceIcon.TouchIcon(1);
					// A new panel is created only when none exists. UpdateSkill destroys the panel
					// and sets panelObj back to null when the flow leaves WINDOW.
					if (panelObj == null)
					{
						GameObject gameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center, this.pfData);
						MenuUtil.SetLayer(gameObject, this.pfData.layer);
						this.panelObj = gameObject.GetComponent<SkillPanelObject>();
						this.panelObj.SetDiverInfo(this.DiverID);
						if (this.skill != null)
						{
							this.panelObj.SetSkillGaugeEx(0, this.skill.SkillGauge, this.skill.SkillGaugeMax);
						}
						else
						{
							this.panelObj.SetSkillGaugeEx(0, 0, 0);
						}
						this.panelObj.SetSkillID(this.SkillID, this.LeaderSkillID, this.SkillLevel);
						this.panelObj.SetElementInfo(this.Element);
						this.panelObj.SetSkillItemEnable();
						this.skillSeq = DiverObject.SKILL_SEQ.WINDOW;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
				}
				else if (this.FaceIcon.TouchTest())
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			}
		}
	}

	/// <summary>
	/// Walks the whole puzzle grid, X outer and Y inner. It appends every block flagged
	/// BLOCK_SKILL_RESERVE to the field's selList, without clearing that list first.
	/// </summary>
	public void UpdateSkillField()
	{
		BlockObject[,] fieldBlocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks;
		for (int i = 0; i < GameFieldParam.PUZZLE_GRID_MAX_X; i++)
		{
			for (int j = 0; j < GameFieldParam.PUZZLE_GRID_MAX_Y; j++)
			{
				if (fieldBlocks[i, j].Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE))
				{
					SingletonMonoBehaviour<GameSystem>.Instance.field.selList.Add(fieldBlocks[i, j]);
				}
			}
		}
	}

	/// <summary>
	/// Advances the skill flow one step per call. It returns IDLE while the panel is still open,
	/// the skill's own result during SELECT, and END when the flow finishes or there is nothing to
	/// do.
	/// </summary>
	public Skill.RESULT UpdateSkill()
	{
		switch (this.skillSeq)
		{
		case DiverObject.SKILL_SEQ.IDLE:
			return Skill.RESULT.END;
		case DiverObject.SKILL_SEQ.WINDOW:
			// skill.Update keeps running each call while the panel is open. The branch taken when
			// the panel closes depends on how it was closed.
			if (this.panelObj.IsEnd())
			{
				if (this.skill == null)
				{
					UnityEngine.Object.Destroy(this.panelObj.gameObject);
					this.panelObj = null;
					this.FaceIcon.TouchIcon(0);
					this.b_Skill = false;
					this.skillSeq = DiverObject.SKILL_SEQ.IDLE;
					return Skill.RESULT.END;
				}
				this.skill.Update();
				if (this.panelObj.IsCharge())
				{
					// Charge index 0 means a single-diver charge; any other index charges every
					// diver.
					if (this.panelObj.GetChargeIdx() == 0)
					{
						this.skillSeq = DiverObject.SKILL_SEQ.CHARGE;
					}
					else
					{
						this.skillSeq = DiverObject.SKILL_SEQ.CHARGE_ALL;
					}
					UnityEngine.Object.Destroy(this.panelObj.gameObject);
					this.panelObj = null;
				}
				else if (this.panelObj.IsOk())
				{
					// The skill starts only after the panel confirms. SELECT then forwards
					// skill.Update results each call.
					this.skill.StartSkill();
					this.skillSeq = DiverObject.SKILL_SEQ.SELECT;
					UnityEngine.Object.Destroy(this.panelObj.gameObject);
					this.panelObj = null;
				}
				else
				{
					// Any other close cancels the flow: the icon is reset, the panel is destroyed
					// and b_Skill is cleared, and the gauge keeps its value.
					this.FaceIcon.TouchIcon(0);
					UnityEngine.Object.Destroy(this.panelObj.gameObject);
					this.panelObj = null;
					this.b_Skill = false;
					this.skillSeq = DiverObject.SKILL_SEQ.IDLE;
					return Skill.RESULT.END;
				}
			}
			else if (this.skill != null)
			{
				this.skill.Update();
			}
			return Skill.RESULT.IDLE;
		case DiverObject.SKILL_SEQ.SELECT:
		{
			// Every listed result spends the skill: the gauge goes to 0 and PlayCount rises by
			// one. END releases the diver without spending anything, and other results pass
			// through with b_Skill still true. skillSeq stays at SELECT, and the next tap in
			// Update overwrites it.
			Skill.RESULT result = this.skill.Update();
			switch (result)
			{
			case Skill.RESULT.DIVER_ATK:
			case Skill.RESULT.DIVER_ATK_POISON:
			case Skill.RESULT.DIVER_ATK_RANDOM:
			case Skill.RESULT.DIVER_ATK_RANDOM_ALL:
			case Skill.RESULT.DIVER_ATK_ALL:
			case Skill.RESULT.MOVE_BLOCK:
			case Skill.RESULT.FIELD:
			case Skill.RESULT.DIRECT:
			case Skill.RESULT.END_DO_NOTHING:
				this.skill.SkillGauge = 0;
				this.FaceIcon.TouchIcon(0);
				this.b_Skill = false;
				this.skill.PlayCount++;
				break;
			case Skill.RESULT.END:
				this.FaceIcon.TouchIcon(0);
				this.b_Skill = false;
				break;
			}
			return result;
		}
		case DiverObject.SKILL_SEQ.CHARGE:
		case DiverObject.SKILL_SEQ.CHARGE_ALL:
			// While the server client is busy, this returns END but leaves skillSeq and b_Skill
			// unchanged, so a later call tries the charge again.
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				return Skill.RESULT.END;
			}
			if (this.skillSeq == DiverObject.SKILL_SEQ.CHARGE)
			{
				// One use is taken from the limit count and one of item 1006 is removed and saved
				// before the gauge is filled.
				SingletonMonoBehaviour<GameSystem>.Instance.skill_charge_ticket_limit_count--;
				SaveData.SubItem(1006, 1);
				SaveData.Save();
				this.skill.MaxSkillGauge();
			}
			else
			{
				SingletonMonoBehaviour<GameSystem>.Instance.skill_all_charge_ticket_limit_count--;
				SaveData.SubItem(1007, 1);
				SaveData.Save();
				DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
				// Fills the gauge of every diver the manager holds, this one included, and skips
				// divers without a skill.
				for (int diverNum = diver_manager.GetDiverNum(), i = 0; i < diverNum; i++)
				{
					DiverObject diverObject = diver_manager.Diver(i);
					if (diverObject.skill != null)
					{
						diverObject.skill.MaxSkillGauge();
					}
				}
			}
			this.FaceIcon.TouchIcon(0);
			this.b_Skill = false;
			this.skillSeq = DiverObject.SKILL_SEQ.IDLE;
			return Skill.RESULT.END;
		}
		return Skill.RESULT.END;
	}

	/// <summary>
	/// WEAK still counts as active; only LOCK returns false.
	/// </summary>
	public bool IsStatusActive()
	{
		switch (this.Status)
		{
		case DiverObject.STATUS.ACTIVE:
		case DiverObject.STATUS.WEAK:
			return true;
		}
		return false;
	}

	public bool SkillStarted()
	{
		return this.b_Skill;
	}

	public void SetLock(bool sw)
	{
		this.b_Lock = sw;
	}

	/// <summary>
	/// Ignored when the gauge is already full. The charge sound plays only on the call that moves
	/// the gauge from not full to full.
	/// </summary>
	public void AddSkillGauge(int gauge)
	{
		if (this.skill != null && !this.skill.IsSkillCharged())
		{
			this.skill.AddSkillGauge(gauge);
			if (this.skill.IsSkillCharged())
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Charge", 0);
			}
		}
	}

	public void DecSkillGauge(int gauge)
	{
		if (this.skill != null)
		{
			this.skill.DecSkillGauge(gauge);
		}
	}

	private void SetDiversHealPoint()
	{
		// Pushes a heal amount to the diver manager only for healColor or heal skills with a
		// positive HealPoint, truncated to an int.
		if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager != null&&null!=skill)
		{
			string progID = this.skill.ProgID;
			if (progID == "healColor" || progID == "heal")
			{
				if (0f < this.skill.HealPoint)
				{
					SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint((int)this.skill.HealPoint, false);
				}
			}
		}
	}

	public Vector3 GetFacePosition()
	{
		return this.FacePosition;
	}

	public GameObject GetFaceIconObject()
	{
		return this.faceObject;
	}

	public void SetStatusClearEffect()
	{
		GameObject effect = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetEffect(DiverManager.EFFECT.STATUS_CLEAR);
		GameObject faceIconObject = this.GetFaceIconObject();
		// The status-clear effect is attached only when both the effect and the face icon exist.
		if (effect != null && faceIconObject != null)
		{
			NGUITools.AddChild(faceIconObject, effect);
		}
	}

	/// <summary>
	/// A weak diver keeps its base values but acts with 1 attack and 1 heal. The face is redrawn
	/// with the ids passed in.
	/// </summary>
	public void SetStatusWeak(int imageID, int diverID)
	{
		this.Status = DiverObject.STATUS.WEAK;
		this.AttackPower = 1f;
		this.Healpoint = 1f;
		this.FaceIcon.SetFaceIcon(imageID, diverID);
	}

	/// <summary>
	/// Restores values from the stored start and base fields and redraws the face with the diver's
	/// own ids.
	/// </summary>
	public void SetStatusDefault()
	{
		this.Status = DiverObject.STATUS.ACTIVE;
		if (0f <= this.AttackPowerStart)
		{
			this.AttackPower = this.AttackPowerStart;
		}
		else
		{
			this.AttackPower = this.AttackPowerBase;
		}
		this.Healpoint = this.HealpointBase;
		this.FaceIcon.SetFaceIcon(this.ImageID, this.DiverID);
	}

	public bool IsWeak()
	{
		return this.Status == DiverObject.STATUS.WEAK;
	}

	public void SetIPFiltering(bool isFiltering)
	{
		FaceIconObject faceIcon = this.FaceIcon;
		int imageID = this.ImageID;
		int diverID = this.DiverID;
		faceIcon.SetIPFiltering(imageID, diverID, isFiltering);
	}

	/// <summary>
	/// The first call creates the badge at the face icon's local origin. Later calls set the
	/// Animator's "on" flag to first. Every call then writes num into the buffCnt label and sets
	/// "count".
	/// </summary>
	public void SetBuffMsg(int num, bool first)
	{
		if (null == this.buffObj)
		{
			this.buffObj = NGUITools.AddChild(this.faceObject, Resources.Load("diver/Buff") as GameObject);
			this.buffObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		else
		{
			this.buffObj.GetComponent<Animator>().SetBool("on", first);
		}
		if (!this.buffObj.activeSelf)
		{
			this.buffObj.SetActive(true);
		}
		UILabel component = this.buffObj.transform.FindChild("buffCnt").GetComponent<UILabel>();
		component.text = num.ToString();
		this.buffObj.GetComponent<Animator>().SetBool("count", true);
	}

	/// <summary>
	/// Hides the badge and destroys it, so the next SetBuffMsg builds a new one from the prefab.
	/// </summary>
	public void HideBuffMsg()
	{
		if (null == this.buffObj)
		{
			return;
		}
		this.buffObj.SetActive(false);
		NGUITools.Destroy(this.buffObj);
	}

	public enum TYPE
	{
		MEMBER,
		LEADER,
		FRIEND,
		GUEST
	}

	/// <summary>
	/// IDLE means no flow. WINDOW waits on the panel, SELECT runs the chosen skill, and CHARGE or
	/// CHARGE_ALL apply a gauge fill for one diver or for all.
	/// </summary>
	private enum SKILL_SEQ
	{
		IDLE,
		WINDOW,
		SELECT,
		CHARGE,
		CHARGE_ALL
	}

	public enum STATUS
	{
		ACTIVE,
		LOCK,
		WEAK
	}

	public enum STATUS_TYPE
	{
		NONE,
		ATTACK,
		HEAL,
		LIFE
	}

	public enum DIVER_TYPE
	{
		NONE,
		BALANCE,
		ATTACK,
		HEAL,
		GUARD,
		GROW_EXP,
		GROW_SKILL,
		GROW_EVOLVE
	}

	/// <summary>
	/// MAX is never tested on its own; the accessors treat it like SUB.
	/// </summary>
	public enum ELEMENT_TYPE
	{
		MAIN,
		SUB,
		MAX
	}
}
