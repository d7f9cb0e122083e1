using UnityEngine;

/// <summary>
/// Reports the player's achievements to the platform (Unity's Social API): a challenge counted once or more is
/// complete; a best is posted on the platform's leaderboard.
/// </summary>
public class FFAchievementManager : SingletonMonoBehaviour<FFAchievementManager>
{
	public void CompleteChallenge(string pId)
	{
		CompleteChallenge(pId, 1);
	}

	public void CompleteChallenge(string pId, int pCount)
	{
		Social.ReportProgress(pId, Mathf.Min(100f, pCount * 100f), null);
	}

	/// <summary>
	/// Posts the score on the platform's leaderboard of that key.
	/// </summary>
	public void UpdateLeaderboard(string pKey, int pScore)
	{
		Social.ReportScore(pScore, pKey, null);
	}
}
