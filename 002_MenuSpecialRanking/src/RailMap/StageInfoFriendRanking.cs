using UnityEngine;

namespace RailMap
{
	// The friend score ranking strip of the stage window: a horizontal list and its two arrows.
	public class StageInfoFriendRanking : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_leftArrow = null;
		[SerializeField]
		private GameObject m_rightArrow = null;
		[SerializeField]
		private ScrollViewController m_scrollViewController = null;

		public void LeftArrowEnable(bool enable)
		{
			m_leftArrow.SetActive(enable);
		}

		public void RightArrowEnable(bool enable)
		{
			m_rightArrow.SetActive(enable);
		}

		public ScrollViewController GetScrollViewController()
		{
			return m_scrollViewController;
		}
	}
}
