/*
 * Tracks the per-level objective counters (time, moves, kills, drop tiles, collected tiles,
 * statues, projectiles, treasures) and decides whether a level is won or lost. Start registers the
 * component for board and player events. NotifyEvent resets the counters from LevelData when play
 * starts or restarts, then adjusts them as matches, powerups, spawns and deaths are reported.
 * Callers poll UpdateObjectivesCheckEndOfLevel while play runs and EvaluateObjectivesFinal at the
 * end; both check success before failure. A loss is stored as one localization text ID, and
 * BeginContinueFromLossSequence can undo some losses by granting extra moves, time or a hero
 * return.
 */
using UnityEngine;

/// <summary>
/// Central manager for objective (goal) management during game play.
/// Tracks goal and limit counters for the level and evaluates whether the level has been won or lost.
/// </summary>
[AddComponentMenu("GamePlay Systems/MatchZ/Manager/Objective Manager")]
public class GameObjective : MonoBehaviour, ILbEventListener
{
    // Status Related
    private GameObjective.Status mStatus = Status.Paused;   // Object readiness and change status

    /// <summary>
    /// Holds the single current loss reason as a text ID, and empty means no loss. Setting any loss
    /// condition overwrites the previous reason, so at most one loss is held at a time.
    /// </summary>
    private string mTextIDLoss = string.Empty;
    /// <summary>
    /// Latch so PlayerCompletedPrimaryGoals is broadcast only the first time the primary goals are
    /// met in a playthrough. ResetObjectives clears it.
    /// </summary>
    private bool mbNotifiedPrimaryGoalsCompleted = false;
    /// <summary>
    /// Used only for Escape goal levels: whether the exit is unlocked. EvaluateSuccessAllObjectives
    /// sets it and broadcasts the unlock, and RefreshObjectives recomputes it.
    /// </summary>
    private bool mbAllowExit = false;
    /// <summary>
    /// Set by OnFailLevelNoMovesLeft and cleared only by ResetObjectives.
    /// EvaluateFailureAllObjectives checks it before any other loss, so it takes priority over
    /// every other loss reason.
    /// </summary>
    private bool mbOutOfPossibleMatches = false;
    /// <summary>
    /// Computed by EvaluateStarsEarned and cleared by ResetObjectives.
    /// </summary>
    private bool mbEarned3StarsThisPlaythrough = false;

    /// <summary>
    /// Start and ResetObjectives set the name to empty, so this reads false until
    /// OnCollectedTreasure records an epic treasure sprite name.
    /// </summary>
    public bool HasEpicTreasureBeenCollectedThisLevel { get { return CollectedEpicTreasureName != string.Empty; } }
    public string CollectedEpicTreasureName { get; private set; }
    public string lossText
    {
        // Returns the localized text of the current loss reason, or empty when there is none. The
        // setter discards anything assigned.
        get { return (!string.IsNullOrEmpty(mTextIDLoss)) ? Localization.Get(mTextIDLoss) : string.Empty; }
        set {}
    }

    /// <summary>
    /// Each lossCondition property is a view over mTextIDLoss. Setting true replaces whatever loss
    /// is held. Setting false clears only when this ID is the current one, so clearing a moves loss
    /// leaves a time loss intact.
    /// </summary>
    public bool lossConditionHeroRetreated
    {
        get {return LossTextIDEquals("TXTID_LOSE_SURVIVOR");}
        set
        {
            if (value) { mTextIDLoss = "TXTID_LOSE_SURVIVOR"; }
            else { ClearLossTextID("TXTID_LOSE_SURVIVOR"); }
        }
    }
    public bool lossConditionOutOfMoves
    {
        get {return LossTextIDEquals("TXTID_LOSE_MOVES");}
        set
        {
            if (value) { mTextIDLoss = "TXTID_LOSE_MOVES"; }
            else { ClearLossTextID("TXTID_LOSE_MOVES"); }
        }
    }
    public bool lossConditionOutOfMatches
    {
        get { return LossTextIDEquals("TXTID_LOSE_MATCHES"); }
        set
        {
            if (value) { mTextIDLoss = "TXTID_LOSE_MATCHES"; }
            else { ClearLossTextID("TXTID_LOSE_MATCHES");}
        }
    }
    public bool lossConditionOutOfTime
    {
        get {return LossTextIDEquals("TXTID_LOSE_TIME");}
        set
        {
            if (value) { mTextIDLoss = "TXTID_LOSE_TIME"; }
            else { ClearLossTextID("TXTID_LOSE_TIME"); }
        }
    }
    /// <summary>
    /// The setter ignores assignment. Only EvaluateStarsEarned and ResetObjectives change the
    /// backing flag.
    /// </summary>
    public bool earnedThreeStarsThisPlaythrough { get{return mbEarned3StarsThisPlaythrough;} set{} }

    // Objective Initializers
    public Game.Mode GetGameMode()
    {
        return DeduceGameMode(MonoSingleton<LevelData>.Instance.mGameMechanics, MonoSingleton<LevelData>.Instance.mGoalType);
    }
    /// <summary>
    /// Checks run in a fixed order and the first match wins. A GoalType of None gives
    /// GuildChallenge whatever the mechanics are. The FallingTreasure mechanic is tested before any
    /// goal flag, so a level with that mechanic and an Escape goal yields TreasureDrop. A level
    /// matching none of the tested flags falls back to TreasureRaid.
    /// </summary>
    public static Game.Mode DeduceGameMode(Game.Mechanics mechanics, Game.GoalType goals)
    {
        if (goals == Game.GoalType.None)
        {
            return Game.Mode.GuildChallenge;
        }
        else if ((mechanics & Game.Mechanics.FallingTreasure) > 0)
        {
            return Game.Mode.TreasureDrop;
        }
        else if ((goals & Game.GoalType.Escape) > 0)
        {
            return Game.Mode.Excavation;
        }
        else if ((goals & Game.GoalType.MatchCollectibleTiles) > 0)
        {
            return Game.Mode.StatueCollection;
        }
        else if ((goals & Game.GoalType.CollectKills) > 0)
        {
            return Game.Mode.MonsterMatch;
        }
        else
        {
            return Game.Mode.TreasureRaid;
        }
    }

