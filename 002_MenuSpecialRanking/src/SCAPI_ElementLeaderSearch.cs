/*
 * Fetches a player's attribute leader set of five diver cards and keeps it in the static Data.
 * Open sends a GET whose path ends with the server client's current string parameter, so that
 * parameter must be set beforehand. When RESULT is 1 and a connection is active, Done copies the
 * five slots into diverInfoDictionary under keys 0 to 4 in a reordered sequence. Any other result
 * returns false and leaves the dictionary unfilled.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

//属性リーダーリスト（検索）
public class SCAPI_ElementLeaderSearch : SCAPI_Base
{
	static public Response Data;
	
	/// <summary>
	/// One diver card as sent by the server: the owned card's level, experience and stat values
	/// beside its master data such as base stats, rarity, cost and evolution requirements.
	/// </summary>
	public class DiverInfo
	{
		public int id;
		public int diver_id;
		public int diver_level;				// ダイバー金ランク
		public int diver_exp;
		public int diver_life;					// 体力
		public int diver_life_promote;			// 体力（潜在解放）
		public int diver_attack;				// 攻撃力
		public int diver_attack_promote;		// 攻撃力（潜在解放）
		public int diver_heal;					// 回復力
		public int diver_heal_promote;			// 回復力（潜在解放）
		public int diver_skill_auto;
		public int diver_skill_auto_level;		// 潜在解放レベル
		public int diver_skill;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int diver_param_promote_count;
		public int diver_param_promote_reset_count;
		public long created_at;
		public string diver_name;
		public int diver_rarity;				// レア度
		public int diver_cost;					// コスト
		public int diver_base_life;				// 基礎体力
		public int diver_base_attack;			// 基礎攻撃力
		public int diver_base_heal;				// 基礎回復力
		public int diver_category_id;			// カテゴリーID
		public int diver_attribution;			// 属性
		public int diver_attribution_sub;		// 属性２
		public int diver_grow_type;				// 成長タイプ
		public int diver_max_level;				// 最大金ランク
		public int diver_max_level_over_limit;	// 最大Limitover金ランク
		public int diver_evolve;				// 進化フラグ
		public int diver_evolve_id;				// 進化前カードID
		public int diver_evolve_cost;			// 進化コスト
		public int diver_evolve_card1;
		public int diver_evolve_card2;
		public int diver_evolve_card3;
		public int diver_evolve_card4;
		public int diver_evolve_card5;				// 進化必要カード
		public int sell_flag;					// 売却フラグ
		public int evolve_num;
		public int evolve_num_status;
		public int param_promote_grade;
		public int param_promote_evolve_flag;
		public int param_promote_evolve_id;
		public int param_promote_limit_count;
		public int param_promote_reset_cost;
		public List<int> diver_overlap_reinforce_card_ids;
		public int diver_overlap_reinforce_limit_count;
		public int diver_max_level_over;		//最大レベル盛られ可否
	}
	/// <summary>
	/// The five leader slots as named in the response; Done maps them to dictionary keys.
	/// </summary>
	public class _USER_ATTRIBUTE_LEADER
	{
		public DiverInfo diver0;
		public DiverInfo diver1;
		public DiverInfo diver2;
		public DiverInfo diver3;
		public DiverInfo diver4;			
		public int diverIverdiveTotalCount;
	}

	[System.Serializable]
	public class Response
	{
		public int RESULT;
		public _USER_ATTRIBUTE_LEADER USER_ATTRIBUTE_LEADER;
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;

		/// <summary>
		/// Filled by Done from the five slots, keyed by index 0 to 4.
		/// </summary>
		public Dictionary<int,DiverInfo> diverInfoDictionary = new Dictionary<int, DiverInfo>();
	}
	
	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );
		
		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				// Add throws on an existing key, so the dictionary is emptied before the five
				// entries go in.
				Data.diverInfoDictionary.Clear();
				// Key order differs from the field names: keys 0 to 2 take diver1 to diver3, key 3
				// takes diver0 and key 4 takes diver4.
				Data.diverInfoDictionary.Add(0, Data.USER_ATTRIBUTE_LEADER.diver1);
				Data.diverInfoDictionary.Add(1, Data.USER_ATTRIBUTE_LEADER.diver2);
				Data.diverInfoDictionary.Add(2, Data.USER_ATTRIBUTE_LEADER.diver3);
				
				Data.diverInfoDictionary.Add(3, Data.USER_ATTRIBUTE_LEADER.diver0);
				Data.diverInfoDictionary.Add(4, Data.USER_ATTRIBUTE_LEADER.diver4);
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	//リクエストopen.
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet( "/user/attributeleader/search/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null );
	}

}
