/// <summary>
/// Defens reports whether a defence skill triggers, playing the cut-in first. DEF_N triggers at
/// most i_rate times, counted in skillData.count.
/// </summary>
public class Remains : LeaderSkill {
	public Remains() {
    }

	public bool Defens(float prevHP) {
		DiverManager mgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		switch (skillData.type) {
		case LeaderSkillType.DEF_N:
			if (skillData.count < skillData.i_rate) {
				++skillData.count;
                CutIn(skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				return true;
			}
			break;

		case LeaderSkillType.DEF_NR:
			// DEF_NR compares the HP percentage before the hit. Max 1000, prevHP 500 and rate 50
			// give 50 >= 50, so it triggers.
			if (skillData.rate <= (100f * prevHP / mgr.MaxHitpoint)) {
                CutIn(skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				return true;
			}
			break;
		}

		return false;
	}
}
