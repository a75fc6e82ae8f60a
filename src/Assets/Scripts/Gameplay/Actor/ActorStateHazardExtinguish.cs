/*
 * Puts out a hazard enemy through the base death sequence. After the base entry starts the death
 * timer, it plays a sound, clears the Invincible behavior, calls Kill, and spawns drop-tile
 * payloads on the four cells orthogonally next to the enemy's current grid node. Update and exit
 * only defer to the base, so the state leaves after the base timer and calls OnDeathEnd.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateHazardExtinguish
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateHazardExtinguish : ActorStateDeath
{
    //---------------------------------------------------------------
    public ActorStateHazardExtinguish()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        // Runs first, so OnDeathBegin and the timer start before the enemy is killed.
        base.OnStateEnter(eventID, data);

        ActorEnemy actor = GetEnemy();

        // When GetEnemy gives null, only the base death steps run.
        if (actor != null)
        {
            MonoSingleton<AppConfig>.Instance.AudioSystem.Play("BucketPutOutFire");
            
            // Invincible is cleared before Kill is called.
            actor.ClearEnemyBehavior(ActorEnemy.EnemyBehavior.Invincible);
            actor.Kill();

            // spawn a little help
            if (actor.pathGridNodeCurrent != null)
            {
                // A node at column 4, row 2 spawns payloads at (3,2), (4,1), (5,2) and (4,3); the
                // node itself and its diagonals get none.
                int col = actor.pathGridNodeCurrent.mGPos.mCol;
                int row = actor.pathGridNodeCurrent.mGPos.mRow;
                GameControl.ActiveZone().SpawnDropTilePayloadAtGPos(col - 1, row);
                GameControl.ActiveZone().SpawnDropTilePayloadAtGPos(col, row - 1);
                GameControl.ActiveZone().SpawnDropTilePayloadAtGPos(col + 1, row);
                GameControl.ActiveZone().SpawnDropTilePayloadAtGPos(col, row + 1);
            }
        }
    }
    //---------------------------------------------------------------
    public override void OnStateUpdate()
    {
        base.OnStateUpdate();
    }

    //---------------------------------------------------------------
    public override void OnStateExit(LbEventID eventID, LbEventData data)
    {
        base.OnStateExit(eventID, data);
    }
}
