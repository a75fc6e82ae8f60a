/*
 * Displays one leaderboard row: the friend's name, rank, star total and portrait, plus a send-life
 * button that is swapped for a check mark once a life has been sent. Initialize fills the row and
 * stores the friend in SocialFriend. The click handler registered in Awake reads SocialFriend, so
 * it acts on whatever friend the latest Initialize bound. While a send is pending, the handler
 * disables the interactive elements of the whole leaderboard popup and re-enables them when the
 * async result arrives, whatever the outcome.
 */
using LansaLix.FileSystem;
using LansaLix.Social;
using UnityEngine;

public class FriendLeaderboardListItem : WidgetBase
{
    public Texture defaultPortraitTexture;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UILabel _numberOfStars;
    [SerializeField]
    private UITexture _friendPortraitTexture;
    [SerializeField]
    private UIButton _sendLifeButton;
    [SerializeField]
    private UILabel _rankLabel;
    [SerializeField]
    private GameObject _checkSpriteGO;

    public FriendLeaderboardListItem()
    {
    }

    public SocialFriendWithApp SocialFriend { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // The popup is looked up at click time and captured by the inner callback, so the same
        // object is re-enabled when the result comes back.
        UIEventListener.Get(this._sendLifeButton.gameObject).onClick += new UIEventListener.VoidDelegate((UnityEngine.GameObject go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false, 0f, false);
            FriendLeaderboardPopup friendLeaderboard = MonoSingleton<UIController>.Instance.GetWidget<FriendLeaderboardPopup>();
            UIUtil.SetInteractiveUiElementsEnabled(friendLeaderboard.gameObject, false);
            UIUtil.SendLifeToFriend(this.SocialFriend).Ready(delegate(IAsyncToken<bool> token)
            {
                // Only a successful token whose value is true hides the button. A failure or a
                // false value leaves the button visible, so the player can press it again.
                if (token.Success && token.Value)
                {
                    this._sendLifeButton.gameObject.SetActive(false);
                    this._checkSpriteGO.SetActive(true);
                }
                UIUtil.SetInteractiveUiElementsEnabled(friendLeaderboard.gameObject, true);
            });
        });
    }

    public void Initialize(SocialFriendWithApp friend, int rank)
    {
        // A null friend leaves the row's texts and SocialFriend exactly as an earlier Initialize
        // left them.
        if (friend == null)
        {
            return;
        }
        this.SocialFriend = friend;
        bool isLocalPlayer = friend.UserId == MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.UserId;
        this._nameLabel.text = friend.FullName;
        // If the bitmap font can't draw the name, a localized placeholder replaces it, chosen by
        // whether the row is the local player. Otherwise, names over 20 characters are cut to 17
        // plus "...", so a 25-character name shows as 20 characters.
        if (!UIUtil.CanRenderAllGlyphs(this._nameLabel.bitmapFont.bmFont, this._nameLabel.text))
        {
            this._nameLabel.text = !isLocalPlayer ? Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_OTHER") : Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_YOU");
        }
        else if (this._nameLabel.text.Length > 20)
        {
            this._nameLabel.text = this._nameLabel.text.Substring(0, 17) + "...";
        }
        this._nameLabel.color = !isLocalPlayer ? Color.white : Color.yellow;
        this._rankLabel.text = string.Format("{0}.", rank);
        this._numberOfStars.text = friend.GetTotalStars().ToString();
        bool recentlySentLife = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.HaveRecentlySentLifeToFriend(friend);
        // Enabled and visibility state is set on every Initialize. The button shows only for other
        // players who haven't recently been sent a life, and the check mark shows exactly when a
        // life was recently sent.
        this._sendLifeButton.isEnabled = true;
        this._sendLifeButton.gameObject.SetActive(!recentlySentLife && !isLocalPlayer);
        this._checkSpriteGO.SetActive(recentlySentLife);
        // If there is neither a profile picture nor a default texture, the portrait keeps whatever
        // texture it already had.
        if (friend.ProfilePicture != null)
        {
            this._friendPortraitTexture.mainTexture = friend.ProfilePicture;
        }
        else if (this.defaultPortraitTexture != null)
        {
            this._friendPortraitTexture.mainTexture = this.defaultPortraitTexture;
        }
    }
}
