/*
 * Handles an enemy's death: after the base death handling, if the enemy stands on a grid tile, it
 * halts adjacent enemies about to step onto that tile. It may also trigger a board match centred
 * on the tile and drop loot, depending on the enemy's behavior flags. All of this happens once, in
 * OnStateEnter; update and exit only defer to the base state.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////
//
// ActorStateEnemyDeath
//
////////////////////////////////////////////////////////////////////////////
public class ActorStateEnemyDeath : ActorStateDeath
{
    //---------------------------------------------------------------
    public ActorStateEnemyDeath()
    {
    }

    //---------------------------------------------------------------
    public override void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        base.OnStateEnter(eventID, data);

        // If the actor is not an enemy or has no current grid node, nothing below runs: no
        // halting, no blast and no loot.
        ActorEnemy actor = GetEnemy();

        if ((actor != null) && (actor.pathGridNodeCurrent != null))
        {
            BoardManager bm = MonoSingleton<GameControl>.Instance.mGameBoard;
            GridTile actorTile = actor.pathGridNodeCurrent;
            // For an enemy at col 4, row 7, the calls below check (3,7), (5,7), (4,6) and (4,8);
            // diagonal tiles are never checked.
            int col = actorTile.mGPos.mCol;
            int row = actorTile.mGPos.mRow;

            // Halt jumping actors
            HaltNeighbor(col - 1, row);
            HaltNeighbor(col + 1, row);
            HaltNeighbor(col, row - 1);
            HaltNeighbor(col, row + 1);

            // Bomb time?
            if (actor.IsEnemyBehavior(ActorEnemy.EnemyBehavior.Boomer) == true)
            {
                // Because of the else-if, an enemy flagged as both Boomer and Popper gets only the
                // 3x3 blast.
                bm.TriggerMatchAtGPos(actorTile, actorTile.mGPos, Game.MatchAward.EnemyBlast3x3, Tile.MotionType.Unspecified, 0);
            }
            else if (actor.IsEnemyBehavior(ActorEnemy.EnemyBehavior.Popper) == true)
            {
                bm.TriggerMatchAtGPos(actorTile, actorTile.mGPos, Game.MatchAward.EnemyCross1x1, Tile.MotionType.Unspecified, 0);
            }

            // Got loot?
            if (actor.IsEnemyBehavior(ActorEnemy.EnemyBehavior.LootBag) == true)
            {
                GameControl.ZoneManager().DropEnemyLoot(actor);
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

    //---------------------------------------------------------------
    private void HaltNeighbor(int col, int row)
    {
        GridTile gtile = GameControl.Board().GetGridTileAtGPos(col, row);
        if (gtile != null)
        {
            Actor neighbor = gtile.assignedActor;
            if ((neighbor != null) && (neighbor.type == Actor.Type.Enemy))
            {
                // A neighbor is halted only if it is headed into the dying enemy's tile; neighbors
                // moving elsewhere are left alone.
                GridTile peek = neighbor.PeekAtNextGridTilePathNode();
                if ((peek != null) && (peek == GetActor().pathGridNodeCurrent))
                {
                    neighbor.ResetActionPoints();
                }
            }
        }
    }
}
