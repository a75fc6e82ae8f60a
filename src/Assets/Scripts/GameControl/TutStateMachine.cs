/*
 * Runs a scripted tutorial as a set of named states on the LbState machine. TutStateInactive polls
 * the game tutorial and moves to TutStateInProgress when it becomes active. TutStateInProgress
 * limits board input, and on each update ChangeToCurrentStepState queues the state that matches
 * the current step's TutorialStep value. When no step remains, it completes the tutorial and
 * returns to TutStateInactive. Step states share TutStateBase helpers that place the popup, arrow
 * and highlight relative to the dialog and run an optional wall-clock delay after a result. They
 * then advance the tutorial step and hand control back, so the next pass picks up the following
 * step.
 */
using System;
using UnityEngine;

using Game;

//---------------------------------------------------------------------------
public class TutStateBase : LbState
    {
    /// <summary>
    /// Phase of a step state, switched on in OnStateUpdate: WaitingToStart until the board is
    /// ready, InProgress while the player acts, WaitingToExit once the state should queue its
    /// return to TutStateInProgress.
    /// </summary>
    protected enum status
        {
        WaitingToStart,
        InProgress,
        WaitingToExit,
        Failed,
        }
    /// <summary>
    /// Per-instance phase; each step state sets it in OnStateEnter, so a value left from an earlier
    /// visit does not carry over.
    /// </summary>
    protected status            mStatus;
    /// <summary>
    /// Lazily filled by the TutorialPopup property; read it through the property so the widget is
    /// fetched on first use.
    /// </summary>
    protected TutorialPopup  mTutorialPopup;
    /// <summary>
    /// Absolute DateTime.Now deadline of the post-result delay; null means no delay is running.
    /// StartResultsDelay sets it, ResetResultsDelay clears it and FinishedResultsDelay compares
    /// against it.
    /// </summary>
    protected DateTime?         mResultsDelayTime;

    //-----------------------------------------------------------------------
    public TutStateBase() {}

    //-----------------------------------------------------------------------
    public Vector3 GridPosToLocalVector3(GridPos gpos)
        {
        // An invalid position, or a missing zone, panel, grid or tile, each yields Vector3.zero.
        if (!gpos.IsValid())
            return Vector3.zero;
        
        BoardZone zone = GameControl.ActiveZone();
        
        if( zone == null )
            return Vector3.zero;
        
        BoardPanelWidget bd = zone.GetUIPanelWidget();
        if( bd == null || bd.mUiGrid == null )
            return Vector3.zero;
        
        GridTile tile = GameControl.Board().GetGridTileAtGPos( gpos, false );
        if( tile == null )
            return Vector3.zero;

        // Adds the tile's local position to the grid's local position, putting the tile in the
        // grid parent's space with z forced to 0. For example, a tile at (58,-116) in a grid at
        // (-232,200) gives (-174,84,0).
        return new Vector3(
            tile.transform.localPosition.x + bd.mUiGrid.transform.localPosition.x,
            tile.transform.localPosition.y + bd.mUiGrid.transform.localPosition.y,
            0);
        }

    //-----------------------------------------------------------------------
    public void ShowMessageWidget( TutorialStepDesc currentStep, Action onClickedAction=null )
        {
        // The step's text ID is looked up through Localization before it is shown.
        string txt = Localization.Get(currentStep.mTextMsgID);
        // The popup's boolean argument is true only when a callback is given, and the callback is
        // passed along with it.
        if (onClickedAction == null)
            TutorialPopup.ShowPopup(txt, currentStep.mPosDialog, false, null);
        else
            TutorialPopup.ShowPopup(txt, currentStep.mPosDialog, true, onClickedAction);
        }

    //-----------------------------------------------------------------------
    public void ShowMessageWidgetWithPointer( TutorialStepDesc currentStep, GridPos gposPointTo, Action onClickedAction=null )
        {
        ShowMessageWidget( currentStep, onClickedAction );

        // With an invalid target, only the message is shown, with no arrow or highlight.
        if( gposPointTo.IsValid() )
            {
            Vector3 posPointTo  = GridPosToLocalVector3( gposPointTo );
            // Arrow and highlight take positions relative to the dialog. For example, a tile at
            // (100,-50) with mPosDialog (0,-158) becomes (100,108,0).
            posPointTo -= currentStep.mPosDialog; // adjust to relative
            TutorialPopup.ShowArrow( posPointTo, currentStep.mUseHandIcon, false, default(Vector3) );
            TutorialPopup.ShowHighlight(currentStep.HighlightType, posPointTo + currentStep.HighlightPositionOffset, currentStep.HighlightRotation, currentStep.HighlightScale);
            }
        }

    //-----------------------------------------------------------------------
    public void ShowMessageWidgetWithPointer(TutorialStepDesc currentStep, GridPos gposPointToStart, GridPos gposPointToEnd, Action onClickedAction=null)
        {
        ShowMessageWidget( currentStep, onClickedAction );

        // Both ends must be valid; if either is not, only the message appears.
        if( gposPointToStart.IsValid() && gposPointToEnd.IsValid() )
            {
            Vector3 posPointToStart  = GridPosToLocalVector3( gposPointToStart );
            posPointToStart -= currentStep.mPosDialog; // adjust to relative
            Vector3 posPointToEnd  = GridPosToLocalVector3( gposPointToEnd );
            posPointToEnd -= currentStep.mPosDialog; // adjust to relative

            // A two-point arrow is requested with flag true and the end position. The highlight is
            // placed at the start tile plus the step's offset.
            TutorialPopup.ShowArrow( posPointToStart, currentStep.mUseHandIcon, true, posPointToEnd );
            TutorialPopup.ShowHighlight(currentStep.HighlightType, posPointToStart + currentStep.HighlightPositionOffset, currentStep.HighlightRotation, currentStep.HighlightScale);
            }
        }

    //-----------------------------------------------------------------------
    public void ShowMessageWidgetWithPointer(TutorialStepDesc currentStep, Vector3 posPointTo, Action onClickedAction=null)
        {
        ShowMessageWidget(currentStep, onClickedAction);

        // The caller's position must already be in the same space that GridPosToLocalVector3
        // returns. This overload shows an arrow only, with no highlight.
        Vector3 tempPos = posPointTo - currentStep.mPosDialog; // adjust to relative
        TutorialPopup.ShowArrow(tempPos, currentStep.mUseHandIcon, false, default(Vector3));
        }

    //-----------------------------------------------------------------------
    public void HideMessageWidget()
        {
        TutorialPopup.Hide();
        }

    //-----------------------------------------------------------------------
    protected TutorialPopup TutorialPopup
        {
        get
            {
            // Fetched once from the UIController singleton and then cached on this state instance.
            return mTutorialPopup ?? (mTutorialPopup = MonoSingleton<UIController>.Instance.GetWidget<TutorialPopup>());
            }
        }

    //-----------------------------------------------------------------------
    protected int GetResultsDelayMs()
        {
        // The delay comes from the tutorial's current step; with no step it is 0, which means no
        // delay.
        TutorialStepDesc currentStep = GameControl.GameTutorial().GetCurrentStep();
        if( currentStep != null )
            return currentStep.ResultsDelayMs;

        return 0;
        }
    
    //-----------------------------------------------------------------------
    protected void ResetResultsDelay()
        {
        mResultsDelayTime = null;
        }

    //-----------------------------------------------------------------------
    protected bool StartResultsDelay()
        {
        int delayMs = GetResultsDelayMs();
        if( delayMs > 0 )
            {
            // The deadline is set only once per run. Later calls while it is pending keep the
            // first deadline, so repeated results do not extend it. For example, a delay of 1500
            // at time T ends at T+1.5 s.
            if( !mResultsDelayTime.HasValue )
                mResultsDelayTime = (DateTime.Now + new TimeSpan(0,0,0,0,delayMs));
 
            // Returns true whenever the step has a positive delay, even if the deadline was
            // already running.
            return true;
            }
        return false;
        }

    //-----------------------------------------------------------------------    
    protected bool FinishedResultsDelay()
        {
        // False while no deadline exists, so a state that never started a delay never finishes
        // through this check.
        return (mResultsDelayTime.HasValue && (mResultsDelayTime.Value < DateTime.Now) );
        }

    //-----------------------------------------------------------------------    
    protected void ChangeToCurrentStepState()
        {
        // A null current step means the tutorial has run out of steps.
        TutorialStepDesc currentStep = GameControl.GameTutorial().GetCurrentStep();
        if( currentStep == null )
            {
            // Ok, we're completely through
            GameControl.GameTutorial().OnCompletedCurrentTutorial();
            // Returning to TutStateInactive lets it poll for the next active tutorial.
            QueueStateChangeTo( "TutStateInactive" );
            return;
            }

        TutorialStep stepType = currentStep.mStepType;
        switch( stepType )
            {
            case TutorialStep.ShowMessage:              QueueStateChangeTo( "TutStateShowMessage" ); break;
            // GrantPlayerTool and GrantPlayerToolCharge share one state. GrantBux goes to
            // TutStateGrantItem, and the five Wait step types all share TutStateWaitForObjective.
            case TutorialStep.GrantPlayerTool:          QueueStateChangeTo( "TutStateGrantTool" ); break;
            case TutorialStep.GrantPlayerToolCharge:    QueueStateChangeTo( "TutStateGrantTool" ); break;
            case TutorialStep.GrantBux:                 QueueStateChangeTo( "TutStateGrantItem" ); break;
            case TutorialStep.PointAtTileToMatch:       QueueStateChangeTo( "TutStatePointAtTiles" ); break;
            case TutorialStep.PointAtToolButton:        QueueStateChangeTo( "TutStatePointAtToolButton" ); break;
            case TutorialStep.PointAtToolTarget:        QueueStateChangeTo( "TutStatePointAtToolTarget" ); break;
            case TutorialStep.MoveToGridPos:            QueueStateChangeTo( "TutStateMoveToGridPos" ); break;
            case TutorialStep.WaitForStarEarned:        QueueStateChangeTo( "TutStateWaitForObjective" ); break;
            case TutorialStep.WaitForClearSlates:       QueueStateChangeTo( "TutStateWaitForObjective" ); break;
            case TutorialStep.WaitForTileReachable:     QueueStateChangeTo( "TutStateWaitForObjective" ); break;
            case TutorialStep.WaitForZoneTransition:    QueueStateChangeTo( "TutStateWaitForObjective" ); break;
            case TutorialStep.WaitForZoneScrolling:     QueueStateChangeTo( "TutStateWaitForObjective" ); break;
            // An unlisted step type queues nothing, so the caller remains in its state and tries
            // again on its next update.
            default: break;
            }
        }

    //-----------------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
        {
        }

    //-----------------------------------------------------------------------
    public override void OnStateUpdate()
        {
        }
    
    //-----------------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
        {
        }
    }

