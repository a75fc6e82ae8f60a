/*
 * Describes one grid cell of a level and resolves it against the level's tile and enemy sets. With
 * OptIn serialization only the JsonProperty fields are saved; the NonSerialized fields are
 * derived. InitFieldGridTileID picks the cell's grid tile ID from its behavior and starter.
 * InitFieldStarterIDs turns the starter name into a hash, and the hash into a game tile or enemy
 * ID. HasEnemy, CanSpawnGameTile, GetMatchType and the starter-type checks read those derived IDs,
 * which stay INVALID until InitFieldStarterIDs has found a match.
 */
using System;
using Newtonsoft.Json;

// One grid tile of a level: its behavior, what it starts with, its under- and overlay.
// GridTile keeps the level's (initial) one and a current one it updates during play.
[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class GridTileDesc
{
	[JsonProperty("gtdbhv")] public GridTile.BehaviorType mBehavior;
	[JsonProperty("gtdstw")] public GridTile.StarterType mStartsWith;
	[JsonProperty("gtdswn")] public string mStartsWithName;           // the specific tile, enemy, barrier or spawner it starts with
	[JsonProperty("gtdund")] public GridTile.UnderlayType mUnderlay;
	[JsonProperty("gtdovr")] public GridTile.OverlayType mOverlay;

	// Resolved from the above against the level's sets
	[NonSerialized] public int mStartsWithHashCode;
	/// <summary>
	/// INVALID means not resolved or not found; HasEnemy and CanSpawnGameTile test against it.
	/// </summary>
	[NonSerialized] public TileSet.ID mGridTileID = TileSet.ID.INVALID;
	[NonSerialized] public TileSet.ID mStarterGameTileID = TileSet.ID.INVALID;
	[NonSerialized] public EnemySet.ID mStarterEnemyID = EnemySet.ID.INVALID;
	[NonSerialized] public int mStarterEnemyHealth = -1;              // -1: the spawned enemy's own health
	[NonSerialized] public int mStarterEnemyActionPoints;
	[NonSerialized] public TileSet.ID mPowerupTileID = TileSet.ID.INVALID;

	// A playable tile with a random basic game tile (editor's board fill)
	public void SetDefaults() {
		// Clear leaves mBehavior alone and sets mStartsWith to Empty, so both are set again here.
		Clear();
		mBehavior = GridTile.BehaviorType.Playable;
		mStartsWith = GridTile.StarterType.RandomBasicTile;
	}

	// Empties what the tile holds; its behavior stays
	public void Clear() {
		mStartsWith = GridTile.StarterType.Empty;
		mStartsWithName = null;
		mStartsWithHashCode = 0;
		mStarterGameTileID = TileSet.ID.INVALID;
		mStarterEnemyID = EnemySet.ID.INVALID;
		mStarterEnemyHealth = -1;
		mStarterEnemyActionPoints = 0;
		mPowerupTileID = TileSet.ID.INVALID;
		mUnderlay = GridTile.UnderlayType.NoUnderlay;
		mOverlay = GridTile.OverlayType.NoOverlay;
	}

	public void InitFieldGridTileID( TileSet tileSet ) {
		Tile.Type type = Tile.Type.GridPlayable;
		// Edge behaviors are checked before walkable ones; a behavior that is neither stays
		// GridPlayable.
		if ( GridTile.IsTypeEdge( mBehavior ) ) {
			type = Tile.Type.GridEdgeSolid;
		}
		else if ( GridTile.IsTypeWalkable( mBehavior ) ) {
			// A walkable cell that spawns enemies or the hero takes the spawner variant of the
			// walkable grid tile.
			type = ( IsEnemySpawner() || mStartsWith == GridTile.StarterType.HeroSpawner ) ? Tile.Type.GridWalkableSpawner : Tile.Type.GridWalkable;
		}
		// When the set has no grid tile of that type, the set's first grid tile ID is used, so
		// mGridTileID is always assigned here.
		if ( ! tileSet.FindGridTileTypeSetID( type, out mGridTileID ) ) {
			mGridTileID = TileSet.GridTileIDFirst;
		}
	}

	public void InitFieldStarterIDs( TileSet tileSet ) {
		// Null or empty names hash to 0. The name lists are searched by this hash, so lookups
		// compare string hash codes, not the strings themselves.
		mStartsWithHashCode = string.IsNullOrEmpty( mStartsWithName ) ? 0 : mStartsWithName.GetHashCode( );
		// Both IDs are reset first, so a starter type the switch does not handle, such as Empty or
		// RandomBasicTile, leaves them INVALID.
		mStarterGameTileID = TileSet.ID.INVALID;
		mStarterEnemyID = EnemySet.ID.INVALID;

		switch ( mStartsWith ) {
			case GridTile.StarterType.SpecificEnemy:
				int enemy = LbUtil.FindIndexFromHashCodeInList( mStartsWithHashCode, EnemySet.msEnemySetIDNameList );
				// A name missing from the enemy list leaves the enemy ID INVALID, so HasEnemy
				// stays false.
				if ( enemy > -1 ) {
					mStarterEnemyID = (EnemySet.ID)enemy;
				}
				break;

			case GridTile.StarterType.SpecificBasicTile:
			case GridTile.StarterType.SpecificCombo:
			case GridTile.StarterType.SpecificSpecial:
			case GridTile.StarterType.SpecificProp:
			case GridTile.StarterType.SpecificCollectible:
			case GridTile.StarterType.SpecificPowerup:
				// named by tile set ID (Basic03) or by tile type (PropTeleport_A)
				int id = LbUtil.FindIndexFromHashCodeInList( mStartsWithHashCode, TileSet.msTileSetIDNameList );
				if ( id > -1 ) {
					mStarterGameTileID = (TileSet.ID)id;
				}
				else {
					// A name is tried as a tile type only when it is not a tile set ID. The set
					// then picks an ID of that type with an unclassified match type.
					int type = LbUtil.FindIndexFromHashCodeInList( mStartsWithHashCode, TileSet.msTileTypeNameList );
					if ( type > -1 ) {
						tileSet.FindTileSetID( (Tile.Type)type, Tile.MatchType.UNCLASSIFIED, out mStarterGameTileID );
					}
				}
				break;
		}
	}

	public Tile.MatchType GetMatchType( TileSet tileSet, EnemySet enemySet ) {
		// An enemy starter's match type comes from the enemy set; otherwise the game tile ID
		// decides.
		if ( HasEnemy() ) {
			return enemySet.GetMatchType( mStarterEnemyID );
		}
		return tileSet.GetMatchType( mStarterGameTileID );
	}

	public bool IsEmpty()				{ return mStartsWith == GridTile.StarterType.Empty; }
	public bool IsEnemySpawner()		{ return mStartsWith == GridTile.StarterType.EnemySpawner; }
	public bool HasEnemy()				{ return mStarterEnemyID != EnemySet.ID.INVALID; }
	public bool CanSpawnGameTile()		{ return mStarterGameTileID != TileSet.ID.INVALID; }
	public bool HasUnderlaySlate()		{ return mUnderlay != GridTile.UnderlayType.NoUnderlay; }

	public bool IsChained() {
		return mOverlay == GridTile.OverlayType.Chains || mOverlay == GridTile.OverlayType.ChainsHP2 || mOverlay == GridTile.OverlayType.ChainsHP3;
	}

	public bool HasTreasure() {
		return Tile.IsTypePowerupTreasure( StarterTileType() );
	}

	public bool HasTeleporterOfType( Tile.Type type ) {
		return StarterTileType() == type;
	}

	protected Tile.Type StarterTileType() {
		// Reads the current level's tile set through LevelData.Instance, instead of a set passed
		// in as the Init methods take.
		return LevelData.Instance.GetTileSet().GetTileType( mStarterGameTileID );
	}
}
