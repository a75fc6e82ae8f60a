using UnityEngine;

// Note! this class is needed for 'switch (true)' states. It doesn't make sense to include that in each
// 	underlying state, save for the reverse logic. Because of the lockstep state transitions this also
//	represents a last defense for a missing or unique state transition

/// <summary>
/// Tile state base. User for 'switch (true)' as well as a front end set of *default* state transitions for lockstep states
/// </summary>
public class TileStateBase : LbState
{
	/// <summary>
	/// Adds up to TileMatchMaxDelay by distance from the match epicenter, capped at 16 tiles, e.g.
	/// 8 tiles away adds half the max and 20 away adds the full max.
	/// </summary>
	protected	float	GetMatchTriggerDelay( Tile tile )
	{
		float matchDelay = tile.mMatchTimeDelay;
		BoardManager board = GameControl.Board();
		if ( tile != null  &&  tile.mMatchEpicenter.IsValid() )
		{
			int		epicenterDistance = tile.mGPos.ManhattanDistance( tile.mMatchEpicenter );
			float	scale = Mathf.Clamp( epicenterDistance/16.0f, 0.0f, 1.0f );
			matchDelay += (scale * board.TileMatchMaxDelay);
		}
		return matchDelay;
	}

	// overriden overrides
	public override void OnStateInitialize()
	{
	}

	/// <summary>
	/// Empty defaults, so a state overrides only the hooks it uses.
	/// </summary>
	public override void OnStateEnter( LbEventID eventID, LbEventData data )
	{
	}

	public override void OnStateUpdate()
	{
	}

	public override void OnStateExit( LbEventID eventID, LbEventData data )
	{
	}
}
