/*
 * Wraps the AdMob interstitial plugin as a lazily created singleton IAdProvider that FFAdverts can
 * query and show. GetOrCreateGameObject builds the component once, and Init subscribes to the
 * plugin's load events and requests the first interstitial. showAd displays a ready interstitial
 * and marks it shown, so the next resume from pause requests a replacement. A failed load instead
 * schedules one delayed retry through _DelayedRecache, which SetAllowedToRecache can hold back.
 * Only the INTERSTITIAL type is ever reported available.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using HugoAdverts;
using Prime31;
using MoonBugUtils;

public class FFAdMob : MonoBehaviour, IAdProvider
{
	//----------------------------------------
	// Constants
	//----------------------------------------

	private const float RECACHE_DELAY = 5f;

	//----------------------------------------
	// Properties
	//----------------------------------------

	public static FFAdMob Instance { get; private set; }

	//----------------------------------------
	// Private Members
	//----------------------------------------

	private string _adId;
	private bool _shown;
	/// <summary>
	/// Guards onInterstitialFailed so repeated failures start at most one retry coroutine;
	/// _DelayedRecache clears it after its request.
	/// </summary>
	private bool _delayedRecacheActive = false;

	private bool _isEnabled = true;
	private bool _allowedToRecache = true;


	//----------------------------------------
	// Methods - static
	//----------------------------------------

	public static FFAdMob GetOrCreateGameObject(string appID, Transform parent)
	{
		// Later calls return the existing instance unchanged and ignore their appID and parent.
		if(Instance == null)
		{
			GameObject go = new GameObject("AdMob");
			Instance = go.AddComponent<FFAdMob>();
			Instance.Init(appID);
			go.transform.parent = parent;
		}
		
		return Instance;
	}

	//----------------------------------------
	// Methods - private
	//----------------------------------------

	private void Init(string appID)
	{
		_adId = appID;

		// Instance is assigned just before Init runs, so these handlers belong to this component;
		// OnDestroy removes the same two.
		AdMob.interstitialReceivedAdEvent += Instance.onInterstitialReceived;
		AdMob.interstitialFailedToReceiveAdEvent += Instance.onInterstitialFailed;

		AdMob.requestInterstital(appID, appID);
	}

	void OnDestroy()
	{
		AdMob.interstitialReceivedAdEvent -= onInterstitialReceived;
		AdMob.interstitialFailedToReceiveAdEvent -= onInterstitialFailed;
	}

	void OnApplicationPause(bool lPaused)
	{
		if(!lPaused)
		{
			// Set by showAd, so the first resume after a display requests a fresh interstitial and
			// clears the flag; resumes with nothing shown request nothing.
			if(_shown)
			{
				AdMob.requestInterstital(_adId, _adId);
				_shown = false;
			}
		}
	}

	//----------------------------------------
	// Methods - IAdProvider
	//----------------------------------------

	public string getName()
	{
		return "AdMob";
	}

	public bool isAvailable(FFAdSector.AdType type)
	{	
		// && binds tighter than ?:, so the plugin is asked only when the provider is enabled and
		// the type is INTERSTITIAL; every other case returns false.
		return _isEnabled && type == FFAdSector.AdType.INTERSTITIAL ? AdMob.isInterstitalReady() : false;		
	}

	public void showAd(FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback)
	{	
		if(isAvailable(type))
		{
			AdMob.displayInterstital();
			_shown = true;
			// Complete is reported straight after the display call, not when the ad closes.
			if(callback != null)
				callback(FFAdverts.AdDisplayResult.Complete);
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

	private void onInterstitialReceived()
	{
	}

	private void onInterstitialFailed(string error)
	{		
		if(!_delayedRecacheActive)
		{
			this._delayedRecacheActive = true;
			StartCoroutine(_DelayedRecache());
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

	//----------------------------------------
	// Coroutines
	//----------------------------------------
	
	IEnumerator _DelayedRecache()
	{
		yield return new WaitForSeconds(RECACHE_DELAY);
		// After the 5 second wait, polls once per frame until SetAllowedToRecache(true), so a
		// held-back retry still fires later.
		while(!_allowedToRecache)
		{
			yield return null;
		}
		
		AdMob.requestInterstital(_adId, _adId);
		
		this._delayedRecacheActive = false;
	}
	
	//Public Methods

	public void SetAllowedToRecache(bool lCanRecache)
	{
		_allowedToRecache = lCanRecache;
	}
}
