using UnityEngine;

public class GameTileStateIdle : GameTileStateBase
{
	public GameTileStateIdle()
	{
	}

	public override void OnStateEnter( LbEventID eventID, LbEventData data)
	{	// idle, we're waiting for user input which is handled solely on selection of our tile by the board manager
	}

	public override void OnStateUpdate ()
	{
		GameTile thisTile = GetGameTile();

		if ( thisTile.IsInLimbo() )
		{
			OnEnterLimbo(thisTile);
		}
		else if ( thisTile.IsMatched() )
		{	// match creating events aren't queued in the tile, they are notified directly in unique hub override
			OnMatched(thisTile);
		}
		else if ( thisTile.isFalling )	// we've fallen or are asked to fall
		{
			OnFallToPos(thisTile);
		}
		else if ( thisTile.isMoving )	// moving games (currently NOT peggle) just need to move aligned at the moment
		{
			OnMoveToPos(thisTile);
		}
		else if ( thisTile.isSelected  )	// easy as pie
		{
			OnSelected(thisTile);
		}
		else if ( (ElapsedTime() > 0.3f)  &&  thisTile.IsBasicGameTile()  &&  GameControl.Board().statusTilesSettled  &&  !thisTile.IsParentTileValid() )	// randomly pump the glow?
		{
			thisTile.SetMatchAward( Game.MatchAward.x3, Tile.MatchType.UNCLASSIFIED, Tile.MotionType.Vertical, -1.0f );
		}
	}

	public override void OnStateExit( LbEventID eventID, LbEventData data)
	{
		GameTile thisTile = GetGameTile();

		thisTile.StopAnimation();

		thisTile.ResetPhysicalProperties();
	}
}
