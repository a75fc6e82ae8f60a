
// - - -  Base State - - -
public class BoardStateBase : LbState
{
	/// <summary>
	/// The base hooks are empty, so a subclass that does not override one of these gets no work on
	/// that transition.
	/// </summary>
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}

	public override void OnStateUpdate()
	{
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}


// - - -  States - - -
public class BoardStateWaitingForStart : BoardStateBase
{
	/// <summary>
	/// All three hooks are empty, so this state does nothing while entered, updating or exiting.
	/// </summary>
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}

	public override void OnStateUpdate()
	{
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}


/// <summary>
/// Like the start-waiting state, this one does no work of its own in any hook.
/// </summary>
public class BoardStateWaitingForRestart : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}

	public override void OnStateUpdate()
	{
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}


public class BoardStatePopulate : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		BoardManager board = GameControl.Board();
		// The triggering event picks the path: CtrlRestartPlay respawns tiles and every other
		// event spawns them.
		if (eventID == LbEventID.CtrlRestartPlay) {
			board.RespawnAllGameTiles();
		}
		else {
			board.SpawnAllGameTiles();
		}
		
		// All the board work happens on entry, and Exit is queued at once, so this state lasts
		// only as long as the event queue takes to leave it.
		QueueInternalEvent(LbEventID.Exit, null);
	}

	public override void OnStateUpdate()
	{
	}
}


public class BoardStateReshuffle : BoardStateBase
{
	/// <summary>
	/// Remembered so OnStateExit hides the HUD widget only when OnStateEnter showed it.
	/// </summary>
	protected LbEventID triggerEventID;
	/// <summary>
	/// Set from wall-clock DateTime.Now on entry, 1.5 seconds ahead; OnStateUpdate compares the
	/// current time against it.
	/// </summary>
	protected System.DateTime exitTime;

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// Play clearing animation and sound.
		MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TileClear");

		// Track center-of-reshuffle gridtile.
		BoardManager board = GameControl.Board();
		// The pivot defaults to grid position (0,0) and moves only for BoardReshuffle events that
		// carry data; BoardReshuffle with miParam0=3 and miParam1=5 pivots on (3,5), while
		// BoardReshuffleAuto or null data keeps (0,0).
		GridTile pivot = board.GetGridTileAtGPos(0, 0);
		if (eventID == LbEventID.BoardReshuffle && data != null) {
			pivot = board.GetGridTileAtGPos(data.miParam0, data.miParam1);
		}
		board.ClearGameBoardForShuffling(pivot);

		triggerEventID = eventID;
		// Only the automatic reshuffle shows the localized information widget; OnStateExit checks
		// the same event to hide it.
		if (triggerEventID == LbEventID.BoardReshuffleAuto) {
			InGameHud hud = MonoSingleton<UIController>.Instance.GetHud<InGameHud>();
			hud.ShowSpecialInformationWidget(Localization.Get("TXTID_NO_SWITCHES"), 
			                                 false, InGameHud.HudLocation.Center);
		}

		// Hold this state for at least 1.5 seconds, and then it 
		// will quit once no tiles are shuffling anymore.
		exitTime = System.DateTime.Now + new System.TimeSpan(0, 0, 0, 1, 500);
	}

	public override void OnStateUpdate()
	{
		// After enough time has elapsed and all shuffling tiles 
		// have completed their motion, randomize the gameboard
		// and exit this state.
		BoardManager board = GameControl.Board();
		// Both conditions must hold: if tiles stop shuffling at 0.8 s the state still waits until
		// 1.5 s, and if tiles are still shuffling at 2 s it keeps waiting until they stop.
		if (board.CountShufflingGameTiles() == 0) {
			if (System.DateTime.Now > exitTime) {
				board.ShuffleGameBoard();
				QueueInternalEvent(LbEventID.Exit, null);
			}
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		// Mirrors OnStateEnter, so the widget is hidden only for the BoardReshuffleAuto trigger.
		if (triggerEventID == LbEventID.BoardReshuffleAuto) {
			InGameHud hud = MonoSingleton<UIController>.Instance.GetHud<InGameHud>();
			hud.HideSpecialInformationWidget();
		}
	}
}


