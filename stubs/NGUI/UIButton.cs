// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIButton. Disabling a button disables its collider, so clicks
// (see UICamera.Notify) no longer reach it.
using UnityEngine;

public class UIButton : UIButtonColor
{
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return enabled && (col == null || col.enabled);
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
		}
	}
}
