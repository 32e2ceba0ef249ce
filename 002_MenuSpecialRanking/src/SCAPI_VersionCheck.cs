/*
 * Runs the app version check through an external library's callback API and lets the client
 * sequence poll until it ends.
 */
using UnityEngine;

/// <summary>
/// Wraps the Gallerex version check and reports through the static RESULT and UpdateURL fields,
/// which persist across instances and calls.
/// </summary>
public class SCAPI_VersionCheck : SCAPI_Base
{
	public static string UpdateURL;		// ゲーム更新時の遷移先のURL

	bool bDone;
	
	public static int RESULT = (int)VersionResult.OK;

	public override void Open()
	{
		sc = ServerClient.Instance;

		// この関数は電波状態が悪いと応答が戻らないことがあります。
		// 通信待機表示による画面の操作不可を回避する為、ダミーの通信待機表示を行います。
		sc.wwwAccessDummy = true;

		bDone = false;
		int appVersion = ServerClient.AppVersion;
		int gallerexGameId = sc.MPZ_GALLEREX_GAME_ID;
		Gallerex.GALLANO.ENV_TYPE envType = sc.gallerexEnvType;
		RuntimePlatform sdkPlatform = sc.sdkPlatform;
		string gallerexUserId = string.Empty;
		// A user ID prefix is added only for a known user; USER_ID 0 sends an empty string.
		if (SaveData.Data.USER_ID != 0) {
			gallerexUserId = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		}

		Gallerex.GALLANO.Settings.Initialize(gallerexGameId, gallerexUserId, sdkPlatform, envType);
		Gallerex.GALLANO.Settings.CurrentAppVersion = appVersion;
		Gallerex.GALLANO.Settings.marketType = sc.marketType;
		// Both callbacks set bDone and clear the dummy wait display; until one fires, Done keeps
		// returning false.
		Gallerex.GALLANO.Version.CheckUpdate((param) =>
		{
      string targetURL = Gallerex.GALLANO.Version.GetMarketURL();
      UpdateURL = targetURL;

			// Any display type not listed is treated as OK.
			switch (param)
			{
				// Only the shutdown type maps to SHOW_MAINTENANCE; both update types also give OK.
				case Gallerex.GALLANO.VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_UPDATE:
					RESULT = (int)VersionResult.OK;
					break;
				case Gallerex.GALLANO.VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_UPDATE_RELEASE:
					RESULT = (int)VersionResult.OK;
					break;
				case Gallerex.GALLANO.VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_SHUTDOWN:
					RESULT = (int)VersionResult.SHOW_MAINTENANCE;
					break;
				default:
					RESULT = (int)VersionResult.OK;
					break;
			}

			sc.ReleasedVersion = Gallerex.GALLANO.Version.IsReleased();

			bDone = true;

			// 通信待機表示を非表示にします。
			sc.wwwAccessDummy = false;
			SCAPI_VersionCheck.OnSuccessOneShot();
		}, (errorCode) => {
			// The error code is not kept; any failure becomes VersionResult.ERROR.
			RESULT = (int)VersionResult.ERROR;
			bDone = true;
			// 通信待機表示を非表示にします。
			sc.wwwAccessDummy = false;
			SCAPI_VersionCheck.OnErrorOneShot();
		});
	}
	
	public override bool Done(string res)
	{
		// The response text is ignored; completion comes only from the callbacks.
		return bDone;
	}
}
