/*
 * Wraps a grid and its optional anchor so a manager can move the grid under a panel and anchor it
 * there, then detach and hide it.
 */
using UnityEngine;

/// <summary>
/// defines a UIGrid and UIAnchor pair for use by the BoardGridMgr, to anchor the grid
/// </summary>
[AddComponentMenu("GamePlay Systems/MatchZ/HUD/GridWidget")]
public class BoardGridWidget : MonoBehaviour
{
    [System.NonSerialized]
    [HideInInspector]
	public UIGrid mUiGrid;
    [System.NonSerialized]
    [HideInInspector]
    public UIAnchor mUiAnchor;


	//------------------------------------------------------
	public void Init()
	{
		// Must run before Activate or Deactivate; until then mUiAnchor is null and the anchor is
		// never retargeted.
		mUiGrid = GetComponent<UIGrid>();
		mUiAnchor = GetComponent<UIAnchor>();
	}

	//------------------------------------------------------
	public void Activate(UIPanel panel)
	{
		gameObject.SetActive(true);
		transform.parent = panel.transform;
		if(mUiAnchor != null)
		{
			mUiAnchor.container = panel.gameObject;
		}
	}

	//------------------------------------------------------
	public void Deactivate()
	{
		// The anchor is detached before the object is deactivated, so it no longer points at the
		// old panel.
		if(mUiAnchor != null)
		{
			mUiAnchor.container = null;
		}
		gameObject.SetActive(false);
	}

	//------------------------------------------------------
	// MonoBehaviour Virtuals...
	void Start()
	{
		
	}

	//------------------------------------------------------
	void Update()
	{
		
	}
}
