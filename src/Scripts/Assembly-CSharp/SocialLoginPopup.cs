/*
 * Runs a modal prompt that offers social login or play as guest. Awake sets default texts and
 * wires the buttons, and OpenPopup then replaces the body and button text and stores two
 * callbacks. The social button runs the confirm callback and then closes, and the guest button
 * only closes. Hide runs the hide callback, so after a confirm both callbacks fire, confirm first.
 * Each callback is cleared once used, so it runs at most once per OpenPopup.
 */
using LansaLix;
using LansaLix.Social;
using UnityEngine;

public class SocialLoginPopup : ModalPopupBase, IBackButtonResponder
{
    #region Members

    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private UILabel _bodyLabel;

    [SerializeField]
    private UILabel _socialLoginLabel;

    [SerializeField]
    private UILabel _guestLoginLabel;

    [SerializeField]
    private UIButton _guestLoginButton;

    [SerializeField]
    private UISprite _guestLoginButtonColorSprite;

    [SerializeField]
    private UIButton _socialLoginButton;

    [SerializeField]
    private UISprite _socialLoginButtonColorSprite;

    [SerializeField]
    private UISprite _socialLoginNetworkSprite;

    /// <summary>
    /// Both callbacks are set only by OpenPopup; if the popup is shown another way, neither runs.
    /// </summary>
    private System.Action _confirmAction;
    private System.Action _hideAction;

    /// <summary>
    /// Counts Show calls since Awake and is exposed through widgetShowCount; it only ever
    /// increases.
    /// </summary>
    private int _countUIShown;
    public int widgetShowCount
    {
        get { return _countUIShown; }
        protected set { _countUIShown = value; }
    }

    #endregion

    #region Unity lifecycle

    protected override void Awake()
    {
        base.Awake();

        _socialLoginNetworkSprite.spriteName = "icon_facebook";

        _socialLoginButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _socialLoginButtonColorSprite.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;

        _guestLoginButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _guestLoginButtonColorSprite.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;

        _titleLabel.text = Localization.Get("TXTID_SOCIAL_LOGIN_PROMPT_TITLE");
        _guestLoginLabel.text = Localization.Get("TXTID_SOCIAL_PLAY_AS_GUEST");
        _bodyLabel.text = Localization.Get("TXTID_FACEBOOK_CONNECT_CALL_TO_ACTION");
        _socialLoginLabel.text = Localization.Get("TXTID_FACEBOOK_BUTTON_CONNECT");

        UIEventListener.Get(_socialLoginButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPress");

            if (_confirmAction != null)
            {
                _confirmAction();
                // Cleared after use so a later tap cannot run the same confirmation twice before
                // OpenPopup sets a new one.
                _confirmAction = null;
            }
            Hide();
        };

        UIEventListener.Get(_guestLoginButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");

            Hide();
        };

        _countUIShown = 0;
    }

    #endregion

    /// <summary>
    /// The two strings overwrite the body and button labels that Awake set, so the last OpenPopup
    /// decides the text shown.
    /// </summary>
    public void OpenPopup(string textBody, string textRequiredAction, System.Action confirmCallback, System.Action hideCallback)
    {
        _socialLoginLabel.text = textRequiredAction;
        _bodyLabel.text = textBody;
        _confirmAction = confirmCallback;
        _hideAction = hideCallback;

        Show();
    }

    #region Show/Hide

    public override void Show()
    {
        _countUIShown++;
        base.Show();
    }

    public override void Hide()
    {
        if (_hideAction != null)
        {
            _hideAction();
            // Cleared before base.Hide so nested or repeated hides cannot call it again.
            _hideAction = null;
        }

        base.Hide();
    }

    #endregion

    #region IBackButtonResponder implementation

    public void BackButtonPressed()
    {
        // This UI should not go away via a back button press
    }

    #endregion
}
