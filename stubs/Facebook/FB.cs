// Stand-in for the Facebook SDK for Unity: the login state, the login and the feed post the game asks for. There
// is no Facebook here: a login is logged with the permissions asked and answered as granted, and a post is logged
// and answered as posted, through the callback.
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
}

/// <summary>The SDK's answer to a call; Error is null when it succeeded.</summary>
public class FBResult
{
	public string Error { get; private set; }
	/// <summary>The answer's text.</summary>
	public string Text { get; private set; }

	public FBResult(string error, string text = "") { Error = error; Text = text; }
}

public static class FB
{
	public static bool IsLoggedIn { get; private set; }

	static int s_Posts;

	public static void Login(string scope = "", Facebook.FacebookDelegate callback = null)
	{
		Debug.Log("[Facebook] login asked for " + scope);
		IsLoggedIn = true;
		if (callback != null) callback(new FBResult(null));
	}

	/// <summary>Opens the feed dialog with the post; the callback hears the posted story.</summary>
	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		System.Collections.Generic.Dictionary<string, string[]> properties = null, Facebook.FacebookDelegate callback = null)
	{
		Debug.Log("[Facebook] feed post \"" + linkName + "\": " + string.Join(" ", System.Array.FindAll(new[] { linkCaption, linkDescription, link }, s => !string.IsNullOrEmpty(s))));
		s_Posts++;
		if (callback != null) callback(new FBResult(null, "{\"post_id\":\"" + s_Posts + "\"}"));
	}

	/// <summary>Logged out, as on a new device.</summary>
	internal static void Reset()
	{
		IsLoggedIn = false;
		s_Posts = 0;
	}
}
