// Player tools, hero move and the first tutorial through the host: a tool button arms its tool, the target is
// tapped on the board, the tool acts and spends a charge; a hero walks where it is sent; the tutorial of level 4
// leads its steps and is not shown again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LansaLix.FileSystem;
using UnityEngine;
using Xunit;

public class ToolTests : World
{
	static BoardManager Board { get { return GameControl.Board(); } }
	static PlayerData Player { get { return AppConfig.Instance.DataManager.LocalPlayerData; } }
	static LevelData Level { get { return LevelData.Instance; } }

	// ------------------------------------------------------------------ tool families

	[Fact]
	public void SniperShotHurtsTheEnemyItHits()
	{
		StartLevel(5);
		Player.AddToolCharges(Game.ToolType.Sniper, 1);
		Actor enemy = Enemies().Single();
		GridPos at = enemy.pathGridNodeCurrent.mGPos;
		int health = enemy.currentHealth;

		PressTool(2);
		// The sniper waits for a tile after its button, and the tap on the enemy's cell fires it.
		Assert.True(Tool(2).IsStatus(HeroAbility.Status.WaitingForTileSelection));
		Tap(at.mCol, at.mRow);

		// A shot may kill outright, removing the enemy, instead of only lowering its health.
		Assert.True(enemy.currentHealth < health || !Enemies().Contains(enemy), "enemy health still " + enemy.currentHealth);
		Assert.False(Tool(2).IsActive());
	}

	[Fact]
	public void BombingtonClearsTheCellsAroundTheHero()
	{
		StartLevel(8);
		Player.AddToolCharges(Game.ToolType.DestroyTiles3x3, 1);
		// the blast's pattern around the hero at (0,6) takes (0,4), (0,5) and (1,5): the tiles above fall into them
		GameTile above0 = Tile(0, 3), above1 = Tile(1, 4), untouched = Tile(4, 5);

		// Bombington acts at once, without a tile tap.
		Run("click Button_Use_03");
		WaitUntil(() => !Tool(3).IsActive() && Board.statusTilesSettled, 600);

		// Worked example: column 0 lost two cells, so the tile at row 3 falls two rows to 5;
		// column 1 lost one, so row 4 falls to 5.
		Assert.Same(above0, Tile(0, 5));
		Assert.Same(above1, Tile(1, 5));
		Assert.Same(untouched, Tile(4, 5));
		Assert.True(GameControl.Score().CurrentScore() > 0);
	}

	[Fact]
	public void MonkeyStormTutorialGrantsChargesAndItsStormPeltsTheBoard()
	{
		StartLevel(8, tutorial: true);
		Actor enemy = Enemies().Single();
		// The storm tutorial opens on a story popup, then one that grants the charges; both must
		// be dismissed first.
		Run("click Button_Ok", "click Button_Ok");					// the storm's story, then its grant
		Assert.Equal(3, Player.GetToolAmountOwned(Game.ToolType.MonkeyStorm));
		Assert.Equal("TutStatePointAtToolButton", TutorialState());

		Run("click Button_Use_02");
		Assert.True(Tool(2).IsActive());
		WaitUntil(() => !Tool(2).IsActive() && Board.statusTilesSettled && !GameTutorial.Instance.IsActive(), 1200);

		Assert.True(GameControl.Score().CurrentScore() >= 1000, "score " + GameControl.Score().CurrentScore());
		Assert.DoesNotContain(enemy, Enemies());			// a shot that lands on an enemy kills it
		// The grant of 3 less the one storm used.
		Assert.Equal(2, Player.GetToolAmountOwned(Game.ToolType.MonkeyStorm));
		Assert.Contains("Tut_UseMonkeyStorm", Player.CompletedTutorials);
		Assert.False(Board.IsBoardModeSet(Game.BoardMode.LimitedInput));		// the board is the player's again
	}

	[Fact]
	public void FreezeHoldsTheEnemyWhileMovesGoOn()
	{
		StartLevel(6);
		Player.AddToolCharges(Game.ToolType.FreezeEnemies, 1);
		Actor enemy = Enemies().Single();
		int col = enemy.pathGridNodeCurrent.mGPos.mCol;
		PlayAMatch();
		// One match without the freeze moves the enemy one column left.
		Assert.Equal(col - 1, enemy.pathGridNodeCurrent.mGPos.mCol);		// a turn without the freeze: it walks

		PressTool(2);
		for (int i = 0; i < Scenes.FreezeTurns; i++) PlayAMatch();

		Assert.Equal(col - 1, enemy.pathGridNodeCurrent.mGPos.mCol);
		// Worked example: 30 moves, less the first match, less the freeze's own use, less one per
		// frozen turn.
		Assert.Equal(30 - 2 - Scenes.FreezeTurns, GameControl.Objectives().GetMovesRemaining());
	}

