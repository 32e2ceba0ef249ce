/*
 * Polled helper that waits until the server connection is idle. If the user is logged in to
 * Facebook without a fetched profile, it requests the icon image and the profile, showing the
 * connect indicator until the API is idle. Update steps through PREPARE, EXECUTION and COMPLETE,
 * and callers poll IsBusy until it turns false.
 */
using UnityEngine;

public class MenuHomeGetFBProfile
{
	private enum Sequence{
		PREPARE = 0,
		EXECUTION = 1,
		COMPLETE = 2,
	}
	
	/// <summary>
	/// Starts at PREPARE, the enum's default value.
	/// </summary>
	private Sequence Seq;
	private bool bBusy;
	private MenuFacebookAPI fbApi;
	
	public MenuHomeGetFBProfile()
	{
		bBusy = true;
		fbApi = SingletonMonoBehaviour<MenuFacebookAPI>.Instance;
	}
	~MenuHomeGetFBProfile(){}
	

	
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
					if (fbApi.IsLogin()!=false && fbApi.IsGetProfile()!=true) {
						Menu.Instance.ActiveConnect(true);
						fbApi.Request( (int)MenuFacebookAPI.FB_SEQ.CAHNGE_ICON_IMAGE );
						fbApi.Request( (int)MenuFacebookAPI.FB_SEQ.GET_PROFILE );
						Seq = Sequence.EXECUTION;
					} else {
						Seq = Sequence.COMPLETE;
						bBusy = false;					
					}
				}
			}
			break;
		
		case Sequence.EXECUTION:
			if (fbApi.IsBusy()==false) {
				Menu.Instance.ActiveConnect(false);
				Seq = Sequence.COMPLETE;
			}
			break;
		
		
		case Sequence.COMPLETE:
			bBusy = false;
			break;
		}
	}
	
	
	public bool IsBusy()
	{
		return bBusy;
	}
}
