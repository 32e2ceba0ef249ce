/*
 * Holds inspector-assigned references for a level menu: a scroll view and its content, a reward
 * object with its widget, collider and anchor transform, a recollection object, and back, reward
 * and recollection buttons. It has no logic of its own.
 */
using UnityEngine;

//--------------------------------------------------
// レベルメニュー
//--------------------------------------------------
public class MenuLevelParts : MonoBehaviour {
	[SerializeField] public GameObject m_scrollObject;
	[SerializeField] public GameObject m_rewardObject;
	[SerializeField] public Transform m_rewardBoneObject;
	[SerializeField] public GameObject m_recollectionObject;
	[SerializeField] public ButtonObject m_backButton;
	[SerializeField] public ButtonObject m_rewardButton;
	[SerializeField] public ButtonObject m_recollectionButton;
	[SerializeField] public UIScrollView m_scrollView;
	[SerializeField] public UIWidget m_rewardWidget;
	[SerializeField] public BoxCollider m_rewardCollider;
}
