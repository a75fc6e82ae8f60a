// The board's zone mechanics through the host, each in the level built for it (Level010..015): scrolling,
// doors, teleporters and the locked exit; drop tiles; falling treasure and ground hazards; falling hazards
// and projectiles; props, slates and powerups, and the outro story of the level that tells one.
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from the fresh world that World builds. StartLevel subscribes the fixture to
/// DropTileDespawned, so NotifyEvent fills mDropsDespawned while the test frames run.
/// </summary>
public class ZoneTests : World, ILbEventListener
{
	/// <summary>
	/// Each access asks GameControl again, so these shortcuts follow whatever board the current
	/// world holds.
	/// </summary>
	static BoardManager Board { get { return GameControl.Board(); } }
	static BoardZoneManager Zones { get { return GameControl.ZoneManager(); } }
	static GameObjective Goals { get { return GameControl.Objectives(); } }

	/// <summary>
	/// Settle fills this list and adds a name only when it differs from the last one, so it holds
	/// no consecutive duplicates; tests use Contains to prove a state was passed through.
	/// </summary>
	readonly List<string> mBoardStates = new List<string>();
	/// <summary>
	/// One pair per event received; the tests read index 0 as the column and index 1 as the row.
	/// </summary>
	readonly List<int[]> mDropsDespawned = new List<int[]>();

	public bool NotifyEvent(LbEventID eventID, LbEventData data)
	{
		// Every event is recorded without checking its ID; StartLevel subscribes only to
		// DropTileDespawned.
		mDropsDespawned.Add(new[] { data.miParam0, data.miParam1 });
		return false;
	}

	// ------------------------------------------------------------------ 1. scroll, doors, teleporter, exit lock

	[Fact]
	public void HeroScrollsTheWideLevelAndItsDoorMovesPlayToTheSubZoneAndBack()
	{
		StartLevel(10);
		Assert.Equal(0, LevelData.Instance.ScrollPosColumn);

		// Columns here are board columns, given to LevelScene.CellScreenPos; the hero ends on the
		// trigger cell itself.
		Tap(8, 8);		// the scroll trigger, at the screen's last column
		Assert.Contains("BoardStateZoneScroll", mBoardStates);
		Assert.Equal(3, LevelData.Instance.ScrollPosColumn);
		Assert.Equal(new GridPos(8, 8), Hero.pathGridNodeCurrent.mGPos);

		Tap(10, 8);		// the door to the sub zone, shown by the scroll
		Assert.Contains("BoardStateZoneTransition", mBoardStates);
		Assert.Equal(BoardZone.ZoneID.SubZone01, Zones.SelectedZone.mZoneID);
		Assert.Equal(new GridPos(0, 2), Hero.pathGridNodeCurrent.mGPos);	// on the door back

		// The hero arrives standing on the door back, so it steps off to (2,2) and then onto (0,2)
		// again to use the door.
		Tap(2, 2);
		Tap(0, 2);
		Assert.Equal(BoardZone.ZoneID.PrimaryZone, Zones.SelectedZone.mZoneID);
		Assert.Equal(new GridPos(10, 8), Hero.pathGridNodeCurrent.mGPos);	// back out of its door
	}

	[Fact]
	public void TeleporterMovesTheHeroAndTheExitUnlocksWithTheGoal()
	{
		StartLevel(10);
		GridTile exit = Zones.SelectedZone.GetExitTilePathNode();
		Assert.Equal(GridTile.OverlayType.LockExit, exit.mDescCurrent.mOverlay);

		Tap(2, 8);		// onto teleporter A: out at the other one
		Assert.Contains("BoardStateZoneTeleport", mBoardStates);
		Assert.Equal(new GridPos(6, 8), Hero.pathGridNodeCurrent.mGPos);

		// Kills the first enemy in the zone list directly rather than through play; the ten frames
		// that follow let the goal update reach the exit tile.
		Zones.EnemyList.FirstItem().Kill();	// the level's one kill
		EngineLoop.Frames(10);
		Assert.Equal(GridTile.OverlayType.NoOverlay, exit.mDescCurrent.mOverlay);
	}

	// ------------------------------------------------------------------ 2. classic drop tiles

