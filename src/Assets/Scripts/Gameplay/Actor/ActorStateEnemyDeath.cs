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

        ActorEnemy actor = GetEnemy();

        if ((actor != null) && (actor.pathGridNodeCurrent != null))
        {
            BoardManager bm = MonoSingleton<GameControl>.Instance.mGameBoard;
            GridTile me = actor.pathGridNodeCurrent;
            int newCol = me.mGPos.mCol;
            int newRow = me.mGPos.mRow;

            // Halt jumping actors
            HaltNeighbor(newCol - 1, newRow);
            HaltNeighbor(newCol + 1, newRow);
            HaltNeighbor(newCol, newRow - 1);
            HaltNeighbor(newCol, newRow + 1);

            // Bomb time?
            if (actor.IsEnemyBehavior(ActorEnemy.EnemyBehavior.Boomer) == true)
            {
                bm.TriggerMatchAtGPos(me, me.mGPos, Game.MatchAward.EnemyBlast3x3, Tile.MotionType.Unspecified, 0);
            }
            else if (actor.IsEnemyBehavior(ActorEnemy.EnemyBehavior.Popper) == true)
            {
                bm.TriggerMatchAtGPos(me, me.mGPos, Game.MatchAward.EnemyCross1x1, Tile.MotionType.Unspecified, 0);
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
        GridTile g = GameControl.Board().GetGridTileAtGPos(col, row);
        if (g != null)
        {
            Actor a = g.assignedActor;
            if ((a != null) && (a.type == Actor.Type.Enemy))
            {
                GridTile peek = a.PeekAtNextGridTilePathNode();
                if ((peek != null) && (peek == GetActor().pathGridNodeCurrent))
                {
                    a.ResetActionPoints();
                }
            }
        }
    }
}
