// The ad networks' side that the ad SDK stand-ins share. A network has an ad of a kind only while the host says so
// (EngineHost.SetAd). A shown ad stays up until the next frame with the application paused; at its close the
// SDK's callbacks run, then the application resumes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class AdNetwork
	{
		static readonly Dictionary<string, string> s_Ads = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>No network has an ad, and the SDKs hold none and no handlers.</summary>
		internal static void Reset()
		{
			s_Ads.Clear();
			Prime31.AdMob.Reset();
			global::Chartboost.Reset();
			Advertisements.Advertisement.Reset();
			global::FlurryAndroid.ResetAds();
		}

		internal static void Set(string network, string kind, string state)
		{
			if (state == "none") s_Ads.Remove(network + " " + kind);
			else s_Ads[network + " " + kind] = state;
		}

		internal static bool Has(string network, string kind) { return Get(network, kind) != null; }

		static string Get(string network, string kind)
		{
			string lState;
			return s_Ads.TryGetValue(network + " " + kind, out lState) ? lState : null;
		}

		/// <summary>
		/// Asks the network for an ad of this kind ("interstitial" or "video") and logs the answer: filled runs at
		/// once when it has one; else failed runs on the next frame, as a no-fill comes back after a round trip.
		/// </summary>
		internal static void Load(string network, string kind, string what, Action filled, Action failed)
		{
			bool lFilled = Get(network, kind) != null;
			Debug.Log("[" + network + "] load " + what + ": " + (lFilled ? "loaded" : "no ad"));
			if (lFilled) filled();
			else Engine.s_NextFrame += failed;
		}

		/// <summary>Shows an ad; close is told whether the player closed it early (a video while "skip" is set).</summary>
		internal static void Show(string network, string kind, string what, Action<bool> close)
		{
			bool lEarly = kind == "video" && Get(network, kind) == "skip";
			if (lEarly) Set(network, kind, "ready");
			Debug.Log("[" + network + "] show " + what);
			EngineHost.Pause();
			Engine.s_NextFrame += () =>
			{
				Debug.Log("[" + network + "] " + what + (lEarly ? " closed early" : " closed"));
				close(lEarly);
				EngineHost.Resume();
			};
		}
	}
}
