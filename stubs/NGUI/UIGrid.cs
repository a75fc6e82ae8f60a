// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIGrid. When it starts it lays its children out in rows of
// maxPerLine cells (cellWidth x cellHeight), left to right then downwards, in sibling order.
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public int maxPerLine;	// 0: one single row
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	void Start()
	{
		Reposition();
		enabled = false;
	}

	public void Reposition()
	{
		int x = 0, y = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
