using UnityEngine;

public class GameTileStateBase : TileStateBase
{
	protected	GameTile	parentGameTile;

	/// <summary>
	/// Looked up in the parents once and cached; later calls return the stored reference.
	/// </summary>
	public GameTile		GetGameTile()
	{
		if ( parentGameTile == null )
		{
			parentGameTile = LbUtil.GetComponentInParents<GameTile>( mParentMachine.gameObject );
		}
		return parentGameTile;
	}

	public DropTile		GetDropTile()
	{
		// Null when the parent tile is not a DropTile.
		return GetGameTile() as DropTile;
	}

	protected void		OnFallToPos( GameTile thisTile )
	{	// the tile is in fall mode, we don't not set a movement direction here so it propagates (up and) down first cleared gridtile
		QueueInternalEvent(LbEventID.TileFall);
	}

	protected void		OnMoveToPos( GameTile thisTile )
	{	// mis this way, we are moving without any movement direction
		QueueInternalEvent(LbEventID.MoveToPos);
	}

	protected void		OnSelected( GameTile thisTile )
	{
		QueueInternalEvent(LbEventID.TileSelected);
	}

	protected void		OnReleased( GameTile thisTile )
	{
		QueueInternalEvent(LbEventID.TileReleased);
	}

	protected void		OnEnterLimbo( GameTile thisTile )
	{
		QueueInternalEvent(LbEventID.TileEnterLimbo);
	}

	/// <summary>
	/// Expects thisTile to sit on a grid tile, since its parent grid tile is read without a check.
	/// </summary>
	protected void		OnMatched( GameTile thisTile )
	{
		GameTile	ownedOverlayTile = thisTile.mParentGridTile.GetOwnedTileBySlot( GridTile.OwnedSlot.Overlay );
		if ( ownedOverlayTile != null  &&  ownedOverlayTile.IsChainPropTile() )	// chain to match, active slate hit + match state here
		{
			// as the slate match data is active, the prop tile inherits the values immediately upon match detection
			//	in the active tile
			ownedOverlayTile.SetMatchAward( thisTile.mMatchAwarded, Tile.MatchType.UNCLASSIFIED, Tile.MotionType.Unspecified, -1.0f );	// setup the chain for being matched
			ownedOverlayTile.mMatchEpicenter = thisTile.mMatchEpicenter;
			ownedOverlayTile.mMatchTimeDelay = thisTile.mMatchTimeDelay;
			// if that was a respawn tile the game tile is now back in the idle state, if it is a 'death' tile
			//	the game tile is now in this lock state
			if ( !thisTile.RespawnTileIDIsValid() )
			{
				// rendering/collider now disabled, reset the tile's pre-match state
				thisTile.ResetPlayProperties();
				return;
			}
		}

		// Reached when there is no chain overlay, or when the matched tile can respawn.
		QueueInternalEvent(LbEventID.TileMatched);
	}

	// overriden overrides
	public override void OnStateInitialize()
	{
		GetGameTile();	// grab the parent tile reference up-front, save it and the component get later
	}
}
