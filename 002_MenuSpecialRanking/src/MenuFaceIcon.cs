using System.Collections.Generic;
using UnityEngine;

// A diver tile of the list face icon prefab: face, element and rarity frames, a sub label that
// follows the list's sort, and corner marks switched by one index space (3 new, 4 party, 5 grey
// mask, 7 "x", 8 bonus badge, 19 lock). The enums below are names for those indices.
public class MenuFaceIcon : MonoBehaviour
{
	public enum ONLY_VIEW_ID
	{
		FACE_ICON_FLAG_NEW = 3,
		FACE_ICON_FLAG_PARTY = 4,
		FACE_ICON_FLAG_ERROR = 5,
		FACE_ICON_FLAG_KIND_SELECT = 7,
		FACE_ICON_FLAG_BONUS_BADGE = 8,
		FACE_ICON_FLAG_LOCK = 19,
	}

	public enum CORNER_TYPE
	{
		TYPE_NRW = 3,
		TYPE_PARTY = 4,
		TYPE_BLACK = 5,
		TYPE_LOCK = 19,
	}

	public enum Elements
	{
		NEW = 3,
		PARTY = 4,
		UNABLE = 5,
		LOCK = 19,
	}

	static readonly Dictionary<int, string> flagNames = new Dictionary<int, string> {
		{(int)ONLY_VIEW_ID.FACE_ICON_FLAG_NEW, "icon_new"}, {(int)ONLY_VIEW_ID.FACE_ICON_FLAG_PARTY, "icon_party"}, {(int)ONLY_VIEW_ID.FACE_ICON_FLAG_ERROR, "mask"}, {(int)ONLY_VIEW_ID.FACE_ICON_FLAG_KIND_SELECT, "banner_peke"}, {(int)ONLY_VIEW_ID.FACE_ICON_FLAG_BONUS_BADGE, "badge_bonus"}, {(int)ONLY_VIEW_ID.FACE_ICON_FLAG_LOCK, "icon_lock"},
	};

	// Frame names by rarity 0-5: N bronze, silver, gold; R platinum, black, titanium.
	static readonly string[] rareSuffixes = { "bronze", "silver", "gold", "platinum", "black", "titanium" };

	// Inventory index of the diver shown; list screens find their diver by it.
	public int DiverFindIndex { get; set; }
	public int DiverID { get; private set; }

	private SaveData.DiverInfo info;
	private int level = 1;
	private int sortType;
	private int galleryNumber;

	public static string GetFaceIconRareSuffix(int rarity)
	{
		return rareSuffixes[Mathf.Clamp(rarity, 0, rareSuffixes.Length - 1)];
	}

	public void Position(Vector3 pos)
	{
		transform.localPosition = pos;
	}

	// An owned diver by inventory index; index 0 is the blank "remove" tile.
	public void SetFaceIconUserID(int diverIndex)
	{
		info = diverIndex > 0 ? SaveData.GetDiverInfoIndex(diverIndex) : null;
		DiverID = info != null ? info.DiverID : 0;
		level = info != null ? info.Level : 1;
		ResetDisp();
	}

	public void SetFaceIconDiverID(int diverID)
	{
		SetFaceIcon(diverID, 1);
	}

	public void SetEvolveFaceIcon(int diverID)
	{
		SetFaceIcon(diverID, 1);
	}

	public void SetFaceIcon(int diverID, int level)
	{
		info = null;
		DiverID = diverID;
		this.level = level;
		ResetDisp();
	}

	public void SetGalleryNumber(int number)
	{
		galleryNumber = number;
		ResetDisp();
	}

	public void ChangeSubDispSortID(int sortType)
	{
		this.sortType = sortType;
		ResetDisp();
	}

	public void SetActive(ONLY_VIEW_ID id, bool on)
	{
		SetActive((int)id, on);
	}

	public void SetActive(CORNER_TYPE id, bool on)
	{
		SetActive((int)id, on);
	}

	public void SetActive(int flag, bool on)
	{
		MenuUtil.Active(gameObject, flagNames[flag], on);
	}

	public void DisableSubject()
	{
		MenuUtil.Active(gameObject, "sub_txt", false);
	}

	public void DisableOverDive()
	{
		MenuUtil.Active(gameObject, "overlap_count", false);
	}

	// Draws the face, frames and labels of the diver set last.
	public void ResetDisp()
	{
		Dictionary<int, DiversData.DiverData> sets = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets;
		bool show = sets.ContainsKey(DiverID);
		MenuUtil.Active(gameObject, "faceicon", show);
		MenuUtil.Active(gameObject, "rare_frame", show);
		MenuUtil.Active(gameObject, "atb_icon", show);
		if (!show) {
			MenuUtil.LabelText(gameObject, "sub_txt", string.Empty);
			MenuUtil.Active(gameObject, "overlap_count", false);
			return;
		}
		DiversData.DiverData data = sets[DiverID];
		string element = ElementUtil.Suffix((ELEMENT)data.attribution);
		MenuUtil.TextureASync(gameObject, "faceicon", "chF_" + string.Format("{0:D4}", data.image_id), null, ".png");
		MenuUtil.SpriteName(gameObject, "icon_mat", "party_faceicon_frame_" + element);
		MenuUtil.SpriteName(gameObject, "atb_icon", "atb_icon_48_" + element);
		MenuUtil.SpriteName(gameObject, "rare_frame", "party_faceicon_frame_" + GetFaceIconRareSuffix(data.rarity));
		MenuUtil.LabelText(gameObject, "sub_txt", subText());
		int overlap = info != null ? info.overlap_count : 0;
		MenuUtil.Active(gameObject, "overlap_count", overlap > 0);
		MenuUtil.LabelText(gameObject, "overlap_count", "+" + overlap);
	}

	private string subText()
	{
		if (galleryNumber > 0) {
			return "No." + galleryNumber;
		}
		if (info == null) {
			return "Lv." + level;
		}
		switch ((SORT_TYPE)sortType) {
		case SORT_TYPE.HP:		return info.hp.ToString();
		case SORT_TYPE.ATK:		return info.atk.ToString();
		case SORT_TYPE.HEAL:	return info.heal.ToString();
		case SORT_TYPE.OVERDIVE:	return "+" + info.overlap_count;
		default:				return "Lv." + info.Level;
		}
	}
}
