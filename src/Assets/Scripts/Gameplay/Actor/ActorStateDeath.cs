/*
 * Runs a short timed death. Entry calls OnDeathBegin and starts a 0.15 second timer, each update
 * queues Exit once the timer expires, and leaving calls OnDeathEnd. Subclasses reuse this begin,
 * wait and end sequence through the base calls.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateDeath
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateDeath : ActorState
{
    private const float MaxDeathTimeSecs = 0.15f;

    private LbUtilTimer mTimer = new LbUtilTimer();

    //---------------------------------------------------------------
    public ActorStateDeath()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        GetActor().OnDeathBegin();

        // The timer is reset on every entry, so each death waits its own 0.15 seconds.
        mTimer.ResetTimer();
        mTimer.SetExpireDuration(MaxDeathTimeSecs);
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        if (mTimer.IsTimerExpired() == true)
        {
            // Exit is queued again on each update after expiry until the transition happens.
            QueueInternalEvent(LbEventID.Exit);
        }
    }
    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GetActor().OnDeathEnd();
    }
}
