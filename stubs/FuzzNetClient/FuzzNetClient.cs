// Stand-in for the game maker's FuzzNet server client (the older generation beside SelnoRel): requests, responses
// and the time helper the game calls. There is no server behind it: Send completes a request from the data the host
// gave for that request type (EngineHost.SetServerData), and with no data fails it as a network error does; data of
// {"Error":"<error class>"} fails it with that server error. What a request posts (a score) is kept in
// EngineHost.ServerPosts and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FuzzNetClient
{
	/// <summary>An object the server sends, read from and written to a JSON object.</summary>
	public abstract class FuzzNetObject
	{
		public virtual void Deserialise(Dictionary<string, object> data) { JsonTree.Fill(this, data); }
		public virtual Dictionary<string, object> ToDictionary() { return new Dictionary<string, object>(); }
		public string Serialise() { return JsonTree.Write(ToDictionary()); }
	}

	public class FuzzNetError
	{
		public string message;
	}

	public class FuzznetNetworkAccessError : FuzzNetError { }

	/// <summary>A reply with nothing in it.</summary>
	public class FuzzNetEmptyResponse : FuzzNetObject { }

	public abstract class FuzzNetRequest
	{
		public delegate void RequestCompleteCallback(FuzzNetRequest request);

		public RequestCompleteCallback fuzznetRequestCompleteCallback;
		public object fuzznetResponse;
		public FuzzNetError fuzznetError;

		internal abstract FuzzNetObject CreateResponse();

		/// <summary>What the request posts for the server to keep, or null.</summary>
		internal virtual string Posted() { return null; }
	}

	public class BasicFuzzNetter
	{
		/// <summary>REPORT_ERROR writes a failed request to the log as an error.</summary>
		public enum ErrorMode { SILENT, REPORT_ERROR }

		public class Options
		{
			public bool networkErrorAsFuzzNetError;
			public ErrorMode errorMode = ErrorMode.SILENT;
		}

		public void Send(FuzzNetRequest request, Options options)
		{
			string lName = request.GetType().Name;
			string lJson = EngineHost.GetServerData(lName);
			Dictionary<string, object> lData = lJson == null ? null : JsonTree.Parse(lJson) as Dictionary<string, object>;
			object lError;
			string lFailure = null;
			if (lJson == null)
			{
				lFailure = "the server cannot be reached";
				if (options != null && options.networkErrorAsFuzzNetError)
					request.fuzznetError = new FuzznetNetworkAccessError { message = "The server cannot be reached" };
			}
			else if (lData != null && lData.TryGetValue("Error", out lError))
			{
				lFailure = lError as string;
				Type lType = Array.Find(typeof(FuzzNetError).Assembly.GetTypes(), t => t.Name == lFailure && typeof(FuzzNetError).IsAssignableFrom(t));
				request.fuzznetError = (FuzzNetError)Activator.CreateInstance(lType ?? typeof(FuzzNetError));
				request.fuzznetError.message = lFailure;
			}
			else
			{
				FuzzNetObject lResponse = request.CreateResponse();
				lResponse.Deserialise(lData);
				request.fuzznetResponse = lResponse;
				Debug.Log("[FuzzNet] " + lName + " answered");
				EngineHost.KeepPost("FuzzNet", request.Posted());
			}
			if (lFailure != null)
			{
				string lLine = "[FuzzNet] " + lName + " failed: " + lFailure;
				if (options != null && options.errorMode == ErrorMode.REPORT_ERROR) Debug.LogError(lLine);
				else Debug.Log(lLine);
			}
			if (request.fuzznetRequestCompleteCallback != null) request.fuzznetRequestCompleteCallback(request);
		}

		/// <summary>Sends each request in turn.</summary>
		public void Send(FuzzNetRequest[] requests, Options options)
		{
			foreach (FuzzNetRequest lRequest in requests) Send(lRequest, options);
		}
	}

	/// <summary>Times as the server counts them: milliseconds since 1970 UTC.</summary>
	public static class FuzzNetTime
	{
		static readonly DateTime kEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime UtcNow { get { return DateTime.UtcNow; } }

		public static long DateTimeToEpoch(DateTime time) { return (long)(time.ToUniversalTime() - kEpoch).TotalMilliseconds; }

		/// <summary>The epoch counted in seconds when inSeconds is set, else in milliseconds.</summary>
		public static DateTime EpochToDateTime(long epoch, bool inSeconds = false) { return inSeconds ? kEpoch.AddSeconds(epoch) : kEpoch.AddMilliseconds(epoch); }

		/// <summary>The last millisecond of the day the time falls in.</summary>
		public static long GetEndOfDay(DateTime time) { return DateTimeToEpoch(time.Date.AddDays(1)) - 1; }
	}
}

