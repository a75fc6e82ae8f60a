/*
 * Blasts a single tile chosen by the player with a BlastAll1x1 match, then finishes.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Sniper")]
public class PlayerToolSniper : HeroAbility {

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.Sniper; }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        // Passing false keeps the use open until a tile is selected.
        base.OnUseButtonBegin(false);
        OnStatusWaitingForTileSelection("TXTID_SELECT_TILE");
    }
    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {

        if (eventID == LbEventID.TileSelected && IsStatus(Status.WaitingForTileSelection)) {
            EventTile data_tile = data.AsType<EventTile>();
            // Both the event payload and its tile must be present; otherwise nothing is blasted,
            // but the use still finishes below.
            if (data_tile != null && data_tile.mTile != null) {
                MonoSingleton<GameControl>.Instance.mGameBoard.TriggerMatchAtGPos(data_tile.mTile, data_tile.mTile.mGPos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Unspecified);
            }
            base.OnUseButtonFinish();
            // Returning true keeps the base class from also handling this selection, while other
            // events fall through to it.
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