public class BoardStateZoneTransition : BoardStateBase
{
	/// <summary>
	/// The phases run in declaration order, one step per update, and only OnStateUpdate advances
	/// them.
	/// </summary>
	protected enum eStatus
	{
		ClearingPrevious,
		SpawningCurrent,
		Finished
	}

	protected eStatus mStatus;

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// Re-entering always restarts from the clearing phase, whatever phase the previous visit
		// ended in.
		mStatus = eStatus.ClearingPrevious;
	}

	public override void OnStateUpdate()
	{
		if (mStatus == eStatus.ClearingPrevious) {
			// The clearing phase holds until the count of matched tiles in play, queried with
			// UNTYPED and UNCLASSIFIED, reaches zero; then the zone manager is told the transition
			// completed.
			if (GameControl.Board().CountMatchedGameTilesInPlay(Tile.Type.UNTYPED, Tile.MatchType.UNCLASSIFIED) == 0) {
				mStatus = eStatus.SpawningCurrent;
				GameControl.ZoneManager().OnZoneTransitionCompleted();
			}
		}
		else
		if (mStatus == eStatus.SpawningCurrent) {
			mStatus = eStatus.Finished;
		}
		else {
			QueueInternalEvent(LbEventID.Exit, null);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}


public class BoardStateZoneScroll : BoardStateBase
{
	/// <summary>
	/// Stays null when no event data arrived or the selected zone has no panel widget; both
	/// OnStateUpdate and OnStateExit check for null.
	/// </summary>
	protected BoardPanelWidget mUIPanelWidget;

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// Without data the scroll ends at once; board mode ZoneScroll is never set on this path,
		// though OnStateExit still clears it and notifies the zone manager.
		if (data == null) {
			mUIPanelWidget = null;
			QueueInternalEvent(LbEventID.ZoneScrollEnd, null);
			return;
		}
		mUIPanelWidget = GameControl.ZoneManager().SelectedZone.GetUIPanelWidget();
		if (mUIPanelWidget == null) {
			QueueInternalEvent(LbEventID.ZoneScrollEnd, null);
			return;
		}
		// When ScrollPanelBegin returns false, ZoneScrollEnd is queued but execution continues, so
		// ZoneScroll mode is still set and OnStateExit later clears it.
		if (!mUIPanelWidget.ScrollPanelBegin(data.miParam0, data.miParam1)) {
			QueueInternalEvent(LbEventID.ZoneScrollEnd, null);
		}

		GameControl.Board().SetBoardMode(Game.BoardMode.ZoneScroll, true);
	}

	public override void OnStateUpdate()
	{
		// A false return from ScrollPanel means the scroll has stopped and ends the state.
		if (mUIPanelWidget != null && !mUIPanelWidget.ScrollPanel()) {
			QueueInternalEvent(LbEventID.ZoneScrollEnd, null);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		// Exit runs these steps however the state ended: clear the input-rejecting mode, end the
		// widget scroll if there is one, then notify the zone manager.
		GameControl.Board().ClearBoardMode(Game.BoardMode.ZoneScroll);
		if (mUIPanelWidget != null) {
			mUIPanelWidget.ScrollPanelEnd();
		}
		GameControl.ZoneManager().OnZoneScrollCompleted();
	}
}


public class BoardStateZoneTeleport : BoardStateBase
{
	protected LbUtilTimer		mTimerDepart = new LbUtilTimer();
	protected LbUtilTimer		mTimerArrive = new LbUtilTimer();

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.ZoneScroll, true); // just need a mode that rejects input

		// Departure defaults to one second; if the teleport effect attaches to the source tile,
		// its particle duration replaces that, for example 2.5 s when pfx.duration is 2.5.
		mTimerDepart.SetExpireDuration(1f);
		mTimerArrive.ResetTimer();

		Tile infoTile = GameControl.ZoneManager().GetTeleportFromTile();
		if (infoTile != null) {
			UnityEngine.ParticleSystem pfx = GameControl.GameVFX().AttachVFXByName(infoTile, "FX_Teleportation");
			if (pfx != null) {
				mTimerDepart.SetExpireDuration(pfx.duration);
			}
		}
	}

	public override void OnStateUpdate()
	{
		// Once departure time has passed, completion is queued; OnStateExit then clears the mode
		// and notifies the zone manager.
		if (mTimerDepart.IsTimerExpired()) { 
			QueueInternalEvent(LbEventID.ZoneTeleportCompleted, null);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().ClearBoardMode(Game.BoardMode.ZoneScroll);
		GameControl.ZoneManager().OnZoneTeleportCompleted();
	}
}


