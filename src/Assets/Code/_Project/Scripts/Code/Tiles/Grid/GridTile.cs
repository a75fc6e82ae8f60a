using UnityEngine;
using System;
using Game;

[AddComponentMenu( "GamePlay Systems/TBDEngine/Tiles/Grid Tile" )]
public class GridTile : Tile
{
	// Game Master options
	
	public enum StarterType : byte
	{
		Empty,
		RandomBasicTile,
		SpecificEnemy,	// ActorEnemy
		SpecificCombo,	// GameTile.ComboType
		SpecificSpecial,	// GameTile.SpecialType
		SpecificProp,	// GameTile.PropType
		HeroSpawner,
		EnemySpawner,
		SpecificBasicTile,
		RandomBarrier,
		SpecificCollectible,	// GameTile.StandardType
		DropTileSpawner,
		SpecificPowerup,
	}
	
	// only one under slot at a time allowed
	public enum UnderlayType : byte
	{
		NoUnderlay,
		SlateHP1,
		SlateHP2,
		SlateHP3,
		GoalSlateHP1,
		GoalSlateHP2,
		GoalSlateHP3,
	}
	
	// only one over slot at a time allowed
	public enum OverlayType : byte
	{
		NoOverlay,
		Chains,
		ChainsHP2,
		ChainsHP3,
		LockExit,
		LockSubZone1,
		LockSubZone2,
		LockGate_A,
		LockGate_B,
		LockGate_C,
		LockGate_D,
	}

	// node behavior classifiers

	public enum BehaviorType : byte
	{
		Playable,
		Walkable,
		Edge,

		WAYPOINT_01,	// only one waypoint behavior allowed
		WAYPOINT_02,	// only one waypoint behavior allowed
		WAYPOINT_03,	// only one waypoint behavior allowed
		WAYPOINT_04,	// only one waypoint behavior allowed
		WAYPOINT_05,	// only one waypoint behavior allowed
		WAYPOINT_06,	// only one waypoint behavior allowed
		WAYPOINT_07,	// only one waypoint behavior allowed
		WAYPOINT_08,	// only one waypoint behavior allowed
		WAYPOINT_09,	// only one waypoint behavior allowed
		WAYPOINT_10,	// only one waypoint behavior allowed
		WAYPOINT_11,	// only one waypoint behavior allowed
		WAYPOINT_12,	// only one waypoint behavior allowed
	}

	public static BehaviorType msWaypointFirst = BehaviorType.WAYPOINT_01;
	public static BehaviorType msWaypointLast = BehaviorType.WAYPOINT_12;
	/// <summary>
	/// Static initializers run in textual order, so this must stay below msWaypointFirst and
	/// msWaypointLast or it reads their default value. With WAYPOINT_01 = 3 and WAYPOINT_12 = 14
	/// this gives 1 + 14 - 3 = 12.
	/// </summary>
	public static int msCountWaypointTypes = 1 + (byte)msWaypointLast - (byte)msWaypointFirst;

	public static bool IsTypePlayable( BehaviorType type )	{ return (type == BehaviorType.Playable); }
	public static bool IsTypeEdge( BehaviorType type )		{ return (type == BehaviorType.Edge); }
	
	public static bool IsTypeWalkable( BehaviorType type )
	{
		return (type == BehaviorType.Walkable || IsTypeWaypoint( type ));
	}
	
	public static bool IsTypeWaypoint( BehaviorType type )
	{
		// Relies on the waypoint values being contiguous between msWaypointFirst and
		// msWaypointLast; a behavior inserted among them would count as a waypoint.
		return LbUtil.INRANGE( (byte)type, (byte)msWaypointFirst, (byte)msWaypointLast );
	}

	public enum OwnedSlot
	{
		GameTile,
		PropStatic,
		PowerupDropped,
		Underlay,
		Overlay,
		OverlayTool,
		COUNT,
	}
	
	protected GridTile mLinkedGridTile;
	[NonSerialized] public Actor mAssignedActor;
	[NonSerialized] public GridTileDesc mDescInitial;
	[NonSerialized] public bool mVisibleToPlayerTool;
	protected GameTile[] maOwnedTile = new GameTile[(int)OwnedSlot.COUNT];
	[NonSerialized] public GridTileDesc mDescCurrent = new GridTileDesc();
	
	public override bool alignedWithParent { get { return true; } set {} }
	public override Actor assignedActor 
	{
		get { return mAssignedActor; }
		set 
		{
			if( mAssignedActor != value )
			{
				mAssignedActor = value;
			}
		}
	}
	
	public override Actor assignedHero 
	{
		get 
		{
			if ( mAssignedActor != null && mAssignedActor.type == Actor.Type.Hero )
			{
				return mAssignedActor;
			}
			return null;
		}
	}
	
	public override Actor assignedEnemy 
	{
		get 
		{
			if ( mAssignedActor != null && mAssignedActor.type == Actor.Type.Enemy )
			{
				return mAssignedActor;
			}
			return null;
		}
	}
		
	public override Vector3 GetGraphPosition( bool centered = true )
	{ 
		Vector3 posTarget = mXform.position;
		if( centered == false )
		{
			// Uncentered positions sit half a tile lower: with mHeightScreenRel 1 the y drops by
			// 0.5.
			posTarget.y -= 0.5f * mHeightScreenRel;
		}
		return posTarget;
	}// GetGraphPosition

	public override void LocalPositionAdjustDepth()
	{
		SetLocalPosition( mXform.localPosition.x, mXform.localPosition.y, 0 );
	}

	public override void ResetPlayProperties()
	{
		base.ResetPlayProperties();
		// Clears any pending swap link along with the base play state.
		LinkWith( null );
	}

