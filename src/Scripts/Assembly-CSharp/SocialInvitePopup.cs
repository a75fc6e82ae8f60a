/*
 * Shows a modal invite prompt that tells the player to invite friends. The avatar icon is chosen
 * whenever the popup is shown. Sending an invite closes the popup only on success, and cancel or
 * back closes it with the cancel sound. Every close records when the player may next be asked and
 * saves the player, so the prompt is held off after each showing.
 */
using LansaLix;
using LansaLix.FileSystem;
using LansaLix.Social;
using UnityEngine;

public class SocialInvitePopup : ModalPopupBase, IBackButtonResponder
{
    #region Members

    [SerializeField]
    private UISprite _explorerIcon;

    [SerializeField]
    private UIButton _inviteButton;

    [SerializeField]
    private UISprite _inviteButtonBG;

    [SerializeField]
    private UIButton _cancelButton;

    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private UILabel _bodyLabel;

    [SerializeField]
    private UILabel _inviteButtonLabel;

    #endregion

    #region Unity lifecycle

    protected override void Awake()
	{
        UIEventListener.Get(_inviteButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPress");

            // The invite runs asynchronously; if it fails the popup stays open, so the player can
            // retry or cancel.
            UIUtil.SendGameInvite(base.gameObject, null).Ready(token =>
            {
                if (token.Success)
                {
                    Hide();
                }
            });
        };

        UIEventListener.Get(_cancelButton.gameObject).onClick += go =>
        {
            BackButtonPressed();
        };

        _titleLabel.text = Localization.Get("TXTID_INVITE_POPUP_TITLE");
        _bodyLabel.text = Localization.Get("TXTID_INVITE_POPUP_BODY");
        _inviteButtonLabel.text = Localization.Get("TXTID_INVITE_POPUP_INVITEBUTTON");

		_inviteButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _inviteButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
    }

    #endregion

    #region Show/Hide

    public override void Show()
    {
        base.Show();

        PlayerData.AvatarType avatarType = AppConfig.Instance.DataManager.LocalPlayerData.Avatar;
        // Male gets the male icon; Female and any other avatar value, including an unchosen one,
        // fall through to the female icon.
        switch (avatarType)
        {
            case PlayerData.AvatarType.Male:
                _explorerIcon.spriteName = "Icon_Avatar_Male";
                break;
            case PlayerData.AvatarType.Female:
            default:
                _explorerIcon.spriteName = "Icon_Avatar_Female";
                break;
        }

        // Sizes the sprite to the newly chosen image's native dimensions, since the two icons may
        // differ.
        _explorerIcon.MakePixelPerfect();
    }

    public override void Hide()
    {
        // Both a successful invite and a cancel reach this line, so either one pushes the next
        // prompt back by INVITE_NAG_TIME from now.
        AppConfig.Instance.DataManager.LocalPlayerData.NextInviteAskTimeUtc = System.DateTime.UtcNow + PlayerData.INVITE_NAG_TIME;
        AppConfig.Instance.DataManager.SaveLocalPlayer();

        base.Hide();
    }

    #endregion

    #region IBackButtonResponder implementation

    public void BackButtonPressed()
    {
        AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");

        Hide();
    }

    #endregion
}
