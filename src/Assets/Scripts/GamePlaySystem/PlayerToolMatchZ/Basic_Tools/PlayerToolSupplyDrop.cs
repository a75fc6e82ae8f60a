/*
 * Drops ten projectiles of one randomly chosen basic tile type onto random visible cells and turns
 * each landing cell's tile into that type. Pressing use picks the tile type, fills the shot count
 * and sets the tool InProgress. Update fires at most one drop per shot delay, starting from the
 * hero's cell when there is one. NotifyEvent converts the tile under each ProjectileArrived
 * position.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Supply Drop")]
public class PlayerToolSupplyDrop : HeroAbility {

    protected int mCurrentShotCount;
    protected int mMaxShotCount = 10;
    protected float mShotDelay = 0.33f;

    protected TileSet.ID mTileIDToDrop;

    protected LbUtilTimer mTimer = new LbUtilTimer();

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.SupplyDrop; }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        base.OnUseButtonBegin(false);
        // The type is chosen once per use, so every drop in this run is the same type.
        mTileIDToDrop = GameControl.Board().GetRandomBasicTileSetID();
        mCurrentShotCount = mMaxShotCount;
        mTimer.ResetTimer();
        SetStatus(Status.InProgress);
    }
    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.ProjectileArrived && data != null) {
            // mvParam is read as the landing world position. Every ProjectileArrived event with
            // data is consumed, whatever the outcome.
            GridTile gtile = GameControl.Board().GetGridTileAtWorldPos(data.mvParam);
            if (gtile != null) {
                GameTile tile = gtile.GetOwnedGameTile();
                // Only a tile that is still in play is changed, and the matched effect plays only
                // if ChangeGameTile succeeds.
                if (tile != null && tile.isInPlay && GameControl.Board().ChangeGameTile(tile, mTileIDToDrop)) {
                    tile.OnTileMatched(GameCollectionVFX.TileEffect.Matched);
                }
            }
            return true;
        }
        return base.NotifyEvent(eventID, data);
    }

    // ================================================================================================
    void Start() {
    }
    // ================================================================================================
    void Update() {
        if (IsStatus(Status.InProgress) && mTimer.IsTimerExpired()) {
            mTimer.SetExpireDuration(mShotDelay);

            if (mCurrentShotCount <= 0) {
                OnUseButtonFinish();

            } else {
                GridTile startingPoint = null;
                Actor hero = GameControl.ZoneManager().GetPlayerHero();
                if (hero != null) {
                    startingPoint = hero.pathGridNodeCurrent;
                }


                ProjectileTile proto_drop = null;
                // Random.Range with integers excludes the upper bound, so the + 1 makes the last
                // visible column and row reachable.
                int randomized_col = Random.Range(MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(), MonoSingleton<LevelData>.Instance.ColumnVisibleLast() + 1);
                int randomized_row = Random.Range(MonoSingleton<LevelData>.Instance.RowVisibleFirst(), MonoSingleton<LevelData>.Instance.RowVisibleLast() + 1);
                GridTile gtile_target = GameControl.Board().GetGridTileAtGPos(randomized_col, randomized_row);

                // see if the randomized target is usable
                if (CanTargetGridTile(gtile_target)) {
                    proto_drop = GameControl.Board().FireProjectile(mTileIDToDrop, startingPoint != null ? startingPoint.GetPosition() : Vector3.zero, gtile_target.GetPosition());
                    if (proto_drop != null) {
                        // The count drops only when a drop is actually fired, so a miss costs time
                        // but not a drop.
                        mCurrentShotCount--;
                        // This sets the tool as the projectile's shooter listener; NotifyEvent
                        // above handles ProjectileArrived.
                        proto_drop.mShooterListener = this;
                        proto_drop.transform.localScale = 0.5f * Vector3.one;
                    }
                }

                // A miss restarts the timer, so the next random try waits for another delay
                // instead of repeating every frame.
                if (proto_drop == null) { // if no grid tile targets, pause here so drops aren't ridiculously fire at nothing
                    mTimer.ResetTimer();
                }
            }
        }
    }

    // ================================================================================================
    protected bool CanTargetGridTile(GridTile grid) {
        // A cell is targetable only if it exists, is playable and owns a tile, and that tile is in
        // play, is not a combo tile and is mostly settled.
        if (grid == null) {
            return false;
        }
        if (!grid.IsPlayableGridTile()) {
            return false;
        }
        GameTile tile = grid.GetOwnedGameTile();
        if (tile == null) {
            return false;
        }
        if (!tile.isInPlay || tile.IsComboGameTile() || !tile.IsMostlySettled()) {
            return false;
        }
        return true;
    }
}
