using System;
using UnityEngine;

public class QuitPopup : ModalPopupBase, IBackButtonResponder
{
	// inspector members
	#region InspectorMembers

	[InjectLinkage("Button_Quit")]
	private UIButton _quitButton;
	[InjectLinkage("Button_Cancel")]
	private UIButton _cancelButton;

	[InjectLinkage("Label_Title")]
	private UILabel _titleLabel;
	[InjectLinkage("Label_Info")]
	private UILabel _infoLabel;

	[InjectLinkage("Label_Quit")]
	private UILabel _quitLabel;

	#endregion //InspectorMembers
	
	// properties
	#region Properties

	// the way this dialog is currently setup it is only used for confirming the
	// player wants to quit, in the future this could be expanded via inspctor
	// configuration to provide other functionality however this is the only use
	// right now.
	private System.Action<bool> _onQuitAction;

	#endregion //Properties

	#region WidgetBase

	protected override void Awake()
	{
		base.Awake();

		// button callbacks
		UIEventListener.Get(_quitButton.gameObject).onClick += delegate(GameObject go)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");

			if (_onQuitAction != null)
			{
				_onQuitAction(true);
				_onQuitAction = null;
			}

			Hide();
		};

		UIEventListener.Get(_cancelButton.gameObject).onClick += CloseDialog;
		
		_titleLabel.text = Localization.Get("TXTID_QUIT_TITLE");
		
		_quitLabel.text = Localization.Get("TXTID_BUTTON_QUIT");
	}

	#endregion //WidgetBase

	#region QuitPopup

	/**
	 * Show
	 *
	 * Allows the owner to specify different body info based on what criteria they use
	 */
	public void ShowPopup(bool willLoseLife, System.Action<bool> onQuitAction)
	{
		// based on context update what the dialog is telling the player
		_infoLabel.text = willLoseLife ? Localization.Get("TXTID_QUIT_LOSE_LIFE") : Localization.Get("TXTID_QUIT_SAFELY");
		_onQuitAction = onQuitAction;
		Show();
	}

	#endregion //QuitPopup

	#region IBackButtonResponder

	public void BackButtonPressed()
	{
		CloseDialog(null);
	}

	#endregion

	private void CloseDialog(GameObject go)
	{
		AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");
		if (_onQuitAction != null)
		{
			_onQuitAction(false);
			_onQuitAction = null;
		}
		Hide();
	}
}
