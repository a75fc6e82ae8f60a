/*
 * Plays a hero attack in a given direction. Entry, only when event data is supplied, turns the
 * actor toward data.mvParam, sets DoAttack and calls OnAttack. Each update queues Exit once the
 * animation state has finished. Exit faces the actor forward and clears the trigger.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateHeroAttack
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateHeroAttack : ActorState
{

    //---------------------------------------------------------------
    public ActorStateHeroAttack()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        // With null data nothing is started, and the update still waits on HasAnimStateFinished
        // for whatever animation is playing.
        if (data != null)
        {
            Actor actor = GetActor();
            actor.FaceDirection(data.mvParam);
            actor.mAnimSequencer.TriggerBool("DoAttack", true, GameAnimSequencer.Mode.Default);
            actor.OnAttack();
        }
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        Actor actor = GetActor();

        if (actor.mAnimSequencer.HasAnimStateFinished() == true)
        {
            // Queued on each update once the animation has finished, until the transition happens.
            QueueInternalEvent(LbEventID.Exit);
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();

        // Undoes the facing set on entry before clearing the trigger.
        actor.FaceForward();
        actor.mAnimSequencer.ClearTrigger("DoAttack");
    }

}
