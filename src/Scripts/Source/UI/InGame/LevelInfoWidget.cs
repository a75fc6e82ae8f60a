/*
 * Pre-level popup that shows a level's number, game mode, star progress, next score target and up
 * to three boost buttons, then either starts the level or slides away. InitializeWithLevelData
 * must run before OpenPopup, since it stores the level number and the boost types that OpenPopup,
 * the click handlers and the purchase callback read back. OpenPopup slides the panel down with a
 * tween, and Hide slides it up, running the stored close action and the base hide only when that
 * tween completes. The back button is ignored while a transition tween is alive. Boost clicks open
 * either a purchase popup or a "maxed" notice, and input on this widget and the high-scores widget
 * stays disabled until those close.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;
using Game;
using LansaLix;

public class LevelInfoWidget : ModalPopupBase, IBackButtonResponder
{
    [InjectLinkage("Label_LevelNumber")]
    private UILabel _levelNumberLabel = null;

    [InjectLinkage("Button_Play")]
    private UIButton _playButton = null;

    [InjectLinkage("Button_Cancel")]
    private UIButton _cancelButton = null;

    [InjectLinkage("Button_GameModeInfo")]
    private UIButton _gameModeInfoButton = null;

    [InjectLinkage("Label_GameMode")]
    private UILabel _gameModeNameLabel = null;

    [InjectLinkage("Icon_GameMode")]
    private UISprite _gameModeIcon = null;

    [InjectLinkage("Star1")]
    [InjectLinkage("Star2", 1)]
    [InjectLinkage("Star3", 2)]
    private List<UISprite> _stars = null;

    [InjectLinkage("Boost2", 1)]
    [InjectLinkage("Boost3", 2)]
    [InjectLinkage("Boost1")]
    private List<UIButton> _boostButtons = null;

    [InjectLinkage("Icon_Lock1")]
    [InjectLinkage("Icon_Lock2", 1)]
    [InjectLinkage("Icon_Lock3", 2)]
    private List<UISprite> _boostLockIcons = null;

    [InjectLinkage("Label_TargetScore")]
    private UILabel _targetScoreLabel = null;

    [InjectLinkage("Label_TreasureAvailable")]
    private UILabel _notifyTreasureAvailable = null;

    [InjectLinkage("Label_TreasureCollected")]
    private UILabel _notifyTreasureCollected = null;

    [InjectLinkage("Label_Info")]
    private UILabel _infoLabel = null;

    [InjectLinkage("Label_Boosts")]
    private UILabel _boostsLabel = null;

    [InjectLinkage("Label_Play")]
    private UILabel _playLabel = null;

    [InjectLinkage("StarsPosition_Top")]
    private Transform _starPosTopRoot = null;

    [InjectLinkage("StarsPosition_Btm")]
    private Transform _starPosBottomRoot = null;

    /// <summary>
    /// Set by InitializeWithLevelData and used as the key for every later digest lookup and for the
    /// LoadLevel broadcast; stays 0 until then.
    /// </summary>
    private int _levelNumber = 0;

    /// <summary>
    /// Non-null only while a slide-in or slide-out runs; both tween completions reset it, and
    /// BackButtonPressed reads it to ignore input mid-transition.
    /// </summary>
    private Tweener _transitionTween = null;

    /// <summary>
    /// Fetched lazily on the first OpenPopup, so the Play, boost and close handlers that touch it
    /// rely on OpenPopup having run first.
    /// </summary>
    private LevelHighScoresWidget _highScoresWidget = null;

    /// <summary>
    /// Boost types in button order 0..2, so NguiBoostClicked and PurchaseBoostPopupClosed can map a
    /// button to its tool without re-reading the digest.
    /// </summary>
    private readonly List<ToolType> _boostTypeCache = new List<ToolType>();

    /// <summary>
    /// Given to OpenPopup and invoked at most once, either on Play or when the slide-out finishes;
    /// it is cleared right after invoking.
    /// </summary>
    private Action _onCloseAction;

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_playButton.gameObject).onClick += NguiPlayClicked;
        UIEventListener.Get(_cancelButton.gameObject).onClick += NguiCloseClicked;
        // The mode info button disables this popup's controls while the mode popup is open and
        // re-enables them from that popup's close callback.
        UIEventListener.Get(_gameModeInfoButton.gameObject).onClick += (go) =>
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false);

            UIUtil.SetInteractiveUiElementsEnabled(gameObject, false);

            LevelDigestData digestData = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(_levelNumber);
            MonoSingleton<UIController>.Instance.GetWidget<GameModeInfoPopup>().ShowPopup(digestData.GameMode, () =>
            {
                UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);
            });
        };

        // All three boost buttons share one handler, which tells them apart by comparing the
        // sender with each button's game object.
        foreach(UIButton boostButton in _boostButtons)
        {
            UIEventListener.Get(boostButton.gameObject).onClick += NguiBoostClicked;
        }

        _infoLabel.text = Localization.Get("TXTID_MODE_INFO");
        _boostsLabel.text = Localization.Get("TXTID_BOOSTS_TITLE");
        _playLabel.text = Localization.Get("TXTID_BUTTON_PLAY");
        _notifyTreasureAvailable.text = Localization.Get("TXTID_TREASURE_AVAILABLE");
        _notifyTreasureCollected.text = Localization.Get("TXTID_TREASURE_COLLECTED");
    }

    public void InitializeWithLevelData(int levelNumber)
    {
        _levelNumber = levelNumber;

        // The localized text is used as a format string with the level number as its only
        // argument.
        string levelCopy = Localization.Get("TXTID_LEVEL_INDEX");
        _levelNumberLabel.text = string.Format(levelCopy, levelNumber.ToString());

        LevelDigestData digestData = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(levelNumber);
        SetupStarsAndTargetScore(levelNumber, digestData.ScoreForOneStar, digestData.ScoreForTwoStars, digestData.ScoreForThreeStars);
        SetupPurchasableBoosts(digestData.ToolOne, digestData.ToolTwo, digestData.ToolThree);

        // Rebuilt in the same order the buttons were set up, so index 0..2 always matches button
        // 0..2 for the current level.
        _boostTypeCache.Clear();
        _boostTypeCache.Add(digestData.ToolOne);
        _boostTypeCache.Add(digestData.ToolTwo);
        _boostTypeCache.Add(digestData.ToolThree);
    }

    /// <summary>
    /// A new onCloseAction replaces any earlier one without invoking it. A running transition tween
    /// is killed first, so two position tweens never drive the transform at once.
    /// </summary>
    public void OpenPopup(Action onCloseAction = null)
    {
        _onCloseAction = onCloseAction;

        if (_highScoresWidget == null)
            _highScoresWidget = MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>();

        if (_transitionTween != null)
            _transitionTween.Kill();

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("SlideInAlt", false);

        // The panel snaps to y=635 and eases to y=120 over 0.4 s, keeping its current z.
        transform.localPosition = new UnityEngine.Vector3(0.0f, 635.0f, transform.localPosition.z);
        _transitionTween = HOTween.To(transform, 0.4f, new TweenParms().Prop("localPosition", new UnityEngine.Vector3(0.0f, 120.0f, transform.localPosition.z))
            .Ease(EaseType.EaseOutCubic)
            .OnComplete(() =>
            {
                _transitionTween = null;
                return;
            }));

        LevelDigestData digestData = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(_levelNumber);
        _gameModeNameLabel.text = UIUtil.GetGameModeName(digestData.GameMode);
        UIUtil.SetSpriteBasedOnGameMode(digestData.GameMode, _gameModeIcon);

        // Whether MonkeyStorm is unlocked shows or hides the parent container of the first boost
        // button, and decides which anchor the star sprites hang under.
        bool monkeyStormUnlocked = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.IsToolUnlocked(ToolType.MonkeyStorm);
        _boostButtons[0].transform.parent.gameObject.SetActive(monkeyStormUnlocked);
        if (!monkeyStormUnlocked && _starPosTopRoot.childCount > 0)
        {
            // Each pass moves child 0 to the other root, so the loop ends once the source root is
            // empty. The local position is saved and restored so each star keeps its offset under
            // the new parent.
            while (_starPosTopRoot.childCount > 0)
            {
                Transform starTransform = _starPosTopRoot.GetChild(0);
                UnityEngine.Vector3 prevLocalPos = starTransform.localPosition;
                starTransform.parent = _starPosBottomRoot;
                starTransform.localPosition = prevLocalPos;
            }
        }
        else if (monkeyStormUnlocked && _starPosTopRoot.childCount == 0)
        {
            while (_starPosBottomRoot.childCount > 0)
            {
                Transform starTransform = _starPosBottomRoot.GetChild(0);
                UnityEngine.Vector3 prevLocalPos = starTransform.localPosition;
                starTransform.parent = _starPosTopRoot;
                starTransform.localPosition = prevLocalPos;
            }
        }

        Show();
    }

    /// <summary>
    /// The slide-out sound plays even when the object is inactive, but the tween, close action and
    /// base hide happen only if it is active. The panel snaps to y=113 and eases to 635 over 0.25
    /// s. It stays visible until completion, when the close action runs once and base.Hide finally
    /// hides it.
    /// </summary>
    public override void Hide()
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("SlideOut", false);

        // Set popup transition tween and hide
        if (gameObject.activeSelf)
        {
            transform.localPosition = new UnityEngine.Vector3(0.0f, 113.0f, transform.localPosition.z);
            _transitionTween = HOTween.To(transform, 0.25f, new TweenParms().Prop("localPosition", new UnityEngine.Vector3(0.0f, 635.0f, transform.localPosition.z))
                .Ease(EaseType.EaseInCubic)
                .OnComplete(() =>
                {
                    _transitionTween = null;
                    if (_onCloseAction != null)
                    {
                        _onCloseAction.Invoke();
                        _onCloseAction = null;
                    }

                    base.Hide();
                    return;
                }));
        }
    }

    #region IBackButtonResponder

    /// <summary>
    /// Ignored while a slide-in or slide-out is running, so repeated back presses cannot start
    /// overlapping transitions.
    /// </summary>
    public void BackButtonPressed()
    {
        if (_transitionTween == null)
            NguiCloseClicked(null);
    }

    #endregion

    #region Actions/callbacks

    /// <summary>
    /// Music stops only when the level's intro cutscene index is 0. The close action is invoked and
    /// cleared before LoadLevel is broadcast. This widget and the high-scores widget are
    /// deactivated directly instead of sliding out.
    /// </summary>
    private void NguiPlayClicked(UnityEngine.GameObject sender)
    {
        LevelDigestData digestData = MonoSingleton<AppConfig>.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(_levelNumber);
        if (digestData.IntroCutsceneIndex == 0)
            MonoSingleton<LansaLix.Audio.AudioMusicComponent>.Instance.Stop();

        // invoke close action
        if (_onCloseAction != null)
        {
            _onCloseAction.Invoke();
            _onCloseAction = null;
        }

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonStartPlay", false);
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData(_levelNumber));
        gameObject.SetActive(false);
        _highScoresWidget.gameObject.SetActive(false);
    }

    private void NguiBoostClicked(UnityEngine.GameObject sender)
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPress", false);

        // If the sender matches none of the three buttons, the type stays Unspecified and goes to
        // CanAddToolCharge unchanged.
        ToolType type = ToolType.Unspecified;
        if (sender == _boostButtons[0].gameObject)
        {
            type = _boostTypeCache[0];
        }
        else if (sender == _boostButtons[1].gameObject)
        {
            type = _boostTypeCache[1];
        }
        else if (sender == _boostButtons[2].gameObject)
        {
            type = _boostTypeCache[2];
        }

        // A tool that can take another charge opens the purchase popup with
        // PurchaseBoostPopupClosed as its callback; otherwise a generic "maxed" popup appears.
        // Both paths keep input on this widget and the high-scores widget disabled until their
        // popup closes.
        if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.CanAddToolCharge(type))
        {
            ToolPurchasePopup toolPurchasePopup = MonoSingleton<UIController>.Instance.GetWidget<ToolPurchasePopup>();

            UIUtil.SetInteractiveUiElementsEnabled(gameObject, false);
            UIUtil.SetInteractiveUiElementsEnabled(_highScoresWidget.gameObject, false);

            string sourceLabel = "LevelInfoWidget";
            toolPurchasePopup.InitializeForToolPurchase(_levelNumber, type, PurchaseBoostPopupClosed, sourceLabel);
            toolPurchasePopup.Show();

            // In the FrontEnd scene the high-scores widget is hidden during the purchase and
            // re-shown by PurchaseBoostPopupClosed.
            if (UnityEngine.Application.loadedLevelName == "FrontEnd")
                MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>().Hide();
        }
        else
        {
            UIUtil.SetInteractiveUiElementsEnabled(gameObject, false);
            UIUtil.SetInteractiveUiElementsEnabled(_highScoresWidget.gameObject, false);

            string toolMaxedCopy = Localization.Get("TXTID_BUY_TOOL_MAXED_BODY");
            MonoSingleton<UIController>.Instance.GetWidget<GenericPopupWidget>().OpenPopup(Localization.Get("TXTID_BUY_TOOL"), toolMaxedCopy, true, () =>
            {
                UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);
                UIUtil.SetInteractiveUiElementsEnabled(_highScoresWidget.gameObject, true);
            });
        }
    }

    /// <summary>
    /// Hides both this popup, which slides out and then runs the close action, and the high-scores
    /// widget.
    /// </summary>
    private void NguiCloseClicked(UnityEngine.GameObject sender)
    {
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel", false);

        Hide();
        _highScoresWidget.Hide();
    }

    /// <summary>
    /// Input is re-enabled whatever the outcome. Only a successful purchase refreshes the buttons,
    /// so the new owned amount replaces the "+" or the old count.
    /// </summary>
    private void PurchaseBoostPopupClosed(bool successfulPurchase)
    {
        if (UnityEngine.Application.loadedLevelName == "FrontEnd")
            MonoSingleton<UIController>.Instance.GetWidget<LevelHighScoresWidget>().Show();

        UIUtil.SetInteractiveUiElementsEnabled(gameObject, true);
        UIUtil.SetInteractiveUiElementsEnabled(_highScoresWidget.gameObject, true);

        if (!successfulPurchase)
            return;

        // The count checks let an unfilled cache fall back to Unspecified, which hides each
        // affected button and its lock icon.
        SetupPurchasableBoosts(_boostTypeCache.Count > 0 ? _boostTypeCache[0] : ToolType.Unspecified, _boostTypeCache.Count > 1 ? _boostTypeCache[1] : ToolType.Unspecified, _boostTypeCache.Count > 2 ? _boostTypeCache[2] : ToolType.Unspecified);
    }

    #endregion

    /// <summary>
    /// Shows the score needed for the next star. For example, with 1 star on a level at or below
    /// HighestLevelCompletedIndex it shows twoStarScore. With 3 stars it hides the target and swaps
    /// the treasure notices. A level above the highest completed index always shows the one-star
    /// target.
    /// </summary>
    private void SetupStarsAndTargetScore(int levelIndex, int oneStarScore, int twoStarScore, int threeStarScore)
    {
        _targetScoreLabel.gameObject.SetActive(true);
        _notifyTreasureAvailable.gameObject.SetActive(true);
        _notifyTreasureCollected.gameObject.SetActive(false);

        // levelIndex is 1-based, so level N reads LevelStars[N - 1]. For example, with Count 5,
        // level 5 reads index 4 and level 6 counts as 0 stars.
        int starsAcquired = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.LevelStars.Count >= levelIndex ? MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.LevelStars[levelIndex - 1] : 0;
        SetStarsAcquired(starsAcquired);
        if (starsAcquired == 0 || levelIndex > MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex)
        {
            _targetScoreLabel.text = GetScoreTargetDisplay(oneStarScore);
        }
        else if (starsAcquired == 1)
        {
            _targetScoreLabel.text = GetScoreTargetDisplay(twoStarScore);
        }
        else if (starsAcquired == 2)
        {
            _targetScoreLabel.text = GetScoreTargetDisplay(threeStarScore);
        }
        else
        {
            // we got all the stars, so no more score target to show
            _targetScoreLabel.gameObject.SetActive(false);
            _notifyTreasureAvailable.gameObject.SetActive(false);
            _notifyTreasureCollected.gameObject.SetActive(true);
        }
    }

    private void SetStarsAcquired(int numStars)
    {
        // Each star gets its own index plus the total earned, and UIUtil.SetStarSprite picks that
        // star's sprite from the two.
        for (int starIndex = 0; starIndex < _stars.Count; ++starIndex)
            UIUtil.SetStarSprite(_stars[starIndex], starIndex, numStars);
    }

    private void SetupPurchasableBoosts(ToolType boost1, ToolType boost2, ToolType boost3)
    {
        SetupToolButton(0, boost1);
        SetupToolButton(1, boost2);
        SetupToolButton(2, boost3);
    }

    /// <summary>
    /// An Unspecified tool hides both the button and the lock icon, leaving an empty slot. A locked
    /// tool shows only the lock icon. An unlocked tool shows the button with its icon and owned
    /// amount.
    /// </summary>
    private void SetupToolButton(int index, ToolType toolType)
    {
        if (toolType == ToolType.Unspecified)
        {
            _boostButtons[index].gameObject.SetActive(false);
            _boostLockIcons[index].gameObject.SetActive(false);
            return;
        }

        bool toolUnlocked = toolType != ToolType.Unspecified && MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.IsToolUnlocked(toolType);
        _boostButtons[index].gameObject.SetActive(toolUnlocked);
        _boostLockIcons[index].gameObject.SetActive(!toolUnlocked);
        if (!toolUnlocked)
            return;

        // The "Icon" and "Label_AmountOrPlus" children are looked up by name on every refresh.
        _boostButtons[index].transform.FindChild("Icon").GetComponent<UISprite>().spriteName = GetToolSpriteNameByType(toolType);
        _boostButtons[index].transform.FindChild("Label_AmountOrPlus").GetComponent<UILabel>().text = GetToolDisplayAmount(toolType);
    }

    private string GetToolSpriteNameByType(ToolType type)
    {
        // The sprite comes from the first actor tool set on the game board prefab held by
        // LevelData. It is an empty string when that set has no prefab for the type.
        PlayerToolSet toolSet = MonoSingleton<LevelData>.Instance.gameControlPrefab.mGameBoard.maActorToolSet[0];
        return toolSet.GetPrefab(type) != null ? toolSet.GetPrefab(type).spriteNameEnabled : string.Empty;
    }

    private string GetToolDisplayAmount(ToolType type)
    {
        int amountOwned = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.GetToolAmountOwned(type);
        // For example, 3 owned shows "3", and 0 owned shows "+".
        return amountOwned > 0 ? amountOwned.ToString() : "+";
    }

    private string GetScoreTargetDisplay(int targetScore)
    {
        // The target is formatted by UIUtil.ToFormattedString before being inserted into the
        // localized score-target text.
        return string.Format(Localization.Get("TXTID_SCORE_TARGET"), UIUtil.ToFormattedString(targetScore));
    }
}
