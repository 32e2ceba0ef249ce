/*
 * Configures a small face icon. Attribute, sub-attribute and rarity frames are chosen by building
 * sprite names from suffixes, and the face image is loaded asynchronously by image ID.
 */
using UnityEngine;

public class FaceIconSimpleObject : MonoBehaviour {
    [SerializeField] private GameObject m_attributeSubObject;
    [SerializeField] private UISprite m_attribute;
    [SerializeField] private UISprite m_attributeSub;
    [SerializeField] private UISprite m_frame;
    [SerializeField] private UISprite m_rareFrame;
    [SerializeField] private UISprite m_attributeBg;

    //================================================================================
    //  属性設定
    //================================================================================
    public void SetAttribute(ELEMENT attribution ) {
        string sname = ElementUtil.Suffix(attribution);
        // Each sprite here is optional and updated only if assigned in the inspector.
        if (m_attribute) {
            m_attribute.spriteName = "atb_icon_48_" + sname;
        }
        if (m_frame) {
            m_frame.spriteName = "atb_frame_" + sname;
        }
        if (m_attributeBg) {
            m_attributeBg.spriteName = "party_faceicon_frame_" + sname;
        }
    }
    public void SetSubAttribute( ELEMENT subAttribution ) {
        // NONE leaves the sub-attribute untouched. Otherwise the sub icon is shown and the main
        // icon's fill is halved, so both share the space. These fields are used without checks.
        if (subAttribution != ELEMENT.NONE) {
            m_attributeSubObject.SetActive(true);
            m_attributeSub.spriteName = "atb_icon_48_" + ElementUtil.Suffix(subAttribution);
            m_attribute.fillAmount = 0.5f;
        }
    }

    //================================================================================
    //  レアリティ設定
    //================================================================================
    public void SetRarity( int rarity ) {
        m_rareFrame.spriteName = "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix( rarity );
    }

    //================================================================================
    //  フェイス変更
    //================================================================================
    public void SetFaceIcon(int imageId) {
        // The image name is chF_ plus the ID padded to four digits (12 becomes chF_0012), loaded
        // from faceicon with a .png extension.
        MenuUtil.TextureASync(this.gameObject, "faceicon", "chF_" + string.Format("{0:D4}", imageId), null, ".png");
    }

}
