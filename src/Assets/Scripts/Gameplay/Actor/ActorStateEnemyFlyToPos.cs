/*
 * Ends at once with no movement of its own: the first update queues ActorArrived and hands control
 * to the arrival transition.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyFlyToPos
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyFlyToPos : ActorState
{
    //---------------------------------------------------------------
    public ActorStateEnemyFlyToPos()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        // Queued on every update until the transition takes place.
        QueueInternalEvent(LbEventID.ActorArrived);
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }
}
