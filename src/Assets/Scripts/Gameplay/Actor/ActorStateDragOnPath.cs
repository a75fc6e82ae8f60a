using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateDragOnPath
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateDragOnPath : ActorStateMoveToPos
{
    //---------------------------------------------------------------
    public ActorStateDragOnPath()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }
}
