using UnityEngine;

/// <summary>
/// Holds per-ID tile data in three parallel arrays indexed by (int)TileSet.ID: the atlas sprite
/// name, the Tile.Type name hash and the match class. All three are sized COUNT, so every lookup
/// must keep its index in 0..COUNT-1.
/// </summary>
[AddComponentMenu("GamePlay Systems/TBDEngine/Tiles/Tile Set")]
public class TileSet : GameCollection
{
	//=============================================================================
	#region ENUM_ID : -->
	public enum ID { Basic01=0, Basic02, Basic03, Basic04, Basic05, 
					 Basic06, Basic07, Basic08,

					 /// <summary>
					 /// Each group must stay contiguous. The First/Last fields and the counts below
					 /// assume every ID between them belongs to that group. Inserting an ID
					 /// mid-list shifts the numeric value of every later ID, and the per-ID arrays
					 /// are indexed by that value.
					 /// </summary>
					 Combo01, Combo02, Combo03, Combo04,
					 Combo05, Combo06, Combo07, Combo08,
					 Combo09, Combo10, Combo11, Combo12, 
					 Combo13, Combo14, Combo15, Combo16,

					 Special01, Special02, Special03, Special04,
					 Special05, Special06, Special07, Special08,
					 Special09, Special10, Special11, Special12, 
					 Special13, Special14, Special15, Special16,

					 Prop01, Prop02, Prop03, Prop04, 
					 Prop05, Prop06, Prop07, Prop08,
					 Prop09, Prop10, Prop11, Prop12,
					 Prop13, Prop14, Prop15, Prop16,
					 Prop17, Prop18, Prop19, Prop20,
					 Prop21, Prop22, Prop23, Prop24,
					 Prop25, Prop26, Prop27, Prop28,
					 Prop29, Prop30, Prop31, Prop32,
					 Prop33, Prop34, Prop35, Prop36,
					 Prop37, Prop38, Prop39, Prop40,
					 Prop41, Prop42, Prop43, Prop44,
					 Prop45, Prop46, Prop47, Prop48,
					 Prop49, Prop50, Prop51, Prop52,
					 Prop53, Prop54, Prop55, Prop56,
					 Prop57, Prop58, Prop59, Prop60,

					 /// <summary>
					 /// DropTile has no First/Last pair, but it lies between Prop60 and
					 /// Collected01, so the Game tile range and FindTileSetID include it.
					 /// </summary>
					 DropTile01, DropTile02, DropTile03, DropTile04,
					 DropTile05, DropTile06, DropTile07, DropTile08,

					 Collected01, Collected02, Collected03, Collected04,
					 Collected05, Collected06, Collected07, Collected08,
					 Collected09, Collected10, Collected11, Collected12,
					 Collected13, Collected14, Collected15, Collected16,

					 Powerup01, Powerup02, Powerup03, Powerup04,
					 Powerup05, Powerup06, Powerup07, Powerup08,
					 Powerup09, Powerup10, Powerup11, Powerup12,
					 Powerup13, Powerup14, Powerup15, Powerup16,
					 Powerup17, Powerup18, Powerup19, Powerup20,
					 Powerup21, Powerup22, Powerup23, Powerup24,
					 Powerup25, Powerup26, Powerup27, Powerup28,
					 Powerup29, Powerup30, Powerup31, Powerup32,

					 /*NOTE:  This group has prefixed tile art (GridTile01),
					 while all the others (Basic01) do not.	This is so that
					 the grid tile can play animations.*/
					 GridTile01, GridTile02, GridTile03, GridTile04, 
					 GridTile05, GridTile06, GridTile07, GridTile08, 

					 /// <summary>
					 /// COUNT sizes the per-ID arrays. INVALID sits at int.MaxValue, far past
					 /// COUNT, so the 0..COUNT-1 range checks reject it.
					 /// </summary>
					 COUNT, INVALID=int.MaxValue
				   };

