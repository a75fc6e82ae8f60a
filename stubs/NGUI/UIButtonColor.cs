// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIButtonColor. Keeps the button's colours and tints its widget.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	[SerializeField] Color mDefaultColor = Color.white;

	public Color defaultColor
	{
		get { return mDefaultColor; }
		set
		{
			mDefaultColor = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	// Sets the widget back to the button's default colour (the game sends it again to refresh a button).
	void Start() { defaultColor = mDefaultColor; }
}
