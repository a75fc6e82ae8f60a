/*
 * Drives the options and credits screen. Awake wires the cancel, logout and notifications clicks
 * once. Each EnterScreen restarts a looping scroll of the credits label, loads the notifications
 * checkbox from saved player data, and sets the logout button and user ID from the social
 * manager's login state. Login changes raised by the social manager only set a flag, which Update
 * applies. ExitScreen kills the tween that EnterScreen created, so the two are meant to be called
 * in pairs.
 */
using Holoville.HOTween;
using LansaLix.Social;
using UnityEngine;

public class OptionsCreditsScreen : ScreenBase
{
	[InjectLinkage("Button_SocialLogout", 0, false)]
	private UIButton _socialLogoutButton;

	[InjectLinkage("Icon_Social", 0, false)]
	private UISprite _socialIcon;

	[InjectLinkage("Button_BG_10", 0, false)]
	private UISprite _socialLogoutButtonBG;

	[InjectLinkage("Button_Cancel", 0, false)]
	private UIButton _cancelButton;

	[InjectLinkage("Checkbox_Notifications", 0, false)]
	private UIToggle _notificationsCheckbox;

	[InjectLinkage("Panel_Credits", 0, false)]
	private UIPanel _creditsPanel;

	[InjectLinkage("Label_Credits", 0, false)]
	private UILabel _creditsLabel;

	[InjectLinkage("TopRightAnchor", 0, false)]
	private UIAnchor _topRightAnchor;

	[InjectLinkage("Label_Notifications", 0, false)]
	private UILabel _notificationsLabel;

	[InjectLinkage("Label_SocialConnect", 0, false)]
	private UILabel _socialConnectLabel;

	[InjectLinkage("Label_UserID", 0, false)]
	private UILabel _userIdLabel;

	[SerializeField]
	private GameObject _cheatScreenPrefab;

	private Tweener _creditsTween;

	/// <summary>
	/// Set by the LoginStatusChanged handler and cleared by Update after the button is refreshed,
	/// so the button change happens on the next frame rather than inside the event callback.
	/// </summary>
	private bool _updateFacebookButton;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(_cancelButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
			MonoSingleton<UIController>.Instance.GoBack();
		};
		UIEventListener.Get(_socialLogoutButton.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.Logout();
		};
		UIEventListener.Get(_notificationsCheckbox.gameObject).onClick += delegate
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
			// The checkbox shows notifications as enabled, so the stored flag is its inverse;
			// saving at once keeps the choice.
			MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.DisableNotifications = !_notificationsCheckbox.value;
			MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer(true);
		};
		// The handler only raises a flag; the button itself is changed in Update.
		MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LoginStatusChanged += delegate
		{
			_updateFacebookButton = true;
		};
		_notificationsLabel.text = Localization.Get("TXTID_BUTTON_NOTIFICATIONS");
		_socialConnectLabel.text = Localization.Get("TXTID_BUTTON_LOGOUT");
		_socialIcon.spriteName = "icon_facebook";
		_socialLogoutButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
		_socialLogoutButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
	}

	private void Update()
	{
		if (_updateFacebookButton)
		{
			UpdateFacebookButton();
			_updateFacebookButton = false;
		}
	}

	private void UpdateFacebookButton()
	{
		// Only the LoggedIn status shows the button; every other status hides it.
		bool active = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.LoginStatus == SocialManager.SocialLoginStatus.LoggedIn;
		_socialLogoutButton.gameObject.SetActive(active);
	}

	public override void EnterScreen(ScreenContext context)
	{
		base.EnterScreen(context);
		_socialLogoutButton.gameObject.SetActive(MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsLoggedIn);
		// Worked numbers: with a clip height of 400 the label starts at y = -200, the bottom edge
		// of the clip region. It then moves at constant speed over 30 seconds to its own height
		// plus 200, for example 800 + 200 = 1000. After that it jumps back and repeats without end
		// (loop count -1).
		float halfClipHeight = _creditsPanel.baseClipRegion.w * 0.5f;
		_creditsLabel.transform.localPosition = new Vector3(0f, 0f - halfClipHeight, -1f);
		_creditsTween = HOTween.To(_creditsLabel.transform, 30f, new TweenParms().Prop("localPosition", new Vector3(0f, (float)_creditsLabel.height + halfClipHeight, -1f)).Loops(-1, LoopType.Restart).Ease(EaseType.Linear));
		_notificationsCheckbox.value = !MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.DisableNotifications;
		UpdateFacebookButton();
		// Logged-out players get an empty label rather than a stale ID.
		_userIdLabel.text = ((!MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsLoggedIn) ? string.Empty : string.Format("UID: {0}", MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.UserId));
	}

	public override void ExitScreen()
	{
		base.ExitScreen();
		// Stops the endless loop; without this, each later EnterScreen would add another tween on
		// the same label.
		HOTween.Kill(_creditsTween);
	}
}
