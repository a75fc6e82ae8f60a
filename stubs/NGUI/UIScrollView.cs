// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIScrollView. Scrolling moves the panel and shifts its clip offset back.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	// Scroll back to the start: undo all movement of the panel.
	public void ResetPosition()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) return;
		Vector2 off = panel.clipOffset;
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x + off.x, pos.y + off.y, pos.z);
		panel.clipOffset = Vector2.zero;
	}
}
