// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIToggle (a check box). A click flips its value.
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public bool value;

	void OnClick()
	{
		if (enabled) value = !value;
	}
}
