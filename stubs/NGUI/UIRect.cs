// Stand-in for NGUI's UIRect: the common base of widgets and panels (alpha, finalAlpha, root, worldCorners, anchors).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// Anchors are not laid out here.
	public class AnchorPoint
	{
		public void SetVertical (Transform parent, float localPos) { }
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
	public abstract Vector3[] worldCorners { get; }

	public UIRect parent { get { Transform p = transform.parent; return p != null ? NGUITools.FindInParents<UIRect>(p.gameObject) : null; } }

	public float finalAlpha { get { UIRect p = parent; return p != null ? p.finalAlpha * alpha : alpha; } }

	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }

	// Corners x0..x1, y0..y1 in this object's space, in NGUI's order (bottom-left, top-left, top-right, bottom-right), to world space.
	protected Vector3[] CornersToWorld (Transform t, float x0, float y0, float x1, float y1)
	{
		return new Vector3[] {
			NGUIMath.TransformPoint(t, new Vector3(x0, y0, 0f)),
			NGUIMath.TransformPoint(t, new Vector3(x0, y1, 0f)),
			NGUIMath.TransformPoint(t, new Vector3(x1, y1, 0f)),
			NGUIMath.TransformPoint(t, new Vector3(x1, y0, 0f)),
		};
	}
}
