/*
 * Runs a zone whose enemies stand on enemy spawner tiles, so falling drop tiles only strike actors
 * already there and never spawn any. OnUpdatePlay refills each active, visible, empty spawner on
 * every update. When an enemy dies on its spawner, NotifyEvent switches that node off so it is no
 * longer refilled. A reset sync turns every enemy node back on.
 */
using UnityEngine;

[AddComponentMenu("GamePlay Systems/MatchZ/Zones/Ground Hazards")]
public class BoardZoneGroundHazards : BoardZone
{
	protected PathNodeTracker<GridTile>	mDropTileSpawnNodes = new PathNodeTracker<GridTile>();

	public BoardZoneGroundHazards()
	{
	}

	public override void InitForLevel()
	{
		// Rules are cleared before being set, so repeated level init ends up with only these
		// three.
		ClearRules();
		SetRule(Rules.UsesPathNodes);		// pulls nodes from the normal spawners on the grid
		SetRule(Rules.OneActorPerPathNode);
		// don't have the board spawn enemies on this zone type
		SetRule(Rules.UsesDropTilePayloadSpawning);

		base.InitForLevel();
	}

	public override void InitSpawnNodeList()
	{
		// Drop-tile spawners are gathered into their own tracker before the base builds its node
		// lists.
		InitGridTileSpawnerList( ref mDropTileSpawnNodes, GridTile.StarterType.DropTileSpawner );

		base.InitSpawnNodeList();
	}

	public override void SyncSpawnerNodes( bool reset=false )
	{
		mDropTileSpawnNodes.SyncActive( reset );
		// A reset undoes the nodes that enemy deaths switched off. A normal sync keeps them off.
		if ( reset )
			mEnemySpawnNodes.ActivateAll();
		else
			mEnemySpawnNodes.SyncActive( reset );
	}

	public override int CountTotalDropTileSpawnNodes()
	{
		return (mDropTileSpawnNodes != null) ? mDropTileSpawnNodes.Count : 0;
	}

	public override int CountActiveDropTileSpawnNodes()
	{
		return (mDropTileSpawnNodes != null) ? mDropTileSpawnNodes.CountActive : 0;
	}

	public override GridTile NextDropTileSpawnNode()
	{
		return mDropTileSpawnNodes.NextNode();
	}

	// we already have a monster sitting in the spawn node, the drop just exaggerates the effect in combat
	public override void SpawnDropTilePayloadAtGPos( int col, int row )
	{
		// Only a walkable, switched-on enemy spawner is hit, and the hit goes to its assigned
		// actor. Any other tile at the position ignores the drop.
		GridTile	spawnTile = maGridTiles.GetItem(col,row);
		if ( spawnTile != null  &&  spawnTile.IsWalkableGridTile() && spawnTile.IsSpawnerGridTile(GridTile.StarterType.EnemySpawner)  &&  spawnTile.IsNodeOn() )
		{
			LbEventSys.Instance.SendTo( spawnTile.mAssignedActor, LbEventID.ActorHitByDropTile );
		}
	}

	public override void OnStartPlay()
	{
		base.OnStartPlay();

		// Only the first zone spawns heroes fresh; later zones bring back existing heroes. The
		// count is recorded after either path.
		if ( mZoneID == Zone.ID.FIRST )
			SpawnInitialHeros();
		else
			RespawnHeros();
		mHeroList.RecordInitialCount();
	}

	public override void OnResumePlay()
	{
		base.OnResumePlay();

		RespawnHeros();
	}

	public override BoardManager.UpdateStatus OnUpdatePlay()
	{
		// gained control, spawn enemies

		for ( int i=0; i<mEnemySpawnNodes.Count; i++ )
		{
			GridTile	tile = mEnemySpawnNodes[i];
			// The node keeps refilling after each death until NotifyEvent turns it off.
			if ( tile.IsNodeOn()  &&  tile.IsVisibleInUIPanel()  &&  (tile.mAssignedActor == null) )
			{
				SpawnActor( Actor.Type.Enemy, tile );
			}
		}

		return base.OnUpdatePlay();
	}

	public override bool NotifyEvent (LbEventID eventID, LbEventData data=null)
	{
		if ( eventID == LbEventID.ActorDeath )
		{
			EventActor	eventActor = data.AsType<EventActor>();
			if ( eventActor != null )
			{
				if ( eventActor.mSender.type == Actor.Type.Enemy )
				{
					GridTile gTile = eventActor.mSender.pathGridNodeCurrent;
					if ( gTile != null  &&  gTile.IsWalkableGridTile() && gTile.IsSpawnerGridTile(GridTile.StarterType.EnemySpawner) )
					{
						// Switching the node off, then resyncing, stops OnUpdatePlay from spawning
						// a new enemy on this tile.
						if ( gTile.IsNodeOn() )
						{
							gTile.NodeOn(false);
							SyncSpawnerNodes();
						}
					}
				}
			}
		}

		return	base.NotifyEvent (eventID, data);
	}

	public override void Start()
	{
		base.Start();
		
		// Paired with the removal in OnDestroy.
		LbEventSys.Instance.AddListener( this, LbEventID.DropTileDespawned );
	}
	
	private void OnDestroy()
	{
		LbEventSys.Instance.RemoveListener( this, LbEventID.DropTileDespawned );
	}
}
