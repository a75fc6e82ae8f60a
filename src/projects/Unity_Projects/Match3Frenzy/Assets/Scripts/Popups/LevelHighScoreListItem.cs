/*
 * One leaderboard row showing a friend's name, score, rank and portrait, with a button to send
 * that friend a life. Initialize fills the row from a LeaderboardEntry and keeps the friend for
 * the send-life click. While a send is in flight, the high-scores widget and, if it is open, the
 * level win popup are made non-interactive until the async token reports back.
 */
using UnityEngine;
using LansaLix;
using LansaLix.FileSystem;
using LansaLix.Social;

public class LevelHighScoreListItem : WidgetBase
{
    public Texture defaultPortraitTexture;

    [InjectLinkage("Name")] private UILabel _nameLabel;
    [InjectLinkage("Score")] private UILabel _scoreLabel;
    [InjectLinkage("Place")] private UILabel _rankLabel;
    [InjectLinkage("Button_SendLife")] private UIButton _sendLifeButton;
    [InjectLinkage("Frame_BG_07")] private Transform _frameTransform;
    [InjectLinkage("Icon_Player")] private UITexture _playerPortraitTexture;
    [InjectLinkage("Icon_Checkmark")] private UISprite _sentLifeCheckmarkIcon;

    private SocialFriendWithApp _socialFriend;

    protected override void Awake()
    {
        base.Awake();

        UIEventListener.Get(_sendLifeButton.gameObject).onClick += (GameObject obj) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
            SendLifeToFriend(_socialFriend);
        };
    }

    public void Initialize(LeaderboardEntry entry)
    {
        _socialFriend = entry.SocialFriend;

        bool isSelf = string.Equals(_socialFriend.UserId, MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.UserId);
        string name = _socialFriend.FirstName;
        // If the label's bitmap font cannot draw every glyph of the name, a localized "you" or
        // "other" placeholder is shown instead. The choice depends on whether the row's user id
        // matches the signed-in user.
        if (!UIUtil.CanRenderAllGlyphs(_nameLabel.bitmapFont.bmFont, name))
        {
            name = isSelf ? Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_YOU") : Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_OTHER");
        }
        else if (name.Length > 12)
        {
            name = name.Substring(0, 11) + "...";
        }
        _nameLabel.text = name;

        _nameLabel.color = entry.IsPlayer ? Color.yellow : Color.white;

        _scoreLabel.text = UIUtil.ToFormattedString(entry.Score);
        _rankLabel.text = string.Format("#{0}", entry.Rank);

        // The player's own row sits at x 0 and other rows are shifted 25 units left. The portrait
        // gets the same offset but keeps its own z.
        _frameTransform.localPosition = new Vector3(entry.IsPlayer ? 0.0f : -25.0f, -5.0f, 0.0f);
        _playerPortraitTexture.transform.localPosition = new Vector3(entry.IsPlayer ? 0.0f : -25.0f, -5.0f, _playerPortraitTexture.transform.localPosition.z);

        if (_socialFriend.ProfilePicture != null)
        {
            _playerPortraitTexture.mainTexture = _socialFriend.ProfilePicture;
        }
        else if (defaultPortraitTexture != null)
        {
            _playerPortraitTexture.mainTexture = defaultPortraitTexture;
        }

        bool sentLifeToFriend = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.HaveRecentlySentLifeToFriend(_socialFriend);
        _sentLifeCheckmarkIcon.gameObject.SetActive(sentLifeToFriend);
        // The send button shows only on other players' rows where no life was recently sent.
        // isEnabled mirrors its visibility.
        _sendLifeButton.gameObject.SetActive(!entry.IsPlayer && !sentLifeToFriend);
        _sendLifeButton.isEnabled = _sendLifeButton.gameObject.activeSelf;
    }

    void SendLifeToFriend(SocialFriendWithApp friend)
    {
        if (friend == null)
            return;

        SetHighscoreUiButtonsEnabled(false);
        UIUtil.SendLifeToFriend(friend).Ready(delegate(IAsyncToken<bool> token)
        {
            // On failure the row is left unchanged so the player can try again. The buttons are
            // re-enabled either way.
            if (token.Success)
            {
                _sentLifeCheckmarkIcon.gameObject.SetActive(true);
                _sendLifeButton.gameObject.SetActive(false);
            }
            SetHighscoreUiButtonsEnabled(true);
        });
    }

    private static void SetHighscoreUiButtonsEnabled(bool enableButtons)
    {
        LevelWinPopup winPopup = MonoSingleton<UIController>.Instance.GetWidget<LevelWinPopup>();
        if (winPopup.gameObject.activeSelf)
        {
            UIUtil.SetInteractiveUiElementsEnabled(winPopup.gameObject, enableButtons);
        }

        UIUtil.SetInteractiveUiElementsEnabled(MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>().gameObject, enableButtons);
    }
}
