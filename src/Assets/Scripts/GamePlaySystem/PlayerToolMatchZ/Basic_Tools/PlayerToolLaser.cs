/*
 * Lets the player pick a tile, then ends the tool use as soon as a TileSelected event arrives
 * while the tool is waiting.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Laser")]
public class PlayerToolLaser : HeroAbility {

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.Laser; }

    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        OnStatusWaitingForTileSelection("TXTID_SELECT_TILE");
        // Passing false keeps the base class from finishing the use right away, which leaves the
        // tool waiting for the player's selection.
        base.OnUseButtonBegin(false);
    }

    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.TileSelected && IsStatus(Status.WaitingForTileSelection)) {
            EventTile data_tile = data.AsType<EventTile>();
            if (data_tile != null) {
            }
            // The use finishes whether or not the event carried a tile, and returning true keeps
            // the base class from also handling the selection.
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
