// The level side of the scenes: the board's inspector values and prefabs (tile set, tiles, actor sets, each
// machine's table), the level scene "Chapter_01", and the board as the host shows it and taps it.
// GameControl, its BoardManager, LevelData, LbEventSys and LbInput live in the FrontEnd scene under the
// persistent AppConfig object (host/Scenes.cs): they survive the load of "Chapter_01". Placeholder art names only.
using System;
using System.Text;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Builds the level side as prefabs made in code and renders the live board as text. SetUpBoard
/// must run with the board's tile prefabs assigned before MakeTileSet copies them, and ShowBoard
/// and CellScreenPos read the running GameControl.
/// </summary>
public static class LevelScene
{
	// Basic tiles: sprite name and the character `show` prints for it.
	static readonly string[] msBasic = { "tile_red", "tile_blue", "tile_green", "tile_yellow", "tile_purple" };
	/// <summary>
	/// Each character's index must match msBasic, so 'B' is printed for "tile_blue" at index 1; a
	/// sprite added to msBasic without a character here makes CellChar index past the end of this
	/// string.
	/// </summary>
	const string mcBasicChars = "RBGYP";

	/// <summary>The level scene: the pools its actors and effects are spawned into, and its backdrop.</summary>
	public static void Build()
	{
		// Each pool's poolName equals its GameObject's name, so the pools can be found either way.
		foreach (string pool in new[] { "Actors", "ActorVFXPool", "TileVFXPool" })
			new GameObject(pool).AddComponent<SpawnPool>().poolName = pool;
		// Scenes.Set is given the field name "_backgroundPrefab" and a prefab named
		// "Background_Dungeon" for the new BackgroundLoader.
		Scenes.Set(new GameObject("BackgroundLoader").AddComponent<BackgroundLoader>(), "_backgroundPrefab", EngineLoop.MakePrefab("Background_Dungeon"));
	}