	[Fact]
	public void DropTilesFallWithTheTilesAndLeaveAtTheBottomForTheGoal()
	{
		StartLevel(11);
		// Two drop tiles count towards the goal, but only one is on the board at the start.
		Assert.Equal(2, Goals.GetDropTilesRemaining());
		Assert.Equal(1, Board.CountDropTilesInPlay());

		// At most 20 matches, stopping as soon as the first drop tile leaves the board.
		for (int move = 0; move < 20 && Goals.GetDropTilesRemaining() == 2; move++) PlayAMatch();

		Assert.Equal(1, Goals.GetDropTilesRemaining());
		Assert.Single(mDropsDespawned);
		Assert.Equal(LevelData.Instance.Rows() - 1, mDropsDespawned[0][1]);	// from the bottom row
	}

	// ------------------------------------------------------------------ 3. falling treasure, ground hazards

	[Fact]
	public void TreasureLandsOnThePathAndTheHeroCollectsIt()
	{
		StartLevel(12);
		PropTile treasure = null;
		// Up to ten matches, until a treasure lies in the bottom row's PowerupDropped slot.
		for (int move = 0; move < 10 && (treasure = TreasureOnPath()) == null; move++) PlayAMatch();
		Assert.NotNull(treasure);
		Assert.Equal(1, Goals.GetTreasuresRemaining());

		// The position is kept before the tap, because collecting the treasure can take the tile
		// off the board.
		GridPos at = treasure.mGPos;

		Tap(at.mCol, at.mRow);

		Assert.Equal(0, Goals.GetTreasuresRemaining());
		Assert.Equal(at, Hero.pathGridNodeCurrent.mGPos);
		WaitForEnd();
	}

	[Fact]
	public void WaterDropLandingOnTheFlamesPutsThemOut()
	{
		StartLevel(13);
		Assert.Equal(3, Zones.EnemyList.Count);
		// Walks the enemy list with its own FirstItem/NextItem cursor.
		for (Actor flame = Zones.EnemyList.FirstItem(); flame != null; flame = Zones.EnemyList.NextItem())
		{
			Assert.Equal(ActorEnemy.EnemyType.HazardFlames, ((ActorEnemy)flame).mEnemyType);
			Assert.Equal("ActorStateHazardIdle", flame.GetComponentInChildren<LbStateMachine>().CurrentStateName());
			Assert.Equal(1, flame.ChangeHealth(-1));		// matches do not hurt them
		}

		// Each match can make water drops fall; the loop stops once the kills goal reaches zero,
		// after at most 15 moves.
		for (int move = 0; move < 15 && Goals.GetKillsRemaining() > 0; move++) PlayAMatch();

		Assert.NotEmpty(mDropsDespawned);
		Assert.Equal(0, Goals.GetKillsRemaining());
		Assert.Equal(0, Zones.CountActiveEnemySpawnNodes());
		WaitForEnd();
	}

	// ------------------------------------------------------------------ 4. falling hazards, projectiles

	[Fact]
	public void FallingHazardCreepsDownAMoveAtATimeAndLosesAtTheBottom()
	{
		StartLevel(14);
		// The hazard sits in the underlay slot of column 2. It starts in row 0, and after one
		// match HazardAt finds it in row 1.
		Assert.True(HazardAt(2, 0));

		PlayAMatch();
		Assert.True(HazardAt(2, 1));

		for (int move = 0; move < 10 && !Zones.DropTileReachedBottom(); move++) PlayAMatch();

		Assert.True(Zones.DropTileReachedBottom());
		// The hazard's despawn is reported at column 2, row Rows()-2, one row above the bottom.
		Assert.Contains(mDropsDespawned, d => d[0] == 2 && d[1] == LevelData.Instance.Rows() - 2);	// above the hero's path
		WaitForEnd();
		Assert.True(Goals.HasFailedObjectives());
	}

