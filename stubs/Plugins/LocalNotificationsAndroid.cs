// Stand-in for the local notifications plugin's Android bridge, which hands a notification to the device to show
// after a delay: there is no device, so each call is logged and the notifications still to come are kept in
// Pending; a cancel takes away the one scheduled with the same arguments.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotificationsAndroid
{
	/// <summary>The notifications scheduled and not cancelled, as the calls' arguments read.</summary>
	public static readonly List<string> Pending = new List<string>();

	public static void ScheduleNotification(int id, int delayMinutes, string body, string title, string sound)
	{
		string lNotification = Describe(id, delayMinutes, body, title, sound);
		Pending.Add(lNotification);
		Debug.Log("[LocalNotificationsAndroid] ScheduleNotification " + lNotification);
	}

	public static void CancelNotification(int id, int delayMinutes, string body, string title, string sound)
	{
		string lNotification = Describe(id, delayMinutes, body, title, sound);
		Pending.Remove(lNotification);
		Debug.Log("[LocalNotificationsAndroid] CancelNotification " + lNotification);
	}

	internal static void Reset() { Pending.Clear(); }

	static string Describe(int id, int delayMinutes, string body, string title, string sound)
	{
		return "id " + id + " in " + delayMinutes + " min: \"" + body + "\" (" + title + ", " + sound + ")";
	}
}
