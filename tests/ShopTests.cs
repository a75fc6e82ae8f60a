// Currency, shop, offers, continue and lives through the host: the store's answers, spending, tool charges, lives.
using System;
using System.Linq;
using Game;
using LansaLix.FileSystem;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : World
{
	static PlayerData Player { get { return AppConfig.Instance.DataManager.LocalPlayerData; } }

	/// <summary>
	/// True only when the widget's own object and every parent are active, so a popup under a
	/// hidden parent counts as closed.
	/// </summary>
	static bool Open<T>() where T : WidgetBase { return UIController.Instance.GetWidget<T>().gameObject.activeInHierarchy; }

	// A returning player (avatar saved) on the map.
	void ToMap(Action<PlayerData> setUp = null)
	{
		Run("frames 60");
		// With an avatar already saved, Play leads to the map instead of the avatar choice.
		Player.Avatar = PlayerData.AvatarType.Male;
		if (setUp != null) setUp(Player);
		// The save comes before Restart so that the reloaded game starts from the avatar and the
		// setUp values rather than from what was stored earlier.
		AppConfig.Instance.DataManager.SaveLocalPlayer(true);
		Restart();
		Run("frames 60", "click Button_Play");
		// Every test that starts with ToMap stops here unless the map really opened.
		Assert.IsType<MapScreen>(UIController.Instance.CurrentScreen);
	}

	[Fact]
	public void TheStoresUnpaidAnswerShowsTheFailureAndLeavesCurrencyUnchanged()
	{
		ToMap(p => p.Currency = 40);
		Run("click Button_Store");
		string shop = Commands.Show();
		// The small pack's amount and price as the store lists them.
		Assert.Contains("Label_Amount: +300", shop);
		Assert.Contains("Label_Price: $2.99", shop);

		// StandInStore.Pays is false unless a test sets it, so this purchase comes back unpaid.
		Run("click Button_SmallPack");
		Assert.Contains("Label_Title: Purchase Failed", Commands.Show());
		Assert.Equal(40, Player.Currency);
	}

	[Fact]
	public void APaidPurchaseAddsThePackSavesItAndRecordsTheTransaction()
	{
		ToMap();
		// The count is taken before buying, so Skip(transactions) leaves only the transactions
		// this purchase adds.
		int transactions = UnityEngine.Analytics.Analytics.Transactions.Count;
		// Pays is reset in finally, so a failing click still leaves the store unpaid for later
		// tests.
		StandInStore.Pays = true;
		try { Run("click Button_Store", "click Button_MedPack"); }
		finally { StandInStore.Pays = false; }

		Assert.Equal(1100, Player.Currency);
		Assert.Equal("com.lansalix.matchquest.currency_medium", UnityEngine.Analytics.Analytics.Transactions.Skip(transactions).Single().Name);
		// The value is checked again after a restart to prove the purchase was saved and not only
		// held in memory.
		Restart();
		Run("frames 60");
		Assert.Equal(1100, Player.Currency);
	}

	[Fact]
	public void BuyingAToolSpendsThePriceForChargesAndTooLittleOpensTheShop()
	{
		ToMap(p => { p.HighestLevelCompletedIndex = 3; p.Currency = 100; });
		Run("click Button_Level 4", "click Boost1");	// level 4's first boost: the whip
		// With 100 currency and a price of 90, the first purchase is affordable.
		Assert.Contains("Label_PurchaseCost: 90", Commands.Show());

		Run("click Button_Purchase");
		// One purchase gives three charges and costs 90: 100 − 90 = 10.
		Assert.Equal(3, Player.GetToolAmountOwned(ToolType.Melee));
		Assert.Equal(10, Player.Currency);

		// A second try at 90 with only 10 left opens the shop and changes neither the charges nor
		// the currency.
		Run("click Button_PurchaseAccept", "click Boost1", "click Button_Purchase");
		Assert.True(Open<ShopPopup>());
		Assert.Equal(3, Player.GetToolAmountOwned(ToolType.Melee));
		Assert.Equal(10, Player.Currency);
	}

	[Fact]
	public void TheIntroPackOfferOpensWithItsTimerAndAPaidPurchaseGivesThePack()
	{
		ToMap(p => p.HighestLevelCompletedIndex = 5);
		Run("frames 10");
		Assert.True(Open<SpecialOfferTimedPopup>());
		Assert.Contains("Label_Timer: 47:59", Commands.Show());

		StandInStore.Pays = true;
		try { Run("click Button_Buy"); }
		finally { StandInStore.Pays = false; }

		Assert.Equal(3, Player.GetToolAmountOwned(ToolType.MonkeyStorm));
		Assert.Equal(500, Player.Currency);
		// A zero time left means the offer is over, which is why Button_Deal is gone after the
		// confirmation.
		Assert.Equal(TimeSpan.Zero, Player.TimeUntilIntroductoryPackageUnavailable);
		Run("click Button_Confirm");
		Assert.DoesNotContain("Button_Deal", Commands.Show());
	}

	[Fact]
	public void RetryingALostLevelOffersAVideoForAnExtraMove()
	{
		ToMap(p => p.HighestLevelCompletedIndex = 6);
		LbEventSys.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData(1));
		Run("frames 300");
		// With no moves left, the level ends as lost, which leads to Quit and then Retry.
		GameControl.Objectives().SetMovesRemaining(0);
		Run("frames 60", "click Button_Quit", "click Button_Retry", "frames 200");
		Assert.True(Open<LevelStartOfferPopup>());

		Run("click Button_WatchVideo", "frames 30");
		Assert.Equal("GameControlStatePlaying", GameControl.Instance.CurrentStateName());
		// The video gives one move on top of the level's total.
		Assert.Equal(GameControl.Objectives().GetMovesTotal() + 1, GameControl.Objectives().GetMovesRemaining());
	}

	[Fact]
	public void APaidContinueAddsMovesAndPlayGoesOn()
	{
		// Without ToMap the player is new, so Play leads to the avatar choice and then into a
		// level.
		Run("frames 60");
		Player.Currency = 100;
		Run("click Button_Play", "click Button_Male", "frames 60");
		Assert.True(Open<ReminderPopup>());	// the level's goal and limit, before play
		Run("frames 240");
		Assert.Equal("GameControlStatePlaying", GameControl.Instance.CurrentStateName());
		GameControl.Objectives().SetMovesRemaining(0);	// the last move spent
		Run("frames 60");
		Assert.True(Open<ContinuePopup>());
		Assert.Contains("Label_Cost: 90", Commands.Show());

		Run("click Button_Continue", "frames 60");
		Assert.Equal("GameControlStatePlaying", GameControl.Instance.CurrentStateName());
		// The paid continue sets five moves and costs 90: 100 − 90 = 10.
		Assert.Equal(5, GameControl.Objectives().GetMovesRemaining());
		Assert.Equal(10, Player.Currency);
	}

	[Fact]
	public void APaidContinueOnATimedLevelAddsTimeAtTheContinuePrice()
	{
		ToMap(p => { p.HighestLevelCompletedIndex = 2; p.Currency = 100; });
		LbEventSys.Instance.Broadcast(LbEventID.LoadLevel, new LbEventData(3));
		// Frames run until the timed level reaches game over, with 5000 frames as the limit.
		for (int i = 0; i < 5000 && GameControl.Instance.CurrentStateName() != "GameControlStateGameOver"; i++) EngineLoop.Frame();
		Run("frames 30");
		Assert.True(GameControl.Objectives().lossConditionOutOfTime);
		Assert.Contains("Label_Cost: 90", Commands.Show());

		Run("click Button_Continue", "frames 30");
		Assert.Equal("GameControlStatePlaying", GameControl.Instance.CurrentStateName());
		Assert.Equal(10, Player.Currency);
		// The range leaves room for the frames that ran after the continue.
		Assert.InRange(GameControl.Objectives().GetTimeRemaining(), 25f, 31f);
	}

	[Fact]
	public void PlayingWithNoLifeOpensGetMoreLivesAndCurrencyRefillsThem()
	{
		// With no lives, clicking a level opens Get More Lives instead of the level's info.
		ToMap(p => { p.Lives = 0; p.Currency = 100; });
		Run("click Button_Level");
		Assert.True(Open<GetMoreLivesPopup>());
		Assert.False(Open<LevelInfoWidget>());

		Run("click Button_BuyMore", "click Button_Purchase");
		Assert.Equal(PlayerData.MAX_LIVES, Player.Lives);
		Assert.Equal(10, Player.Currency);
	}

	[Fact]
	public void LivesRechargeAfterTheRechargeTimeAndStopAtTheMaximum()
	{
		ToMap(p => p.Lives = 2);
		Run("frames 5");
		Assert.Equal(2, Player.Lives);

		// 75 minutes on (the next life was due 45 minutes ago): a life per 30 minutes, the rest counts toward the next
		Player.NextFreeLifeTimeUtc = DateTime.UtcNow - TimeSpan.FromMinutes(45);
		// The life due 45 minutes ago comes first, and another comes 30 minutes later: 2 + 2 = 4.
		// That leaves 15 minutes counted toward the next life, so about 15 minutes remain. The
		// range allows for the time the frame takes.
		Run("frames 1");
		Assert.Equal(4, Player.Lives);
		Assert.InRange(Player.TimeUntilNextLife, TimeSpan.FromMinutes(14), TimeSpan.FromMinutes(15));

		// hours on: no more than the maximum
		Player.NextFreeLifeTimeUtc = DateTime.UtcNow - TimeSpan.FromHours(5);
		// Five hours would be ten lives at one per 30 minutes, but the count stops at MAX_LIVES.
		Run("frames 1");
		Assert.Equal(PlayerData.MAX_LIVES, Player.Lives);
		Assert.Contains("Label_LivesStatus: Full", Commands.Show());
	}

	// ------------------------------------------------------------------ rules

	[Fact]
	public void SpendCurrencyRefusesMoreThanTheBalance()
	{
		Run("frames 60");
		Player.Currency = 50;
		// Asking for one more than the balance is refused and spends nothing, while spending
		// exactly the balance succeeds and leaves 0.
		Assert.False(Player.SpendCurrency(51));
		Assert.Equal(50, Player.Currency);
		Assert.True(Player.SpendCurrency(50));
		Assert.Equal(0, Player.Currency);
	}

	[Fact]
	public void ToolChargesStopAtTheMaximum()
	{
		// The charges start one below the cap, so a single added charge reaches it.
		ToMap(p => { p.HighestLevelCompletedIndex = 3; p.AddToolCharges(ToolType.Melee, PlayerData.MAX_TOOL_CHARGES - 1); });
		Assert.True(Player.CanAddToolCharge(ToolType.Melee));
		Player.AddToolCharges(ToolType.Melee, 1);
		Assert.False(Player.CanAddToolCharge(ToolType.Melee));

		Run("click Button_Level 4", "click Boost1");	// the whip's boost: no purchase past the cap
		// At the cap, the boost shows a generic popup instead of the purchase popup.
		Assert.False(Open<ToolPurchasePopup>());
		Assert.True(Open<GenericPopupWidget>());
	}
}
