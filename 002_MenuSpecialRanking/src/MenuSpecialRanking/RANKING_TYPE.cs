namespace MenuSpecialRanking
{
    // ranking_type of a ranking (the numbers of RankingType).
    public enum RANKING_TYPE { COMPLETE = (int)RankingType.EIGHTEEN, ELEMENT = (int)RankingType.ELEMENT }
}
