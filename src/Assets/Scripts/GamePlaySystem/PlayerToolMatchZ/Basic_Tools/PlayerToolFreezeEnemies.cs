/*
 * Holds enemies in place for a span set by a turn count and a real-time duration, and shows it in
 * a HUD widget with a progress bar. ResetStatus loads both limits into an ActionTracker. Pressing
 * use marks the tracker as having acted, broadcasts EnemyHoldBegin and sets the tool InProgress.
 * Each PlayerTookAction event awards the tracker a point. Update keeps rebroadcasting the hold and
 * redrawing the bar until the tracker reports CanTakeAction, then broadcasts EnemyHoldEnd, hides
 * the widget and finishes.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Freeze Enemies")]
public class PlayerToolFreezeEnemies : HeroAbility {

    /// <summary>
    /// These real-time and turn limits are copied into mTurnTracker only by ResetStatus, so edits
    /// take effect after the next reset.
    /// </summary>
    public float RealTimeHoldTimer;
    public int TurnBasedHoldTimer;

    protected ActionTracker mTurnTracker = new ActionTracker();

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.FreezeEnemies; }
    public override void ResetStatus() {
        base.ResetStatus();
        mTurnTracker.Init(TurnBasedHoldTimer, RealTimeHoldTimer);
    }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        // The tracker is marked before the status turns InProgress, so the first Update already
        // checks a tracker that has recorded this use.
        mTurnTracker.MarkHasTakenAction();
        MonoSingleton<UIController>.Instance.GetHud<InGameHud>().ShowSpecialInformationWidget(Localization.Get("TXTID_ENEMIES_HELD"), true, InGameHud.HudLocation.Bottom);
        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.EnemyHoldBegin);
        SetStatus(Status.InProgress);
        base.OnUseButtonBegin(finishImmediately);
    }
    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.PlayerTookAction) {
            // Awarding the point does not consume the event, which still goes on to the base
            // class.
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
                MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.EnemyHoldEnd);
                MonoSingleton<UIController>.Instance.GetHud<InGameHud>().HideSpecialInformationWidget();
                base.OnUseButtonFinish();

            } else {
                MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.EnemyHoldBegin);
                MonoSingleton<UIController>.Instance.GetHud<InGameHud>().SetSpecialInformationWidgetProgressBar(mTurnTracker.PercentTillNextAction());
            }
        }
    }
}
