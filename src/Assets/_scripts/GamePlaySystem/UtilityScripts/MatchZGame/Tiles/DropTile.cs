/*
 * Gives a board tile an ActionTracker that gains a point on every PlayerTookAction event while the
 * tile is spawned; callers ask CanTakeAction and then MarkHasTakenAction. Listening starts in
 * OnSpawned and stops in OnDespawned, and DespawnTile hands the tile back to the board's pool.
 */
using UnityEngine;

// Drop tile: a tile that drops down the board. Hazards creep one row per action,
// paced by the player's moves (turn based) or by the level's drop tile action time.
[AddComponentMenu("GamePlay Systems/MatchZ/Tiles/Drop Tile")]
public class DropTile : GameTile
{
    protected ActionTracker mActionTracker = new ActionTracker();

    public bool CanTakeAction()
    {
        return mActionTracker.CanTakeAction();
    }

    public void MarkHasTakenAction()
    {
        mActionTracker.MarkHasTakenAction();
    }

    public override bool IsDestructible()
    {
        // These two types are never destructible, whatever the base rule says.
        if (mTileType == Tile.Type.DropInvul || mTileType == Tile.Type.DropDefense)
        {
            return false;
        }
        return base.IsDestructible();
    }

    public override bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        if (eventID == LbEventID.PlayerTookAction)
        {
            mActionTracker.AwardActionPoint();
        }
        return base.NotifyEvent(eventID, data);
    }

    public override void OnSpawned()
    {
        base.OnSpawned();

        // The tracker is reset on every spawn, so a pooled tile does not carry over the count from
        // its previous use.
        mActionTracker.Init(1, MonoSingleton<LevelData>.Instance.mDropTileActionTime);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerTookAction);
    }

    public override void OnDespawned()
    {
        MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.PlayerTookAction);

        base.OnDespawned();
    }

    public override Tile DespawnTile()
    {
        BroadcastDropTileEvent(LbEventID.DropTileDespawned);

        PutOutOfPlay(true);

        // The replacement is made before the tile is released to the pool, and is null when the
        // tile has no valid respawn id.
        Tile returnTile = RespawnTileIDIsValid() ? RespawnTile() : null;

        GameControl.Board().ReleasePooledDropTile(this);

        return returnTile;
    }
}
