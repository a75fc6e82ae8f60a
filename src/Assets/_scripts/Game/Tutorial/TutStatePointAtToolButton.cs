/*
 * Tutorial state that points at a player tool's button and waits for the player to use it. On
 * enter it looks up the step's tool and restricts input to tools, to that one tool when it is
 * found, showing a pointer message and a circular highlight at its position. NotifyEvent moves
 * status to WaitingToExit when the tool is triggered and now waits for a tile, or when a tool
 * finishes or is canceled. Update then switches to TutStateInProgress once tiles settle, and exit
 * lifts the restriction and advances the tutorial.
 */
using UnityEngine;

public class TutStatePointAtToolButton : TutStateBase
{
    /// <summary>
    /// Kept from enter so that exit releases the same tool-specific input limit it applied; null
    /// means input was limited to tools in general.
    /// </summary>
    protected HeroAbility mToolPointedAt;

    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        var step = GameControl.GameTutorial().GetCurrentStep();
        if (step == null)
        {
            mStatus = status.WaitingToExit;
            return;
        }

        mToolPointedAt = GameControl.ZoneManager().GetPlayerTool(step.mToolID);
        if (mToolPointedAt != null)
        {
            GameControl.Board().LimitInputToolsOnly(true, mToolPointedAt);
            ShowMessageWidgetWithPointer(step, mToolPointedAt.GetPosition());
            // The highlight gets the tool position minus the step's dialog position; for example a
            // tool at (5, 2) with the dialog at (1, 1) gives (4, 2).
            TutorialPopup.ShowHighlight(Game.TutorialStepDesc.HighlightTypes.Circle,
                                        mToolPointedAt.GetPosition() - step.mPosDialog);
        }
        else
            GameControl.Board().LimitInputToolsOnly(true);

        mStatus = status.InProgress;
    }

    public override void OnStateUpdate()
    {
        switch (mStatus)
        {
            case status.WaitingToExit:
                if (GameControl.Board().statusTilesSettled)
                    QueueStateChangeTo("TutStateInProgress");
                break;
        }
    }

    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        if (mToolPointedAt != null)
            GameControl.Board().LimitInputToolsOnly(false, mToolPointedAt);
        else
            GameControl.Board().LimitInputToolsOnly(false);
        GameControl.GameTutorial().AdvanceToNextStep();
    }

    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        switch(eventID)
        {
            case LbEventID.PlayerToolTriggered:
                HideMessageWidget();
                // Every trigger hides the message and is reported as handled, but it only ends the
                // state when the pointed-at tool is now waiting for a tile to be selected.
                if (mToolPointedAt != null && mToolPointedAt.IsStatus(HeroAbility.Status.WaitingForTileSelection))
                    mStatus = status.WaitingToExit;
                return true;

            case LbEventID.PlayerToolFinished:
            case LbEventID.PlayerToolCanceled:
                HideMessageWidget();
                mStatus = status.WaitingToExit;
                return true;
        }
        return false;
    }
}
