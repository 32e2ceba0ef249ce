/*
 * Turns a query string left in PlayerPrefs under PrefsKeyScheme into separate PlayerPrefs entries
 * that other code can take once. CheckUrlSchemes runs at Start and whenever the app resumes from
 * pause. It reads and clears the scheme key, splits it into key=value pairs and stores each known
 * short key under its matching PrefsKey constant. The static Check methods use the WithClear
 * helpers to read a stored value and reset it, so a second call returns the empty default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// URLスキーマ管理クラス
/// </summary>
public class UrlSchemeManager : SingletonMonoBehaviour<UrlSchemeManager>
{
	/// <summary>
	/// アクセスコードID格納キー
	/// </summary>
	public const string PrefsKeySerialCodeId = "UrlSchemeQuery_SerialCodeId";

	/// <summary>
	/// アクセスコード格納キー
	/// </summary>
	public const string PrefsKeySerialCode = "UrlSchemeQuery_SerialCode";

	/// <summary>
	/// 招待コード格納キー
	/// </summary>
	public const string PrefsKeyInviteCode = "UrlSchemeQuery_InviteCode";

	/// <summary>
	/// アクセストークン格納キー
	/// </summary>
	public const string PrefsKeyAccessToken = "UrlSchemeQuery_AccessToken";

	/// <summary>
	/// GallerexConnect マッピング用レスポンスキー格納キー
	/// </summary>
	public const string PrefsKeyGallerexConnectMapping = "UrlSchemeQuery_GallerexConnectMapping";

	/// <summary>
	/// GallerexConnect 引き継ぎ用レスポンスキー格納キー
	/// </summary>
	public const string PrefsKeyGallerexConnectTransfer = "UrlSchemeQuery_GallerexConnectTransfer";

	/// <summary>
	/// スキーマ格納キー
	/// </summary>
	public const string PrefsKeyScheme = "UrlSchemeQuery";

	/// <summary>
	/// 最後に格納したスキーマ
	/// </summary>
	private static string lastScheme = string.Empty;

	/// <summary>
	/// Prefsに格納するint型パラメータ名リスト
	/// </summary>
	static readonly Dictionary<string, string> intPrefsNames = new Dictionary<string, string>
	{
		{ "si",  PrefsKeySerialCodeId },
	};

	/// <summary>
	/// Prefsに格納するstring型パラメータ名リスト
	/// </summary>
	static readonly Dictionary<string, string> strPrefsNames = new Dictionary<string, string>
	{
		{ "sc",  PrefsKeySerialCode },
		{ "ic",  PrefsKeyInviteCode },
		{ "a",  PrefsKeyAccessToken },
		{ "mp",  PrefsKeyGallerexConnectMapping },
		{ "tr",  PrefsKeyGallerexConnectTransfer },
	};

	/// <summary>
	/// 開始メソッド
	/// </summary>
	void Start()
	{
		CheckUrlSchemes();
	}

	/// <summary>
	/// ポーズ状態取得メソッド
	/// </summary>
	/// <param name="isPaused">ポーズの可否</param>
	void OnApplicationPause(bool isPaused)
	{
		if (isPaused == false)
		{
			CheckUrlSchemes();
		}
	}

	/// <summary>
	/// 常駐終了メソッド
	/// </summary>
	void OnApplicationQuit()
	{
		// アプリ起動時に設定されることがあるので、ここでクリアしておく。
		GetStringWithClear(PrefsKeyScheme);
	}

	/// <summary>
	/// 文字列取得＆クリアメソッド
	/// </summary>
	/// <param name="prefsKey">Prefsキー</param>
	/// <returns>文字列</returns>
	public static string GetStringWithClear(string prefsKey)
	{
		// Writing the empty string after reading makes each value consumable once; a missing key
		// also returns empty.
		string returnValue = PlayerPrefs.GetString(prefsKey, string.Empty);
		PlayerPrefs.SetString(prefsKey, string.Empty);
		return returnValue;
	}

	/// <summary>
	/// 数値取得＆クリアメソッド
	/// </summary>
	/// <param name="prefsKey">Prefsキー</param>
	/// <returns>数値</returns>
	public static int GetIntWithClear(string prefsKey)
	{
		// Resets to 0, so 0 doubles as "no value" for callers.
		int returnValue = PlayerPrefs.GetInt(prefsKey, 0);
		PlayerPrefs.SetInt(prefsKey, 0);
		return returnValue;
	}

	/// <summary>
	/// URLスキーマチェックメソッド
	/// </summary>
	private static void CheckUrlSchemes()
	{
		// 取得
		string strings = GetStringWithClear(PrefsKeyScheme);

		// Skips empty input and input equal to the last string processed. lastScheme is a static
		// field, so this memory lasts only while the app runs.
		if (strings == string.Empty ||
			strings == lastScheme)
		{
			return;
		}

		// 分解
		string[] query = strings.Split('&');
		foreach (string s in query)
		{
			try
			{
				// Splitting on '=' and rejoining all but the first piece keeps any '=' inside the
				// value: "a=xy==" gives key "a" and value "xy==". A piece with no '=' is skipped,
				// and unknown keys are ignored.
				List<string> keys = new List<string>(s.Split('='));
				if (keys.Count < 2)
				{
					continue;
				}

				// 抜き出し
				string key = keys[0];

				// Remove
				keys.RemoveAt(0);

				string value = string.Join("=", keys.ToArray());

				// 格納
				if (strPrefsNames.ContainsKey(key))
				{
					PlayerPrefs.SetString(strPrefsNames[key], value);
				}

				if (intPrefsNames.ContainsKey(key))
				{
					// '=' is removed before parsing, so "si=12" stores 12. Unparsable text throws,
					// is caught below, and the remaining pairs are still stored.
					PlayerPrefs.SetInt(intPrefsNames[key], int.Parse(value.Replace("=", string.Empty)));
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
				Debug.LogError("URL Scheme Parse Error!" + s);
			}
		}

		// Recorded after all pairs are handled, so the same string arriving again is ignored.
		lastScheme = strings;
	}

	/// <summary>
	/// シリアルコードチェックメソッド
	/// </summary>
	public static void CheckSerialCode()
	{
		string serialcode = GetStringWithClear(PrefsKeySerialCode);
		int serialCode = GetIntWithClear(PrefsKeySerialCodeId);
		// The request is sent only when both the id and the code are present; both keys are
		// cleared either way.
		if (serialCode != 0 &&
			serialcode != string.Empty)
		{
			// The code goes through ServerClient.RequestString and is then URL-escaped before it
			// is sent with the id.
			var encode = UnityEngine.WWW.EscapeURL(ServerClient.RequestString(serialcode));
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_REGIST, serialCode, encode);
		}
	}

	/// <summary>
	/// GallerexConnect マッピング コードチェックメソッド
	/// </summary>
	public static string CheckGallerexConnectMappingParam()
	{
		// Returns the stored value with every "response_param:" removed, clearing the key.
		return GetStringWithClear(PrefsKeyGallerexConnectMapping).Replace("response_param:", string.Empty);
	}

	/// <summary>
	/// GallerexConnect 引き継ぎ コードチェックメソッド
	/// </summary>
	public static string CheckGallerexConnectTransferParam()
	{
		return GetStringWithClear(PrefsKeyGallerexConnectTransfer).Replace("response_param:", string.Empty);
	}
}
