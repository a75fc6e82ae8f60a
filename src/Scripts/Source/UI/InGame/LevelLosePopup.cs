/*
 * Level-failed popup that shows the level number and score and offers retry or quit. ShowPopup
 * stores a retry callback, which the retry button runs only when the player has lives or buys them
 * through the lives popup; Hide clears it. Cancel and back both play a sound and broadcast
 * CtrlQuit with the current level.
 */
using System;

public class LevelLosePopup : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Button_Cancel")]
    private UIButton _cancelButton = null;

    [InjectLinkage("Button_Retry")]
    private UIButton _retryButton = null;

    [InjectLinkage("Label_LevelNumber")]
    private UILabel _levelNumberLabel = null;

    [InjectLinkage("Label_Counter")]
    private UILabel _scoreLabel = null;

    [InjectLinkage("Label_Score")]
    private UILabel _scoreTitleLabel = null;

    [InjectLinkage("Label_Fail")]
    private UILabel _failLabel = null;

    [InjectLinkage("Label_Info")]
    private UILabel _infoLabel = null;

    [InjectLinkage("Label_Retry")]
    private UILabel _retryLabel = null;

    private Action _retryClickedAction;

    /// <summary>
    /// Show runs before the labels are filled. The "LevelLost" sound is skipped when the loss came
    /// from the hero retreating.
    /// </summary>
    public void ShowPopup(int levelNumber, int score, Action onRetryClickedAction)
    {
        Show();

        _scoreLabel.text = UIUtil.ToFormattedString(score);
        _retryClickedAction = onRetryClickedAction;

        if (!GameControl.Objectives().lossConditionHeroRetreated)
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("LevelLost", false);

        string levelCopy = Localization.Get("TXTID_LEVEL_INDEX");
        _levelNumberLabel.text = string.Format(levelCopy, levelNumber.ToString());

        _scoreTitleLabel.text = Localization.Get("TXTID_SCORE");
        _failLabel.text = Localization.Get("TXTID_FAIL_TITLE");
        _infoLabel.text = Localization.Get("TXTID_FAIL_BODY");
        _retryLabel.text = Localization.Get("TXTID_BUTTON_RETRY");
    }

    /// <summary>
    /// Clearing the callback means a stale retry from an earlier ShowPopup can never run after the
    /// popup closes.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        _retryClickedAction = null;
    }

    #region IBackButtonResponder
    public void BackButtonPressed()
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false);

        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.CtrlQuit, new LbEventData() { miParam0=MonoSingleton<LevelData>.Instance.level });
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Cancel shares the back-button path: a sound and a CtrlQuit broadcast, without hiding
        // this popup itself.
        UIEventListener.Get(_cancelButton.gameObject).onClick += (go) =>
        {
            BackButtonPressed();
        };

        UIEventListener.Get(_retryButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false);

            // With lives left, retry runs the callback and hides, but only if a callback is set.
            // With zero lives, input is disabled and the lives popup decides. A purchase retries
            // if a callback exists and always hides; otherwise input is re-enabled and this popup
            // stays open.
            bool noLives = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Lives == 0;
            if (!noLives)
            {
                if (_retryClickedAction != null)
                {
                    _retryClickedAction.Invoke();
                    Hide();
                }
            }
            else
            {
                UIUtil.SetInteractiveUiElementsEnabled(gameObject, false);

                MonoSingleton<UIController>.Instance.GetWidget<GetMoreLivesPopup>().ShowPopup((livesPurchased) =>
                {
                    UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);

                    if (livesPurchased)
                    {
                        if (_retryClickedAction != null)
                            _retryClickedAction.Invoke();

                        Hide();
                    }
                });
            }
        };
    }
}