	/// <summary>What the inspector holds for the board: tuning, prefabs, sets and the machines' tables.</summary>
	public static void SetUpBoard(BoardManager board)
	{
		// Reuses a BoardZoneManager already on the board and adds one only when none is found.
		BoardZoneManager zones = board.GetComponent<BoardZoneManager>() ?? board.gameObject.AddComponent<BoardZoneManager>();
		BoardZone zone = EngineLoop.MakePrefab("BoardZoneStandard", go => go.AddComponent<BoardZoneStandard>()).GetComponent<BoardZone>();
		zones.zonePrefabDefault = zone;
		// All five zone slots share the one standard zone prefab, so every kind of zone is laid
		// out the same way.
		zones.zonePrefabDropDefense = zones.zonePrefabDropHazards = zones.zonePrefabDropTreasure = zones.zonePrefabProjectiles = zone;

		board.BoardScrollSpeed = 0.25f;	// the board panel's scroll eases over this many seconds (LbInterp's spring)
		board.TileMatchHintTimeInitial = 5f;
		board.TileMatchHintTimeBetween = 3f;
		board.TileAccelFall = 12f;
		board.TileSpeedFall = 3f;
		board.TileSpeedFallSlime = 1f;
		board.ProjectileSpeed = 3f;
		board.TileMoveMinDelta = BoardManager.mcTileMoveMinDelta;
		board.TileMatchMaxDelay = 0.2f;
		board.PowerUpTime = 10f;
		board.PowerUpMoves = 3;
		board.PowerUpCurrency = 10;
		board.PowerUpPointsSmall = 50;
		board.PowerUpPoints = 100;
		board.PowerUpPointsLarge = 250;
		board.PowerUpPointsEpic = 500;
		board.ActorDirectMatchDamage = 2;
		board.ActorAdjacentMatchDamage = 1;
		board.ActorComboBombDamage = 3;
		board.ActorDragSpeed = 2f;
		board.ActorDragDelayRealTime = 0.5f;
		board.ActorDragDelayTurnBased = 0.5f;
		board.mActorLeft = Actor.msDefaultActorLeft;
		board.mActorRight = Actor.msDefaultActorRight;
		board.mActorUp = Actor.msDefaultActorUp;
		board.mActorDown = Actor.msDefaultActorDown;

		// The board starts in WaitingForStart, and CtrlStartPlay goes to Populate, whose Exit
		// reaches Idle. A move runs Idle, then TileSelected, then EvaluateMove (on
		// BoardEvaluateMove), and Exit returns it to Idle. Rows whose from-state is "" (zone
		// transition, scroll, teleport, restart, quit) fire from whatever state the board is in.
		board.stateMachineTemplate = Machine("BoardBrain", "BoardStateWaitingForStart",
			"BoardStateWaitingForStart", LbEventID.CtrlStartPlay, "BoardStatePopulate",
			"BoardStateWaitingForRestart", LbEventID.CtrlStartPlay, "BoardStatePopulate",
			"BoardStatePopulate", LbEventID.Exit, "BoardStateIdle",
			"BoardStateIdle", LbEventID.TileSelected, "BoardStateTileSelected",
			"BoardStateTileSelected", LbEventID.BoardEvaluateMove, "BoardStateEvaluateMove",
			"BoardStateTileSelected", LbEventID.Exit, "BoardStateIdle",
			"BoardStateEvaluateMove", LbEventID.Exit, "BoardStateIdle",
			"BoardStateIdle", LbEventID.BoardReshuffleAuto, "BoardStateReshuffle",
			"BoardStateIdle", LbEventID.BoardReshuffle, "BoardStateReshuffle",
			"BoardStateReshuffle", LbEventID.Exit, "BoardStateIdle",
			"BoardStateIdle", LbEventID.BoardWaitTileSelectBegin, "BoardStateWaitingForTileSelect",
			"BoardStateWaitingForTileSelect", LbEventID.BoardWaitTileSelectEnd, "BoardStateIdle",
			"BoardStateIdle", LbEventID.BoardWaitPlayerTool, "BoardStateWaitingForPlayerTool",
			"BoardStateWaitingForPlayerTool", LbEventID.PlayerToolFinished, "BoardStateIdle",
			"", LbEventID.ZoneTransition, "BoardStateZoneTransition",
			"BoardStateZoneTransition", LbEventID.Exit, "BoardStateIdle",
			"", LbEventID.ZoneScrollBegin, "BoardStateZoneScroll",
			"BoardStateZoneScroll", LbEventID.ZoneScrollEnd, "BoardStateIdle",
			"", LbEventID.ZoneTeleportBegin, "BoardStateZoneTeleport",
			"BoardStateZoneTeleport", LbEventID.ZoneTeleportCompleted, "BoardStateIdle",
			"BoardStateFinishPlaying", LbEventID.CtrlGameWin, "BoardStateWaitingForRestart",
			"BoardStateFinishPlaying", LbEventID.CtrlGameLose, "BoardStateWaitingForRestart",
			"BoardStateWaitingForRestart", LbEventID.CtrlContinuePlay, "BoardStateIdle",
			"", LbEventID.CtrlRestartPlay, "BoardStateWaitingForRestart",
			"", LbEventID.CtrlQuit, "BoardStateWaitingForStart").GetComponent<LbStateMachine>();

		// These tile prefabs must be assigned before MakeTileSet below, which copies them from the
		// board into the tile set.
		board.gridTilePrefab = TilePrefab<GridTile>("GridTile", Machine("GridTileBrain", "GridTileStateIdle",
			"GridTileStateIdle", LbEventID.TileEnemiesMatched, "GridTileStateEnemyMatched",
			"GridTileStateEnemyMatched", LbEventID.TileReset, "GridTileStateIdle"));
		board.gameTilePrefab = TilePrefab<GameTile>("GameTile",
			GameTileMachine("GameTileBrain", "GameTileStateIdle", "GameTileStateFall", "GameTileStateMatched"));
		// Drop tiles pass their own Idle, Fall and Matched names plus two extra rows sending
		// DropTileMatched to their Matched state. The Selected, MoveToPos, Limbo and Scrolling
		// states are still the GameTile ones.
		board.dropTilePrefab = TilePrefab<DropTile>("DropTile", GameTileMachine("DropTileBrain", "DropTileStateIdle", "DropTileStateFall",
			"DropTileStateMatched", "DropTileStateIdle", LbEventID.DropTileMatched, "DropTileStateMatched",
			"DropTileStateFall", LbEventID.DropTileMatched, "DropTileStateMatched"));
		// A prop tile moves from Idle to GrantPowerup on PowerupGrant and returns on Exit; once
		// matched, it only comes back to Idle on TileReset.
		board.propTilePrefab = TilePrefab<PropTile>("PropTile", Machine("PropTileBrain", "PropTileStateIdle",
			"PropTileStateIdle", LbEventID.TileMatched, "PropTileStateMatched",
			"PropTileStateIdle", LbEventID.PowerupGrant, "PropTileStateGrantPowerup",
			"PropTileStateGrantPowerup", LbEventID.Exit, "PropTileStateIdle",
			"PropTileStateMatched", LbEventID.TileReset, "PropTileStateIdle"));
		// A projectile moves on MoveToPos, reaches Hit on ProjectileArrived, and Exit makes it
		// idle again for reuse.
		board.projectileTilePrefab = TilePrefab<ProjectileTile>("ProjectileTile", Machine("ProjectileBrain", "ProjectileStateIdle",
			"ProjectileStateIdle", LbEventID.MoveToPos, "ProjectileStateMoveToPos",
			"ProjectileStateMoveToPos", LbEventID.ProjectileArrived, "ProjectileStateHit",
			"ProjectileStateHit", LbEventID.Exit, "ProjectileStateIdle"));

		// Each array is sized by BoardManager's maximum, but only slot 0 is filled; the remaining
		// slots stay null.
		board.maGameTileSet = new TileSet[BoardManager.msMaxGameTileSets];
		board.maGameTileSet[0] = MakeTileSet(board);
		board.maEnemySet = new EnemySet[BoardManager.msMaxActorEnemySets];
		board.maEnemySet[0] = MakeEnemySet();
		board.maHeroSet = new HeroSet[BoardManager.msMaxActorHeroSets];
		board.maHeroSet[0] = MakeHeroSet();
		board.maActorToolSet = new PlayerToolSet[BoardManager.msMaxActorToolSets];
		board.maActorToolSet[0] = MakeToolSet();

		// The controller's references to its board parts, and the level data's to the controller.
		GameControl control = board.GetComponentInParent<GameControl>();
		// Without a controller the board keeps its tuning, prefabs and sets, but the controller,
		// score and level data are left as they were.
		if (control == null) return;
		control.mGameBoard = board;
		// An objective or tutorial already set on the controller is kept; otherwise the first one
		// found among its children is used.
		control.mGameObjective = control.mGameObjective ?? control.GetComponentInChildren<GameObjective>();
		control.mGameTutorial = control.mGameTutorial ?? control.GetComponentInChildren<GameTutorial>();
		// The score component is only tuned here; the controller's mGameScore is not assigned.
		GameScore score = control.mGameScore ?? control.GetComponentInChildren<GameScore>();
		if (score != null)
		{
			score.baseScoreTileMatching = 60;
			score.baseScoreSlateMatching = 100;
			score.baseScoreBarrierMatching = 50;
			score.baseScoreStatueMatching = 100;
			score.baseScoreEnemyMatching = 200;
			score.baseScoreTreasure = 500;
			score.baseScoreTNT = 100;
			score.tntPartyEachDynamite = 50;
			score.scoreMultiplierTimeOut = 2f;
		}
		LevelData levelData = control.GetComponentInChildren<LevelData>();
		// The level data is pointed at this live controller object rather than at a separate
		// prefab.
		if (levelData != null) levelData.gameControlPrefab = control;
	}

