using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports the player's achievements to the platform (Unity's Social API): a challenge's progress is its count
/// against the target m_Achievements gives it (1 when it names none); a best is posted on the platform's leaderboard.
/// </summary>
public class FFAchievementManager : SingletonMonoBehaviour<FFAchievementManager>
{
	[Serializable]
	public class Achievement
	{
		public string m_Id;

		public int m_Target = 1;
	}

	public List<Achievement> m_Achievements = new List<Achievement>();

	public void CompleteChallenge(string pId)
	{
		CompleteChallenge(pId, 1);
	}

	public void CompleteChallenge(string pId, int pCount)
	{
		Achievement lAchievement = m_Achievements.Find(a => a.m_Id == pId);
		int lTarget = lAchievement == null ? 1 : Mathf.Max(1, lAchievement.m_Target);
		Social.ReportProgress(pId, Mathf.Min(100f, pCount * 100f / lTarget), null);
	}

	/// <summary>
	/// Posts the score on the platform's leaderboard of that key.
	/// </summary>
	public void UpdateLeaderboard(string pKey, int pScore)
	{
		Social.ReportScore(pScore, pKey, null);
	}
}
