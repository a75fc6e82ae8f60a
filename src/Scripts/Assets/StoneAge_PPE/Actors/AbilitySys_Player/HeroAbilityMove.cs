using UnityEngine;

/// <summary>
/// Player move ability. In turn-based play it uses the base overlay; otherwise it highlights every
/// walkable tile the hero can reach and sends the hero there on release.
/// </summary>
[AddComponentMenu("GamePlay Systems/TBDEngine/ActorAbility/HeroMove")]
public class HeroAbilityMove : HeroAbility
{
	public int			mMaxGridRadius;

	protected LbUtilTimer	mUIElementTimer = new LbUtilTimer( );
	protected GridTile		mGridTileCurrent;
	protected GridTile		mGridTileDest;
	protected bool			mbUIElementsSpawned;
	/// <summary>
	/// One search result is reused by every path query in this class and is overwritten by each
	/// FindPathToNode call.
	/// </summary>
	protected LbSearchSolution<GridTile>	mPathSolution = new LbSearchSolution<GridTile>(60);
	protected AudioSource	mWalkAudio;

	protected float			mWaitTimeIn = 0.7f;
	protected float			mWaitTimeOut = 0.2f;

	public override Game.ToolType	GetToolType( ) 			{ return Game.ToolType.Unspecified; }

	/// <summary>
	/// Order matters: a dropped powerup makes the tile valid before the draggable game tile check
	/// runs, so a powerup on a draggable tile still counts as valid.
	/// </summary>
	public bool IsValidPlayerDestination( GridTile gridTile ) {
		// It's valid if it's walkable and isn't owned by a draggable GameTile.
		if ( ! gridTile.IsWalkableGridTile( ) )		return false;
		// It's valid if it's walkable and has a PowerupTile
		Tile tilePowerupDropped = gridTile.GetOwnedTileBySlot( GridTile.OwnedSlot.PowerupDropped );
		if ( tilePowerupDropped != null )			return true;

		// Not valid if it has a game tile that is draggable.
		Tile tile = gridTile.GetOwnedGameTile( );
		if ( tile != null && tile.IsDraggable( ) )	return false;

		// Everything else is valid.
		return true;
	}

	/// <summary>
	/// Returns false when player or zone is null. With hibernateBlockedNodes false, the search runs
	/// against whatever hibernation state the caller has set up.
	/// </summary>
	public bool PlayerHasClearPathToNode( ActorHero player, BoardZone activeZone, GridTile destination, bool hibernateBlockedNodes = true ) {
		bool bOut = false;

		if ( (player != null) && (activeZone != null) )
		{
			// Blocked and enemy-occupied tiles are hibernated only for this search, then every
			// walkable node is woken again.
			if ( hibernateBlockedNodes )
				HibernateBlockedPathNodes( );

			if ( activeZone.FindPathToNode( player.pathGridNodeCurrent, destination, ref mPathSolution ) )
				bOut = true;

			if ( hibernateBlockedNodes )
				UnhibernateAllPathNodes( );
		}
		return bOut;
	}

	/// <summary>
	/// Only starts from Idle. Passing false keeps the base from finishing the ability at once,
	/// because it ends on arrival or cancel.
	/// </summary>
	protected override void OnUseButtonBegin(bool finishImmediately = true ) {
		if ( ! IsStatus( Status.Idle ) )	return;

		base.OnUseButtonBegin(false);

		AddUIElements( );

		// The "select destination" hint appears only after mWaitTimeIn (0.7s) of waiting. Update
		// shows it once and then resets the timer.
		mUIElementTimer.SetExpireDuration( mWaitTimeIn );

		mGridTileCurrent = null;
		mGridTileDest = null;
		OnStatusWaitingForTileRelease( );

		// Roughly one use in ten plays an avatar voice line. It is skipped while the same line is
		// still playing so lines don't overlap.
		if(Random.value < 0.1f)
		{
			switch( MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.Avatar )
			{
				case LansaLix.FileSystem.PlayerData.AvatarType.Female:
					if(MonoSingleton<AppConfig>.Instance.AudioSystem.IsPlaying("VO_Female_Walk") == false)
					{
						MonoSingleton<AppConfig>.Instance.AudioSystem.Play("VO_Female_Walk");
					}
					break;
				case LansaLix.FileSystem.PlayerData.AvatarType.Male:
					if(MonoSingleton<AppConfig>.Instance.AudioSystem.IsPlaying("VO_Male_Walk") == false)
					{
						MonoSingleton<AppConfig>.Instance.AudioSystem.Play("VO_Male_Walk");
					}
					break;
			}
		}
	}

	protected override void OnUseButtonFinish( ) {
		RemoveSFX( );
		RemoveUIElements( );

		// Let the player arrive at their destination.
		Actor player = GetLinkedActor( );
		if ( player != null )	player.StopPathFollowing( );

		base.OnUseButtonFinish( );
	}

