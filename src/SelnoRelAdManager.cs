/*
 * Passes ad requests to the FFAdverts singleton and reloads its priority list when the app
 * resumes. A static flag lets other code mark one resume to be skipped. showAd triggers the sector
 * only when FFAdverts reports it available, and otherwise reports NotReady to the callback.
 */
using System;
using UnityEngine;

public class SelnoRelAdManager : IAdManager
{
	private static bool _IsVideoAvailable;

	private static bool m_IgnoreNextResume;

	public static bool IsVideoAvailable
	{
		get
		{
			return SelnoRelAdManager._IsVideoAvailable;
		}
	}

	public static bool IgnoringNextResume
	{
		get
		{
			return SelnoRelAdManager.m_IgnoreNextResume;
		}
	}

	public SelnoRelAdManager()
	{
		Debug.Log("[Advert]Setting up the advert plugins with FFAdverts from SelnoRelAdManager");
	}

	public static void IgnoreNextResume()
	{
		SelnoRelAdManager.m_IgnoreNextResume = true;
	}

	/// <summary>
	/// Only a resume acts, and a pending ignore flag is used up by exactly one resume: after
	/// IgnoreNextResume, the first resume skips the reload and the next one reloads.
	/// </summary>
	public void handleActiveStateChange(bool paused)
	{
		if (!paused)
		{
			if (SelnoRelAdManager.m_IgnoreNextResume)
			{
				SelnoRelAdManager.m_IgnoreNextResume = false;
			}
			else
			{
				SingletonMonoBehaviour<FFAdverts>.Instance.GetOrLoadPriorityList();
			}
		}
	}

	public bool isAdSectorAvailable(HugoAdverts.AdSector sector)
	{
		return SingletonMonoBehaviour<FFAdverts>.Instance.isSectorAvailable(sector);
	}

	public void showAd(HugoAdverts.AdSector sector, Action<FFAdverts.AdDisplayResult> callback)
	{
		if (SingletonMonoBehaviour<FFAdverts>.Instance.isSectorAvailable(sector))
		{
			SingletonMonoBehaviour<FFAdverts>.Instance.triggerSector(sector, callback);
		}
		else if (callback != null)
		{
			callback(FFAdverts.AdDisplayResult.NotReady);
		}
	}

	private static void _OnWarningDismissed()
	{
	}
}
