/*
 * Lets the player pick a tile and drops a projectile from it straight down to the lowest grid tile
 * of that column. The tool finishes as soon as the selection is handled, but the projectile keeps
 * flying; each Update blasts the visible grid tile holding the projectile's centre until
 * ProjectileArrived clears mTrackedProjectile.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Drop Anvil")]
public class PlayerToolDropAnvil : HeroAbility {
	private ProjectileTile	mTrackedProjectile;
	private GridTile		mCurrentGridTile;

    public override Game.ToolType	GetToolType( ) 			{ return Game.ToolType.DropAnvil; }

	public override void ResetStatus()
	{
		// Clearing the last blasted tile lets the next drop blast that tile again.
		mCurrentGridTile = null;
		base.ResetStatus();
	}

	protected override void OnUseButtonBegin( bool finishImmediately = true ) {
		AppConfig.Audio().Play( "ToolUsed" );
		OnStatusWaitingForTileSelection( "TXTID_SELECT_TILE" );

		base.OnUseButtonBegin( false );
	}

	public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
		switch(eventID) {
      		case LbEventID.TileSelected:
				if ( IsStatus( Status.WaitingForTileSelection ) ) {
					EventTile eTile = data.AsType< EventTile >( );
					if ( eTile != null ) {
						GridTile gtSender = eTile.mGridTile;
						GridTile gtTarget = ( gtSender != null ) ? GameControl.Board().GetLowestGridTile( gtSender.mGPos.mCol ) : null; 
						if ( gtSender != null && gtTarget != null ) {
							mTrackedProjectile = GameControl.Board().FireProjectile( TileSet.ID.DropTile01, gtSender.GetPosition( ),
																					 gtTarget.GetPosition( ), null );
							if ( mTrackedProjectile != null ) {
								// Some specific projectile handling.
								mTrackedProjectile.mShooterListener = this;
								mTrackedProjectile.mAccelOverride = 1.1f;
								mTrackedProjectile.mSpeedOverride = GameControl.Board().TileSpeedFall;
							}
						}
					}

					// Finishes on any selection, whether or not a projectile was fired.
					OnUseButtonFinish( );
				}

				return( true );
			case LbEventID.ProjectileArrived:
				mTrackedProjectile = null;
				return( true );
		}

		return(base.NotifyEvent(eventID, data));
	}

	#region Mono
	private void	Start()
	{
	}

	private void	Update() {
		if ( mTrackedProjectile != null ) {
			// This one is actually quite simple.  We just nuke columns of 1 at a time with a check in vertical mode.
			for ( int col = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst(); col <= MonoSingleton<LevelData>.Instance.ColumnVisibleLast(); col++ ) {
				for ( int row = MonoSingleton<LevelData>.Instance.RowVisibleFirst(); row <= MonoSingleton<LevelData>.Instance.RowVisibleLast(); row++ ) {
					GridTile gt = GameControl.Board().GetGridTileAtGPos( col, row );
					if ( gt != null && gt != mCurrentGridTile && gt.PointInBounds( mTrackedProjectile.mBounds.center ) && gt != mCurrentGridTile ) {
						// Remembering the tile stops the same tile from being blasted on every
						// frame the projectile's centre stays inside it.
						mCurrentGridTile = gt;
						GameControl.Board().TriggerMatchAtGPos( gt, gt.mGPos, Game.MatchAward.BlastAll1x1, Tile.MotionType.Vertical);
					}
				}
			}
		}
	}

	#endregion
	#region Methods
	#endregion
}
