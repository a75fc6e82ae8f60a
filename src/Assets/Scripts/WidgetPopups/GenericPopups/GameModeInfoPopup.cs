/*
 * Info popup that shows a game mode's name, description and icon, filled through UIUtil. The
 * cancel button and the back button both go through CloseDialog, which calls the stored close
 * action once and then hides.
 */
using System;
using UnityEngine;

public class GameModeInfoPopup : WidgetBase, IBackButtonResponder
{
	[InjectLinkage("Button_Cancel", 0, false)]
	private UIButton _cancelButton;

	[InjectLinkage("Icon", 0, false)]
	private UISprite _modeIcon;

	[InjectLinkage("Label_Title", 0, false)]
	private UILabel _modeNameLabel;

	[InjectLinkage("Label_Description", 0, false)]
	private UILabel _modeDescLabel;

	private Action _onCloseAction;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_cancelButton.gameObject).onClick += CloseDialog;
	}

	public void ShowPopup(Game.Mode gameMode, Action onCloseAction)
	{
		_onCloseAction = onCloseAction;
		_modeNameLabel.text = UIUtil.GetGameModeName(gameMode);
		_modeDescLabel.text = UIUtil.GetGameModeDescription(gameMode);
		UIUtil.SetSpriteBasedOnGameMode(gameMode, _modeIcon);
		Show();
	}

	public void BackButtonPressed()
	{
		CloseDialog(null);
	}

	/// <summary>
	/// The go argument is unused, which lets BackButtonPressed pass null.
	/// </summary>
	private void CloseDialog(GameObject go)
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
		if (_onCloseAction != null)
		{
			_onCloseAction();
			// Clearing the action makes it one-shot until ShowPopup stores a new one.
			_onCloseAction = null;
		}
		Hide();
	}
}
