/*
 * Ends a level after a win or a loss. On a loss it opens a continue popup whose callbacks either
 * resume play or record the loss and offer a retry; resuming may first wait for a continue
 * sequence that OnStateUpdate polls. On a win it records completion, grants the three-star reward,
 * saves, and opens the win dialog, whose callback restarts, goes to an outro cutscene or quits.
 * Leaving through restart or continue keeps the board and music; any other exit stops music and
 * tears the board down.
 */
using UnityEngine;
using LansaLix.FileSystem;
using LansaLix.AdNetwork;
using LansaLix.Audio;
using LansaLix;

public class GameControlStateGameOver : GameControlStateBase
{
	/// <summary>
	/// Only the hero-retreat continue path leaves WaitingOnUI, and only while its continue sequence
	/// runs.
	/// </summary>
	protected enum eStatus
	{
		WaitingOnUI,
		WaitingOnContinueFromLossSequence,
	}
	
	protected GameControlStateGameOver.eStatus mStatus;
	
	private int mInterstitialRetryCounter = 0;

	public GameControlStateGameOver()
		: base()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		mStatus = eStatus.WaitingOnUI;

		GameControl.GameTutorial().FinishTutorial();
		
		// Input stays locked until BroadcastRestart unlocks it.
		GameControl.Board().LockInput(true);
		
		int finalScore = GameControl.Score().CurrentScore();
		// Read before the win branch calls CompletedLevel, so the analytics value reflects the
		// player's record as it was on entry.
		int lossesBeforeCompletion = AppConfig.Instance.DataManager.LocalPlayerData.GetLevelLossesBeforeCompletion(LevelData.Instance.level);
			
		bool firstCompletion = false;
		if ( eventID == LbEventID.CtrlGameLose )
		{
			// Computed once and passed to whichever popup opens, deciding whether continuing is
			// offered.
			bool allowContinue = GameControl.Objectives().ContinueFromLossPossible();
			
			// A hero-retreat loss uses a fixed message and its own callbacks. These wait for a
			// continue sequence, or play a death sequence, before the usual wrap-up.
			if ( GameControl.Objectives().lossConditionHeroRetreated )
			{
				string message = Localization.Get("TXTID_LOSE_HEROCONTINUE");
				UIController.Instance.GetWidget<ContinuePopup>().ShowPopup( message, allowContinue, OnContinueFromLossHeroRetreat, OnWrapupFromLossHeroRetreat, false );
			}
			else
			{
				string message = GameControl.Objectives().lossText;
				UIController.Instance.GetWidget<ContinuePopup>().ShowPopup( message, allowContinue, OnContinueFromLoss, OnWrapupFromLoss, true  );
			}
		}
		else if ( eventID == LbEventID.CtrlGameWin )
		{
			int levelIndex = LevelData.Instance.level;				
			// The return value marks a first completion, which gates the social log and is sent to
			// analytics.
			firstCompletion = AppConfig.Instance.DataManager.LocalPlayerData.CompletedLevel( levelIndex, finalScore );
			if (GameControl.Objectives().earnedThreeStarsThisPlaythrough)
			{
				int reward = AppConfig.Instance.DataManager.TuningBag.GetInt("currency_three_star_reward");
				AppConfig.Instance.DataManager.LocalPlayerData.AddCurrency(reward);
			}
			
			// Saved after both the completion and any currency reward are recorded, so one save
			// covers both.
			AppConfig.Instance.DataManager.SaveLocalPlayer();
			
			// Only log first-completions to social
			//
			if ( firstCompletion )
			{
				AppConfig.Instance.DataManager.SocialManager.LogAchievedLevel( levelIndex );
			}
			
			AudioMusicComponent.Instance.Stop();
			AppConfig.Instance.AudioSystem.Play("LevelWon");
			
			ShowWinDialog( levelIndex, finalScore );
			
			LevelDigestData digestData = AppConfig.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(levelIndex);
			if (digestData != null && digestData.FacebookObjectID != null && digestData.FacebookObjectID != "0")
			{
			}

			
			if ( GameControl.Objectives().HasEpicTreasureBeenCollectedThisLevel &&
				 AppConfig.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex == LevelData.Instance.level &&
				 firstCompletion &&
				 LevelData.Instance.FacebookEpicTreasureOpenGraphId != string.Empty )
			{
			}
		}
		
