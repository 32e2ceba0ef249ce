// Stand-in for NGUI's UIRoot: scales its object so that the layout height (manualHeight) spans two world units, as NGUI's fixed-size root does.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	// The game's layout size (RootViewController sets manualHeight to 960 or 1136 at a width of 640).
	public const int LayoutWidth = 640, LayoutHeight = 1136;

	public int manualWidth = LayoutWidth;
	public int manualHeight = LayoutHeight;

	void Awake () { UpdateScale(); }
	void Update () { UpdateScale(); }

	void UpdateScale ()
	{
		if (manualHeight <= 0) return;
		float size = 2f / manualHeight;
		transform.localScale = new Vector3(size, size, size);
	}
}
