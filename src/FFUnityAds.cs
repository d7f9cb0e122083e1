/*
 * Wraps Unity Ads as a lazily created singleton IAdProvider that serves rewarded video from one
 * zone. Init configures the SDK only when Advertisement.isSupported. showAd stores the caller's
 * callback and shows the zone with the game paused, and adDisplayCallback maps the SDK's
 * ShowResult to FFAdverts.AdDisplayResult.
 */
using System;

using UnityEngine;
using UnityEngine.Advertisements;

public class FFUnityAds : MonoBehaviour, IAdProvider
{
	//----------------------------------------
	// Properties
	//----------------------------------------
	
	public static FFUnityAds Instance { get; private set; }
	
	//----------------------------------------
	// Private Members
	//----------------------------------------
	
	private string _zoneId;

	private Action<FFAdverts.AdDisplayResult> _callback;
	private bool _isEnabled = true;
		
	
	//----------------------------------------
	// Methods - static
	//----------------------------------------
	
	public static FFUnityAds GetOrCreateGameObject(string appId, string zoneId, Transform parent)
	{
		// Later calls return the existing instance; their arguments are ignored.
		if(Instance == null)
		{
			GameObject go = new GameObject("FFUnityAds");
			Instance = go.AddComponent<FFUnityAds>();
			Instance.Init(appId, zoneId);
			go.transform.parent = parent;
		}
		
		return Instance;
	}
	
	//----------------------------------------
	// Methods - private
	//----------------------------------------
	
	private void Init(string appId, string zoneId)
	{
		if(Advertisement.isSupported)
		{
			// On unsupported platforms _zoneId stays unset; isAvailable then stops at isSupported
			// and never queries the zone.
			_zoneId = zoneId;
			Advertisement.allowPrecache = true;
			Advertisement.Initialize(appId, false);
		}
	}
	
	//----------------------------------------
	// Methods - IAdProvider
	//----------------------------------------
	
	public string getName()
	{
		return "UnityAds";
	}
	
	public bool isAvailable(FFAdSector.AdType type)
	{	
		// && binds before ?:, so only an enabled provider asked for REWARDED_VIDEO checks the SDK;
		// interstitial requests always return false.
		return this._isEnabled && type == FFAdSector.AdType.REWARDED_VIDEO ? Advertisement.isSupported && Advertisement.isReady(_zoneId) : false;
	}
	
	public void showAd(FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback)
	{	
		if(isAvailable(type))
		{
			_callback = callback;
			
			// pause = true makes the SDK pause the game while the ad plays, and resultCallback
			// routes the outcome to adDisplayCallback.
			var options = new ShowOptions{pause = true, resultCallback = adDisplayCallback};
			Advertisement.Show(_zoneId, options);
		}
		else
		{
			if(callback != null)
				callback(FFAdverts.AdDisplayResult.NotReady);
		}
	}
	
	//----------------------------------------
	// Event handlers
	//----------------------------------------

	private void adDisplayCallback(ShowResult result)
	{
		if(_callback != null)
		{
			// Failed, Finished and Skipped map directly; any other ShowResult value calls nothing.
			switch(result)
			{
				case ShowResult.Failed: _callback(FFAdverts.AdDisplayResult.Failed); break;
				case ShowResult.Finished: _callback(FFAdverts.AdDisplayResult.Complete); break;
				case ShowResult.Skipped: _callback(FFAdverts.AdDisplayResult.Skipped); break;
			}
		}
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
