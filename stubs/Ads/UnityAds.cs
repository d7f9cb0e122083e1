// Stand-in for Unity Ads (UnityEngine.Advertisements): on a phone, once initialised, it keeps a video ready whenever
// the host says UnityAds has one (see AdNetwork.cs). ShowOptions.pause stops game time while the video plays; the
// result callback gets Finished, or Skipped for a video closed early.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool s_Initialised;

		internal static void Reset()
		{
			s_Initialised = false;
			allowPrecache = false;
		}

		public static bool isSupported
		{
			get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
		}

		public static bool allowPrecache { get; set; }

		public static void Initialize(string appId, bool testMode)
		{
			Debug.Log("[UnityAds] initialise " + appId);
			s_Initialised = true;
			AdNetwork.Load("UnityAds", "video", "video", () => { }, () => { });
		}

		public static bool isReady(string zoneId) { return s_Initialised && AdNetwork.Has("UnityAds", "video"); }

		public static void Show(string zoneId, ShowOptions options)
		{
			if (!isReady(zoneId))
			{
				if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
				return;
			}
			float lTimeScale = Time.timeScale;
			if (options != null && options.pause) Time.timeScale = 0f;
			AdNetwork.Show("UnityAds", "video", "video " + zoneId, early =>
			{
				if (options != null && options.pause) Time.timeScale = lTimeScale;
				if (options != null && options.resultCallback != null) options.resultCallback(early ? ShowResult.Skipped : ShowResult.Finished);
			});
		}
	}
}
