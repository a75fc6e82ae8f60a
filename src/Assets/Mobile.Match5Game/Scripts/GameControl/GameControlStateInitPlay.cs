/*
 * Runs the start-of-level sequence. It logs the play and validates the level data, then a
 * coroutine starts the music and fade and shows the objective reminder. For restarts outside an
 * active tutorial it may also show a bonus-move ad offer before broadcasting CtrlStartPlay. A
 * shared flag, set by each popup's callback, is polled frame by frame to move the coroutine to its
 * next step.
 */
using UnityEngine;
using System.Collections;
using System;
using LansaLix;
using LansaLix.Audio;
using LansaLix.FileSystem;

public class GameControlStateInitPlay : GameControlStateBase
{
	/// <summary>
	/// Cleared before each popup is shown and set by its callback; the coroutine waits one frame
	/// per loop until it turns true.
	/// </summary>
	private bool _nextSequencingStepComplete = false;
	
	/// <summary>
	/// Compared with Time.time and not reset on entry, so after an offer, later entries skip it
	/// until the random cooldown has passed.
	/// </summary>
	private float _nextChanceForAdRewardTimeSeconds = 0f;
	private bool _eligibleForBonusMoveOffer = false;

	public GameControlStateInitPlay()
		: base()
	{
	}

	public override void OnStateEnter(LbEventID eventID, LbEventData data)
	{
		// Only a restart makes the player eligible for the bonus-move offer; other entries skip
		// it.
		_eligibleForBonusMoveOffer = (eventID == LbEventID.CtrlRestartPlay);
		
		AppConfig.Instance.Analytics.LogEvent("Level_Play", new System.Collections.Generic.Dictionary<string, object>() {
			{ "Level_Number", LevelData.Instance.level.ToString() }
		});
		
		LevelData.Instance.OnInitPlayValidateLevelData();
		
		UIController.Instance.StartCoroutine(LevelBeginSequence(eventID));
	}
	
	public override void OnStateUpdate()
	{		
	}
	
	public override void OnStateExit(LbEventID eventID, LbEventData data)
	{
	}
	
	private void ShowObjectiveReminder(LbEventID eventID)
	{
		if (UIController.Instance.CurrentHud != null)
		{
			UIController.Instance.CurrentHud.Hide();
		}
		
		UIController.Instance.GetWidget<ReminderPopup>().
			ShowPopup(UIStringUtil.GetObjectiveReminderText(LevelData.Instance), UIStringUtil.GetObjectiveLimitText(LevelData.Instance),
				() => {
					// When a tutorial starts, CtrlStartPlay is broadcast here. The coroutine then
					// stops on seeing the tutorial active, so the start is not sent twice.
					if (GameControl.GameTutorial().ShouldBeginTutorial())
					{
						GameControl.GameTutorial().BeginTutorial();
						LbEventSys.Instance.Broadcast(LbEventID.CtrlStartPlay);
					}
					else if (eventID != LbEventID.CtrlRestartPlay)
					{
						// The voice line plays only on a first start, not on a restart.
						switch (AppConfig.Instance.DataManager.LocalPlayerData.Avatar)
						{
							case global::LansaLix.FileSystem.PlayerData.AvatarType.Female:
								AppConfig.Instance.AudioSystem.Play("VO_Female_LevelStart");
								break;
							case global::LansaLix.FileSystem.PlayerData.AvatarType.Male:
								AppConfig.Instance.AudioSystem.Play("VO_Male_LevelStart");
								break;
							default:
								// No voice client by default.
								break;
						}
					}
				
					_nextSequencingStepComplete = true;
				});
	}
	
	private void OfferComplete(bool watchedVideo)
	{
		if (watchedVideo)
		{
			// Sets the remaining moves to the level total plus one, for example 21 when the total
			// is 20.
			GameControl.Objectives().SetMovesRemaining(GameControl.Objectives().GetMovesTotal()+1);
			UIController.Instance.GetHud<InGameHud>().ShowPlusOneBonusMoveVfx();
			AppConfig.Instance.Analytics.LogEvent("Monetization_Move_Reward_Ad_Watched");
		}
		else
		{
			AppConfig.Instance.Analytics.LogEvent("Monetization_Move_Reward_Ad_Skipped");
		}
		_nextSequencingStepComplete = true;
	}
	
	private IEnumerator LevelBeginSequence(LbEventID eventID)
	{
		if (!AppConfig.Instance.DataManager.LocalPlayerData.MuteMusic)
		{
			AudioMusicComponent.Instance.Play("MatchQuestDungeon");
		}
		
		UIController.Instance.StartCoroutine(UIController.Instance.FadeLoad(false, 0.3f));
		
		_nextSequencingStepComplete = false;
		
		ShowObjectiveReminder(eventID);
		
		while (!_nextSequencingStepComplete)
		{
			// Yielding a plain value waits one frame.
			yield return false;
		}
		
		if (GameControl.GameTutorial().IsActive())
		{
			yield break;
		}
	
		// The offer needs a restart, an expired cooldown, and a highest completed level strictly
		// above the tuned threshold.
		if (_eligibleForBonusMoveOffer &&
			Time.time >= _nextChanceForAdRewardTimeSeconds && 
			AppConfig.Instance.DataManager.LocalPlayerData.HighestLevelCompletedIndex > AppConfig.Instance.DataManager.TuningBag.GetInt("start_showing_level_start_ad_reward_after_level"))
		{	
			_nextSequencingStepComplete = false;
			
			LevelStartOfferPopup offerPopup = UIController.Instance.GetWidget<LevelStartOfferPopup>();
			offerPopup.SetHideAction(OfferComplete);
			offerPopup.Show();
			while (!_nextSequencingStepComplete)
			{
				yield return false;
			}
			
			// Picks the next cooldown at random between the tuned bounds. With Time.time at 100
			// and bounds of 60 and 120, the next offer can come between 160 and 220 seconds.
			_nextChanceForAdRewardTimeSeconds = Time.time + UnityEngine.Random.Range(AppConfig.Instance.DataManager.TuningBag.GetFloat("level_start_ad_reward_cooldown_min_seconds"), AppConfig.Instance.DataManager.TuningBag.GetFloat("level_start_ad_reward_cooldown_max_seconds"));
		}
	
		LbEventSys.Instance.Broadcast(LbEventID.CtrlStartPlay);
	}
	
}
