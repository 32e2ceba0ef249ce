// GlobalParamObject.SpecialStageType values (StageType numbering).
public enum SPECIAL_STAGE_TYPE { TRIAL_FIGHT = (int)StageType.Ranking }
