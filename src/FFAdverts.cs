/*
 * Loads the server's ad priority list, turns it into named ad sectors backed by provider plugins,
 * and shows ads for game sectors. After ConnectivityMonitor.Primary appears, GetOrLoadPriorityList
 * asks the server for the list with the cached data version; a newer response, or else the locally
 * cached or bundled copy, goes to HandlePrioritySetting. That method parses the comma-separated
 * flags (version blacklist, interstitial cooldown, reduced-provider whitelist), creates the needed
 * provider singletons through initProvider, rebuilds _adSectors and caches the response.
 * isSectorAvailable and triggerSector map an AdSector to its sector by name, with interstitials
 * held back by the cooldown, and MoonBugUpdate refreshes one debug toggle per provider.
 */
using System.Collections;

using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using MiniJSON;
using HugoAdverts;

using MoonBugUtils;
using SelnoRelClient;
using SelnoRelClient.AdPriority;

public class FFAdverts : SingletonMonoBehaviour<FFAdverts>
{
	//-----------------------------------------
	// Constants
	//-----------------------------------------
	
	private const string LOCAL_CACHE_KEY = "CachedAdvertPriorityList";
	/// <summary>
	/// Holds the DataVersion of the last cached list; each request sends it so the server's version
	/// can be compared against it.
	/// </summary>
	private const string LOCAL_VERSION = "CachedAdvertPriorityListVersion";
	private const string WHITE_LIST_TAG = "WHITE_LIST";
	private const string CRASH_TEST_PREFIX = "GOOGLE_CRASH_TEST_";

	public enum AdDisplayResult{Complete, Skipped, Failed, NotReady, Unknown};
	
	//-----------------------------
	// Priority flags
	//-----------------------------
	private const string VERSION_MAX_FLAG = "AD_VERSION_MAX=";
	private const string VERSION_BLACKLIST_FLAG = "AD_VERSION_BLACKLIST=";
	private const string AD_COOLDOWN_FLAG = "AD_COOLDOWN=";
	private const string REDUCED_AD_DEVICE_FLAG = "REDUCED_AD_DEVICES=";
	private const string REDUCED_AD_PROVIDER_FLAG = "REDUCED_AD_PROVIDERS=";

	/// <summary>
	/// Holds the entries of the last parsed AdFlags string, split on commas.
	/// </summary>
	private static string[] FLAGS_FROM_SERVER;

	//-----------------------------
	// Cooldown
	//-----------------------------
	private int _cooldownTime = 0;
	/// <summary>
	/// Starts a day in the past, so any cooldown shorter than a day is already over for the first
	/// interstitial.
	/// </summary>
	private DateTime _lastInterstitial = DateTime.Now.AddDays(-1);
	
	//-----------------------------------------
	// Members
	//-----------------------------------------
	
	private SelnoRelClient.AuthenticatedSelnoRelter _selnorel;
	/// <summary>
	/// Bundled JSON object keyed by platform code, read only when no list is cached in the user
	/// settings.
	/// </summary>
	[SerializeField] private TextAsset m_PreCachedPriorityList;
	/// <summary>
	/// Non-null only during HandlePrioritySetting when the device flag matched; initProvider and
	/// the sector filter consult it, and it is reset to null afterwards.
	/// </summary>
	private List<string> _providerWhitelist;
	
	private Dictionary<string, FFAdSector> _adSectors;
	private List<IAdProvider> _adPlugins;
	
	private bool _defaultWhiteListResponse = false;	
	
	//-----------------------------
	// Moonbug
	//-----------------------------
	private int m_Offset = 0;

	public override void Awake()
	{
		base.Awake();
		
		_adPlugins = new List<IAdProvider>();
		// Network setup runs in a coroutine so it can poll each frame until the connectivity
		// monitor exists.
		StartCoroutine(_DelayNetworkInit());
	}
	
	IEnumerator _DelayNetworkInit()
	{
		while(ConnectivityMonitor.Primary == null)
		{
			yield return null;
		}

		_selnorel = GameController.Instance.selnoRelter;
		GetOrLoadPriorityList();
	}
	
	void Update ()
	{
		// Pressing Y reruns the whole load, rebuilding every sector.
		if(Input.GetKeyDown(KeyCode.Y))
		{
			GetOrLoadPriorityList();
		}
	}
	
	//-----------------------------------------
	// Public Methods
	//-----------------------------------------

