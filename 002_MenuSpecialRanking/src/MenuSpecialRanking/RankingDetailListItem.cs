/*
 * Fills one row of a ranking detail list with a user's name, score, rank, place, face icon and
 * grade emblem, and passes row clicks on to OnClick. Each setter writes only its own widget, so
 * the setters can be called in any order.
 */
using System;
using UnityEngine;

namespace MenuSpecialRanking
{
    public class RankingDetailListItem : MonoBehaviour
    {
        [SerializeField] private UILabel    userName;
        [SerializeField] private UILabel    score;
        [SerializeField] private UILabel    userRank;
        [SerializeField] private UISprite   rankingFrame;
        [SerializeField] private UILabel    ranking;
        [SerializeField] private UITexture  faceIcon;
        [SerializeField] private UISprite   emblem;
        [SerializeField] private ButtonObject button;
        [SerializeField] private GameObject noContinue;

        public Action OnClick;

        public void Start()
        {
            // The lambda reads OnClick at click time, not when Start runs, so a handler assigned
            // after Start still fires.
            button.callBack = (_, __) =>
            {
                OnClick.Exec();
            };
        }

        public void SetUserName(string name)
        {
            userName.text = name;
        }

        public void SetScore(long score)
        {
            // Groups thousands with the current culture's separator: 1234567 becomes "1,234,567"
            // in an English culture, and 0 prints "0".
            this.score.text = string.Format("{0:#,0}", score);
        }

        public void SetUserRank(int rank)
        {
            userRank.text = string.Format("Rank {0}", rank);
        }

        public void SetRanking(int ranking)
        {
            // Places 1 to 3 get plates ranking_plate_s_01 to _03 and hide the number label. Every
            // other value, zero and negatives included, gets plate _04 and a number from the
            // "rank_rank" template; for example, 12 fills {0} with 12.
            switch(ranking)
            {
                case 1:
                case 2:
                case 3:
                    rankingFrame.spriteName = string.Format("ranking_plate_s_{0:D2}", ranking);
                    this.ranking.gameObject.SetActive(false);
                    break;
                default:
                    rankingFrame.spriteName = "ranking_plate_s_04";
                    this.ranking.gameObject.SetActive(true);

                    string text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank");
                    this.ranking.text = string.Format(text, ranking);
                    break;
            }
        }

        public void SetFaceIcon(int diverID)
        {
            DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
            // The diver's image_id is padded to four digits, so 37 loads "chF_0037".
            MenuUtil.TextureASync(faceIcon.gameObject, (string)null, string.Format("chF_{0:D4}", diver.image_id));
        }

        public void SetEmblem(int gradeRank)
        {
            // Padded to at least two digits: 5 gives "grade_05", and 123 stays "grade_123".
            MenuUtil.SpriteName(emblem.gameObject, (string)null, string.Format("grade_{0:D2}", gradeRank));
        }

    }

}
