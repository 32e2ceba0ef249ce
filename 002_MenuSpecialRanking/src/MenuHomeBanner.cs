/*
 * Runs a home-menu banner strip as a small state machine that is advanced by polling Update.
 * Update checks the server connection, optionally re-requests the banner list, waits for the
 * client to go idle, and then builds one button per banner from a loaded prefab. Each button
 * carries its index in banners, which selectCallback uses to open that banner's link according to
 * its link type. IsBusy reports true from construction until the sequence reaches COMPLETE.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuHomeBanner
{
	private enum Sequence{
		PREPARE = 0,
		EXECUTION = 1,
		COMPLETE = 2,
	}
	
	private class BannerInfo {
		public int id = 0;
		public int app_market_id = 0;
		public string banner_image;
		public int banner_link_type = 0;
		public string banner_link_url;
		public GameObject obj;
	}
	
	private Sequence Seq;
	private bool bBusy;
	private GameObject bannerObject;
	
	private GameObject gameObject;
	private List<BannerInfo> banners = new List<BannerInfo>();
	
	public MenuHomeBanner(GameObject parent)
	{
		bannerObject = Resources.Load("menu/menu_home/banner_list") as GameObject;
		
		gameObject = parent;
		
		Seq = Sequence.PREPARE;
		// Starting busy makes callers that poll IsBusy wait for at least one Update, even when
		// there is no connection.
		bBusy = true;
		
		// The table and frame sprite start hidden; only createBanner shows them, and only when at
		// least one banner was added.
		banners.Clear();
		MenuUtil.Active(gameObject, "scroll_offset/scrollview/Table", false);
		MenuUtil.Active(gameObject, "scroll_offset/Sprite", false);
	}
	~MenuHomeBanner(){}
	
	public void Update()
	{
		switch( Seq ) 
		{
		case Sequence.PREPARE:
			if (ServerClient.Instance.ConnectActive==false) {
				Seq = Sequence.COMPLETE;
				bBusy = false;
			} else {
				if (ServerClient.Instance.IsBusy()==false) {
					long disp_time = ServerClient.Instance.ServerTime - ServerClient.Instance.RequestedTime(ServerClient.SEQ.BANNER_LIST);
					// 1000*60*5 = 300000; a new BANNER_LIST request is sent only when the gap
					// since the last one exceeds this, otherwise the data already in
					// SCAPI_BannerList.Data is reused.
					if (disp_time>(1000*60*5)) {
						ServerClient.Instance.Request(ServerClient.SEQ.BANNER_LIST);
					}
					// EXECUTION is entered whether or not a request was sent, so an idle client
					// falls straight through to the existing data.
					Seq = Sequence.EXECUTION;
				}
			}
			break;
			
		case Sequence.EXECUTION:
			if (ServerClient.Instance.IsBusy()==false) {
				if (ServerClient.Instance.IsError()==true) {
					MenuUtil.Active(gameObject, "scroll_offset/scrollview/Table", false);
					MenuUtil.Active(gameObject, "scroll_offset/Sprite", false);
					Seq = Sequence.COMPLETE;
				} else {
					// Null data or a RESULT other than 1 leaves the strip hidden.
					if (SCAPI_BannerList.Data!=null && SCAPI_BannerList.Data.RESULT==1) {
						createBanner();
					}
					Seq = Sequence.COMPLETE;
				}
			}
			break;

		case Sequence.COMPLETE:
			bBusy = false;
			break;
		}
	}
		
	
	private void createBanner()
	{
		GameObject obj = gameObject;
		GameObject table_obj = obj.transform.Find("scroll_offset/scrollview/Table").gameObject;
		BannerInfo add_banner = null;
		ButtonObject bannerObj = null;
		int cnt = 0;
		foreach (SCAPI_BannerList._BANNER_LISTS data in SCAPI_BannerList.Data.BANNER_LISTS) {
			add_banner = new BannerInfo();
			add_banner.id = data.id;
			add_banner.app_market_id = data.app_market_id;
			add_banner.banner_image = data.banner_image;
			add_banner.banner_link_type = data.banner_link_type;
			add_banner.banner_link_url = data.banner_link_url;
			add_banner.obj = NGUITools.AddChild(table_obj, bannerObject);
			bannerObj = add_banner.obj.GetComponent<ButtonObject>();
			if (bannerObj!=null) {
				// The index matches the banner's position in banners because both follow the same
				// loop order, e.g. the third banner gets 2 and maps to banners[2].
				bannerObj.callBackParam = cnt;
				bannerObj.callBack = selectCallback;
			}
			
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(add_banner.obj, null, add_banner.banner_image,WebFileManager.TYPE.BANNER);
			
			banners.Add(add_banner);
			cnt++;
			
			table_obj.GetComponent<UITable>().repositionNow = true;
		}
		if (cnt==0) {
			MenuUtil.Active(obj, "scroll_offset/scrollview/Table", false);
			MenuUtil.Active(obj, "scroll_offset/Sprite", false);
		} else {
			MenuUtil.Active(obj, "scroll_offset/scrollview/Table", true);
			MenuUtil.Active(obj, "scroll_offset/Sprite", true);
			
			// When the wrap content reuses an item, the source button's callback and index are
			// copied to it and the texture is reloaded for that index, so the index must stay
			// within banners.
			table_obj.GetComponent<UIAutoScrollOnChild>().SetupWrapContent((t1, t2) =>
            {
	            ButtonObject src_btn = t1.GetComponent<ButtonObject>();
	            ButtonObject dest_btn = t2.GetComponent<ButtonObject>();
	            
	            dest_btn.callBack = src_btn.callBack;
	            dest_btn.callBackParam = src_btn.callBackParam;
	            
	            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(t2.gameObject, null, banners[dest_btn.callBackParam].banner_image,WebFileManager.TYPE.BANNER);
            });
			
		}
	}
	
	
	void selectCallback( int idx,int param)
	{
		// An out-of-range index does nothing, not even the sound.
		if (param < banners.Count) {
			BannerInfo banner = banners[param];
			
			var maps = new Dictionary<string, string>() {
			    {"inviteCode", SaveData.Data.INVITE_CODE},
			    {"sessionId", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID}
			};
			string url_link = URLReplace.ForceChange(banner.banner_link_url, maps);
			
			switch (banners[param].banner_link_type) {
			case 1:
				// activate特殊設定URL
				// ページ移動は行わない
				break;
			case 2:
				// in_site設定URL
				if (!string.IsNullOrEmpty(url_link)) {
					Menu.MenuSubRoot.OpenPopup(MenuSubRoot.POPUP_KIND.WINDOW_SUB_WEBVIEW_CLOSE, url_link, true);
					// The web view is looked up as a sibling of the popup object so its callback
					// can be routed to MenuHomeRoot.
					GameObject target = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
					if (target) {
						WebViewController webview = target.GetComponentInChildren<WebViewController>();
						webview.callback = MenuHomeRoot.webViewCallback;
					}
				}
				break;
			case 3:
				// out_site設定URL
				Application.OpenURL(url_link);
				break;
			case 4:
				// push_in_site設定URL
				Menu.MenuSubRoot.OpenPopup(MenuSubRoot.POPUP_KIND.WINDOW_DRIVER_WEBVIEW, url_link, true);
				break;

			default:
				break;
			}
			
			// The sound plays for every in-range banner, including type 1 and unknown types that
			// open nothing.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		
	}
	
	public bool IsBusy()
	{
		return bBusy;
	}

}
