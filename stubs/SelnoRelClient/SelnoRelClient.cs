// Stand-in for the game maker's SelnoRel server client: requests, responses, bulletins, the time helper and the
// object converter the game calls. There is no server behind it: Send completes a request from the data the host
// gave for that request type (EngineHost.SetServerData), and with no data fails it as a network error does. What a
// request posts (a collect, a poke) is kept in EngineHost.ServerPosts and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelnoRelClient
{
	/// <summary>An object the server sends: a JSON object, with "Type" naming its class.</summary>
	public abstract class SelnoRelObject
	{
		public virtual void Deserialise(Dictionary<string, object> data) { JsonTree.Fill(this, data); }
		public virtual Dictionary<string, object> ToDictionary() { return new Dictionary<string, object> { { "Type", GetType().Name } }; }
		public string Serialise() { return JsonTree.Write(ToDictionary()); }

		internal static long Long(Dictionary<string, object> data, string key)
		{
			object lValue;
			return data.TryGetValue(key, out lValue) && lValue != null ? Convert.ToInt64(lValue) : 0L;
		}
	}

	public class SelnoRelError
	{
		public string message;
	}

	public class SelnoRelNetworkAccessError : SelnoRelError { }

	/// <summary>A reply with nothing in it.</summary>
	public class SelnoRelEmptyResponse : SelnoRelObject { }

	/// <summary>A player as the server knows them.</summary>
	public class SelnoRelUser
	{
		public string Identifier;
		public string DisplayName;
		/// <summary>Where the player's picture is.</summary>
		public string ImageUrl;
	}

	public abstract class SelnoRelRequest
	{
		public delegate void RequestCompleteCallback(SelnoRelRequest request);

		public RequestCompleteCallback selnorelRequestCompleteCallback;
		public object selnorelResponse;
		public SelnoRelError selnorelError;

		internal abstract SelnoRelObject CreateResponse();

		/// <summary>What the request posts for the server to keep, or null.</summary>
		internal virtual string Posted() { return null; }
	}

	public class BasicSelnoRelter
	{
		public class Options
		{
			public bool networkErrorAsSelnoRelError;
		}

		public void Send(SelnoRelRequest request, Options options)
		{
			string lName = request.GetType().Name;
			string lJson = EngineHost.GetServerData(lName);
			if (lJson == null)
			{
				Debug.Log("[SelnoRel] " + lName + " failed: the server cannot be reached");
				if (options != null && options.networkErrorAsSelnoRelError)
					request.selnorelError = new SelnoRelNetworkAccessError { message = "The server cannot be reached" };
			}
			else
			{
				Debug.Log("[SelnoRel] " + lName + " answered");
				SelnoRelObject lResponse = request.CreateResponse();
				lResponse.Deserialise(JsonTree.Parse(lJson) as Dictionary<string, object>);
				request.selnorelResponse = lResponse;
				EngineHost.KeepPost("SelnoRel", request.Posted());
			}
			if (request.selnorelRequestCompleteCallback != null) request.selnorelRequestCompleteCallback(request);
		}
	}

	/// <summary>The client after sign-in; the sign-in service is not rebuilt, so every player is signed in.</summary>
	public class AuthenticatedSelnoRelter : BasicSelnoRelter { }

	public static class SelnoRelClientTools
	{
		/// <summary>The object whose class the "Type" entry names, filled from the rest.</summary>
		public static object ConvertObject(Dictionary<string, object> data)
		{
			object lTypeName;
			if (data == null || !data.TryGetValue("Type", out lTypeName)) return null;
			foreach (Type t in typeof(SelnoRelObject).Assembly.GetTypes())
			{
				if (t.Name != (string)lTypeName || !typeof(SelnoRelObject).IsAssignableFrom(t) || t.IsAbstract) continue;
				SelnoRelObject lObject = (SelnoRelObject)Activator.CreateInstance(t);
				lObject.Deserialise(data);
				return lObject;
			}
			return null;
		}
	}
}

public static class SelnoRelTime
{
	static readonly DateTime kEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static DateTime UtcNow { get { return DateTime.UtcNow; } }

	/// <summary>Time since 1970 UTC, in milliseconds, or in seconds when inSeconds is set.</summary>
	public static long DateTimeToEpoch(DateTime time, bool inSeconds)
	{
		TimeSpan lSince = time.ToUniversalTime() - kEpoch;
		return inSeconds ? (long)lSince.TotalSeconds : (long)lSince.TotalMilliseconds;
	}
}
