/*
 * While the board scrolls between zones, each update snaps the actor to its current path node and
 * refreshes onGameBoard from whether it lies inside the board panel. Once ZoneScroll mode clears,
 * it queues ZoneScrollEnd, and exit recalculates the bounds for the final position.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
//  ActorStateScrolling
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateScrolling : ActorState
{

    //---------------------------------------------------------------
    public ActorStateScrolling()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        Actor actor = GetActor();

        // Realigned on every update rather than once, so the position follows the node throughout
        // the scroll.
        actor.AlignWithCurrentPathNode();
        actor.onGameBoard = actor.IsInsideBoardPanel();

        if (GameControl.Board().IsBoardModeSet(Game.BoardMode.ZoneScroll) == false)
        {
            // Queued on each update after the mode clears, until the transition happens.
            QueueInternalEvent(LbEventID.ZoneScrollEnd);
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();
        // Bounds are recalculated only on exit, after the last alignment.
        actor.CalculateBounds();
    }

}
