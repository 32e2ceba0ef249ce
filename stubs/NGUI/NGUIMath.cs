// Stand-in for NGUI's NGUIMath: pivot offsets, widget bounds, spring interpolation, and point transforms through the parent chain.
using UnityEngine;

/// <summary>
/// Pivot fractions, widget bounds, spring factors, and point transforms walked through the parent
/// chain from local position, rotation and scale. SpringLerp caps deltaTime at one second: strength
/// 10 over 0.016 s gives 16 ms, so 1 − 0.99^16, about 0.15.
/// </summary>
public static class NGUIMath
{
	static public Vector2 GetPivotOffset (UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	static public Vector3 TransformPoint (Transform t, Vector3 p)
	{
		for (; t != null; t = t.parent) {
			Vector3 s = t.localScale;
			p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		return p;
	}

	static public Vector3 InverseTransformPoint (Transform t, Vector3 p)
	{
		if (t == null) return p;
		p = InverseTransformPoint(t.parent, p);
		p = Quaternion.Inverse(t.localRotation) * (p - t.localPosition);
		Vector3 s = t.localScale;
		return new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
	}

	static public Bounds CalculateRelativeWidgetBounds (Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }

	// Bounds, in relativeTo's space, of the active widgets in content and below it.
	static public Bounds CalculateRelativeWidgetBounds (Transform relativeTo, Transform content)
	{
		Vector3 min = Vector3.zero, max = Vector3.zero;
		bool isSet = false;
		if (content != null && relativeTo != null) {
			foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>()) {
				if (!w.enabled) continue;
				foreach (Vector3 wc in w.worldCorners) {
					Vector3 v = InverseTransformPoint(relativeTo, wc);
					if (isSet) {
						min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
						max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
					} else {
						min = max = v;
						isSet = true;
					}
				}
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	static public float SpringLerp (float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		return 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
	}

	static public Vector3 SpringLerp (Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}
}
