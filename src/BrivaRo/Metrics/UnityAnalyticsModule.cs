/*
 * Passes events and transactions straight to Unity Analytics; Init does nothing beyond the base.
 */
namespace BrivaRo.Metrics
{
    using System.Collections.Generic;
    using UnityEngine.Analytics;

    public class UnityAnalyticsModule : MetricsModule
    {
        public UnityAnalyticsModule() { }
        public override void Init( Dictionary<string, object> lInitParams )
        {
            base.Init( lInitParams );
        }

        public override void LogEvent( string lCategory, string lName, Dictionary<string, object> lParams )
        {
            base.LogEvent( lCategory, lName, lParams );

            // An empty dictionary passes this test and goes to CustomEvent; only a null dictionary
            // reaches the last branch. For example, 3 parameters are sent, while 12 are logged and
            // dropped.
            if( lParams != null && lParams.Count >= 0 && lParams.Count <= 10 )
            {
                Analytics.CustomEvent(lName, lParams);
            }
            else if( lParams != null && lParams.Count > 10 )
            {
                MetricsManager.Log("[UnityAnalyticsModule] Unable to log event '"+lName+"', limited to 10 parameters per custom event.");
            }
            else
            {
                MetricsManager.Log("[UnityAnalyticsModule] Unable to log event '"+lName+"', unity events must contain at least one non-null parameter.");
            }
        }

        public override void LogTransaction( string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature )
        {
            base.LogTransaction( lCategory, lProductId, lPrice, lCurrency, lReceipt, lSignature );

            // The receipt and signature are passed on unchanged alongside the product, price and
            // currency.
            Analytics.Transaction(lProductId, lPrice, lCurrency, lReceipt, lSignature);
        }
    }
}
