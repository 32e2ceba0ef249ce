// Stand-in for NGUI's UIPanel: keeps alpha, depth, clip region and clip offset; reports the corners and size of what it shows.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	// A panel with a clip region shows that region; one without shows the whole screen (the root's layout size).
	public bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	public Vector2 GetViewSize ()
	{
		if (hasClipping) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot r = root;
		return r != null ? new Vector2(r.manualWidth, r.manualHeight) : new Vector2(UIRoot.LayoutWidth, UIRoot.LayoutHeight);
	}

	// Centre and size of the shown area in the panel's space.
	public Vector4 finalClipRegion {
		get {
			Vector2 size = GetViewSize();
			if (hasClipping) return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
			return new Vector4(0f, 0f, size.x, size.y);
		}
	}

	public override Vector3[] worldCorners {
		get {
			Vector4 cr = finalClipRegion;
			float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
			return CornersToWorld(transform, cr.x - hx, cr.y - hy, cr.x + hx, cr.y + hy);
		}
	}

	public void Refresh () { }
	public void SetDirty () { }
}
