// Stand-in for the SelnoRel client's challenges: the daily and event goals with their rewards, and the friend
// challenges. Send answers from the host's data for GetChallenges, GetFriendChallenges and CompleteFriendChallenge;
// a completed friend challenge is kept in EngineHost.ServerPosts.
using System;
using System.Collections.Generic;

namespace SelnoRelClient.HugoTrollRace2.Challenge
{
	/// <summary>A challenge: its ID and name.</summary>
	public class SelnorelChallengeBasic : SelnoRelObject
	{
		public int m_ChallengeID;
		public string m_ChallengeName;
	}

	public class SelnorelChallengeReward
	{
		public bool m_IsCollected;
		/// <summary>A ChallengeRewardType name: Coins, Gems, Skateboards or Boosts.</summary>
		public string m_RewardType;
		public int m_RewardValue;
	}

	/// <summary>A goal: reach m_TargetValue of m_GoalType (over the day, or in one run), as m_Character or any.</summary>
	public class SelnorelChallengeDaily : SelnorelChallengeBasic
	{
		public bool m_IsComplete;
		public SelnorelChallengeReward m_Reward;
		public string m_GoalType;
		public int m_TargetValue;
		public bool m_InSingleRun;
		/// <summary>A GameController.Character name; none for any character.</summary>
		public string m_Character;
	}

	/// <summary>A goal that runs from m_StartTime to m_EndTime (epoch milliseconds, UTC).</summary>
	public class SelnorelEventChallenge : SelnorelChallengeDaily
	{
		public long m_StartTime;
		public long m_EndTime;

		public DateTime GetStartTime() { return DateTimeOffset.FromUnixTimeMilliseconds(m_StartTime).UtcDateTime; }
		public DateTime GetEndTime() { return DateTimeOffset.FromUnixTimeMilliseconds(m_EndTime).UtcDateTime; }
	}

	/// <summary>Asks for the daily challenges, which of them is today's, and the event challenges.</summary>
	public class GetChallenges : SelnoRelRequest
	{
		internal override SelnoRelObject CreateResponse() { return new GetChallengesResponse(); }
	}

	/// <summary>The challenges, each made as the class its "Type" names; an entry that names none stays null.</summary>
	public class GetChallengesResponse : SelnoRelObject
	{
		public List<SelnorelChallengeBasic> DailyChallenges = new List<SelnorelChallengeBasic>();
		public int DailyChallengeIndex;
		public List<SelnorelChallengeBasic> EventChallenges = new List<SelnorelChallengeBasic>();

		public override void Deserialise(Dictionary<string, object> data)
		{
			DailyChallengeIndex = (int)Long(data, "DailyChallengeIndex");
			DailyChallenges = Challenges(data, "DailyChallenges");
			EventChallenges = Challenges(data, "EventChallenges");
		}

		static List<SelnorelChallengeBasic> Challenges(Dictionary<string, object> data, string key)
		{
			object lList;
			List<SelnorelChallengeBasic> lChallenges = new List<SelnorelChallengeBasic>();
			if (data.TryGetValue(key, out lList) && lList is List<object>)
				foreach (object c in (List<object>)lList)
					lChallenges.Add(SelnoRelClientTools.ConvertObject(c as Dictionary<string, object>) as SelnorelChallengeBasic);
			return lChallenges;
		}
	}
}

namespace SelnoRelClient.HugoTrollRace2.FriendChallenge
{
	public enum ChallengeState { Waiting, Complete }

	/// <summary>A friend's result on a leaderboard (a LeaderboardType name) for the player to beat, and its reward.</summary>
	public class FriendChallenge
	{
		public string Identifier;
		public string State;
		public SelnoRelUser Challenger;
		public int Result;
		public string LeaderboardType;
		public SelnoRelClient.HugoTrollRace2.Challenge.SelnorelChallengeReward Reward;
	}

	/// <summary>Asks for the challenges the player's friends sent.</summary>
	public class GetFriendChallenges : SelnoRelRequest
	{
		internal override SelnoRelObject CreateResponse() { return new GetFriendChallengesResponse(); }
	}

	public class GetFriendChallengesResponse : SelnoRelObject
	{
		public FriendChallenge[] Challenges = new FriendChallenge[0];
	}

	/// <summary>Tells the server the player's result on a friend challenge.</summary>
	public class CompleteFriendChallenge : SelnoRelRequest
	{
		public string Identifier;
		public int Result;

		internal override SelnoRelObject CreateResponse() { return new SelnoRelEmptyResponse(); }
		internal override string Posted() { return "CompleteFriendChallenge " + Identifier + " " + Result; }
	}
}