//---------------------------------------------------------------------------
public class TutStateInactive : LbState
    {
    //-----------------------------------------------------------------------
    public TutStateInactive() {}

    //-----------------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
        {
        }

    //-----------------------------------------------------------------------
    public override void OnStateUpdate()
        {
        // Polled every update; nothing else in these states leaves TutStateInactive.
        if( GameControl.GameTutorial().IsActive() )
            QueueStateChangeTo( "TutStateInProgress" );
        }

    //-----------------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
        {
        }
    }

//---------------------------------------------------------------------------
public class TutStateInProgress : TutStateBase
    {
    //-----------------------------------------------------------------------
    public TutStateInProgress() {}

    //-----------------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
        {
        // Board input stays limited for the whole tutorial. Step states lift the limit on their
        // own exit, and re-entering this state limits it again.
        GameControl.Board().LimitInput(true);
        }

    //-----------------------------------------------------------------------
    public override void OnStateUpdate()
        {
        // Runs every update, so this state normally queues the step's state on its first update.
        ChangeToCurrentStepState();
        }

    //-----------------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
        {
        // Lifts the limit set in OnStateEnter.
        GameControl.Board().LimitInput(false);
        }
    }

//---------------------------------------------------------------------------
public class TutStateShowMessage : TutStateBase
    {
    //-----------------------------------------------------------------------
    private bool    _wasDismissed;

    /// <summary>
    /// _wasDismissed records whether OnDismiss already advanced the step, so OnStateExit does not
    /// advance it a second time.
    /// </summary>
    public TutStateShowMessage() {}

    //-----------------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
        {
        // Cleared on every entry, because the same instance can be entered for successive
        // ShowMessage steps.
        _wasDismissed = false;

        GameControl.Board().LimitInput(true);

        // If there's no current step, just go straight to being done
        TutorialStepDesc currentStep = GameControl.GameTutorial().GetCurrentStep();
        if( currentStep == null )
            {
            // With no step, the next update returns straight to TutStateInProgress, and exit
            // advances the tutorial.
            mStatus = status.WaitingToExit;
            return;
            }
        
        // A valid mGPosStart adds an arrow and highlight aimed at that tile. Either way, OnDismiss
        // is the popup callback.
        if( currentStep.mGPosStart.IsValid() )
            {
            ShowMessageWidgetWithPointer( currentStep, currentStep.mGPosStart, OnDismiss);
            }
        else
            {
            ShowMessageWidget( currentStep, OnDismiss);
            }

        // InProgress has no update work; the state waits for the popup callback.
        mStatus = status.InProgress;
        }

    //-----------------------------------------------------------------------
    public override void OnStateUpdate()
        {
        switch( mStatus )
            {
            case status.WaitingToExit:
                {
                // Reached only through the null-step path in OnStateEnter.
                QueueStateChangeTo("TutStateInProgress");
                break;
                }
            
            default: break;
            }            
        }

    //-----------------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
        {
        GameControl.Board().LimitInput(false);
        
        // Only one advance happens per visit. If the popup was dismissed, OnDismiss already
        // advanced the step; otherwise the exit does it.
        if (!_wasDismissed)
            GameControl.GameTutorial().AdvanceToNextStep();
        }

    //-----------------------------------------------------------------------
    private void OnDismiss()
        {
        // Set before advancing, so the exit that follows the queued change skips its own advance.
        _wasDismissed = true;
        GameControl.GameTutorial().AdvanceToNextStep();
        // Routes directly to the next step's state without going through TutStateInProgress. If no
        // step remains, this completes the tutorial.
        ChangeToCurrentStepState();
        }
    }