	public override bool IsHoldingProp()
	{
		// While buried the owned slots may hold a replacement basic tile, so the answer comes from
		// the initial descriptor.
		if( IsBuried() )
		{
			return mDescInitial.mStartsWith == StarterType.SpecificProp;
		}
		return maOwnedTile[(int)OwnedSlot.PropStatic] != null;
	}

	public override bool IsHoldingPowerup()
	{
		// While buried the answer comes from the initial descriptor, as in IsHoldingProp.
		if( IsBuried() )
		{
			return mDescInitial.mStartsWith == StarterType.SpecificPowerup;
		}
		return maOwnedTile[(int)OwnedSlot.PowerupDropped] != null;
	}

	public override bool HasBuriedObject()
	{
		// Buried objects are only reported while the slate is present.
		if( IsBuried() )
		{
			if( mDescInitial.mStartsWith == StarterType.SpecificPowerup ) 			{ return true; }
			else if( mDescInitial.mStartsWith == StarterType.SpecificCollectible ) 	{ return true; }
			else if( mDescInitial.mStartsWith == StarterType.SpecificEnemy ) 		{ return true; }
			else if( mDescInitial.mStartsWith == StarterType.SpecificProp ) 		{ return true; }
		}
		return false;
	}
	
	public override Tile GetParentTile()
	{
		return this;
	}
	
	public override Tile GetLinkedMatchableTile()
	{
		if( mLinkedGridTile != null )
		{
			return mLinkedGridTile.GetOwnedGameTile();
		}
		return null;
	}
	
	public void LinkWith( GridTile other )
	{
		mLinkedGridTile = other;
	}
	
	public GridTile GetLinkedGridTile()
	{
		return mLinkedGridTile;
	}
	
	public GameTile GetLinkedGameTile()
	{
		if (mLinkedGridTile != null)
		{
			return mLinkedGridTile.GetOwnedGameTile();
		}
		return null;
	}
	
	public override bool IsIndirectlyMatchable()
	{
		if( IsEnemyContactMatchable() ) { return true; }
		GameTile tileUnderlay = GetOwnedTileBySlot( OwnedSlot.Underlay );
		if( tileUnderlay != null && tileUnderlay.IsIndirectlyMatchable() ) { return true; }
		return base.IsIndirectlyMatchable();
	}
	
	public override Tile.MatchType GetMatchType()
	{
		// if I own an enemy and it's matchable, I use its match type
		if( mAssignedActor != null && mAssignedActor.type == Actor.Type.Enemy )
		{
			return mAssignedActor.mActorMatchType;
		}
		// otherwise i use the base match type, determined by type id
		return mTileMatchType;
	}

	public void Hibernate( bool initializing = false )
	{
		// Only an active tile is hibernated, unless priming the board forces it.
		if( gameObject.activeInHierarchy == true || initializing == true )
		{
			ResetStateMachine();
			gameObject.SetActive( false );
			
			// During board priming nothing has spawned yet, so there is nothing to record or
			// despawn.
			if( initializing == false ) // If we're not just priming the board during startup...
			{
				// The descriptor is captured before the owned tiles and enemy are released, so it
				// still holds their types, health and action points for Unhibernate.
				UpdateCurrentDesc();
				OnGridTileBecameInvisibleDespawnOwnedTiles();
				OnGridTileBecameInvisibleDespawnAssignedEnemies();
			}
		}
	}//Hibernate()

	public void Unhibernate( bool initializing = false )
	{
		// Only an inactive tile is woken, unless priming the board forces it.
		if( gameObject.activeInHierarchy == false || initializing == true )
		{
			gameObject.SetActive( true );
			ResetStateMachine();
			OnTileRevealed();
			// A slate underlay means the cell is buried and takes the buried spawn path instead of
			// its normal contents and enemies.
			if( mDescCurrent.HasUnderlaySlate() == false )
			{
				OnGridTileBecameVisibleSpawnOwnedTiles();
				OnGridTileBecameVisibleSpawnAssignedEnemies( initializing );
			}
			else
			{
				OnBuriedGridTileBecameVisibleSpawnOwnedTiles();
			}
		}
	}//Unhibernate()

	public void ResetInitialDesc( TileSet tileSet, BoardZone.ZoneID zoneID )
	{
		// Update with initial description
		mDescInitial = LevelData.Instance.GetZoneGridDesc( zoneID, mGPos.mCol, mGPos.mRow );
		mDescInitial.InitFieldGridTileID( tileSet );
		mDescInitial.InitFieldStarterIDs( tileSet );

		// if this node starts as an enemy spawner, set correct spawner type
		if( mDescInitial.IsEnemySpawner() )
		{
			// Setting enemy spawner
			int index = LbUtil.FindIndexFromHashCodeInList( mDescInitial.mStartsWithHashCode, LevelData.msSpawnerIDNames );
			if( index > -1 )
			{
				// Spawner IDs are bit flags taken from the name's position in the list: index 0
				// gives 1, index 3 gives 8. When the name is not found, mSpawnerID keeps its
				// previous value.
				mSpawnerID = (Game.SpawnerID)( Mathf.Pow( 2, index ) );
			}
		}
		
		// Provide valid current desc;
		ResetCurrentDesc();

		// Initialize game visual
		tileSet.ChangeTileToType( this, mDescInitial.mGridTileID );
	}// ResetInitialDesc
	
