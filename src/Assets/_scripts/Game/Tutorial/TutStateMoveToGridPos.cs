/*
 * Tutorial state that asks the player to move the hero onto a grid position and waits for the hero
 * to arrive there. Once the board's tiles settle, it limits input to that position, or to the
 * whole board when the step has no valid position, shows the step's message and sets
 * messageDisplayed. NotifyEvent follows the player hero: setting off toward the target hides the
 * message, and arriving there starts an optional results delay. Status then runs from InProgress
 * to WaitingToExit and on to a switch to TutStateInProgress. On exit a Failed status sends the
 * tutorial back one step; any other status advances it.
 */
using UnityEngine;

public class TutStateMoveToGridPos : TutStateBase
{
    /// <summary>
    /// Gates the start-of-movement check so that moves made before the message appears are ignored.
    /// </summary>
    private bool messageDisplayed = false;

    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        base.OnStateEnter(eventID, data);

        // wait until the board has settled before we can accept any tiles being satisfied
        mStatus = status.WaitingToStart;
        messageDisplayed = false;
        ResetResultsDelay();
    }

    public override void OnStateUpdate()
    {
        switch (mStatus)
        {
            case status.WaitingToStart:
                if (GameControl.Board().statusTilesSettled)
                {
                    var step = GameControl.GameTutorial().GetCurrentStep();
                    // With no current step nothing is set up and status stays WaitingToStart, so
                    // the check repeats on the next update.
                    if (step != null)
                    {
                        // set up which tile will satisfy, use the game tile to draw the pointer,
                        // and write the message
                        if (step.mGPosStart.IsValid())
                        {
                            // limit input to the game tile
                            GameControl.Board().LimitInput(true, step.mGPosStart);
                            ShowMessageWidgetWithPointer(step, step.mGPosStart);
                        }
                        else
                        {
                            // limit input but allow all tiles
                            GameControl.Board().LimitInput(true);
                            ShowMessageWidget(step);
                        }

                        messageDisplayed = true;
                        mStatus = status.InProgress;
                    }
                }
                break;

            case status.InProgress:
                if (FinishedResultsDelay())
                    mStatus = status.WaitingToExit;
                break;

            case status.WaitingToExit:
            // Failed takes the same exit path, but OnStateExit then returns to the previous step
            // instead of advancing.
            case status.Failed:
                if (GameControl.Board().statusTilesSettled)
                    QueueStateChangeTo("TutStateInProgress");
                break;
        }
    }

    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GameControl.Board().LimitInput(false);

        if (mStatus == status.Failed)
            GameControl.GameTutorial().ReturnToPreviousStep();
        else
            GameControl.GameTutorial().AdvanceToNextStep();
    }

    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        // Only the player hero counts, and only when its path destination equals the step's
        // position; any other mover or destination leaves the event unhandled and returns false.
        if (eventID == LbEventID.ActorStartedMoving && messageDisplayed)
        {
            var dataActor = data.AsType<EventActor>();
            if (dataActor != null && dataActor.mSender == GameControl.ZoneManager().GetPlayerHero())
            {
                var step = GameControl.GameTutorial().GetCurrentStep();
                if (step != null)
                {
                    // Comparing the destination rather than the current node lets the message hide
                    // as soon as the hero sets off toward the target.
                    var path = dataActor.mSender.pathGridNodeDestination;
                    if (path != null && path.mGPos.Equals(step.mGPosStart))
                    {
                        HideMessageWidget();
                        mStatus = status.InProgress;
                        return true;
                    }
                }
            }
        }
        else if (eventID == LbEventID.ActorArrived)
        {
            var dataActor = data.AsType<EventActor>();
            if (dataActor != null && dataActor.mSender == GameControl.ZoneManager().GetPlayerHero())
            {
                var step = GameControl.GameTutorial().GetCurrentStep();
                if (step != null)
                {
                    var node = dataActor.mSender.pathGridNodeCurrent;
                    if (node != null && node.mGPos.Equals(step.mGPosStart))
                    {
                        HideMessageWidget();
                        // When StartResultsDelay returns false the state goes straight to
                        // WaitingToExit; otherwise the InProgress case waits for the delay to
                        // finish.
                        if (!StartResultsDelay())
                            mStatus = status.WaitingToExit;
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
