/*
 * Goddess skill that stands in for one of several sub-skills listed in its option string, picked
 * by weighted lottery and rotated when its turns run out. Start builds the sub-skills and picks
 * the first. Each Activate swaps in any queued pick, runs the current one, counts down its turns
 * and queues the next pick at zero. Picking copies the sub-skill's rate, num, element and name
 * into this skill and adopts its activation order, and saving stores the id positions of the
 * current and queued picks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RandomSkill : GoddessSkill {
	public class GoddessSkillSet {
		/// <summary>
		/// Position in the option's id list; also selects this entry's weight in rates.
		/// </summary>
		public int index;
		public GoddessSkill skill;
		public GoddessesData.GoddessSkillData data;
		public System.Action OnActivate;
		/// <summary>
		/// Turns left before a new pick is queued, reset from the field's goddess turn whenever the
		/// entry is set up.
		/// </summary>
		public int reminingTurn;
	}

	private List<GoddessSkillSet> skillList = new List<GoddessSkillSet>();

	private GoddessSkillSet currentSkill;
	private GoddessSkillSet nextSkill;

	private int[] rates;

	private int currentSkillIndex;
	private int nextSkillIndex;

	private int rateIndex = 1;

	public RandomSkill() {
	}

	protected override void Start() {
		base.Start();
		var options = StringParser.Parse( skillData.option );
		var list = options["id"].Split(',' );
		var rates_str = options["rate"].Split(',' );
		// Rates are matched to ids by position; each skillList entry keeps its id position in index.
		rates = System.Array.ConvertAll( rates_str , s => int.Parse( s ) );

		foreach( var si in list.Select( ( v , i ) => new { v = v , i = i } ) ) {
			var id_str = si.v;
			var index = si.i;
		
			int id = int.Parse( id_str );
			var goddessSkillSets = SingletonMonoBehaviour< RootController >.Instance.goddessData.GoddessSkillSets;
			if ( goddessSkillSets.ContainsKey( id ) ) {
				var skillData = goddessSkillSets[ id ];
				// Create also runs the sub-skill's Start; ids missing from the skill sets are
				// skipped, so their weights are never drawn.
				var skill = GoddessSkill.Create( skillData.id , false );

				skillList.Add( new GoddessSkillSet(){
					index = index,
					skill = skill,
					data = skillData
				} );
			}
		}

		currentSkill = SelectSkill();
	}

	private GoddessSkillSet SelectSkill() {
		// With weights 30 and 70, a lottery of 0 to 29 picks the first entry and 30 to 99 the
		// second; e.g. 45 gives running sums 30, then 100, which exceeds 45.
		int lottery = Random.Range( 0, skillList.Sum( s => rates[ s.index ] ) );
		int skillIndex = 0;

		int rateSum = 0;
		for ( int i = 0; i < skillList.Count; i++ ) {
			rateSum += rates[ skillList[ i ].index ];
			if ( rateSum > lottery ) {
				skillIndex = i;
				break;
			}
		}

		var newSkill = skillList[ skillIndex ];
		SetupSkill( newSkill );
		return newSkill;
	}

	private void SetupSkill( GoddessSkillSet newSkill ) {

		// Override skill data
		skillData.rate = newSkill.data.rate;
		// skillData comes from the same goddess skill id lookup that each sub-skill's Start makes,
		// so sub-skills read these overridden values.
		skillData.num = newSkill.data.num;
		skillData.element = newSkill.data.element;
		skillName = newSkill.data.skill_name;

		// Matching the sub-skill's order makes ActivateDiverAfter or ActivateEnemyAfter reach
		// Activate in the phase the sub-skill expects.
		if( newSkill.skill.IsSkillDiverAfter() ) {
			skillActivateOrder = ACTIVATE_ORDER.DIVER_AFTER;
			newSkill.OnActivate = newSkill.skill.ActivateDiverAfter;
		}
		else {
			skillActivateOrder = ACTIVATE_ORDER.ENEMY_AFTER;
			newSkill.OnActivate = newSkill.skill.ActivateEnemyAfter;
		}

		newSkill.reminingTurn = SingletonMonoBehaviour< GameSystem >.Instance.field.GetGoddessTurn();
	}

	public override bool IsSkillDiverStatus() {
		return currentSkill.skill.IsSkillDiverStatus();
	}

	protected override void Activate() {
		if( nextSkill != null ) {
			// A different entry deactivates the old one first, e.g. clearing EnemyTurnStop's
			// effects; the same entry picked again keeps running.
			if( nextSkill.GetHashCode() != currentSkill.GetHashCode() ) {
				currentSkill.skill.InActivate();
			}
			currentSkill = nextSkill;
			nextSkill = null;
		}

		// Setting up the queued pick already replaced skillName, so restore the name of the skill
		// actually running.
		skillName = currentSkill.data.skill_name;

		if ( ! currentSkill.skill.IsSkillOneShot() ) {
			currentSkill.OnActivate.Exec();
		}
		currentSkill.reminingTurn--;
		// 남은 턴이 끝나면 다음 스킬을 선택.
		if( SingletonMonoBehaviour< GameSystem >.Instance.field.GetGoddessTurnCount() >= 1 && currentSkill.reminingTurn <= 0 ) {
			// Takes over on the next Activate, but SetupSkill switches this skill's data and order
			// to the new pick right away.
			nextSkill = SelectSkill();
		}
	}

	public override void InActivate() {
		currentSkill.skill.InActivate();
		skillOneShot = false;
	}

	protected override void SetupData() {
		base.SetupData();
		if( currentSkill != null ) {
			// base.SetupData resets skillName to the goddess's own skill, so keep the current
			// pick's name.
			skillName = currentSkill.data.skill_name;
		}
	}

	public override void Write( PlayData._GODDESS_INFO info ) {
		base.Write( info );
		// Runs after base.Write, so anything the sub-skill writes, such as EnemyTurnStop's target
		// indices, replaces this skill's values.
		currentSkill.skill.Write( info );
		info.skillIndex[0] = currentSkill.index;
		// -1 marks that no pick is queued, which Restore checks.
		info.skillIndex[1] = nextSkill != null ? nextSkill.index : -1;
	}

	public override void Restore( PlayData._GODDESS_INFO info ) {
		// Indices are id positions in the option string, so restoring needs the same option string
		// that was used when saving.
		currentSkill = skillList.First( s => s.index == info.skillIndex[0] );
		// Resets the remaining turns to the field's goddess turn, so turns used before saving are
		// not kept.
		SetupSkill( currentSkill );
		currentSkill.skill.Restore( info );
		if( info.skillIndex[1] != -1 ) {
			nextSkill = skillList.First( s => s.index == info.skillIndex[1] );
			// Set up last, so this skill's data and order end up those of the queued pick, as they
			// were at save time.
			SetupSkill( nextSkill );
		}
	}
}
