// Stand-in for the Chartboost plugin: interstitials and rewarded videos cached per location when the host says
// Chartboost has one (see AdNetwork.cs), answered through its did* events. A video watched to the end fires
// didCompleteRewardedVideo before didFinish; one closed early fires only didFinish.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Chartboost
{
#pragma warning disable 0067, 0414 // More Apps is never cached by the game, so its events never fire.
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string, string> didFailToCacheInterstitialEvent;
	public static event Action<string, string> didFinishInterstitialEvent;
	public static event Action<string> didCacheMoreAppsEvent;
	public static event Action<string, string> didFailToCacheMoreAppsEvent;
	public static event Action<string, string> didFinishMoreAppsEvent;
	public static event Action<string> didCacheRewardedVideoEvent;
	public static event Action<string, string> didFailToLoadRewardedVideoEvent;
	public static event Action<string, string> didFinishRewardedVideoEvent;
	public static event Action<int> didCompleteRewardedVideoEvent;
#pragma warning restore 0067, 0414

	static readonly HashSet<string> s_Cached = new HashSet<string>();

	internal static void Reset()
	{
		didCacheInterstitialEvent = didCacheMoreAppsEvent = didCacheRewardedVideoEvent = null;
		didFailToCacheInterstitialEvent = didFinishInterstitialEvent = didFailToCacheMoreAppsEvent = null;
		didFinishMoreAppsEvent = didFailToLoadRewardedVideoEvent = didFinishRewardedVideoEvent = null;
		didCompleteRewardedVideoEvent = null;
		s_Cached.Clear();
	}

	/// <summary>
	/// Only logs the app id in this stub. The plugin starts the Chartboost SDK with these
	/// arguments, but here appSignature, unityVersion, gameObjectName and autoCache are ignored.
	/// </summary>
	public static void init(string appId, string appSignature, string unityVersion, string gameObjectName, bool autoCache)
	{
		Debug.Log("[Chartboost] init " + appId);
	}

	public static void cacheInterstitial(string location)
	{
		AdNetwork.Load("Chartboost", "interstitial", "interstitial at " + location, () =>
		{
			s_Cached.Add("interstitial " + location);
			if (didCacheInterstitialEvent != null) didCacheInterstitialEvent(location);
		}, () =>
		{
			if (didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent(location, "No ad found");
		});
	}

	public static void cacheRewardedVideo(string location)
	{
		AdNetwork.Load("Chartboost", "video", "rewarded video at " + location, () =>
		{
			s_Cached.Add("video " + location);
			if (didCacheRewardedVideoEvent != null) didCacheRewardedVideoEvent(location);
		}, () =>
		{
			if (didFailToLoadRewardedVideoEvent != null) didFailToLoadRewardedVideoEvent(location, "No ad found");
		});
	}

	public static bool hasCachedInterstitial(string location) { return s_Cached.Contains("interstitial " + location); }
	public static bool hasCachedRewardedVideo(string location) { return s_Cached.Contains("video " + location); }

	public static void showInterstitial(string location)
	{
		if (!s_Cached.Remove("interstitial " + location)) return;
		AdNetwork.Show("Chartboost", "interstitial", "interstitial at " + location, early =>
		{
			if (didFinishInterstitialEvent != null) didFinishInterstitialEvent(location, "closed");
		});
	}

	public static void showRewardedVideo(string location)
	{
		if (!s_Cached.Remove("video " + location)) return;
		AdNetwork.Show("Chartboost", "video", "rewarded video at " + location, early =>
		{
			// The reward passed is fixed at 1 in this stub, unlike the plugin, which passes the
			// reward amount configured on the Chartboost dashboard.
			if (!early && didCompleteRewardedVideoEvent != null) didCompleteRewardedVideoEvent(1);
			if (didFinishRewardedVideoEvent != null) didFinishRewardedVideoEvent(location, early ? "closed early" : "watched");
		});
	}
}

public static class ChartboostAndroid
{
	public static void setImpressionsUseActivities(bool impressionsUseActivities)
	{
		Debug.Log("[Chartboost] impressions use activities: " + impressionsUseActivities);
	}
}
