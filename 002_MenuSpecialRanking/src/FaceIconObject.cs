using UnityEngine;

/// <summary>
/// バトル中のダイバー顔アイコン (diver/FaceIcon_full)
/// </summary>
public class FaceIconObject : MonoBehaviour
{
	// 長押しとみなす秒数
	const float c_pressTime = 0.5f;

	public int Index;
	public bool GemChargeFlag;
	public bool GemChargeFlagSub;

	bool touched;
	bool pressing;
	float pressStart;

	public void SetFaceIcon(int imageID, int diverID)
	{
		MenuUtil.TextureASync(gameObject, "faceicon", string.Format("chF_{0:D4}", imageID));
	}

	public void Rarity(int rarity)
	{
		MenuUtil.SpriteName(gameObject, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(rarity));
	}

	public void SetElements(ELEMENT element, ELEMENT elementSub)
	{
		MenuUtil.SpriteName(gameObject, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix(element));
		MenuUtil.SpriteName(gameObject, "atb_frame", "atb_frame_" + ElementUtil.Suffix(element));
		MenuUtil.Active(gameObject, "atb_icon_sub", elementSub != ELEMENT.NONE);
		if (elementSub != ELEMENT.NONE) {
			MenuUtil.SpriteName(gameObject, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix(elementSub));
		}
	}

	public void setMaster(int count)
	{
		MenuUtil.Active(gameObject, "master", 0 < count);
		MenuUtil.LabelText(gameObject, "master/label", count.ToString());
	}

	// 残りチャージ数を表示、溜まったら skill_ok
	public void SetSkillChargeCount(int gauge, int gaugeMax)
	{
		MenuUtil.LabelText(gameObject, "skill_count", 0 < gaugeMax ? Mathf.Max(gaugeMax - gauge, 0).ToString() : string.Empty);
		MenuUtil.Active(gameObject, "skill_ok", 0 < gaugeMax && gaugeMax <= gauge);
	}

	public void SetIPFiltering(int imageID, int diverID, bool isFiltering)
	{
		Transform face = transform.Find("faceicon");
		if (!isFiltering) {
			SetFaceIcon(imageID, diverID);
		}
		if (face != null && SingletonMonoBehaviour<GameSystem>.Instance.m_lobi != null) {
			SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.SetIPFiltering(face, diverID, isFiltering);
		}
	}

	// タップされたか (一度読むと消える)
	public bool TouchTest()
	{
		bool ret = touched;
		touched = false;
		return ret;
	}

	// 長押しされたか
	public bool Pressed()
	{
		if (pressing && c_pressTime <= Time.realtimeSinceStartup - pressStart) {
			pressing = false;
			touched = false;
			return true;
		}
		return false;
	}

	// -1:なし 0:リセット 1:メイン 2:サブ 3:両方
	public void TouchIcon(int mode)
	{
		MenuUtil.SetInteger(gameObject, null, "touch", mode);
	}

	public void TouchCancel()
	{
		touched = false;
		pressing = false;
	}

	public void Attack(bool on = true)
	{
		MenuUtil.SetBool(gameObject, null, "attack", on);
	}

	public void GemCharge(bool on)
	{
		MenuUtil.SetBool(gameObject, null, "gem_charge", on);
	}

	public void GemChargeSub(bool on)
	{
		MenuUtil.SetBool(gameObject, null, "gem_charge_sub", on);
	}

	public void LeaderSkillCharge(bool on)
	{
		MenuUtil.SetBool(gameObject, null, "leader_charge", on);
	}

	void OnClick()
	{
		touched = true;
	}

	void OnPress(bool isDown)
	{
		pressing = isDown;
		pressStart = Time.realtimeSinceStartup;
	}
}
