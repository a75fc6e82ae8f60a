/*
 * Panel listing up to four friends' scores for one level, sliding in from below on Show and out on
 * Hide. When social data is loaded it fills the LevelHighScoreListItem slots from the leaderboard.
 * Otherwise it shows the player's own best score and a call to action whose button starts a social
 * network connection. SetupLeaderboardDisplay stores the level number that Show later reads for
 * the best-score text, so it should be called before Show. OnDataChanged events from the social
 * manager rebuild the list while the panel is active.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using LansaLix;
using LansaLix.Social;

public class LevelHighScoresWidget : WidgetBase
{
    /// <summary>
    /// Matches the four slot linkages, Player1 to Player4, at indices 0 to 3.
    /// </summary>
    const int ENTRY_COUNT = 4;

    [InjectLinkage("PlayerInfoPanel")] private GameObject _playerInfoRoot;
    [InjectLinkage("FB_CallToAction")] private GameObject _facebookCallToActionRoot;
    [InjectLinkage("Button_Social")] private UIButton _connectToSocialButton;
    [InjectLinkage("Button_Social/Button_BG_10")] private UISprite _connectToSocialButtonBG;
    [InjectLinkage("Icon_Social")] private UISprite _socialIcon;
    [InjectLinkage("Label_HighScores")] private UILabel _highScoresLabel;
    [InjectLinkage("Label_ConnectCallToAction")] private UILabel _connectCallToActionLabel;
    [InjectLinkage("Label_SocialConnect")] private UILabel _socialConnectLabel;
    [InjectLinkage("Label_MyBestScore")] private UILabel _noFacebookBestScoreLabel;

    private int _levelNumberBeingDisplayed;
    private Tweener _transitionTween;
    [InjectLinkage("Player1", 0)]
    [InjectLinkage("Player2", 1)]
    [InjectLinkage("Player3", 2)]
    [InjectLinkage("Player4", 3)]
    private List<LevelHighScoreListItem> _playerLeaderboardSlotRoots;

    protected override void Awake()
    {
        base.Awake();

        MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.OnDataChanged += this.LeaderboardDataChanged;

        UIEventListener.Get(_connectToSocialButton.gameObject).onClick += (GameObject go) =>
            {
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress");
                UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, false);
                UIUtil.SetInteractiveUiElementsEnabled(MonoSingleton<UIController>.Instance.GetWidget<LevelInfoWidget>().gameObject, false);
                // This panel and the level info widget both stay non-interactive until the
                // connection attempt reports back. On success both are hidden.
                UIUtil.AttemptSocialNetworkConnection("HighScores", delegate(bool success)
                    {
                        UIUtil.SetInteractiveUiElementsEnabled(this.gameObject, true);
                        UIUtil.SetInteractiveUiElementsEnabled(MonoSingleton<UIController>.Instance.GetWidget<LevelInfoWidget>().gameObject, true);
                        if (success)
                        {
                            MonoSingleton<UIController>.Instance.GetWidget<LevelInfoWidget>().Hide();
                            Hide();
                        }
                    });
            };
        
        _highScoresLabel.text = Localization.Get("TXTID_HIGH_SCORES_TITLE");
        _connectCallToActionLabel.text = Localization.Get(SocialManager.MakeSocialPlatformStringID("CONNECT_CALL_TO_ACTION"));
        _socialConnectLabel.text = Localization.Get(SocialManager.MakeSocialPlatformStringID("BUTTON_CONNECT"));

        _connectToSocialButton.defaultColor = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _connectToSocialButtonBG.color = SocialManager.SOCIAL_BUTTON_TINT_COLOR;
        _socialIcon.spriteName = "icon_facebook";
    }

    public override void Show()
    {
        base.Show();

        // Show repeats the social check so the layout matches the state at show time. The
        // best-score label is formatted only when visible, using _levelNumberBeingDisplayed.
        bool isSocialAvalible = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.Loaded;
        _playerInfoRoot.SetActive(isSocialAvalible);
        _noFacebookBestScoreLabel.gameObject.SetActive(!isSocialAvalible);
        _facebookCallToActionRoot.SetActive(!isSocialAvalible);
        if (_facebookCallToActionRoot.activeSelf)
        {
            UIUtil.SetInteractiveUiElementsEnabled(_facebookCallToActionRoot.gameObject, true);
        }
        if ( _noFacebookBestScoreLabel.gameObject.activeSelf )
        {
            _noFacebookBestScoreLabel.text = string.Format( Localization.Get("TXTID_HIGH_SCORES_NO_FACEBOOK_BEST_SCORE"), UIUtil.ToFormattedString(MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.GetBestScoreForLevel(_levelNumberBeingDisplayed)));
        }

        // Killing a running transition first stops an unfinished slide from competing with the new
        // one over localPosition.
        if(_transitionTween != null)
        {
            _transitionTween.Kill();
        }

        // The panel starts at y -640 and eases out to -240 over 0.4 seconds, with x forced to 0
        // and z kept.
        transform.localPosition = new Vector3(0.0f, -640.0f, transform.localPosition.z);
        _transitionTween = HOTween.To(
            transform,
            0.4f,
            new TweenParms()
                .Prop("localPosition", new Vector3(0.0f, -240.0f, transform.localPosition.z))
                .Ease(EaseType.EaseOutCubic)
            );
    }

    public override void Hide()
    {
        // The reverse slide, from -240 to -640 in 0.25 seconds, calls HideComplete at the end, and
        // that call hides the widget through base.Hide. An inactive widget is left untouched.
        if ( gameObject.activeSelf )
        {
            transform.localPosition = new Vector3(0.0f, -240.0f, transform.localPosition.z);
            _transitionTween = HOTween.To(
                transform,
                0.25f,
                new TweenParms()
                    .Prop("localPosition", new Vector3(0.0f, -640.0f, transform.localPosition.z))
                    .Ease(EaseType.EaseInCubic)
                    .OnComplete(HideComplete)
                );
        }
    }

    public void SetupLeaderboardDisplay(int levelNumber)
    {
        _levelNumberBeingDisplayed = levelNumber;

        bool isSocialAvalible = MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.Loaded;
        _playerInfoRoot.SetActive(isSocialAvalible);
        _facebookCallToActionRoot.SetActive(!isSocialAvalible);

        if (isSocialAvalible)
        {
            if (MonoSingleton<AppConfig>.Instance.DataManager.SocialManager.Loaded)
            {
                List<LeaderboardEntry> entries = Leaderboard.GetLeaderboardEntries(levelNumber, ENTRY_COUNT);
                // Example: with two entries returned, slots 0 and 1 are enabled and filled, and
                // slots 2 and 3 are deactivated.
                for (int i = 0; i < ENTRY_COUNT; ++i)
                {
                    bool enable = i < entries.Count;
                    EnableLeaderboardSlot(i, enable);
                    if (enable)
                    {
                        InitializeLeaderboardSlot(entries[i], i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < ENTRY_COUNT; ++i)
                {
                    EnableLeaderboardSlot(i, false);
                }
            }
        }
    }

    void HideComplete()
    {
        base.Hide();
    }

    /// <summary>
    /// Slot numbers outside the linked list are ignored rather than thrown, which also covers fewer
    /// linked slots than ENTRY_COUNT.
    /// </summary>
    void EnableLeaderboardSlot(int slot, bool enableSlot)
    {
        if (slot < 0 || slot >= _playerLeaderboardSlotRoots.Count)
        {
            return;
        }

        _playerLeaderboardSlotRoots[slot].gameObject.SetActive(enableSlot);
    }

    void InitializeLeaderboardSlot(LeaderboardEntry entry, int slot)
    {
        if (slot < 0 || slot >= _playerLeaderboardSlotRoots.Count)
        {
            return;
        }

        LevelHighScoreListItem uiItem = _playerLeaderboardSlotRoots[slot];
        uiItem.Initialize(entry);
    }

    /// <summary>
    /// Subscribed in Awake, and skipped while the panel is inactive. SetupLeaderboardDisplay never
    /// touches the best-score label, so it is hidden here before the rebuild.
    /// </summary>
    void LeaderboardDataChanged()
    {
        if (this.gameObject.activeSelf)
        {
            _noFacebookBestScoreLabel.gameObject.SetActive(false);
            SetupLeaderboardDisplay(_levelNumberBeingDisplayed);
        }
    }
}
