/*
 * Keeps an actor in place and marks it as having taken its action on every update, so a held actor
 * uses up its action without moving.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateHold
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateHold : ActorState
{
    //---------------------------------------------------------------
    public ActorStateHold()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        GetActor().MarkHasTakenAction();
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }
}
