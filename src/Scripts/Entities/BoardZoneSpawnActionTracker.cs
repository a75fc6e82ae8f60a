/*
 * Decides when a board zone may spawn enemies and how many, under turn-based or per-second play
 * and under continuous or wave-based spawning, with all settings read from the LevelData
 * singleton. Reset prepares the state. CanSpawnEnemy is the gate, and SpawnEnemy places enemies
 * and then rearms the turn tracker or timer. In wave mode the status moves from Spawning to
 * WaitingToStartCooldown once the wave total is placed. It then moves to WaitingToRestartSpawning
 * when the kill count passed in reaches that total, which starts a cooldown. The next SpawnEnemy
 * call then advances the wave and returns to Spawning.
 */
using UnityEngine;


public class SpawnActionTracker
{
	public SpawnActionTracker() {}

	public enum Status
	{
		Spawning,                             // When shouldContinue returns true.
		WaitingToStartCooldown,               // When wave is complete but waiting for player to kill remaining enemies.
		WaitingToRestartSpawning,             // When in a cooldown phase between waves.
	}
	protected Status mStatus;

	protected int mTotalSpawnCount;
	protected int mTotalSpawnEvents;
	protected int mCurrentWave;
	protected int mCurrentCountPerSpawn;

	protected ActionTracker mTurnTracker = new ActionTracker();
	protected ActionTracker mPostWaveTurnTracker = new ActionTracker();
	protected LbUtilTimer mTimer = new LbUtilTimer();


	public void Reset(BoardZone zone = null) {
		mTotalSpawnCount = 0;
		mTotalSpawnEvents = 0;
		// Wave numbering starts at 1 in wave mode, otherwise 0, so the per-wave getters are
		// queried with index 0 for continuous spawning.
		mCurrentWave = (MonoSingleton<LevelData>.Instance.mSpawnMethod == Game.SpawnRate.Waves)? 1 : 0;
		mCurrentCountPerSpawn = MonoSingleton<LevelData>.Instance.GetMinCountPerSpawn( mCurrentWave );
		mStatus = Status.Spawning;

		// Reset the turn-based tracker. ResetActionTimers() handles the timer variant.
		if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased )  {
			// This Init runs before ResetActionTimers, which then marks an action as taken on the
			// freshly initialised tracker.
			mTurnTracker.Init( MonoSingleton<LevelData>.Instance.GetSpawnTimer(mCurrentWave), 0.0f );
		}
		ResetActionTimers();