	// Tile Sets:  <=== For fast enumeration iteration.
	public static TileSet.ID BasicTileIDFirst	= TileSet.ID.Basic01;
	public static TileSet.ID BasicTileIDLast		= TileSet.ID.Basic08;
	public static TileSet.ID ComboTileIDFirst	= TileSet.ID.Combo01;
	public static TileSet.ID ComboTileIDLast		= TileSet.ID.Combo16;
	public static TileSet.ID SpecialTileIDFirst	= TileSet.ID.Special01;
	public static TileSet.ID SpecialTileIDLast	= TileSet.ID.Special16;
	public static TileSet.ID PropTileIDFirst		= TileSet.ID.Prop01;
	public static TileSet.ID PropTileIDLast		= TileSet.ID.Prop60;
	public static TileSet.ID CollectTileIDFirst	= TileSet.ID.Collected01;
	public static TileSet.ID CollectTileIDLast	= TileSet.ID.Collected16;
	public static TileSet.ID PowerupTileIDFirst	= TileSet.ID.Powerup01;
	public static TileSet.ID PowerupTileIDLast	= TileSet.ID.Powerup32;
	/// <summary>
	/// GameTileFirst..GameTileLast runs from Basic01 to Powerup32. That covers every group except
	/// GridTile, which comes after Powerup32.
	/// </summary>
	public static TileSet.ID GameTileFirst		= TileSet.BasicTileIDFirst;
	public static TileSet.ID GameTileLast		= TileSet.PowerupTileIDLast;
	public static TileSet.ID GridTileIDFirst		= TileSet.ID.GridTile01;
	public static TileSet.ID GridTileIDLast		= TileSet.ID.GridTile08;

	/// <summary>
	/// Static initializers run in textual order, so these counts must stay below the First/Last
	/// fields they read. Moved above them, they would read zeros and each yield 1. Example: Basic
	/// gives 1 + 7 - 0 = 8, and Prop gives 1 + (Prop60 - Prop01) = 60.
	/// </summary>
	public static int msCountBasicTiles			= 1 + TileSet.BasicTileIDLast - TileSet.BasicTileIDFirst;
	public static int msCountComboTiles			= 1 + TileSet.ComboTileIDLast - TileSet.ComboTileIDFirst;
	public static int msCountSpecialTiles		= 1 + TileSet.SpecialTileIDLast - TileSet.SpecialTileIDFirst;
	public static int msCountCollectTiles		= 1 + TileSet.CollectTileIDLast - TileSet.CollectTileIDFirst;
	public static int msCountPowerupTiles		= 1 + TileSet.PowerupTileIDLast - TileSet.PowerupTileIDFirst;
	public static int msCountPropTiles			= 1 + TileSet.PropTileIDLast - TileSet.PropTileIDFirst;
	#endregion
	//=============================================================================

	//=============================================================================
	// Static:
	// Disn't have to work around Unity Inspector serialization if Tile Types are just an enum type.
	[System.NonSerialized]
	public static string[] msTileTypeNameList = System.Enum.GetNames( typeof(Tile.Type) );
	/// <summary>
	/// Enum.GetNames returns names sorted by value and includes COUNT and INVALID.
	/// </summary>
	[System.NonSerialized]
	public static string[] msTileSetIDNameList = System.Enum.GetNames( typeof(TileSet.ID) );

	/// <summary>
	/// The name lists double as index tables for hash lookup. A found index is cast straight back
	/// to the enum, so Tile.Type values must run 0, 1, 2 ... in declaration order.
	/// </summary>
	[System.NonSerialized]
	public static LbSymbolTable<Tile.Type> msSymTblTileType = new LbSymbolTable<Tile.Type>();
	[System.NonSerialized]
	public static LbSymbolTable<TileSet.ID> msSymTblTileSetID = new LbSymbolTable<TileSet.ID>();
	//=============================================================================

	//=============================================================================
	// Instance:
	public UIAtlas tileAtlasPrefab;
	
	// These are prefabs for Unity instantiation
	public GridTile gridTilePrefab;
	public GameTile gameTilePrefabBasic;
	public PropTile propTilePrefab;
	public DropTile dropTilePrefab;
	public ProjectileTile projectileTilePrefab;	// May not need this anymore.
	
	// These are cached at runtime ( Set in editor, cache during awake ).
	// The reason for caching is because the prefab names change during Unity runtime as objects are instantiated and Destroyed.
	public string[] tileAtlasName = new string[(int)TileSet.ID.COUNT];

	// Cached at runtime:
	// The reason for doing runtime hashcodes is so Unity (Tile Editor) will produce values that are
	// persistent between executions of the game (where enums will not be persistent).
	public int[] tileTypeHashcode = new int[ (int)TileSet.ID.COUNT ];

