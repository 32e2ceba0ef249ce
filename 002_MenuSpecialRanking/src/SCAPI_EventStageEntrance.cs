/*
 * Loads the special stage entrance data: banners, time-limited stage lists for open and key-locked
 * stages, the week stage and unlocked sub-story stages. Done replaces the static Data with each
 * response, even a failed one. It passes the regenerated token, server time and result code to the
 * base class and succeeds only on RESULT 1. The IsUpdate methods report whether the server lists a
 * stage ID not yet in the saved specialStageList. The matching Update methods add the missing IDs
 * and save, so calling Is then Update marks new stages as seen.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_EventStageEntrance : SCAPI_Base
{
	/// <summary>
	/// Starts as an empty result so the static checks find a non-null object before any response.
	/// </summary>
	static public EventStageEntranceResult Data = new EventStageEntranceResult();
	
	[System.Serializable]
	public class _STAGE_ENTRANCE_BANNER_LIST
	{
		public int		banner_type;
		public string	banner_image;
		public int		banner_link_type;
		public string	banner_link_url;
		public int		stage_type;
		public int		stage_master_id;
		public long		enabled_at;
		public long		disabled_at;
	}
	
	[System.Serializable]
	public class _WEEK_STAGE_INFO
	{
		public int		id;					// ステージID
		public int		enable_weekday;		// 有効になる曜日
		public string	stage_name;			// ステージの名称
		public string	chapter_title;		// チャプタータイトル
		public long		event_start_at;		// イベント開始
		public long		event_end_at;		// イベント終了
		public int		enable_flag;		// 有効フラグ
		public int		ip_flag;			// 限定装備出現フラグ
		public string	banner_url;			// バナー画像URL
		public int		banner_info_enable;	// バナー表示タイプ
		public string	banner_info_url;	// バナー画像表示URL
		public string	banner_info_link_url;	// バナーリンク表示URL
		public List<int> sp_auto_skill_diver_ids;
		public int		overlap_reinforce_lucky_flag;
		public long		event_close_at;		// イベント終了（強制クローズ）
		public SCAPI_EventStageLevelListWeek._EVENT_DATA event_ap;
		public SCAPI_EventStageLevelListWeek._EVENT_DATA event_exp;
		public SCAPI_EventStageLevelListWeek._EVENT_DATA event_coin;
		public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_mid;
		public SCAPI_EventStageLevelListWeek._EVENT_DATA event_drop_rate_big;
		public SCAPI_EventStageLevelListWeek._EVENT_DATA event_treasurebox_drop_rate;
		
		public bool isAllStageClear;
		public int playCountTotal;
	}
	
	[System.Serializable]
	public class EventStageEntranceResult
	{
		public int								RESULT;
		public List<_STAGE_ENTRANCE_BANNER_LIST>	STAGE_ENTRANCE_BANNER_LIST;
		public List<int>						SP_STAGE_NORMAL_LIST;
		public List<int>						SP_STAGE_KEYLOCKED_LIST;
		public List<int>						WEEK_STAGE_LIST;	// 無くなったため、予約済
		public _WEEK_STAGE_INFO					WEEK_STAGE_INFO;
		public List<int>						SUBSTORY_STAGE_LIST;// サブストーリー開放済みステージIDリスト
		public string							ACCESS_TOKEN_REGEN;
		public long								CURRENT_TIME;
	}
	

	public SCAPI_EventStageEntrance()
	{
	}
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID( "/game/eventstage/entrance/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null );
		// RESULT is reset after the request is queued, but the checks below treat only -1 as
		// invalid, so the previous lists stay in use until the reply replaces Data.
		Data.RESULT = 0;
	}
	
	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<EventStageEntranceResult>( res );
		
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		UpdateTime( Data.CURRENT_TIME );
		
		ResultCode( Data.RESULT );
		
		if( Data.RESULT == 1 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public static bool IsUpdateEventTermStage(bool isUnlocked)
	{
		if (Data == null || Data.RESULT == -1)
		{
			return false;
		}

		// isUnlocked picks the open list, otherwise the key-locked list; a missing list counts as
		// nothing new.
		List<int> list = isUnlocked ? Data.SP_STAGE_NORMAL_LIST : Data.SP_STAGE_KEYLOCKED_LIST;
		if (list == null)
		{
			return false;
		}

		// Stops at the first unsaved ID: with a server list of 101 and 102 and only 101 saved,
		// this returns true.
		foreach (int stageId in list)
		{
			if (!SaveData.Data.specialStageList.Contains(stageId))
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsUpdateEventWeekStage()
	{
		if (Data == null || Data.RESULT == -1 || Data.WEEK_STAGE_INFO == null)
		{
			return false;
		}

		// True when the single week stage ID is not saved yet.
		return !SaveData.Data.specialStageList.Contains(Data.WEEK_STAGE_INFO.id);
	}

	public static bool IsUpdateEventSubstoryStage()
	{
		if (Data == null || Data.RESULT == -1)
		{
			return false;
		}

		if (Data.SUBSTORY_STAGE_LIST == null)
		{
			return false;
		}

		foreach (int stageId in Data.SUBSTORY_STAGE_LIST)
		{
			if (!SaveData.Data.specialStageList.Contains(stageId))
			{
				return true;
			}
		}

		return false;
	}

	public static void UpdateEventTermStageList(bool isUnlocked)
	{
		if (Data == null || Data.RESULT == -1)
		{
			return;
		}

		List<int> list = isUnlocked? Data.SP_STAGE_NORMAL_LIST : Data.SP_STAGE_KEYLOCKED_LIST;
		if (list == null)
		{
			return;
		}

		// Adds only missing IDs, so repeated calls leave no duplicates; saved data is written even
		// when nothing was added.
		foreach (int stageId in list)
		{
			if (!SaveData.Data.specialStageList.Contains(stageId))
			{
				SaveData.Data.specialStageList.Add(stageId);
			}
		}

		SaveData.Save();
	}

	public static void UpdateEventWeekStageList()
	{
		if (Data == null || Data.RESULT == -1 || Data.WEEK_STAGE_INFO == null)
		{
			return;
		}

		if (!SaveData.Data.specialStageList.Contains(Data.WEEK_STAGE_INFO.id))
		{
			SaveData.Data.specialStageList.Add(Data.WEEK_STAGE_INFO.id);
		}
		SaveData.Save();
	}
	public static void UpdateEventSubstoryStageList()
	{
		if (Data == null || Data.RESULT == -1)
		{
			return;
		}
		
		if (Data.SUBSTORY_STAGE_LIST == null)
		{
			return;
		}

		foreach (int stageId in Data.SUBSTORY_STAGE_LIST)
		{
			if (!SaveData.Data.specialStageList.Contains(stageId))
			{
				SaveData.Data.specialStageList.Add(stageId);
			}
		}

		SaveData.Save();
	}
}