public class BoardStateWaitingForTileSelect : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// PlayInProgress stays set for the whole wait and is cleared in OnStateExit.
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, true);
	}

	public override void OnStateUpdate()
	{
		// Bypass standard gesture timing resolution, straight to touch input.
		BoardManager board = GameControl.Board();
		board.OnUpdateGameBoard();

		LbInput.tControlMapping rInput;
		// A press selects the grid tile under the screen position; presses that miss the grid are
		// ignored.
		if (MonoSingleton<LbInput>.Instance.GetSignaledInputData("Pressed", out rInput))
		{
			GridTile rSelected = board.GetGridTileAtScreenPos(rInput.mButtonResult.Pos());
			if (rSelected != null)
			{
				board.SelectGridTile(rSelected);
			}
		}

		// Terminate state when something has responded to the tile select message.
		if (!board.IsInputPausedForTileSelect())
		{
			// The state ends only when the board no longer reports input paused for tile select,
			// whether or not a tile was pressed.
			QueueInternalEvent(LbEventID.BoardWaitTileSelectEnd, null);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, false);
	}
}


public class BoardStateWaitingForPlayerTool : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}

	public override void OnStateUpdate()
	{
		// Continue updating board visuals while waiting for player tool to complete.
		GameControl.Board().OnUpdateGameBoard();

		// Essential player tools are not being filtered by zone, so all active HeroAbilitys
		// are required to finish their action before the state machine moves forward.
		if (GameControl.ZoneManager().CountActiveHeroAbilities() == 0)
		{
			// This state leaves only when the zone manager's active hero ability count reaches
			// zero, which may take many updates.
			QueueInternalEvent(LbEventID.PlayerToolFinished, null);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}


public class BoardStateWaitingForGameEffect : BoardStateBase
{
	/// <summary>
	/// All hooks are empty, so this state performs no work of its own.
	/// </summary>
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
	}

	public override void OnStateUpdate()
	{
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
}


public class BoardStateFinishPlaying : BoardStateBase
{
	/// <summary>
	/// Typical order: WaitingForUi or a Begin step, award bonus tiles, repeated trigger passes,
	/// optional coin explosion, Finalize, then WaitForReset.
	/// </summary>
	protected enum Status
	{
		AwardBonusCombosBegin,
		AwardBonusCombosInProgress,
		TriggerBonusCombosBegin,
		TriggerBonusCombosInProgress,
		TriggerBonusCombosComplete,
		CoinExplosionInProgress,
		Finalize,
		WaitForReset,
		WaitingForUi,
	}

	/// <summary>
	/// Delays in seconds passed to mTimer: 0.33 between bonus tile spawns, 0.5 before the first
	/// trigger pass, 1 before the end broadcast.
	/// </summary>
	protected const float mcSpawnDelayTime = 0.33f;
	protected const float mcTriggerDelayTime = 0.5f;
	protected const float mcFinalizeDelayTime = 1f;

	protected LbUtilTimer			mTimer = new LbUtilTimer();
	protected Status				mStatus;
	/// <summary>
	/// Filled by PrepareToSpawnBonusTiles through FindTileSetID, then given to each bonus tile as
	/// its respawn ID.
	/// </summary>
	protected TileSet.ID			mBonusTileSetID;
	/// <summary>
	/// Cap on combos triggered in one pass; it starts at 1 and grows by one after each pass that
	/// triggers, so passes allow 1, 2, 3 and so on.
	/// </summary>
	protected int					mMaxTriggered;
	/// <summary>
	/// Flipped before each combo triggers so consecutive blasts alternate direction; it is not
	/// reset on entry.
	/// </summary>
	protected Tile.MotionType		mDirTriggered = Tile.MotionType.Horizontal;

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// Better safe than sorry on people wandering about in a not-always-playthrough mode.
		mMaxTriggered = 1;
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayIsWrappingUp, true);

		GameObjective goals = GameControl.Objectives();

		// A failed objective or an incomplete primary objective skips every bonus step and goes
		// straight to Finalize.
		if (goals.HasFailedObjectives() || !goals.HasCompletedPrimaryObjectives()) {
			mStatus = Status.Finalize;
		}
		else
		if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.Moves) || MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.TimedSurvival)) {

			// Required victory only can get bonus points when limiting factor is measured in moves.
			mStatus = Status.WaitingForUi;

			// The HUD sequence waits 2 s when epic treasure was collected this level and 0.5 s
			// otherwise; its callback moves the state on from WaitingForUi, and the last argument
			// says whether moves remain.
			float delay = goals.HasEpicTreasureBeenCollectedThisLevel ? 2f : 0.5f;
			MonoSingleton<UIController>.Instance.StartCoroutine(
				MonoSingleton<UIController>.Instance.GetHud<InGameHud>().LevelCompleteSequence(delay, delegate() {
					mStatus = Status.AwardBonusCombosBegin;
				}, goals.GetMovesRemaining() > 0));
		}
		else
		{
			// Other limit types award no bonus tiles and only trigger combos already on the board.
			mStatus = Status.TriggerBonusCombosBegin;
		}
	}

	public override void OnStateUpdate()
	{
		// Continue updating board visuals while waiting for bonus to finish.
		BoardManager board = GameControl.Board();
		// The board is updated every frame before the switch, including while waiting on the UI or
		// coin coroutines.
		board.OnUpdateGameBoard();

		switch (mStatus)
		{
		case Status.WaitingForUi:
			return;

		case Status.AwardBonusCombosBegin:

			// With no moves left there is nothing to award, so triggering starts directly.
			if (GameControl.Objectives().GetMovesRemaining() == 0) {
				mStatus = Status.TriggerBonusCombosBegin;
			}
			else {
				// The return value of PrepareToSpawnBonusTiles is ignored; it may still lower
				// moves remaining to the playable tile count.
				mTimer.SetExpireDuration(mcSpawnDelayTime);
				PrepareToSpawnBonusTiles();
				mStatus = Status.AwardBonusCombosInProgress;
			}
			break;

		case Status.AwardBonusCombosInProgress:
			// Each expiry spawns one bonus tile and spends one move: 3 moves give three spawns
			// about 0.33 s apart, then a 0.5 s wait before triggering; a move is spent even when
			// no tile spawns.
			if (mTimer.IsTimerExpired()) {
				mTimer.SetExpireDuration(mcSpawnDelayTime);
				SpawnNextBonusTile();
				GameControl.Objectives().SetMovesRemaining(GameControl.Objectives().GetMovesRemaining() - 1);

				// Prepare to terminate early when we run out of blank tiles to fill.
				if (GameControl.Objectives().GetMovesRemaining() <= 0) {
					mTimer.SetExpireDuration(mcTriggerDelayTime);
					mStatus = Status.TriggerBonusCombosBegin;
				}
			}
			break;

		case Status.TriggerBonusCombosBegin:
			// A pass runs only after the timer expires and tiles settle; with nothing left to
			// trigger, completion also waits for projectiles to land, so the state retries while
			// any are in flight.
			if (mTimer.IsTimerExpired() && board.statusTilesSettled) {
				if (TriggerComboTiles(mMaxTriggered)) {
					++mMaxTriggered;
					mStatus = Status.TriggerBonusCombosInProgress;
				}
				else
				if (!board.statusProjectilesInFlight) {
					mStatus = Status.TriggerBonusCombosComplete;
				}
			}
			break;

		case Status.TriggerBonusCombosInProgress:
			// After a pass the state returns to Begin once tiles settle, for another, larger pass.
			if (board.statusTilesSettled) {
				mStatus = Status.TriggerBonusCombosBegin;
			}
			break;

		case Status.TriggerBonusCombosComplete:
			// Evaluate conditions for coin explosion here.
			GameControl.Objectives().EvaluateStarsEarned();
			// Stars are evaluated first; a three-star result with the coin explosion HUD present
			// hands control to its coroutine, whose callback sets Finalize.
			if (GameControl.Objectives().earnedThreeStarsThisPlaythrough)
			{
				InGameHudCoinExplosion coins = MonoSingleton<UIController>.Instance.GetHud<InGameHudCoinExplosion>();
				if (coins != null) {
					mStatus = Status.CoinExplosionInProgress;
					MonoSingleton<UIController>.Instance.StartCoroutine(
						coins.OnEarnedThreeStars(0, delegate() {
							mStatus = Status.Finalize;
					}));
					// Leaves the switch early so the fallback Finalize assignment below does not
					// cut the coin explosion short.
					break;
				}
			}
			mStatus = Status.Finalize;
			break;

		case Status.CoinExplosionInProgress:
			// Nothing happens here; only the coroutine callback moves the state on.
			break;

		case Status.Finalize:
			// Once tiles settle, a one-second timer starts before play is reported as ended.
			if (board.statusTilesSettled) {
				mTimer.SetExpireDuration(mcFinalizeDelayTime);
				mStatus = Status.WaitForReset;
			}
			break;

		case Status.WaitForReset:
			if (mTimer.IsTimerExpired()) {
				// The broadcast repeats on every update after expiry until a transition leaves
				// this state.
				MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.BoardPlayHasEnded);
			}
			break;
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayIsWrappingUp, false);
	}

	protected bool PrepareToSpawnBonusTiles()
	{
		// Builds the board's shuffle bag and returns its size; with zero, moves are not clamped
		// and mBonusTileSetID keeps its earlier value.
		int playableTiles = GameControl.Board().InitPlayableTileShuffleBag();
		if (playableTiles == 0) {
			return false;
		}

		// Don't use more moves than are left available.
		if (playableTiles < GameControl.Objectives().GetMovesRemaining()) {
			// Moves are clamped to the playable tile count: 2 playable tiles and 5 moves leave 2
			// moves.
			GameControl.Objectives().SetMovesRemaining(playableTiles);
		}

		// Choose a tileset for spawning the bonus combo tile.
		if (MonoSingleton<LevelData>.Instance.GetTileSet().FindTileSetID(Tile.Type.ComboLineBomb, Tile.MatchType.UNCLASSIFIED, out mBonusTileSetID)) {
			// True only when the level's tile set has a ComboLineBomb entry for UNCLASSIFIED.
			return true;
		}
		return false;
	}

	protected bool SpawnNextBonusTile()
	{
		// Try up to three times until a Spawn happens.
		for (int limit = 3; limit > 0; --limit) {
			// Each of three tries picks a random playable grid tile, and picks may repeat; the
			// method returns false if all three pick empty, combo or matched tiles.
			GridTile grid = GameControl.Board().GetRandomPlayableGridTile();
			GameTile bomb = grid.GetOwnedGameTile();
			if (bomb != null) {
				if (!bomb.IsComboGameTile() && !bomb.IsMatched()) {
					// The picked tile despawns and records the bonus tileset ID as its respawn ID.
					bomb.AutoDespawn();
					bomb.mRespawnTileID = mBonusTileSetID;

					// Travel time for projectile is fixed, no need to estimate here.
					InGameHud hud = MonoSingleton<UIController>.Instance.GetHud<InGameHud>();
					UnityEngine.Vector3 srcPos = hud.MoveLimitLabelTransform.position;
					// The projectile flies from the HUD move-limit label to the picked tile.
					GameControl.Board().FireRainbowVFXProjectile(srcPos, bomb.mXform.position, Game.MatchAward.None);

					GameEventSys.evtPUp.Broadcast(LbEventID.PlayerAwardPowerup, bomb, Tile.Type.PwrUpTntParty);

					MonoSingleton<AppConfig>.Instance.AudioSystem.Play("TNTPartyZap");
					return true;
				}
			}
		}
		return false;
	}

	protected bool TriggerComboTiles(int maxTriggered = 1)
	{
		bool newlyTriggered = false;

		// The visible area is scanned with inclusive bounds, one whole column at a time from the
		// first visible column.
		int colFirst = MonoSingleton<LevelData>.Instance.ColumnVisibleFirst();
		int colLast = MonoSingleton<LevelData>.Instance.ColumnVisibleLast();
		int rowFirst = MonoSingleton<LevelData>.Instance.RowVisibleFirst();
		int rowLast = MonoSingleton<LevelData>.Instance.RowVisibleLast();
		for (int x = colFirst; x <= colLast; ++x) {
			for (int y = rowFirst; y <= rowLast; ++y) {

				GridTile grid = GameControl.Board().GetGridTileAtGPos(x, y, false);
				if (grid == null) {
					continue;
				}

				GameTile tile = grid.GetOwnedGameTile(); 
				if (tile == null) {
					continue;
				}

				// Each unmatched combo tile flips the shared direction and then auto-destructs
				// along it, so tiles in one pass alternate direction.
				if (tile.IsComboGameTile() && !tile.IsMatched()) {
					mDirTriggered = Tile.GetMotionOrthogonalTo(mDirTriggered);
					tile.AutoDestruct(mDirTriggered);
					newlyTriggered = true;
					// With maxTriggered 2, the first combo found leaves 1 and the second leaves 0,
					// so the scan stops and returns true.
					if (--maxTriggered <= 0) {
						return true; // don't continue search, max already reached
					}
				}
			}
		}
		// Reached when fewer combos than the cap exist; true if at least one triggered, false if
		// none did.
		return newlyTriggered;
	}
}