		// Logged on every entry. MovesLeft comes from miParam0, which the end-play state sets to
		// the moves remaining, and falls back to 0 when no data was sent.
		AppConfig.Instance.Analytics.LogEvent("Level_End", new System.Collections.Generic.Dictionary<string, object>() {
			{ "Level_Number", LevelData.Instance.level.ToString() },
			{ "Result", eventID == LbEventID.CtrlGameWin ? "Win" : "Lose" },
			{ "Score", finalScore.ToString() },
			{ "Stars", GameControl.Objectives().GetStarsEarned(finalScore).ToString() },
			{ "LossesBeforeCompletion", lossesBeforeCompletion.ToString() },
			{ "FirstCompletion", firstCompletion.ToString() },
			{ "MovesLeft", data != null ? data.miParam0.ToString() : "0" }
		});
	}
	
	public override void OnStateUpdate()
	{
		// Polls only during the hero-retreat continue wait; in WaitingOnUI the popups' callbacks
		// drive everything.
		switch (mStatus)
		{
		case eStatus.WaitingOnContinueFromLossSequence:
			if (GameControl.Objectives().ContinueFromLossSequenceFinished() )
			{
				OnContinueFromLossHeroRetreatEnd();
			}
			break;
		}
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
		// -2 restores the system sleep setting after the end-play state set -1.
		Screen.sleepTimeout = -2;//default
		
		// Restart and continue reuse the loaded board, so only other exits stop the music and
		// deinitialize it.
		if ( eventID != LbEventID.CtrlRestartPlay && eventID != LbEventID.CtrlContinuePlay )
		{
			AudioMusicComponent.Instance.Stop();
			GameControl.Board().DeinitForLevel();
		}
	}
	
	#region Ads
	
	private bool IsTimeForInterstitialAdOnRetry()
	{
		return false;
	}
	
	private bool IsTimeForInterstitialAdOnQuit()
	{
		return false;
	}
	
	#endregion
	
	/// <summary>
	/// Broadcasts the restart to listeners and queues it for this state machine's own transition,
	/// then unlocks the input that OnStateEnter locked.
	/// </summary>
	private void BroadcastRestart() {
		LbEventSys.Instance.Broadcast(LbEventID.CtrlRestartPlay);
		QueueInternalEvent(LbEventID.CtrlRestartPlay, null);
		GameControl.Board().LockInput(false);
	}
	
	private void ShowWinDialog(int levelIndex, int score)
	{
		UIController.Instance.GetWidget<LevelWinPopup>().ShowPopup (levelIndex, 
			GameControl.Objectives().GetStarsEarned(score),
			score, 
			(retry) => {
				// The flag is true for retry. Otherwise the level is left through the outro
				// cutscene when one is set, or else by quitting.
				if (retry == true) {

					if (IsTimeForInterstitialAdOnRetry())
					{
						// Both volume groups are silenced while the interstitial plays. The ready
						// callback restores only the groups the player has not muted, then runs
						// the restart.
						AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.SoundEffect, 0);
						AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.Music, 0);

						AppConfig.Instance.AdManager.InitiaiteInterstitialAd(AdNetService.AdNetLocation.EndOfLevel).Ready((IAsyncToken<bool> result) =>
						{
							if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteSfx)
							{
								AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.SoundEffect, 1);
							}
							if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteMusic)
							{
								AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.Music, 1);
							}

							BroadcastRestart();
						});
					}
					else
					{
						BroadcastRestart();
					}
				} 
				else if (LevelData.Instance.mOutroStoryCutsceneIndex > 0)
				{
					// The cutscene index goes in miParam1, where the cutscene state reads it.
					// miParam0 is left unset, and when it is 0 the cutscene state quits after the
					// cutscene.
					UIController.Instance.LoadScreenVisible = true;
					QueueInternalEvent(LbEventID.CtrlGotoCutscene, new LbEventData() { miParam1 = LevelData.Instance.mOutroStoryCutsceneIndex } );
				}
				else if (IsTimeForInterstitialAdOnQuit())
				{
					AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.SoundEffect, 0);
					AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.Music, 0);

					AppConfig.Instance.AdManager.InitiaiteInterstitialAd(AdNetService.AdNetLocation.EndOfLevel).Ready((IAsyncToken<bool> result) =>
					{
						if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteSfx)
						{
							AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.SoundEffect, 1);
						}
						if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteMusic)
						{
							AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.Music, 1);
						}

						LbEventSys.Instance.Broadcast(LbEventID.CtrlQuit, new LbEventData() { miParam0 = LevelData.Instance.level+1 } );
					});
				}
				else
				{
					// Quits with miParam0 set to the next level number, the same value the
					// cutscene state sends when it quits.
					LbEventSys.Instance.Broadcast(LbEventID.CtrlQuit, new LbEventData() { miParam0 = LevelData.Instance.level+1 } );
				}
			});
	}
	
	/// <summary>
	/// Resumes play only when the objectives accept a continue. If BeginContinueFromLossSequence
	/// returns false, no event is sent and the state stays here.
	/// </summary>
	private void OnContinueFromLoss()
	{
		// from the loss popup...
		if (GameControl.Objectives().BeginContinueFromLossSequence())
		{
			LbEventSys.Instance.Broadcast(LbEventID.CtrlContinuePlay);
			QueueInternalEvent(LbEventID.CtrlContinuePlay, null);
		}
	}
	
	private void OnContinueFromLossHeroRetreat()
	{
		// When a continue sequence starts, OnStateUpdate polls it and finishes the continue once
		// it ends; otherwise the continue finishes at once.
		if (GameControl.Objectives().BeginContinueFromLossSequence())
		{
			mStatus = eStatus.WaitingOnContinueFromLossSequence;
		}
		else
		{
			OnContinueFromLossHeroRetreatEnd();
		}
	}
	
	/// <summary>
	/// Shared end of both hero-retreat continue paths. The status is reset first so OnStateUpdate
	/// stops calling this every frame.
	/// </summary>
	private void OnContinueFromLossHeroRetreatEnd()
	{
		mStatus = eStatus.WaitingOnUI;

		// note: no change in moves...
		LbEventSys.Instance.Broadcast(LbEventID.CtrlContinuePlay);
		QueueInternalEvent(LbEventID.CtrlContinuePlay, null);
	}
	
	private void OnWrapupFromLoss()
	{
		AudioMusicComponent.Instance.Stop();
		// The loss is recorded and saved only on this wrap-up path, not when the player continues.
		AppConfig.Instance.DataManager.LocalPlayerData.LoseLevel(LevelData.Instance.level);
		AppConfig.Instance.DataManager.SaveLocalPlayer();
		
		// Show the level-lost window here, and jump into the game when the window closes
		//
		UIController.Instance.GetWidget<LevelLosePopup>().ShowPopup(LevelData.Instance.level, GameControl.Score().CurrentScore(), OnRetryLevel);
	}
	
	private void OnWrapupFromLossHeroRetreat()
	{
		AudioMusicComponent.Instance.Stop();
		// Plays the hud's death sequence on the UI controller, then runs the normal loss wrap-up
		// when it finishes.
		UIController.Instance.StartCoroutine(UIController.Instance.GetHud<InGameHud>().DiedToEnemiesSequence(OnWrapupFromLoss));
	}
	
	private void OnRetryLevel()
	{
		// reset and prepare the tutorial for the beginning of the level if the level needs it.
		// this resets any "active" tutorial as well.
		GameControl.GameTutorial().ResetTutorialManager();
		// The level's first tutorial is prepared again only if the level has one and the player
		// has not completed it.
		if (LevelData.Instance.mbHasTutorial && !GameControl.GameTutorial().HasCompletedTutorial(LevelData.Instance.level, LevelData.Instance.mTutorialStringId1))
		{
			GameControl.GameTutorial().PrepareTutorial(LevelData.Instance.mTutorialStringId1);
		}

		if (IsTimeForInterstitialAdOnRetry())
		{
			AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.SoundEffect, 0);
			AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.Music, 0);

			AppConfig.Instance.AdManager.InitiaiteInterstitialAd(AdNetService.AdNetLocation.EndOfLevel).Ready((IAsyncToken<bool> result) =>
			{
				if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteSfx)
				{
					AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.SoundEffect, 1);
				}
				if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteMusic)
				{
					AppConfig.Instance.AudioSystem.SetVolume(VolumeGroup.Music, 1);
				}
				
				BroadcastRestart();
			});
		}
		else
		{
			BroadcastRestart();
		}
	}
}
