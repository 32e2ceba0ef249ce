/*
 * Starts a game stage on the server and records the drops the reply announces. Open sends whatever
 * the static EBP string holds, so MakeScoreString should run first. MakeScoreString serializes the
 * cooperator's diver ID, level and skill level, plus a list of used divers, into EBP. Done parses
 * the reply through the overridable DoneWrapping and forwards time, token and result code to the
 * base class. When the result is 1 and the connection is active, it rebuilds GlobalParamObject's
 * dropBoxs list from the treasure box flags and the goddess piece type.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_GameStart : SCAPI_Base
{
	public static string EBP;
	
	/// <summary>
	/// Data starts as an empty GameStart, so it is non-null even before the first reply.
	/// </summary>
	public static SCAPI_GameStart.GameStart Data = new SCAPI_GameStart.GameStart();
	
	public bool specialStage;
	
	public SCAPI_GameStart()
	{
	}
	
	/// <summary>
	/// Wraps the four arguments in a single STAGE_SCORE object: a, b and c take the three
	/// cooperator values and d takes the list. The JSON text is stored in EBP for the next Open.
	/// For example, ID 1001, level 50, skill 3 and one diver (7, 2) give
	/// {"STAGE_SCORE":{"a":1001,"b":50,"c":3,"d":[{"d1":7,"d2":2}]}}. The list is serialized at
	/// once, so later changes to it do not affect EBP.
	/// </summary>
	public static void MakeScoreString(int cooperatorDiverID, int cooperatorDiverLevel, int cooperatorSkillLevel, List<SCAPI_GameStart._SEND_USE_DIVER> useDiverList)
	{
		SCAPI_GameStart._SEND_STAGE_SCORE sendStageScore = new SCAPI_GameStart._SEND_STAGE_SCORE();
		sendStageScore.STAGE_SCORE.a = cooperatorDiverID;
		sendStageScore.STAGE_SCORE.b = cooperatorDiverLevel;
		sendStageScore.STAGE_SCORE.c = cooperatorSkillLevel;
		sendStageScore.STAGE_SCORE.d = useDiverList;
		SCAPI_GameStart.EBP = JsonMapper.ToJson(sendStageScore);
	}
	
	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// EBP travels as a separate body argument, and a "/" separates the token from
		// currentStringParam.
		this.sc.createConnectPost_SID_EBP("/game/start/" + this.sc.SESSION_ID + "@" + this.sc.ACCESS_TOKEN + "/" + this.sc.currentStringParam, SCAPI_GameStart.EBP, null, null);
	}
	
	/// <summary>
	/// Virtual so a subclass can parse another reply type. Done reads only the returned
	/// DoneWrapper, so any field an override leaves unset reads as false or 0 and adds no drop.
	/// </summary>
	protected virtual SCAPI_GameStart.DoneWrapper DoneWrapping(string res)
	{
		// Also replaces the static Data, so the whole reply stays readable elsewhere, including
		// the fields DoneWrapper omits.
		SCAPI_GameStart.Data = JsonMapper.ToObject<SCAPI_GameStart.GameStart>(res);
		return new SCAPI_GameStart.DoneWrapper
		{
			CURRENT_TIME = SCAPI_GameStart.Data.CURRENT_TIME,
			ACCESS_TOKEN_REGEN = SCAPI_GameStart.Data.ACCESS_TOKEN_REGEN,
			RESULT = SCAPI_GameStart.Data.RESULT,
			TREASURE_BOX1_DROP = SCAPI_GameStart.Data.TREASURE_BOX1_DROP,
			TREASURE_BOX2_DROP = SCAPI_GameStart.Data.TREASURE_BOX2_DROP,
			TREASURE_BOX3_DROP = SCAPI_GameStart.Data.TREASURE_BOX3_DROP,
			TREASURE_BOX4_DROP = SCAPI_GameStart.Data.TREASURE_BOX4_DROP,
			DROP_GODDESS_PIECE_TYPE = SCAPI_GameStart.Data.DROP_GODDESS_PIECE_TYPE
		};
	}
	
	public override bool Done(string res)
	{
		SCAPI_GameStart.DoneWrapper doneWrapper = this.DoneWrapping(res);
		base.UpdateTime(doneWrapper.CURRENT_TIME);
		base.UpdateToken(doneWrapper.ACCESS_TOKEN_REGEN);
		base.ResultCode(doneWrapper.RESULT);
		if (doneWrapper.RESULT == 1)
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				// Clearing first makes dropBoxs describe only this start. For example, boxes 1 and
				// 3 dropping with a goddess piece type of 2 give 0, 2, 10.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Clear();
				if (doneWrapper.TREASURE_BOX1_DROP)
				{
					// Box N is stored as N-1, so the four box flags map to 0 through 3 in order.
					SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(0);
				}
				if (doneWrapper.TREASURE_BOX2_DROP)
				{
					SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(1);
				}
				if (doneWrapper.TREASURE_BOX3_DROP)
				{
					SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(2);
				}
				if (doneWrapper.TREASURE_BOX4_DROP)
				{
					SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(3);
				}
				// Any positive goddess piece type adds the single marker 10; the type value itself
				// is not stored.
				if (doneWrapper.DROP_GODDESS_PIECE_TYPE > 0)
				{
					SingletonMonoBehaviour<GlobalParamObject>.Instance.dropBoxs.Add(10);
				}
			}
			// The return value depends only on RESULT, not on ConnectActive.
			return true;
		}
		return false;
	}
	
	[Serializable]
	public class _REWARD_ITEM_DATA
	{
		public int treasurebox_icon;
		
		public _REWARD_ITEM_DATA()
		{
		}
	}
	
	public class _REWARD_ITEM_DATAS
	{
		public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox1Reward;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox2Reward;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox3Reward;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA treasurebox4Reward;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardRare1;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardRare2;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardSilver1;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardSilver2;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardGold1;
		
		public SCAPI_GameStart._REWARD_ITEM_DATA luckyRewardGold2;
		
		public _REWARD_ITEM_DATAS()
		{
		}
	}
	
	public class _STAGE_SCORE
	{
		public int sid;
		
		public _STAGE_SCORE()
		{
		}
	}
	
	[Serializable]
	public class _SKILL_CHARGE_TICKET
	{
		public int inventory_id;
		
		public int item_amount;
		
		public _SKILL_CHARGE_TICKET()
		{
		}
	}
	
	public class _SKILL_CHARGE_TICKET_STOCK
	{
		public SCAPI_GameStart._SKILL_CHARGE_TICKET DIVER_ONE;
		
		public SCAPI_GameStart._SKILL_CHARGE_TICKET DIVER_ALL;
		
		public _SKILL_CHARGE_TICKET_STOCK()
		{
		}
	}
	
	[Serializable]
	public class GameStart
	{
		public int RESULT;
		
		public long PLAY_LOG_ID;
		
		public int CLIENT_MONITOR;
		
		public int USER_AP;
		
		public long AP_RECOVERY_AT;
		
		public int DIVER_INVENTORY_REMAIN_COUNT;
		
		public bool TREASURE_BOX1_DROP;
		
		public bool TREASURE_BOX2_DROP;
		
		public bool TREASURE_BOX3_DROP;
		
		public bool TREASURE_BOX4_DROP;
		
		public SCAPI_GameStart._REWARD_ITEM_DATAS REWARD_ITEM_DATAS;
		
		public SCAPI_GameStart._STAGE_SCORE STAGE_SCORE;
		
		public SCAPI_GameStart._SKILL_CHARGE_TICKET_STOCK SKILL_CHARGE_TICKET_STOCK;
		
		public int DROP_GODDESS_PIECE_TYPE;
		
		public string ACCESS_TOKEN_REGEN;
		
		public long CURRENT_TIME;
		
		public GameStart()
		{
		}
	}
	
	/// <summary>
	/// Only MakeScoreString builds this type, and its field names become the JSON keys inside EBP.
	/// </summary>
	private class __SEND_STAGE_SCORE
	{
		public int a;
		
		public int b;
		
		public int c;
		
		public List<SCAPI_GameStart._SEND_USE_DIVER> d = new List<SCAPI_GameStart._SEND_USE_DIVER>();
		
		public __SEND_STAGE_SCORE()
		{
		}
	}
	
	/// <summary>
	/// Callers build these pairs for MakeScoreString, which writes d1 and d2 to EBP unchanged.
	/// </summary>
	public class _SEND_USE_DIVER
	{
		public int d1;
		
		public int d2;
		
		public _SEND_USE_DIVER(int d1, int d2)
		{
			this.d1 = d1;
			this.d2 = d2;
		}
	}
	
	private class _SEND_STAGE_SCORE
	{
		public SCAPI_GameStart.__SEND_STAGE_SCORE STAGE_SCORE = new SCAPI_GameStart.__SEND_STAGE_SCORE();
		
		public _SEND_STAGE_SCORE()
		{
		}
	}
	
	/// <summary>
	/// Carries the part of a reply that Done reads, so Done does not depend on the concrete type
	/// parsed in DoneWrapping.
	/// </summary>
	protected class DoneWrapper
	{
		public long CURRENT_TIME;
		
		public string ACCESS_TOKEN_REGEN;
		
		public int RESULT;
		
		public bool TREASURE_BOX1_DROP;
		
		public bool TREASURE_BOX2_DROP;
		
		public bool TREASURE_BOX3_DROP;
		
		public bool TREASURE_BOX4_DROP;
		
		public int DROP_GODDESS_PIECE_TYPE;
		
		public DoneWrapper()
		{
		}
	}
}
