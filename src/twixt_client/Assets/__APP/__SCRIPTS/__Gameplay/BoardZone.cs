/*
 * Runs one board zone (the primary zone or one of two sub-zones): it builds the zone's grid tiles
 * and path graph from level data, spawns and tracks heroes and enemies on those tiles, places drop
 * tiles, and reacts to game events. A level starts with InitForLevel, which fills the tile arrays,
 * then the path graph and waypoints when UsesPathNodes is set, then the enemy spawner list. Later
 * calls depend on that order, because pathing, spawning and scrolling all walk maGridTiles or
 * maWalkableGridTiles. Play is driven by mStatus: OnUpdatePlay turns a waiting status into Playing
 * through OnStartPlay or OnResumePlay, and deselecting the zone puts it back to
 * WaitingToResumePlay. The hero and enemy trackers come from the zone manager and are shared with
 * it.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class BoardZone : MonoBehaviour, ILbEventListener
{
	/// <summary>
	/// Bit flags for runtime state; ClearProperties in ResetZone wipes them, and each hero spawn
	/// sets MonitorSurvivorHealth again.
	/// </summary>
	[Flags]
	public enum Properties
	{
		None = 0,
		MonitorSurvivorHealth = 1,
	};

	/// <summary>
	/// Bit flags chosen per zone to switch features on: path graph building, one actor per tile,
	/// automatic hero and enemy spawning, and spawning a payload when a drop tile despawns.
	/// </summary>
	[Flags]
	public enum Rules
	{
		None = 0,
		UsesPathNodes = 1,
		OneActorPerPathNode = 2,
		UsesDefaultActorSpawning = 4,
		UsesDropTilePayloadSpawning = 8,
	};

	/// <summary>
	/// Lifecycle of the zone. WaitingToSpawn becomes WaitingToResumePlay in OnZoneTransitionShow.
	/// Both waiting-to-play states become Playing in OnUpdatePlay. OnEndPlay sets WaitingToReset.
	/// </summary>
	public enum Status
	{
		WaitingToSpawn = 0,
		WaitingToStartPlay,
		WaitingToResumePlay,
		Playing,
		WaitingToReset,
	};

	/// <summary>
	/// COUNT is the number of zones, not a real zone.
	/// </summary>
	public enum ZoneID
	{
		PrimaryZone = 0,
		SubZone01,
		SubZone02,
		COUNT
	};

	[NonSerialized] public ZoneID			mZoneID;
	/// <summary>
	/// Holds all tiles of the zone in a row-major grid sized to the largest board;
	/// InitGridTilesForLevel shrinks the columns and rows to the level's size.
	/// </summary>
	[NonSerialized] public LbManagedArray	<GridTile>maGridTiles				= new LbManagedArray<GridTile>( LevelData.msMaxColumns, LevelData.msMaxRows, false );
	/// <summary>
	/// Stays null until InitGridTilesForLevel runs, which then allocates it at exactly the number
	/// of walkable tiles found.
	/// </summary>
	[NonSerialized] public LbManagedArray	<GridTile>maWalkableGridTiles		= null;
	/// <summary>
	/// Filled while tiles are initialised, with each walkable tile whose initial description holds
	/// treasure.
	/// </summary>
	[NonSerialized] public LbManagedArray	<GridTile>maTreasureGridTiles		= new LbManagedArray<GridTile>( LevelData.msMaxTreasuresAllowed, false );
	/// <summary>
	/// Scratch list reused by the bounded SetPathToRandomNode; it is allocated once, on the first
	/// InitGridTilesForLevel call that gets that far.
	/// </summary>
	[NonSerialized] public LbManagedArray	<GridTile>maSearchResultGridTiles	= null;
	protected Rules							mRules;
	protected Properties					mProperties;
	protected Status						mStatus;
	protected BoardPanelWidget				mBoardPanelWidget					= null;
	protected ActorTracker					mHeroList							= null;
	protected ActorTracker					mEnemyList							= null;
	protected LbGraph						mPathGraph							= new LbGraph();
	/// <summary>
	/// Breadth-first search sized for a full-size board, so it can take every tile as a node; every
	/// path query in this class goes through it.
	/// </summary>
	protected LbSearchBreadthFirst<GridTile>mPathSearch							= new LbSearchBreadthFirst<GridTile>( LevelData.msMaxColumns * LevelData.msMaxRows );
	protected PathNodeTracker<GridTile>		mEnemySpawnNodes					= new PathNodeTracker<GridTile>();
	protected WaypointNodeTracker			mWaypointNodes						= new WaypointNodeTracker();
	protected SpawnActionTracker			mSpawnTracker						= new SpawnActionTracker();
	/// <summary>
	/// Shuffle bag of candidate drop positions, at most one per on-screen column;
	/// PlaceDropTileRandom clears and refills it on every call.
	/// </summary>
	protected LbRNGShuffleBag<GameTile>		mDropTileSpawnBag					= new LbRNGShuffleBag<GameTile>( LevelData.msMaxColumnsOnScreen );

	/*===========================================================================
	*	Base Class Overrides
	*==========================================================================*/

	public virtual Game.Mechanics GameMechanicsType()
	{
		return( Game.Mechanics.Standard );
	}

	public void ClearRules()
	{
		mRules = Rules.None;
	}

	public void SetRule( Rules rule )
	{
		mRules |= rule;
	}

	public bool IsRuleSet( Rules rule )
	{
		// True when any bit of the argument is set, so a combined argument such as
		// UsesPathNodes|OneActorPerPathNode passes if either flag is on.
		return( (mRules & rule) != Rules.None );
	}

	public void ClearProperties()
	{
		mProperties = Properties.None;
	}

	public void SetProperty( Properties property )
	{
		mProperties |= property;
	}

	public bool IsPropertySet( Properties property )
	{
		return( (mProperties & property) != Properties.None );
	}

	/// <summary>
	/// Order matters: grid tiles must exist before the path graph and spawner list are built,
	/// because both walk maGridTiles. The spawn tracker is reset with no zone here; ResetZone later
	/// resets it with this zone.
	/// </summary>
	public virtual void InitForLevel()
	{
		mStatus = Status.WaitingToSpawn;
		mSpawnTracker.Reset( null );
		// Both lists belong to the zone manager, so heroes and enemies added by any zone end up in
		// the same trackers.
		mEnemyList = GameControl.ZoneManager().EnemyList;
		mHeroList = GameControl.ZoneManager().HeroList;
		InitGridTilesForLevel();
		if ( IsRuleSet(Rules.UsesPathNodes) )
		{
			InitPathNodeGraph();
		}
		InitSpawnNodeList();
	}

	public virtual void DeinitForLevel()
	{
		DeinitGridTilesForLevel();
		if ( IsRuleSet(Rules.UsesPathNodes) )
		{
			DeinitPathNodeGraph();
		}
		mEnemySpawnNodes.Clear();
	}

	/// <summary>
	/// Returns the zone to its start state. The spawn tracker gets one action point at once and the
	/// spawner nodes are re-synced to the current wave. The panel scrolls to the hero start in the
	/// primary zone. OnSelected(false) then hides the zone and sets it to WaitingToResumePlay.
	/// </summary>
	public virtual void ResetZone()
	{
		ClearProperties();
		mSpawnTracker.Reset( this );
		mSpawnTracker.AwardActionPoint( true );
		SyncSpawnerNodes( true );
		mBoardPanelWidget.ResetScrollPos( 0, 0 );
		if ( mZoneID == ZoneID.PrimaryZone )
		{
			GridTile startGridTile = GetHeroStartPathNode();
			if ( startGridTile != null )
			{
				mBoardPanelWidget.ResetScrollPosToShowGPos( startGridTile.mGPos );
			}
		}
		OnSelected( false );
	}

	/// <summary>
	/// Two passes over the grid: the first allocates or reuses each tile, resets it from the
	/// tileset and counts walkable tiles; the second fills maWalkableGridTiles, which can only be
	/// sized once that count is known. If the panel cannot be created, the method returns early and
	/// leaves the arrays as they were.
	/// </summary>
	public virtual void InitGridTilesForLevel()
	{
		int cols = 0, rows = 0;
		LevelData.Instance.GetBoardDimensions( mZoneID, ref cols, ref rows );

		// Create and init the panel for our zone.
		if ( mBoardPanelWidget == null )
		{
			mBoardPanelWidget = UIController.Instance.InstantiateBoardPanelWidget( this, cols, rows );
			if ( mBoardPanelWidget == null )
			{
				// Not much to accomplish if we cant instantiate stuff.
				return;
			}
		}

		// Get the zone tileset and other stuff stored in the level data.
		TileSet tileSet = LevelData.Instance.GetTileSet();

		// Cleanup any GridTiles the artist might have put in the scene manually.
		maGridTiles.RemoveAllItems();

		// Resize our array of GridTiles to the new level size.
		maGridTiles.SetColumns( cols );
		maGridTiles.SetRows( rows );

		// Create a mapping to better track our treasure tiles.
		maTreasureGridTiles.RemoveAllItems();

		// For each GridTile init with data from the tileset and level data.
		int itemCount = 0;
		for ( int rowIter=0; rowIter<rows; ++rowIter)
		{
			for ( int colIter=0; colIter<cols; ++colIter)
			{
				GridTile gridTile = maGridTiles.GetItem( colIter, rowIter );
				if ( gridTile == null )
				{
					gridTile = GameControl.Board().AllocGridTileAtGPos( mBoardPanelWidget.mUiGrid, colIter, rowIter );
					if ( gridTile != null )
					{
						// add it as part of this board.
						maGridTiles[ colIter + (cols*rowIter) ] = gridTile;
					}
				}
				if ( gridTile != null )
				{
					// Always hibernate until we need to draw it.
					gridTile.OnSpawned();

					gridTile.ResetInitialDesc( tileSet, mZoneID );

					// Track it for later...
					if ( gridTile.IsWalkableGridTile() )
					{
						itemCount++;
						if ( gridTile.mDescInitial.HasTreasure() )
						{
							// Put it in the treasures list.
							maTreasureGridTiles.AddItem( gridTile );
						}
					}
				}
			}
		}

		maWalkableGridTiles = new LbManagedArray<GridTile>( itemCount, false );
		for ( int rowIter=0; rowIter<rows; ++rowIter)
		{
			for ( int colIter=0; colIter<cols; ++colIter)
			{
				GridTile gridTile = maGridTiles.GetItem( colIter, rowIter );
				if ( gridTile != null && gridTile.IsWalkableGridTile() )
				{
					// Add it as part of this board.
					maWalkableGridTiles.AddItem( gridTile );
				}
			}
		}

		if ( maSearchResultGridTiles == null )
		{
			maSearchResultGridTiles = new LbManagedArray<GridTile>( itemCount, false );
		}

		mBoardPanelWidget.FinalizePanel();
	}

	public virtual void DeinitGridTilesForLevel()
	{
	}

	/*===========================================================================
	*	Support Functions
	* INIT 
	*==========================================================================*/

	public void ChangeGridTilesToDefault()
	{
		TileSet tileSet = LevelData.Instance.GetTileSet();
		for ( GridTile gridTile = maGridTiles.FirstItem(); gridTile != null; gridTile = maGridTiles.NextItem() )
		{
			tileSet.ChangeTileToType( gridTile, gridTile.mDescInitial.mGridTileID );
		}
	}

	/// <summary>
	/// The visible column and row ranges are inclusive at both ends. Only playable, walkable or
	/// solid-edge tiles are shown or hidden; all other tiles keep their hibernation state.
	/// </summary>
	public void ShowVisibleGridTiles( bool doShow = true )
	{
		for ( int col=LevelData.Instance.ColumnVisibleFirst(); col<=LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for ( int row=LevelData.Instance.RowVisibleFirst(); row<=LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridNode = maGridTiles.GetItem(col,row);
				if ( gridNode != null && (gridNode.IsPlayableGridTile() || gridNode.IsWalkableGridTile() || gridNode.IsSolidEdgeGridTile()) )
				{
					if ( doShow )
					{
						gridNode.Unhibernate();
					}
					else
					{
						gridNode.Hibernate();
					}
				}
			}
		}
	}

	/// <summary>
	/// The first pass adds every walkable tile as a node, so the second pass can link each tile to
	/// its east and south walkable neighbours; links to the west and north come from those
	/// neighbours' own passes, since the edges are undirected. Waypoints are linked with the
	/// finished search only if the level defines at least one.
	/// </summary>
	public void InitPathNodeGraph()
	{
		for ( GridTile gridNodeIter = maGridTiles.FirstItem(); gridNodeIter != null; gridNodeIter = maGridTiles.NextItem() )
		{
			if ( gridNodeIter != null && gridNodeIter.IsWalkableGridTile() )
			{
				mPathGraph.AddNode( gridNodeIter );
			}
		}

		for ( GridTile gridNodeIter = maGridTiles.FirstItem(); gridNodeIter != null; gridNodeIter = maGridTiles.NextItem() )
		{
			if ( gridNodeIter != null && gridNodeIter.IsWalkableGridTile() )
			{
				int col = gridNodeIter.mGPos.mCol;
				int row = gridNodeIter.mGPos.mRow;

				bool addDiagEdge = false;

				// attempt to add east facing edge connections for this node.
				GridTile connectingNode = maGridTiles.GetItem(col+1,row);
				if ( connectingNode != null && connectingNode.IsWalkableGridTile() )
				{
					mPathGraph.AddUndirectedEdge( gridNodeIter, connectingNode );
					addDiagEdge = false;
				}

				// attempt to add south facing edge connections for this node.
				connectingNode = maGridTiles.GetItem(col,row+1);
				if ( connectingNode != null && connectingNode.IsWalkableGridTile() )
				{
					mPathGraph.AddUndirectedEdge( gridNodeIter, connectingNode );
					addDiagEdge = false;
				}

				// attempt to add SE/SW facing edge connections for this node.
				if ( addDiagEdge )
				{
					connectingNode = maGridTiles.GetItem(col+1,row+1);
					if ( connectingNode != null && connectingNode.IsWalkableGridTile() )
					{
						mPathGraph.AddUndirectedEdge( gridNodeIter, connectingNode );
					}
					connectingNode = maGridTiles.GetItem(col-1,row+1);
					if ( connectingNode != null && connectingNode.IsWalkableGridTile() )
					{
						mPathGraph.AddUndirectedEdge( gridNodeIter, connectingNode );
					}
				}
			}
		}

		if ( InitGridTileWaypointList( ref mWaypointNodes ) )
		{
			mWaypointNodes.ConnectWaypoints( mPathSearch );
		}
	}

	public void DeinitPathNodeGraph()
	{
	}

	public virtual void InitSpawnNodeList()
	{
		InitGridTileSpawnerList( ref mEnemySpawnNodes, GridTile.StarterType.EnemySpawner );
	}

	/// <summary>
	/// Rebuilds the waypoint tracker from level data. Only walkable tiles whose behavior type is a
	/// waypoint type are added, placed by their order after msWaypointFirst, so a type two entries
	/// past msWaypointFirst goes to index 2. Returns whether any waypoint was found.
	/// </summary>
	public bool InitGridTileWaypointList( ref WaypointNodeTracker tracker )
	{
		tracker.Clear();
		for ( GridTile gridNodeIter = maGridTiles.FirstItem(); gridNodeIter != null; gridNodeIter = maGridTiles.NextItem() )
		{
			GridTile.BehaviorType behaviorType;
			if ( gridNodeIter.IsWalkableGridTile() && LevelData.Instance.GetGridTileBehaviorType(mZoneID, gridNodeIter.mGPos.mCol,gridNodeIter.mGPos.mRow, out behaviorType) && GridTile.IsTypeWaypoint( behaviorType ) )
			{
				// Calculate a zero based index from our set of enumerated waypoing types.
				int index = (int)behaviorType - (int)GridTile.msWaypointFirst;
				tracker.AddNodeAtIndex( gridNodeIter, index );
			}
		}
		return( tracker.Count > 0 );
	}

	/// <summary>
	/// Clears the tracker, then tracks each tile that is a spawner of the given type; returns
	/// whether there was at least one.
	/// </summary>
	public bool InitGridTileSpawnerList( ref PathNodeTracker<GridTile> tracker, GridTile.StarterType spawnerType )
	{
		tracker.Clear();
		for ( GridTile gridNodeIter = maGridTiles.FirstItem(); gridNodeIter != null; gridNodeIter = maGridTiles.NextItem() )
		{
			if ( gridNodeIter.IsSpawnerGridTile(spawnerType) )
			{
				tracker.TrackNode( gridNodeIter );
			}
		}
		return( tracker.Count > 0 );
	}

	/// <summary>
	/// Returns the first PropSpawnLocation game tile already sitting on a walkable tile. Only when
	/// none exists, and the tileset has that type, does it take a pooled prop tile and change it to
	/// the marker; otherwise it returns null.
	/// </summary>
	protected GameTile GetSpawnMarker()
	{
		// Try to reuse one that might already exist.
		GameTile markerTile = null;
		for ( GridTile gridNodeIter = maWalkableGridTiles.FirstItem(); gridNodeIter != null; gridNodeIter = maWalkableGridTiles.NextItem() )
		{
			GameTile gameTile = gridNodeIter.GetOwnedTileBySlot( GridTile.OwnedSlot.GameTile );
			if ( gameTile != null && gameTile.mTileType == Tile.Type.PropSpawnLocation )
			{
				markerTile = gameTile;
				break;
			}
		}

		// If we didnt find an existing one, we need to spawn a new one.
		TileSet.ID markerTileSetID;
		if ( markerTile == null && LevelData.Instance.GetTileSet().FindTileSetID( Tile.Type.PropSpawnLocation, Tile.MatchType.UNCLASSIFIED, out markerTileSetID ) )
		{
			markerTile = GameControl.Board().RetrievePooledPropTile();
			GameControl.Board().ChangeGameTile( markerTile, markerTileSetID );
		}

		return( markerTile );
	}

	/// <summary>
	/// Despawns only the first marker found, matching the single marker that GetSpawnMarker hands
	/// out.
	/// </summary>
	protected void ReleaseSpawnMarker()
	{
		for ( GridTile gridNodeIter = maWalkableGridTiles.FirstItem(); gridNodeIter != null; gridNodeIter = maWalkableGridTiles.NextItem() )
		{
			GameTile gameTile = gridNodeIter.GetOwnedTileBySlot( GridTile.OwnedSlot.GameTile );
			if ( gameTile != null && gameTile.mTileType == Tile.Type.PropSpawnLocation )
			{
				gameTile.DespawnTile();
				break;
			}
		}
	}

	// END INIT

	public BoardPanelWidget GetUIPanelWidget()
	{
		return( mBoardPanelWidget );
	}

	/// <summary>
	/// Spawns a hero on every walkable tile whose initial description starts with a hero spawner.
	/// This happens only in the primary zone, when the level has heroes and the zone has walkable
	/// tiles.
	/// </summary>
	public void SpawnInitialHeros()
	{
		if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.NoHero) )
		{
			return;
		}

		if ( mZoneID != ZoneID.PrimaryZone )
		{
			return;
		}

		if ( maWalkableGridTiles.Length == 0 )
		{
			return;
		}

		for ( int itemIter=maWalkableGridTiles.FirstItemIndex(); itemIter>-1; itemIter=maWalkableGridTiles.NextItemIndex(itemIter) )
		{
			GridTile gridNode = maWalkableGridTiles[itemIter];
			if ( gridNode.mDescInitial.mStartsWith == GridTile.StarterType.HeroSpawner )
			{
				SetProperty( Properties.MonitorSurvivorHealth );
				SpawnActor( Actor.Type.Hero, gridNode );
			}
		}
	}

	/// <summary>
	/// Places one hero when a sub-zone is entered or play resumes. First choice is the door tile
	/// leading back to the zone just left, then the first hero spawner, then the first walkable
	/// tile; each branch returns after one spawn.
	/// </summary>
	public void RespawnHeros()
	{
		if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.NoHero) )
		{
			return;
		}

		if ( maWalkableGridTiles.Length == 0 )
		{
			return;
		}

		// Check for exit tile.
		if ( GameControl.ZoneManager().SelectedZonePrevious != null )
		{
			Tile.Type exitType = Tile.Type.UNTYPED;
			switch ( mZoneID )
			{
				// Entering the primary zone from SubZone01 puts the hero at the SubZone01 door;
				// from any other zone, at the SubZone02 door.
				case ZoneID.PrimaryZone:
				{
					if ( GameControl.ZoneManager().SelectedZonePrevious.mZoneID == ZoneID.SubZone01 )
					{
						exitType = Tile.Type.PropDoorToSubZone1;
					}
					else
					{
						exitType = Tile.Type.PropDoorToSubZone2;
					}
				}
				break;
				case ZoneID.SubZone01:
				{
					if ( GameControl.ZoneManager().SelectedZonePrevious.mZoneID == ZoneID.PrimaryZone )
					{
						exitType = Tile.Type.PropDoorToPrimaryZone;
					}
					else
					{
						exitType = Tile.Type.PropDoorToSubZone2;
					}
				}
				break;
				case ZoneID.SubZone02:
				{
					if ( GameControl.ZoneManager().SelectedZonePrevious.mZoneID == ZoneID.SubZone01 )
					{
						exitType = Tile.Type.PropDoorToSubZone1;
					}
					else
					{
						exitType = Tile.Type.PropDoorToPrimaryZone;
					}
				}
				break;
			}

			if ( exitType != Tile.Type.UNTYPED )
			{
				// Looks at the static prop slot of each walkable tile and spawns on the first
				// whose prop matches the door type.
				for ( int itemIter=maWalkableGridTiles.FirstItemIndex(); itemIter>-1; itemIter=maWalkableGridTiles.NextItemIndex(itemIter) )
				{
					GridTile gridNode = maWalkableGridTiles[itemIter];
					GameTile gameTile = gridNode.GetOwnedTileBySlot( GridTile.OwnedSlot.PropStatic );
					if ( gameTile != null && gameTile.mTileType == exitType )
					{
						SetProperty( Properties.MonitorSurvivorHealth );
						SpawnActor( Actor.Type.Hero, gameTile.mParentGridTile );
						return;
					}
				}
			}
		}

		// If no exit door, find proper heroSpawner.
		for ( int itemIter=maWalkableGridTiles.FirstItemIndex(); itemIter>-1; itemIter=maWalkableGridTiles.NextItemIndex(itemIter) )
		{
			GridTile gridNode = maWalkableGridTiles[itemIter];
			if ( gridNode.mDescInitial.mStartsWith == GridTile.StarterType.HeroSpawner )
			{
				SetProperty( Properties.MonitorSurvivorHealth );
				SpawnActor( Actor.Type.Hero, gridNode );

				return;
			}
		}

		// If we dont find a proper marker, find the first walkable grid tile.
		if ( maWalkableGridTiles.FirstItem() != null )
		{
			SetProperty( Properties.MonitorSurvivorHealth );
			SpawnActor( Actor.Type.Hero, maWalkableGridTiles.FirstItem() );
		}
	}

	/// <summary>
	/// Spawns one enemy on each walkable tile whose initial description lists an enemy; SpawnActor
	/// then takes the enemy ID from the tile's current description.
	/// </summary>
	public void SpawnInitialEnemies()
	{
		if ( maWalkableGridTiles.Length == 0 )
		{
			return;
		}

		for ( int itemIter=maWalkableGridTiles.FirstItemIndex(); itemIter>-1; itemIter=maWalkableGridTiles.NextItemIndex(itemIter) )
		{
			GridTile gridNode = maWalkableGridTiles[itemIter];
			if ( gridNode.mDescInitial.HasEnemy() )
			{
				SpawnActor( Actor.Type.Enemy, gridNode );
			}
		}
	}

	public int CountWalkableGridTiles()
	{
		if ( maWalkableGridTiles != null )
		{
			return( maWalkableGridTiles.Count );
		}
		return( 0 );
	}

	public virtual int CountPowerups()
	{
		return( 0 );
	}

	/// <summary>
	/// Recomputes the bounds of every tile so that the actor-on-tile checks, which compare against
	/// those bounds, match the current scroll position.
	/// </summary>
	public void SyncGridTiles()
	{
		for ( GridTile gridTile = maGridTiles.FirstItem(); gridTile != null; gridTile = maGridTiles.NextItem() )
		{
			if ( gridTile != null )
			{
				gridTile.CalculateBounds();
			}
		}
	}

	/// <summary>
	/// Re-assigns each enemy to the walkable tile under its interaction bounds; an enemy not over
	/// any walkable tile keeps its current assignment.
	/// </summary>
	public void SyncEnemyGridAssignment()
	{
		for ( Actor enemyActor=mEnemyList.FirstItem(); enemyActor != null; enemyActor=mEnemyList.NextItem() )
		{
			UpdateActorGridTileAssignment( enemyActor );
		}
	}

	/// <summary>
	/// Passing true resets the spawner state when switching the active nodes to those of the
	/// current wave.
	/// </summary>
	public virtual void SyncSpawnerNodes( bool reset = false )
	{
		mEnemySpawnNodes.SyncActiveBySpawnWave( mSpawnTracker.GetCurrentWaveID(), reset );
	}

	/// <summary>
	/// Only enemies use spawner nodes; calling this moves the spawner cursor ahead by one node.
	/// </summary>
	public GridTile PickNextActorSpawnNode( Actor.Type type )
	{
		if ( (type == Actor.Type.Enemy) && (mEnemySpawnNodes.CountActive > 0) )
		{
			return( mEnemySpawnNodes.NextNode() );
		}
		return( null );
	}

	/// <summary>
	/// Counts as blocked when there is no active spawner or no current node, so callers read
	/// "nothing available" the same way as "occupied".
	/// </summary>
	public bool IsNextEnemySpawnNodeBlocked()
	{
		if ( mEnemySpawnNodes.CountActive > 0 )
		{
			GridTile gridNode = mEnemySpawnNodes.CurrentNode();
			if ( gridNode != null )
			{
				return( IsEnemySpawnNodeBlocked(gridNode) );
			}
		}

		return( true );
	}

	/// <summary>
	/// A spawner is blocked if the tile is a blocked walkable tile, a hero is on it, or an enemy is
	/// on it or heading to it. Passing null as the mover makes any enemy heading there count, and
	/// the result goes into the shared BoardZoneManager.msBlockerResults buffer.
	/// </summary>
	public bool IsEnemySpawnNodeBlocked( GridTile spawnGridNode )
	{
		if ( spawnGridNode != null )
		{
			if ( spawnGridNode.IsBlockedWalkableGridTile() )
			{
				return( true );
			}

			if ( spawnGridNode.assignedHero != null )
			{
				return( true );
			}

			return( GetEnemiesBlockingGridTile(null,spawnGridNode,ref BoardZoneManager.msBlockerResults) );
		}
		return( true );
	}

	/// <summary>
	/// Same as PickNextActorSpawnNode for enemies: advances the cursor and returns the new node, or
	/// null with no active spawners.
	/// </summary>
	public GridTile AdvanceNextEnemySpawnNode()
	{
		if ( mEnemySpawnNodes.CountActive > 0 )
		{
			return( mEnemySpawnNodes.NextNode() );
		}
		return( null );
	}

	public virtual int CountTotalEnemySpawnNodes()
	{
		if ( mEnemySpawnNodes != null )
		{
			return( mEnemySpawnNodes.Count );
		}
		return( 0 );
	}

	public virtual int CountActiveEnemySpawnNodes()
	{
		if ( mEnemySpawnNodes != null )
		{
			return( mEnemySpawnNodes.CountActive );
		}
		return( 0 );
	}

	public virtual int CountVisibleEnemySpawnNodes()
	{
		if ( mEnemySpawnNodes != null )
		{
			return( mEnemySpawnNodes.CountVisible );
		}
		return( 0 );
	}

	public virtual int CountTotalDropTileSpawnNodes()
	{
		return( 0 );
	}

	public virtual int CountActiveDropTileSpawnNodes()
	{
		return( 0 );
	}

	public virtual GridTile NextDropTileSpawnNode()
	{
		return( null );
	}

	/// <summary>
	/// Classic drop tiles fall on a random column; ground hazard, falling treasure and falling
	/// hazard levels use spawn nodes instead.
	/// </summary>
	public virtual void PlaceFirstDropTile()
	{
		if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles) )
		{
			PlaceDropTileRandom( TileSet.ID.DropTile01 );
		}
		else if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) || LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure) || LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards) )
		{
			PlaceDropTileSpawnNode();
		}
	}

	/// <summary>
	/// Only the first matching mechanic is handled, and each one places a tile only when the
	/// objectives allow that kind of drop this turn.
	/// </summary>
	public virtual void PlaceNextDropTile()
	{
		if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles) )
		{
			if ( GameControl.Objectives().CanSpawnDropTile() )
			{
				PlaceDropTileRandom( TileSet.ID.DropTile01, true );
			}
		}
		else if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) )
		{
			if ( GameControl.Objectives().CanSpawnDropTileDefense() )
			{
				PlaceDropTileSpawnNode();
			}
		}
		else if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure) )
		{
			if ( GameControl.Objectives().CanSpawnDropTileTreasure() )
			{
				PlaceDropTileSpawnNode();
			}
		}
		else if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards) )
		{
			if ( GameControl.Objectives().CanSpawnDropTileHazard() )
			{
				PlaceDropTileSpawnNode();
			}
		}
	}

	/// <summary>
	/// Collects the game tile sitting on the highest playable tile of each visible column, keeping
	/// only moving tiles when bTileInMotionOnly is set, then draws one at random from the shuffle
	/// bag. For falling hazards a new pooled drop tile is placed at that position; otherwise the
	/// chosen tile itself changes into the drop tile type. If no candidate is found, nothing is
	/// placed.
	/// </summary>
	public virtual void PlaceDropTileRandom( TileSet.ID tilesetID = TileSet.ID.DropTile01, bool bTileInMotionOnly = false )
	{
		BoardManager gameBoard = GameControl.Board();
		GridTile curGridNode	= null;
		GameTile curGameTile	= null;

		// For the level, get the next drop position as if we were going to spawn a drop tile this turn.
		mDropTileSpawnBag.Clear();
		for ( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			curGridNode = gameBoard.GetHighestPlayableGridTile(col);

			// Add the libdrop and it's tile if one is spawned...
			if ( curGridNode != null )
			{
				curGameTile = curGridNode.GetOwnedGameTile();
				if ( curGameTile != null )
				{
					if ( !bTileInMotionOnly || curGameTile.isMoving )
					{
						mDropTileSpawnBag.Add( curGameTile );
					}
				}
			}
		}

		// Get a random candidate.
		curGameTile = mDropTileSpawnBag.NextItem();

		// If we found a drop point, spawn a new drop tile.
		if ( curGameTile != null )
		{
			if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards))
			{
				DropTile dropTile = gameBoard.RetrievePooledDropTile();
				if ( dropTile != null )
				{
					gameBoard.ChangeGameTile( dropTile, tilesetID );
					gameBoard.PutGameTileOnGPos( dropTile, curGameTile.mGPos, true );
				}
			}
			else
			{
				gameBoard.ChangeGameTile( curGameTile, tilesetID );
			}
		}
	}

	/// <summary>
	/// The node count and the nodes come from the zone manager. Ground hazard and treasure levels
	/// look up a defense or treasure drop and stop if there are no nodes. Falling hazard levels
	/// without nodes fall back to a random lava drop.
	/// </summary>
	public virtual void PlaceDropTileSpawnNode()
	{
		BoardManager gameBoard = GameControl.Board();
		TileSet tileSet = LevelData.Instance.GetTileSet();

		int spawnNodeCount = GameControl.ZoneManager().CountTotalDropTileSpawnNodes();

		// Spawn with random pick for default tilesetID.
		Tile.Type curTileType = Tile.Type.DropLava_1;
		TileSet.ID dropTileSetID = TileSet.ID.DropTile01;

		if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) || LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure) )
		{
			// Spawn a couple designated friendlies or a drop lava.
			tileSet.FindTileSetID( LevelData.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) ? Tile.Type.DropDefense : Tile.Type.DropTreasure, Tile.MatchType.UNCLASSIFIED, out dropTileSetID );

			if ( spawnNodeCount == 0 )
			{
				return;
			}
		}
		else if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards) && spawnNodeCount == 0 )
		{
			// Spawn a random lava drop if we dont have spawn nodes.
			tileSet.FindTileSetID( Tile.Type.DropLava_1, Tile.MatchType.UNCLASSIFIED, out dropTileSetID );
			PlaceDropTileRandom( dropTileSetID );
			return;
		}

		// Try candidates until one works.
		for ( int itemIter=0; itemIter<spawnNodeCount; ++itemIter )
		{
			GridTile gridNode = GameControl.ZoneManager().NextDropTileSpawnNode();
			if ( gridNode != null )
			{
				if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards))
				{
					// Each node can name its own starter hazard, so the dropped tile type can
					// differ from node to node.
					LevelData.Instance.GetGridTileStarterHazard( mZoneID, gridNode.mGPos.mCol, gridNode.mGPos.mRow, out curTileType );
					tileSet.FindTileSetID( curTileType, Tile.MatchType.UNCLASSIFIED, out dropTileSetID );

					// We have to put the tile in the board manually since it's not affected by gravity.
					DropTile dropTile = gameBoard.RetrievePooledDropTile();
					if ( dropTile != null )
					{
						gameBoard.ChangeGameTile( dropTile, dropTileSetID );
						gameBoard.PutGameTileOnGPos( dropTile, gridNode.mGPos, true );
						return;
					}
				}
				else
				{
					// Skips nodes already holding a drop tile. The method returns after the first
					// non-drop tile even when ChangeGameTile fails, and reveals the tile only when
					// the change works.
					GameTile gameTile = gridNode.GetOwnedGameTile();
					if ( gameTile != null && !gameTile.IsDropTile() )
					{
						if ( gameBoard.ChangeGameTile(gridNode.GetOwnedGameTile(),dropTileSetID) )
						{
							gameTile.OnTileRevealed();
						}
						return;
					}
				}
			}
		}
	}

	public virtual bool DropTileReachedBottom()
	{
		return( false );
	}

	/// <summary>
	/// Tells whether a falling drop tile has landed. With payload spawning, a tile that is walkable
	/// but not playable directly below ends the fall at once. Otherwise only the lowest playable
	/// tile of the column counts: a drop at column 4, row 9 lands only if row 9 is that column's
	/// lowest playable row.
	/// </summary>
	public virtual bool IsDropTileFloorAtGPos( GridPos gpos )
	{
		GridTile gridNode = null;
		if ( IsRuleSet(Rules.UsesDropTilePayloadSpawning) )
		{
			// Check below as well for a payload drop.
			gridNode = MonoSingleton<GameControl>.Instance.mGameBoard.GetGridTileAtGPos( gpos.mCol, gpos.mRow + 1 );
			// If the grid node is non-null, it's walkable and not playable, the drop should despawn regardless of where else
			// the drop could land in the entire board.
			if ( gridNode != null && gridNode.IsWalkableGridTile() && !gridNode.IsPlayableGridTile() )
			{
				return( true );
			}
		}

		// Otherwise only despawn on target BoardManager.ColumnLowest.
		gridNode = GameControl.Board().GetLowestPlayableGridTile( gpos.mCol );
		return( gridNode != null && gridNode.mGPos.Equals(gpos) );
	}

	/// <summary>
	/// With payload spawning, the drop despawns exactly when the tile below could take a payload;
	/// otherwise it uses the same lowest-playable-tile test as IsDropTileFloorAtGPos.
	/// </summary>
	public virtual bool DropTileWillDespawnAtGPos( Tile tile, GridPos gpos )
	{
		if ( IsRuleSet(Rules.UsesDropTilePayloadSpawning) )
		{
			return( CanSpawnDropTilePayloadAtGPos( gpos.mCol, gpos.mRow + 1 ) != null );
		}

		GridTile gridNode = GameControl.Board().GetLowestPlayableGridTile( gpos.mCol );
		return( gridNode != null && gridNode.mGPos.Equals(gpos) );
	}

	/// <summary>
	/// Returns the board tile at that position only if it is walkable and not blocked, otherwise
	/// null; the board lookup covers the whole board, not just this zone's array.
	/// </summary>
	public virtual GridTile CanSpawnDropTilePayloadAtGPos( int col, int row )
	{
		// Grab grid node in board direcly.
		GridTile gridNode = MonoSingleton<GameControl>.Instance.mGameBoard.GetGridTileAtGPos( col, row );
		if ( gridNode != null && gridNode.IsWalkableGridTile() )
		{
			// Only spawn payload on walkable grid tiles.
			if ( gridNode.IsBlockedWalkableGridTile() )
			{
				// Dont spawn on invisible blocked walkable grid tiles.
				return( null );
			}
			return( gridNode );
		}
		return( null );
	}

	public virtual void SpawnDropTilePayloadAtGPos( int col, int row )
	{
	}

	/// <summary>
	/// The exit is the first walkable tile whose initial starter is a specific prop and whose
	/// current starter game tile is a zone-exit type.
	/// </summary>
	public GridTile GetExitTilePathNode()
	{
		// Get the exit door.
		for ( GridTile gridTile = maWalkableGridTiles.FirstItem(); gridTile != null; gridTile = maWalkableGridTiles.NextItem() )
		{
			if ( gridTile.mDescInitial.mStartsWith == GridTile.StarterType.SpecificProp )
			{
				Tile.Type type = LevelData.Instance.GetTileSet().GetTileType( gridTile.mDescCurrent.mStarterGameTileID );
				if ( Tile.IsTypeZoneExit( type ) )
				{
					return( gridTile );
				}
			}
		}

		return( null );
	}

	/// <summary>
	/// Returns the first hero spawner among walkable tiles, or null; ResetZone, SpawnHero and
	/// others depend on this order.
	/// </summary>
	public GridTile GetHeroStartPathNode()
	{
		for ( GridTile gridTile = maWalkableGridTiles.FirstItem(); gridTile != null; gridTile = maWalkableGridTiles.NextItem() )
		{
			if ( gridTile.mDescInitial.mStartsWith == GridTile.StarterType.HeroSpawner )
			{
				return( gridTile );
			}
		}
		return( null );
	}

	/// <summary>
	/// Unity's integer Random.Range leaves out the upper bound, so with 10 walkable tiles the index
	/// is 0 to 9. Only one destination is tried; if no path is found, the method returns null and
	/// does not retry.
	/// </summary>
	public PathNode SetPathToRandomNode( Actor actor )
	{
		if ( maWalkableGridTiles.Count > 0 )
		{
			int randIndex = Random.Range( 0, maWalkableGridTiles.Count );
			GridTile destGridNode = maWalkableGridTiles[randIndex];
			if ( mPathSearch.FindPath(actor.mCurrentGridPathNode,destGridNode,ref actor.mPathFollowing) )
			{
				actor.StartPathFollowing( destGridNode );

				return( destGridNode );
			}
		}
		return( null );
	}

	/// <summary>
	/// Fills the scratch list with walkable tiles whose position lies in the given column and row
	/// range, then picks one at random as in the overload above.
	/// </summary>
	public PathNode SetPathToRandomNode( Actor actor, int colMin, int rowMin, int colMax, int rowMax )
	{
		maSearchResultGridTiles.RemoveAllItems();
		for ( GridTile gridTile = maWalkableGridTiles.FirstItem(); gridTile != null; gridTile = maWalkableGridTiles.NextItem() )
		{
			if ( gridTile.mGPos.InRange(colMin,colMax,rowMin,rowMax) )
			{
				maSearchResultGridTiles.AddItem( gridTile );
			}
		}

		if ( maSearchResultGridTiles.Count > 0 )
		{
			int randIndex = Random.Range( 0, maSearchResultGridTiles.Count );
			GridTile destGridNode = maSearchResultGridTiles[randIndex];
			if ( mPathSearch.FindPath(actor.mCurrentGridPathNode,destGridNode,ref actor.mPathFollowing) )
			{
				actor.StartPathFollowing( destGridNode );

				return( destGridNode );
			}
		}

		return( null );
	}

	/// <summary>
	/// Asks the tracker for the waypoint after the actor's current tile. If there is none, it picks
	/// the closest waypoint in world distance that has a path; the first reachable one is taken
	/// whatever its distance, and later ones replace it only when closer. The path is left in
	/// actor.mPathFollowing, but following is not started here.
	/// </summary>
	public PathNode FindPathToWaypoint( Actor actor )
	{
		GridTile wayPointNode = null;

		if ( mWaypointNodes.Count > 0 )
		{
			wayPointNode = mWaypointNodes.NextAfter( actor.mCurrentGridPathNode );
			if ( wayPointNode == null )
			{
				// Grab nearest wayPointNode from current position.
				float nearestDistance = float.MaxValue;
				foreach ( WaypointNode gridWayPoint in mWaypointNodes )
				{
					float newDistance = Vector2.Distance( gridWayPoint.mXform.position, actor.mCurrentGridPathNode.mXform.position );
					if ( wayPointNode == null || (newDistance < nearestDistance) )
					{
						if ( mPathSearch.FindPath(actor.mCurrentGridPathNode, gridWayPoint.mGridPathNode ,ref actor.mPathFollowing) )
						{
							wayPointNode = gridWayPoint.mGridPathNode;
							nearestDistance = newDistance;
						}
					}
				}
			}
			else
			{
				mPathSearch.FindPath( actor.mCurrentGridPathNode, wayPointNode, ref actor.mPathFollowing );
			}
		}

		return( wayPointNode );
	}

	public bool SetActorPathToNode( Actor actor, GridTile destination )
	{
		if ( mPathSearch.FindPath(actor.mCurrentGridPathNode,destination,ref actor.mPathFollowing) )
		{
			actor.StartPathFollowing( destination );
			return( true );
		}
		return( false );
	}

	public bool SetActorPathToGameBoard( Actor actor )
	{
		return( false );
	}

	/// <summary>
	/// The exit tile is looked up twice, once for the search and once to start following.
	/// </summary>
	public bool SetActorExitPath( Actor actor )
	{
		if ( mPathSearch.FindPath(actor.mCurrentGridPathNode,GetExitTilePathNode(),ref actor.mPathFollowing) )
		{
			actor.StartPathFollowing( GetExitTilePathNode() );
			return( true );
		}
		return( false );
	}

	public bool SetActorPatrolPath( Actor actor )
	{
		PathNode foundPoint = FindPathToWaypoint( actor );
		if ( foundPoint != null )
		{
			actor.StartPathFollowing( foundPoint as GridTile );
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// Writes the path into the caller's solution and reports whether one was found.
	/// </summary>
	public bool FindPathToNode( GridTile source, GridTile destination, ref LbSearchSolution<GridTile> solution )
	{
		if ( mPathSearch.FindPath( source, destination, ref solution ) )
		{
			return( true );
		}
		return( false );
	}

	/*===========================================================================
	*	Game Control Public Support Functions
	*==========================================================================*/

	public void AwardActionPoint()
	{
		if ( mEnemySpawnNodes.CountActive > 0 )
		{
			mSpawnTracker.AwardActionPoint( false );
		}
	}

	public virtual void ChangeHealth( float amount )
	{
	}

	/// <summary>
	/// Reports dead only while playing or waiting to reset, when survivor health is monitored, and
	/// when the first hero is dead or missing; in every other case the zone counts as alive.
	/// </summary>
	public virtual bool IsAlive()
	{
		if ( mStatus == Status.Playing || mStatus == Status.WaitingToReset )
		{
			if ( IsPropertySet(Properties.MonitorSurvivorHealth) )
			{
				Actor survivor = mHeroList.FirstItem();
				if ( survivor != null )
				{
					return( survivor.IsAlive() );
				}
				else
				{
					return( false );
				}
			}
		}
		return( true );
	}

	public bool IsPlaying()
	{
		return( mStatus == Status.Playing );
	}

	public virtual bool CanSpawnEnemy()
	{
		return( mSpawnTracker.CanSpawnEnemy(mEnemyList.Count,mEnemyList.killedCount)	);
	}

	/// <summary>
	/// An UNTYPED request spawns the hero for the local player's avatar. The location falls back to
	/// the hero start tile, and the method returns null if neither exists. With
	/// OneActorPerPathNode, an enemy on the tile is killed and unassigned before the hero is
	/// placed.
	/// </summary>
	public virtual ActorHero SpawnHero( ActorHero.HeroType heroType = ActorHero.HeroType.UNTYPED, GridTile specificLocation = null )
	{
		ActorHero hero = null;

		HeroSet heroSet = LevelData.Instance.GetHeroSet();
		HeroSet.ID heroToSpawn = HeroSet.ID.INVALID;

		if ( heroType == ActorHero.HeroType.UNTYPED )
		{
			heroToSpawn = heroSet.FindHeroSetIDForAvatarType( AppConfig.Instance.DataManager.LocalPlayerData.Avatar );
		}
		else
		{
			heroToSpawn = heroSet.FindHeroSetIDForHeroType( heroType );
		}

		if ( heroToSpawn != HeroSet.ID.INVALID )
		{
			GridTile gridNode = null;
			if ( specificLocation != null )
			{
				gridNode = specificLocation;
			}
			else
			{
				gridNode = GetHeroStartPathNode();
			}
			if ( gridNode == null )
			{
				return( null );
			}

			hero = heroSet.SpawnInstance( heroToSpawn );
			if ( hero != null )
			{
				if ( IsRuleSet(Rules.OneActorPerPathNode) )
				{
					// kill anything in our way...
					Actor existingActor = gridNode.assignedEnemy;
					if ( existingActor != null )
					{
						existingActor.Kill();
						ClearActorGridTileAssignment( existingActor );
					}
				}

				hero.SetPosition( gridNode );
				hero.pathNodeSpawned = gridNode;
				OnActorAdded( hero );
			}
		}
		return( hero );
	}

	/// <summary>
	/// Unlike SpawnHero, this refuses to spawn on an occupied tile under OneActorPerPathNode and
	/// returns null. Without a given location it takes the next spawner node, which only enemies
	/// have.
	/// </summary>
	public virtual Actor SpawnActor( Actor.Type type, GridTile specificLocation = null )
	{
		GridTile gridNode = null;
		if ( specificLocation != null )
		{
			gridNode = specificLocation;
		}
		else
		{
			gridNode = PickNextActorSpawnNode( type );
		}
		if ( gridNode == null )
		{
			return( null );
		}

		// Do not allow 2 actors at the same place in OneActorPerPathNode mode.
		if ( gridNode.assignedActor != null && IsRuleSet(Rules.OneActorPerPathNode) )
		{
			return( null );
		}

		Actor newActor = null;

		// Spawn into play and set correct mode.
		if ( type == Actor.Type.Hero )
		{
			HeroSet heroSet = LevelData.Instance.GetHeroSet();
			HeroSet.ID heroID = heroSet.FindHeroSetIDForAvatarType( AppConfig.Instance.DataManager.LocalPlayerData.Avatar );
			newActor = heroSet.SpawnInstance( heroID );
			if ( newActor != null )
			{
				newActor.SetPosition( gridNode );
				newActor.pathNodeSpawned = gridNode;
			}
		}
		else if ( type == Actor.Type.Enemy )
		{
			EnemySet enemySet = LevelData.Instance.GetEnemySet();
			// The enemy type comes from the tile's current description when it names an enemy,
			// from a random pick when the tile is a spawner, and otherwise stays Enemy01.
			EnemySet.ID enemeyID = EnemySet.ID.Enemy01;
			if ( gridNode != null )
			{
				if ( gridNode.mDescCurrent.HasEnemy() )
				{
					enemeyID = gridNode.mDescCurrent.mStarterEnemyID;
				}
				else if ( gridNode.mDescInitial.IsEnemySpawner() )
				{
					enemeyID = GameControl.ZoneManager().GetRandomEnemySetID( enemySet, gridNode.mGPos );
				}
			}

			newActor = enemySet.SpawnInstance( enemeyID );
			if ( newActor != null )
			{
				newActor.SetPosition( gridNode );
				newActor.pathNodeSpawned = gridNode;
			}
		}

		if ( newActor != null )
		{
			OnActorAdded( newActor );
		}

		return( newActor );
	}

	/// <summary>
	/// The tile assignment is cleared before the actor returns to its set's pool.
	/// </summary>
	public void DespawnActor( Actor actor )
	{
		ClearActorGridTileAssignment( actor );
		OnActorRemoved( actor );
		if ( actor.type == Actor.Type.Hero )
		{
			LevelData.Instance.GetHeroSet().DespawnInstance( actor as ActorHero );
		}
		else
		{
			LevelData.Instance.GetEnemySet().DespawnInstance( actor as ActorEnemy );	
		}
	}

	/// <summary>
	/// Empties both sets' pools directly; no tile assignments are cleared and OnActorRemoved is not
	/// called.
	/// </summary>
	public void DespawnAllActors()
	{
		LevelData.Instance.GetHeroSet().DespawnAll();
		LevelData.Instance.GetEnemySet().DespawnAll();
	}

	public virtual Actor GetActor( Actor.Type type )
	{
		if ( type == Actor.Type.Hero )
		{
			// Actors are ALL other living entities.
			return( mHeroList.FirstItem() );
		}
		else if ( type == Actor.Type.Enemy )
		{
			return( mEnemyList.FirstItem() );
		}
		return( null );
	}

	/// <summary>
	/// Picks the actor of the given type nearest by Manhattan distance on the grid. With strict
	/// less-than, the first actor in the list wins a tie. Actors with no current tile are skipped,
	/// and the method returns false when the seeker has no tile or no candidate is found.
	/// </summary>
	public virtual bool SetActorTarget( Actor actor, Actor.Type typeToTarget )
	{
		GridTile ourGridNode = actor.pathGridNodeCurrent;
		if ( ourGridNode != null )
		{
			// Find the closest actor whom we can follow.
			int			nearestDistance	= Int32.MaxValue;
			Actor		closestActor	= null;

			ActorTracker searchList = typeToTarget == Actor.Type.Hero ? mHeroList : mEnemyList;
			for ( Actor otherActor = searchList.FirstItem(); otherActor != null; otherActor = searchList.NextItem() )
			{
				GridTile theirGridNode = otherActor.pathGridNodeCurrent;
				if ( theirGridNode != null )
				{
					int newDistance = ourGridNode.mGPos.ManhattanDistance( theirGridNode.mGPos );
					if ( newDistance < nearestDistance )
					{
						nearestDistance = newDistance;
						closestActor = otherActor;
					}
				}
			}

			if ( closestActor != null )
			{
				actor.SetTarget( closestActor );
				return( true );
			}
		}
		return( false );
	}

	/// <summary>
	/// Only heroes can be targeted here; any other type returns false. A hero replaces the current
	/// best only if it is closer and a path to it exists, so the path search runs for each hero
	/// closer than the best so far.
	/// </summary>
	public virtual bool SetActorTargetAndPath( Actor.Type typeToTarget, Actor actor )
	{
		GridTile ourGridNode = actor.pathGridNodeCurrent;
		if ( ourGridNode != null )
		{
			// Find the closest actor whom we can follow.
			int			nearestDistance	= Int32.MaxValue;
			Actor		closestActor	= null;

			if ( typeToTarget == Actor.Type.Hero )
			{
				for ( Actor heroActor = mHeroList.FirstItem(); heroActor != null; heroActor = mHeroList.NextItem() )
				{
					GridTile theirGridNode = heroActor.pathGridNodeCurrent;
					if ( theirGridNode != null )
					{
						int newDistance = ourGridNode.mGPos.ManhattanDistance( theirGridNode.mGPos );
						if ( newDistance < nearestDistance && mPathSearch.FindPath(ourGridNode,theirGridNode,ref actor.mPathFollowing) )
						{
							nearestDistance = newDistance;
							closestActor = heroActor;
						}
					}
				}
			}

			if ( closestActor != null )
			{
				actor.SetTarget( closestActor );
				actor.StartPathFollowing( closestActor.mCurrentGridPathNode );
				return( true );
			}
		}

		return( false );
	}

	/// <summary>
	/// A tile holds at most one assigned enemy, so the list ends up with zero or one entries.
	/// </summary>
	public virtual bool GetEnemiesOnGridTile( GridTile gridTile, ref ActorTracker enemySearchList )
	{
		enemySearchList.RemoveAllItems();
		if ( gridTile.assignedEnemy != null )
		{
			enemySearchList.AddItem( gridTile.assignedEnemy );
			return( true );
		}
		return( false );
	}

	/// <summary>
	/// Decides who has right of way on a tile. An enemy already on it blocks anyone else. An enemy
	/// heading to it blocks a hero only if that enemy acts this turn. Among enemies, the lower
	/// internal ID wins: if enemies 3 and 5 both head for the tile, 3 blocks 5 but 5 does not block
	/// 3. With no mover given, any enemy heading there blocks.
	/// </summary>
	public virtual bool GetEnemiesBlockingGridTile( Actor movingActor, GridTile gridTile, ref PathNodeBlocker results )
	{
		results.Reset();

		// Check for actor on us first...
		if ( gridTile.assignedEnemy != null && movingActor != gridTile.assignedEnemy )
		{
			results.mActor = gridTile.assignedEnemy;
			return( true );
		}

		for ( int itemIter=mEnemyList.FirstItemIndex(); itemIter > -1; itemIter = mEnemyList.NextItemIndex( itemIter ) )
		{
			// Dont check ourselves...
			if ( movingActor != mEnemyList[itemIter] )
			{
				Actor blockerActor = mEnemyList[itemIter];

				// Already on next tile?
				if ( blockerActor.PeekAtNextGridTilePathNode() == gridTile )
				{
					if ( movingActor != null )
					{
						if ( movingActor.type == Actor.Type.Hero )
						{
							// Only if this actor is making their turn THIS turn...
							if ( blockerActor.TurnsTillNextAction() == 1 )
							{
								results.mActor = blockerActor;
								return( true );
							}
						}
						else // Enemy
						{
							if ( blockerActor.mInternalID <= movingActor.mInternalID )
							{
								results.mActor = blockerActor;
								return( true );
							}
						}
					}
					else
					{
						results.mActor = blockerActor;
						return( true );
					}
				}
			}
		}
		return( false );
	}

	/// <summary>
	/// Recomputes each hero's bounds before the test so the result matches this frame.
	/// </summary>
	public virtual bool GetHerosOnGridTile( GridTile gridTile, ref ActorTracker searchList )
	{
		searchList.RemoveAllItems();
		for ( int itemIter=mHeroList.FirstItemIndex(); itemIter > -1; itemIter = mHeroList.NextItemIndex( itemIter ) )
		{
			// We must ensure target assignment at this execution step in the cycle.  This gaurentees correctness since bounds can sometimes lag.
			mHeroList[itemIter].CalculateBounds();

			if ( ActorStandingOnGridTile( mHeroList[itemIter], gridTile, true ) )
			{
				searchList.AddItem( mHeroList[itemIter] );
			}
		}
		return( searchList.Count > 0 );
	}

	/// <summary>
	/// A linear scan of walkable tiles that returns the first one under the actor's bounds centre,
	/// or null.
	/// </summary>
	public GridTile GetGridTileUnderActor( Actor actor )
	{
		for ( GridTile gridTile = maWalkableGridTiles.FirstItem(); gridTile != null; gridTile = maWalkableGridTiles.NextItem() )
		{
			if ( ActorStandingOnGridTile(actor,gridTile,true) )
			{
				return( gridTile );
			}
		}
		return( null );
	}

	/// <summary>
	/// Tests only the centre of the actor's interaction bounds against the tile's bounds on x and
	/// y.
	/// </summary>
	public bool ActorStandingOnGridTile( Actor actor, GridTile gridTile, bool CenterCheckOnly = false )
	{
		if ( LbUtil.INRANGE(actor.mBoundsInteract.center.x, gridTile.mBounds.min.x,gridTile.mBounds.max.x) )
		{
			if ( LbUtil.INRANGE(actor.mBoundsInteract.center.y, gridTile.mBounds.min.y, gridTile.mBounds.max.y) )
			{
				return( true );
			}
		}
		return( false );
	}

	public void UpdateActorGridTileAssignment( Actor actor )
	{
		GridTile gridNode = GetGridTileUnderActor( actor );
		if ( gridNode != null )
		{
			AssignActorToGridTile( actor, gridNode );
		}
	}

	public void AssignActorToPathNode( Actor actor, PathNode node )
	{
		GridTile gridNode = node as GridTile;
		if ( gridNode != null )
		{
			AssignActorToGridTile( actor, gridNode );
		}
	}

	/// <summary>
	/// Returns true when the actor ends up on the tile, including when it is already there. With
	/// OneActorPerPathNode, a tile held by another actor is refused (false) and the old assignment
	/// stays. A null tile clears the assignment and returns false.
	/// </summary>
	public bool AssignActorToGridTile( Actor actor, GridTile gridTile )
	{
		// Clear if null passed.
		if ( gridTile == null )
		{
			ClearActorGridTileAssignment( actor );
		}
		else if ( actor.pathGridNodeCurrent != gridTile )
		{
			if ( IsRuleSet(Rules.OneActorPerPathNode) )
			{
				if ( gridTile.assignedActor == null )
				{
					ClearActorGridTileAssignment( actor );
					gridTile.assignedActor = actor;
					actor.pathGridNodeCurrent = gridTile;
					return( true );
				}
			}
			else
			{
				actor.pathGridNodeCurrent = gridTile;
				return( true );
			}
		}
		else
		{
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// Clears the tile's occupant only if it still points at this actor, so it never evicts another
	/// actor that has since taken the tile.
	/// </summary>
	public void ClearActorGridTileAssignment( Actor actor )
	{
		if ( actor.pathGridNodeCurrent != null )
		{
			if ( IsRuleSet(Rules.OneActorPerPathNode) && actor.pathGridNodeCurrent.assignedActor == actor )
			{
				actor.pathGridNodeCurrent.assignedActor = null;
			}

			actor.pathGridNodeCurrent = null;
		}
	}

	public virtual void DropEnemyLoot( Actor enemy )
	{
		GridTile gridNode = enemy.pathGridNodeCurrent;
		if ( gridNode != null )
		{
			DropLootAtGPos( gridNode.mGPos );
		}
	}

	/// <summary>
	/// An INVALID ID is replaced by a random powerup; the pooled prop tile is returned even when it
	/// had to be created from the pool, and null if the pool is empty.
	/// </summary>
	public virtual PropTile DropLootAtGPos( GridPos gpos, TileSet.ID desiredTileSetID = TileSet.ID.INVALID )
	{
		if ( desiredTileSetID == TileSet.ID.INVALID )
		{
			desiredTileSetID = GameControl.Board().GetRandomPowerupTileSetID();
		}

		PropTile newPowerPackTile = GameControl.Board().RetrievePooledPropTile();
		if ( newPowerPackTile != null )
		{
			GameControl.Board().ChangeGameTile( newPowerPackTile, desiredTileSetID );
			GameControl.Board().PutGameTileOnGPos( newPowerPackTile, gpos, true );
		}

		return( newPowerPackTile );
	}

	/// <summary>
	/// Does nothing without a target. Projectile damage is the current score for a match, and the
	/// projectile is shrunk to 0.45 of its size.
	/// </summary>
	public void FireProjectile( Actor shooter, TileSet.ID tileID, Game.MatchAward match )
	{
		if ( shooter != null && shooter.mTargetActor != null )
		{
			Vector3 shooterPos = shooter.GetTargetMePos();
			Vector3 targetPos = shooter.mTargetActor.GetTargetMePos();
			ProjectileTile fireBall = GameControl.Board().FireProjectile( tileID, shooterPos, targetPos, shooter.mTargetActor );
			if ( fireBall != null )
			{
				fireBall.mMatchAwardOnHit	= match;
				fireBall.mDamage		= GameControl.Score().GetScoreForMatch();
				fireBall.transform.localScale = 0.45f * Vector3.one;
			}
		}
	}

	public virtual void OnNextWaveStarted()
	{
		SyncSpawnerNodes( false );

		// Any enemy death counting we might want to perform...
		mEnemyList.ResetStatistics();
	}

	public void SetWaitingToStartPlay()
	{
		mStatus = Status.WaitingToStartPlay;
	}

	public void SetWaitingToResumePlay()
	{
		mStatus = Status.WaitingToResumePlay;
	}

	public void SetWaitingToSpawn()
	{
		mStatus = Status.WaitingToSpawn;
	}

	public bool IsWaitingToSpawn()
	{
		return( mStatus == Status.WaitingToSpawn );
	}

	/// <summary>
	/// Enters play, resyncs tile bounds, enemy tiles and spawners, then with default spawning
	/// places the heroes (initial heroes in the primary zone, a respawn in sub-zones) and records
	/// the hero count before trying one enemy spawn.
	/// </summary>
	public virtual void OnStartPlay()
	{
		mStatus = Status.Playing;

		SyncGridTiles();
		SyncEnemyGridAssignment();
		SyncSpawnerNodes( false );
		if ( IsRuleSet(Rules.UsesDefaultActorSpawning) )
		{
			if ( mZoneID == ZoneID.PrimaryZone )
			{
				SpawnInitialHeros();
			}
			else
			{
				RespawnHeros();
			}
			mHeroList.RecordInitialCount();

			// Make the first enemy appear immediately after spawn.
			OnAttemptEnemySpawn();
		}
	}

	/// <summary>
	/// Resuming only respawns a hero; no initial hero count is recorded and no enemy spawn is
	/// attempted.
	/// </summary>
	public virtual void OnResumePlay()
	{
		mStatus = Status.Playing;
		SyncGridTiles();
		SyncEnemyGridAssignment();
		SyncSpawnerNodes( false );
		if ( IsRuleSet(Rules.UsesDefaultActorSpawning) )
		{
			RespawnHeros();
		}
	}

	/// <summary>
	/// Start or resume runs only while the game itself is playing; the result is always
	/// TilesSettled.
	/// </summary>
	public virtual BoardManager.UpdateStatus OnUpdatePlay()
	{
		if ( MonoSingleton<GameControl>.Instance.IsPlaying() )
		{
			if ( mStatus == Status.WaitingToStartPlay )
			{
				OnStartPlay();
			}
			else if ( mStatus == Status.WaitingToResumePlay )
			{
				OnResumePlay();
			}
		}

		return( BoardManager.UpdateStatus.TilesSettled );
	}

	public virtual void OnEndPlay()
	{
		mStatus = Status.WaitingToReset;
	}

	/// <summary>
	/// The index returned by the tracker becomes the actor's internal ID, which
	/// GetEnemiesBlockingGridTile uses to rank enemies.
	/// </summary>
	public virtual	void OnActorAdded( Actor actor )
	{
		actor.mZoneID = this.mZoneID;

		if ( actor.type == Actor.Type.Hero )
		{
			actor.mInternalID = mHeroList.AddItem(actor);
		}
		else
		{
			actor.mInternalID = mEnemyList.AddItem(actor);
		}

		actor.OnSpawnedComplete();
	}

	public virtual void OnActorRemoved( Actor actor )
	{
	}

	/// <summary>
	/// Tries active spawners in turn starting at the cursor, up to one full cycle, and spawns
	/// through the tracker at the first unblocked one; the cursor stays where it stopped, so the
	/// next attempt continues from there.
	/// </summary>
	public virtual void OnAttemptEnemySpawn()
	{
		if ( IsRuleSet(Rules.UsesDefaultActorSpawning) )
		{
			if ( CanSpawnEnemy() )
			{
				for ( int checkNode = 0; checkNode < mEnemySpawnNodes.CountActive; ++checkNode )
				{
					// try to spawn as many as possible until someone succeeds.
					GridTile gridNode = mEnemySpawnNodes.NextNode();

					// Check if an enemy is in the way, if not, spawn one.
					if ( !IsEnemySpawnNodeBlocked(gridNode) )
					{
						mSpawnTracker.SpawnEnemy( this, mEnemyList.Count, mEnemyList.killedCount, gridNode );
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Deselecting also moves the zone to WaitingToResumePlay, so OnUpdatePlay will resume it once
	/// it is shown again; the GameObject's active state follows the selection.
	/// </summary>
	public void OnSelected( bool selected = true )
	{
		if ( mBoardPanelWidget != null )
		{
			if ( selected )
			{
				mBoardPanelWidget.Activate();
			}
			else
			{
				mBoardPanelWidget.Deactivate();
			}
		}

		if ( !selected )
		{
			mStatus = Status.WaitingToResumePlay;
		}

		gameObject.SetActive( selected );
	}

	/// <summary>
	/// Wakes tiles in the target window before scrolling so they are drawn while the view moves,
	/// then sends the scroll-begin event to every tile's owned tiles and to every hero and enemy.
	/// </summary>
	public void OnScrollZoneBegin( int ColumnGoal, int RowGoal )
	{
		// unhibernate grid nodes early.
		for ( GridTile gridTileIter = maGridTiles.FirstItem(); gridTileIter != null; gridTileIter = maGridTiles.NextItem() )
		{
			if ( gridTileIter.mGPos.InRange(ColumnGoal,ColumnGoal + LevelData.msMaxColumnsOnScreen,RowGoal,RowGoal+LevelData.msMaxRowsOnScreen) )
			{
				gridTileIter.Unhibernate();
			}
			// Propagate event to any occupying tiles.
			gridTileIter.SendToOwnedTiles( LbEventID.ZoneScrollBegin );
		}

		// Propagate event to any active actors.
		for ( Actor actorIter=mHeroList.FirstItem(); actorIter != null; actorIter=mHeroList.NextItem() )
		{
			MonoSingleton<LbEventSys>.Instance.SendTo( actorIter, LbEventID.ZoneScrollBegin );
		}

		for ( Actor actorIter=mEnemyList.FirstItem(); actorIter != null; actorIter=mEnemyList.NextItem() )
		{
			MonoSingleton<LbEventSys>.Instance.SendTo( actorIter, LbEventID.ZoneScrollBegin );
		}
	}

	/// <summary>
	/// After scrolling, tile bounds are recomputed so hit tests match the new view, and tiles now
	/// off-panel are hibernated. Spawners are synced both before and after the actors receive the
	/// scroll-end event.
	/// </summary>
	public void OnScrollZoneEnd()
	{
		SyncGridTiles();
		SyncSpawnerNodes( false );

		for ( GridTile gridTileIter = maGridTiles.FirstItem(); gridTileIter != null; gridTileIter = maGridTiles.NextItem() )
		{
			gridTileIter.SendToOwnedTiles( LbEventID.ZoneScrollEnd );
			if ( !gridTileIter.IsVisibleInUIPanel() )
			{
				gridTileIter.Hibernate();
			}
		}

		for ( Actor actorIter=mHeroList.FirstItem(); actorIter != null; actorIter=mHeroList.NextItem() )
		{
			MonoSingleton<LbEventSys>.Instance.SendTo( actorIter, LbEventID.ZoneScrollEnd );
		}

		for ( Actor actorIter=mEnemyList.FirstItem(); actorIter != null; actorIter=mEnemyList.NextItem() )
		{
			MonoSingleton<LbEventSys>.Instance.SendTo( actorIter, LbEventID.ZoneScrollEnd );
		}

		SyncSpawnerNodes( false );
	}

	public void OnZoneTransitionHide()
	{
		for ( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for ( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = maGridTiles.GetItem( col,row );
				if ( gridTile != null )
				{
					gridTile.Hibernate();
				}
			}
		}
	}

	/// <summary>
	/// The first time a zone is shown, all game tiles are spawned and the zone is queued to resume
	/// play.
	/// </summary>
	public void OnZoneTransitionShow()
	{
		if ( IsWaitingToSpawn() )
		{
			GameControl.Board().SpawnAllGameTiles();
			SetWaitingToResumePlay();
		}

		ShowVisibleGridTiles();
	}

	/// <summary>
	/// Any enemy on the destination is killed first. If the destination is off-screen, the visible
	/// tiles are hidden, the panel is scrolled to it, the new visible tiles are shown, and bounds
	/// and spawners are resynced before the actor is moved.
	/// </summary>
	public void OnZoneTeleportBegin( Actor actor, Tile tileDestination )
	{
		if ( tileDestination != null )
		{
			// Kill the enemy on the teleporter.
			Actor existingActor = tileDestination.assignedEnemy;
			if ( existingActor != null )
			{
				existingActor.Kill();
				ClearActorGridTileAssignment( existingActor );
			}

			if ( !tileDestination.IsVisibleInUIPanel() )
			{
				ShowVisibleGridTiles( false );
				mBoardPanelWidget.ResetScrollPosToShowGPos( tileDestination.mGPos );
				ShowVisibleGridTiles( true );
				SyncGridTiles();
				SyncSpawnerNodes( false );
			}

			actor.SetPosition( tileDestination );
		}
	}

	/// <summary>
	/// Returns false right away when the zone is inactive, so hidden zones ignore events; it
	/// returns true only when a despawned drop tile's payload is handled.
	/// </summary>
	public virtual bool NotifyEvent( LbEventID eventID, LbEventData data = null )
	{
		if ( !gameObject.activeInHierarchy )
		{
			return( false );
		}

		if ( eventID == LbEventID.PlayerTookAction )
		{
			// This funciton is broken up into three parts.  First the cycle is updated.  Then enemies
			// are allowed to update.  Lastly an attempt is made to spawn new enemies.
			mSpawnTracker.AwardActionPoint( false );

			for ( int itemIndex = mHeroList.FirstItemIndex(); itemIndex > -1; itemIndex = mHeroList.NextItemIndex( itemIndex ) )
			{
				mHeroList[itemIndex].NotifyEvent( eventID, data );
			}

			for ( int itemIndex = mEnemyList.FirstItemIndex(); itemIndex > -1; itemIndex = mEnemyList.NextItemIndex( itemIndex ) )
			{
				mEnemyList[itemIndex].NotifyEvent( eventID, data );
			}

			OnAttemptEnemySpawn();
		}
		else if ( eventID == LbEventID.PlayerAwardMatch )
		{
			// On a rainbow match, each enemy that matches the tile type takes the board's direct
			// match damage.
			EventTile matchedGameTile = data.AsType<EventTile>();
			if ( matchedGameTile != null && matchedGameTile.mTile != null && matchedGameTile.mAward == Game.MatchAward.Rainbow )
			{
				/* Combo Rainbow */

				// Do bonus damage to enemies that remain on the board.
				for ( Actor enemyActor = mEnemyList.FirstItem(); enemyActor != null; enemyActor = mEnemyList.NextItem() )
				{
					if ( enemyActor.Matches( matchedGameTile.mTile.mTileMatchType ) )
					{
						enemyActor.ChangeHealth( -GameControl.Board().ActorDirectMatchDamage );
					}
				}
			}
		}
		else if ( eventID == LbEventID.PlayerAwardPowerup )
		{
			EventPowerup puEvent = data.AsType<EventPowerup>();
			if ( puEvent != null )
			{
				if ( puEvent.PowerupSender() != null && puEvent.PowerupSender().IsKeyPropTile() )
				{
					UnlockFromPowerup( puEvent );
				}
			}
		}
		else if ( eventID == LbEventID.ActorDeath )
		{
			EventActor actorEvent = data.AsType<EventActor>();
			if ( actorEvent != null )
			{
				// Only enemy deaths add to killedCount, which CanSpawnEnemy passes to the spawn
				// tracker.
				if ( actorEvent.mSender.type == Actor.Type.Enemy )
				{
					mEnemyList.killedCount++;
				}
			}
		}
		else if ( eventID == LbEventID.ZoneLockExit )
		{
			if ( data != null )
			{
				// A positive miParam0 locks the exit; zero or a negative value unlocks it.
				LockExit( data.miParam0 > 0 );
			}
		}
		else if ( eventID == LbEventID.DropTileDespawned )
		{
			// Only do this if configured for payload.
			if ( IsRuleSet(Rules.UsesDropTilePayloadSpawning) )
			{
				// The position comes from the shared event data buffer, not from the data
				// argument, and the payload goes one row below where the drop tile despawned.
				SpawnDropTilePayloadAtGPos( LbEventSys.msDataBuffer.miParam0, LbEventSys.msDataBuffer.miParam1 + 1 );
				return( true );
			}
		}

		return( false );
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Locking writes the lock overlay into the exit tile's current description and spawns the
	/// overlay only if the tile is awake and has none. Unlocking despawns a shown overlay, or just
	/// resets the overlay slot of a hibernated tile's description.
	/// </summary>
	protected void LockExit( bool bLock )
	{
		GridTile exitTile = GetExitTilePathNode();
		if ( exitTile != null )
		{
			if ( bLock )
			{
				// LOCK
				TileSet             tileSet		= LevelData.Instance.GetTileSet();
				TileSet.ID          lockTilesetID = TileSet.ID.INVALID;
				if ( tileSet.FindTileSetID( Tile.Type.PropLockExit, Tile.MatchType.UNCLASSIFIED, out lockTilesetID ) )
				{
					exitTile.UpdateCurrentDescWithTileID( GridTile.OwnedSlot.Overlay, lockTilesetID, Tile.Type.UNTYPED );
				}

				if ( !exitTile.IsNodeHibernated() )
				{
					GameTile curTile = exitTile.GetOwnedTileBySlot( GridTile.OwnedSlot.Overlay );
					if ( curTile == null )
					{
						// Spawn correct tile.
						exitTile.SpawnOwnedTileBySlot( GridTile.OwnedSlot.Overlay );
					}
				}
			}
			else
			{
				// UNLOCK
				if ( !exitTile.IsNodeHibernated() )
				{
					GameTile curTile = exitTile.GetOwnedTileBySlot( GridTile.OwnedSlot.Overlay );
					if ( curTile != null )
					{
						// Despawn correct tile.
						curTile.AutoDespawn( Tile.MotionType.Unspecified );
					}
				}
				else
				{
					exitTile.ResetCurrentDescBySlot( GridTile.OwnedSlot.Overlay );
				}
			}
		}
	}

	/// <summary>
	/// Unlocks every walkable tile whose current overlay is a lock that the sending key prop's tile
	/// type opens.
	/// </summary>
	protected void UnlockFromPowerup( EventPowerup puEvent )
	{
		if ( puEvent.PowerupSender() == null )
		{
			return;
		}

		TileSet tileSet	= LevelData.Instance.GetTileSet();
		for ( GridTile gridTile = maWalkableGridTiles.FirstItem(); gridTile != null; gridTile = maWalkableGridTiles.NextItem() )
		{
			TileSet.ID curTileSetID = tileSet.OverlayTileSetIDFromDesc( gridTile.mDescCurrent );
			if ( curTileSetID != TileSet.ID.INVALID )
			{
				Tile.Type curTileType = tileSet.GetTileType( curTileSetID );
				if ( tileSet.MatchesLockKey( curTileType, puEvent.PowerupSender().mTileType ) )
				{
					gridTile.OnGridTileUnlocked();
				}
			}
		}
	}

}
