using UnityEngine;
using Gallerex.Sdk.Util;

/// <summary>
/// 敵の表示 (enemy_object プレハブ)
/// </summary>
public class EnemyDispObject : MonoBehaviour
{
	public UITexture Texture;

	public GameObject enemy_object { get { return gameObject; } }

	public void Setup(EnemyObject enemy)
	{
		string name = "chB_" + enemy.ImageID;
		UnitySingleton<GameResourceManager>.Instance.LoadTexture(name, () => {
			Texture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture(name);
		});
		SetElement(enemy.Element);
		SetHitpoint(enemy.Hitpoint, enemy.MaxHitpoint);
	}

	public void SetHitpoint(int hp, int max)
	{
		MenuUtil.Gauge(gameObject, "hp_gauge", 0 < max ? (float)hp / max : 0f);
		MenuUtil.LabelText(gameObject, "hp_label", hp.ToString());
	}

	// ダメージ数字 (負は回復)
	public void Damage(GameObject prefab, int point)
	{
		GameObject go = NGUITools.AddChild(gameObject, prefab);
		MenuUtil.LabelText(go, "dmg_value", Mathf.Abs(point).ToString(), false);
		MenuUtil.SetTrigger(gameObject, null, point < 0 ? "heal" : "damage");
	}

	public void Dead()
	{
		MenuUtil.SetTrigger(gameObject, null, "dead");
	}

	public void StartAttackEffect()
	{
		MenuUtil.SetTrigger(gameObject, null, "attack");
	}

	public void SetTarget(bool on)
	{
		MenuUtil.SetBool(gameObject, null, "target", on);
	}

	public void SetElement(ELEMENT element)
	{
		MenuUtil.SpriteName(gameObject, "element", "atb_icon_48_" + ElementUtil.Suffix(element));
	}

	public void SetElementChangeSprite(ELEMENT from, ELEMENT to)
	{
		MenuUtil.SpriteName(gameObject, "element_change", "atb_icon_48_" + ElementUtil.Suffix(to));
	}

	public void ShowElementChangeAnimation(ELEMENT from, ELEMENT to)
	{
		MenuUtil.SetTrigger(gameObject, "element_change", "start");
	}
}
