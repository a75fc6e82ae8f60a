/*
 * Runs the popup that asks friends for a gate ticket when the player reaches a gate. ShowPopup
 * works out which gate is being considered, fills up to three friend slots, and shows the widget.
 * The ask button first makes sure the player is logged in to the social network, connecting if
 * needed, and then sends the request through SocialManager. Hide runs the caller's close callback.
 * Whether the send succeeds or fails, interaction is re-enabled, on failure only after the error
 * popup is dismissed.
 */
using LansaLix;
using LansaLix.Social;
using System.Collections.Generic;
using UnityEngine;

public class GateAskFriendsPopup : WidgetBase, IBackButtonResponder
{
    #region Members

    /// <summary>
    /// Placeholder image used for any friend slot that has no friend or no profile picture; when
    /// null, a slot keeps whatever texture it already had.
    /// </summary>
    public Texture defaultPortraitTexture;

    [InjectLinkage("Button_AskFriends")]
    private UIButton _askFriendsButton;

    [InjectLinkage("Button_AskFriends/Button_BG_08")]
    private UISprite _askFriendsButtonBG;

    [InjectLinkage("Button_Cancel")]
    private UIButton _cancelButton;

    /// <summary>
    /// One portrait per friend slot, indexed 0 to 2; ShowPopup walks this list and uses the same
    /// index into _friendNameLabels, so both lists must be the same length.
    /// </summary>
    [InjectLinkage("Icon_Friend1", 0)]
    [InjectLinkage("Icon_Friend2", 1)]
    [InjectLinkage("Icon_Friend3", 2)]
    private List<UITexture> _friendPortraitTextures;

    [InjectLinkage("Label_Name1", 0)]
    [InjectLinkage("Label_Name2", 1)]
    [InjectLinkage("Label_Name3", 2)]
    private List<UILabel> _friendNameLabels;

    [InjectLinkage("Label_Title")]
    private UILabel _titleLabel;

    [InjectLinkage("Label_StarUnlock")]
    private UILabel _friendsUnlockLabel;

    [InjectLinkage("Label_Friends")]
    private UILabel _friendsLabel;

    private System.Action _onCloseAction;

    /// <summary>
    /// Set in ShowPopup to the gate just past the highest completed level, and used both for the
    /// request and for the after-login criteria check.
    /// </summary>
    private int _gateIndexBeingConsidered;

    #endregion

    #region Unity lifecycle

    protected override void Awake()
    {
        base.Awake();

        // Cancel goes through the same path as the hardware back button, so both play the cancel
        // sound and run the close callback.
        UIEventListener.Get(_cancelButton.gameObject).onClick += go =>
        {
            BackButtonPressed();
        };

        UIEventListener.Get(_askFriendsButton.gameObject).onClick += go =>
        {
            AppConfig.Instance.AudioSystem.Play("ButtonPress");

            // A request needs a social session, so a guest is taken through the connection flow
            // first and the request is sent only if that succeeds.
            if (!AppConfig.Instance.DataManager.SocialManager.IsLoggedIn)
            {
                // Interaction is locked while the connection attempt is pending, so the button
                // cannot start a second attempt.
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);

                UIUtil.AttemptSocialNetworkConnection("GetLives", (success) =>
                {
                    if (success)
                    {
                        // Logging in can bring back saved progress that already passes this gate,
                        // in which case asking is no longer needed.
                        if (AppConfig.Instance.DataManager.LocalPlayerData.HasMetGateCriteria(_gateIndexBeingConsidered))
                        {
                            // We're already over this criteria (we didn't lose data upon login?) Just hide this popup
                            Hide();
                        }
                        else
                        {
                            AskForGateTicket();
                        }
                    }
                    // Runs whether or not the connection succeeded, so a failed login leaves the
                    // popup usable again.
                    UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                });
            }
            else
            {
                AskForGateTicket();
            }
        };

        _titleLabel.text = Localization.Get("TXTID_GATE_FRIENDS_TITLE");
        _friendsUnlockLabel.text = Localization.Get("TXTID_UNLOCK_FRIENDS");
        _friendsLabel.text = Localization.Get("TXTID_ASK_FRIENDS");

        _askFriendsButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _askFriendsButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
    }

    #endregion

    #region WidgetBase implementation

    /// <summary>
    /// Every call runs the close callback before the base hide; the callback is not cleared, so
    /// each later Hide calls it again.
    /// </summary>
    public override void Hide()
    {
        if (_onCloseAction != null)
        {
            _onCloseAction();
        }

        base.Hide();
    }

    #endregion

    #region Public methods

    public void ShowPopup(System.Action onClose)
    {
        _onCloseAction = onClose;
        // Example: if the highest completed level index is 4, the gate being considered is 5.
        _gateIndexBeingConsidered = AppConfig.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex + 1;

        // Friend slots are filled in list order; with two gifters, slots 0 and 1 get their data
        // and slot 2 keeps the default portrait and an empty name.
        IList<SocialFriendWithApp> gateTicketGifters = AppConfig.Instance.DataManager.SocialManager.GetGateTicketGifterFriends();
        for (int i = 0; i < _friendPortraitTextures.Count; i++)
        {
            // Initializing with defaults
            if (defaultPortraitTexture != null) _friendPortraitTextures[i].mainTexture = defaultPortraitTexture;
            // Resetting every slot first keeps a friend from an earlier showing from remaining in
            // a slot that now has no data.
            _friendNameLabels[i].text = string.Empty;

            // Set to actual data if we have it
            if (gateTicketGifters != null && gateTicketGifters.Count > i)
            {
                SocialFriendWithApp friend = gateTicketGifters[i];
                if (friend != null)
                {
                    if (friend.ProfilePicture != null)
                    {
                        _friendPortraitTextures[i].mainTexture = friend.ProfilePicture;
                    }

                    if (friend.FirstName != null)
                    {
                        _friendNameLabels[i].text = friend.FirstName;
                    }
                }
            }
        }

        Show();
    }

    #endregion

    #region IBackButtonResponder implementation

    public void BackButtonPressed()
    {
        AppConfig.Instance.AudioSystem.Play("ButtonPressCancel");

        Hide();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Sends the ask for gift request to the user's friends.
    /// </summary>
    private void AskForGateTicket()
    {        
        // A null friend list is passed straight to SendRequest_AskForGateTicket, which decides
        // what a null list means.
        SendTicketRequest(null);
    }

    private void SendTicketRequest(List<SocialFriendGeneric> friends)
    {
        // The result arrives asynchronously through the Ready callback, after this method has
        // already returned.
        AppConfig.Instance.DataManager.SocialManager.SendRequest_AskForGateTicket(friends, _gateIndexBeingConsidered)
        .Ready((token) =>
        {
            if (!token.Success)
            {
                string popupTitle = Localization.Get("TXTID_SEND_REQUEST_FAIL_TITLE");
                string popupDescription = Localization.Get("TXTID_SEND_ASK_FOR_GATE_TICKET_FAILURE");
                // On failure interaction is restored only in the generic popup's close callback,
                // so it stays locked while the error is shown.
                MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(popupTitle, popupDescription, false, null, true, () =>
                {
                    UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                });
            }
            else
            {
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
            }
        });
    }

    #endregion
}
