using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The weekly token hunt: the tokens collected this week are kept in the "WeeklyHuntTokens" setting (for the week in
/// "WeeklyHuntWeek"). Once they reach m_TokenTarget, the week's prize (m_WeeklyHunts by week of the year, wrapping)
/// is ready until it is collected ("WeeklyHuntCollected").
/// </summary>
public class WeeklyHuntManager : SingletonMonoBehaviour<WeeklyHuntManager>
{
	public WeeklyHuntData[] m_WeeklyHunts = new WeeklyHuntData[0];

	public int m_TokenTarget = 10;

	/// <summary>
	/// The year and its week, as 202612 for week 12 of 2026.
	/// </summary>
	private int Week
	{
		get
		{
			DateTime lNow = DateTime.UtcNow;
			return ISOWeek.GetYear(lNow) * 100 + ISOWeek.GetWeekOfYear(lNow);
		}
	}

	public int Tokens
	{
		get
		{
			int lWeek, lTokens;
			User.Instance.GetSetting("WeeklyHuntWeek", out lWeek);
			return lWeek == Week && User.Instance.GetSetting("WeeklyHuntTokens", out lTokens) ? lTokens : 0;
		}
	}

	public bool PrizeReady
	{
		get
		{
			int lCollected;
			User.Instance.GetSetting("WeeklyHuntCollected", out lCollected);
			return Tokens >= m_TokenTarget && lCollected != Week;
		}
	}

	public void TokenCollected()
	{
		User.Instance.SetSetting("WeeklyHuntTokens", Tokens + 1);
		User.Instance.SetSetting("WeeklyHuntWeek", Week);
		Debug.Log("[WeeklyHuntManager] Tokens this week: " + Tokens);
	}

	public WeeklyHuntData GetCurrentHuntPrize()
	{
		return m_WeeklyHunts[(Week % 100 - 1) % m_WeeklyHunts.Length];
	}

	/// <summary>
	/// Grants the week's prize: its quantity is added to the setting it names.
	/// </summary>
	public void CollectPrize()
	{
		WeeklyHuntData lPrize = GetCurrentHuntPrize();
		User.Instance.IncrementSetting(lPrize.m_Id, lPrize.m_rewardQuantity);
		User.Instance.SetSetting("WeeklyHuntCollected", Week);
		Debug.Log("[WeeklyHuntManager] collected " + lPrize.m_rewardQuantity + " " + lPrize.m_Id);
	}
}
