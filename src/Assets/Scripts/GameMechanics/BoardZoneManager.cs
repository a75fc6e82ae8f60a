/*
 * Manages the board zones of a level. It clones up to three zone prefabs (the primary zone and two
 * subzones) and keeps one zone selected. Most queries, spawns and per-frame updates go to that
 * selected zone. It also owns the hero and enemy trackers and the player tool list, and as an
 * event listener it routes game events to zones, tools and actors. A level runs InitForLevel
 * first, then InitForPlay (also reached through the CtrlGotoInitPlay and CtrlRestartPlay events),
 * which selects the primary zone; DeinitForLevel tears the level down. Zone transitions and
 * teleports happen in two steps: a trigger stores pending state and broadcasts an event, and a
 * later Completed call uses that state.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/TBDEngine/Manager/Zone Manager")]
public class BoardZoneManager : MonoBehaviour, ILbEventListener
{	
	/// <summary>
	/// Pool capacity is the whole maximum grid plus two screens of tiles. For example, with a 20x30
	/// maximum grid and a 10x12 screen this gives 600 + 2*120 = 840.
	/// </summary>
	public static uint msGridTilePoolSize = (uint)(LevelData.msMaxColumns*LevelData.msMaxRows
		+ 2*(LevelData.msMaxColumnsOnScreen*LevelData.msMaxRowsOnScreen)); // +2 screens buffer
	/// <summary>
	/// Retry cap for GetRandomEnemySetID. The loop pre-increments its counter before testing, so at
	/// most msMaxRetry-1 draws happen (99 with the value 100).
	/// </summary>
	public static int msMaxRetry = 100;
	[System.NonSerialized]
	public static PathNodeBlocker msBlockerResults = new PathNodeBlocker();
	[System.NonSerialized]
	public static ActorTracker mActorsFound = new ActorTracker();
	
    public BoardZone zonePrefabDefault = null;
    public BoardZone zonePrefabDropDefense = null;
    public BoardZone zonePrefabDropHazards = null;
    public BoardZone zonePrefabProjectiles = null;
    public BoardZone zonePrefabDropTreasure = null;
    /// <summary>
    /// The setter deselects the current zone and records it as previous. It then caches the new
    /// zone's grid tiles, writes the zone ID into LevelData and tells the new zone it is selected.
    /// The value is dereferenced, so a null zone must not be assigned.
    /// </summary>
    public BoardZone SelectedZone
	{
		get { return mZoneSelected; }
		set
		{
			if(mZoneSelected != null)
			{
				mZoneSelected.OnSelected(false);
				SelectedZonePrevious = mZoneSelected;
			}
			mZoneSelected = value;
			// SelectedGrid, CalculateDefaultGridBounds and SendToAllGridTiles all read this cached
			// array, so it changes only when the selection changes.
			mGridSelected = mZoneSelected.maGridTiles;
			MonoSingleton<LevelData>.Instance.mZoneIDSelected = mZoneSelected.mZoneID;
			mZoneSelected.OnSelected(true);
		}
	}
    public BoardZone SelectedZonePrevious
	{
		get { return mZoneSelectedPrevious; }
		protected set { mZoneSelectedPrevious = value; }
	}
	public LbManagedArray<GridTile> SelectedGrid
	{
		get { return mGridSelected; }
		protected set { mGridSelected = value; }
	}
    /// <summary>
    /// Returns the live tracker. The setter ignores its value, so the tracker can't be replaced
    /// through this property.
    /// </summary>
    public ActorTracker HeroList
    {
		get { return mHeroList; }
		protected set { ; }
	}
    public ActorTracker EnemyList
    {
		get { return mEnemyList; }
		protected set { ; }
	}
	public LbManagedArray<HeroAbility> ToolList
	{
		get { return mToolTracker; }
	}

	/// <summary>
	/// Clears actors and statistics, builds the zones, rebuilds the tool list and then prepares
	/// enemy RNG. The primary zone prefab comes from the first mechanic found, tested in this
	/// order: GroundHazards (which uses zonePrefabDropDefense), FallingHazards, FallingTreasure,
	/// then the default prefab.
	/// </summary>
	public void InitForLevel()
	{
		RemoveAllActors();
		mHeroList.ResetStatistics();
		mEnemyList.ResetStatistics();
		
		// add zones & tools
		if(MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards))
		{
			AddInitZoneForLevel(BoardZone.ZoneID.PrimaryZone, zonePrefabDropDefense);
		}			
		else if(MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards))
		{
			AddInitZoneForLevel(BoardZone.ZoneID.PrimaryZone, zonePrefabDropHazards);
		}
		else if(MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure))
		{
			AddInitZoneForLevel(BoardZone.ZoneID.PrimaryZone, zonePrefabDropTreasure);
		}
		else
		{
			AddInitZoneForLevel(BoardZone.ZoneID.PrimaryZone, zonePrefabDefault);
		}
		// Both subzones always use the default prefab. A null prefab makes AddInitZoneForLevel
		// return early and leaves that slot as it was.
		AddInitZoneForLevel(BoardZone.ZoneID.SubZone01, zonePrefabDefault);
		AddInitZoneForLevel(BoardZone.ZoneID.SubZone02, zonePrefabDefault);
		
		mToolTracker.RemoveAllItems();
		
		// start with special powerup
		if(MonoSingleton<LevelData>.Instance.mSpecialsToolDrop != Game.ToolType.NONE)
		{
			AddInitPlayerToolForLevel(MonoSingleton<LevelData>.Instance.mSpecialsToolDrop);
		}
		// others starting tools
		if(MonoSingleton<LevelData>.Instance.maStarterTool != null && MonoSingleton<LevelData>.Instance.maStarterToolCount != null )
		{
			for(int i = 0; i<MonoSingleton<LevelData>.Instance.maStarterTool.Length; i++)
			{
				if(MonoSingleton<LevelData>.Instance.maStarterTool[i] != Game.ToolType.NONE)
				{
					AddInitPlayerToolForLevel(MonoSingleton<LevelData>.Instance.maStarterTool[i]);
				}
			}
		}
		
		// The shuffle bag is refilled from the level's enemy set only when one exists. The
		// filtered range is configured from the bag either way.
		if(MonoSingleton<LevelData>.Instance.GetEnemySet() != null)
		{
			MonoSingleton<LevelData>.Instance.GetEnemySet().InitShuffleBagEnemyTypes(ref mBagEnemySet);
		}
		mFilteredBagEnemySet.SetCurrentRNGMethodology(mBagEnemySet);
	}

	/// <summary>
	/// Teardown order: actors first, then tools, then zone objects, so RemoveAllActors can still
	/// despawn through the selected zone.
	/// </summary>
	public void DeinitForLevel()
	{
		RemoveAllActors();
		DeinitRemovePlayerToolsForLevel();
		DeinitRemoveZonesForLevel();
	}
	
	/// <summary>
	/// Resets play state for the current level. The scroll origin returns to (0,0), actors and
	/// statistics are cleared, every tool and every existing zone is reset, and zones wait to
	/// spawn. The primary zone is then selected and marked waiting to start play. The primary zone
	/// must exist, because the SelectedZone setter dereferences it.
	/// </summary>
	public void InitForPlay()
	{
		MonoSingleton<LevelData>.Instance.ScrollPosColumn = 0;
		MonoSingleton<LevelData>.Instance.ScrollPosRow = 0;
		
		RemoveAllActors();
		mHeroList.ResetStatistics();
		mEnemyList.ResetStatistics();

		// Reset all the tools active states
		HeroAbility tool = mToolTracker.FirstItem();
		while(tool != null)
		{
			tool.ResetTool();
			tool = mToolTracker.NextItem();
		}
		// Reset all the zone active states
		for(int i=(int)BoardZone.ZoneID.PrimaryZone; i<(int)BoardZone.ZoneID.COUNT; i++)
		{
			BoardZone zone = GetZone((BoardZone.ZoneID)i);
			if(zone != null)
			{
				zone.ResetZone();
				zone.SetWaitingToSpawn();
			}
		}

		mPreviousScrollFacing = Actor.Facing.Forward;

		// Clearing the field first means the SelectedZone setter sends no deselect to the old zone
		// and leaves SelectedZonePrevious unchanged.
		mZoneSelected = null;
		SelectedZone = GetZone(BoardZone.ZoneID.PrimaryZone);
		SelectedZone.SetWaitingToStartPlay();
		
		// Must run after the selection, because it reads mGridSelected.
		CalculateDefaultGridBounds();
	}
	
	/// <summary>
	/// Returns null when there is no pool or the pool gives nothing. OnSpawned runs only on a real
	/// tile.
	/// </summary>
	public GridTile RetrievePooledGridTile()
	{
		GridTile tile = null;
		if(mPoolGridTiles != null)
		{
			tile = mPoolGridTiles.Retrieve();
			if(tile != null)
			{
				tile.OnSpawned();
			}
		}
		return tile;
	}
	
	/// <summary>
	/// Null tiles and tiles not active in the hierarchy are ignored. OnDespawned runs even when no
	/// pool exists to take the tile back.
	/// </summary>
	public void ReleasePooledGridTile(GridTile tile)
	{
		if (tile != null && tile.gameObject.activeInHierarchy)
		{
			tile.OnDespawned();
			if(mPoolGridTiles != null)
			{
				mPoolGridTiles.Release(tile);
			}
		}
	}
	
	public void ReleaseAllPooledGridTiles()
	{
		if(mPoolGridTiles != null)
		{
			// Don't just do a clear here, we need to call OnDespawned on these tiles to reset
			foreach(var tile in mPoolGridTiles.ToList)
			{
				ReleasePooledGridTile(tile);
			}
		}
	}
	
	/// <summary>
	/// Takes a pooled tile, parents it under the board's transform, applies the tile set's sprite
	/// atlas and can add an NGUI widget collider. Returns null when the board is null or the pool
	/// gives no tile.
	/// </summary>
	public GridTile AllocGridTileAtGPos(UIGrid UiGridBoard, int col, int row, bool addCollider = false)
	{		
		var tileSet = MonoSingleton<LevelData>.Instance.GetTileSet();
		if (UiGridBoard != null)
		{
			var gridTile = RetrievePooledGridTile();
			if (gridTile != null)
			{
				gridTile.transform.parent = UiGridBoard.transform;
				UISprite sprite = gridTile.GetSprite();
				if(sprite != null)
				{
					tileSet.ApplySpriteAtlasInUseToSprite(sprite);
				}
				if(addCollider)
				{
					NGUITools.AddWidgetCollider(gridTile.gameObject);
				}
				return gridTile;
			}
		}
		return null;
	}

	public void CalculateDefaultGridBounds()
	{	
		// calculate once: all tiles use the same roll pivots
		if(mGridSelected[0] != null)
		{
			// Bounds from the first tile are reused for every tile. For example, a size of
			// (100,100,0) becomes (85,85,0) after the 0.85 scaling, which is applied to every
			// axis.
			mGridSelected[0].CalculateBounds();
			mDefaultGridBounds = mGridSelected[0].mBounds;
			// apply artificial tile gap
			mDefaultGridBounds.size = 0.85f * mDefaultGridBounds.size;
		}
	}

	/// <summary>
	/// Only the upper bound is checked. IDs at or above COUNT, and slots with no zone, both return
	/// null.
	/// </summary>
	public BoardZone GetZone(BoardZone.ZoneID zoneID)
	{
		if((int)zoneID < (int)BoardZone.ZoneID.COUNT)
		{
			return mZones[(int)zoneID];
		}
		return null;
	}
    /// <summary>
    /// Linear search that returns the first tool of the given type, or null. It uses the tracker's
    /// FirstItem/NextItem cursor, so any call inside this loop that also walks mToolTracker would
    /// move the same cursor.
    /// </summary>
    public HeroAbility GetPlayerTool(Game.ToolType type)
    {
		HeroAbility tool = mToolTracker.FirstItem();
		while(tool != null)
		{
			if(tool.GetToolType() == type)
			{
				return tool;
			}
			tool = mToolTracker.NextItem();
		}
		return null;
	}
	
	/// <summary>
	/// Counts the hero's move ability when it is active, plus every active tool. For example, an
	/// active move ability and 2 of 3 tools active gives 3.
	/// </summary>
	public int CountActiveHeroAbilities()
	{
		int count = 0;
		ActorHero heroNode = GetPlayerHero();
		if(heroNode != null)
		{
			if(heroNode.mMoveAbility != null && heroNode.mMoveAbility.IsActive())
			{
				count++;
			}
		}
		if(mToolTracker != null)
		{
			HeroAbility heroAbility = mToolTracker.FirstItem();
			while(heroAbility != null)
			{
				if(heroAbility != null && heroAbility.IsActive())
				{
					count++;
				}
				heroAbility = mToolTracker.NextItem();
			}
		}
		return count;
	}
	
    /// <summary>
    /// Draws enemy IDs until the match-type filter, set up for gposLocation, accepts one. The
    /// buffer starts as UNCLASSIFIED, so if the filter accepts UNCLASSIFIED, no draw happens and
    /// INVALID is returned.
    /// </summary>
    public EnemySet.ID GetRandomEnemySetID(EnemySet enemySet, GridPos gposLocation)
    {
        var rngResult = EnemySet.ID.INVALID;

        // setup for filtering negative match types
        var bufMatchType = Tile.MatchType.UNCLASSIFIED;
        GameControl.Board().InitMatchTypeFilterAtGPos(gposLocation, ref mEnemyMatchTypeFilter);
        var matchTypeTries = 0;
        while((++matchTypeTries < msMaxRetry) && mEnemyMatchTypeFilter.ShouldRejectMatchType(bufMatchType))
        {
            // Each draw comes either from the filtered range (cast to an ID) or from the shuffle
            // bag, depending on LevelData's flag.
            if (MonoSingleton<LevelData>.Instance.mbFilterEnemyRandomness)
            {
                rngResult = (EnemySet.ID)mFilteredBagEnemySet.Next();
            }
            else
            {
                rngResult = mBagEnemySet.NextItem();
            }
            bufMatchType = enemySet.GetMatchType(rngResult);
        }
        // When the cap is reached, the last ID drawn is returned even if the filter rejected its
        // match type.
        if (matchTypeTries >= msMaxRetry)
        {
        }
        return rngResult;
    }
    

    
    /// <summary>
    /// Returns 0 or 1, based only on whether the selected zone reports alive.
    /// </summary>
    public int HeroLifesigns()
    {
		int count = 0;
		if(SelectedZone != null )
		{
			count += SelectedZone.IsAlive() ? 1:0;
		}
		return count;
	}
	public int HeroDeaths()
	{
		return mHeroList.Dead();
	}
	public bool AllHerosEscaped()
	{
		return mHeroList.AllEscaped();
	}
	
	/// <summary>
	/// This and the following query methods pass straight to the selected zone. With no zone
	/// selected they return 0, null or false.
	/// </summary>
	public int CountTotalEnemySpawnNodes()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.CountTotalEnemySpawnNodes();
		}
		return 0;
	}
	public int CountActiveEnemySpawnNodes()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.CountActiveEnemySpawnNodes();
		}
		return 0;
	}	
	public int CountVisibleEnemySpawnNodes()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.CountVisibleEnemySpawnNodes();
		}
		return 0;
	}
	
	public int CountTotalDropTileSpawnNodes()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.CountTotalDropTileSpawnNodes();
		}
		return 0;
	}
	public int CountActiveDropTileSpawnNodes()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.CountActiveDropTileSpawnNodes();
		}
		return 0;
	}
	public GridTile NextDropTileSpawnNode()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.NextDropTileSpawnNode();
		}
		return null;
	}
	public bool DropTileReachedBottom()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.DropTileReachedBottom();
		}
		return false;
	}
	public bool IsDropTileFloorAtGPos(GridPos gpos)
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.IsDropTileFloorAtGPos(gpos);
		}
		return false;
	}
	public bool DropTileWillDespawnAtGPos(Tile tile, GridPos gpos)
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.DropTileWillDespawnAtGPos(tile, gpos);
		}
		return false;
	}
	
	public void DropEnemyLoot(Actor enemy)
	{
		if(mZoneSelected != null)
		{
			mZoneSelected.DropEnemyLoot(enemy);
		}
	}
	
	public Actor SpawnActor(Actor.Type type, GridTile specificLocation = null)
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.SpawnActor(type, specificLocation);
		}
		return null;
	}
	
	/// <summary>
	/// Removes the actor from the tracker that matches its type, then despawns it through the
	/// selected zone. The actor must be non-null.
	/// </summary>
	public void RemoveActor(Actor actor)
	{
		if(actor.type == Actor.Type.Hero)
		{
			mHeroList.RemoveItem(actor);
		}
		else if(actor.type == Actor.Type.Enemy)
		{
			mEnemyList.RemoveItem(actor);
		}
		if(mZoneSelected != null)
		{
			mZoneSelected.DespawnActor(actor);
		}
	}

	/// <summary>
	/// Walks each tracker through RemoveActor, then asks the selected zone to despawn anything
	/// still left.
	/// </summary>
	public void RemoveAllActors()
	{
		Actor actor = mHeroList.FirstItem();
		while(actor != null)
		{
			RemoveActor(actor);
			actor = mHeroList.NextItem();
		}
		actor = mEnemyList.FirstItem();
		while(actor != null)
		{
			RemoveActor(actor);
			actor = mEnemyList.NextItem();
		}
		
		if(mZoneSelected != null)
		{
			mZoneSelected.DespawnAllActors();
		}
	}
    public Actor GetActorFrom(BoardZone.ZoneID zoneID, Actor.Type type)
    {
		BoardZone zoneSearch = GetZone(zoneID);
		if(zoneSearch != null)
		{
			return zoneSearch.GetActor(type);
		}
		return null;
    }
    /// <summary>
    /// Returns the first hero in the tracker, alive or dead. The result is null when there is none
    /// or when it is not an ActorHero.
    /// </summary>
    public ActorHero GetPlayerHero()
    {
        return mHeroList.FirstActorDeadOrAlive() as ActorHero;
    }
	public bool GetEnemiesOnGridTile(GridTile gridTile, ref ActorTracker enemySearchList)
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.GetEnemiesOnGridTile(gridTile, ref enemySearchList);
		}
		return false;
	}
	public bool AreEnemiesOnGridTile(GridTile gridTile)
	{
		// Fills the shared static mActorsFound, so callers that need the found enemies should use
		// GetEnemiesOnGridTile with their own list.
		return GetEnemiesOnGridTile(gridTile, ref mActorsFound);
	}
	public bool GetHerosOnGridTile(GridTile gridTile, ref ActorTracker searchList)
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.GetHerosOnGridTile(gridTile, ref searchList);
		}
		return false;
	}
    private bool SendToSelectedZone(LbEventID eventID, LbEventData data)
    {
		var bHandled = false;
		if(mZoneSelected != null)
		{
			bHandled = mZoneSelected.NotifyEvent(eventID, data);
		}
		return bHandled;
	}
    /// <summary>
    /// Uses non-short-circuit OR, so every existing zone is notified even after one has reported
    /// the event handled.
    /// </summary>
    private bool SendToZones(LbEventID eventID, LbEventData data)
    {
		var bHandled = false;
		for(int i=(int)BoardZone.ZoneID.PrimaryZone; i<(int)BoardZone.ZoneID.COUNT; i++)
		{
			BoardZone zone = GetZone((BoardZone.ZoneID)i);
			if(zone != null)
			{
				bHandled |= zone.NotifyEvent(eventID, data);
			}
		}
		return bHandled;
	}
	
	/// <summary>
	/// Handled results from tools are not collected.
	/// </summary>
	private void SendToZoneTools(LbEventID eventID, LbEventData data)
	{
		HeroAbility tool = mToolTracker.FirstItem();
		while(tool != null)
		{
			tool.NotifyEvent(eventID, data);
			tool = mToolTracker.NextItem();
		}
	}
	
	public BoardManager.UpdateStatus OnUpdatePlay()
	{
		if(mZoneSelected != null)
		{
			return mZoneSelected.OnUpdatePlay();
		}
		// With no zone selected, play reports TilesSettled.
		return BoardManager.UpdateStatus.TilesSettled;
	}
	public void OnPausePlay()
	{
		var actor = mEnemyList.FirstItem();
		while(actor != null)
		{
			MonoSingleton<LbEventSys>.Instance.SendTo(actor, LbEventID.EnemyHoldBegin);
			actor = mEnemyList.NextItem();
		}
	}
	/// <summary>
	/// Does nothing once the primary objectives are complete. Only the PropStatic slot is checked,
	/// with priority transition, teleporter, exit, then scroll.
	/// </summary>
	public void OnHeroArrived(Actor hero, GridTile gridTile)
	{
		if(hero == null || gridTile == null)
		{
			return;
		}
		if(GameControl.Objectives().HasCompletedPrimaryObjectives())
		{
			return;
		}
		// Checks to see if the arrived node has a special tile like zone exit, transition
		var gameTile = gridTile.GetOwnedTileBySlot(GridTile.OwnedSlot.PropStatic);
		if(gameTile != null)
		{
			if(gameTile.IsZoneTransitionTile())
			{
				OnZoneTransitionTriggered(gameTile);
			}
			else if(gameTile.IsTeleporterPropTile())
			{
				OnZoneTeleportTriggered(hero, gameTile);
			}
			else if(gameTile.IsZoneExitTile())
			{
				// The escape is counted before RemoveActor takes the hero out of the tracker.
				mHeroList.escapedCount++;
				RemoveActor(hero);
			}
			else if(gameTile.IsZoneTransitionScroll())
			{
				OnZoneScrollTriggered(hero, gameTile);
			}
		}
	}

	/// <summary>
	/// Returns early only when both the column count and the row count fit on one screen.
	/// </summary>
	public void OnZoneScrollTriggered(Actor hero, GameTile triggerTile)
	{
		// there's nothing to scroll
		if(MonoSingleton<LevelData>.Instance.Columns() <= LevelData.msMaxColumnsOnScreen
			&& MonoSingleton<LevelData>.Instance.Rows() <= LevelData.msMaxRowsOnScreen)
		{
			return;
		}
		
		var goalPosColumn = MonoSingleton<LevelData>.Instance.ScrollPosColumn;
		var goalPosRow = MonoSingleton<LevelData>.Instance.ScrollPosRow;
		
		if(triggerTile.mTileType == Tile.Type.PropScrollLeftRight)
		{
			// Worked example with a 10-column screen: a trigger at column 25 with the hero facing
			// left gives 25-10+1 = 16, so columns 16..25 show. Facing right gives 25.
			if(hero.facing == Actor.Facing.Left)
			{
				// if facing left, scroll to have trigger tile be the begin col
				goalPosColumn = triggerTile.mGPos.mCol-LevelData.msMaxColumnsOnScreen+1;
				mPreviousScrollFacing = Actor.Facing.Left;
			}
			else if(hero.facing == Actor.Facing.Right)
			{
				// if facing right, scroll to have trigger tile be the end col
				goalPosColumn = triggerTile.mGPos.mCol;
				mPreviousScrollFacing = Actor.Facing.Right;
			}
			// else is forward or PickRetreat was forward; use previous when not facing
			else if(mPreviousScrollFacing == Actor.Facing.Left)
			{
				goalPosColumn = triggerTile.mGPos.mCol;
				mPreviousScrollFacing = Actor.Facing.Right;
			}
			else if(mPreviousScrollFacing == Actor.Facing.Right)
			{
				goalPosColumn = triggerTile.mGPos.mCol-LevelData.msMaxColumnsOnScreen+1;
				mPreviousScrollFacing = Actor.Facing.Left;
			}
			// Keeps the origin in range. With 30 columns the largest origin is 20, so a goal of 25
			// becomes 20 and a goal of -2 becomes 0.
			goalPosColumn = Mathf.Clamp(goalPosColumn,
				0, MonoSingleton<LevelData>.Instance.Columns()-LevelData.msMaxColumnsOnScreen);
		}
		else if(triggerTile.mTileType == Tile.Type.PropScrollUpDown)
		{
			if(hero.facing == Actor.Facing.Up)
			{
				// if facing up, scroll to have trigger tile be the begin row
				goalPosRow = triggerTile.mGPos.mRow-LevelData.msMaxRowsOnScreen+1;
				mPreviousScrollFacing = Actor.Facing.Up;
			}
			else if(hero.facing == Actor.Facing.Down)
			{
				// if facing down, scroll to have trigger tile be the end row
				goalPosRow = triggerTile.mGPos.mRow;
				mPreviousScrollFacing = Actor.Facing.Down;
			}
			// else is forward or PickRetreat was forward; use previous when not facing
			else if(mPreviousScrollFacing == Actor.Facing.Up)
			{
				goalPosRow = triggerTile.mGPos.mRow;
				mPreviousScrollFacing = Actor.Facing.Down;
			}
			else if(mPreviousScrollFacing == Actor.Facing.Down)
			{
				goalPosRow = triggerTile.mGPos.mRow-LevelData.msMaxRowsOnScreen+1;
				mPreviousScrollFacing = Actor.Facing.Up;
			}
			goalPosRow = Mathf.Clamp(goalPosRow,
				0, MonoSingleton<LevelData>.Instance.Rows()-LevelData.msMaxRowsOnScreen);
		}
		// if the scroll position is changed then handle the smooth scrolling events
		if(MonoSingleton<LevelData>.Instance.ScrollingGoalIsValid(goalPosColumn, goalPosRow))
		{
			// Both the broadcast and the zone begin the smooth scroll, and only when LevelData
			// accepts the goal. OnZoneScrollCompleted closes it.
			MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneScrollBegin, goalPosColumn, goalPosRow);
			mZoneSelected.OnScrollZoneBegin(goalPosColumn, goalPosRow);
		}
	}
	
	public void OnZoneScrollCompleted()
	{
		MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneScrollEnd);
		mZoneSelected.OnScrollZoneEnd();
	}
	
	/// <summary>
	/// Puts the board in ZoneTransition mode and starts a fade. The delegate passed to FadeBlack
	/// maps the door tile to its destination. If the tile type is not one of the three door types,
	/// the destination stays the current zone, so the mode is cleared and the fade reversed.
	/// Otherwise the destination and tile are stored for OnZoneTransitionCompleted.
	/// </summary>
	public void OnZoneTransitionTriggered(GameTile tileTransition)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.ZoneTransition, true);
		MonoSingleton<UIController>.Instance.StartCoroutine(
			MonoSingleton<UIController>.Instance.FadeBlack(false, 0.4f,
				delegate()
				{
					BoardZone.ZoneID zoneDestination = SelectedZone.mZoneID;
					switch(tileTransition.mTileType)
					{
					case Tile.Type.PropDoorToPrimaryZone:
						zoneDestination = BoardZone.ZoneID.PrimaryZone;
						break;
					case Tile.Type.PropDoorToSubZone1:
						zoneDestination = BoardZone.ZoneID.SubZone01;
						break;
					case Tile.Type.PropDoorToSubZone2:
						zoneDestination = BoardZone.ZoneID.SubZone02;
						break;
					}
					if(zoneDestination == SelectedZone.mZoneID)
					{
						GameControl.Board().ClearBoardMode(Game.BoardMode.ZoneTransition);
						MonoSingleton<UIController>.Instance.StartCoroutine(
							MonoSingleton<UIController>.Instance.FadeBlack(true, 0.4f, null)
						);
						return;
					}					
					mTransitionID = zoneDestination;
					mTransitionGameTile = tileTransition;
					MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneTransition);
				}
			)
		);
	}
	public GameTile GetTransitionTile()
	{
		return mTransitionGameTile;
	}
	/// <summary>
	/// Uses mTransitionID stored by OnZoneTransitionTriggered. The old zone is hidden and actors
	/// are removed while it is still selected, so its DespawnAllActors runs before the destination
	/// zone is selected and shown.
	/// </summary>
	public void OnZoneTransitionCompleted()
	{
		GameControl.Board().ClearBoardMode(Game.BoardMode.ZoneTransition);
		MonoSingleton<UIController>.Instance.StartCoroutine(
			MonoSingleton<UIController>.Instance.FadeBlack(true, 0.4f, null)
		);
		
		// reset visited area
		SelectedZone.OnZoneTransitionHide();
		RemoveAllActors();
		GameControl.Board().ReleaseAllPooledTiles();
		
		// init and spawn everything relative to zone
		SelectedZone = GetZone(mTransitionID);
		SelectedZone.OnZoneTransitionShow();
		
		// The primary zone plays the footsteps sound; either subzone plays the new-area sound.
		if(mTransitionID == BoardZone.ZoneID.PrimaryZone)
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("Footsteps");
		}
		else
		{
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("EnterNewArea");
		}
		MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneTransitionCompleted);
	}
	
	/// <summary>
	/// Clears any pending teleport, then scans the selected zone's walkable tiles for the first one
	/// at a different position whose initial description has a teleporter of the same tile type. If
	/// none is found, nothing is pending and no event is sent.
	/// </summary>
	public void OnZoneTeleportTriggered(Actor hero, GameTile tileTeleportFrom)
	{
		mTeleportFromTile = null;
		mTeleportToTile = null;
		if(mZoneSelected != null)
		{	
			// Not every in the zone, just the walkable (hidden ones are outside of play)
			GridTile ToTile = mZoneSelected.maWalkableGridTiles.FirstItem();
			while(ToTile != null)
			{
				// can't teleport to the origin - check its not the same position		
				// and looking for a tile on the actor's node with the correct type (the other part of the pair)
				if (ToTile.mGPos.Equals(tileTeleportFrom.mGPos) == false && ToTile.mDescInitial.HasTeleporterOfType(tileTeleportFrom.mTileType))
				{
					mTeleportFromTile = tileTeleportFrom;
					mTeleportToTile = ToTile;
					
					MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneTeleportBegin); // action teleporting animation
					return;
				}	
				ToTile = mZoneSelected.maWalkableGridTiles.NextItem();
			}
		}
	}
	public Tile GetTeleportFromTile()
	{
		return mTeleportFromTile;
	}
	/// <summary>
	/// Acts only when a teleport is pending. It moves the first hero to the stored destination and
	/// then clears the pair.
	/// </summary>
	public void OnZoneTeleportCompleted()
	{
		// now that action's animation is done, teleport
		if(mTeleportFromTile != null)
		{
			ActorHero hero = GetPlayerHero();
			mZoneSelected.OnZoneTeleportBegin(hero, mTeleportToTile);
			MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneTeleportCompleted);
			mTeleportFromTile = null;
			mTeleportToTile = null;
		}
	}

    /// <summary>
    /// Routes registered events. Initialization and restart re-run InitForPlay. Hold, continue and
    /// kill events go to every tracked enemy. Tool events go to tools, and the turn-based
    /// PlayerTookAction also goes to every zone. Only ActorDeath and the award events can make this
    /// return true.
    /// </summary>
    public virtual bool NotifyEvent(LbEventID eventID, LbEventData data)
    {
		var bHandled = false;
		if(eventID == LbEventID.CtrlGotoInitPlay)
		{
			InitForPlay();
		}
		else if(eventID == LbEventID.CtrlRestartPlay)
		{
			InitForPlay();
		}
		else if(eventID == LbEventID.BoardPlayHasEnded)
		{
			// Needs a selected zone, because SelectedZone is dereferenced here.
			SelectedZone.OnEndPlay();
			var actor = mEnemyList.FirstItem();
			while(actor != null)
			{
				MonoSingleton<LbEventSys>.Instance.SendTo(actor, LbEventID.EnemyHoldBegin);
				actor = mEnemyList.NextItem();
			}
		}
		else if(eventID == LbEventID.CtrlContinuePlay)
		{
			var actor = mEnemyList.FirstItem();
			while(actor != null)
			{
				MonoSingleton<LbEventSys>.Instance.SendTo(actor, LbEventID.EnemyHoldEnd);
				actor = mEnemyList.NextItem();
			}
		}
		else if(eventID == LbEventID.ActorArrived)
		{
			EventActor eventActor = data.AsType<EventActor>();
			if(eventActor != null && eventActor.mSender != null)
			{
				if(eventActor.mSender.type == Actor.Type.Hero)
				{
					OnHeroArrived(eventActor.mSender, eventActor.mSender.pathGridNodeCurrent);
				}
			}
		}
		else if(eventID == LbEventID.ZoneLockExit)
		{
			SendToSelectedZone(eventID, data);
		}
		else if(eventID == LbEventID.ActorDeath)
		{
			EventActor eventActor = data.AsType<EventActor>();
			if(eventActor != null)
			{
				// A death goes to the zone recorded on the actor, which may not be the selected
				// zone. mSender is dereferenced without a null check.
				BoardZone zone = GetZone(eventActor.mSender.mZoneID);
				if(zone != null)
				{
					bHandled = zone.NotifyEvent(eventID, data);
				}
				if(eventActor.mSender.type == Actor.Type.Hero)
				{
					mHeroList.killedCount++;
				}
			}
		}
		else if(eventID == LbEventID.EnemyHoldBegin
		     || eventID == LbEventID.EnemyHoldEnd)
		{
			var actor = mEnemyList.FirstItem();
			while(actor != null)
			{
				actor.NotifyEvent(eventID, data);
				actor = mEnemyList.NextItem();
			}
		}
		else if(eventID == LbEventID.ActorKillEnemiesInZone)
		{
			var actor = mEnemyList.FirstItem();
			while(actor != null)
			{
				actor.Kill();
				actor = mEnemyList.NextItem();
			}
		}
		else if(eventID == LbEventID.TileSelected)
		{
			SendToZoneTools(eventID, data);
		}
		else if(eventID == LbEventID.PlayerAwardMatch
		     || eventID == LbEventID.PlayerAwardCollection)
		{
			if(mZoneSelected != null)
			{
				bHandled = MonoSingleton<LbEventSys>.Instance.SendTo(mZoneSelected, eventID, data);
			}
			SendToZoneTools(eventID, data);
		}
		else if(eventID == LbEventID.PlayerToolFinished)
		{
			SendToZoneTools(eventID, data);
		}
		else if(eventID == LbEventID.PlayerAwardPowerup)
		{
			SendToSelectedZone(eventID, data);
		}
		else if(eventID == LbEventID.PlayerTookAction)
		{
			if(MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased)
			{
				SendToZones(eventID, data);
			}
			SendToZoneTools(eventID, data);
		}
		return bHandled;
	}
	
	/// <summary>
	/// Skips hibernated nodes and always returns true. mGridSelected must already be set by a
	/// selection.
	/// </summary>
	public bool SendToAllGridTiles(LbEventID eventID, LbEventData data = null)
	{
		GridTile Node = mGridSelected.FirstItem();
		while(Node != null)
		{
			// owned tiles are propagated otherwise
			if(Node.IsNodeHibernated() == false)
			{
				Node.SendToOwnedTiles(eventID, data);
			}
			Node = mGridSelected.NextItem();
		}
		return true;
	}

	/// <summary>
	/// Heroes are sent the event before enemies; the method always returns true.
	/// </summary>
	public bool SendToAllActors(LbEventID eventID, LbEventData data = null)
	{
		var actor = mHeroList.FirstItem();
		while(actor != null)
		{
			MonoSingleton<LbEventSys>.Instance.SendTo(actor, eventID, data);
			actor = mHeroList.NextItem();
		}
		actor = mEnemyList.FirstItem();
		while(actor != null)
		{
			MonoSingleton<LbEventSys>.Instance.SendTo(actor, eventID, data);
			actor = mEnemyList.NextItem();
		}
		return true;
	}

	//
	// MonoBehaviour Overrides
	//
	
	private void Start()
	{
		// Zones and pools are set up before the sixteen event registrations, each of which
		// NotifyEvent handles.
		SetupZoneComponents();
		SetupTilePools();
		
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlGotoInitPlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlRestartPlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlContinuePlay);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.BoardPlayHasEnded);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ActorArrived);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ActorDeath);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ActorKillEnemiesInZone);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.TileSelected);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardMatch);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardCollection);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardPowerup);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerTookAction);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerToolFinished);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.EnemyHoldBegin);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.EnemyHoldEnd);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ZoneLockExit);
    }

    private void Update()
    {
		// Ticks the selected zone every frame while the game is playing. The returned status is
		// not used here; OnUpdatePlay passes it on to callers.
		if(MonoSingleton<GameControl>.Instance.IsPlaying() && mZoneSelected != null)
		{
			mZoneSelected.OnUpdatePlay();
		}
    }
    
    private void OnDestroy()
    {
		// Removes the same sixteen registrations made in Start.
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.CtrlGotoInitPlay);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.CtrlRestartPlay);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.CtrlContinuePlay);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.BoardPlayHasEnded);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.PlayerAwardPowerup);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.ZoneLockExit);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.ActorArrived);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.ActorDeath);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.ActorKillEnemiesInZone);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.TileSelected);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.PlayerAwardMatch);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.PlayerAwardCollection);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.PlayerTookAction);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.PlayerToolFinished);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.EnemyHoldBegin);
		MonoSingleton<LbEventSys>.Instance.RemoveListener(this, LbEventID.EnemyHoldEnd);
    }

    //
    // Init Methods
    //
	protected virtual void SetupZoneComponents()
	{
	}
	protected bool SetupTilePools()
	{
		return true;
	}
	
	protected void FreeTilePools()
	{
		mPoolGridTiles = null;
	}
	
	/// <summary>
	/// Returns null, and leaves the slot unchanged, when the prefab is null. Setting
	/// transform.parent keeps the world transform, so the local scale and position are set again
	/// afterwards. The zone ID is assigned before zone.InitForLevel runs.
	/// </summary>
	protected BoardZone AddInitZoneForLevel(BoardZone.ZoneID zoneID, BoardZone zonePrefab)
	{
		if(zonePrefab == null)
		{
			return null;
		}
		
		BoardZone zone = Instantiate<BoardZone>(zonePrefab);
		if(zone != null)
		{
			zone.transform.parent = MonoSingleton<UIController>.Instance.MainPanel.transform;
			zone.transform.localScale = zonePrefab.transform.localScale;
			zone.transform.localPosition = Vector3.zero;
			zone.mZoneID = zoneID;
			zone.InitForLevel();
			mZones[(int)zoneID] = zone;
		}
		return zone;
	}
	
	/// <summary>
	/// Each zone is detached from its parent before DeinitForLevel runs and before it is destroyed
	/// immediately. Its slot is then nulled, so GetZone returns null for it.
	/// </summary>
	protected void DeinitRemoveZonesForLevel()
	{
		for(int i=(int)BoardZone.ZoneID.PrimaryZone; i<(int)BoardZone.ZoneID.COUNT; i++)
		{
			if(mZones[i] != null)
			{
				mZones[i].transform.parent = null;
				mZones[i].DeinitForLevel();
				DestroyImmediate(mZones[i].gameObject);
				mZones[i] = null; 			
			}
		}
	}

	/// <summary>
	/// A HUD tool button is requested before the prefab lookup. Returns null if either the button
	/// or the prefab is missing; otherwise the new tool is initialised with that widget and
	/// tracked.
	/// </summary>
	public HeroAbility AddInitPlayerToolForLevel(Game.ToolType toolID)
	{
		// get an available hud button first, if no availble buttons abort, don't bother to load tool
		var widget = MonoSingleton<UIController>.Instance.GetHud<InGameHud>().GetNextAvailableToolButtonWidget();
		if (widget == null)
		{
			return null;
		}
		// Find the associated prefab by tool ID
		var toolFab = MonoSingleton<LevelData>.Instance.GetPlayerToolSet().GetPrefab(toolID);
		if(toolFab == null)
		{
			return null;
		}
		
		// intantiae the prefab
		var newTool = Instantiate(toolFab);
		if(newTool != null)
		{
			newTool.InitForLevel(widget);
			mToolTracker.AddItem(newTool);
		}
		return newTool;
	}
	/// <summary>
	/// Each tool is deinitialised, removed from the tracker and destroyed immediately.
	/// </summary>
	protected void DeinitRemovePlayerToolsForLevel()
	{
		HeroAbility tool = mToolTracker.FirstItem();
		while(tool != null)
		{
			tool.DeinitForLevel();
			mToolTracker.RemoveItem(tool);
			DestroyImmediate(tool.gameObject);
			tool = mToolTracker.NextItem();
		}
	}

    // AI RNG 
    protected LbRNGShuffleBag<EnemySet.ID>		mBagEnemySet = new LbRNGShuffleBag<EnemySet.ID>(100);
    /// <summary>
    /// Configured from the shuffle bag in InitForLevel, and used instead of the bag when
    /// LevelData's mbFilterEnemyRandomness is set.
    /// </summary>
    protected LbFilteredRNGRange                mFilteredBagEnemySet = new LbFilteredRNGRange();


    //  Local Stuff
	//  
    protected BoardZone 						mZoneSelected = null;
    protected BoardZone                         mZoneSelectedPrevious = null;
	/// <summary>
	/// Last sideways or vertical scroll direction. A hero that is not facing sideways uses its
	/// opposite. Reset to Forward in InitForPlay.
	/// </summary>
	protected Actor.Facing						mPreviousScrollFacing = Actor.Facing.Forward;
	/// <summary>
	/// One slot per ZoneID below COUNT; a slot is null until AddInitZoneForLevel fills it.
	/// </summary>
	protected BoardZone[] 						mZones = new BoardZone[(int)BoardZone.ZoneID.COUNT];
	[System.NonSerialized]
	public Bounds 								mDefaultGridBounds = new Bounds();
	[System.NonSerialized]
	public LbManagedArray<GridTile> 			mGridSelected = null;
	protected ActorTracker 						mHeroList = new ActorTracker();
	protected ActorTracker 						mEnemyList = new ActorTracker();
	/// <summary>
	/// Capacity is LevelData.msMaxPlayerTools.
	/// </summary>
	protected LbManagedArray<HeroAbility> 		mToolTracker = new LbManagedArray<HeroAbility>(LevelData.msMaxPlayerTools, false);
	
	/// <summary>
	/// Null unless assigned. The pool methods check for null and then return null or skip the
	/// release.
	/// </summary>
	private ObjectPool<GridTile>				mPoolGridTiles = null;
	/// <summary>
	/// Pending destination and door tile stored by OnZoneTransitionTriggered and used by
	/// OnZoneTransitionCompleted and GetTransitionTile.
	/// </summary>
	protected BoardZone.ZoneID					mTransitionID;
	protected GameTile 							mTransitionGameTile = null;
	
	/// <summary>
	/// Pending teleport pair, set together by OnZoneTeleportTriggered and cleared together by
	/// OnZoneTeleportCompleted.
	/// </summary>
	protected Tile								mTeleportFromTile = null;
	protected Tile								mTeleportToTile = null;
	
    /// <summary>
    /// Reused across GetRandomEnemySetID calls and set up again for each location.
    /// </summary>
    protected TileMatchFilter                   mEnemyMatchTypeFilter = new TileMatchFilter();

}
