using System;
using System.Collections.Generic;
using SelnoRelClient;
using SelnoRelClient.HugoTrollRace2.Challenge;
using SelnoRelClient.HugoTrollRace2.FriendChallenge;
using UnityEngine;

/// <summary>
/// The challenges from the server: the daily goals (one of them today's), the event goals and the friend
/// challenges. A goal's completion and collection are kept in the settings by its ID, and Stats counts the runs
/// towards the goals. After a run a reached event goal or a won friend challenge pays out through the reward
/// screen; today's daily goal waits for its claim on the main menu.
/// </summary>
public class ChallengeManager : SingletonMonoBehaviour<ChallengeManager>
{
	public enum ChallengeGoalType
	{
		Coins,
		Distance,
		Grind,
		Score
	}

	public enum ChallengeRewardType
	{
		Coins,
		Gems,
		Skateboards,
		Boosts
	}

	/// <summary>
	/// The ID of the daily challenge whose day the DAILY stats count.
	/// </summary>
	private const string kDailyChallengeIDKey = "DailyChallengeID";

	/// <summary>
	/// True once the challenges have arrived; until then a run counts towards none.
	/// </summary>
	public bool m_CanShowRewards;

	public ChallengeStats Stats { get; private set; }

	public int DailyChallengeIndex { get; private set; }

	public List<SelnorelChallengeBasic> EventChallenges { get; private set; }

	/// <summary>
	/// The friend challenge that the current run tries to beat, if any.
	/// </summary>
	public FriendChallenge ActiveFriendChallenge { get; private set; }

	private List<SelnorelChallengeBasic> m_DailyChallenges;

	public override void Awake()
	{
		base.Awake();
		EventChallenges = new List<SelnorelChallengeBasic>();
	}

	void Start()
	{
		RequestDailyChallenges(null);
	}

	private SelnorelChallengeDaily TodaysChallenge
	{
		get { return m_DailyChallenges != null && DailyChallengeIndex >= 0 && DailyChallengeIndex < m_DailyChallenges.Count ? m_DailyChallenges[DailyChallengeIndex] as SelnorelChallengeDaily : null; }
	}

	/// <summary>
	/// Hands the daily challenges to the callback: those held, or the server's once they arrive. A failed request
	/// is logged and calls nothing back.
	/// </summary>
	public void RequestDailyChallenges(Action<List<SelnorelChallengeBasic>> pCallback)
	{
		if (m_DailyChallenges != null)
		{
			if (pCallback != null)
			{
				pCallback(m_DailyChallenges);
			}
			return;
		}
		GetChallenges lRequest = new GetChallenges();
		lRequest.selnorelRequestCompleteCallback = (SelnoRelRequest pRequest) =>
		{
			if (pRequest.selnorelError != null)
			{
				Debug.LogWarning("[ChallengeManager] No challenges: " + pRequest.selnorelError.message);
				return;
			}
			_ChallengesArrived((GetChallengesResponse)pRequest.selnorelResponse);
			if (pCallback != null)
			{
				pCallback(m_DailyChallenges);
			}
		};
		GameController.Instance.selnoRelter.Send(lRequest, new BasicSelnoRelter.Options { networkErrorAsSelnoRelError = true });
	}

	/// <summary>
	/// Asks the server for the friend challenges each time; a failed request is logged and calls nothing back.
	/// </summary>
	public void RequestFriendChallenges(Action<List<FriendChallenge>> pCallback)
	{
		GetFriendChallenges lRequest = new GetFriendChallenges();
		lRequest.selnorelRequestCompleteCallback = (SelnoRelRequest pRequest) =>
		{
			if (pRequest.selnorelError != null)
			{
				Debug.LogWarning("[ChallengeManager] No friend challenges: " + pRequest.selnorelError.message);
				return;
			}
			pCallback(new List<FriendChallenge>(((GetFriendChallengesResponse)pRequest.selnorelResponse).Challenges));
		};
		GameController.Instance.selnoRelter.Send(lRequest, new BasicSelnoRelter.Options { networkErrorAsSelnoRelError = true });
	}

	/// <summary>
	/// Keeps the challenges with their saved state. A new today's challenge starts the DAILY stats afresh.
	/// </summary>
	private void _ChallengesArrived(GetChallengesResponse pResponse)
	{
		m_DailyChallenges = pResponse.DailyChallenges;
		DailyChallengeIndex = pResponse.DailyChallengeIndex;
		EventChallenges = pResponse.EventChallenges;
		foreach (SelnorelChallengeBasic lChallenge in m_DailyChallenges)
		{
			_Restore(lChallenge as SelnorelChallengeDaily);
		}
		foreach (SelnorelChallengeBasic lChallenge in EventChallenges)
		{
			_Restore(lChallenge as SelnorelChallengeDaily);
		}
		Stats = new ChallengeStats();
		SelnorelChallengeDaily lToday = TodaysChallenge;
		int lDailyID;
		if (lToday != null && (!User.Instance.GetSetting(kDailyChallengeIDKey, out lDailyID) || lDailyID != lToday.m_ChallengeID))
		{
			// The reset does not save.
			Stats.ResetDailyStats();
			Stats.SaveStats();
			User.Instance.SetSetting(kDailyChallengeIDKey, lToday.m_ChallengeID);
		}
		m_CanShowRewards = true;
		UpdateAlertValue(lToday != null && lToday.m_IsComplete && !lToday.m_Reward.m_IsCollected ? 1 : 0);
		Debug.Log("[ChallengeManager] " + m_DailyChallenges.Count + " daily challenges, today's is " + DailyChallengeIndex + "; " + EventChallenges.Count + " event challenges");
	}

