/*
 * Runs a targeted dig projectile from the hero toward the edge of the visible board, blasting
 * tiles it passes. Beginning use draws a cross of target props around the hero and waits for a
 * tile selection; NotifyEvent validates that tile, pushes it out to the visible edge and starts
 * the portrait sequence. OnPortraitSequenceFinish fires the projectile and flags every visible
 * grid tile, and each Update blasts flagged tiles the projectile overlaps. The tool finishes on
 * ProjectileArrived, or at once if nothing could be fired. mGPosTarget, mGridTarget and
 * mTrackedProjectile carry the choice and the flight between these steps.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/DigBot")]
public class PlayerToolDigBot : HeroAbility {
	private GridTile		mGridTarget;
	private ProjectileTile	mTrackedProjectile;

	protected GridPos	mGPosTarget;

    public override Game.ToolType	GetToolType( ) 			{ return Game.ToolType.DigBot; }

	public override string	FacebookOpenGraphObjectId	{ get { return "YOUR_OPEN_GRAPH_OBJECT_ID_DIGBOT"; } }


    #region Status

	public override void ResetStatus()
    {
        base.ResetStatus();
    }

	protected override void OnUseButtonBegin(bool finishImmediately = true ) {
		OnStatusWaitingForTileSelection( "TXTID_SELECT_TILE" );
		SpawnToolOverlayTiles( Tile.Type.PropToolTarget );

		// Passes false rather than the default, since the tool must stay open until a tile is
		// chosen and the projectile lands.
		base.OnUseButtonBegin( false );
	}

	protected override void OnStatusWaitingForPortrait( ) {
		DespawnToolOverlayTiles( );
		// Tile positions are held from here until OnUseButtonFinish or OnUseButtonCancel releases
		// them.
		GameControl.Board().SetBoardMode( Game.BoardMode.HoldGameTilePositions, true );

		base.OnStatusWaitingForPortrait( );

		//Play Digbot sound here
        MonoSingleton<AppConfig>.Instance.AudioSystem.Play("Digbot");
	}

	public override void OnPortraitSequenceFinish( ) {
		Actor player = GameControl.ZoneManager().GetPlayerHero();
		GridTile gNode = player.pathGridNodeCurrent;

		// We're actually starting a projectile to the destination.
		if ( gNode != null && mGridTarget != null ) {
			// This is a specific projectile.
			mTrackedProjectile = GameControl.Board().FireProjectile( TileSet.ID.DropTile01, 
																	 gNode.GetPosition( ),
													                 mGridTarget.GetPosition( ), null );
			if ( mTrackedProjectile != null ) {
				mTrackedProjectile.SetSpriteImage( atlasPrefab, spriteNameAux, Game.SpriteDepth.GameTileDepth, true );
				GameControl.GameVFX().AttachVFX( mTrackedProjectile, vfxPrefabAux );

				// Setting this as shooter listener is what routes ProjectileArrived back to
				// NotifyEvent, which ends the tool.
				mTrackedProjectile.mShooterListener = this;
				mTrackedProjectile.mAccelOverride = 0.5f;
				mTrackedProjectile.mSpeedOverride = 0.65f;

				// Keep this visible while the projectile is flying.
				for ( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); col++ ) {
					for ( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); row++ ) {
						GridTile gt = GameControl.Board().GetGridTileAtGPos( col, row );
						if ( gt != null )	gt.mVisibleToPlayerTool = true;
					}
				}
			}
		}

		// Nothing was fired, so nothing will arrive to finish the tool.
		if ( mTrackedProjectile == null )
			OnUseButtonFinish( );
	}

	protected override void OnUseButtonFinish( ) {
		DespawnToolOverlayTiles( );
		GameControl.Board().SetBoardMode( Game.BoardMode.HoldGameTilePositions, false );

		base.OnUseButtonFinish( );
	}

	public override void OnUseButtonCancel( ) {
		DespawnToolOverlayTiles( );
		GameControl.Board().SetBoardMode( Game.BoardMode.HoldGameTilePositions, false );

		base.OnUseButtonCancel( );
	}

    #endregion
    #region Events

	public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
        switch(eventID) {
            // Handle the dragging and dropping of game tiles.
            case LbEventID.TileSelected:
				// TileSelected is reported handled in any status but only acted on while waiting;
				// an invalid choice plays a sound and returns false, leaving the tool still
				// waiting.
				if ( IsStatus( Status.WaitingForTileSelection ) ) {
					EventTile eTile = data.AsType< EventTile >( );
					if ( eTile == null || eTile.mGridTile == null ) return( false );

					// Custom handling for this tool.
					GridTile gTile = eTile.mGridTile;
					mGPosTarget = gTile.mGPos;
					mGridTarget = eTile.mGridTile;

					if ( ! IsValidGridSelection( mGridTarget ) ) {
						MonoSingleton<AppConfig>.Instance.AudioSystem.Play("InvalidMove");
						return( false );
					}

					// Auto-modify GPos until it can land on the edge of the screen currently visible.
					GridPos gPlayer = GetLinkedActor( ).pathGridNodeCurrent.mGPos;
					
					// With the hero at (3,5), picking (6,5) shares the row and lies right, so the
					// target becomes (ColumnVisibleLast, 5). Picking (4,2) is on another row and
					// above, so it becomes (4, RowVisibleFirst) and keeps its column.
					if ( mGPosTarget.mRow == gPlayer.mRow ) {
						if ( mGPosTarget.mCol > gPlayer.mCol  )
							mGPosTarget.Set( MonoSingleton<LevelData>.Instance.ColumnVisibleLast(), mGPosTarget.mRow );
						else
							mGPosTarget.Set( MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(), mGPosTarget.mRow );
					}
					// Players bottom "Row" is 0 - 7. So everything works in the symantics of above, below
					else {
						if ( mGPosTarget.mRow < gPlayer.mRow  )
							mGPosTarget.Set( mGPosTarget.mCol, MonoSingleton<LevelData>.Instance.RowVisibleFirst() );
						else
							mGPosTarget.Set( mGPosTarget.mCol, MonoSingleton<LevelData>.Instance.RowVisibleLast() );
					}

					// If no grid tile exists at the adjusted position this is null, and
					// OnPortraitSequenceFinish then fires nothing and finishes.
					mGridTarget = GameControl.Board().GetGridTileAtGPos( mGPosTarget );

		 			OnStatusWaitingForPortrait();
				}

				return( true );
        	// Any ProjectileArrived finishes the tool here, whatever its status.
        	case LbEventID.ProjectileArrived:
				UpdateTrackedProjectile( false );
				mTrackedProjectile = null;

				OnUseButtonFinish( );
				return( true );
        }

        return(base.NotifyEvent(eventID, data));
    }
    #endregion

    #region Mono
    private void	Start( ) {
	}

	private void	Update( ) {
		UpdateTrackedProjectile( );
	}

    #endregion
    #region Methods


	/// <summary>
	/// Places props up to 9 tiles left, right, above and below the hero, 36 positions at most;
	/// PlaceOverlayProp drops those off screen. mGPosTarget serves as scratch and is overwritten on
	/// selection.
	/// </summary>
	protected override void SpawnToolOverlayTiles( Tile.Type typeIcon ) {
		Actor player = GameControl.ZoneManager().GetPlayerHero( );
		if ( player == null )	return;
		GridTile gNode = player.pathGridNodeCurrent;

		int iTargetLength = 9;

		// Fetch our match pattern for this tile set.
		TileSet.ID gtsid;
		if ( MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID( typeIcon, Tile.MatchType.UNCLASSIFIED, out gtsid ) ) {
			// We just need to draw lines in the right places.
			for ( int i = -iTargetLength; i < 0; ++i ) {
				mGPosTarget.Set( gNode.mGPos.mCol + i, gNode.mGPos.mRow );
				PlaceOverlayProp( gtsid, mGPosTarget );
			}

			for ( int i = 1; i <= iTargetLength; ++i ) {
				mGPosTarget.Set( gNode.mGPos.mCol + i, gNode.mGPos.mRow );
				PlaceOverlayProp( gtsid, mGPosTarget );
			}

			// Center doesn't have any prop.

			for ( int i = -iTargetLength; i < 0; ++i ) {
				mGPosTarget.Set( gNode.mGPos.mCol, gNode.mGPos.mRow + i );
				PlaceOverlayProp( gtsid, mGPosTarget );
			}

			for ( int i = 1; i <= iTargetLength; ++i ) {
				mGPosTarget.Set( gNode.mGPos.mCol, gNode.mGPos.mRow + i );
				PlaceOverlayProp( gtsid, mGPosTarget );
			}
		}
	}


	protected void PlaceOverlayProp( TileSet.ID desiredID, GridPos gpos ) {
		if ( ! MonoSingleton<LevelData>.Instance.IsGPosVisible( gpos ) )	return;

		PropTile propTil = GameControl.Board().RetrievePooledPropTile( );
		GameControl.Board().ChangeGameTile( propTil, desiredID );
		GameControl.Board().PutGameTileOnGPos( propTil, gpos, true );

		if ( propTil.GetSprite() != null )
			propTil.GetSprite().alpha = 1f;

	}

	protected void	UpdateTrackedProjectile( bool updatePathOfDestruction = true ) {
		if ( mTrackedProjectile != null ) {
       		for ( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); col++ ) {
				for ( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); row++ ) {
					GridTile gt = GameControl.Board().GetGridTileAtGPos( col, row );
					if ( gt != null ) {
						if ( updatePathOfDestruction ) {
							Tile tile = gt.GetMatchableTile( false, false );
							// Requires a matchable tile, a flagged grid tile and overlap with the
							// projectile bounds.
							if ( tile != null && gt.mVisibleToPlayerTool && tile.Intersects( mTrackedProjectile.mBounds, 0.95f ) ) {
 								//Mark the tile invisible immediately, so we don't blast it again
								gt.mVisibleToPlayerTool = false;
                                GameControl.Board().TriggerMatchAtGPos(gt, gt.mGPos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Vertical);
							}
						}
					}
				}
			}
		}
	}

    #endregion
}
