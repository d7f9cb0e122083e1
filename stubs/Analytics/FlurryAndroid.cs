// Stand-in for the Flurry Android SDK bridge: nothing leaves the machine; the session and each event are written
// to the log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	static string Describe(Dictionary<string, string> parameters)
	{
		if (parameters == null) return "";
		List<string> lPairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters) lPairs.Add(p.Key + "=" + p.Value);
		return " {" + string.Join(", ", lPairs) + "}";
	}

	public static void startSession(string apiKey) { Debug.Log("[Flurry] session start " + apiKey); }
	public static void setAge(int age) { Debug.Log("[Flurry] age " + age); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		Debug.Log("[Flurry] event " + eventName + (isTimed ? " (timed)" : "") + Describe(parameters));
	}

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("[Flurry] end timed event " + eventName + Describe(parameters));
	}
}