	private static string _Key(SelnorelChallengeBasic pChallenge, string pState)
	{
		return "Challenge_" + pChallenge.m_ChallengeID + "_" + pState;
	}

	private void _Restore(SelnorelChallengeDaily pChallenge)
	{
		if (pChallenge == null)
		{
			return;
		}
		bool lDone;
		pChallenge.m_IsComplete |= User.Instance.GetSetting(_Key(pChallenge, "Complete"), out lDone) && lDone;
		pChallenge.m_Reward.m_IsCollected |= User.Instance.GetSetting(_Key(pChallenge, "Collected"), out lDone) && lDone;
	}

	/// <summary>
	/// After each run, its stats added once the goals have arrived: today's daily goal and each running event goal
	/// become complete when their stat reaches the target. Reached events and a beaten friend challenge are shown with
	/// their rewards; the daily goal raises the main menu's alert instead.
	/// </summary>
	public void CheckStatsForRewards()
	{
		List<ChallengeRewardTile.DataPack> lRewards = new List<ChallengeRewardTile.DataPack>();
		if (_Reached(TodaysChallenge, ChallengeStats.DAILY_CHALLENGE_ID))
		{
			UpdateAlertValue(1);
		}
		foreach (SelnorelChallengeBasic lChallenge in EventChallenges)
		{
			SelnorelEventChallenge lEvent = lChallenge as SelnorelEventChallenge;
			if (lEvent != null && lEvent.GetStartTime() <= SelnoRelTime.UtcNow && lEvent.GetEndTime() > SelnoRelTime.UtcNow && _Reached(lEvent, lEvent.m_ChallengeID.ToString()))
			{
				lRewards.Add(new ChallengeRewardTile.DataPack { m_ChallengeName = lEvent.m_ChallengeName, m_ChallengeSummary = GetSummary(lEvent).Replace("#", lEvent.m_TargetValue.ToString()), m_Reward = lEvent.m_Reward });
			}
		}
		FriendChallenge lFriend = ActiveFriendChallenge;
		if (lFriend != null)
		{
			// A leaderboard is "Best" and its goal: BestCoins counts Coins.
			string lGoal = lFriend.LeaderboardType.Replace("Best", "");
			if (_RunValue(lGoal) > lFriend.Result)
			{
				Debug.Log("[ChallengeManager] Beat " + lFriend.Challenger.DisplayName + "'s " + lFriend.Result);
				lRewards.Add(new ChallengeRewardTile.DataPack { m_ChallengeName = lFriend.Challenger.DisplayName, m_ChallengeSummary = _Summary(lGoal).Replace("#", lFriend.Result.ToString()), m_Reward = lFriend.Reward, m_WasFriendChallengeReward = true });
			}
			else
			{
				AttemptFriendChallenge(null);
			}
		}
		if (lRewards.Count > 0)
		{
			ChallengeRewardScreen.DisplayRewards(lRewards);
		}
	}

	/// <summary>
	/// Marks the goal complete, and saves that, when its stat has reached the target: true only that once.
	/// </summary>
	private bool _Reached(SelnorelChallengeDaily pChallenge, string pStatsID)
	{
		if (pChallenge == null || pChallenge.m_IsComplete || _Progress(pChallenge, pStatsID) < pChallenge.m_TargetValue)
		{
			return false;
		}
		pChallenge.m_IsComplete = true;
		User.Instance.SetSetting(_Key(pChallenge, "Complete"), true);
		Debug.Log("[ChallengeManager] Challenge " + pChallenge.m_ChallengeID + " complete: " + pChallenge.m_GoalType + " " + pChallenge.m_TargetValue);
		return true;
	}

	/// <summary>
	/// The goal's stat: the run's own value in a single run, else the stats of pStatsID under "Goal_Character",
	/// every character's summed for any.
	/// </summary>
	private int _Progress(SelnorelChallengeDaily pChallenge, string pStatsID)
	{
		GameController.Character lCharacter = GetChallengeCharacter(pChallenge);
		if (pChallenge.m_InSingleRun)
		{
			bool lCounts = lCharacter == GameController.Character.Any || lCharacter == GameController.Instance.CurrentCharacter;
			return lCounts ? _RunValue(pChallenge.m_GoalType) : 0;
		}
		if (lCharacter == GameController.Character.Any)
		{
			return Stats.GetTotalStatValueForKeysContaining(pStatsID, pChallenge.m_GoalType);
		}
		return Stats.GetStatsValue(pStatsID, pChallenge.m_GoalType + "_" + lCharacter);
	}

