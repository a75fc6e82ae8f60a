// This class exchanges information about a powerup granted by a tile for the benefit of Observers.
public class EventPowerup : LbEventData
{
	public GameTile  mSender;
	public Tile.Type mPowerupType;

	/// <summary>
	/// Shortcut for a tile that grants the powerup of its own type.
	/// </summary>
	public bool Broadcast( LbEventID eventID, GameTile sender )
	{
		return Broadcast( eventID, sender, sender.mTileType );
	}

	//=========================================================================
	public bool Broadcast( LbEventID eventID, GameTile sender, Tile.Type powerupType )
	{
		mSender = sender;
		mPowerupType = powerupType;
		// The sender's local position travels in the base class's vector slot, and GetPos reads it
		// back.
		this.mvParam = sender.transform.localPosition;
		// The event object itself is the payload, so the next Broadcast on the same instance
		// overwrites these fields.
		return MonoSingleton<LbEventSys>.Instance.Broadcast( eventID, this );
	}

	//=========================================================================
	public GameTile PowerupSender()				{ return mSender; }
	public Tile.Type PowerupType()				{ return mPowerupType; }
	public UnityEngine.Vector3 GetPos()			{ return this.mvParam; }
	/// <summary>
	/// The time is not carried in the event; it is read from the board when asked.
	/// </summary>
	public float GetTime()						{ return GameControl.Board().PowerUpTime; }

	public bool IsPowerupTypePoints()
	{
		// Points powerups are the Tile.Type range from PwrUpExtraPointsSmall to
		// PwrUpExtraPointsEpic, plus TNT party.
		return ((int)mPowerupType).INRANGE( (int)Tile.Type.PwrUpExtraPointsSmall, (int)Tile.Type.PwrUpExtraPointsEpic )
			|| mPowerupType == Tile.Type.PwrUpTntParty;
	}

	// amounts are tuned on the board
	public int GetAmount()
	{
		BoardManager board = GameControl.Board();
		switch( mPowerupType )
		{
		case Tile.Type.PwrUpExtraMoves:			return board.PowerUpMoves;
		case Tile.Type.PwrUpCurrency:			return board.PowerUpCurrency;
		case Tile.Type.PwrUpExtraPointsSmall:	return board.PowerUpPointsSmall;
		case Tile.Type.PwrUpExtraPoints:		return board.PowerUpPoints;
		case Tile.Type.PwrUpExtraPointsLarge:	return board.PowerUpPointsLarge;
		case Tile.Type.PwrUpExtraPointsEpic:	return board.PowerUpPointsEpic;
		// TNT party pays the small points amount.
		case Tile.Type.PwrUpTntParty:			return board.PowerUpPointsSmall;
		}
		// Types with no tuned board amount give 0.
		return 0;
	}
}
