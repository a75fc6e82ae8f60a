/*
 * Whips tiles in a straight line between the hero and a chosen cell on the hero's row or column.
 * Pressing use spawns overlay props along each of the four arms out to mMaxGridRadius. Arms that
 * hold a whip-worthy tile are drawn at full alpha, the others at half alpha. A TileSelected event
 * snaps the target to three cells from the hero, walks a grid line back toward the hero and
 * triggers a match on each cell whose overlay is active. Finishing or cancelling despawns the
 * overlays, and a swing that strikes nothing leaves the tool waiting.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Melee")]
public class PlayerToolMelee : HeroAbility {

    /// <summary>
    /// This delay is passed to every TriggerMatchAtGPos call of a swing, for the first crack and
    /// for the blasts after it.
    /// </summary>
    public const float mcWhipCrackDelayTime = 0.33f;

    /// <summary>
    /// Sets how far each arm of overlays reaches from the hero; with 3, props go at offsets -3 to
    /// -1 and 1 to 3 on the hero's row and on the hero's column.
    /// </summary>
    public int mMaxGridRadius;

    /// <summary>
    /// Holds the snapped strike point in NotifyEvent, and is also reused as a scratch position
    /// while SpawnToolOverlayTiles places props.
    /// </summary>
    protected GridPos mGPosTarget;
    protected GridLine2D m2DLine = new GridLine2D();
    /// <summary>
    /// When true, every selection is snapped three cells out and IsValidGridSelection skips the
    /// alpha check. When false, only overlay cells drawn at full alpha are accepted.
    /// </summary>
    protected bool mAlwaysExtendFully = true;

    //-- Lifecycle --//

    // ================================================================================================
    public override Game.ToolType GetToolType() { return Game.ToolType.Melee; }
    // ================================================================================================
    protected override bool IsValidGridSelection(GridTile grid) {
        // Only a cell whose OverlayTool slot holds a target prop counts as a valid selection.
        GameTile tileTool = grid.GetOwnedTileBySlot(GridTile.OwnedSlot.OverlayTool);
        if (tileTool == null) {
            return false;
        }
        if (tileTool.mTileType != Tile.Type.PropToolTarget) {
            return false;
        }
        if (!mAlwaysExtendFully) {
            if (tileTool.GetSprite() == null || tileTool.GetSprite().alpha < 1) {
                return false;
            }
        }
        return true;
    }
    // ================================================================================================
    protected override void OnUseButtonBegin(bool finishImmediately = true) {
        OnStatusWaitingForTileSelection("TXTID_SELECT_TILE");
        // Overlays must exist before the player taps, because IsValidGridSelection and
        // IsGridPosActiveWhipTarget both read the OverlayTool slot.
        SpawnToolOverlayTiles(Tile.Type.PropToolTarget);
        base.OnUseButtonBegin(false);
    }
    // ================================================================================================
    protected override void OnUseButtonFinish() {
        // Overlays are removed before the base finish, so no props are left on the board after the
        // tool ends; cancelling clears them the same way.
        DespawnToolOverlayTiles();
        base.OnUseButtonFinish();
    }
    // ================================================================================================
    public override void OnUseButtonCancel() {
        DespawnToolOverlayTiles();
        base.OnUseButtonCancel();
    }

    // ================================================================================================
    public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        if (eventID == LbEventID.TileSelected && IsStatus(Status.WaitingForTileSelection)) {
            EventTile evt_tile = data.AsType<EventTile>();
            if (evt_tile == null || evt_tile.mGridTile == null) {
                return false;
            }
            GridTile gtile = evt_tile.mGridTile;
            Actor hero = GameControl.ZoneManager().GetPlayerHero();
            if (hero == null) {
                return false;
            }
            GridTile gtile_hero = hero.pathGridNodeCurrent;
            if (gtile_hero == null) {
                return false;
            }


            // Only the axis that differs is moved, and columns are checked first, so a diagonal
            // tap counts as horizontal. With the hero at column 5, row 5, a tap at (7, 4) gives
            // the target (8, 4), and a tap at (5, 3) gives (5, 2).
            mGPosTarget = gtile.mGPos;
            if (mAlwaysExtendFully) {
                if (mGPosTarget.mCol > gtile_hero.mGPos.mCol) { // target is to the right
                    mGPosTarget.mCol = gtile_hero.mGPos.mCol + 3;

                } else if (mGPosTarget.mCol < gtile_hero.mGPos.mCol) { // target is to the left
                    mGPosTarget.mCol = gtile_hero.mGPos.mCol - 3;

                } else if (mGPosTarget.mRow < gtile_hero.mGPos.mRow) { // target is above
                    mGPosTarget.mRow = gtile_hero.mGPos.mRow - 3;

                } else if (mGPosTarget.mRow > gtile_hero.mGPos.mRow) { // target is below
                    mGPosTarget.mRow = gtile_hero.mGPos.mRow + 3;
                }
            }


            // Validity is checked on the tapped cell, not on the snapped target. A rejected tap
            // plays the invalid sound, returns false and leaves the tool waiting.
            if (!IsValidGridSelection(gtile)) {
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("InvalidMove");
                return false;
            }


            // whip_sound_played gives the StrikeWhip award to the first active cell only; later
            // cells get BlastAll1x1. whip_strike_gpos records whether any cell was struck.
            bool whip_sound_played = false;
            bool whip_strike_gpos = false;
            // The walk starts at the target and stops as soon as it reaches the hero's cell, so
            // the hero's own cell is never struck.
            GridPos gpos = m2DLine.First(mGPosTarget, gtile_hero.mGPos);
            while (!gpos.Equals(gtile_hero.mGPos)) {

                if (IsGridPosActiveWhipTarget(gpos)) {
                    whip_strike_gpos = true;

                    if (!whip_sound_played) {
                        whip_sound_played = true;
                        GameControl.Board().TriggerMatchAtGPos(gtile_hero, gpos, Game.MatchAward.StrikeWhip, Tile.MotionType.Unspecified, mcWhipCrackDelayTime);
                    } else {
                        GameControl.Board().TriggerMatchAtGPos(gtile_hero, gpos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Unspecified, mcWhipCrackDelayTime);
                    }
                }

                gpos = m2DLine.Next();
            }


            // The actual use of the power is here
            if (whip_strike_gpos) {
                // Only a swing that struck something plays the use sounds, sends Attack to the
                // hero toward the tapped cell and finishes. This class's OnUseButtonFinish
                // override runs here, so the overlays are despawned.
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("WhipUse");
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("WhipUse", false, 0f, true);
                MonoSingleton<LbEventSys>.Instance.SendTo(hero, LbEventID.Attack, gtile.GetPosition());
                OnUseButtonFinish();
            } else {
                // A swing over inactive cells plays the invalid sound but still returns true,
                // which consumes the event while the tool keeps waiting.
                MonoSingleton<AppConfig>.Instance.AudioSystem.Play("InvalidMove");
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
    }

    // -------------------------------------
    // This overlay method is descendent-specific
    // ================================================================================================
    protected override void SpawnToolOverlayTiles(Tile.Type typeIcon) {
        // Without a hero there is nothing to center the arms on, so no overlays are placed.
        Actor hero = GameControl.ZoneManager().GetPlayerHero();
        if (hero == null) {
            return;
        }
        BoardManager gboard = GameControl.Board();
        GridTile grid_hero = hero.pathGridNodeCurrent;


        TileSet.ID tileset_id_found;
        // If no prop tile set exists for typeIcon, no overlays are placed. Each arm below first
        // scans for any potential whip target, then places props along the whole arm, using that
        // result as their active flag.
        if (MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(typeIcon, Tile.MatchType.UNCLASSIFIED, out tileset_id_found)) {
            bool is_target_available = false;
            // This is the left arm, offsets -mMaxGridRadius through -1 on the hero's row. One
            // qualifying tile anywhere on the arm lights every prop on that arm.
            for (int col = -mMaxGridRadius; col < 0; col++) {
                Tile the_tile = gboard.GetMatchableTileAtGPos(grid_hero.mGPos.mCol + col, grid_hero.mGPos.mRow);
                if (IsTilePotentialWhipTarget(the_tile)) {
                    is_target_available = true;
                    break;
                }
            }
            for (int col = -mMaxGridRadius; col < 0; col++) {
                mGPosTarget.Set(grid_hero.mGPos.mCol + col, grid_hero.mGPos.mRow);
                PlaceOverlayProp(tileset_id_found, mGPosTarget, is_target_available);
            }

            is_target_available = false;
            // For the right arm, offsets run from 1 to mMaxGridRadius. The flag is reset first so
            // the previous arm's result does not carry over.
            for (int col = 1; col <= mMaxGridRadius; col++) {
                Tile the_tile = gboard.GetMatchableTileAtGPos(grid_hero.mGPos.mCol + col, grid_hero.mGPos.mRow);
                if (IsTilePotentialWhipTarget(the_tile)) {
                    is_target_available = true;
                    break;
                }
            }
            for (int col = 1; col <= mMaxGridRadius; col++) {
                mGPosTarget.Set(grid_hero.mGPos.mCol + col, grid_hero.mGPos.mRow);
                PlaceOverlayProp(tileset_id_found, mGPosTarget, is_target_available);
            }

            is_target_available = false;
            // Negative row offsets point the same way NotifyEvent treats as above; positive ones
            // below match its below case.
            for (int row = -mMaxGridRadius; row < 0; row++) {
                Tile the_tile = gboard.GetMatchableTileAtGPos(grid_hero.mGPos.mCol, grid_hero.mGPos.mRow + row);
                if (IsTilePotentialWhipTarget(the_tile)) {
                    is_target_available = true;
                    break;
                }
            }
            for (int row = -mMaxGridRadius; row < 0; row++) {
                mGPosTarget.Set(grid_hero.mGPos.mCol, grid_hero.mGPos.mRow + row);
                PlaceOverlayProp(tileset_id_found, mGPosTarget, is_target_available);
            }

            is_target_available = false;
            for (int row = 1; row <= mMaxGridRadius; row++) {
                Tile the_tile = gboard.GetMatchableTileAtGPos(grid_hero.mGPos.mCol, grid_hero.mGPos.mRow + row);
                if (IsTilePotentialWhipTarget(the_tile)) {
                    is_target_available = true;
                    break;
                }
            }
            for (int row = 1; row <= mMaxGridRadius; row++) {
                mGPosTarget.Set(grid_hero.mGPos.mCol, grid_hero.mGPos.mRow + row);
                PlaceOverlayProp(tileset_id_found, mGPosTarget, is_target_available);
            }
        }
    }
    // ================================================================================================
    protected void PlaceOverlayProp(TileSet.ID desiredID, GridPos gpos, bool isActive) {
        // Cells outside the visible area get no prop, so arms near the edge of the screen come out
        // shorter.
        if (!MonoSingleton<LevelData>.Instance.IsGPosVisible(gpos)) {
            return;
        }
        PropTile prop = GameControl.Board().RetrievePooledPropTile();

        GameControl.Board().ChangeGameTile(prop, desiredID);
        GameControl.Board().PutGameTileOnGPos(prop, gpos, true);

        if (prop.GetSprite() != null) {
            // Half alpha marks an inactive arm, and IsValidGridSelection uses alpha below 1 to
            // reject it when mAlwaysExtendFully is false.
            prop.GetSprite().alpha = isActive ? 1f : 0.5f;
        }
    }
    // ================================================================================================
    protected bool IsTilePotentialWhipTarget(Tile tileCheck) {
        // A tile qualifies only if it is present, visible and destructible, and is not an
        // enemy-contact tile without an assigned actor.
        if (tileCheck == null || !tileCheck.IsVisibleInUIPanel()) {
            return false;
        }
        if (!tileCheck.IsDestructible()) {
            return false;
        }
        if (tileCheck.IsEnemyContactMatchable() && tileCheck.assignedActor == null) {
            return false;
        }
        return true;
    }
    // ================================================================================================
    protected bool IsGridPosActiveWhipTarget(GridPos gpos) {
        // Each cell of a swing must be visible, exist on the board and carry an overlay that
        // IsTileActiveToolOverlay accepts.
        if (!MonoSingleton<LevelData>.Instance.IsGPosVisible(gpos)) {
            return false;
        }
        GridTile gtile = GameControl.Board().GetGridTileAtGPos(gpos);
        if (gtile == null) {
            return false;
        }
        GameTile tileOwnedByTool = gtile.GetOwnedTileBySlot(GridTile.OwnedSlot.OverlayTool);

        return PlayerToolMelee.IsTileActiveToolOverlay(tileOwnedByTool);
    }
}
