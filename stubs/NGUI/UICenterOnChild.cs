// Stand-in for NGUI's UICenterOnChild: picks the child nearest the scroll view's centre and springs the view onto it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback (GameObject centeredObject);

	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;
	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start () { Recenter(); }

	public void Recenter ()
	{
		if (mScrollView == null) {
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			// Disables itself without a message; NGUI's also logs a warning that a parent scroll
			// view is needed.
			if (mScrollView == null) {
				enabled = false;
				return;
			}
			mScrollView.centerOnChild = this;
		}
		Transform trans = transform;
		if (trans.childCount == 0) return;
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		// NGUI shifts the picking point by this momentum before clearing it; here the plain centre
		// is used.
		mScrollView.currentMomentum = Vector3.zero;
		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < trans.childCount; ++i) {
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float sqrDist = Vector3.SqrMagnitude(t.position - panelCenter);
			if (sqrDist < min) {
				min = sqrDist;
				closest = t;
			}
		}
		CenterOn(closest, panelCenter);
	}

	public void CenterOn (Transform target)
	{
		if (mScrollView != null) {
			Vector3[] corners = mScrollView.panel.worldCorners;
			CenterOn(target, (corners[2] + corners[0]) * 0.5f);
		}
	}

	void CenterOn (Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null) {
			Transform panelTrans = mScrollView.panel.transform;
			mCenteredObject = target.gameObject;
			Vector3 localOffset = NGUIMath.InverseTransformPoint(panelTrans, target.position) - NGUIMath.InverseTransformPoint(panelTrans, panelCenter);
			if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
			if (!mScrollView.canMoveVertically) localOffset.y = 0f;
			localOffset.z = 0f;
			SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
		} else {
			mCenteredObject = null;
		}
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