    // Star Metrics
    public int GetStarsEarned(int score)
    {
        // The thresholds are nested, so each tier also requires the tiers below it. Example: min
        // 1000, good 5000, great 9000. A score of 6000 passes min and good but not great, giving 2
        // stars, and 900 gives 0. A score under min always gets 0, even if the good or great
        // thresholds are set lower.
        if (score >= MonoSingleton<LevelData>.Instance.mGoalMinScore)
        {
            if (score >= MonoSingleton<LevelData>.Instance.mGoalGoodScore)
            {
                return (score >= MonoSingleton<LevelData>.Instance.mGoalGreatScore) ? 3 : 2;
            }
            return 1;
        }
        return 0;
    }
    public int GetStarsEarnedFromCurrentScore()
    {
        return GetStarsEarned(GameControl.Score().CurrentScore()); 
    }


    // Time Metrics
    public float GetTimeTotal()
    {
        // Returns the configured limit. The live countdown is kept separately in mTimeRemaining.
        return MonoSingleton<LevelData>.Instance.mTimeLimitSecs;
    }
    public float GetTimeRemaining()
    {
        // Counts down only inside UpdateObjectivesCheckEndOfLevel for Time and TimedSurvival
        // limits. It is not clamped and can drop below zero.
        return mTimeRemaining;
    }
    private float mTimeRemaining = 0f;


    // Moves Metrics
    public int GetMovesTotal()
    {
        return MonoSingleton<LevelData>.Instance.mMoveLimit;
    }
    public int GetMovesRemaining()
    {
        return mMovesRemaining;
    }
    public void SetMovesRemaining(int moves)
    {
        // Only this setter clamps at zero. The per-action decrement in NotifyEvent does not.
        mMovesRemaining = Mathf.Max(moves, 0);
    }
    private int mMovesRemaining = 0;


    // MonsterMatch Metrics
    public int GetKillsTotal()
    {
        return MonoSingleton<LevelData>.Instance.mGoalMinKills;
    }
    public int GetKillsRemaining()
    {
        // Decremented once per enemy ActorDeath and not clamped.
        return mKillsRemaining;
    }
    private int mKillsRemaining = 0;


    // Slate Metrics
    public int GetSlatesTotal()
    {
        // Scans the whole board's current descriptors and weights each slate underlay by its hit
        // points. Example: two SlateHP3 cells and one SlateHP1 cell give 3+3+1 = 7. Cells with a
        // null descriptor are skipped.
        int total = 0;
        for (int i = 0; i < MonoSingleton<LevelData>.Instance.Columns(); i++)
        {
            for (int j = 0; j < MonoSingleton<LevelData>.Instance.Rows(); j++)
            {
                GridTileDesc desc = GameControl.Board().GetCurrentDescAtGPos(i, j);
                if (desc == null)
                {
                    continue;
                }
                if (desc.mUnderlay == GridTile.UnderlayType.SlateHP3)
                {
                    total += 3;
                }
                else if (desc.mUnderlay == GridTile.UnderlayType.SlateHP2)
                {
                    total += 2;
                }
                else if (desc.mUnderlay == GridTile.UnderlayType.SlateHP1)
                {
                    total++;
                }
            }
        }
        return total;
    }
    public int GetSlatesRemaining()
    {
        // Counts only the grids in ZoneManager's mGridSelected list, walked with FirstItemIndex
        // and NextItemIndex until the index is -1, unlike GetSlatesTotal which reads the whole
        // board. Each in-play underlay slate adds its remaining level. Plain and goal slate
        // variants count the same, so a PropGoalSlate_2 adds 2.
        int remaining = 0;
        GameTile tile = null;

        LbManagedArray<GridTile> boardSelected = GameControl.ZoneManager().mGridSelected;
        int iSelection = boardSelected.FirstItemIndex();
        while (iSelection > -1)
        {
            GridTile gridSelect = boardSelected[iSelection];
            tile = gridSelect.GetOwnedTileBySlot(GridTile.OwnedSlot.Underlay);
            if (tile != null && tile.isInPlay)
            {
                if (tile.mTileType == Tile.Type.PropSlate_3 || tile.mTileType == Tile.Type.PropGoalSlate_3)
                {
                    remaining += 3;
                }
                else if (tile.mTileType == Tile.Type.PropSlate_2 || tile.mTileType == Tile.Type.PropGoalSlate_2)
                {
                    remaining += 2;
                }
                else if (tile.mTileType == Tile.Type.PropSlate_1 || tile.mTileType == Tile.Type.PropGoalSlate_1)
                {
                    remaining++;
                }
            }
            iSelection = boardSelected.NextItemIndex(iSelection);
        }
        return remaining;
    }


    // Drop Tiles Metrics
    public int GetDropTilesTotal()
    {
        return MonoSingleton<LevelData>.Instance.mGoalDropTiles;
    }
    public int GetDropTilesRemaining()
    {
        // Set from mGoalDropTiles on reset and decremented on each DropTileDespawned under the
        // drop-tile mechanics.
        return mDropTileRemaining;
    }
    private int mDropTileRemaining = 0;
    /// <summary>
    /// Paces drop-tile spawning. ResetObjectives initializes it with mSpawnDropTileAfterXMatches in
    /// turn-based flow. NotifyEvent awards it points on actions, matches and despawns, and marks an
    /// action on each spawn. The CanSpawn methods query it.
    /// </summary>
    private ActionTracker mDropTileSpawnTracker = new ActionTracker();


    // Ground Defense/Hazard Metrics
    public int GetHazardsOnPathTotal()
    {
        return GameControl.ZoneManager().CountTotalEnemySpawnNodes();
    }
    public int GetHazardsOnPathRemaining()
    {
        return GameControl.ZoneManager().CountActiveEnemySpawnNodes();
    }


