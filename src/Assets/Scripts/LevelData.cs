using UnityEngine;
using System;
using Newtonsoft.Json;

/// <summary>
/// Uses opt-in serialization, so only members with JsonProperty go through Newtonsoft. The short
/// key strings are the on-disk names: renaming a field keeps files readable, but renaming a key
/// does not.
/// </summary>
[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
[System.Serializable]
[AddComponentMenu("GamePlay Systems/TBDEngine/Manager/Level Data")]
public class LevelData : MonoSingleton<LevelData> {

	//----------------------------------------------------------------
	#region LevelData Enumerations and Static Values

	public static int msMaxColumns = 36;							// maximum columns for the primary playable zone
	public static int msMaxRows = 36;								// maximum rows for the primary playable zone
	/// <summary>
	/// The 9x9 on-screen size is also the maximum subzone size and the scroll window size. Array
	/// sizes below are taken from these statics when the object is created, so changing them later
	/// does not resize existing arrays.
	/// </summary>
	public static int msMaxColumnsOnScreen = 9;						// maximum columns to be displayed at a time
	public static int msMaxRowsOnScreen = 9;						// maximum rows to be displayed at a time
	public static int msMaxZones = 4;								// maximum zones (primary and sub zone) allowed per level
	public static int msMaxWaves = 5;								// maximum waves of spawns allowed per level
	/// <summary>
	/// Also used as both the floor and the cap for mMaxZombiesPerZone during validation.
	/// </summary>
	public static int msMaxEnemies = 12;							// maximum enemies to extract from the enemy data (IF it fails to load from story - corrupt data, not expected release usage)
	public static int msMaxPlayerTools = 4;							// maximum starter tools
	public static int msBaseMinScore = 10000;						// For Sneak Peek 5:16, thought goal for level (for score goal) is always 10,000 (no multipliers)
	/// <summary>
	/// Validation caps mGoalMinLoot at this value. It has no lower bound.
	/// </summary>
	public static int msMaxTreasuresAllowed = 24;                   // Maximum treaures allowed! Beyond this amount: story does not gurantee unlocking of spawner terminals and something goes terribly wrong

	// Get all enums used as serialized arrays (with counts)
	[System.NonSerialized]
	public static LbSymbolTable<Game.SpawnerID> msSymTblSpawnerID = new LbSymbolTable<Game.SpawnerID>( );
	/// <summary>
	/// Enum.GetNames returns the names ordered by their underlying values.
	/// </summary>
	public static string[] msSpawnerIDNames = System.Enum.GetNames( typeof(Game.SpawnerID) );
	/// <summary>
	/// Built from the enum names, so they follow any renaming of those members.
	/// </summary>
	public static string[] msLavaTileTypeNames = new string[ ]
	{
		 Tile.Type.DropLava_1.ToString( )
		,Tile.Type.DropLava_2.ToString( )
		,Tile.Type.DropLava_3.ToString( )
	};
	public static string[] msBarrierTileTypeNames = new string[ ]
	{
		 Tile.Type.PropBarrier_1.ToString( )
		,Tile.Type.PropBarrier_2.ToString( )
		,Tile.Type.PropBarrier_3.ToString( )
	};

	#endregion //LevelData

	//----------------------------------------------------------------
	#region Static.LevelData Query and Initialization

	public static string dataSubPath
	{
		get { return "LevelData"; }
	}

	#endregion //Static.LevelData

	//----------------------------------------------------------------
	#region LevelData Data Members

	/// <summary>
	/// [LbSerializedData] members are serialized to and from asset files
	/// </summary>
	[LbSerializedData, JsonProperty( "verint" )]
	public float mVersionInternal = 0.0f;
	[LbSerializedData, JsonProperty( "verdes" )]
	public float mVersionDesign = 0.0f;

	// Prefabs used to instantiate every level this version (currently, only ONE GameBoard and GameControl exists)
	public GameControl gameControlPrefab;							// Chapter 05... a quickly-compiled, un-optimized, little hack to get this running. Will be reviewed, refactored, optimized.

	// Indexed references, for the future, when multiple customizable game board, enemy sets,
	// and/or survivor sets exist
	[LbSerializedData, JsonProperty( "idxtis" )]
	public int mIndexedTileSet = 0;
	[LbSerializedData, JsonProperty( "idxens" )]
	public int mIndexedEnemySet = 0;
	[LbSerializedData, JsonProperty( "idxsus" )]
	public int mIndexedSurvivorSet = 0;
	[LbSerializedData, JsonProperty( "idxtos" )]
	public int mIndexedToolSet = 0;

	[LbSerializedData, JsonProperty( "l" )]
	public int level;


	// This data is a short, one or two word title for the scenario and displayed only in the loading indicator.
	// The scenario may (in most cases) never see the screen and it's not in the game itself at any point,
	// it's just another feature for custom scenarios. Bold assumption is made that any scenario will match default level interaction
	// of starting on the starting screen, going through all scenarios in order, incrementing in difficulty, leveled CPU etc..
	// but if they're scenario aren't, this name will be taken from their scenarios and may match up so we can swap them in for the default scenarios.
	// This now possible custom story, would imply they're against a brainless CPU, with no play/invalid scenarios.
	// This way, custom levels/scenario will not have to unlock it's scenarios in the default order.
	[LbSerializedData, JsonProperty( "t" )]
	public string title; // 'Strings' as a reference and data read from .json for editing

	// GAME MECHANICS AND TYPES - HOW DOES THE (DYNAMIC) GAME LEVEL PLAY?
	// The game must be initialized based on given level and / or environment specifics at run-time.
	[LbSerializedData, JsonProperty( "plymod" )]
	public Game.Flow mPlayMode;
	// Sets the flow of the game, how it will slightly change from the way it usually plays
	[LbSerializedData, JsonProperty( "gmeflw" )]
	public Game.Flow mGameFlow;								// Sets the way the game will play (eliminate matches, eliminate enemies only/X number of enemies)
	[LbSerializedData, JsonProperty( "gmemec" )]
	public Game.Mechanics mGameMechanics;					// Game mechanics and types (sets the way where dynamic game requires (or not requires ) these specific behavior)

	// GOAL TILES
	[LbSerializedData, JsonProperty( "goaldt" )]
	public int mGoalDropTiles;								// Number of tiles to drop (ignores other criteria)
	[LbSerializedData, JsonProperty( "sdpaxm" )]
	public int mSpawnDropTileAfterXMatches;                 // Number of Matches (if Adjacent), if > then 3... Spawn a DropTile somewhere on the grid (where ever is empty)
	[LbSerializedData, JsonProperty( "dtatme" )]
	public float mDropTileActionTime;                       // At Every X Seconds... spawn a DropTile if Game Mechanic ALWAYS_SPAWN_DROPTILES flag is set.

	// GOAL TILES AND GAME MECHANICS OTHERS
	[LbSerializedData, JsonProperty( "pconly" )]
	public bool mbPlacedCollectibleOnly; // Placed Tile only (FALSE to allow support tiles to be autoplaced/spawned too as goal)
	[LbSerializedData, JsonProperty( "ktcoll" )]
	public int mKeyTileCollection;							// (used to be called powerup tiles collection): If is a goal... used to count how many keys he's collected to unlock goal.
	[LbSerializedData, JsonProperty( "prcoll" )]
	public int mProjectileCollection;						// If is a goal... used to count how many keys he's collected to unlock goal.

	// LIMITS (TIME AND MOVES)
	[LbSerializedData, JsonProperty( "limtyp" )]
	public Game.LimitType mLimitType;						// sets the limit display on UI, real time limit countdown or moves
	// LIMITS -> TIME LIMIT
	[LbSerializedData, JsonProperty( "tlsecs" )]
	public float mTimeLimitSecs;							// seconds for Time Limit mode
	// LIMITS -> MOVE LIMIT
	[LbSerializedData, JsonProperty( "mvelmt" )]
	public int mMoveLimit;									// move counter for Limit Move mode

	// GOALS - The point of the game on this level. e.x. tutorial may play with no goal and just be for learning mechanics.
	// GOALS - Very basic atm.
	// GOALS -> BY TYPE
	[LbSerializedData, JsonProperty( "goltyp" )]							// sets the limit display on UI, real time limit countdown or moves
	public Game.GoalType mGoalType;							// sets the Goal display on UI, how it will a value is achieved through this bitwise goal
	[LbSerializedData, JsonProperty( "golmin" )]
	public int mGoalMinScore;								// score count upwards to goal (How close the User gets to the objective)
	[LbSerializedData, JsonProperty( "golgod" )]
	public int mGoalGoodScore;								// score count upwards to goal (How close the User gets to the objective)
	[LbSerializedData, JsonProperty( "golgrt" )]
	public int mGoalGreatScore;							    // score count upwards to goal (How close the User gets to the objective)
	[LbSerializedData, JsonProperty( "golmkl" )]
	public int mGoalMinKills;								// number of architects kills it takes to unlock, DEF: 10
	[LbSerializedData, JsonProperty( "golmlo" )]
	public int mGoalMinLoot;				                // number of loot it takes to unlock (this MUST be less than the total num treasures to be spawnned TreasureTerminals=12)

	// TILE SET TYPES:
	// If set to TRUE, Editor will pop out tile Types, so designers can adjust (this would be something we wouldn't expose to customized game designers) 
	[LbSerializedData, JsonProperty( "cbtile" )]
	public bool mbCustomizeBasicTiles;						// use TIle Type customization

	// If random spawn of special symbols (bonus points and tools: keys, projectiles, faith, etcs...), then this data is used (not if they're goals):
	[LbSerializedData, JsonProperty( "scscor" )]
	public int mSpecialChanceScore;							// Percent chance to spawn a tile that awards bonus to score (only applicable if BOTH: random tiles is set on and there's no goal on this level
	[LbSerializedData, JsonProperty( "sctool" )]
	public int mSpecialChanceTool;							// Percent chance to spawn a tile that awards bonus to various tools (only applicable if BOTH: random tiles is set on and there's no goal on this level
	[LbSerializedData, JsonProperty( "stdrop" )]
	public Game.ToolType mSpecialsToolDrop;					// Set a specific tool that results from every matched special tile

	// BASIC TILES ARRAYS AND WEIGHTS
	[JsonProperty( "btcoll" )]
	[ LbSerializedData ]
	public int[] maBasicTileCollection = new int[ TileSet.msCountBasicTiles ];
	/// <summary>
	/// Arrays read from file may differ in length from TileSet.msCountBasicTiles, so the loops over
	/// them use Length.
	/// </summary>
	[LbSerializedData, JsonProperty( "btweig" )]
	public int[] maBasicTileWeight = new int[ TileSet.msCountBasicTiles ];

	// POWER UP TILES WEIGHT - This data is used together with gameplay rules
	// when redistributing tiles either at the end of a user clearing a match or moving
	// the number of moves before the board should get flushed out
	[LbSerializedData, JsonProperty( "ptweig" )]
	public int[] maPowerupTileWeight  = new int[ TileSet.msCountPowerupTiles ];

	// SURVIVORS:
	// BASIC PLAYER TOOLS AT START OF LEVEL PLAY
	[LbSerializedData, JsonProperty( "sttool" )]
	public Game.ToolType[] maStarterTool = new Game.ToolType[ msMaxPlayerTools ];
	[LbSerializedData, JsonProperty( "stcont" )]
	public int[] maStarterToolCount = new int[ msMaxPlayerTools ];

	// GAME BOARD ZONES
	[LbSerializedData, JsonProperty( "bdprim" )]
	public BoardDesc mBoardDescPrimary = new BoardDesc( );
	/// <summary>
	/// 36 x 36 = 1296 slots, sized for the largest primary zone. Only the cells within the zone's
	/// current columns and rows are read.
	/// </summary>
	[LbSerializedData, JsonProperty( "gzprim" )]
	public GridTileDesc[] maGridZonePrimary = new GridTileDesc[ msMaxColumns * msMaxRows ];
	[LbSerializedData, JsonProperty( "bdsz01" )]
	public BoardDesc mBoardDescSubZone01 = new BoardDesc( );
	/// <summary>
	/// 9 x 9 = 81 slots, the fixed maximum for a subzone.
	/// </summary>
	[LbSerializedData, JsonProperty( "gzsz01" )]
	public GridTileDesc[] maGridZoneSubZone01 = new GridTileDesc[ msMaxColumnsOnScreen * msMaxRowsOnScreen ];
	[LbSerializedData, JsonProperty( "bdsz02" )]
	public BoardDesc mBoardDescSubZone02 = new BoardDesc( );
	[LbSerializedData, JsonProperty( "gzsz02" )]
	public GridTileDesc[] maGridZoneSubZone02 = new GridTileDesc[ msMaxColumnsOnScreen * msMaxRowsOnScreen ];

	// LEVEL EDITOR SPECIFIC DATA (NOT SERIALIZTED OR USED BY GAME PLAY)

	// Rather than slice up the entire GameBoard space horizontally or vertically (the current default which shows
	// the entire board space at any given time, we 'scroll' via slices, showing only maximum supported columns
	// such as 9x at a time.  These supported scrolling positions are kept track of here.
	private int _scrollPosColumn = 0;
	private int _scrollPosRow = 0;

	/// <summary>
	/// The getter forces the stored value back to 0 whenever the selected zone fits on screen. The
	/// setter clamps to 0..Columns-9. For example, with 20 columns the range is 0..11, which puts
	/// the last visible column at 19.
	/// </summary>
	public int ScrollPosColumn
	{
		get {
			if ( Columns( ) > msMaxColumnsOnScreen ) {
				return ( _scrollPosColumn );
			}
			_scrollPosColumn = 0;
			return ( _scrollPosColumn );
		}
		set {
			if ( Columns( ) > msMaxColumnsOnScreen ) {
				_scrollPosColumn = Mathf.Clamp( value, 0, Columns( ) - msMaxColumnsOnScreen );
			}
			else {
				_scrollPosColumn = 0;
			}
		}
	}
	/// <summary>
	/// Same rule as ScrollPosColumn, applied to rows of the selected zone.
	/// </summary>
	public int ScrollPosRow
	{
		get {
			if ( Rows( ) > msMaxRowsOnScreen ) {
				return ( _scrollPosRow );
			}
			_scrollPosRow = 0;
			return ( _scrollPosRow );
		}
		set {
			if ( Rows( ) > msMaxRowsOnScreen ) {
				_scrollPosRow = Mathf.Clamp( value, 0, Rows( ) - msMaxRowsOnScreen );
			}
			else {
				_scrollPosRow = 0;
			}
		}
	}

	// Only to determine which data to (meaning the current mZoneSelected) is being edited
	public BoardZone.ZoneID mZoneIDSelected = BoardZone.ZoneID.PrimaryZone;

	// 'inactive inasmuch as currently not used
	[LbSerializedData, JsonProperty( "zoncnt" )]
	public int mZoneCount;

	// DYNAMIC GAME SETTINGS

	// Click and drag the survivors freely
	[LbSerializedData, JsonProperty( "asdrag" )]
	public bool mbAllowSurvivorDragging;

	// customize enemy data
	[LbSerializedData, JsonProperty( "czotyp" )]
	public bool mbCustomizeZombieTypes;						// use Zombie Type customization
	[LbSerializedData, JsonProperty( "ferand" )]
	public bool mbFilterEnemyRandomness;					// If False, use all enemies. If true, removed unselected, highest level of enemies and select from X remaining.

	// GAME CONFIGURATION, ENVIRONMENT AND RULES
	[LbSerializedData, JsonProperty( "mzopzo" )]
	public int mMaxZombiesPerZone;							// Game Mechanic: keeps maximum zeds per zone, when active: keeps pushing spawns unti this max is reached.
	[LbSerializedData, JsonProperty( "spnmet" )]
	public Game.SpawnRate mSpawnMethod;						// Managing game spawn rate scheme: continuous rate or waves
	[LbSerializedData, JsonProperty( "spntmr" )]
	public float mSpawnTimer;                               // Spawn timer - if spawn method is by timer - replaces 'mTimePerWaveSecs'
	[LbSerializedData, JsonProperty( "cpsmin" )]
	public int mCountPerSpawnMin;							// mMinEnemiesPerSpawn
	[LbSerializedData, JsonProperty( "cpsmax" )]
	public int mCountPerSpawnMax;							// Random Count of enemies to spawn at a time: mMaxEnemiesPerSpawn
	[LbSerializedData, JsonProperty( "icpsaxs" )]
	public int mIncCountPerSpawnAfterXSpawns;				// Increase random count-per-spawn after a the cummulative counts of spawn, e.i. after 30 cummulative enemies play with incresead count, which, btw, new count will supercede the maxCountPerSpawn
	[LbSerializedData, JsonProperty( "numwav" )]
	public int mNumberWaves;								// use the NUMBER of waves x max number per wave (NumCount == mWavesMax )
	// Wave Spawn Data Serialized: (see game-play spawn system)
	[LbSerializedData, JsonProperty( "zotypw" )]
	public int[] maZombieTypeWeight = new int[ 32 ];
	[LbSerializedData, JsonProperty( "aspnwav" )]
	public SpawnWaveDesc[] maSpawnWaves = new SpawnWaveDesc[ LevelData.msMaxWaves ];

	// TUTORIALS
	[JsonProperty( "hastut" )]
	[ LbSerializedData ]
	public bool mbHasTutorial = false;
	[JsonProperty( "tutstr1" )]
	[ LbSerializedData ]
	public string mTutorialStringId1;
	[JsonProperty( "tutstr2" )]
	[ LbSerializedData ]
	public string mTutorialStringId2;
	/// <summary>
	/// These have no JsonProperty, so under opt-in they are never written to or read from the level
	/// json.
	/// </summary>
	[System.NonSerialized]
	[ LbSerializedDataReadOnly ]
	public string mTutorialImagePath1;
	[System.NonSerialized]
	[ LbSerializedDataReadOnly ]
	public string mTutorialImagePath2;

	// CUTSCENES
	[JsonProperty( "iscuti" )]
	[ LbSerializedData ]
	public int mIntroStoryCutsceneIndex;
	[JsonProperty( "oscuti" )]
	[ LbSerializedData ]
	public int mOutroStoryCutsceneIndex;

	// FACEBOOK
	[JsonProperty( "fbtiddev" )]
	[ LbSerializedData ]
	public string mFacebookEpicTreasureObjectIdDev;
	[JsonProperty( "fbtidliv" )]
	[ LbSerializedData ]
	public string mFacebookEpicTreasureObjectIdLive;
	/// <summary>
	/// Always returns the live id. The dev id is not used here.
	/// </summary>
	public string FacebookEpicTreasureOpenGraphId
	{
		get {
			return ( mFacebookEpicTreasureObjectIdLive );
		}
	}

	// EDITOR-ONLY DATA ACCESS
	public static int editorLevelToLoad { get; set; }
	public static int editorAckAssetSave { get; set; }

	#endregion // LevelData Data Members

	//----------------------------------------------------------------
	#region LevelData Methods

	public static bool LoadSceneTitlescreen( )
	{
		// Uses the first configured title screen scene. Returns false when there is none.
		string[] SceneNamesTitleScreen = MonoSingleton<AppConfig> .Instance.GetSceneNamesOfType( Game.SceneType.TitleScreen );
		if ( SceneNamesTitleScreen != null && SceneNamesTitleScreen.Length > 0 ) {
			Application.LoadLevel( SceneNamesTitleScreen[ 0 ] ); // Load scene method 01, pass in scene's name
			return ( true );
		}
		return ( false );
	}

	/// <summary>
	/// The level argument does not affect the choice, which is always the first Chapter_01 scene.
	/// Returns false when none is configured.
	/// </summary>
	public static bool LoadSceneForLevel( int level )
	{
		string[] SceneNamesChapter01 = MonoSingleton<AppConfig> .Instance.GetSceneNamesOfType( Game.SceneType.Chapter_01 );
		if ( SceneNamesChapter01 != null && SceneNamesChapter01.Length > 0 ) {
			Application.LoadLevel( SceneNamesChapter01[ 0 ] ); // Load scene method 01, pass in scene's name
			return ( true );
		}
		return ( false );
	}

	// helper: return project directory
	public static string GetRootLevelAssetPath( )
	{
		return ( string.Format( "{0}/{1}", Application.dataPath, GetLevelAssetSubPath( ) ) );
    }

	public static string GetLevelAssetSubPath( )
	{
		return ( dataSubPath );
    }

	public static string GetLevelMapFileName( int level )
	{
		// D3 pads to at least three digits, so 7 gives "Level007Map.json" and 1234 gives
		// "Level1234Map.json".
		return string.Format( "Level{0:D3}Map.json", level );
	}

	public static string GetLevelMapSubPathAndFileName( int level )
	{
		return string.Format( "{0}/{1}", GetLevelAssetSubPath( ), GetLevelMapFileName( level ) );
    }

	// force zero based index, no fall through. Only level >= 1 are supported.
	public static string GetLevelAssetFileName( int level )
	{
		return string.Format( "Level{0:D3}.bytes", level );
	}

	public static string GetLevelAssetSubPathAndFileName( int level )
	{
		// Relative to the resource root. For example, level 5 gives "LevelData/Level005.bytes".
		return string.Format( "{0}/{1}", GetLevelAssetSubPath( ), GetLevelAssetFileName( level ) );
	}

	public static string GetLevelAssetFullPathAndFileName( int level )
	{
		// Absolute path of the same file under Assets/Resources.
		return string.Format( "{0}/Resources/{1}/{2}", Application.dataPath, GetLevelAssetSubPath( ), GetLevelAssetFileName( level ) );
	}

	public static bool LevelAssetExists( int level )
	{
		return ( true ); 
	}

	/// <summary>
	/// Unmarshals the table into data, then drops the table under the same key. Returns false only
	/// when no table is found, and in that case data is left unchanged.
	/// </summary>
	public static bool LoadLevelAsset( int levelToLoad, LevelData data )
	{
		string actualLevelAssetFilepathAndName = GetLevelAssetSubPathAndFileName( levelToLoad );

		LbPersistentDataTable persistentDataTableTmp = LbResource.GetPersistentDataTable( actualLevelAssetFilepathAndName, LbResource.ResourceType.AssetData, LbResource.Options.LoadIfNotFound );
		if ( persistentDataTableTmp == null ) {
			return ( false );
		}

		LbResource.UnmarshallData( persistentDataTableTmp, data );
		LbResource.RemovePersistentDataTable( actualLevelAssetFilepathAndName );

		// Manual set the edit-only level index here, not in datafile, (which is currently also used at run-time)
		data.level = levelToLoad;
		// The setters clamp against the zone selected at load time. A zone of 9 or fewer columns
		// or rows stays at 0.
		data.ScrollPosColumn = 0;
		data.ScrollPosRow = 0;

		// Validate data
		ValidateLevelData( data );

		return ( true );
	}

	public static void SaveLevelAsset( LevelData data )
	{
		editorAckAssetSave = 1;
	}

	public void InitForGame( )
	{
	}

	public void InitForLevel( )
	{
		// Requires gameControlPrefab and its mGameBoard to be assigned, otherwise these calls
		// throw.
		GetEnemySet().InitForLevel();
		GetHeroSet().InitForLevel();
	}

	public TileSet GetTileSet( )
	{
		return ( gameControlPrefab.mGameBoard.GetTileSet( mIndexedTileSet ) );
	}

	public EnemySet GetEnemySet( )
	{
		return ( gameControlPrefab.mGameBoard.GetEnemySet( mIndexedEnemySet ) ); 
	}

	public HeroSet GetHeroSet( )
	{
		return ( gameControlPrefab.mGameBoard.GetHeroSet( mIndexedSurvivorSet ) ); 
	}

	public PlayerToolSet GetPlayerToolSet( )
	{
		return ( gameControlPrefab.mGameBoard.GetPlayerToolSet( mIndexedToolSet ) ); 
	}

	/// <summary>
	/// Stored sizes are clamped into 3..max on the way out. A primary zone of 40 columns reports
	/// 36, a subzone of 12 reports 9, and 1 reports 3.
	/// </summary>
	public void GetBoardDimensions( BoardZone.ZoneID zoneID, ref int columns, ref int rows )
	{
		columns = Mathf.Clamp( Columns( zoneID ), 3, ColumnsMax( zoneID ) );
		rows = Mathf.Clamp( Rows( zoneID ), 3, RowsMax( zoneID ) );
	}

	/// <summary>
	/// Reads the singleton instance rather than this object. A goal equal to the current position
	/// is rejected, so a scroll that would not move returns false.
	/// </summary>
	public bool ScrollingGoalIsValid( int ColumnGoal, int RowGoal )
	{
		if ( ! LbUtil.INRANGE( ColumnGoal, 0, MonoSingleton<LevelData> .Instance.Columns( ) - msMaxColumnsOnScreen) ) {
			return ( false );
		}
		if ( ! LbUtil.INRANGE( RowGoal, 0, MonoSingleton<LevelData> .Instance.Rows( ) - msMaxRowsOnScreen) ) {
			return ( false );
		}
		if ( ColumnGoal == MonoSingleton<LevelData> .Instance.ScrollPosColumn && RowGoal == MonoSingleton<LevelData> .Instance.ScrollPosRow ) {
			return ( false );
		}
		return ( true );
	}

	public int Columns( BoardZone.ZoneID zoneID )
	{
		return ( GetZoneBoardDesc( zoneID ).mColumns );
	}

	public int Columns( )
	{
		return ( GetZoneBoardDesc( mZoneIDSelected ).mColumns );
	}

	/// <summary>
	/// Reads the backing field directly, so the property's reset to 0 does not happen here.
	/// </summary>
	public int ColumnVisibleFirst( )
	{
		return ( _scrollPosColumn );
	}

	/// <summary>
	/// With 20 columns and scroll 11 this returns 19. With 6 columns it returns 5.
	/// </summary>
	public int ColumnVisibleLast( )
	{
		if ( Columns( ) > msMaxColumnsOnScreen ) {
			return ( _scrollPosColumn + msMaxColumnsOnScreen - 1 );
		}
		return ( Columns( ) - 1 );
	}

	public static int ColumnsMax( BoardZone.ZoneID zoneID )
	{
		// only the primary zone has the largest column width set (36x36 for main zone, while any other zone is just 9x9)
		if ( zoneID == BoardZone.ZoneID.PrimaryZone ) {
			return ( LevelData.msMaxColumns );
		}
		return ( LevelData.msMaxColumnsOnScreen );
	}

	public int Rows( BoardZone.ZoneID zoneID )
	{
		return ( GetZoneBoardDesc( zoneID ).mRows );
	}

	public int Rows( )
	{
		return ( GetZoneBoardDesc( mZoneIDSelected ).mRows );
	}

	public int RowVisibleFirst( )
	{
		return ( _scrollPosRow );
	}

	public int RowVisibleLast( )
	{
		if ( Rows( ) > msMaxRowsOnScreen ) {
			return ( _scrollPosRow + msMaxRowsOnScreen - 1 );
		}
		return ( Rows( ) - 1 );
	}

	public static int RowsMax( BoardZone.ZoneID zoneID )
	{
		// only the primary zone has the largest row height set (36x36 for main zone, while any other zone is just 9x9)
		if ( zoneID == BoardZone.ZoneID.PrimaryZone ) {
			return ( LevelData.msMaxRows );
		}
		return ( LevelData.msMaxRowsOnScreen );
	}

	/// <summary>
	/// The visible window is the stored scroll origin plus at most 9 columns and 9 rows of the
	/// selected zone.
	/// </summary>
	public bool IsGPosVisible( GridPos gpos )
	{
		return gpos.InRange( _scrollPosColumn, ColumnVisibleLast( ), _scrollPosRow, RowVisibleLast( ) );
	}

	// helper: converts 2-d ordinates to 1-d (required by array lookup)
	public int BoardGPosToIndex( int column, int row )
	{
		BoardDesc desc = GetZoneBoardDesc( mZoneIDSelected );
		return ( column + ( desc.Stride( ) * row ) );
	}

	// helper: converts 2-d ordinates to 1-d (required by array lookup)
	public int BoardGPosToIndex( GridPos gpos )
	{
		return ( BoardGPosToIndex( gpos.mCol, gpos.mRow ) );
	}

	// helper: converts 2-d ordinates to 1-d (required by array lookup)
	public int BoardGPosToIndex( BoardZone.ZoneID zoneID, int column, int row )
	{
		BoardDesc desc = GetZoneBoardDesc( zoneID );
		return ( column + ( desc.Stride( ) * row ) );
	}

	/// <summary>
	/// Any zone id other than the two subzones falls back to the primary zone.
	/// </summary>
	public BoardDesc GetZoneBoardDesc( BoardZone.ZoneID zoneID )
	{
		if ( zoneID == BoardZone.ZoneID.PrimaryZone ) {
			return ( mBoardDescPrimary );
		}
		else if ( zoneID == BoardZone.ZoneID.SubZone01 ) {
			return ( mBoardDescSubZone01 );
		}
		else if ( zoneID == BoardZone.ZoneID.SubZone02 ) {
			return ( mBoardDescSubZone02 );
		}
		return ( mBoardDescPrimary ); // default
	}

	/// <summary>
	/// Same fallback to the primary zone as GetZoneBoardDesc.
	/// </summary>
	public GridTileDesc[] GetZoneGridDescArray( BoardZone.ZoneID zoneID )
	{
		if ( zoneID == BoardZone.ZoneID.PrimaryZone ) {
			return ( maGridZonePrimary );
		}
		else if ( zoneID == BoardZone.ZoneID.SubZone01 ) {
			return ( maGridZoneSubZone01 );
		}
		else if ( zoneID == BoardZone.ZoneID.SubZone02 ) {
			return ( maGridZoneSubZone02 );
		}
		return ( maGridZonePrimary ); // default
	}
			
	/// <summary>
	/// Returns null when the position lies outside the zone's current dimensions, when the array is
	/// null, or when the index is past the array end. A returned slot may itself be null. Cells
	/// beyond the current size are never returned, even if they are stored.
	/// </summary>
	public GridTileDesc GetZoneGridDesc( BoardZone.ZoneID zoneID, int xLoc, int yLoc )
	{
		if ( LbUtil.INRANGE( xLoc, 0, Columns( zoneID ) - 1 ) ) {
			if ( LbUtil.INRANGE( yLoc, 0, Rows( zoneID ) - 1 ) ) {
				GridTileDesc[] descArray = GetZoneGridDescArray( zoneID );
				if ( descArray != null ) {
					int index = BoardGPosToIndex( zoneID, xLoc, yLoc );
					if ( index < descArray.Length ) {
						// no specialized indexing by column/row, as this data is one-pass on generate()
						return ( descArray[ index ] );
					}
				}
			}
		}
		return ( null );
	}

	/// <summary>
	/// On a miss it returns false and reports Playable.
	/// </summary>
	public bool GetGridTileBehaviorType( BoardZone.ZoneID zoneID, int xLoc, int yLoc, out GridTile.BehaviorType behaviorType )
	{
		GridTileDesc desc = GetZoneGridDesc( zoneID, xLoc, yLoc );
		if ( desc != null ) {
			behaviorType = desc.mBehavior;
            return ( true );
		}
		behaviorType = GridTile.BehaviorType.Playable; // default
		return ( false );
	}

	public bool GetGridTileStarterHazard( BoardZone.ZoneID zoneID, int col, int row, out Tile.Type hazardType )
	{
		hazardType = Tile.Type.DropLava_1; // default
		return ( false );
	}

	/// <summary>
	/// Exact equality, so a combined mechanics value matches only that same combination.
	/// </summary>
	public bool UsingGameMechanics( Game.Mechanics type )
	{
		return ( mGameMechanics == type );
	}

	/// <summary>
	/// Bit test: true when any bit of type is set in mGoalType, so passing several goals returns
	/// true if any one of them is set.
	/// </summary>
	public bool IsGameGoalType( Game.GoalType type )
	{
		return ( ( mGoalType & type ) > 0 );
	}

	public bool IsGameGoalTypeNone( )
	{
		return ( mGoalType == 0 );
	}

	public bool IsGameLimitType( Game.LimitType type )
	{
		return ( mLimitType == type );
	}

	/// <summary>
	/// Throws if maBasicTileWeight is null. SumWeightedList returns 0 for a null list instead.
	/// </summary>
	public int SumBasicTileWeights( )
	{
		int sum = 0;

		for ( int idxBasicTile = 0; idxBasicTile < maBasicTileWeight.Length; idxBasicTile++ ) {
			sum += maBasicTileWeight[ idxBasicTile ];
		}
		return ( sum ); 
	}

	public int SumZombieTypeWeights( )
	{
		int sum = 0;

		for ( int idxZombieType = 0; idxZombieType < maZombieTypeWeight.Length; idxZombieType++ ) {
			sum += maZombieTypeWeight[ idxZombieType ];
		}
		return ( sum ); 
	}

	public int SumWeightedList( int[] weightedList )
	{
		int sum = 0;

		if ( weightedList != null ) {
			for ( int idxElem = 0; idxElem < weightedList.Length; idxElem++ ) {
				sum += weightedList[ idxElem ];
			}
		}
		return ( sum ); 
	}

	/// <summary>
	/// Wave numbers are 1-based, and wave n reads maSpawnWaves[n-1]. Wave 0, the default, or any
	/// out-of-range number reads the level-wide fields instead.
	/// </summary>
	public float GetSpawnTimer( int wave = 0 )
	{
		if ( LbUtil.INRANGE( wave, 1, msMaxWaves ) ) {
			return ( maSpawnWaves[ wave - 1 ].mSpawnTimer );
		}
		else {
			return ( mSpawnTimer );
		}
	}

	public int GetMinCountPerSpawn( int wave = 0 )
	{
		if ( LbUtil.INRANGE( wave, 1, msMaxWaves ) ) {
			return ( maSpawnWaves[ wave - 1 ].mCountPerSpawnMin );
		}
		else {
			return ( mCountPerSpawnMin );
		}
	}

	public int GetMaxCountPerSpawn( int wave = 0 )
	{
		if ( LbUtil.INRANGE( wave, 1, msMaxWaves ) ) {
			return ( maSpawnWaves[ wave - 1 ].mCountPerSpawnMax );
		}
		else {
			return ( mCountPerSpawnMax );
		}
	}

	public int GetIncCountPerSpawnAfterXSpawns( int wave = 0 )
	{
		if ( LbUtil.INRANGE( wave, 1, msMaxWaves ) ) {
			return ( maSpawnWaves[ wave - 1 ].mIncCountPerSpawnAfterXSpawns );
		}
		else {
			return ( mIncCountPerSpawnAfterXSpawns );
		}
	}

	public int GetWaveCountTotal( int wave )
	{
		if ( LbUtil.INRANGE( wave, 1, msMaxWaves ) ) {
			return ( maSpawnWaves[ wave - 1 ].mWaveCountTotal );
		}
		return ( 0 ); // Dirty Hack, return default value for waves: infinite
	}

	public float GetSpawnTimerWaveCooldown( int wave )
	{
		if ( LbUtil.INRANGE( wave, 1, msMaxWaves ) ) {
			return ( maSpawnWaves[ wave - 1 ].mSpawnTimerWaveCooldown );
		}
		return ( 0.0f ); // Dirty Hack, return default value for waves: No cooldown
	}

	/// <summary>
	/// A spawner counts as active only when all of its bits are in the wave's mActiveSpawnerIDs.
	/// </summary>
	public bool IsSpawnerActiveForWave( Game.SpawnerID spawnerID, Game.SpawnWaveID waveID = 0 )
	{
		if ( LbUtil.INRANGE( ( int ) waveID, 1, msMaxWaves ) ) {
			if ( ( maSpawnWaves[ (int) waveID - 1 ].mActiveSpawnerIDs & spawnerID ) == spawnerID ) {
				return ( true );
			}
			else {
				return ( false );
			}
		}
		return ( true ); // Dirty Hack, return default spawner:ALL SPAWNERS
	}

	/// <summary>
	/// Only resets slots that already exist. Null entries stay null and nothing is allocated.
	/// </summary>
	public void ResetGridDescArray( ref GridTileDesc[] gridDescArray )
	{
		if ( gridDescArray != null ) {
			for ( int idx = 0; idx < gridDescArray.Length; idx++ ) {
				if ( gridDescArray[ idx ] != null ) {
					gridDescArray[ idx ].SetDefaults( ); // autoFillGrid: Editor generate()
				}
			}
		}
	}

	/// <summary>
	/// Caps the running total at 100 by trimming the first entry that crosses it and zeroing the
	/// rest. For example, [50, 40, 30, 20] becomes [50, 40, 10, 0]. Totals under 100 are left as
	/// they are, and a null list is ignored.
	/// </summary>
	public void ValidateWeightedList( ref int[] weightedList )
	{
		if ( weightedList != null ) {
			int sum = 0;
			int sumExt = 0;
			for ( int idxElem = 0; idxElem < weightedList.Length; idxElem++ ) {
				sumExt += weightedList[ idxElem ];
				if ( sumExt > 100 ) {
					weightedList[ idxElem ] = 100 - sum;
				}
				sum += weightedList[ idxElem ];
			}
		}
	}

	/// <summary>
	/// Out-of-range sizes are reset to 9, not clamped. A primary zone with 40 columns becomes 9
	/// wide, not 36, and a value of 2 also becomes 9.
	/// </summary>
	public void ValidateBoardDesc( BoardZone.ZoneID zoneID, ref BoardDesc desc )
	{
		if ( ! LbUtil.INRANGE( desc.mColumns, 3, ColumnsMax( zoneID ) ) ) {
			desc.mColumns = 9;
		}
		if ( ! LbUtil.INRANGE( desc.mRows, 3, RowsMax( zoneID ) ) ) {
			desc.mRows = 9;
		}
	}

	public void ValidateGridTileDescArray( ref GridTileDesc[] gridDescArray )
	{
		ValidateWaypoints( ref gridDescArray );
	}

	/// <summary>
	/// For each waypoint type, the first cell in array order keeps it and every later duplicate
	/// becomes Walkable. The cast assumes the waypoint types are consecutive values starting at
	/// msWaypointFirst.
	/// </summary>
	public void ValidateWaypoints( ref GridTileDesc[] gridDescArray )
	{
		for ( int waypoint = 0; waypoint < GridTile.msCountWaypointTypes; waypoint++ ) {
			GridTile.BehaviorType wpType = ( GridTile.BehaviorType ) ( ( byte ) GridTile.msWaypointFirst + waypoint );
			int wpCount = 0;
			for ( int idxWp = 0; idxWp < gridDescArray.Length; idxWp++ ) {
				if ( gridDescArray [ idxWp ] != null && gridDescArray[ idxWp ].mBehavior == wpType ) {
					if ( ++wpCount  > 1 ) {
						gridDescArray[ idxWp ].mBehavior = GridTile.BehaviorType.Walkable;
					}
				}
			}
		}
	}

	/// <summary>
	/// Validation order matters. The GroundHazards block raises mMaxZombiesPerZone to at least
	/// msMaxEnemies before the later clamp to 0..msMaxEnemies, so such levels always end at exactly
	/// 12. It also forces mbCustomizeZombieTypes on before the zombie weight check, so those
	/// weights always get capped.
	/// </summary>
	public static void ValidateLevelData( LevelData data )
	{
		if ( data == null ) {
			return;
		}

		data.level = Mathf.Clamp( data.level, 1, BuildConfigPuzzleRaiders.msMaxLevels );

		if ( data.mGameMechanics == Game.Mechanics.GroundHazards ) {
			if ( data.mMaxZombiesPerZone < msMaxEnemies ) {
				data.mMaxZombiesPerZone = msMaxEnemies;
			}
			if ( ! data.mbCustomizeZombieTypes ) {
				data.mbCustomizeZombieTypes = true; // force unlock so data is consistent
			}
		}

		data.mTimeLimitSecs = Mathf.Max( data.mTimeLimitSecs, 10.0f );
		data.mMoveLimit = Mathf.Max( data.mMoveLimit, 1 );
		data.mGoalMinScore = Mathf.Max( data.mGoalMinScore, 0 );
		// Chaining min into good into great leaves great >= good >= min >= 0. For example, min
		// 500, good 300 and great 200 all become 500.
		data.mGoalGoodScore = Mathf.Max( data.mGoalMinScore, data.mGoalGoodScore );
		data.mGoalGreatScore = Mathf.Max( data.mGoalGoodScore, data.mGoalGreatScore );
		data.mGoalMinKills = Mathf.Max( data.mGoalMinKills, 1 );
		data.mGoalMinLoot = Mathf.Min( data.mGoalMinLoot, msMaxTreasuresAllowed );
		data.mGoalDropTiles = Mathf.Max( data.mGoalDropTiles, 1 );
		data.mSpawnDropTileAfterXMatches = Mathf.Max( data.mSpawnDropTileAfterXMatches, 1 );
		data.mDropTileActionTime = Mathf.Max( data.mDropTileActionTime, 0.0f );

		if ( data.maBasicTileCollection != null ) {
			for ( int weight = 0; weight < data.maBasicTileCollection.Length; weight++ ) {
				data.maBasicTileCollection[ weight ] = Mathf.Max( data.maBasicTileCollection[ weight ], 0 );
			}
		}
		if ( data.maBasicTileWeight != null ) {
			// When the tiles are not customized, the weights are overwritten evenly across the
			// basic tiles that have a sprite. Three sprites give 33 each, a total of 99, because
			// the integer division drops the remainder. No sprites leaves every weight at 0, and a
			// null tile set leaves the array untouched.
			if ( data.mbCustomizeBasicTiles ) { // if user is allowed to modify values
				data.ValidateWeightedList( ref data.maBasicTileWeight );
			}
			else { // otherwise, it will allocate the tile set evenly
				// GetTileSet dereferences gameControlPrefab, so this branch of validation needs
				// the prefab and its board assigned.
				if ( data.GetTileSet( ) != null ) {
					TileSet.ID id = TileSet.ID.INVALID;
					int countSpritesSet = 0;
					for ( int weight = 0; weight < TileSet.msCountBasicTiles; weight++ ) {
						id = TileSet.BasicTileIDFirst + weight;
						if ( data.GetTileSet( ).GetSpriteName( id ) != null ) {
							countSpritesSet++;
						}
					}
					// Evenly population all tiles that have been defined in maBasicTileWeight[]:
					int weightElem = ( countSpritesSet > 0 ) ? ( 100 / countSpritesSet ) : 0;
					for ( int weight = 0; weight < TileSet.msCountBasicTiles; weight++ ) {
						id = TileSet.BasicTileIDFirst + weight;
						if ( data.GetTileSet( ).GetSpriteName( id ) != null ) {
							data.maBasicTileWeight[ weight ] = weightElem;
						}
						else {
							data.maBasicTileWeight[ weight ] = 0;
						}
					}
					// no further validation required
				}
			}
		}
		data.ValidateWeightedList( ref data.maPowerupTileWeight  );

		data.mSpecialChanceScore = Mathf.Clamp( data.mSpecialChanceScore, 0, 100 ); // Percent chance to spawn a tile that awards bonus to score
		data.mSpecialChanceTool = Mathf.Clamp( data.mSpecialChanceTool, 0, 100 ); // Percent chance to spawn a tile that awards bonus to various tools (keys, projectiles, faith, etcs...)
		// The reset to Unspecified happens before the range clamp, so the clamp also applies to
		// that value.
		if ( data.mSpecialChanceTool == 0 ) {
			data.mSpecialsToolDrop = Game.ToolType.Unspecified; // always awarded with specific tool when the tool chance is set greater than 0
		}
		// Clamped as a plain integer into 0..18.
		data.mSpecialsToolDrop = ( Game.ToolType ) Mathf.Clamp( ( int ) data.mSpecialsToolDrop, 0, 18 );

		if ( data.maStarterTool != null ) {
			for ( int idxTool = 0; idxTool < data.maStarterTool.Length; idxTool++ ) {
				data.maStarterTool[ idxTool ] = ( Game.ToolType ) Mathf.Clamp( ( int ) data.maStarterTool[ idxTool ], 0, 18 );
			}
		}
		
		if ( data.maStarterToolCount != null ) {
			for ( int idxTool = 0; idxTool < data.maStarterToolCount.Length; idxTool++ ) {
				data.maStarterToolCount[ idxTool ] = Mathf.Clamp( data.maStarterToolCount[ idxTool ], 0, 99 );
			}
		}
		
		// GAME BOARD ZONES
		data.mZoneIDSelected = ( BoardZone.ZoneID ) Mathf.Clamp( ( int ) data.mZoneIDSelected, 0, 2 );

		data.ValidateBoardDesc( BoardZone.ZoneID.PrimaryZone, ref data.mBoardDescPrimary ); // Qualify dimensions
		data.ValidateGridTileDescArray( ref data.maGridZonePrimary ); // Minimum waypoints item counts validation...

		data.ValidateBoardDesc( BoardZone.ZoneID.SubZone01, ref data.mBoardDescSubZone01 ); // maximum size is 9x9 for subzones (set by game rules)
		data.ValidateGridTileDescArray( ref data.maGridZoneSubZone01 );

		data.ValidateBoardDesc( BoardZone.ZoneID.SubZone02, ref data.mBoardDescSubZone02 ); // maximum size is 9x9 for subzones (set by game rules)
		data.ValidateGridTileDescArray( ref data.maGridZoneSubZone02 );
		
		// clamps enemy zombie array ratio totals between 0 and max enemies or 1 and 50.
		if ( data.mbCustomizeZombieTypes ) { // if user is allowed to modify values
			data.ValidateWeightedList( ref data.maZombieTypeWeight );
		}
		data.mMaxZombiesPerZone = Mathf.Clamp( data.mMaxZombiesPerZone, 0, LevelData.msMaxEnemies );

		// ENEMY SPAWN DATA
		data.mSpawnTimer = Mathf.Max( data.mSpawnTimer, 0.0f );
		data.mCountPerSpawnMin = Mathf.Max( data.mCountPerSpawnMin, 1 );
		data.mCountPerSpawnMax = Mathf.Max( data.mCountPerSpawnMax, 1 );
		// Kept between 1 and msMaxWaves, which is 5.
		data.mNumberWaves = Mathf.Clamp( data.mNumberWaves, 1, LevelData.msMaxWaves );
		if ( data.maSpawnWaves != null ) {
			// Bounded by msMaxWaves as well as the array length, so entries past the fifth in a
			// longer array read from file are not validated. Null waves are skipped.
			for ( int idxWave = 0; idxWave < LevelData.msMaxWaves && idxWave < data.maSpawnWaves.Length; idxWave++ ) {
				if ( data.maSpawnWaves[ idxWave ] != null ) {
					data.maSpawnWaves[ idxWave ].mWaveCountTotal = Mathf.Max( data.maSpawnWaves[ idxWave ].mWaveCountTotal, 1 );
					// Per-wave timers are kept at 1 second or more, while the level-wide
					// mSpawnTimer only has to be non-negative.
					data.maSpawnWaves[ idxWave ].mSpawnTimer = Mathf.Max( data.maSpawnWaves[ idxWave ].mSpawnTimer, 1.0f );
					data.maSpawnWaves[ idxWave ].mCountPerSpawnMin = Mathf.Max( data.maSpawnWaves[ idxWave ].mCountPerSpawnMin, 1 );
					data.maSpawnWaves[ idxWave ].mCountPerSpawnMax = Mathf.Max( data.maSpawnWaves[ idxWave ].mCountPerSpawnMax, 1 );
					data.maSpawnWaves[ idxWave ].mSpawnTimerWaveCooldown = Mathf.Max( data.maSpawnWaves[ idxWave ].mSpawnTimerWaveCooldown, 0.0f );
				}
			}
		}
	}

	public void OnInitPlayValidateLevelData()
	{
	}

	// Handlers for Unity Events (Update Loop, Start, etc)

	void Start( )
	{
		InitForGame( );
	}

	void Update( )
	{
	}	

	#endregion // LevelData methods ...
}

[Serializable]
public class PlayerLevelStats
{
	public int score;
}
