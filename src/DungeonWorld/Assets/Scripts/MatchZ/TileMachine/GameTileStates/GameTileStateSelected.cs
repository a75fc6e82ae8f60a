using UnityEngine;

public class GameTileStateSelected : GameTileStateBase
{
	protected		bool	readyToExit;

	public GameTileStateSelected()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{	// okay, our tile is selected, we require no assistance to move under the user control as of yet
		// however our selection state could be begun from the board in which case we wait for each tiles state to sync up, etc.
		readyToExit = false;

		// show the selected flash?
		GetGameTile().PlayAnimation("TileSelect");
	}

	public override void OnStateUpdate ()
	{
		GameTile thisTile = GetGameTile();

		if ( thisTile.IsInLimbo() )
		{	// can't really happen here
			OnEnterLimbo(thisTile);
		}
		else if ( thisTile.IsMatched() )	// basically out of user control now
		{	// match creating events aren't queued in the tile, they are notified directly in unique hub override
			OnMatched(thisTile);
		}
		else if ( thisTile.isFalling )	// we've fallen or are asked to fall
		{	// queued as an internal event if moving to alignment, not lockstep, processed next frame
			OnFallToPos(thisTile);
		}
		else if ( thisTile.isMoving )	// moving games (currently NOT peggle) just need to move aligned at the moment
		{	// can happen here, but ideally we should not be moving when selected
			OnMoveToPos(thisTile);
		}
		else if ( !thisTile.isSelected && !thisTile.IsAnimationPlaying() )	// this path will be taken when receiving sets from the board where selection is begun externally (when touching another game tile)
		{	// released, we need to make sure that our animation state goes back to idle first
			OnReleased(thisTile);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		GameTile thisTile = GetGameTile();

		thisTile.StopAnimation();

		// might not actually be released, we might have been asked to plainly exit which needs full align for simple games, nudging
		//	is okay however for whatever game tile you need, because at most we nudge and don't align... though is moving nudge ok?
		if ( !thisTile.isMoving  )
		{
			thisTile.AlignWithParentGridTile();
		}

		thisTile.ResetPhysicalProperties();
	}

	public override bool NotifyEvent(LbEventID eventID, LbEventData data)
	{
		if ( eventID == LbEventID.TileNudge )
		{
			if ( data != null )
			{
				GetGameTile().OnTileNudge( data.mvParam );
			}
			return true;
		}

		return false;
	}
}
