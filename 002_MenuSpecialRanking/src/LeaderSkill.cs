/*
 * Builds and holds the party's leader skills. Create clears the static lists, then Load walks the
 * divers. For each leader or friend with a known skill id, it maps the skill's prog_id to a
 * subclass and type, fills a LeaderSkillData, runs CallOnLoad and registers the skill in Skills.
 * Load then rescales each diver's hit and heal points with RateUpSkill rates and totals them on
 * the diver manager. The lists and l_skill_root are static, so every instance queries the same
 * registered skills.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LeaderSkill {
	/// <summary>
	/// Per-point state for combo-charged skills. trigger names the integer parameter that
	/// ComboCheck writes as 1 or 0 under l_skill_root.
	/// </summary>
	public class ChargePoint {
		public bool ready;
		public int index;
		public ELEMENT element;
		public string trigger;
	}

	public enum LeaderSkillType {
		DMG_E,
		DMG_N,
		HEAL_N,
		DEF_N,
		DEF_NR,
		CH_N,
		RM_N,
		ST_CH,
		UNLOCK,
		ELEMENT_N,
		LIFE_N,
		BOOST_N,
		BEAST_N,
		GUARD_N,
		GEM2,
		DMG_RW,
		DMG_RR,
		CLEAR_LOCK,
		DMG_R_SP,
		SCORE_R,
		TYPE_ATK_N,
		TYPE_LIFE_N,
		TYPE_HEAL_N,
		ELEMENT_ATK_HEAL,
		ELEMENT_LIFE_HEAL,
		CHAIN_COUNT_ATK,
		SACRIFICE,
		BERSERK_TYPE,
		WEAK_CRITICAL,
		GAMBLE_CRITICAL,
		OFFENSIVE_N,
		ELEMENT2_ATK_N,				// 指定属性(2つ)攻撃力アップ
		ELEMENT_ALL,				// HP、攻撃力、回復力アップ
		VERTICAL_CHAIN,
		HORIZONTAL_CHAIN,
		ELEMENT2_LIFE_N,			// 指定属性(2つ)HPアップ
		ELEMENT2_HEAL_N,			// 指定属性(2つ)回復力アップ
		ELEMENT2_DMG_N,				// ダメージ軽減  指定属性(2つ)
		ELEMENT2_ATK_LIFE_N,		// HP・攻撃力アップ  指定属性(2つ)
		ELEMENT2_ATK_HEAL_N,		// 攻撃力・回復力アップ  指定属性(2つ)
		ELEMENT2_HEAL_LIFE_N,		// HP・回復力アップ  指定属性(2つ)
		GODDESS_PRESENT,			// 女神の贈り物
		MULTI_STATUS_UP,
		EIGHTEEN_MULTI_STATUS_UP,
		GODDESS_TURN_PLUS,			// 女神ターンプラス
		NONE
	}
	/// <summary>
	/// Per-diver copy of the skill record plus diver details. A skill reads it as skillData from
	/// CallOnLoad onward.
	/// </summary>
	public class LeaderSkillData {
		public int index;
		public int did;
		public ELEMENT element;
		public LeaderSkillType type;
		public List<ELEMENT> elems = new List<ELEMENT>();
		public List<DiverObject.DIVER_TYPE> types = new List<DiverObject.DIVER_TYPE>();
		public int count;
		public int i_rate;
		public float greater_rate;
		public float less_rate;
		public float rate;
		public int num;
		public int ch_num;
		public List<ChargePoint> cp = new List<ChargePoint>();

		public string name;
		public int slotID;
		public Texture chF;
		public string name_cutin;
		public string info_cutin;
		public int diverID;
		public List<Dictionary<string, string>> genericParamDic = new List<Dictionary<string, string>>();
	}
	protected LeaderSkillData skillData;

	/// <summary>
	/// Assigned by InitLeaderSkill only after CallOnLoad returns, so CallOnLoad still sees their
	/// initial values.
	/// </summary>
	protected ELEMENT triggerElement = ELEMENT.NONE;
	protected ELEMENT triggerElementSub = ELEMENT.NONE;
	protected DiverObject.DIVER_TYPE triggerDiverType;

	/// <summary>
	/// slotID 0 plays the leader cut-in; any other value plays the sub-leader one.
	/// </summary>
	public void CutIn(int slotID, ELEMENT elem, Texture texture, string name, string info, int diverID) {
		if(slotID == 0) {
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartLeaderSkillCutIn(true, elem, texture, name, info, diverID);
		}else {
			// サブリーダー
			SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartLeaderSkillCutIn(false, elem, texture, name, info, diverID);
		}
	}

	/// <summary>
	/// Plays the cut-in of the first registered skill data with this slot. If none matches, nothing
	/// plays.
	/// </summary>
	public void CutIn(int slotID) {
		foreach(LeaderSkillData data in skillDataList) {
			if(data.slotID == slotID) {
				CutIn(data.slotID, data.element, data.chF, data.name_cutin, data.info_cutin, data.diverID);
				return;
			}
		}
	}

	protected static GameObject l_skill_root = null;

	/** スキルデータ. */
	protected static List<LeaderSkillData> skillDataList = new List<LeaderSkillData>();
	/// <summary>
	/// Shared by every instance. The LeaderSkill returned by Create is not itself in this list, and
	/// its own skillData stays null.
	/// </summary>
	protected static List<LeaderSkill> Skills = new List<LeaderSkill>();

	protected LeaderSkill() {
	}

	protected LeaderSkill(GameObject obj) {
		l_skill_root = obj;
	}

	/// <summary>
	/// Resets both static lists before loading, so skills from an earlier Create are dropped.
	/// </summary>
	public static LeaderSkill Create(GameObject l_skill_root) {
		skillDataList = new List<LeaderSkillData>();
		Skills = new List<LeaderSkill>();

		LeaderSkill.l_skill_root = l_skill_root;
		LeaderSkill skill = new LeaderSkill(l_skill_root);
		skill.Load();
		return skill;
	}

	private void CreateWithSkillData(DiverObject diver, int index, SkillsData.LeaderSkillData data) {
		// Several prog_ids share a class and differ only by LeaderSkillType. An unknown prog_id
		// registers nothing.
		switch (data.prog_id) {
			case "dmgN":
				InitLeaderSkill (diver, index, data, new ChainGemAtkUp(), LeaderSkillType.DMG_N);
				break;

			case "dmgE":
				InitLeaderSkill (diver, index, data, new AtkUpMultiElement(), LeaderSkillType.DMG_E);
				break;

			case "healN":
				InitLeaderSkill (diver, index, data, new ElementRate (), LeaderSkillType.HEAL_N);
				break;

			case "defN":
				InitLeaderSkill (diver, index, data, new Remains (), LeaderSkillType.DEF_N);
				break;

			case "defNR":
				InitLeaderSkill (diver, index, data, new Remains (), LeaderSkillType.DEF_NR);
				break;

			case "changeN":
				InitLeaderSkill (diver, index, data, new FieldChange (), LeaderSkillType.CH_N);
				break;

			case "rmN":
				InitLeaderSkill (diver, index, data, new FieldChange (), LeaderSkillType.RM_N);
				break;

			case "statusChange":
				InitLeaderSkill (diver, index, data, new FieldChange (), LeaderSkillType.ST_CH);
				break;

			case "unlock":
				InitLeaderSkill (diver, index, data, new FieldChange (), LeaderSkillType.UNLOCK);
				break;

			case "clearLock":
				InitLeaderSkill (diver, index, data, new FieldChange (), LeaderSkillType.CLEAR_LOCK);
				break;

			case "elementN":
				InitLeaderSkill (diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT_N);
				break;

			case "lifeN":
				InitLeaderSkill (diver, index, data, new ElementRate (), LeaderSkillType.LIFE_N);
				break;

			case "boostN":
				InitLeaderSkill (diver, index, data, new ElementRate (), LeaderSkillType.BOOST_N);
				break;

			case "beastN":
				InitLeaderSkill (diver, index, data, new Beast (), LeaderSkillType.BEAST_N);
				break;

			case "guardN":
				InitLeaderSkill (diver, index, data, new DamageGuard (), LeaderSkillType.GUARD_N);
				break;

			case "guardE":
				InitLeaderSkill (diver, index, data, new DamageGuard (), LeaderSkillType.ELEMENT2_DMG_N);
				break;

			case "gem2":
				InitLeaderSkill (diver, index, data, new ReduceGemLinkageCount (), LeaderSkillType.GEM2);
				break;

			case "dmgRW":
				InitLeaderSkill (diver, index, data, new DamageRateWeek (), LeaderSkillType.DMG_RW);
				break;

			case "dmgRR":
				InitLeaderSkill (diver, index, data, new DamageRateResist (), LeaderSkillType.DMG_RR);
				break;

			case "dmgRSP":
				InitLeaderSkill (diver, index, data, new AtkSpRate (), LeaderSkillType.DMG_R_SP);
				break;

			case "scoreR":
				InitLeaderSkill (diver, index, data, new ScoreSpRate (), LeaderSkillType.SCORE_R);
				break;

			case "typeAtkN":
				InitLeaderSkill (diver, index, data, new TypeRate (), LeaderSkillType.TYPE_ATK_N);
				break;

			case "typeLifeN":
				InitLeaderSkill (diver, index, data, new TypeRate (), LeaderSkillType.TYPE_LIFE_N);
				break;

			case "typeHealN":
				InitLeaderSkill (diver, index, data, new TypeRate (), LeaderSkillType.TYPE_HEAL_N);
				break;

			case "elemLH":
				InitLeaderSkill (diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT_LIFE_HEAL);
				break;

			case "elemAH":
				InitLeaderSkill (diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT_ATK_HEAL);
				break;

			case "chainAtk":
				InitLeaderSkill (diver, index, data, new ChainCountAtk (), LeaderSkillType.CHAIN_COUNT_ATK);
				break;

			case "sacrifice":
				InitLeaderSkill (diver, index, data, new Sacrifice (), LeaderSkillType.SACRIFICE);
				break;

			case "berserkT":
				InitLeaderSkill (diver, index, data, new TypeRate (), LeaderSkillType.BERSERK_TYPE);
				break;

			case "weakCri":
				InitLeaderSkill (diver, index, data, new CriticalAtk (), LeaderSkillType.WEAK_CRITICAL);
				break;

			case "gambleCri":
				InitLeaderSkill (diver, index, data, new CriticalAtk (), LeaderSkillType.GAMBLE_CRITICAL);
				break;

			case "offensiveN":
				InitLeaderSkill(diver, index, data, new Offensive(), LeaderSkillType.OFFENSIVE_N);
				break;

			case "vChain":
				InitLeaderSkill(diver, index, data, new VerticalChain(), LeaderSkillType.VERTICAL_CHAIN);
				break;

			case "hChain":
				InitLeaderSkill(diver, index, data, new HorizontalChain(), LeaderSkillType.HORIZONTAL_CHAIN);
				break;

			case "elementE":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT2_ATK_N);
				break;
			case "elemAll":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT_ALL);
				break;
			case "lifeE":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT2_LIFE_N);
				break;
			case "healE":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT2_HEAL_N);
				break;
			case "elemAHE":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT2_ATK_HEAL_N);
				break;
			case "elemLHE":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT2_HEAL_LIFE_N);
				break;
			case "boostE":
				InitLeaderSkill(diver, index, data, new ElementRate (), LeaderSkillType.ELEMENT2_ATK_LIFE_N);
				break;

			case "goddessC":
				InitLeaderSkill(diver, index, data, new GoddessPresent (), LeaderSkillType.GODDESS_PRESENT);
				break;

			case "multiUp":
				InitLeaderSkill(diver, index, data, new MultiUpSkill (), LeaderSkillType.MULTI_STATUS_UP);
				break;

			case "eMultiUp":
				InitLeaderSkill(diver, index, data, new EighteenMultiStatusUp (), LeaderSkillType.EIGHTEEN_MULTI_STATUS_UP);
				break;
			case "gTurnPlus":
				InitLeaderSkill(diver, index, data, new GoddessTurnPlus (), LeaderSkillType.GODDESS_TURN_PLUS);
				break;
			default:
				break;
		}
	}

	private static void InitLeaderSkill(DiverObject diver, int index, SkillsData.LeaderSkillData data, LeaderSkill skill, LeaderSkillType type) {
		// SetSkillData must run first because subclasses read skillData in CallOnLoad.
		skill.SetSkillData (diver, index, data, type);
		skill.CallOnLoad (index);
		skill.triggerElement = diver.Element;
		skill.triggerElementSub = diver.ElementSub;
		skill.triggerDiverType = diver.DiverType;
		Skills.Add (skill);
	}

	virtual protected void CallOnLoad(int index) {
	}

	private void SetSkillData(DiverObject diver, int index, SkillsData.LeaderSkillData data, LeaderSkillType type) {
		LeaderSkillData skillData = new LeaderSkillData();
		skillData.index = index;
		skillData.did = diver.DiverID;
		skillData.element = diver.Element;
		skillData.type = type;
		// The same colors strings feed both elems and types; strings mapping to NONE are dropped
		// from each list.
		foreach (string c in data.colors) {
			ELEMENT e = ElementUtil.Element (c);
			if (e != ELEMENT.NONE) {
				skillData.elems.Add (e);
			}
		}
		skillData.types = data.colors.Select (a => DiverObject.GetDiverType (a))
							.Where (a => a != DiverObject.DIVER_TYPE.NONE)
							.ToList ();
		// Leader divers get slot 0; every other diver type gets slot 1.
		skillData.slotID = diver.Type == DiverObject.TYPE.LEADER ? 0 : 1;
		// chF is set only inside the callback given to LoadTexture, so it stays null until that
		// callback runs.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture (string.Format ("chL_{0:D4}", diver.ImageID), () => {
			skillData.chF = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture (string.Format ("chL_{0:D4}", diver.ImageID));
		});
		skillData.diverID = diver.DiverID;
		skillData.name = data.name;
		skillData.greater_rate = data.greater_rate;
		skillData.less_rate = data.less_rate;
		skillData.rate = data.rate;
		// Truncates toward zero: a rate of 2.9 gives i_rate 2. Remains uses this as a use count.
		skillData.i_rate = (int)skillData.rate;
		skillData.num = data.num;
		skillData.ch_num = data.ch_num;
		skillData.count = 0;
		skillData.name_cutin = data.name_cutin;
		skillData.info_cutin = data.info_cutin;
		// Stores the same list reference as the record, not a copy.
		skillData.genericParamDic = data.genericParamDic;
		this.skillData = skillData;
		skillDataList.Add (skillData);
	}

	private void Load() {
		DiverManager dm = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		for (int i = 0; i < dm.GetDiverNum (); ++i) {
			DiverObject diver = dm.Diver (i);
			// Only leader and friend divers contribute skills; other diver types are skipped.
			switch (diver.Type) {
			case DiverObject.TYPE.LEADER:
			case DiverObject.TYPE.FRIEND:
				LoadDiverSkill (i);
				break;
			default:
				continue;
			}
		}
		// update max hitpoint and healpoint by Leaderskill
		dm.MaxHitpoint = 0;
		// Totals restart at zero before the loop adds each diver's rescaled value.
		dm.Healpoint = 0;
		for (int i = 0; i < dm.GetDiverNum (); ++i) {
			DiverObject d = dm.Diver (i);
			// Multiplies the stored Hitpoint in place. This runs only after every skill from the
			// first loop is registered.
			d.Hitpoint = RateUpSkill.LifeRate (d.Element, d.ElementSub, d.DiverType) * d.Hitpoint;
			dm.MaxHitpoint += (int)d.Hitpoint;
			d.Healpoint = RateUpSkill.HealRate (d.Element, d.ElementSub, d.DiverType) * d.Healpoint;
			dm.Healpoint += (int)d.Healpoint;
		}
		// The party starts at full health after rescaling.
		dm.Hitpoint = dm.MaxHitpoint;
	}

	private void LoadDiverSkill(int index) {
		DiverObject d = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver (index);
		int skillId = d.LeaderSkillID;
		// A skill id of 0 means the diver has no leader skill. An id missing from LeaderSkillSets
		// is ignored.
		if (skillId == 0) {
			return;
		}
		Dictionary<int, SkillsData.LeaderSkillData> skillData = SingletonMonoBehaviour<GameSystem>.Instance.skillData.LeaderSkillSets;
		SkillsData.LeaderSkillData data = null;
		if (skillData.ContainsKey (skillId)) {
			data = skillData [skillId];
			CreateWithSkillData(d, index, data);
		}
	}

	/// <summary>
	/// Filters by runtime type, so a query for a base class also returns its subclasses.
	/// </summary>
	public List<T> ToBehave<T> () where T : LeaderSkill
	{
		List<T> list = new List<T>();
		foreach (LeaderSkill skill in LeaderSkill.Skills) {
			T s = skill as T;
			if (s != null) {
				list.Add(s);
			}
		}
		return list;
	}
	public void Invoke<T>(System.Action<T> act) where T : LeaderSkill
	{
		var lst = ToBehave<T>();
		foreach (var x in lst)
			act(x);
	}
	/// <summary>
	/// Multiplies func over every skill of type T, starting from 1.0, so with none the result is
	/// 1.0. Rates 1.5 and 2 give 3.0.
	/// </summary>
	public float InvokeGetRate<T>(System.Func<T, float> func) where T : LeaderSkill
	{
		float ret = 1.0f;
		this.Invoke<T>(s => {
			ret *= func(s);
		});
		return ret;
	}

	/// <summary>
	/// True if any registered skill has this type, no matter which instance is asked.
	/// </summary>
	public bool IsType(LeaderSkillType type) {
		if (Skills.Count > 0) {
			for (int i = 0; i < Skills.Count; i++) {
				LeaderSkill skill = Skills [i];
				if (type == skill.skillData.type) {
					return true;
				}
			}
		}
		return false;
	}
}
