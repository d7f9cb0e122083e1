using UnityEngine;

/// <summary>
/// The player's Facebook login, through the Facebook SDK: the SDK's state, and a login that asks for the player's
/// profile and friends.
/// </summary>
public class FacebookLoginManager : MonoBehaviour
{
	private const string kPermissions = "public_profile,user_friends";

	public static FacebookLoginManager Singleton { get; private set; }

	void Awake()
	{
		Singleton = this;
	}

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Logs in through the SDK. The fuzzNetter is the server client that the login is to be connected with.
	/// </summary>
	public void Login(FuzzNetClient.BasicFuzzNetter pFuzzNetter)
	{
		FB.Login(kPermissions, OnLogin);
	}

	private void OnLogin(FBResult pResult)
	{
		Debug.Log("[FacebookLoginManager] Logged in: " + FB.IsLoggedIn);
	}
}
