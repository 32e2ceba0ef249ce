/*
 * Requests a gacha play, parses the drawn divers into the shared static Data, reorders them so
 * equal diver_id values are kept apart where possible, and copies the step counters back into the
 * matching SCAPI_GachaList entry. Open resets Data to an empty result and posts to the play
 * endpoint with sc.currentStringParam as the path tail, and Done then replaces Data with the
 * parsed response.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_Gacha : SCAPI_Base
{
	public static SCAPI_Gacha.GachaResult Data;

	public SCAPI_Gacha(){
	}
	
	[System.SerializableAttribute]
	
	public class _GET_DIVER_INFOS
	{
		public int id;
		public int user_id;
		public int diver_id;
		public int diver_level;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int isNewDiver;

		public string img_chb;
		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
	}
	[System.Serializable]
	public class GachaResult {
		public int GACHA_TICKET_AMOUNT;
		public List<_GET_DIVER_INFOS> GET_DIVER_INFOS = new List<_GET_DIVER_INFOS>();
		public int GEM_AMOUNT;
		
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
		public int MESSAGE_SPEAKER;
		public string MESSAGE;
		public int step_max;
		public int step_current;
		public int RESULT = 1;
	}

	/// <summary>
	/// Must name the played gacha before Done runs, because Done looks up the SCAPI_GachaList entry
	/// with this id.
	/// </summary>
	public static int playGachaId;


	public override void Open()
	{
		Data = new GachaResult();

		sc = ServerClient.Instance;
		sc.createConnectPost_SID(
		                                 "/gacha/play/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + sc.currentStringParam,null);
	}

	/// <summary>
	/// Each round starts at a random index and scans forward with wraparound for the first diver
	/// whose diver_id differs from the last one taken. When none differ, it falls back to the first
	/// remaining entry, so for diver_ids A,A,B the result can be A,B,A.
	/// </summary>
	void shuffle()
	{
		System.Collections.Generic.List<_GET_DIVER_INFOS> newList = new System.Collections.Generic.List<_GET_DIVER_INFOS>();

		int count = Data.GET_DIVER_INFOS.Count;
		int lastID = -1;
		for (int i=0; i<count; i++)
		{
			int num = Data.GET_DIVER_INFOS.Count;
			int rand = Random.Range (0, num-1);
			bool bFind = false;
			for(int j=0;j<Data.GET_DIVER_INFOS.Count;j++){
				int wk = (rand + j) % (num);
				_GET_DIVER_INFOS diver = Data.GET_DIVER_INFOS[wk];
				if( diver.diver_id != lastID ){
					lastID = diver.diver_id;
					newList.Add(diver);
					Data.GET_DIVER_INFOS.Remove(diver);
					bFind = true;
					break;
				}
			}
			
			if(!bFind){
				_GET_DIVER_INFOS diver = Data.GET_DIVER_INFOS[0];
				lastID = diver.diver_id;
				newList.Add(diver);
				Data.GET_DIVER_INFOS.Remove(diver);
			}
		}
		// Refills the existing list object instead of assigning newList, so any earlier reference
		// to it sees the new order.
		Data.GET_DIVER_INFOS.Clear();
		foreach( _GET_DIVER_INFOS info in newList )
		{
			Data.GET_DIVER_INFOS.Add(info);
		}
	}
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SCAPI_Gacha.GachaResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			if(sc.ConnectActive){
				
				if(Data.GET_DIVER_INFOS==null)
				{
					return false;
				}
				if(Data.GET_DIVER_INFOS.Count<=0)
				{
					return false;
				}
			}
			
			if( Data.GET_DIVER_INFOS.Count > 1 )
			{
				shuffle();
			}

			
			if( SCAPI_GachaList.Data != null && SCAPI_GachaList.Data.GACHA_LIST != null)
			{
				SCAPI_GachaList._GACHA_DATA data = SCAPI_GachaList.Data.GACHA_LIST.Find( (SCAPI_GachaList._GACHA_DATA x) => x.id == playGachaId );
				if( data != null )
				{
					data.step_current = Data.step_current;
					data.step_max = Data.step_max;
				}
			}

			return true;

		// Result -4103 returns true without touching Data or the gacha list.
		case -4103:
			if(sc.ConnectActive){
			}
			return true;
		default:
			return false;
		}
	}
}
