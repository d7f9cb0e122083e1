/*
 * Sends game analytics to Flurry and Google Analytics and echoes each event to the MoonBug log.
 * Start builds the Google tracker on a new GameObject, configures it from BuildConfig, starts its
 * session, initialises Flurry and hooks the game's pause callback. OnDestroy stops and disposes
 * the tracker. The static logging methods share the tracker and the pending-timer dictionary that
 * Start creates, so they rely on Start having run first. A timed event begins with LogEvent(name,
 * true) and is finished by EndTimedEvent under the same name, which turns the elapsed time into a
 * Google timing hit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Prime31;

public class MetricsManager : SingletonMonoBehaviour<MetricsManager>
{
    /// <summary>
    /// Static, so every static logging call goes to the one tracker that Start builds.
    /// </summary>
    private static GoogleAnalyticsV3 m_GoogleAnalytics;
    /// <summary>
    /// Keyed by event name. An entry lives from a timed LogEvent until EndTimedEvent removes it, so
    /// a name can have only one timer running at a time.
    /// </summary>
    private static Dictionary<string, GaTimedEventData> m_GaTimedEventsPending;
    
    private class GaTimedEventData
    {
        /// <summary>
        /// Local-time DateTime ticks, each 100 ns.
        /// </summary>
        public long startTick;
        /// <summary>
        /// Filled only by EndTimedEvent, from the parameters it is given.
        /// </summary>
        public Dictionary<string, string> eventParams;
    }

	void Start()
    {
        m_GaTimedEventsPending = new Dictionary<string, GaTimedEventData>();

        m_GoogleAnalytics = new GameObject("GAv3").AddComponent<GoogleAnalyticsV3>();

        string googleId = BuildConfig.GetData("GoogleAnalyticsID");
        
        m_GoogleAnalytics.productName = BuildConfig.GetData("GoogleAnalyticsName");
        m_GoogleAnalytics.logLevel = GoogleAnalyticsV3.DebugMode.WARNING;
        // The chained assignment gives all three platform tracking codes the same ID.
        m_GoogleAnalytics.androidTrackingCode =
            m_GoogleAnalytics.IOSTrackingCode = m_GoogleAnalytics.otherTrackingCode = googleId;
        m_GoogleAnalytics.bundleIdentifier = "com.garlavio.hugotrollrace2";
        m_GoogleAnalytics.bundleVersion = "1.00.01.4058";


        m_GoogleAnalytics.StartSession();

        MoonBug.Log("[Metrics]GoogleAnalytics object created and set up.");

        FFFlurryAnalytics.initialise(BuildConfig.GetData("FlurryKey"));
        
        // A pause of true stops the Google session and false starts a new one; Flurry is not told
        // about either.
        GameController.Instance.PauseCallback += ApplicationPause;
    }

    private void ApplicationPause(bool paused)
    {
        if (paused)
            m_GoogleAnalytics.StopSession();
        else
            m_GoogleAnalytics.StartSession();
    }

    void OnDestroy()
    {
        m_GoogleAnalytics.StopSession();
        m_GoogleAnalytics.Dispose();
    }
    
    public static void LogEvent(string lEventName, bool lIsTimed = false, bool lLogGoogle = true)
    {
        // Flurry always receives the event with its timed flag, whatever lLogGoogle says.
        FFFlurryAnalytics.logEvent(lEventName, lIsTimed);

        if (lLogGoogle == true)
        {
            // A timed event only records its start time here; its Google hit is sent later by
            // EndTimedEvent. An untimed event becomes a hit with only a category.
            if (lIsTimed == true)
            {
                //Store the time that this event began.
                if (m_GaTimedEventsPending.ContainsKey(lEventName) == true)
                {
                    // The first start time is kept, and the Flurry call above has already been
                    // made.
                    MoonBug.LogError("[Metrics]Unable to start timed event, time event with this name already pending," +
                                     " end that timed event first.");
                }
                else
                {
                    GaTimedEventData eventData = new GaTimedEventData();
                    eventData.startTick = System.DateTime.Now.Ticks;

                    m_GaTimedEventsPending.Add(lEventName, eventData);
                }
                
                
            }
            else
            {
                m_GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(lEventName));
            }
        }


        MoonBug.Log(string.Format("[Metrics] {0} {1}", lEventName, lIsTimed == true  ? " Timed Begin..." : string.Empty));
    }
    
    /// <summary>
    /// Reaches Flurry only. More than 10 parameters drops the whole event with an error. A value
    /// over 255 characters is only reported, and the event is still sent.
    /// </summary>
    public static void LogEventWithParameters(string lEventName, Dictionary<string, string> lParameters, bool lIsTimed = false)
    {
        //Flurry takes at most 10 parameters per event.
        if (lParameters.Count > 10)
        {
            Debug.LogError("Max parameters for flurry (10) exceeded for event:" + lEventName +
                " Parameter count:" + lParameters.Count);
            return;
        }

        //Validate we're not going to exceed the data cap.
        foreach (var lParam in lParameters)
        {
            if (lParam.Value.Length > 255)
            {
                Debug.LogError("Event parameter length is longer than 255! Parameter: " + lParam.Key +
                    " Value Length:" + lParam.Value.Length + " Value:\"" + lParam.Value + "\"");
            }
        }


        FFFlurryAnalytics.logEvent(lEventName, lParameters, lIsTimed);
        
        StringBuilder sb = new StringBuilder();

        sb.Append(string.Format("[Metrics] {0} parameters:\n", lEventName));

        //Print out parameters
        foreach (var eventParam in lParameters)
        {
            sb.AppendLine(string.Format("{0} \t: {1}", eventParam.Key, eventParam.Value));
        }
        
        
        MoonBug.Log(sb.ToString());
    }

    public static void LogGoogleEvent(string lEventName, string lAction, long lValue = 0)
    {
        // The action doubles as the label, so ("Shop", "Open") is sent with the label "Open".
        LogGoogleEvent(lEventName, lAction, lAction, lValue);
    }

    public static void LogGoogleEvent(string lEventName, string lAction, string lLabel, long lValue = 0)
    {
        // Flurry receives these as text, so the default value of 0 is sent as "0".
        Dictionary<string, string> eventParams = new Dictionary<string, string>()
        {
            {"Action", lAction},
            {"Label", lLabel},
            {"Value", lValue.ToString()}
        };

        FFFlurryAnalytics.logEvent(lEventName, eventParams);
        m_GoogleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(lEventName)
            .SetEventAction(lAction)
            .SetEventLabel(lLabel)
            .SetEventValue(lValue));

        MoonBug.Log(string.Format("[Metrics] {0} parameters:\n Action:{1}\n Label:{2}\n Value:{3}", lEventName, lAction, lLabel, lValue));
    }

    public static void EndTimedEvent(string lEventName, Dictionary<string, string> lParameters = null)
    {
        // Flurry ends its timer even when no Google timer is pending under this name.
        FFFlurryAnalytics.endTimedEvent(lEventName, lParameters);

        if (m_GaTimedEventsPending.ContainsKey(lEventName) == true)
        {
            //Generate time delta
            GaTimedEventData gaTimedEvent = m_GaTimedEventsPending[lEventName];
            // TicksPerMillisecond is 10,000, so a start 25,000,000 ticks ago gives 2,500 ms.
            // Integer division drops any remainder.
            long elapsedMilliseconds = (System.DateTime.Now.Ticks - gaTimedEvent.startTick) / System.TimeSpan.TicksPerMillisecond;


            // A key already stored takes the value passed in this call.
            if (lParameters != null)
            {
                if (gaTimedEvent.eventParams == null)
                    gaTimedEvent.eventParams = new Dictionary<string, string>();

                //Manage GA event data
                foreach (var lNewParam in lParameters)
                {
                    if (gaTimedEvent.eventParams.ContainsKey(lNewParam.Key) == true)
                    {
                        gaTimedEvent.eventParams[lNewParam.Key] = lNewParam.Value;
                    }
                    else
                    {
                        gaTimedEvent.eventParams.Add(lNewParam.Key, lNewParam.Value);
                    }
                }
            }

            if (gaTimedEvent.eventParams != null)
            {
                // Sends one timing hit for each parameter passed, using its key as the name and
                // its value as the label, all with the same interval. For example, {"Level":"3"}
                // gives one hit named Level and labelled 3.
                foreach (var keyValuePair in lParameters)
                {

                    m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(lEventName)
                        .SetTimingName(keyValuePair.Key)
                        .SetTimingLabel(keyValuePair.Value)
                        .SetTimingInterval(elapsedMilliseconds));
                }
            }
            else
            {
                //Just log the event
                m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(lEventName).SetTimingInterval(elapsedMilliseconds));
            }

            // Removing the entry frees the name for a new timed LogEvent.
            m_GaTimedEventsPending.Remove(lEventName);
        }
        else
        {
            MoonBug.LogError("[Metrics]Unable to end timed event, no event with this name in pending list.");
        }

        if (lParameters == null)
        {
            MoonBug.Log(string.Format("[Metrics] ... {0} ended.", lEventName));
        }
        else
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("[Metrics] ... {0} ended with parameters:\n", lEventName));

            //Print out parameters
            foreach (var eventParam in lParameters)
            {
                sb.AppendLine(string.Format("{0} \t: {1}", eventParam.Key, eventParam.Value));
            }

            MoonBug.Log(sb.ToString());
        }
    }
    
    public static void SetAge(int age)
    {
        FFFlurryAnalytics.setAge(age);
    }

    /// <summary>
    /// Reaches Flurry only. The value is turned into text with the current culture's formatting.
    /// </summary>
    public static void LogStorePurchase(string productName, string currency, double value)
    {
        string eventName = "StorePurchase";
        Dictionary<string, string> eventParams = new Dictionary<string, string>()
        {
            {"Product", productName},
            {"Currency", currency},
            {"Value", value.ToString()},
        };

        FFFlurryAnalytics.logEvent(eventName, eventParams);
    }

    public static void SetUserData(string userID, int rank, int friendCount)
    {
    }

/// <summary>
/// Writes only to the MoonBug log; neither analytics service is called.
/// </summary>
public static void GlobalStats(string lEventName, Dictionary<string, int> lParameters = null)
    {
        if (lParameters != null)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("[Metrics] GLOBAL {0} parameters:\n", lEventName));

            //Print out parameters
            foreach (var eventParam in lParameters)
            {
                sb.AppendLine(string.Format("{0} \t: {1}", eventParam.Key, eventParam.Value));
            }


            MoonBug.Log(sb.ToString());
        }
        else
        {
            MoonBug.Log("[Metrics] GLOBAL " + lEventName);
        }
    }
    
    /// <summary>
    /// Calls to this method are left out of any code compiled without the UNITY_EDITOR symbol.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void ValidateJSONConversion(Dictionary<string,string> parameters)
    {
        bool isSuccessful = true;
        // Round-trips the parameters through JSON with the Prime31 extension methods, then looks
        // for each parsed key and value among the originals.
        string pureJson = parameters.toJson();
        Dictionary<string, object> parsedDictionary = pureJson.dictionaryFromJson();

        foreach (var keyValuePair in parsedDictionary)
        {
            // A parsed value that is not a string becomes null here. It then matches only an
            // original value that is also null.
            string jsonValue = keyValuePair.Value as string;
            string jsonKey = keyValuePair.Key;


            bool valueFound = false;
            bool keyFound = false;

            // The key and the value are searched for separately. A parsed pair therefore passes
            // when its key matches one original and its value matches any original, even a
            // different one.
            foreach (var cleanDictPair in parameters)
            {
                if (cleanDictPair.Value == jsonValue)
                {
                    valueFound = true;
                }
                if (cleanDictPair.Key == jsonKey)
                {
                    keyFound = true;
                }
            }

            if (valueFound == true && keyFound == true)
            {
                //Passes test.
            }
            else
            {
                if (valueFound == false && keyFound == false)
                {
                    Debug.LogError("Malformed dictionary to json conversion. Malformed Key:" +
                        jsonKey + " Malformed Value:" + jsonValue);
                }
                else if (keyFound == false)
                {
                    Debug.LogError("Malformed dictionary to json conversion. Valid Key:" +
                        jsonKey + " Malformed Value:" + jsonValue);
                }
                else if (valueFound == false)
                {
                    Debug.LogError("Malformed dictionary to json conversion. Malformed Key:" +
                        jsonKey + " Valid Value:" + jsonValue);
                }

                

                isSuccessful = false;
            }
        }
    }
}
