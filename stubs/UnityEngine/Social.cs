// Stand-in for Unity's Social API, the platform's achievements (Game Center, Google Play): no platform service
// stands behind it, so each report (achievement progress, leaderboard score) is logged and answered as accepted.
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("[Social] ReportProgress " + achievementID + " " + progress.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
			if (callback != null) callback(true);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("[Social] ReportScore " + board + " " + score);
			if (callback != null) callback(true);
		}
	}
}
