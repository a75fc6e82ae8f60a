using UnityEngine;

public class GridTileStateEnemyMatched : GridTileStateBase
{
	protected LbUtilTimer	mTimer = new LbUtilTimer();

	public GridTileStateEnemyMatched()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{	// now we're matched, start the delay countdown until all is destroyed
		mTimer.SetExpireDuration( GetMatchTriggerDelay( GetGridTile() ) );
	}
	
	public override void OnStateUpdate ()
	{
		if ( mTimer.IsTimerExpired() )
		{	// time to boom baby, 0 is extreme, basically shows the largest radius of all combined matches in group
			GridTile	tile = GetGridTile();
			GameCollectionVFX.TileEffect effect = GameControl.GameVFX().GetTileEffectForMatch(tile.mMatchAwarded);

			Actor		enemy = tile.assignedEnemy;
			if ( enemy != null )
			{
				// destroying the base grid tile first offers the best looking effects for the dead enemy
				// which will reduce the remaining health in the enemy to 0 (depending on match value) play initial effect and SFX
				if ( GameControl.GameVFX().IsEffectExplosive( effect ) )	// explode instead of playing matched vfx on this match type
				{
					tile.OnTileExploded( effect );	// 1st enemy damage with splash/vfx

					// probably reducing health definitely queued as an internal event, let it play it out
					enemy.ApplyMatchDamage( tile.mMatchAwarded, tile.mMatchTypeOfAward );
				}
				else
				{
					// reduce the damage to the enemy first then run the basic effect
					enemy.ApplyMatchDamage( tile.mMatchAwarded, tile.mMatchTypeOfAward );

					if ( enemy.IsAlive() == false  &&  Tile.IsTypeSimpleMatchable(enemy.mActorMatchType) )	// now present, kill an adjacent matchable tile
					{
						GameControl.Board().EvaluateAdjacentMatchTiles( enemy, false, Game.MatchAward.Adjacent );
					}
				}
			}
			else if ( GameControl.GameVFX().IsEffectExplosive( effect ) )
			{
				tile.OnTileExploded( effect );
			}
			else
			{
				tile.OnTileMatched( GameCollectionVFX.TileEffect.Matched );
			}

			QueueInternalEvent( LbEventID.TileReset );
		}
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		// safe to nuke our properties, regardless
		GetGridTile().ResetPlayProperties();
	}
}