		if (MonoSingleton<LevelData>.Instance.mSpawnMethod == Game.SpawnRate.Waves && zone != null) {
			zone.OnNextWaveStarted();
		}
	}

	public void ResetActionTimers() {
		if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased )  {
			mTurnTracker.MarkHasTakenAction();
		} else if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.EachSec ) {
			// A non-positive spawn timer skips the expiry duration and only resets the timer.
			if ( MonoSingleton<LevelData>.Instance.GetSpawnTimer(mCurrentWave) > 0) {
				mTimer.SetExpireDuration( MonoSingleton<LevelData>.Instance.GetSpawnTimer(mCurrentWave) );
			} else {
				// Trigger immediately.
				mTimer.ResetTimer();
			}
		}
	}


	public void AwardActionPoint(bool GiveFullAward=false) {
		if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased )  {
			mTurnTracker.AwardActionPoint(GiveFullAward);
		}
	}
	public bool CanSpawnEnemy(int enemiesAliveCount, int enemiesKilledCount) {
		// Waves cycle. Don't over-spawn.
		if (MonoSingleton<LevelData>.Instance.mSpawnMethod == Game.SpawnRate.Waves) {
			// Once the wave has placed all its enemies, spawning stays blocked until kills reach
			// the wave total; with a total of 10, 9 kills returns false and 10 kills ends the wave
			// here, starting the cooldown as a side effect of this check.
			if ( WaveHasFinshedSpawning() ) {
				if ( enemiesKilledCount < MonoSingleton<LevelData>.Instance.GetWaveCountTotal(mCurrentWave) )
					return false;
				else
					MarkWaveHasEnded();
			}

			// After the last wave this state is never left, so wave mode stops spawning; an ended
			// wave with more to come falls through to the checks below, which now measure the
			// cooldown set by MarkWaveHasEnded.
			if ( WaveHasEnded() && !CanStartNextWave() )
				return false;
		}

		// CollectKills uses LevelGoal.mNumberOfKills as a spawn cap, preventing extra enemies from spawning off-screen.
		if ( MonoSingleton<LevelData>.Instance.IsGameGoalType(Game.GoalType.CollectKills) &&
			 enemiesAliveCount >= GameControl.Objectives().GetKillsRemaining()
		) {
			return false;
		} else if (enemiesAliveCount < MonoSingleton<LevelData>.Instance.mMaxZombiesPerZone) {

			// Play modes other than these two fall through to false.
			if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased )  {
				return mTurnTracker.CanTakeAction();
			} else if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.EachSec ) {
				return mTimer.IsTimerOn() && mTimer.IsTimerExpired();
			}
		}

		return false;
	}
	public void SpawnEnemy(BoardZone zone, int enemiesAliveCount, int enemiesKilledCount, GridTile specificLocation = null)
	{	// start the next wave (erases the wave that has just ended)
		if (MonoSingleton<LevelData>.Instance.mSpawnMethod == Game.SpawnRate.Waves && WaveHasEnded()) {
			MarkNextWaveHasStarted();
			zone.OnNextWaveStarted();
		}

		// Zombies per spawn.
		for (int spawnLimit = enemiesAliveCount + GetCountPerSpawn(), i = enemiesAliveCount;
			 i < spawnLimit && i < MonoSingleton<LevelData>.Instance.mMaxZombiesPerZone;
			 ++i)
		{
			// The loop is capped both by the count per spawn and by mMaxZombiesPerZone; with 3
			// alive, a count of 2 and a max of 4, only one spawn is attempted. A null result still
			// uses up an iteration.
			Actor spawnedActor = zone.SpawnActor(Actor.Type.Enemy, specificLocation);
			if (spawnedActor != null) {
				// Needs to happen inside the loop in case we run out of tiles and nothing is spawned.
				mTotalSpawnCount++;

				spawnedActor.OnAppearedFromSpawner();
			}

			if (MonoSingleton<LevelData>.Instance.mSpawnMethod == Game.SpawnRate.Waves
				&& mTotalSpawnCount >= MonoSingleton<LevelData>.Instance.GetWaveCountTotal(mCurrentWave)
			) {
				// Returning here skips the timer reset and the event counter, leaving the wave
				// waiting for kills.
				MarkWaveHasFinshedSpawning();
				return;
			}
	}

		// At the end of spawning, reset turn/timer.
		ResetActionTimers();
		mTotalSpawnEvents++;

		// Buff the count for the next spawning event.
		if ( MonoSingleton<LevelData>.Instance.GetIncCountPerSpawnAfterXSpawns(mCurrentWave) > 0 && mTotalSpawnEvents % MonoSingleton<LevelData>.Instance.GetIncCountPerSpawnAfterXSpawns(mCurrentWave) == 0 ) {
			// The count rises by one on every Nth spawn event, clamped to the wave's range; with
			// N=3, min 1 and max 3, events 3 and 6 give 2 then 3, and it stays at 3.
			mCurrentCountPerSpawn = Mathf.Clamp( ++mCurrentCountPerSpawn,  MonoSingleton<LevelData>.Instance.GetMinCountPerSpawn(mCurrentWave),
															  			   MonoSingleton<LevelData>.Instance.GetMaxCountPerSpawn(mCurrentWave) );
		}
	}


	public int GetCurrentWave() {
		return mCurrentWave;
	}
	public Game.SpawnWaveID GetCurrentWaveID() {
		return (Game.SpawnWaveID) mCurrentWave;
	}

	public int GetCountPerSpawn() {
		return mCurrentCountPerSpawn;
	}
	/// <summary>
	/// Only meaningful in turn-based play, where mTurnTracker is initialised.
	/// </summary>
	public int TurnsTillNextSpawn()  {
		return mTurnTracker.TurnsTillNextAction();
	}


	// Control wave spawn checks.
	bool WaveHasFinshedSpawning() {
		return mStatus == Status.WaitingToStartCooldown;
	}
	bool WaveHasEnded() {
		return mStatus == Status.WaitingToRestartSpawning;
	}
	bool CanStartNextWave() {
		return mCurrentWave < MonoSingleton<LevelData>.Instance.mNumberWaves;
	}

	void MarkWaveHasFinshedSpawning() {
		mStatus = Status.WaitingToStartCooldown;
	}
	void MarkWaveHasEnded() {
		mStatus = Status.WaitingToRestartSpawning;

		if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased )   {
			// The cooldown length comes from the wave that just finished, because mCurrentWave is
			// advanced only later.
			mTurnTracker.Init( MonoSingleton<LevelData>.Instance.GetSpawnTimerWaveCooldown(mCurrentWave), 0.0f );
		} else if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.EachSec ) {
			mTimer.SetExpireDuration( MonoSingleton<LevelData>.Instance.GetSpawnTimerWaveCooldown(mCurrentWave) );
		}
	}
	void MarkNextWaveHasStarted() {
		mStatus = Status.Spawning;
		// Increments the wave, then clamps it to msMaxWaves.
		mCurrentWave = Mathf.Min(++mCurrentWave, LevelData.msMaxWaves);

		if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.TurnBased )  {
			mTurnTracker.Init( MonoSingleton<LevelData>.Instance.GetSpawnTimer(mCurrentWave), 0.0f );
		} else if ( MonoSingleton<LevelData>.Instance.mPlayMode == Game.Flow.EachSec ) {
			if ( MonoSingleton<LevelData>.Instance.GetSpawnTimer(mCurrentWave) > 0) {
				mTimer.SetExpireDuration( MonoSingleton<LevelData>.Instance.GetSpawnTimer(mCurrentWave) );
			} else {
				mTimer.ResetTimer();
			}
		}

		// Clears the counts so the new wave total is compared against spawns from this wave only.
		mTotalSpawnCount = 0;
		mTotalSpawnEvents = 0;
	}
}
