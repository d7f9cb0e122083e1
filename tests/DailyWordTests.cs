using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyWordTests
{
	static string Word(string pWord, int pDay) { return "{\"DailyWord\":\"" + pWord + "\",\"DayOfYear\":" + pDay + ",\"SecondsRemaining\":3600}"; }

	/// <summary>
	/// Starts the game (again, with the data folder of an earlier start) up to the main menu; the server answers
	/// the daily word request with pWordJson, or fails it without.
	/// </summary>
	static void Start(string pData, string pWordJson = null, params string[] pSettings)
	{
		TestHost.Start(pData);
		for (int i = 0; i < pSettings.Length; i += 2)
		{
			PlayerPrefs.SetString("User." + pSettings[i], pSettings[i + 1]);
		}
		EngineHost.SetServerData("DailyChallengeRequest", pWordJson);
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(180);
	}

	/// <summary>
	/// The daily word's page, opened from the main menu: the word, progress, reward and time left.
	/// </summary>
	static string[] Page()
	{
		if (!UI.Instance.GetPanel("DailyChallenge").gameObject.activeSelf)
		{
			Assert.True(EngineHost.Click("ManagedButton DailyChallenge"));
		}
		return new[] { "DailyWord", "DailyProgress", "DailyReward" }.Select(n => UI.Instance.GetLabel("ManagedLabel " + n).text).ToArray();
	}

	static bool CanCollect { get { return UI.Instance.GetButton("ManagedButton DailyCollect").gameObject.activeInHierarchy; } }

	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	static string[] Logged(string pPrefix) { return EngineHost.Log.Where(l => l.Contains(pPrefix)).ToArray(); }

	static string[] Scheduled() { return Logged("ScheduleNotification "); }

	static string[] Cancelled() { return Logged("CancelNotification "); }

	/// <summary>
	/// Opens the daily word's page from the main menu and collects the day's reward.
	/// </summary>
	static void Collect()
	{
		Page();
		Assert.True(CanCollect);
		Assert.True(EngineHost.Click("ManagedButton DailyCollect"));
		Assert.False(CanCollect);
	}

	[Fact]
	public void TheStreakGrowsTheDayAfterACompletedWordAndRestartsAfterAMissedOne()
	{
		string lData = TestHost.Start();
		Start(lData, Word("SKATE", 120), "UnlockedHugo", "True", "LetterPickupDay", "120", "LetterPickupProgress", "5");
		Assert.Equal(new[] { "SKATE", "5/5", "Reward: 100 coins" }, Page());
		Collect();
		Assert.Equal(100, Setting("Currency_Coins"));

		Start(lData, Word("BOARD", 121));
		Assert.Equal(1, Setting("DailyChallenge_CurrentIndex"));
		Assert.Equal(new[] { "BOARD", "0/5", "Reward: 200 coins" }, Page());

		Start(lData, Word("TRICK", 122));
		Assert.Equal(0, Setting("DailyChallenge_CurrentIndex"));
		Assert.Equal(new[] { "TRICK", "0/5", "Reward: 100 coins" }, Page());
	}

	[Fact]
	public void AFailedRequestUsesTheCachedWordAndWithoutOneLeavesNoWord()
	{
		Start(TestHost.Start(), null, "UnlockedHugo", "True");
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Error: Could not get daily challenge from server. Checking for cached version."));
		Assert.Equal(new[] { "", "", "Reward: 100 coins" }, Page());

		string lData = TestHost.Start();
		Start(lData, Word("SKATE", 120), "UnlockedHugo", "True");
		Start(lData, null);
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Error: Could not get daily challenge from server."));
		Assert.Equal(new[] { "SKATE", "0/5", "Reward: 100 coins" }, Page());
	}

	[Fact]
	public void PauseSchedulesTheRemindersAndResumeCancelsTheSame()
	{
		Start(TestHost.Start());
		EngineHost.Pause();
		string[] lScheduled = Scheduled();
		bool lBefore8 = DateTime.Now.Hour < 20;
		Assert.Equal(lBefore8 ? 10 : 9, lScheduled.Length);
		Assert.Equal(lBefore8 ? 0 : 1, Logged("[LocalNotifications] Ignored message as it is in the past:0d 20h 0m").Length);
		int lDay1 = (int)(new TimeSpan(1, 20, 0, 0) - DateTime.Now.TimeOfDay).TotalMinutes;
		Assert.Contains(lScheduled, l => l.Contains(" in " + lDay1 + " min: \"") || l.Contains(" in " + (lDay1 + 1) + " min: \""));
		Assert.Equal(6, lScheduled.Count(l => l.Contains("[LocalNotificationsAndroid] ScheduleNotification id 2 ")));
		Assert.Contains(lScheduled, l => l.Contains("\"Keep your daily word streak going!\" (Game, push_notification.mp3)"));

		EngineHost.Resume();
		Assert.Equal(lScheduled.Select(l => l.Replace("ScheduleNotification", "")), Cancelled().Select(l => l.Replace("CancelNotification", "")));
		Assert.Empty(LocalNotificationsAndroid.Pending);
	}

	[Fact]
	public void NoLetterReminderOnceTheWordIsDone()
	{
		Start(TestHost.Start(), null, "LetterPickupProgress", "4");
		Assert.Equal(new[] { "HUGO", "4/4", "Reward: 100 coins" }, Page());
		Assert.True(CanCollect);
		EngineHost.Pause();
		Assert.Equal(9, Scheduled().Length);
		Assert.Empty(Logged("0d 20h 0m"));
		Assert.DoesNotContain(Logged("Creating local notification"), l => l.Contains("for day:0 "));
	}

	[Fact]
	public void QuitAfterPauseAddsNothingAndTheNextStartCancelsWhatQuitScheduled()
	{
		string lData = TestHost.Start();
		Start(lData);
		EngineHost.Pause();
		int lScheduled = Scheduled().Length;
		EngineHost.Quit();
		Assert.Equal(lScheduled, Scheduled().Length);

		Start(lData);
		EngineHost.Quit();
		string[] lAtQuit = Scheduled();
		Start(lData);
		Assert.Equal(lAtQuit.Select(l => l.Replace("ScheduleNotification", "")), Cancelled().Select(l => l.Replace("CancelNotification", "")));
	}

	[Fact]
	public void ChallengeDayOneInTheListIsAnErrorAndSkipped()
	{
		Start(TestHost.Start());
		EngineHost.SetField("LocalNotificationsMgr", "LocalNotificationsMgr", "challengeDays", "[1,2,3]");
		EngineHost.Pause();
		Assert.Single(Logged("Error: [LocalNotifications] The data in LocalNotificationMgr should not have day 0 or day 1"));
		Assert.Single(Logged("for day:1 hour:20 minute:0"));
		Assert.Single(Logged("for day:3 hour:20 minute:0"));
	}

	[Fact]
	public void JackpotTiersSwapOnAMysteryBoxBonusDay()
	{
		string lEvent = "{\"Bulletins\": [{\"Type\": \"DailyEventBulletin\", \"Identifier\": \"jackpot\", \"EventType\": \"MysteryBoxBonus\", \"EndTimestamp\": 4102444800000}]}";
		foreach (bool lBonusDay in new[] { false, true })
		{
			TestHost.Start();
			EngineHost.SetServerData("GetBulletins", lBonusDay ? lEvent : null);
			EngineHost.LoadView("Main");
			EngineHost.RunFrames(1);
			MysteryBoxPrizeDistribution.Rarities[] lTiers = MysteryBoxManager.Instance.GetPrizeDistribution(MysteryBoxManager.EMysteryBoxType.Super).m_rarities.ToArray();
			Assert.Equal(new[] { false, false, lBonusDay, !lBonusDay }, lTiers.Select(r => r.ShouldBeIgnored()));
		}
	}
}
