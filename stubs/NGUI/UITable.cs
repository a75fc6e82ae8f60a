// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UITable. Reposition lays the active children out in a table of
// `columns` columns (0: one row), each cell as large as the widgets under it plus padding, from the top-left downwards.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public int columns;
	public Vector2 padding = Vector2.zero;

	public List<Transform> children
	{
		get
		{
			var list = new List<Transform>();
			for (int i = 0; i < transform.childCount; ++i) list.Add(transform.GetChild(i));
			return list;
		}
	}

	public void Reposition()
	{
		var items = new List<Transform>();
		foreach (Transform t in children) if (t.gameObject.activeSelf) items.Add(t);
		var bounds = new List<Bounds>();
		foreach (Transform t in items) bounds.Add(NGUITools.RelativeWidgetBounds(t));

		int cols = columns > 0 ? columns : Mathf.Max(1, items.Count);
		var colWidth = new float[cols];
		var rowHeight = new float[(items.Count + cols - 1) / cols];
		for (int i = 0; i < items.Count; ++i)
		{
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}

		float y = 0f;
		for (int r = 0; r < rowHeight.Length; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < items.Count; ++c)
			{
				Transform t = items[r * cols + c];
				Bounds b = bounds[r * cols + c];
				// put the cell's top-left corner at (x + padding, y - padding)
				t.localPosition = new Vector3(x + padding.x - b.min.x, y - padding.y - b.max.y, t.localPosition.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y -= rowHeight[r] + padding.y * 2f;
		}
	}
}