	/// <summary>
	/// The last run's value of a goal type.
	/// </summary>
	private int _RunValue(string pGoalType)
	{
		UI lUI = UI.Instance;
		switch ((ChallengeGoalType)Enum.Parse(typeof(ChallengeGoalType), pGoalType))
		{
		case ChallengeGoalType.Coins:
			return lUI.m_Coins;
		case ChallengeGoalType.Distance:
			return lUI.m_Distance;
		case ChallengeGoalType.Grind:
			return lUI.m_GrindDistance;
		default:
			return lUI.m_Score;
		}
	}

	/// <summary>
	/// Credits the reward, whether or not the caller has marked it collected, and keeps its goal collected.
	/// </summary>
	public void CollectReward(SelnorelChallengeReward pReward)
	{
		string lSetting;
		switch ((ChallengeRewardType)Enum.Parse(typeof(ChallengeRewardType), pReward.m_RewardType))
		{
		case ChallengeRewardType.Coins:
			lSetting = "Currency_Coins";
			break;
		case ChallengeRewardType.Gems:
			lSetting = "Currency_Gems";
			break;
		case ChallengeRewardType.Skateboards:
			lSetting = "Boost_Skateboard";
			break;
		default:
			lSetting = "Boost_StartBoost";
			break;
		}
		int lTotal = User.Instance.IncrementSetting(lSetting, pReward.m_RewardValue);
		pReward.m_IsCollected = true;
		SelnorelChallengeDaily lOwner = _Owner(pReward, m_DailyChallenges) ?? _Owner(pReward, EventChallenges);
		if (lOwner != null)
		{
			User.Instance.SetSetting(_Key(lOwner, "Collected"), true);
		}
		Debug.Log("[ChallengeManager] Collected " + pReward.m_RewardValue + " " + pReward.m_RewardType + ": " + lSetting + " " + lTotal);
	}

	private static SelnorelChallengeDaily _Owner(SelnorelChallengeReward pReward, List<SelnorelChallengeBasic> pChallenges)
	{
		if (pChallenges != null)
		{
			foreach (SelnorelChallengeBasic lChallenge in pChallenges)
			{
				SelnorelChallengeDaily lDaily = lChallenge as SelnorelChallengeDaily;
				if (lDaily != null && lDaily.m_Reward == pReward)
				{
					return lDaily;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The main menu's challenge alert shows the count, and hides at 0.
	/// </summary>
	public void UpdateAlertValue(int pValue)
	{
		UILabel lAlert = UI.Instance.GetLabel("ManagedLabel ChallengeAlert");
		lAlert.text = pValue.ToString();
		lAlert.gameObject.SetActive(pValue > 0);
	}

	/// <summary>
	/// The goal's text, with "#" for the target.
	/// </summary>
	public string GetSummary(SelnorelChallengeDaily pChallenge)
	{
		return _Summary(pChallenge.m_GoalType);
	}

	private string _Summary(string pGoalType)
	{
		return LocalisationManager.Instance.GetLocalisation("Challenge_Summary_" + pGoalType);
	}

	/// <summary>
	/// The character the goal is for; any when it names none.
	/// </summary>
	public GameController.Character GetChallengeCharacter(SelnorelChallengeDaily pChallenge)
	{
		GameController.Character lCharacter;
		return Enum.TryParse(pChallenge.m_Character, out lCharacter) ? lCharacter : GameController.Character.Any;
	}

	/// <summary>
	/// A friend challenge starts a run to beat it, as the main menu's play does; null ends the active one, telling
	/// the server the run's result.
	/// </summary>
	public void AttemptFriendChallenge(FriendChallenge pChallenge)
	{
		if (pChallenge != null)
		{
			ActiveFriendChallenge = pChallenge;
			Debug.Log("[ChallengeManager] Attempting " + pChallenge.Challenger.DisplayName + "'s " + pChallenge.LeaderboardType + " " + pChallenge.Result);
			UI.Instance.MainMenuPlayCallback();
		}
		else if (ActiveFriendChallenge != null)
		{
			CompleteFriendChallenge lRequest = new CompleteFriendChallenge { Identifier = ActiveFriendChallenge.Identifier, Result = _RunValue(ActiveFriendChallenge.LeaderboardType.Replace("Best", "")) };
			lRequest.selnorelRequestCompleteCallback = (SelnoRelRequest pRequest) =>
			{
				if (pRequest.selnorelError != null)
				{
					Debug.LogWarning("[ChallengeManager] The friend challenge's result was not sent: " + pRequest.selnorelError.message);
				}
			};
			GameController.Instance.selnoRelter.Send(lRequest, new BasicSelnoRelter.Options { networkErrorAsSelnoRelError = true });
			ActiveFriendChallenge.State = ChallengeState.Complete.ToString();
			ActiveFriendChallenge = null;
		}
	}

	/// <summary>
	/// Posts the challenges' leaderboard entries again, as after a login; the challenges hold none of their own.
	/// </summary>
	public void ResubmitLeaderboardEntries()
	{
	}
}
