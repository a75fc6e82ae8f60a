/*
 * Keeps a hero idle. On each update it queues ZoneScrollBegin while the board has ZoneScroll mode
 * set, so the state machine can move the hero into scrolling.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateHeroIdle
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateHeroIdle : ActorStateIdle
{
    //---------------------------------------------------------------
    public ActorStateHeroIdle()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        if (GameControl.Board().IsBoardModeSet(Game.BoardMode.ZoneScroll) == true)
        {
            // Queued on every update for as long as the mode stays set.
            QueueInternalEvent(LbEventID.ZoneScrollBegin);
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }

}
