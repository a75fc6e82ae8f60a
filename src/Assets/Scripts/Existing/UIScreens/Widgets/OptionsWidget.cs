using UnityEngine;

public class OptionsWidget : WidgetBase, ILbEventListener
{
	// inspector members
	//
	[InjectLinkage("OptionsButtonToggleRoot")]
	private GameObject _optionsToggleRoot;
	[InjectLinkage("Button_Options")]
	private UIButton _openOptionsButton;

	[InjectLinkage("Button_MuteSFX")]
	private UIButton _muteSfxButton;
	[InjectLinkage("Button_MuteMusic")]
	private UIButton _muteMusicButton;
	[InjectLinkage("Button_Quit")]
	private UIButton _quitButton;
	[InjectLinkage("Button_Info")]
	private UIButton _infoButton;

	[InjectLinkage("Button_Dismiss")]
	private GameObject _dismissButtonGameObject;

	[InjectLinkage("Label_Quit")]
	private UILabel _quitLabel;

	// private members
	//
	private bool _hasAnyActionBeenMadeThisLevel;
	
	#region WidgetBase

	protected override void Awake()
	{
		base.Awake();

		// buttons to open up extra options
		UIEventListener.Get(_openOptionsButton.gameObject).onClick += delegate(GameObject go)
		{
			if (!MonoSingleton<GameTutorial>.Instance.IsActive())
			{
				OnOptionsToggle(go);
			}
		};
		UIEventListener.Get(_dismissButtonGameObject).onClick += delegate(GameObject go)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
			EnableOptions(false);
		};

		// options button options
		UIEventListener.Get(_muteMusicButton.gameObject).onClick += delegate(GameObject go)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic = !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic;
			MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume(LansaLix.Audio.VolumeGroup.Music, (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic ? 0.0f : 1.0f));

			SetMuteOverlayState();

			// if unmuting music, start a new layer
			if (!MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteMusic)
			{
				if (MonoSingleton<GameControl>.Instance.CurrentStateName() == "GameControlStateFrontEnd")
				{
					MonoSingleton<LansaLix.Audio.AudioMusicComponent>.Instance.Play("MatchQuestMenu");
				}
				else
				{
					MonoSingleton<LansaLix.Audio.AudioMusicComponent>.Instance.Play("MatchQuestDungeon");
				}
			}

			MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(saveImmediate: true);
		};
		UIEventListener.Get(_muteSfxButton.gameObject).onClick += delegate(GameObject go)
		{
			MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteSfx = !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteSfx;
			MonoSingleton<AppConfig>.Instance.AudioSystem.SetVolume(LansaLix.Audio.VolumeGroup.SoundEffect, (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.MuteSfx ? 0.0f : 1.0f));

			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			SetMuteOverlayState();

			MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(saveImmediate: true);
		};
		UIEventListener.Get(_quitButton.gameObject).onClick += delegate(GameObject go)
		{
			ShowQuitDialog(false);
		};
		UIEventListener.Get(_infoButton.gameObject).onClick += delegate(GameObject go)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			MonoSingleton<UIController>.Instance.GoToScreen<OptionsCreditsScreen>();
		};

		EnableOptions(false);
		_quitLabel.text = Localization.Get("TXTID_BUTTON_QUIT");
	}

	#endregion
	
	#region MonoBehaviour

	void Start()
	{
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlStartPlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlRestartPlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardMatch);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerToolFinished);
	}

	#endregion

	public override void Show()
	{
		base.Show();
		LbUtil.TagRecursively(this.transform, Application.loadedLevelName == "FrontEnd" ? "Button_Map" : "Button_HUD");

		// make sure interactive elements are on, since we may have hid them
		// previously when changing screens
		UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
		EnableOptions(false);
		SetMuteOverlayState();
	}

	// `WidgetBase` interface

	public override void Hide()
	{
		// turn off the options menu if its on
		EnableOptions(false);

		// clip out
		base.Hide();
	}
	
	public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
	{
		switch (eventID)
		{
			case LbEventID.CtrlStartPlay:
			case LbEventID.CtrlRestartPlay:
				_hasAnyActionBeenMadeThisLevel = false;
				return true;

			case LbEventID.PlayerAwardMatch:
			case LbEventID.PlayerToolFinished:
				_hasAnyActionBeenMadeThisLevel = true;
				break;
		}
		return false;
	}

	public void ShowQuitDialog(bool confirmEvenIfNoActions)
	{
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");

		EnableOptions(false);

		_openOptionsButton.isEnabled = false;

		// if were not in a game don't show the dialog just go back
		if (Application.loadedLevelName == "FrontEnd")
		{
			MonoSingleton<UIController>.Instance.GoBack();
		}
		else
		{
			QuitPopup quitDialog = MonoSingleton<UIController>.Instance.GetWidget<QuitPopup>();

			if (_hasAnyActionBeenMadeThisLevel)
			{
				// they want to quit and they've done something, so we should a confirmation and tell them they're going to lose a life
				quitDialog.ShowPopup(true, this.OnQuitDialogClosed);
			}
			else if (confirmEvenIfNoActions)
			{
				// there was no action, lets not make them lose a life, but runner is going to go to tutorial again if we give no confirmation, so make sure we do that
				quitDialog.ShowPopup(false, this.OnQuitDialogClosed);
			}
			else
			{
				// they didn't take an action and didn't request a confirmation, just send them to where they asked to go (match2's could go to tutorial, etc)
				MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.CtrlQuit, new LbEventData() { miParam0 = MonoSingleton<LevelData>.Instance.level });
			}
		}
	}

	private void OnQuitDialogClosed(bool requestedQuit)
	{
		_openOptionsButton.isEnabled = true;

		if (!requestedQuit)
		{
			return;
		}

		// if they had done something, we should assume that this was a loss
		if (_hasAnyActionBeenMadeThisLevel)
		{
			MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.LoseLevel(MonoSingleton<LevelData>.Instance.level);
			MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(saveImmediate: false);
		}

		MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.CtrlQuit, new LbEventData() { miParam0 = MonoSingleton<LevelData>.Instance.level });
	}

	private void OnOptionsToggle(GameObject sender)
	{
		bool on = !_optionsToggleRoot.gameObject.activeSelf;

		AppConfig.Instance.AudioSystem.Play(on ? "ButtonPress" : "ButtonPressCancel");

		EnableOptions(on);
	}

	private void EnableOptions(bool enabledOrNot)
	{
		bool wasTitleScreen = MonoSingleton<UIController>.Instance.CurrentScreen is TitleScreen;

		_infoButton.gameObject.SetActive(wasTitleScreen);
		_quitButton.gameObject.SetActive(!wasTitleScreen);

		_optionsToggleRoot.SetActive(enabledOrNot);
	}

	private void SetMuteOverlayState()
	{
		_muteMusicButton.transform.Find("Icon_Mute").gameObject.SetActive(AppConfig.Instance.DataManager.LocalPlayerData.MuteMusic);
		_muteSfxButton.transform.Find("Icon_Mute").gameObject.SetActive(AppConfig.Instance.DataManager.LocalPlayerData.MuteSfx);
	}
}
