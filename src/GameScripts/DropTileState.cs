/*
 * Drop tiles get idle, matched and fall states built on the generic game tile states, and fall
 * back to them unless the tile is a hazard. In idle, a tile out of play does nothing and a matched
 * tile queues DropTileMatched. A hazard that is not aligned with its parent queues TileFall at
 * once. Otherwise it takes one step to the next row, then queues TileFall. In fall, a hazard moves
 * at the slime fall speed until it stops and then reports TileArrived. The matched state despawns
 * the tile on exit.
 */
using UnityEngine;


public class DropTileStateIdle : GameTileStateIdle
{
    public DropTileStateIdle()
        : base()
    {
    }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        base.OnStateEnter(eventID, data);
    }

    override public void OnStateUpdate()
    {
        DropTile dt = GetDropTile();

		// A tile out of play skips every check below, including the base idle update.
		if ( !dt.isInPlay )
			return;

        if (dt.IsMatched())
        {
            QueueInternalEvent(LbEventID.DropTileMatched);
            return;
        }

        if (dt.IsDropTileHazard())
        {
            // if not in place, slam it down NOW
            if ( !dt.alignedWithParent )
            {
                QueueInternalEvent(LbEventID.TileFall);
                return;
            }

            BoardManager brd = GameControl.Board();

            // The step is taken only if the tile may act and the zone manager does not report a
            // despawn at its current grid position.
            if (dt.CanTakeAction() && !GameControl.ZoneManager().DropTileWillDespawnAtGPos(dt, dt.mGPos))
            {
                GridTile gt = brd.GetGridTileAtGPos(dt.mGPos.mCol, dt.mGPos.mRow + 1);

                // The target cell must exist in the board and must hold no underlay tile.
                if (gt != null && gt.GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay) == null)
                {
                    dt.MarkHasTakenAction();
                                
                    // The tile is assigned to the new cell before TileFall is queued, so the fall
                    // that follows moves toward it.
                    brd.AssignGameTileToGPos(dt, gt.mGPos);
                    
                    QueueInternalEvent( LbEventID.TileFall );
                }
            }

            // A hazard returns here whether or not it moved, so the base idle update never runs
            // for it.
            return;
        }

        base.OnStateUpdate();
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        base.OnStateExit(eventID, data);
    }
}


public class DropTileStateMatched : GameTileStateMatched
{
    public DropTileStateMatched()
        : base()
    {
    }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        base.OnStateEnter(eventID, data);
    }

    override public void OnStateUpdate()
    {
        base.OnStateUpdate();
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        GetGameTile().DespawnTile();
    }
}


public class DropTileStateFall : GameTileStateFall
{
    public DropTileStateFall()
        : base()
    {
    }

    override public void OnStateEnter(LbEventID eventID, LbEventData data)
    {
        base.OnStateEnter(eventID, data);

        DropTile dt = GetDropTile();

        if (dt.IsDropTileHazard())
        {
            dt.mVelocityGoal = GameControl.Board().TileSpeedFallSlime;
        }
    }

    override public void OnStateUpdate()
    {
        DropTile dt = GetDropTile();

        if (dt.IsDropTileHazard())
        {
            // The match check comes before movement, so a hazard matched mid-fall stops where it
            // is.
            if (dt.IsMatched())
            {
                QueueInternalEvent(LbEventID.DropTileMatched);
                return;
            }

            dt.UpdateMovementGoal();

            if (dt.isMoving == false)
            {
                dt.ClearWorldPositionGoal();

                // Arrival is sent to the tile itself through the event system and also queued for
                // this machine.
                MonoSingleton<LbEventSys>.Instance.SendTo(dt, LbEventID.TileArrived);

                QueueInternalEvent(LbEventID.TileArrived);
            }
        }
        else
        {
            base.OnStateUpdate();
        }
    }

    override public void OnStateExit(LbEventID eventID, LbEventData data)
    {
        base.OnStateExit(eventID, data);
    }
}