	public void ResetCurrentDesc( bool generateRandomTiles = false )
	{
		mDescCurrent.Clear();
		
		mDescCurrent.mStartsWith = mDescInitial.mStartsWith;
		mDescCurrent.mStarterGameTileID = mDescInitial.mStarterGameTileID;
		
		switch( mDescInitial.mStartsWith )
		{
			case StarterType.SpecificEnemy:
				mDescCurrent.mStarterEnemyID = mDescInitial.mStarterEnemyID;
				break;
				
			case StarterType.EnemySpawner:
				mDescCurrent.mStarterEnemyID = mDescInitial.mStarterEnemyID;
				break;
				
			// Random starter types get an ID only when generateRandomTiles is set; otherwise they
			// stay TileSet.ID.INVALID.
			case StarterType.RandomBasicTile:
				mDescCurrent.mStarterGameTileID = ( generateRandomTiles
					? GameControl.Board().GetFilteredRandomGameTileSetID( mGPos )
					: TileSet.ID.INVALID );
				break;

			case StarterType.DropTileSpawner:
				mDescCurrent.mStarterGameTileID = ( generateRandomTiles
					? GameControl.Board().GetFilteredRandomGameTileSetID( mGPos )
					: TileSet.ID.INVALID );
				break;

			case StarterType.RandomBarrier:
				mDescCurrent.mStarterGameTileID = ( generateRandomTiles
					? GameControl.Board().GetFilteredRandomBarricadeTileSetID( mGPos, mDescInitial.mStartsWithHashCode )
					: TileSet.ID.INVALID );
				break;

			default: break;
		}
		
		mDescCurrent.mUnderlay = mDescInitial.mUnderlay;
		mDescCurrent.mOverlay = mDescInitial.mOverlay;
	}
	
	public void UpdateCurrentDesc()
	{
		// reset, everything will be re-assigned if available
		mDescCurrent.Clear();
		
		// set to enemy info
		if( mAssignedActor != null && mAssignedActor.type == Actor.Type.Enemy )
		{
			ActorEnemy enemy = (ActorEnemy)mAssignedActor;
			mDescCurrent.mStarterEnemyID = enemy.mEnemySetID;
			mDescCurrent.mStarterEnemyHealth = enemy.currentHealth;
			mDescCurrent.mStarterEnemyActionPoints = enemy.currentActionPoints;
		}
		
		GameTile ownedTile = null;
		
		// tile - this might be a prop
		ownedTile = maOwnedTile[(int)OwnedSlot.GameTile];
		if( ownedTile != null )
		{
			UpdateCurrentDescWithTileID( OwnedSlot.GameTile, ownedTile.mTileSetID, ownedTile.mTileType );
		}
		
		// auto static prop
		ownedTile = maOwnedTile[(int)OwnedSlot.PropStatic];
		if( ownedTile != null )
		{
			UpdateCurrentDescWithTileID( OwnedSlot.PropStatic, ownedTile.mTileSetID, ownedTile.mTileType );
		}
		
		// powerup
		ownedTile = maOwnedTile[(int)OwnedSlot.PowerupDropped];
		if( ownedTile != null )
		{
			UpdateCurrentDescWithTileID( OwnedSlot.PowerupDropped, ownedTile.mTileSetID, ownedTile.mTileType );
		}
		
		// underlay
		ownedTile = maOwnedTile[(int)OwnedSlot.Underlay];
		if( ownedTile != null )
		{
			UpdateCurrentDescWithTileID( OwnedSlot.Underlay, ownedTile.mTileSetID, ownedTile.mTileType );
		}
		
		// overlay
		ownedTile = maOwnedTile[(int)OwnedSlot.Overlay];
		if( ownedTile != null )
		{
			UpdateCurrentDescWithTileID( OwnedSlot.Overlay, ownedTile.mTileSetID, ownedTile.mTileType );
		}
	}
	
	public void UpdateCurrentDescWithTileID( OwnedSlot slot, TileSet.ID tilesetID, Tile.Type type = 0 )
	{
		// Passing 0 means the caller has no type, so it is looked up from the tile set ID.
		if( type == 0 ) { type = LevelData.Instance.GetTileSet().GetTileType( tilesetID ); }
		switch( slot )
		{
			case OwnedSlot.GameTile:
				// A drop-tile spawner stays a spawner whatever tile it currently holds, so it
				// keeps generating tiles after a reload.
				if( mDescInitial.mStartsWith == StarterType.DropTileSpawner )
				{
					mDescCurrent.mStartsWith = StarterType.DropTileSpawner;
					mDescCurrent.mStarterGameTileID = tilesetID;
				}
				else
				{
					if( Tile.IsTypeProp( type ) ) { mDescCurrent.mStartsWith = StarterType.SpecificProp; }
					else { mDescCurrent.mStartsWith = StarterType.RandomBasicTile; }
					mDescCurrent.mStarterGameTileID = tilesetID;
				}
				break;

			case OwnedSlot.PropStatic:
				mDescCurrent.mStartsWith = StarterType.SpecificProp;
				mDescCurrent.mStarterGameTileID = tilesetID;
				break;
			
			case OwnedSlot.PowerupDropped:	mDescCurrent.mPowerupTileID = tilesetID; break;
			
			case OwnedSlot.Underlay:		mDescCurrent.mUnderlay = LevelData.Instance.GetTileSet().UnderlayTypeFromTileType( type ); break;
			
			case OwnedSlot.Overlay:			mDescCurrent.mOverlay = LevelData.Instance.GetTileSet().OverlayTypeFromTileType( type ); break;
			
			// OverlayTool tiles are never recorded in the descriptor.
			case OwnedSlot.OverlayTool:		break;
		}
	}
	
	public void UpdateCurrentDescWithGameTile( GameTile gameTile )
	{
		if( gameTile != null )
		{
			OwnedSlot slot = DeduceSlotForGameTile( gameTile );
			UpdateCurrentDescWithTileID( slot, gameTile.mTileSetID, gameTile.mTileType );
		}
	}

