// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIAnchor. Places its object at a side of the container (panel clip
// region or widget) or of the screen, plus a relative and a pixel offset.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	void Start() { Update(); }

	void Update()
	{
		UIPanel panel = container != null ? container.GetComponent<UIPanel>() : null;
		UIWidget widget = container != null && panel == null ? container.GetComponent<UIWidget>() : null;
		Camera cam = uiCamera ?? UICamera.mainCamera ?? Camera.main;
		float x0, y0, w, h;
		if (panel != null && panel.baseClipRegion.z > 0f)
		{
			Vector4 cr = panel.baseClipRegion;
			w = cr.z; h = cr.w;
			x0 = cr.x + panel.clipOffset.x - w * 0.5f;
			y0 = cr.y + panel.clipOffset.y - h * 0.5f;
		}
		else if (widget != null)
		{
			Vector4 d = widget.drawingDimensions;
			x0 = d.x; y0 = d.y; w = d.z - d.x; h = d.w - d.y;
		}
		else if (cam != null)
		{
			x0 = 0f; y0 = 0f; w = Screen.width; h = Screen.height;
		}
		else return;

		int s = (int)side;
		float fx = side == Side.Center || side == Side.Top || side == Side.Bottom ? 0.5f : (s >= 4 && s <= 6 ? 1f : 0f);
		float fy = side == Side.Center || side == Side.Left || side == Side.Right ? 0.5f : (s >= 2 && s <= 4 ? 1f : 0f);
		Vector3 v = new Vector3(x0 + w * fx + pixelOffset.x + relativeOffset.x * w, y0 + h * fy + pixelOffset.y + relativeOffset.y * h, 0f);

		if (panel != null || widget != null)
		{
			v = container.transform.TransformPoint(new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), 0f));
			v.z = transform.position.z;
		}
		else
		{
			v.z = cam.WorldToScreenPoint(transform.position).z;
			v = cam.ScreenToWorldPoint(v);
		}
		transform.position = v;
		if (runOnlyOnce) enabled = false;
	}
}
