/*
 * Refreshes the menu's badges from a user summary request; the owner calls Update each frame until
 * IsBusy is false. PREPARE finishes at once when ServerClient is not connected; otherwise it waits
 * for the client to be idle and sends a new request only if the last one is older than the
 * threshold. EXECUTION waits for the client, then applies the badges only when RESULT is 1 and
 * parent is set. Any other outcome skips the badges.
 */
using UnityEngine;

public class MenuUserSummaryCheck 
{
	private	enum Sequence { PREPARE=0, EXECUTION, COMPLETE, };
	
	private		Sequence		Seq;
	private		bool			bBusy;
	private		GameObject		parent;
	
	public MenuUserSummaryCheck( GameObject obj)
	{
		parent  = obj;

		Seq = Sequence.PREPARE;
		// Busy from construction, so callers wait at least one Update.
		bBusy = true;
	}

	 ~MenuUserSummaryCheck()
	{
	}

	public void Update()
	{
		switch( Seq ) {
			case Sequence.PREPARE:
				if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive==false){
					Seq = Sequence.COMPLETE;
					bBusy = false;
				}
				else if ( ! SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ){
					//サマリー情報を新しくみる為、送信する
					long time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
					// The threshold is 600000 in the units of ServerTime and RequestedTime.
					if(10 * 60 * 1000 < time)
					{
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
						bBusy = true;
					}

					// Also reached without a new request, in which case the summary data already
					// held is applied.
					Seq = Sequence.EXECUTION;
				}
				break;
			case Sequence.EXECUTION:
	            if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
						Seq = Sequence.COMPLETE;
					}
					else if( SCAPI_SummaryInfomation.Data !=null && SCAPI_SummaryInfomation.Data.RESULT == 1
						&& null != parent ) {
						setSummaryInfo();
						Seq = Sequence.COMPLETE;
					}
					else {
						Seq = Sequence.COMPLETE;
					}
				}
				break;
			case Sequence.COMPLETE :
				bBusy = false;
				break;
		}
	
	}
	
	private void setSummaryInfo()
	{
		 //--------------------------------
        // フレンドタブ
        Menu.Instance.SetFooterTabBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT);

        // お知らせ
        MenuUtil.Active(
                parent,
                "buttons/btn_infomation/badge_pos",
                 MenuUtil.IsUpdateNoticeTime(false) 
                );

        // スペシャル
        MenuUtil.Active(
                parent,
                "buttons/btn_special/badge_pos",
                SCAPI_SummaryInfomation.IsUpdateSpecialStage()
                );

        // プレゼント
        SetBadgeValue(
                parent.transform.Find("buttons/btn_present/badge_pos/badge_root(Clone)").gameObject
                ,SCAPI_SummaryInfomation.Data.PRESENT_BOX_COUNT
                );

	}
	
    public void SetBadgeValue(GameObject obj, int num)
    {
        if (obj != null)
        {
            // Counts above 99 show as 99; zero or negative hides the badge.
            num = (int)Mathf.Min(99, num);
            MenuUtil.LabelText(obj, "pos/value", num.ToString(), false);
            MenuUtil.Active(obj, null, (num > 0) ? true : false);
        }
    }
	
	public bool IsBusy()
	{
		return bBusy;
	}	
}
