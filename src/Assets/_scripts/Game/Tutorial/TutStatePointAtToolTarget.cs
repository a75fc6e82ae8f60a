/*
 * Tutorial state that, once the board settles, restricts input to the step's target tile, or to
 * all tiles when the step has no valid position, shows a message, and waits for a tool to be used.
 * Tool events drive status: a trigger hides the message, a finish starts an optional results delay
 * before exit, and a cancel returns to WaitingToStart so that the message and input limit are
 * applied again. Exit sends a Failed tutorial back a step and advances it otherwise.
 */
using UnityEngine;

public class TutStatePointAtToolTarget : TutStateBase
{
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        base.OnStateEnter(eventID, data);

        mStatus = status.WaitingToStart;
        ResetResultsDelay();
    }

    public override void OnStateUpdate()
    {
        switch (mStatus)
        {
            // A canceled tool returns status here, so this setup can run more than once during one
            // visit to the state.
            case status.WaitingToStart:
                if (GameControl.Board().statusTilesSettled)
                {
                    var step = GameControl.GameTutorial().GetCurrentStep();
                    if (step != null)
                    {
                        // An invalid start position means the step names no target, so the pointer
                        // is dropped and any tile is accepted.
                        if (step.mGPosStart.IsValid())
                        {
                            // limit input to the specified game tile only
                            GameControl.Board().LimitInput(true, step.mGPosStart);
                            ShowMessageWidgetWithPointer(step, step.mGPosStart);
                        }
                        else
                        {
                            // limit input but allow all tiles
                            GameControl.Board().LimitInput(true);                            
                            ShowMessageWidget(step);
                        }

                        mStatus = status.InProgress;
                    }
                }
                break;

            case status.InProgress:
                if (FinishedResultsDelay())
                    mStatus = status.WaitingToExit;
                break;

            case status.WaitingToExit:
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
        switch(eventID)
        {
            case LbEventID.PlayerToolTriggered:
            // A tool triggered from its button and one triggered from a portrait are handled the
            // same way.
            case LbEventID.PlayerToolPortraitTriggered:
                HideMessageWidget();
                mStatus = status.InProgress;
                return true;

            case LbEventID.PlayerToolFinished:
                HideMessageWidget();
                // When StartResultsDelay returns false the state goes straight to WaitingToExit;
                // otherwise the InProgress case waits for the delay to finish.
                if (!StartResultsDelay())
                    mStatus = status.WaitingToExit;
                return true;

            case LbEventID.PlayerToolCanceled:
                HideMessageWidget();
                mStatus = status.WaitingToStart;
                return true;
        }
        return false;
    }
}