	public void ResetCurrentDescBySlot( OwnedSlot slot )
	{
		switch( slot )
		{
			case OwnedSlot.GameTile:
				mDescCurrent.mStartsWith = StarterType.Empty;
				mDescCurrent.mStarterGameTileID = TileSet.ID.INVALID;
				break;
				
			case OwnedSlot.PropStatic:
				mDescCurrent.mStartsWith = StarterType.Empty;
				mDescCurrent.mStarterGameTileID = TileSet.ID.INVALID;
				break;
				
			case OwnedSlot.PowerupDropped:
				mDescCurrent.mPowerupTileID = TileSet.ID.INVALID;
				break;
				
			case OwnedSlot.Underlay:
				mDescCurrent.mUnderlay = UnderlayType.NoUnderlay;
				break;
				
			case OwnedSlot.Overlay:
				mDescCurrent.mOverlay = OverlayType.NoOverlay;
				break;
				
			case OwnedSlot.OverlayTool:
				break;
		}
	}
	
	public GameTile SpawnOwnedTileBySlot( OwnedSlot slot )
	{
		BoardManager boardManager = GameControl.Board();
		TileSet tileSet = LevelData.Instance.GetTileSet();
		TileSet.ID tilesetID = TileSet.ID.INVALID;
		GameTile spawnedGameTile = null;
		
		switch( slot )
		{
			case OwnedSlot.GameTile:
				if( mDescCurrent.CanSpawnGameTile() )
				{
					Tile.Type type = tileSet.GetTileType( mDescCurrent.mStarterGameTileID );
					if( Tile.IsTypeProp( type ) == true || Tile.IsTypePowerup( type ) == true )
					{
						// Props and powerups come from the prop pool; every other type comes from
						// the game tile pool.
						spawnedGameTile = boardManager.RetrievePooledPropTile();
					}
					else
					{
						spawnedGameTile = boardManager.RetrievePooledGameTile();
					}
					boardManager.ChangeGameTile( spawnedGameTile, mDescCurrent.mStarterGameTileID );
					boardManager.PutGameTileOnGPos( spawnedGameTile, mGPos, true );
				}
				break;
				
			// PropStatic and OverlayTool are never spawned here and always return null.
			case OwnedSlot.PropStatic:
				break;
				
			case OwnedSlot.PowerupDropped:
				if( mDescCurrent.mPowerupTileID != TileSet.ID.INVALID )
				{
					spawnedGameTile = boardManager.RetrievePooledPropTile();
					boardManager.ChangeGameTile( spawnedGameTile, mDescCurrent.mPowerupTileID );
					boardManager.PutGameTileOnGPos( spawnedGameTile, mGPos, true );
				}
				break;
				
			case OwnedSlot.Underlay:
				tilesetID = tileSet.UnderlayTileSetIDFromDesc( mDescCurrent );
				if( tilesetID != TileSet.ID.INVALID )
				{
					spawnedGameTile = boardManager.RetrievePooledPropTile();
					boardManager.ChangeGameTile( spawnedGameTile, tilesetID );
					boardManager.PutGameTileOnGPos( spawnedGameTile, mGPos, true );
				}
				break;
				
			case OwnedSlot.Overlay:
				tilesetID = tileSet.OverlayTileSetIDFromDesc( mDescCurrent );
				if( tilesetID != TileSet.ID.INVALID )
				{
					spawnedGameTile = boardManager.RetrievePooledPropTile();
					boardManager.ChangeGameTile( spawnedGameTile, tilesetID );
					boardManager.PutGameTileOnGPos( spawnedGameTile, mGPos, true );
				}
				break;
				
			case OwnedSlot.OverlayTool:
				break;
		}
		
		return spawnedGameTile;
	} // SpawnOwnedTileBySlot

	public void ShuffleOwnedTiles()
	{
		BoardManager boardManager = GameControl.Board();
		switch( mDescCurrent.mStartsWith )
		{
			case StarterType.Empty:
				// An empty cell is only refilled while it sits under slate.
				if( mDescCurrent.HasUnderlaySlate() == false ) { return; }
				mDescCurrent.mStarterGameTileID = boardManager.GetFilteredRandomGameTileSetID( mGPos );
				break;
				
			case StarterType.RandomBasicTile:
				mDescCurrent.mStarterGameTileID = boardManager.GetFilteredRandomGameTileSetID( mGPos );
				break;

			case StarterType.DropTileSpawner:
				mDescCurrent.mStarterGameTileID = boardManager.GetFilteredRandomGameTileSetID( mGPos );
				break;

			case StarterType.SpecificBasicTile:
				mDescCurrent.mStarterGameTileID = boardManager.GetFilteredRandomGameTileSetID( mGPos );
				break;
				
			case StarterType.RandomBarrier:
				mDescCurrent.mStarterGameTileID = boardManager.GetFilteredRandomBarricadeTileSetID( mGPos, mDescInitial.mStartsWithHashCode );
				break;
				
			default: return; // nothing to do
		}

		GameTile tile = maOwnedTile[(int)OwnedSlot.GameTile];
		if( tile == null ) // if empty, just spawn the singular game tile
		{
			SpawnOwnedTileBySlot( OwnedSlot.GameTile );
		}
		else
		{
			// An existing tile is retyped in place rather than despawned and respawned.
			boardManager.ChangeGameTile( tile, mDescCurrent.mStarterGameTileID );
			tile.PutInPlay( true );
		}
	} // ShuffleOwnedTiles