	public override void OnUseButtonCancel( ) {
		RemoveSFX( );

		AppConfig.Audio().Play( "ToolCanceled" );

		// Let the player stop at their current spot.
		Actor player = GetLinkedActor( );
		if ( player != null )	player.StopPathFollowing( );

		base.OnUseButtonCancel( );

		// After a cancel, Update waits for the timer, removes any overlay still spawned and only
		// then returns to Idle.
		OnStatusWaitingToFinish( );
	}

	protected override void OnStatusInProgress( ) {
		// The overlay stays up for mWaitTimeOut (0.2s) after the walk starts before Update removes
		// it.
		mUIElementTimer.SetExpireDuration( mWaitTimeOut );

		// NOTE: This will just ensure the UIElements are removed as the guy still walks for a bit.
		UIController.Instance.GetHud< InGameHud >().HideSpecialInformationWidget();

		// Play looping walk SFX.
		AddSFX( );

		base.OnStatusInProgress( );
	}


	#region Events
	// From ILbEventHandler.
	public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
		switch(eventID) {
		case LbEventID.ActorArrived:
			if ( IsStatus( Status.InProgress ) ) {
				Actor player = GetLinkedActor( );
				EventActor eActor = data.AsType< EventActor >( );

				// Arrivals of other actors are ignored, as are arrivals outside InProgress.
				if ( (player != null) && (eActor != null) && (eActor.mSender == player) )
					OnUseButtonFinish( );
			}
			break;
		}
        
