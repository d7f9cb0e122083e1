using System.Collections.Generic;

/// <summary>
/// The game's analytics calls to Flurry: a session opened with the API key, then events, timed events and the
/// player's age.
/// </summary>
public static class FFFlurryAnalytics
{
	public static void initialise(string pApiKey)
	{
		FlurryAndroid.startSession(pApiKey);
	}

	public static void logEvent(string pEventName, bool pIsTimed)
	{
		FlurryAndroid.logEvent(pEventName, null, pIsTimed);
	}

	public static void logEvent(string pEventName, Dictionary<string, string> pParameters, bool pIsTimed = false)
	{
		FlurryAndroid.logEvent(pEventName, pParameters, pIsTimed);
	}

	public static void endTimedEvent(string pEventName, Dictionary<string, string> pParameters)
	{
		FlurryAndroid.endTimedEvent(pEventName, pParameters);
	}

	public static void setAge(int pAge)
	{
		FlurryAndroid.setAge(pAge);
	}
}