	public void GetOrLoadPriorityList()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			if(_selnorel == null)
			{
				_selnorel = GameController.Instance.selnoRelter;
			}

			SelnoRelClient.AdPriority.AdPriority.GetAdPriority priorityRequest = new SelnoRelClient.AdPriority.AdPriority.GetAdPriority(GetPlatformCode());
			// With no stored version the request sends -1.
			if(!User.Instance.GetSetting(LOCAL_VERSION, out priorityRequest.DataVersion))
			{
				priorityRequest.DataVersion = -1;
			}

			priorityRequest.selnorelRequestCompleteCallback = 
			request =>
			{
				if(request.selnorelError != null)
				{
					LoadCachedPriorityList();
					return;
				}

				if(request.selnorelResponse != null)
				{
					SelnoRelClient.AdPriority.AdPriority.GetAdPriorityResponse priorityResponse = request.selnorelResponse as SelnoRelClient.AdPriority.AdPriority.GetAdPriorityResponse;
					// Only a version different from the one sent is applied; an equal version
					// means the cached list is current, so it is reloaded from settings instead.
					if(priorityResponse.DataVersion != priorityRequest.DataVersion)
					{
						HandlePrioritySetting(priorityResponse);
					}
					else
					{
						LoadCachedPriorityList();
					}
				}
				else
				{
					LoadCachedPriorityList();
				}
			};
			
