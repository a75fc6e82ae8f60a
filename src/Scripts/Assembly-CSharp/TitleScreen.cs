/*
 * Runs the title screen, with a play button and a social connect button. Play sends a player with
 * no chosen avatar to avatar selection and everyone else to the map. The connect button starts a
 * social connection, and the social UI is refreshed when the login status changes, when the screen
 * is entered, and on the frame after a connection attempt ends. The refresh shows the connect
 * button only when SocialManager can log in, and may ask for the service to be installed. Entering
 * the screen shows the options widget and exiting hides it.
 */
using LansaLix;
using LansaLix.FileSystem;
using LansaLix.Social;

public class TitleScreen : ScreenBase
{
    #region Members

    [InjectLinkage("Button_Play")]
    private UIButton _playButton;

    [InjectLinkage("Button_Social")]
    private UIButton _socialButton;

    [InjectLinkage("Button_BG_10")]
    private UISprite _socialButtonBG;

    [InjectLinkage("Label_Play")]
    private UILabel _playLabel;

    [InjectLinkage("Label_SocialConnect")]
    private UILabel _socialConnectLabel;

    [InjectLinkage("Icon_Social")]
    private UISprite _socialIcon;

    [InjectLinkage("PR_Logo")]
    private UnityEngine.GameObject _standardLogoGameObject;

    /// <summary>
    /// Set by the connection callback so UpdateSocialNetworkUI runs from Update on a later frame
    /// instead of inside the callback.
    /// </summary>
    private bool _updateFacebookButton;
    #endregion

    #region Unity lifecycle

    protected override void Awake ()
    {
        base.Awake ();

        UIEventListener.Get(_playButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPressAlt");

            if (AppConfig.Instance.DataManager.LocalPlayerData.Avatar == PlayerData.AvatarType.Unspecified)
            {
                MonoSingleton<UIController>.Instance.GoToScreen<ChooseAvatarScreen>();
            }
            else
            {
                MonoSingleton<UIController>.Instance.GoToScreen<MapScreen>();
            }
        };

        _playLabel.text = Localization.Get("TXTID_BUTTON_PLAY");
        // The key is built by SocialManager from "BUTTON_CONNECT", so the text follows the active
        // social platform.
        _socialConnectLabel.text = Localization.Get(SocialManager.MakeSocialPlatformStringID("BUTTON_CONNECT"));
        _socialIcon.spriteName = "icon_facebook";

        _socialButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _socialButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
    }

    #endregion

    /// <summary>
    /// Social wiring happens in Start rather than Awake.
    /// </summary>
    private void Start()
    {
        AppConfig.Instance.DataManager.SocialManager.LoginStatusChanged += (sender, eventArgs) =>
        {
            UpdateSocialNetworkUI();
        };

        UIEventListener.Get(_socialButton.gameObject).onClick += go =>
        {
            UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);

            UIUtil.AttemptSocialNetworkConnection("Title", (success) =>
            {
                // Runs on success and failure alike, so the screen is always unlocked after an
                // attempt.
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);

                _updateFacebookButton = true;
                // The connection flow may have left the button mid-animation, so its visual state
                // is restored here.
                UIUtil.FixButtonAnimationState(_socialButton.gameObject);
            });
        };
    }

    private void Update()
    {
        if (_updateFacebookButton)
        {
            UpdateSocialNetworkUI();
            // Cleared after the refresh so it runs once per connection attempt.
            _updateFacebookButton = false;
        }
    }

    private void UpdateSocialNetworkUI()
    {
        // Hidden entirely when login is not possible, and shown again on a later refresh if that
        // changes.
        _socialButton.gameObject.SetActive(AppConfig.Instance.DataManager.SocialManager.CanLogin);
        if (AppConfig.Instance.DataManager.SocialManager.ShouldRequestServiceInstallation())
        {
            AppConfig.Instance.DataManager.SocialManager.RequestServiceInstallation(null);
        }
    }

    #region ScreenBase implementation

    public override void EnterScreen(ScreenContext context)
    {
        base.EnterScreen(context);

        UpdateSocialNetworkUI();

        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Show();
        // Runs after the options widget is shown and passes this screen's object to the data
        // manager.
        AppConfig.Instance.DataManager.OnEnteredTitleScreen(this.gameObject);
    }

    public override void ExitScreen()
    {
        // Hidden before the base exit, matching the Show in EnterScreen.
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Hide();

        base.ExitScreen();
    }

    #endregion
}