	public Tile GetMatchableTile( bool ReplaceWithSwapped = false, bool ignoreUnsettled = false )
	{
		GameTile tile = maOwnedTile[(int)OwnedSlot.GameTile];
		
		// a swapped tile is represented by the tile linked to us
		if( ReplaceWithSwapped )
		{
			GameTile linkedTile = GetLinkedGameTile();
			// When a link exists, the linked tile stands in even if it is null. A swapped tile
			// with no link also yields null, which falls back to the underlay.
			if( ( tile != null && tile.isSwapped ) || linkedTile != null )
			{
				tile = linkedTile;
			}
		}
		
		// fall back to the underlay when there's no usable game tile
		if( tile == null || ( ignoreUnsettled && tile.IsMostlySettled() == false ) )
		{
			tile = maOwnedTile[(int)OwnedSlot.Underlay];
		}
		
		if( tile != null )
		{
			if( tile.IsDirectlyMatchable() || tile.IsIndirectlyMatchable() )
			{
				return tile;
			}
			
			// A combo tile over an enemy that can be matched by contact returns the grid tile, so
			// the match reaches the enemy rather than the combo.
			if( tile.IsComboGameTile() )
			{
				if( IsEnemyContactMatchable() )
				{
					Actor enemy = assignedEnemy;
					if( enemy != null && enemy.IsDirectlyMatchable() )
					{
						return this;
					}
				}
				return tile;
			}
			
			if( tile.IsDropTile() )
			{
				return tile;
			}
		}
		
		if( IsDirectlyMatchable() || IsIndirectlyMatchable() )
		{
			return this;
		}
		
		// An empty playable cell is still returned, so callers get null only for cells that can
		// take no part in a match.
		if( IsEmptyPlayableGridTile() )
		{
			return this;
		}
		
		return null;
	} // GetMatchableTile

	public bool CanReceiveFallingTile()
	{
		if( IsEmptyPlayableGridTile() )
		{
			return true;
		}
		
		if( IsEmptyWalkableGridTile() )
		{
			BoardManager boardManager = GameControl.Board();
			GridTile gridTileBelow = boardManager.GetGridTileAtGPos( mGPos.mCol, mGPos.mRow + 1, false );
			// Rows grow downward. A diagonal slide is only considered when the cell below is a
			// filled playable cell or a column blocker.
			if( gridTileBelow != null &&
				( ( gridTileBelow.IsPlayableGridTile() && gridTileBelow.IsEmptyPlayableGridTile() == false ) || gridTileBelow.IsColumnBlocker() ) )
			{
				// check the diagonal neighbours below, left side first
				for( int side = -1; side <= 1; side += 2 )
				{
					GridTile gridTileDiagonal = boardManager.GetGridTileAtGPos( mGPos.mCol + side, mGPos.mRow + 1, false );
					if( gridTileDiagonal == null || gridTileDiagonal.IsVisibleInUIPanel() == false || gridTileDiagonal.IsEmptyPlayableGridTile() == false )
					{
						continue;
					}
					
					Tile ceilingTile = boardManager.FindCeilingTile( gridTileDiagonal.mGPos.mCol, gridTileDiagonal.mGPos.mRow );
					if( ceilingTile == null || ceilingTile.IsColumnBlocker() == false )
					{
						continue;
					}
					
					// Both column checks are two columns away from this tile on each side,
					// whichever diagonal is being tested. A falling tile two columns to the left
					// skips this side.
					GameTile neighbourTile = boardManager.GetGameTileAtGPos( mGPos.mCol - 2, mGPos.mRow );
					if( neighbourTile != null && neighbourTile.CanFall() )
					{
						continue;
					}
					
					neighbourTile = boardManager.GetGameTileAtGPos( mGPos.mCol + 2, mGPos.mRow );
					if( neighbourTile == null || neighbourTile.CanFall() == false )
					{
						// The slide is allowed only when nothing two columns to the right can
						// fall.
						return true;
					}
				}
			}
		}
		
		return false;
	} // CanReceiveFallingTile

	public GameTile GetOwnedGameTile()
	{
		return maOwnedTile[(int)OwnedSlot.GameTile];
	}
	
	public GameTile GetOwnedTileBySlot( OwnedSlot slot )
	{
		return maOwnedTile[(int)slot];
	}

	public bool OwnsTileOfSlotType( OwnedSlot slot )
	{
		return maOwnedTile[(int)slot] != null;
	}

	public GameTile OwnTile( GameTile tile )
	{
		if( tile == null )
		{
			return null;
		}

		GameTile tileToReturn = null;
		OwnedSlot slot = DeduceSlotForGameTile( tile );
		
		// return early
		if( tile.gameObject.activeInHierarchy == false )
		{
			return null;
		}
		
		// If node was hibernated, just predict and mark the new tile type
		if( IsNodeHibernated() == true )
		{
			// A hibernated node has no live tiles, so only the descriptor records the incoming
			// tile and the tile itself is returned.
			UpdateCurrentDescWithGameTile( tile );
			return tile;
		}

		// In situations (like tile change) where a game tile already exists inside of "mOwnedTile[0]" that we never want to actually play,
		// we need to reset the game Tile's HOME to something appropriate to our current state. It's possible that we've just spawned the tile from a pool
		// and have never moved it from it's initial pool position.
		tileToReturn = maOwnedTile[(int)slot];
		
		// (don't bother with reassignment if it's the same tile)
		if( tile == tileToReturn )
		{
			return null;
		}
		
		// the game tile might have a previous parent/node assignment, and if so it must be cleared
		if( tile.mParentGridTile != null )
		{
			tile.mParentGridTile.DisownTile( slot );
		}
		
		// assign to myself
		maOwnedTile[(int)slot] = tile;
		
		// Inform our new owned game tile which grid tile owns it...
		tile.mParentGridTile = this;
		
		// the game tile's home position is the same as the grid tile parent -- maybe?
		// This was necessary to make sure that the tile flew to the right spawn position when formed from a Tile Change
		tile.mWorldPosHome = mXform.position;
		
		// the game tile should also update it's grid position -- is this necessary?
		tile.SetGridPos( mGPos );
		
		// The displaced tile is handed back to the caller, which decides what to do with it.
		return tileToReturn; // return old game file, or null
	}

