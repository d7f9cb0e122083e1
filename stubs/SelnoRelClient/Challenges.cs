// Stand-in for the SelnoRel client's challenge types: a challenge, and an event challenge that runs for a while.
using System;

namespace SelnoRelClient.HugoTrollRace2.Challenge
{
	public class SelnorelChallengeBasic : SelnoRelObject
	{
		public int m_ChallengeID;
	}

	/// <summary>A challenge that runs from m_StartTime to m_EndTime (epoch milliseconds).</summary>
	public class SelnorelEventChallenge : SelnorelChallengeBasic
	{
		public long m_StartTime;
		public long m_EndTime;

		public DateTime GetStartTime() { return DateTimeOffset.FromUnixTimeMilliseconds(m_StartTime).UtcDateTime; }
		public DateTime GetEndTime() { return DateTimeOffset.FromUnixTimeMilliseconds(m_EndTime).UtcDateTime; }
	}
}
