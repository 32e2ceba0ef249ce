/*
 * Drives one row of a friend list screen. Awake caches the row's "base" node and loads a user-info
 * popup prefab. initWithFriendInfo then fills the row from a FriendInfo, spawning a mini diver
 * icon and tinting the row by the diver's element. setFriendButton picks which action buttons show
 * for the page type. setParent must run before onSelect, because onSelect sends a message to the
 * popup window that setParent finds or creates. A separate set of serialized objects tracks an
 * assent/reject choice for the row.
 */
using UnityEngine;

public class MenuFriendList : MonoBehaviour {

	#region temp code

	static readonly string prefab_diver = "menu/menu_diver/diver_info";

	#endregion temp code

	/// <summary>
	/// These values arrive as plain ints in setFriendButton, and Search shares its branch with any
	/// unrecognised value.
	/// </summary>
	enum PageType {
		Friend = 1000,
		Request = 2000,
		Search = 3000
	}

	private SaveData.DiverInfo dInfo;
	private SaveData.FriendInfo fInfo;
	private DiversData.DiverData dData;
	private GameObject map_user_info;
	private GameObject map_user_window;
	private GameObject root;
	private GameObject parent;
	/// <summary>
	/// Holds the last page type passed to setFriendButton, and is 0 until that call.
	/// </summary>
	private int index;

	void Awake() {
		root = transform.FindChild("base").gameObject;
		parent = null;

		// Empty placeholders until initWithFriendInfo replaces all three.
		dInfo = new SaveData.DiverInfo();
		fInfo = new SaveData.FriendInfo();
		dData = new DiversData.DiverData();

		map_user_info = Resources.Load("menu/menu_stage_info/popup_user_info") as GameObject;
		map_user_window = null;

		index = 0;
	}

