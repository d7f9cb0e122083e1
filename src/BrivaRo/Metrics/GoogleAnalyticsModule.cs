/*
 * Sends metrics to Google Analytics through one GoogleAnalyticsV3 component held in a static
 * field, so every instance of the module shares it. Init needs all four init keys, then builds a
 * new GameObject under the MetricsManager object, copies the ID into the Android, iOS and other
 * tracking codes, and starts a session. Pausing stops the session and resuming starts it again.
 * Each event parameter becomes its own hit, and its value must be a whole number.
 */
namespace BrivaRo.Metrics
{
    using UnityEngine;
    using System.Collections.Generic;
    
    public class GoogleAnalyticsModule : MetricsModule
    {
        public const string INIT_PARAM_KEY = "GoogleAnalyticsID";
        public const string INIT_PARAM_BUNDLE = "GoogleAnalyticsBundle";
        public const string INIT_PARAM_NAME = "GoogleAnalyticsName";
        public const string INIT_PARAM_VERSION = "AppVersion";

        /// <summary>
        /// Because this is static, a second Init from this or another instance replaces the
        /// component that the first one created.
        /// </summary>
        static GoogleAnalyticsV3 m_GoogleAnalytics;

        public GoogleAnalyticsModule(){}

        public override void Init( Dictionary<string, object> lInitParams = null )
        {
            base.Init( lInitParams );

            if( lInitParams == null )
            {
                lInitParams = new Dictionary<string, object>();
            }

            string[] lInitKeyParams = new string[]
            {
                INIT_PARAM_KEY,
                INIT_PARAM_BUNDLE,
                INIT_PARAM_NAME,
                INIT_PARAM_VERSION
            };

            // Keys are only checked for presence. A key whose value is not a string leaves the
            // matching property null through the as-casts below.
            for( int i = 0 ; i < lInitKeyParams.Length ; ++i )
            {
                if(!lInitParams.ContainsKey(lInitKeyParams[i]))
                {
                    MetricsManager.LogError(
                        string.Format(
                            "[GoogleAnalyticsModule] Missing init parameter: {0}"
                            , lInitKeyParams[i]
                        )
                    );

                    // Not all params, can't init, outta here
                    return;
                }
            }
            
            // Create
            if( m_GoogleAnalytics != null )
            {
                // Re-initialising stops the old session and destroys its GameObject first, so only
                // one tracker object stays alive.
                m_GoogleAnalytics.StopSession();
                Object.Destroy(m_GoogleAnalytics.gameObject);
                m_GoogleAnalytics = null;
            }

            m_GoogleAnalytics = new GameObject("GAv3").AddComponent<GoogleAnalyticsV3>();
            // Needs MetricsManager.Init to have run first. With no Instance, this line throws a
            // NullReferenceException after the GameObject has already been made.
            m_GoogleAnalytics.transform.parent = MetricsManager.Instance.transform;
            
            string lID = lInitParams[INIT_PARAM_KEY] as string;
            m_GoogleAnalytics.productName = lInitParams[INIT_PARAM_NAME] as string;
            m_GoogleAnalytics.logLevel = GoogleAnalyticsV3.DebugMode.WARNING;
            m_GoogleAnalytics.androidTrackingCode = lID;
            m_GoogleAnalytics.IOSTrackingCode = lID;
            m_GoogleAnalytics.otherTrackingCode = lID;
            m_GoogleAnalytics.bundleIdentifier = lInitParams[INIT_PARAM_BUNDLE] as string;
            m_GoogleAnalytics.bundleVersion = lInitParams[INIT_PARAM_VERSION] as string;

            // Initialize session.
            m_GoogleAnalytics.StartSession();
            MetricsManager.Log("[GoogleAnalyticsModule] Object created and set up.");
        }

        public override void ApplicationPaused( bool lPausedState )
        {
            base.ApplicationPaused(lPausedState);

            // Stays null until an Init call has found all four keys, and until then pause changes
            // are ignored.
            if( m_GoogleAnalytics != null )
            {
                if( lPausedState )
                    m_GoogleAnalytics.StopSession();
                else
                    m_GoogleAnalytics.StartSession();
            }
        }

        public override void LogEvent( string lCategory, string lName, Dictionary<string, object> lParams )
        {
            base.LogEvent( lCategory, lName, lParams );
            
            // A null or empty parameter dictionary sends no hit at all, since hits are made one
            // per parameter. For {"Coins": 5, "Level": "x"}, one hit goes out with label Coins and
            // value 5, and Level is skipped.
            if (lParams != null)
            {
                foreach( KeyValuePair<string, object> lKVP in lParams )
                {
                    long lLongValue = 0;

                    // Longs are used as they are. Other values are parsed from their text, e.g.
                    // int 3 gives 3, while 2.5 or null fails to parse and that parameter is skipped.
                    if( lKVP.Value is long )
                    {
                        lLongValue = (long)lKVP.Value;
                    }
                    else
                    {
                        if(!long.TryParse(System.Convert.ToString(lKVP.Value), out lLongValue))
                        {
                            MetricsManager.Log("[GoogleAnalyticsModule] Ignoring parameter as unable to format as long: " + lKVP.Key);
                            continue;
                        }
                    }

                    // The category and event name repeat on every hit; only the label and value
                    // differ.
                    _InternalLogEvent(lCategory, lName, lKVP.Key, lLongValue);
                }
            }
        }

        public override void LogTransaction( string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature )
        {
            // Only calls the base method, so transactions routed here send nothing to Google
            // Analytics.
            base.LogTransaction( lCategory, lProductId, lPrice, lCurrency, lReceipt, lSignature );
        }

        /// <summary>
        /// lAction here is the game's event name.
        /// </summary>
        void _InternalLogEvent( string lCategory, string lAction, string lLabel, long lValue )
        {
            // Maps the category, event name, parameter key and parsed number onto the Google event
            // category, action, label and value. If no Init has completed, the hit is dropped with
            // an error.
            if( m_GoogleAnalytics != null )
            {
                m_GoogleAnalytics.LogEvent(
                    new EventHitBuilder()
                        .SetEventCategory(lCategory)
                        .SetEventAction(lAction)
                        .SetEventLabel(lLabel)
                        .SetEventValue(lValue)
                );
            }
            else
            {
                MetricsManager.LogError(
                    string.Format(
                        "[GoogleAnalyticsModule] Not initialised but tried to log event: {0}"
                        , lCategory
                    )
                );
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // Called for each module from MetricsManager.OnDestroy. It ends the session before
            // disposing the shared component.
            if( m_GoogleAnalytics != null )
            {
                m_GoogleAnalytics.StopSession();
                m_GoogleAnalytics.Dispose();
            }
        }
    }
}
