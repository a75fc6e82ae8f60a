/*
 * Holds an enemy still for a timed pause between steps, then queues Exit. The pause length is the
 * enemy's mWalkPauseTime, with a 1 second fallback.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyMovePause
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyMovePause : ActorState
{
    //---------------------------------------------------------------
    protected LbUtilTimer mPauseTimer = new LbUtilTimer();

    //---------------------------------------------------------------
    public ActorStateEnemyMovePause()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        // Only positive values are used: 0.5 gives a 0.5 second pause, while 0 or -1 gives 1
        // second.
        float WaitTime = GetEnemy().mWalkPauseTime > 0 ? 
            GetEnemy().mWalkPauseTime : 1.0f;

        mPauseTimer.SetExpireDuration(WaitTime);
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        if (mPauseTimer.IsTimerExpired() == true)
        {
            // Exit is queued on each update after expiry until the transition happens.
            QueueInternalEvent(LbEventID.Exit);
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }
}
