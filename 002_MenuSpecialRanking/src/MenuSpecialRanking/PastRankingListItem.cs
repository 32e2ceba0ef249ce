/*
 * Fills one past-ranking row: the stage name label, a ranking-type icon chosen from type and
 * attribute, and a joined or not-joined marker chosen from a clear count.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
    public class PastRankingListItem : MonoBehaviour
    {
        [SerializeField] private UILabel        stageName;
        [SerializeField] private GameObject     rankingTyepIcon;
        [SerializeField] private GameObject     join;
        [SerializeField] private GameObject     notJoin;

        public void SetCategory(int rankingType, int attribute)
        {
            string atb = string.Empty;

            // COMPLETE uses suffix "e", and ELEMENT takes the suffix ElementUtil gives for the
            // attribute. Any other type leaves the suffix empty, which gives "atb_icon_128_".
            switch(rankingType)
            {
                case (int)RANKING_TYPE.COMPLETE: atb = "e";  break;
                case (int)RANKING_TYPE.ELEMENT:
                {
                    ELEMENT element = ElementUtil.Element(attribute);
                    atb = ElementUtil.Suffix(element);
					break;
				}
            }

            string spriteName = string.Format("atb_icon_128_{0}", atb);
            MenuUtil.SpriteName(rankingTyepIcon, null, spriteName);
        }

        public void SetStageName(string name)
        {
            stageName.text = name;
        }

        public void SetClearCount(int count)
        {
            // Zero or a negative count shows notJoin; one or more shows join.
            bool isClear = (count > 0);
            
            join.SetActive(isClear);
            notJoin.SetActive(!isClear);
        }
    }
}
