/*
 * Moves an actor along its grid path one tile at a time. On entry it fills a step budget and
 * starts the move animation. Each update advances the current move, and once that move ends it
 * takes the next path tile and starts moving to it. StartMovingToPos spends one step per accepted
 * tile and marks the actor as having acted when the budget runs out, and subclasses reuse this
 * accounting. Reaching the destination node, or finding the next node blocked, broadcasts
 * ActorArrived and also queues it so the state machine can leave.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateMoveToPos
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateMoveToPos : ActorState
{
    /// <summary>
    /// Steps left before the actor counts as having acted; refilled from mGridCellsPerMove.
    /// </summary>
    protected int mStepsRemaining;
    /// <summary>
    /// Set from UpdateMoveToPositionGoal on each update; false means the current move has ended and
    /// a new tile may be started.
    /// </summary>
    protected bool mbMoveInProgress;

    //---------------------------------------------------------------
    public ActorStateMoveToPos()
    {
    }

    //---------------------------------------------------------------
    public void GetReadyToMove(Actor actor)
    {
        mStepsRemaining = actor.mGridCellsPerMove;
    }

    //---------------------------------------------------------------
    public bool StartMovingToPos(Actor actor, Vector3 pos)
    {
        // Only a goal that SetGoalMoveTo accepts uses up a step; a refused goal returns false and
        // leaves the budget as it was.
        if (actor.SetGoalMoveTo(pos) == true)
        {
            actor.FaceGoalMoveTo();

            if (MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased)
            {
                // Turn-based play refills the budget before every step, so a step marks an action
                // only when mGridCellsPerMove is 1 or less; with 3, the budget goes from 3 to 2
                // and no action is marked.
                mStepsRemaining = actor.mGridCellsPerMove;
            }

            // In other modes the count carries across calls: with mGridCellsPerMove of 3, the
            // third accepted step drops it to 0, marks the action and refills it to 3.
            mStepsRemaining--;
            if (mStepsRemaining <= 0)
            {
                mStepsRemaining = actor.mGridCellsPerMove;
                actor.MarkHasTakenAction();
            }

            return true;
        }
        return false;
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();
        GetReadyToMove(actor);
        actor.mAnimSequencer.TriggerFloat("MoveSpeed", 1.0f, GameAnimSequencer.Mode.Default);
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        Actor actor = GetActor();

        mbMoveInProgress = actor.UpdateMoveToPositionGoal();
        if (mbMoveInProgress == false)
        {
            // A null tile means there is no next step, so no new move starts and the actor waits
            // for the arrival check below.
            GridTile tile = RetrieveNextPathStep(actor);
            if (tile != null)
            {
                Vector3 pos = tile.GetGraphPosition(actor.mUseCenterOfMass);
                StartMovingToPos(actor, pos);
            }
        }


        // This check runs on every update, even while a move is under way, so a blocked next node
        // ends the state early.
        if ((actor.IsAlignedWithDestinationGridPathNode() == true) || (actor.NextPathNodeBlocked() == true))
        {
            GameEventSys.evtActor.Broadcast(LbEventID.ActorArrived, actor);
            QueueInternalEvent(LbEventID.ActorArrived);
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        Actor actor = GetActor();

        actor.mAnimSequencer.ClearTrigger("MoveSpeed");
    }
}
