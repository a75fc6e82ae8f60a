/*
 * Runs the in-game heads-up display for a level. Show resets the banners, star markers, score and
 * tool buttons. After that, Update reads the remaining time or moves, the score and the
 * mode-specific objective progress from GameControl and LevelData each frame and writes them to
 * labels, the star meter and the star effects. Tool buttons are handed out in order and reset on
 * Hide, and the special information widget temporarily takes the tool buttons' place. Actor health
 * bars come from a pool keyed by actor, and coroutines play the whip-ready, win and loss banners.
 * Awake must run before Show, which calls Start itself if it hasn't run yet.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Registers in Start as a listener for restart and quit events, and pops itself from
/// UIController's back responders in Hide.
/// </summary>
public class InGameHud : WidgetBase, IBackButtonResponder, ILbEventListener 
{
    /// <summary>
    /// Chooses where ShowSpecialInformationWidget parents the special info widget: Bottom restores
    /// the position captured in Awake, Center places it at the center anchor's origin.
    /// </summary>
    public enum HudLocation
    {
        Bottom,
        Center,
    }

    [InjectLinkage("Label_ScoreAmount")]
    private UILabel _scoreAmountLabel;

    [InjectLinkage("Label_Score")]
    private UILabel _scoreLabel;

    [InjectLinkage("Label_LimitAmount")]
    private UILabel _limitAmountLabel;
    
    [InjectLinkage("Label_Moves")]
    private UILabel _limitLabel;
    
    [InjectLinkage("Label_ObjectiveAmount")]
    private UILabel _objectiveLabel;
    
    [InjectLinkage("Icon_Goal")]
    private UISprite _goalIcon;
    
    [InjectLinkage("Label_Goal")]
    private UILabel _goalLabel;
        
    [InjectLinkage("FillBar_StarMeter")]
    private UISprite _starMeterFillBar;
    
    /// <summary>
    /// Markers for the min, good and great score goals, indexed 0 to 2 to match
    /// _hasShownEarnedStarVfx; Show only repositions indexes 0 and 1.
    /// </summary>
    [InjectLinkage("Icon_StarMeter_01", 0)]
    [InjectLinkage("Icon_StarMeter_02", 1)]    
    [InjectLinkage("Icon_StarMeter_03", 2)]
    private List<UISprite> _hudStars;

    [SerializeField]
    private GameObject _healthBarWidgetPrefab;

    /// <summary>
    /// Built in Awake; each pooled widget is instantiated under this HUD at unit scale and starts
    /// inactive until AddActorHealthWidget activates it.
    /// </summary>
    private ObjectPool<HealthBarWidget> _healthBarWidgetPool;

    public TextBlaster TextBlaster
    {
        get;
        private set;
    }

    [InjectLinkage("Specials")]
    private SpecialInformationWidget _specialInfoWidget;

    /// <summary>
    /// Captured in Awake from the widget's laid-out position so a Bottom placement can restore it
    /// after a Center placement zeroed it.
    /// </summary>
    private Vector3 _specialInfoWidgetBottomOffset;

    [InjectLinkage("Button_Use_01", 0)]
    [InjectLinkage("Button_Use_02", 1)]
    [InjectLinkage("Button_Use_03", 2)]    
    [InjectLinkage("Button_Use_04", 3)]    
    private List<ToolButtonWidget> _toolButtonWidgets;

    [InjectLinkage("Button_Cancel")]
    private UIButton _cancelSpecialsButton;
    [InjectLinkage("Label_Cancel")]   
    private UILabel _specialsCancelLabel;
    
    [InjectLinkage("Icon_WhipReady")]
    private Transform _whipReadySpriteTransform;

    [InjectLinkage("Banner_Win")]
    private Transform _winBannerRoot;

    [InjectLinkage("Banner_TNT_Party")]
    private Transform _tntPartyBannerRoot;

    [InjectLinkage("Banner_Run")]
    private Transform _runBannerRoot;

    [InjectLinkage("BottomAnchor")]
    private UIAnchor _bottomAnchor;

    [InjectLinkage("CenterAnchor")]
    private UIAnchor _centerAnchor;

    [InjectLinkage("TopAnchor")]
    private UIAnchor _topAnchor;
    
    public Transform MoveLimitLabelTransform { get { return _limitAmountLabel.transform; } }

    // Next tool button thats not used
    private int _nextFreeToolButton;
    /// <summary>
    /// Holds at most one health bar per actor; AddActorHealthWidget checks the key first, so adding
    /// the same actor twice doesn't pull a second widget from the pool.
    /// </summary>
    private Dictionary<Actor, HealthBarWidget> _actorHealthWidgetMap = new Dictionary<Actor, HealthBarWidget>();
    
    /// <summary>
    /// Treats the first tool button's parent as the bottom bar root, so the tool button list must
    /// not be empty.
    /// </summary>
    public bool BottomBarVisible
    {
        get { return _toolButtonWidgets[0].transform.parent.gameObject.activeSelf; }
        set { _toolButtonWidgets[0].transform.parent.gameObject.SetActive(value); }
    }
    
    /// <summary>
    /// Retrieves the next available tool button widget sequentially and null if all are unavailable
    /// </summary>
    public ToolButtonWidget GetNextAvailableToolButtonWidget()
    {
        // Once the counter reaches the list's count this returns null on every call until Hide
        // resets the counter to zero.
        if (_nextFreeToolButton >= _toolButtonWidgets.Count)
        {
            return null;
        }

        ToolButtonWidget toolButton = _toolButtonWidgets[_nextFreeToolButton];
        ++_nextFreeToolButton;
        return toolButton;
    }
    
    public override void Show()
    {
        // Show can run before Unity calls Start, so Start is forced here to register the event
        // listeners and hide the tools before any are shown.
        if (!_hasStarted)
        {
            Start();    
        }
        
        base.Show();

        BottomBarVisible = true;

        // Clears any win, TNT party or run banner left active by an earlier level's sequence.
        _winBannerRoot.gameObject.SetActive(false);
        _tntPartyBannerRoot.gameObject.SetActive(false);
        _runBannerRoot.gameObject.SetActive(false);
               
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Show();
         
        // Only buttons with a linked tool that the local player has unlocked are shown.
        _toolButtonWidgets.ForEach(ShowToolIfAvailable);

        // Clearing the flags lets each star play its earned effect again in the new level.
        System.Array.Clear(_hasShownEarnedStarVfx, 0, _hasShownEarnedStarVfx.Length);
        
        SetLimitAndGoalDisplay();
        HideSpecialInformationWidget();
        
        int minGoal = MonoSingleton<LevelData>.Instance.mGoalMinScore;
        int goodGoal = MonoSingleton<LevelData>.Instance.mGoalGoodScore;
        int greatGoal = MonoSingleton<LevelData>.Instance.mGoalGreatScore;
        // Places markers in proportion to the great goal: min 1000, good 2500, great 4000 on a
        // 400-wide bar gives x = 100 and x = 250; the check skips placement when great is zero,
        // avoiding a divide by zero.
        if (greatGoal > 0)
        {
            _hudStars[0].transform.localPosition = 
                new Vector3((((float)minGoal/(float)greatGoal) * _starMeterFillBar.width), -13.0f, 0.0f);
            _hudStars[1].transform.localPosition = 
                new Vector3((((float)goodGoal/(float)greatGoal) * _starMeterFillBar.width), -13.0f, 0.0f);
        }

        // Grey marks a star as not yet earned; CheckForStarBlastVfx turns it white.
        _hudStars.ForEach((UISprite sprite) =>
        {
            sprite.color = new Color32(128,128,128,255);
        });
             
        _scoreAmountLabel.text = "0";
        
        _whipReadySpriteTransform.gameObject.SetActive(false);
    }

    public override void Hide()
    {
        base.Hide();
        
        // Stops and clears the low-moves particles so they don't carry into the next show.
        _lowMovesVfx.Stop();
        _lowMovesVfx.Clear();

        _toolButtonWidgets.ForEach(tool => tool.Hide());

        // Resets the counter so the next level hands out tool buttons from the first one again.
        _nextFreeToolButton = 0;
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Hide();
        
        MonoSingleton<UIController>.Instance.PopBackResponder(this);
    }
    
    protected override void Awake()
    {
        base.Awake();
        
        _nextFreeToolButton = 0;
        
        // Setup pool for health bar widgets
        _healthBarWidgetPool = new ObjectPool<HealthBarWidget>(() =>
        {
            GameObject healthBarWidgetGo = (GameObject)Instantiate(_healthBarWidgetPrefab);
            healthBarWidgetGo.transform.parent = transform;
            healthBarWidgetGo.transform.localScale = Vector3.one;
            healthBarWidgetGo.SetActive(false);
            return healthBarWidgetGo.GetComponent<HealthBarWidget>();
        }, 10, 10);

        TextBlaster = (Instantiate(_textBlasterPrefab) as GameObject).GetComponent<TextBlaster>();
        TextBlaster.transform.parent = transform;
        
        // The cancel button cancels every button's linked tool that reports itself active.
        UIEventListener.Get(_cancelSpecialsButton.gameObject).onClick += (GameObject go) =>
        {
            _toolButtonWidgets.ForEach(w =>
            {
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("ButtonPressCancel");
                if (w != null && w.LinkedTool != null && w.LinkedTool.IsActive())
                {
                    w.LinkedTool.OnUseButtonCancel();
                }
            });
        };

        // The low-moves particle system is attached as a child of the limit label so it plays on
        // that label.
        _lowMovesVfx = 
            LbUtil.AddChild(_limitAmountLabel.gameObject, _lowMovesVfxPrefab).
            GetComponent<ParticleSystem>();

        _specialInfoWidgetBottomOffset = _specialInfoWidget.transform.localPosition;

        // Static titles are localized once here; Update only rewrites the amounts.
        _scoreLabel.text         = Localization.Get("TXTID_SCORE");
        _limitLabel.text         = Localization.Get("TXTID_MOVES");
        _goalLabel.text          = Localization.Get("TXTID_GOAL_TITLE");
        _specialsCancelLabel.text = Localization.Get("TXTID_BUTTON_CANCEL");
    }

    private bool _hasStarted;
    
    private void Start()
    {
        // Guarded because Show may already have called Start before Unity does; a second call does
        // nothing.
        if (_hasStarted)
        {
            return;
        }
        _hasStarted = true;
        foreach (var tool in _toolButtonWidgets)
        {
            tool.Hide();
        }
        _specialInfoWidget.Hide();
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlRestartPlay);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlQuit);
        SetLimitAndGoalDisplay();
    }

    private void Update()
    {
        // While a banner ad shows, the top anchor is pushed down 70 pixels, and it returns to zero
        // otherwise.
        if(MonoSingleton<AppConfig>.Instance.AdManager.IsBannerShowing)
        {
            _topAnchor.pixelOffset = new Vector2(0, -70);
        }
        else
        {
            _topAnchor.pixelOffset = new Vector2(0, 0);
        }

        // Time-based limits show minutes and zero-padded seconds: 75.4 seconds becomes a TimeSpan
        // of 1 minute 15 seconds, shown as "1:15".
        if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.Time) ||
            MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.TimedSurvival))
        {
            float remainingTime = GameControl.Objectives().GetTimeRemaining();
            TimeSpan difference = TimeSpan.FromSeconds(remainingTime);
            
            _limitAmountLabel.text = string.Format("{0}:{1:D2}", difference.Minutes, difference.Seconds);
        }
        else
        {
            int remainingMoves = GameControl.Objectives().GetMovesRemaining();

            // Above five moves the label is black. At five or fewer, with primary objectives still
            // incomplete, it turns red and starts the particles if they aren't playing. At five or
            // fewer with objectives complete, the color is left as it was.
            if (remainingMoves > 5)
            {
                _limitAmountLabel.color = Color.black;
            }
            else if(remainingMoves <= 5 && !GameControl.Objectives().HasCompletedPrimaryObjectives())
            {
                if (!_lowMovesVfx.isPlaying)
                {
                    _lowMovesVfx.Play();
                }

                _limitAmountLabel.color = Color.red;
            }

            _limitAmountLabel.text = remainingMoves.ToString();
        }

        int score = GameControl.Score().CurrentScore();
        _scoreAmountLabel.text = score.ToFormattedString();
        CheckForStarBlastVfx(score);

        // The fill is score divided by the great goal, clamped to 0 to 1: a score of 3000 against
        // 4000 fills 0.75 of the bar.
        _starMeterFillBar.fillAmount = Mathf.Clamp01((float)score / (float)MonoSingleton<LevelData>.Instance.mGoalGreatScore);
        
        // Stays 0 for Excavation and any mode not listed, so those modes never trigger the pulse
        // below.
        int objectiveAmount = 0;
        switch (GameControl.Objectives().GetGameMode())
        {
            case Game.Mode.GuildChallenge:
                objectiveAmount = score;
                _objectiveLabel.text = string.Format("{0} / {1}", score, MonoSingleton<LevelData>.Instance.mGoalMinScore);
                break;
            case Game.Mode.Excavation:
                _objectiveLabel.text = Localization.Get("TXTID_HUD_EXCAVATION_GOAL_DISPLAY");
                break;
            case Game.Mode.MonsterMatch:
                objectiveAmount = GameControl.Objectives().GetKillsTotal() - GameControl.Objectives().GetKillsRemaining();
                _objectiveLabel.text = string.Format("{0} / {1}", objectiveAmount, GameControl.Objectives().GetKillsTotal());
                break;
            case Game.Mode.StatueCollection:
                objectiveAmount = GameControl.Objectives().GetCollectibleStatuesTotal() - GameControl.Objectives().GetCollectibleStatuesRemaining();
                _objectiveLabel.text = string.Format("{0} / {1}", objectiveAmount, GameControl.Objectives().GetCollectibleStatuesTotal());
                break;
            case Game.Mode.TreasureDrop:
                objectiveAmount = GameControl.Objectives().GetTreasuresTotal() - GameControl.Objectives().GetTreasuresRemaining();
                _objectiveLabel.text = string.Format("{0} / {1}", objectiveAmount, GameControl.Objectives().GetTreasuresTotal());
                break;
            case Game.Mode.TreasureRaid:
                objectiveAmount = GameControl.Objectives().GetTreasuresTotal() - GameControl.Objectives().GetTreasuresRemaining();
                _objectiveLabel.text = string.Format("{0} / {1}", objectiveAmount, GameControl.Objectives().GetTreasuresTotal());
                break;
        }
        
        // When the progress count changes, the previous pulse is killed so two tweens don't drive
        // the scale. The label then starts from the score label's scale and yoyos toward 1.2 times
        // over four 0.2-second loops.
        if (objectiveAmount != _lastObjectiveAmount)
        {
            if (_objectiveTween != null)
            {
                _objectiveTween.Kill();
            }
            
            _objectiveLabel.transform.localScale = _scoreAmountLabel.transform.localScale;
            _objectiveTween = HOTween.To(
                _objectiveLabel.transform, 
                0.2f, 
                new TweenParms()
                .Prop("localScale", Vector3.one * 1.2f)
                .Ease(EaseType.EaseInOutCirc)
                .Loops(4, LoopType.Yoyo));
        }
        
        // Stored every frame so the pulse fires only on the frame the amount changes.
        _lastObjectiveAmount = objectiveAmount;
    }

    private void ShowToolIfAvailable(ToolButtonWidget tool)
    {
        // Buttons without a linked tool, such as those cleared on quit, are never shown.
        if (tool.LinkedTool == null)
        {
            return;
        }
        
        // if its unlocked, show it
        if (MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.IsToolUnlocked(tool.LinkedTool.GetToolType()))
        {
            tool.Show();
        }
    }

    private void SetLimitAndGoalDisplay()
    {
        LevelData data = MonoSingleton<LevelData>.Instance;
        // Decides whether the objective panel (the objective label's parent) shows, in priority
        // order: ground hazards show it, falling hazards hide it, and an escape goal shows it only
        // when the level has a limit type; any other level shows it.
        if (data.UsingGameMechanics(Game.Mechanics.GroundHazards))
        {            
            _objectiveLabel.transform.parent.gameObject.SetActive(true);
        }
        else if (data.UsingGameMechanics(Game.Mechanics.FallingHazards))
        {            
            _objectiveLabel.transform.parent.gameObject.SetActive(false);
        }
        else if (data.IsGameGoalType(Game.GoalType.Escape))
        {            
            _objectiveLabel.transform.parent.gameObject.SetActive(data.mLimitType != Game.LimitType.None);           
        }
        else
        {            
            _objectiveLabel.transform.parent.gameObject.SetActive(true);          
        }

        UIUtil.SetSpriteBasedOnGameMode(GameControl.Objectives().GetGameMode(), _goalIcon);
        // Reset so the first Update compares the new level's progress against zero.
        _lastObjectiveAmount = 0;
    }
    
    private void CheckForStarBlastVfx(int currentScore)
    {
        // Each threshold fires once per level through its flag, and several thresholds crossed in
        // one frame all fire in the same call; the later stars pass 1.1 and 1.2 as the sound's
        // third argument.
        if(currentScore >= MonoSingleton<LevelData>.Instance.mGoalMinScore && !_hasShownEarnedStarVfx[0])
        {
            SpawnStar(_hudStars[0].transform);
            _hudStars[0].color = Color.white;
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("StarEarned");
            _hasShownEarnedStarVfx[0] = true;
        }

        if (currentScore >= MonoSingleton<LevelData>.Instance.mGoalGoodScore && !_hasShownEarnedStarVfx[1])
        {
            SpawnStar(_hudStars[1].transform);
            _hudStars[1].color = Color.white;
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("StarEarned",false, 1.1f);
            _hasShownEarnedStarVfx[1] = true;
        }

        if (currentScore >= MonoSingleton<LevelData>.Instance.mGoalGreatScore && !_hasShownEarnedStarVfx[2])
        {
            SpawnStar(_hudStars[2].transform);
            _hudStars[2].color = Color.white;
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("StarEarned", false, 1.2f);
            _hasShownEarnedStarVfx[2] = true;
        }
    }

    private void SpawnStar(Transform parent)
    {
        // The effect is parented to the star marker at its position, and UIController is handed
        // ownership to destroy it once emission ends.
        ParticleSystem star = 
            (Instantiate(_starEarnedVfxPrefab) as GameObject).GetComponent<ParticleSystem>();
        star.transform.parent = parent;
        star.transform.position = parent.position;
        star.transform.localScale = Vector3.one;
        star.Play();

        MonoSingleton<UIController>.Instance.DestroyWhenDoneEmitting(star);
    }

    #region Public API
    
    public void AddActorHealthWidget(Actor actor)
    {
        // Adding an actor that already has a widget is ignored.
        if (_actorHealthWidgetMap.ContainsKey(actor))
        {
            return;
        }
        
        // The pooled widget is activated before RegisterActor binds it to the actor.
        HealthBarWidget healthBarWidget = _healthBarWidgetPool.Retrieve();
        healthBarWidget.gameObject.SetActive(true);
        healthBarWidget.RegisterActor(actor);
        _actorHealthWidgetMap.Add(actor, healthBarWidget);
    }

    public void RemoveActorHealthWidget(Actor actor)
    {
        // An actor without a widget is ignored.
        if (!_actorHealthWidgetMap.ContainsKey(actor))
        {
            return;
        }
        
        HealthBarWidget healthBarWidget = _actorHealthWidgetMap[actor];
        _actorHealthWidgetMap.Remove(actor);
        
        // The widget is unbound and deactivated before returning to the pool, so a later Retrieve
        // gets an inactive, unbound widget.
        healthBarWidget.UnregisterActor();
        healthBarWidget.gameObject.SetActive(false);
        _healthBarWidgetPool.Release(healthBarWidget);
    }

    public void EnableActorHealthWidget(Actor actor, bool isEnabled = true)
    {
        // Changes only visibility: the widget stays mapped to the actor and out of the pool.
        if (!_actorHealthWidgetMap.ContainsKey(actor))
        {
            return;
        }
        
        HealthBarWidget healthBarWidget = _actorHealthWidgetMap[actor];
        healthBarWidget.gameObject.SetActive(isEnabled);
    }
    #endregion
    
    public bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        // Returns true for the restart and quit events registered in Start and false for anything
        // else.
        switch (eventID)
        {
            case LbEventID.CtrlRestartPlay:
                // Restart reassigns each button's current linked tool to it and resets the
                // low-moves particles, star colors and star flags, just as Show does.
                _toolButtonWidgets.ForEach(button =>
                {
                    button.LinkedTool = button.LinkedTool;
                });

                _lowMovesVfx.Stop();
                _lowMovesVfx.Clear();

                _hudStars.ForEach((UISprite sprite) =>
                {
                    sprite.color = new Color32(128, 128, 128, 255);
                });
                System.Array.Clear(_hasShownEarnedStarVfx, 0, _hasShownEarnedStarVfx.Length);

                return true;
            case LbEventID.CtrlQuit:
                // Quit unlinks every tool so ShowToolIfAvailable skips these buttons until tools
                // are linked again.
                _toolButtonWidgets.ForEach(button =>
                {
                    button.LinkedTool = null;
                });

                return true;
        }
        
        return false;
    }

    #region Special Info Widget Functions    
    
    public void ShowSpecialInformationWidget(string message, bool hasCancel = true,
                                             HudLocation location = HudLocation.Bottom)
    {
        // Tool buttons are deactivated while the message shows; HideSpecialInformationWidget
        // brings back the unlocked ones and the options widget.
        _toolButtonWidgets.ForEach(tool => tool.gameObject.SetActive(false));
        _cancelSpecialsButton.gameObject.SetActive(hasCancel);
        
        switch(location)
        {
            case HudLocation.Bottom:
                _specialInfoWidget.transform.parent = _bottomAnchor.transform;
                _specialInfoWidget.transform.localPosition = _specialInfoWidgetBottomOffset;
                break;            
            case HudLocation.Center:
                _specialInfoWidget.transform.parent = _centerAnchor.transform;
                _specialInfoWidget.transform.localPosition = Vector3.zero;
                break;
        }

        _specialInfoWidget.Show(message);
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Hide();
    }
    
    public void SetSpecialInformationWidgetProgressBar(float value)
    {
        _specialInfoWidget.SetProgressBarValue(value);
    }

    public void HideSpecialInformationWidget()
    {
        // Returns early when the widget is already inactive, so Show can call this without showing
        // the options widget or tools twice.
        if (!_specialInfoWidget.gameObject.activeSelf)
        {
            return;
        }
        
        _toolButtonWidgets.ForEach(ShowToolIfAvailable);
        _specialInfoWidget.Hide();
        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().Show();
    }

    public bool IsSpecialInformationWidgetShowing()
    {
        // Uses activeInHierarchy, so this is false if any parent of the widget is inactive.
        return _specialInfoWidget.gameObject.activeInHierarchy;
    }

    #endregion    
    
    #region WhipReady Super Animation

    public IEnumerator WhipReadyBlast(Vector3 startLocation)
    {
        // Skipped entirely while the bottom bar is hidden, for example after LevelCompleteSequence
        // hides it.
        if (!BottomBarVisible)
        {
            yield break;
        }

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("WhipReady");
       
        _whipReadySpriteTransform.gameObject.SetActive(true);

        // The target is the first tool button's position in its parent's parent space, found by
        // adding the bar's local offset to the button's local offset.
        Vector3 destPos = _toolButtonWidgets[0].transform.parent.localPosition + _toolButtonWidgets[0].transform.localPosition;
        destPos.z = -350.0f;
        
        _whipReadySpriteTransform.localScale = Vector3.zero;
        // The icon starts at zero scale, 50 units above the target.
        _whipReadySpriteTransform.localPosition = new Vector3(destPos.x, destPos.y + 50.0f, -350.0f);;

        float INITIAL_SCALE_TIME = 0.2f;
        float PAUSE_TIME = 1.5f;

        // The icon grows to full size in 0.2 seconds while a punch wobbles its scale over the
        // 1.5-second pause. Then it flies to the button and shrinks to zero over 0.4 seconds
        // before being deactivated.
        HOTween.To(_whipReadySpriteTransform, INITIAL_SCALE_TIME, "localScale", Vector3.one);
        HOTween.Punch(
            _whipReadySpriteTransform, 
            PAUSE_TIME, 
            new TweenParms().Prop("localScale", Vector3.one * 1.1f),
            0.1f,
            0.2f);

        yield return new WaitForSeconds(PAUSE_TIME);

        HOTween.To(_whipReadySpriteTransform, 0.4f, "localPosition", destPos);
        HOTween.To(_whipReadySpriteTransform, 0.4f, "localScale", Vector3.zero);

        yield return new WaitForSeconds(0.4f);

        _whipReadySpriteTransform.gameObject.SetActive(false);
    }    
    #endregion
    
    #region Level Complete / Game Over Animation Stuff

    public IEnumerator LevelCompleteSequence(float startDelay, Action onComplete, bool tntParty)
    {
        // After the start delay the bottom bar is hidden, and the win banner's animation sets the
        // total wait. The cheer plays 0.3 seconds in, and the remaining clip length minus 0.3 is
        // waited out.
        yield return new WaitForSeconds(startDelay);

        BottomBarVisible = false;

        _winBannerRoot.gameObject.SetActive(true);
        Animation animationComponent = _winBannerRoot.GetComponentInChildren<Animation>();
        animationComponent.Play();

        float totalTimeToTake = animationComponent.clip.length;

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyWin");
        
        yield return new WaitForSeconds(0.3f);
        
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyCheer");
        
        yield return new WaitForSeconds(totalTimeToTake - 0.3f);
        
        // show the TNT party
        if (tntParty)
        {
            _tntPartyBannerRoot.gameObject.SetActive(true);
            animationComponent = _tntPartyBannerRoot.GetComponentInChildren<Animation>();
            animationComponent.Play();

            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyBlast");

            yield return new WaitForSeconds(1.6f); // taken from intro of anim

            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyWhooshOut");
            
            // Mathf.Max keeps the wait from going negative when the clip is shorter than 1.6
            // seconds.
            yield return new WaitForSeconds(Mathf.Max(animationComponent.clip.length - 1.6f, 0));
        }

        // onComplete runs while the banners are still active; they are hidden only after it
        // returns.
        if (onComplete != null)
        {
            onComplete();
        }

        _winBannerRoot.gameObject.SetActive(false);
        _tntPartyBannerRoot.gameObject.SetActive(false);
    }

    public IEnumerator DiedToEnemiesSequence(Action onComplete)
    {   
        // The run banner's clip length sets how long to wait before onComplete, and the banner is
        // hidden after onComplete returns.
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("LevelLost");
        
        _runBannerRoot.gameObject.SetActive(true);
        Animation animationComponent = _runBannerRoot.GetComponentInChildren<Animation>();
        animationComponent.Play();

        yield return new WaitForSeconds(animationComponent.clip.length);

        if (onComplete != null)
        {
            onComplete();
        }

        _runBannerRoot.gameObject.SetActive(false);
    }

    #endregion
    
    #region IBackButtonResponder Implementation
    
    public void BackButtonPressed()
    {
        // The back button is ignored while a tutorial is active or the board is wrapping up play;
        // otherwise it opens the quit dialog.
        if (MonoSingleton<GameTutorial>.Instance.IsActive() ||
            GameControl.Board().statusPlayWrapUpInProgress)
        {
            return;
        }

        MonoSingleton<UIController>.Instance.GetWidget<OptionsWidget>().ShowQuitDialog(true);        
    }    
    #endregion
    
    public void ShowPlusOneBonusMoveVfx()
    {
        // The bonus move effect is spawned as a child of the limit label and plays the star earned
        // sound.
        GameObject plusOneMove = 
            LbUtil.AddChild(_limitAmountLabel.gameObject, _plusOneMoveVfxPrefab);

        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("StarEarned");
    }

    #region Tween Vars
    [SerializeField]
    private GameObject _textBlasterPrefab;
    /// <summary>
    /// The last objective progress Update saw; SetLimitAndGoalDisplay resets it to zero.
    /// </summary>
    private int _lastObjectiveAmount = 0;
    private Tweener _objectiveTween;
    #endregion

    #region VFX Stuff
    [SerializeField]
    private GameObject _lowMovesVfxPrefab;
    private ParticleSystem _lowMovesVfx;	  
    [SerializeField]
    private GameObject _starEarnedVfxPrefab;
    [SerializeField]
    private GameObject _plusOneMoveVfxPrefab;
    /// <summary>
    /// One flag per star marker index, set by CheckForStarBlastVfx and cleared by Show and by
    /// restart.
    /// </summary>
    private bool[] _hasShownEarnedStarVfx = new bool[3];
    #endregion
}