	public void initWithFriendInfo(SaveData.FriendInfo info) {
		// data
		fInfo = info;
		dInfo = SaveData.GetFriendInfoToDiverInfo(info);
		// The diver's base data is looked up by DiverID. setStates and the colour calls below
		// depend on it for the element attribute and skill id.
		dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

		// generate diver
		GameObject dob = NGUITools.AddChild(gameObject.transform.FindChild("base/diver_icon/pos").gameObject, Resources.Load(prefab_diver) as GameObject);
		dob.SendMessage("initWithDiverInfo", dInfo);
		dob.SendMessage("setMiniMode");
		dob.SendMessage("showStarLeft", true);
		// The master frame is set only for a positive count, so a count of 0 keeps the icon's
		// default frame.
		if (0 < info.MasterCnt) {
			dob.SendMessage("setFrameMaster", info.MasterCnt);
		}

		// set status
		MenuUtil.SpriteName(root, "grade", string.Format("grade_{0:00}", info.GradeLevel));
		MenuUtil.WidgetColor(root, "background", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "states/bg", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "name", SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor(dData.attribution));
		MenuUtil.LabelText(root, "name/txt", info.UserName);
		MenuUtil.LabelText(root, "info/rank", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_rank_title"), info.Rank));
		string date = SingletonMonoBehaviour<ServerClient>.Instance.GetLastPlayString(info.PlayTime);
		MenuUtil.LabelText(root, "info/lastplay", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_last_play"), date));

		// setStates reads dInfo and dData, so it has to come after both are assigned above.
		setStates();
	}

	void setStates() {
		MenuUtil.LabelText(root, "states/level/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_level"), dInfo.Level));
		SkillsData.SkillData sdata = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[dData.skill_id];
		// Shows the current skill level beside the max_lv of the skill that dData.skill_id points
		// to.
		MenuUtil.LabelText(root, "states/skilllevel/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_skilllevel"), dInfo.SkillLevel, sdata.max_lv));
		MenuUtil.LabelText(root, "states/hp/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_hp"), dInfo.hp));
		MenuUtil.LabelText(root, "states/atk/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_atk"), dInfo.atk));
		MenuUtil.LabelText(root, "states/heal/main", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_heal"), dInfo.heal));
	}

	public void setFBInfo (MenuFacebookAPI.FBFriendInfo fbinfo) {
		// The badge appears only when Facebook data is given. The icon is requested only when the
		// stored friend also has a FaceBookListID, using a filename built from the picture URL and
		// the URL itself.
		if (fbinfo != null) {
			MenuUtil.Active(root, "name/fb", true);
			
			if (fInfo.FaceBookListID != null) {
				string filename = MenuFacebookAPI.GetFacebookIconFilename (fbinfo.fbUserData.picture.data.url);
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(root, "name/fb/fb_profile_icon", filename, fbinfo.fbUserData.picture.data.url, WebFileManager.TYPE.FACEBOOK);
			}
		}
	}

	public void setFriendButton(int i) {

		switch (i) {

		case (int)PageType.Friend:
			MenuUtil.Active(root, "btn/btn_lift", true);
			MenuUtil.Active(root, "btn/btn_no", false);
			MenuUtil.Active(root, "btn/btn_yes", false);
			MenuUtil.Active(root, "btn/btn_demand", false);
			break;

		case (int)PageType.Request:
			MenuUtil.Active(root, "btn/btn_lift", false);
			MenuUtil.Active(root, "btn/btn_no", true);
			MenuUtil.Active(root, "btn/btn_yes", true);
			MenuUtil.Active(root, "btn/btn_demand", false);
			break;

		case (int)PageType.Search:
		// Besides hiding all four buttons, this branch also hides the Facebook badge and the
		// select node, which the other two branches leave as they are.
		default:
			MenuUtil.Active(root, "btn/btn_lift", false);
			MenuUtil.Active(root, "btn/btn_no", false);
			MenuUtil.Active(root, "btn/btn_yes", false);
			MenuUtil.Active(root, "btn/btn_demand", false);
			MenuUtil.Active(root, "diver_icon/fb",false);
			MenuUtil.Active(root, "select", false);
			break;
		}

		index = i;
	}

	public void setParent(GameObject g) {
		parent = g;
		// Every row under the same parent reuses one popup, found by its "(Clone)" name. A new one
		// is created only if none exists yet.
		if ((bool)g.transform.FindChild("popup_user_info(Clone)")) {
			map_user_window = g.transform.FindChild("popup_user_info(Clone)").gameObject;
		}
		else {
			map_user_window = NGUITools.AddChild(parent, map_user_info);
			// Copies the prefab's layer onto the new instance.
			MenuUtil.SetLayer(map_user_window, map_user_info.layer);
		}

	}

	public void onSelect () {
		// Taps are ignored while a server request is in progress.
		if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			return;
		}
		
		// user_info
		MenuUtil.SetBool (map_user_window, null, "switch", true);
		// Falls back to the local player's own ID when no friend info is set.
		int userId = (fInfo == null) ? SaveData.Data.USER_ID : fInfo.UserID;
		map_user_window.SendMessage ("initUserInfoAll", userId);
	}

	public SaveData.FriendInfo GetFriendInfo () {
		return fInfo;
	}

	#region Assent & Reject

	[SerializeField]
	private GameObject m_assentCheck;
	[SerializeField]
	private GameObject m_assentGrayout;
	[SerializeField]
	private GameObject m_rejectCheck;
	[SerializeField]
	private GameObject m_rejectGrayout;
	[SerializeField]
	private GameObject m_overlap;

	public void OverlapActived()
	{
		// Nothing in this class deactivates the overlap again.
		m_overlap.SetActive(true);
	}

	public bool IsChecked(bool isAssent)
	{
		// activeInHierarchy is false whenever the row or any ancestor is inactive, even if the
		// check itself was switched on.
		return (isAssent ? m_assentCheck : m_rejectCheck).activeInHierarchy;
	}

	private void CheckItems(bool isAssent)
	{
		m_assentCheck .SetActive(isAssent);
		m_rejectCheck .SetActive(!isAssent);
		m_assentGrayout.SetActive(!isAssent);
		m_rejectGrayout.SetActive(isAssent);
	}

	/// <summary>
	/// Acts as a toggle. Tapping the side that is already checked clears both sides; otherwise that
	/// side is checked and the opposite side is greyed out.
	/// </summary>
	public void CheckItem(bool isAssent)
	{
		if (IsChecked(isAssent)) {
			ResetCheck();
		}
		else {
			CheckItems(isAssent);
		}
	}

	public void ResetCheck()
	{
		m_assentCheck .SetActive(false);
		m_rejectCheck .SetActive(false);
		m_assentGrayout.SetActive(false);
		m_rejectGrayout.SetActive(false);
	}

	/// <summary>
	/// Always selects reject, without the toggle behaviour of CheckItem.
	/// </summary>
	public void RejectCheck()
	{
		CheckItems(false);
	}

	#endregion

}