	[Fact]
	public void ReshuffleKeepsTheTilesAndLeavesAMove()
	{
		StartLevel(6);
		Player.AddToolCharges(Game.ToolType.Reshuffle, 1);
		// Cells other than '.' are the tiles counted before and after.
		string before = Layout(LevelTests.Colors());

		Run("click Button_Use_04");
		Assert.Equal("BoardStateReshuffle", BoardState());
		// The reshuffle pauses on the wall clock, hence the long wait.
		WaitUntil(() => BoardState() == "BoardStateIdle" && Board.statusTilesSettled, 5000);

		Assert.Equal(before.Count(c => c != '.'), Layout(LevelTests.Colors()).Count(c => c != '.'));
		Assert.NotEqual(before, Layout(LevelTests.Colors()));		// laid anew
		Assert.True(Board.mNearMatchTracker.HaveNearMatches());
		Assert.Equal(0, Player.GetToolAmountOwned(Game.ToolType.Reshuffle));
	}

	[Fact]
	public void TeleportPutsTheHeroOnThePickedPathCell()
	{
		StartLevel(9);
		Player.AddToolCharges(Game.ToolType.Teleport, 1);

		PressTool(4);
		Tap(3, 6);
		EngineLoop.Frames(10);

		Assert.Equal(3, Hero().pathGridNodeCurrent.mGPos.mCol);
		Assert.False(Tool(4).IsActive());
	}

	// ------------------------------------------------------------------ charges

