/*
 * Sets up metrics when Start runs: it initialises MetricsManager in Silent mode, then registers a
 * Unity Analytics, a Google Analytics and a Flurry module. Unity Analytics and Flurry take the
 * general category list, while Google Analytics takes only its own list, so an event reaches
 * Google only when logged with one of those categories. Keys and versions are read from
 * BuildConfig.GetData.
 */
using UnityEngine;
using BrivaRo.Metrics;
using System.Collections.Generic;

public class HSSMetrics : MonoBehaviour 
{
	public const string CAT_ECONOMY 		= "Economy";
	public const string CAT_GAMEPLAY 		= "GamePlay";
	public const string CAT_SAVE_ME			= "SaveMe";
	public const string CAT_ADVERT			= "Adverts";
	public const string CAT_BOSS			= "Boss";
	public const string CAT_EQUIPS			= "Equips";
	public const string CAT_MISSIONS		= "Missions";
	public const string CAT_UI				= "UI";
	public const string CAT_MISC			= "Misc";
	public const string CAT_SOCIAL			= "Social";
	public const string CAT_TUTORIAL		= "Tutorial";
	public const string CAT_GOOGLE_AD_SHOWN 						= "AdvertShown";
	public const string CAT_GOOGLE_AD_FAILED 						= "AdvertFailedToShow";
	public const string CAT_GOOGLE_MISSION_COMPLETE 					= "NewMissionComplete";
	public const string CAT_GOOGLE_PURCHASE 						= "Purchase";
	public const string CAT_GOOGLE_TIME_BETWEEN_SESSIONS			= "TimeBetweenSessions";
	public const string CAT_GOOGLE_DAILY_STREAK						= "DailyChallengeStreak";
	public const string CAT_GOOGLE_DAILY_VIDEO						= "DailyVideoAd";
	public const string CAT_GOOGLE_STARTER_PROMO					= "StarterPackPromo";
	public const string CAT_GOOGLE_IAP						        = "Purchase_IAP";

	/// <summary>
	/// No category appears in both lists, so each event goes either to Unity Analytics and Flurry
	/// or to Google Analytics, never to all three. A category in neither list reaches no module.
	/// </summary>
	List<string> ALL_CATS = new List<string>()
	{
		CAT_ECONOMY,
		CAT_GAMEPLAY,
		CAT_SOCIAL,
		CAT_SAVE_ME,
		CAT_ADVERT,
		CAT_BOSS,
		CAT_EQUIPS,
		CAT_MISSIONS,
		CAT_UI,
		CAT_MISC,
		CAT_TUTORIAL
	};

	List<string> GOOGLE_CATS = new List<string>()
	{
		CAT_GOOGLE_AD_SHOWN,
		CAT_GOOGLE_AD_FAILED,
		CAT_GOOGLE_MISSION_COMPLETE,
		CAT_GOOGLE_PURCHASE,
		CAT_GOOGLE_TIME_BETWEEN_SESSIONS,
		CAT_GOOGLE_DAILY_STREAK,
		CAT_GOOGLE_DAILY_VIDEO,
		CAT_GOOGLE_STARTER_PROMO,
		CAT_GOOGLE_IAP
	};

	void Start () 
	{
		// Must run first, because Google Analytics Init parents its object under
		// MetricsManager.Instance. Silent mode hides every Log and LogError message, including
		// those for missing init keys.
		BrivaRo.Metrics.MetricsManager.Init(BrivaRo.Metrics.MetricsManager.LoggingMode.Silent);

		// ---- UNITY ANALYTICS ----
		MetricsModule lModule = null;

		// Unity Analytics is added without an Init call; its Init does nothing beyond the base
		// anyway.
		lModule = new UnityAnalyticsModule();
		lModule.SetCategoryFilter(ALL_CATS);
		BrivaRo.Metrics.MetricsManager.AddModule(lModule);

		// ---- GOOGLE ANALYTICS ----
		lModule = new GoogleAnalyticsModule();
		lModule.SetCategoryFilter(GOOGLE_CATS);

		Dictionary<string, object> lInitParams = new Dictionary<string, object>();
		
		lInitParams.Add(GoogleAnalyticsModule.INIT_PARAM_BUNDLE, "com.example.superskater");
		lInitParams.Add(GoogleAnalyticsModule.INIT_PARAM_VERSION, BuildConfig.GetData("AppVersion"));
		lInitParams.Add(GoogleAnalyticsModule.INIT_PARAM_KEY, BuildConfig.GetData("DEBUG_GoogleAnalyticsID"));
		lInitParams.Add(GoogleAnalyticsModule.INIT_PARAM_NAME, BuildConfig.GetData("DEBUG_GoogleAnalyticsName"));
		
		// Each module is initialised before AddModule, and a failed Init still leaves the module
		// registered.
		lModule.Init(lInitParams);
		
		BrivaRo.Metrics.MetricsManager.AddModule(lModule);

		// ---- FLURRY ANALYTICS ----
		lModule = new FlurryAnalyticsModule();
		lModule.SetCategoryFilter(ALL_CATS);

		Dictionary<string, object> lFlurryInitParams = new Dictionary<string, object>();
		
		lFlurryInitParams.Add(FlurryAnalyticsModule.INIT_PARAM_KEY, BuildConfig.GetData("DEBUG_FlurryKey"));
		
		lModule.Init(lFlurryInitParams);
		
		BrivaRo.Metrics.MetricsManager.AddModule(lModule);
	}
}
