// Social login and the remote save, friends' scores, requests, gates, ads and analytics, notifications and an
// intro cutscene, through the host. The sign-in, Parse, ad and notification stand-ins play the outside services;
// each test starts them empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LansaLix.FileSystem;
using Parse;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class SocialTests : World
{
	static PlayerData Player { get { return AppConfig.Instance.DataManager.LocalPlayerData; } }
	static LansaLix.Social.SocialManager Social { get { return AppConfig.Instance.DataManager.SocialManager; } }
	// the id the game gives the "don't forget to play" notification
	static readonly int DontForget = (int)NotificationManager.NotificationType.DontForget + 1;

	public SocialTests()
	{
		FB.Reset();
		ELANNotification.scheduled.Clear();
		ELANNotification.cancelled.Clear();
		Advertisement.Ready = true;
		Advertisement.Result = ShowResult.Finished;
		Advertisement.Shown.Clear();
		UnityEngine.Analytics.Analytics.Events.Clear();
	}

	// The sign-in and Parse answers come back on the thread pool: frames run until the game has taken them in.
	static void Until(Func<bool> done, int maxFrames = 600)
	{
		// The check after the loop fails the test if the frames run out before done holds.
		for (int i = 0; i < maxFrames && !done(); i++) Run("frames 1");
		Assert.True(done());
	}

	static ParseUser RemoteUser(string facebookId)
	{
		// SingleOrDefault gives null until the save has landed and throws if two users share the
		// id.
		return ParseUser.Query.WhereContainedIn("FacebookId", new[] { facebookId }).FindAsync().Result.SingleOrDefault();
	}

	// Logs in from the title and waits for the friends and requests to load.
	static void LogIn()
	{
		Run("click Button_Social");
		Until(() => Social.Loaded);
		// Loaded can be true before the screens have taken the friends and requests in.
		Run("frames 10");
	}

	static string Label(string name)
	{
		// The first active object of that name; null when none is shown.
		return EngineLoop.SceneObjects.Where(go => go.activeInHierarchy && go.name == name).SelectMany(go => go.GetComponents<UILabel>()).Select(l => l.text).FirstOrDefault();
	}

	// A friend who plays the game, with her progress saved on the server.
	static void Friend(string id, string name, int score)
	{
		FB.LocalStore.Friends.Add(new LocalGraph.Friend { Id = id, FirstName = name, LastName = "Lee", Installed = true });
		var user = new ParseUser();
		user["FacebookId"] = id;
		user["HighestLevelCompletedIndex"] = 1;
		user["LevelScores"] = new List<int> { score };
		user["LevelStars"] = new List<int> { 2 };
		user.SaveAsync();
	}

	// A request a friend sent the player: the game's request data as JSON.
	static void Request(string fromId, string type, int data)
	{
		FB.LocalStore.Requests.Add(new LocalGraph.Request { FromId = fromId, Data = "{\"Type\":\"" + type + "\",\"DataInt\":" + data + "}" });
	}

	// The title of a player who picked an avatar on an earlier run (Play goes to the map), with what she did since.
	void AvatarPicked() { AvatarPicked(player => { }); }
	void AvatarPicked(Action<PlayerData> change)
	{
		// The first run picks the avatar; saving and restarting makes the title behave as for a
		// returning player.
		Run("frames 60", "click Button_Play", "click Button_Male");
		change(Player);
		AppConfig.Instance.DataManager.SaveLocalPlayer(true);
		Restart();
		Run("frames 60");
	}

	// The map after the first login's bux announcement (two pages) and the invite to ask friends along.
	static void ToTheMapAfterLogin()
	{
		LogIn();
		// The clicks must match the popups in the order they come: two announcement pages, then
		// the invite declined.
		Run("click Button_Play", "click Button_Confirm", "click Button_Confirm", "click Button_Cancel");
	}

	[Fact]
	public void LoginSavesThePlayerRemotelyAndABetterRemoteCopyMergesIn()
	{
		Run("frames 60", "click Button_Social");
		// The remote save arrives on the thread pool, so frames run until the user row exists.
		Until(() => RemoteUser(FB.LocalUserId) != null);
		Assert.True(Social.IsLoggedIn);
		Assert.Equal(PlayerData.MAX_LIVES, RemoteUser(FB.LocalUserId).Get<int>("Lives"));

		ParseUser remote = RemoteUser(FB.LocalUserId);     // another device got further
		remote["HighestLevelCompletedIndex"] = 2;
		remote["LevelScores"] = new List<int> { 700, 650 };
		remote["LevelStars"] = new List<int> { 3, 3 };
		remote.SaveAsync();
		Restart();
		Run("frames 60");
		// Worked example: the remote copy has completed index 2 against the local 0, so it wins,
		// and level 2's best score is the second list entry, 650.
		Until(() => Player.HighestLevelCompletedIndex == 2);
		Assert.Equal(650, Player.GetBestScoreForLevel(2));
		Until(() => Social.IsLoggedIn);
	}

	[Fact]
	public void AReturningPlayerIsSignedInAtStartUntilSheLogsOut()
	{
		Run("frames 60");
		LogIn();
		// Resetting without logging out keeps what the sign-in service stores on the device, so
		// the restart signs in by itself.
		FB.Reset();   // a new process: the sign-in service's memory is gone, what it keeps on the device stays
		Restart();
		Run("frames 60");
		Until(() => Social.IsLoggedIn);
		Run("click Button_Options", "click Button_Info");
		Assert.Equal("UID: " + FB.LocalUserId, Label("Label_UserID"));

		Run("click Button_SocialLogout");
		Assert.False(Social.IsLoggedIn);
		// After a logout the same reset must not sign the player back in.
		FB.Reset();
		Restart();
		Run("frames 60");
		Assert.False(FB.IsLoggedIn);
		Assert.False(Social.IsLoggedIn);
	}

	[Fact]
	public void ABuildWithoutSocialNetworkLogsInWithTheEditorsParseAccount()
	{
		var editor = new ParseUser { Username = "editor", Password = "secret" };
		editor["HighestLevelCompletedIndex"] = 3;
		// Signed up then logged out, so only the game's own login can bring the account back.
		editor.SignUpAsync();
		ParseUser.LogOut();
		LbBuildConfig.LbBuildConfigDesc config = BuildConfigPuzzleRaiders.Instance;
		// The build config is shared by every test, so the finally puts the default social network
		// back.
		config.currentSocialNet = LbBuildConfig.LbBuildTypes.BuildSocialNet.NONE;
		try
		{
			Restart();
			Run("frames 60");
			Assert.IsType<LansaLix.Social.SocialManagerDummy>(Social);
			LansaLix.Social.SocialController.Instance.EditorParseUsername = "editor";
			LansaLix.Social.SocialController.Instance.EditorParsePassword = "secret";
			Run("click Button_Social");
			Until(() => Player.HighestLevelCompletedIndex == 3);
			Assert.True(Social.IsLoggedIn);
		}
		finally { config.currentSocialNet = LbBuildConfig.LbBuildTypes.BuildSocialNet.DEFAULT; }
	}

	[Fact]
	public void AFriendsScoreListsOnTheLevelsLeaderboard()
	{
		Friend("2", "Ann", 4321);
		AvatarPicked();
		ToTheMapAfterLogin();
		Run("click Button_Level 1");

		Assert.Equal("Ann", Label("Name"));
		// Scores are shown with a thousands separator.
		Assert.Equal("4,321", Label("Score"));
		Assert.Equal("#1", Label("Place"));
	}

	[Fact]
	public void AnAcceptedLifeRequestAddsALife()
	{
		Friend("2", "Ann", 4321);
		Request("2", "GiveExtraLife", 0);
		// Three lives, so the accepted life can show as four.
		AvatarPicked(player => player.Lives = 3);
		ToTheMapAfterLogin();
		Assert.Equal("Ann sent you a life!", Label("Label_Body"));   // the requests open by themselves

		Run("click Button_Request");
		Assert.Equal(4, Player.Lives);
		Assert.Empty(FB.LocalStore.Requests);
	}

	[Fact]
	public void ThreeGateTicketsOpenTheGate()
	{
		foreach (string id in new[] { "2", "3", "4" })
		{
			Friend(id, "Friend" + id, 100);
			Request(id, "GiveGateTicket", 7);
		}
		AvatarPicked(player =>
		{
			player.HighestLevelCompletedIndex = 6;   // at the first gate; the starter pack was offered long ago
			player.IntroductoryPackageWindowUtc = DateTime.UtcNow.AddDays(-3);
		});
		ToTheMapAfterLogin();
		Assert.False(Player.HasMetGateCriteria(7));

		// One click accepts all three tickets; fewer than three must leave gate 7 shut.
		Run("click Button_AcceptAll");
		Assert.True(Player.HasMetGateCriteria(7));
		Assert.Empty(FB.LocalStore.Requests);
	}

	[Fact]
	public void AFinishedRewardedAdGrantsItsReward()
	{
		AvatarPicked();
		Run("click Button_Play", "click Button_FreeCoins");

		Assert.Equal(new[] { "rewardedVideo" }, Advertisement.Shown);
		Assert.Equal(3, Player.Currency);
		Assert.Equal("You earned 3 bux!", Label("Label_Reward"));
		Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Name == "Monetization_Coin_Reward_Ad_Watched");
	}

	[Fact]
	public void ARewardedAdClosedEarlyGrantsNothingAndTheMusicPlaysOn()
	{
		AvatarPicked();
		// The ad result is static and restored in the finally for the tests that follow.
		Advertisement.Result = ShowResult.Skipped;
		try { Run("click Button_Play", "click Button_FreeCoins"); }
		finally { Advertisement.Result = ShowResult.Finished; }

		Assert.Equal(0, Player.Currency);
		Assert.False(LansaLix.Audio.AudioMusicComponent.Instance.Mute);
	}

	[Fact]
	public void ALostLevelWithNotificationsDisabledSchedulesNone()
	{
		AvatarPicked(player =>
		{
			player.Lives = 1;
			player.HighestLevelCompletedIndex = 2;   // level 3 (against the clock) is open
		});
		Assert.Equal(new[] { DontForget }, ELANNotification.scheduled.Select(n => n.ID));   // set on every start

		Run("click Button_Options", "click Button_Info", "click Checkbox_Notifications", "click Button_Cancel");
		Assert.Empty(ELANNotification.scheduled);
		Assert.Contains(DontForget, ELANNotification.cancelled);

		Run("click Button_Play", "click Button_Level 3", "click Button_Play");
		// The timed level needs many frames for its clock to run out.
		Until(() => UIController.Instance.GetWidget<ContinuePopup>().gameObject.activeSelf, 3000);   // out of time
		Run("click Button_Quit");   // "End Game"
		// Losing spent the only life.
		Assert.Equal(0, Player.Lives);
		Assert.Empty(ELANNotification.scheduled);   // not "lives full"
	}

	[Fact]
	public void AnIntroCutscenePlaysBeforeItsLevel()
	{
		AvatarPicked();
		AppConfig.Instance.DataManager.LevelDigest.GetDigestForLevelNumber(1).IntroCutsceneIndex = 2;   // level 7's story, on level 1 (7 is behind a gate)
		var scenes = new List<string>();
		// Subscribed before Play, so the cutscene's scene load is recorded too.
		EngineLoop.SceneLoading += scenes.Add;
		Run("click Button_Play", "click Button_Level", "click Button_Play", "frames 30");
		Assert.Equal("GameControlStateCutscene", GameControl.Instance.CurrentStateName());
		Assert.Equal(new[] { "Cutscene2" }, scenes);
		Assert.Equal("The heroes have pushed the zombies back to the ancient temple.", Label("Label_Text"));

		Run("click Button_Continue", "click Button_Continue");
		Assert.Equal("Grab your tools, heroes. The real adventure starts now!", Label("Label_Text"));
		Run("click Button_Continue");
		Until(() => GameControl.Instance.CurrentStateName() == "GameControlStatePlaying");
		// The cutscene scene loads before the level's own scene.
		Assert.Equal(new[] { "Cutscene2", "Chapter_01" }, scenes);
		Assert.Equal(1, LevelData.Instance.level);
	}
}
