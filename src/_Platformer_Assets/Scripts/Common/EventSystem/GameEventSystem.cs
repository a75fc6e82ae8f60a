/// <summary>
/// The main persistent instance of events, this singleton provides a global
/// collection of events pre-cast to their appropriate data subclasses.
/// </summary>
public static class GameEventSys 
{
	public static LbEventData evt = new LbEventData();		// Main purpose is for quick event migration from TBF to Game.

	// Specialized Event Data for passing additional information per a more refined topic.
	public static EventActor evtActor = new EventActor();
	// This class exchanges information about GridTiles or GameTiles for the benefit of Observers monitoring tile activity.
	public static EventTile evtTile = new EventTile();
	public static EventPowerup evtPUp = new EventPowerup();
}


/// <summary>
/// This is an actor-related event subclass that passes on the sender
/// along with the general event data.
/// </summary>
public class EventActor : LbEventData 
{
	// ----------------------------- PUBLIC FIELDS ------------------------------
	
	/// The object that sent the event.
	public Actor mSender;
	
	
	// ----------------------- INITIALIZATION AND SHUTDOWN ----------------------	
	/// <summary>
	/// Broadcast the specified eventID with the given sender.
	/// </summary>
	public bool Broadcast( LbEventID eventID, Actor sender )
	{
		mSender = sender;
		return MonoSingleton<LbEventSys>.Instance.Broadcast(eventID, this);
	}
}


// This class exchanges information about either a GridTile or a GameTile for the benefit of Observers.
public class EventTile : LbEventData
{
	public GameTile  mGameTile;
	public GridTile  mGridTile;
	public Tile		 mTile;
	public Game.MatchAward mAward;

	
	public bool Broadcast( LbEventID eventID, Tile tile )
	{
		mTile = tile;
		if( tile is GameTile ) {
			mGameTile = tile as GameTile;
			mGridTile = mGameTile.mParentGridTile;
		}
		else {
			mGridTile = tile as GridTile;
			mGameTile = mGridTile.GetOwnedGameTile();
		}
		mAward = Game.MatchAward.None;
		this.mvParam = tile.transform.localPosition;
		return MonoSingleton<LbEventSys>.Instance.Broadcast( eventID, this );
	}

	//=========================================================================
	public bool Broadcast( LbEventID eventID, Tile tile, Game.MatchAward award )
	{
		mTile = tile;
		if( tile is GameTile ) {
			mGameTile = tile as GameTile;
			mGridTile = mGameTile.mParentGridTile;
		}
		else {
			mGridTile = tile as GridTile;
			mGameTile = mGridTile.GetOwnedGameTile();
		}
		mAward = award;
		this.mvParam = tile.transform.localPosition;
		return MonoSingleton<LbEventSys>.Instance.Broadcast( eventID, this );
	}

	//=========================================================================
	public bool Broadcast( LbEventID eventID, GameTile gameTile, Game.MatchAward award )
	{
		mTile = gameTile;
		mGameTile = gameTile;
		mGridTile = gameTile.mParentGridTile;
		mAward = award;
		this.mvParam = gameTile.transform.localPosition;
		return MonoSingleton<LbEventSys>.Instance.Broadcast( eventID, this );
	}

	//=========================================================================
	public bool Broadcast( LbEventID eventID, GridTile gridTile, Game.MatchAward award )
	{
		mTile = gridTile;
		mGameTile = gridTile.GetOwnedGameTile();
		mGridTile = gridTile;
		mAward = award;
		this.mvParam = gridTile.transform.localPosition;
		return MonoSingleton<LbEventSys>.Instance.Broadcast( eventID, this );
	}

	//=========================================================================
	public UnityEngine.Vector3 GetEventPosition()
	{
		return this.mvParam;
	}
}