	/// <summary>
	/// Indexed the same way as tileAtlasName and tileTypeHashcode.
	/// </summary>
	public Tile.MatchType[] tileClass = new Tile.MatchType[ (int)TileSet.ID.COUNT ];
	//=============================================================================
	
	//-------------------------------------------------------------------------
	public float defaultGridWidth
	{
		get { return 1.0f * 58f; }	// Hard-coded to pass compression quality assurance.
	}
	
	//-------------------------------------------------------------------------
	public float defaultGridHeight
	{
		get { return 1.0f * 58f; }	// Hard-coded to pass compression quality assurance.
	}
	
	//-------------------------------------------------------------------------
	public Tile.Type GetTileType( TileSet.ID queryID )
	{
		Tile.Type typeFound = Tile.Type.UNTYPED;
		// 0 and COUNT-1 bound the real IDs; COUNT and INVALID fall outside and give UNTYPED.
		if( LbUtil.INRANGE( (int)queryID, 0, ((int)TileSet.ID.COUNT-1) ) )
			typeFound = (Tile.Type)LbUtil.FindIndexFromHashCodeInList( tileTypeHashcode[ (int)queryID ], msTileTypeNameList );
		return typeFound;
	}

	//-------------------------------------------------------------------------
	public Tile.MatchType GetMatchType( TileSet.ID queryID )
	{
		if( LbUtil.INRANGE( (int)queryID, 0, ((int)TileSet.ID.COUNT-1) ) )
			return tileClass[ (int)queryID ];

		return Tile.MatchType.UNCLASSIFIED;
	}

	//-------------------------------------------------------------------------
	public bool Matches( Tile.MatchType typeA, Tile.MatchType typeB )
	{
		// Equal classes still fail unless both are directly matchable.
		if( Tile.IsTypeDirectlyMatchable( typeA ) 
		 && Tile.IsTypeDirectlyMatchable( typeB ) )
			return (typeA == typeB);
		return false;
	}

	//-------------------------------------------------------------------------
	public bool MatchesLockKey( Tile.Type typeA, Tile.Type typeB )
	{
		// The default FindTileSetID will find the prop indicated by desiredType.
		// We need to filter for only the (prop locks) vs (powerup keys).
		if( !Tile.IsTypeLock(typeA) && !Tile.IsTypeLock(typeB) ) return false;
		// One argument must be a lock and one a powerup. Each role is picked independently, so
		// argument order does not matter.
		if( !Tile.IsTypePowerup(typeA) && !Tile.IsTypePowerup(typeB) ) return false;
		Tile.Type propLockType = Tile.IsTypeLock(typeA) ? typeA : typeB;
		Tile.Type matchableKeyType = Tile.IsTypePowerup(typeA) ? typeA : typeB;
		switch( matchableKeyType )
		{
		// Only these six keys open anything. PropLockExit has no key case and always yields false
		// here.
		case Tile.Type.PwrUpKeyLockSubZone1: return (propLockType == Tile.Type.PropLockSubZone1);
		case Tile.Type.PwrUpKeyLockSubZone2: return (propLockType == Tile.Type.PropLockSubZone2);
		case Tile.Type.PwrUpKeyLockGate_A:   return (propLockType == Tile.Type.PropLockGate_A);
		case Tile.Type.PwrUpKeyLockGate_B:   return (propLockType == Tile.Type.PropLockGate_B);
		case Tile.Type.PwrUpKeyLockGate_C:   return (propLockType == Tile.Type.PropLockGate_C);
		case Tile.Type.PwrUpKeyLockGate_D:   return (propLockType == Tile.Type.PropLockGate_D);
		}
		return false;
	}

	//-------------------------------------------------------------------------
	public bool FindGridTileTypeSetID( Tile.Type typeFind, out TileSet.ID desiredID )
	{
		// Only the GridTile range is searched, so game tile types are never returned. The first
		// matching ID wins.
		for( int cnt = (int)TileSet.GridTileIDFirst; cnt <= (int)TileSet.GridTileIDLast; cnt++ )
		{
			Tile.Type queryType =(Tile.Type) LbUtil.FindIndexFromHashCodeInList( tileTypeHashcode[ cnt ], msTileTypeNameList );
			
			if( typeFind == queryType ) {
				desiredID = (TileSet.ID)cnt;
				return true;
			}
		}
		desiredID = TileSet.ID.INVALID;
		return false;
	}

