// Stand-in for NGUI's UITable: places its (active) children in rows of `columns` cells sized by their widgets' bounds plus padding, then runs onReposition.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition ();
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;

	bool mReposition = false;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	void Start () { Reposition(); enabled = false; }

	void LateUpdate ()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public List<Transform> GetChildList ()
	{
		// NGUI's table can sort this list (by name or a custom rule) before placing it; here it
		// stays in hierarchy order.
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			if (!hideInactive || (t && t.gameObject.activeInHierarchy)) list.Add(t);
		}
		return list;
	}

	public void Reposition ()
	{
		mReposition = false;
		List<Transform> children = GetChildList();
		if (children.Count > 0) RepositionVariableSize(children);
		// keepWithinPanel is kept but ignored: NGUI would constrain the table inside its panel at
		// this point.
		if (onReposition != null) onReposition();
	}

	// Each column is as wide as its widest cell and each row as tall as its tallest; cells sit top-left in them.
	void RepositionVariableSize (List<Transform> children)
	{
		int cols = columns > 0 ? columns : children.Count;
		int rows = (children.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[children.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < children.Count; ++i) {
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			Vector3 scale = children[i].localScale;
			b.center = new Vector3(b.center.x * scale.x, b.center.y * scale.y, 0f);
			b.extents = new Vector3(b.extents.x * scale.x, b.extents.y * scale.y, 0f);
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}
		float xOffset = 0f, yOffset = 0f;
		for (int i = 0; i < children.Count; ++i) {
			int x = i % cols, y = i / cols;
			Bounds b = bounds[i];
			Vector3 pos = children[i].localPosition;
			pos.x = xOffset + b.extents.x - b.center.x + padding.x;
			if (direction == Direction.Down) pos.y = -yOffset - b.extents.y - b.center.y - padding.y;
			else pos.y = yOffset + b.extents.y - b.center.y + padding.y;
			children[i].localPosition = pos;
			xOffset += colWidth[x] + padding.x * 2f;
			if (x == cols - 1) {
				xOffset = 0f;
				yOffset += rowHeight[y] + padding.y * 2f;
			}
		}
	}
}
