// Stand-in for the SelnoRel client's friend run counts: how many runs each friend made since the player last
// collected from them, the collect and the poke.
namespace SelnoRelClient.HugoTrollRace2.LeaderboardOverride
{
	/// <summary>A friend and their runs since the last collect.</summary>
	public class FriendRunCounter
	{
		public SelnoRelUser User;
		public int Count;
	}

	public class GetFriendRaceCounts : SelnoRelRequest
	{
		internal override SelnoRelObject CreateResponse() { return new GetFriendRaceCountsResponse(); }
	}

	public class GetFriendRaceCountsResponse : SelnoRelObject
	{
		public FriendRunCounter[] FriendCounters = new FriendRunCounter[0];
	}

	/// <summary>Collects the runs of these friends, setting their counts back to 0.</summary>
	public class CollectFriendRaceCount : SelnoRelRequest
	{
		public string[] Identifiers = new string[0];

		internal override SelnoRelObject CreateResponse() { return new SelnoRelEmptyResponse(); }

		internal override string Posted() { return "CollectFriendRaceCount " + string.Join(",", Identifiers); }
	}
}

namespace SelnoRelClient.HugoTrollRace2.FriendInteraction
{
	/// <summary>Pokes the friend: the server sends them a reminder to play.</summary>
	public class PokeFriend : SelnoRelRequest
	{
		public string UserId;

		public PokeFriend(string userId) { UserId = userId; }

		internal override SelnoRelObject CreateResponse() { return new SelnoRelEmptyResponse(); }

		internal override string Posted() { return "PokeFriend " + UserId; }
	}
}
