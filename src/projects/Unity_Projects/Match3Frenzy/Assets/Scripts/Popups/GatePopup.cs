/*
 * Modal popup offering ways to open a gate: buy the unlock, ask friends, watch a video ad, or open
 * the shop from the balance button. ShowPopup stores the gate index and an opened callback, and
 * the buy and ask-friends handlers read both later, so callers should open it through ShowPopup
 * rather than Show. Each flow that opens another popup first turns this popup's interactive
 * elements off, and turns them back on in that popup's callback. The currency balance label is
 * refreshed every frame by Update, and also in ShowPopup and after the shop closes.
 */
using UnityEngine;
using LansaLix;
using LansaLix.Social;

public class GatePopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Button_Cancel")] private UIButton _cancelButton;
    [InjectLinkage("Button_BuyUnlock")] private UIButton _buyUnlockButton;
    [InjectLinkage("Button_AskFriends")] private UIButton _socailUnlockButton;
    [InjectLinkage("Button_AskFriends/Button_BG_10")] private UISprite _socialUnlockButtonBG;
    [InjectLinkage("Button_WatchVids")] private UIButton _videoButton;
    [InjectLinkage("Label_Title")] private UILabel _titleLabel;
    [InjectLinkage("Label_Friends")] private UILabel _friendsLabel;
    [InjectLinkage("Label_Buy")] private UILabel _buyLabel;
    [InjectLinkage("Label_OR_Friends")] private GameObject _askFriendsOrLabel;
    [InjectLinkage("Button_WatchVids/Label_Buy")] private UILabel _videoLabel;

    [InjectLinkage("Button_Balance")] private UIButton _balanceButton;
    [InjectLinkage("Label_BalanceTitle")] private UILabel _balanceLabel;
    [InjectLinkage("Label_Balance")] private UILabel _balanceAmountLabel;

    private int _gateIndex;
    private System.Action _onGateOpened;

    protected override void Awake()
    {
        base.Awake();

        // The cancel button goes through BackButtonPressed, so the on-screen button and the
        // back-button path play the same cancel sound and hide the same way.
        UIEventListener.Get(_cancelButton.gameObject).onClick += (GameObject go) => { this.BackButtonPressed(); };

        UIEventListener.Get(_buyUnlockButton.gameObject).onClick += (GameObject go) => 
        { 
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress"); 
            UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
            var toolPurchasePopup = MonoSingleton<UIController>.Instance.GetWidget<ToolPurchasePopup>();
            // On a successful purchase the gate-opened callback runs before Hide. On failure
            // interaction is restored and the popup stays open for another choice.
            toolPurchasePopup.InitializeForGateUnlockPurchase(_gateIndex, delegate(bool purchaseSuccessful)
            {
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                if (purchaseSuccessful)
                {
                    if (_onGateOpened != null)
                    {
                        _onGateOpened();
                    }
                    this.Hide();
                }
            });
            toolPurchasePopup.Show();
        };

        UIEventListener.Get(_socailUnlockButton.gameObject).onClick += (GameObject go) => 
        { 
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            MonoSingleton<AppConfig>.Instance.Analytics.LogDialogOpen("Social_AskForGateTicket");

            UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);

            // This path does not call _onGateOpened. It hides the popup only if the local player
            // data reports the criteria for _gateIndex as met once the ask-friends popup is done.
            MonoSingleton<UIController>.Instance.GetWidget<GateAskFriendsPopup>().ShowPopup(() => {
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);

                if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HasMetGateCriteria(_gateIndex))
                {
                    this.Hide();
                }
            });
        };

        UIEventListener.Get(_videoButton.gameObject).onClick += (GameObject go) => 
        { 
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            UIUtil.AttemptCurrencyVideoRewardAd(gameObject);
        };

        UIEventListener.Get(_balanceButton.gameObject).onClick += (GameObject go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            OpenShopPopup();
        };

        _titleLabel.text = Localization.Get("TXTID_GATE_POPUP_TITLE");
        _friendsLabel.text = Localization.Get("TXTID_GATE_POPUP_ASK_FRIENDS");
        _buyLabel.text = Localization.Get("TXTID_PURCHASE_GATE");
        _videoLabel.text = Localization.Get("TXTID_PURCHASE_WATCH_VIDEO");
        _balanceLabel.text = Localization.Get("TXTID_PURCHASE_BALANCE");

		_socailUnlockButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
		_socialUnlockButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
    }

    private void Update()
    {
        // Re-read every frame so the balance shown tracks currency changes made by the video
        // reward or other popups while this one is open.
        _balanceAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();
    }

    public void ShowPopup(int gateIndex, System.Action onGateOpened)
    {
        _gateIndex = gateIndex;
        _onGateOpened = onGateOpened;

        // Set here as well so the first frame after Show already shows the right amount.
        _balanceAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();

        this.Show();
    }

    public void BackButtonPressed()
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
        this.Hide();
    }

    private void OpenShopPopup()
    {
        UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
        var popup = MonoSingleton<UIController>.Instance.GetWidget<ShopPopup>();
        // The hide action runs whether or not currency was bought, and it restores interaction and
        // refreshes the balance in both cases.
        popup.SetHideAction((bool currencyWasPurchased) => {
            UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
            _balanceAmountLabel.text = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Currency.ToString();
        });
        popup.Show();
    }
}
