using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Mine")]
public class PlayerToolMine : HeroAbility {

    // -- Game Relative --//
    protected LbManagedArray<GridTile> mMineTracker = new LbManagedArray<GridTile>(LevelData.msMaxColumnsOnScreen * LevelData.msMaxRowsOnScreen, false);


    //-- Lifecycle --////////////////////////////////////////////////////////////////////////
    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.Mine; }
    // ================================================================================================
    public override void ResetTool() {
        mMineTracker.RemoveAllItems();
        base.ResetTool();
    }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        OnStatusWaitingForTileSelection("TXTID_SELECT_PATH");
        base.OnUseButtonBegin(finishImmediately);
    }

    //-- Events received --//////////////////////////////////////////////////////////////////////
    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {

        // select a grid tile to place the mine on
        if (eventID == LbEventID.TileSelected && IsStatus(Status.WaitingForTileSelection)) {
            EventTile data_tile = data.AsType<EventTile>();
            if (data_tile != null) {

                // place the mine on the selected tile

                GridTile gtile = data_tile.mGridTile;
                if (gtile != null && gtile.IsEmptyWalkableGridTile()) {

                    // replace the empty tile under the selected grid tile with a tile representing a mine
                    GameTile tilePlacement = gtile.GetOwnedGameTile();
                    TileSet.ID tilesetID_Found;
                    if (tilePlacement != null &&
                        MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(Tile.Type.PropMine, Tile.MatchType.UNCLASSIFIED, out tilesetID_Found) &&
                        GameControl.Board().ChangeGameTile(tilePlacement, tilesetID_Found)) {

                        // add the mine grid tile to the mine tracker list
                        mMineTracker.AddItem(gtile);
                        base.OnUseButtonFinish();
                    }
                }
            }
            return true;
        }
        return base.NotifyEvent(eventID, data);
    }

    //-- Mono Behaviour --//////////////////////////////////////////////////////////////////////
    // ================================================================================================
    void Start() {
    }

    // ================================================================================================
    void Update() {
        // track for wandering enemy incursion on mined grid tiles
        if (mMineTracker.Count > 0) {
            for (int i = mMineTracker.FirstItemIndex(); i > -1; i = mMineTracker.NextItemIndex(i)) {
                GridTile gtile = mMineTracker[i];
                if (gtile.assignedEnemy != null) {
                    // an enemy moved on to the grid tile so trigger an explosion on it
                    GameControl.Board().TriggerMatchAtGPos(gtile, gtile.mGPos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Unspecified);
                    mMineTracker.RemoveItem(gtile);
                }
            }
        }
    }
}
