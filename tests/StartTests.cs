/*
 * Covers start-up and the services it brings up: the loading view with its rotating hints up to
 * the main menu, the hint table's gap check, ResMan lookup across a theme context, User settings
 * kept across a restart of the same data folder, the pause callback, the message popup and the
 * localisation fallback. Each test starts a fresh host first.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	static string HintShown() { return UI.Instance.GetLabel("ManagedLabel Hint").text; }

	[Fact]
	public void LoadingPageShowsHintsAsTheBarFillsThenTheMainMenuWhoseBackButtonQuits()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		Assert.Equal(GameController.State.Intro, GameController.Instance.state);
		string lFirstHint = HintShown();
		// Within 90 frames the loading panel is still up and the hint has changed, still with the
		// "Tip: " prefix.
		EngineHost.RunFrames(90);
		Assert.True(UI.Instance.GetPanel("Loading").gameObject.activeSelf);
		Assert.NotEqual(lFirstHint, HintShown());
		Assert.StartsWith("Tip: ", HintShown());

		// 131 frames in total reach the main menu and hide the loading panel.
		EngineHost.RunFrames(40);
		Assert.Equal(GameController.State.MainMenu, GameController.Instance.state);
		Assert.False(UI.Instance.GetPanel("Loading").gameObject.activeSelf);
		Assert.Contains("== panel MainMenu ==", EngineHost.ScreenText());

		// Escape on the main menu quits the application.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.True(EngineHost.HasQuit);
	}

	[Fact]
	public void HintsAfterAGapInTheTableAreReportedAndNeverShownAndTheLastHintStays()
	{
		TestHost.Start();
		// A fresh folder for each run, so overlay files from other runs cannot mix in.
		string lOverlay = Path.Combine(Path.GetTempPath(), "game-tests", "gap-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(lOverlay, "Localisation"));
		// Hint_1 and Hint_2 are absent, so Hint_3 lies beyond a gap.
		File.WriteAllText(Path.Combine(lOverlay, "Localisation", "English.txt"), "Hint_Prefix=Tip:\nHint_0=zero\nHint_3=three\n");
		EngineHost.OverlayPath = lOverlay;
		EngineHost.LoadView("Main");
		Assert.Contains("Error: Expected hints to have a continuous index, but there is a missing hint at index:2. No hints above this will be shown", EngineHost.Log);

		HashSet<string> lShown = new HashSet<string>();
		// For 120 frames only "Tip: zero" appears, so the one usable hint stays and nothing
		// throws.
		for (int i = 0; i < 120; i++)
		{
			EngineHost.RunFrames(1);
			lShown.Add(HintShown());
		}
		Assert.Equal(new HashSet<string> { "Tip: zero" }, lShown);
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void ResManHasAFileThatOnlyAnEarlierThemeOfTheContextIndexesAsALoadFindsIt()
	{
		TestHost.Start();
		ResMan lResMan = new ResMan();
		ResMan.ThemeData lCore = new ResMan.ThemeData();
		lCore.LoadFromString("1\ncat/dead.prefab");
		lResMan.LoadThemeFromData("Core", lCore);
		lResMan.LoadThemeFromData("Forest", new ResMan.ThemeData());
		// Core indexes the file and Forest is empty, so under the Core.Forest context both the
		// load and HasFile find it through Core.
		lResMan.PushThemeContext(new ResMan.Context("Core.Forest"));
		GameObject lObject;
		Assert.True(lResMan.TryLoadObject("cat/dead.prefab", out lObject));
		Assert.True(lResMan.HasFile("cat/dead.prefab"));
	}

	[Fact]
	public void SettingsSurviveARestart()
	{
		// Start returns the data folder; passing it back to Start later restarts on the same saved
		// settings.
		string lData = TestHost.Start();
		EngineHost.LoadView("Main");
		User.Instance.SetSetting("Name", "Ada");
		User.Instance.SetSetting("Best", 120L);
		// IncrementSetting returns the new total: 0 + 3 = 3, and after the restart 3 + 2 = 5.
		Assert.Equal(3, User.Instance.IncrementSetting("Coins", 3));
		EngineHost.RunFrames(1);
		long lFirstPlayed;
		Assert.True(User.Instance.GetSetting("FirstPlayedDate", out lFirstPlayed));

		TestHost.Start(lData);
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
		string lName;
		long lBest, lFirstPlayedAgain;
		Assert.True(User.Instance.GetSetting("Name", out lName) && lName == "Ada");
		Assert.True(User.Instance.GetSetting("Best", out lBest) && lBest == 120L);
		Assert.Equal(5, User.Instance.IncrementSetting("Coins", 2));
		// FirstPlayedDate is written on the first frame and stays the same after the restart.
		Assert.True(User.Instance.GetSetting("FirstPlayedDate", out lFirstPlayedAgain) && lFirstPlayedAgain == lFirstPlayed);
	}

	[Fact]
	public void AnUnsetOrUnreadableSettingReportsFalse()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		int lNumber;
		bool lFlag;
		Assert.False(User.Instance.GetSetting("Missing", out lNumber));
		User.Instance.SetSetting("Name", "Ada");
		// A stored string cannot be read as a bool, so the read reports false.
		Assert.False(User.Instance.GetSetting("Name", out lFlag));
		Assert.False(User.Instance.CheckPurchase(7));
	}

	[Fact]
	public void PauseAndResumeReachThePauseCallback()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		List<bool> lCalls = new List<bool>();
		GameController.Instance.PauseCallback += p => lCalls.Add(p);
		EngineHost.Pause();
		EngineHost.Resume();
		// The callback runs with true on pause, then false on resume, in that order.
		Assert.Equal(new[] { true, false }, lCalls);
	}

	[Fact]
	public void TheMessagePopupClosesOnOkAndRunsItsCallback()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		bool lClosed = false;
		SingletonUIPanel<Message>.Instance.DisplaySimpleMessage("Title", "Body", () => lClosed = true);
		// Both singleton accessors give the same Message instance.
		Assert.Same(SingletonUIPanel<Message>.Instance, UISingletonScreen<Message>.Instance);
		Assert.Contains("| Body", EngineHost.ScreenText());
		Assert.True(EngineHost.Click("ManagedButton MessageOk"));
		Assert.True(lClosed);
		Assert.False(UI.Instance.GetPanel("Message").gameObject.activeSelf);
	}

	[Fact]
	public void AMissingLocalisationComesBackAsItsKey()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		// An unknown key comes back unchanged; a known key gives its table text.
		Assert.Equal("No_Such_Key", LocalisationManager.Instance.GetLocalisation("No_Such_Key"));
		Assert.Equal("Tip:", LocalisationManager.Instance.GetLocalisation("Hint_Prefix"));
	}
}
