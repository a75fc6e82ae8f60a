using UnityEngine;

public class GridTileStateIdle : GridTileStateBase
{
	public GridTileStateIdle()
	{
	}

	public override void OnStateEnter( LbEventID eventID, LbEventData data )
	{	// idle, we're waiting for user input which is handled solely on selection of our tile by the board manager
	}

	public override void OnStateUpdate ()
	{
		GridTile tile = GetGridTile();
		if ( tile.IsMatched() )
		{
			QueueInternalEvent( LbEventID.TileEnemiesMatched );
		}
	}

	public override void OnStateExit( LbEventID eventID, LbEventData data )
	{
	}
}
