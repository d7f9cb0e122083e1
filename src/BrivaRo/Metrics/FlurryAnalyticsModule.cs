/*
 * Forwards metrics to Flurry through FFFlurryAnalytics. Init passes on the key found under
 * INIT_PARAM_KEY. LogEvent sends the event name with up to ten parameters converted to strings.
 * LogTransaction becomes an ordinary event named "Transaction". The category is never sent to
 * Flurry; it only matters for MetricsManager's filter before a call reaches here.
 */
namespace BrivaRo.Metrics
{
    using System.Collections.Generic;

    public class FlurryAnalyticsModule : MetricsModule
    {
        public const string INIT_PARAM_KEY = "FlurryKey";
        public FlurryAnalyticsModule() { }

        public override void Init( Dictionary<string, object> lInitParams = null )
        {
            base.Init( lInitParams );

            // A missing key only logs a message: the module stays registered, and later calls
            // still go to FFFlurryAnalytics. A value that is not a string reaches initialise as
            // null because of the as-cast.
            if( lInitParams != null && lInitParams.ContainsKey(INIT_PARAM_KEY))
            {
                FFFlurryAnalytics.initialise(lInitParams[INIT_PARAM_KEY] as string);
            }
            else
            {
                MetricsManager.Log(
                    string.Format(
                        "[FlurryAnalyticsModule] Unable to initialize Flurry Analytics, must supply an init parameter with the key '{0}'"
                        , INIT_PARAM_KEY
                    )
                );
            }
        }

        public override void LogEvent( string lCategory, string lName, Dictionary<string, object> lParams )
        {
            base.LogEvent( lCategory, lName, lParams );
            if( lParams == null || lParams.Count == 0 )
            {
                FFFlurryAnalytics.logEvent(lName, false);
            }
            else
            {
                // An event over the limit is dropped whole rather than trimmed, so 11 parameters
                // send nothing.
                if( lParams.Count > 10 ) 
                {
                    MetricsManager.Log( "[FlurryAnalyticsModule] Max parameters for flurry (10) exceeded for event:" + lName + " Parameter count:" + lParams.Count);
                    return;
                }

                Dictionary<string, string> finalParams = new Dictionary<string, string>();
                foreach (var kvp in lParams)
                {
                    // Values that are not strings, such as an int 5, are sent as their text.
                    finalParams.Add(kvp.Key, System.Convert.ToString(kvp.Value));
                }
                FFFlurryAnalytics.logEvent(lName, finalParams, false);
            }
        }

        public override void LogTransaction( string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature )
        {
            base.LogTransaction( lCategory, lProductId, lPrice, lCurrency, lReceipt, lSignature );

            // Calls this class's own LogEvent directly, so the three parameters stay under the
            // limit of ten. The price text comes from decimal.ToString and so follows the current
            // culture.
            LogEvent( 
                lCategory,
                "Transaction",
                new Dictionary<string, object>()
                {
                    { "Product", lProductId },
                    { "Currency", lCurrency },
                    { "Price", lPrice.ToString() }
                }
            );
        }
    }
}
