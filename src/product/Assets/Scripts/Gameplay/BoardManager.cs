/*
 * Runs a match-three board as a Unity component. It owns pools of game, prop, drop and projectile
 * tiles, and it holds a set of board-mode flags that limit or lock input. Each frame,
 * OnUpdateGameBoard advances pooled tile movement, refills emptied cells from above, then scans
 * the visible grid for matches and near matches. Every match path uses one shared MatchTracker:
 * each method resets it, fills it with tiles, then applies or resets it, so one fill must finish
 * before another starts. Random tile choices come from shuffle bags that InitForLevel fills, and
 * spawns and shuffles retry until the near-match tracker finds a move. InitForLevel and every grid
 * lookup depend on the zone manager that Start fetches, and Start also builds the pools and the
 * state machine that receives forwarded events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/*=========================================================================================
	BoardManager
=========================================================================================*/
[AddComponentMenu("GamePlay Systems/MatchZ/Manager/Board Manager")]
public class BoardManager : MonoBehaviour, ILbEventListener
{
	/*-----------------------------------------------------------------------------------------
		class consts
	-----------------------------------------------------------------------------------------*/
	public const float mcTileMoveMinDelta = .025f;		// anything closer to the destination than this is considered "there"
	/// <summary>
	/// Capacities passed to each ObjectPool in SetupTilePools: 175 game tiles, 100 props, 3 drop
	/// tiles and 8 projectiles. The retrieve helpers and their callers here all check for a null
	/// result and skip the spawn when none comes back.
	/// </summary>
	static public uint msGameTilePoolSize = 175; static public uint msPropTilePoolSize = 100; static public uint msDropTilePoolSize = 3; static public uint msProjectilePoolSize = 8;
	/// <summary>
	/// Length of maGameTileSet and the upper bound GetTileSet tests an index against. An index
	/// outside that range, or an empty slot, falls back to slot 0.
	/// </summary>
	static public int msMaxGameTileSets = 3;
	/// <summary>
	/// Length of maEnemySet and the bound GetEnemySet checks before it falls back to slot 0.
	/// </summary>
	static public int msMaxActorEnemySets = 6;
	/// <summary>
	/// Length of maHeroSet and the bound GetHeroSet checks before it falls back to slot 0.
	/// </summary>
	static public int msMaxActorHeroSets = 3;
	/// <summary>
	/// Length of maActorToolSet. With a single slot, GetPlayerToolSet can only ever return slot 0.
	/// </summary>
	static public int msMaxActorToolSets = 1;
	/// <summary>
	/// Attempt limit for SpawnAllGameTiles. The board is rebuilt up to 10 times until the
	/// near-match scan reports a move, and if none does, the last layout is kept.
	/// </summary>
	static public int msMinRetry = 10;
	/// <summary>
	/// Attempt limit for the reshuffle loop in ShuffleGameBoard, used the same way as msMinRetry
	/// but allowing up to 50 shuffles.
	/// </summary>
	static public int msMaxRetry = 50;
	/// <summary>
	/// Seconds the input-notify timer runs after a rejected input; further rejections in that
	/// window play no sound and show no text. OnInputNudgeTile uses half of it, 0.5 seconds.
	/// </summary>
	static public float msInputNotifyTimeout = 1.0f;


	/*-----------------------------------------------------------------------------------------
		status getters / setters
	-----------------------------------------------------------------------------------------*/
	public enum UpdateStatus
	{
		TilesSettled,		// nothing in flux; we can safely look for matches
		TilesInFlux,		// one or more tiles are actively in motion, so be patient
	}
	//**********
	//
	public bool statusPlayInProgress
	{
		// Reads the PlayInProgress bit straight from the board-mode flags. The setter stores
		// nothing, so the flag changes only through SetBoardMode and ClearBoardMode.
		get{ return( IsBoardModeSet( Game.BoardMode.PlayInProgress )); }
		set{}
	}
	//**********
	//
	public bool statusPlayWrapUpInProgress
	{
		// Reads the PlayIsWrappingUp bit from the board-mode flags. As above, the setter has no
		// effect.
		get{ return( IsBoardModeSet( Game.BoardMode.PlayIsWrappingUp )); }
		set{}
	}
	//**********
	//
	public bool statusTilesSettled
	{
		// True only when the last OnUpdateGameBoard found every visible matchable tile completely
		// settled. A PlayerTookAction event, or the HoldGameTilePositions mode, makes it false
		// until a later update finds the board settled.
		get{ return( mUpdateStatus == UpdateStatus.TilesSettled ); }
	}
	//**********
	//
	public bool statusProjectilesInFlight
	{
		get
		{
			// A pooled projectile counts as in flight whenever its GameObject is active in the
			// hierarchy. The release helpers use the same test to decide whether a projectile is
			// still in use, and null entries are skipped.
			foreach( ProjectileTile tile in mPoolProjectiles.ToList )
			{
				// if any are active, return true
				if(( tile != null ) && ( tile.gameObject.activeInHierarchy ))
					return( true );
			}

			return( false );
		}
	}


	/*-----------------------------------------------------------------------------------------
		GetTileSetNameList
	-----------------------------------------------------------------------------------------*/
	public string[] GetTileSetNameList() { return( GameCollection.GetSetNameList<TileSet>( this.maGameTileSet )); }
	//**********
	//
	public string[] GetEnemySetNameList() { return( GameCollection.GetSetNameList<EnemySet>( this.maEnemySet )); }

	//**********
	//
	public string[] GetSurvivorSetNameList() { return( GameCollection.GetSetNameList<HeroSet>( this.maHeroSet )); }
	//**********
	//
	public string[] GetPlayerToolSetNameList() { return( GameCollection.GetSetNameList<PlayerToolSet>( this.maActorToolSet )); }


	/*-----------------------------------------------------------------------------------------
		GetTileSet / GetActorSet / GetActorToolSet
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public TileSet GetTileSet( int index )
	{
		// An index outside 0..msMaxGameTileSets, or one whose slot is empty, falls back to slot 0.
		// For example, GetTileSet(-1) returns maGameTileSet[0]. Slot 0 itself is returned without
		// a null check.
		if(( LbUtil.INRANGE( index, 0, BoardManager.msMaxGameTileSets )) && ( this.maGameTileSet[index] != null ))
			return( this.maGameTileSet[index] );
		else
			return( this.maGameTileSet[0] );
	}
	//**********
	//
	public EnemySet GetEnemySet( int index )
	{
		// Same fallback rule as GetTileSet: an invalid index or empty slot gives maEnemySet[0].
		if(( LbUtil.INRANGE( index, 0, BoardManager.msMaxActorEnemySets )) && ( this.maEnemySet[index] != null ))
			return( this.maEnemySet[index] );
		else
			return( this.maEnemySet[0] );
	}
	//**********
	//
	public HeroSet GetHeroSet( int index )
	{
		// Same fallback rule: an invalid index or empty slot gives maHeroSet[0].
		if(( LbUtil.INRANGE( index, 0, BoardManager.msMaxActorHeroSets )) && ( this.maHeroSet[index] != null ))
			return( this.maHeroSet[index] );
		else
			return( this.maHeroSet[0] );
	}
	//**********
	//
	public PlayerToolSet GetPlayerToolSet( int index )
	{
		// Same fallback rule. With msMaxActorToolSets at 1, every valid request lands on slot 0
		// anyway.
		if(( LbUtil.INRANGE( index, 0, BoardManager.msMaxActorToolSets )) && ( this.maActorToolSet[index] != null ))
			return( this.maActorToolSet[index] );
		else
			return( this.maActorToolSet[0] );
	}


	/*-----------------------------------------------------------------------------------------
		InitForLevel / DeinitForLevel
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void InitForLevel()
	{
		// Takes the tile set from the current LevelData and fills every shuffle bag from it, one
		// bag per random category: basic tiles, special score and tool tiles, statue and
		// projectile collectibles, powerups, and three barricade strengths. The Get and Randomize
		// helpers further down draw from these bags, so they depend on this having run for the
		// level.
		this.mTileSet = MonoSingleton<LevelData>.Instance.GetTileSet();
		this.mTileSet.InitShuffleBagBasicTile( ref this.mBagBasicTile );
		this.mTileSet.InitShuffleBagSpecialTile( ref this.mBagSpecialTileScore, Tile.Type.SpecialScore );
		this.mTileSet.InitShuffleBagSpecialTile( ref this.mBagSpecialTileTool, Tile.Type.SpecialTool );
		this.mTileSet.InitShuffleBagCollectTile( ref this.mBagCollectTileStatue, Tile.Type.CollectedKey );
		this.mTileSet.InitShuffleBagCollectTile( ref this.mBagCollectTileProjectile, Tile.Type.CollectedProjectile );
		this.mTileSet.InitShuffleBagPowerupTile( ref this.mBagPowerupTile );
		this.mTileSet.InitShuffleBagPropTileBarricade( ref this.mBagBarricadeTileHP1, Tile.Type.PropBarrier_1 );
		this.mTileSet.InitShuffleBagPropTileBarricade( ref this.mBagBarricadeTileHP2, Tile.Type.PropBarrier_2 );
		this.mTileSet.InitShuffleBagPropTileBarricade( ref this.mBagBarricadeTileHP3, Tile.Type.PropBarrier_3 );

		// Zone initialisation comes after the bags and goes through mBoardZones, which Start
		// assigns from the same GameObject.
		this.mBoardZones.InitForLevel();
	}
	//**********
	//
	public void DeinitForLevel()
	{
		// Tiles are disowned and returned to their pools first, while the selected grid is still
		// reachable through mBoardZones, and only then are the zones torn down.
		this.ReleaseAllPooledTiles();
		this.mBoardZones.DeinitForLevel();
	}

	//**********
	//
	public void InitForPlay()
	{
		// Resetting to Default replaces the whole flag set, so any input lock or limit left from
		// the previous play is cleared before zone play begins.
		this.SetBoardMode( Game.BoardMode.Default );
		this.mBoardZones.InitForPlay();
	}
	//**********
	//
	public void AddEffectsHandler<T>() where T : BoardEffectsHandler
	{
		// Adds a new handler component of type T to this GameObject and keeps a reference to it;
		// OnTileEffectEvent forwards to that reference. Calling again adds another component and
		// replaces the stored reference.
		this.mBoardEffectsHandler = base.gameObject.AddComponent<T>();
	}


	/*-----------------------------------------------------------------------------------------
		boardmode functions
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void SetBoardMode( Game.BoardMode mode, bool bEnabled = true )
	{
		// Enabling ORs the flag into mMode, except Default, which replaces the whole set.
		// Disabling delegates to ClearBoardMode. For example, with LimitedInput set,
		// SetBoardMode(LockedInput) leaves both flags set, while SetBoardMode(Default) clears
		// both.
		if( bEnabled )
		{
			if( mode == Game.BoardMode.Default )	// cheap reset to default
				this.mMode = Game.BoardMode.Default;
			else
				this.mMode |= mode;					// complex bitwise set and clear operation
		}
		else	// !bEnabled
		{
			this.ClearBoardMode( mode );
		}
	}
	//**********
	//
	public void ClearBoardMode( Game.BoardMode mode )
	{
		// Removes only the bits in mode and leaves the others. With LimitedInput and LockedInput
		// both set, clearing LockedInput leaves LimitedInput in place.
		this.mMode = (this.mMode & ~mode);
	}
	//**********
	//
	public bool IsBoardModeSet( Game.BoardMode mode )
	{
		// True when any bit of mode is present, so a combined mask passes if either flag is set,
		// not only when both are.
		return(( this.mMode & mode ) != 0 );
	}
	//**********
	//
	public void LimitInput( bool bLimited )
	{
		// don't override a locked board mode...
		if( this.IsBoardModeSet( Game.BoardMode.LockedInput ))
			return;

		// Both limit positions are invalidated on every call. After this overload alone,
		// AllowInputAtGPos accepts no cell while LimitedInput is on; the overloads below store the
		// allowed cells after this step.
		this.SetBoardMode( Game.BoardMode.LimitedInput, bLimited );
		this.mGPosLimitInput1.Invalidate();
		this.mGPosLimitInput2.Invalidate();

		// HUD buttons are disabled while input is limited and re-enabled when the limit lifts.
		MonoSingleton<UIController>.Instance.SetButtonGroupEnabled( "Button_HUD", !bLimited );
	}
	//**********
	//
	public void LimitInput( bool bLimited, GridPos limitToGPos1 )
	{
		// Delegates first so the flag and HUD change and the old cells are invalidated. Only then
		// is the single allowed cell stored, and only when limiting.
		this.LimitInput( bLimited );

		if( bLimited )
			this.mGPosLimitInput1 = limitToGPos1;
	}
	//**********
	//
	public void LimitInput( bool bLimited, GridPos limitToGPos1, GridPos limitToGPos2 )
	{
		// Same order as the one-cell overload, storing two allowed cells. AllowInputAtGPos treats
		// the second cell differently depending on the gesture.
		this.LimitInput( bLimited );

		if( bLimited )
		{
			this.mGPosLimitInput1 = limitToGPos1;
			this.mGPosLimitInput2 = limitToGPos2;
		}
	}
	//**********
	//
	public void LimitInputPauseForTileSelect( bool bLimited )
	{
		// don't override a locked board mode...
		if( this.IsBoardModeSet( Game.BoardMode.LockedInput ))
			return;

		// Sets or clears the flag that IsInputPausedForTileSelect reports. Unlike LimitInput, it
		// leaves the HUD buttons and the allowed cells alone.
		this.SetBoardMode( Game.BoardMode.LimitedInputPauseForTileSelect, bLimited );
	}
	//**********
	//
	public bool IsInputPausedForTileSelect()
	{
		return( this.IsBoardModeSet( Game.BoardMode.LimitedInputPauseForTileSelect ));
	}
	//**********
	//
	public void LimitInputToolsOnly( bool bLimited )
	{
		// don't override a locked board mode...
		if( this.IsBoardModeSet( Game.BoardMode.LockedInput ))
			return;

		// While this flag is set, AllowInputAtGPos rejects every board cell.
		this.SetBoardMode( Game.BoardMode.LimitedInputToolsOnly, bLimited );
	}
	//**********
	//
	public void LimitInputToolsOnly( bool bLimited, HeroAbility tool )
	{
		// don't override a locked board mode...
		if( this.IsBoardModeSet( Game.BoardMode.LockedInput ))
			return;

		// The inner call repeats the lock test. Then the HUD group is switched opposite to
		// bLimited and the tool's linked widget is switched with bLimited, so while limited only
		// that tool's widget stays interactive.
		this.LimitInputToolsOnly( bLimited );
		MonoSingleton<UIController>.Instance.SetButtonGroupEnabled( "Button_HUD", !bLimited );
		UIUtil.SetInteractiveUiElementsEnabled( tool.LinkedWidget.gameObject, bLimited );
	}
	//**********
	//
	public void LimitInputPathTilesOnly( bool bLimited )
	{
		// don't override a locked board mode...
		if( this.IsBoardModeSet( Game.BoardMode.LockedInput ))
			return;

		// Path-only input sets SkipMatchEvaluations together with its own flag, so both rise and
		// fall together.
		this.SetBoardMode( Game.BoardMode.LimitedInputPathTilesOnly, bLimited );
		this.SetBoardMode( Game.BoardMode.SkipMatchEvaluations, bLimited );
	}
	//**********
	//
	public void LockInput( bool bLocked )
	{
		// Every limit is cleared first. Each of these calls returns early when LockedInput is
		// already set, so they take effect only when locking from an unlocked state. The lock flag
		// and the HUD group are then set from bLocked.
		this.LimitInput( false );
		this.LimitInputPauseForTileSelect( false );
		this.LimitInputToolsOnly( false );
		this.LimitInputPathTilesOnly( false );
		this.SetBoardMode( Game.BoardMode.LockedInput, bLocked );
		MonoSingleton<UIController>.Instance.SetButtonGroupEnabled( "Button_HUD", !bLocked );
	}
	//**********
	//
	public bool AllowInputAtGPos( GridPos gposTest, LbInput.eGesture gesture = LbInput.eGesture.None )
	{
		// Checks run from strictest to loosest. A lock or tools-only mode rejects every cell,
		// LimitedInput accepts only its stored cells, and path-only mode needs an empty walkable
		// grid tile. With none of these flags set, every position is accepted.
		if( this.IsBoardModeSet( Game.BoardMode.LockedInput ))
			return( false );

		if( this.IsBoardModeSet( Game.BoardMode.LimitedInputToolsOnly ))
			return( false );

		if( this.IsBoardModeSet( Game.BoardMode.LimitedInput ))
		{
			// Drags and swipes have to allow input in either direction so they
			// track both starting and ending gesture cells for allowance.
			if(( mGPosLimitInput1.IsValid() ) && ( mGPosLimitInput1.Equals( gposTest )))
				return( true );

			// The second stored cell counts only for input with no gesture or for drags; any other
			// gesture is accepted only at the first cell. For example, with cells (2,3) and (2,4),
			// a drag at (2,4) passes, while another gesture type at (2,4) is rejected.
			if(( gesture == LbInput.eGesture.None ) || ( gesture == LbInput.eGesture.Drag ))
			{
				if(( mGPosLimitInput2.IsValid() ) && ( mGPosLimitInput2.Equals( gposTest )))
					return( true );
			}

			return( false );
		}

		if( this.IsBoardModeSet( Game.BoardMode.LimitedInputPathTilesOnly ))
		{
			// In path-only mode, a missing grid tile, or one that is not empty and walkable,
			// rejects the input.
			GridTile gridTile = this.GetGridTileAtGPos( gposTest );
			if((gridTile == null) || !gridTile.IsEmptyWalkableGridTile() )
				return false;
		}

		return( true );
	}


	/*-----------------------------------------------------------------------------------------
		FireProjectile
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public ProjectileTile FireProjectile( TileSet.ID ID, Vector3 worldPosStart, Vector3 worldPosEnd, Actor target = null )
	{
		// Takes a projectile from the pool already placed at the start point. If the pool yields
		// nothing, null is returned and nothing fires.
		ProjectileTile projectile = this.RetrievePooledProjectile( worldPosStart );
		if( projectile != null )
		{
			// The direction is flattened to the XY plane. SetLookRotation keeps forward on +Z and
			// turns the up axis toward the target, so a shot from (0,0) to (0,5) keeps the
			// identity orientation, while one to (5,0) turns the up axis to +X.
			Vector3 direction = new Vector3( worldPosEnd.x - worldPosStart.x, worldPosEnd.y - worldPosStart.y, 0f );
			Quaternion rotation;
			rotation = new Quaternion();
			rotation.SetLookRotation( Vector3.forward, direction );
			projectile.transform.rotation = rotation;

			// The tile set restyles the projectile as the requested ID. Any match award left from
			// an earlier use is cleared before the target and the destination are set.
			mTileSet.ChangeTileToType( projectile, ID );

			projectile.mMatchAwardOnHit = Game.MatchAward.None;
			projectile.SetTarget( target );
			projectile.MoveToWorldPosition( worldPosEnd );
		}

		return( projectile );
	}
	//**********
	//
	public void FireRainbowVFXProjectile( Vector3 worldPosStart, Vector3 worldPosEnd, Game.MatchAward matchAwardOnHit = Game.MatchAward.None )
	{
		TileSet.ID id = TileSet.ID.INVALID;
		// Fires only when the tile set defines an unclassified rainbow combo bomb entry; otherwise
		// the call does nothing.
		if( LevelData.Instance.GetTileSet().FindTileSetID( Tile.Type.ComboRainbowBomb, Tile.MatchType.UNCLASSIFIED, out id ))
		{
			ProjectileTile projectile = this.FireProjectile( id, worldPosStart, worldPosEnd, null );
			if( projectile != null )
			{
				// The projectile moves as usual but with its sprite hidden, carries the given
				// award on hit, and gets a 0.15 second time-to-target override.
				projectile.EnableSprite( false );
				projectile.mMatchAwardOnHit = matchAwardOnHit;
				projectile.mTimeToTargetOverride = 0.15f;
			}
		}
	}


	/*-----------------------------------------------------------------------------------------
		SelectActor
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public bool SelectActor( Actor actor )
	{
		// Stores the actor and sends it ActorSelected. A null actor leaves the current selection
		// untouched and returns false. A previous selection is not released here.
		if( actor != null )
		{
			this.mSelectedActor = actor;
			MonoSingleton<LbEventSys>.Instance.SendTo( actor, LbEventID.ActorSelected );

			return( true );
		}
		else
		{
			return( false );
		}
	}
	//**********
	//
	public Actor GetSelectedActor()
	{
		return( this.mSelectedActor );
	}
	//**********
	//
	public void DeselectActor()
	{
		if( this.mSelectedActor != null )
		{
			// The release event is sent before the reference is dropped, so the listener still
			// receives the actor.
			MonoSingleton<LbEventSys>.Instance.SendTo( this.mSelectedActor, LbEventID.ActorReleased );
			this.mSelectedActor = null;
		}
	}
	//**********
	//
	public bool CanAcceptActorMove( Actor actor )
	{
		return( true );
	}
	//**********
	//
	public void EvaluateMovedActor( Actor actor )
	{
	}


	/*-----------------------------------------------------------------------------------------
		SelectGridTile
	-----------------------------------------------------------------------------------------*/
	public bool SelectGridTile( GridTile gridTile )
	{
		// Accepts only playable or walkable grid tiles. The owned game tile is flagged as selected
		// only while it is in play, but the TileSelected broadcast goes out for every accepted
		// grid tile.
		if( gridTile.IsPlayableGridTile() || gridTile.IsWalkableGridTile() )
		{
			this.mSelectedGridTile = gridTile;

			GameTile gameTile = gridTile.GetOwnedGameTile();
			if(( gameTile != null )	&& ( gameTile.isInPlay ))
				gameTile.isSelected = true;

			GameEventSys.evtTile.Broadcast( LbEventID.TileSelected, gridTile );
			return( true );
		}
		else
		{
			return( false );
		}
	}
	//**********
	//
	public GridTile GetSelectedGridTile()
	{
		return( this.mSelectedGridTile );
	}
	//**********
	//
	public void DeselectGridTile()
	{
		if( this.mSelectedGridTile != null )
		{
			// Reads the game tile the cell owns now, so the flag is cleared on whichever tile
			// occupies the cell at release time.
			GameTile gameTile = this.mSelectedGridTile.GetOwnedGameTile();
			if( gameTile != null ) // in separate if-statment to ensure mSelectedGridTile is always deselected
				gameTile.isSelected = false;

			// TileReleased is broadcast with the grid tile before the stored reference is cleared.
			GameEventSys.evtTile.Broadcast( LbEventID.TileReleased, this.mSelectedGridTile );
			this.mSelectedGridTile = null;
		}			
	}


