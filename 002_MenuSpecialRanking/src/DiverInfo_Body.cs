/*
 * Renders the body of one diver list entry: the face texture, the rarity, attribute and master
 * frames, the element icons, and the level and overdive counters. Each sprite or label text is
 * built by filling a format pattern attached to an ImagePath value with a suffix or number. Awake
 * runs setDefault, so every widget starts in its empty state before a caller supplies real values
 * through the individual setters.
 */
using UnityEngine;
using Gallerex.Sdk.Manager;
using Gallerex.GeneralUtil;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Extensions;

/// <summary>
/// ダイバースクロールリストのアイテム（ ダイバー情報 「キャラ画像・各ステータス・属性アイコン」、各種フレームなど ）
/// </summary>
public class DiverInfo_Body : MonoBehaviour
{
	/// <summary>
	/// 追加画像パス
	/// </summary>
	private enum ImagePath
	{
		/// <summary>
		/// マットカラー
		/// </summary>
		[AliasAttribute("party_faceicon_longframe_{0}")]
		MatColor,
		/// <summary>
		/// 顔画像
		/// </summary>
		[AliasAttribute("chF_{0:D4}")]
		Face,
		/// <summary>
		/// 属性フレーム
		/// </summary>
		[AliasAttribute("atb_frame_{0}")]
		AttrFrame,
		/// <summary>
		/// レアフレーム
		/// </summary>
		[AliasAttribute("party_faceicon_frame_{0}")]
		RareFrame,
		/// <summary>
		/// マスターフレーム
		/// </summary>
		[AliasAttribute("ranking_frame_{0:D2}")]
		MasterFrame,
		/// <summary>
		/// 属性
		/// </summary>
		[AliasAttribute("atb_icon_48_{0}")]
		Element,
		/// <summary>
		/// レベル
		/// </summary>
		[AliasAttribute("Lv.{0}")]
		Level,
	};

	private const string _defaultStr = "x";

	[SerializeField]
	private GameObject _bodyObject;
	[SerializeField]
	private GameObject _matObject;
	[SerializeField]
	private UISprite _matColorSprite;
	[SerializeField]
	private GameObject _faceIconObject;
	[SerializeField]
	private UISprite _attrFrameSprite;
	[SerializeField]
	private UISprite _rarityFrameSprite;
	[SerializeField]
	private UISprite _masterFrameSprite;
	[SerializeField]
	private UISprite _mainElementSprite;
	[SerializeField]
	private UISprite _subElementSprite;
	[SerializeField]
	private UILabel _overdiveLabel;
	[SerializeField]
	private GameObject _overdiveObject;
	[SerializeField]
	private GameObject _overdiveMaxObject;
	[SerializeField]
	private GameObject _levelObject;
	[SerializeField]
	private UILabel _levelLabel;

	/// <summary>
	/// Holds the last requested face id. The load callback reads this field when it runs, not the
	/// argument captured at call time, so it formats whatever id was set most recently.
	/// </summary>
	private int imageId;

	void Awake()
	{
		setDefault();
	}


	/// <summary>
	/// 初期値をセット
	/// </summary>
	public void setDefault(int ele = (int)ELEMENT.NONE)
	{
		// Calls every setter with its default arguments. Only ele is passed through, as the main
		// element; the sub element stays at -1.
		setFaceIcon();
		setRarity();
		setAttribute(ele);
		setLevel();
		setOverdive();
		setMaster();
	}

	/// <summary>
	/// 顔画像をセット
	/// </summary>
	public void setFaceIcon(int img = 0)
	{
		// The face object is optional. When it is absent, no load is started and imageId is left
		// unchanged.
		if (null != _faceIconObject)
		{
			this.imageId = img;
			var texture = _faceIconObject.GetComponent<UITexture>();
			// For example, img 12 with the pattern "chF_{0:D4}" requests "chF_0012". The load
			// completes through the callback, which looks the texture up by the same name and
			// keeps the current texture if the lookup returns null.
			GameResourceManager.Instance.LoadTexture(string.Format(DiverInfo_Body.ImagePath.Face.GetAlias(), imageId), () =>
			{
				if (texture)
					texture.mainTexture = GameResourceManager.Instance.Texture(string.Format(DiverInfo_Body.ImagePath.Face.GetAlias(), imageId)) ?? texture.mainTexture;
			});
		}
	}


