/*
 * Waits for the player to select a tile and ends the use when a TileSelected event arrives in that
 * state.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Spring Board")]
public class PlayerToolSpringBoard : HeroAbility {

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.SpringBoard; }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        // Passing false stops the base class from finishing at once, and the waiting status is set
        // right after.
        base.OnUseButtonBegin(false);
        OnStatusWaitingForTileSelection("TXTID_SELECT_TILE");
    }
    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.TileSelected && IsStatus(Status.WaitingForTileSelection)) {
            EventTile data_tile = data.AsType<EventTile>();
            if (data_tile != null) {
            }

            // The use finishes whatever the payload holds, and returning true keeps the base class
            // from also handling the selection.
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