public class BoardStateIdle : BoardStateBase
{
	/// <summary>
	/// Hint timer: the first expiry uses TileMatchHintTimeInitial and each later one
	/// TileMatchHintTimeBetween.
	/// </summary>
	protected LbUtilTimer mTimer = new LbUtilTimer();

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, true);
		mTimer.SetExpireDuration(GameControl.Board().TileMatchHintTimeInitial);
	}

	public override void OnStateUpdate()
	{
		BoardManager board = GameControl.Board();

		// Queuing the tile-select event does not return, so the rest of this update still runs.
		if (board.IsInputPausedForTileSelect()) {
			QueueInternalEvent(LbEventID.BoardWaitTileSelectBegin, null);
		}

		board.OnUpdateGameBoard();

		if (board.statusTilesSettled) {

			// Dead-board handling runs only once tiles have settled, and only when match
			// evaluation is not being skipped.
			if (!board.mNearMatchTracker.HaveNearMatches() && !board.IsBoardModeSet(Game.BoardMode.SkipMatchEvaluations)) {
				// Only auto-reshuffle board when success is possible (board is player-match playable).
				// Otherwise leave it in a dead-board state to end game (when not in dev mode).
				if (board.mNearMatchTracker.IsTileArrangementPlayable()) {
					QueueInternalEvent(LbEventID.BoardReshuffleAuto, null);
				}
				else {
					// A board with no playable grid tiles triggers neither a reshuffle nor a level
					// failure.
					if (board.CountPlayableGridTiles() > 0) {
						GameControl.Objectives().OnFailLevelNoMovesLeft();
					}
				}
			}

			// Hints fire only while tiles are settled, then repeat at the between-hints interval.
			if (mTimer.IsTimerExpired()) {
				mTimer.SetExpireDuration(board.TileMatchHintTimeBetween);
				board.TriggerPlayerHintNearMatch();
			}
		}

		LbInput.tControlMapping rInput;
		if (MonoSingleton<LbInput>.Instance.GetSignaledInputData("Pressed", out rInput))
		{   // Player attempts to capture tile with touch
			GridTile rSelected = board.GetGridTileAtScreenPos(rInput.mButtonResult.Pos());
			if (rSelected != null) {

				// Presses at positions the board refuses go to OnInputRejected instead of
				// selecting anything.
				if (board.AllowInputAtGPos(rSelected.mGPos, LbInput.eGesture.Pressed)) {

					// When survivor dragging is allowed, a valid hero destination moves the hero
					// and returns, so that press never selects a tile.
					if (MonoSingleton<LevelData>.Instance.mbAllowSurvivorDragging) {

						// Move the player hero when the pressed tile is a valid destination.
						ActorHero hero = GameControl.ZoneManager().GetPlayerHero();
						if (hero != null && hero.mMoveAbility.IsValidPlayerDestination(rSelected)) {
							hero.mMoveAbility.OnTriggerExternally(hero);
							QueueInternalEvent(LbEventID.BoardWaitPlayerTool, null);
							return;
						}
					}

					// Make sure tiles are not moving before checking for a new selection.
					if (board.statusTilesSettled && board.SelectGridTile(rSelected)) {
						// Selecting requires settled tiles and a successful SelectGridTile, so
						// presses during tile motion change nothing here.
						QueueInternalEvent(LbEventID.TileSelected, null);
					}
				}
				else {
					board.OnInputRejected(rSelected);
				}
			}
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, false);
		// Cancels any pending near-match hint on exit, whichever event ended the state.
		GameControl.Board().CancelPlayerHintNearMatch();
	}
}


