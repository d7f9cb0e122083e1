// Stand-in for the Flurry Android SDK bridge: nothing leaves the machine; the session and each event are written
// to the log. Its ads: a space whose name holds "Video" serves videos, any other interstitials; a fetch fills the
// space when the host says Flurry has an ad of that kind (see stubs/Ads/AdNetwork.cs), answered by the space events.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FlurryAdSize { FULLSCREEN }

public static class FlurryAndroid
{
	public static event Action<string> spaceDidReceiveAdEvent;
	public static event Action<string> spaceDidFailToReceiveAdEvent;
	/// <summary>An ad of the space closed; for a video, after onVideoCompletedEvent if it was watched to the end.</summary>
	public static event Action<string> onAdClosedEvent;
	public static event Action<string> onVideoCompletedEvent;

	static readonly HashSet<string> s_Filled = new HashSet<string>();

	internal static void ResetAds()
	{
		spaceDidReceiveAdEvent = spaceDidFailToReceiveAdEvent = onAdClosedEvent = onVideoCompletedEvent = null;
		s_Filled.Clear();
	}

	static string Kind(string space) { return space.Contains("Video") ? "video" : "interstitial"; }

	public static void fetchAdsForSpace(string space, FlurryAdSize size)
	{
		AdNetwork.Load("Flurry", Kind(space), Kind(space) + " in space " + space, () =>
		{
			s_Filled.Add(space);
			if (spaceDidReceiveAdEvent != null) spaceDidReceiveAdEvent(space);
		}, () =>
		{
			if (spaceDidFailToReceiveAdEvent != null) spaceDidFailToReceiveAdEvent(space);
		});
	}

	public static bool isAdAvailableForSpace(string space, FlurryAdSize size) { return s_Filled.Contains(space); }

	public static void displayAd(string space, FlurryAdSize size)
	{
		if (!s_Filled.Remove(space)) return;
		AdNetwork.Show("Flurry", Kind(space), Kind(space) + " in space " + space, early =>
		{
			if (Kind(space) == "video" && !early && onVideoCompletedEvent != null) onVideoCompletedEvent(space);
			if (onAdClosedEvent != null) onAdClosedEvent(space);
		});
	}
	static string Describe(Dictionary<string, string> parameters)
	{
		if (parameters == null) return "";
		List<string> lPairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters) lPairs.Add(p.Key + "=" + p.Value);
		return " {" + string.Join(", ", lPairs) + "}";
	}

	public static void startSession(string apiKey) { Debug.Log("[Flurry] session start " + apiKey); }
	public static void setAge(int age) { Debug.Log("[Flurry] age " + age); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Debug.Log("[Flurry] event " + eventName + (isTimed ? " (timed)" : "") + Describe(parameters));
	}

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("[Flurry] end timed event " + eventName + Describe(parameters));
	}
}
