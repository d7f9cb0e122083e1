using UnityEngine;
using SelnoRelClient.HugoTrollRace2.Challenge;

using System.Collections.Generic;
using MiniJSON;

using System;

/// <summary>
/// Holds per-challenge counters, keyed first by challenge ID and then by stat key. The whole map is
/// stored as one JSON string in the user settings under CHALLENGE_STATS_PREF_KEY.
/// </summary>
public class ChallengeStats
{
	#region Member Data

	public const string CHALLENGE_STATS_PREF_KEY = "ChallengeStatsData";
	public const string DAILY_CHALLENGE_ID = "DAILY";

	Dictionary<string, Dictionary<string, int>> m_StatsData;

	#endregion

	#region Private Accessors

	/// <summary>
	/// Loads the stored JSON. If nothing was stored, it starts an empty map and saves it straight
	/// away.
	/// </summary>
	public ChallengeStats()
	{
		// try to parse what we have in the bank
		string lData = string.Empty;
		SingletonMonoBehaviour<User>.Instance.GetSetting(CHALLENGE_STATS_PREF_KEY, out lData);

		if (!string.IsNullOrEmpty(lData))
		{
			Debug.LogWarning("Cache found, deserializing from:\n" + lData);

			// Inner values pass through ToString and int.Parse because the JSON numbers don't come
			// back typed as int. A value too large for an int, or one that is not a number,
			// throws.
			var lDeserialized = Json.Deserialize(lData) as Dictionary<string, System.Object>;
			Debug.LogWarning("Deserialized dictionary of " + lDeserialized.Count + " items.");

			m_StatsData = new Dictionary<string, Dictionary<string, int>>();
			foreach(KeyValuePair<string, object> kv in lDeserialized)
			{
				var lInternalDic = kv.Value as Dictionary<string, System.Object>;
				var lInternalManagedDic = new Dictionary<string, int>();

				foreach(KeyValuePair<string, System.Object> lInternalKV in lInternalDic)
				{
					lInternalManagedDic.Add(lInternalKV.Key, int.Parse(lInternalKV.Value.ToString()));
				}

				m_StatsData.Add(kv.Key, lInternalManagedDic);
			}
		}

		// did the cache fail?
		if (m_StatsData == null)
		{
			// everything failed, create a new Dictionary
			Debug.LogWarning("No stats cache, or stats cache had no content, create new dictionary.");

			m_StatsData = new Dictionary<string, Dictionary<string, int>>();

			// and write something so it won't parse to null next time
			AddToStats(DAILY_CHALLENGE_ID, "_cacheForce", 1);

			// now save it
			SaveStats();
		}
	}

	/// <summary>
	/// Adds the value to the daily bucket and also to every event challenge that is running now.
	/// Running means start is at or before now and end is after now.
	/// </summary>
	public void AddToStats(string lStatsKey, int lStatsValue)
	{
		// first, to the daily stats
		AddToStats(DAILY_CHALLENGE_ID, lStatsKey, lStatsValue);

		// now take that stat, and apply it to any currently running event challenges
		SelnorelEventChallenge lCurrentChallenge = null;
		for(int i = 0; i < SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges.Count; ++i)
		{
			// convert to an event challenge
			lCurrentChallenge = SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges[i] as SelnoRelClient.HugoTrollRace2.Challenge.SelnorelEventChallenge;
			// Entries that are not SelnorelEventChallenge are skipped.
			if (lCurrentChallenge != null)
			{
				// check it hasn't expired
				if (lCurrentChallenge.GetEndTime() > SelnoRelTime.UtcNow &&
				    lCurrentChallenge.GetStartTime() <= SelnoRelTime.UtcNow)
				{
					// add this stat to the currently ongoing challenge
					AddToStats(lCurrentChallenge.m_ChallengeID.ToString(), lStatsKey, lStatsValue);
				}
			}
		}
	}

	/// <summary>
	/// Adds the specified challenge stats to the cache.
	/// </summary>
	/// <param name="lChallengeID">The challenge ID.</param>
	/// <param name="lStatsKey">The stats key.</param>
	/// <param name="lStatsValue">The value to add.</param>
	public void AddToStats(string lChallengeID, string lStatsKey, int lStatsValue) 
	{
		// get the stats relevant to this challenge
		var lChallengeData = _GetChallengeStats(lChallengeID);

		// is there data for this challenge?
		if (lChallengeData == null)
		{
			// no, create the dictionary and add it to our stats
			lChallengeData = new Dictionary<string, int>();
			// A challenge ID seen for the first time gets its own bucket.
			m_StatsData.Add(lChallengeID, lChallengeData);
		}

		// does it already exist?
		if (lChallengeData.ContainsKey(lStatsKey))
		{
			// Values accumulate. A negative value lowers the count. Every call saves the whole
			// map.
			lChallengeData[lStatsKey] += lStatsValue;
		}
		else
		{
			lChallengeData.Add(lStatsKey, lStatsValue);
		}

		// write a copy of the stats
		SaveStats();
	}

