/*
 * Drives the game's advert code end to end through the engine host. Each test restarts the game on
 * a data folder with a given GetAdPriority answer and a set of network ads, loads the Main view
 * and runs frames. It then checks either the engine log or the results that the ad manager passes
 * to its callback. Start has to come before any UI or ad call, since it rebuilds the game. The
 * exact sector lists asserted after each restart show that the log then holds only that run's
 * lines.
 */
using System.Collections.Generic;
using HugoAdverts;
using UnityEngine;
using Xunit;

public class AdsTests
{
	/// <summary>
	/// Builds the server's answer; for example, List(3, "", kSaveMe) gives {"DataVersion": 3,
	/// "AdFlags": "", "Sectors": [...SaveMe...]}. The sectors text goes in raw, so callers join
	/// several entries with a comma.
	/// </summary>
	static string List(int version, string flags, string sectors)
	{
		return "{\"DataVersion\": " + version + ", \"AdFlags\": \"" + flags + "\", \"Sectors\": [" + sectors + "]}";
	}

	/// <summary>
	/// The order of the providers matters: with both AdMob and Chartboost ready, the interstitial
	/// test expects Chartboost to be shown and AdMob not.
	/// </summary>
	const string kInterstitial = "{\"Name\": \"GeneralInterstitial\", \"Providers\": [\"Chartboost\", \"AdMob\", \"Vungle\"]}";
	const string kSaveMe = "{\"Name\": \"SaveMe\", \"Providers\": [\"UnityAds\"]}";

	/// <summary>Starts the game on the data folder with the server's list (null: unreachable) and the networks' ads ("AdMob interstitial").</summary>
	static void Start(string data, string list, params string[] ads)
	{
		TestHost.Start(data);
		EngineHost.SetServerData("GetAdPriority", list);
		foreach (string a in ads)
		{
			string[] lAd = a.Split(' ');
			// With no third word the ad is "ready"; "Chartboost video skip" gives the state skip,
			// which ends as Skipped.
			EngineHost.SetAd(lAd[0], lAd[1], lAd.Length > 2 ? lAd[2] : "ready");
		}
		EngineHost.LoadView("Main");
		EngineHost.RunFrames(1);
	}

	static List<string> Sectors()
	{
		List<string> lSectors = new List<string>();
		foreach (string l in EngineHost.Log)
			if (l.StartsWith("Log: FNAP - Create Ad Sector ") && l.EndsWith(" Complete")) lSectors.Add(l.Split(' ')[6]);
		return lSectors;
	}

	/// <summary>
	/// Counts log lines containing the text anywhere, so a short part such as "] show" matches any
	/// network's show line.
	/// </summary>
	static int Logged(string part) { return EngineHost.Log.FindAll(l => l.Contains(part)).Count; }

	[Fact]
	public void SectorsComeFromTheServerListElseTheSavedListElseTheBundledOne()
	{
		// One data folder is kept across all four starts, so the list saved by one run is still
		// there for the next.
		string lData = TestHost.Start();
		// With the server unreachable and nothing saved yet, the bundled list gives four sectors.
		Start(lData, null);
		Assert.Equal(new[] { "GeneralInterstitial", "MenuRewards", "SaveMe", "StartBoost" }, Sectors());

		Start(lData, List(3, "", kInterstitial + "," + kSaveMe));
		Assert.Equal(new[] { "GeneralInterstitial", "SaveMe" }, Sectors());

		// Unreachable again: the two sectors saved from version 3 are used, not the bundled four.
		Start(lData, null);
		Assert.Equal(new[] { "GeneralInterstitial", "SaveMe" }, Sectors());

		// The same version again: the saved list stands, not the answer.
		Start(lData, List(3, "", "{\"Name\": \"StartBoost\", \"Providers\": [\"UnityAds\"]}"));
		Assert.Equal(new[] { "GeneralInterstitial", "SaveMe" }, Sectors());
	}

	[Fact]
	public void InterstitialAsAwardsPageClosesShowsTheFirstNetworkWithAnAdOrNothing()
	{
		Start(TestHost.Start(), List(3, "", kInterstitial), "AdMob interstitial");
		UI.Instance.ShowInterstitial();
		Assert.Equal(1, Logged("[Flurry] event AdvertShown {Network=AdMob, Space=GeneralInterstitial}"));
		Assert.Equal(1, Logged("[AdMob] show interstitial"));
		EngineHost.RunFrames(1);
		Assert.Equal(1, Logged("[AdMob] interstitial closed"));

		Start(TestHost.Start(), List(3, "", kInterstitial), "AdMob interstitial", "Chartboost interstitial");
		UI.Instance.ShowInterstitial();
		EngineHost.RunFrames(1);
		Assert.Equal(1, Logged("[Chartboost] interstitial at interstitial closed"));
		Assert.Equal(0, Logged("[AdMob] show"));

		Start(TestHost.Start(), List(3, "", kInterstitial));
		UI.Instance.ShowInterstitial();
		EngineHost.RunFrames(1);
		Assert.Equal(0, Logged("AdvertShown"));
		Assert.Equal(0, Logged("] show"));
	}

