/*
 * Button widget for a timed offer. A click disables its own controls and opens
 * SpecialOfferTimedPopup, whose close callback re-enables them. UpdateTimer formats the remaining
 * time for the label.
 */
using System;
using UnityEngine;

public class DealWidget : WidgetBase
{
	[SerializeField]
	private UIButton _dealButton;

	[SerializeField]
	private UILabel _dealLabel;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_dealButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, false);
			MonoSingleton<UIController>.Instance.GetWidget<SpecialOfferTimedPopup>().ShowPopup(delegate
			{
				UIUtil.SetInteractiveUiElementsEnabled(base.gameObject, true);
			});
		};
	}

	public void UpdateTimer(TimeSpan timeDisplay)
	{
		// Days are folded into hours. For example, 4 days 5 hours 7 minutes gives 101 hours and
		// shows "101:07". Under an hour, 12 minutes 9 seconds shows "12:09". Anything else shows
		// hours and minutes.
		int totalHours = 24 * timeDisplay.Days + timeDisplay.Hours;
		if (totalHours > 99)
		{
			_dealLabel.text = string.Format("{0:D3}:{1:D2}", totalHours, timeDisplay.Minutes);
		}
		else if (totalHours < 1)
		{
			_dealLabel.text = string.Format("{0:D2}:{1:D2}", timeDisplay.Minutes, timeDisplay.Seconds);
		}
		else
		{
			_dealLabel.text = string.Format("{0:D2}:{1:D2}", totalHours, timeDisplay.Minutes);
		}
	}
}
