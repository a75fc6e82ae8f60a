/*
 * Runs an enemy's attack: entry seeds an action tracker from the enemy's turn-based and real-time
 * attack timers and awards an action point; each update moves toward the attack position and
 * either exits or attacks the target when the tracker allows; each player action awards another
 * point.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyAttack
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyAttack : ActorStateMoveToPos
{
    /// <summary>
    /// Shared by entry, update and the event hook to gate attacks.
    /// </summary>
    protected ActionTracker mAttackTracker = new ActionTracker();

    //---------------------------------------------------------------
    public ActorStateEnemyAttack()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        ActorEnemy enemy = GetEnemy();
        mAttackTracker.Init(enemy.mTurnBasedAttackTimer, enemy.mRealTimeAttackTimer);
        mAttackTracker.AwardActionPoint(true);
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        ActorEnemy enemy = GetEnemy();
        if (enemy.ShouldWaitForIncomingDamage() == true)
        {
            return;
        }

        // The only reason there would NOT be a destinationNode is because attack position 
        // was adjacent to the attacking actor
        mbMoveInProgress = enemy.UpdateMoveToPositionGoal();
        // Exits only when movement has stopped and the target is out of range; otherwise it falls
        // through to the attack check.
        if ((mbMoveInProgress == false) && (enemy.IsWithinAttackRange() == false))
        {
            QueueInternalEvent(LbEventID.Exit);
        }
        else if (mAttackTracker.CanTakeAction() == true)
        {
            enemy.mAnimSequencer.TriggerBool("DoAttack", true, GameAnimSequencer.Mode.Default);
            // Mathf.RoundToInt rounds halves to even, so a damage of 2.5 removes 2 health and 3.5
            // removes 4.
            enemy.mTargetActor.ChangeHealth(-Mathf.RoundToInt(enemy.mDamageAttack));
            enemy.MarkHasTakenAction();
            mAttackTracker.MarkHasTakenAction();
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        // Clears the trigger so the attack animation set during update does not linger after exit.
        GetEnemy().mAnimSequencer.ClearTrigger("DoAttack");
    }

    //---------------------------------------------------------------
    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        if (eventID == LbEventID.PlayerTookAction)
        {
            mAttackTracker.AwardActionPoint(false);
        }

        // Returns false for every event, including after awarding a point.
        return false;
    }
}
