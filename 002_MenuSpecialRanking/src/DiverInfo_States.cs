/*
 * Shows an entry's HP, attack and heal numbers. Each setter writes its own label, leaving it blank
 * when the value is not positive, and setDefault blanks all three.
 */
using UnityEngine;
using Gallerex.Sdk.Manager;
using Gallerex.GeneralUtil;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Extensions;

/// <summary>
/// ダイバースクロールリストのアイテムの、「ステータス 各値」
/// </summary>
public class DiverInfo_States : MonoBehaviour
{
	[SerializeField]
	private GameObject _statesObject;
	[SerializeField]
	private UILabel _hpLabel;
	[SerializeField]
	private UILabel _atkLabel;
	[SerializeField]
	private UILabel _healLabel;

	/// <summary>
	/// 初期化
	/// </summary>
	public void setDefault()
	{
		setHP();
		setAtk();
		setHeal();
	}


	public void setHP(int hp = 0)
	{
		// A zero or negative value shows an empty label rather than "0", so an empty entry
		// displays no numbers.
		_hpLabel.text = 0 < hp ? hp.ToString() : string.Empty;
	}

	public void setAtk(int atk = 0)
	{
		_atkLabel.text = 0 < atk ? atk.ToString() : string.Empty;
	}

	public void setHeal(int heal = 0)
	{
		_healLabel.text = 0 < heal ? heal.ToString() : string.Empty;
	}

	public void setActive(bool flag)
	{
		_statesObject.SetActive(flag);
	}
}
