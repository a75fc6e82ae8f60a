/*
 * Steps an enemy along its path one tile at a time, reusing the base step accounting in
 * StartMovingToPos. Entry fills the step budget, starts the walk animation and sound, and calls
 * OnStartedMoving. Each update first lets an aggressive enemy try an attack decision and returns
 * if one is made; otherwise it refreshes the target. It then advances the current move or starts
 * the next tile. When no move is under way, or the destination node is reached, turn-based play
 * queues ActorPause and other modes queue ActorArrived.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyMoveToPos
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyMoveToPos : ActorStateMoveToPos
{
    //---------------------------------------------------------------
    public ActorStateEnemyMoveToPos()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        ActorEnemy actor = GetEnemy();
        GetReadyToMove(actor);
        actor.mAnimSequencer.TriggerFloat("MoveSpeed", 1.0f, GameAnimSequencer.Mode.Default);
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("GenericEnemyWalk");

        actor.OnStartedMoving();
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        ActorEnemy actor = GetEnemy();

        // Keep stepping towards target
        if (actor.mMood == Actor.Mood.Aggressive)
        {
            if (MakeAttackActorDecision(actor) == true)
            {
                // Skips the rest of the update, so no pause or arrival event is queued in the
                // update where an attack is chosen.
                return;
            }
            // Runs on every update while the enemy is aggressive, once the attack check has
            // failed; the return value is ignored.
            MakeAcquireTargetDecision(actor, false);
        }

        mbMoveInProgress = actor.UpdateMoveToPositionGoal();

        if (mbMoveInProgress == false)
        {
            GridTile tile = RetrieveNextPathStep(actor);
            if (tile != null)
            {
                // Unlike the base state, this keeps the result of StartMovingToPos, so a refused
                // goal leaves mbMoveInProgress false and leads into the branch below.
                mbMoveInProgress = StartMovingToPos(actor, tile.GetGraphPosition(actor.mUseCenterOfMass));
            }
        }

        if ((mbMoveInProgress == false) ||
            (actor.IsAlignedWithDestinationGridPathNode() == true))
        {
            if (MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased)
            {
                QueueInternalEvent(LbEventID.ActorPause);  // this will allow the next enemy to step
            }
            else
            {
                QueueInternalEvent(LbEventID.ActorArrived);
            }
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        // Clears the walk animation value set on entry.
        GetActor().mAnimSequencer.ClearTrigger("MoveSpeed");
    }
}
