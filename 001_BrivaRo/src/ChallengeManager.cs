using System.Collections.Generic;
using SelnoRelClient.HugoTrollRace2.Challenge;

/// <summary>
/// The server's challenges: the daily goal and the event challenges, with the stats a run counts towards them.
/// Until the challenges arrive there are none, no stats are kept and no rewards are shown.
/// </summary>
public class ChallengeManager : SingletonMonoBehaviour<ChallengeManager>
{
	/// <summary>
	/// What a challenge counts, as the stats' keys name it.
	/// </summary>
	public enum ChallengeGoalType
	{
		Coins,
		Distance,
		Grind,
		Score
	}

	public bool m_CanShowRewards = false;

	public ChallengeStats Stats { get; private set; }

	public List<SelnorelChallengeBasic> EventChallenges = new List<SelnorelChallengeBasic>();

	/// <summary>
	/// Rewards the challenges the stats have reached; none are held yet.
	/// </summary>
	public void CheckStatsForRewards()
	{
	}

	/// <summary>
	/// Posts the challenges' leaderboard entries again, as after a login; none are held yet.
	/// </summary>
	public void ResubmitLeaderboardEntries()
	{
	}
}
