/*
 * Wraps the Chartboost plugin as a lazily created singleton IAdProvider offering interstitials and
 * rewarded videos under fixed location names. Init starts the SDK, subscribes its cache, finish
 * and completion events and caches one ad of each kind; OnDestroy removes the same handlers.
 * showAd stores the caller's callback, and the result arrives later from the dismissal event.
 * Interstitials always report Complete, while rewarded videos report Complete only if the
 * completion event fired first and Skipped otherwise. After each dismissal a fresh ad of that kind
 * is cached if none is ready.
 */
using System;

using UnityEngine;

public class FFChartBoost : MonoBehaviour, IAdProvider
{
	//----------------------------------------
	// Constants
	//----------------------------------------
	
	private const string INTERSTITIAL_NAME = "interstitial";
	/// <summary>
	/// Used for caching, readiness checks and showing alike, so all three refer to the same cached
	/// ad.
	/// </summary>
	private const string VIDEO_NAME = "video";
	
	//----------------------------------------
	// Properties
	//----------------------------------------
	
	public static FFChartBoost Instance { get; private set; }
	
	//----------------------------------------
	// Private Members
	//----------------------------------------
	
	private Action<FFAdverts.AdDisplayResult> _callback;
	/// <summary>
	/// Set by onRewardedVideoCompleted, then read and cleared when the rewarded video is dismissed.
	/// </summary>
	private bool _didReceiveReward;
	private bool _isEnabled = true;


	//----------------------------------------
	// Methods - static
	//----------------------------------------
	
	public static FFChartBoost GetOrCreateGameObject(string appId, string signature, Transform parent)
	{
		// Later calls return the existing instance; their keys and parent are ignored.
		if(Instance == null)
		{
			GameObject go = new GameObject("FFChartBoost");
			Instance = go.AddComponent<FFChartBoost>();
			Instance.Init(appId, signature);
			go.transform.parent = parent;
		}
		
		return Instance;
	}
	
	//----------------------------------------
	// Methods - private
	//----------------------------------------
	
	private void Init(string appId, string signature)
	{
		Chartboost.init(appId, signature, string.Empty, string.Empty, true);
		ChartboostAndroid.setImpressionsUseActivities(true);
		
		Chartboost.didCacheInterstitialEvent += onInterstitialCached;
		Chartboost.didFailToCacheInterstitialEvent += onInterstitialCacheFailed;
		Chartboost.didFinishInterstitialEvent += onInterstitialDismissed;
		Chartboost.didCacheMoreAppsEvent += onMoreAppsCached;
		Chartboost.didFailToCacheMoreAppsEvent += onMoreAppsCacheFailed;
		Chartboost.didFinishMoreAppsEvent += onMoreAppsDismissed;
		Chartboost.didCacheRewardedVideoEvent += onRewardedVideoCached;
		Chartboost.didFailToLoadRewardedVideoEvent += onRewardedVideoCacheFailed;
		Chartboost.didFinishRewardedVideoEvent += onRewardedVideoDismissed;
		Chartboost.didCompleteRewardedVideoEvent += onRewardedVideoCompleted;
		
		Chartboost.cacheInterstitial(INTERSTITIAL_NAME);
		Chartboost.cacheRewardedVideo(VIDEO_NAME);
	}
	
	private void OnDestroy()
	{
		Chartboost.didCacheInterstitialEvent -= onInterstitialCached;
		Chartboost.didFailToCacheInterstitialEvent -= onInterstitialCacheFailed;
		Chartboost.didFinishInterstitialEvent -= onInterstitialDismissed;
		Chartboost.didCacheMoreAppsEvent -= onMoreAppsCached;
		Chartboost.didFailToCacheMoreAppsEvent -= onMoreAppsCacheFailed;
		Chartboost.didFinishMoreAppsEvent -= onMoreAppsDismissed;
		Chartboost.didCacheRewardedVideoEvent -= onRewardedVideoCached;
		Chartboost.didFailToLoadRewardedVideoEvent -= onRewardedVideoCacheFailed;
		Chartboost.didFinishRewardedVideoEvent -= onRewardedVideoDismissed;
		Chartboost.didCompleteRewardedVideoEvent -= onRewardedVideoCompleted;
	}
	
