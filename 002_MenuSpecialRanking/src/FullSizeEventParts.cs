/*
 * Holds inspector-assigned references to an event title label, opening transforms and widgets.
 */
using UnityEngine;

public class FullSizeEventParts : MonoBehaviour {
	public UILabel m_titleLabel;
	public Transform m_opening;
	public Transform m_tapBone;
	public UIWidget m_openingLogoWidget;
	public UIWidget m_openingBackgroundWidget;
}
