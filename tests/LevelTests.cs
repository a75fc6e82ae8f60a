// Levels through the host: start, play (swaps, matches, hints), enemies and heroes, the level's end; and the
// rules they rest on (MatchTracker, NearMatchTracker, LevelData validation).
using System;
using System.Collections.Generic;
using System.IO;
using LansaLix.FileSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game through the host loop (EngineLoop frames, simulated mouse input, and
/// clicks by widget name through Run), then reads state back from GameControl, the board, the
/// objectives, the player data and the HUD labels. These static properties fetch their object again
/// on every access, so they follow whichever instance the current scene holds.
/// </summary>
public class LevelTests : World
{
	/// <summary>
	/// Read through GameControl on each use rather than cached, so after a scene load it points at
	/// that scene's board.
	/// </summary>
	static BoardManager Board { get { return GameControl.Board(); } }
	static GameObjective Goals { get { return GameControl.Objectives(); } }
	static PlayerData Player { get { return AppConfig.Instance.DataManager.LocalPlayerData; } }
	static LevelData Level { get { return LevelData.Instance; } }

	// ------------------------------------------------------------------ jobs

	[Fact]
	public void FirstPlayLoadsLevelOneWithItsBoardAndHud()
	{
		StartFirstLevel();

		Assert.Equal("Chapter_01", Application.loadedLevelName);
		Assert.Equal(1, Level.level);
		Assert.Equal(Game.LimitType.Moves, Level.mLimitType);
		Assert.Equal(6, Level.Columns());
		// Colors gives one letter per match type, so a '.' would mean a cell without a playable
		// tile on the opening board, and HasRun would mean the board began with a ready-made run
		// of three.
		char[,] colors = Colors();
		foreach (char c in colors) Assert.NotEqual('.', c);
		Assert.False(HasRun(colors));
		// The HUD shows the limit, the objective as "score / goal" and the score as text, so these
		// comparisons are on strings.
		Assert.Equal("10", Label("Label_LimitAmount"));
		Assert.Equal("0 / 300", Label("Label_ObjectiveAmount"));
		Assert.Equal("0", Label("Label_ScoreAmount"));
	}

	[Fact]
	public void QuitLeavesForTheMapWhoseLevelInfoPlaysTheLevelAgain()
	{
		StartFirstLevel();

		Run("click Button_Options", "click Button_Quit", "frames 60");
		Assert.Equal("FrontEnd", Application.loadedLevelName);
		Assert.IsType<MapScreen>(UIController.Instance.CurrentScreen);

		Run("click Button_Confirm", "click Button_Confirm", "click Button_Level 1");	// past the first visit's two announcements
		// GetWidget returns the popup whether or not it is shown, so activeSelf is what proves it
		// opened.
		GameObject info = UIController.Instance.GetWidget<LevelInfoWidget>().gameObject;
		Assert.True(info.activeSelf);
		Assert.Equal("Level 1", Label("Label_LevelNumber", info));
		Assert.Equal("Guild Challenge", Label("Label_GameMode", info));

		Run("click Button_Play");
		// WaitFor also needs the board's tiles settled before it returns, so the label below is
		// read on a still board.
		WaitFor("GameControlStatePlaying", 600);
		Assert.Equal("Chapter_01", Application.loadedLevelName);
		Assert.Equal(1, Level.level);
		Assert.Equal("10", Label("Label_LimitAmount"));
	}

	[Fact]
	public void SwapThatMatchesClearsThreeTilesScoresAndSpendsAMove()
	{
		StartFirstLevel();
		// The first matching swap in Swaps' order, bottom rows first; the test needs the fresh
		// board to offer at least one, or the index throws.
		int[] swap = MatchingSwaps(Colors())[0];

		Drag(swap);

		// 60 over three cleared tiles is 20 a tile.
		Assert.Equal(60, GameControl.Score().CurrentScore());	// three tiles at the base score
		Assert.Equal("60", Label("Label_ScoreAmount"));
		Assert.Equal(9, Goals.GetMovesRemaining());
		char[,] after = Colors();
		foreach (char c in after) Assert.NotEqual('.', c);		// fallen and refilled
		Assert.False(HasRun(after));
	}

	[Fact]
	public void SwapThatDoesNotMatchGoesBack()
	{
		StartFirstLevel();
		char[,] before = Colors();
		// The first swap of two different colours that leaves no run; the game must undo it, so
		// the grid is compared cell by cell afterwards.
		int[] swap = NonMatchingSwap(before);

		Drag(swap);

		Assert.Equal(before, Colors());
		Assert.Equal(10, Goals.GetMovesRemaining());
		Assert.Equal(0, GameControl.Score().CurrentScore());
	}

	[Fact]
	public void IdleBoardHintsANearMatch()
	{
		StartFirstLevel();
		Assert.Empty(Hinted());

		// The hint delay in seconds divided by the fixed step gives a frame count, plus five
		// frames of margin; for example, 5 s at a 0.02 s step waits 250 + 5 frames.
		EngineLoop.Frames((int)(Board.TileMatchHintTimeInitial / EngineLoop.FixedStep) + 5);

		List<GameTile> hinted = Hinted();
		// One hint lights the three tiles of a single near match, all of one match type.
		Assert.Equal(3, hinted.Count);
		Assert.All(hinted, t => Assert.Equal(hinted[0].mTileMatchType, t.mTileMatchType));
	}

	[Fact]
	public void EnemyWalksToTheHeroAndAttacks()
	{
		StartLevel(2);
		ActorHero hero = GameControl.ZoneManager().GetPlayerHero();
		Assert.NotNull(hero);
		// Level 2 opens with exactly one enemy; its starting column is kept to see it step.
		Assert.Equal(1, GameControl.ZoneManager().EnemyList.Count);
		Actor zombie = GameControl.ZoneManager().EnemyList.FirstItem();
		int startCol = zombie.pathGridNodeCurrent.mGPos.mCol;

		PlayAMatch();
		Assert.True(zombie.pathGridNodeCurrent.mGPos.mCol < startCol);	// a cell a move towards the hero

		// Plays at most ten moves, stopping after the first move that costs the hero health.
		for (int move = 0; move < 10 && hero.currentHealth == hero.mHealthMax; move++) PlayAMatch();
		Assert.Equal(hero.mHealthMax - 1, hero.currentHealth);	// a zombie's attack takes its damage, one health
		Assert.Equal("GameControlStatePlaying", GameControl.Instance.CurrentStateName());

		for (int move = 0; move < 20 && hero.IsAlive(); move++) PlayAMatch(true);	// away from the zombies, so they live to attack

		Assert.False(hero.IsAlive());
		Assert.Equal(0, hero.currentHealth);
		// Gives the game-over state 60 frames to take over after the death.
		EngineLoop.Frames(60);
		Assert.Equal("GameControlStateGameOver", GameControl.Instance.CurrentStateName());
		Assert.Equal("Your hero had to retreat!", Label("Label_Title", UIController.Instance.GetWidget<ContinuePopup>().gameObject));
	}

	[Fact]
	public void MatchesChargeTheHeroWhoseWhipKillsAnEnemy()
	{
		StartLevel(2);
		PlayAMatch();
		// The test relies on two matches charging the first tool enough to enable its use button.
		PlayAMatch();
		HeroAbility whip = GameControl.ZoneManager().ToolList.FirstItem();
		Assert.True(whip.IsUseButtonEnabled());

		// The button arms the first tool; the tap on the zombie's cell then aims it.
		Run("click Button_Use_01");
		Actor zombie = GameControl.ZoneManager().EnemyList.FirstItem();
		GridPos target = zombie.pathGridNodeCurrent.mGPos;
		Tap(target.mCol, target.mRow);
		EngineLoop.Frames(60);

		Assert.False(zombie.IsAlive());
		// Kills made is total minus remaining; one kill of two shows on the HUD as "1 / 2".
		Assert.Equal(1, Goals.GetKillsTotal() - Goals.GetKillsRemaining());
		Assert.Equal("1 / 2", Label("Label_ObjectiveAmount"));
	}

	[Fact]
	public void ReachingTheGoalWinsAndRecordsTheLevel()
	{
		StartFirstLevel();
		// Plays until the state leaves Playing, or for ten moves, the level's move limit.
		for (int move = 0; move < 10 && GameControl.Instance.CurrentStateName() == "GameControlStatePlaying"; move++) PlayAMatch();
		WaitFor("GameControlStateGameOver", 1500);

		int score = GameControl.Score().CurrentScore();
		Assert.True(score >= 300);
		// The win is recorded as level 1 completed, with this game's score as the level's best.
		Assert.Equal(1, Player.HighestLevelCompletedIndex);
		Assert.Equal(score, Player.GetBestScoreForLevel(1));
		LevelWinPopup popup = UIController.Instance.GetWidget<LevelWinPopup>();
		Assert.Equal(UIUtil.ToFormattedString(score), Label("Label_Counter", popup.gameObject));
		Assert.True(popup.gameObject.activeSelf);
		GameObject highScores = UIController.Instance.GetWidget<LevelHighScoresWidget>().gameObject;
		// EndsWith because the label carries text before the formatted score.
		Assert.EndsWith(UIUtil.ToFormattedString(score), Label("Label_MyBestScore", highScores));

		Run("click Button_Next", "frames 60");
		Assert.IsType<MapScreen>(UIController.Instance.CurrentScreen);
		// Counts only buttons active in the hierarchy; two are expected once level 1 is won.
		Assert.Equal(2, Array.FindAll(UIController.Instance.CurrentScreen.GetComponentsInChildren<LevelSelectButtonWidget>(), b => b.gameObject.activeInHierarchy).Length);
	}

	[Fact]
	public void LastMoveWithoutTheGoalSpendsALife()
	{
		StartFirstLevel();
		int lives = Player.Lives;
		// With one move left, the next match is the last move, and a single match from a zero
		// score does not reach the 300 goal.
		Goals.SetMovesRemaining(1);

		PlayAMatch();
		WaitFor("GameControlStateGameOver", 300);
		Run("click Button_Quit");	// the loss popup's "End Game"

		// Lives are checked after the loss popup's End Game has been clicked.
		Assert.Equal(lives - 1, Player.Lives);
		Assert.Equal(0, Player.HighestLevelCompletedIndex);
		Assert.True(UIController.Instance.GetWidget<LevelLosePopup>().gameObject.activeSelf);
	}

	[Fact]
	public void RunningOutOfTimeLoses()
	{
		StartLevel(3);
		Assert.Equal(Game.LimitType.Time, Level.mLimitType);

		// The time limit turned into frames, plus 200 frames of margin for the game-over state and
		// settling.
		WaitFor("GameControlStateGameOver", (int)(Level.mTimeLimitSecs / EngineLoop.FixedStep) + 200);

		Assert.Equal("0:00", Label("Label_LimitAmount"));
		Assert.True(Goals.lossConditionOutOfTime);
	}

	// ------------------------------------------------------------------ rules

	[Fact]
	public void MatchTrackerAwardsRunsAndShapes()
	{
		StartFirstLevel();
		// The pattern has no run, so only the cells painted below can match.
		NoMatchBoard();
		// Paint takes (col, row) pairs; 'E' is a fifth colour the four-colour pattern never uses,
		// so painted runs cannot join pattern cells.
		Paint('E', 0, 0, 1, 0, 2, 0);					// run of 3
		Paint('E', 0, 2, 1, 2, 2, 2, 3, 2);				// run of 4
		// Rows 1 and 3 keep pattern colours, so the three runs stay apart.
		Paint('E', 0, 4, 1, 4, 2, 4, 3, 4, 4, 4);		// run of 5
		var tracker = new MatchTracker();
		tracker.Reset();
		// Feeding the run's five tiles one by one, each accepted, yields an x5 result from the
		// tracker alone.
		for (int col = 0; col < 5; col++) Assert.Equal(MatchTracker.Result.Accept, tracker.EvaluateTile(Tile(col, 4)));
		Assert.Equal(Game.MatchAward.x5, tracker.GetMatchResults());

		// The full evaluation marks every tile in a run with its award and any upgrade.
		Board.EvaluateBoardForMatchesAndNearMatches();

		Assert.Equal(Game.MatchAward.x3, Tile(1, 0).mMatchAwarded);
		Assert.Equal(Game.MatchAward.None, Tile(1, 0).mMatchAwardUpgrade);
		Assert.Equal(Game.MatchAward.x4, Tile(1, 2).mMatchAwarded);
		// A run of 3 earns no upgrade, 4 a Line and 5 a Rainbow.
		Assert.Equal(Game.MatchAward.Line, Tile(1, 2).mMatchAwardUpgrade);
		Assert.Equal(Game.MatchAward.x5, Tile(1, 4).mMatchAwarded);
		Assert.Equal(Game.MatchAward.Rainbow, Tile(1, 4).mMatchAwardUpgrade);
		// Tile (1,1) lies between two runs and is in none.
		Assert.Equal(Game.MatchAward.None, Tile(1, 1).mMatchAwarded);
	}

	[Fact]
	public void MatchTrackerAwardsACrossForLAndTShapes()
	{
		StartFirstLevel();
		NoMatchBoard();
		// Row 0, columns 0–2, and column 0, rows 0–2, share the corner (0,0).
		Paint('E', 0, 0, 1, 0, 2, 0, 0, 1, 0, 2);		// L: corner (0,0)
		// Row 3, columns 3–5, and column 4, rows 3–5, share (4,3).
		Paint('E', 3, 3, 4, 3, 5, 3, 4, 4, 4, 5);		// T: stem from (4,3)

		Board.EvaluateBoardForMatchesAndNearMatches();

		// The Cross upgrade lands on the tile both runs share; the far end of the L's row below
		// keeps a plain x3.
		Assert.Equal(Game.MatchAward.Cross, Tile(0, 0).mMatchAwardUpgrade);
		Assert.Equal(Game.MatchAward.Cross, Tile(4, 3).mMatchAwardUpgrade);
		Assert.Equal(Game.MatchAward.x3, Tile(2, 0).mMatchAwarded);
		Assert.Equal(Game.MatchAward.None, Tile(2, 0).mMatchAwardUpgrade);
	}

	[Fact]
	public void NearMatchTrackerFindsTheOnlySwap()
	{
		StartFirstLevel();
		NoMatchBoard();
		// On the bare pattern no near match may be found, or the painted one below could not be
		// told apart.
		Board.EvaluateBoardForNearMatches(0, 5, 0, 5);
		Assert.False(Board.mNearMatchTracker.HaveNearMatches());
		Paint('E', 0, 0, 1, 0, 2, 1);					// (2,1) up to (2,0) makes the only run

		Board.EvaluateBoardForNearMatches(0, 5, 0, 5);

		Assert.True(Board.mNearMatchTracker.HaveNearMatches());
		// Every near match the tracker holds must be this one triplet.
		for (int i = 0; i < Board.mNearMatchTracker.Count; i++)
		{
			TileTriplet triplet = Board.mNearMatchTracker.NextNearMatch();
			var tiles = new HashSet<Tile>();
			// The triplet is walked until NextItem returns null and gathered into a set, so tile
			// order does not matter.
			for (Tile t = triplet.FirstItem(); t != null; t = triplet.NextItem()) tiles.Add(t);
			Assert.Equal(new HashSet<Tile> { Tile(0, 0), Tile(1, 0), Tile(2, 1) }, tiles);
		}
		// The test's own swap search agrees: exactly one swap makes a run.
		Assert.Single(MatchingSwaps(Colors()));
	}

	[Fact]
	public void LevelDataValidatesAnAssetWithOutOfRangeValues()
	{
		Run("frames 60");
		var data = new GameObject("Bad").AddComponent<LevelData>();
		data.gameControlPrefab = GameControl.Instance;
		// Each value is out of range or contradicts another, such as a good score below the
		// minimum score.
		data.mMoveLimit = -5;
		data.mTimeLimitSecs = 2f;
		data.mGoalMinScore = 500;
		data.mGoalGoodScore = 100;
		data.mSpecialChanceScore = 150;
		data.mNumberWaves = 9;
		data.maStarterToolCount[0] = 500;
		data.mBoardDescPrimary = new BoardDesc { mColumns = 50, mRows = 2, mHorzStride = 50 };
		// The data is marshalled and written as Level099.bytes under mDataPath, then its bytes are
		// registered as the asset LevelData/Level099, which LoadLevelAsset(99) reads.
		var table = new LbPersistentDataTable("Level099.bytes", LbResource.ResourceType.PlayerData);
		LbResource.MarshallData(table, data);
		table.Serialize();
		EngineLoop.Assets["LevelData/Level099"] = new TextAsset(File.ReadAllBytes(Path.Combine(mDataPath, "Level099.bytes")));
		var loaded = new GameObject("Loaded").AddComponent<LevelData>();
		loaded.gameControlPrefab = GameControl.Instance;

		Assert.True(LevelData.LoadLevelAsset(99, loaded));

		Assert.Equal(99, loaded.level);
		// Loading corrects each value: -5 moves become 1, 2 s becomes 10 s, the good score rises
		// to the 500 minimum, 150 falls to 100, nine waves to msMaxWaves, 500 tools to 99, and a
		// 50 by 2 board to 9 by 9.
		Assert.Equal(1, loaded.mMoveLimit);
		Assert.Equal(10f, loaded.mTimeLimitSecs);
		Assert.Equal(500, loaded.mGoalGoodScore);
		Assert.Equal(100, loaded.mSpecialChanceScore);
		Assert.Equal(LevelData.msMaxWaves, loaded.mNumberWaves);
		Assert.Equal(99, loaded.maStarterToolCount[0]);
		Assert.Equal(9, loaded.mBoardDescPrimary.mColumns);
		Assert.Equal(9, loaded.mBoardDescPrimary.mRows);
	}

	// ------------------------------------------------------------------ helpers

	// The first play from the title: Play, pick an avatar, and the game loads level 1.
	static void StartFirstLevel()
	{
		// Sixty frames let the title screen come up before its buttons are clicked.
		Run("frames 60", "click Button_Play", "click Button_Male");
		WaitFor("GameControlStatePlaying", 600);
	}

	// A level by number, as the level info popup's Play asks for it.
	static void StartLevel(int level)
	{
		Run("frames 60");
		// Sends the same LoadLevel event with the level number as its data.
		LbEventSys.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData(level));
		WaitFor("GameControlStatePlaying", 600);
	}

	static void WaitFor(string state, int maxFrames)
	{
		// Steps one frame at a time until the state has the given name and the tiles are settled,
		// then runs two more frames; after maxFrames it fails, naming the current state.
		for (int i = 0; i < maxFrames; i++)
		{
			if (GameControl.Instance.CurrentStateName() == state && Board.statusTilesSettled) { EngineLoop.Frames(2); return; }
			EngineLoop.Frame();
		}
		Assert.Fail("still " + GameControl.Instance.CurrentStateName() + ", waiting for " + state);
	}

	// A finger pressed on one cell, moved to the next and lifted, then the board left to settle.
	static void Drag(int[] swap)
	{
		// Presses on the first cell, moves over four frames in four even steps, releases on the
		// second cell, then allows 40 frames for the board to settle.
		Vector3 from = LevelScene.CellScreenPos(swap[0], swap[1]), to = LevelScene.CellScreenPos(swap[2], swap[3]);
		Input.SetMouse(from, true);
		EngineLoop.Frames(2);
		for (int i = 1; i <= 4; i++) { Input.SetMouse(Vector3.Lerp(from, to, i / 4f), true); EngineLoop.Frame(); }
		Input.SetMouse(to, false);
		EngineLoop.Frames(40);
	}

	// The first swap that makes a run (or the last, from the top rows), once the board has settled (and reshuffled, when no swap was left).
	static void PlayAMatch(bool fromTop = false)
	{
		// Waits up to 300 frames for a settled board that offers a matching swap; if the game has
		// left Playing meanwhile, it returns without a move.
		for (int i = 0; i < 300 && !(Board.statusTilesSettled && MatchingSwaps(Colors()).Count > 0); i++) EngineLoop.Frame();
		if (GameControl.Instance.CurrentStateName() != "GameControlStatePlaying") return;
		List<int[]> swaps = MatchingSwaps(Colors());
		Assert.True(swaps.Count > 0, "no swap on\n" + LevelScene.ShowBoard() + " settled " + Board.statusTilesSettled);
		// Swaps lists bottom rows first, so the last entry is nearest the top.
		Drag(swaps[fromTop ? swaps.Count - 1 : 0]);
	}

	static void Tap(int col, int row)
	{
		Input.SetMouse(LevelScene.CellScreenPos(col, row), true);
		EngineLoop.Frames(2);
		Input.SetMouse(LevelScene.CellScreenPos(col, row), false);
		EngineLoop.Frames(2);
	}

	static string Label(string name, GameObject root = null)
	{
		// Defaults to the in-game HUD, searches inactive children too, and returns the first label
		// with that name, or null if none matches.
		root = root ?? UIController.Instance.GetHud<InGameHud>().gameObject;
		foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true))
			if (label.name == name) return label.text;
		return null;
	}

	static GameTile Tile(int col, int row) { return Board.GetGridTileAtGPos(col, row).GetOwnedGameTile(); }

	// The board's colours by match type ('A' for Matches_A...), '*' for a combo tile, '.' for a cell without a playable tile.
	internal static char[,] Colors()
	{
		var g = new char[Level.Columns(), Level.Rows()];
		for (int c = 0; c < Level.Columns(); c++)
			for (int r = 0; r < Level.Rows(); r++)
			{
				GameTile t = Tile(c, r);
				// The offset of the match type from Matches_A is added to 'A', so Matches_C gives
				// 'C'.
				g[c, r] = t == null || !t.isInPlay ? '.' : t.IsComboGameTile() ? '*' : (char)('A' + t.mTileMatchType - global::Tile.MatchType.Matches_A);
			}
		return g;
	}

	static bool HasRun(char[,] g)
	{
		// Checking only rightward and downward from each cell still finds every run of three; '.'
		// and '*' never start a run and never equal a letter.
		for (int c = 0; c < g.GetLength(0); c++)
			for (int r = 0; r < g.GetLength(1); r++)
			{
				if (g[c, r] == '.' || g[c, r] == '*') continue;
				if (c + 2 < g.GetLength(0) && g[c + 1, r] == g[c, r] && g[c + 2, r] == g[c, r]) return true;
				if (r + 2 < g.GetLength(1) && g[c, r + 1] == g[c, r] && g[c, r + 2] == g[c, r]) return true;
			}
		return false;
	}

	// Every swap of two neighbouring tiles that makes a run of three (or moves a combo tile), bottom rows first.
	internal static List<int[]> MatchingSwaps(char[,] g) { return Swaps(g, true); }
	/// <summary>
	/// Throws if every swap on the board makes a run.
	/// </summary>
	static int[] NonMatchingSwap(char[,] g) { return Swaps(g, false)[0]; }

	static List<int[]> Swaps(char[,] g, bool matching)
	{
		var found = new List<int[]>();
		// Pairs each cell with its right and lower neighbour, so each pair is tried once; the grid
		// is swapped in place, tested and swapped back, so it is unchanged on return.
		for (int r = g.GetLength(1) - 1; r >= 0; r--)
			for (int c = 0; c < g.GetLength(0); c++)
				foreach (int[] d in new[] { new[] { 1, 0 }, new[] { 0, 1 } })
				{
					int c2 = c + d[0], r2 = r + d[1];
					if (c2 >= g.GetLength(0) || r2 >= g.GetLength(1) || g[c, r] == '.' || g[c2, r2] == '.' || g[c, r] == g[c2, r2]) continue;
					char t = g[c, r]; g[c, r] = g[c2, r2]; g[c2, r2] = t;
					bool run = HasRun(g) || t == '*' || g[c, r] == '*';	// a combo tile goes off wherever it is moved
					g[c2, r2] = g[c, r]; g[c, r] = t;
					if (run == matching) found.Add(new[] { c, r, c2, r2 });
				}
		return found;
	}

	// Four colours laid so that no swap makes a run: (col + 2 row) mod 4.
	static void NoMatchBoard()
	{
		for (int c = 0; c < Level.Columns(); c++)
			for (int r = 0; r < Level.Rows(); r++)
				Paint((char)('A' + (c + 2 * r) % 4), c, r);
	}

	// Turns the tiles at the given (col, row) pairs into the basic tile of that colour.
	static void Paint(char color, params int[] cells)
	{
		TileSet set = Level.GetTileSet();
		for (int i = 0; i < cells.Length; i += 2)
		{
			GameTile tile = Tile(cells[i], cells[i + 1]);
			// The colour letter is offset from Basic01, so 'E' is Basic05; PutInPlay marks the
			// changed tile as in play.
			set.ChangeTileToType(tile, TileSet.ID.Basic01 + (color - 'A'));
			tile.PutInPlay(true);
		}
	}

	static List<GameTile> Hinted()
	{
		var hinted = new List<GameTile>();
		for (int c = 0; c < Level.Columns(); c++)
			for (int r = 0; r < Level.Rows(); r++)
				if (Tile(c, r) != null && Tile(c, r).IsAnimationPlaying("TileAttract")) hinted.Add(Tile(c, r));
		return hinted;
	}
}
