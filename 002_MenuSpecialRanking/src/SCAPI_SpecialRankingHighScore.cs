/*
 * Loads high-score party data into SaveData.friendPartySets. Open empties that list and posts the
 * request with the caller-set string parameter. On RESULT 1 with an active connection, Done
 * appends five DiverInfo entries, one per party slot, and fills them through setInfo from diver1
 * to diver5. Done returns true whatever RESULT is.
 */
using UnityEngine;
using LitJson;

/*========================================================================*)
C-73: ランキングステージ ハイスコアデータ取得
*)========================================================================*/
public class SCAPI_SpecialRankingHighScore : SCAPI_Base
{
	static public SpecialRankingHighScore	Data;

	//初期化
	public override void Open()
	{
		sc = ServerClient.Instance;
		// Cleared here rather than in Done, so a failed or offline reply leaves the list empty
		// instead of holding an earlier party.
		SaveData.friendPartySets.Clear();

		sc.createConnectPost_SID("/rankingstage/detail/get/highscore/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	/// <summary>
	/// A null slot leaves info at its defaults, but the entry is still in the list, so list index i
	/// matches party slot i. Exp and the three promote values are set to 0 because the reply
	/// carries none of them.
	/// </summary>
	void setInfo(SaveData.DiverInfo info, SCAPI_SpecialRankingHighScore.diver_info di)
	{
		if (di == null) return;
		info.DiverID					= di.diverId;
		info.Level						= di.diverLevel;
		info.Exp						= 0;
		info.SkillLevel					= di.diverSkillLevel;
		info.hp							= di.diverLife;
		info.atk						= di.diverAttack;
		info.heal						= di.diverHeal;
		info.diver_attack_promote		= 0;
		info.diver_heal_promote			= 0;
		info.diver_life_promote			= 0;
		info.overlap_count				= di.diverOverdiveCount;
	}

	// Done
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SpecialRankingHighScore>(res);
		
		//通信時間の更新
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			// 通信可能であれば、ランキング情報を更新
			if ( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				for( int i = 0; i < 5; ++i )
				{
					SaveData.DiverInfo info = new SaveData.DiverInfo();
					SaveData.friendPartySets.Add (info);
					// The entry is added before it is filled; since DiverInfo is filled through
					// the same reference, setInfo's writes show up in the list.
					setInfo(info, Data.HIGH_SCORE_INFO.party_info.getDiverInfoFromIndex(i));
				}
			}
			return true;
		}
		
		return true;
	}
	

	[System.Serializable]
	public class diver_info {
		public int diverId;
		public int diverLevel;
		public int diverLife;
		public int diverAttack;
		public int diverHeal;
		public int diverSkillLevel;
		public int diverOverdiveCount;
	}

	[System.Serializable]
	public class _party_info 
	{
		public SCAPI_SpecialRankingHighScore.diver_info 	diver1;
		public SCAPI_SpecialRankingHighScore.diver_info 	diver2;
		public SCAPI_SpecialRankingHighScore.diver_info 	diver3;
		public SCAPI_SpecialRankingHighScore.diver_info 	diver4;
		public SCAPI_SpecialRankingHighScore.diver_info 	diver5;

		public SCAPI_SpecialRankingHighScore.diver_info getDiverInfoFromIndex(int idx)
		{
			// Indices 0 to 4 map to diver1 to diver5; any other index returns null, which setInfo
			// skips.
			switch(idx){
			case 0: return diver1;
			case 1: return diver2;
			case 2: return diver3;
			case 3: return diver4;
			case 4: return diver5;
			}
			return null;
		}
	}
	
	[System.Serializable]
	public class _HIGH_SCORE_INFO 
	{
		public SCAPI_SpecialRankingHighScore._party_info	party_info = new _party_info();
	}
	
	[System.Serializable]
	public class SpecialRankingHighScore
	{
		public int						RESULT;
		public SCAPI_SpecialRankingHighScore._HIGH_SCORE_INFO	HIGH_SCORE_INFO;
		public long						CURRENT_TIME;
	}
}
