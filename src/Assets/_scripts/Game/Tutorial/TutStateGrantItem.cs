/*
 * Tutorial state with no enter or update work; leaving it advances the tutorial by one step.
 */
using UnityEngine;

public class TutStateGrantItem : TutStateBase
{
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    public override void OnStateUpdate()
    {
    }

    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GameControl.GameTutorial().AdvanceToNextStep();
    }
}
