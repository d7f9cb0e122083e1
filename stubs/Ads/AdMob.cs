// Stand-in for Prime31's AdMob plugin: interstitials only, loaded when the host says AdMob has one (see
// AdNetwork.cs), with the received and failed events answering each request.
using System;
using UnityEngine;

namespace Prime31
{
	public static class AdMob
	{
		public static event Action interstitialReceivedAdEvent;
		public static event Action<string> interstitialFailedToReceiveAdEvent;

		static bool s_Ready;

		internal static void Reset()
		{
			interstitialReceivedAdEvent = null;
			interstitialFailedToReceiveAdEvent = null;
			s_Ready = false;
		}

		public static void requestInterstital(string androidAdUnitId, string iosAdUnitId)
		{
			AdNetwork.Load("AdMob", "interstitial", "interstitial for " + androidAdUnitId, () =>
			{
				s_Ready = true;
				if (interstitialReceivedAdEvent != null) interstitialReceivedAdEvent();
			}, () =>
			{
				if (interstitialFailedToReceiveAdEvent != null) interstitialFailedToReceiveAdEvent("No ad to show");
			});
		}

		public static bool isInterstitalReady() { return s_Ready; }

		public static void displayInterstital()
		{
			if (!s_Ready) return;
			s_Ready = false;
			AdNetwork.Show("AdMob", "interstitial", "interstitial", early => { });
		}
	}
}
