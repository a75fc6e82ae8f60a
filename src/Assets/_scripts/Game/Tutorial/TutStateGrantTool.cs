/*
 * Tutorial state that either gives the player a tool or refills a tool's charge, depending on the
 * current step's type. On enter it locks board input; a grant makes sure the tool exists, adds
 * charges, saves, and shows a message whose dismissal advances the tutorial, while a charge refill
 * fills an existing tool and marks the state to leave. Update switches to TutStateInProgress once
 * status is WaitingToExit. The dismissal flag stops exit from advancing a second time after
 * OnDismiss has already done so.
 */
using UnityEngine;

public class TutStateGrantTool : TutStateBase
{
    /// <summary>
    /// Set by OnDismiss so OnStateExit skips its own AdvanceToNextStep; reset at the start of every
    /// enter.
    /// </summary>
    private bool _wasDismissed = false;
    
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        _wasDismissed = false;

        GameControl.Board().LimitInput(true);
        var step = GameControl.GameTutorial().GetCurrentStep();
        if (step == null)
        {
            mStatus = status.WaitingToExit;
            return;
        }

        if (step.mStepType == Game.TutorialStep.GrantPlayerTool)
        {
            HeroAbility tool = GameControl.ZoneManager().GetPlayerTool(step.mToolID);
            // A tool the zone does not have yet is added for this level before the charges are
            // granted.
            if (tool == null)
            {
                tool = GameControl.ZoneManager().AddInitPlayerToolForLevel(step.mToolID);
            }
            if (tool != null)
            {
                // grant extra charges so that the player can see the usage is a resource
                //
                MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.AddToolCharges(step.mToolID, 3);
                
                // save charges
                MonoSingleton<AppConfig>.Instance.DataManager.SaveLocalPlayer();
                
                ShowMessageWidget(step, OnDismiss);
                mStatus = status.InProgress;
            }
        }
        else if (step.mStepType == Game.TutorialStep.GrantPlayerToolCharge)
        {
            HeroAbility tool = GameControl.ZoneManager().GetPlayerTool(step.mToolID);
            if (tool != null)
            {
                tool.GrantFullToolCharge();
                mStatus = status.WaitingToExit;
            }
        }
    }

    public override void OnStateUpdate()
    {
        switch (mStatus)
        {
            case status.WaitingToExit:
                QueueStateChangeTo("TutStateInProgress");
                break;
        }
    }

    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GameControl.Board().LimitInput(false);
        if (_wasDismissed == false)
            GameControl.GameTutorial().AdvanceToNextStep();
    }

    private void OnDismiss()
    {
        _wasDismissed = true;
        // Advancing before ChangeToCurrentStepState means the state change is made with the
        // following step already current.
        GameControl.GameTutorial().AdvanceToNextStep();
        ChangeToCurrentStepState();
    }
}