	[Fact]
	public void RewardedVideoCompletesWithMusicPausedMeanwhileSkipsWhenClosedEarlyAndIsNotReadyWithNone()
	{
		List<FFAdverts.AdDisplayResult> lResults = new List<FFAdverts.AdDisplayResult>();
		IAdManager lAds = new SelnoRelAdManager();
		Start(TestHost.Start(), null, "UnityAds video");
		lAds.showAd(AdSector.SAVE_ME, r => lResults.Add(r));
		Assert.True(MusicBehaviour.Instance.paused);
		Assert.Empty(lResults);
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { FFAdverts.AdDisplayResult.Complete }, lResults);
		Assert.False(MusicBehaviour.Instance.paused);
		Assert.Equal(0f, Time.timeScale);

		lResults.Clear();
		Start(TestHost.Start(), null, "Chartboost video skip");
		lAds.showAd(AdSector.SAVE_ME, r => lResults.Add(r));
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { FFAdverts.AdDisplayResult.Skipped }, lResults);

		lResults.Clear();
		Start(TestHost.Start(), null);
		lAds.showAd(AdSector.SAVE_ME, r => lResults.Add(r));
		Assert.Equal(new[] { FFAdverts.AdDisplayResult.NotReady }, lResults);
	}

	[Fact]
	public void CooldownHoldsBackTheNextInterstitialAndAVersionBlacklistDropsItsSectors()
	{
		IAdManager lAds = new SelnoRelAdManager();
		Start(TestHost.Start(), List(3, "AD_COOLDOWN=60", kInterstitial), "AdMob interstitial");
		UI.Instance.ShowInterstitial();
		EngineHost.RunFrames(1);
		// AdMob itself holds a ready interstitial, yet the manager reports the sector unavailable:
		// the 60-second cooldown from AD_COOLDOWN starts at the shown ad, and only one frame has
		// passed since.
		Assert.True(FFAdMob.Instance.isAvailable(FFAdSector.AdType.INTERSTITIAL));
		Assert.False(lAds.isAdSectorAvailable(AdSector.INTERSTITIAL));

		// The build (1.00.01) is past AD_VERSION_MAX 1.00.00, so the blacklist applies; under 1.00.02 it does not.
		Start(TestHost.Start(), List(3, "AD_VERSION_MAX=1.00.00,AD_VERSION_BLACKLIST=|SaveMe", kInterstitial + "," + kSaveMe));
		Assert.Equal(new[] { "GeneralInterstitial" }, Sectors());
		Start(TestHost.Start(), List(3, "AD_VERSION_MAX=1.00.02,AD_VERSION_BLACKLIST=|SaveMe", kInterstitial + "," + kSaveMe));
		Assert.Equal(new[] { "GeneralInterstitial", "SaveMe" }, Sectors());
	}

	[Fact]
	public void TheResumeThatClosesAnAdKeepsTheListAndTheNextReloadsIt()
	{
		Start(TestHost.Start(), List(3, "", kInterstitial), "AdMob interstitial");
		// A newer list (version 4) is set before the ad closes; the close alone leaves the sectors
		// as they were, while a later pause and resume picks the new list up.
		EngineHost.SetServerData("GetAdPriority", List(4, "", kSaveMe));
		UI.Instance.ShowInterstitial();
		EngineHost.RunFrames(1);
		Assert.Equal(1, Logged("[AdMob] interstitial closed"));
		Assert.Equal(new[] { "GeneralInterstitial" }, Sectors());

		EngineHost.Pause();
		EngineHost.Resume();
		Assert.Equal(new[] { "GeneralInterstitial", "SaveMe" }, Sectors());
	}

	[Fact]
	public void FailedLoadsAreRetriedEveryFiveSeconds()
	{
		Start(TestHost.Start(), null);
		// After six one-second frames with no ads, every load has failed. The asserts place the
		// next retry after 9 s and by 11 s, which is five seconds after a retry near 5 s.
		EngineHost.RunFrames(6, 1f);
		EngineHost.SetAd("AdMob", "interstitial", "ready");
		EngineHost.SetAd("Flurry", "video", "skip");
		EngineHost.RunFrames(3, 1f);
		Assert.False(FFAdMob.Instance.isAvailable(FFAdSector.AdType.INTERSTITIAL));
		EngineHost.RunFrames(2, 1f);
		Assert.True(FFAdMob.Instance.isAvailable(FFAdSector.AdType.INTERSTITIAL));

		// Flurry's video, retried the same way through FFFlurryAds, reports Skipped when closed early.
		List<FFAdverts.AdDisplayResult> lResults = new List<FFAdverts.AdDisplayResult>();
		new SelnoRelAdManager().showAd(AdSector.SAVE_ME, r => lResults.Add(r));
		EngineHost.RunFrames(1);
		Assert.Equal(1, Logged("[Flurry] event AdvertShown {Network=Flurry, Space=SaveMe}"));
		Assert.Equal(new[] { FFAdverts.AdDisplayResult.Skipped }, lResults);
	}
}