	/// <summary>The panel each board zone's grid is laid out in (UIController's _boardPanelPrefab).</summary>
	public static BoardPanelWidget BoardPanelPrefab()
	{
		// The panel carries a frame sprite and a Grid child; BoardGridWidget lives on that Grid,
		// not on the panel.
		return EngineLoop.MakePrefab("BoardPanel", go =>
		{
			go.AddComponent<UIPanel>();
			go.AddComponent<BoardPanelWidget>();
			GameObject frame = new GameObject("BoardFrame");
			frame.transform.SetParent(go.transform, false);
			frame.AddComponent<UISprite>().spriteName = "board_frame";
			GameObject grid = new GameObject("Grid");
			grid.transform.SetParent(go.transform, false);
			grid.AddComponent<UIGrid>();
			UIAnchor anchor = grid.AddComponent<UIAnchor>();
			anchor.side = UIAnchor.Side.TopLeft;
			// With TopLeft and the panel as container, the grid's origin is pinned to the panel's
			// top-left corner, so cells lay out from there.
			anchor.container = go;
			grid.AddComponent<BoardGridWidget>();
		}).GetComponent<BoardPanelWidget>();
	}

	// The tile set: sprite names, tile types (by name hash, as the tile editor stores them) and match classes.
	static TileSet MakeTileSet(BoardManager board)
	{
		return EngineLoop.MakePrefab("TileSet_Dungeon", go =>
		{
			TileSet set = go.AddComponent<TileSet>();
			set.tileAtlasPrefab = EngineLoop.MakePrefab("TileAtlas", a => a.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
			set.gridTilePrefab = board.gridTilePrefab;
			set.gameTilePrefabBasic = board.gameTilePrefab;
			set.propTilePrefab = board.propTilePrefab;
			set.dropTilePrefab = board.dropTilePrefab;
			set.projectileTilePrefab = board.projectileTilePrefab;
			// The three arrays run in parallel, indexed by (int)TileSet.ID; an ID that never gets
			// an Entry keeps null, 0 and the enum default.
			set.tileAtlasName = new string[(int)TileSet.ID.COUNT];
			set.tileTypeHashcode = new int[(int)TileSet.ID.COUNT];
			set.tileClass = new Tile.MatchType[(int)TileSet.ID.COUNT];
			for (int i = 0; i < msBasic.Length; i++)
				Entry(set, TileSet.ID.Basic01 + i, msBasic[i], Tile.Type.Basic, Tile.MatchType.Matches_A + i);
			Entry(set, TileSet.ID.Combo01, "bomb_line", Tile.Type.ComboLineBomb, Tile.MatchType.Matches_ALL);
			Entry(set, TileSet.ID.Combo02, "bomb_cross", Tile.Type.ComboCrossBomb, Tile.MatchType.Matches_ALL);
			Entry(set, TileSet.ID.Combo03, "bomb_rainbow", Tile.Type.ComboRainbowBomb, Tile.MatchType.Matches_ALL);
			Entry(set, TileSet.ID.Prop01, "prop_tool_target", Tile.Type.PropToolTarget, Tile.MatchType.Matches_NONE);
			Entry(set, TileSet.ID.Prop02, "prop_tool_highlight", Tile.Type.PropToolHighlight, Tile.MatchType.Matches_NONE);
			Entry(set, TileSet.ID.Prop03, "prop_spawn", Tile.Type.PropSpawnLocation, Tile.MatchType.Matches_NONE);
			// Walkable grid cells, selected or spawner ones included, are classed
			// Matches_EnemyInContact, while the playable cell stays UNCLASSIFIED and the edge
			// matches nothing.
			Entry(set, TileSet.ID.GridTile01, "grid_playable", Tile.Type.GridPlayable, Tile.MatchType.UNCLASSIFIED);
			Entry(set, TileSet.ID.GridTile02, "grid_walkable", Tile.Type.GridWalkable, Tile.MatchType.Matches_EnemyInContact);
			Entry(set, TileSet.ID.GridTile03, "grid_walkable_selected", Tile.Type.GridWalkableSelected, Tile.MatchType.Matches_EnemyInContact);
			Entry(set, TileSet.ID.GridTile04, "grid_spawner", Tile.Type.GridWalkableSpawner, Tile.MatchType.Matches_EnemyInContact);
			Entry(set, TileSet.ID.GridTile05, "grid_edge", Tile.Type.GridEdgeSolid, Tile.MatchType.Matches_NONE);
		}).GetComponent<TileSet>();
	}

	// Enemies: zombies of three colours, each hurt by matches of its colour next to it.
	static EnemySet MakeEnemySet()
	{
		// An enemy idles, moves, attacks or attacks a tile. From any state, ActorDamaged leads to
		// HitReact and ActorDeath to EnemyDeath, and both return to idle on Exit. Hold and
		// scrolling are also entered from any state and left on their own end events.
		GameObject brain = Machine("EnemyBrain", "ActorStateEnemyIdle",
			"ActorStateEnemyIdle", LbEventID.MoveToPos, "ActorStateEnemyMoveToPos",
			"ActorStateEnemyIdle", LbEventID.Attack, "ActorStateEnemyAttack",
			"ActorStateEnemyIdle", LbEventID.AttackTile, "ActorStateEnemyAttackTile",
			"ActorStateEnemyMoveToPos", LbEventID.Attack, "ActorStateEnemyAttack",
			"ActorStateEnemyMoveToPos", LbEventID.ActorPause, "ActorStateEnemyMovePause",
			"ActorStateEnemyMoveToPos", LbEventID.ActorArrived, "ActorStateEnemyIdle",
			"ActorStateEnemyMovePause", LbEventID.Exit, "ActorStateEnemyIdle",
			"ActorStateEnemyAttack", LbEventID.Exit, "ActorStateEnemyIdle",
			"ActorStateEnemyAttackTile", LbEventID.Exit, "ActorStateEnemyIdle",
			"ActorStateHitReact", LbEventID.Exit, "ActorStateEnemyIdle",
			"", LbEventID.ActorDamaged, "ActorStateHitReact",
			"", LbEventID.ActorDeath, "ActorStateEnemyDeath",
			"ActorStateEnemyDeath", LbEventID.Exit, "ActorStateEnemyIdle",
			"", LbEventID.EnemyHoldBegin, "ActorStateHold",
			"ActorStateHold", LbEventID.EnemyHoldEnd, "ActorStateEnemyIdle",
			"", LbEventID.ZoneScrollBegin, "ActorStateScrolling",
			"ActorStateScrolling", LbEventID.ZoneScrollEnd, "ActorStateEnemyIdle");
		// One zombie prefab with 3 health serves all three colours; only the sprite name and the
		// match class differ per slot.
		ActorEnemy zombie = ActorPrefab<ActorEnemy>("Zombie", brain, Actor.Type.Enemy, 3);
		zombie.mEnemyType = ActorEnemy.EnemyType.UNTYPED;
		zombie.mMoodDefault = Actor.Mood.Aggressive;
		return EngineLoop.MakePrefab("EnemySet_Zombies", go =>
		{
			EnemySet set = go.AddComponent<EnemySet>();
			set.zombieAtlasPrefab = EngineLoop.MakePrefab("ZombieAtlas", a => a.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
			string[] colours = { "red", "blue", "green" };
			for (int i = 0; i < colours.Length; i++)
			{
				// Assumes EnemySet's three arrays already hold at least three slots; a shorter
				// array would throw here.
				set.enemyPrefab[i] = zombie;
				set.zombieSpriteName[i] = "zombie_" + colours[i];
				// Colour i gets the same match class as the basic tile at index i. So
				// "zombie_blue" (i = 1) shares Matches_A + 1 with "tile_blue", and the zombies
				// never take yellow's or purple's class.
				set.zombieMatchType[i] = Tile.MatchType.Matches_A + i;
			}
		}).GetComponent<EnemySet>();
	}

	static HeroSet MakeHeroSet()
	{
		// Both MoveToPos and RunToPos lead to the one RunToPos state, which returns to idle on
		// ActorArrived.
		GameObject brain = Machine("HeroBrain", "ActorStateHeroIdle",
			"ActorStateHeroIdle", LbEventID.Attack, "ActorStateHeroAttack",
			"ActorStateHeroAttack", LbEventID.Exit, "ActorStateHeroIdle",
			"ActorStateHeroIdle", LbEventID.MoveToPos, "ActorStateHeroRunToPos",
			"ActorStateHeroIdle", LbEventID.RunToPos, "ActorStateHeroRunToPos",
			"ActorStateHeroRunToPos", LbEventID.ActorArrived, "ActorStateHeroIdle",
			"ActorStateHitReact", LbEventID.Exit, "ActorStateHeroIdle",
			"", LbEventID.ActorDamaged, "ActorStateHitReact",
			"", LbEventID.ActorDeath, "ActorStateHeroDeath",
			"ActorStateHeroDeath", LbEventID.Exit, "ActorStateHeroIdle",
			"", LbEventID.ZoneScrollBegin, "ActorStateScrolling",
			"ActorStateScrolling", LbEventID.ZoneScrollEnd, "ActorStateHeroIdle");
		// The hero gets 5 health against the zombies' 3, with the same per-turn timers from
		// ActorPrefab.
		ActorHero hero = ActorPrefab<ActorHero>("Hero", brain, Actor.Type.Hero, 5);
		hero.mHeroType = ActorHero.HeroType.Male;
		// The hero's move ability reaches one grid cell, and the continue-play ability needs no
		// settings here.
		hero.gameObject.AddComponent<HeroAbilityMove>().mMaxGridRadius = 1;
		hero.gameObject.AddComponent<HeroAbilityContinuePlay>();
		return EngineLoop.MakePrefab("HeroSet_Raiders", go =>
		{
			HeroSet set = go.AddComponent<HeroSet>();
			set.survivorAtlasPrefab = EngineLoop.MakePrefab("HeroAtlas", a => a.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
			set.heroPrefab[0] = hero;
			set.survivorSpriteName[0] = "hero_raider";
		}).GetComponent<HeroSet>();
	}

	// The player's tools: the hero's whip, charged by matches of any colour, strikes up to three cells along the path.
	static PlayerToolSet MakeToolSet()
	{
		PlayerToolMelee whip = EngineLoop.MakePrefab("Tool_Whip", go =>
		{
			PlayerToolMelee tool = go.AddComponent<PlayerToolMelee>();
			// Every entry of activatedBy is set to true, so whatever indexes it counts toward the
			// charge.
			for (int i = 0; i < tool.activatedBy.Length; i++) tool.activatedBy[i] = true;
			tool.atlasPrefab = EngineLoop.MakePrefab("ToolAtlas", a => a.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
			tool.spriteNameEnabled = "tool_whip";
			tool.mActivateType = HeroAbility.ActivationType.ChargeUp;
			// A charge-up tool that needs 6 points to activate, reaches 3 grid cells and uses up a
			// turn when used.
			tool.pointTotalToActivate = 6;
			tool.mMaxGridRadius = 3;
			tool.mCostsATurnToUse = true;
			tool.mEquipType = HeroAbility.EquipType.Never;
		}).GetComponent<PlayerToolMelee>();
		return EngineLoop.MakePrefab("PlayerToolSet", go =>
		{
			PlayerToolSet set = go.AddComponent<PlayerToolSet>();
			// Only the Melee slot, at the index of Game.ToolType.Melee, is filled; the other tool
			// slots are left as the set has them.
			set.actorToolPrefab[(int)Game.ToolType.Melee] = whip;
		}).GetComponent<PlayerToolSet>();
	}

	// An actor prefab: sprite, animation sequencer and brain; one cell a move, attacks every other turn.
	static T ActorPrefab<T>(string name, GameObject brain, Actor.Type type, int health) where T : Actor
	{
		return EngineLoop.MakePrefab(name, go =>
		{
			UISprite sprite = go.AddComponent<UISprite>();
			// 58 by 58, the same size TilePrefab gives a tile sprite.
			sprite.width = sprite.height = 58;
			// The sequencer gets an empty list of animation states rather than none.
			go.AddComponent<GameAnimSequencer>().maAnimStates = new GameAnimState[0];
			T actor = go.AddComponent<T>();
			actor.stateMachinePrefab = brain.GetComponent<LbStateMachine>();
			actor.type = type;
			actor.mHealthMax = health;
			actor.mDamageAttack = 1f;
			// Move, jog and run all share speed 1, so every gait moves at the same pace.
			actor.mSpeedMove = actor.mSpeedJog = actor.mSpeedRun = 1f;
			actor.mGridCellsPerMove = 1;
			actor.mRealTimeAttackTimer = 2f;
			// Turn-based actors can move each turn but attack every second turn; in real time an
			// attack comes every 2 seconds.
			actor.mTurnBasedAttackTimer = 2;
			actor.mTurnBasedMoveTimer = 1;
			actor.mUseDefaultBounds = true;
		}).GetComponent<T>();
	}

	static void Entry(TileSet set, TileSet.ID id, string sprite, Tile.Type type, Tile.MatchType match)
	{
		set.tileAtlasName[(int)id] = sprite;
		// Stores the hash of the enum value's name, so Tile.Type.Basic is stored as
		// "Basic".GetHashCode(); a lookup has to hash the same name in the same way to match it.
		set.tileTypeHashcode[(int)id] = type.ToString().GetHashCode();
		set.tileClass[(int)id] = match;
	}

	// A tile prefab: the tile, its sprite (one board cell) and the machine prefab it instantiates as its brain.
	static T TilePrefab<T>(string name, GameObject brain) where T : Tile
	{
		return EngineLoop.MakePrefab(name, go =>
		{
			UISprite sprite = go.AddComponent<UISprite>();
			sprite.width = sprite.height = 58;
			Animation anim = go.AddComponent<Animation>();
			// Off, so nothing plays when a tile is spawned; the tile scripts play clips by name.
			anim.playAutomatically = false;
			foreach (string clip in new[] { "TileMatched", "TileBounce", "TileSelect", "TileRevealed", "TilePulse", "TileTargetPulse",
				"TileNudgeLeft", "TileNudgeRight", "TileNudgeUp", "TileNudgeDown" })
				anim.AddClip(new AnimationClip { name = clip, length = 0.2f }, clip);
			// TileAttract runs 2 seconds, ten times longer than the other clips. CellChar checks
			// this clip to print a basic tile in lower case.
			anim.AddClip(new AnimationClip { name = "TileAttract", length = 2f }, "TileAttract");
			go.AddComponent<T>().brainPrefab = brain.GetComponent<LbStateMachine>();
		}).GetComponent<T>();
	}

	// The game tiles' table; drop tiles use their own Idle, Fall and Matched states.
	static GameObject GameTileMachine(string name, string idle, string fall, string matched, params object[] extra)
	{
		// The extra rows go into the table first, ahead of the shared rows built below.
		var table = new System.Collections.Generic.List<object>(extra);
		foreach (string from in new[] { idle, "GameTileStateSelected", fall, "GameTileStateMoveToPos" })
			table.AddRange(new object[] { from, LbEventID.TileMatched, matched, from, LbEventID.TileEnterLimbo, "GameTileStateLimbo" });
		foreach (string from in new[] { idle, "GameTileStateSelected" })
			table.AddRange(new object[] { from, LbEventID.TileFall, fall, from, LbEventID.MoveToPos, "GameTileStateMoveToPos" });
		// Adds eight rows, so a game tile's table holds 20 triples (60 objects) and a drop tile's
		// holds 22.
		table.AddRange(new object[]
		{
			idle, LbEventID.TileSelected, "GameTileStateSelected",
			"GameTileStateMoveToPos", LbEventID.TileSelected, "GameTileStateSelected",
			"GameTileStateSelected", LbEventID.TileReleased, idle,
			fall, LbEventID.TileArrived, idle,
			"GameTileStateMoveToPos", LbEventID.TileArrived, idle,
			matched, LbEventID.TileReset, idle,
			"", LbEventID.ZoneScrollBegin, "GameTileStateScrolling",
			"GameTileStateScrolling", LbEventID.ZoneScrollEnd, idle,
		});
		return Machine(name, idle, table.ToArray());
	}

	/// <summary>A state machine prefab: the initial state and (from, event, to) triples; "" is any state.</summary>
	public static GameObject Machine(string name, string initial, params object[] transitions)
	{
		// The prefab holds only the LbStateMachine, whose table Scenes.StateTable fills from the
		// initial state and the flat triples.
		return EngineLoop.MakePrefab(name, go => Scenes.StateTable(go.AddComponent<LbStateMachine>(), initial, transitions));
	}

	// ------------------------------------------------------------------ the host's view of the board

	/// <summary>
	/// The board as text, top row first: a character per tile (lower case while the idle hint shows the tile),
	/// enemies (Z) and heroes (H), then the HUD's labels.
	/// </summary>
	public static string ShowBoard()
	{
		var sb = new StringBuilder();
		GameControl control = MonoSingleton<GameControl>.Instance;
		// Any missing link among controller, board and zones gives the "(no board)" result, as
		// does a zone manager with no selected grid.
		BoardZoneManager zones = control != null && control.mGameBoard != null ? control.mGameBoard.mBoardZones : null;
		if (zones == null || zones.SelectedGrid == null)
			return "(no board)\n";
		LevelData level = MonoSingleton<LevelData>.Instance;
		// The heading is the level number, its title in quotes, and the controller's current state
		// name.
		sb.AppendLine("level " + level.level + " \"" + level.title + "\" " + control.CurrentStateName());
		var under = new StringBuilder();	// what lies under the tiles: falling hazards, slates
		// Rows run outside and columns inside, so row 0 prints first; GetItem takes the column
		// first.
		for (int row = 0; row < level.Rows(); row++)
		{
			sb.Append("  ");
			for (int col = 0; col < level.Columns(); col++)
			{
				GridTile grid = zones.SelectedGrid.GetItem(col, row);
				sb.Append(CellChar(grid));
				GameTile tile = grid != null ? grid.GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay) : null;
				// Only an underlay tile still in play is noted, and only if it is a falling
				// hazard, a slate or a goal slate.
				if (tile != null && tile.isInPlay && (tile.IsDropTileHazard() || tile.IsSlatePropTile() || tile.IsGoalSlatePropTile()))
					under.Append("  " + (tile.IsDropTileHazard() ? "hazard " : "slate ") + col + "," + row);
			}
			sb.AppendLine();
		}
		var notes = new StringBuilder();
		// Heroes are listed before enemies. Each note reads like "  zombie 2,5 health 3/3", and an
		// actor with no current path node is left out.
		foreach (ActorTracker actors in new[] { zones.HeroList, zones.EnemyList })
			for (Actor actor = actors.FirstItem(); actor != null; actor = actors.NextItem())
				if (actor.pathGridNodeCurrent != null)
					notes.Append("  " + (actor.type == Actor.Type.Hero ? "hero" : "zombie") + " " + actor.pathGridNodeCurrent.mGPos.mCol + "," +
						actor.pathGridNodeCurrent.mGPos.mRow + " health " + actor.currentHealth + "/" + actor.mHealthMax);
		// Hazard and slate notes come after the actors, and a single line break ends the notes
		// only when there are any.
		notes.Append(under);
		if (notes.Length > 0) sb.Append(notes).AppendLine();
		// the HUD's captions with their amounts: "Score 60  Moves 9  Goal 60 / 300"
		var labels = new System.Collections.Generic.Dictionary<string, string>();
		foreach (UILabel label in MonoSingleton<UIController>.Instance.GetHud<InGameHud>().GetComponentsInChildren<UILabel>())
			labels[label.name] = label.text;
		sb.Append(" ");
		foreach (string[] pair in new[] { new[] { "Label_Score", "Label_ScoreAmount" }, new[] { "Label_Moves", "Label_LimitAmount" }, new[] { "Label_Goal", "Label_ObjectiveAmount" } })
			if (labels.ContainsKey(pair[1])) sb.Append(" " + (labels.ContainsKey(pair[0]) ? labels[pair[0]] : "") + " " + labels[pair[1]] + " ");
		return sb.AppendLine().ToString();
	}

	// '.' empty cell, '#' edge, '_' path; a game tile by its sprite ('*' a bomb, '@' a rainbow bomb, 'D' a drop
	// tile); 'Z' an enemy, 'H' a hero standing on the cell; '+' a powerup or treasure lying on it.
	static char CellChar(GridTile grid)
	{
		// The checks run in priority order, so a cell with both a hero and an enemy prints 'Z',
		// and a hero on a path cell prints 'H' rather than '_'.
		if (grid == null) return ' ';
		if (grid.assignedEnemy != null) return 'Z';
		if (grid.assignedHero != null) return 'H';
		if (grid.IsSolidEdgeGridTile()) return '#';
		GameTile dropped = grid.GetOwnedTileBySlot(GridTile.OwnedSlot.PowerupDropped);
		// A powerup or treasure in play takes precedence over the path mark and over any game tile
		// on the cell.
		if (dropped != null && dropped.isInPlay) return '+';
		if (grid.IsWalkableGridTile()) return '_';
		GameTile tile = grid.GetOwnedGameTile();
		if (tile == null || !tile.isInPlay) return '.';
		// A tile with no sprite, or with a sprite outside msBasic, gets index -1 and falls through
		// to the bomb and drop checks.
		int basic = Array.IndexOf(msBasic, tile.GetSprite() != null ? tile.GetSprite().spriteName : null);
		if (basic >= 0) return tile.IsAnimationPlaying("TileAttract") ? char.ToLower(mcBasicChars[basic]) : mcBasicChars[basic];
		// A rainbow bomb prints '@'; line and cross bombs both print '*'.
		if (tile.IsComboGameTile()) return tile.mTileType == Tile.Type.ComboRainbowBomb ? '@' : '*';
		// '?' marks an in-play tile that is neither basic, combo nor drop.
		return tile.IsDropTile() ? 'D' : '?';
	}

	/// <summary>Where a board cell is on the screen (for tap and drag).</summary>
	public static Vector3 CellScreenPos(int col, int row)
	{
		GridTile grid = GameControl.Board().GetGridTileAtGPos(col, row);
		Camera cam = UICamera.mainCamera;
		// With no cell at that position or no UI camera this gives (0, 0, 0), so a tap or drag
		// lands at the screen's bottom-left corner.
		if (grid == null || cam == null) return Vector3.zero;
		Vector3 pos = cam.WorldToScreenPoint(grid.transform.position);
		// The depth that WorldToScreenPoint returns in z is dropped, leaving only the screen x and
		// y for the input.
		return new Vector3(pos.x, pos.y, 0f);
	}
}
