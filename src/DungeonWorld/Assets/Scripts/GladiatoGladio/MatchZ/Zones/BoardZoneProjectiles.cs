using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Zones/Projectiles")]
public class BoardZoneProjectiles : BoardZone
{
	// the player controls either the projectile spawner or the defense line
	protected Actor			mActorSurvivor;

	public BoardZoneProjectiles()
	{
	}

	public override void InitForLevel()
	{
		ClearRules();
		SetRule(Rules.UsesPathNodes);		// pulls nodes from the normal spawners on the grid
		SetRule(Rules.OneActorPerPathNode);

		base.InitForLevel();
	}

	/// <summary>
	/// Targets the first hero, or the first enemy for any other type; false when the actor is null
	/// or that list is empty.
	/// </summary>
	public override bool SetActorTarget(Actor actor, Actor.Type typeToTarget)
	{
		if ( actor != null )
		{
			if ( typeToTarget == Actor.Type.Hero )
			{
				if (mHeroList.FirstItem() != null)
				{
					actor.SetTarget(mHeroList.FirstItem());
					return	true;
				}
			}
			else
			{
				if (mEnemyList.FirstItem() != null)
				{
					actor.SetTarget (mEnemyList.FirstItem ());
					return	true;
				}
			}
		}
		return false;
	}

	public void PopulateInitialActorsCollectMode()
	{
		// hero object already instantiated during level setup
	}

	public override void OnStartPlay()
	{
		base.OnStartPlay();

		if ( LevelData.Instance.IsGameGoalType( Game.GoalType.MatchCollectibleTiles ) )
		{
			PopulateInitialActorsCollectMode();	// prepare the zone to begin play in this manner
		}
	}

	public override bool NotifyEvent (LbEventID eventID, LbEventData data)
	{
		if ( gameObject.activeInHierarchy == false )
		{	// disabled zone changes to zone tilesets shouldn't fire as these events are queued
			return false;
		}

		if ( eventID == LbEventID.PlayerAwardMatch )
		{
			EventTile	eTile = data.AsType <EventTile>();
			if ( eTile != null )
			{
				if ( LevelData.Instance.IsGameGoalType( Game.GoalType.MatchCollectibleTiles ) )
				{
					// base the type of shot on the number of projectiles collected
					int	proSetsCollected = GameControl.Board().mMatchTracker.matchCountCollectedProjectile;
					// One collected set gives a 1x1 blast, exactly two give 3x3, and three or more
					// fall back to 1x1.
					if ( proSetsCollected > 0 )
					{
						Game.MatchAward	award = Game.MatchAward.BlastAll1x1;
						if ( proSetsCollected == 2 )
							award = Game.MatchAward.BlastAll3x3;

						Actor	heroActor = mHeroList.FirstItem();
						if ( heroActor != null )
						{
							if ( SetActorTarget( heroActor, Actor.Type.Enemy ) )
							{
								FireProjectile (heroActor, eTile.mGameTile.mTileSetID, award);
							}
						}
					}
				}
			}
		}
		else if ( eventID == LbEventID.PlayerAwardCollection )	// the board handles the live tile triggers, we just launch a projectile
		{
			if ( SetActorTarget( mActorSurvivor, Actor.Type.Enemy ) )
			{
				// launch projectile from mActorSurvivor to an enemy in the board
				TileSet.ID collectTileSetID = (TileSet.ID)LbEventSys.msDataBuffer.miParam0;
				Game.MatchAward collectAward = Game.MatchAward.Rainbow;
				FireProjectile( mActorSurvivor, collectTileSetID, collectAward);
			}
			// Returns true even when no target was found, so base.NotifyEvent never gets this
			// event.
			return	true;
		}

		// PlayerAwardMatch and all other events still reach the base handler.
		return	base.NotifyEvent (eventID, data);
	}
}
