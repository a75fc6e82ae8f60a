/*
 * Keeps the UIRoot's manual height tied to the screen's height-to-width ratio, so the UI spans a
 * fixed width, and recomputes it every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIRoot))]
class ScaleUIRootByWidth : MonoBehaviour 
{
	[SerializeField] private int _targetWidth = 480;
    private UIRoot _root;

    public int TargetWidth { get { return _targetWidth; } }

	// Use this for initialization
	void Awake () 
	{
		_root = GetComponent<UIRoot>();
		UpdateHeight();
	}
	
	// Update is called once per frame
	void Update () 
	{
	    UpdateHeight();
	}

	void UpdateHeight()
	{
		// With a target width of 480 on a 1080x1920 screen, the height is 480*1920/1080, which
		// rounds to 853.
		_root.manualHeight = Mathf.RoundToInt(_targetWidth * ((float)Screen.height/(float)Screen.width));
	}
}
