using System;

/// <summary>
/// The game's Flurry ads: one interstitial and one video space, fetched up front. A shown ad reports Complete when
/// it closes, or Skipped for a video closed before its end, and its space is fetched again; a failed fetch is
/// retried later by FFFlurryAds.
/// </summary>
public static class FFFlurry
{
	private static string s_InterstitialSpace;
	private static string s_VideoSpace;
	private static Action<FFAdverts.AdDisplayResult> s_Callback;
	private static bool s_VideoCompleted;

	public static void initialise(string pApiKey)
	{
		FlurryAndroid.startSession(pApiKey);
		FlurryAndroid.spaceDidFailToReceiveAdEvent += OnFetchFailed;
		FlurryAndroid.onVideoCompletedEvent += OnVideoCompleted;
		FlurryAndroid.onAdClosedEvent += OnAdClosed;
	}

	public static void setAdSpaces(string pInterstitialSpace, string pVideoSpace)
	{
		s_InterstitialSpace = pInterstitialSpace;
		s_VideoSpace = pVideoSpace;
		FlurryAndroid.fetchAdsForSpace(s_InterstitialSpace, FlurryAdSize.FULLSCREEN);
		FlurryAndroid.fetchAdsForSpace(s_VideoSpace, FlurryAdSize.FULLSCREEN);
	}

	public static bool isAvailable(FFAdSector.AdType pType)
	{
		string lSpace = Space(pType);
		return lSpace != null && FlurryAndroid.isAdAvailableForSpace(lSpace, FlurryAdSize.FULLSCREEN);
	}

	public static void showAd(FFAdSector.AdType pType, Action<FFAdverts.AdDisplayResult> pCallback)
	{
		if (!isAvailable(pType))
		{
			if (pCallback != null)
				pCallback(FFAdverts.AdDisplayResult.NotReady);
			return;
		}
		s_Callback = pCallback;
		s_VideoCompleted = false;
		FlurryAndroid.displayAd(Space(pType), FlurryAdSize.FULLSCREEN);
	}

	private static string Space(FFAdSector.AdType pType)
	{
		switch (pType)
		{
			case FFAdSector.AdType.INTERSTITIAL: return s_InterstitialSpace;
			case FFAdSector.AdType.REWARDED_VIDEO: return s_VideoSpace;
		}
		return null;
	}

	private static void OnFetchFailed(string pSpace)
	{
		FFFlurryAds.Instance.DelayedRecache(pSpace);
	}

	private static void OnVideoCompleted(string pSpace)
	{
		s_VideoCompleted = true;
	}

	private static void OnAdClosed(string pSpace)
	{
		Action<FFAdverts.AdDisplayResult> lCallback = s_Callback;
		s_Callback = null;
		if (lCallback != null)
			lCallback(pSpace == s_VideoSpace && !s_VideoCompleted ? FFAdverts.AdDisplayResult.Skipped : FFAdverts.AdDisplayResult.Complete);
		FlurryAndroid.fetchAdsForSpace(pSpace, FlurryAdSize.FULLSCREEN);
	}
}
