/*
 * Checks daily, event and friend challenges from end to end. The server's GetChallenges,
 * GetFriendChallenges and CompleteFriendChallenge replies are set as JSON before the menu loads,
 * or before the request that reads them. Runs are played on block pieces until the save-me panel
 * appears and is skipped. Results are read from ChallengeManager's stats, the menu strip, the
 * message and reward panels, currency settings and the server posts. Stats are grouped by
 * challenge (DAILY, or an event's id) and keyed by goal plus character, as Key builds them. Start
 * returns the data folder, so a second Start on it shows what persisted.
 */
using System.Linq;
using SelnoRelClient.HugoTrollRace2.Challenge;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
	/// <summary>
	/// End time for events that are still running. Goals ending at 1000 are treated as over: they
	/// get no stats.
	/// </summary>
	const long kFuture = 4102444800000;

	/// <summary>A goal as the server sends it: a daily (pEnd 0) or an event running until pEnd.</summary>
	static string Goal(int pId, string pGoal, int pTarget, string pReward, int pValue, bool pSingleRun = false, string pCharacter = null, long pEnd = 0)
	{
		// pEnd 0 makes a daily goal; any other value makes an event goal. m_Character is left out
		// when null, which lets the goal count every character.
		return "{\"Type\": \"" + (pEnd == 0 ? "SelnorelChallengeDaily" : "SelnorelEventChallenge") + "\", \"m_ChallengeID\": " + pId + ", \"m_ChallengeName\": \"Goal " + pId
			+ "\", \"m_GoalType\": \"" + pGoal + "\", \"m_TargetValue\": " + pTarget + ", \"m_InSingleRun\": " + (pSingleRun ? "true" : "false")
			+ (pCharacter == null ? "" : ", \"m_Character\": \"" + pCharacter + "\"") + ", \"m_StartTime\": 0, \"m_EndTime\": " + pEnd
			+ ", \"m_Reward\": {\"m_RewardType\": \"" + pReward + "\", \"m_RewardValue\": " + pValue + "}}";
	}

	static string Challenges(int pToday, string[] pDaily, params string[] pEvents)
	{
		// pToday indexes DailyChallenges to choose today's goal. For example, Challenges(2, ...)
		// makes the third entry today's goal.
		return "{\"DailyChallengeIndex\": " + pToday + ", \"DailyChallenges\": [" + string.Join(",", pDaily) + "], \"EventChallenges\": [" + string.Join(",", pEvents) + "]}";
	}

	static readonly string[] kOneDaily = { Goal(1, "Score", 100000, "Gems", 5) };

	static string Friend(string pId, string pState, string pName, int pResult, string pBoard)
	{
		// Every friend challenge pays 300 coins. Result is the challenger's value on
		// LeaderboardType.
		return "{\"Identifier\": \"" + pId + "\", \"State\": \"" + pState + "\", \"Challenger\": {\"DisplayName\": \"" + pName + "\"}, \"Result\": " + pResult
			+ ", \"LeaderboardType\": \"" + pBoard + "\", \"Reward\": {\"m_RewardType\": \"Coins\", \"m_RewardValue\": 300}}";
	}

	/// <summary>The game on this data (a new folder for null), with the server's challenges (none for null), up to the main menu.</summary>
	static string Start(string pData, string pChallenges)
	{
		string lData = TestHost.Start(pData);
		// Server data is set before the view loads, so the startup request receives it. Null
		// leaves the server unreachable.
		EngineHost.SetServerData("GetChallenges", pChallenges);
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(180);
		return lData;
	}

	static void OnBlocks()
	{
		GameController.Instance.tutorialComplete = true;
		// Every later run uses only the block piece.
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", "[\"Track/Block\"]");
	}

	/// <summary>A run on blocks to its end (the save-me declined), as Play starts it or pStart does; then the results.</summary>
	static void Run(string pStart = "ManagedButton Play")
	{
		OnBlocks();
		Assert.True(EngineHost.Click(pStart));
		RunToResults();
	}

	static void RunToResults()
	{
		// Waits up to 3000 frames for the save-me panel, then skips it to reach the results.
		for (int i = 0; i < 3000 && !Shown("SaveMe"); i++)
		{
			EngineHost.RunFrames(1);
		}
		Assert.True(EngineHost.Click("ManagedButton SaveMeSkip"));
		EngineHost.RunFrames(5);
	}

	static void ToMainMenu()
	{
		Assert.True(EngineHost.Click("ManagedButton ResultExit"));
		EngineHost.RunFrames(2);
	}

	static bool Shown(string pPanel) { return UI.Instance.GetPanel(pPanel).gameObject.activeSelf; }

	static string Text(string pPath) { return GameObject.Find(pPath).GetComponent<UILabel>().text; }

	static bool Active(string pPath) { return GameObject.Find(pPath) != null; }

	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	/// <summary>
	/// For example, Key("Distance") gives "Distance_" followed by the current character.
	/// </summary>
	static string Key(string pGoal) { return pGoal + "_" + GameController.Instance.CurrentCharacter; }

	static ChallengeStats Stats { get { return ChallengeManager.Instance.Stats; } }

	/// <summary>
	/// The cast gives access to m_IsComplete and m_Reward of an event goal.
	/// </summary>
	static SelnorelChallengeDaily Event(int pIndex) { return (SelnorelChallengeDaily)ChallengeManager.Instance.EventChallenges[pIndex]; }

	[Fact]
	public void TheStripShowsATilePerGoalAndTodaysGoalWithItsTargetAndConditions()
	{
		// The "null" entry is skipped with an error log. Tiles keep their list index in their
		// names: 0, 2 and 3.
		string[] lDaily = { Goal(11, "Coins", 50, "Coins", 100), "null", Goal(12, "Distance", 500, "Gems", 5, true), Goal(13, "Score", 1000, "Skateboards", 2, false, "Ronaldo") };
		Start(null, Challenges(2, lDaily));
		UIGrid lGrid = GameObject.Find("DailyGoals/Grid").GetComponent<UIGrid>();
		Assert.Equal(new[] { "DailyGoal_0", "DailyGoal_2", "DailyGoal_3" }, lGrid.GetChildList().Select(t => t.name));
		Assert.Equal("Collect 50 coins", Text("DailyGoal_0/Goal"));
		Assert.Equal("2 Skateboards", Text("DailyGoal_3/Reward"));
		Assert.Contains("Error: Encountered a null challenge.", EngineHost.Log);
		// Index 2 makes goal 12 today's goal. Its single-run flag shows the condition line and the
		// distance icon.
		Assert.Equal("Run 500m", Text("DailyChallenges/HideForClaim/Goal"));
		Assert.Equal("In a single run", Text("DailyChallenges/HideForClaim/Condition"));
		Assert.True(Active("DailyChallenges/HideForClaim/Distance"));
		// Today's goal is not reached, so no claim button is shown.
		Assert.False(Active("ManagedButton Claim Daily"));
	}

	[Fact]
	public void ARunCountsItsStatsForTheDayAndTheRunningEventsAndARestartKeepsThem()
	{
		// Event 21 runs until kFuture and collects stats. Event 22 ended at 1000, so its keys read
		// -1.
		string lChallenges = Challenges(0, kOneDaily, Goal(21, "Coins", 500, "Coins", 250, pEnd: kFuture), Goal(22, "Coins", 1, "Gems", 50, pEnd: 1000));
		string lData = Start(null, lChallenges);
		Run();
		int lDistance = UI.Instance.m_Distance;
		Assert.True(lDistance > 0);
		Assert.Equal(lDistance, Stats.GetStatsValue("DAILY", Key("Distance")));
		Assert.Equal(UI.Instance.m_Score, Stats.GetStatsValue("21", Key("Score")));
		Assert.Equal(-1, Stats.GetTotalStatValueForKeysContaining("22", "Distance"));
		// The saved stats are logged as a STATS CACHE warning that includes event 21's entry.
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Warning: STATS CACHE:") && l.Contains("\"21\":{"));

		Start(lData, lChallenges);
		Assert.Equal(lDistance, Stats.GetStatsValue("DAILY", Key("Distance")));
		Assert.Equal(lDistance, Stats.GetStatsValue("21", Key("Distance")));
	}

	[Fact]
	public void ReachedEventsShowTheirRewardsAfterTheRunAndPayThemOnce()
	{
		// Only goal 31, one metre, can be reached in the first run.
		string lChallenges = Challenges(0, kOneDaily, Goal(31, "Distance", 1, "Coins", 100, pEnd: kFuture),
			Goal(32, "Distance", 100000, "Coins", 150, pEnd: kFuture), Goal(33, "Score", 100000, "Gems", 50, pEnd: kFuture));
		string lData = Start(null, lChallenges);
		Run();
		int lCoins = Setting("Currency_Coins");
		Assert.Equal("1 goal reached!", Text("ManagedLabel MessageText"));
		Assert.True(EngineHost.Click("ManagedButton MessageOk"));
		EngineHost.RunFrames(2);
		Assert.True(Shown("Reward"));
		Assert.Equal("Goal 31", Text("RewardTile_0/Name"));
		Assert.Equal("Run 1m", Text("RewardTile_0/Summary"));
		Assert.Equal("100", Text("ManagedLabel RewardTotal Coins"));
		// The total is paid when the reward panel opens, before Claim is clicked.
		Assert.Equal(lCoins + 100, Setting("Currency_Coins"));
		Assert.True(EngineHost.Click("ManagedButton RewardClaim"));
		Assert.False(Shown("Reward"));

		// Two more reached in one run: the plural text and both in the totals; the first is not paid again.
		ToMainMenu();
		// Stats added directly reach goals 32 and 33 at the end of the next run.
		Stats.AddToStats(Key("Distance"), 100000);
		Stats.AddToStats(Key("Score"), 100000);
		Run();
		Assert.Equal("2 goals reached!", Text("ManagedLabel MessageText"));
		lCoins = Setting("Currency_Coins");
		EngineHost.Click("ManagedButton MessageOk");
		EngineHost.RunFrames(2);
		Assert.Equal(new[] { "Goal 32", "Goal 33" }, new[] { Text("RewardTile_0/Name"), Text("RewardTile_1/Name") });
		// The totals list each currency: 150 coins and 50 gems, with 0 boards and 0 boosts.
		Assert.Equal(new[] { "150", "50", "0", "0" }, new[] { "Coins", "Gems", "Boards", "Boosts" }.Select(t => Text("ManagedLabel RewardTotal " + t)));
		Assert.Equal(lCoins + 150, Setting("Currency_Coins"));
		Assert.Equal(50, Setting("Currency_Gems"));

		Start(lData, lChallenges);
		Assert.Equal(lCoins + 150, Setting("Currency_Coins"));
		// After a restart, goal 31 is still complete and its reward collected. A run that reaches
		// nothing new shows no message.
		Assert.True(Event(0).m_IsComplete && Event(0).m_Reward.m_IsCollected);
		Run();
		Assert.False(Shown("Message"));
	}

	[Fact]
	public void TodaysReachedGoalWaitsForItsClaimWhichPaysOnceAndIsKept()
	{
		// Index 1 makes the one-metre goal 52 today's goal. Reaching a daily goal shows no message
		// after the run; the goal waits for its claim on the menu.
		string lChallenges = Challenges(1, new[] { Goal(51, "Distance", 100000, "Gems", 2), Goal(52, "Distance", 1, "Coins", 75) });
		string lData = Start(null, lChallenges);
		Run();
		Assert.False(Shown("Message"));
		int lCoins = Setting("Currency_Coins");
		ToMainMenu();
		// The alert shows a count of 1, and the claim button replaces the goal view.
		Assert.Equal("1", Text("ManagedLabel ChallengeAlert"));
		Assert.Equal("Claim 75 Coins", Text("ManagedLabel DailyChallengeClaim"));
		Assert.False(Active("DailyChallenges/HideForClaim"));

		// Claiming pays 75 coins once, shows a message and marks tile 1 Claimed.
		Assert.True(EngineHost.Click("ManagedButton Claim Daily"));
		Assert.Equal(lCoins + 75, Setting("Currency_Coins"));
		Assert.Equal("Today's goal reward is yours!", Text("ManagedLabel MessageText"));
		Assert.Equal("Claimed", Text("DailyGoal_1/Claimed"));
		Assert.False(Active("ManagedLabel ChallengeAlert"));
		Assert.False(Active("ManagedButton Claim Daily"));

		// The claimed state persists across a restart: no claim button, no alert and no second
		// payment.
		Start(lData, lChallenges);
		Assert.False(Active("ManagedButton Claim Daily"));
		Assert.False(Active("ManagedLabel ChallengeAlert"));
		Assert.True(Active("DailyChallenges/Complete"));
		Assert.True(Active("DailyGoal_1/Claimed"));
		Assert.Equal(lCoins + 75, Setting("Currency_Coins"));
	}

	[Fact]
	public void ARunThatGrindsARailCountsItsGrindForTodaysGrindGoal()
	{
		Start(null, Challenges(0, new[] { Goal(61, "Grind", 10, "Coins", 75) }));
		GameController.Instance.tutorialComplete = true;
		// One rail piece followed by blocks, so the run grinds before hitting a block.
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", "[\"Track/Rail\", \"Track/Block\"]");
		Assert.True(EngineHost.Click("ManagedButton Play"));
		RunToResults();
		// The grind counted from the rail lands between 15 and 20, above the target of 10.
		Assert.InRange(Stats.GetStatsValue("DAILY", Key("Grind")), 15, 20);
		ToMainMenu();
		Assert.Equal("Claim 75 Coins", Text("ManagedLabel DailyChallengeClaim"));
	}

	[Fact]
	public void AFriendChallengeIsPlayedFromItsRowAndAWinPaysSharesTheGloatAndIsPosted()
	{
		// fc-3 is already Complete and gets no tile, so only two rows show.
		string lFriends = "{\"Challenges\": [" + Friend("fc-1", "Waiting", "Anna", 1, "BestDistance") + "," + Friend("fc-2", "Waiting", "Ben", 5000, "BestScore") + ","
			+ Friend("fc-3", "Complete", "Cleo", 40, "BestCoins") + "]}";
		Start(null, Challenges(0, kOneDaily));
		// Before the login, the friend row shows Offline.
		Assert.True(Active("FriendChallenges/Offline"));
		EngineHost.SetServerData("GetFriendChallenges", lFriends);
		EngineHost.SetServerData("CompleteFriendChallenge", "{}");
		FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);
		// After logging in, hiding and showing the menu requests the friend challenges again.
		UI.Instance.DisplayPanel("MainMenu", false);
		UI.Instance.DisplayPanel("MainMenu", true);
		EngineHost.RunFrames(2);
		Assert.Equal(new[] { "EventTile_0", "EventTile_1" }, GameObject.Find("FriendChallenges/Grid").GetComponent<UIGrid>().GetChildList().Select(t => t.name));
		Assert.Equal("Ben", Text("EventTile_1/Sprite Background/Label Name"));
		Assert.Equal("5000", Text("EventTile_1/Sprite Background/Label Value"));
		// A BestScore board shows the score icon, not the distance icon.
		Assert.True(Active("EventTile_1/Sprite Background/Score"));
		Assert.False(Active("EventTile_1/Sprite Background/Distance"));

		// Playing from the first row's button makes that row the active friend challenge.
		Run("EventTile_0/Sprite Background/Button Challenge");
		Assert.Equal("Anna", ChallengeManager.Instance.ActiveFriendChallenge.Challenger.DisplayName);
		EngineHost.Click("ManagedButton MessageOk");
		EngineHost.RunFrames(2);
		Assert.Equal("Anna", Text("RewardTile_0/Name"));
		Assert.True(EngineHost.Click("RewardTile_0/Share"));
		// Share posts the gloat to the feed once, then hides its button.
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Log: [Facebook] feed post") && l.Contains("I just beat Anna's challenge!"));
		Assert.False(Active("RewardTile_0/Share"));
		EngineHost.Click("ManagedButton RewardClaim");
		// Claim posts the challenge id with the run's distance, since that board is BestDistance.
		// The active challenge is then cleared.
		Assert.Equal("CompleteFriendChallenge fc-1 " + UI.Instance.m_Distance, EngineHost.ServerPosts.Single());
		Assert.Null(ChallengeManager.Instance.ActiveFriendChallenge);
	}

	[Fact]
	public void ALostFriendChallengeIsPostedWithNoRewardAtItsRunsEndWithoutTheDailyGoals()
	{
		Start(null, null);
		EngineHost.SetServerData("GetFriendChallenges", "{\"Challenges\": [" + Friend("fc-9", "Waiting", "Dan", 100000, "BestScore") + "]}");
		EngineHost.SetServerData("CompleteFriendChallenge", "{}");
		OnBlocks();
		// The first friend challenge is attempted as soon as the list arrives, which starts its
		// run.
		ChallengeManager.Instance.RequestFriendChallenges(l => ChallengeManager.Instance.AttemptFriendChallenge(l[0]));
		RunToResults();
		Assert.False(Shown("Message"));
		// A lost challenge is still posted, with the run's score for a BestScore board.
		Assert.Equal("CompleteFriendChallenge fc-9 " + UI.Instance.m_Score, EngineHost.ServerPosts.Single());

		// The goals arrive later; an ordinary run is not credited with the challenge.
		ToMainMenu();
		EngineHost.SetServerData("GetChallenges", Challenges(0, kOneDaily));
		// The request passes a null callback. The next ordinary run adds no post, so only the
		// earlier one remains.
		ChallengeManager.Instance.RequestDailyChallenges(null);
		Run();
		Assert.Single(EngineHost.ServerPosts);
	}

	[Fact]
	public void WithoutServerDataTheStripStaysEmptyARunCountsNothingAndFriendsStayLoading()
	{
		Start(null, null);
		Assert.Contains("Warning: [ChallengeManager] No challenges: The server cannot be reached", EngineHost.Log);
		Assert.Empty(GameObject.Find("DailyGoals/Grid").GetComponent<UIGrid>().GetChildList());
		Run();
		// Without challenges, Stats stays null and nothing is cached, even after a run.
		Assert.Null(ChallengeManager.Instance.Stats);
		Assert.DoesNotContain(EngineHost.Log, l => l.Contains("STATS CACHE"));
		ToMainMenu();

		// The friend request fails, so the row stays on Loading.
		FacebookLoginManager.Singleton.Login(GameController.Instance.fuzzNetter);
		UI.Instance.DisplayPanel("MainMenu", false);
		UI.Instance.DisplayPanel("MainMenu", true);
		Assert.Contains("Warning: [ChallengeManager] No friend challenges: The server cannot be reached", EngineHost.Log);
		Assert.True(Active("FriendChallenges/Loading"));

		// An empty list shows NoChallenges and hides Loading.
		EngineHost.SetServerData("GetFriendChallenges", "{\"Challenges\": []}");
		UI.Instance.DisplayPanel("MainMenu", false);
		UI.Instance.DisplayPanel("MainMenu", true);
		Assert.True(Active("FriendChallenges/NoChallenges"));
		Assert.False(Active("FriendChallenges/Loading"));
	}

	[Fact]
	public void AGoalForOneCharacterCountsOnlyItsStatsWhileAnyCharacterSumsThemAll()
	{
		// Goal 61 has no character, so it sums every character's coins: 30 + 30 = 60, reaching 50.
		// Goal 62 counts only its own character: 30, then 50 after 20 more.
		Start(null, Challenges(0, kOneDaily, Goal(61, "Coins", 50, "Coins", 1, pEnd: kFuture), Goal(62, "Coins", 50, "Coins", 1, false, "Ronaldo", kFuture)));
		Stats.AddToStats("Coins_" + GameController.Character.Hugo, 30);
		Stats.AddToStats("Coins_" + GameController.Character.Ronaldo, 30);
		ChallengeManager.Instance.CheckStatsForRewards();
		Assert.True(Event(0).m_IsComplete);
		Assert.False(Event(1).m_IsComplete);
		Stats.AddToStats("Coins_" + GameController.Character.Ronaldo, 20);
		ChallengeManager.Instance.CheckStatsForRewards();
		Assert.True(Event(1).m_IsComplete);
	}

	[Fact]
	public void ASingleRunGoalCountsOnlyTheRunsOwnValueForItsCharacter()
	{
		// Single-run goals compare the run's own m_Distance, not the 1000 in stats: 99 misses 100
		// and 100 reaches it. Goal 72 stays incomplete because the current character is not its
		// own.
		Start(null, Challenges(0, kOneDaily, Goal(71, "Distance", 100, "Coins", 1, true, null, kFuture), Goal(72, "Distance", 100, "Coins", 1, true, "Ronaldo", kFuture)));
		GameController.Instance.CurrentCharacter = GameController.Character.Hugo;
		Stats.AddToStats(Key("Distance"), 1000);
		UI.Instance.m_Distance = 99;
		ChallengeManager.Instance.CheckStatsForRewards();
		Assert.False(Event(0).m_IsComplete);
		UI.Instance.m_Distance = 100;
		ChallengeManager.Instance.CheckStatsForRewards();
		Assert.True(Event(0).m_IsComplete);
		Assert.False(Event(1).m_IsComplete);
	}

	[Fact]
	public void ANewDaysChallengeStartsTheDailyStatsAfreshAndSavesThat()
	{
		// Daily stats are kept while the index stays 0 and cleared when it becomes 1, while event
		// 83's stats carry over. The clearing is saved, so a later start still reads -1.
		string[] lDaily = { Goal(81, "Coins", 500, "Coins", 1), Goal(82, "Coins", 500, "Coins", 1) };
		string lData = Start(null, Challenges(0, lDaily, Goal(83, "Coins", 500, "Coins", 1, pEnd: kFuture)));
		Stats.AddToStats("Coins_Hugo", 30);
		Start(lData, Challenges(0, lDaily, Goal(83, "Coins", 500, "Coins", 1, pEnd: kFuture)));
		Assert.Equal(30, Stats.GetStatsValue("DAILY", "Coins_Hugo"));

		Start(lData, Challenges(1, lDaily, Goal(83, "Coins", 500, "Coins", 1, pEnd: kFuture)));
		Assert.Equal(-1, Stats.GetStatsValue("DAILY", "Coins_Hugo"));
		Assert.Equal(30, Stats.GetStatsValue("83", "Coins_Hugo"));
		Start(lData, Challenges(1, lDaily));
		Assert.Equal(-1, Stats.GetStatsValue("DAILY", "Coins_Hugo"));
	}

	[Fact]
	public void ARewardIsCreditedByTypeEvenWhenTheCallerMarkedItCollectedFirst()
	{
		Start(null, Challenges(0, kOneDaily));
		// A reward marked collected beforehand is still credited. Skateboards go to
		// Boost_Skateboard and Boosts to Boost_StartBoost.
		SelnorelChallengeReward lReward = new SelnorelChallengeReward { m_RewardType = "Skateboards", m_RewardValue = 3, m_IsCollected = true };
		ChallengeManager.Instance.CollectReward(lReward);
		ChallengeManager.Instance.CollectReward(new SelnorelChallengeReward { m_RewardType = "Boosts", m_RewardValue = 2 });
		Assert.Equal(3, Setting("Boost_Skateboard"));
		Assert.Equal(2, Setting("Boost_StartBoost"));
	}
}
