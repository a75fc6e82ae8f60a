// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIPanel. Keeps alpha and clip region; no rendering.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector2 mClipOffset;
	[SerializeField] Vector4 mClipRegion;	// center x, center y, width, height (local)
	public bool widgetsAreStatic;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector4 baseClipRegion { get { return mClipRegion; } set { mClipRegion = value; } }

	// Nothing is drawn, so there are no draw calls to rebuild.
	public void SetDirty() { }
}