//---------------------------------------------------------------------------
public class TutStatePointAtTiles : TutStateBase
    {
    //-----------------------------------------------------------------------
    public TutStatePointAtTiles() {}

    //-----------------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
        {
        base.OnStateEnter( eventID, data );
        // Starts by waiting for the board, because tiles may still be moving when this state is
        // entered.
        mStatus = status.WaitingToStart;
        // Clears any deadline left from an earlier step so that this step's delay starts fresh.
        ResetResultsDelay();
        }

    //-----------------------------------------------------------------------
    public override void OnStateUpdate()
        {
        switch( mStatus )
            {
            case status.WaitingToStart:
                {
                // wait until tiles are settled
                if( GameControl.Board().statusTilesSettled ) 
                    {
                    // Runs only once the board reports its tiles are settled. A null step leaves
                    // the status at WaitingToStart, so this check repeats on the next update.
                    TutorialStepDesc currentStep = GameControl.GameTutorial().GetCurrentStep();
                    if( currentStep != null )
                        {
                        // Set up existing level for new matches
                        if( currentStep.mGPosEnd.IsValid() )
                            {
                            // With a valid end tile, input is limited using both positions, and a
                            // two-point arrow runs from start to end.
                            GameControl.Board().LimitInput( true, currentStep.mGPosStart, currentStep.mGPosEnd );
                            ShowMessageWidgetWithPointer( currentStep, currentStep.mGPosStart, currentStep.mGPosEnd);
                            }
                        else
                            {
                            // Without an end tile, input is limited using the start tile alone,
                            // and a single arrow is shown.
                            GameControl.Board().LimitInput( true, currentStep.mGPosStart);
                            ShowMessageWidgetWithPointer( currentStep, currentStep.mGPosStart );
                            }

                        mStatus = status.InProgress;
                        }
                    }
                break;
                }

            case status.InProgress:
                {
                // This path is reached only after a match started a positive delay. With no delay,
                // NotifyEvent moves straight to WaitingToExit.
                if( FinishedResultsDelay() )
                    {
                    mStatus = status.WaitingToExit;
                    }
                break;
                }
            
            case status.WaitingToExit:
                {
                // Waits for the tiles to settle again so that the board has finished reacting to
                // the match before the next step begins.
                if( GameControl.Board().statusTilesSettled )
                    QueueStateChangeTo("TutStateInProgress");
                break;
                }
            }
        }

    //-----------------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
        {
        GameControl.Board().LimitInput(false);
        // Always advances on exit, since this state has no dismiss path.
        GameControl.GameTutorial().AdvanceToNextStep();
        }

    public override bool NotifyEvent(LbEventID eventID, LbEventData data=null)
        {
        // Only PlayerAwardMatch is handled and returns true; every other event returns false.
        if( eventID == LbEventID.PlayerAwardMatch )
            {
            MonoSingleton<UIController>.Instance.GetWidget<TutorialPopup>().Hide();

            // With ResultsDelayMs 1500, status stays InProgress and moves to WaitingToExit about
            // 1.5 s later. With 0, it moves there at once.
            if( !StartResultsDelay() )
                {
                mStatus = status.WaitingToExit;
                }
            return true;
            }
        return false;
        }
    }