	[Fact]
	public void RainbowSwapFiresProjectilesThatHitTheirTiles()
	{
		StartLevel(14);
		// The tile at (0,3) becomes a rainbow bomb. The ID comes from a tileset lookup for
		// ComboRainbowBomb with no match type.
		GameTile rainbow = Board.GetGridTileAtGPos(0, 3).GetOwnedGameTile();
		TileSet.ID rainbowID;
		Assert.True(LevelData.Instance.GetTileSet().FindTileSetID(Tile.Type.ComboRainbowBomb, Tile.MatchType.UNCLASSIFIED, out rainbowID));
		Board.ChangeGameTile(rainbow, rainbowID);
		// The swap partner's colour is the one the bomb targets. Its tiles are counted before the
		// swap, for the score bound below.
		Tile.MatchType colour = Board.GetGridTileAtGPos(1, 3).GetOwnedGameTile().mTileMatchType;
		int ofColour = Count(colour);

		var seen = new HashSet<string>();
		// The swap is driven by hand without Settle, so the loop below can watch the projectiles
		// as they fly.
		Input.SetMouse(LevelScene.CellScreenPos(0, 3), true);
		EngineLoop.Frames(2);
		Input.SetMouse(LevelScene.CellScreenPos(1, 3), true);
		EngineLoop.Frames(2);
		Input.SetMouse(LevelScene.CellScreenPos(1, 3), false);
		// Active projectiles are sampled on each of 120 frames. Their state names are collected
		// because a projectile is inactive again once its hit ends.
		for (int i = 0; i < 120; i++)
		{
			EngineLoop.Frame();
			foreach (ProjectileTile p in UnityEngine.Object.FindObjectsOfType<ProjectileTile>())
				if (p.gameObject.activeInHierarchy) seen.Add(p.GetComponentInChildren<LbStateMachine>().CurrentStateName());
		}

		Assert.Contains("ProjectileStateMoveToPos", seen);
		Assert.Contains("ProjectileStateHit", seen);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ProjectileTile>(), p => p.gameObject.activeInHierarchy);
		// The lower bound is 60 points for each tile of the colour. For example, 8 such tiles need
		// a score of at least 480.
		Assert.True(GameControl.Score().CurrentScore() >= 60 * ofColour);
	}

	// ------------------------------------------------------------------ 5. props, slates, powerups

	[Fact]
	public void MatchOverSlatesBreaksThemAndTheBarrierNextToIt()
	{
		StartLevel(15);
		int slates = Goals.GetSlatesRemaining();
		Assert.Equal(4, slates);
		Assert.True(Board.GetGridTileAtGPos(2, 1).GetOwnedGameTile().IsBarrierPropTile());

		// (0,2) and (1,2) get colour A, and so does (2,3) below the gap. The B tile at (2,2) keeps
		// the row from being a run before the swap. Dragging (2,3) up puts A into (2,2) and
		// completes the run (0,2) to (2,2).
		Paint(Tile.MatchType.Matches_A, 0, 2, 1, 2, 2, 3);
		Paint(Tile.MatchType.Matches_B, 2, 2);
		Drag(2, 3, 2, 2);		// a run of three along row 2: over two slates, under the barrier

		Assert.Equal(slates - 2, Goals.GetSlatesRemaining());
		GameTile above = Board.GetGridTileAtGPos(2, 1).GetOwnedGameTile();
		Assert.True(above == null || !above.IsBarrierPropTile());
	}

	[Fact]
	public void MatchNextToTheStatueCollectsItForTheGoal()
	{
		StartLevel(15);
		Assert.True(Board.GetGridTileAtGPos(4, 3).GetOwnedGameTile().IsCollectibleGameTile());
		Assert.Equal(1, Goals.GetCollectibleStatuesRemaining());

		// The same set-up around the statue at (4,3): swapping A from (4,1) into (4,2) completes
		// (3,2), (4,2), (5,2).
		Paint(Tile.MatchType.Matches_A, 3, 2, 5, 2, 4, 1);
		Paint(Tile.MatchType.Matches_B, 4, 2);
		Drag(4, 1, 4, 2);		// a run of three along row 2, above the statue

		Assert.Equal(0, Goals.GetCollectibleStatuesRemaining());
		Assert.False(Board.GetGridTileAtGPos(4, 3).GetOwnedGameTile().IsCollectibleGameTile());
	}

	[Fact]
	public void HeroSteppingOnAPowerupGrantsItsMoves()
	{
		StartLevel(15);
		int moves = Goals.GetMovesRemaining();
		Assert.NotNull(Board.GetGridTileAtGPos(2, 5).GetOwnedTileBySlot(GridTile.OwnedSlot.PowerupDropped));

		Tap(2, 5);

		// The powerup adds exactly Board.PowerUpMoves to the count taken before the tap.
		Assert.Equal(moves + Board.PowerUpMoves, Goals.GetMovesRemaining());
		Assert.Null(Board.GetGridTileAtGPos(2, 5).GetOwnedTileBySlot(GridTile.OwnedSlot.PowerupDropped));
	}

	[Fact]
	public void TheWonTempleTellsItsOutroStoryOnTheWayToTheMap()
	{
		StartLevel(15);
		Paint(Tile.MatchType.Matches_A, 3, 2, 5, 2, 4, 1);
		Paint(Tile.MatchType.Matches_B, 4, 2);
		Drag(4, 1, 4, 2);		// the statue
		Paint(Tile.MatchType.Matches_A, 0, 2, 1, 2, 2, 3);
		// One drag makes two runs at once. A moves into (2,2) and completes row 2; B moves into
		// (2,3) and completes (0,3), (1,3), (2,3) in row 3.
		Paint(Tile.MatchType.Matches_B, 0, 3, 1, 3, 2, 2);
		Drag(2, 3, 2, 2);		// runs along rows 2 and 3, over the four slates
		WaitFor("GameControlStateGameOver", 1500);
		var scenes = new List<string>();
		// Subscribed before the clicks, so the list holds the loaded scene names in order.
		EngineLoop.SceneLoading += scenes.Add;

		Run("click Button_Next", "frames 30");
		Assert.Equal("GameControlStateCutscene", GameControl.Instance.CurrentStateName());
		Assert.Equal(new[] { "Cutscene3" }, scenes);
		Run("click Button_Continue", "click Button_Continue", "frames 60");
		Assert.Equal(new[] { "Cutscene3", "FrontEnd" }, scenes);
		Assert.IsType<MapScreen>(UIController.Instance.CurrentScreen);
	}

	// ------------------------------------------------------------------ helpers

	static ActorHero Hero { get { return Zones.GetPlayerHero(); } }

	// A level by number, as the level info popup's Play asks for it; the drop tiles' despawns are recorded.
	void StartLevel(int level)
	{
		// Sixty frames run before the load is broadcast, and the listener is added before it, so
		// despawns from the level's first frames are caught too.
		Run("frames 60");
		LbEventSys.Instance.AddListener(this, LbEventID.DropTileDespawned);
		LbEventSys.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData(level));
		WaitFor("GameControlStatePlaying", 600);
		Assert.Equal(level, LevelData.Instance.level);
	}

	static void WaitFor(string state, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			// Both the state and settled tiles are needed; two extra frames then pass before the
			// wait returns.
			if (GameControl.Instance.CurrentStateName() == state && Board.statusTilesSettled) { EngineLoop.Frames(2); return; }
			EngineLoop.Frame();
		}
		Assert.Fail("still " + GameControl.Instance.CurrentStateName() + ", waiting for " + state);
	}

	// The level's end: the board's last moves play out, then the game-over popups.
	static void WaitForEnd()
	{
		// Frames run while play goes on, up to 600. Either end state then passes.
		for (int i = 0; i < 600 && GameControl.Instance.CurrentStateName() == "GameControlStatePlaying"; i++) EngineLoop.Frame();
		Assert.Contains(GameControl.Instance.CurrentStateName(), new[] { "GameControlStateEndPlay", "GameControlStateGameOver" });
	}

	string BoardState()
	{
		// Reads the board's private state machine by reflection on each call, so the name is
		// always the current one.
		var machine = (LbStateMachine)typeof(BoardManager).GetField("mStateMachine",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Board);
		return machine.CurrentStateName();
	}

	// Frames until the board is idle again, recording the board states passed.
	void Settle(int minFrames)
	{
		// Runs at least minFrames frames, then until the board is idle with settled tiles. After
		// 600 frames it stops without failing.
		for (int i = 0; i < 600 && (i < minFrames || BoardState() != "BoardStateIdle" || !Board.statusTilesSettled); i++)
		{
			EngineLoop.Frame();
			if (mBoardStates.Count == 0 || mBoardStates[mBoardStates.Count - 1] != BoardState()) mBoardStates.Add(BoardState());
		}
	}

	// A press and release on a cell: sends the hero there when it is on the hero's path.
	void Tap(int col, int row)
	{
		// The press is held for two frames before the release.
		Input.SetMouse(LevelScene.CellScreenPos(col, row), true);
		EngineLoop.Frames(2);
		Input.SetMouse(LevelScene.CellScreenPos(col, row), false);
		Settle(30);
	}

	void Drag(int col, int row, int toCol, int toRow)
	{
		Vector3 from = LevelScene.CellScreenPos(col, row), to = LevelScene.CellScreenPos(toCol, toRow);
		Input.SetMouse(from, true);
		EngineLoop.Frames(2);
		// Moves the pointer to 25%, 50%, 75% and 100% of the way, one frame per step, while it is
		// still held down.
		for (int i = 1; i <= 4; i++) { Input.SetMouse(Vector3.Lerp(from, to, i / 4f), true); EngineLoop.Frame(); }
		Input.SetMouse(to, false);
		Settle(40);
	}

	// The first swap that makes a run of three; a reshuffle holds for a second and a half of real time.
	void PlayAMatch()
	{
		int[] swap = null;
		// A Stopwatch measures real time, not frames, so a reshuffle's hold counts against the
		// five-second limit.
		var clock = Stopwatch.StartNew();
		while (GameControl.Instance.CurrentStateName() == "GameControlStatePlaying" && clock.ElapsedMilliseconds < 5000
			&& !(BoardState() == "BoardStateIdle" && Board.statusTilesSettled && (swap = MatchingSwap()) != null))
			EngineLoop.Frame();
		// Does nothing when no swap was found in time or play has ended.
		if (swap != null && GameControl.Instance.CurrentStateName() == "GameControlStatePlaying") Drag(swap[0], swap[1], swap[2], swap[3]);
	}

	static Tile.MatchType Colour(int col, int row)
	{
		GridTile grid = Board.GetGridTileAtGPos(col, row);
		GameTile tile = grid == null ? null : grid.GetOwnedGameTile();
		// Missing cells, empty cells, tiles out of play and non-basic tiles all read UNCLASSIFIED,
		// so they never count in a run or a swap.
		return tile != null && tile.isInPlay && tile.IsBasicGameTile() ? tile.mTileMatchType : Tile.MatchType.UNCLASSIFIED;
	}

	static int[] MatchingSwap()
	{
		int cols = LevelData.Instance.Columns(), rows = LevelData.Instance.Rows();
		var g = new Tile.MatchType[cols, rows];
		for (int c = 0; c < cols; c++) for (int r = 0; r < rows; r++) g[c, r] = Colour(c, r);
		// Rows are scanned from the bottom up, and columns from left to right. Only swaps with the
		// right and lower neighbours are tried, so each pair is tested once.
		for (int r = rows - 1; r >= 0; r--)
			for (int c = 0; c < cols; c++)
				foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
				{
					int c2 = c + d[0], r2 = r + d[1];
					if (c2 >= cols || r2 >= rows || g[c, r] == Tile.MatchType.UNCLASSIFIED || g[c2, r2] == Tile.MatchType.UNCLASSIFIED) continue;
					// Swaps in the snapshot, tests it, then swaps back, so the next candidate sees
					// the original grid.
					Tile.MatchType t = g[c, r]; g[c, r] = g[c2, r2]; g[c2, r2] = t;
					bool run = HasRun(g);
					g[c2, r2] = g[c, r]; g[c, r] = t;
					if (run) return new[] { c, r, c2, r2 };
				}
		return null;
	}

	static bool HasRun(Tile.MatchType[,] g)
	{
		for (int c = 0; c < g.GetLength(0); c++)
			for (int r = 0; r < g.GetLength(1); r++)
			{
				if (g[c, r] == Tile.MatchType.UNCLASSIFIED) continue;
				// A run is found by its first three cells, to the right or downward. UNCLASSIFIED
				// never starts a run, and it can't equal a colour that does.
				if (c + 2 < g.GetLength(0) && g[c + 1, r] == g[c, r] && g[c + 2, r] == g[c, r]) return true;
				if (r + 2 < g.GetLength(1) && g[c, r + 1] == g[c, r] && g[c, r + 2] == g[c, r]) return true;
			}
		return false;
	}

	static int Count(Tile.MatchType colour)
	{
		int n = 0;
		for (int c = 0; c < LevelData.Instance.Columns(); c++)
			for (int r = 0; r < LevelData.Instance.Rows(); r++)
				if (Colour(c, r) == colour) n++;
		return n;
	}

	static void Paint(Tile.MatchType colour, params int[] cells)
	{
		for (int i = 0; i < cells.Length; i += 2)
			Board.ChangeGameTile(Board.GetGridTileAtGPos(cells[i], cells[i + 1]).GetOwnedGameTile(), TileSet.ID.Basic01 + (colour - Tile.MatchType.Matches_A));
	}

	static bool HazardAt(int col, int row)
	{
		GameTile under = Board.GetGridTileAtGPos(col, row).GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay);
		return under != null && under.isInPlay && under.IsDropTileHazard();
	}

	static PropTile TreasureOnPath()
	{
		for (int c = 0; c < LevelData.Instance.Columns(); c++)
		{
			// Only the bottom row is searched, the row the hero walks.
			GridTile grid = Board.GetGridTileAtGPos(c, LevelData.Instance.Rows() - 1);
			GameTile tile = grid.GetOwnedTileBySlot(GridTile.OwnedSlot.PowerupDropped);
			if (tile != null && tile.isInPlay && tile.IsPowerupTileTreasure()) return (PropTile)tile;
		}
		return null;
	}
}
