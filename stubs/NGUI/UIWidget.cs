// Stand-in for NGUI's UIWidget: keeps colour, alpha, size, depth and pivot as set, and reports corners from them.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	UIPanel mPanel;
	UIDrawCall mDrawCall;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	// The panel that would draw this widget: the nearest one above it, else one made on the topmost object, as NGUI does.
	public UIPanel panel {
		get {
			if (mPanel == null) {
				mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
				if (mPanel == null) {
					Transform t = transform;
					while (t.parent != null) t = t.parent;
					mPanel = t.gameObject.AddComponent<UIPanel>();
				}
			}
			return mPanel;
		}
	}

	public UIDrawCall drawCall { get { return mDrawCall ?? (mDrawCall = new UIDrawCall(this)); } }

	public Vector4 drawingDimensions {
		get {
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public override Vector3[] worldCorners {
		get {
			Vector4 d = drawingDimensions;
			return CornersToWorld(transform, d.x, d.y, d.z, d.w);
		}
	}

	public void SetDimensions (int w, int h)
	{
		width = w;
		height = h;
	}

	public virtual void MakePixelPerfect () { }
	public void ResizeCollider () { }
}
