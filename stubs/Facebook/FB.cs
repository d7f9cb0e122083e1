// Stand-in for the Facebook SDK for Unity: the login state and the login the game asks for. There is no Facebook
// here: a login is logged with the permissions asked and answered as granted through the callback.
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}

/// <summary>The SDK's answer to a call; Error is null when it succeeded.</summary>
public class FBResult
{
	public string Error { get; private set; }

	public FBResult(string error) { Error = error; }
}

public static class FB
{
	public static bool IsLoggedIn { get; private set; }

	public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
	{
		Debug.Log("[Facebook] login asked for " + scope);
		IsLoggedIn = true;
		if (callback != null) callback(new FBResult(null));
	}

	/// <summary>Logged out, as on a new device.</summary>
	internal static void Reset() { IsLoggedIn = false; }
}
