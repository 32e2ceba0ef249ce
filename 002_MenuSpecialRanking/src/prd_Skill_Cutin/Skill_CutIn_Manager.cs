/*
 * Drives the cut-in animations for leader, goddess, enemy and diver skills, plus combo pop-ups,
 * through one Animator. Each Start method fills its labels and textures, sets animator parameters
 * and fires a trigger. Diver cut-ins hand the element styling to DiverAllRoot, and the character
 * transforms are passed to the LobiWrapper's SetIPFiltering together with its current recording
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using prd_Skill_Cutin;

public class prd_Skill_CutIn : MonoBehaviour
{
	[SerializeField]
	UITexture					leaderSkillCharacterUITexture;
	[SerializeField]
	UILabel						leaderSkillNameUILabel;
	[SerializeField]
	UILabel						leaderSkillEfficacyUILabel;

	[SerializeField]
	UITexture					goddessImageUITexture;
	[SerializeField]
	UILabel						goddessSkillNameUILabel;

	[SerializeField]
	UILabel						enemySkillNameUILabel;

	[SerializeField]
	DiverAllRoot				diverAllRoot;

	[SerializeField]
	GameObject					comboCutInPrefab;
	[SerializeField]
	GameObject					comboCutInRootGameObject;

	/// <summary>
	/// Start fetches this from the same GameObject, so the Start*CutIn methods that use it rely on
	/// Start having run first.
	/// </summary>
	Animator					animator;

	void Start()
	{
		this.animator = base.GetComponent<Animator>();
	}

	void Update()
	{
	}

	public void StartLeaderSkillCutIn(bool leader, ELEMENT skillElement, Texture leaderDiverFaceImage, string name, string efficacy, int diverId)
	{
		this.leaderSkillCharacterUITexture.mainTexture	= leaderDiverFaceImage;
		this.leaderSkillNameUILabel.text				= name;
		this.leaderSkillEfficacyUILabel.text			= efficacy;

		// The element's enum value is stored as the ls_atr integer before the player or friend
		// trigger fires.
		this.animator.SetInteger("ls_atr", (int)skillElement);
		this.animator.SetTrigger((leader == true) ? "ls_player" : "ls_friend");

		LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;

		lobi.SetIPFiltering(this.leaderSkillCharacterUITexture.transform, diverId, lobi.isRecording);
	}

	public void StartGoddessSkillCutIn(Texture goddessFaceImage, string skillName)
	{
		this.goddessSkillNameUILabel.text = skillName;
		this.goddessImageUITexture.mainTexture = goddessFaceImage;

		this.animator.SetTrigger("goddess_play");		
	}

	public void StartEnemySkillCutIn(string skillName)
	{
		this.enemySkillNameUILabel.text = skillName;

		this.animator.SetTrigger("enemy_skill");
	}

	public void StartDiverSkillCutIn(ELEMENT diverElement, string skillName, Texture diverImage, int diverId)
	{
		// diverId indexes DiverSets directly. The same entry supplies the vertical cut-in offset
		// and the number of skill voices.
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId];
		this.diverAllRoot.SetupCutIn(diverElement, skillName, diverImage, new Vector2(0f, diverData.offset_skill_cutin_h), diverId);

		// Random.Range with int arguments excludes the upper bound, so with three voices the index
		// is 0, 1 or 2.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(UnityEngine.Random.Range(0, diverData.voice_skill.Count), string.Format("voice_diver_{0}_skill", diverId));
		this.animator.SetTrigger("d_skill_play");
	}

	//----

	public void StartComboCutIn(float comboValue)
	{
		// Each call adds a new prefab instance under the root and copies the prefab's layer onto
		// it.
		var go = NGUITools.AddChild(this.comboCutInRootGameObject, this.comboCutInPrefab);
		MenuUtil.SetLayer(go, this.comboCutInPrefab.layer);
		var prdCombo = go.GetComponent<prd_combo>();
		prdCombo.SetComboRate(comboValue);
	}
}

namespace prd_Skill_Cutin
{
	public class DiverAllRoot : MonoBehaviour
	{
		[SerializeField]
		UITexture						characterUITexture;
		[SerializeField]
		Transform						characterTransform;
		[SerializeField]
		UILabel							skillNameUILabel;
		[SerializeField]
		UISprite						backgroundMatUISprite;
		[SerializeField]
		UISprite						lowLineUISprite;
		[SerializeField]
		UITexture						lowLineAddUITexture;
		[SerializeField]
		UISprite						topLineUISprite;
		[SerializeField]
		UITexture						topLineAddUITexture;
		[SerializeField]
		UISprite						skillnameMatUISprite;

		[SerializeField]
		List<GameObject>				starParticleList;
		[SerializeField]
		List<GameObject>				lineParticleList;

		[SerializeField]
		List<Color>						backgroundMatColorList;
		[SerializeField]
		List<Color>						lineColorList;
		[SerializeField]
		List<Color>						lineAddColorList;
		[SerializeField]
		List<Color>						skillnameMatColorList;

		public void SetupCutIn(ELEMENT diverElement, string skillName, Texture diverImage, Vector2 diverSkillOffsetVector, int diverId)
		{
			this.characterUITexture.mainTexture	= diverImage;
			this.skillNameUILabel.text			= skillName;
			this.characterTransform.localPosition = diverSkillOffsetVector;

			// The element's enum value indexes all six lists below, so each list needs an entry at
			// every element value that reaches this method.
			int index = (int)diverElement;

			// This method turns the particles for the element on and never turns any off.
			this.starParticleList[index].SetActive(true);
			this.lineParticleList[index].SetActive(true);

			this.backgroundMatUISprite.color = this.backgroundMatColorList[index];
			// The low and top lines use the same two colour lists.
			this.lowLineUISprite.color = this.lineColorList[index];
			this.lowLineAddUITexture.color = this.lineAddColorList[index];
			this.topLineUISprite.color = this.lineColorList[index];
			this.topLineAddUITexture.color = this.lineAddColorList[index];
			this.skillnameMatUISprite.color = this.skillnameMatColorList[index];

			LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;

			lobi.SetIPFiltering(this.characterUITexture.transform, diverId, lobi.isRecording);
		}
	}
}