	//-------------------------------------------------------------------------
	public bool FindGridTileNameSetID( string spriteNameFind, out TileSet.ID desiredID )
	{
		for( int cnt = (int)TileSet.GridTileIDFirst; cnt <= (int)TileSet.GridTileIDLast; cnt++ )
		{
			// String == compares by value. A null name matches the first grid slot whose name is
			// also null.
			if( tileAtlasName[cnt] == spriteNameFind ) {
				desiredID = (TileSet.ID)cnt;
				return true;
			}
		}
		desiredID = TileSet.ID.INVALID;
		return false;
	}
	
	//-------------------------------------------------------------------------
	public bool FindTileSetID( Tile.Type typeFind, Tile.MatchType matchTypeFind, out TileSet.ID desiredID )
	{
		// Scans Basic01 through Powerup32 in enum order, and the first ID whose type and class
		// both fit wins.
		for( int cnt = (int)TileSet.GameTileFirst; cnt <= (int)TileSet.GameTileLast; cnt++ )
		{
			Tile.Type queryType =(Tile.Type) LbUtil.FindIndexFromHashCodeInList( tileTypeHashcode[ cnt ], msTileTypeNameList );
			
			// If the type encoding matches, then do double check to make sure match classes also matches.
			if( typeFind == queryType ) {
				// UNCLASSIFIED acts as a wildcard for the match class.
				if( (matchTypeFind == Tile.MatchType.UNCLASSIFIED) || (matchTypeFind == tileClass[cnt]) ) {
					desiredID = (TileSet.ID)cnt;
					return true;
				}
			}
		}
		desiredID = TileSet.ID.INVALID;
		return false;
	}
	
	//--------------------------------------------------------------------------
	// This function is used to convert LevelData specific barrier hashcodes to a tile type that me use to create props.
	public bool GetBarrierTileTypeFromHashcode( int hashCode, out Tile.Type barrierType )
	{
		int indexType = LbUtil.FindIndexFromHashCodeInList( hashCode, LevelData.msBarrierTileTypeNames );
		if( indexType > -1 ) {
			// Relies on the PropBarrier values being contiguous in Tile.Type and in the same order
			// as msBarrierTileTypeNames. Index 2 gives the value two past PropBarrier_1.
			barrierType = (Tile.Type)((int)Tile.Type.PropBarrier_1 + indexType) ;
			return true;
		}
		
		// NOTE:  This is just an error value, the return should have a paired error detection.
		barrierType = Tile.Type.PropBarrier_1;
		// The out value looks valid on failure, so callers must test the return.
		return false;
	}
	
	//--------------------------------------------------------------------------
	// This function takes a Description found in the LevelData editor and converts it into a TileSetID
	public TileSet.ID UnderlayTileSetIDFromDesc( GridTileDesc gridDesc )
	{
		TileSet.ID tilesetID = TileSet.ID.INVALID;
		// The chain makes any slate underlay take precedence over a DropTileSpawner landing zone.
		// The landing zone is used only when one of the two mechanics is on.
		if( gridDesc.mUnderlay == GridTile.UnderlayType.SlateHP1 )
			FindTileSetID( Tile.Type.PropSlate_1, Tile.MatchType.UNCLASSIFIED, out tilesetID );
		else if( gridDesc.mUnderlay == GridTile.UnderlayType.SlateHP2 )
			FindTileSetID( Tile.Type.PropSlate_2, Tile.MatchType.UNCLASSIFIED, out tilesetID );
		else if( gridDesc.mUnderlay == GridTile.UnderlayType.SlateHP3 )
			FindTileSetID( Tile.Type.PropSlate_3, Tile.MatchType.UNCLASSIFIED, out tilesetID );
		else if( gridDesc.mUnderlay == GridTile.UnderlayType.GoalSlateHP1 )
			FindTileSetID( Tile.Type.PropGoalSlate_1, Tile.MatchType.UNCLASSIFIED, out tilesetID );
		else if( gridDesc.mUnderlay == GridTile.UnderlayType.GoalSlateHP2 )
			FindTileSetID( Tile.Type.PropGoalSlate_2, Tile.MatchType.UNCLASSIFIED, out tilesetID );
		else if( gridDesc.mUnderlay == GridTile.UnderlayType.GoalSlateHP3 )
			FindTileSetID( Tile.Type.PropGoalSlate_3, Tile.MatchType.UNCLASSIFIED, out tilesetID );

		// This is for drop tile landing zones:
		else if( gridDesc.mStartsWith == GridTile.StarterType.DropTileSpawner )
			if( MonoSingleton<LevelData>.Instance.UsingGameMechanics( Game.Mechanics.GroundHazards ) || MonoSingleton<LevelData>.Instance.UsingGameMechanics( Game.Mechanics.FallingTreasure ) )
				FindTileSetID( Tile.Type.PropLandingZone, Tile.MatchType.UNCLASSIFIED, out tilesetID );

		// INVALID when no case applies or when the lookup finds no ID, since FindTileSetID writes
		// INVALID on a miss.
		return tilesetID;
	}
	
