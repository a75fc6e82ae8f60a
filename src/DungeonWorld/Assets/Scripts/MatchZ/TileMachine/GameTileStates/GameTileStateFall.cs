using UnityEngine;

public class GameTileStateFall : GameTileStateBase
{
	protected float				mFallDeltaX;							// orchestrated fall tracker that bounces once

	protected LbUtilTimer		mBounceTimer = new LbUtilTimer();		// tile has fallen, give it a moment to animate along with its (downward) bounce

	public GameTileStateFall()
	{
	}

	public override void OnStateEnter( LbEventID eventID, LbEventData data )
	{
		GameTile	tile = GetGameTile();

		tile.SetMatchMotion( Tile.MotionType.Vertical );
		tile.mVelocityGoal = GameControl.Board().TileSpeedFall;

		// clear the bounce timer
		mBounceTimer.ResetTimer();

		// can't be negative, tile is always falling onto its parent floortile (or in limbo)
		mFallDeltaX = Mathf.Abs(tile.mWorldPosGoal.x - tile.mXform.position.x);

		// slight differece in world positions not worth the bounce
		if ( mFallDeltaX < 0.01f )
		{
			mFallDeltaX = 0.0f;
		}

		// needed to stop the tile at it's goal, and the state machine doesn't invert fall states
		tile.canUpdateMovementGoal = true;
	}

	public override void OnStateUpdate ()
	{
		GameTile	tile = GetGameTile();

		if ( tile.IsInLimbo() )
		{
			tile.AlignWithParentGridTile();
			// send our event right away
			LbEventSys.Instance.SendTo( tile, LbEventID.TileArrived );
			// but no bounce here
			OnEnterLimbo(tile);
		}
		else if ( tile.IsMatched() )
		{
			tile.AlignWithParentGridTile();
			// send our event right away
			LbEventSys.Instance.SendTo( tile, LbEventID.TileArrived );
			// but no bounce here
			OnMatched(tile);
		}
		else if ( tile.isFalling )	// we've fallen but not bounced yet
		{
			if ( tile.isMoving == false )
			{
				tile.isFalling = false;
				tile.ClearWorldPositionGoal();	// prevent alignment until after we've bounced, if we align first then the tile may never bounce at all, which is reasonably ok, but falls faster
					
				if ( tile.mTileType == Tile.Type.DropDefense )
					AppConfig.Instance.AudioSystem.Play("BucketDrop");
				else
					AppConfig.Instance.AudioSystem.Play("TileDrop");

				// send us into bounce/idle state, hack for OTF5 -- currently ignoring bouncing on X moves (slant falls)
				//	because the orientation animation is fairly bad
				if ( mFallDeltaX == 0.0f )
				{
					float bounceTime = tile.OnTileBounce();
					mBounceTimer.SetExpireDuration( bounceTime );	// kick the timer to roll our animation
				}
			}
		}
		else if ( mBounceTimer.IsTimerExpired() )
		{	// exit this state and go to idle state
			tile.AlignWithParentGridTile();	// we must perfectly align now to be closest to what the aanimation is doing, without tweening it!

			LbEventSys.Instance.SendTo( tile, LbEventID.TileArrived );

			QueueInternalEvent( LbEventID.TileArrived );
		}
	}

	public override void OnStateExit (LbEventID eventID, LbEventData data)
	{
		GameTile	tile = GetGameTile();
		tile.ResetVelocity();				// no movement goal last frame
		tile.canUpdateMovementGoal = false; // no additional updates
	}
}