namespace FuzzNetClient.HugoTrollRace2.DailyChallenge
{
	/// <summary>The day's word of the daily challenge, for the player's time zone.</summary>
	public class DailyChallengeRequest : FuzzNetRequest
	{
		/// <summary>Local time less UTC, in milliseconds.</summary>
		public long TimeZoneOffset;

		internal override FuzzNetObject CreateResponse() { return new DailyChallengeResponse(); }
	}

	public class DailyChallengeResponse : FuzzNetObject
	{
		public string DailyWord;
		public int DayOfYear;
		public double SecondsRemaining;

		public override Dictionary<string, object> ToDictionary()
		{
			return new Dictionary<string, object> { { "DailyWord", DailyWord }, { "DayOfYear", DayOfYear }, { "SecondsRemaining", SecondsRemaining } };
		}
	}
}

namespace FuzzNet
{
	/// <summary>The server's answer while this week's ranked leaderboard is being built.</summary>
	public class RankedLeaderboardNotReady : FuzzNetClient.FuzzNetError { }
}

namespace FuzzNetClient.Leaderboards.Standard
{
	/// <summary>A player's place on a leaderboard; IsCurrentUser marks the player's own.</summary>
	public class LeaderboardEntry
	{
		public string DisplayName;
		public int Score;
		public bool IsCurrentUser;
	}

	/// <summary>The board of that key among the player's friends.</summary>
	public class GetFriendLeaderboard : FuzzNetRequest
	{
		public string LeaderboardKey;
		public int UserBuffer;

		internal override FuzzNetObject CreateResponse() { return new GetLeaderboardResponse(); }
	}

	public class GetLeaderboardResponse : FuzzNetObject
	{
		public LeaderboardEntry[] Entries = new LeaderboardEntry[0];
	}
}

namespace FuzzNetClient.Leaderboards.Ranked
{
	using FuzzNetClient.Leaderboards.Standard;

	/// <summary>One tier of the week's ranked board: its index (0 the top), the best score in it and its entries.</summary>
	public class LeaderboardRank
	{
		public int RankIndex;
		public int RankBoundary;
		public LeaderboardEntry[] Entries = new LeaderboardEntry[0];
	}

	/// <summary>This week's ranked board of that key, around the player.</summary>
	public class GetRankedLeaderboard : FuzzNetRequest
	{
		public string LeaderboardKey;
		public int UserBuffer;

		internal override FuzzNetObject CreateResponse() { return new WeeklyRankedLeaderboardResponse(); }
	}

	/// <summary>The week's tiers; the week ends at CurrentWeekEndTime (epoch milliseconds).</summary>
	public class WeeklyRankedLeaderboardResponse : FuzzNetObject
	{
		public int WeekNumber;
		public long CurrentWeekEndTime;
		public LeaderboardRank[] Ranks { get; set; }
	}

	/// <summary>The tier the player finished last week in.</summary>
	public class GetLastWeeksLeaderboardRank : FuzzNetRequest
	{
		internal override FuzzNetObject CreateResponse() { return new GetLastWeeksLeaderboardRankResponse(); }
	}

	public class GetLastWeeksLeaderboardRankResponse : FuzzNetObject
	{
		public int Rank;
		public int WeekNumber;
		public int OldScore;
	}
}

namespace FuzzNetClient.HugoTrollRace2.Leaderboard
{
	public enum LeaderboardType { BestScore, BestDistance, BestCoins }
}

namespace FuzzNetClient.HugoTrollRace2.LeaderboardOverride
{
	/// <summary>Posts the player's value on the board of that key.</summary>
	public class SubmitScore : FuzzNetRequest
	{
		public string LeaderboardKey;
		public int Score;

		internal override FuzzNetObject CreateResponse() { return new FuzzNetEmptyResponse(); }

		internal override string Posted() { return "SubmitScore " + LeaderboardKey + " " + Score; }
	}
}

namespace FuzzNetClient.Facebook.SignIn
{
	/// <summary>Connects the player's account with the player's Facebook login.</summary>
	public class ConnectFacebook : FuzzNetRequest
	{
		internal override FuzzNetObject CreateResponse() { return new ConnectFacebookResponse(); }
	}

	/// <summary>The player's Facebook name, and the token the connected account posts with.</summary>
	public class ConnectFacebookResponse : FuzzNetObject
	{
		public string DisplayName;
		public string AuthToken;
	}
}