	/// <summary>
	/// Gets the stats value.
	/// </summary>
	/// <returns>The stats value.</returns>
	/// <param name="lChallengeID">The challenge ID.</param>
	/// <param name="lStatID">The stat ID.</param>
	public int GetStatsValue(string lChallengeID, string lStatID) {
		// get the data
		var lChallengeData = _GetChallengeStats(lChallengeID);

		// if the challenge data has that key, return it
		if (lChallengeData != null &&
		    lChallengeData.ContainsKey(lStatID) )
		{
			// A missing challenge or a missing stat returns -1, so callers can't tell it apart
			// from a stored -1.
			return lChallengeData[lStatID];
		}

		// error catching
		return -1;
	}


	/// <description>
	/// This function exists because we transitioned the stat system over to a standardised MONO
	/// open/flip/collect/ad system that allows for the stat systems flexibility in time. The problem
	/// we later encountered, however, was that progress bars needed to count exactly what open/flip/collect/ad
	/// was, hence we have to count in a unique variable instead of the aggregated one. So, we count using the ID
	/// and then whatever tally up what the true variable tally is instead, hence this function will tally up the
	/// whole stat regardless of the channel.
	/// </description>
	public int GetTotalStatValueForKeysContaining(string lChallengeID, string lStatsContaining)
	{
		// This uses a substring match. For example, keys "flip_a" = 2 and "flip_b" = 3 with the
		// text "flip" give 5. When no key matches the result is -1, not 0.
		var lChallengeData = _GetChallengeStats(lChallengeID);
		if (lChallengeData != null)
		{
			int lReturnValue = -1;
			foreach(KeyValuePair<string, int> kv in lChallengeData)
			{
				// does the key contain this value?
				if (kv.Key.Contains(lStatsContaining))
				{
					if (lReturnValue == -1)
					{
						lReturnValue = 0;
					}

					// increment it
					lReturnValue += kv.Value;
				}
			}

			return lReturnValue;
		}

		// error catching
		return -1;
	}

	/// <summary>
	/// Clears the stat value.
	/// </summary>
	/// <param name="lStatsKey">The stats key.</param>
	/// <param name="lChallengeID">The challenge ID, or -1 for all challenges.</param>
	public void ClearStatsValue(string lStatsKey, int lChallengeID = -1)
	{
		// -1 means the daily bucket plus every event challenge, whether running or not. This
		// method does not save, so the change is lost unless SaveStats is called later.
		if (lChallengeID == -1)
		{
			// clear it off all challenges
			var lChallengeData = _GetChallengeStats(DAILY_CHALLENGE_ID);
			if (lChallengeData != null)
			{
				lChallengeData.Remove(lStatsKey);
			}

		    for (int i = 0; i < SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges.Count; ++i)
			{
		        lChallengeData = _GetChallengeStats(SingletonMonoBehaviour<ChallengeManager>.Instance.EventChallenges[i].m_ChallengeID.ToString());
				if (lChallengeData != null)
				{
					lChallengeData.Remove(lStatsKey);
				}
			}
		}
		else
		{
		    // clear it on the specified challenge
		    var lChallengeData = _GetChallengeStats(lChallengeID.ToString());
		    if (lChallengeData != null)
		    {
		        lChallengeData.Remove(lStatsKey);
		    }
		}
	}

	/// <summary>
	/// Resets the daily stats.
	/// </summary>
	public void ResetDailyStats()
	{
		// just remove it from the dictionary
		RemoveChallenge(DAILY_CHALLENGE_ID);
	}

	/// <summary>
	/// Removes the challenge from the cache
	/// </summary>
	/// <param name="lChallengeID">The challenge ID.</param>
	public void RemoveChallenge(string lChallengeID)
	{
		// This does not save either. Removing an ID that is not present does nothing.
		m_StatsData.Remove(lChallengeID);
	}

	Dictionary<string, int> _GetChallengeStats(string lChallengeID)
	{
		// error catching
		if (m_StatsData == null)
		{
			Debug.LogError("Stats data is null.");
		}

		// check if we have the corresponding data
		if(m_StatsData.ContainsKey(lChallengeID))
		{
			return m_StatsData[lChallengeID];
		}

		// Callers treat null as "no bucket for this ID yet".
		return null;
	}

	public void SaveStats()
	{
		var lSerialized = Json.Serialize(m_StatsData);

		Debug.LogWarning("STATS CACHE:\n" + lSerialized);
		SingletonMonoBehaviour<User>.Instance.SetSetting(CHALLENGE_STATS_PREF_KEY, lSerialized);
	}

	public void LogStatsForGiggles()
	{
		Debug.Log(Json.Serialize(m_StatsData));
	}

	#endregion
}
