/*
 * Holds the ad providers for one named placement and ad type, in a given priority order. The
 * constructor walks the order names and keeps the first provider whose name matches
 * case-insensitively, dropping names with no match. isReady and showAd walk that list in order.
 * showAd hands the ad to the first available provider, logs a metrics event whether or not an ad
 * was shown, and reports Failed to the callback when none is available.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FFAdSector
{
	public enum AdType
	{
		INTERSTITIAL,
		REWARDED_VIDEO,
		OFFERWALL
	}

	private List<IAdProvider> _providers;

	private FFAdSector()
	{
	}

	public FFAdSector(string name, FFAdSector.AdType type, string[] order, List<IAdProvider> plugins)
	{
		Debug.Log("FNAP - Create Ad Sector " + name);
		this.sectorName = name;
		this.sectorType = type;
		this._providers = new List<IAdProvider>(order.Length);
		for (int i = 0; i < order.Length; i++)
		{
			for (int j = 0; j < plugins.Count; j++)
			{
				// A name that appears twice in order adds the same provider twice.
				if (plugins[j].getName().ToLower().Equals(order[i].ToLower()))
				{
					this._providers.Add(plugins[j]);
					break;
				}
			}
		}
		Debug.Log("FNAP - Create Ad Sector " + name + " Complete");
	}

	public string sectorName { get; private set; }

	public FFAdSector.AdType sectorType { get; private set; }

	public bool isReady()
	{
		for (int i = 0; i < this._providers.Count; i++)
		{
			if (this._providers[i].isAvailable(this.sectorType))
			{
				return true;
			}
		}
		return false;
	}

	public void showAd(Action<FFAdverts.AdDisplayResult> callback)
	{
		bool shown = false;
		for (int i = 0; i < this._providers.Count; i++)
		{
			if (this._providers[i].isAvailable(this.sectorType))
			{
				string eventName = "AdvertShown";
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("Network", this._providers[i].getName());
				parameters.Add("Space", this.sectorName);
				MetricsManager.LogEventWithParameters(eventName, parameters, false);
				// After a provider is found, the callback goes to that provider; this method does
				// not invoke it on this path.
				this._providers[i].showAd(this.sectorType, callback);
				shown = true;
				break;
			}
		}
		if (!shown)
		{
			string eventName = "AdvertFailedToShow";
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("Space", this.sectorName);
			MetricsManager.LogEventWithParameters(eventName, parameters, false);
			if (callback != null)
			{
				callback(FFAdverts.AdDisplayResult.Failed);
			}
		}
	}
}