	public void DisownTile( GameTile tile )
	{
		OwnedSlot slot = OwnedSlot.GameTile;
		
		if( tile.IsUnderlayTile() ) 			{ slot = OwnedSlot.Underlay; }
		else if( tile.IsOverlayTile() ) 		{ slot = OwnedSlot.Overlay; }
		else if( tile.IsOverlayToolTile() ) 	{ slot = OwnedSlot.OverlayTool; }
		else if( tile.IsPowerupTile() ) 		{ slot = OwnedSlot.PowerupDropped; }
		
		// Only clears the slot when this exact tile occupies it, so a stale reference cannot evict
		// a different tile.
		if( tile == maOwnedTile[(int)slot] ) 	{ DisownTile( slot ); }
	}
	
	public void DisownTile( OwnedSlot slot = OwnedSlot.GameTile )
	{
		if( slot < OwnedSlot.COUNT && maOwnedTile[(int)slot] != null )
		{
			// The back-reference is cleared together with the slot so the two never disagree.
			maOwnedTile[(int)slot].mParentGridTile = null;
			maOwnedTile[(int)slot] = null;
		}
	}

	public void DisownAllTiles()
	{
		for( int slot=0; slot<(int)OwnedSlot.COUNT; ++slot ) { DisownTile( (OwnedSlot)slot ); }
	}
	
	public void UpdateOwnedTileMovement()
	{
		for( int slot=0; slot<(int)OwnedSlot.COUNT; ++slot )
		{
			GameTile ownedTile = maOwnedTile[slot];
			if( ownedTile != null )
			{
				ownedTile.UpdateMovementGoal();
			}
		}
	}
	
	public void SendToOwnedTiles( LbEventID eventID, LbEventData data = null )
	{
		for( int slot=0; slot<(int)OwnedSlot.COUNT; ++slot )
		{
			GameTile ownedTile = maOwnedTile[slot];
			if( ownedTile != null )
			{
				ownedTile.SendInternalEventImmediate( eventID, data );
			}
		}
	}
	
	public bool TrySwappingContentsWith( GridTile gridTileOther )
	{
		if( gridTileOther != null )
		{
			if( gridTileOther.IsPlayableGridTile() || gridTileOther.IsWalkableGridTile() ) // must be target a playable or walkable node
			{
				GameTile tile = GetOwnedGameTile();
				if( tile == null || tile.IsDraggable() == false || tile.IsCompletelySettled() == false )
				{
					return false; // must have draggable & settled tile
				}
				
				// The target may be empty, in which case only this tile moves.
				GameTile tileOther = gridTileOther.GetOwnedGameTile();
				if( tileOther != null )
				{
					if( tileOther.IsDraggable() == false )
					{
						return false; // target owned tile isn't draggable
					}
					
					if( tileOther.IsCompletelySettled() == false )
					{
						return false; // target tile is not settled
					}
				}
				
				// Links are set both ways and the tiles only move visually; ownership stays put
				// until FinalizeContentSwapping, or UndoContentSwapping sends them home.
				LinkWith( gridTileOther );
				tile.SwapToWorldPos( gridTileOther.mXform.position );
				
				gridTileOther.LinkWith( this );
				if( tileOther != null )
				{
					tileOther.SwapToWorldPos( mXform.position );
				}
				
				return true;
			}
		}
		
		return false; // invalid Other
	}
	
	public void NudgeContents( Vector2 direction )
	{
		GameTile tile = GetOwnedGameTile();
		if( tile != null && tile.IsDraggable() )
		{
			MonoSingleton<LbEventSys>.Instance.SendTo( tile, LbEventID.TileNudge, direction );
		}
	}
	
	public void FinalizeContentSwapping()
	{
		if( mLinkedGridTile != null )
		{
			// Both occupants are read before anything is disowned, because disowning nulls the
			// slots they are read from.
			GameTile linkedTile = mLinkedGridTile.GetOwnedGameTile();
			GameTile ownedTile = GetOwnedGameTile();
			
			// Both tiles are disowned before either is re-owned. Otherwise OwnTile( linkedTile )
			// would see its old parent and call DisownTile on the linked grid tile, clearing the
			// tile just placed there.
			mLinkedGridTile.DisownTile( OwnedSlot.GameTile );
			DisownTile( OwnedSlot.GameTile );
			if( ownedTile != null )
			{
				mLinkedGridTile.OwnTile( ownedTile );
				ownedTile.AlignWithParentGridTile();
				ownedTile.isSwapped = false;
			}
			if( linkedTile != null )
			{
				OwnTile( linkedTile );
				linkedTile.AlignWithParentGridTile();
				linkedTile.isSwapped = false;
			}
			mLinkedGridTile.LinkWith( null );
			LinkWith( null );
		}
	}
	
	public void UndoContentSwapping()
	{
		if( mLinkedGridTile != null )
		{
			GameTile tile = mLinkedGridTile.GetOwnedGameTile();
			if( tile != null )
			{
				// Ownership never changed during the swap, so each tile simply returns to its own
				// home position.
				tile.MoveToWorldPosition( tile.mWorldPosHome );
				tile.ResetPlayProperties();
			}
			
			tile = GetOwnedGameTile();
			if( tile != null )
			{
				tile.MoveToWorldPosition( tile.mWorldPosHome );
				tile.ResetPlayProperties();
			}
			
			mLinkedGridTile.LinkWith( null );
			LinkWith( null );
		}
	}
	
	public bool IsPlayableGridTile() 
	{
		// A walkable cell counts as playable while an undestroyed slate or goal slate lies under
		// it.
		if( this.IsWalkableGridTile() )
		{
			// check for slate
			GameTile tile = GetOwnedTileBySlot( OwnedSlot.Underlay );
			if( tile != null )
			{
				if( tile.IsSlatePropTile() || tile.IsGoalSlatePropTile() )
				{
					if( tile.IsDestroyed() == false ) { return true; }
				}
			}
		}

		return mTileType == Type.GridPlayable;
	}

