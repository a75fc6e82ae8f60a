/*
 * Picks an idle enemy's next goal on each update and queues the event that moves it on. Dead
 * enemies, and enemies waiting for incoming damage, do nothing. An aggressive enemy tries three
 * choices in order: attacking an actor, attacking a tile if it has Breaker behavior, and acquiring
 * a target. Any enemy still without a goal picks a random path location. A zone scroll then takes
 * priority; otherwise an enemy on a path queues MoveToPos when a next step exists, or sets or
 * clears the DoTell trigger to show whether it is about to act.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyIdle
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyIdle : ActorStateIdle
{
    //---------------------------------------------------------------
    public ActorStateEnemyIdle()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        ActorEnemy enemy = GetEnemy();

        if (enemy.IsAlive() == false)
        {
            return;
        }

        if (enemy.ShouldWaitForIncomingDamage() == true)
        {
            return;
        }

        // Each Make decision returns true once it has chosen a goal, which skips the later,
        // lower-priority choices.
        bool hasGoalBeenDecided = false;

        // Aggresive
        if (enemy.mMood == Actor.Mood.Aggressive)
        {
            hasGoalBeenDecided = MakeAttackActorDecision(enemy);
            if (hasGoalBeenDecided == false)
            { 
                if (enemy.IsEnemyBehavior (ActorEnemy.EnemyBehavior.Breaker) == true)
                {
                    hasGoalBeenDecided = MakeAttackTileDecision(enemy);
                }
                if (hasGoalBeenDecided == false)
                {
                    hasGoalBeenDecided = MakeAcquireTargetDecision(enemy, false);
                }
            }
        }

        // overwrite decision with something else
        if (hasGoalBeenDecided == false)
        {
            // Enemies whose mood is not Aggressive reach only this decision in this method.
            hasGoalBeenDecided = MakeRandomPathLocationDecision(enemy);
        }

        // Continue with decision
        if (GameControl.Board().IsBoardModeSet(Game.BoardMode.ZoneScroll) == true)
        {
            // The scroll is checked before path following, so no move is queued while the board
            // scrolls.
            QueueInternalEvent(LbEventID.ZoneScrollBegin);
        }
        else if (enemy.IsFollowingPath() == true)
        {
            GridTile pathNode = RetrieveNextPathStep(enemy);
            if (pathNode != null)
            {
                QueueInternalEvent(LbEventID.MoveToPos);
            }
            else 
            {
                // With no next step, DoTell is set when the enemy acts next turn
                // (TurnsTillNextAction of 1) or can act now; with 2 turns left and no action
                // available, it is cleared.
                if ((enemy.TurnsTillNextAction() == 1) || (enemy.CanTakeAction()))
                {
                    // Checking IsTriggerSet first means the trigger is set or cleared only when
                    // its state actually changes, not on every update.
                    if (enemy.mAnimSequencer.IsTriggerSet("DoTell") == false)
                    {
                        enemy.mAnimSequencer.TriggerBool("DoTell", true, GameAnimSequencer.Mode.Default);
                    }
                }
                else
                {
                    if (enemy.mAnimSequencer.IsTriggerSet("DoTell") == true)
                    {
                        enemy.mAnimSequencer.ClearTrigger("DoTell");
                    }
                }
            }
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        // Cleared on exit so the tell does not carry into the next state.
        GetActor().mAnimSequencer.ClearTrigger("DoTell");
    }

    //---------------------------------------------------------------
    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        if (eventID == LbEventID.PlayerTookAction)
        {
            // Uses the true flag, unlike the false flag in OnStateUpdate; the return value is
            // ignored.
            MakeAcquireTargetDecision(GetEnemy(), true);
        }

        // Returns false for every event.
        return false;
    }
}
