/*
 * Fills one reward-list row with a stage name and a joined or not-joined marker chosen from the
 * clear count.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
    public class RankingRewardListItem : MonoBehaviour
    {
        [SerializeField] private UILabel        stageName;
        [SerializeField] private GameObject     rankingTyepIcon;
        [SerializeField] private GameObject     join;
        [SerializeField] private GameObject     notJoin;

        public void SetStageName(string name)
        {
            stageName.text = name;
        }

        public void SetClearCount(int count)
        {
            // Any count above zero counts as joined; zero and negatives show notJoin.
            bool isClear = (count > 0);
            
            join   .SetActive( isClear);
            notJoin.SetActive(!isClear);
        }
    }
}
