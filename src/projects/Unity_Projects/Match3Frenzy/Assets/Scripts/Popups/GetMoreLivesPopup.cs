/*
 * A modal popup that offers two ways to get more lives: buying them through the tool purchase
 * popup, or asking friends through the social manager. ShowPopup stores a close callback and shows
 * the buy button only when the player has no lives left. The callback gets true after a successful
 * purchase and false when the popup is cancelled or closed with the back button. Awake wires the
 * button handlers and sets the localized labels once, and Update refreshes the next-life countdown
 * every frame. While a purchase or social request is pending, the popup's own interactive elements
 * are disabled, and they are re-enabled when the request resolves.
 */
using UnityEngine;
using LansaLix;
using LansaLix.FileSystem;
using LansaLix.Social;

public class GetMoreLivesPopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Label_Counter_Timer")] private UILabel _timeLabel;
    [InjectLinkage("Button_BuyMore")] private UIButton _buyMoreButton;
    [InjectLinkage("Button_AskFriends")] private UIButton _askFriendsButton;
    [InjectLinkage("Button_AskFriends/Button_BG_08")] private UISprite _askFriendsButtonBG;
    [InjectLinkage("Button_Cancel")] private UIButton _cancelButton;
    [InjectLinkage("Label_OutOfMoves")] private UILabel _outOfMovesLabel;
    [InjectLinkage("Label_TimeToNextLife")] private UILabel _timeToNextLifeLabel;
    [InjectLinkage("Label_Buy")] private UILabel _buyLabel;
    [InjectLinkage("Label_AskFriends")] private UILabel _askFriendsLabel;

    /// <summary>
    /// Set by ShowPopup. It is called with true when lives were bought and with false when the
    /// popup is dismissed without buying.
    /// </summary>
    private System.Action<bool> _onClosedAction = null;

    public void ShowPopup(System.Action<bool> onClosedAction = null)
    {
        _onClosedAction = onClosedAction;

        // The buy button is hidden while the player still has at least one life.
        _buyMoreButton.gameObject.SetActive(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Lives == 0);

        this.Show();
    }

    public void BackButtonPressed()
    {
        if (_onClosedAction != null)
        {
            _onClosedAction(false);
            // Cleared so that a second back press cannot call it again. The cancel button handler
            // calls it without clearing it.
            _onClosedAction = null;
        }
        this.Hide();
    }

    public override void Hide()
    {
        // The cancel sound plays on every Hide, including the one after a successful purchase.
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
        base.Hide();
    }

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_cancelButton.gameObject).onClick += (GameObject go) =>
            {
                if (_onClosedAction != null)
                {
                    _onClosedAction(false);
                }
                this.Hide();
            };

        UIEventListener.Get(_buyMoreButton.gameObject).onClick += (GameObject go) =>
            {
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
                // Elements stay disabled until the purchase popup reports back; its callback
                // re-enables them whether or not the purchase succeeded.
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
                var toolPurchasePopup = MonoSingleton<UIController>.Instance.GetWidget<ToolPurchasePopup>();

                // Level 0 is passed while the game is in its front-end state; otherwise the
                // current level number is sent.
                var levelNumber = 0;
                if (MonoSingleton<GameControl>.Instance.CurrentStateName() != "GameControlStateFrontEnd")
                {
                    levelNumber = LevelData.Instance.level;
                }

                toolPurchasePopup.InitializeForLivesPurchase(levelNumber, delegate (bool purchaseSuccessful)
                {
                    UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);
                    if (purchaseSuccessful)
                    {
                        // The popup is hidden before the callback runs, so it is already closing
                        // when the caller reacts to the purchase.
                        Hide();
                        if (_onClosedAction != null)
                        {
                            _onClosedAction(true);
                        }
                    }
                });
                toolPurchasePopup.Show();
            };

        UIEventListener.Get(_askFriendsButton.gameObject).onClick += (GameObject go) =>
            {
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
                MonoSingleton<AppConfig>.Instance.Analytics.LogDialogOpen("Social_AskForLives");

                // When not logged in, a connection attempt comes first and the request is sent
                // only if it succeeds. A logged-in player goes straight to SendLivesRequest.
                if (!MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.IsLoggedIn)
                {
                    UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
                    UIUtil.AttemptSocialNetworkConnection("GetLives", delegate(bool success)
                    {
                        if (success)
                        {
                            // Passes a null friend list, the same as the logged-in path.
                            MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SendRequest_AskForExtraLife(null).Ready(delegate(IAsyncToken<bool> token)
                            {
                                if (!token.Success)
                                {
                                    string title = Localization.Get("TXTID_SEND_REQUEST_FAIL_TITLE");
                                    string body = Localization.Get("TXTID_SEND_ASK_FOR_EXTRA_LIVES_FAILURE");
                                    // After a failure, elements stay disabled until the error
                                    // popup's close delegate runs.
                                    MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(title, body, false, null, true, delegate()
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
                        else
                        {
                            UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                        }
                    });
                }
                else
                {
                    SendLivesRequest(null);
                }
            };

        _outOfMovesLabel.text = Localization.Get("TXTID_GET_MORE_LIVES");
        _timeToNextLifeLabel.text = Localization.Get("TXTID_TIME_TO_NEXT_LIFE");
        _buyLabel.text = Localization.Get("TXTID_BUY_LIVES");
        _askFriendsLabel.text = Localization.Get("TXTID_ASK_FRIENDS");

        // The tint is applied to both the button and its background sprite so they match.
        _askFriendsButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _askFriendsButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
    }

    private void Update()
    {
        var playerData = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData;
        if (playerData == null)
        {
            return;
        }

        var timeSpan = playerData.TimeUntilNextLife;
        // A zero span shows "-". Otherwise only the Minutes and Seconds parts are shown, so 1 hour
        // 5 minutes 7 seconds would display as "05:07".
        if (timeSpan != System.TimeSpan.Zero)
        {
            _timeLabel.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            _timeLabel.text = "-";
        }
    }

    /// <summary>
    /// Sends the ask-for-lives request to the given friends (null from the logged-in button path)
    /// and handles its asynchronous result.
    /// </summary>
    void SendLivesRequest(System.Collections.Generic.List<LansaLix.Social.SocialFriendGeneric> friends)
    {
        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.SendRequest_AskForExtraLife(friends).Ready(delegate(IAsyncToken<bool> token)
        {
            if (!token.Success)
            {
                // Disabled while the failure popup is open and restored by its close delegate; on
                // success, the elements are simply enabled.
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);

                string title = Localization.Get("TXTID_SEND_REQUEST_FAIL_TITLE");
                string body = Localization.Get("TXTID_SEND_ASK_FOR_EXTRA_LIVES_FAILURE");
                MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(title, body, false, null, true, delegate()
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
}