	public bool IsEmptyPlayableGridTile()
	{
		if( IsPlayableGridTile() == false )
		{
			return false;
		}
		return maOwnedTile[(int)OwnedSlot.GameTile] == null;
	}
	
	public bool IsWalkableGridTile() 
	{
		return mTileType == Type.GridWalkable || mTileType == Type.GridWalkableSelected || mTileType == Type.GridWalkableSpawner;
	} //isWalkable()
	
	public bool IsEmptyWalkableGridTile()
	{
		if( IsWalkableGridTile() == false )
		{
			return false;
		}
		
		if( maOwnedTile[(int)OwnedSlot.GameTile] != null )
		{
			return false; // occupied by game tile
		}

		return true;
	}
	
	public bool IsSpawnerGridTile( StarterType spawnerType = StarterType.EnemySpawner )
	{
		return mDescInitial.mStartsWith == spawnerType;
	}
	
	public bool IsBlockedWalkableGridTile()
	{
		return WalkableGridTileBlockedBy() != null;
	}
	
	// returns the tile that is blocking or null if not blocked
	public GameTile WalkableGridTileBlockedBy()
	{
		if( IsWalkableGridTile() )
		{
			// Do lock first - chains are visible over slate overlay.
			if( IsLocked() )
			{
				return GetOwnedTileBySlot( OwnedSlot.Overlay );
			}
			else if( IsBuried() )
			{
				return GetOwnedTileBySlot( OwnedSlot.Underlay );
			}
			
			// check if there's a blocking gameTile occupying the node
			GameTile blockingGameTile = GetOwnedGameTile();
			if( blockingGameTile != null )
			{
				// Only barrier props block; any other occupying game tile leaves the cell
				// passable.
				if( blockingGameTile.IsBarrierPropTile() )
				{
					return blockingGameTile;
				}
			}
		}
		return null;
	}
	
	public bool IsSolidEdgeGridTile()
	{
		return mTileType == Type.GridEdgeSolid;
	}
	
	public override bool IsDestructible()
	{
		// Every walkable or playable grid tile is destructible regardless of its contents.
		if( IsWalkableGridTile() ||
			IsPlayableGridTile() ) { return true; }
		
		if( IsEnemyContactMatchable() ) { return true; }
		
		return base.IsDestructible();
	}
	
	public override bool IsColumnBlocker()
	{
		return IsSolidEdgeGridTile();
	}
	
	public override bool IsChained( bool ignoreDespawningChains = false )
	{
		GameTile overlayTile = GetOwnedTileBySlot( OwnedSlot.Overlay );
		if( overlayTile != null )
		{
			// A single-HP chain that is already matched is about to disappear, so callers can
			// choose to treat it as gone.
			if( ignoreDespawningChains == true && overlayTile.mTileType == Type.PropChains_1 && overlayTile.IsMatched() == true ) { return false; }
			return overlayTile.IsChainPropTile();
		}
		return false;
	}
	
	public override bool IsLocked()
	{
		GameTile overlayTile = GetOwnedTileBySlot( OwnedSlot.Overlay );
		if( overlayTile != null )
		{
			return overlayTile.IsLockPropTile();
		}
		return false;
	}

	public override bool IsBuried()
	{
		GameTile tile = GetOwnedTileBySlot( OwnedSlot.Underlay );
		if( tile != null )
		{
			return tile.IsSlatePropTile() || tile.IsGoalSlatePropTile();
		}
		return false;
	}

	public override string ToString()
	{
		return string.Format( "GridTile@[{0}, {1}]", mGPos.mCol, mGPos.mRow );
	}
	
