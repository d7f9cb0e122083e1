// Stand-in for the Google Analytics v3 Unity plugin: the tracker component and the hit builders the game calls.
// Nothing leaves the machine: each session change and hit is written to the log.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public enum DebugMode { ERROR, WARNING, INFO, VERBOSE }

	public string productName;
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string bundleIdentifier;
	public string bundleVersion;
	/// <summary>
	/// logLevel is never read in this stub, so every call is logged whatever it is set to; the
	/// plugin uses it to filter its own log output.
	/// </summary>
	public DebugMode logLevel = DebugMode.ERROR;

	string TrackingCode
	{
		get
		{
			return Application.platform == RuntimePlatform.Android ? androidTrackingCode
				: Application.platform == RuntimePlatform.IPhonePlayer ? IOSTrackingCode : otherTrackingCode;
		}
	}

	void Write(string text) { Debug.Log("[GoogleAnalytics] " + TrackingCode + " " + text); }

	public void StartSession() { Write("session start (" + productName + " " + bundleIdentifier + " " + bundleVersion + ")"); }
	public void StopSession() { Write("session stop"); }
	public void Dispose() { Write("disposed"); }

	public void LogEvent(EventHitBuilder builder)
	{
		Write(string.Format("event category={0} action={1} label={2} value={3}", builder.m_Category, builder.m_Action, builder.m_Label, builder.m_Value));
	}

	public void LogTiming(TimingHitBuilder builder)
	{
		Write(string.Format("timing category={0} name={1} label={2} interval={3}", builder.m_Category, builder.m_Name, builder.m_Label, builder.m_Interval));
	}
}

public class EventHitBuilder
{
	internal string m_Category, m_Action, m_Label;
	internal long m_Value;

	public EventHitBuilder SetEventCategory(string category) { m_Category = category; return this; }
	public EventHitBuilder SetEventAction(string action) { m_Action = action; return this; }
	public EventHitBuilder SetEventLabel(string label) { m_Label = label; return this; }
	public EventHitBuilder SetEventValue(long value) { m_Value = value; return this; }
}

public class TimingHitBuilder
{
	internal string m_Category, m_Name, m_Label;
	internal long m_Interval;

	public TimingHitBuilder SetTimingCategory(string category) { m_Category = category; return this; }
	public TimingHitBuilder SetTimingName(string name) { m_Name = name; return this; }
	public TimingHitBuilder SetTimingLabel(string label) { m_Label = label; return this; }
	public TimingHitBuilder SetTimingInterval(long interval) { m_Interval = interval; return this; }
}
