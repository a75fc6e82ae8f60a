// The front end through the host: boot to the title, Play, the options, the back button and the cheat screen.
using LansaLix.Audio;
using LansaLix.FileSystem;
using UnityEngine;
using Xunit;

public class FrontEndTests : World
{
	/// <summary>
	/// Read through AppConfig on every access and never cached, so after Restart it gives the new
	/// run's player data rather than the old one's.
	/// </summary>
	static PlayerData Player { get { return AppConfig.Instance.DataManager.LocalPlayerData; } }
	static ScreenBase Screen { get { return UIController.Instance.CurrentScreen; } }
	/// <summary>
	/// True only when some AudioSource under the music component holds the MatchQuestMenu clip, is
	/// playing and has a volume above zero, so a source that plays at volume 0 counts as silent.
	/// </summary>
	static bool MenuMusicPlaying
	{
		get
		{
			foreach (AudioSource source in AudioMusicComponent.Instance.GetComponentsInChildren<AudioSource>())
				if (source.clip.name == "MatchQuestMenu" && source.isPlaying && source.volume > 0f) return true;
			return false;
		}
	}

	[Fact]
	public void BootReachesTheTitleScreenWithTheMenuMusic()
	{
		Run("frames 60");

		Assert.True(AppConfig.Instance.DataManager.Initialized);
		Assert.Equal("GameControlStateFrontEnd", GameControl.Instance.CurrentStateName());
		Assert.IsType<TitleScreen>(Screen);
		Assert.True(MenuMusicPlaying);
	}

	[Fact]
	public void FirstPlayPicksAnAvatarAndSavesIt()
	{
		// On a first run, Play leads to the avatar choice rather than the map.
		Run("frames 60", "click Button_Play");
		Assert.IsType<ChooseAvatarScreen>(Screen);

		Run("click Button_Male");
		// The choice must outlive Restart: the assertion below reads the player that the next
		// run's boot loads.
		Restart();
		Run("frames 60");
		Assert.Equal(PlayerData.AvatarType.Male, Player.Avatar);
	}

	[Fact]
	public void AnUnreadableSaveIsKeptBesideTheFreshPlayer()
	{
		// A save that is not valid JSON, written before Restart so that the next boot is the one
		// that reads it.
		System.IO.File.WriteAllText(mDataPath + "/LocalPlayer.json", "{ not json");
		Restart();
		Run("frames 60");

		Assert.IsType<TitleScreen>(Screen);
		string kept = mDataPath + "/LocalPlayer.unreadable.json";
		// SpinUntil gives up after 2000 ms without failing, so a copy that never appears shows up
		// as the ReadAllText below throwing.
		System.Threading.SpinWait.SpinUntil(() => System.IO.File.Exists(kept), 2000);
		Assert.Equal("{ not json", System.IO.File.ReadAllText(kept));
	}

	[Fact]
	public void MutedMusicAndDisabledNotificationsHoldOnTheNextRun()
	{
		// Both settings are changed and the options are closed with Cancel, and the test still
		// expects them to hold across Restart.
		Run("frames 60", "click Button_Options", "click Button_MuteMusic", "click Button_Info",
			"click Checkbox_Notifications", "click Button_Cancel");
		Assert.IsType<TitleScreen>(Screen);

		Restart();
		Run("frames 60");
		Assert.True(Player.MuteMusic);
		Assert.True(Player.DisableNotifications);
		Assert.False(MenuMusicPlaying);
	}

	[Fact]
	public void LaterRunsGoToTheMapAndBackGoesToTheTitleThenQuits()
	{
		Run("frames 60");
		Player.Avatar = PlayerData.AvatarType.Female;
		AppConfig.Instance.DataManager.SaveLocalPlayer(true);
		// Restart must not come before the save reaches the file, so this polls the file text for
		// the new avatar for up to 2000 ms.
		System.Threading.SpinWait.SpinUntil(() => System.IO.File.ReadAllText(mDataPath + "/LocalPlayer.json").Contains("Female"), 2000);
		Restart();

		// With an avatar saved, Play now leads to the map, not the avatar choice.
		Run("frames 60", "click Button_Play");
		Assert.IsType<MapScreen>(Screen);
		// Escape steps back from the map to the title without quitting; only a second Escape, on
		// the title, asks the host to quit.
		Run("key Escape");
		Assert.IsType<TitleScreen>(Screen);
		Assert.False(EngineLoop.QuitRequested);
		Run("key Escape");
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void CheatButtonsGiveBuxResetProgressAndCompleteTheTutorials()
	{
		Run("frames 60");
		Player.Avatar = PlayerData.AvatarType.Female;
		// Currency is read before the click, so the check is exactly the tuning bag's medium pack
		// amount added on.
		int bux = Player.Currency;
		Run("click Button_GiveBux");
		Assert.Equal(bux + AppConfig.Instance.DataManager.TuningBag.GetInt("currency_pack_amount_medium"), Player.Currency);

		// After ResetProgress, Play shows the avatar choice again, as on a first run.
		Run("click Button_ResetProgress", "click Button_Play");
		Assert.IsType<ChooseAvatarScreen>(Screen);

		Run("click Button_CompleteTutorials", "level 4");
		Assert.Equal(4, LevelData.Instance.level);
		Assert.False(GameTutorial.Instance.IsActive());
	}
}
