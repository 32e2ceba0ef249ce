/*
 * Shows one diver's profile in a popup window and handles its buttons. A caller usually builds a
 * DiverProfile with makeDiverProfileWithDiverInfoData, then passes it to initWithDiverProfile,
 * which fills every section and starts the show coroutine. After that, the caller can change the
 * layout with setOneButton, setTwoButtons, setDiverPowerup, setDiverEvolve, or the hide/show
 * helpers. The stored _dProfile is later read by the voice, BGM, lock, power-up, evolve and
 * parameter-reset handlers. Closing goes through callBack when one is set; otherwise
 * Menu.MenuSubRoot.ClosePopup is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Manager;
using UnityEngine;

public class DiverProfileWindow : MonoBehaviour
{
	/// <summary>
	/// Receiver for how the window was closed or which button was chosen. closePopup, onButtonYes,
	/// onButtonCancel, selectCallback and onPromoteResetDone invoke it. All of them except
	/// onButtonYes fall back to Menu.MenuSubRoot.ClosePopup or EventManager when it is null.
	/// </summary>
	[HideInInspector][SerializeField]
	public DiverProfileWindow.callbackProfile callBack;
	/// <summary>
	/// Passed as the second argument to callBack by closePopup and by the param 0 path of
	/// selectCallback. The param 1 path of selectCallback passes it negated.
	/// </summary>
	[HideInInspector][SerializeField]
	public int callBackParam = 0;
	[Header("[BackGround] - BGTile / Rairty Particle")]
	[SerializeField]
	private Transform _bgTile01;
	[SerializeField]
	private Transform _bgTile02;
	[SerializeField]
	private GameObject _subSSRare;
	/// <summary>
	/// Indexed directly by rarity in setBgPtcl, so it needs an entry for each rarity value that can
	/// be shown.
	/// </summary>
	[SerializeField]
	private List<GameObject> _ptclList;
	[Header("[Attribute] - Icon Main,Sub / Decoration ")]
	[SerializeField]
	private UISprite _attrIconMain;
	[SerializeField]
	private UISprite _attrIconSub;
	[SerializeField]
	private UISprite _attrDecoMain;
	[SerializeField]
	private UISprite _attrDecoSub;
	/// <summary>
	/// setAttributeColor tints each of these widgets with the main attribute's element color.
	/// </summary>
	[SerializeField]
	private List<UIWidget> _attrSprList;
	[SerializeField]
	[Header("[Diver] - Image / Parameter")]
	private Transform _starMain;
    [SerializeField]
	private List<UISprite> _starList;
	[SerializeField]
	private GameObject _diverImageObj;
	[SerializeField]
	private GameObject _diverMaskObj;
	[SerializeField]
	private GameObject _newObj;
	[SerializeField]
	private UILabel _diverName;
	[SerializeField]
	private GameObject _objLock;
	[SerializeField]
	private GameObject _objUnlock;
	[SerializeField]
	private UISprite _levelBox;
	[SerializeField]
	private UILabel _curLevel;
	[SerializeField]
	private UILabel _maxLevel;
	[SerializeField]
	private UILabel _overLevel;
	[SerializeField]
	private UILabel _curOverDive;
	[SerializeField]
	private UILabel _maxOverDive;
	[SerializeField]
	private GameObject _objVoice;
	[SerializeField]
	private GameObject _objBGM;
	[SerializeField]
	private UILabel _diverMessage;
	[Header("[Buttons] - Power up / Evolve")]
	[SerializeField]
	private GameObject _objPowerup;
	[SerializeField]
	private GameObject _objEvolve;
	[SerializeField]
	[Header("[States] - Diver States")]
	private UILabel _curHP;
	[SerializeField]
	private UILabel _paramHP;
	[SerializeField]
	private UILabel _curATK;
	[SerializeField]
	private UILabel _paramATK;
	[SerializeField]
	private UILabel _curHEAL;
	[SerializeField]
	private UILabel _paramHEAL;
	[SerializeField]
	private UILabel _typeLabel;
	[SerializeField]
	private GameObject _costObj;
	[SerializeField]
	private UILabel _costLabel;
	[SerializeField]
	private GameObject _paramPromoteObj;
	[SerializeField]
	private UILabel _paramPromoteCountLabel;
	[SerializeField]
	[Header("[Skill] - Leader Skill / Use Skill")]
	private UILabel _lsName;
	[SerializeField]
	private UILabel _lsInfo;
	[SerializeField]
	private UILabel _usName;
	[SerializeField]
	private UILabel _usInfo;
	[SerializeField]
	private UILabel _usCurLv;
	[SerializeField]
	private UILabel _usMaxLv;
	[SerializeField]
	private UILabel _usTurn;
	[SerializeField]
	private GameObject _inheritObj;
	[Header("[Profile] - Profile / Voice / Illustrator")]
	[SerializeField]
	private UILabel _pfInfoTitle;
	[SerializeField]
	private UILabel _pfInfo;
	[SerializeField]
	private UILabel _pfVoiceTitle;
	[SerializeField]
	private UILabel _pfVoice;
	[SerializeField]
	private UILabel _pfIllustTitle;
	[SerializeField]
	private UILabel _pfIllust;
	[SerializeField]
	private ButtonObject _btnWiki;
	[Header("[Buttons] - About Bottom Buttons")]
	[SerializeField]
	private GameObject _twoBtnObj;
	[SerializeField]
	private ButtonObject _btnNo;
	[SerializeField]
	private ButtonObject _btnYes;
	[SerializeField]
	private GameObject _oneBtnObj;
	[SerializeField]
	private ButtonObject _btnClose;
	[SerializeField]
	private ButtonObject _btnCancel;
	[SerializeField]
	private GameObject _profileObj;
	[SerializeField]
	private UIScrollView _btmScrollview;
	/// <summary>
	/// Replaced by initWithDiverProfile. Later read by playVoice, playBGM, setLock and the
	/// power-up, evolve and reset handlers.
	/// </summary>
	private DiverProfile _dProfile = new DiverProfile();
	private SaveData.DiverInfo _dInfo;
	private DiversData.DiverData _dData;
	/// <summary>
	/// Set by setDiverPowerup and setDiverEvolve. Handed to the power-up or evolve menu as its
	/// previous-menu id.
	/// </summary>
	private int _backMenuID;
	/// <summary>
	/// Diver id treated as the player's own character. That diver shows the user name and gets no
	/// lock icons.
	/// </summary>
	private int HERO_ID = 1;

	private void Start()
	{
		// Routes the cancel button's back callback into its own UIButton onClick list, so both
		// paths run the same handlers. closePopup later swaps this for ignoreCancel.
		this._btnCancel.callBack = new ButtonObject.callbackButton(this.onCancelBack);
		this._btnCancel.enableBack();
	}

	/// <summary>
	/// Merges the saved instance data (info) with the master data (data) into one display record.
	/// Example: rarity 3, evolve_num 2, evolve_num_status 1 gives max_rarity 3 + 2 - 1 = 4.
	/// </summary>
	public DiverProfile makeDiverProfileWithDiverInfoData(SaveData.DiverInfo info, DiversData.DiverData data)
	{
		DiverProfile thisclass = new DiverProfile();
		thisclass.diver_id = info.DiverID;
		thisclass.diver_inventoryid = info.InventoryDID;
		thisclass.attr_main = data.attribution;
		thisclass.attr_sub = data.attribution_sub;
		// The hero diver shows the player's user name instead of the master-data name.
		thisclass.name = ((this.HERO_ID != info.DiverID) ? data.name : SaveData.Data.UserName);
		thisclass.cur_rarity = data.rarity;
		thisclass.max_rarity = data.rarity + data.evolve_num - data.evolve_num_status;
		thisclass.isLock = info.bLock;
		thisclass.comment = data.info_words;
		thisclass.cur_od = info.overlap_count;
		thisclass.max_od = data.overlap_reinforce_limit_count;
		thisclass.voice_list = data.voice_profile;
		thisclass.bgm = data.character_bgm;
		// A stored level of 0 is shown as level 1. The skill level below follows the same rule.
		thisclass.cur_lv = ((info.Level != 0) ? info.Level : 1);
		thisclass.max_lv = data.max_level;
		// Extra levels come from half the overlap count, capped by the master limit. Example:
		// overlap_count 5 and max_level_over_limit 3 give min(5 / 2, 3) = 2.
		thisclass.add_lv = Mathf.Min(info.overlap_count / 2, data.max_level_over_limit);
		thisclass.image_id = data.image_id;
		// The promote bonus is split out so it can be shown separately as "+N". Example: Level 10,
		// hp 1200, diver_life_promote 50 shows 1150 and +50. At level 1 the base value from the
		// master data is used instead.
		thisclass.cur_hp = ((info.Level != 1) ? (info.hp - info.diver_life_promote) : data.base_life);
		thisclass.add_hp = info.diver_life_promote;
		thisclass.cur_atk = ((info.Level != 1) ? (info.atk - info.diver_attack_promote) : data.base_attack);
		thisclass.add_atk = info.diver_attack_promote;
		thisclass.cur_heal = ((info.Level != 1) ? (info.heal - info.diver_heal_promote) : data.base_heal);
		thisclass.add_heal = info.diver_heal_promote;
		thisclass.param_promote_count = info.diver_param_promote_count;
		thisclass.param_promote_limit_count = info.param_promote_limit_count;
		thisclass.param_promote_reset_count = info.diver_param_promote_reset_count;
		thisclass.type_txt = data.type_name;
		thisclass.cost = data.cost;
		thisclass.auto_skill = data.skill_id_auto;
		thisclass.use_skill = data.skill_id;
		thisclass.skill_level = ((info.SkillLevel != 0) ? info.SkillLevel : 1);
		thisclass.profile_info = data.profile_text;
		thisclass.profile_voice = data.character_voice;
		thisclass.profile_illust = data.illustrator;
		return thisclass;
	}

	/// <summary>
	/// Stores the profile and fills every section from it. The show animation starts last.
	/// </summary>
	public void initWithDiverProfile(DiverProfile parameter)
	{
		this._dProfile = parameter;
		this.setBG(parameter.cur_rarity);
		this.setAttribute(parameter.attr_main, parameter.attr_sub);
		this.setDiverName(parameter.name);
		this.setDiverOverDive(parameter.cur_od, parameter.max_od);
		this.setDiverRarity(parameter.cur_rarity, parameter.max_rarity);
		this.setDiverComment(parameter.comment);
		this.setDiverLevel(parameter.cur_lv, parameter.max_lv, parameter.add_lv);
		this.setDiverImage(parameter.image_id);
		this.setDiverHP(parameter.cur_hp, parameter.add_hp);
		this.setDiverATK(parameter.cur_atk, parameter.add_atk);
		this.setDiverHEAL(parameter.cur_heal, parameter.add_heal);
		this.setDiverPromoteCount(parameter.param_promote_count, parameter.param_promote_limit_count);
		this.setDiverType(parameter.type_txt);
		this.setDiverCost(parameter.cost);
		this.setDiverLeaderSkill(parameter.auto_skill);
		this.setDiverSkill(parameter.use_skill, parameter.skill_level);
		this.setDiverProfileMessage(parameter.profile_info, parameter.profile_voice, parameter.profile_illust);
		this.setDiverProfileWiki(parameter.diver_id);
		// The lock state is set first; the hero then has both lock and unlock objects hidden, so
		// it can't be toggled.
		this.setDiverLock(parameter.isLock);
		if (this.HERO_ID == parameter.diver_id)
		{
			this.hideLock();
		}
		// The BGM button is offered only when bgm is non-empty. playBGM relies on this, because it
		// parses the string as an integer.
		this.setDiverSound(parameter.diver_id, parameter.voice_list, (!string.IsNullOrEmpty(parameter.bgm)) ? true : false);
		// Power-up and evolve buttons start hidden, and _backMenuID is reset to 0. Callers wanting
		// them call these again with true after init.
		this.setDiverPowerup(false, 0);
		this.setDiverEvolve(false, 0);
		// Started by name, so renaming showWindow stops it from running without any compile error.
		base.StartCoroutine("showWindow");
	}

	private IEnumerator showWindow()
	{
		// Waits 0.1 seconds, then sets the "switch" flag on this object through MenuUtil.
		yield return new WaitForSeconds(0.1f);
		MenuUtil.SetBool(base.gameObject, null, "switch", true);
		yield return null;
	}

	private void setBG(int rarity)
	{
		this.setBgTile(rarity);
		this.setBgPtcl(rarity);
	}

	private void setBgTile(int rarity)
	{
		// Rarity 5 and above scales both tiles by 1.5 and turns them 45 degrees. Lower rarities
		// reset them to scale 1 and no rotation.
		if (5 <= rarity)
		{
			Vector3 localScale = new Vector3(1.5f, 1.5f, 1f);
			this._bgTile01.localScale = localScale;
			this._bgTile02.localScale = localScale;
			Quaternion localRotation = Quaternion.Euler(0f, 0f, 45f);
			this._bgTile01.rotation = localRotation;
			this._bgTile02.rotation = localRotation;
		}
		else
		{
			this._bgTile01.localScale = Vector3.one;
			this._bgTile02.localScale = Vector3.one;
			Quaternion localRotation2 = Quaternion.Euler(0f, 0f, 0f);
			this._bgTile01.rotation = localRotation2;
			this._bgTile02.rotation = localRotation2;
		}
	}

	private void setBgPtcl(int rarity)
	{
		// Rarity equal to this value also turns on _subSSRare. Any other rarity turns it off.
		int num = 5;
		if (0 < this._ptclList.Count)
		{
			for (int i = 0; i < this._ptclList.Count; i++)
			{
				// All particles are turned off first, so only the one for the current rarity
				// remains active.
				this._ptclList[i].SetActive(false);
			}
			this._ptclList[rarity].SetActive(true);
		}
		this._subSSRare.SetActive((num != rarity) ? false : true);
	}

	private void setAttribute(int main, int sub)
	{
		this.setAttributeIcon(main, sub);
		this.setAttributeDeco(main, sub);
		this.setAttributeColor(main);
	}

	private void setAttributeIcon(int main, int sub)
	{
		this._attrIconMain.spriteName = string.Format("atb_icon_48_{0}", ElementUtil.Suffix((ELEMENT)main));
		this._attrIconSub.gameObject.SetActive(false);
		// A sub attribute of -1 means none, and the small sub icon stays hidden.
		if (sub != -1)
		{
			this._attrIconSub.gameObject.SetActive(true);
			this._attrIconSub.spriteName = string.Format("atb_icon_48_{0}", ElementUtil.Suffix((ELEMENT)sub));
		}
	}

	private void setAttributeDeco(int main, int sub)
	{
		this._attrDecoMain.spriteName = string.Format("atb_icon_128_{0}", ElementUtil.Suffix((ELEMENT)main));
		// With no sub attribute, the sub decoration repeats the main attribute's sprite.
		this._attrDecoSub.spriteName = string.Format("atb_icon_128_{0}", ElementUtil.Suffix((ELEMENT)((sub != -1) ? sub : main)));
	}

	private void setAttributeColor(int main)
	{
		// A negative main attribute skips tinting, because it would be used as an index into
		// ElementColors.
		if (0 < this._attrSprList.Count && 0 <= main)
		{
			for (int i = 0; i < this._attrSprList.Count; i++)
			{
				this._attrSprList[i].color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[main];
			}
		}
	}

	public void setDiverName(string name)
	{
		// Null or empty names leave the label's previous text in place. setDiverComment and
		// setDiverType behave the same way.
		if (!string.IsNullOrEmpty(name))
		{
			this._diverName.text = name;
		}
	}

	private void setDiverOverDive(int cur, int max)
	{
		// A max of 0 or less hides the current-value label. Otherwise cur 3, max 10 shows "+3" and
		// "/10", and cur 0 shows "0".
		if (max > 0)
		{
			this._curOverDive.gameObject.SetActive(true);
			this._curOverDive.text = ((0 >= cur) ? "0" : string.Format("+{0}", cur.ToString()));
			this._maxOverDive.text = string.Format("/{0}", max.ToString());
		}
		else
		{
			this._curOverDive.gameObject.SetActive(false);
		}
	}

	private void setDiverRarity(int cur, int max)
	{
		// Shifts the star row left by 20 units per max-rarity step, scaled by its x scale.
		// Example: scale 1 and max 4 give x = 100 - 80 = 20.
		this._starMain.localPosition = new Vector2(100f * this._starMain.localScale.x - 20f * this._starMain.localScale.x * (float)max, this._starMain.localPosition.y);
		if (0 < this._starList.Count)
		{
			for (int i = 0; i < this._starList.Count; i++)
			{
				bool flag = max >= i;
				this._starList[i].gameObject.SetActive(flag);
				if (flag)
				{
					this._starList[i].color = ((cur >= i) ? Color.white : new Color(0.3f, 0.3f, 0.3f));
				}
			}
		}
		// Picks the level bar sprite by current rarity, so cur must be between 0 and 6. Example:
		// cur 2 selects "bar_lv_silver".
		string[] array = new string[]
		{
			"copper",
			"copper",
			"silver",
			"gold",
			"gold",
			"platinum",
			"platinum"
		};
		this._levelBox.spriteName = string.Format("bar_lv_{0}", array[cur]);
	}

	private void setDiverLock(bool block)
	{
		this._objLock.SetActive(block);
		this._objUnlock.SetActive(!block);
	}

	private void setDiverComment(string cmt)
	{
		if (!string.IsNullOrEmpty(cmt))
		{
			this._diverMessage.text = cmt;
		}
	}

	private void setDiverSound(int idx, List<string> voicelist, bool isbgm)
	{
		// Each voice is loaded into slot i under a sound type built from the diver id. playVoice
		// later picks a random slot from this same range.
		if (0 < voicelist.Count)
		{
			string soundType = string.Format("voice_diver_{0}_profile", idx);
			for (int i = 0; i < voicelist.Count; i++)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(i, soundType, string.Format("{0}", voicelist[i]));
			}
			this._objVoice.SetActive(true);
		}
		else
		{
			this._objVoice.SetActive(false);
		}
		this._objBGM.SetActive((!isbgm) ? false : true);
	}

	private void setDiverLevel(int cur, int max, int over)
	{
		this._curLevel.text = cur.ToString();
		this._maxLevel.text = string.Format("/{0}", max.ToString());
		// Zero or negative extra levels clear the label by setting it to null.
		this._overLevel.text = ((0 >= over) ? null : string.Format("+{0}", over.ToString()));
	}

	private void setDiverImage(int imgid)
	{
		// Zero-pads the image id to four digits; for example, 12 gives "chB_0012". The portrait
		// and its mask get the same texture once loading calls back.
		string texName = string.Format("chB_{0:D4}", imgid);
		UnitySingleton<GameResourceManager>.Instance.LoadTexture(texName, delegate()
		{
			UnitySingleton<GameResourceManager>.Instance.Texture(this._diverImageObj, null, texName);
			UnitySingleton<GameResourceManager>.Instance.Texture(this._diverMaskObj, null, texName);
		});
	}

	public void setDiverPowerup(bool flag, int back = 0)
	{
		this._objPowerup.SetActive(flag);
		this._backMenuID = back;
	}

	public void setDiverEvolve(bool flag, int back = 0)
	{
		this._objEvolve.SetActive(flag);
		this._backMenuID = back;
	}

	private void setDiverHP(int cur, int added)
	{
		this._curHP.text = cur.ToString();
		// Zero or negative bonuses leave the "+N" label empty. The ATK and HEAL setters follow the
		// same rule.
		this._paramHP.text = ((0 >= added) ? string.Empty : string.Format("+{0}", added.ToString()));
	}

	private void setDiverATK(int cur, int added)
	{
		this._curATK.text = cur.ToString();
		this._paramATK.text = ((0 >= added) ? string.Empty : string.Format("+{0}", added.ToString()));
	}

	private void setDiverHEAL(int cur, int added)
	{
		this._curHEAL.text = cur.ToString();
		this._paramHEAL.text = ((0 >= added) ? string.Empty : string.Format("+{0}", added.ToString()));
	}

	private void setDiverPromoteCount(int count, int limit)
	{
		// The counter is hidden until at least one promotion has been used. After that it shows
		// the remaining count; limit 10 and count 3 show "7".
		if (0 >= count)
		{
			this._paramPromoteObj.SetActive(false);
			return;
		}
		this._paramPromoteObj.SetActive(true);
		this._paramPromoteCountLabel.text = (limit - count).ToString();
	}

	private void setDiverType(string type)
	{
		if (!string.IsNullOrEmpty(type))
		{
			this._typeLabel.text = type;
		}
	}

	private void setDiverCost(int cost)
	{
		this._costLabel.text = cost.ToString();
		// The cost badge is visible only for costs of 100 or less, though the label text is always
		// set.
		this._costObj.SetActive((100 >= cost) ? true : false);
	}

	private void setDiverLeaderSkill(int skillid)
	{
		if (0 < skillid)
		{
			// The skill id indexes LeaderSkillSets directly. An id of 0 or less shows the "no
			// skill" message from MessageData instead.
			this._lsName.text = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[skillid].name;
			this._lsInfo.text = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[skillid].info_text;
		}
		else
		{
			this._lsName.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill");
			this._lsInfo.text = string.Empty;
		}
	}

	private void setDiverSkill(int skillid, int skilllevel)
	{
		if (0 < skillid)
		{
			this._usName.text = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].name;
			this._usInfo.text = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].info_text;
			this._usCurLv.text = skilllevel.ToString();
			this._usMaxLv.text = string.Format("/{0}", SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].max_lv);
			this._usTurn.gameObject.SetActive(true);
			// Turn count falls as the skill level rises. Example: skill cost 8 at level 3 shows 8
			// + 1 - 3 = 6.
			this._usTurn.text = (SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[skillid].cost + 1 - skilllevel).ToString();
		}
		else
		{
			this._usName.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill");
			this._usInfo.text = string.Empty;
			this._usCurLv.text = string.Empty;
			this._usMaxLv.text = string.Empty;
			this._usTurn.gameObject.SetActive(false);
			this._usTurn.text = string.Empty;
		}
	}

	private void setDiverProfileMessage(string pfmsg, string voice, string illust)
	{
		// Concatenating with string.Empty turns null into "". Each title is then shown only when
		// its text is non-empty.
		this._pfInfo.text = string.Empty + pfmsg;
		this._pfIllust.text = string.Empty + illust;
		this._pfVoice.text = string.Empty + voice;
		this._pfInfoTitle.gameObject.SetActive(!string.IsNullOrEmpty(this._pfInfo.text));
		this._pfIllustTitle.gameObject.SetActive(!string.IsNullOrEmpty(this._pfIllust.text));
		this._pfVoiceTitle.gameObject.SetActive(!string.IsNullOrEmpty(this._pfVoice.text));
	}

	private void setDiverProfileWiki(int diverid)
	{
		// Hides the wiki button whenever it is assigned. The diver id is not used.
		if (this._btnWiki)
		{
			this._btnWiki.gameObject.SetActive(false);
		}
	}

	public void playVoice()
	{
		string soundType = string.Format("voice_diver_{0}_profile", this._dProfile.diver_id);
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		// Picks a random slot in [0, voice_list.Count), matching the slots loaded in
		// setDiverSound. The voice button is hidden when that list is empty.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(UnityEngine.Random.Range(0, this._dProfile.voice_list.Count), soundType);
	}

	public void playBGM()
	{
		// int.Parse throws FormatException if bgm is not a number.
		int bgm = int.Parse(this._dProfile.bgm);
		// The current BGM index is captured before switching, so the completion callback can go
		// back to it.
		int bI = SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgm, delegate()
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bI, 30);
		});
	}

	public void hideLock()
	{
		this._objLock.SetActive(false);
		this._objUnlock.SetActive(false);
	}

	public void setLock()
	{
		// Flips the flag in the profile and writes it to the SaveData.DiverInfo found by inventory
		// id, then refreshes the icons.
		this._dProfile.isLock = !this._dProfile.isLock;
		SaveData.DiverInfo diverInfoDiverInventoryId = SaveData.GetDiverInfoDiverInventoryId(this._dProfile.diver_inventoryid);
		diverInfoDiverInventoryId.bLock = this._dProfile.isLock;
		this.setDiverLock(this._dProfile.isLock);
	}

	public void onButtonPowerup()
	{
		// The chosen diver and the return menu are passed through static fields on
		// MenuPowerUpRoot. They are set before the menu changes.
		MenuPowerUpRoot.BaseDiverIndex = SaveData.DiverInventoryIDToIndex(this._dProfile.diver_inventoryid);
		MenuPowerUpRoot.BaseDiverIndexPrevMenu = this._backMenuID;
		Menu.MenuSubRoot.ClosePopup();
		Menu.MenuSubRoot.ChangeMenu(2, false, 20, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void onButtonEvolve()
	{
		MenuEvolveRoot.BaseDiverIndex = SaveData.DiverInventoryIDToIndex(this._dProfile.diver_inventoryid);
		MenuEvolveRoot.BaseDiverIndexPrevMenu = this._backMenuID;
		Menu.MenuSubRoot.ClosePopup();
		Menu.MenuSubRoot.ChangeMenu(12, false, 20, null);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void onButtonPromoteCountReset()
	{
		// Side scrolling is disabled while the confirm popup is open. onPromoteResetYes and
		// onPromoteResetNo turn it back on.
		GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().DisableScroll();
		MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small", true);
		MenuUtil.LabelText(base.gameObject, "pos/common_popup_2btn_small/pos/txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "diver_param_reset_txt"), this._dProfile.param_promote_reset_count), false);
		// The active Yes button is shown only when GiftPoint plus BuyPoint covers the reset cost.
		// Otherwise its disabled variant is shown.
		if (SaveData.Data.GiftPoint + SaveData.Data.BuyPoint >= this._dProfile.param_promote_reset_count)
		{
			MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small/pos/btn_yes_dis", false);
			MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small/pos/btn_yes", true);
		}
		else
		{
			MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small/pos/btn_yes_dis", true);
			MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small/pos/btn_yes", false);
		}
		// The popup's Yes and No buttons are found by path under this object and wired to the
		// reset handlers.
		ButtonObject buttonObject = base.gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_yes").GetComponent<ButtonObject>();
		if (buttonObject != null)
		{
			buttonObject.callBack = new ButtonObject.callbackButton(this.onPromoteResetYes);
		}
		buttonObject = base.gameObject.transform.Find("pos/common_popup_2btn_small/pos/btn_no").GetComponent<ButtonObject>();
		if (buttonObject != null)
		{
			buttonObject.callBack += new ButtonObject.callbackButton(this.onPromoteResetNo);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void closePopup()
	{
		// From here on, back presses on the cancel button do nothing.
		this._btnCancel.callBack = new ButtonObject.callbackButton(this.ignoreCancel);
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		// Replays the currently playing BGM index with 30 as its second argument. closePopup,
		// onButtonYes and onButtonCancel all do this before closing.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex(), 30);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		if (this.callBack != null)
		{
			this.callBack(0, this.callBackParam);
		}
		else
		{
			Menu.MenuSubRoot.ClosePopup();
		}
	}

	public void onButtonYes()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex(), 30);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		// With no callBack set, only the sounds run and the window stays open.
		if (this.callBack != null)
		{
			this.callBack(0, 1);
		}
	}

	public void onButtonCancel()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.StopVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex(), 30);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		if (this.callBack != null)
		{
			this.callBack(0, 0);
		}
		else
		{
			Menu.MenuSubRoot.ClosePopup();
		}
	}

	/// <summary>
	/// Shared handler for the one- and two-button layouts. param 0 (Close or No) restores sound and
	/// reports callBackParam; param 1 (Yes) reports it negated, so callBackParam 4 arrives as -4.
	/// With no callBack, idx goes to EventManager.Touch.
	/// </summary>
	public void selectCallback(int idx, int param)
	{
		int playingBGMIndex = SingletonMonoBehaviour<SoundManager>.Instance.GetPlayingBGMIndex();
		if (param == 0)
		{
			if (this.callBack != null)
			{
				// Voices are reset only when no menu move is in progress.
				if (Menu.MenuSubRoot != null && !Menu.MenuSubRoot.IsMoveMenu())
				{
					SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playingBGMIndex, 30);
				this.callBack(idx, this.callBackParam);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
		}
		else if (param == 1 && this.callBack != null)
		{
			this.callBack(idx, -this.callBackParam);
		}
		if (this.callBack == null)
		{
			SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		}
	}

	public void hideSound()
	{
		this._objVoice.SetActive(false);
		this._objBGM.SetActive(false);
	}

	public void showNew()
	{
		this._newObj.SetActive(true);
	}

	public void setButtomProfileActive(bool isActive)
	{
		this._profileObj.SetActive(isActive);
	}

	public void hideDiverComment()
	{
		this._diverMessage.gameObject.SetActive(false);
	}

	public void showSkillInherit()
	{
		this._inheritObj.SetActive(true);
	}

	public void showDiverMask()
	{
		this._diverMaskObj.SetActive(true);
	}

	/// <summary>
	/// Replaces the cancel button and profile section with a single close button that reports param
	/// 0 through selectCallback.
	/// </summary>
	public void setOneButton()
	{
		this._btnCancel.gameObject.SetActive(false);
		this._profileObj.SetActive(false);
		this._oneBtnObj.SetActive(true);
		this._btnClose.callBack = new ButtonObject.callbackButton(this.selectCallback);
		this._btnClose.callBackParam = 0;
		this._btnClose.enableBack();
	}

	/// <summary>
	/// No reports param 0 and Yes reports param 1. Only No gets enableBack.
	/// </summary>
	public void setTwoButtons()
	{
		this._btnCancel.gameObject.SetActive(false);
		this._profileObj.SetActive(false);
		this._twoBtnObj.SetActive(true);
		this._btnNo.callBack = new ButtonObject.callbackButton(this.selectCallback);
		this._btnNo.callBackParam = 0;
		this._btnNo.enableBack();
		this._btnYes.callBack = new ButtonObject.callbackButton(this.selectCallback);
		this._btnYes.callBackParam = 1;
	}

	/// <summary>
	/// Hides the footer and shows the connecting overlay. It then sends the reset request and polls
	/// IsBusy once per frame until it clears. Finally it swaps the confirm popup for an OK popup
	/// whose button calls onPromoteResetDone.
	/// </summary>
	private IEnumerator resetParamPromoteCount()
	{
		Menu.Instance.ActiveFooter(false);
		MenuUtil.Active(base.gameObject, "pos/connect_root", true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_PARAMETER_RESET, this._dProfile.diver_inventoryid);
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}
		MenuUtil.Active(base.gameObject, "pos/connect_root", false);
		MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small", false);
		MenuUtil.Active(base.gameObject, "pos/common_popup_okbtn_small", true);
		ButtonObject button = base.gameObject.transform.Find("pos/common_popup_okbtn_small/pos/btn_yes").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBack = new ButtonObject.callbackButton(this.onPromoteResetDone);
		}
		yield break;
	}

	private void onCancelBack(int _, int __)
	{
		EventDelegate.Execute(this._btnCancel.GetComponent<UIButton>().onClick);
	}

	private void onPromoteResetYes(int btnParam, int btnType)
	{
		GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
		// Starts the reset only when GiftPoint plus BuyPoint is above zero.
		if (SaveData.Data.GiftPoint + SaveData.Data.BuyPoint > 0)
		{
			base.StartCoroutine("resetParamPromoteCount");
		}
	}

	private void onPromoteResetNo(int btnParam, int btnType)
	{
		GameObject.Find("menu_sub_root/scroll_side").GetComponent<DiverProfileScroller>().EnableScroll();
		MenuUtil.Active(base.gameObject, "pos/common_popup_2btn_small", false);
	}

	private void ignoreCancel(int _, int __)
	{
	}

	/// <summary>
	/// Hides the OK popup and brings the footer back, which undoes resetParamPromoteCount.
	/// </summary>
	private void onPromoteResetDone(int btnParam, int btnType)
	{
		MenuUtil.Active(base.gameObject, "pos/common_popup_okbtn_small", false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.Instance.ActiveFooter(true);
		// Without a callBack the window closes itself, as closePopup does.
		if (this.callBack != null)
		{
			this.callBack(0, 0);
		}
		else
		{
			Menu.MenuSubRoot.ClosePopup();
		}
	}

	/// <summary>
	/// Signature used by callBack. Its second argument carries callBackParam, 0, 1 or a negated
	/// param, depending on the caller.
	/// </summary>
	public delegate void callbackProfile(int idx, int param);
}