	public void setRarity(int rarity = 0)
	{
		// The rarity is turned into a name suffix by MenuFaceIcon.GetFaceIconRareSuffix and
		// inserted into the rare frame pattern.
		_rarityFrameSprite.spriteName = string.Format(DiverInfo_Body.ImagePath.RareFrame.GetAlias(), MenuFaceIcon.GetFaceIconRareSuffix(rarity));
	}
	public void setAttribute(int main = -1, int sub = -1)
	{
		string mainSuffix = ElementUtil.Suffix((ELEMENT)main);
		string subSuffix = ElementUtil.Suffix((ELEMENT)sub);
		// The mat colour, the attribute frame and the main icon all use the main element's suffix.
		// Only the sub icon uses the sub suffix.
		_matColorSprite.spriteName = string.Format(DiverInfo_Body.ImagePath.MatColor.GetAlias(), mainSuffix);
		_attrFrameSprite.spriteName = string.Format(DiverInfo_Body.ImagePath.AttrFrame.GetAlias(), mainSuffix);
		_mainElementSprite.spriteName = string.Format(DiverInfo_Body.ImagePath.Element.GetAlias(), mainSuffix);
		_subElementSprite.spriteName = string.Format(DiverInfo_Body.ImagePath.Element.GetAlias(), subSuffix);
		// When a sub element is present, the main icon is filled only to half. Otherwise it is
		// drawn in full.
		if (sub != (int)ELEMENT.NONE)
		{
			_mainElementSprite.fillAmount = 0.5f;
		}
		else
		{
			_mainElementSprite.fillAmount = 1f;
		}
	}
	public void setOverdive(int over = 0)
	{
		// A value of 0 or less hides both overdive objects. Values 1 to 98 show the number, and 99
		// or more shows the max object instead. For example, 45 shows "45" and 120 shows the max
		// badge.
		if (0 < over)
		{
			if (99 <= over)
			{
				_overdiveObject.SetActive(false);
				_overdiveMaxObject.SetActive(true);
			}
			else
			{
				_overdiveObject.SetActive(true);
				_overdiveLabel.text = over.ToString();
				_overdiveMaxObject.SetActive(false);
			}
		}
		else
		{
			_overdiveObject.SetActive(false);
			_overdiveMaxObject.SetActive(false);
		}
	}
	public void setLevel(int level = 0)
	{
		// A level of 0 or less hides the level object. Otherwise it is formatted with "Lv.{0}", so
		// 30 becomes "Lv.30".
		if (0 < level)
		{
			_levelObject.SetActive(true);
			_levelLabel.text = string.Format(DiverInfo_Body.ImagePath.Level.GetAlias(), level.ToString());
		}
		else
		{
			_levelObject.SetActive(false);
		}
	}
	public void setMaster(int master = 0)
	{
		// Maps master into frame tiers: 0 or less gives 0, 1–2 gives 1, 3–6 gives 2, and 7 or more
		// gives 3. For example, 5 gives tier 2, which the pattern "ranking_frame_{0:D2}" turns
		// into "ranking_frame_02".
		int suffix = 6 < master ? 3 : 2 < master ? 2 : 0 < master ? 1 : 0;
		_masterFrameSprite.spriteName = string.Format(DiverInfo_Body.ImagePath.MasterFrame.GetAlias(), suffix);
	}

	/// <summary>
	/// Hides the mat together with the level. MenuDiverInfo.setMiniMode uses this for its compact
	/// layout.
	/// </summary>
	public void hideLevel()
	{
		_matObject.SetActive(false);
		_levelObject.SetActive(false);
	}

	public void setActive(bool flag)
	{
		_bodyObject.SetActive(flag);
	}
}
