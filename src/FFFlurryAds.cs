/*
 * Thin IAdProvider wrapper over the FFFlurry helper, created once as a singleton like the other
 * providers. Init passes the key and the two ad space names to FFFlurry. Availability is
 * FFFlurry's answer gated by _isEnabled, and showing is handed to FFFlurry.showAd with the
 * caller's callback. DelayedRecache schedules at most one pending refetch per ad space, each
 * waiting RECACHE_DELAY seconds and then until SetAllowedToRecache allows it.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

public class FFFlurryAds : MonoBehaviour, IAdProvider
{
	//----------------------------------------
	// Constants
	//----------------------------------------

	private const float RECACHE_DELAY = 5f;	//Flurry doesn't specify a reload timeframe

	//----------------------------------------
	// Properties
	//----------------------------------------

	public static FFFlurryAds Instance { get; private set; }

	//----------------------------------------
	// Private Members
	//----------------------------------------

	private List<string> m_ActiveDelayedCaches;

	private bool _isEnabled = true;
	/// <summary>
	/// While false, pending refetches wait instead of firing.
	/// </summary>
	private bool _allowedToRecache = true;

	//----------------------------------------
	// Methods - static
	//----------------------------------------

	public static FFFlurryAds GetOrCreateGameObject(string appId, string interstitialSpace, string videoSpace, Transform parent)
	{
		// Later calls return the existing instance; their arguments are ignored.
		if(Instance == null)
		{
			GameObject go = new GameObject("FFFlurryAds");
			Instance = go.AddComponent<FFFlurryAds>();
			Instance.Init(appId, interstitialSpace, videoSpace);
			go.transform.parent = parent;
		}
		
		return Instance;
	}

	//----------------------------------------
	// Methods - private
	//----------------------------------------

	private void Init(string appId, string interstitialSpace, string videoSpace)
	{
		FFFlurry.initialise(appId);
		FFFlurry.setAdSpaces(interstitialSpace, videoSpace);
	}

	//----------------------------------------
	// Methods - IAdProvider
	//----------------------------------------

	public string getName()
	{
		return "Flurry";
	}

	public bool isAvailable(FFAdSector.AdType type)
	{
		// A disabled provider reports no ad of any type.
		return this._isEnabled ? FFFlurry.isAvailable(type) : false;
	}

	public void showAd(FFAdSector.AdType type, Action<FFAdverts.AdDisplayResult> callback)
	{
		// Neither _isEnabled nor availability is checked here; the result and callback are left to
		// FFFlurry.showAd.
		FFFlurry.showAd(type, callback);
	}

	//----------------------------------------
	// Public static Methods
	//----------------------------------------

	public static void LogEventWithParameters(string lEvent, Dictionary<string, string> lParams, bool lIsTimed)
	{

	}

	public static void LogEvent(string lLogEvent, bool lIsTimed)
	{

	}

	public static void EndTimedEvent(string lEventName)
	{

	}

	public static void EndTimedEvent(string lEventName, Dictionary<string, string> lParams)
	{

	}

	public static void SetAge(int lAge)
	{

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
	
	public void DelayedRecache(string lSpace)
	{
		// Created on first use; holds each space with a pending refetch so repeat requests for
		// that space are ignored.
		if(m_ActiveDelayedCaches == null)
		{
			m_ActiveDelayedCaches = new List<string>();
		}
		
		if(!m_ActiveDelayedCaches.Contains(lSpace))
		{
			m_ActiveDelayedCaches.Add(lSpace);
			StartCoroutine(_DelayedRecache(lSpace));
		}
	}
	
	IEnumerator _DelayedRecache(string lSpace)
	{
		yield return new WaitForSeconds(RECACHE_DELAY);
		// After the delay, polls once per frame while recaching is disallowed.
		while(!_allowedToRecache)
		{
			yield return null;
		}
		
		FlurryAndroid.fetchAdsForSpace(lSpace, FlurryAdSize.FULLSCREEN); //Have to fetch to enable some video adverts
		// Removing the space after the fetch lets a later DelayedRecache call for it schedule
		// again.
		m_ActiveDelayedCaches.Remove(lSpace);
	}

	//Public Methods

	public void SetAllowedToRecache(bool lCanRecache)
	{
		_allowedToRecache = lCanRecache;
	}
}