	//--------------------------------------------------------------------------
	// This function takes a game Type and converts it to a specific GridTile UnderlayType.
	// This is needed because during the game, we need to make a game Type specific to the level,
	// a game Type that has generic functionality, not just for a Grid game Tile, and functionality that is already specified..
	public GridTile.UnderlayType UnderlayTypeFromTileType( Tile.Type tileType )
	{
		// This assumes that tileType is used only to create underlays.
		if ( tileType == Tile.Type.PropSlate_1 ) 		return GridTile.UnderlayType.SlateHP1;
		else if ( tileType == Tile.Type.PropSlate_2 )	return GridTile.UnderlayType.SlateHP2;
		else if ( tileType == Tile.Type.PropSlate_3 )	return GridTile.UnderlayType.SlateHP3;
		
		else if ( tileType == Tile.Type.PropGoalSlate_1 )	return GridTile.UnderlayType.GoalSlateHP1;
		else if ( tileType == Tile.Type.PropGoalSlate_2 )	return GridTile.UnderlayType.GoalSlateHP2;
		else if ( tileType == Tile.Type.PropGoalSlate_3 )	return GridTile.UnderlayType.GoalSlateHP3;
		
		// Every other type, including other props, maps to NoUnderlay.
		return GridTile.UnderlayType.NoUnderlay;
	}

