/*
 * Sets up a board zone whose spawners are drop-tile spawner grid tiles, and turns each loot drop
 * into a treasure power-up tile placed straight into play. InitForLevel sets the rule flags before
 * the base setup runs. InitSpawnNodeList and SyncSpawnerNodes fill and refresh the drop-tile
 * spawner tracker before the base lists. Spawning at a grid position only goes ahead on a walkable
 * tile that is neither blocked nor holding a powerup. DropLootAtGPos records each placed
 * treasure's grid tile in maTreasureGridTiles, which ResetZone empties.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Zones/Falling Treasure")]
public class BoardZoneFallingTreasure : BoardZone
{
	protected PathNodeTracker<GridTile>	mDropTileSpawnNodes = new PathNodeTracker<GridTile>();

	public BoardZoneFallingTreasure()
	{
	}

	public override void InitForLevel()
	{
		// Rules are cleared first so that only the four set below are in force when
		// base.InitForLevel runs.
		ClearRules();
		SetRule(Rules.UsesPathNodes);
		SetRule(Rules.OneActorPerPathNode);
		SetRule(Rules.UsesDefaultActorSpawning);
		SetRule(Rules.UsesDropTilePayloadSpawning);

		base.InitForLevel();
	}

	public override void ResetZone()
	{
		base.ResetZone();
		maTreasureGridTiles.RemoveAllItems();
	}

	public override void InitSpawnNodeList()
	{
		InitGridTileSpawnerList( ref mDropTileSpawnNodes, GridTile.StarterType.DropTileSpawner );

		base.InitSpawnNodeList();
	}

	public override void SyncSpawnerNodes( bool reset=false )
	{
		mDropTileSpawnNodes.SyncActive( reset );
		
		base.SyncSpawnerNodes( reset );
	}

	public override int CountTotalDropTileSpawnNodes()
	{
		return (mDropTileSpawnNodes != null) ? mDropTileSpawnNodes.Count : 0;
	}

	public override int CountActiveDropTileSpawnNodes()
	{
		return (mDropTileSpawnNodes != null) ? mDropTileSpawnNodes.CountActive : 0;
	}

	public override GridTile NextDropTileSpawnNode()
	{
		return mDropTileSpawnNodes.NextNode();
	}

	/// <summary>
	/// Uses the same walkable, unblocked and no-powerup checks as SpawnDropTilePayloadAtGPos, but
	/// returns the usable tile, or null, instead of spawning.
	/// </summary>
	public override GridTile CanSpawnDropTilePayloadAtGPos( int col, int row )
	{
		GridTile	rTile = GameControl.Board().GetGridTileAtGPos(col,row);
		if ( rTile != null  &&  rTile.IsWalkableGridTile() )
		{
			if ( rTile.IsBlockedWalkableGridTile() )
			{
				return null;
			}
			if ( rTile.IsHoldingPowerup() )
			{
				return null;
			}

			return rTile;
		}
		return null;
	}

	public override void SpawnDropTilePayloadAtGPos( int col, int row )
	{
		GridTile	spawnTile = GameControl.Board().GetGridTileAtGPos(col,row);
		if ( spawnTile != null  &&  spawnTile.IsWalkableGridTile() )
		{
			if ( spawnTile.IsBlockedWalkableGridTile() )
			{
				return;
			}
			if ( spawnTile.IsHoldingPowerup() )
			{
				return;
			}

			DropLootAtGPos( spawnTile.mGPos, TileSet.ID.INVALID );
		}
	}

	public override PropTile DropLootAtGPos( GridPos gpos, TileSet.ID desiredTileSetID=TileSet.ID.INVALID )
	{
		TileSet.ID treasureTileSetID = TileSet.ID.INVALID;
		// The caller's desiredTileSetID is not used; the treasure tile set ID is looked up here
		// and passed to the base drop instead.
		LevelData.Instance.GetTileSet().FindTileSetID( Tile.Type.PwrUpTreasureTile, Tile.MatchType.UNCLASSIFIED, out treasureTileSetID );

		PropTile propTile = base.DropLootAtGPos (gpos, treasureTileSetID);

		if ( propTile != null  &&  propTile.mParentGridTile != null )
		{
			// bypass the motion into play and drop directly into play so that the way is clear for the follow up drops
			propTile.OnTileRevealed();

			maTreasureGridTiles.AddItem(propTile.mParentGridTile);
		}

		return	propTile;
	}

	public override void Start()
	{
		base.Start();
		
		LbEventSys.Instance.AddListener( this, LbEventID.DropTileDespawned );
	}
	
	private void OnDestroy()
	{
		LbEventSys.Instance.RemoveListener( this, LbEventID.DropTileDespawned );
	}
}
