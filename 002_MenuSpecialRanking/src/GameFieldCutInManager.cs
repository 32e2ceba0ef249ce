/*
 * Forwards each cut-in request unchanged to the serialized prd_Skill_CutIn, except that the leader
 * cut-in passes the inverted leader flag.
 */
using UnityEngine;

public class GameFieldCutInManager : GameFieldManager<GameFieldCutInManager> {

	[SerializeField]
	private prd_Skill_CutIn cutIn;

	public void StartLeaderSkillCutIn( bool leader, ELEMENT elem, Texture face, string name, string info, int diverID ) {
		// The callee receives !leader, so true here arrives as false.
		cutIn.StartLeaderSkillCutIn(!leader, elem, face, name, info, diverID);
	}

	public void StartGoddessSkillCutIn( Texture face, string text ) {
		cutIn.StartGoddessSkillCutIn(face, text);
	}

	public void StartEnemySkillCutIn( string text ) {
		cutIn.StartEnemySkillCutIn(text);
	}

	public void StartDiverSkillCutIn(ELEMENT elem, string text, Texture body, int diverID) {
		cutIn.StartDiverSkillCutIn(elem, text, body, diverID);
	}

	public void StartComboCutIn(float val) {
		cutIn.StartComboCutIn(val);
	}
}
