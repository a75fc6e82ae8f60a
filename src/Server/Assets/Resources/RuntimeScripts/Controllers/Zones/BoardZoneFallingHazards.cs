/// <summary>
/// Runs a board zone that spawns falling drop tiles from spawner grid tiles kept in a path node
/// tracker, which supplies both counts and the next spawn node. Its rules enable path nodes, one
/// actor per node, default actor spawning and drop-tile payload spawning. After Start it listens
/// for DropTileDespawned and latches a flag when the despawned tile was auto-destructing.
/// DropTileReachedBottom reports that flag until ResetZone clears it.
/// </summary>
[UnityEngine.AddComponentMenu("GamePlay Systems/MatchZ/Zones/Falling Hazards")]
public class BoardZoneFallingHazards : BoardZone
{
	protected bool							mbHazardHitBottom;
	protected PathNodeTracker<GridTile>		mDropTileSpawnNodes = new PathNodeTracker<GridTile>();

	public override void InitForLevel()
	{
		// Rules are cleared first so that none from a previous level remain, and they are set
		// before the base init so it sees them.
		ClearRules();
		SetRule(Rules.UsesPathNodes);
		SetRule(Rules.OneActorPerPathNode);
		SetRule(Rules.UsesDefaultActorSpawning);
		SetRule(Rules.UsesDropTilePayloadSpawning);

		base.InitForLevel();
	}

	public override void InitSpawnNodeList()
	{
		// Leave this here for re-spawning after zone scroll.

		InitGridTileSpawnerList(ref mDropTileSpawnNodes, GridTile.StarterType.DropTileSpawner);

		base.InitSpawnNodeList();
	}

	public override void ResetZone()
	{
		base.ResetZone();

		mbHazardHitBottom = false; // shouldn't be set anyway, but just in case
	}

	public override void SyncSpawnerNodes(bool reset = false)
	{
		mDropTileSpawnNodes.SyncActive(reset);
		base.SyncSpawnerNodes(reset);
	}

	public override int CountTotalDropTileSpawnNodes()
	{
		// A null tracker counts as zero nodes rather than throwing.
		if (mDropTileSpawnNodes != null) {
			return mDropTileSpawnNodes.Count;
		}
		return 0;
	}

	public override int CountActiveDropTileSpawnNodes()
	{
		if (mDropTileSpawnNodes != null) {
			return mDropTileSpawnNodes.CountActive;
		}
		return 0;
	}

	public override GridTile NextDropTileSpawnNode()
	{
		return mDropTileSpawnNodes.NextNode();
	}

	public override bool DropTileReachedBottom()
	{
		return mbHazardHitBottom;
	}

	public override bool DropTileWillDespawnAtGPos(Tile tile, GridPos gridLoc)
	{
		// The base result is used for every tile except a hazard that cannot take action, which is
		// kept from despawning here.
		bool superValue = base.DropTileWillDespawnAtGPos(tile, gridLoc);

		if (tile.IsDropTileHazard()) {
			DropTile hazard = tile as DropTile;
			if (hazard != null && !hazard.CanTakeAction()) {
				return false;
			}
		}
		return superValue;
	}

	public override bool NotifyEvent(LbEventID eventID, LbEventData data)
	{
		switch (eventID)
		{
		case LbEventID.DropTileDespawned:
			BoardManager board = GameControl.Board();
			// The event parameters carry the grid position of the despawned tile. The flag is only
			// ever set here and never cleared.
			DropTile hazard = board.GetDropTileAtGPos(data.miParam0, data.miParam1);
			if (hazard != null && hazard.IsAutoDestructing()) {
				mbHazardHitBottom = true;
			}
			// Every DropTileDespawned event is consumed here and not passed to the base.
			return true;
		}
		return base.NotifyEvent(eventID, data);
	}

	public override void Start()
	{
		base.Start();

		// Without this listener NotifyEvent never receives DropTileDespawned, and
		// DropTileReachedBottom stays false.
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.DropTileDespawned);
	}
}
