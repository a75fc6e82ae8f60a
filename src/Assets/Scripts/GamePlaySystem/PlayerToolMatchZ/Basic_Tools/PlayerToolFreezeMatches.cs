/*
 * Suspends match evaluation on the board for a span set by a turn count and a real-time duration.
 * ResetStatus loads both limits into an ActionTracker. Pressing use marks the tracker, shows the
 * held-matches widget and sets the board's SkipMatchEvaluations mode. PlayerTookAction events
 * award tracker points. While the tool is InProgress, Update draws the progress bar until
 * CanTakeAction is true, then clears the mode, hides the widget and finishes.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Freeze Matches")]
public class PlayerToolFreezeMatches : HeroAbility {

    public float RealTimeHoldTimer;
    public int TurnBasedHoldTimer;

    protected ActionTracker mTurnTracker = new ActionTracker();

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.FreezeMatches; }
    public override void ResetStatus() {
        base.ResetStatus();
        mTurnTracker.Init(TurnBasedHoldTimer, RealTimeHoldTimer);
    }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        mTurnTracker.MarkHasTakenAction();
        MonoSingleton<UIController>.Instance.GetHud<InGameHud>().ShowSpecialInformationWidget(Localization.Get("TXTID_MATCHES_HELD"), true, InGameHud.HudLocation.Bottom);
        // This mode is cleared only on the Update finish path, so the tool has to reach InProgress
        // for matching to resume.
        GameControl.Board().SetBoardMode(Game.BoardMode.SkipMatchEvaluations, true);
        SetStatus(Status.InProgress);
        base.OnUseButtonBegin(finishImmediately);
    }
    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.PlayerTookAction) {
            // The point is awarded and the base class still handles the event, so this tool never
            // consumes PlayerTookAction.
            mTurnTracker.AwardActionPoint(false);
        }
        return base.NotifyEvent(eventID, data);
    }

    // ================================================================================================
    void Start() {
    }

    // ================================================================================================
    void Update() {
        if (IsStatus(Status.InProgress)) {
            if (mTurnTracker.CanTakeAction()) {
                GameControl.Board().ClearBoardMode(Game.BoardMode.SkipMatchEvaluations);
                MonoSingleton<UIController>.Instance.GetHud<InGameHud>().HideSpecialInformationWidget();
                base.OnUseButtonFinish();

            } else {
                MonoSingleton<UIController>.Instance.GetHud<InGameHud>().SetSpecialInformationWidgetProgressBar(mTurnTracker.PercentTillNextAction());
            }
        }
    }
}
