/*
 * Lets a hero teleport to a chosen tile. Starting the tool puts highlight overlay tiles on the
 * board and waits for a tile to be selected. A TileSelected event for a valid tile moves the
 * linked hero there, removes the overlays and sets InProgress. Update then takes two calls,
 * through WaitingToFinish, before it resets the status and broadcasts ActorArrived for the hero.
 */
using Game;

// Add this component to a player's hero as a tool.
[UnityEngine.AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Teleport")]
public class PlayerToolTeleport : HeroAbility
{
	public override ToolType GetToolType()
	{
		return ToolType.Teleport;
	}

	protected override void OnUseButtonBegin(bool finishImmediately = true)
	{
		base.OnUseButtonBegin(false);

		OnStatusWaitingForTileSelection("TXTID_SELECT_DEST");
		SpawnToolOverlayTiles(Tile.Type.PropToolHighlight);
	}

	protected override void OnUseButtonFinish()
	{
		DespawnToolOverlayTiles();

		base.OnUseButtonFinish();
	}

	public override void OnUseButtonCancel()
	{
		DespawnToolOverlayTiles();

		base.OnUseButtonCancel();
	}

	public override bool NotifyEvent(LbEventID eventID, LbEventData data)
	{
		if (eventID == LbEventID.TileSelected) {
			if (IsStatus(Status.WaitingForTileSelection)) {

				Actor hero = GetLinkedActor();

				EventTile evt = data.AsType<EventTile>();
				if (hero != null && evt != null) {

					GridTile dst = evt.mGridTile;
					if (dst != null && IsValidGridSelection(dst)) {

						hero.SetPosition(dst);
						OnUseButtonFinish();
						SetStatus(Status.InProgress);
					}
				}

				// The event is consumed whenever a selection is awaited, even if it was rejected,
				// so the base never sees it and the player can pick another tile.
				return true;
			}
		}
		return base.NotifyEvent(eventID, data);
	}

	private void Start()
	{
	}

	private void Update()
	{
		// The move happens in NotifyEvent, so ActorArrived is broadcast no sooner than the second
		// Update after it.
		if (IsStatus(Status.InProgress)) {
			SetStatus(Status.WaitingToFinish);
		}
		else
		if (IsStatus(Status.WaitingToFinish)) {
			ResetStatus();

			Actor hero = GetLinkedActor();
			GameEventSys.evtActor.Broadcast(LbEventID.ActorArrived, hero);
		}
	}

	protected override bool IsValidGridSelection(GridTile grid)
	{
		// Require that the target grid space have the tool overlay.
		GameTile tile = grid.GetOwnedTileBySlot(GridTile.OwnedSlot.OverlayTool);
		// Tiles without a tool overlay are rejected, which limits destinations to the highlighted
		// set.
		if (tile == null) {
			return false;
		}

		// Require that there be no enemies in the target grid space.
		if (GameControl.ZoneManager().AreEnemiesOnGridTile(grid)) {
			return false;
		}

		return true;
	}
}
