/*
 * Turns the server's config response into client settings and patch download queues. Open requests
 * the config for this device, language, market and app version. Done parses the reply into the
 * static Data and, only when RESULT is 1, rebuilds the patch queues and copies limits and flags
 * into SaveData. UpdatePatchFiles reads Data, so it needs a successful Done first. It sorts each
 * patch file not yet in SaveData's patch list into the foreground or background queue, then prunes
 * list names the server no longer sends.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 0414

/// <summary>
/// One queued patch download; name is the last two URL path segments and is the key checked against
/// SaveData's patch list.
/// </summary>
public class DownloadPatchFile
{
	public string url;
	public string name;
	public bool tutorialFlag;	// チュートリアル判定フラグ
}

public class SCAPI_Config : SCAPI_Base
{
	[Serializable]
	public class _GAME_CONFIG
	{
		public bool game_service;
		public int user_rankup_limit;
		public int diver_inventory_expand_limit;
		public int game_version_min;
		public int game_version_release;
		public string webview_url_notice;
		public string webview_url_event;
		public string webview_url_rule;
		public string webview_url_cs;
		public string webview_url_help;
		public string webview_url_commercial_law;
		public string webview_url_settlement_law;
		public string webview_url_license;
		public string webview_url_review;
		public string webview_url_ranking;
		public string webview_url_stars_reward;
    public string webview_url_official_site;
    public string webview_url_official_twitter;
    public string webview_url_official_line;
    public string webview_url_official_community_gallerex;
    public string webview_url_official_community_lobi;
		public string webview_url_free_gem_get;
		public string webview_url_event_schedule;
		public string webview_url_masters_event_schedule;
		public string webview_url_masters_help;
    public string webview_url_gamerch;
    public string webview_url_recommended_games;
    public string webview_url_prime;
    public string webview_url_grade;
    public string webview_url_comming_soon = "https://game.example/comingsoon?chth=eighteen_webview_ver0.1";
    public int rankingStageUnlockUesrRank;
    public int friend_invite_flag;
    public int serial_code_flag;
    public int enableGallerexConnect;
	}

	public class _CLIENT_PATCH_FILES
	{
		public int client_version;
		public int patch_file_order_no;
		public string patch_download_url;
		public int tutorial_flag;		// チュートリアル判定フラグ
	}

	public class Config
	{
		public int RESULT;
		public _GAME_CONFIG GAME_CONFIG;
		public List<_CLIENT_PATCH_FILES> CLIENT_PATCH_FILES;
		public long CURRENT_TIME;
	}

	/// <summary>
	/// Last parsed config response, shared statically and replaced on every Done, even a failed
	/// one.
	/// </summary>
	public static Config Data;

	public static void UpdatePatchFiles()
	{
		ServerClient sc = ServerClient.Instance;
		sc.DownloadPatchFiles.Clear();
		sc.BackGroundDownloadPatchFiles.Clear();
		List<string> fileNames = new List<string>();
		foreach( _CLIENT_PATCH_FILES data in Data.CLIENT_PATCH_FILES )
		{
			string url = data.patch_download_url;
			string[] split = url.Split('/');
			// Keeps the last two path segments as the name, e.g. ".../patch/v2/a.bin" gives
			// "v2/a.bin"; a URL with no '/' makes split one element long, and this index then
			// throws.
			string name = split[ split.Length - 2 ] + "/" + split[ split.Length - 1 ];
			DownloadPatchFile file = new DownloadPatchFile();
			file.url   = url;
			file.name  = name;
			file.tutorialFlag = (data.tutorial_flag == 1);
			fileNames.Add(name);

			// 未ダウンロードならダウンロード対象に追加
			if(SaveData.Data.patchFileList.Contains(name) == false)
			{
				// チュートリアル未終了ならチュートリアル用ガシャチュートリアルファイルのみダウンロードする
				if(SaveData.Data.bTutorialGacha == false)
				{
					// Before the tutorial gacha is done, only tutorial-flagged files go to the
					// foreground queue and the rest wait in the background queue; afterwards every
					// new file goes to the foreground queue.
					if(data.tutorial_flag == 1)
						sc.DownloadPatchFiles.Add(file);
					else
						sc.BackGroundDownloadPatchFiles.Add(file);
				}
				else if(SaveData.Data.bTutorialGacha == true)	// チュートリアル終了ならその他のファイル
				{
					sc.DownloadPatchFiles.Add(file);
				}
			}
		}

		// 使用してなかったパッチファイル名は削除する (旧バージョンの引き継ぎデータで残っている場合がある)
		int count = SaveData.Data.patchFileList.Count;
		// Walks backwards so removing an entry does not shift the indices still to be visited.
		for(int i=count-1; i>=0; --i)
		{
			if( fileNames.Contains(SaveData.Data.patchFileList[i]) == false )
			{
				SaveData.Data.patchFileList.Remove(SaveData.Data.patchFileList[i]);
			}
		}
	}

	public override ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.START;
	}

	public override void Open()
	{
		sc = ServerClient.Instance;

		int newSessionFlag = (sc.IsNewSession()) ? 1 : 0;
		// Path segments are device, language, market and app version, then 1 for a new session or
		// 0 otherwise.
		string url = "/config/" + DeviceID() + "/" + LanguageID() + "/" + MarketID() + "/" + ServerClient.AppVersion + "/" + newSessionFlag;
		sc.createConnectGet(url, null);
	}
	
	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<Config>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		// Any RESULT other than 1 returns false and leaves the queues and SaveData as they were.
		if(Data.RESULT == 1)
		{
			sc.DownloadPatchFiles.Clear();
			UpdatePatchFiles();

			// 最大クラス
			SaveData.Data.playerRankMax = Data.GAME_CONFIG.user_rankup_limit;
			// 限界突破前のデバイス所持数最大
			SaveData.Data.CardFrameMax = Data.GAME_CONFIG.diver_inventory_expand_limit;

			SaveData.Data.rankingStageUnlockUesrRank = Data.GAME_CONFIG.rankingStageUnlockUesrRank;

			SaveData.Data.friend_invite_flag = Data.GAME_CONFIG.friend_invite_flag;
			SaveData.Data.serial_code_flag = Data.GAME_CONFIG.serial_code_flag;
			SaveData.Data.webview_url_grade = Data.GAME_CONFIG.webview_url_grade;

			return true;
		}
		
		return false;
	}
}