	public override void OnChangedType()
	{
		mVFXGroupFilter = GameCollectionVFX.GroupFilter.GridTiles;
		
		// waypoint types are OK, but not these types
		if( IsTypeWalkable( mDescInitial.mBehavior ) )
		{
			mTileMatchType = MatchType.Matches_EnemyInContact;
		}
		
		GameControl.GameVFX().DetachAllVFX( this );
		GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Spawned );
	}// OnChangedType()
	
	public override void OnTileRevealed()
	{
		GameControl.Board().OnTileEffectEvent(this, GameCollectionVFX.TileEffect.Reveal );
	}

	public void OnGridTileBecameVisibleSpawnOwnedTiles()
	{
		SpawnOwnedTileBySlot( OwnedSlot.GameTile );
		SpawnOwnedTileBySlot( OwnedSlot.PowerupDropped ); 	// must be spawned before overlay
		SpawnOwnedTileBySlot( OwnedSlot.Underlay );
		SpawnOwnedTileBySlot( OwnedSlot.Overlay );
	}

	// When a buried grid tile revealed, we override the current game tile behavior to simplify the process. 
	// Why? We want to spawn the buried game tile by itself, rather than any brought with us...
	public void OnBuriedGridTileBecameVisibleSpawnOwnedTiles()
	{	
		switch( this.mDescCurrent.mStartsWith )
		{
		    case GridTile.StarterType.RandomBasicTile:
		    {
		        SpawnOwnedTileBySlot( OwnedSlot.GameTile );
		        break;
		    }
						    
		    case GridTile.StarterType.SpecificBasicTile:
		    {
		        SpawnOwnedTileBySlot( OwnedSlot.GameTile );
		        break;
		    }

		    default:
		    {
		        // Any starter other than a basic tile, such as an enemy, prop or powerup, is
		        // replaced by a random basic tile, and PowerupDropped is not spawned on this path.
		        this.mDescCurrent.mStartsWith = GridTile.StarterType.RandomBasicTile;
				this.mDescCurrent.mStarterGameTileID = GameControl.Board().GetFilteredRandomGameTileSetID( mGPos );
        		
        		SpawnOwnedTileBySlot( OwnedSlot.GameTile );
		        break;
		    }
		}
		
		SpawnOwnedTileBySlot( OwnedSlot.Underlay );
		SpawnOwnedTileBySlot( OwnedSlot.Overlay );
		
		// Preserve the current descriptor to ensure that we don't start spawning new tiles nearby...
		UpdateCurrentDesc();
	}
	
	public void OnGridTileBecameInvisibleDespawnOwnedTiles()
	{
		// altering target
		GameTile tile = null;
		for( int slot=0; slot<(int)OwnedSlot.COUNT; ++slot )
		{
			OwnedSlot ownedSlot = (OwnedSlot)slot;
			tile = GetOwnedTileBySlot( ownedSlot );
			if( tile != null )
			{
				// Disowned before release so a pooled tile never keeps a parent grid tile.
				DisownTile( ownedSlot );
				GameControl.Board().ReleasePooledGameTile( tile );
			}
		}
	} // OnGridTileBecameInvisibleDespawnOwnedTiles

	public void OnGridTileBecameVisibleSpawnAssignedEnemies( bool initializing = false )
	{
		if( mDescCurrent.HasEnemy() )
		{
			// An existing enemy is removed first so a reveal never leaves two actors assigned to
			// this cell.
			if( assignedEnemy != null )
			{
				GameControl.ZoneManager().RemoveActor( assignedEnemy );
			}
			Actor newActor = GameControl.ZoneManager().SpawnActor( Actor.Type.Enemy, this );
			// While initializing, the spawned actor keeps its own health and action points.
			if( initializing == false && newActor != null )
			{
				// SpawnActor() will only explicitly set values when descriptor is -1
				if( mDescCurrent.mStarterEnemyHealth == -1 )
				{
					 mDescCurrent.mStarterEnemyHealth = newActor.currentHealth;
				}
				else
				{
					newActor.currentHealth = mDescCurrent.mStarterEnemyHealth;
				}
				newActor.currentActionPoints = mDescCurrent.mStarterEnemyActionPoints;
			}
		}
	}

	public void OnGridTileBecameInvisibleDespawnAssignedEnemies()
	{
		// removing our owned enemy
		if( assignedEnemy != null )
		{
			GameControl.ZoneManager().RemoveActor( assignedEnemy );
		}
	}
	
	public void OnGridTileExcavated()
	{
		// spawn from current descriptor, then change to intial descriptors
		OnGridTileExcavatedSpawnOwnedTiles();
		OnGridTileBecameVisibleSpawnAssignedEnemies();
	}

	public void OnGridTileExcavatedSpawnOwnedTiles()
	{
		// make sure current desc is up to date
		UpdateCurrentDesc();
		
		// preserve slate over/under descriptors
		GridTile.UnderlayType slateUnder = GridTile.UnderlayType.NoUnderlay;
		GridTile.OverlayType slateOver = this.mDescCurrent.mOverlay;
		
		// so we can spawn with new settings
		ResetCurrentDesc( false );
		
		// new desc might be a specific tile type (as deterministic objective or initial tiles), preserve those, 
		// others always generate random basic tiles right away
		if( mDescCurrent.mStartsWith == StarterType.SpecificBasicTile )
		{
			mDescCurrent.mStartsWith = StarterType.Empty;
			mDescCurrent.mStartsWithHashCode = 0;
			mDescCurrent.mStarterGameTileID = TileSet.ID.INVALID;
		}
		
		mDescCurrent.mUnderlay = slateUnder;
		mDescCurrent.mOverlay = slateOver;

		// Only the game tile and powerup are spawned here; underlay and overlay are not respawned.
		SpawnOwnedTileBySlot( OwnedSlot.GameTile );
		SpawnOwnedTileBySlot( OwnedSlot.PowerupDropped ); 	// must be spawned before overlay
		
		// there may still be a slate replacing the new overlay, having game tiles reveal isn't great, but will do for now
		GameTile tile = GetOwnedTileBySlot( OwnedSlot.GameTile );
		if( tile != null ) { tile.OnTileRevealed(); }
		
		tile = GetOwnedTileBySlot( OwnedSlot.PropStatic );
		if( tile != null ) { tile.OnTileRevealed(); }		
		
		tile = GetOwnedTileBySlot( OwnedSlot.PowerupDropped );
		if( tile != null ) { tile.OnTileRevealed(); }
	}
	
	public void OnGridTileUnlocked()
	{
		if( IsNodeHibernated() == false )
		{
			// Only a live node has an overlay tile to despawn.
			GameTile overlayTile = GetOwnedTileBySlot( OwnedSlot.Overlay );
			if( overlayTile != null )
			{
				overlayTile.AutoDespawn( Tile.MotionType.Unspecified );
			}
		}
		else
		{
			// A hibernated node has no overlay tile, so clearing the descriptor stops the lock
			// respawning on wake.
			ResetCurrentDescBySlot( OwnedSlot.Overlay );
		}
	}
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
	}// start
	
	
	
	#region Internal Support Methods
	
	protected OwnedSlot DeduceSlotForGameTile( GameTile tile )
	{
		OwnedSlot slot = OwnedSlot.GameTile;
		
		// The checks run in priority order, so a tile that is both an underlay and something else
		// goes to Underlay.
		if( tile.IsUnderlayTile() ) { slot = OwnedSlot.Underlay; }
		else if( tile.IsOverlayTile() ) { slot = OwnedSlot.Overlay; }
		else if( tile.IsOverlayToolTile() ) { slot = OwnedSlot.OverlayTool; }
		else if( tile.IsPowerupTile() ) { slot = OwnedSlot.PowerupDropped; }
		else if( tile.IsPropTile() && !tile.IsDirectlyMatchable() && !tile.IsIndirectlyMatchable() )
		{
			// ineligible for a match and currently not dynamically interactive
			slot = OwnedSlot.PropStatic;
		}
		
		return slot;
	}
	#endregion
} // GridTile