public class BoardStateTileSelected : BoardStateBase
{
	/// <summary>
	/// Holds the latest drag offset after it is reduced to its dominant axis; it is also passed to
	/// the nudge animation.
	/// </summary>
	private UnityEngine.Vector2 mDragDelta = new UnityEngine.Vector2();

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, true);
	}

	public override void OnStateUpdate()
	{
		BoardManager board = GameControl.Board();
		board.OnUpdateGameBoard();

		// Exit is the default; only a held press on a selected tile keeps the state alive for this
		// update.
		bool exit = true;
		GridTile grid_tile = board.GetSelectedGridTile();
		if (grid_tile != null && MonoSingleton<LbInput>.Instance.IsSignaled("Held"))
		{   // Player moves a selected tile in some direction
			exit = false;
			LbInput.tControlMapping rInput;
			if (MonoSingleton<LbInput>.Instance.GetSignaledInputData("Drag", out rInput))
			{
				GameTile game_tile = grid_tile.GetOwnedGameTile();
				if (game_tile != null && game_tile.IsDraggable())
				{
					mDragDelta = rInput.mButtonResult.DeltaPos();
					// use larger proportion drag value to force orthogonal swapping.
					if (UnityEngine.Mathf.Abs(mDragDelta.x) >= UnityEngine.Mathf.Abs(mDragDelta.y)) {
						// Ties keep the x axis: (5,-3) becomes (5,0), (2,7) becomes (0,7), and
						// (4,4) becomes (4,0).
						mDragDelta.y = 0;
					}
					else
					if (UnityEngine.Mathf.Abs(mDragDelta.y) >= UnityEngine.Mathf.Abs(mDragDelta.x)) {
						mDragDelta.x = 0;
					}

					// Find the grid position in the direction of the drag.
					GridPos footprint = board.GetGridPosFrom(game_tile.mGPos, mDragDelta);

					// Ensure that the tile being dragged is allowed to move in the directed space.
					if (footprint.IsValid() && board.AllowInputAtGPos(footprint, LbInput.eGesture.Drag))
					{   // Find the tile that the player would like to swap with
						// The neighbor is looked up only when the drag target is a valid position
						// the board accepts for dragging.
						GridTile axis_tile = board.GetGridTileAtGPos(footprint, false);
						if (axis_tile != null)
						{
							// A successful swap hands control to move evaluation; a failed swap
							// nudges and deselects the tile, and in both cases Exit is not queued
							// in this update.
							if (grid_tile.TrySwappingContentsWith(axis_tile)) {
								QueueInternalEvent(LbEventID.BoardEvaluateMove, null);
							}
							else
							{    // Unable to perform requested swap, play nudge animation.
								board.OnInputNudgeTile(grid_tile, mDragDelta);
								board.DeselectGridTile();
							}
						}
					}
				}
			}
		}
		else
		{	// User released the mouse button or dragging has completed before passing 
			// half-way point to second tile, 
			board.DeselectGridTile();
		}

		// Reached on release, when there is no selection, or when the Held signal is missing.
		if (exit) {
			QueueInternalEvent(LbEventID.Exit, null);
		}
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		BoardManager board = GameControl.Board();
		board.SetBoardMode(Game.BoardMode.PlayInProgress, false);
	}
}