	//----------------------------------------
	// Methods - IAdProvider
	//----------------------------------------
	
	public string getName()
	{
		return "Chartboost";
	}
	
	public bool isAvailable(FFAdSector.AdType type)
	{
		// A disabled provider, or any other type such as OFFERWALL, reports false.
		if(_isEnabled)
		{
			if(type == FFAdSector.AdType.INTERSTITIAL)
			{
				return Chartboost.hasCachedInterstitial(INTERSTITIAL_NAME);
			}
			else if(type == FFAdSector.AdType.REWARDED_VIDEO)
			{
				return Chartboost.hasCachedRewardedVideo(VIDEO_NAME);
			}
		}
		
		return false;
	}
	
	public void showAd(FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback)
	{
		if(isAvailable(type))
		{
			// Only one callback is held; the next interstitial or rewarded-video dismissal
			// consumes it.
			_callback = callback;
			
			if(type == FFAdSector.AdType.INTERSTITIAL)
			{
				Chartboost.showInterstitial(INTERSTITIAL_NAME);
			}
			else if(type == FFAdSector.AdType.REWARDED_VIDEO)
			{
				Chartboost.showRewardedVideo(VIDEO_NAME);
			}
		}
		else
		{
			// A not-ready ad reports NotReady synchronously, without touching the stored callback.
			if(callback != null)
				callback(FFAdverts.AdDisplayResult.NotReady);
		}
	}
	
	//----------------------------------------
	// Event handlers
	//----------------------------------------

	private void onInterstitialCached(string zone)
	{
	}
	
	private void onInterstitialCacheFailed(string zone, string error)
	{
	}
	
	private void onInterstitialDismissed(string zone, string reason)
	{
		// Clearing the callback means a later dismissal with no new showAd reports nothing.
		if(_callback != null)
		{
			_callback(FFAdverts.AdDisplayResult.Complete);
			_callback = null;
		}
		
		// Re-caching is checked on every dismissal, even when no callback was pending.
		if(!isAvailable(FFAdSector.AdType.INTERSTITIAL))
		{
			Chartboost.cacheInterstitial(INTERSTITIAL_NAME);
		}
	}
	
	private void onMoreAppsCached(string zone)
	{
	}
	
	private void onMoreAppsCacheFailed(string zone, string error)
	{
	}
	
	private void onMoreAppsDismissed(string zone, string reason)
	{
	}
	
	private void onRewardedVideoCached(string zone)
	{
	}
	
	private void onRewardedVideoCacheFailed(string zone, string error)
	{
	}
	
	private void onRewardedVideoDismissed(string zone, string reason)
	{
		if(_callback != null)
		{
			// Example: if onRewardedVideoCompleted ran before this dismissal the result is
			// Complete; without it the result is Skipped.
			_callback(_didReceiveReward ? FFAdverts.AdDisplayResult.Complete : FFAdverts.AdDisplayResult.Skipped);
			_callback = null;
			_didReceiveReward = false;
		}
		
		if(!isAvailable(FFAdSector.AdType.REWARDED_VIDEO))
		{
			Chartboost.cacheRewardedVideo(VIDEO_NAME);
		}
	}
	
	private void onRewardedVideoCompleted(int reward)
	{
		_didReceiveReward = true;
	}
	
	//----------------------------------------
	// Public Methods
	//----------------------------------------
	
	public bool isEnabled()
	{
		return this._isEnabled;
	}
	
	public void setEnabled(bool lEnabled)
	{
		this._isEnabled = lEnabled;
	}
}
