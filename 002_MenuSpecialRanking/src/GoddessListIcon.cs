/*
 * Renders one row of the goddess list. Setup takes a save-data entry and resolves its static
 * record and skill. It then sets the frame color, requests the name and portrait textures and
 * fills the English name and skill labels. The selection marker is shown only when the caller
 * passes isSelected.
 */
using UnityEngine;

public class GoddessListIcon : MonoBehaviour {
	// ネームテクスチャ
	[SerializeField]private UITexture nameUITexture;
	// イメージテクスチャ
	[SerializeField]private UITexture goddessImageUITexture;
	// 枠色
	[SerializeField]private UIWidget goddessColorUIWidget;
	
	// 英語名ラベル
	[SerializeField]private UILabel englishNameUILabel;
	// スキル名ラベル
	[SerializeField]private UILabel skillNameUILabel;
	
	// 選択オブジェクト
	[SerializeField]private GameObject selectGameObject;
	
	void Start(){
	}

	void Update(){

	}
	public void Setup(SaveData.GoddessInfo goddessInfo,bool isSelected){
		
		// The record is keyed by GoddessID and the skill by the record's skill_id, the same
		// pairing GoddessDetail uses.
		GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[goddessInfo.GoddessID];
		GoddessesData.GoddessSkillData goddessSkill = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessSkillSets[goddessData.skill_id];

		// 色反映
		goddessColorUIWidget.color = goddessData.bg_color;
		// テクスチャ
		MenuUtil.TextureASync(base.gameObject,"unlock/megami_name_tex", string.Format("chN_{0:D4}_w", goddessData.image_id),"megami",".png");	
		// The name texture uses the _w variant of chN, while the portrait uses chF with the same
		// zero-padded image id.
		MenuUtil.TextureASync(base.gameObject,"unlock/megami_img", string.Format("chF_{0:D4}", goddessData.image_id),"megami",".png");
		// テキスト
		this.englishNameUILabel.text = goddessData.god_en_name;
		this.skillNameUILabel.text = goddessSkill.skill_name;
		// 選択判定
		this.selectGameObject.SetActive(isSelected);
	
	}
}