public class BoardStateEvaluateMove : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, true);
	}

	public override void OnStateUpdate()
	{
		BoardManager board = GameControl.Board();

		GridTile src = board.GetSelectedGridTile();
		if (src == null) {
			// Each missing piece (selection, linked grid tile or owned game tile) ends the state
			// without evaluating anything.
			QueueInternalEvent(LbEventID.Exit, null);
			return;
		}

		GridTile dst = src.GetLinkedGridTile();
		if (dst == null) {
			QueueInternalEvent(LbEventID.Exit, null);
			return;
		}

		GameTile src_game = src.GetOwnedGameTile();
		if (src_game == null) {
			QueueInternalEvent(LbEventID.Exit, null);
			return;
		}

		// Wait for the tile switching animation before validating it.
		if (src_game.isMoving) {
			// Evaluation waits, one update at a time, until both swapped tiles stop moving.
			return;
		}

		GameTile dst_game = src.GetLinkedGameTile();
		if (dst_game != null && dst_game.isMoving) {
			return;
		}

		// Validate move.
		bool match = board.CanAcceptGameTileMove(src_game, dst.mGPos);
		// The move counts as valid if either tile's new position is accepted, checking the
		// selected tile first.
		if (!match && dst_game != null) {
			match = board.CanAcceptGameTileMove(dst_game, src.mGPos);
		}

		// Only initiate search once the accepted state is determined.
		if (match) {
			// On a valid move the board is evaluated, then both moved tiles, then the swap is
			// finalized and PlayerTookAction is broadcast.
			board.EvaluateBoardForMatchesAndNearMatches();
			board.EvaluateMovedGameTile(src_game, dst.mGPos);
			board.EvaluateMovedGameTile(dst_game, src.mGPos);
			src.FinalizeContentSwapping();
			MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerTookAction);
		}
		else {
			// On an invalid move the swap is undone and the invalid-move sound plays.
			src.UndoContentSwapping();
			MonoSingleton<AppConfig>.Instance.AudioSystem.Play("InvalidMove");
		}

		// Both outcomes deselect and exit on the same update that evaluation runs.
		board.DeselectGridTile();
		QueueInternalEvent(LbEventID.Exit, null);
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		BoardManager board = GameControl.Board();
		board.SetBoardMode(Game.BoardMode.PlayInProgress, false);
	}
}


public class BoardStateActorSelected : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, true);
	}

	public override void OnStateUpdate()
	{
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		BoardManager board = GameControl.Board();
		board.SetBoardMode(Game.BoardMode.PlayInProgress, false);
		// Clears the selected path highlight on exit, whichever event ends the state.
		board.ClearSelectedPathHighlight();
	}
}


public class BoardStateEvaluateActorMove : BoardStateBase
{
	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		GameControl.Board().SetBoardMode(Game.BoardMode.PlayInProgress, true);
	}

	public override void OnStateUpdate()
	{
		BoardManager board = GameControl.Board();

		Actor src = board.GetSelectedActor();
		if (src != null) {
			// The result of CanAcceptActorMove is discarded, and the state exits after this single
			// update either way.
			board.CanAcceptActorMove(src);
		}

		QueueInternalEvent(LbEventID.Exit, null);
	}

	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		BoardManager board = GameControl.Board();
		board.SetBoardMode(Game.BoardMode.PlayInProgress, false);
	}
}