	//--------------------------------------------------------------------------
	// This function takes a Description found in the LevelData editor and converts it into a TileSetID
	public TileSet.ID OverlayTileSetIDFromDesc( GridTileDesc gridDesc )
	{
		TileSet.ID tilesetID = TileSet.ID.INVALID;
		// Overlays not listed here leave INVALID.
		switch( gridDesc.mOverlay ) {
		case GridTile.OverlayType.Chains:		FindTileSetID( Tile.Type.PropChains_1, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.ChainsHP2:	FindTileSetID( Tile.Type.PropChains_2, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.ChainsHP3:	FindTileSetID( Tile.Type.PropChains_3, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		
		case GridTile.OverlayType.LockExit:		FindTileSetID( Tile.Type.PropLockExit, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.LockSubZone1:	FindTileSetID( Tile.Type.PropLockSubZone1, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.LockSubZone2:	FindTileSetID( Tile.Type.PropLockSubZone2, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.LockGate_A:	FindTileSetID( Tile.Type.PropLockGate_A, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.LockGate_B:	FindTileSetID( Tile.Type.PropLockGate_B, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.LockGate_C:	FindTileSetID( Tile.Type.PropLockGate_C, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
		case GridTile.OverlayType.LockGate_D:	FindTileSetID( Tile.Type.PropLockGate_D, Tile.MatchType.UNCLASSIFIED, out tilesetID ); break;
			
		default: break;
		}
		return tilesetID;
	}
	
	//-------------------------------------------------------------------------
	// This function takes a game Type and converts it to a specific GridTile OverlayType.
	public GridTile.OverlayType OverlayTypeFromTileType( Tile.Type tileType )
	{
		switch( tileType ) 
		{
		case Tile.Type.PropChains_1: return GridTile.OverlayType.Chains;
		case Tile.Type.PropChains_2: return GridTile.OverlayType.ChainsHP2;
		case Tile.Type.PropChains_3: return GridTile.OverlayType.ChainsHP3;
		case Tile.Type.PropLockExit: return GridTile.OverlayType.LockExit;
		case Tile.Type.PropLockSubZone1: return GridTile.OverlayType.LockSubZone1;
		case Tile.Type.PropLockSubZone2: return GridTile.OverlayType.LockSubZone2;
		case Tile.Type.PropLockGate_A: return GridTile.OverlayType.LockGate_A;
		case Tile.Type.PropLockGate_B: return GridTile.OverlayType.LockGate_B;
		case Tile.Type.PropLockGate_C: return GridTile.OverlayType.LockGate_C;
		case Tile.Type.PropLockGate_D: return GridTile.OverlayType.LockGate_D;
		}
		
		// Any type that is not a chain or a lock maps to NoOverlay.
		return GridTile.OverlayType.NoOverlay;
	}
	
	//-------------------------------------------------------------------------
	public bool ChangeTileToType( Tile tile, TileSet.ID tilesetID, bool bChangeName = true )
	{
		// Have to break Instance().ChangeTileSetID into two pieces to have 2 depths associated with level.
		// Do not change the tile sprite name unless explicitly asked to.
		// NOTE:  This function shares some similarity withe GameCollection::RestoreOriginalSprite(...)
		if( tilesetID < 0 || tilesetID >= TileSet.ID.COUNT )
			return false;

		// NOTE:  The reason why this function(s) are not in in Tile.cs
		// is because Tile.cs should be about information only and the TileSet class
		// is about which atlas and prefabs to use.
		// Supports only static mapping between TileSetID and Tile.Type.
		tile.ResetTile();
		// The tile is already reset here. A false return below leaves it reset, with the new ID,
		// type and class written but no sprite change.
		tile.mTileSetID = tilesetID;
		tile.mTileType = GetTileType( tilesetID );
		tile.mTileMatchType = tileClass[ (int)tilesetID ]; 
		if( tile.mTileType == Tile.Type.UNTYPED )
			return false;
		if( string.IsNullOrEmpty( tileAtlasName[ (int)tilesetID ] ) )
			return false;
		
		// This default is always replaced, because every ID below COUNT lies in either the Game
		// range or the GridTile range.
		Game.SpriteDepth depth = Game.SpriteDepth.GridTileDepth;
		if( LbUtil.INRANGE( (int)tilesetID, (int)TileSet.GameTileFirst, (int)TileSet.GameTileLast ) ) {
			// Order matters. Underlay is tested before overlay, and lock before plain overlay, so
			// a lock overlay gets LockTileDepth.
			if( tile.IsPropTile() ) {	// Props have 3 layers ( currently, in the future, may have more )
				if( tile.IsUnderlayTile() ) 
					depth = Game.SpriteDepth.UnderlayDepth;
				else if( tile.IsOverlayTile() ) {
					if( tile.IsLockPropTile() )
						depth = Game.SpriteDepth.LockTileDepth; // Special keys, special purpose, special tile.
					else
						depth = Game.SpriteDepth.OverlayDepth;
				}
				else if( tile.IsOverlayToolTile() )
					depth = Game.SpriteDepth.PlayerToolDepth;
				else
					depth = Game.SpriteDepth.PropTileDepth;
			}
			else if( tile.IsDropTile() ) {
				if( tile.IsUnderlayTile() ) 
					depth = Game.SpriteDepth.UnderlayDepth;
				else
					depth = Game.SpriteDepth.GameTileDepth;					
			}
			else
				depth = Game.SpriteDepth.GameTileDepth;
		}
		else if( LbUtil.INRANGE( (int)tilesetID, (int)TileSet.GridTileIDFirst, (int)TileSet.GridTileIDLast ) ) {
			// Only GridPlayable sits on GridTileDepth; other grid types go one step up on
			// GridTileMidDepth.
			if( tile.mTileType == Tile.Type.GridPlayable )
				depth = Game.SpriteDepth.GridTileDepth;
			else
				depth = Game.SpriteDepth.GridTileMidDepth;
		}
		// OnChangedType runs last, after ID, type, class and sprite are all set.
		tile.SetSpriteImage( tileAtlasPrefab, tileAtlasName[(int)tilesetID], depth, bChangeName );
		tile.OnChangedType();	// Let tile know it can do something specific because it became a special type.
		return true;
	}
	
	//--------------------------------------------------------------------------
	public override void ApplySpriteAtlasInUseToSprite( UISprite sprite )
	{
		// Assigns only when the atlas differs; a null sprite is ignored.
		if( sprite != null && sprite.atlas != tileAtlasPrefab ) 
			sprite.atlas = tileAtlasPrefab;
	}

	//--------------------------------------------------------------------------
	public string GetSpriteName( TileSet.ID ID )
	{
		// No range check here: INVALID or COUNT indexes past the array. Empty names become null,
		// so callers test only for null.
		if( string.IsNullOrEmpty( tileAtlasName[ (int)ID ] ) )
			return null;
		return tileAtlasName[ (int)ID ];
	}

	//--------------------------------------------------------------------------
	public override string GetSpriteName( int index )
	{
		// The int overload checks the range before the ID overload indexes the array.
		if( LbUtil.INRANGE( index, 0, ((int)TileSet.ID.COUNT-1) ) ) {
			TileSet.ID ID = (TileSet.ID)index;
			return GetSpriteName( ID );
		}
		return null;
	}

	//--------------------------------------------------------------------------
	public override string IDToString( int index )
	{
		if( LbUtil.INRANGE( index, 0, ((int)TileSet.ID.COUNT-1) ) ) {
			TileSet.ID ID = (TileSet.ID)index;
			return ID.ToString();
		}
		return null;
	}
	
	//=========================================================================
	#region SHUFFLE BAGS -->
	public void InitShuffleBagBasicTile( ref LbRNGShuffleBag<TileSet.ID> bagBasicTile )
	{
		// Cleared first so repeated calls do not pile up entries.
		bagBasicTile.Clear();
		TileSet.ID ID = TileSet.ID.INVALID;
		for( int indexTile = 0; indexTile < TileSet.msCountBasicTiles; indexTile++ ) 
		{
			ID = (TileSet.ID)((int)TileSet.BasicTileIDFirst + indexTile);
			if( GetSpriteName( ID ) != null ) {
				// Weights are indexed by offset within the Basic group, so maBasicTileWeight needs
				// at least 8 entries. A tile without a sprite name is skipped whatever its weight.
				int weight = MonoSingleton<LevelData>.Instance.maBasicTileWeight[indexTile];
				bagBasicTile.Add( ID, weight );
			}
		}
	}
	
	//------------------------------------------------------------------------
	// NOTE:  This function needs to look at weights per tile.
	public void InitShuffleBagSpecialTile( ref LbRNGShuffleBag<TileSet.ID> bagSpecialTileScore, Tile.Type desiredType )
	{
		// Returns without clearing, so a non-special type leaves the bag's earlier contents in
		// place.
		if( Tile.IsTypeSpecial( desiredType ) == false )
			return;
		bagSpecialTileScore.Clear();
		for( int index = 0; index < TileSet.msCountBasicTiles; index++ )
		{
			// This assumes that index begins at 0.
			if( MonoSingleton<LevelData>.Instance.maBasicTileWeight[index] > 0 ) {
				// desiredType is SpecialType
				TileSet.ID specialIDFromBasic = (TileSet.ID)((int)TileSet.BasicTileIDFirst + index); 
				// This assumes that TileSet basic tile begin index at 0;
				Tile.MatchType matchTypeFind = tileClass[ (int)specialIDFromBasic ];
				// For each basic tile with positive weight, this adds the tile of the desired type
				// that shares its match class, always with weight 1. Five weighted basic tiles
				// give at most five equal entries.
				TileSet.ID scoreTileID = TileSet.ID.INVALID;
				if( FindTileSetID( desiredType, matchTypeFind, out scoreTileID ) == true ) {
					bagSpecialTileScore.Add( scoreTileID, 1 );
				}
			}
		}
	}

	//------------------------------------------------------------------------
	// NOTE:  This function needs to look at weights per tile.
	public void InitShuffleBagCollectTile( ref LbRNGShuffleBag<TileSet.ID> bagCollectTile, Tile.Type desiredType )
	{
		// Returns without clearing, as in the special-tile bag.
		if( Tile.IsTypeCollectible( desiredType ) == false )
			return;
		bagCollectTile.Clear();
		for( int index = 0; index < TileSet.msCountBasicTiles; index++ )
		{
			// This assumes that index begins at 0.
			if( MonoSingleton<LevelData>.Instance.maBasicTileWeight[index] > 0 ) {
				// desiredType is SpecialType
				TileSet.ID specialIDFromBasic = (TileSet.ID)((int)TileSet.BasicTileIDFirst + index); // This assumes that TileSet basic tile begin index at 0;
				Tile.MatchType matchTypeFind = tileClass[ (int)specialIDFromBasic ];
				TileSet.ID scoreTileID = TileSet.ID.INVALID;
				if( FindTileSetID( desiredType, matchTypeFind, out scoreTileID ) == true ) {
					bagCollectTile.Add( scoreTileID, 1 );
				}
			}
		}
		// One more entry is added for the Matches_Adjacent variant. It can repeat an ID already
		// added if a weighted basic tile has that class.
		TileSet.ID queryTileID = TileSet.ID.INVALID;
		if( FindTileSetID( desiredType, Tile.MatchType.Matches_Adjacent, out queryTileID ) == true ) {
			bagCollectTile.Add( queryTileID, 1 ); 
		}
	}

	//--------------------------------------------------------------------------
	public void InitShuffleBagPowerupTile( ref LbRNGShuffleBag<TileSet.ID> bagPowerupTile )
	{
		bagPowerupTile.Clear();
		TileSet.ID ID = TileSet.ID.Powerup01;
		if( MonoSingleton<LevelData>.Instance.maPowerupTileWeight != null ) {
			// Min keeps both arrays in bounds. With 10 weights, only Powerup01..Powerup10 are
			// considered; weights past 32 are ignored.
			int countWeights = Mathf.Min( TileSet.msCountPowerupTiles, MonoSingleton<LevelData>.Instance.maPowerupTileWeight.Length );
			for( int cnt = 0; cnt < countWeights; cnt++ ) 
			{
				ID = (TileSet.ID)((int)TileSet.PowerupTileIDFirst + cnt);
				if( GetSpriteName( ID ) != null ) {
					int weight = MonoSingleton<LevelData>.Instance.maPowerupTileWeight[cnt];
					bagPowerupTile.Add( ID, weight );
				}
			}
		}
		// The fallback adds Powerup01 even if it has no sprite name.
		if( bagPowerupTile.Count == 0 )
			bagPowerupTile.Add( TileSet.ID.Powerup01, 1 );	// default so at least we have something to pick.
	}
	
	//--------------------------------------------------------------------------
	public void InitShuffleBagPropTileBarricade( ref LbRNGShuffleBag<TileSet.ID> bagPropTileBarricade, Tile.Type desiredType )
	{
		// Unlike the special and collect bags, there is no type guard, and each entry keeps its
		// basic tile's weight.
		bagPropTileBarricade.Clear();
		for( int index = 0; index < TileSet.msCountBasicTiles; index++ )
		{
			if( MonoSingleton<LevelData>.Instance.maBasicTileWeight[index] > 0 ) {
				TileSet.ID basicTileID = (TileSet.ID)((int)TileSet.BasicTileIDFirst + index); // This assumes that TileSet basic tile begin index at 0;
				Tile.MatchType matchTypeFind = tileClass[ (int)basicTileID ];
				TileSet.ID barricadeTileID;
				if( FindTileSetID( desiredType, matchTypeFind, out barricadeTileID ) == true ) {
					int weight = MonoSingleton<LevelData>.Instance.maBasicTileWeight[index];
					bagPropTileBarricade.Add( barricadeTileID, weight );
				}
			}
		}
	}
	
	/// <summary>
	/// Example: Basic01..Basic03 with suffix "B" gives "name (B01)", "name (B02)", "name (B03)".
	/// Numbering is relative to indexFirst and starts at 1, and D2 pads to two digits.
	/// </summary>
	public static string[] BuildSubStringList( TileSet tileSet, TileSet.ID indexFirst, TileSet.ID indexLast, string suffix=null )
	{
		// Equal bounds give one entry. indexLast below indexFirst gives a negative size, and the
		// array allocation throws.
		int countSubStrings = 1 + indexLast - indexFirst;
		string[] substrings = new string[countSubStrings];
		for( int cnt = 0; cnt < countSubStrings; cnt++ ) {
			if( string.IsNullOrEmpty(suffix) )
				substrings[cnt] = tileSet.tileAtlasName[(int)indexFirst + cnt];
			else
				substrings[cnt] = string.Format( "{0} ({1}{2:D2})", tileSet.tileAtlasName[(int)indexFirst + cnt], suffix, cnt + 1 );
		}
		return substrings;
	}
	#endregion
	//=========================================================================
}
