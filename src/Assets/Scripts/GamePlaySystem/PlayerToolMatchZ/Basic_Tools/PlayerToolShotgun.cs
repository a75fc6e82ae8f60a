/*
 * Blasts the selected tile and up to seven more matchable tiles at random offsets around it, then
 * finishes.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Shotgun")]
public class PlayerToolShotgun : HeroAbility {

    /// <summary>
    /// There is one blast on the picked tile plus mDestroyCount - 1 random ones, so a count of 8
    /// gives up to seven extra blasts.
    /// </summary>
    protected int mDestroyCount = 8;
    /// <summary>
    /// These are the offsets on each axis. Random.Range with integer arguments excludes its upper
    /// bound, hence mMax + 1, which gives -2 through 2 and a 5x5 area.
    /// </summary>
    protected int mMin = -2;
    protected int mMax = 2;

    //-- Lifecycle --//

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.Shotgun; }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        base.OnUseButtonBegin(false);
        OnStatusWaitingForTileSelection("TXTID_SELECT_TILE");
    }

    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.TileSelected && IsStatus(Status.WaitingForTileSelection)) {
            EventTile data_tile = data.AsType<EventTile>();
            if (data_tile != null) {

                Tile tile = data_tile.mTile;
                if (tile != null) {
                    GameControl.Board().TriggerMatchAtGPos(tile, tile.mGPos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Unspecified);

                    int col = tile.mGPos.mCol;
                    int row = tile.mGPos.mRow;
                    for (int i = 1; i < mDestroyCount; i++) {
                        // Offsets are taken from the original cell, not the last tile hit. They
                        // can repeat, land on the center or find no tile, and in that last case
                        // the blast is skipped.
                        int offSetCol = col + Random.Range(mMin, mMax + 1);
                        int offSetRow = row + Random.Range(mMin, mMax + 1);
                        // attempt to get a matchable tile, locked or not
                        tile = GameControl.Board().GetMatchableTileAtGPos(offSetCol, offSetRow);
                        if (tile != null) {
                            GameControl.Board().TriggerMatchAtGPos(tile, tile.mGPos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Unspecified);
                        }
                    }

                }
            }

            // The use finishes and the event is consumed even when the selection carried no tile.
            base.OnUseButtonFinish();
            return true;
        }
        return base.NotifyEvent(eventID, data);
    }

    // ================================================================================================
    void Start() {
    }

    // ================================================================================================
    void Update() {
    }
}
