/*
 * Fills the goddess detail panel. SetID looks up the goddess record and its skill from
 * RootController's goddess data. SetDetail then requests the name, area and portrait textures
 * asynchronously and fills the profile, skill and level labels. SetID must run first, because
 * SetDetail does nothing while no record is stored.
 */
using UnityEngine;

public class GoddessDetail : MonoBehaviour {

	/// <summary>
	/// Stores the id for the area image and the save-data level lookup. The skill is fetched
	/// through the record's skill_id, so the record and its skill always come from the same
	/// goddess.
	/// </summary>
	public void SetID(int id){
		m_id = id;

		GoddessesData goddessesData = SingletonMonoBehaviour<RootController>.Instance.goddessData;
		m_goddessData = goddessesData.GoddessDataSets[id];
		m_goddessSkill = goddessesData.GoddessSkillSets[m_goddessData.skill_id];
	}

	/// <summary>
	/// The width always comes from RootViewController.fw and only the height is chosen by the
	/// caller; the frame is stretched along x alone.
	/// </summary>
	public void SetResize(int y,float scale){
		m_widget.SetDimensions(RootViewController.fw,y);
		m_frame.localScale = new Vector2(scale, 1);
	}
	
	/// <summary>
	/// Unlike the select button, the cancel button also gets enableBack.
	/// </summary>
	public void SetCancelButton(ButtonObject.callbackButton callback,int param){
		m_cancelButton.callBackParam = param;
		m_cancelButton.callBack = callback;
		m_cancelButton.enableBack();
	}
	public void SetSelectButton(ButtonObject.callbackButton callback,int param){
		m_selectButton.callBackParam = param;
		m_selectButton.callBack = callback;
	}

	public void SetDetail(){
		if (m_goddessData == null) {
			return;
		}

		SetName ();
		SetArea ();
		SetCharacter ();
		SetText ();
	}
	void SetName(){
		// D4 zero-pads to four digits, so image_id 7 gives chN_0007. The name and portrait use
		// image_id, while the area image uses the goddess id itself.
		string imageName = string.Format ("chN_{0:D4}", m_goddessData.image_id);
		MenuUtil.TextureASync (m_goddessName,string.Empty,imageName,"megami",".png");
	}
	void SetArea(){
		string imageName = string.Format ("bg_area_{0:D4}", m_id);
		if (m_id == 13) {//STELLAだけ特殊処理(漁村なので)
			imageName = string.Format ("bg_area_{0:D4}_b", m_id);
		}
		MenuUtil.TextureASync (m_area,string.Empty,imageName,"areamap",".png");
	}
	void SetCharacter(){
		Vector2 offset = new Vector2 (m_goddessData.menu_offsetX, m_goddessData.menu_offsetY);
		m_characterImage.localPosition = offset;
		string imageName = string.Format ("evB_{0:D4}", m_goddessData.image_id);
		MenuUtil.TextureASync (m_characterImage.gameObject,string.Empty,imageName,"megami",".png");
	}
	void SetText(){
		m_profile.text = m_goddessData.god_info;
		m_skillText.text = m_goddessSkill.skill_name;
		m_skillInfo.text = m_goddessSkill.skill_info_text;
		// The level shown is the goddess's level from save data, not a value from the skill
		// record.
		m_skillLevel.text =SaveData.GetGoddessInfo(m_id).Level.ToString();
	}
	//----
	
	[SerializeField]
	private UIWidget m_widget;

	[SerializeField]
	private Transform m_frame;
	//名前枠
	[SerializeField]
	private GameObject m_goddessName;
	//背景枠
	[SerializeField]
	private GameObject m_area;
	//プロフィール枠
	[SerializeField]
	private Transform m_characterImage;
	//プロフィール枠
	[SerializeField]
	private UILabel m_profile;
	//アクション枠
	[SerializeField]
	private UILabel m_skillText;
	//アクション説明枠
	[SerializeField]
	private UILabel m_skillInfo;
	//レベル枠
	[SerializeField]
	private UILabel m_skillLevel;

	[SerializeField]
	private ButtonObject m_cancelButton;

	[SerializeField]
	private ButtonObject m_selectButton;
	
	private int m_id;
	private GoddessesData.GoddessData m_goddessData;
	private GoddessesData.GoddessSkillData m_goddessSkill;
}
