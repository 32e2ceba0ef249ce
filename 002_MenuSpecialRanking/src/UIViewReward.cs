/*
 * Shows a single reward as either an item icon or a diver icon. The public Setup copies the
 * reward's fields into the serialized values and calls the private Setup. That method activates
 * the icon matching isDiver, deactivates the other and fills in the active one. A null reward
 * hides both icons.
 */
using UnityEngine;

public class UIViewReward : MonoBehaviour
{
    [SerializeField] private ItemIcon itemIcon;
    [SerializeField] private FaceIconSimpleObject diverIcon;

    // 直接値をセットアップ
    [SerializeField] private bool  isDiver;
    [SerializeField] private int   iconId;
    [SerializeField] private int   itemId;

    // 周りくどいセットアップ
    public virtual void Setup(MissionReward reward) {       
        if (reward != null) {
            isDiver = reward.isDiver;
            iconId = reward.itemIcon;
            itemId = reward.itemId;
            Setup();
        }
        else {
            if (itemIcon) {
                itemIcon.gameObject.SetActive(false);
            }
            if( diverIcon ) {
                diverIcon.gameObject.SetActive(false);
            }
        }
    }

    // 直接的なセットアップ
    private void Setup()   {
        if (itemIcon) {
            itemIcon.gameObject.SetActive(!isDiver);
            if (!isDiver) {
                string imageName = SaveData.GetIconSpriteName(iconId);
                itemIcon.SetIcon(
                    imageName,
                    SaveData.GetIconFrameSpriteName(iconId),
                    SaveData.GetIconBGSpriteName(iconId),
                    SaveData.GetIconSpriteColor(iconId)
                );
                // For ticket icons, a prefab loaded by the same sprite name is added as a child
                // and its bg is tinted. Other items remove any earlier ticket clone so a reused
                // icon does not keep it.
                if (imageName.Contains("gacha_ticket_base")) {
                    GameObject add = NGUITools.AddChild(itemIcon.gameObject, Resources.Load(imageName) as GameObject);
                    add.transform.FindChild("bg").GetComponent<UISprite>().color = SaveData.GetIconSpriteColor(iconId);
                }
                else if (null != itemIcon.gameObject.transform.FindChild("gacha_ticket_base(Clone)")) {
                    NGUITools.DestroyImmediate(itemIcon.gameObject.transform.FindChild("gacha_ticket_base(Clone)").gameObject);
                }
            }
        }

        if( diverIcon ) {
            diverIcon.gameObject.SetActive(isDiver);
            if (isDiver) {
                // Divers are looked up by itemId in DiverSets; iconId is used only for items.
                DiversData.DiverData diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[itemId];
                diverIcon.SetFaceIcon(diver.image_id);
                diverIcon.SetAttribute((ELEMENT)diver.attribution);
                diverIcon.SetSubAttribute((ELEMENT)diver.attribution_sub);
                diverIcon.SetRarity(diver.rarity);
            }
        }
    }
}