			// networkErrorAsSelnoRelError routes network failures into the selnorelError branch,
			// which falls back to the cache.
			_selnorel.Send(priorityRequest, new BasicSelnoRelter.Options{networkErrorAsSelnoRelError = true});
		}
		else
		{
			// Offline, the cached list is used without contacting the server.
			LoadCachedPriorityList();
		}
	}
	
	private void LoadCachedPriorityList()
	{
		string cachedPriorityList = string.Empty;
		// A list cached in the user settings takes precedence; the bundled asset is parsed only
		// when none is stored and the asset is assigned, taking the entry for GetPlatformCode().
		if(!User.Instance.GetSetting(LOCAL_CACHE_KEY, out cachedPriorityList) && m_PreCachedPriorityList != null)
		{
			Dictionary<string, object> platformKeyedDict = SelnoRelClient.MiniJSON.Json.Deserialize(m_PreCachedPriorityList.text) as Dictionary<string, object>;
			if(platformKeyedDict.ContainsKey(GetPlatformCode()))
			{
				cachedPriorityList = platformKeyedDict[GetPlatformCode()] as string;
			}
		}
	
		SelnoRelClient.AdPriority.AdPriority.GetAdPriorityResponse priorityResponse = new SelnoRelClient.AdPriority.AdPriority.GetAdPriorityResponse();
		priorityResponse.Deserialise(Json.Deserialize(cachedPriorityList) as Dictionary<string, object>);
		
		if(priorityResponse != null)
		{
			HandlePrioritySetting(priorityResponse);
		}
	}
	
	private void HandlePrioritySetting(SelnoRelClient.AdPriority.AdPriority.GetAdPriorityResponse priorityResponse)
	{
		if(priorityResponse != null)
		{
			bool checkAdBlacklistEnabled = false;
			List<string> additionalMaxVersionBlacklist = null;
			bool potentiallyDisabledDueToDevice = false;
			
			// Each flag is a "NAME=value" entry matched by prefix; a later entry of the same kind
			// overwrites an earlier one.
			FLAGS_FROM_SERVER = priorityResponse.AdFlags.Split(',');
			for(int i = 0; i < FLAGS_FROM_SERVER.Length; i++)
			{
				if(FLAGS_FROM_SERVER[i].StartsWith(VERSION_MAX_FLAG))
				{
					checkAdBlacklistEnabled = this.checkAdBlacklistEnabled(FLAGS_FROM_SERVER[i]);
				}
				else if(FLAGS_FROM_SERVER[i].StartsWith(VERSION_BLACKLIST_FLAG))
				{					
					additionalMaxVersionBlacklist = new List<string>();
					// The first '|' segment holds the flag prefix and is dropped, so
					// "AD_VERSION_BLACKLIST=|SaveMe|StartBoost" yields SaveMe and StartBoost.
					additionalMaxVersionBlacklist.AddRange(FLAGS_FROM_SERVER[i].Split('|'));
					additionalMaxVersionBlacklist.RemoveAt(0);					
				}
				else if(FLAGS_FROM_SERVER[i].StartsWith(AD_COOLDOWN_FLAG))
				{
					string timeComponent = FLAGS_FROM_SERVER[i].Substring(AD_COOLDOWN_FLAG.Length);
					// A non-numeric value sets the cooldown to 0 seconds, which never blocks;
					// "AD_COOLDOWN=30" blocks another interstitial for 30 seconds after one is
					// shown.
					if(!int.TryParse(timeComponent, out _cooldownTime))
					{
						_cooldownTime = 0;
					}
				}
				else if(FLAGS_FROM_SERVER[i].StartsWith(REDUCED_AD_DEVICE_FLAG))
				{
					string[] deviceList = FLAGS_FROM_SERVER[i].Substring(REDUCED_AD_DEVICE_FLAG.Length).Split('|');
					potentiallyDisabledDueToDevice = this.isDeviceInList(ref deviceList);
				}
				else if(potentiallyDisabledDueToDevice && FLAGS_FROM_SERVER[i].StartsWith(REDUCED_AD_PROVIDER_FLAG))
				{
					_providerWhitelist = new List<string>();
					_providerWhitelist.AddRange(FLAGS_FROM_SERVER[i].Split('|'));
					_providerWhitelist.RemoveAt(0);
				}
			}
				
			// The response is re-serialised into settings on every call, including when it was
			// itself loaded from the cache; the version is stored only when non-negative.
			User.Instance.SetSetting(LOCAL_CACHE_KEY, priorityResponse.Serialise());
			if(priorityResponse.DataVersion > -1)
			{
				User.Instance.SetSetting(LOCAL_VERSION, priorityResponse.DataVersion);
			}
				
			if(_adSectors == null)
			{
				_adSectors = new Dictionary<string, FFAdSector>(priorityResponse.Sectors.Length);
			}
			// Sectors are rebuilt from scratch on each call, so sectors absent from this response
			// disappear.
			_adSectors.Clear();
				
			for(int i = 0; i < priorityResponse.Sectors.Length; i++)
			{
				// GeneralVideo is never built, and sectors listing no providers are skipped.
				if(priorityResponse.Sectors[i].Name.Equals("GeneralVideo"))
				{
					continue;
				}
				
				if(priorityResponse.Sectors[i]._providers.Length == 0)
				{
					continue;
				}
				
				// A sector named in the version blacklist is dropped only when the current build
				// is newer than AD_VERSION_MAX.
				if(checkAdBlacklistEnabled && additionalMaxVersionBlacklist != null && additionalMaxVersionBlacklist.Contains(priorityResponse.Sectors[i].Name))
				{
					continue;
				}
					
				// Plugins are created before filtering so the filter can see every provider this
				// sector names that could be built.
				initProviders(priorityResponse.Sectors[i]._providers);
				// Keeps, in server order, the providers allowed by the whitelist (when one is set)
				// that have a created plugin, comparing names case-insensitively.
				string[] sectorProviders = Array.FindAll(priorityResponse.Sectors[i]._providers, n => (_providerWhitelist == null || _providerWhitelist.Contains(n)) && _adPlugins.Exists(p => p.getName().ToLower().Equals(n.ToLower())));
					
				if(sectorProviders.Length == 0)
				{
					continue;
				}
				
				// Any sector whose name contains "Interstitial" is an interstitial; every other
				// sector is treated as rewarded video.
				FFAdSector.AdType type = (priorityResponse.Sectors[i].Name.Contains("Interstitial") ? FFAdSector.AdType.INTERSTITIAL : FFAdSector.AdType.REWARDED_VIDEO);
				// Dictionary.Add throws if the response repeats a sector name.
				_adSectors.Add(priorityResponse.Sectors[i].Name, new FFAdSector(priorityResponse.Sectors[i].Name, type, sectorProviders, _adPlugins));
			}
		}
		
		// Clearing the whitelist here keeps it from applying to a later response that lacks the
		// provider flag.
		this._providerWhitelist = null;
		// Runs even when priorityResponse is null, refreshing the debug entries for the plugins
		// created so far.
		MoonBugUpdate();
	}
	
	/// <summary>
	/// Returns true when the build version "1.00.01.4058" is higher than the flag's, comparing
	/// numeric components left to right: "AD_VERSION_MAX=1.00.00" ties twice then 1 &gt; 0 gives
	/// true, while "1.01" gives false at 0 &lt; 1; equal versions give false and unparseable
	/// components are skipped.
	/// </summary>
	private bool checkAdBlacklistEnabled(string flag)
	{
		flag = flag.Substring(VERSION_MAX_FLAG.Length);
		
		string[] configVersion = flag.Split('.');
		string[] currentVersion = "1.00.01.4058".Split('.');
		
		int configComponent = 0;
		int currentComponent = 0;
		
		for(int i = 0; i < configVersion.Length; i++)
		{
			if(int.TryParse(configVersion[i], out configComponent))
			{
				if(int.TryParse(currentVersion[i], out currentComponent))
				{
					if(currentComponent < configComponent)
					{
						break;
					}
					else if(currentComponent > configComponent)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	private bool isDeviceInList(ref string[] list)
	{
		string device = string.Empty;
		
		if(!string.IsNullOrEmpty(device) && list.Length > 0)
		{
			for(int i = 0; i < list.Length; i++)
			{
				if(list[i].Equals(device, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
		}
		
		return false;
	}
		
	private void initProviders(string[] providers)
	{
		if(this._adPlugins == null)
		{
			this._adPlugins = new List<IAdProvider>(providers.Length);
		}

		// Each name goes through initProvider, which skips names already present.
		for(int i = 0; i < providers.Length; i++)
		{
			initProvider(providers[i]);
		}
	}
	
	//----------------------------------------
	// Private Methods
	//----------------------------------------

	private void initProvider(string provider)
	{
		// Under a reduced-provider whitelist, providers outside it are never created.
		if(_providerWhitelist != null && !_providerWhitelist.Contains(provider))
		{
			return;
		}
		
		if(this._adPlugins != null)
		{
			for(int i = 0; i < this._adPlugins.Count; i++)
			{
				// Names compare case-insensitively, so "AdMob" and "admob" share one plugin.
				if(provider.ToLower().Equals(this._adPlugins[i].getName().ToLower()))
				{
					return;
				}
			}
		
			IAdProvider p = null;
		
			// Recognised names are admob, chartboost, flurry and unityads in any letter case,
			// keyed from BuildConfig; any other name leaves p null and nothing is added.
			if(provider.ToLower().Equals("admob"))
			{
				// GetOrCreateGameObject returns the existing singleton if one was already made;
				// new provider objects are parented under m_Transform.
				p = FFAdMob.GetOrCreateGameObject(BuildConfig.GetData("AdMobID"), this.m_Transform);
			}
			else if(provider.ToLower().Equals("chartboost"))
			{
				p = FFChartBoost.GetOrCreateGameObject(BuildConfig.GetData("ChartboostID"), BuildConfig.GetData("ChartboostSignature"), this.m_Transform); 
			}
			else if(provider.ToLower().Equals("flurry"))
			{
				p = FFFlurryAds.GetOrCreateGameObject(BuildConfig.GetData("FlurryKey"),
													  BuildConfig.GetData("FlurryInterstitialSpace"),
													  BuildConfig.GetData("FlurryVideoSpace"),
													  this.m_Transform);
			}
			else if(provider.ToLower().Equals("unityads"))
			{										
				p = FFUnityAds.GetOrCreateGameObject(BuildConfig.GetData("UnityAdsID"), BuildConfig.GetData("UnityAdsZone"), this.m_Transform);
			}
			
			if(p != null)
			{
				this._adPlugins.Add(p);
			}
		}
	}
	
	public string GetPlatformCode()
	{
		return "GooglePlay";
	}
	
	//-----------------------------------------
	// Public Methods - Sectors
	//-----------------------------------------
	
	public bool isSectorAvailable(AdSector sector)
	{
		// Offline, every sector reports unavailable.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			//crude hack for cooldown
			if(sector == AdSector.INTERSTITIAL && isCooldownActive())
			{
				// Only the interstitial sector is subject to the cooldown.
				return false;
			}
			
			FFAdSector adSector = findSector(sector);
			if(adSector != null)
			{
				return adSector.isReady();
			}
		}
		
		return false;
	}
	
	private FFAdSector findSector(AdSector sector)
	{
		string sectorName = null;
		switch(sector)
		{
			// Maps game sectors to server sector names; any other AdSector value leaves the name
			// null and finds nothing.
			case AdSector.INTERSTITIAL: sectorName = "GeneralInterstitial"; break;
			case AdSector.MENU_OFFERS: sectorName = "MenuRewards"; break;
			case AdSector.SAVE_ME: sectorName = "SaveMe"; break;
			case AdSector.START_BOOST: sectorName = "StartBoost"; break;
		}
		
		// Before the first list has been handled _adSectors is null, so no sector is found.
		if(!string.IsNullOrEmpty(sectorName) && _adSectors != null && _adSectors.ContainsKey(sectorName))
		{
			return _adSectors[sectorName];
		}
		
		return null;
	}
	
	public void triggerSector(AdSector sector, Action<AdDisplayResult> callback)
	{
		FFAdSector adSector = findSector(sector);
		
		if(adSector != null && adSector.isReady())
		{
			switch(sector)
			{
				case AdSector.INTERSTITIAL:
				{					
					// The cooldown clock starts when the interstitial is requested, not when it
					// closes.
					_lastInterstitial = DateTime.Now;
					break;
				}
					
				default:
				{
					// Other sectors pause the music until their result arrives.
					SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(true);
					break;
				}
			}			
			
			adSector.showAd((AdDisplayResult result) =>
			{
				if(sector == AdSector.SAVE_ME)
				{
					// Every SAVE_ME result sets Time.timeScale to 0 before the caller's callback
					// runs.
					Time.timeScale = 0;
				}
				
				if(sector != AdSector.INTERSTITIAL)
				{
					SingletonMonoBehaviour<MusicBehaviour>.Instance.PauseMusic(false);
				}
				
				if(callback != null)
				{
					callback(result);
				}
				
				// Called after the caller's callback for every result.
				SelnoRelAdManager.IgnoreNextResume();
				
			});
		}
		else if(callback != null)
		{
			// A missing or not-ready sector reports Failed at once, with no cooldown or music
			// change.
			callback(AdDisplayResult.Failed);
		}
	}
	
	//-----------------------------------------
	// Utility Methods
	//-----------------------------------------
	
	private bool isCooldownActive()
	{
		// Example: with _cooldownTime 30 and the last interstitial 12 seconds ago, 12 < 30 so the
		// cooldown is active; a cooldown of 0 is never active.
		if((DateTime.Now - _lastInterstitial).TotalSeconds < _cooldownTime)
		{
			return true;
		}
		
		return false;
	}

	//-----------------------------------------
	// MoonBug
	//-----------------------------------------
	
	public void MoonBugUpdate()
	{
		for(int i = 0; i < _adPlugins.Count; i++)
		{
			SetMoonBugFunction(_adPlugins[i], m_Offset + i);
		}
	}

	/// <summary>
	/// Builds a label such as "AdMob(off): (Int: 1), (Vid: 0), (Wall: 0)"; the provider is enabled
	/// briefly so isAvailable reports real readiness, then restored. Selecting the entry toggles
	/// the provider and rebuilds all entries.
	/// </summary>
	private void SetMoonBugFunction(IAdProvider lProvider, int lIndex)
	{
		bool enabled = lProvider.isEnabled();
		lProvider.setEnabled(true);
		string lFunctionName = lProvider.getName() +
							  (enabled ? "(on): " : "(off): ");
		lFunctionName += lProvider.isAvailable(FFAdSector.AdType.INTERSTITIAL)
						? "(Int: 1), " : "(Int: 0), ";
		lFunctionName += lProvider.isAvailable(FFAdSector.AdType.REWARDED_VIDEO)
						? "(Vid: 1), " : "(Vid: 0), ";
		lFunctionName += lProvider.isAvailable(FFAdSector.AdType.OFFERWALL)
						? "(Wall: 1)" : "(Wall: 0)";
		lProvider.setEnabled(enabled);

		MoonBug.AddFunction(lIndex, lFunctionName, () =>
		{
			lProvider.setEnabled(!lProvider.isEnabled());
			SingletonMonoBehaviour<FFAdverts>.Instance.MoonBugUpdate();
		});
	}
	
	private void ReleaseLog(string lLog)
	{
		MoonBug.Log("[Advert]" + lLog);
	}
	
	/// <summary>
	/// Calls to these DEBUG_ADVERTS methods are compiled out unless that symbol is defined.
	/// </summary>
	[Conditional("DEBUG_ADVERTS")]
	private static void DebugLog(string lLog)
	{
		MoonBug.Log("[Advert]" + lLog);
	}
	
	[Conditional("DEBUG_ADVERTS")]
	private static void DebugLogWarning(string lLog)
	{
		MoonBug.LogWarning("[Advert]" + lLog);
	}
	
	[Conditional("DEBUG_ADVERTS")]
	private static void DebugLogError(string lLog)
	{
		MoonBug.LogError("[Advert]" + lLog);
	}
}
