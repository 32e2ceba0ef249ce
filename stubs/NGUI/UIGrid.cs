// Stand-in for NGUI's UIGrid: places its children in order on a grid of cellWidth x cellHeight, on Reposition or on the next Update after repositionNow.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;

	bool mReposition = false;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	void Start () { Reposition(); enabled = false; }

	void Update ()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public List<Transform> GetChildList ()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			if (!hideInactive || (t && t.gameObject.activeSelf)) list.Add(t);
		}
		return list;
	}

	public void Reposition ()
	{
		mReposition = false;
		int x = 0, y = 0;
		// Unlike NGUI's grid, there is no sorting option and no pivot: children keep hierarchy
		// order and the first cell sits at the grid's origin.
		foreach (Transform t in GetChildList()) {
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, depth) : new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0) {
				x = 0;
				++y;
			}
		}
	}

	static public int SortHorizontal (Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	static public int SortVertical (Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }
}