	[Fact]
	public void UsingAToolSpendsOneChargeAndShowsTheRest()
	{
		StartLevel(5);
		Player.AddToolCharges(Game.ToolType.Shotgun, 2);

		PressTool(3);
		Tap(3, 3);

		Assert.Equal(1, Player.GetToolAmountOwned(Game.ToolType.Shotgun));
		Assert.Equal("1", Tool(3).LinkedWidget.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "Label_Amount").text);
		// Using a tool also spends a move: 30 becomes 29.
		Assert.Equal(29, GameControl.Objectives().GetMovesRemaining());
		// The restart shows the spent charge was saved.
		Restart();
		Run("frames 60");
		Assert.Equal(1, Player.GetToolAmountOwned(Game.ToolType.Shotgun));
	}

	[Fact]
	public void AToolWithoutChargesOffersToBuyItInstead()
	{
		StartLevel(5);

		PressTool(2);

		Assert.True(UIController.Instance.GetWidget<ToolPurchasePopup>().gameObject.activeInHierarchy);
		Assert.False(Tool(2).IsActive());
		Assert.Equal(30, GameControl.Objectives().GetMovesRemaining());
	}

	// ------------------------------------------------------------------ hero move

	[Fact]
	public void TappingAPathCellWalksTheHeroThere()
	{
		StartLevel(9);
		Assert.Equal(0, Hero().pathGridNodeCurrent.mGPos.mCol);

		Run("tap 3 6", "frames 60");

		Assert.Equal(3, Hero().pathGridNodeCurrent.mGPos.mCol);
		Assert.Equal(6, Hero().pathGridNodeCurrent.mGPos.mRow);
		Assert.False(Hero().mMoveAbility.IsActive());
	}

	// ------------------------------------------------------------------ tutorial

	[Fact]
	public void FirstTutorialLeadsItsStepsAndIsNotShownAgain()
	{
		StartLevel(4, tutorial: true);
		Assert.True(GameTutorial.Instance.IsActive());
		Assert.Equal("Zombies are coming! Match tiles to power up your hero and fight back.", PopupText());

		Run("click Button_Ok");
		Assert.Equal("TutStatePointAtTiles", TutorialState());
		// Only the pointed-at swap counts: this one spends no move, so 20 remain.
		Run("drag 4 3 4 4");										// a matching swap, but not the pointed-at one
		Assert.Equal(20, GameControl.Objectives().GetMovesRemaining());

		Step("drag 2 1 2 2", "TXTID_TUT_BASICS_2");
		Step("drag 3 2 3 3", "TXTID_TUT_BASICS_3");
		Step("drag 5 5 4 5", "TXTID_TUT_BASICS_4");
		Step("drag 3 6 4 6", "TXTID_TUT_BASICS_5");
		Assert.Equal("TutStateMoveToGridPos", TutorialState());
		Run("tap 7 6", "frames 60");

		Assert.False(GameTutorial.Instance.IsActive());
		Assert.Contains("Tut_Basics", Player.CompletedTutorials);
		// The two Quit clicks are the HUD options' button, then the quit popup's.
		Run("click Button_Options", "click Button_Quit", "click Button_Quit", "frames 60");		// the HUD's options, then the quit popup's
		Assert.Equal("FrontEnd", Application.loadedLevelName);
		StartLevel(4, tutorial: true);
		// The completed tutorial is not shown again, and the level starts with all 20 moves.
		Assert.Equal(20, GameControl.Objectives().GetMovesRemaining());		// the level played anew
		Assert.False(GameTutorial.Instance.IsActive());
		Assert.Null(PopupText());
	}

	// A swap the tutorial asks for, then its result's pause (real time) until the next step shows.
	static void Step(string drag, string nextText)
	{
		Run(drag);
		WaitUntil(() => GameTutorial.Instance.GetCurrentStep() != null && GameTutorial.Instance.GetCurrentStep().mTextMsgID == nextText
			&& TutorialState() != "TutStateInProgress", 5000);
		// The popup's text is filled in a few frames after the step changes.
		EngineLoop.Frames(5);
		Assert.Equal(Localization.Get(nextText), PopupText());
	}

	// ------------------------------------------------------------------ helpers

	// A level by number, as the level info popup's Play asks for it, a second into play; its tutorial shown
	// only when asked for.
	static void StartLevel(int level, bool tutorial = false)
	{
		Run("frames 60");
		// All tutorials marked done, so none stops play unless the test asks for it.
		if (!tutorial) GameTutorial.Instance.MarkAllTutorialsCompleted();
		LbEventSys.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData(level));
		WaitUntil(() => GameControl.Instance.CurrentStateName() == "GameControlStatePlaying" && Board.statusTilesSettled, 600);
		Run("frames 30");
	}

	static void WaitUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			EngineLoop.Frame();
			Thread.Sleep(1);	// some waits are on the wall clock (the reshuffle, the tutorial's result pauses)
		}
		// The message carries both state machines' states for a wait that never ends.
		Assert.True(done(), "gave up waiting; board " + BoardState() + ", tutorial " + TutorialState());
	}

	// The HUD's Nth tool button, pressed as a finger would; the game shows only the tools a tutorial taught,
	// so the others are pressed through their button's own click handler.
	static void PressTool(int n)
	{
		GameObject button = Tool(n).LinkedWidget.gameObject;
		// The delegate is called straight, so it runs even for a button the game keeps hidden.
		UIEventListener.Get(button).onClick(button);
		EngineLoop.Frames(30);
	}

	static HeroAbility Tool(int n)
	{
		return EngineLoop.SceneObjects.SelectMany(go => go.GetComponents<ToolButtonWidget>())
			.Single(b => b.name == "Button_Use_0" + n).LinkedTool;
	}

	static List<Actor> Enemies()
	{
		// Only active objects, so an enemy that is killed and deactivated drops out of the list.
		return EngineLoop.SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<ActorEnemy>()).Cast<Actor>().ToList();
	}

	static ActorHero Hero() { return (ActorHero)GameControl.ZoneManager().GetPlayerHero(); }

	static void Tap(int col, int row)
	{
		// Pressed in one frame and released two later, then 40 frames for the tool to act.
		Input.SetMouse(LevelScene.CellScreenPos(col, row), true);
		EngineLoop.Frames(2);
		Input.SetMouse(LevelScene.CellScreenPos(col, row), false);
		EngineLoop.Frames(40);
	}

	// A swap that makes a run, dragged either way until a move is spent.
	static void PlayAMatch()
	{
		// Waiting for idle first, so the move count read below is settled.
		WaitUntil(() => Board.statusTilesSettled && BoardState() == "BoardStateIdle", 300);
		int moves = GameControl.Objectives().GetMovesRemaining();
		// Each swap is tried one way, then the other, and the first one that spends a move ends
		// the loop.
		foreach (int[] s in LevelTests.MatchingSwaps(LevelTests.Colors()))
		{
			Run("drag " + s[0] + " " + s[1] + " " + s[2] + " " + s[3], "frames 20");
			if (GameControl.Objectives().GetMovesRemaining() < moves) return;
			Run("drag " + s[2] + " " + s[3] + " " + s[0] + " " + s[1], "frames 20");
			if (GameControl.Objectives().GetMovesRemaining() < moves) return;
		}
		// Shows the board when no listed swap spends a move.
		Assert.Fail("no swap played on\n" + LevelScene.ShowBoard());
	}

	static string BoardState()
	{
		// The state machine is a private field read by reflection; renaming it makes GetField
		// return null and the cast throw.
		return ((LbStateMachine)typeof(BoardManager).GetField("mStateMachine", System.Reflection.BindingFlags.NonPublic
			| System.Reflection.BindingFlags.Instance).GetValue(Board)).CurrentStateName();
	}

	static string TutorialState() { return GameTutorial.Instance.GetComponent<LbStateMachine>().CurrentStateName(); }

	static string PopupText()
	{
		TutorialPopup popup = UIController.Instance.GetWidget<TutorialPopup>();
		// Null while the popup is hidden, which the tests check with Assert.Null.
		return popup.gameObject.activeInHierarchy ? popup.GetComponentsInChildren<UILabel>(true).Single(l => l.name == "Label_Info").text : null;
	}

	static GameTile Tile(int col, int row) { return Board.GetGridTileAtGPos(col, row).GetOwnedGameTile(); }

	/// <summary>
	/// Flattened in the array's own order, last index fastest, so two layouts compare cell by cell.
	/// </summary>
	static string Layout(char[,] g) { return new string(g.Cast<char>().ToArray()); }
}
