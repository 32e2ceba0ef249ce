/*
 * Fills one row of a friend or cooperator list from a SaveData.FriendInfo. initWithFriendInfo
 * turns the entry into a DiverInfo, looks up the diver's master data and spawns a mini diver icon
 * under the row. It then writes grade, element colours, name, rank, last play, point and stats
 * into labels under the "base" child cached in Awake. setParent must run before onSelect or
 * CallBackDiverInfo, because it finds or creates the user-info popup under the parent and records
 * that popup's layer. Tapping the icon opens either that user popup or a diver profile popup built
 * from the cooperator at diverIndex. SetPopupUserInfoLayer moves the popup to the prefab's layer
 * and registers a one-shot close callback that restores the recorded layer.
 */
using UnityEngine;
using System;

public class MenuCooperatorList : MonoBehaviour {
	/// <summary>
	/// Slot passed to SaveData.GetCooperatorIndex when the profile popup is built. It is not
	/// derived from the FriendInfo given to initWithFriendInfo, so the owner has to set it to match
	/// that entry.
	/// </summary>
	public int diverIndex = -1;
	/// <summary>
	/// setFriendButton compares its int argument against these values after casting them, so the
	/// numbers themselves are what callers pass.
	/// </summary>
	private enum PageType
	{
		Friend   = 1000,
		Request  = 2000,
		Search   = 3000,
	}
	/// <summary>
	/// When the diver in the profile popup has this ID, the profile shows the friend's user name
	/// instead of the diver's own name.
	/// </summary>
	private readonly int hero_id = 1;
	private static readonly string prefab_diver = "menu/menu_diver/diver_info";
	private SaveData.DiverInfo             dInfo;
	private SaveData.FriendInfo            fInfo;
	private DiversData.DiverData           dData;
	private GameObject                     map_user_info;
	private GameObject                     map_user_window;
	private PopUserInfo                    map_user_window_info;
	/// <summary>
	/// Layer the user popup had when setParent found or created it; the popup's close callback
	/// restores this value.
	/// </summary>
	private int                            map_user_window_default_layer = 0;
	private GameObject                     root;
	private GameObject                     parent;
	private GameObject                     diver;
	private int                            index;
	private MenuPopup                      MPopup;
	private bool                           bViewPopWindow;
	
	void Awake() {
		root    = transform.FindChild("base").gameObject;
		parent  = null;
		dInfo   = new SaveData.DiverInfo();
		fInfo   = new SaveData.FriendInfo();
		dData   = new DiversData.DiverData();
		// The prefab is kept for two uses: setParent instantiates it when the parent has no copy
		// yet, and its layer is the one the popup is raised to while shown.
		map_user_info     = Resources.Load("menu/menu_stage_info/popup_user_info")     as GameObject;
		map_user_window   = null;
		index = 0;
	}

	void Update() {
		if (MPopup != null) {
			MPopup.Update();
		}
	}
	
	public void initWithFriendInfo( SaveData.FriendInfo info ){
		fInfo = info;
		dInfo = SaveData.GetFriendInfoToDiverInfo(info);
		// Master diver data is indexed by DiverID; initWithFriendInfo and setStates read
		// attribution and skill_id from it.
		dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
		GameObject icon = NGUITools.AddChild(gameObject.transform.FindChild("base/diver_icon/pos").gameObject, Resources.Load(prefab_diver) as GameObject);
		diver = icon;
		// initWithDiverInfo is sent first so the icon has its data before mini mode and the star
		// display are applied.
		icon.SendMessage("initWithDiverInfo",dInfo);
		icon.SendMessage("setMiniMode");
		icon.SendMessage("showStarLeft",true);
		// The master frame is set only for a positive MasterCnt, so zero leaves the icon's default
		// frame.
		if( 0 < info.MasterCnt ) {
			icon.SendMessage("setFrameMaster",info.MasterCnt);
		}
		ButtonObject bo = icon.GetComponent<ButtonObject>();
		if( bo != null ) {
			// callBack goes to onSelect (user popup), and callBackTap goes to CallBackDiverInfo
			// (diver profile popup).
			bo.callBackParam          = 0;
			bo.callBack               = callBackFaceIcon;
			bo.callBackTap            = CallBackDiverInfo;
		}

		// Grade sprite names use two digits: GradeLevel 3 gives "grade_03".
		MenuUtil.SpriteName(root,"grade",String.Format("grade_{0:00}", info.GradeLevel));
		MenuUtil.WidgetColor(root, "background",SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));
		MenuUtil.WidgetColor(root, "states/bg",SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor(dData.attribution));