	/*-----------------------------------------------------------------------------------------
		EvaluateMovedGameTile
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public bool CanAcceptGameTileMove( GameTile tileMoved, GridPos gposMoveTo )
	{
		// Only a tile that is currently swapped can be accepted; null or unswapped tiles are
		// refused at once. The tile's minimum match count then picks the rule: 0 allows any move,
		// 1 judges the move by the linked tile, and anything higher needs a real run in the
		// destination's row or column.
		if(( tileMoved == null ) || ( tileMoved.isSwapped == false ))
			return( false );

		int minCountForMatch = tileMoved.GetMinimumTileCountForMatchAward();
		if( minCountForMatch == 0 )	// free moving a combo tile is fine
			return( true );

		if( minCountForMatch == 1 )	// free moving a combo tile on an actor is fine
		{
			// With a count of 1, the move needs a linked tile that either sits on a directly
			// matchable enemy or is itself simply matchable or a combo tile.
			Tile linked = tileMoved.GetLinkedMatchableTile();
			if( linked == null )
				return( false );

			Actor actor = linked.assignedEnemy;
			if(( actor != null ) && ( actor.IsDirectlyMatchable() ))
				return( true );

			return(linked.IsSimpleMatchable() || linked.IsComboGameTile());
		}

		bool bFoundMatch = false;

		// look for horizontal matches
		this.mMatchTracker.Reset( null );
		// Scans the whole visible row through the destination, reading the swapped counterpart at
		// each cell so the board is judged as if the swap had already happened. A tile the tracker
		// does not accept ends the current run: if that run already holds a match, the move is
		// accepted; otherwise a new run starts from that tile. mGPosTemp is the shared scratch
		// position.
		this.mGPosTemp.Set( LevelData.Instance.ColumnVisibleFirst(), gposMoveTo.mRow );
		while(( this.mGPosTemp.mCol <= LevelData.Instance.ColumnVisibleLast() ) && ( bFoundMatch == false ))
		{
			Tile tile = this.GetMatchableTileAtGPos( this.mGPosTemp, true );	// always check counterpart
			if( this.mMatchTracker.EvaluateTile( tile ) != MatchTracker.Result.Accept )
			{
				if( this.mMatchTracker.HaveMatches() )
					return( true );

				// restart the run from this tile
				this.mMatchTracker.Reset( tile );
			}

			// Also catches a run that completes a match on an accepted tile, which ends the loop
			// before the end of the row.
			bFoundMatch = this.mMatchTracker.HaveMatches();
			++this.mGPosTemp.mCol;
		}

		if( bFoundMatch )
			return( true );

		// look for vertical matches
		this.mMatchTracker.Reset( null );
		// The same scan, restarted, down the visible column through the destination.
		this.mGPosTemp.Set( gposMoveTo.mCol, LevelData.Instance.RowVisibleFirst() );
		while(( this.mGPosTemp.mRow <= LevelData.Instance.RowVisibleLast() ) && ( bFoundMatch == false ))
		{
			Tile tile = this.GetMatchableTileAtGPos( this.mGPosTemp, true );	// always check counterpart
			if( this.mMatchTracker.EvaluateTile( tile ) != MatchTracker.Result.Accept )
			{
				if( this.mMatchTracker.HaveMatches() )
					return( true );

				// restart the run from this tile
				this.mMatchTracker.Reset( tile );
			}

			bFoundMatch = this.mMatchTracker.HaveMatches();
			++this.mGPosTemp.mRow;
		}

		return( bFoundMatch );
	}


	/*-----------------------------------------------------------------------------------------
		EvaluateBoardForMatches
	-----------------------------------------------------------------------------------------*/
	//**********
	// if any critters are matched, consecutive loops through the board will effectively
	// "crawl" the lines and cross bombs up the line each time we update the board
	public UpdateStatus EvaluateBoardForMatchesAndNearMatches()
	{
		// Starts as settled and becomes in-flux as soon as the column pass meets a visible
		// matchable tile that is not completely settled. The row pass does not change it.
		UpdateStatus statusReturned = UpdateStatus.TilesSettled;

		// Both trackers start clean. The near-match tracker then builds up over both passes, while
		// the match tracker is flushed run by run.
		this.mNearMatchTracker.Reset();
		this.mMatchTracker.Reset( null );

		// Column pass: each visible column is walked top to bottom. When a tile breaks the current
		// run, the finished run is first offered to the near-match tracker, then its awards are
		// applied with vertical motion, and a new run starts at the breaking tile.
		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				Tile tile = this.GetMatchableTileAtGPos( col, row, true );

				if(( tile != null ) && ( tile.IsCompletelySettled() == false ))
					statusReturned = UpdateStatus.TilesInFlux;

				MatchTracker.Result result = this.mMatchTracker.EvaluateTile( tile );

				// A DelayEvaluation result ends the whole scan at once. The row pass and the
				// drop-tile check are skipped for this update, and the board reports in-flux.
				if( result == MatchTracker.Result.DelayEvaluation )
				{
					// defer near match board evaluation until columns are refilled
					this.mNearMatchTracker.DelayEvaluation();

					// signal status as in-flux
					return( UpdateStatus.TilesInFlux );
				}
				else if( result == MatchTracker.Result.Reject )
				{
					// file the previous matches and restart
					this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Vertical );
					this.mMatchTracker.ApplyMatchAwardsAndReset( Tile.MotionType.Vertical, tile );	// apply matches in the just-ending motion
				}
			}

			// At the end of a column no following tile can break the last run, so it is flushed
			// explicitly, with a null tile to restart from.
			this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Vertical );
			this.mMatchTracker.ApplyMatchAwardsAndReset( Tile.MotionType.Vertical, null );		// apply final matches in this motion
		}

		// Row pass: the same run logic along each visible row, using horizontal motion. Tile
		// settledness is not checked again here.
		this.mMatchTracker.Reset( null );

		for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
		{
			for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
			{
				Tile tile = this.GetMatchableTileAtGPos( col, row, true );

				MatchTracker.Result result = this.mMatchTracker.EvaluateTile( tile );

				if( result == MatchTracker.Result.Reject )
				{
					this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Horizontal );
					this.mMatchTracker.ApplyMatchAwardsAndReset( Tile.MotionType.Horizontal, tile );	// apply matches in the just-ending motion
				}
			}

			this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Horizontal );
			this.mMatchTracker.ApplyMatchAwardsAndReset( Tile.MotionType.Horizontal, null );		// apply final matches in this motion
		}

		// Drop tiles are checked after both passes on every update that was not cut short; their
		// boolean result is not used here.
		this.EvaluateBoardForDropTileMatches();
		return( statusReturned );
	}


	/*-----------------------------------------------------------------------------------------
		EvaluateBoardForNearMatches
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public bool EvaluateBoardForNearMatches( int columnFirst, int columnLast, int rowFirst, int rowLast )
	{
		// Same column-then-row sweep as the full evaluation, but over an inclusive range the
		// caller chooses, and on owned game tiles. Runs only feed the near-match tracker: the
		// match tracker is reset instead of applied, so nothing is destroyed. Returns whether at
		// least one near match was found, which the spawn and shuffle loops use as their success
		// test.
		this.mNearMatchTracker.Reset();
		this.mMatchTracker.Reset( null );

		for( int col = columnFirst; col <= columnLast; ++col )
		{
			for( int row = rowFirst; row <= rowLast; ++row )
			{
				GameTile gameTile = this.GetGameTileAtGPos( col, row );

				MatchTracker.Result result = this.mMatchTracker.EvaluateTile( gameTile );

				if( result != MatchTracker.Result.Accept )
				{
					this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Vertical );
					this.mMatchTracker.Reset( gameTile );
				}
			}

			this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Vertical );
			this.mMatchTracker.Reset( null );
		}

		this.mMatchTracker.Reset( null );

		for( int row = rowFirst; row <= rowLast; ++row )
		{
			for( int col = columnFirst; col <= columnLast; ++col )
			{
				GameTile gameTile = this.GetGameTileAtGPos( col, row );

				MatchTracker.Result result = this.mMatchTracker.EvaluateTile( gameTile );
				if( result != MatchTracker.Result.Accept )
				{
					this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Horizontal );
					this.mMatchTracker.Reset( gameTile );
				}
			}

			this.mNearMatchTracker.EvaluateNearMatches( this, this.mMatchTracker, Tile.MotionType.Horizontal );
			this.mMatchTracker.Reset( null );
		}

		return( this.mNearMatchTracker.HaveNearMatches() );
	}


	/*-----------------------------------------------------------------------------------------
		EvaluateBoardForDropTileMatches
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public bool EvaluateBoardForDropTileMatches()
	{
		// Runs only when the level uses one of four falling or hazard mechanics; otherwise it
		// returns false without touching the tracker.
		bool bMatchProcessed = false;

		// dropping tiles can sometimes be destructable OR can sometimes trigger destructability on another tile, but never both
		if( LevelData.Instance.UsingGameMechanics( Game.Mechanics.ClassicDropTiles ) ||
			LevelData.Instance.UsingGameMechanics( Game.Mechanics.GroundHazards ) ||
			LevelData.Instance.UsingGameMechanics( Game.Mechanics.FallingTreasure ) ||
			LevelData.Instance.UsingGameMechanics( Game.Mechanics.FallingHazards ))
		{
			this.mMatchTracker.Reset( null );
			// Every tile added below is forced to the SysAutoDestruct award.
			this.mMatchTracker.SetForcedAward( Game.MatchAward.SysAutoDestruct );

			for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
			{
				for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
				{
					GridTile gridTile = this.GetGridTileAtGPos( col, row );
					if( gridTile != null )
					{
						// For each cell the owned game tile is tried first, and the underlay only
						// if the first was not added, so each cell contributes at most one drop
						// tile per pass. A true result tells UpdateAndRefillGridTiles to skip its
						// refill this update.
						if(this.mMatchTracker.AddOnlyIfDespawnableDropTile( gridTile.GetOwnedGameTile() ))
							bMatchProcessed = true;
						else if (this.mMatchTracker.AddOnlyIfDespawnableDropTile(gridTile.GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay)))
							bMatchProcessed = true;
					}
				}
			}

			this.mMatchTracker.ApplyMatchAwardsAndReset( Tile.MotionType.Vertical );
		}

		return bMatchProcessed;
	}	


	/*-----------------------------------------------------------------------------------------
		EvaluateMovedGameTile
	-----------------------------------------------------------------------------------------*/
	//**********
	// called when a GameTile is actively being moved (by drag, for example)
	public void EvaluateMovedGameTile( GameTile tileMoved, GridPos gposMoveTo )
	{
		// sanity check
		if( tileMoved == null )
			return;

		// Handles a combo tile moved onto another tile. The combination of the two combo types
		// picks the award, with the moved tile as focus and its own motion as direction. Non-combo
		// moved tiles, and combo tiles already matched, do nothing here.
		Tile linked = tileMoved.GetLinkedMatchableTile();

		// if we're a combo line, we've got a special combination to follow
		if( tileMoved.mTileType == Tile.Type.ComboLineBomb )
		{
			if( tileMoved.IsMatched() == false )
			{
				if( linked != null )
				{
					if( linked.mTileType == Tile.Type.ComboLineBomb )
					{
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.LineLine, tileMoved.mMatchMotion );
						return;
					}
					else if( linked.mTileType == Tile.Type.ComboCrossBomb )
					{
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.LineCross, tileMoved.mMatchMotion );
						return;
					}
					else if( linked.mTileType == Tile.Type.ComboRainbowBomb )
					{
						// Pairing with a rainbow despawns the partner and triggers LineRainbow.
						// Unlike the line and cross pairings, it does not return, so the plain
						// Line trigger below fires too.
						linked.AutoDespawn();
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.LineRainbow, tileMoved.mMatchMotion );
					}
				}

				// Reached with no partner, with a non-combo partner, or after the rainbow pairing.
				this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.Line, tileMoved.mMatchMotion );
			}
		}
		// or, if we're a combo cross, we've got a different special combination to follow
		else if( tileMoved.mTileType == Tile.Type.ComboCrossBomb )
		{
			if( tileMoved.IsMatched() == false )
			{
				if( linked != null )
				{
					if( linked.mTileType == Tile.Type.ComboLineBomb )
					{
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.LineCross, tileMoved.mMatchMotion );
						return;
					}
					else if( linked.mTileType == Tile.Type.ComboCrossBomb )
					{
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.CrossCross, tileMoved.mMatchMotion );
						return;
					}
					else if( linked.mTileType == Tile.Type.ComboRainbowBomb )
					{
						// Same as the line case: a rainbow partner is despawned, CrossRainbow
						// fires, and then control falls through to the plain Cross trigger.
						linked.AutoDespawn();
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.CrossRainbow, tileMoved.mMatchMotion );
					}
				}

				this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.Cross, tileMoved.mMatchMotion );
			}
		}
		// or, if we're a combo rainbow, we've got a different different special combination to follow
		else if( tileMoved.mTileType == Tile.Type.ComboRainbowBomb )
		{
			if( tileMoved.IsMatched() == false )
			{
				if( linked != null )
				{
					// Rainbow plus a line or cross despawns the partner, then triggers the
					// matching rainbow award followed by the partner's own blast, centred on the
					// moved tile. A rainbow with no partner does nothing.
					if( linked.mTileType == Tile.Type.ComboLineBomb )
					{
						linked.AutoDespawn();
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.LineRainbow, tileMoved.mMatchMotion );
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.Line, tileMoved.mMatchMotion );
					}
					else if( linked.mTileType == Tile.Type.ComboCrossBomb )
					{
						linked.AutoDespawn();
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.CrossRainbow, tileMoved.mMatchMotion );
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.Cross, tileMoved.mMatchMotion );
					}
					else if( linked.mTileType == Tile.Type.ComboRainbowBomb )
					{
						// Two rainbows despawn both tiles and trigger SuperRainbow, which targets
						// every destructable non-combo tile on the visible board.
						tileMoved.AutoDespawn();
						linked.AutoDespawn();
						this.TriggerMatchAtGPos( tileMoved, gposMoveTo, Game.MatchAward.SuperRainbow, tileMoved.mMatchMotion );
					}
					else
					{
						// With an ordinary partner, the rainbow takes on the partner's match type
						// before Rainbow is triggered, so the blast is aimed at that match type.
						tileMoved.SetMatchType(linked.GetMatchType());
						this.TriggerMatchAtGPos(tileMoved, gposMoveTo, Game.MatchAward.Rainbow, tileMoved.mMatchMotion);
					}
				}
			}
		}
	}


	/*-----------------------------------------------------------------------------------------
		EvaluateMatchedTile
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void EvaluateMatchedTile( GameTile tileMatched )
	{
		// Turns a matched combo tile into its blast. Auto-despawning tiles are skipped, and so are
		// line, cross or rainbow combos that were selected when matched. Each bomb's carried award
		// is cleared before its own blast is triggered at its position.
		if( tileMatched.IsAutoDespawning() == true )
			return;

		// if we're a combo line, we got matched with other tiles, so we explode into a line blast
		else if(( tileMatched.mTileType == Tile.Type.ComboLineBomb ) && ( tileMatched.wasSelectedWhenMatched == false ))
		{
			// The line fires across the match direction: a tile matched in a horizontal run blasts
			// its column, and one matched in a vertical run blasts its row. Auto-destructing tiles
			// use their stored motion instead of deducing one from the epicenter.
			Tile.MotionType motion = tileMatched.IsAutoDestructing()
				? tileMatched.mMatchMotion
				: tileMatched.DeduceMatchMotionFromEpicenter();

			tileMatched.ClearMatchAward();

			if( motion == Tile.MotionType.Horizontal )
				this.TriggerMatchAtGPos( tileMatched, tileMatched.mGPos, Game.MatchAward.Line, Tile.MotionType.Vertical );
			else
				this.TriggerMatchAtGPos( tileMatched, tileMatched.mGPos, Game.MatchAward.Line, Tile.MotionType.Horizontal );
		}
		// or, if we're a combo cross, we've exploded into a line blast
		else if(( tileMatched.mTileType == Tile.Type.ComboCrossBomb ) && ( tileMatched.wasSelectedWhenMatched == false ))
		{
			tileMatched.ClearMatchAward();
			this.TriggerMatchAtGPos( tileMatched, tileMatched.mGPos, Game.MatchAward.Cross, tileMatched.mMatchMotion );
		}
		// or, if we're a combo rainbow, we've exploded in a random rainbow blast
		else if(( tileMatched.mTileType == Tile.Type.ComboRainbowBomb ) && ( tileMatched.wasSelectedWhenMatched == false ))
		{
			tileMatched.ClearMatchAward();
			
			// A random basic tile ID from the shuffle bag supplies the match type the rainbow will
			// clear. The isSwapped flag is then forced on before the blast is triggered.
			TileSet.ID randFillTileSetID = this.GetRandomBasicTileSetID();
			Tile.MatchType matchType = mTileSet.GetMatchType( randFillTileSetID );
			tileMatched.SetMatchType( matchType );
			tileMatched.isSwapped = true;	// cheat this so line blasting works
			
			this.TriggerMatchAtGPos( tileMatched, tileMatched.mGPos, Game.MatchAward.Rainbow, tileMatched.mMatchMotion );
		}
		// or, if we're a combo bomb, we're a pop-type bomb explosion
		else if(tileMatched.mTileType == Tile.Type.ComboBomb)
		{
			tileMatched.ClearMatchAward();
			// A plain bomb clears the 3x3 block around itself, with unspecified motion.
			this.TriggerMatchAtGPos(tileMatched, tileMatched.mGPos, Game.MatchAward.BlastAll3x3);
		}
		else if( tileMatched.IsCollectibleGameTile() )
		{
			// Collectibles raise an award event instead of a blast.
			GameEventSys.evtTile.Broadcast( LbEventID.PlayerAwardCollectible, tileMatched );
		}
	}

	//**********
	//
	public bool EvaluateAdjacentMatchTiles(Tile tileCenter, bool aboveOrBelowOnly = false, Game.MatchAward awardType = Game.MatchAward.Adjacent)
	{
		// Props, indirectly matchable tiles and auto-despawning tiles never set off adjacent hits.
		// Otherwise the neighbours are collected and applied with the centre tile's motion, and
		// the result of ApplyMatchAwardsAndReset is returned.
		if( tileCenter.IsPropTile() )
			return( false );

		if( tileCenter.IsIndirectlyMatchable() )
			return( false );

		if( tileCenter.IsAutoDespawning() )
			return( false );

		this.AddAdjacentMatchableTilesToTracker( tileCenter.mGPos, aboveOrBelowOnly, awardType );

		// apply the match awards and clear the tracker list
		return( this.mMatchTracker.ApplyMatchAwardsAndReset( tileCenter.mMatchMotion ));
	}
	//**********
	//
	public bool EvaluateAdjacentMatchTiles(Actor actorCenter, bool aboveOrBelowOnly = false, Game.MatchAward awardType = Game.MatchAward.Adjacent)
	{
		// An actor not standing on a path node has no centre cell, so nothing is hit. Otherwise
		// its neighbours are applied with unspecified motion.
		if(actorCenter.pathGridNodeCurrent == null)
			return(false);

		this.AddAdjacentMatchableTilesToTracker( actorCenter.pathGridNodeCurrent.mGPos, aboveOrBelowOnly, awardType );

		// apply the match awards and clear the tracker list
		return( this.mMatchTracker.ApplyMatchAwardsAndReset( Tile.MotionType.Unspecified ));
	}
	//**********
	//
	private void AddAdjacentMatchableTilesToTracker(GridPos gposCenter, bool aboveOrBelowOnly = false, Game.MatchAward awardType = Game.MatchAward.Adjacent)
	{
		// Fills the shared tracker, forced to awardType, with the centre cell's underlay and, if
		// walkable, its grid tile, then with the four orthogonal neighbours. Only tiles accepted
		// by AddOnlyIfIndirectlyMatched get the centre as their epicenter.
		this.mMatchTracker.Reset( null );
		this.mMatchTracker.SetForcedAward( awardType );

		Tile tile = null;

		GridTile centerDropTile = GetGridTileAtGPos( gposCenter );
		if( centerDropTile != null )
		{
			tile = centerDropTile.GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay);
			if(this.mMatchTracker.AddOnlyIfIndirectlyMatched( tile ))
				tile.mMatchEpicenter = gposCenter;

			if (centerDropTile.IsWalkableGridTile() && this.mMatchTracker.AddOnlyIfIndirectlyMatched(centerDropTile))	// don't hit unmovable tiles
				centerDropTile.mMatchEpicenter = gposCenter;
		}

		// With aboveOrBelowOnly set, only the centre cell's underlay and grid tile are collected.
		if( aboveOrBelowOnly )
			return;

		// left
		tile = this.GetMatchableTileAtGPos( gposCenter.mCol - 1, gposCenter.mRow );
		if( this.mMatchTracker.AddOnlyIfIndirectlyMatched( tile ))
			tile.mMatchEpicenter = gposCenter;

		// right
		tile = this.GetMatchableTileAtGPos( gposCenter.mCol + 1, gposCenter.mRow );
		if( this.mMatchTracker.AddOnlyIfIndirectlyMatched( tile ))
			tile.mMatchEpicenter = gposCenter;

		// up
		tile = this.GetMatchableTileAtGPos( gposCenter.mCol, gposCenter.mRow - 1 );
		if( this.mMatchTracker.AddOnlyIfIndirectlyMatched( tile ))
			tile.mMatchEpicenter = gposCenter;

		// down
		tile = this.GetMatchableTileAtGPos( gposCenter.mCol, gposCenter.mRow + 1 );
		if(tile != null)
		{
			if(this.mMatchTracker.AddOnlyIfIndirectlyMatched( tile ))
				tile.mMatchEpicenter = gposCenter;

			// special rule for falling hazards breaking around their area while they are falling
			if ( LevelData.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards) )
			{
				// check if the hazard might have left the prop area (i.e. is falling over a hole)
				centerDropTile = GetGridTileAtGPos( tile.mGPos );
				if(centerDropTile != null)
				{
					GameTile falling = centerDropTile.GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay);
					if(falling != null && !falling.alignedWithParent && this.mMatchTracker.AddOnlyIfIndirectlyMatched( falling ))
						tile.mMatchEpicenter = gposCenter;
				}
			}
		}
	}
	//**********
	// triggerFocus is a Tile that is accessible even outside of a BoardManager context
	public void TriggerMatchAtGPos(Tile tileFocus, GridPos gposEffect, TileMatchPattern pattern, Tile.MotionType motion = Tile.MotionType.Unspecified, float timeDelay = 0f)
	{
		// An invalid position does nothing. Otherwise the pattern adds its own cells around the
		// position, all forced to the pattern's award, and they are applied together with the
		// given motion.
		if( ! gposEffect.IsValid() )
			return;

		this.mMatchTracker.Reset( null );
		this.mMatchTracker.SetForcedAward(pattern.mMatchApplied);
		pattern.AddTilesToMatchTracker(this.mMatchTracker, gposEffect, timeDelay);

		// apply the match awards and clear the tracker list
		this.mMatchTracker.ApplyMatchAwardsAndReset( motion );
	}
	//**********
	// triggerFocus is a Tile that is accessible even outside of a BoardManager context
	public void TriggerMatchAtGPos( Tile tileFocus, GridPos gposEffect, Game.MatchAward award, Tile.MotionType motion = Tile.MotionType.Unspecified, float timeDelay = 0f )
	{
		// An invalid position is ignored. The award decides which cells enter the tracker and
		// which blast VFX play. All cells are forced to that award and applied together with the
		// given motion once the switch ends.
		if( ! gposEffect.IsValid() )
			return;

		this.mMatchTracker.Reset( null );
		this.mMatchTracker.SetForcedAward( award );

		// The motion at right angles to motion, used by LineCross for its second blast.
		Tile.MotionType orthoMotion = Tile.GetMotionOrthogonalTo( motion );

		ParticleSystem vfxPrefab = null;

		switch( award )
		{
			// a handful of static (i.e., 1x1) blasts
			case Game.MatchAward.BlastAll1x1:
			case Game.MatchAward.BlastEnemyAutoKill:
			case Game.MatchAward.BlastRainbow:
			case Game.MatchAward.StrikeWhip:
			case Game.MatchAward.StrikeMonkey:
			{
				// Offsets 0..0 add only the effect cell itself.
				this.AddMatchableTilesInSquareToTracker( gposEffect, 0, 0, timeDelay );
			}
			break;

			// a 3x3 bomb burst
			case Game.MatchAward.BlastAll3x3:
			{
				// Offsets -1..1 on both axes cover the 3x3 block around the cell; for (4,4) that
				// is columns 3 to 5 and rows 3 to 5.
				this.AddMatchableTilesInSquareToTracker( gposEffect, -1, 1, timeDelay );
			}
			break;

			// a single line based blast
			case Game.MatchAward.Line:
			{
				// add the line burst vfx
				GameControl.GameVFX().AttachComboLineBombVFX( tileFocus, motion );

				// add a row or column of tiles to match in the match tracker
				if( motion == Tile.MotionType.Horizontal )
					this.AddMatchableTilesInRowsToTracker( gposEffect, 0, 0 );
				else
					this.AddMatchableTilesInColumnsToTracker( gposEffect, 0, 0 );
			}
			break;

			// a row plus column burst
			case Game.MatchAward.LineLine:
			{
				// LineLine clears the whole visible row and column through the effect cell, the
				// same cells that Cross clears, and both attach the cross-bomb VFX.
				GameControl.GameVFX().AttachComboCrossBombVFX( tileFocus );

				// add rows and columns of tiles to match in the match tracker
				this.AddMatchableTilesInRowsToTracker( gposEffect, 0, 0 );
				this.AddMatchableTilesInColumnsToTracker( gposEffect, 0, 0 );
			}
			break;

			// a cross bomb burst
			case Game.MatchAward.Cross:
			{
				// add the bomb burst vfx
				GameControl.GameVFX().AttachComboCrossBombVFX( tileFocus );

				// add rows and columns of tiles to match in the match tracker
				this.AddMatchableTilesInRowsToTracker( gposEffect, 0, 0 );
				this.AddMatchableTilesInColumnsToTracker( gposEffect, 0, 0 );
			}
			break;

			// horizontal and vertical line blast, possibly
			case Game.MatchAward.LineCross:
			{
				// Clears one line along motion through the effect cell, then a line across motion
				// through both the focus tile's cell and the effect cell, attaching line VFX to
				// each. With focus (2,5), effect (3,5) and horizontal motion, that is row 5 plus
				// columns 2 and 3. If no line VFX prefab is available, no cells are added for this
				// award.
				vfxPrefab = GameControl.GameVFX().GetComboLineBombVFX();
				if( vfxPrefab != null )
				{
					// triggerFocus line burst vfx
					this.AddVFXToMatchableTile( tileFocus.mGPos, vfxPrefab, motion );

					// affected tiles
					if( motion == Tile.MotionType.Horizontal )
						this.AddMatchableTilesInRowsToTracker( gposEffect, 0, 0 );
					else
						this.AddMatchableTilesInColumnsToTracker( gposEffect, 0, 0 );

					// effect line burst vfx
					this.AddVFXToMatchableTile( tileFocus.mGPos, vfxPrefab, orthoMotion );
					this.AddVFXToMatchableTile( gposEffect, vfxPrefab, orthoMotion );

					// affected tiles
					if( orthoMotion == Tile.MotionType.Horizontal )
					{
						this.AddMatchableTilesInRowsToTracker( tileFocus.mGPos, 0, 0 );
						this.AddMatchableTilesInRowsToTracker( gposEffect, 0, 0 );
					}
					else
					{
						this.AddMatchableTilesInColumnsToTracker( tileFocus.mGPos, 0, 0 );
						this.AddMatchableTilesInColumnsToTracker( gposEffect, 0, 0 );
					}
				}
			}
			break;

			// three rows and three columns
			case Game.MatchAward.CrossCross:
			{
				// Three full rows and three full columns centred on the effect cell; for (4,4)
				// that is rows 3 to 5 and columns 3 to 5 across the visible board. The straddling
				// VFX needs the prefab, but the cells are added either way.
				vfxPrefab = GameControl.GameVFX().GetComboLineBombVFX();
				if( vfxPrefab != null )
				{
					// add a line of vfx straddling the burst display
					this.AddVFXToMatchableTilesAboveBelow( gposEffect, vfxPrefab, -1, 1, Tile.MotionType.Horizontal );
					this.AddVFXToMatchableTilesLeftRight( gposEffect, vfxPrefab, -1, 1, Tile.MotionType.Vertical );
				}

				// add 3 rows and columns of tiles to match in the match tracker
				this.AddMatchableTilesInRowsToTracker( gposEffect, -1, 1 );
				this.AddMatchableTilesInColumnsToTracker( gposEffect, -1, 1 );
			}
			break;

			case Game.MatchAward.Rainbow:
			{
				// A combo focus is only tagged with the Rainbow award here, which defers its
				// blast. Any other focus clears just the effect cell, and a null focus adds
				// nothing.
				if( tileFocus != null )
				{
					if( tileFocus.IsComboGameTile() )
						tileFocus.SetMatchAward( Game.MatchAward.Rainbow, Tile.MatchType.UNCLASSIFIED, tileFocus.mMatchMotion, -1f );
					else
						this.AddMatchableTilesInSquareToTracker( gposEffect, 0, 0, timeDelay );
				}
			}
			break;

			// a full board rainbow blast
			case Game.MatchAward.SuperRainbow:
			{
				// add all matchable tiles in play to the tracker
				for( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); ++col )
				{
					for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
					{
						// Every visible matchable tile that the tracker accepts as destructable
						// and non-combo is added, each pointing back to the effect cell.
						Tile tile = this.GetMatchableTileAtGPos( col, row );
						if( tile != null )
						{
							// add all tiles directly to the match tracker with the epicenter where this started
							if( this.mMatchTracker.AddOnlyIfDestructableNonCombo( tile ))
								tile.mMatchEpicenter = gposEffect;
						}
					}
				}
			}
			break;

			case Game.MatchAward.LineRainbow:
			{
				// mark original tile to delegate back to a special line blast
				if( tileFocus != null )
					tileFocus.SetMatchAward( Game.MatchAward.LineRainbow, Tile.MatchType.UNCLASSIFIED, tileFocus.mMatchMotion, -1f );
			}
			break;

			case Game.MatchAward.CrossRainbow:
			{
				// mark original tile to delegate back to a special cross blast
				if( tileFocus != null )
					tileFocus.SetMatchAward( Game.MatchAward.CrossRainbow, Tile.MatchType.UNCLASSIFIED, Tile.MotionType.Unspecified, -1f );
			}
			break;

			// Enemy hits clear a single cell and enemy blasts a 3x3 block, each carrying the time
			// delay. EnemyCross1x1 adds no cells in this switch.
			case Game.MatchAward.EnemyHit:
				this.AddMatchableTilesInSquareToTracker( gposEffect, 0, 0, timeDelay );
				break;

			case Game.MatchAward.EnemyBlast3x3:
				this.AddMatchableTilesInSquareToTracker( gposEffect, -1, 1, timeDelay );
				break;

			case Game.MatchAward.EnemyCross1x1:
				break;
		}

		// apply the match awards and clear the tracker list
		this.mMatchTracker.ApplyMatchAwardsAndReset( motion );
	}

	//**********
	//
	protected void AddMatchableTilesInRowsToTracker( GridPos gposEpicenter, int rowStart, int rowEnd )
	{
		// rowStart..rowEnd are offsets from the epicenter row, so 0,0 means one row and -1,1 means
		// three. Each visible column in those rows is read with its swapped counterpart, and only
		// destructable tiles are added and stamped with the epicenter.
		for( int vert = rowStart; vert <= rowEnd; ++vert )
		{
			for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
			{
				// NOTE that we ignore unsettled tiles in this match test to avoid interfering with the evaluation flow
				Tile tile = this.GetMatchableTileAtGPos( col, ( gposEpicenter.mRow + vert ), true, true );
				if( tile != null )
				{
					if( this.mMatchTracker.AddOnlyIfDestructable( tile ))
						tile.mMatchEpicenter = gposEpicenter;
				}
			}
		}
	}
	//**********
	//
	protected void AddMatchableTilesInColumnsToTracker( GridPos gposEpicenter, int colStart, int colEnd )
	{
		// colStart..colEnd are offsets from the epicenter column, walked over every visible row.
		// The counterpart and destructable rules are the same as for rows.
		for( int horz = colStart; horz <= colEnd; ++horz )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				// NOTE that we ignore unsettled tiles in this match test to avoid interfering with the evaluation flow
				Tile tile = this.GetMatchableTileAtGPos( gposEpicenter.mCol + horz, row, true, true );
				if( tile != null )
				{
					if( this.mMatchTracker.AddOnlyIfDestructable( tile ))
						tile.mMatchEpicenter = gposEpicenter;
				}
			}
		}
	}
	//**********
	//
	protected void AddMatchableTilesInSquareToTracker( GridPos gposEpicenter, int min, int max, float timeDelay )
	{
		// in order, left to right...
		for( int row = min; row <= max; ++row )
		{
			// Visits every cell whose column and row offsets both fall within min..max, row by
			// row. Each destructable tile gets the epicenter and the time delay, so the blast can
			// be staggered.
			for( int col = min; col <= max; ++col )
			{
				// NOTE that we ignore unsettled tiles in this match test to avoid interfering with the evaluation flow
				Tile tile = this.GetMatchableTileAtGPos( gposEpicenter.mCol + col, gposEpicenter.mRow + row, true, true );
				if( tile != null )
				{
					if( this.mMatchTracker.AddOnlyIfDestructable( tile ))
					{
						tile.mMatchEpicenter = gposEpicenter;
						tile.mMatchTimeDelay = timeDelay;
					}
				}
			}
		}
	}

	//**********
	//
	protected void AddVFXToMatchableTile( GridPos gposEpicenter, ParticleSystem vfxPrefab, Tile.MotionType motion = Tile.MotionType.Unspecified )
	{
		// VFX is attached only where a matchable tile exists; empty cells get none.
		Tile tile = GetMatchableTileAtGPos( gposEpicenter );
		if( tile != null )
		{
			GameControl.GameVFX().AttachVFX( tile, vfxPrefab, motion );
		}
	}
	//**********
	//
	protected void AddVFXToMatchableTilesAboveBelow( GridPos gposEpicenter, ParticleSystem vfxPrefab, int above, int below, Tile.MotionType motion = Tile.MotionType.Unspecified )
	{
		// above..below are row offsets; -1..1 covers the cell and the cells directly above and
		// below it.
		for( int vert = above; vert <= below; ++vert )
		{
			Tile tile = GetMatchableTileAtGPos( gposEpicenter.mCol, ( gposEpicenter.mRow + vert ));
			if( tile != null )
			{
				GameControl.GameVFX().AttachVFX( tile, vfxPrefab, motion );
			}
		}
	}
	//**********
	//
	protected void AddVFXToMatchableTilesLeftRight( GridPos gposEpicenter, ParticleSystem vfxPrefab, int left, int right, Tile.MotionType motion = Tile.MotionType.Unspecified )
	{
		// left..right are column offsets along the epicenter's row; -1..1 covers the cell and its
		// two side neighbours.
		for( int horz = left; horz <= right; ++horz )
		{
			Tile tile = GetMatchableTileAtGPos( gposEpicenter.mCol + horz, gposEpicenter.mRow );
			if( tile != null )
			{
				GameControl.GameVFX().AttachVFX( tile, vfxPrefab, motion );
			}
		}
	}


	/*-----------------------------------------------------------------------------------------
		Board info functions
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public int CountPlayableGridTiles( bool bEmptyPlayableOnly = false )
	{
		// Counts playable grid tiles in the visible area, or with bEmptyPlayableOnly, only the
		// empty ones.
		int count = 0;

		for( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if((gridTile != null) && gridTile.IsPlayableGridTile())
				{
					if( ! bEmptyPlayableOnly || gridTile.IsEmptyPlayableGridTile() )
						++count;
				}
			}
		}

		return( count );
	}
	//**********
	//
	public int CountEmptyGridTilesInColumn( int col )
	{
		int count = 0;

		for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++ row)
		{
			// Reuses the shared mGPosTemp scratch position, so its previous value is overwritten.
			mGPosTemp.Set( col, row );
			GridTile gridTile = this.GetGridTileAtGPos( mGPosTemp );

			if( ( gridTile != null ) && gridTile.IsEmptyPlayableGridTile() )
				++count;
		}

		return( count );
	}
	//**********
	//
	public int CountGameTiles( Tile.Type type = Tile.Type.UNTYPED )
	{
		// With UNTYPED, counts in-play owned game tiles, at most one per playable cell. With a
		// specific type, it checks the underlay, owned and overlay slots separately, so one cell
		// can add up to three. The collectible chance calculations use this typed count.
		int count = 0;
		GameTile tile = null;
		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if((gridTile != null) && gridTile.IsPlayableGridTile())
				{
					if( type == Tile.Type.UNTYPED )
					{
						tile = gridTile.GetOwnedGameTile();
						if(( tile != null ) && ( tile.isInPlay == true ))
							++count;
					}
					else
					{
						tile = gridTile.GetOwnedTileBySlot( GridTile.OwnedSlot.Underlay );
						if(( tile != null ) && ( tile.isInPlay ) && ( tile.mTileType == type ))
							++count;

						tile = gridTile.GetOwnedGameTile();
						if(( tile != null ) && ( tile.isInPlay ) && ( tile.mTileType == type ))
							++count;

						tile = gridTile.GetOwnedTileBySlot( GridTile.OwnedSlot.Overlay );
						if(( tile != null ) && ( tile.isInPlay ) && ( tile.mTileType == type ))
							++count;
					}
				}
			}
		}

		return( count );
	}
	//**********
	//
	public int CountGameTilesInMotion()
	{
		// Counts owned game tiles whose isMoving flag is set, on any kind of visible grid tile.
		int count = 0;

		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if( gridTile != null )
				{
					GameTile tile = gridTile.GetOwnedGameTile();
					if(( tile != null ) && ( tile.isMoving ))
						++count;
				}
			}
		}

		return( count );
	}
	//**********
	//
	public int CountMatchedGameTilesInPlay( Tile.Type type = Tile.Type.UNTYPED, Tile.MatchType matchtype = Tile.MatchType.UNCLASSIFIED )
	{
		// Counts in-play matchable game tiles that are matched. Each filter applies only when it
		// is not its wildcard value, UNTYPED or UNCLASSIFIED. A matchable tile that is not a
		// GameTile fails the as-cast and is skipped.
		int count = 0;

		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if( gridTile != null )
				{
					GameTile tile = gridTile.GetMatchableTile() as GameTile;
					if(( tile != null ) && ( tile.isInPlay == true ) && ( tile.IsMatched() == true ))
					{
						if(( type == Tile.Type.UNTYPED ) || (type == tile.mTileType ))
						{
							if(matchtype == Tile.MatchType.UNCLASSIFIED || tile.GetMatchType() == matchtype)
								++count;
						}
					}
				}
			}
		}

		return( count );
	}
	//**********
	//
	public int CountDropTilesInPlay()
	{
		// Looks only at the owned game tile slot, whereas GetDropTileAtGPos also checks the
		// underlay.
		int count = 0;

		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if( gridTile != null )
				{
					GameTile tile = gridTile.GetOwnedGameTile();
					if(( tile != null ) && ( tile.isInPlay == true ) && ( tile.IsDropTile() ))
							++count;
				}
			}
		}

		return( count );
	}
	//**********
	//
	public int CountPowerupsInPlay()
	{
		// Looks only at each cell's PowerupDropped slot.
		int count = 0;

		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if( gridTile != null )
				{
					GameTile tile = gridTile.GetOwnedTileBySlot( GridTile.OwnedSlot.PowerupDropped );
					if(( tile != null ) && ( tile.isInPlay == true ) && ( tile.IsPowerupTile() ))
							++count;
				}
			}
		}

		return( count );
	}
	//**********
	//
	public GridPos GetGridPosFrom( GridPos gposStart, Vector2 direction )
	{
		// Steps one cell by the sign of each direction component, where +y means up and so a
		// smaller row. From (2,3), direction (1,1) gives (3,2) and (-0.4,-2) gives (1,4); a zero
		// component leaves that axis unchanged. A step outside the visible area returns an
		// invalidated position.
		GridPos gpos = gposStart;
		if( direction.x > 0 )
			++gpos.mCol;
		else if ( direction.x < 0 )
			--gpos.mCol;

		if( direction.y > 0 )
			--gpos.mRow;
		else if ( direction.y < 0 )
			++gpos.mRow;

		if( ! LbUtil.INRANGE( gpos.mCol, LevelData.Instance.ColumnVisibleFirst(), LevelData.Instance.ColumnVisibleLast() ))
			gpos.Invalidate();
		else if ( ! LbUtil.INRANGE( gpos.mRow, LevelData.Instance.RowVisibleFirst(), LevelData.Instance.RowVisibleLast() ))
			gpos.Invalidate();

		return( gpos );
	}
	//**********
	//
	public bool IsGridPosOccupied( GridPos gpos)
	{
		// Anything other than an empty playable grid tile counts as occupied, including missing
		// cells and non-playable ones.
		GridTile gridTile = this.GetGridTileAtGPos( gpos );
		if((gridTile == null) || ( ! gridTile.IsPlayableGridTile()))
			return( true );

		return( ! gridTile.IsEmptyPlayableGridTile());
	}
	//**********
	//
	public GridTile GetLowestGridTile( int column )
	{
		// Scans upward from the bottom visible row and returns the first playable or walkable grid
		// tile, or null if there is none.
		GridTile playableGridTile = null;
		for( int row = MonoSingleton<LevelData>.Instance.RowVisibleLast(); row >= MonoSingleton<LevelData>.Instance.RowVisibleFirst(); --row )
		{
			playableGridTile = this.GetGridTileAtGPos( column, row );
			if( playableGridTile != null )
			{
				if(playableGridTile.IsPlayableGridTile() ||playableGridTile.IsWalkableGridTile())
					return( playableGridTile );
			}
		}

		return( null );
	}
	//**********
	//
	public GridPos FindFloorGPos( Tile queryTile )
	{
		// A drop tile already on a drop-tile floor stays where it is. Otherwise the search walks
		// down one cell at a time, remembering the lowest cell that can take a falling tile. For a
		// tile at row 2 above two receiving cells and then a full one, the floor is row 4. If
		// nothing below can receive, the tile's own position is returned.
		if (queryTile.IsDropTile() && mBoardZones.IsDropTileFloorAtGPos(queryTile.mGPos))
			return(queryTile.mGPos);

		GridPos floor = queryTile.mGPos;
		GridPos next = queryTile.mGPos;
		bool stop = false;
		do
		{
			++next.mRow;
			GridTile gridTile = this.GetGridTileAtGPos( next );
			// Stops at a missing cell, at one outside the UI panel, at a playable cell that cannot
			// receive, at an occupied walkable cell, at a column blocker, or on reaching a
			// drop-tile floor.
			if (gridTile == null || ! gridTile.IsVisibleInUIPanel() )
			{
				stop = true;
			}
			else if ( gridTile.IsPlayableGridTile() )
			{
				if ( gridTile.CanReceiveFallingTile() )
				{
					floor = next;

					// if we're on a drop tile, and sitting on a floor location, we cannot go any lower
					if (queryTile.IsDropTile() && mBoardZones.IsDropTileFloorAtGPos(next))
						stop = true;
				}
				else
				{
					stop = true;
				}
			}
			else if( gridTile.IsWalkableGridTile() )
			{
				if ( gridTile.CanReceiveFallingTile() )
				{
					floor = next;
				}
				else if ( ! gridTile.IsEmptyWalkableGridTile() )
				{
					stop = true;
				}
			}
			else if ( gridTile.IsColumnBlocker() )
			{
				stop = true;
			}
		}
		while( next.mRow <= MonoSingleton<LevelData>.Instance.RowVisibleLast() && stop == false );

		return( floor );
	}
	//**********
	//
	public Tile FindCeilingTile( int col, int row )
	{
		// Searches upward from the row above and returns the nearest owned game tile on a playable
		// or walkable cell. If a column blocker comes first, the blocker grid tile itself is
		// returned. Returns null when nothing lies above up to the top visible row.
		for( int above = (row - 1); above >= MonoSingleton<LevelData>.Instance.RowVisibleFirst(); --above)
		{
			GridTile gridTile = this.GetGridTileAtGPos( col, above );
			if( gridTile != null )
			{
				if ( gridTile.IsPlayableGridTile() || gridTile.IsWalkableGridTile() )
				{
					GameTile tile = gridTile.GetOwnedGameTile();
					if ( tile != null )
						return( tile );
				}
				else if ( gridTile.IsColumnBlocker() )
				{
					return( gridTile );
				}
			}
		}
		return( null );
	}
	//**********
	//
	public GridTile GetHighestPlayableGridTile( int column)
	{
		// First playable grid tile scanning down from the top visible row, or null.
		GridTile playableGridTile = null;
		for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
		{
			playableGridTile = this.GetGridTileAtGPos( column, row ); 
			if((playableGridTile != null) && playableGridTile.IsPlayableGridTile())
			{
				return( playableGridTile );
			}
		}
		return( null );
	}
	//**********
	//
	public GridTile GetLowestPlayableGridTile( int column)
	{
		// First playable grid tile scanning up from the bottom visible row; unlike
		// GetLowestGridTile, walkable-only cells are ignored.
		GridTile playableGridTile = null;
		for( int row = MonoSingleton<LevelData>.Instance.RowVisibleLast(); row >= MonoSingleton<LevelData>.Instance.RowVisibleFirst(); --row )
		{
			playableGridTile = this.GetGridTileAtGPos( column, row );
			if((playableGridTile != null) && playableGridTile.IsPlayableGridTile())
			{
				return( playableGridTile );
			}
		}
		return( null );
	}
	//**********
	//
	public GameTile GetHighestMovableGameTile( int column)
	{
		// First owned game tile from the top of the column, of any kind; whether it can be dragged
		// is not checked here.
		GameTile gameTile = null;
		for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
		{
			gameTile = this.GetGameTileAtGPos( column, row );
			if( gameTile != null ) 
			{
				return( gameTile );
			}
		}
		return( null );
	}
	//**********
	//
	public GridPos FindGPosRefillBelowTile( Tile queryTile )
	{
		// Walks back up from the tile's floor toward the tile. It returns the first cell that can
		// receive a falling tile and has a draggable game tile diagonally above it, up-left or
		// up-right. For a blocker at row 2 with floor row 5, rows 5, 4 and 3 are tried; if none
		// qualifies, the loop stops at row 2, the tile's own row.
		GridPos floor = FindFloorGPos( queryTile );
		while( floor.mRow > queryTile.mGPos.mRow )
		{
			GridTile gridTile = this.GetGridTileAtGPos( floor );
			if((gridTile != null) && gridTile.CanReceiveFallingTile())
			{
				GameTile diagonal = GetGameTileAtGPos( floor.mCol - 1, floor.mRow -1 );
				if( diagonal != null && !diagonal.IsDraggable() )
					diagonal = null;
				if( diagonal == null )
				{
					diagonal = this.GetGameTileAtGPos( floor.mCol + 1, floor.mRow -1 );
					if( diagonal != null && !diagonal.IsDraggable() )
						diagonal = null;
				}
				if( diagonal != null )
				{
					return( floor );
				}
			}
			--floor.mRow;
		}
		return( floor );
	}

	/*-----------------------------------------------------------------------------------------
		Board mouse interaction functions
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public bool RaycastBoard( Vector3 inPos )
	{
		// With a current UI camera, the point must map to viewport coordinates that are not NaN
		// and lie within 0..1, and is then raycast into physics. Otherwise the UI camera's own
		// raycast is used. Both paths store the hit in mRaycastHit, which GetGridTileAtScreenPos
		// reads straight afterwards.
		if( UICamera.currentCamera != null )
		{
			Vector3 vPoint = UICamera.currentCamera.ScreenToViewportPoint( inPos );
			if(( float.IsNaN( vPoint.x )) || ( float.IsNaN( vPoint.y )) )
				return( false );

			if(( vPoint.x < 0f ) || ( vPoint.x > 1f ) || ( vPoint.y < 0f ) || ( vPoint.y > 1f ))
				return( false );

			Ray ray = UICamera.currentCamera.ScreenPointToRay( inPos );
			return( Physics.Raycast( ray, out this.mRaycastHit ));
		}
		else
		{
			bool bRet = UICamera.Raycast( inPos );
			this.mRaycastHit = UICamera.lastHit;
			return( bRet );
		}
	}
	//**********
	//
	public GridTile GetGridTileAtScreenPos( Vector3 position )
	{
		// Finds the visible grid tile whose GameObject owns the hit collider by scanning every
		// visible cell.
		if( RaycastBoard( position ))
		{
			for( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); ++col )
			{
				for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
				{
					GridTile gridTile = this.GetGridTileAtGPos( col, row );
					if( gridTile != null )
					{
						if( this.mRaycastHit.collider.gameObject == gridTile.gameObject )
							return( gridTile );
					}
				}
			}
		}

		return( null );
	}
	//**********
	//
	public GridTile GetGridTileAtWorldPos( Vector3 position )
	{
		// Returns the first visible cell, in column-major order from the top-left, whose bounds
		// contain the point. Those bounds come from CalculateBounds at allocation.
		for( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if(( gridTile != null ) && ( gridTile.PointInBounds( position ) == true ))
					return( gridTile );
			}
		}
		return( null );
	}

	
	/*-----------------------------------------------------------------------------------------
		List operations
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public GridTile GetGridTileAtGPos( GridPos gpos, bool bMustBeVisible = false )
	{
		// Looks up the selected zone's grid. With bMustBeVisible, a tile whose GameObject is
		// inactive in the hierarchy is treated as missing.
		GridTile gridTile = mBoardZones.SelectedGrid.GetItem( gpos.mCol, gpos.mRow);
		if(( bMustBeVisible ) && ( gridTile != null ) && ( ! gridTile.gameObject.activeInHierarchy ))
			return( null );

		return( gridTile );
	}
	public GridTile GetGridTileAtGPos( int col, int row, bool bMustBeVisible = false )
	{
		GridTile gridTile = mBoardZones.SelectedGrid.GetItem(col, row);
		if ((bMustBeVisible) && (gridTile != null) && (!gridTile.gameObject.activeInHierarchy))
			return( null );

		return( gridTile );
	}


	//**********
	//
	public GridTileDesc GetCurrentDescAtGPos( int col, int row)
	{
		// The cell's current description, or null when there is no grid tile at that position.
		GridTile gridTile = mBoardZones.SelectedGrid.GetItem(col, row);
		if (gridTile != null)
			return (gridTile.mDescCurrent);
		return null;
	}

	//**********
	//
	public DropTile GetDropTileAtGPos( GridPos gpos )
	{
		return( this.GetDropTileAtGPos( gpos.mCol, gpos.mRow ));
	}
	//**********
	//
	public DropTile GetDropTileAtGPos( int col, int row )
	{
		// Goes through GameControl.Board() rather than this instance. The owned game tile is
		// checked before the underlay, and the first one that is a drop tile is returned.
		GridTile gridTile = GameControl.Board().GetGridTileAtGPos( col, row );
		if( gridTile != null )
		{
			GameTile tile = gridTile.GetOwnedGameTile();
			if(( tile != null ) && ( tile.IsDropTile() ))
				return( tile as DropTile );

			tile = gridTile.GetOwnedTileBySlot( GridTile.OwnedSlot.Underlay );
			if(( tile != null ) && ( tile.IsDropTile() ))
				return( tile as DropTile );
		}

		return( null );
	}

	/*-----------------------------------------------------------------------------------------
		FindClosestWalkableGridTileTo
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public GridTile FindClosestWalkableGridTileTo( PathNode location )
	{
		// search for the closest match by screen distance
		GridTile result = null;
		// Compares the 2D distance between each walkable cell's transform and the node's
		// transform, replacing the result only when strictly closer. On a tie, the first cell in
		// column-major order wins. Returns null if no walkable cell is visible.
		float closest = float.MaxValue;

		int col = 0;
		int row = 0;

		for( col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile closeTile = this.GetGridTileAtGPos( col, row );
				if(( closeTile != null ) && ( closeTile.IsWalkableGridTile() == true ))
				{
					float distance = Vector2.Distance( closeTile.mXform.position, location.mXform.position );
					if(( result == null ) || ( distance < closest ))
					{
						result = closeTile;
						closest = distance;
					}
				}
			}
		}

		return( result );
	}


	/*-----------------------------------------------------------------------------------------
		GetGameTileAtGPos
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public GameTile GetGameTileAtGPos( GridPos gpos )
	{
		return( this.GetGameTileAtGPos( gpos.mCol, gpos.mRow ));
	}
	//**********
	//
	public GameTile GetGameTileAtGPos( int col, int row )
	{
		// The owned game tile of the cell, or null when the cell does not exist.
		GridTile tile = this.GetGridTileAtGPos( col, row );
		if( tile != null )
			return( tile.GetOwnedGameTile() );

		return( null );
	}


	/*-----------------------------------------------------------------------------------------
		GetMatchableTileAtGPos
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public Tile GetMatchableTileAtGPos( GridPos gpos, bool replaceWithSwapped = false, bool ignoreUnsettled = false )
	{
		return( this.GetMatchableTileAtGPos( gpos.mCol, gpos.mRow, replaceWithSwapped, ignoreUnsettled ));
	}
	//**********
	//
	public Tile GetMatchableTileAtGPos( int col, int row, bool replaceWithSwapped = false, bool ignoreUnsettled = false )
	{
		// visible only, or we might match with empty hibernating tiles
		GridTile tile = this.GetGridTileAtGPos( col, row, true );
		// Both flags pass through unchanged to the grid tile, which decides what it returns.
		if( tile != null )
			return( tile.GetMatchableTile( replaceWithSwapped, ignoreUnsettled ));

		return( null );
	}
	//**********
	//
	public GameTile GetBestFallingGameTileAboveGridTile( GridTile grid, Tile tileCeiling )
	{
		// look for diagonals first
		GameTile diagonal = null;
		// Prefers a tile that can fall from an unburied walkable cell up-left, then up-right,
		// before the ceiling tile straight above. The ceiling is returned through an as-cast, so a
		// ceiling that is not a GameTile gives null.
		GridTile tileDiagonal = this.GetGridTileAtGPos(grid.mGPos.mCol - 1, grid.mGPos.mRow - 1);
		if((tileDiagonal != null) && tileDiagonal.IsWalkableGridTile() && ! tileDiagonal.IsBuried() )
		{
			diagonal = tileDiagonal.GetOwnedGameTile();
			if((diagonal != null) && diagonal.CanFall() )
				return( diagonal );
		}

		tileDiagonal = this.GetGridTileAtGPos(grid.mGPos.mCol + 1, grid.mGPos.mRow - 1);
		if((tileDiagonal != null) && tileDiagonal.IsWalkableGridTile() && ! tileDiagonal.IsBuried() )
		{
			diagonal = tileDiagonal.GetOwnedGameTile();
			if((diagonal != null) && diagonal.CanFall() )
				return( diagonal );
		}

		// if we didn't find diagonals, move tiles down the collumn
		return( tileCeiling as GameTile );
	}


	/*-----------------------------------------------------------------------------------------
		DrawSelectedPathHighlight
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void DrawSelectedPathHighlight( PathNode current, PathNode next, LbSearchSolution<PathNode> remainingPath )
	{
		// Every call first restores all grid tiles in the selected zone, so only the current path
		// is shown. Nothing is drawn without a remaining path or without a selected-walkable entry
		// in the tile set.
		this.ClearSelectedPathHighlight();

		if( remainingPath == null )
			return;

		// show the remaining path...
		TileSet.ID id = TileSet.ID.Basic01;
		if( ! MonoSingleton<LevelData>.Instance.GetTileSet().FindGridTileTypeSetID( Tile.Type.GridWalkableSelected, out id ))
			return;

		GridTile gridTile = current as GridTile;
		if( gridTile != null )
			MonoSingleton<LevelData>.Instance.GetTileSet().ChangeTileToType( gridTile, id );

		gridTile = next as GridTile;
		if( gridTile != null )
			MonoSingleton<LevelData>.Instance.GetTileSet().ChangeTileToType( gridTile, id );

		// The scratch array is cleared before copying so nodes from a longer earlier path are not
		// redrawn. Entries that are not GridTiles are skipped.
		Array.Clear( this.mSelectedPathRemaining, 0, this.mSelectedPathRemaining.Length );
		remainingPath.mStack.CopyTo( this.mSelectedPathRemaining, 0 );
		for( int node = 0; node < this.mSelectedPathRemaining.Length; ++node )
		{
			gridTile = this.mSelectedPathRemaining[node] as GridTile;
			if( gridTile != null )
				MonoSingleton<LevelData>.Instance.GetTileSet().ChangeTileToType( gridTile, id );
		}
	}
	//**********
	//
	public void ClearSelectedPathHighlight()
	{
		mBoardZones.SelectedZone.ChangeGridTilesToDefault();
	}


	/*-----------------------------------------------------------------------------------------
		TriggerPlayerHintNearMatch
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void TriggerPlayerHintNearMatch()
	{
		// No hint is shown during an active tutorial or once no moves remain. Otherwise every tile
		// of the next near-match triplet plays the TileAttract animation.
		if (MonoSingleton<GameTutorial>.Instance.IsActive())
			return;

		if (GameControl.Objectives().GetMovesRemaining() == 0)
			return;

		if( this.mNearMatchTracker.Count > 0 )
		{
			TileTriplet tripletNext = this.mNearMatchTracker.NextNearMatch();
			
			Tile tile = tripletNext.FirstItem();
			while( tile != null )
			{
				tile.PlayAnimation( "TileAttract", AnimationBlendMode.Blend );
				tile = tripletNext.NextItem();
			}
		}
	}
	//**********
	//
	public void CancelPlayerHintNearMatch()
	{
		if( this.mNearMatchTracker.Count > 0 )
		{
			// Walks every stored triplet, not only the hinted one, stopping the animation and
			// resetting physical properties on each tile.
			TileTriplet tripletNext = this.mNearMatchTracker.FirstItem();
			
			// go through all the triplets...
			while( tripletNext != null )
			{
				Tile tile = tripletNext.FirstItem();
				while( tile != null )
				{
					tile.StopAnimation( "TileAttract" );
					tile.ResetPhysicalProperties();
					tile = tripletNext.NextItem();
				}
				tripletNext = this.mNearMatchTracker.NextItem();
			}

			// reset triplet search index
			this.mNearMatchTracker.ResetTripletIndex();
		}
	}


	/*-----------------------------------------------------------------------------------------
		object pool management
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public GameTile RetrievePooledGameTile()
	{
		// Returns null when the pool does not exist yet or hands back nothing. Each retrieved tile
		// gets OnSpawned before it is returned.
		GameTile tile = null;
		if( this.mPoolGameTiles != null )
		{
			tile = mPoolGameTiles.Retrieve();
			if( tile != null )
				tile.OnSpawned();
		}

		return( tile );
	}
	//**********
	//
	public void ReleasePooledGameTile( GameTile tile )
	{
		// Only tiles active in the hierarchy are despawned and returned to the pool; inactive ones
		// are ignored. If the pool is gone, OnDespawned still runs.
		if( (tile != null) && ( tile.gameObject.activeInHierarchy == true ) )
		{
			tile.OnDespawned();
			if( this.mPoolGameTiles != null )
				this.mPoolGameTiles.Release( tile );
		}
	}
	//**********
	//
	public PropTile RetrievePooledPropTile()
	{
		// Same retrieve pattern as the game-tile pool, for props.
		PropTile prop = null;
		if( this.mPoolProps != null )
		{
			prop = mPoolProps.Retrieve();
			if( prop != null )
				prop.OnSpawned();
		}

		return( prop );
	}
	//**********
	//
	public void ReleasePooledPropTile( PropTile prop )
	{
		// Same activity test as ReleasePooledGameTile, applied to props.
		if( (prop != null) && ( prop.gameObject.activeInHierarchy == true ) )
		{
			prop.OnDespawned();
			if( this.mPoolProps != null )
				this.mPoolProps.Release( prop );
		}
	}
	//**********
	//
	public DropTile RetrievePooledDropTile()
	{
		// Same retrieve pattern, for drop tiles.
		DropTile drop = null;
		if( this.mPoolDropTiles != null )
		{
			drop = mPoolDropTiles.Retrieve();
			if( drop != null )
				drop.OnSpawned();
		}

		return( drop );
	}
	//**********
	//
	public void ReleasePooledDropTile( DropTile drop )
	{
		// Same activity test, applied to drop tiles.
		if( (drop != null) && ( drop.gameObject.activeInHierarchy == true ) )
		{
			drop.OnDespawned();
			if( this.mPoolDropTiles != null )
				this.mPoolDropTiles.Release( drop );
		}
	}

	//**********
	//
	public ProjectileTile RetrievePooledProjectile( Vector3 worldPosStart )
	{
		ProjectileTile projectile = null;
		if( this.mPoolProjectiles != null )
		{
			projectile = this.mPoolProjectiles.Retrieve();
			if( projectile != null )
			{
				// The projectile is placed at the start point here, before FireProjectile rotates
				// it and sends it off.
				projectile.OnSpawned();
				projectile.SetWorldPosition(worldPosStart);
			}
		}

		return( projectile );
	}
	//**********
	//
	public void ReleasePooledProjectile( ProjectileTile projectile )
	{
		// Same activity test, applied to projectiles; statusProjectilesInFlight uses the same
		// activity flag.
		if( (projectile != null) && ( projectile.gameObject.activeInHierarchy == true ) )
		{
			projectile.OnDespawned();
			if( this.mPoolProjectiles != null )
				this.mPoolProjectiles.Release( projectile );
		}
	}

	//**********
	//
	public GameTile RetrievePooledTileForTileID( TileSet.ID desiredID )
	{
		// INVALID gives null. Prop types come from the prop pool and all other types from the
		// game-tile pool; the tile is not restyled here.
		if( desiredID == TileSet.ID.INVALID )
			return( null );

		Tile.Type type = this.mTileSet.GetTileType( desiredID );
		if( Tile.IsTypeProp( type ))
			return( this.RetrievePooledPropTile() );
		else
			return( this.RetrievePooledGameTile() );
	}


	/*-----------------------------------------------------------------------------------------
		pooled tiles
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void ReleaseAllPooledTiles()
	{
		// First every grid tile in the selected grid disowns its tiles, then every object in all
		// four pools goes through its release helper. The activity check there leaves inactive
		// entries alone.
		LbManagedArray<GridTile> grid = this.mBoardZones.mGridSelected;
		if( grid != null )
		{
			int index = grid.FirstItemIndex();
			while( index > -1 )
			{
				GridTile gridTile = grid[ index ];
				gridTile.DisownAllTiles();
				index = grid.NextItemIndex( index );
			}
		}

		if( this.mPoolGameTiles != null )
		{
			foreach( GameTile tile in this.mPoolGameTiles.ToList )
			{
				this.ReleasePooledGameTile( tile );
			}
		}
		if( this.mPoolProps != null )
		{
			foreach( PropTile prop in this.mPoolProps.ToList )
			{
				this.ReleasePooledPropTile( prop );
			}
		}
		if( this.mPoolDropTiles != null )
		{
			foreach( DropTile drop in this.mPoolDropTiles.ToList )
			{
				this.ReleasePooledDropTile( drop );
			}
		}
		if( this.mPoolProjectiles != null )
		{
			foreach( ProjectileTile projectile in this.mPoolProjectiles.ToList )
			{
				this.ReleasePooledProjectile( projectile );
			}
		}
	}

	/*-----------------------------------------------------------------------------------------
		grid tiles
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public GridTile AllocGridTileAtGPos( UIGrid UiGridBoard, int col, int row )
	{
		// Instantiates the grid-tile prefab under the UI grid, gives it a collider for raycasting,
		// and sets its position, name, depth and bounds; column 3, row 5 is named gridloc_3_5.
		// Returns null without a grid or prefab. If the new object has no GridTile component, the
		// object stays in place and null is returned.
		if( UiGridBoard != null && gridTilePrefab != null )
		{
			GameObject newObj = LbUtil.AddChild(UiGridBoard.gameObject, this.gridTilePrefab.gameObject);
			if(newObj != null)
			{
				NGUITools.AddWidgetCollider( newObj );	// for direct raycast background testing

				GridTile newGridTile = newObj.GetComponent<GridTile>();
				if( newGridTile != null )
				{
					newGridTile.OnInitialize();
					newGridTile.mGPos.Set( col, row );

					string tileName = string.Format( "gridloc_{0}_{1}", col, row );
					newGridTile.SetTileName( tileName );
					newGridTile.LocalPositionAdjustDepth();
					newGridTile.CalculateBounds();
				}

				return( newGridTile );
			}
		}

		return null;
	}


	/*-----------------------------------------------------------------------------------------
		utility functions
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public TileSet.ID GetRandomBasicTileSetID()
	{
		// Each call takes the next ID from the basic bag that InitForLevel filled.
		return( mBagBasicTile.NextItem());
	}
	//**********
	//
	public TileSet.ID GetRandomCollectibleTileSetID()
	{
		// Next ID from the statue collectible bag, drawn without the chance roll that
		// GetRandomCollectableTileSetID applies.
		return( mBagCollectTileStatue.NextItem());
	}
	//**********
	//
	public TileSet.ID GetRandomPowerupTileSetID()
	{
		// Next ID from the powerup bag.
		return( mBagPowerupTile.NextItem());
	}
	//**********
	//
	public TileSet.ID GetFilteredRandomBarricadeTileSetID( GridPos gpos, int startsWithHashCode )
	{
		// Resolves the barrier strength from the hash code and draws from that strength's bag
		// through the near-match tracker, which picks an ID for gpos while avoiding matches. An
		// unresolved hash code, or any other type, falls back to the first-strength bag.
		Tile.Type barrierTileType;
		if( MonoSingleton<LevelData>.Instance.GetTileSet().GetBarrierTileTypeFromHashcode( startsWithHashCode, out barrierTileType ))
		{
			switch( barrierTileType )
			{
				case Tile.Type.PropBarrier_1: return( this.mNearMatchTracker.GenerateNonMatchingTileSetID( this, gpos, this.mBagBarricadeTileHP1 ));
				case Tile.Type.PropBarrier_2: return( this.mNearMatchTracker.GenerateNonMatchingTileSetID( this, gpos, this.mBagBarricadeTileHP2 ));
				case Tile.Type.PropBarrier_3: return( this.mNearMatchTracker.GenerateNonMatchingTileSetID( this, gpos, this.mBagBarricadeTileHP3 ));
			}
		}

		return( this.mNearMatchTracker.GenerateNonMatchingTileSetID( this, gpos, this.mBagBarricadeTileHP1 ));
	}
	//**********
	//
	public TileSet.ID GetFilteredRandomGameTileSetID( GridPos gpos )
	{
		// Order of precedence: a special tile if its chance roll hits, then a collectible if the
		// level goal allows one, and otherwise a basic tile filtered to avoid matches at gpos.
		TileSet.ID id = this.GetRandomSpecialTileSetID();

		if( id == TileSet.ID.INVALID )
			id = this.GetRandomCollectableTileSetID();
		if( id == TileSet.ID.INVALID )
			id = this.mNearMatchTracker.GenerateNonMatchingTileSetID( this, gpos, this.mBagBasicTile );
		
		return( id );
	}
	//**********
	//
	public TileSet.ID GetRandomSpecialTileSetID()
	{
		// One roll in 0..99 is compared against consecutive bands: first from 0 up to
		// mSpecialChanceScore, then from there up to the score plus tool chance. With score 10 and
		// tool 5, a roll of 12 draws from the tool bag and a roll of 40 returns INVALID. A band
		// whose chance is 0 is skipped.
		int roll = UnityEngine.Random.Range( 0, 100);

		int test = MonoSingleton<LevelData>.Instance.mSpecialChanceScore;
		if( ( MonoSingleton<LevelData>.Instance.mSpecialChanceScore > 0 ) && LbUtil.INRANGE( roll, 0, test ))
			return( this.mBagSpecialTileScore.NextItem());

		int below = test;
		test = test + MonoSingleton<LevelData>.Instance.mSpecialChanceTool;
		if( ( MonoSingleton<LevelData>.Instance.mSpecialChanceTool > 0 ) && LbUtil.INRANGE( roll, below, test ))
			return( this.mBagSpecialTileTool.NextItem());

		return( TileSet.ID.INVALID );
	}
	//**********
	//
	public TileSet.ID GetRandomCollectableTileSetID()
	{
		// Applies only to levels whose goal is collecting tiles and that do not limit collectibles
		// to placed ones. Each kind's chance shrinks with the share already on the board: with 2
		// keys out of a collection of 8, the chance is 100 - 25 = 75, quartered to 18 by integer
		// division. With none present it stays at 100. A roll in 0..99 inside the chance draws
		// from that kind's bag.
		if( MonoSingleton<LevelData>.Instance.IsGameGoalType( Game.GoalType.MatchCollectibleTiles ) &&
			!MonoSingleton<LevelData>.Instance.mbPlacedCollectibleOnly )
		{
			// statue
			if( ( MonoSingleton<LevelData>.Instance.mKeyTileCollection > 0) && ( this.mBagCollectTileStatue.Count > 0 ))
			{
				int total = CountGameTiles( Tile.Type.CollectedKey );
				int chance = 100 - (int)((float)total / (float)MonoSingleton<LevelData>.Instance.mKeyTileCollection * 100f );
				chance = (chance == 100) ? chance : chance / 4;	// cheap limiter
				int roll = UnityEngine.Random.Range( 0, 100);
				if( LbUtil.INRANGE( roll, 0, chance ))
					return( this.mBagCollectTileStatue.NextItem());
			}

			// projectile
			if (( MonoSingleton<LevelData>.Instance.mProjectileCollection > 0) && ( this.mBagCollectTileProjectile.Count > 0 ))
			{
				// The projectile collectible follows the same formula, tried only when the statue
				// roll did not return.
				int total = CountGameTiles( Tile.Type.CollectedProjectile );
				int chance = 100 - (int)((float)total / (float)MonoSingleton<LevelData>.Instance.mProjectileCollection * 100f );
				chance = (chance == 100) ? chance : chance / 4;	// cheap limiter
				int roll = UnityEngine.Random.Range( 0, 100);
				if( LbUtil.INRANGE( roll, 0, chance ))
					return( this.mBagCollectTileProjectile.NextItem());
			}
		}

		return( TileSet.ID.INVALID );
	}
	//**********
	//
	public void InitMatchTypeFilterAtGPos( GridPos gpos, ref TileMatchFilter filterResults )
	{
		// Delegates to the near-match tracker, which fills filterResults for the cell.
		this.mNearMatchTracker.InitMatchTypeFilterAtGPos( this, gpos, ref filterResults );
	}
	//**********
	//
	public void SpawnAllGameTiles()
	{
		// Each attempt releases all tiles and resets every grid cell's description, then rebuilds
		// the cell contents. Cells inside the UI panel have their working tiles unhibernated, and
		// the rest are hibernated. The loop stops once the near-match check succeeds or after
		// msMinRetry attempts, and the first drop tile is placed either way.
		int retry = 0;
		bool done = true;

		do
		{
			ReleaseAllPooledTiles();
			// This loop and the next cover the whole level grid from 0, not just the visible
			// range.
			for ( int col = 0; col < LevelData.Instance.Columns(); col++)
			{
				for ( int row = 0; row < LevelData.Instance.Rows(); row++)
				{
					GridTile grid = GetGridTileAtGPos( col, row );
					if ( grid != null )
					{
						grid.ResetCurrentDesc();
					}
				}
			}

			// fill the board with new tiles
			for ( int col = 0; col < LevelData.Instance.Columns(); col++)
			{
				for ( int row = 0; row < LevelData.Instance.Rows(); row++)
				{
					GridTile grid = GetGridTileAtGPos( col, row );
					if ( grid != null )
					{
						// initialize the content
						grid.ResetCurrentDesc( true );

						// set the contents visible if inside the UI panel
						if ( grid.IsVisibleInUIPanel() )
						{
							// working tiles are always visible
							if ( grid.IsPlayableGridTile() || grid.IsWalkableGridTile() || grid.IsSolidEdgeGridTile())
								grid.Unhibernate( true );
						}
						else
							grid.Hibernate( true );
					}
				}
			}

			// A board with no playable cells keeps done at its initial true, so the first attempt
			// ends the loop.
			if ( CountPlayableGridTiles() > 0)
				done = EvaluateBoardForNearMatches( 0, LevelData.Instance.Columns(), 0, LevelData.Instance.Rows() );

			if ( done )
				break;

			++retry;
		}
		while ( retry < msMinRetry );

		GameControl.ActiveZone().PlaceFirstDropTile();
	}
	//**********
	//
	public void RespawnAllGameTiles()
	{
		// Identical to SpawnAllGameTiles, including the retries and the first drop-tile placement.
		SpawnAllGameTiles();
	}
	//**********
	// send all reshuffleable, unchained tiles into limbo for shuffling
	public void ClearGameBoardForShuffling( Tile epicenter = null )
	{
		// Refreshes each visible playable cell's description, skips chained cells, and sends
		// reshuffleable owned tiles into limbo. The epicenter is the given tile's position, or
		// invalid when no tile is given.
		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile grid = this.GetGridTileAtGPos( col, row );
				if(( grid != null ) && grid.IsPlayableGridTile() )
				{
					grid.UpdateCurrentDesc();
					if (grid.IsChained(false))
						continue;

					GameTile tile = grid.GetOwnedGameTile();
					if(( tile != null ) && tile.IsReshuffleable() )
					{
						tile.EnterLimbo();
						if (epicenter != null)
							tile.mMatchEpicenter = epicenter.mGPos;
						else
							tile.mMatchEpicenter.Invalidate();
					}
				}
			}
		}
	}
	//**********
	//
	public int CountShufflingGameTiles()
	{
		// Counts reshuffleable owned tiles currently in limbo on visible playable cells.
		int count = 0;

		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
			{
				GridTile grid = this.GetGridTileAtGPos( col, row );
				if(( grid != null ) && grid.IsPlayableGridTile() )
				{
					GameTile tile = grid.GetOwnedGameTile();
					if(( tile != null ) && tile.IsReshuffleable() && tile.IsInLimbo() )
						++count;
				}
			}
		}

		return( count );
	}
	//**********
	// shuffle all tiles except drops and barriers
	public void ShuffleGameBoard()
	{
		// shuffle a set of tiles for the new board
		int retry = 0;
		// Each attempt reshuffles the owned tiles of every visible playable cell whose description
		// is non-empty, unchained, and starts with a reshuffleable tile type, then checks the
		// visible range for near matches. Up to msMaxRetry attempts; if none finds a move, the
		// last shuffle stays.
		bool done = false;

		do
		{
			// write all tiles to the board
			for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
			{
				for( int row = LevelData.Instance.RowVisibleFirst(); row <= LevelData.Instance.RowVisibleLast(); ++row )
				{
					GridTile grid = this.GetGridTileAtGPos( col, row );
					if(( grid != null ) && grid.IsPlayableGridTile() )
					{
						if( grid.mDescCurrent.IsEmpty() )
							continue;	// never mind, empty spaces whilst shuffling and burying tiles

						if( grid.mDescCurrent.IsChained() )
							continue;	// chained tiles do not participate in board shuffles

						// assume we are re-shuffling vanilla game tiles only...
						Tile.Type type = mTileSet.GetTileType( grid.mDescCurrent.mStarterGameTileID );
						if(  Tile.IsTypeReshuffleable(type))
							grid.ShuffleOwnedTiles();
					}
				}
			}

			// retest here
			done = EvaluateBoardForNearMatches( LevelData.Instance.ColumnVisibleFirst(), LevelData.Instance.ColumnVisibleLast(), LevelData.Instance.RowVisibleFirst(), LevelData.Instance.RowVisibleLast() );
			if ( done )
				break;

			++retry;
		}
		while ( retry < msMaxRetry );
	}


	/*-----------------------------------------------------------------------------------------
		pooled gametile movement stuff
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void UpdatePooledGameTileMovement()
	{
		// Advances owned tile movement only on grid tiles that are visible in the UI panel.
		LbManagedArray<GridTile> grid = this.mBoardZones.mGridSelected;
		if( grid == null )
			return;

		int index = grid.FirstItemIndex();
		while( index > -1 )
		{
			GridTile gridTile = grid[ index ];
			if(gridTile.IsVisibleInUIPanel())
				gridTile.UpdateOwnedTileMovement();

			index = grid.NextItemIndex( index );
		}
	}
	//**********
	//
	public void UpdateAndRefillGridTiles()
	{
		// When a drop tile is being removed this update, the refill is skipped entirely, including
		// placing the next drop tile.
		if(this.EvaluateBoardForDropTileMatches())
			return;

		float velocity = 0f;
		bool bBlockerInPlay = false;

		for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
		{
			// Grid tile at the top visible row, used as the reference height for spawning new
			// tiles in this column.
			GridTile first = this.GetGridTileAtGPos( col, LevelData.Instance.RowVisibleFirst());

			// Rows are walked bottom-up, so lower gaps claim the nearest tile above first.
			for( int row = LevelData.Instance.RowVisibleLast(); row >= LevelData.Instance.RowVisibleFirst(); --row )
			{
				GridTile grid = this.GetGridTileAtGPos( col, row );
				if( grid == null)
					continue;

				grid.UpdateCurrentDesc();

				if( grid.CanReceiveFallingTile() )
				{
					// A gap below a column blocker is left for the second pass. Otherwise the best
					// falling tile, a diagonal neighbour first and else the ceiling, is sent to
					// the floor found below the ceiling, which can lie lower than this cell.
					Tile ceiling = this.FindCeilingTile( col, row );
					if( ceiling != null )
					{
						if( ceiling.IsColumnBlocker() )
						{
							bBlockerInPlay = true;
						}
						else
						{
							GameTile falling = this.GetBestFallingGameTileAboveGridTile( grid, ceiling );
							if (falling != null && falling.IsDraggable() )
							{
								mGPosFloor = this.FindFloorGPos( ceiling );
								this.AssignGameTileToGPos( falling, mGPosFloor );
							}
						}
					}
					else	// I am the highest tile in my column, and I fall back to the first row
					{
						// New tiles start above whichever is higher: the highest game tile in the
						// column or the top visible cell. They inherit that tile's velocity so a
						// refill stream keeps moving together. Each is then lifted by one tile
						// height; for a top cell at y 400 and a tile height of 80, the new tile
						// starts at y 480.
						velocity = 0f;
						GameTile movable = GetHighestMovableGameTile( col );
						if( movable != null)
						{
							if( movable.mXform.position.y > first.mXform.position.y )
							{
								mPos = movable.mXform.position;
								velocity = movable.mVelocity;
							}
							else
							{
								mPos = first.mXform.position;
							}
						}
						else
						{
							mPos = first.mXform.position;
						}

						GameTile fallingTile = RetrievePooledGameTile();
						if( fallingTile != null )
						{
							RandomizeGameTile( fallingTile, false );	// don't check for adjacent matches on new tiles, since they are not in place
							mPos.y += fallingTile.mHeightScreenRel;
							fallingTile.ResetVelocity( velocity );
							// The new tile is owned by the gap at once, placed at the computed
							// point, and falls from there into the gap.
							AssignGameTileToGPosPutAtWorldPos( fallingTile, grid, mPos );
						}
					}
				}
			}
		}

		if ( bBlockerInPlay )
		{
			// Handles gaps under column blockers. For each such gap, the refill cell below the
			// blocker is found, and a draggable tile diagonally up-left of the gap, or else
			// up-right, is sent there.
			for( int col = LevelData.Instance.ColumnVisibleFirst(); col <= LevelData.Instance.ColumnVisibleLast(); ++col )
			{
				for( int row = LevelData.Instance.RowVisibleLast(); row >= LevelData.Instance.RowVisibleFirst(); --row )
				{
					GridTile grid = this.GetGridTileAtGPos( col, row );
					if( grid == null || !grid.CanReceiveFallingTile() )
						continue;

					Tile ceiling = this.FindCeilingTile( col, row );
					if( ceiling == null || !ceiling.IsColumnBlocker() )
						continue;

					mGPosFloor = this.FindGPosRefillBelowTile( ceiling );

					// check if it's placed properly for refill; does not have to be adjacent to grid since a refill can cause a grid chain reaction
					bool isProperlyOrdered = true;
					// The gap must be the refill cell or the cell just above it, must lie below
					// the blocker, and the cell under the refill cell must not hold a moving tile.
					// If any condition fails, the gap is skipped this update.
					if( ! LbUtil.INRANGE( grid.mGPos.mRow, mGPosFloor.mRow - 1, mGPosFloor.mRow))
						isProperlyOrdered = false;
					if( row - 1 < ceiling.mGPos.mRow ) // the floor must be below the blocker
						isProperlyOrdered = false;

					GameTile movable = GetGameTileAtGPos( mGPosFloor.mCol, mGPosFloor.mRow + 1 );
					if( movable != null && movable.isMoving )
						isProperlyOrdered = false;

					if(isProperlyOrdered)
					{
						GameTile diagonal = GetGameTileAtGPos( col - 1, row - 1 );
						if( diagonal != null && diagonal.IsDraggable() )
						{
							AssignGameTileToGPos( diagonal, mGPosFloor );
						}
						else
						{
							diagonal = GetGameTileAtGPos( col + 1, row - 1 );
							if( diagonal != null && diagonal.IsDraggable() )
							{
								AssignGameTileToGPos( diagonal, mGPosFloor );
							}
						}
					}
				}
			}
		}

		// Drop-tile placement runs after each refill that was not skipped.
		GameControl.ActiveZone().PlaceNextDropTile();
	}
	//**********
	//
	public void PutGameTileOnGPos( GameTile gameTile, int col, int row, bool PutInPlay = true )
	{
		// Hands the tile to the cell at once: whatever the cell owned before is despawned, the
		// tile is put in or out of play, and it snaps to the cell with no fall. Missing cells are
		// ignored.
		GridTile grid = this.GetGridTileAtGPos( col, row );
		if( grid != null)
		{
			GameTile toDespawn = grid.OwnTile( gameTile );
			if( toDespawn != null )
			{
				toDespawn.DespawnTile();
			}
			if( PutInPlay )
				gameTile.PutInPlay( true );
			else
				gameTile.PutOutOfPlay( true );

			gameTile.AlignWithParentGridTile();
		}
	}
	//**********
	//
	public void PutGameTileOnGPos( GameTile gameTile, GridPos gpos, bool PutInPlay = true )
	{
		this.PutGameTileOnGPos( gameTile, gpos.mCol, gpos.mRow, PutInPlay );
	}
	//**********
	//
	public void AssignGameTileToGPos( GameTile gameTile, int col, int row )
	{
		// Does nothing when the tile already reports that position. Otherwise ownership changes at
		// once, the displaced tile is despawned, and the tile falls from where it is to the cell.
		// In-play state is left as it was.
		if( gameTile.mGPos.Equals( col, row ))
			return;

		GridTile destination = this.GetGridTileAtGPos( col, row );
		if( destination != null)
		{
			GameTile toDespawn = destination.OwnTile( gameTile );
			if( toDespawn != null )
				toDespawn.DespawnTile();

			gameTile.FallToWorldPosition( destination.mXform.position );
		}
	}
	//**********
	//
	public void AssignGameTileToGPos( GameTile gameTile, GridPos gpos )
	{
		this.AssignGameTileToGPos( gameTile, gpos.mCol, gpos.mRow );
	}
	//**********
	//
	public void AssignGameTileToGPosPutAtWorldPos( GameTile gameTile, GridTile gridTileOwner, Vector3 pos, bool PutInPlay = true )
	{
		// Like AssignGameTileToGPos, but it also sets the in-play state and first moves the tile
		// to pos, so a new tile falls in from above the board.
		GameTile toDespawn = gridTileOwner.OwnTile( gameTile );
		if( toDespawn != null )
			toDespawn.DespawnTile();

		if( PutInPlay )
			gameTile.PutInPlay( true );
		else
			gameTile.PutOutOfPlay( true );

		gameTile.SetWorldPositionTemporary( pos );
		gameTile.FallToWorldPosition( gridTileOwner.mXform.position );
	}
	//**********
	//
	public bool RandomizeGameTile( GameTile gameTile, bool avoidMatches = true)
	{
		// With avoidMatches, the ID comes from the filtered chain: special, then collectible, then
		// non-matching basic. Without it, a plain basic ID is taken. Returns the tile set's change
		// result, or false when no ID was available.
		if( avoidMatches )
		{
			TileSet.ID id = this.GetFilteredRandomGameTileSetID( gameTile.mGPos );
			if( id != TileSet.ID.INVALID )
				return( mTileSet.ChangeTileToType( gameTile, id, true ));
		}
		else
		{
			TileSet.ID id = this.GetRandomBasicTileSetID();
			if( id != TileSet.ID.INVALID )
				return( mTileSet.ChangeTileToType( gameTile, id, true ));
		}

		return( false );
	}
	//**********
	//
	public bool RandomizeGameTileAsSpecial( GameTile gameTile )
	{
		// don't return an emergency backup, this can be empty and nothing happens
		if( mTileSet != null )
		{
			// Same banded roll as GetRandomSpecialTileSetID, but it restyles the tile directly. A
			// roll outside both bands leaves the tile unchanged and returns false.
			int roll = UnityEngine.Random.Range( 0, 100);

			int test = MonoSingleton<LevelData>.Instance.mSpecialChanceScore;
			if( ( MonoSingleton<LevelData>.Instance.mSpecialChanceScore > 0 ) && LbUtil.INRANGE( roll, 0, test ) )
				return( mTileSet.ChangeTileToType( gameTile, this.mBagSpecialTileScore.NextItem(), true ));

			int below = test;
			test = test + MonoSingleton<LevelData>.Instance.mSpecialChanceTool;
			if( ( MonoSingleton<LevelData>.Instance.mSpecialChanceTool > 0 ) && LbUtil.INRANGE( roll, below, test ) )
				return( mTileSet.ChangeTileToType( gameTile, this.mBagSpecialTileTool.NextItem(), true ));
		}

		return( false );
	}
	//**********
	//
	public bool RandomizeGameTileAsCollectable( GameTile gameTile )
	{
		// Same goal check and shrinking-chance formula as GetRandomCollectableTileSetID, restyling
		// the tile when a roll hits.
		if( mTileSet != null )
		{
			if( !MonoSingleton<LevelData>.Instance.mbPlacedCollectibleOnly &&
				MonoSingleton<LevelData>.Instance.IsGameGoalType( Game.GoalType.MatchCollectibleTiles ))
			{
				if( ( MonoSingleton<LevelData>.Instance.mKeyTileCollection > 0) && ( this.mBagCollectTileStatue.Count > 0 ))
				{
					int total = CountGameTiles( Tile.Type.CollectedKey );
					int chance = 100 - (int)((float)total / (float)MonoSingleton<LevelData>.Instance.mKeyTileCollection * 100f );
					chance = (chance == 100) ? chance : chance / 4;	// cheap limiter
					int roll = UnityEngine.Random.Range( 0, 100);
					if( LbUtil.INRANGE( roll, 0, chance ))
						return( mTileSet.ChangeTileToType( gameTile, this.mBagCollectTileStatue.NextItem(), true ));
				}

				// projectile
				if (( MonoSingleton<LevelData>.Instance.mProjectileCollection > 0) && ( this.mBagCollectTileProjectile.Count > 0 ))
				{
					int total = CountGameTiles( Tile.Type.CollectedProjectile );
					int chance = 100 - (int)((float)total / (float)MonoSingleton<LevelData>.Instance.mProjectileCollection * 100f );
					chance = (chance == 100) ? chance : chance / 4;	// cheap limiter
					int roll = UnityEngine.Random.Range( 0, 100);
					if( LbUtil.INRANGE( roll, 0, chance ))
						return( mTileSet.ChangeTileToType( gameTile, this.mBagCollectTileProjectile.NextItem(), true ));
				}
			}
		}

		return( false );
	}
	//**********
	//
	public bool RandomizeGameTileAsBarricade( GameTile gameTile, Tile.Type typeMatch = Tile.Type.UNTYPED )
	{
		// Draws from the bag matching the requested strength; any other type returns false and
		// leaves the tile unchanged.
		if( typeMatch == Tile.Type.PropBarrier_1 )
			return( mTileSet.ChangeTileToType( gameTile, this.mBagBarricadeTileHP1.NextItem(), true ));

		if( typeMatch == Tile.Type.PropBarrier_2 )
			return( mTileSet.ChangeTileToType( gameTile, this.mBagBarricadeTileHP2.NextItem(), true ));

		if( typeMatch == Tile.Type.PropBarrier_3 )
			return( mTileSet.ChangeTileToType( gameTile, this.mBagBarricadeTileHP3.NextItem(), true ));

		return( false );
	}
	//**********
	//
	public bool ChangeGameTile( GameTile gameTile, TileSet.ID ID )
	{
		// The tile is put in play only when the change succeeds.
		if ( mTileSet.ChangeTileToType( gameTile, ID, true ) )
		{
			gameTile.PutInPlay( true );
			return true;
		}
		return false;
	}


	/*-----------------------------------------------------------------------------------------
		playable tile spawn randomness
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public int InitPlayableTileShuffleBag()
	{
		// Rebuilds the bag from visible playable cells that currently own a game tile, each added
		// with the same argument of 1, bottom row first within each column. Returns how many went
		// in.
		this.mPlayableTileSpawnBag.Clear();

		int col = 0;
		int row = 0;
		for( col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); ++col)
		{
			// bottom to top
			for( row = MonoSingleton<LevelData>.Instance.RowVisibleLast(); row >= MonoSingleton<LevelData>.Instance.RowVisibleFirst(); --row)
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if((gridTile != null) && gridTile.IsPlayableGridTile() && ( gridTile.GetOwnedGameTile() != null ))
					this.mPlayableTileSpawnBag.Add( gridTile, 1 );
			}
		}

		return( this.mPlayableTileSpawnBag.Count );
	}
	//**********
	//
	public GridTile GetRandomPlayableGridTile()
	{
		// Next cell from the bag that InitPlayableTileShuffleBag built.
		return( this.mPlayableTileSpawnBag.NextItem());
	}


	/*-----------------------------------------------------------------------------------------
		OnUpdateGameBoard
	-----------------------------------------------------------------------------------------*/
	//**********
	// 
	public UpdateStatus OnUpdateGameBoard()
	{
		// While HoldGameTilePositions is set, movement, refill and matching are all skipped and
		// the status reads in-flux. Otherwise tile movement advances first, then gaps are
		// refilled, then the board is scanned; the scan result becomes the stored status.
		if( this.IsBoardModeSet( Game.BoardMode.HoldGameTilePositions ))
		{
			this.mUpdateStatus = UpdateStatus.TilesInFlux;
		}
		else
		{
			this.UpdatePooledGameTileMovement();
			this.UpdateAndRefillGridTiles();
			this.mUpdateStatus = this.EvaluateBoardForMatchesAndNearMatches();
		}

		return( this.mUpdateStatus );
	}


	/*-----------------------------------------------------------------------------------------
		OnInputRejected
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void OnInputRejected( GridTile gridTile )
	{
		// Throttled by one timer. Once it has expired, the next rejection restarts it for
		// msInputNotifyTimeout seconds and plays the invalid-move sound. When no moves remain and
		// a text blaster exists, it also shows a red localized message at the cell for the same
		// duration. Rejections before expiry do nothing.
		if( this.mInputNotifyTimer.IsTimerExpired())
		{
			this.mInputNotifyTimer.SetExpireDuration( msInputNotifyTimeout );

			MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "InvalidMove" );

			if((GameControl.Objectives().GetMovesRemaining() == 0) && (this.mTextBlaster != null))
			{
				gridTile.GetUIPanelRelativeLocalPosition( out mPos );
				this.mTextBlaster.TextBlast( Localization.Get( "TXTID_LOSE_MOVES" ), mPos, 30.0f, Color.red, msInputNotifyTimeout );
			}
		}
	}

	//**********
	//
	public void OnInputNudgeTile( GridTile gridTile, Vector2 direction )
	{
		// Shares the rejection timer but restarts it for half the timeout, so a nudge also mutes
		// rejections for 0.5 seconds.
		if( this.mInputNotifyTimer.IsTimerExpired())
		{
			this.mInputNotifyTimer.SetExpireDuration( 0.5f * msInputNotifyTimeout);
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "InvalidMove" );
			gridTile.NudgeContents( direction );
		}
	}


	/*-----------------------------------------------------------------------------------------
		OnTileEffectEvent
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void OnTileEffectEvent( Tile tile, GameCollectionVFX.TileEffect effect )
	{
		// Forwarded only when an effects handler was added through AddEffectsHandler.
		if( this.mBoardEffectsHandler != null )
		{
			this.mBoardEffectsHandler.OnTileEffectEvent( tile, effect );
		}
	}


	/*-----------------------------------------------------------------------------------------
		OnFinishPlay
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public void OnFinishPlay()
	{
		// Switches the state machine to its finish state when one exists.
		if( this.mStateMachine != null )
		{
			this.mStateMachine.ChangeStateTo( "BoardStateFinishPlaying" );
		}
	}


	/*-----------------------------------------------------------------------------------------
		ILbEventListener
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	public virtual bool NotifyEvent( LbEventID eventID, LbEventData data = null )
	{
		// The text blaster is fetched on the first CtrlGotoInitPlay, while none is stored.
		// PlayerTookAction marks the board in flux at once, before the next board update. Every
		// event, handled here or not, is then forwarded, and the state machine's answer is
		// returned.
		if(eventID == LbEventID.CtrlGotoInitPlay)
		{
			if(this.mTextBlaster == null)
				this.mTextBlaster = MonoSingleton<UIController>.Instance.GetHud<InGameHud>().TextBlaster;
		}
		else if(eventID == LbEventID.PlayerTookAction)
		{
			this.mUpdateStatus = UpdateStatus.TilesInFlux;
		}

		return( this.SendToStateMachine( eventID, data ));
	}


	/*-----------------------------------------------------------------------------------------
		unity methods
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	void Start()
	{
		// The zone manager must sit on the same GameObject. The pools and the state machine are
		// built before the listener registrations, so forwarded events find a state machine in
		// place.
		this.mBoardZones = base.GetComponent<BoardZoneManager>();

		this.SetupTilePools();

		this.SetupStateMachine();

		// Subscribes to board, control, player and zone events; NotifyEvent forwards each one to
		// the state machine.
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.BoardReshuffle );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.BoardWaitTileSelectBegin );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.BoardWaitTileSelectEnd );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlGotoInitPlay );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlStartPlay );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlRestartPlay );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlContinuePlay );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlQuit );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlGameLose );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.CtrlGameWin );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.PlayerTookAction );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.PlayerAwardMatch );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.PlayerToolFinished );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.PlayerToolCanceled );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.ZoneTransition );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.ZoneScrollBegin );
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.ZoneTeleportBegin );
	}
	//**********
	//
	void Update()
	{
	}


	/*-----------------------------------------------------------------------------------------
		SetupTilePools
	-----------------------------------------------------------------------------------------*/
	//**********
	// we pull these tile prefabs from the UIGrid object by parenting new instances to them (for display purposes only)
	protected bool SetupTilePools()
	{
		// Each pool gets a factory that instantiates its prefab under the UI board panel and
		// disables the new tile before returning it. A missing prefab or a failed instantiation
		// makes the factory return null. The size constants above are passed to each pool.
		this.mPoolGameTiles = new ObjectPool<GameTile>( delegate
		{
			if( this.gameTilePrefab != null ) {
				GameObject newChild = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, this.gameTilePrefab.gameObject);
				if(newChild != null) {
					GameTile tile = newChild.GetComponent<GameTile>();
					if( tile != null )
						tile.EnableTile( false );
		
					return( tile );
				}
			}
			return( null );
		}, msGameTilePoolSize );
		
		this.mPoolProps = new ObjectPool<PropTile>( delegate
		{
			if( this.propTilePrefab != null ) {
				GameObject newChild = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, this.propTilePrefab.gameObject);
				if(newChild != null) {
					PropTile tile = newChild.GetComponent<PropTile>();
					if( tile != null )
						tile.EnableTile( false );
		
					return( tile );
				}
			}

			return( null );
		}, msPropTilePoolSize );

		this.mPoolDropTiles = new ObjectPool<DropTile>( delegate
		{
			if( this.dropTilePrefab != null ) {
				GameObject newChild = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, this.dropTilePrefab.gameObject);
				if(newChild != null) {
					DropTile tile = newChild.GetComponent<DropTile>();
					if( tile != null )
						tile.EnableTile( false );
		
					return( tile );
				}
			}
			return( null );
		}, msDropTilePoolSize );

		this.mPoolProjectiles = new ObjectPool<ProjectileTile>( delegate
		{
			if( this.projectileTilePrefab != null ) {
				GameObject newChild = LbUtil.AddChild(MonoSingleton<UIController>.Instance.BoardPanel.gameObject, this.projectileTilePrefab.gameObject);
				if(newChild != null) {
					ProjectileTile tile = newChild.GetComponent<ProjectileTile>();
					if( tile != null )
						tile.EnableTile( false );
		
					return( tile );
				}
			}
			return( null );
		}, msProjectilePoolSize );

		return( true );
	}
	//**********
	//
	protected void FreeTilePools()
	{
		// Drops the pool references only. The retrieve and release helpers then skip pool access
		// because the pools are null.
		this.mPoolGameTiles = null;
		this.mPoolProps = null;
		this.mPoolDropTiles = null;
		this.mPoolProjectiles = null;
	}


	/*-----------------------------------------------------------------------------------------
		input (touch / mouse) event handling
	-----------------------------------------------------------------------------------------*/
	//**********
	//
	protected bool SendToStateMachine( LbEventID eventID, LbEventData data = null )
	{
		// Returns false when there is no state machine.
		if( this.mStateMachine != null )
			return( this.mStateMachine.NotifyEvent( eventID, data ));

		return( false );
	}
	//**********
	//
	protected virtual void SetupStateMachine()
	{
		if( this.stateMachineTemplate != null )
		{
			// Instantiates a copy of the template, parents it under this component, and sets this
			// GameObject as its owner. Without a template the board runs with no state machine,
			// and forwarded events return false.
			this.mStateMachine = UnityEngine.Object.Instantiate( this.stateMachineTemplate );
			if( this.mStateMachine != null )
			{
				this.mStateMachine.transform.parent = base.transform;
				this.mStateMachine.SetOwnerGameObject( base.gameObject );
			}
		}
	}
	//**********
	//
	protected bool GameTilesSettled()
	{
		// A looser test than the update status: each visible matchable tile only needs to be
		// mostly settled, and the method returns false at the first one that is not.
		for( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); ++col )
		{
			for( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); ++row )
			{
				GridTile gridTile = this.GetGridTileAtGPos( col, row );
				if( gridTile != null )
				{
					Tile tile = gridTile.GetMatchableTile();
					if(( tile != null ) && ( tile.IsMostlySettled() == false ))
						return( false );
				}
			}
		}

		return( true );
	}

	/*-----------------------------------------------------------------------------------------
		protected/private data (inspector params)
	-----------------------------------------------------------------------------------------*/
	public float BoardScrollSpeed;				// NOTE: app decimal (float) fields only
	public float TileMatchHintTimeInitial;		// NOTE: app decimal (float) fields only
	public float TileMatchHintTimeBetween;		// NOTE: app decimal (float) fields only
	public float TileAccelFall;					// NOTE: app decimal (float) fields only
	public float TileSpeedFall;					// NOTE: app decimal (float) fields only
	public float TileSpeedFallSlime;			// NOTE: app decimal (float) fields only
	public float ProjectileSpeed;				// NOTE: app decimal (float) fields only
	public float TileMoveMinDelta;				// NOTE: app decimal (float) fields only
	public float TileMatchMaxDelay;				// NOTE: app decimal (float) fields only
	public float PowerUpTime;					// NOTE: app decimal (float) fields only
	public int PowerUpMoves;
	public int PowerUpCurrency;
	public int PowerUpPointsSmall;
	public int PowerUpPoints;
	public int PowerUpPointsLarge;
	public int PowerUpPointsEpic;
	public int ActorDirectMatchDamage;
	public int ActorAdjacentMatchDamage;
	public int ActorComboBombDamage;
	public float ActorDragSpeed;				// NOTE: app decimal (float) fields only
	public float ActorDragDelayRealTime;		// NOTE: app decimal (float) fields only
	public float ActorDragDelayTurnBased;		// NOTE: app decimal (float) fields only
	public Quaternion mActorLeft; public Quaternion mActorRight; public Quaternion mActorUp; public Quaternion mActorDown;
	/// <summary>
	/// Instantiated once in Start; the copy, not this template, receives events.
	/// </summary>
	public LbStateMachine stateMachineTemplate = null;
	/// <summary>
	/// Prefab that AllocGridTileAtGPos clones for each cell. The four tile prefabs below feed the
	/// pool factories.
	/// </summary>
	public GridTile gridTilePrefab;
	public GameTile gameTilePrefab;
	public PropTile propTilePrefab;
	public DropTile dropTilePrefab;
	public ProjectileTile projectileTilePrefab;
	/// <summary>
	/// Fetched in Start from the same GameObject; every grid lookup goes through its selected grid.
	/// </summary>
	[NonSerialized] public BoardZoneManager mBoardZones;
	[NonSerialized] public BoardEffectsHandler mBoardEffectsHandler;	// optional extra module, currently only used on specific levels / conditions
	/// <summary>
	/// Bit set of board-mode flags; setting Default clears all of them.
	/// </summary>
	protected Game.BoardMode mMode = Game.BoardMode.Default;
	/// <summary>
	/// Result of the last OnUpdateGameBoard, or in-flux after PlayerTookAction or while
	/// HoldGameTilePositions is set.
	/// </summary>
	protected UpdateStatus mUpdateStatus = UpdateStatus.TilesSettled;
	/// <summary>
	/// Assigned by InitForLevel and used by the restyle and randomize helpers.
	/// </summary>
	protected TileSet mTileSet = null;
	protected LbStateMachine mStateMachine = null;
	/// <summary>
	/// Set by SelectActor and cleared by DeselectActor after the release event.
	/// </summary>
	protected Actor mSelectedActor = null;
	/// <summary>
	/// Set by SelectGridTile and cleared by DeselectGridTile after the release broadcast.
	/// </summary>
	protected GridTile mSelectedGridTile = null;

	/// <summary>
	/// Built in SetupTilePools; null until Start runs or after FreeTilePools.
	/// </summary>
	private ObjectPool<GameTile> mPoolGameTiles = null;
	private ObjectPool<PropTile> mPoolProps = null;			// non-moving, blocking, match-target props
	private ObjectPool<DropTile> mPoolDropTiles = null;		// gravity-affected, player damage / complete hurdles
	private ObjectPool<ProjectileTile> mPoolProjectiles = null;	// ballistics
	private TextBlaster mTextBlaster;
	/// <summary>
	/// Inspector slots searched by the Get*Set methods, each sized by its max constant; slot 0 is
	/// the fallback.
	/// </summary>
	public TileSet[] maGameTileSet = new TileSet[msMaxGameTileSets];
	public EnemySet[] maEnemySet = new EnemySet[msMaxActorEnemySets];
	public HeroSet[] maHeroSet = new HeroSet[msMaxActorHeroSets];
	public PlayerToolSet[] maActorToolSet = new PlayerToolSet[msMaxActorToolSets];
	/// <summary>
	/// Cells allowed under LimitedInput; invalidated by each LimitInput call and only set again by
	/// the overloads that take positions.
	/// </summary>
	protected GridPos mGPosLimitInput1 = new GridPos();
	protected GridPos mGPosLimitInput2 = new GridPos();
	/// <summary>
	/// Scratch position shared by CanAcceptGameTileMove and CountEmptyGridTilesInColumn; its value
	/// does not carry meaning between calls.
	/// </summary>
	protected GridPos mGPosTemp = new GridPos();
	/// <summary>
	/// Last hit written by RaycastBoard and read by GetGridTileAtScreenPos.
	/// </summary>
	protected RaycastHit mRaycastHit = new RaycastHit();
	protected PathNode[] mSelectedPathRemaining = new PathNode[Actor.msMaxPathCount];	// optional selection temp variable
	/// <summary>
	/// Shared by every match evaluation and trigger method; each one resets it before filling it.
	/// </summary>
	[NonSerialized] public MatchTracker mMatchTracker = new MatchTracker();
	/// <summary>
	/// Collects near-match triplets for hints, decides whether spawn and shuffle attempts succeed,
	/// and generates non-matching tile IDs.
	/// </summary>
	[NonSerialized] public NearMatchTracker mNearMatchTracker = new NearMatchTracker();
	/// <summary>
	/// Throttles the rejection and nudge feedback.
	/// </summary>
	protected LbUtilTimer mInputNotifyTimer = new LbUtilTimer();

	/// <summary>
	/// Shuffle bags filled per level by InitForLevel and drawn from by the random and randomize
	/// helpers.
	/// </summary>
	protected LbRNGShuffleBag<TileSet.ID> mBagBasicTile = new LbRNGShuffleBag<TileSet.ID>( 100 );
	protected LbRNGShuffleBag<TileSet.ID> mBagSpecialTileScore = new LbRNGShuffleBag<TileSet.ID>( TileSet.msCountSpecialTiles );
	protected LbRNGShuffleBag<TileSet.ID> mBagSpecialTileTool = new LbRNGShuffleBag<TileSet.ID>( TileSet.msCountSpecialTiles );
	protected LbRNGShuffleBag<TileSet.ID> mBagCollectTileStatue = new LbRNGShuffleBag<TileSet.ID>( TileSet.msCountCollectTiles );
	protected LbRNGShuffleBag<TileSet.ID> mBagCollectTileProjectile = new LbRNGShuffleBag<TileSet.ID>( TileSet.msCountCollectTiles );
	protected LbRNGShuffleBag<TileSet.ID> mBagPowerupTile = new LbRNGShuffleBag<TileSet.ID>( TileSet.msCountPowerupTiles );		// possible powerups are limited
	protected LbRNGShuffleBag<TileSet.ID> mBagBarricadeTileHP1 = new LbRNGShuffleBag<TileSet.ID>( 100 );
	protected LbRNGShuffleBag<TileSet.ID> mBagBarricadeTileHP2 = new LbRNGShuffleBag<TileSet.ID>( 100 );
	protected LbRNGShuffleBag<TileSet.ID> mBagBarricadeTileHP3 = new LbRNGShuffleBag<TileSet.ID>( 100 );
	/// <summary>
	/// Built by InitPlayableTileShuffleBag; constructed with the on-screen column and row maxima
	/// multiplied together.
	/// </summary>
	protected LbRNGShuffleBag<GridTile> mPlayableTileSpawnBag = new LbRNGShuffleBag<GridTile>( LevelData.msMaxColumnsOnScreen * LevelData.msMaxRowsOnScreen );
	/// <summary>
	/// Scratch world position shared by refill spawning and the placement of rejection text.
	/// </summary>
	Vector3 mPos = new Vector3();
	GridPos mGPosFloor = new GridPos();		// non-recursive temporary for the refill function
}
