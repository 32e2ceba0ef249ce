/// <summary>
/// Returns skillData.rate for SCORE_R when ch_num is 1, or when ch_num is 0 and SpecialStageType is
/// 3. Otherwise it returns 1.
/// </summary>
public class ScoreSpRate : LeaderSkill {
    public ScoreSpRate() {
	}
	public float ScoreRate() {
		float ret = 1.0f;
		switch(skillData.type)
		{
		case LeaderSkillType.SCORE_R:
            if((0 == skillData.ch_num && 3 == SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType) ||
                1 == skillData.ch_num)
			{
				ret *= skillData.rate;
			}
            break;
        }
        return ret;
    }
}
