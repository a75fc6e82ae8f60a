/*
 * Has an enemy damage the game tile that blocks its next path node. Each update checks the blocker
 * again through NextPathNodeBlocked, which fills mBlockerResults. The state exits when nothing
 * blocks or the blocker has no game tile. Otherwise, when the ActionTracker allows it, the tile
 * gets an EnemyHit match award of the enemy's damage negated (2 damage is passed as -2), and both
 * the enemy and the tracker are marked as having acted.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyAttackTile
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyAttackTile : ActorState
{
    /// <summary>
    /// Paces the tile hits; player actions feed it through NotifyEvent.
    /// </summary>
    protected ActionTracker mAttackTracker = new ActionTracker();

    //---------------------------------------------------------------
    public ActorStateEnemyAttackTile()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        ActorEnemy enemy = GetEnemy();
        // Unlike the actor attack state, no action point is awarded on entry.
        mAttackTracker.Init(enemy.mTurnBasedAttackTimer, enemy.mRealTimeAttackTimer);
    }

    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        ActorEnemy enemy = GetEnemy();

        // The || short-circuits, so mGameTile is read only after NextPathNodeBlocked has returned
        // true and filled mBlockerResults.
        if ((enemy.NextPathNodeBlocked(ref mBlockerResults) == false) ||
            (mBlockerResults.mGameTile == null))
        {
            QueueInternalEvent(LbEventID.Exit);
        }
        else if (mAttackTracker.CanTakeAction() == true)
        {
            // do not damage gems
            mBlockerResults.mGameTile.SetMatchAward(Game.MatchAward.EnemyHit, Tile.MatchType.UNCLASSIFIED, Tile.MotionType.Unspecified, -enemy.mDamageAttack);
            // Both are marked: the enemy's own action flag and this state's attack pacing.
            enemy.MarkHasTakenAction();
            mAttackTracker.MarkHasTakenAction();
        }
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
    }

    //---------------------------------------------------------------
    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        if (eventID == LbEventID.PlayerTookAction)
        {
            mAttackTracker.AwardActionPoint (false);
        }

        // Returns false for every event.
        return false;
    }
}
