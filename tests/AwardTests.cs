/*
 * Drives the game up to the main menu and checks awards from end to end. Award definitions are
 * built as JSON and set on the AwardManager before any frames run. Game events are then fed
 * through MissionManager, AwardManager and GameController. Results are read back from award
 * models, saved user settings, the toast queue, badges and screen text. Start returns the data
 * folder, so a second Start on it shows what persisted. Each Start sets the same definitions again
 * because they are written into the inspector field every time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AwardTests
{
	/// <summary>
	/// Mission pool set on every start. The jump mission's target is 1, so a single jump completes
	/// a mission. That is enough to reach the first tier of a CompleteXMissions award with paramX
	/// 1.
	/// </summary>
	const string kMissions = "[{\"m_Name\": \"Jump\", \"m_ObjectiveType\": \"k_jump\", \"m_ScalingTarget\": [1]}, "
		+ "{\"m_Name\": \"Roll\", \"m_ObjectiveType\": \"k_roll\", \"m_ScalingTarget\": [5]}, {\"m_Name\": \"Trip\", \"m_ObjectiveType\": \"k_tripOver\", \"m_ScalingTarget\": [5]}]";

	/// <summary>An award's definition as the inspector holds it: its tiers' paramX, each with paramY and paramZ.</summary>
	static string Award(string pId, string pType, int[] pX, int pY = 0, int pZ = 0)
	{
		// One tier per entry of pX, and every tier shares the same paramY and paramZ. So new[] {
		// 1, 10, 25 } gives three tiers that differ only in paramX.
		string lTiers = string.Join(",", pX.Select(x => "{\"paramX\": " + x + ", \"paramY\": " + pY + ", \"paramZ\": " + pZ + "}"));
		// Text keys are derived from the identifier. For example, "CompleteMissions" gives
		// "Award_CompleteMissions_Title".
		return "{\"identifier\": \"" + pId + "\", \"textTitle\": \"Award_" + pId + "_Title\", \"textDescription\": \"Award_" + pId + "_Desc\", \"conditionType\": \"" + pType + "\", \"conditions\": [" + lTiers + "]}";
	}

	/// <summary>
	/// The game started on this data (a new folder for null), with these awards set in the inspector if any, up to
	/// the main menu.
	/// </summary>
	static string Start(string pData, params string[] pAwards)
	{
		string lData = TestHost.Start(pData);
		EngineHost.LoadView("Main");
		// Fields are set before any frame runs, so startup reads them.
		EngineHost.SetField("MissionManager", "MissionManager", "m_MissionPool", kMissions);
		if (pAwards.Length > 0)
		{
			// With no awards passed, the inspector's own award list stays. The first test relies
			// on that list to show the built-in awards.
			EngineHost.SetField("AwardManager", "AwardManager", "awardData", "[" + string.Join(",", pAwards) + "]");
		}
		EngineHost.RunFrames(130);
		return lData;
	}

	/// <summary>
	/// Single throws when no model, or more than one model, has the identifier. So each lookup also
	/// checks that the award exists exactly once.
	/// </summary>
	static AwardModel Model(string pId) { return AwardManager.Instance.awardModels.Single(m => m.data.identifier == pId); }

	static string Screen() { return EngineHost.ScreenText().Replace("\r", ""); }

	/// <summary>
	/// A control counts as badged when it has a child named Badge under its path inside the panel.
	/// </summary>
	static bool Badged(string pPanel, string pPath) { return UI.Instance.GetPanel(pPanel).transform.FindInChildren(pPath).Find("Badge") != null; }

	static int Setting(string pKey)
	{
		int lValue;
		// The bool result is ignored; the int written to lValue is returned.
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	[Fact]
	public void TheMainMenuButtonListsEachEnabledAwardOnceWithItsTextsAndProgress()
	{
		Start(null);
		Assert.True(EngineHost.Click("MainMenu/Awards"));
		EngineHost.RunFrames(1);
		string lScreen = Screen();
		// The reward x5 and the 0% bar come from the built-in award data. The Facebook award shows
		// its login button where a progress bar would be.
		Assert.Contains("  | Mission Master\n  | Complete [ffcc00]1[-] missions\n  | x5\n  ProgressBar 0.00\n  | 0%\n", lScreen);
		Assert.Contains("  | Poke Star\n  | Poke your Facebook friends [ffcc00]5[-] times\n  | x5\n  [FacebookLoginButton]\n", lScreen);
		Assert.DoesNotContain("Great Escape", lScreen);

		// The expected collect-button names are taken from every enabled award, in data order.
		string[] lEnabled = AwardManager.Instance.awardData.Where(a => a.enabled).Select(a => "CollectButton " + a.identifier).ToArray();
		// Escape closes the panel. Reopening it must not add tiles, so the count still equals the
		// enabled awards.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		EngineHost.ReleaseKey(KeyCode.Escape);
		Assert.False(UI.Instance.GetPanel("Awards").gameObject.activeSelf);
		EngineHost.Click("MainMenu/Awards");
		EngineHost.RunFrames(1);
		// includeInactive is true, so hidden tiles left over from the first opening would also be
		// counted.
		AwardsTile[] lTiles = UI.Instance.GetPanel("Awards").GetComponentsInChildren<AwardsTile>(true);
		Assert.Equal(lEnabled, lTiles.Select(t => t.collectRoot.name));
	}

	[Fact]
	public void ATierReachedToastsOnceBadgesAndPaysItsRewardWhenCollectedWhichARestartKeeps()
	{
		string lMissions = Award("CompleteMissions", "CompleteXMissions", new[] { 1, 10, 25 });
		string lData = Start(null, lMissions);
		// One jump completes the target-1 jump mission, which reaches tier one of CompleteMissions
		// (paramX 1).
		MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_jump, 1);
		// Toasts wait in a private queue read by reflection. The mission's toast is queued before
		// the award's.
		Queue<ToastMessageData> lToasts = (Queue<ToastMessageData>)typeof(ToastManager).GetField("m_Queue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ToastManager.Instance);
		Assert.Equal(new[] { "Jump 1 times", "Mission Master" }, lToasts.Select(t => t.m_Text));
		Assert.True(Badged("MainMenu", "Awards"));

		// Pending and not collected: the badge comes back with the award at the next start.
		Start(lData, lMissions);
		Assert.Equal(AwardModel.eState.CollectPending, Model("CompleteMissions").state);
		Assert.True(Badged("MainMenu", "Awards"));

		EngineHost.Click("MainMenu/Awards");
		EngineHost.RunFrames(1);
		AwardsTile lTile = UI.Instance.GetPanel("Awards").GetComponentInChildren<AwardsTile>();
		// One active star per reached tier: here the first of three.
		Assert.Equal(new[] { true, false, false }, lTile.stars.Select(s => s.gameObject.activeSelf));
		Assert.True(Badged("Awards", "CollectButton CompleteMissions"));
		EngineHost.Click("CollectButton CompleteMissions");
		// Collecting tier one pays rewards[0] gems into a new folder whose gem count started at
		// zero.
		Assert.Equal(AwardManager.Instance.rewards[0], Setting("Currency_Gems"));
		Assert.Contains("Log: [Flurry] event Award Collected {Award=CompleteMissions, Level=Bronze}", EngineHost.Log);
		EngineHost.RunFrames(1);
		// After collecting, the tile moves to tier two: target 10, reward rewards[1] and an empty
		// bar.
		Assert.Contains("  | Complete [ffcc00]10[-] missions\n  | x" + AwardManager.Instance.rewards[1] + "\n  ProgressBar 0.00", Screen());

		Start(lData, lMissions);
		Assert.Equal(AwardManager.Instance.rewards[0], Setting("Currency_Gems"));
		string lSaved;
		User.Instance.GetSetting("AwardsData_CompleteMissions", out lSaved);
		// Saved after collecting: level 1, both counters reset to 0, state 0. The restart pays
		// nothing twice.
		Assert.Equal("{\"level\":1,\"a\":0,\"b\":0,\"state\":0}", lSaved);
		Assert.Equal(1, Model("CompleteMissions").level);
		// Nothing is pending any more, so the menu shows no badge.
		Assert.False(Badged("MainMenu", "Awards"));
	}

	[Fact]
	public void TheFacebookAwardShowsOnlyItsLoginUntilTheSdkLogsIn()
	{
		Start(null, Award("PokeFriends", "PokeFriendsXTimes", new[] { 5, 20, 50 }));
		EngineHost.Click("MainMenu/Awards");
		EngineHost.RunFrames(1);
		AwardsTile lTile = UI.Instance.GetPanel("Awards").GetComponentInChildren<AwardsTile>();
		Assert.True(lTile.fbLoginRoot.activeSelf);
		Assert.False(lTile.progressBar.gameObject.activeSelf);

		// The login asks for public_profile and user_friends. Once logged in, the tile swaps its
		// login root for the progress bar.
		Assert.True(EngineHost.Click("FacebookLoginButton"));
		EngineHost.RunFrames(1);
		Assert.Contains("Log: [Facebook] login asked for public_profile,user_friends", EngineHost.Log);
		Assert.False(lTile.fbLoginRoot.activeSelf);
		Assert.True(lTile.progressBar.gameObject.activeSelf);
	}

	[Fact]
	public void CoinsAreReachedOnlyAtTheExactCountAndACountAboveTheTargetIsNoProgress()
	{
		string lData = Start(null, Award("ExactCoins", "CollectExactlyXCoins", new[] { 50, 100, 200 }));
		// OnRunEnded takes a run's coin count. 49 gives 49/50 = 0.98. The later 51 is above the
		// target and adds nothing, so the progress stays 0.98.
		AwardManager.Instance.OnRunEnded(49);
		AwardManager.Instance.OnRunEnded(51);
		Assert.Equal(AwardModel.eState.InProgress, Model("ExactCoins").state);
		Assert.Equal(0.98f, Model("ExactCoins").Progress());
		// Exactly 50 reaches the tier.
		AwardManager.Instance.OnRunEnded(50);
		Assert.Equal(AwardModel.eState.CollectPending, Model("ExactCoins").state);

		// A saved counter of 60 is above the first target of 50, so progress reads 0 rather than
		// more than 1.
		User.Instance.SetSetting("AwardsData_ExactCoins", "{\"level\":0,\"a\":60,\"b\":0,\"state\":0}");
		Start(lData, Award("ExactCoins", "CollectExactlyXCoins", new[] { 50, 100, 200 }));
		Assert.Equal(0f, Model("ExactCoins").Progress());
	}

	[Fact]
	public void CountedAwardsMeasureFromThePreviousTierLeaveTheStartingBoardsOutAndMaskTheCollectType()
	{
		string[] lAwards = { Award("CompleteMissions", "CompleteXMissions", new[] { 1, 10, 25 }), Award("NewBoards", "OwnXNewBoards", new[] { 2, 4, 6 }),
			Award("FriendCoins", "CollectXOfPickupY", new[] { 300, 600, 900 }, (int)ePickups.Coin, (int)eAwardCollectType.FromFriends) };
		string lData = Start(null, lAwards);
		// With level 2 saved and 16 missions done, progress runs from the previous tier's 10
		// toward 25: (16 - 10) / (25 - 10) = 0.4.
		User.Instance.SetSetting("TotalCompleteMissions", 16);
		User.Instance.SetSetting("AwardsData_CompleteMissions", "{\"level\":2,\"a\":0,\"b\":0,\"state\":0}");
		// One board bought: at level 0 with target 2, progress is 0.5, so the boards owned from
		// the start are not counted.
		User.Instance.Purchase(StoreManager.Instance.FindItemName("Skateboard", "Skateboard03").ItemId);
		Start(lData, lAwards);
		Assert.Equal(0.4f, Model("CompleteMissions").Progress(), 4);
		Assert.Equal(0.5f, Model("NewBoards").Progress());

		// Only a pickup equal to paramY (Coin) with a collect type equal to paramZ (FromFriends)
		// counts. The other two calls add nothing, so counterA is 250.
		AwardManager.Instance.OnCollectPickup(ePickups.Coin, eAwardCollectType.FromFriends, 250);
		AwardManager.Instance.OnCollectPickup(ePickups.Coin, eAwardCollectType.FBPokeOther, 250);
		AwardManager.Instance.OnCollectPickup(ePickups.Magnet, eAwardCollectType.FromFriends, 250);
		Assert.Equal(250, Model("FriendCoins").counterA);
	}

	[Fact]
	public void ATopRunStreakAfterAGapCountsItsFirstQualifyingWeek()
	{
		// paramX 1 is the rank to reach and paramY 2 is the number of weeks needed.
		Start(null, Award("TopRunWeeks", "ReachRankXInYWeeks", new[] { 1, 1, 1 }, 2));
		// Week 12 comes after a gap from week 10, so the streak restarts with week 12 counted as
		// its first week: 1 of 2 gives 0.5. Week 13 follows directly and completes two weeks.
		AwardManager.Instance.OnTopRunResults(eTopRunRank.First, 10);
		AwardManager.Instance.OnTopRunResults(eTopRunRank.Platinum, 12);
		Assert.Equal(0.5f, Model("TopRunWeeks").Progress());
		AwardManager.Instance.OnTopRunResults(eTopRunRank.First, 13);
		Assert.Equal(AwardModel.eState.CollectPending, Model("TopRunWeeks").state);
	}

	[Fact]
	public void DuringARunOnlyAForcedEvaluationSaves()
	{
		Start(null, Award("PokeFriends", "PokeFriendsXTimes", new[] { 5, 20, 50 }));
		// During the Endless state the poke is counted but not saved.
		GameController.Instance.state = GameController.State.Endless;
		AwardManager.Instance.OnPokedFriend();
		string lSaved;
		Assert.False(User.Instance.GetSetting("AwardsData_PokeFriends", out lSaved));

		// Changing the state to Result forces an evaluation, which saves counter a at 1.
		GameController.Instance.state = GameController.State.Result;
		Assert.True(User.Instance.GetSetting("AwardsData_PokeFriends", out lSaved));
		Assert.Equal("{\"level\":0,\"a\":1,\"b\":0,\"state\":0}", lSaved);
	}
}