        MenuUtil.WidgetColor(root, "name",SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor(dData.attribution));
		MenuUtil.LabelText(root, "name/txt",info.UserName);

		MenuUtil.LabelText(root, "info/rank", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_rank_title"), info.Rank));
		string PlayNum = SingletonMonoBehaviour<ServerClient>.Instance.GetLastPlayString(info.PlayTime);
		MenuUtil.LabelText(root, "info/lastplay", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_last_play"), PlayNum));

		// The child to show is picked by the string form of info.Type, so one child under "friend"
		// needs to exist per type value.
		MenuUtil.Active(root,"friend/" + info.Type,true);
		// The point is always shown with a leading plus, so 5 becomes "+5".
		MenuUtil.LabelText(root,"point/value", "+" + info.GachaPoint.ToString());

		// Runs last because setStates reads the dInfo and dData assigned above.
		setStates();
	}
	private void setStates() {
		MenuUtil.LabelText(root,"states/level/main", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_level"), dInfo.Level));
		SkillsData.SkillData skd = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[dData.skill_id];
		// The skill label gets two values, the current SkillLevel and the skill's max_lv from the
		// skill master data looked up by the diver's skill_id.
		MenuUtil.LabelText(root,"states/skilllevel/main", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_skilllevel"), dInfo.SkillLevel, skd.max_lv));
		MenuUtil.LabelText(root,"states/hp/main", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_hp"), dInfo.hp));
		MenuUtil.LabelText(root,"states/atk/main", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_atk"), dInfo.atk));
		MenuUtil.LabelText(root,"states/heal/main", String.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fl_heal"), dInfo.heal));
	}
	/// <summary>
	/// A null fbinfo leaves the row unchanged. The icon texture is requested only when
	/// fInfo.FaceBookListID is also non-null, and it is stored under a file name derived from the
	/// picture URL.
	/// </summary>
	public void setFBInfo( MenuFacebookAPI.FBFriendInfo fbinfo ){
		if( fbinfo != null ) {
			MenuUtil.Active(root,"name/fb",true);
			if( fInfo.FaceBookListID != null ) {
				string filename = MenuFacebookAPI.GetFacebookIconFilename(fbinfo.fbUserData.picture.data.url);
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(root,"name/fb/fb_profile_icon",filename,fbinfo.fbUserData.picture.data.url,WebFileManager.TYPE.FACEBOOK);
			}
		}
	}
	/// <summary>
	/// Friend shows only the lift button, and Request shows yes and no. Search and any other value
	/// hide all four buttons plus the Facebook mark and the selection. The value is then stored in
	/// index.
	/// </summary>
	public void setFriendButton(int i) {
		switch(i) {
		case (int)PageType.Friend:
			MenuUtil.Active(root,"btn/btn_lift",      true); 
			MenuUtil.Active(root,"btn/btn_no",        false); 
			MenuUtil.Active(root,"btn/btn_yes",       false); 
			MenuUtil.Active(root,"btn/btn_demand",    false); 
			break;
		case (int)PageType.Request:
			MenuUtil.Active(root,"btn/btn_lift",      false); 
			MenuUtil.Active(root,"btn/btn_no",        true); 
			MenuUtil.Active(root,"btn/btn_yes",       true); 
			MenuUtil.Active(root,"btn/btn_demand",    false); 
			break;
		case (int)PageType.Search:
		default:
			MenuUtil.Active(root,"btn/btn_lift",      false); 
			MenuUtil.Active(root,"btn/btn_no",        false); 
			MenuUtil.Active(root,"btn/btn_yes",       false); 
			MenuUtil.Active(root,"btn/btn_demand",    false); 
			MenuUtil.Active(root,"diver_icon/fb",     false); 
			MenuUtil.Active(root,"select",            false); 
			break;
		}
		index = i;
	}
	public void setParent( GameObject g ){
		parent        = g;
		// Rows that share a parent reuse the one popup already instantiated there, found by
		// Unity's "(Clone)" name suffix, instead of each adding its own.
		if(parent.transform.FindChild("popup_user_info(Clone)"))
		{
			map_user_window = parent.transform.FindChild("popup_user_info(Clone)").gameObject;
		}
		else{
			map_user_window = NGUITools.AddChild(parent, map_user_info);
		}
		map_user_window_default_layer = map_user_window.layer;
		// The first PopUserInfo found is kept; later setParent calls do not replace it.
		map_user_window_info          = map_user_window_info ?? map_user_window.GetComponent<PopUserInfo>();
		MenuUtil.SetLayer(map_user_window, map_user_window_default_layer);
	}
	/// <summary>
	/// Flips the popup's "switch" flag to show it and raises its layer. It then asks it to load the
	/// friend's user ID, or the player's own ID when fInfo is null.
	/// </summary>
	public void onSelect(){
		if (bViewPopWindow == true) {
			return;
		} 

		MenuUtil.SetBool(map_user_window, null, "switch", true);
		SetPopupUserInfoLayer();
		var id = fInfo == null ? SaveData.Data.USER_ID : fInfo.UserID;
		map_user_window.SendMessage ("initUserInfoAll", id);
	}
	public void callBackFaceIcon( int n , int i ) {
		onSelect();
	}

	public void CallBackDiverInfo( int n , int i ) {
		// While the user popup is showing ("switch" true), a tap on the icon does not open the
		// diver profile on top of it.
		if (MenuUtil.GetBool(map_user_window, null, "switch") == true) 
		{
			return;
		}
		SetPopupUserInfoLayer();
		// Only one MenuSubRoot popup is shown at a time, so a tap while one is active is ignored.
		if (MenuSubRoot.MPopup.IsActive() == true) {
			return;
		}
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
		// Popup type 3 is created under the scroll_side object; the profile is filled only when
		// creation succeeds.
		if (MenuSubRoot.MPopup.CreatePopup(obj, 3, true)) {
			DiverProfileWindow popup = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
			// The diver shown comes from the cooperator slot diverIndex, not from this row's
			// fInfo.
			SaveData.FriendInfo  _fInfo = SaveData.GetCooperatorIndex(diverIndex);
			SaveData.DiverInfo   _dInfo = SaveData.GetFriendInfoToDiverInfo(_fInfo);
			DiversData.DiverData _dData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[_dInfo.DiverID];

			DiverProfile profdata = popup.makeDiverProfileWithDiverInfoData( _dInfo, _dData);
			popup.initWithDiverProfile( profdata );
			if (_dInfo.DiverID == hero_id) {
				popup.setDiverName(_fInfo.UserName);
			}
			popup.hideLock();
			popup.hideSound();
		} 
	}
    private void CallBackClose(int idx, int parm)
    {
        if ( MenuSubRoot.MPopup != null )
        {
            Menu.MenuSubRoot.ClosePopup();
        }
    }
    /// <summary>
    /// Returns true when str contains "ALL", the diver's main element name or its sub element name.
    /// attribution indexes WHITE, RED, BLUE, GREEN, PURPLE. For example, attribution 2 is "BLUE",
    /// so "RED_BLUE" matches. A negative attribution_sub skips the second check. Matching is by
    /// substring.
    /// </summary>
    public bool isElement(string str){
		if (str.Contains ("ALL")){
			return true;
		}
		bool flag = false;
		string[] colors = { "WHITE","RED", "BLUE", "GREEN", "PURPLE" };
		string color = colors [dData.attribution];
		if( str.Contains( color ) ) {
			flag = true;
		}
		if( 0 <= dData.attribution_sub ) {
			color = colors [dData.attribution_sub];
			if( str.Contains( color ) ) {
				flag = true;
			}
		}
		return flag;
	}
	/// <summary>
	/// Needs initWithFriendInfo to have run first, since diver is the icon it created; clearing
	/// both handlers stops the icon from reacting to taps.
	/// </summary>
	public void hideButton(){
		UIEventTrigger evt = diver.GetComponent<UIEventTrigger>();
		evt.onClick = null;
		evt.onPress = null;
	}

	/// <summary>
	/// The close callback clears itself after restoring the layer, so each raise is undone exactly
	/// once.
	/// </summary>
	private void SetPopupUserInfoLayer()
	{
		MenuUtil.SetLayer(map_user_window, map_user_info.layer);
		map_user_window_info.SetCloseCallback(()=>
		{
			MenuUtil.SetLayer(map_user_window, map_user_window_default_layer);
			map_user_window_info.SetCloseCallback(null);
		});
	}
}

/* EOF */
