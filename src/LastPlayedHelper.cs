/*
 * Logs a "time between sessions" metric. On start, and on resume once User exists, a coroutine
 * waits for the User and metrics singletons. It then reads the previous tick count from user
 * settings. Gaps over the minimum are bucketed, logged and recorded, and a first launch only
 * stores the current ticks. Gaps at or under the threshold leave the stored tick unchanged, so the
 * next gap is measured from the older time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LastPlayedHelper : SingletonMonoBehaviour<LastPlayedHelper>
{
	private const string PREFS_KEY = "LastPlayHelperTick";
		
	/// <summary>
	/// Set while the coroutine runs so that Start and resume never start a second, overlapping
	/// check.
	/// </summary>
	private bool m_LogActive = false;
	private int m_MinimumIntervalMinutes = 5;

	void Start()
	{
		if(!this.m_LogActive)
		{
			StartCoroutine(this._RunCheck());
		}
	}

	void OnApplicationPause(bool lPaused)
	{
		if(SingletonMonoBehaviour<User>.Instance != null)
		{
			if(!lPaused && !this.m_LogActive)
			{
				this.StartCoroutine(this._RunCheck());
			}
		}
	}

	private IEnumerator _RunCheck()
	{
		this.m_LogActive = true;

		while(SingletonMonoBehaviour<User>.Instance == null || BrivaRo.Metrics.MetricsManager.Instance == null)
		{
			yield return null;
		}

		long lPrefTick = 0;

		if(SingletonMonoBehaviour<User>.Instance.GetSetting(LastPlayedHelper.PREFS_KEY, out lPrefTick))
		{
			DateTime dtNow = System.DateTime.Now;
			long lDiff = dtNow.Ticks - lPrefTick;

			// Gaps of m_MinimumIntervalMinutes (5) minutes or less are not logged.
			if(lDiff > (this.m_MinimumIntervalMinutes * TimeSpan.TicksPerMinute))
			{
				// Long division by TicksPerMinute floors to whole minutes before the bucket
				// lookup.
				string lBucket = this._GetBucketForInterval(Mathf.FloorToInt(lDiff / TimeSpan.TicksPerMinute));
				BrivaRo.Metrics.MetricsManager.LogEvent("TimeBetweenSessions", lBucket, new Dictionary<string, object>() { { lBucket, 1 } });
				SingletonMonoBehaviour<User>.Instance.SetSetting(LastPlayedHelper.PREFS_KEY, System.DateTime.Now.Ticks);
			}
			else
			{
				this.DebugLog("Time between sessions is under the threshold to be considerd a new session.");
			}
		}
		else
		{
			DebugLog("First launch detected, will caluclate session interval on next launch/resume.");
			SingletonMonoBehaviour<User>.Instance.SetSetting(LastPlayedHelper.PREFS_KEY, System.DateTime.Now.Ticks);
		}

		this.m_LogActive = false;
	}

	private string _GetBucketForInterval(int lMinutes)
	{

		float fHours = lMinutes / 60f;
		float fDays = fHours / 24f;

		// fDays <= 0 holds only when minutes are zero or negative. For example, 600 minutes gives
		// fDays ≈ 0.42, which skips this branch and returns "Within 1 Days" from the loop.
		if(fDays <= 0 && fHours <= 12f)
		{
			return "Within 12 Hours";
		}
		else if(fDays < 8f)
		{
			// fDays of 7.5 passes the < 8 test but is not below any i up to 7, so it falls through
			// to "Greater than 1 Week".
			for(int i = 1 ; i <= 7 ; ++i)
			{
				if(fDays < i)
					return "Within " + i + " Days";
			}
		}

		return "Greater than 1 Week";
	}

	
	
	private void DebugLog(string lMessage)
	{
	}
}
