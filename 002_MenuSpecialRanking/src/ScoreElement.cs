/*
 * A score variant for element rankings: only score points whose element equals the ranking's
 * designated element are aggregated. Those points get the ranking's attribution bonus as their
 * rate, but only when every diver on the field has that element. SetPartyRarity must run before
 * CanAggregate or GetOriginalRate, because it sets the party element.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class ScoreElement : ScoreBase
{
	ObscuredFloat m_rateElementBonus = 1.0f;
	ObscuredBool m_isAllSameElementParty = false;
	ELEMENT m_partyElement = ELEMENT.NONE;


	public override ObscuredBool CanAggregate( ScorePointData data = null )
	{
		// With no data there is no element to compare, so nothing is aggregated.
		if( data == null ) return false;

		return data.element == m_partyElement;
	}

	public override void SetPartyRarity( PlayScore.SCORE_INFO info )
	{
		base.SetPartyRarity( info );

		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;

		m_partyElement = (ELEMENT)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingAttribution;

		List<ELEMENT> list = new List<ELEMENT>();
		for( int i = 0 ; i < diver_manager.GetDiverNum() ; i++ )
		{
			DiverObject dO = diver_manager.Diver(i);
			list.Add( dO.Element );
		}
		// The check covers every diver on the field, the trial diver included.
		m_isAllSameElementParty = list.All( _element =>  _element == m_partyElement );
	}

	public override ObscuredFloat GetOriginalRate( ScorePointData data )
	{
		if( m_isAllSameElementParty == false || data.element != m_partyElement )
		{
			return base.GetOriginalRate( data );
		}
		return m_rateElementBonus;
	}

	public override void SetDatas()
	{
		base.SetDatas();
		// The bonus is always read from the ranking response, whatever the stage type.
		m_rateElementBonus = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT.attribution_bonus;
	}
}
