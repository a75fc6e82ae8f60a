// What the board's zone mechanics hold beyond the plain level (host/Level.cs): a zone prefab per mechanic on
// the zone manager, the ground hazards' flames, the hero's run on the player's command, and the tile set's
// drop tiles, props and powerups (placeholder art names), whose tiles use the prefabs and machines of the level set-up.
using UnityEngine;

public static partial class Scenes
{
	static partial void SetUpZones(BoardManager board)
	{
		BoardZoneManager zones = board.GetComponent<BoardZoneManager>() ?? board.gameObject.AddComponent<BoardZoneManager>();
		zones.zonePrefabDefault = Zone<BoardZoneStandard>();
		zones.zonePrefabDropDefense = Zone<BoardZoneGroundHazards>();
		zones.zonePrefabDropHazards = Zone<BoardZoneFallingHazards>();
		zones.zonePrefabDropTreasure = Zone<BoardZoneFallingTreasure>();
		zones.zonePrefabProjectiles = Zone<BoardZoneProjectiles>();

		if (board.maEnemySet != null && board.maEnemySet.Length > 1) board.maEnemySet[1] = FlamesSet();

		TileSet set = board.maGameTileSet[0];
		if (set == null) return;
		// drop tiles: the classic one first (DropTile01, as the zones place it), ground hazards' water, treasure, falling lava
		int drop = (int)TileSet.ID.DropTile01, prop = (int)TileSet.ID.Prop04, powerup = (int)TileSet.ID.Powerup01;
		foreach (Tile.Type type in new[] { Tile.Type.DropDestructible, Tile.Type.DropDefense, Tile.Type.DropTreasure, Tile.Type.DropLava_1 })
			TileEntry(set, (TileSet.ID)drop++, type, Tile.MatchType.Matches_NONE);
		foreach (Tile.Type type in new[] { Tile.Type.PropExit, Tile.Type.PropDoorToPrimaryZone, Tile.Type.PropDoorToSubZone1,
			Tile.Type.PropScrollLeftRight, Tile.Type.PropTeleport_A, Tile.Type.PropLockExit, Tile.Type.PropLandingZone })
			TileEntry(set, (TileSet.ID)prop++, type, Tile.MatchType.Matches_NONE);
		// broken by a match on them (slates) or next to them (barrier), collected by a match next to them (statue)
		foreach (Tile.Type type in new[] { Tile.Type.PropSlate_1, Tile.Type.PropGoalSlate_1, Tile.Type.PropBarrier_1 })
			TileEntry(set, (TileSet.ID)prop++, type, Tile.MatchType.Matches_Adjacent);
		TileEntry(set, TileSet.ID.Collected01, Tile.Type.CollectedKey, Tile.MatchType.Matches_Adjacent);
		foreach (Tile.Type type in new[] { Tile.Type.PwrUpExtraMoves, Tile.Type.PwrUpExtraPoints, Tile.Type.PwrUpTreasureTile })
			TileEntry(set, (TileSet.ID)powerup++, type, Tile.MatchType.Matches_NONE);
	}

	// The ground hazards' flames: enemies that stand on their spawners, untouched by matches, put out by a drop tile landing on them.
	static EnemySet FlamesSet()
	{
		GameObject brain = LevelScene.Machine("FlamesBrain", "ActorStateHazardIdle",
			"ActorStateHazardIdle", LbEventID.ActorHitByDropTile, "ActorStateHazardExtinguish",
			"ActorStateHazardIdle", LbEventID.ActorDeath, "ActorStateEnemyDeath",
			"ActorStateHazardExtinguish", LbEventID.Exit, "ActorStateHazardIdle",
			"ActorStateEnemyDeath", LbEventID.Exit, "ActorStateHazardIdle",
			"", LbEventID.ZoneScrollBegin, "ActorStateScrolling",
			"ActorStateScrolling", LbEventID.ZoneScrollEnd, "ActorStateHazardIdle");
		ActorEnemy flames = EngineLoop.MakePrefab("Flames", go =>
		{
			UISprite sprite = go.AddComponent<UISprite>();
			sprite.width = sprite.height = 58;
			go.AddComponent<GameAnimSequencer>().maAnimStates = new GameAnimState[0];
			ActorEnemy actor = go.AddComponent<ActorEnemy>();
			actor.stateMachinePrefab = brain.GetComponent<LbStateMachine>();
			actor.type = Actor.Type.Enemy;
			actor.mEnemyType = ActorEnemy.EnemyType.HazardFlames;
			actor.mHealthMax = 1;
			actor.mTurnBasedAttackTimer = actor.mTurnBasedMoveTimer = 1000;
			actor.mRealTimeAttackTimer = 1000f;
			actor.mUseDefaultBounds = true;
		}).GetComponent<ActorEnemy>();
		return EngineLoop.MakePrefab("EnemySet_Flames", go =>
		{
			EnemySet set = go.AddComponent<EnemySet>();
			set.zombieAtlasPrefab = EngineLoop.MakePrefab("FlamesAtlas", a => a.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
			set.enemyPrefab[0] = flames;
			set.zombieSpriteName[0] = "hazard_flames";
			set.zombieMatchType[0] = Tile.MatchType.Matches_NONE;
		}).GetComponent<EnemySet>();
	}

	static BoardZone Zone<T>() where T : BoardZone
	{
		return EngineLoop.MakePrefab(typeof(T).Name, go => go.AddComponent<T>()).GetComponent<BoardZone>();
	}

	// A tile set entry as the tile editor stores it: sprite name, tile type by its name's hash, match class.
	static void TileEntry(TileSet set, TileSet.ID id, Tile.Type type, Tile.MatchType match)
	{
		set.tileAtlasName[(int)id] = type.ToString().ToLowerInvariant();
		set.tileTypeHashcode[(int)id] = type.ToString().GetHashCode();
		set.tileClass[(int)id] = match;
	}
}