        return(base.NotifyEvent(eventID, data));
    }
	#endregion


	#region Mono

	private void	Start( ) {
		SetRule( Rules.UsesCustomUIElementHandling );
		SetRule( Rules.UsesCustomSoundTriggers );

		// Paired with RemoveListener in OnDestroy so the event system keeps no listener for a
		// destroyed component.
		MonoSingleton<LbEventSys>.Instance.AddListener( this, LbEventID.ActorArrived );
	}

	private void	OnDestroy( ) {
		MonoSingleton<LbEventSys>.Instance.RemoveListener( this, LbEventID.ActorArrived );
	}

	private void	Update( ) {
		// In this ability, the idea is that the player will tap and hold on a target area, starting
		//		the sending of the King to a desired place.
		if ( IsStatus( Status.WaitingForInputRelease ) ) {

			if ( mUIElementTimer.IsTimerOn( ) && mUIElementTimer.IsTimerExpired( ) ) {
				mUIElementTimer.ResetTimer( );

				UIController.Instance.GetHud< InGameHud >().ShowSpecialInformationWidget(Localization.Get("TXTID_SELECT_DEST"), false, InGameHud.HudLocation.Bottom);
			}

			// A frame with neither a Released nor a Held signal cancels the ability, so the hold
			// must be kept up until release.
			bool bRetract = true;



			// We just care if the input button was released over a tile.
			LbInput.tControlMapping BInput;
			if ( MonoSingleton<LbInput>.Instance.GetSignaledInputData( "Released", out BInput ) ) {
				mGridTileCurrent = GameControl.Board().GetGridTileAtScreenPos( BInput.mButtonResult.Pos() );
				// mGridTileDest keeps the last valid tile. Releasing over an invalid tile still
				// sends the hero to the last valid tile seen while holding.
				if ( mGridTileCurrent != null && IsValidGridSelection( mGridTileCurrent ) )
					mGridTileDest = mGridTileCurrent;

				// While the tutorial is active, a destination the board doesn't allow is rejected
				// instead of walked to.
				if(mGridTileDest != null && GameControl.GameTutorial().IsActive() && !GameControl.Board().AllowInputAtGPos(mGridTileDest.mGPos, LbInput.eGesture.Pressed))
				{
					GameControl.Board().OnInputRejected(mGridTileDest);
				}
				else if ( mGridTileDest != null && IsValidGridSelection( mGridTileDest ) )
				{
					SendPlayerToDestination( mGridTileDest );

					OnStatusInProgress( );
					bRetract = false;
				}
			}
			// If input was held, show the path that will be followed.
			else if ( MonoSingleton<LbInput>.Instance.GetSignaledInputData( "Held", out BInput ) ) {
				mGridTileCurrent = GameControl.Board().GetGridTileAtScreenPos( BInput.mButtonResult.Pos() );
				if ( mGridTileCurrent != null && IsValidGridSelection( mGridTileCurrent ) )
					mGridTileDest = mGridTileCurrent;

				// Present the colors to our player.
				UpdateToolOverlayTiles( );

				bRetract = false;
			}

			if ( bRetract ) {
				OnUseButtonCancel( );
			}
		}
		// If the player got places in some fashion, finish the tool.
		else if ( IsStatus( Status.InProgress ) )
		{
			// Make sure we give a little while longer before the overlay gets removed.
			if ( mUIElementTimer.IsTimerExpired( ) && mbUIElementsSpawned )
				RemoveUIElements( );

			// Finish when the Actor has stopped following the path.
			Actor player = GetLinkedActor( );
			// A second finish path besides ActorArrived: finishes once the hero is no longer
			// running.
			if ( player != null && player.running == false )
				OnUseButtonFinish( );
		}
		else if ( IsStatus( Status.WaitingToFinish ) ) {
			// Just enough time to kill the overlay tiles and then finish.
			if ( mUIElementTimer.IsTimerExpired( ) ) {
				if ( mbUIElementsSpawned )	RemoveUIElements( );

				OnStatusIdle( );
			}
		}
	}
	#endregion
	
	
	#region Methods
	protected override void SpawnToolOverlayTiles( Tile.Type typeIcon ) {
		if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased ) {
			base.SpawnToolOverlayTiles( typeIcon );
		} else {
			Actor player = GetLinkedActor( );
			if ( player == null )	return;
			GridTile gNode = player.pathGridNodeCurrent;

			// Fetch our match pattern for this tile set.
			TileSet.ID gtsid;
			if ( MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID( Tile.Type.PropToolHighlight, Tile.MatchType.UNCLASSIFIED, out gtsid ) ) {
				// All blocked nodes are hibernated, so they'll be ignored in the search.
				HibernateBlockedPathNodes( );

				BoardZone zone = GameControl.ActiveZone();
				if(zone == null)
				{
					return;
				}
				var walkableTiles = zone.maWalkableGridTiles;
				if(walkableTiles == null)
				{
					return;
				}
				// First pass: with blocked and enemy tiles hibernated, every walkable tile the
				// hero cannot reach is hibernated too, so only reachable tiles get a prop.
				for(int j = walkableTiles.FirstItemIndex(); 0 <= j; j = walkableTiles.NextItemIndex(j))
				{
					GridTile gTile = walkableTiles[j];
					if ( ! gTile.IsNodeHibernated( ) && ! zone.FindPathToNode(gNode, gTile, ref mPathSolution)) {
						gTile.NodeHibernated( true );
					}
				}

				for(int j = walkableTiles.FirstItemIndex(); 0 <= j; j = walkableTiles.NextItemIndex(j))
				{
					GridTile gTile = walkableTiles[j];
					// If we would generate a charge to kill an enemy, don't mark this node as visible.
					if(ShouldChargeATurnOnUse( ) && gTile.assignedEnemy != null) {
						gTile.NodeHibernated( true );
					}
					// Fill in unhibernated nodes with PropTiles.
					if ( ! gTile.IsNodeHibernated( ) ) {
						PropTile propTil = GameControl.Board().RetrievePooledPropTile( );
						if ( propTil != null ) {
							GameControl.Board().ChangeGameTile( propTil, gtsid );
							GameControl.Board().PutGameTileOnGPos( propTil, gTile.mGPos, true );
						}
					}
				}

				// Wakes every walkable node, including the unreachable ones hibernated above, so
				// later path searches start from a clean state.
				UnhibernateAllPathNodes( );
			}

		}
	}

	// A variant of the original HibernateBlockedNodes that hibernates all nodes that can't
	//		be walked.
	public void HibernateBlockedPathNodes( ) {
		BoardZone zone = GameControl.ActiveZone();
		if(zone == null)
		{
			return;
		}
		var walkableTiles = zone.maWalkableGridTiles;
		if(walkableTiles == null)
		{
			return;
		}
		for(int j = walkableTiles.FirstItemIndex(); 0 <= j; j = walkableTiles.NextItemIndex(j)) {
			GridTile gTile = walkableTiles[j];
			if ( gTile != null ) {
				// Null entries are skipped. Tiles that are blocked or have an assigned enemy are
				// hibernated.
				if ( gTile.IsBlockedWalkableGridTile() || gTile.assignedEnemy != null )	gTile.NodeHibernated( true );
			}
		}
	}

	// Unhibernates all GridTiles.
	public void UnhibernateAllPathNodes( ) {
		BoardZone zone = GameControl.ActiveZone();
		if(zone == null)
		{
			return;
		}
		var walkableTiles = zone.maWalkableGridTiles;
		if(walkableTiles == null)
		{
			return;
		}
		for(int j = walkableTiles.FirstItemIndex(); 0 <= j; j = walkableTiles.NextItemIndex(j))
		{
			GridTile gTile = walkableTiles[j];
			// Clears hibernation on every walkable tile, whichever pass set it.
			if ( gTile != null )	gTile.NodeHibernated( false );
		}
	}

	// Recolors the tool overlays to indicate the path.
	protected void	UpdateToolOverlayTiles( ) {
		GridTile			gTile = null;
		GameTile			gtTint = null;
		BoardZone			zone = GameControl.ActiveZone();
		
		// Dimming everything first leaves only the current path at full alpha.
		DimAllToolOverlayTiles( );

		if ( mGridTileDest != null ) {
			Actor player = GetLinkedActor( );
			if ( player == null )	return;
			GridTile gNode = player.pathGridNodeCurrent;

			// All blocked nodes are hibernated, so they'll be ignored in the search.
			HibernateBlockedPathNodes( );

			if ( zone.FindPathToNode( gNode, mGridTileDest, ref mPathSolution ) ) {
				// Pop drains the shared solution, so it is empty after this loop.
				gTile = mPathSolution.Count > 0 ? mPathSolution.Pop( ) : null;
				while ( gTile != null ) {
					// If we stumbled upon an enemy or a blocked GridTile, stop processing.
					if ( gTile.IsBlockedWalkableGridTile() || GameControl.ZoneManager().AreEnemiesOnGridTile( gTile ) ) {
						DimAllToolOverlayTiles( );
						UnhibernateAllPathNodes( );
						return;
					}

					gtTint = gTile.GetOwnedTileBySlot( GridTile.OwnedSlot.OverlayTool );
					if ( gtTint != null && gtTint.GetSprite() != null )
						gtTint.GetSprite().alpha = 1.0f;

					gTile = mPathSolution.Count > 0 ? mPathSolution.Pop( ) : null;
				}
			}

			UnhibernateAllPathNodes( );
		}
	}

	// Returns all prop tiles to inactive to fade.
	protected void DimAllToolOverlayTiles( ) {
		GridTile			gTile = null;
		GameTile			gtTint = null;
		BoardZone			zone = GameControl.ActiveZone();
		
		LbManagedArray<GridTile> gridTiles = zone.maWalkableGridTiles;
		for ( int i = gridTiles.FirstItemIndex( ); 0 <= i; i = gridTiles.NextItemIndex( i ) ) {
			gTile = gridTiles[ i ];
			gtTint = gTile.GetOwnedTileBySlot( GridTile.OwnedSlot.OverlayTool );
			if ( gtTint != null && gtTint.GetSprite() != null )
				gtTint.GetSprite().alpha = mcAlphaDimLow;
		}
	}

	// Adds UI overlay pattern elements to the board
	protected void	AddUIElements( ) {
		// Guard so a second call doesn't spawn a second set of overlay props.
		if ( mbUIElementsSpawned ) return;

		SpawnToolOverlayTiles( Tile.Type.PropToolHighlight );

		mbUIElementsSpawned = true;
	}

	// Removes all UI overlay pattern elemetns from the board.
	protected void	RemoveUIElements( ) {
		DespawnToolOverlayTiles( );
		UIController.Instance.GetHud< InGameHud >().HideSpecialInformationWidget();

		mbUIElementsSpawned = false;
	}

	// Adds SFX.
	protected void	AddSFX( ) {
		// Start to loop the walk audio.
		mWalkAudio = MonoSingleton<AppConfig>.Instance.AudioSystem.Play( "PlayerWalkLoop", true, 0, false );
	}

	// Cancels SFX.
	protected void	RemoveSFX( ) {
		// Clean up the walk audio if it's there.
		if ( mWalkAudio != null ) {
			// Only the looping is turned off, so the current walk clip plays to its end instead of
			// cutting off.
			mWalkAudio.loop = false;
			mWalkAudio = null;
		}
	}

	// Try and find path to the designated a pair of tile coordinates.  Sends message to local player actor.
	protected void	SendPlayerToDestination( GridTile gridTile ) {
		Actor player = GameControl.ZoneManager().GetPlayerHero( );
		// Unity's bool conversion treats a destroyed object as null as well.
		if ( ! player )	{
			OnUseButtonCancel( );
			return;
		}

		// All blocked nodes are hibernated, so they'll be ignored in the search.
		HibernateBlockedPathNodes( );

		if ( GameControl.ActiveZone( ).SetActorPathToNode( player, gridTile ) ) {
			MonoSingleton<LbEventSys>.Instance.SendTo( player, LbEventID.RunToPos );
			GameEventSys.evtActor.Broadcast(LbEventID.ActorStartedMoving, player);
		} else {
			// With no path, arrival is broadcast at once so listeners see the move as over.
			GameEventSys.evtActor.Broadcast(LbEventID.ActorArrived, player);
		}

		// Hibernated nodes are wakeup to reset node state.
		UnhibernateAllPathNodes( );
	}
	#endregion
}
