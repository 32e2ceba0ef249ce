/*
 * Keeps one persistent instance that runs the version-check API. When the API's static result is
 * -1, it opens a forced-update popup whose OK button closes it and moves to the title scene;
 * otherwise the optional callback runs.
 */
using UnityEngine;

public class ForceUpdateCheck : SingletonMonoBehaviour<ForceUpdateCheck>
{
	/// <summary>const
	/// 強制アップデートポップアップのprefab
	/// </summary>
	[SerializeField]
	private GameObject prefabPopup;

	// cache
	
	private SCAPI_Base versionCheckAPI;
	/// <summary>cache
	/// バージョン判定API
	/// </summary>
	private SCAPI_Base VersionCheckAPI
	{ get{ return this.versionCheckAPI ?? (this.versionCheckAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.VERSION_CHECK]); } }
	
	/// <summary>
	/// Any duplicate created by a later scene load destroys itself, so only the registered instance
	/// persists.
	/// </summary>
	void Awake()
	{
		// シングルトン
		if (this != SingletonMonoBehaviour<ForceUpdateCheck>.Instance)
		{
			// 削除
			GameObject.Destroy(gameObject);
			return;
		}
		GameObject.DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// バージョン判定API実行
	/// </summary>
	public void Request(System.Action callback = null)
	{
		// OnSuccess is reassigned on every call, so only the latest callback is kept.
		VersionCheckAPI.Open();
		// 反応
		VersionCheckAPI.OnSuccess = () =>
		{
			// アップデートが必要な場合
			if(SCAPI_VersionCheck.RESULT == -1)
			{
				// ポップアップ開く
				OpenPopup();
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
			}
		};
	}
	
	/// <summary>
	/// 強制アップデートボップアップ開く
	/// </summary>
	public void OpenPopup()
	{
		// The popup is parented under the object named "Panel_Center_Center" in the current scene;
		// if it cannot be created, nothing is shown.
		GameObject popup = NGUITools.AddChild(GameObject.Find("Panel_Center_Center"), prefabPopup);
		if(popup == null) return;
		
		var msg = SingletonMonoBehaviour<MessageData>.Instance;
		MenuUtil.LabelText(popup, "pos/txt", msg.Get("menu", "sc_update_f"));
		MenuUtil.LabelText(popup, "pos/title_txt", msg.Get("menu", "sc_patch_update"));
		MenuUtil.SetBool(popup, null,"switch", true);
		
		ButtonObject okBtn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		okBtn.callBack = (i,v) =>
		{
			MenuUtil.SetBool(popup, null,"switch", false);
			MenuUtil.DestroyObject(popup, 10);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle"); // タイトルへ
		};
	}
}
