/*
 * Drives one stage banner of the ranking menu. Callers set the banner texture from a URL, the
 * ranking-type icon, the AP cost and remaining-time labels, the conditions button and the key-lock
 * overlay. Bonus icons are added one at a time into a UIGrid. Text comes from MessageData
 * templates and times from ServerClient. Icons are only ever added, never removed, so each Add
 * call adds one more child.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MenuSpecialRanking
{
    public class RankingStageBanner : MonoBehaviour
    {
        [SerializeField] private GameObject     banner;
        [SerializeField] private GameObject     rankingTyepIcon;
        [SerializeField] private GameObject     remainingTime;
        [SerializeField] private GameObject     apCost;
        [SerializeField] private GameObject noContinue;
        [SerializeField] private ButtonObject   buttonConditions;
        [SerializeField] private UIGrid         iconArea;
        [SerializeField] private GameObject     prefabAPDown;
        [SerializeField] private GameObject     prefabCoinUp;
        [SerializeField] private GameObject     prefabExpUp;
        [SerializeField] private GameObject     prefabRewardUp;
        [SerializeField] private GameObject     prefabDropUp;
		[SerializeField] private GameObject		KeyLockObj;
		[SerializeField] private UIWidget		KeyLockIconWidget;

        public void SetBannerImage(string url)
        {
            // A null or empty URL skips loading and leaves the banner texture unchanged.
            if (!string.IsNullOrEmpty(url))
            {
                SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner, (string)null, url, WebFileManager.TYPE.BANNER);
            }
        }

        public void SetRankingTypeIcon(int rankingType, int attribute=0)
        {
            string atb = string.Empty;

            // attribute is read only for ELEMENT. COMPLETE gives suffix "e", and any other type
            // gives an empty suffix, as in the past-ranking rows.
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
            MenuUtil.SpriteName(rankingTyepIcon, (string)null, spriteName);
        }

        public void SetAP(int cost)
        {
            string text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap");
            MenuUtil.LabelText(apCost, (string)null, string.Format(text, cost));
        }

        public void SetRemainingTime(long ranking_end_at)
        {
            // Once the end time has passed by the server's clock, the label itself is hidden;
            // before that, it shows ServerClient's end-time string.
            if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(ranking_end_at))
            {
                MenuUtil.Active(remainingTime, (string)null, false);
            }
            else
            {
                string endTimeString = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(ranking_end_at);
                MenuUtil.LabelText(remainingTime, (string)null, endTimeString);
            }
        }

        public void TextNoContinueActive(bool isActive)
        {
            noContinue.SetActive(isActive);
        }

        public void TextApCostActive(bool isActive)
        {
            // Toggles the label's parent, so whatever sits beside the label under that parent
            // hides with it; the label must have a parent transform.
            apCost.transform.parent.gameObject.SetActive(isActive);
        }

        public void TextReminingTimeActive(bool isActive)
        {
            remainingTime.transform.parent.gameObject.SetActive(isActive);
        }

        public void SetConditionsButtonEvent(Action action)
        {
            // Each call replaces the previous callback, and the captured action runs on click.
            buttonConditions.callBack = (_, __) => 
            {
                action.Exec();
            };
        }

        private GameObject AddIcon(GameObject icon)
        {
            // Instantiates the prefab under the grid and repositions after every add, so icons are
            // laid out in call order.
            GameObject go = NGUITools.AddChild(iconArea.gameObject, icon);
            go.transform.localRotation = new Quaternion(0, 180, 0, 0);
            
            iconArea.Reposition();

            return go;
        }

        public void AddApDownIcon(int number)
        {
            GameObject go = AddIcon(prefabAPDown);
            string text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "percent");
            // The number goes into the "percent" template unchanged, so callers pass the value to
            // show. MenuSpecialTop, by contrast, turns an AP effective_amount of 30 into 70 before
            // formatting.
            MenuUtil.LabelText(go, "value", string.Format(text, number));
        }

        public void AddCoinUpIcon(int number)
        {
            GameObject go = AddIcon(prefabCoinUp);
            string text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale");
            MenuUtil.LabelText(go, "value", string.Format(text, number));
        }

        public void AddExpUpIcon(int number)
        {
            GameObject go = AddIcon(prefabExpUp);
            string text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale");
            MenuUtil.LabelText(go, "value", string.Format(text, number));
        }

        public void AddRewardUpIcon(int up)
        {
            GameObject go = AddIcon(prefabRewardUp);
            // An up of 1 shows arrow_01 and 2 shows arrow_02; any other value hides both.
            MenuUtil.Active(go, "arrow_01", up == 1);
            MenuUtil.Active(go, "arrow_02", up == 2);
        }

        public void AddDropUpIcon(int up)
        {
            GameObject go = AddIcon(prefabDropUp);
            MenuUtil.Active(go, "arrow_01", up == 1);
            MenuUtil.Active(go, "arrow_02", up == 2);
        }

		public void SetKeyLock( bool LockActive, int KeyItemId )
		{
				// The overlay follows LockActive either way, but the icon color is only changed
				// when locked.
				KeyLockObj.SetActive( LockActive );

			if ( LockActive ) {

				// Linear search of the item data for KeyItemId; if no item matches, the icon keeps
				// its previous color.
				SCAPI_ItemList.ITEM keyItem = SCAPI_ItemList.Data.GAME_DATA.gameDataItem.FirstOrDefault( ( SCAPI_ItemList.ITEM o ) => o.id == KeyItemId );
				if ( keyItem != null )
				{
					KeyLockIconWidget.color = SaveData.GetIconSpriteColor( keyItem.item_icon );
				}
			}
		}
    }
}
