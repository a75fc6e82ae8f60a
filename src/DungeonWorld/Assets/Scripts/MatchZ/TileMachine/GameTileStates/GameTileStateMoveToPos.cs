using UnityEngine;

public class GameTileStateMoveToPos : GameTileStateBase
{
	protected const float	moveEaseTime = 0.1f;
	protected LbInterp		mInterpPos = new LbInterp( LbInterp.eType.kITSpring, moveEaseTime, 0.025f );
	protected	bool		mPosChanging;
	protected	Vector3		result = new Vector3();

	public GameTileStateMoveToPos()
	{
	}

	public override void OnStateEnter( LbEventID eventID, LbEventData data )
	{	// different motion type, less tumble
		GameTile	tile = GetGameTile();

		float		worldXDelta = Mathf.Abs( tile.mXform.position.x-tile.mWorldPosGoal.x );
		float		worldYDelta = Mathf.Abs( tile.mXform.position.y-tile.mWorldPosGoal.y );

		tile.SetMatchMotion( worldXDelta > worldYDelta ? Tile.MotionType.Vertical : Tile.MotionType.Horizontal );

		// set to specific ease time if given and non-zero
		if ( data != null  &&  data.mfParam > 0.0f )	// call assumes active goal
		{
			mInterpPos.Set( LbInterp.eType.kITSpring, data.mfParam*moveEaseTime, 0.025f );
		}
		else
		{
			mInterpPos.Set( LbInterp.eType.kITSpring, moveEaseTime, 0.025f );
		}

		AppConfig.Instance.AudioSystem.Play( "TileSlide" );
	}

	public override void OnStateUpdate ()
	{
		GameTile	tile = GetGameTile();

		mPosChanging = mInterpPos.AsVector( tile.mXform.position, tile.mWorldPosGoal, Time.smoothDeltaTime, out result );

		tile.SetWorldPositionTemporary( result );

		if ( mPosChanging == false )
		{
			tile.ClearWorldPositionGoal();	// helps alignment under certain motion situations

			LbEventSys.Instance.SendTo( tile, LbEventID.TileArrived );

			// we arrive directly into the selected state, it's easier and more useful during user motion (especially wrapping candy crush games)
			if ( tile.isSelected )
				QueueInternalEvent( LbEventID.TileSelected );
			else
				QueueInternalEvent( LbEventID.TileArrived );
		}
	}

	public override void OnStateExit (LbEventID eventID, LbEventData data)
	{
	}
}
