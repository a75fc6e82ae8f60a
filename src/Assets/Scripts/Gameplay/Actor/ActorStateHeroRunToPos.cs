/*
 * Runs a hero along its path at run speed. Entry sets mSpeedRun, the running flag and a MoveSpeed
 * of 2.0. Each update advances the current goal and faces it. When a goal is reached, the hero
 * stops if the primary objectives are complete; otherwise the next path node becomes the goal, or
 * the hero arrives when there is none. A blocked next node also counts as arrival. Goals are set
 * with SetGoalMoveTo directly rather than StartMovingToPos, so running uses no step budget and
 * marks no action.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateHeroRunToPos
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateHeroRunToPos : ActorStateMoveToPos
{
    //---------------------------------------------------------------
    public ActorStateHeroRunToPos()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();

        actor.SetMovementSpeed(actor.mSpeedRun);
        actor.running = true;

        // 2.0 here, against 1.0 for walking states.
        actor.mAnimSequencer.TriggerFloat("MoveSpeed", 2.0f, GameAnimSequencer.Mode.Default);
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        Actor actor = GetActor();

        if (actor.UpdateMoveToPositionGoal() == true)
        {
            actor.FaceGoalMoveTo();
        }
        else
        {
            // stop here once the primary objectives are complete
            if (GameControl.Objectives().HasCompletedPrimaryObjectives() == true)
            {
                OnArrived();
                return;
            }

            GridTile pathNode = actor.pathGridNodeNext;
            if (pathNode != null)
            {
                actor.SetGoalMoveTo(pathNode);
                // Returning skips the blocked check in this update; the next update performs it.
                return;
            }
            else
            {
                OnArrived();
            }
        }

        // Check for obstruction directly in front of movement direction
        if (actor.NextPathNodeBlocked() == true)
        {
            OnArrived();
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();

        // Undoes the run speed and flag set on entry.
        actor.ResetMovement();
        actor.running = false;

        actor.mAnimSequencer.ClearTrigger("MoveSpeed");
    }

    //---------------------------------------------------------------
    protected void OnArrived()
    {
        Actor actor = GetActor();

        // Broadcast for outside listeners, and also queued so this state machine can leave.
        GameEventSys.evtActor.Broadcast(LbEventID.ActorArrived, actor);
        QueueInternalEvent(LbEventID.ActorArrived);
    }
}