    // Level Target Metrics (aka Loot/Treasure Metrics)
    public int GetTreasuresTotal()
    {
        return MonoSingleton<LevelData>.Instance.mGoalMinLoot;
    }
    public int GetTreasuresRemaining()
    {
        // Returns zero when the loot goal is zero or less, otherwise the goal minus treasures
        // collected. Example: goal 3 with 1 collected gives 2. mTreasureCollected is not capped,
        // so this can go below zero.
        int result = 0;
        if (GetTreasuresTotal() > 0)
        {
            result += GetTreasuresTotal() - mTreasureCollected;
        }
        return result;
    }

    public int GetCollectibleBasicTilesTotal()
    {
        // Sums only the positive per-tile-type targets; zero or negative entries mean no target
        // for that type.
        int result = 0;
        if (MonoSingleton<LevelData>.Instance.maBasicTileCollection != null)
        {
            for (int i = 0; i < MonoSingleton<LevelData>.Instance.maBasicTileCollection.Length; ++i)
            {
                if (MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] > 0)
                {
                    result += MonoSingleton<LevelData>.Instance.maBasicTileCollection[i];
                }
            }
        }
        return result;
    }
    public int GetCollectibleBasicTilesRemaining()
    {
        // Each term is the target minus the matched count at the same index.
        // TallyBasicTileCollectionCount caps the matched count at the target, so no term is
        // negative. The level array must not be longer than maBasicTileCollected
        // (TileSet.msCountBasicTiles), or the indexing throws.
        int result = 0;
        if (MonoSingleton<LevelData>.Instance.maBasicTileCollection != null)
        {
            for (int i = 0; i < MonoSingleton<LevelData>.Instance.maBasicTileCollection.Length; ++i)
            {
                if (MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] > 0)
                {
                    result += MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] - maBasicTileCollected[i];
                }
            }
        }
        return result;
    }
    public int GetCollectibleStatuesTotal()
    {
        return MonoSingleton<LevelData>.Instance.mKeyTileCollection;
    }
    public int GetCollectibleStatuesRemaining()
    {
        int result = 0;
        if (MonoSingleton<LevelData>.Instance.mKeyTileCollection > 0)
        {
            // NotifyEvent caps mKeysCollected at the target, so the result stays at zero or above.
            result = MonoSingleton<LevelData>.Instance.mKeyTileCollection - mKeysCollected;
        }
        return result;
    }

    public int GetCollectibleProjectilesTotal()
    {
        return MonoSingleton<LevelData>.Instance.mProjectileCollection;
    }
    public int GetCollectibleProjectilesRemaining()
    {
        int result = 0;
        if (MonoSingleton<LevelData>.Instance.mProjectileCollection > 0)
        {
            // Like the statue count, mProjectilesCollected is capped at the target in NotifyEvent.
            result = MonoSingleton<LevelData>.Instance.mProjectileCollection - mProjectilesCollected;
        }
        return result;
    }

    public string GetCollectedTilesMessage()
    {
        string txt = string.Empty;
        string textIDname = string.Empty;
        string label = string.Empty;
        int total = 0;

        // Without a tile set the result is empty, even when statue or projectile targets exist.
        if (MonoSingleton<LevelData>.Instance.GetTileSet() != null && MonoSingleton<LevelData>.Instance.maBasicTileCollection != null)
        {
            for (int i = 0; i < MonoSingleton<LevelData>.Instance.maBasicTileCollection.Length; ++i)
            {
                if (MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] > 0)
                {
                    // Text IDs are 1-based and two-digit, so index 0 looks up TXTID_TILE_BASIC01.
                    textIDname = string.Format("TXTID_TILE_BASIC{0:D2}", i + 1);
                    label = Localization.Get(textIDname);
                    total = MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] - maBasicTileCollected[i];
                    // Each entry is appended as label(remaining) followed by two spaces, leaving
                    // trailing spaces at the end of the message.
                    txt += string.Format("{0}({1})  ", label, total);
                }
            }

            if (MonoSingleton<LevelData>.Instance.mKeyTileCollection > 0)
            {
                total = MonoSingleton<LevelData>.Instance.mKeyTileCollection - mKeysCollected;
                txt += string.Format("{0}({1})  ", Localization.Get("TXTID_TILE_STATUES"), total);
            }
            if (MonoSingleton<LevelData>.Instance.mProjectileCollection > 0)
            {
                total = MonoSingleton<LevelData>.Instance.mProjectileCollection - mProjectilesCollected;
                txt += string.Format("{0}({1})  ", Localization.Get("TXTID_TILE_PROJECTILES"), total);
            }
        }
        return txt;
    }


    // Objective Manager
    public void ResetObjectives()
    {
        // Every counter is reloaded from LevelData, and the status becomes Playing only after all
        // of them are set.
        CollectedEpicTreasureName = string.Empty;
        mbNotifiedPrimaryGoalsCompleted = false;
        mbOutOfPossibleMatches = false;
        mbEarned3StarsThisPlaythrough = false;

        mTimeRemaining = MonoSingleton<LevelData>.Instance.mTimeLimitSecs;
        mMovesRemaining = MonoSingleton<LevelData>.Instance.mMoveLimit;
        mKillsRemaining = MonoSingleton<LevelData>.Instance.mGoalMinKills;
        mDropTileRemaining = MonoSingleton<LevelData>.Instance.mGoalDropTiles;
        // Restarts spawn pacing from the level's matches-per-spawn setting, so the drop tiles of a
        // previous run do not carry over.
        mDropTileSpawnTracker.Init(MonoSingleton<LevelData>.Instance.mSpawnDropTileAfterXMatches, 0f);
        mDropTileSpawnTracker.SetGameFlow(Game.Flow.TurnBased);

        // Resetting our treasure telemetry
        ResetCollectedTreasureStats();

        // mbAllowExit is reset only on Escape levels. Other levels never read it.
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.Escape))
        {
            mbAllowExit = false;
        }
        // The null argument wipes any loss reason, not only one matching ID.
        ClearLossTextID(null);
        mStatus = Status.Playing;
    }

    public void PauseObjective(bool bPaused = true)
    {
        // Passing false resumes play. mStatus is read only by IsPlaying, and the evaluation
        // methods do not check it.
        mStatus = (bPaused) ? Status.Paused : Status.Playing;
    }

    public void RefreshObjectives()
    {
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.Escape))
        {
            // Passing false skips the unlock block in EvaluateSuccessAllObjectives, so this
            // recomputes the exit state without broadcasting an unlock. It can still send
            // PlayerCompletedPrimaryGoals the first time the primary goals are met.
            mbAllowExit = EvaluateSuccessAllObjectives(false);
            if (!mbAllowExit)
            {
                // Parameter 1 locks the exit; EvaluateSuccessAllObjectives sends 0 to unlock it.
                MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneLockExit, 1);
            }
        }
    }

    public bool IsPlaying()
    {
        return (mStatus == Status.Playing);
    }

    protected void SetLossTextID(string textID)
    {
        // Null or empty IDs are ignored, so this cannot clear a loss; ClearLossTextID does that.
        if (!string.IsNullOrEmpty(textID))
        {
            mTextIDLoss = textID;
        }
    }
    protected bool LossTextIDEquals(string textID)
    {
        return (!string.IsNullOrEmpty(mTextIDLoss)) && mTextIDLoss == textID;
    }

    /// <summary>
    /// Clears the loss text ID. A null ID clears any loss, otherwise only a matching one is cleared.
    /// </summary>
    protected void ClearLossTextID(string textID = null)
    {
        if (textID == null)
        {
            mTextIDLoss = string.Empty;
        }
        else if (textID == mTextIDLoss)
        {
            mTextIDLoss = string.Empty;
        }
    }
    public bool ContinueFromLossPossible()
    {
        // Only an out-of-matches loss blocks a continue. With no loss recorded, or any other
        // reason, this returns true.
        if (!string.IsNullOrEmpty(mTextIDLoss))
        {
            if (lossConditionOutOfMatches)
            {
                return false; // Having a board configuration that has no possible moves is final, no continue.
            }
        }
        return true;
    }
    /// <summary>
    /// Tries to undo the held loss in the order moves, time, then hero retreat, and returns true
    /// once one is handled. Only one loss ID is held, so a branch whose tuning amount is zero or
    /// less falls through and the method returns false. It also returns false for reasons with no
    /// continue branch, such as the falling-hazard or objectives losses. With no loss recorded it
    /// returns true.
    /// </summary>
    public bool BeginContinueFromLossSequence()
    {
        if (!string.IsNullOrEmpty(mTextIDLoss))
        {
            ActorHero hero;
            if (lossConditionOutOfMoves)
            {
                int moreMoves = MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("continue_amount_moves");
                if (moreMoves > 0)
                {
                    hero = GameControl.ZoneManager().GetPlayerHero();
                    if (hero != null)
                    {
                        hero.OnContinueWithExtraMoves();
                    }
                    // Example: with continue_amount_moves at 5 and 0 moves left, play resumes with
                    // 5 moves and the moves loss is cleared.
                    mMovesRemaining += moreMoves;
                    lossConditionOutOfMoves = false;
                    return true;
                }
            }
            if (lossConditionOutOfTime)
            {
                int moreTime = MonoSingleton<AppConfig>.Instance.DataManager.TuningBag.GetInt("continue_amount_time_seconds");
                if (moreTime > 0)
                {
                    // The tuning value is whole seconds added onto the remaining clock, whatever
                    // negative value it holds.
                    mTimeRemaining += moreTime;
                    lossConditionOutOfTime = false;
                    return true;
                }
            }
            if (lossConditionHeroRetreated)
            {
                hero = GameControl.ZoneManager().GetPlayerHero();
                if (hero != null)
                {
                    hero.OnContinueFromRetreat();
                }
                // The retreat loss is cleared even when no hero is found to call
                // OnContinueFromRetreat on.
                lossConditionHeroRetreated = false;
                return true;
            }
            return false;
        }
        return true;
    }
    public bool ContinueFromLossSequenceFinished()
    {
        // Polls the hero's readiness after a continue. With no hero, play may resume at once.
        ActorHero hero = GameControl.ZoneManager().GetPlayerHero();
        if (hero != null)
        {
            return hero.IsReadyToContinuePlay();
        }
        return true;
    }

    // Spawn Drop Tiles
    public bool CanSpawnDropTile()
    {
        if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles))
        {
            int dropTilesInPlay = GameControl.Board().CountDropTilesInPlay();
            // No spawn when the tiles already in play cover the count still owed, an immediate
            // spawn when none are on the board, and otherwise the tracker decides. Example: 3
            // remaining, 1 in play: not covered and not empty, so the tracker decides.
            if (GetDropTilesRemaining() <= dropTilesInPlay)
            {
                return false;
            }
            else if (dropTilesInPlay == 0)
            {
                return true;
            }
            return mDropTileSpawnTracker.CanTakeAction();
        }
        return false;
    }


    // Select & Spawn Hazards
    public bool CanSpawnDropTileDefense()
    {
        if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards))
        {
            int dropTilesInPlay = GameControl.Board().CountDropTilesInPlay();
            // Same pattern as CanSpawnDropTile, except the number of visible enemy spawn nodes
            // caps how many drop tiles may be in play.
            if (GameControl.ZoneManager().CountVisibleEnemySpawnNodes() <= dropTilesInPlay)
            {
                return false;
            }
            else if (dropTilesInPlay == 0)
            {
                return true;
            }
            return mDropTileSpawnTracker.CanTakeAction();
        }
        return false;
    }

    public bool CanSpawnDropTileTreasure()
    {
        if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure))
        {
            // The cap and empty-board checks apply only with a treasure-collection goal; without
            // it, FallingTreasure levels go straight to the tracker.
            if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectTreasureTiles))
            {
                int dropTilesInPlay = GameControl.Board().CountDropTilesInPlay();
                // Powerups on the board count against the treasures still owed. Example: 2
                // remaining, 1 drop tile and 1 powerup in play gives 2 <= 2, so no spawn.
                if (GetTreasuresRemaining() <= dropTilesInPlay + GameControl.Board().CountPowerupsInPlay())
                {
                    return false;
                }
                else if (dropTilesInPlay == 0)
                {
                    return true;
                }
            }
            return mDropTileSpawnTracker.CanTakeAction();
        }
        return false;
    }

    public bool CanSpawnDropTileHazard()
    {
        // No mechanic or count check here; only the tracker's pacing decides.
        return mDropTileSpawnTracker.CanTakeAction();
    }

    // Interface to check game objectives to determine if player has won, lost, or game is still in progress.
    public bool UpdateObjectivesCheckEndOfLevel(out LbEventID resultID)
    {
        // Returns true with CtrlGameWin, CtrlGameLose or CtrlGameLoseGoGetTreasures in resultID
        // when the level has ended, otherwise false with NULL. The clock, collection awards and
        // treasure paths update on every call, even when no evaluation follows.
        resultID = LbEventID.NULL;

        // Count down the time limit
        if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.Time) || MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.TimedSurvival))
        {
            // Each call subtracts the frame time, so the clock advances only while this method is
            // being polled.
            mTimeRemaining -= Time.deltaTime;
        }

        // Stacking Collectible Tiles
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.MatchCollectibleTiles))
        {
            // Each tile type whose target is reached gets one PlayerAwardCollection broadcast,
            // latched by maBasicTileAwardCollection. Equality works because the tally caps the
            // count at the target. Unlike other loops, this one does not null-check
            // maBasicTileCollection, so MatchCollectibleTiles levels must provide that array.
            for (int i = 0; i < MonoSingleton<LevelData>.Instance.maBasicTileCollection.Length; ++i)
            {
                if (MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] > 0 && maBasicTileCollected[i] == MonoSingleton<LevelData>.Instance.maBasicTileCollection[i])
                {
                    if (maBasicTileAwardCollection[i] == false)
                    {
                        maBasicTileAwardCollection[i] = true;
                        // The shared static buffer is filled just before the broadcast. Its
                        // parameter is the basic tile ID, the first basic ID offset by the type
                        // index.
                        LbEventSys.msDataBuffer.miParam0 = (int)TileSet.BasicTileIDFirst + i;
                        MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerAwardCollection, LbEventSys.msDataBuffer);
                    }
                }
            }
        }

        // Called where the collection happens (for more immediate retrieval - before completion check)
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectTreasureTiles))
        {
            OnUpdateCheckPathToTreasures();
        }

        // Win and loss are judged only while the board reports play in progress. Otherwise the
        // method returns false.
        if (GameControl.Board().statusPlayInProgress)
        {
            // Play is considered in progress, winning (game pass) should be determined first
            if (EvaluateSuccessAllObjectives(true))
            {
                ClearLossTextID();            // Clear any fail states, the player can recover (such as an animation trigger occurred that suggested failing but the circumstance still
                resultID = LbEventID.CtrlGameWin; // concludes with success.
                return true;
            }
            else if (EvaluateFailureAllObjectives(true))
            {
                resultID = LbEventID.CtrlGameLose;
                // A loss becomes CtrlGameLoseGoGetTreasures only on treasure levels where the
                // remaining treasures are reachable and a hero is still alive.
                if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectTreasureTiles) && CanReachRemainingTreasures() && GameControl.ZoneManager().HeroLifesigns() > 0)
                {
                    // Player CAN reach treasures, let's inject a pre-lose animation sequence here
                    resultID = LbEventID.CtrlGameLoseGoGetTreasures;
                }
                return true;
            }
        }
        return false;
    }

    public bool EvaluateObjectivesFinal(out LbEventID resultID)
    {
        // Passes LevelInProgress false, so success does not wait for heroes to escape. On Escape
        // levels, failure then comes from all heroes having escaped without the objectives met,
        // rather than from hero deaths. The clock is not advanced here.
        resultID = LbEventID.NULL;
        if (EvaluateSuccessAllObjectives(false))
        {
            resultID = LbEventID.CtrlGameWin;
            return true;
        }
        else if (EvaluateFailureAllObjectives(false))
        {
            resultID = LbEventID.CtrlGameLose;
            return true;
        }
        return false;
    }
    public void EvaluateStarsEarned()
    {
        int starsEarnedBefore = 0;
        // The level number is 1-based, and earlier stars are read only for levels already
        // completed. Otherwise they count as 0.
        if (MonoSingleton<LevelData>.Instance.level <= MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex)
        {
            int stageOnIndex = MonoSingleton<LevelData>.Instance.level - 1;
            starsEarnedBefore = MonoSingleton<AppConfig>.Instance.DataManager.LocalPlayerData.LevelStars[stageOnIndex];
        }

        // True only when this run reaches 3 stars and the saved record was below 3. Example: a
        // record of 2 and a score worth 3 gives true; a record of 3 gives false.
        mbEarned3StarsThisPlaythrough = (starsEarnedBefore < 3 && GetStarsEarnedFromCurrentScore() == 3);
    }

    public bool HasCompletedPrimaryObjectives()
    {
        // Uses the in-progress evaluation, which may broadcast PlayerCompletedPrimaryGoals the
        // first time the goals are met.
        return EvaluateSuccessPrimaryObjectives(true);
    }
    public bool HasFailedObjectives()
    {
        return !string.IsNullOrEmpty(mTextIDLoss);
    }

    public void ResetCollectedTreasureStats()
    {
        mKeysCollected = 0;
        mProjectilesCollected = 0;
        mTreasureCollected = 0;

        for (int i = 0; i < maBasicTileCollected.Length; ++i)
        {
            maBasicTileCollected[i] = 0;
            maBasicTileAwardCollection[i] = false;
        }

        // Every treasure starts blocked until OnUpdateCheckPathToTreasures finds a clear path to
        // it.
        for (int i = 0; i < LevelData.msMaxTreasuresAllowed; ++i)
        {
            maTreasureBlocked[i] = true;
            maTreasureCollected[i] = false;
        }
    }

    public bool CanReachRemainingTreasures()
    {
        // Counts uncollected treasures with a clear path among the first GetTreasuresTotal entries
        // and compares that to the number still owed. Example: goal 3, one collected, one
        // reachable: 1 < 2, so false. The loot goal must not exceed msMaxTreasuresAllowed. Levels
        // without a treasure goal return true.
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectTreasureTiles))
        {
            int unblockedCountRemaining = 0;
            for (int i = 0; i < GetTreasuresTotal(); ++i)
            {
                if (maTreasureBlocked[i] == false && maTreasureCollected[i] == false)
                {
                    unblockedCountRemaining++;
                }
            }
            return unblockedCountRemaining >= GetTreasuresRemaining();
        }
        return true;
    }

    public void OnCollectedTreasure(EventPowerup puEvent)
    {
        // The count rises even when the sender tile is null. Only a sender at a matching grid
        // position marks a slot collected.
        mTreasureCollected++;

        GameTile tile = puEvent.PowerupSender();
        if (tile != null)
        {
            if (tile.IsPowerupTileTreasure(true) && tile.GetSprite() != null)
            {
                // The epic name is taken from the sender's sprite only when
                // IsPowerupTileTreasure(true) holds.
                CollectedEpicTreasureName = tile.GetSprite().spriteName;
            }

            BoardZone zone = GameControl.ZoneManager().GetZone(BoardZone.ZoneID.PrimaryZone);
            if (zone != null)
            {
                for (int i = 0; i < zone.maTreasureGridTiles.Count; ++i)
                {
                    GridTile gridTile = zone.maTreasureGridTiles[i];
                    if (gridTile != null && gridTile.mGPos.Equals(tile.mGPos))
                    {
                        // The position of a treasure in PrimaryZone's maTreasureGridTiles is its
                        // index into maTreasureCollected and maTreasureBlocked, so that list's
                        // order must stay stable during a level.
                        maTreasureCollected[i] = true;
                    }
                }
            }
        }
    }

    public void OnUpdateCheckPathToTreasures()
    {
        // Recomputes which treasures the hero can reach, only while the primary zone is active and
        // a hero exists.
        BoardZone zone = GameControl.ActiveZone();
        if (zone != null && zone.mZoneID == BoardZone.ZoneID.PrimaryZone)
        {
            ActorHero hero = GameControl.ZoneManager().GetPlayerHero();
            if (hero != null)
            {
                // Forced Hibernate
                hero.mMoveAbility.HibernateBlockedPathNodes();

                // Path nodes are hibernated before the path tests and released afterwards. The
                // pair must stay balanced, since any exit between them would leave nodes
                // hibernated.
                for (int i = 0; i < zone.maTreasureGridTiles.Count; ++i)
                {
                    if (!maTreasureCollected[i])
                    {
                        GridTile gridTile = zone.maTreasureGridTiles[i];
                        // Only uncollected treasures visible in the UI panel are re-tested. Others
                        // keep their last blocked state.
                        if (gridTile != null && gridTile.IsVisibleInUIPanel())
                        {
                            bool wasBlocked = maTreasureBlocked[i];
                            maTreasureBlocked[i] = !hero.mMoveAbility.PlayerHasClearPathToNode(hero, zone, gridTile, false); // sets new state

                            // pop the new icons
                            if (wasBlocked && !maTreasureBlocked[i])
                            {
                                // A treasure that goes from blocked to reachable gets its dropped
                                // powerup tile attracted, once per transition.
                                GameTile tile = gridTile.GetOwnedTileBySlot(GridTile.OwnedSlot.PowerupDropped);
                                if (tile != null)
                                {
                                    tile.OnTileAttract();
                                }
                            }
                        }
                    }
                }

                // Forced Unhibernate
                hero.mMoveAbility.UnhibernateAllPathNodes();
            }
        }
    }

    public void OnFailLevelNoMovesLeft()
    {
        // Recorded here and acted on in the next failure evaluation, where it outranks every other
        // loss.
        mbOutOfPossibleMatches = true;
    }

    /// <summary>
    /// Dispatches the registered events to counter updates and always returns false.
    /// </summary>
    public virtual bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        if (eventID == LbEventID.CtrlGotoInitPlay)
        {
            // Game has just begun, clear existing game objectives and statistics before evaluation
            ResetObjectives();

            if (mTextBlaster == null)
            {
                // The HUD's TextBlaster is cached on the first init. The currency, extra-move,
                // extra-time and enemy-death handlers use it, so it must be set before those
                // events arrive.
                mTextBlaster = MonoSingleton<UIController>.Instance.GetHud<InGameHud>().TextBlaster;
            }
        }
        else if (eventID == LbEventID.CtrlRestartPlay)
        {
            ResetObjectives();
        }
        else if (eventID == LbEventID.PlayerTookAction)
        {
            // count
            if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.Moves))
            {
                // One move per action on move-limited levels, not clamped at zero.
                mMovesRemaining--;
            }

            if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards))
            {
                mDropTileSpawnTracker.AwardActionPoint(false);
            }
        }
        else if (eventID == LbEventID.PlayerAwardMatch)
        {
            // On drop-tile mechanic levels a match only feeds spawn pacing. Because of the
            // else-if, collectible tiles are tallied only when none of these mechanics is in use.
            if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure))
            {
                mDropTileSpawnTracker.AwardActionPoint(false);
            }
            else if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.MatchCollectibleTiles))
            {
                TallyBasicTileCollectionCount();
            }
        }
        else if (eventID == LbEventID.PlayerAwardCollectible)
        {
            if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.MatchCollectibleTiles))
            {
                EventTile tileEvent = data.AsType<EventTile>();
                if (tileEvent != null)
                {
                    if (MonoSingleton<LevelData>.Instance.mKeyTileCollection > 0 && tileEvent.mGameTile.mTileType == Tile.Type.CollectedKey)
                    {// do not count statues more than the total per level
                        // Statues are capped at the level target.
                        mKeysCollected = Mathf.Min( mKeysCollected + 1, MonoSingleton<LevelData>.Instance.mKeyTileCollection);
                    }

                    if (MonoSingleton<LevelData>.Instance.mProjectileCollection > 0 && tileEvent.mGameTile.mTileType == Tile.Type.CollectedProjectile)
                    {// do not count projectiles more than the total per level
                        mProjectilesCollected = Mathf.Min( mProjectilesCollected + 1, MonoSingleton<LevelData>.Instance.mProjectileCollection);
                    }
                }
            }
        }
        else if (eventID == LbEventID.PlayerAwardPowerup)
        {
            EventPowerup puEvent = data.AsType<EventPowerup>();
            if (puEvent != null)
            {
                // Only powerups whose sender tile is a treasure, tested with argument false, count
                // toward the treasure goal.
                if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectTreasureTiles) && puEvent.PowerupSender() != null && puEvent.PowerupSender().IsPowerupTileTreasure(false))
                {
                    OnCollectedTreasure(puEvent);
                }

                switch (puEvent.PowerupType())
                {
                    case Tile.Type.PwrUpCurrency:
                        {
                            mTextBlaster.TextBlast(UIUtil.ToFormattedString(puEvent.GetAmount()), puEvent.GetPos(), 60f, Color.yellow, 1.5f);
                            break;
                        }

                    case Tile.Type.PwrUpExtraMoves:
                        {
                            mMovesRemaining += puEvent.GetAmount();
                            mTextBlaster.TextBlast(UIUtil.ToFormattedString(puEvent.GetAmount()), puEvent.GetPos(), 60f, Color.yellow, 1.5f);
                            break;
                        }
                    case Tile.Type.PwrUpExtraTime:
                        {
                            // Extra time is added as a float and shown rounded with no decimals.
                            mTimeRemaining += puEvent.GetTime();
                            mTextBlaster.TextBlast(puEvent.GetTime().ToString("N0"), puEvent.GetPos(), 60f, Color.yellow, 1.5f);
                            break;
                        }
                }
            }
        }
        else if (eventID == LbEventID.DropTileSpawned)
        {
            if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards))
            {
                // Every spawn marks an action on the tracker. FallingHazards is included here but
                // not in the despawn branch.
                mDropTileSpawnTracker.MarkHasTakenAction();
            }
        }
        else if (eventID == LbEventID.DropTileDespawned)
        {
            if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) ||
                MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingTreasure))
            {
                // A despawn lowers the drop tiles still owed and awards a tracker point with true.
                mDropTileRemaining--;
                mDropTileSpawnTracker.AwardActionPoint(true);
            }
        }
        else if (eventID == LbEventID.ActorDeath)
        {
            EventActor e = data.AsType<EventActor>();
            if (e != null)
            {
                if (e.mSender.type == Actor.Type.Enemy)
                {
                    // The enemy's score pops up 29 units above its local position.
                    mTextBlaster.TextBlast(UIUtil.ToFormattedString(GameControl.Score().GetScoreForEnemy(e.mSender)), 
                    											   e.mSender.transform.localPosition + new Vector3(0, 29), 
                    											   25f, 
                    											   Color.red, 
                    											   1.5f);
                    mKillsRemaining--;
                }
            }
        }
        return false;
    }

    // Tile Collection metrics
    private int[] maBasicTileCollected = new int[TileSet.msCountBasicTiles]; // If a level has basic tile collection objectives, evaluate how many of each has been matched.
    /// <summary>
    /// Latch so each type's collection award is broadcast only once per playthrough.
    /// </summary>
    private bool[] maBasicTileAwardCollection = new bool[TileSet.msCountBasicTiles]; // have we given the bonus for collecting this set
    private int mKeysCollected = 0;
    private int mProjectilesCollected = 0;

    // Treasure collection metrics
    private int mTreasureCollected = 0; // keep track how many treasures the user has gotten
    /// <summary>
    /// Sized to msMaxTreasuresAllowed; indices follow the primary zone's maTreasureGridTiles list.
    /// </summary>
    private bool[] maTreasureBlocked = new bool[LevelData.msMaxTreasuresAllowed]; // keep track if a treasure is currenly in an enclosed area
    private bool[] maTreasureCollected = new bool[LevelData.msMaxTreasuresAllowed]; // mark when each treasure has been collected

    /// <summary>
    /// Set on CtrlGotoInitPlay from the in-game HUD and kept afterwards.
    /// </summary>
    TextBlaster mTextBlaster;

    /// <summary>
    /// Start this instance. Register events.
    /// </summary>
    void Start()
    {
        // Clears the epic treasure name so HasEpicTreasureBeenCollectedThisLevel reads false
        // before the first reset.
        CollectedEpicTreasureName = string.Empty;
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlGotoInitPlay); // Broadcasted from the board at the beginning of a new game.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.CtrlRestartPlay);   // Restarting from same play.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerTookAction);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardMatch);  // Matched tiles.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardPowerup);// powerup-ish.
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerAwardCollectible);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.DropTileSpawned);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.DropTileDespawned);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.ActorDeath);
    }

    /// <summary>
    /// Empty. Objective evaluation happens only when UpdateObjectivesCheckEndOfLevel or
    /// EvaluateObjectivesFinal is called.
    /// </summary>
    void Update()
    {
    }


    // Returns true if Level Passed objectives, false if Level has not passed OR has failed
    private bool EvaluateSuccessAllObjectives(bool LevelInProgress = true)
    {
        // Primary goals gate everything. The survival and escape checks below can only turn a met
        // primary into a not-yet.
        if (!EvaluateSuccessPrimaryObjectives(LevelInProgress))
        {
            return false;
        }

        // Timed survival levels only pass once the clock has run out.
        if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.TimedSurvival) && mTimeRemaining > 0.9f)
        {
            // The clock counts as expired at 0.9 seconds or less, the same cutoff the Time loss
            // check uses. At 0.95 seconds this still returns false.
            return false;
        }

        // Escape levels unlock the exit and pass once all heroes have escaped.
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.Escape) && LevelInProgress)
        {
            // The first time the goals are met in progress, the exit unlocks through ZoneLockExit
            // with 0.
            if (!mbAllowExit)
            {
                mbAllowExit = true;
                MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.ZoneLockExit, 0);
            }

            // With the exit open, success still waits until every hero has escaped.
            if (!GameControl.ZoneManager().AllHerosEscaped())
            {
                return false;
            }
        }
        return true;
    }

    private bool EvaluateSuccessPrimaryObjectives(bool LevelInProgress = true)
    {
        // The first unmet active goal or mechanic returns false, and inactive ones are skipped.
        // For MatchCollectibleTiles, only the statue count gates success here.
        if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.ClassicDropTiles) && GetDropTilesRemaining() > 0)
        {
            return false;
        }
        if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.GroundHazards) && GameControl.ZoneManager().CountActiveEnemySpawnNodes() > 0)
        {
            return false;
        }

        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.MatchCollectibleTiles) && GetCollectibleStatuesRemaining() > 0)
        {
            return false;
        }

        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.MatchSlateTiles) && GetSlatesRemaining() > 0)
        {
            return false;
        }

        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectKills) && GetKillsRemaining() > 0)
        {
            return false;
        }

        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectTreasureTiles) && GetTreasuresRemaining() > 0)
        {
            return false;
        }

        // A minimum score is required only on levels with no goal type.
        if (MonoSingleton<LevelData>.Instance.IsGameGoalTypeNone() && GameControl.Score().CurrentScore() < MonoSingleton<LevelData>.Instance.mGoalMinScore)
        {
            return false;
        }

        if (mbNotifiedPrimaryGoalsCompleted == false)
        {
            // The latch is set before the broadcast and cleared only by ResetObjectives.
            mbNotifiedPrimaryGoalsCompleted = true;
            MonoSingleton<LbEventSys>.Instance.Broadcast(LbEventID.PlayerCompletedPrimaryGoals);
        }

        // Level has Completed (only MAY count as a win)
        return true;
    }

    /// <summary>
    /// Checks run in priority order and the first match stores its loss reason. Example: with no
    /// moves left and no heroes alive, the survivor loss is recorded, because heroes are checked
    /// before moves.
    /// </summary>
    private bool EvaluateFailureAllObjectives(bool LevelInProgress = true)
    {
        // OUT OF POSSIBLE MATCHES
        if (mbOutOfPossibleMatches)
        {
            lossConditionOutOfMatches = true;
            return true;
        }

        // HERO DIED
	    int iNumHeroesAlive = GameControl.ZoneManager().HeroLifesigns();
        if (iNumHeroesAlive == 0)
        {
            SetLossTextID("TXTID_LOSE_SURVIVOR");
            return true;
        }


        // FLEEING
        if (MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.Escape))
        {
            if (LevelInProgress)
            {
                // While play runs on an Escape level, any single hero death fails the level, even
                // if other heroes live.
                int iNumHeroDeaths = GameControl.ZoneManager().HeroDeaths();
                if (iNumHeroDeaths > 0)
                {
                    SetLossTextID("TXTID_LOSE_SURVIVOR");
                    return true;
                }
            }
            else if (GameControl.ZoneManager().AllHerosEscaped())
            {
                // Reached in the final evaluation after success has already failed: everyone
                // escaped but the primary goals were not met.
                SetLossTextID("TXTID_LOSE_OBJECTIVES");
                return true;
            }
        }

        // FALLING HAZARD reached the bottom of the board
        if (MonoSingleton<LevelData>.Instance.UsingGameMechanics(Game.Mechanics.FallingHazards) && GameControl.ZoneManager().DropTileReachedBottom())
        {
            SetLossTextID("TXTID_LOSE_FALLINGHAZARD");
            return true;
        }

        // TIMER EXPIRED
        if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.Time) && mTimeRemaining <= 0.9f)
        {
            // Only the plain Time limit fails here. TimedSurvival treats the same cutoff as a pass
            // condition instead.
            lossConditionOutOfTime = true;
            return true;
        }

        // TURN LIMIT EXPIRED
        if (MonoSingleton<LevelData>.Instance.IsGameLimitType(Game.LimitType.Moves) && mMovesRemaining <= 0)
        {
            // Zero or fewer moves ends the level. The count can already be below zero from
            // unclamped decrements.
            lossConditionOutOfMoves = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// For each tile type with a target, the basic tile ID is mapped to a match type through the
    /// tile set. The board's matched tiles of that type are added to the running count, capped at
    /// the target. Example: target 10, count 8, 4 matched gives 12, capped to 10.
    /// </summary>
    private void TallyBasicTileCollectionCount()
    {
        if (MonoSingleton<LevelData>.Instance.GetTileSet() == null)
        {
            return;
        }

        int matchedCount = 0;
        if (MonoSingleton<LevelData>.Instance.maBasicTileCollection != null)
        {
            for (int i = 0; i < MonoSingleton<LevelData>.Instance.maBasicTileCollection.Length; ++i)
            {
                if (MonoSingleton<LevelData>.Instance.maBasicTileCollection[i] > 0)
                {
                    TileSet.ID iBasicTileID = (TileSet.ID)((int)TileSet.BasicTileIDFirst + i); // Get first match type (character sprite type
                    Tile.MatchType type = MonoSingleton<LevelData>.Instance.GetTileSet().tileClass[(int)iBasicTileID]; // Get type mapped for TileSet lookup
                    matchedCount = GameControl.Board().CountMatchedGameTilesInPlay(Tile.Type.UNTYPED, type);
                    maBasicTileCollected[i] += matchedCount;
                    maBasicTileCollected[i] = Mathf.Min(maBasicTileCollected[i], MonoSingleton<LevelData>.Instance.maBasicTileCollection[i]);
                }
            }
        }
    }

    /// <summary>
    /// Starts as Paused. Only ResetObjectives and PauseObjective change it, and only IsPlaying
    /// reads it.
    /// </summary>
    private enum Status
    {
        /// <summary>
        /// The paused state.
        /// </summary>
        Paused,
        /// <summary>
        /// The playing state.
        /// </summary>
        Playing
    }
}
