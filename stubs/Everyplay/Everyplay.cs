// Stand-in for the Everyplay SDK, which records gameplay video on the device: no recorder stands behind it, so
// each call is logged and nothing is recorded.
using UnityEngine;

public static class Everyplay
{
	public static void StopRecording() { Debug.Log("[Everyplay] StopRecording"); }

	/// <summary>No device records here.</summary>
	public static bool IsRecordingSupported() { return false; }

	public static void PlayLastRecording() { Debug.Log("[Everyplay] PlayLastRecording"); }
}
