using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MetricsTests
{
	static void StartGame()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(2);
		// The log is cleared so that only events sent after start are checked.
		EngineHost.Log.Clear();
	}

	static bool Logged(string part) { return EngineHost.Log.Exists(l => l.Contains(part)); }

	[Fact]
	public void ModuleManagerSendsEachEventOnlyToTheServicesWhoseListHoldItsCategory()
	{
		StartGame();
		// GamePlay events go to Unity Analytics and Flurry but never to Google Analytics.
		BrivaRo.Metrics.MetricsManager.LogEvent("GamePlay", "Death", new Dictionary<string, object> { { "Distance", "120" } });
		Assert.True(Logged("[UnityAnalytics] event Death {Distance=120}"));
		Assert.True(Logged("[Flurry] event Death {Distance=120}"));
		Assert.False(Logged("category=GamePlay"));

		EngineHost.Log.Clear();
		BrivaRo.Metrics.MetricsManager.LogEvent("Purchase", "Coins", new Dictionary<string, object> { { "Amount", 5L }, { "Note", "big" } });
		// Purchase events go only to Google Analytics. The label and value come from the numeric
		// parameter; the string parameter is dropped.
		Assert.Equal(new[] { "Log: [GoogleAnalytics] UA-00000000-2 event category=Purchase action=Coins label=Amount value=5" }, EngineHost.Log.ToArray());

		// A null parameter is skipped and the numeric one is still used.
		BrivaRo.Metrics.MetricsManager.LogEvent("Purchase", "Gems", new Dictionary<string, object> { { "Gift", null }, { "Amount", 3L } });
		Assert.True(Logged("action=Gems label=Amount value=3"));
		// An int value is logged the same as the string "120".
		BrivaRo.Metrics.MetricsManager.LogEvent("GamePlay", "Death", new Dictionary<string, object> { { "Distance", 120 } });
		Assert.True(Logged("[Flurry] event Death {Distance=120}"));
	}

	[Fact]
	public void TimedEventReportsItsDurationInMilliseconds()
	{
		StartGame();
		MetricsManager.LogEvent("Tutorial", true);
		System.Threading.Thread.Sleep(50);
		MetricsManager.EndTimedEvent("Tutorial");
		string lTiming = EngineHost.Log.Find(l => l.Contains("timing category=Tutorial"));
		// The offset 9 is the length of "interval=". The upper bound leaves room for a slow
		// machine after the 50 ms sleep.
		Assert.InRange(long.Parse(lTiming.Substring(lTiming.IndexOf("interval=") + 9)), 50, 5000);
	}

	[Fact]
	public void GlobalManagerSendsParametersToFlurryAndGoogleEventsToBoth()
	{
		StartGame();
		// Events with parameters go to Flurry only.
		MetricsManager.LogEventWithParameters("AdvertShown", new Dictionary<string, string> { { "Provider", "Unity" } });
		Assert.True(Logged("[Flurry] event AdvertShown {Provider=Unity}"));
		Assert.False(Logged("[GoogleAnalytics]"));

		// A Google event goes to both: Flurry gets it as Action/Label/Value parameters, and the
		// second tracker gets it as an event.
		MetricsManager.LogGoogleEvent("Run_Distance", "Distance", 500);
		Assert.True(Logged("[Flurry] event Run_Distance {Action=Distance, Label=Distance, Value=500}"));
		Assert.True(Logged("UA-00000000-1 event category=Run_Distance action=Distance label=Distance value=500"));

		EngineHost.Log.Clear();
		// Eleven parameters are more than Flurry accepts per event, so nothing is sent to it.
		MetricsManager.LogEventWithParameters("TooMany", new Dictionary<string, string> { { "0", "" }, { "1", "" }, { "2", "" }, { "3", "" }, { "4", "" }, { "5", "" }, { "6", "" }, { "7", "" }, { "8", "" }, { "9", "" }, { "10", "" } });
		Assert.False(Logged("[Flurry]"));
	}

	[Fact]
	public void PauseHandlersAddedBeforeTheManagerStartsAreKept()
	{
		TestHost.Start();
		EngineHost.LoadView("Main");
		List<bool> lCalls = new List<bool>();
		// The handler is added after the view loads but before its first frame, and it must still
		// fire once, with true, on pause.
		GameController.Instance.PauseCallback += p => lCalls.Add(p);
		EngineHost.RunFrames(1);
		EngineHost.Pause();
		Assert.Equal(new[] { true }, lCalls);
		Assert.True(Logged("UA-00000000-1 session stop"));
	}

	static int SessionGapsLogged() { return EngineHost.Log.FindAll(l => l.Contains("category=TimeBetweenSessions")).Count; }

	[Fact]
	public void TimeBetweenSessionsIsLoggedOnceAsItsBucketAfterMoreThanFiveMinutes()
	{
		string lData = TestHost.Start();
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(2);
		Assert.Equal(0, SessionGapsLogged());
		long lFirstTick;
		// A first session records the tick and logs no gap.
		Assert.True(User.Instance.GetSetting("LastPlayHelperTick", out lFirstTick));

		// Moving the stored tick two days back makes the next resume log one gap, in the "Within 3
		// Days" bucket.
		User.Instance.SetSetting("LastPlayHelperTick", DateTime.Now.AddDays(-2).Ticks);
		TestHost.Start(lData);
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(2);
		EngineHost.Resume();
		EngineHost.RunFrames(2);
		Assert.Equal(1, SessionGapsLogged());
		Assert.True(Logged("action=Within 3 Days label=Within 3 Days value=1"));

		// Nine days back falls in the bucket above one week.
		User.Instance.SetSetting("LastPlayHelperTick", DateTime.Now.AddDays(-9).Ticks);
		EngineHost.Resume();
		EngineHost.RunFrames(1);
		Assert.True(Logged("action=Greater than 1 Week"));
	}
}
