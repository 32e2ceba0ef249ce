// Stand-in for NGUI's UIDrawCall: nothing is drawn; it only hands out the material copy the scripts set shader values on.
using UnityEngine;

public class UIDrawCall
{
	UIWidget mWidget;
	Material mDynamicMat;

	public UIDrawCall (UIWidget widget) { mWidget = widget; }

	public Material dynamicMaterial {
		get {
			if (mDynamicMat == null) {
				UITexture tex = mWidget as UITexture;
				mDynamicMat = new Material(tex != null ? tex.shader : null);
			}
			return mDynamicMat;
		}
	}
}
