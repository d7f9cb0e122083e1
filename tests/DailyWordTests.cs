/*
 * Drives the game through a test host to check the daily word: letters spelled on the track, the
 * reward page, the streak, the cached word when the server request fails, the reminder
 * notifications set on pause, and mystery box rewards. Each test starts the game with Start, which
 * seeds settings and a scripted server reply before loading the main menu. A second Start on the
 * same data folder acts as a relaunch. Checks read labels through Page and CanCollect, saved
 * values through Setting, and the engine log through Logged and its Scheduled and Cancelled
 * filters. Play and RunForLetters set up and drive a run that collects letter pickups.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyWordTests
{
	/// <summary>
	/// Builds the server's reply for the daily word request, with SecondsRemaining fixed. For
	/// example, Word("SKATE", 120) gives
	/// {"DailyWord":"SKATE","DayOfYear":120,"SecondsRemaining":3600}.
	/// </summary>
	static string Word(string pWord, int pDay) { return "{\"DailyWord\":\"" + pWord + "\",\"DayOfYear\":" + pDay + ",\"SecondsRemaining\":3600}"; }

	/// <summary>
	/// Starts the game (again, with the data folder of an earlier start) up to the main menu; the server answers
	/// the daily word request with pWordJson, or fails it without.
	/// </summary>
	static void Start(string pData, string pWordJson = null, params string[] pSettings)
	{
		TestHost.Start(pData);
		// pSettings comes as name/value pairs, so it needs an even length. For example,
		// ("UnlockedHugo", "True") stores "True" under "User.UnlockedHugo".
		for (int i = 0; i < pSettings.Length; i += 2)
		{
			PlayerPrefs.SetString("User." + pSettings[i], pSettings[i + 1]);
		}
		// The reply is set before the main menu loads, so the request made during start-up gets
		// it. A null reply makes the request fail.
		EngineHost.SetServerData("DailyChallengeRequest", pWordJson);
		EngineHost.LoadView("Main");
		// The tests rely on 180 frames being enough for start-up and the daily word request to
		// settle before they read the menu.
		EngineHost.RunFrames(180);
	}

	/// <summary>
	/// The daily word's page, opened from the main menu and closed again: the word, progress and reward.
	/// </summary>
	static string[] Page()
	{
		Assert.True(EngineHost.Click("ManagedButton DailyChallenge"));
		// The labels are read in the order word, progress, reward. This matches the tests'
		// expected arrays, such as { "HUGO", "0/4", "Reward: 100 coins" }.
		string[] lTexts = new[] { "DailyWord", "DailyProgress", "DailyReward" }.Select(n => UI.Instance.GetLabel("ManagedLabel " + n).text).ToArray();
		// Closing the page puts the main menu back, so the next Click, such as Play, finds its
		// button.
		Assert.True(EngineHost.Click("ManagedButton DailyClose"));
		return lTexts;
	}

	/// <summary>
	/// activeInHierarchy is also false when a parent is inactive. So this is only meaningful while
	/// the daily page is open.
	/// </summary>
	static bool CanCollect { get { return UI.Instance.GetButton("ManagedButton DailyCollect").gameObject.activeInHierarchy; } }

	static int Setting(string pKey)
	{
		int lValue;
		User.Instance.GetSetting(pKey, out lValue);
		return lValue;
	}

	/// <summary>
	/// This matches anywhere in a line, not just at its start. The log holds entries since the
	/// latest TestHost.Start, which the restart checks below depend on.
	/// </summary>
	static string[] Logged(string pPrefix) { return EngineHost.Log.Where(l => l.Contains(pPrefix)).ToArray(); }

	/// <summary>
	/// Scheduled and Cancelled lines differ only in this command word. The notification tests strip
	/// it to compare the two lists entry by entry.
	/// </summary>
	static string[] Scheduled() { return Logged("ScheduleNotification "); }

	static string[] Cancelled() { return Logged("CancelNotification "); }

	/// <summary>
	/// Opens the daily word's page from the main menu and collects the day's reward.
	/// </summary>
	static void Collect()
	{
		Assert.True(EngineHost.Click("ManagedButton DailyChallenge"));
		// The collect button must show before the tap and be hidden after it, so a day's reward
		// can be taken only once.
		Assert.True(CanCollect);
		Assert.True(EngineHost.Click("ManagedButton DailyCollect"));
		Assert.False(CanCollect);
		Assert.True(EngineHost.Click("ManagedButton DailyClose"));
	}

	/// <summary>
	/// Play on Powerups pieces whose placeholders take only letters; a letter takes the first free one, in the left
	/// lane, where the runner goes.
	/// </summary>
	static void Play()
	{
		// These inspector fields are overridden with JSON, so the endless track is built only from
		// Powerups pieces and every placeholder spawns a letter pickup.
		EngineHost.SetField("GameController", "EndlessController", "m_Pieces", "[\"Track/Powerups\"]");
		EngineHost.SetField("PlaceholderPickupMgr", "PlaceholderPickupMgr", "m_Pickups", "[\"view:Track/Items/LetterPickup\"]");
		// Marking the tutorial complete sends Play straight into a normal run.
		GameController.Instance.tutorialComplete = true;
		Assert.True(EngineHost.Click("ManagedButton Play"));
		Vector2 lCentre = new Vector2(Screen.width / 2, Screen.height / 2);
		// This is a leftward swipe from the screen centre, a fifth of the screen height long,
		// spread over 4 frames. It moves the runner into the left lane, where the letters are.
		EngineHost.Swipe(lCentre, lCentre + new Vector2(-0.2f * Screen.height, 0f), 4);
	}

	/// <summary>
	/// Runs until pCount more letters are collected (or a while longer, to see their toasts); gives the letter each
	/// pickup showed as it was collected, and adds each toast shown to pToasts.
	/// </summary>
	static string RunForLetters(int pCount, System.Collections.Generic.HashSet<string> pToasts = null)
	{
		string lCollected = "";
		// This is the count of collections logged before this call, so only new ones are taken.
		int lCount = Logged("LetterPickup collected").Length;
		// The loop ends once pCount letters are in and i is a multiple of 1000, or after 5000
		// frames. For example, if four letters are in by frame 600, it stops at i = 1000. With
		// pCount 0 the condition is false at i = 0, so no frame runs.
		for (int i = 0; i < 5000 && (lCollected.Length < pCount || i % 1000 != 0); i++)
		{
			// Letters are read before the frame runs, so the letter recorded is the one the pickup
			// showed while it was being collected.
			string lShown = "";
			foreach (LetterPickup lPickup in UnityEngine.Object.FindObjectsOfType<LetterPickup>())
			{
				foreach (Transform lLetter in lPickup.letterModelRoot)
				{
					// Each active child of a pickup's letter model adds the last character of its
					// name, and inactive children add nothing. If several pickups show letters,
					// they are all concatenated.
					lShown += lLetter.gameObject.activeSelf ? lLetter.name.Substring(lLetter.name.Length - 1) : "";
				}
			}
			EngineHost.RunFrames(1);
			// At most one collection is counted per frame. lCount rises by one and the letters
			// read before the frame are appended.
			if (Logged("LetterPickup collected").Length > lCount)
			{
				lCount++;
				lCollected += lShown;
			}
			if (pToasts != null && UI.Instance.GetPanel("Toast").gameObject.activeSelf)
			{
				// Each entry is the toast text, a space, then its progress, such as "3/4". The set
				// drops the repeats from the frames a toast stays up.
				pToasts.Add(UI.Instance.GetLabel("ManagedLabel ToastText").text + " " + UI.Instance.GetLabel("ManagedLabel ToastProgress").text);
			}
		}
		return lCollected;
	}

	[Fact]
	public void TheBonusWordIsSpelledOnTheTrackAndUnlocksTheBonusCharacterThenTheServerWordFollows()
	{
		// With the bonus character still locked, the page shows HUGO at 0/4 instead of the
		// server's SKATE, and no log line names the request.
		Start(TestHost.Start(), Word("SKATE", 120));
		Assert.Empty(Logged("DailyChallengeRequest"));
		Assert.Equal(new[] { "HUGO", "0/4", "Reward: 100 coins" }, Page());
		Play();
		System.Collections.Generic.HashSet<string> lToasts = new System.Collections.Generic.HashSet<string>();
		Assert.Equal("HUGO", RunForLetters(4, lToasts));
		// lToasts may hold other toasts too. Only these four, one per letter, must be among them.
		Assert.Subset(lToasts, new System.Collections.Generic.HashSet<string> { "H[ffffff01]UGO 1/4", "HU[ffffff01]GO 2/4", "HUG[ffffff01]O 3/4", "HUGO[ffffff01] 4/4" });

		UI.Instance.PauseMenuExitYesCallback();
		// The badge appears only after the reward is collected, together with 100 coins and a
		// single progress report of 100.
		Assert.False(MainMenuScreen.Instance.m_HugoBadge.activeSelf);
		Collect();
		Assert.Equal(100, Setting("Currency_Coins"));
		Assert.Single(Logged("[Social] ReportProgress TheGreatDane 100.0"));
		Assert.True(MainMenuScreen.Instance.m_HugoBadge.activeSelf);

		// After a pause and resume, the page moves on to the server's word SKATE at 0/5.
		EngineHost.Pause();
		EngineHost.Resume();
		Assert.Equal(new[] { "SKATE", "0/5", "Reward: 100 coins" }, Page());
	}

	[Fact]
	public void TheServerWordResumesAtTheSavedLetterAndItsLastLetterCompletesTheDay()
	{
		// Both starts share this folder, so the second one reads the progress the first saved.
		string lData = TestHost.Start();
		// With UnlockedHugo set to True, the bonus word is skipped and the server word is played
		// at once.
		Start(lData, Word("SKATE", 120), "UnlockedHugo", "True");
		Play();
		Assert.Equal("SK", RunForLetters(2));

		// The same word and day 120 resume at 2/5, so the run collects only the remaining A, T and
		// E.
		Start(lData, Word("SKATE", 120));
		Assert.Equal(new[] { "SKATE", "2/5", "Reward: 100 coins" }, Page());
		Play();
		System.Collections.Generic.HashSet<string> lToasts = new System.Collections.Generic.HashSet<string>();
		Assert.Equal("ATE", RunForLetters(3, lToasts));
		Assert.Contains("SKATE[ffffff01] 5/5", lToasts);
		UI.Instance.PauseMenuExitYesCallback();
		Collect();
		Assert.Equal(100, Setting("Currency_Coins"));
	}

	[Fact]
	public void TheStreakGrowsTheDayAfterACompletedWordAndRestartsAfterAMissedOne()
	{
		string lData = TestHost.Start();
		// Seeding day 120 with progress 5 marks SKATE as already spelled, leaving only the reward
		// to collect.
		Start(lData, Word("SKATE", 120), "UnlockedHugo", "True", "LetterPickupDay", "120", "LetterPickupProgress", "5");
		Assert.Equal(new[] { "SKATE", "5/5", "Reward: 100 coins" }, Page());
		Collect();
		Assert.Equal(100, Setting("Currency_Coins"));

		// Day 121 follows the completed day 120, so the streak index goes to 1 and the reward goes
		// from 100 to 200 coins.
		Start(lData, Word("BOARD", 121));
		Assert.Equal(1, Setting("DailyChallenge_CurrentIndex"));
		Assert.Equal(new[] { "BOARD", "0/5", "Reward: 200 coins" }, Page());

		// Day 122 follows a day whose word was never done, so the index is back to 0 and the
		// reward is back to 100.
		Start(lData, Word("TRICK", 122));
		Assert.Equal(0, Setting("DailyChallenge_CurrentIndex"));
		Assert.Equal(new[] { "TRICK", "0/5", "Reward: 100 coins" }, Page());
	}

	[Fact]
	public void AFailedRequestUsesTheCachedWordAndWithoutOneLeavesNoWord()
	{
		// A failing request on a fresh folder has no cached word to fall back on. The page shows
		// an empty word and progress.
		Start(TestHost.Start(), null, "UnlockedHugo", "True");
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Error: Could not get daily challenge from server. Checking for cached version."));
		Assert.Equal(new[] { "", "", "Reward: 100 coins" }, Page());
		Play();
		// With pCount 0 no frame runs, so the check below looks at the track exactly as Play left
		// it.
		RunForLetters(0);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<LetterPickup>());

		string lData = TestHost.Start();
		// This start caches SKATE in lData. The next start, whose request fails, falls back to
		// that cached word.
		Start(lData, Word("SKATE", 120), "UnlockedHugo", "True");
		Start(lData, null);
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Error: Could not get daily challenge from server."));
		Assert.Equal(new[] { "SKATE", "0/5", "Reward: 100 coins" }, Page());
	}

	[Fact]
	public void AnEligiblePlayerKeepsTheDayOneOfferTheDayAfterFirstPlay()
	{
		// First played at this clock time yesterday: until 19:55 today is the second day's window, then the offer's.
		long lYesterday = (long)(DateTime.Now.AddDays(-1) - new DateTime(1970, 1, 1)).TotalMilliseconds;
		// FirstPlayedDate holds the milliseconds since the Unix epoch to this time yesterday,
		// taken from local time.
		Start(TestHost.Start(), null, "FirstPlayedDate", lYesterday.ToString(), "Day1IncentiveValid", "True");
		bool lValid;
		// GetSetting must find the setting and its value must still be true.
		Assert.True(User.Instance.GetSetting("Day1IncentiveValid", out lValid) && lValid);
	}

	[Fact]
	public void PauseSchedulesTheRemindersAndResumeCancelsTheSame()
	{
		Start(TestHost.Start());
		EngineHost.Pause();
		string[] lScheduled = Scheduled();
		// From 20:00 local time on, today's 20:00 reminder is in the past. It is logged as ignored
		// instead, so one fewer is scheduled: 9 rather than 10.
		bool lBefore8 = DateTime.Now.Hour < 20;
		Assert.Equal(lBefore8 ? 10 : 9, lScheduled.Length);
		Assert.Equal(lBefore8 ? 0 : 1, Logged("[LocalNotifications] Ignored message as it is in the past:0d 20h 0m").Length);
		// This is the minutes from now until 20:00 tomorrow. At 09:30 it is 44h00 − 9h30 = 2070;
		// the cast truncates, so the log may show one minute more.
		int lDay1 = (int)(new TimeSpan(1, 20, 0, 0) - DateTime.Now.TimeOfDay).TotalMinutes;
		Assert.Contains(lScheduled, l => l.Contains(" in " + lDay1 + " min: \"") || l.Contains(" in " + (lDay1 + 1) + " min: \""));
		// Entries with id 2 are the six idle reminders. Every other entry must be a daily word
		// reminder, judged by its opening words.
		string[] lIdle = lScheduled.Where(l => l.Contains("ScheduleNotification id 2 ")).ToArray();
		Assert.Equal(6, lIdle.Length);
		Assert.All(lIdle, l => Assert.Matches("\"(The track misses you|Your board is waiting|Can you beat).*\" \\(Game, push_notification.mp3\\)$", l));
		Assert.All(lScheduled.Except(lIdle), l => Assert.Matches("\"(Today's word|A new daily word|Keep your daily word).*\" \\(Game, push_notification.mp3\\)$", l));

		EngineHost.Resume();
		// Resume must cancel exactly what pause scheduled, in the same order, and leave nothing
		// pending on Android.
		Assert.Equal(lScheduled.Select(l => l.Replace("ScheduleNotification", "")), Cancelled().Select(l => l.Replace("CancelNotification", "")));
		Assert.Empty(LocalNotificationsAndroid.Pending);
	}

	[Fact]
	public void NoLetterReminderOnceTheWordIsDone()
	{
		// Progress 4 completes the bonus word HUGO. So none of the 9 reminders is today's 20:00
		// one, and no notification is made for day 0.
		Start(TestHost.Start(), null, "LetterPickupProgress", "4");
		Assert.Equal(new[] { "HUGO", "4/4", "Reward: 100 coins" }, Page());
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
		// A quit straight after a pause schedules nothing more.
		EngineHost.Quit();
		Assert.Equal(lScheduled, Scheduled().Length);

		Start(lData);
		EngineHost.Quit();
		string[] lAtQuit = Scheduled();
		// The next start on the same folder must cancel exactly what the menu quit scheduled.
		Start(lData);
		Assert.Equal(lAtQuit.Select(l => l.Replace("ScheduleNotification", "")), Cancelled().Select(l => l.Replace("CancelNotification", "")));
	}

	[Fact]
	public void ChallengeDayOneInTheListIsAnErrorAndSkipped()
	{
		Start(TestHost.Start());
		// Setting challengeDays to [1,2,3] must log the error once, and one notification line each
		// for day:1 and day:3 at 20:00.
		EngineHost.SetField("LocalNotificationsMgr", "LocalNotificationsMgr", "challengeDays", "[1,2,3]");
		EngineHost.Pause();
		Assert.Single(Logged("Error: [LocalNotifications] The data in LocalNotificationMgr should not have day 0 or day 1"));
		Assert.Single(Logged("for day:1 hour:20 minute:0"));
		Assert.Single(Logged("for day:3 hour:20 minute:0"));
	}

	[Fact]
	public void AMysteryBoxDayShowsTheBoxAndAddsItsPrizeToItsSetting()
	{
		Start(TestHost.Start(), null, "LetterPickupProgress", "4");
		// The daily rewards list is replaced by a single mystery box, so the page's reward label
		// names the box.
		EngineHost.SetField("GameController", "GameController", "dailyRewards", "[{\"rewardType\": \"MysteryBox\", \"quantity\": 1}]");
		Assert.Equal(new[] { "HUGO", "4/4", "Reward: a super mystery box" }, Page());
		Collect();
		Assert.True(UI.Instance.GetPanel("MysteryBoxRewards").gameObject.activeSelf);
		// Group 1 is the digits after a comma and group 2 the word before " (now". For example, ",
		// 250 Currency_Coins (now" gives ["250", "Currency_Coins"].
		string[] lPrize = System.Text.RegularExpressions.Regex.Match(Logged("[MysteryBox] Super box: ").Single(), ", (\\d+) (\\w+) \\(now").Groups.Cast<System.Text.RegularExpressions.Group>().Skip(1).Select(g => g.Value).ToArray();
		Assert.Equal(int.Parse(lPrize[0]), Setting(lPrize[1]));
		Assert.Matches("^" + lPrize[0] + " (coins?|gems?|Skateboards?)$", UI.Instance.GetLabel("ManagedLabel MysteryBox_Prize").text);
		// The coin balance rises only when the prize itself is coins.
		Assert.Equal(lPrize[1] == "Currency_Coins" ? int.Parse(lPrize[0]) : 0, Setting("Currency_Coins"));
		Assert.True(EngineHost.Click("ManagedButton MysteryBoxContinue"));
		Assert.False(UI.Instance.GetPanel("MysteryBoxRewards").gameObject.activeSelf);
	}

	[Fact]
	public void JackpotTiersSwapOnAMysteryBoxBonusDay()
	{
		// This bulletin makes the day a MysteryBoxBonus event.
		string lEvent = "{\"Bulletins\": [{\"Type\": \"DailyEventBulletin\", \"Identifier\": \"jackpot\", \"EventType\": \"MysteryBoxBonus\", \"EndTimestamp\": 4102444800000}]}";
		foreach (bool lBonusDay in new[] { false, true })
		{
			TestHost.Start();
			EngineHost.SetServerData("GetBulletins", lBonusDay ? lEvent : null);
			EngineHost.LoadView("Main");
			EngineHost.RunFrames(1);
			MysteryBoxPrizeDistribution lSuper = MysteryBoxManager.Instance.GetPrizeDistribution(MysteryBoxManager.EMysteryBoxType.Super);
			// On a normal day the fourth rarity tier is ignored, and on a bonus day the third, so
			// the two swap.
			Assert.Equal(new[] { false, false, lBonusDay, !lBonusDay }, lSuper.m_rarities.Select(r => r.ShouldBeIgnored()));

			// Dropping the first two tiers leaves only the third and fourth. The box then pays
			// from whichever one is not ignored: 5000 coins normally, 50 gems on a bonus day.
			lSuper.m_rarities.RemoveRange(0, 2);
			MysteryBoxRewardsPage.SetType(MysteryBoxManager.EMysteryBoxType.Super);
			MysteryBoxRewardsPage.Instance.ShowMenu();
			Assert.Equal(lBonusDay ? 0 : 5000, Setting("Currency_Coins"));
			Assert.Equal(lBonusDay ? 50 : 0, Setting("Currency_Gems"));
		}
	}
}
