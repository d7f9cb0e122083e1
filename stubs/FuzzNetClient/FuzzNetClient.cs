// Stand-in for the game maker's FuzzNet server client (the older generation beside SelnoRel): requests, responses
// and the time helper the game calls. There is no server behind it: Send completes a request from the data the host
// gave for that request type (EngineHost.SetServerData), and with no data fails it as a network error does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FuzzNetClient
{
	/// <summary>An object the server sends, read from and written to a JSON object.</summary>
	public abstract class FuzzNetObject
	{
		public virtual void Deserialise(Dictionary<string, object> data) { }
		public virtual Dictionary<string, object> ToDictionary() { return new Dictionary<string, object>(); }
		public string Serialise() { return JsonTree.Write(ToDictionary()); }
	}

	public class FuzzNetError
	{
		public string message;
	}

	public class FuzznetNetworkAccessError : FuzzNetError { }

	public abstract class FuzzNetRequest
	{
		public delegate void RequestCompleteCallback(FuzzNetRequest request);

		public RequestCompleteCallback fuzznetRequestCompleteCallback;
		public object fuzznetResponse;
		public FuzzNetError fuzznetError;

		internal abstract FuzzNetObject CreateResponse();
	}

	public class BasicFuzzNetter
	{
		public class Options
		{
			public bool networkErrorAsFuzzNetError;
		}

		public void Send(FuzzNetRequest request, Options options)
		{
			string lName = request.GetType().Name;
			string lJson = EngineHost.GetServerData(lName);
			if (lJson == null)
			{
				Debug.Log("[FuzzNet] " + lName + " failed: the server cannot be reached");
				if (options != null && options.networkErrorAsFuzzNetError)
					request.fuzznetError = new FuzznetNetworkAccessError { message = "The server cannot be reached" };
			}
			else
			{
				FuzzNetObject lResponse = request.CreateResponse();
				lResponse.Deserialise(JsonTree.Parse(lJson) as Dictionary<string, object>);
				request.fuzznetResponse = lResponse;
			}
			if (request.fuzznetRequestCompleteCallback != null) request.fuzznetRequestCompleteCallback(request);
		}
	}

	/// <summary>Times as the server counts them: milliseconds since 1970 UTC.</summary>
	public static class FuzzNetTime
	{
		static readonly DateTime kEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime UtcNow { get { return DateTime.UtcNow; } }

		public static long DateTimeToEpoch(DateTime time) { return (long)(time.ToUniversalTime() - kEpoch).TotalMilliseconds; }

		public static DateTime EpochToDateTime(long epoch) { return kEpoch.AddMilliseconds(epoch); }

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

		public override void Deserialise(Dictionary<string, object> data)
		{
			object lValue;
			DailyWord = data.TryGetValue("DailyWord", out lValue) ? lValue as string : null;
			DayOfYear = data.TryGetValue("DayOfYear", out lValue) && lValue != null ? Convert.ToInt32(lValue) : 0;
			SecondsRemaining = data.TryGetValue("SecondsRemaining", out lValue) && lValue != null ? Convert.ToDouble(lValue) : 0.0;
		}

		public override Dictionary<string, object> ToDictionary()
		{
			return new Dictionary<string, object> { { "DailyWord", DailyWord }, { "DayOfYear", DayOfYear }, { "SecondsRemaining", SecondsRemaining } };
		}
	}
}
