using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Player Tools/Barricade")]
public class PlayerToolBarricade : HeroAbility {

    public override Game.ToolType	GetToolType( ) 			{ return Game.ToolType.Barricade; }

	public override bool NotifyEvent(LbEventID eventID, LbEventData data) {
		switch(eventID) {
			case LbEventID.TileSelected:
				if ( IsStatus( Status.WaitingForTileSelection ) ) {
					bool bDoConvert = false;

					EventTile eTile = data.AsType< EventTile > ( );
					if ( eTile != null && eTile.mGameTile != null ) {
						// Easy case.  Tile isn't in play.  We won't care what type it is.
						if ( ! eTile.mGameTile.isInPlay ) {
							bDoConvert = GameControl.Board().RandomizeGameTileAsBarricade( eTile.mGameTile, Tile.Type.PropBarrier_1 );
							if ( bDoConvert )
								eTile.mGameTile.PutInPlay( true );
						}
						// More complicated case.  Add to barricade for this tile, or use an empty spot.
						else if ( eTile.mGameTile.mTileType == Tile.Type.PropBarrier_1 ) {
							bDoConvert = GameControl.Board().RandomizeGameTileAsBarricade( eTile.mGameTile, Tile.Type.PropBarrier_2 );
						}
					}

					if ( bDoConvert ) 
						OnUseButtonFinish();

					return( true );
				}
				break;
		}

		return( base.NotifyEvent( eventID, data ) );
	}


	#region Mono
	private void	Start( ) {
	}

	private void	Update( ) {
	}
	#endregion

    #region Methods
    #endregion
}
