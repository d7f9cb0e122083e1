/*
 * Plays a run that dies on a block, then checks the results page, the magazine covers, the
 * leaderboards, the Facebook login and the stores. Every server reply is staged with
 * SetServerData. Start stages the replies, loads the menu on a block-only track and can log in.
 * Die presses Play and steps until the save-me offer appears, and ToResults skips that offer.
 * Tests make a call fail by setting its reply to null. The tests read back ServerPosts, the log
 * and the saved user settings. Rows turns a grid's active rows into the text of their visible
 * labels.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests
{
	/// <summary>
	/// The friends' scores are not in score order, with the current user's entry in the middle. The
	/// results table sorts them by score.
	/// </summary>
	const string kFriends = "{\"Entries\": [{\"DisplayName\": \"Bob\", \"Score\": 1200}, {\"DisplayName\": \"Me\", \"Score\": 300, \"IsCurrentUser\": true}, {\"DisplayName\": \"Alice\", \"Score\": 5400}]}";
	/// <summary>
	/// Two tiers listed out of RankIndex order; the top run tab shows index 0 first.
	/// </summary>
	const string kRanked = "{\"WeekNumber\": 12, \"CurrentWeekEndTime\": 4102444800000, \"Ranks\": [{\"RankIndex\": 1, \"RankBoundary\": 2000, \"Entries\": [{\"DisplayName\": \"Bob\", \"Score\": 1200}]}, "
		+ "{\"RankIndex\": 0, \"RankBoundary\": 9000, \"Entries\": [{\"DisplayName\": \"Alice\", \"Score\": 5400}]}]}";
	/// <summary>
	/// Three friend race counts, also unsorted; the friends tab sorts them by count, highest first.
	/// </summary>
	const string kRaceCounts = "{\"FriendCounters\": [{\"User\": {\"Identifier\": \"f1\", \"DisplayName\": \"Bob\"}, \"Count\": 4}, "
		+ "{\"User\": {\"Identifier\": \"f2\", \"DisplayName\": \"Alice\"}, \"Count\": 12}, {\"User\": {\"Identifier\": \"f3\", \"DisplayName\": \"Carl\"}, \"Count\": 7}]}";

	/// <summary>
	/// The game up to the main menu with the server's leaderboard data, logged in to Facebook if asked; pOverlay is a
	/// folder of data files put before the shipped ones.
	/// </summary>
	static void Start(bool pLoggedIn, string pOverlay = null)
	{
		TestHost.Start();
		// Set before the view loads, so data files in the overlay folder are read ahead of the
		// shipped ones.
		EngineHost.OverlayPath = pOverlay;
		EngineHost.SetServerData("ConnectFacebook", "{\"DisplayName\": \"Tess\", \"AuthToken\": \"t1\"}");
		EngineHost.SetServerData("SubmitScore", "{}");
		EngineHost.SetServerData("GetFriendLeaderboard", kFriends);
		EngineHost.SetServerData("GetRankedLeaderboard", kRanked);
		EngineHost.SetServerData("GetFriendRaceCounts", kRaceCounts);
		EngineHost.SetServerData("CollectFriendRaceCount", "{}");
		EngineHost.SetServerData("PokeFriend", "{}");
		EngineHost.LoadView("Main");
		// A block-only track, so every run ends in a death.
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", "[\"Track/Block\"]");
		EngineHost.RunFrames(180);
		GameController.Instance.tutorialComplete = true;
		if (pLoggedIn)
		{
			Assert.True(EngineHost.Click("MainMenu/ManagedButton Facebook"));
		}
	}

	/// <summary>A run from the menu's Play to the death on the second block, with the save-me offer up.</summary>
	static void Die()
	{
		Assert.True(EngineHost.Click("ManagedButton Play"));
		// Capped at 3000 frames in case the save-me offer never appears.
		for (int i = 0; i < 3000 && !Shown("SaveMe"); i++)
		{
			EngineHost.RunFrames(1);
		}
		EngineHost.RunFrames(3);
	}

	static void ToResults()
	{
		Die();
		Assert.True(EngineHost.Click("ManagedButton SaveMeSkip"));
		EngineHost.RunFrames(1);
	}

	static bool Shown(string pPanel) { return UI.Instance.GetPanel(pPanel).gameObject.activeSelf; }

	static string Text(string pLabel) { return UI.Instance.GetLabel(pLabel).text; }

	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	static bool Flag(string pKey)
	{
		bool lValue;
		return User.Instance.GetSetting(pKey, out lValue) && lValue;
	}

	static string[] Rows(string pPanel, string pGrid)
	{
		Transform lGrid = UI.Instance.GetPanel(pPanel).transform.FindInChildren(pGrid);
		// Labels that are empty or hidden are dropped, as are rows left empty. A row whose Poke
		// button is hidden therefore reads without Poke.
		return lGrid.Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.Select(t => string.Join(" ", t.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.text != "").Select(l => l.text))).Where(r => r != "").ToArray();
	}

	[Fact]
	public void ARunsEndShowsItsScoreCoverThenTheResultsPostTheRunsThreeValuesAndTheFriendsTable()
	{
		Start(true);
		Die();
		// A new best score shows the score cover with the run's score, alongside the save-me
		// offer.
		Assert.True(Shown("Magazine"));
		Assert.Equal(UI.eMagazineState.Score, UI.Instance.MagazineState);
		Assert.Equal(UI.Instance.m_Score.ToString(), Text("ManagedLabel MagazineNewScore"));
		Assert.True(Shown("SaveMe"));

		Assert.True(EngineHost.Click("ManagedButton SaveMeSkip"));
		EngineHost.RunFrames(1);
		Assert.Equal(GameController.State.Result, GameController.Instance.state);
		Assert.True(Shown("Result"));
		Assert.False(Shown("Magazine"));
		UI lUI = UI.Instance;
		// Skipping the offer posts the score, distance and coins once each, in that order.
		Assert.Equal(new[] { "SubmitScore BestScore " + lUI.m_Score, "SubmitScore BestDistance " + lUI.m_Distance, "SubmitScore BestCoins " + lUI.m_Coins }, EngineHost.ServerPosts);
		Assert.Equal(lUI.m_Score.ToString(), Text("ManagedLabel ResultScore"));
		// The friends table is sorted by score and numbered. The current user's third row takes
		// the me-row colour.
		Assert.Equal(new[] { "1 Alice 5400", "2 Bob 1200", "3 Me 300" }, Rows("Result", "FriendsGrid"));
		Assert.Equal(ResultsPage.Instance.kMeRowColour.BgColor, UI.Instance.GetPanel("Result").transform.FindInChildren("FriendsGrid").GetChild(2).GetComponent<UISprite>().color);
		Assert.Equal(lUI.m_Score, Setting("BestScore"));
		Assert.Equal(1, GameController.Instance.RunCount);
	}

	[Fact]
	public void BestScoreIsReplacedOnlyByAHigherScoreAndALowerRunShowsTheDeathCover()
	{
		Start(false);
		// A saved best of 5000 is kept because the run scores lower, and the generic death cover
		// shows instead. Best distance is still set to the run's distance.
		User.Instance.SetSetting("BestScore", 5000);
		Die();
		Assert.Equal(UI.eMagazineState.Death_Generic, UI.Instance.MagazineState);
		Assert.True(EngineHost.Click("ManagedButton SaveMeSkip"));
		Assert.Equal(5000, Setting("BestScore"));
		Assert.Equal(UI.Instance.m_Distance, Setting("BestDistance"));
	}

	[Fact]
	public void TheDeathCoversCutsceneCapturesThenShowsAHeadlineWithSmokeAndStarsWithinTheCountdown()
	{
		Start(false);
		User.Instance.SetSetting("BestScore", 5000);
		Die();
		Assert.True(Shown("MagazineDeath"));
		// The headline is empty at first. After 150 frames it holds one of the character's four
		// death headlines, the smoke and stars are playing, and the save-me countdown has not
		// reached 0.
		Assert.Equal("", Text("ManagedLabel Headline"));

		EngineHost.RunFrames(150);
		string lName = CharacterManager.Instance.CharacterName;
		Assert.Contains(Text("ManagedLabel Headline"), Enumerable.Range(0, 4).Select(i => LocalisationManager.Instance.GetLocalisation(lName + "HeadlineDeath0" + i)));
		Magazine lMagazine = UI.Instance.GetPanel("Magazine").GetComponent<Magazine>();
		Assert.True(lMagazine.m_DeathSmokeGO.activeSelf);
		Assert.True(lMagazine.m_DeathStarsGO.IsPlaying("Stars_Magazine_Caught_Sequence3"));
		Assert.True(Shown("SaveMe"));
		Assert.NotEqual("0", Text("ManagedLabel SaveMeTime"));
	}

	[Fact]
	public void TheRunIsCreditedOnceWhenTheResultsOpenAgain()
	{
		Start(true);
		ToResults();
		// Opening the results again must not credit the run twice. The run count, the score stat
		// and the three server posts stay as they were.
		int lStatScore = Setting("Stat_Score");
		Assert.Equal(UI.Instance.m_Score, lStatScore);
		UI.Instance.DisplayPanel("Result", false);
		ResultsPage.OpenMenu();
		Assert.Equal(1, GameController.Instance.RunCount);
		Assert.Equal(lStatScore, Setting("Stat_Score"));
		Assert.Equal(3, EngineHost.ServerPosts.Count);
		Assert.True(EngineHost.Click("ManagedButton ResultExit"));
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void TheFacebookUpsellComesEveryFourthVisitWhileNotLoggedIn()
	{
		Start(false);
		// Over eight visits while logged out, the upsell shows only on the fourth. Logging in from
		// it there stops it showing again on the eighth.
		for (int i = 1; i <= 8; i++)
		{
			ResultsPage.OpenMenu();
			Assert.Equal(i == 4, Shown("FacebookUpsell"));
			if (i == 4)
			{
				Assert.True(EngineHost.Click("ManagedButton FacebookUpsellLogin"));
				Assert.True(Flag("FacebookLoggedIn"));
				Assert.True(EngineHost.Click("ManagedButton FacebookUpsellOk"));
			}
			Assert.True(EngineHost.Click("ManagedButton ResultExit"));
		}
	}

	[Fact]
	public void TheFacebookConnectKeepsTheNameAndTokenAndAFailedOneIsHandedBackUnmarked()
	{
		Start(false);
		// With no reply staged the connect fails. The callback receives the error and the
		// logged-in flag stays unset.
		EngineHost.SetServerData("ConnectFacebook", null);
		FuzzNetClient.Facebook.SignIn.ConnectFacebook lFailed = null;
		UI.Instance.MainMenuFacebookCallback(r => lFailed = r);
		Assert.NotNull(lFailed.fuzznetError);
		Assert.False(Flag("FacebookLoggedIn"));

		EngineHost.SetServerData("ConnectFacebook", "{\"DisplayName\": \"Tess\", \"AuthToken\": \"t1\"}");
		int lCompleted = 0;
		// A successful connect raises the completion event once and keeps the token and the
		// display name.
		FacebookLoginManager.Singleton.FacebookLoginComplete += r => lCompleted++;
		Assert.True(EngineHost.Click("MainMenu/ManagedButton Facebook"));
		Assert.Equal(1, lCompleted);
		Assert.Equal("t1", FacebookLoginManager.Singleton.facebookConnectedAuthToken);
		string lName;
		User.Instance.GetSetting("FacebookName", out lName);
		Assert.Equal("Tess", lName);
	}

	[Fact]
	public void TheTopRunTabListsTheTiersInOrderWithTheWeekAndTheCollectButtonFollowsTheStoredWeek()
	{
		Start(true);
		// The stored week 11 is behind the board's week 12, so the collect button shows and the
		// remaining-time label is hidden.
		User.Instance.SetSetting("TopRunWeek", 11);
		ToResults();
		Assert.True(EngineHost.Click("ManagedButton TopRunTab"));
		Assert.Equal("Week 12", Text("ManagedLabel ResultWeekNo"));
		// Tiers are listed by RankIndex, each with its boundary as the tier's best and followed by
		// its entries.
		Assert.Equal(new[] { "Platinum Best 9000", "Alice 5400", "Gold Best 2000", "Bob 1200" }, Rows("Result", "TopRunGrid"));
		Assert.True(ResultsPage.Instance.m_CollectButton.activeSelf);
		Assert.False(UI.Instance.GetLabel("ManagedLabel ResultTopRunRemain").gameObject.activeInHierarchy);

		// With week 12 stored the label shows the days left and the collect button is hidden.
		User.Instance.SetSetting("TopRunWeek", 12);
		UI.Instance.DisplayPanel("Result", false);
		ResultsPage.OpenMenu();
		Assert.True(EngineHost.Click("ManagedButton TopRunTab"));
		Assert.EndsWith("days left", Text("ManagedLabel ResultTopRunRemain"));
		Assert.True(UI.Instance.GetLabel("ManagedLabel ResultTopRunRemain").gameObject.activeInHierarchy);
		Assert.False(ResultsPage.Instance.m_CollectButton.activeSelf);
	}

	[Fact]
	public void TheLeaderboardsOpenOnTopRunAndTheFriendsTabCollectsAndPokesTheRunCounts()
	{
		Start(true);
		User.Instance.SetSetting("Currency_Coins", 100);
		// The leaderboards open on the Top Run title, and each tab button switches the title.
		Assert.True(EngineHost.Click("ManagedButton Leaderboards"));
		Assert.False(Shown("MainMenu"));
		Assert.Equal("Top Run", Text("ManagedLabel LeaderboardsTitle"));
		Assert.True(EngineHost.Click("ManagedButton HighScores"));
		Assert.Equal("High Scores", Text("ManagedLabel LeaderboardsTitle"));
		Assert.True(EngineHost.Click("ManagedButton Friends"));
		Assert.Equal("Friends", Text("ManagedLabel LeaderboardsTitle"));
		Assert.Equal("100", Text("ManagedLabel LeaderboardsCoins"));
		// Friends are sorted by run count, highest first, and each row has a Poke button.
		Assert.Equal(new[] { "1 Alice 12 runs Poke", "2 Carl 7 runs Poke", "3 Bob 4 runs Poke" }, Rows("Leaderboards", "CollectGrid"));

		// While the collect call fails, the coins and the row are unchanged and the connectivity
		// message shows. Once the call succeeds, the coins go from 100 to 350 and that row's count
		// drops to 0.
		EngineHost.SetServerData("CollectFriendRaceCount", null);
		Assert.True(EngineHost.Click("LBEntry_0/Collect"));
		Assert.Equal(100, Setting("Currency_Coins"));
		Assert.Equal("1 Alice 12 runs Poke", Rows("Leaderboards", "CollectGrid")[0]);
		Assert.Equal("Could not reach the server. Check your connection and try again.", Text("ManagedLabel MessageText"));
		Assert.True(EngineHost.Click("ManagedButton MessageOk"));
		EngineHost.SetServerData("CollectFriendRaceCount", "{}");
		Assert.True(EngineHost.Click("LBEntry_0/Collect"));
		Assert.Equal("350", Text("ManagedLabel LeaderboardsCoins"));
		Assert.Equal(350, Setting("Currency_Coins"));
		Assert.Equal("1 Alice 0 runs Poke", Rows("Leaderboards", "CollectGrid")[0]);
		// A poke hides that row's button. The failed second poke is not posted, so only the
		// collect and the first poke appear in the posts, while the poke award reads 0.2.
		Assert.True(EngineHost.Click("LBEntry_1/Poke"));
		Assert.Equal("2 Carl 7 runs", Rows("Leaderboards", "CollectGrid")[1]);
		EngineHost.SetServerData("PokeFriend", null);
		Assert.True(EngineHost.Click("LBEntry_2/Poke"));
		Assert.Equal(0.2f, AwardManager.Instance.awardModels.Single(m => m.data.identifier == "PokeFriends").Progress());
		Assert.Equal(new[] { "CollectFriendRaceCount f2", "PokeFriend f3" }, EngineHost.ServerPosts);
		Assert.True(EngineHost.Click("ManagedButton Invite"));
		Assert.Contains("Log: [Facebook] feed post \"Race me!\": Can you beat my run? Run, jump and grind your way to the top of the leaderboard. http://share.example/", EngineHost.Log);

		// Escape leaves the leaderboards and returns to the main menu.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.True(Shown("MainMenu"));
		Assert.False(Shown("Leaderboards"));
	}

	[Fact]
	public void CollectingLastWeeksTopRunShowsItsMagazineWithThePrizeAndCloseReturns()
	{
		Start(true);
		// Last week's rank 1: collecting stores week 12 and shows the top-run magazine with the
		// week, the score and the Gold prize. It also puts a MedalGold clone under the
		// sub-cutscene camera.
		EngineHost.SetServerData("GetLastWeeksLeaderboardRank", "{\"Rank\": 1, \"WeekNumber\": 11, \"OldScore\": 5400}");
		Assert.True(EngineHost.Click("ManagedButton Leaderboards"));
		Assert.True(EngineHost.Click("Leaderboards/MainPanel/Inner/TopRunTab/SignedIn/TopRunScrollView/TopRunGrid/Collect"));
		EngineHost.RunFrames(3);
		Assert.Equal(12, Setting("TopRunWeek"));
		Assert.True(Shown("MagazineTopRunOverlay"));
		Assert.False(Shown("Leaderboards"));
		Assert.Equal("Top Run Week 11", Text("ManagedLabel TopRunMagWeek"));
		Assert.Equal("5400", Text("ManagedLabel TopRunMagScore"));
		Assert.Equal("You won the Gold prize!", Text("ManagedLabel TopRunMagPrize"));
		Transform lCamera = CutsceneManager.Instance.m_SubCutsceneCameraGameObject.transform;
		Assert.Equal("MedalGold", lCamera.GetChild(0).name.Replace("(Clone)", ""));

		// Closing removes the medal, returns to the leaderboards and hides the collect button.
		Assert.True(EngineHost.Click("ManagedButton TopRunOverlayClose"));
		EngineHost.RunFrames(1);
		Assert.False(Shown("Magazine"));
		Assert.True(Shown("Leaderboards"));
		Assert.Equal(0, lCamera.childCount);
		Assert.False(LeaderboardsScreen.Instance.m_CollectButton.activeSelf);
	}

	[Fact]
	public void ARankPastTheTiersGetsTheLoserTextAndTheLastMedal()
	{
		Start(true);
		// Rank 4 gets the no-prize text and the taking-part medal.
		EngineHost.SetServerData("GetLastWeeksLeaderboardRank", "{\"Rank\": 4, \"WeekNumber\": 11, \"OldScore\": 90}");
		Assert.True(EngineHost.Click("ManagedButton Leaderboards"));
		Assert.True(EngineHost.Click("Leaderboards/MainPanel/Inner/TopRunTab/SignedIn/TopRunScrollView/TopRunGrid/Collect"));
		Assert.Equal("No prize this week. Run again!", Text("ManagedLabel TopRunMagPrize"));
		Assert.Equal("MedalTakingPart", CutsceneManager.Instance.m_SubCutsceneCameraGameObject.transform.GetChild(0).name.Replace("(Clone)", ""));
	}

	[Fact]
	public void ServerFailuresShowTheConnectivityMessageAndTheNotReadyLabel()
	{
		Start(true);
		// A not-ready error reply shows the ServerError element on the leaderboards.
		EngineHost.SetServerData("GetRankedLeaderboard", "{\"Error\": \"RankedLeaderboardNotReady\"}");
		Assert.True(EngineHost.Click("ManagedButton Leaderboards"));
		Assert.True(UI.Instance.GetPanel("Leaderboards").transform.FindInChildren("ServerError").gameObject.activeSelf);

		// With SubmitScore failing, each of the three posts logs the same error line. See results
		// then shows the connectivity message and no wait panel.
		EngineHost.SetServerData("SubmitScore", null);
		ResultsPage.OpenMenu();
		Assert.Equal(3, EngineHost.Log.Count(l => l == "Error: [FuzzNet] SubmitScore failed: the server cannot be reached"));
		UI.Instance.DisplayPanel("Result", false);
		LeaderboardsScreen.Instance.SeeResults();
		Assert.True(Shown("Message"));
		Assert.Equal("Could not reach the server. Check your connection and try again.", Text("ManagedLabel MessageText"));
		Assert.False(Shown("Wait"));
	}

	[Fact]
	public void TheBoostsPopupBuysWithCoinsRefusesADearerOneAndCloseLeavesTheResults()
	{
		Start(true);
		ToResults();
		User.Instance.SetSetting("Currency_Coins", 30);
		Assert.True(EngineHost.Click("ManagedButton Boosts"));
		// The boosts popup deactivates the cutscene manager, and closing the popup turns it back
		// on.
		Assert.False(CutsceneManager.Instance.gameObject.activeSelf);
		Assert.Equal("30", Text("ManagedLabel ShopCoins"));
		// The skateboard boost takes 10 of the 30 coins. The start boost costs more than the 20
		// left, so it is refused and nothing changes.
		Assert.True(EngineHost.Click("Boost_Skateboard/Buy"));
		Assert.Equal(20, Setting("Currency_Coins"));
		Assert.Equal(1, Setting("Boost_Skateboard"));
		Assert.Equal("20", Text("ManagedLabel ShopCoins"));
		Assert.True(EngineHost.Click("Boost_StartBoost/Buy"));
		Assert.Equal(20, Setting("Currency_Coins"));
		Assert.Equal(0, Setting("Boost_StartBoost"));

		Assert.True(EngineHost.Click("ManagedButton MiniBoostsClose"));
		Assert.False(Shown("MiniBoosts"));
		Assert.True(Shown("Result"));
		Assert.True(CutsceneManager.Instance.gameObject.activeSelf);
	}

	[Fact]
	public void WithoutStoreDataTheBoostsPopupShowsTheNoStoreDataMessage()
	{
		// A new temporary folder whose empty Store.json is read in place of the shipped store
		// data.
		string lOverlay = Path.Combine(Path.GetTempPath(), "no-store-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(lOverlay);
		File.WriteAllText(Path.Combine(lOverlay, "Store.json"), "{}");
		Start(true, lOverlay);
		ToResults();
		Assert.True(EngineHost.Click("ManagedButton Boosts"));
		Assert.True(Shown("Message"));
		Assert.Equal("The store is not available right now.", Text("ManagedLabel MessageText"));
	}

	[Fact]
	public void TheDoubleCoinsStayOnOfferUnpaidAndHideOncePaid()
	{
		Start(true);
		ToResults();
		// An unpaid purchase is logged, and both the popup and the results' double-coins button
		// stay up.
		Assert.True(EngineHost.Click("ManagedButton DoubleCoins"));
		Assert.True(EngineHost.Click("ManagedButton DoubleCoinsBuy"));
		Assert.Contains("Log: [AppStore] DoubleCoins unpaid", EngineHost.Log);
		Assert.True(Shown("DoubleCoinsPopup"));
		Assert.True(EngineHost.Click("ManagedButton DoubleCoinsClose"));
		EngineHost.RunFrames(1);
		Assert.True(ResultsPage.Instance.m_doubleCoinsButton.gameObject.activeSelf);

		// Once marked paid, the same purchase closes the popup and turns the cutscene manager back
		// on. One frame later the button is hidden.
		AppStore.SetPaid("DoubleCoins");
		Assert.True(EngineHost.Click("ManagedButton DoubleCoins"));
		Assert.True(EngineHost.Click("ManagedButton DoubleCoinsBuy"));
		Assert.False(Shown("DoubleCoinsPopup"));
		Assert.True(CutsceneManager.Instance.gameObject.activeSelf);
		EngineHost.RunFrames(1);
		Assert.False(ResultsPage.Instance.m_doubleCoinsButton.gameObject.activeSelf);
	}

	[Fact]
	public void TheWeeksTokensOpenThePrizeAtTheRunsEndItCountsUpGrantsAndFadesToTheResults()
	{
		Start(false);
		// Collecting the target number of tokens before the run makes the prize ready when the run
		// ends.
		for (int i = 0; i < WeeklyHuntManager.Instance.m_TokenTarget; i++)
		{
			WeeklyHuntManager.Instance.TokenCollected();
		}
		User.Instance.SetSetting("Currency_Coins", 5);
		ToResults();
		Assert.True(Shown("WeeklyHuntReward"));
		Assert.False(Shown("Result"));
		Assert.Equal("You found this week's tokens! Tap the prize to open it.", Text("ManagedLabel WeeklyHuntReward"));
		// The back button stays off while the prize panel is showing.
		Assert.False(GameController.Instance.BackButtonEnabled);

		// Tapping the prize grants 40 coins at once, taking 5 to 45, while the label counts up. It
		// shows about 20 after 60 frames and 40 coins after 121, and the prize is then no longer
		// ready.
		Assert.True(EngineHost.Click("ManagedSprite HuntCollect Reward"));
		Assert.Equal(45, Setting("Currency_Coins"));
		EngineHost.RunFrames(60);
		Assert.InRange(int.Parse(Text("ManagedLabel WeeklyHuntReward").Split(' ')[0]), 15, 25);
		EngineHost.RunFrames(61);
		Assert.Equal("40 coins", Text("ManagedLabel WeeklyHuntReward"));
		Assert.False(WeeklyHuntManager.Instance.PrizeReady);

		// Tapping to continue moves on to the results, and Escape from there goes to the main
		// menu.
		Assert.True(EngineHost.Click("ManagedSprite WeeklyHunt TapContinue"));
		Assert.True(Shown("Result"));
		Assert.False(Shown("WeeklyHuntReward"));
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.True(Shown("MainMenu"));
	}
}
