// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing leaves the machine; each event and transaction is
// written to the log.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> lPairs = new List<string>();
			foreach (KeyValuePair<string, object> p in eventData) lPairs.Add(p.Key + "=" + p.Value);
			Debug.Log("[UnityAnalytics] event " + customEventName + " {" + string.Join(", ", lPairs) + "}");
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Debug.Log("[UnityAnalytics] transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}
